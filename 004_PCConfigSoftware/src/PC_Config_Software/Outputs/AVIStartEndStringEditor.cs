/*
 * A dialog that edits the start and end text settings of one OutputViewModel, passed to the public
 * constructor. The combo box is bound to AVStartStringType, and the two text boxes swap between
 * AVOnString/AVOffString and AVPreString/AVPostString. Initialize applies this switch both when
 * the form loads and each time the user commits a new combo selection.
 */
using System;
using System.Windows.Forms;
using Core;
using PC_Config_Software.Utility;
using Binding = System.Windows.Forms.Binding;

namespace PC_Config_Software.Outputs
{
    public partial class AVIStartEndStringEditor : Form
    {
        private AVIStartEndStringEditor()
        {
            Font = App.WinFormFonts.ExtraSmallFont;
            InitializeComponent();
            textTypeComboBox.DisplayMember = "Value";
            textTypeComboBox.ValueMember = "Key";
            // ValueMember "Key" is what the designer's SelectedValue binding reads from and writes
            // to AVStartStringType.
            textTypeComboBox.DataSource = typeof (Constants.AVStartStringTypes).ToList();
        }

        public AVIStartEndStringEditor(ViewModel.OutputViewModel output)
            : this()
        {
            // The designer gave the binding source only the type, so every designer binding gets
            // its data from this model from here on.
            bindingSourceOutput.DataSource = output;
        }

        private void OnCloseButtonClick(object sender, EventArgs e)
        {
            Close();
        }

        private void OnTextTypeComboBoxSelectionChangeCommitted(object sender, EventArgs e)
        {
            Initialize();
        }

        private void Initialize()
        {
            // OnOff keeps the on and off labels and properties; any other type maps the same two
            // boxes to pre and post text.
            if ((Constants.AVStartStringTypes) textTypeComboBox.SelectedValue == Constants.AVStartStringTypes.OnOff
                )
            {
                onLabel.Text = @"On Text:";
                offLabel.Text = @"Off Text:";

                // Clearing first is needed because WinForms rejects a second binding on the same
                // control property ("Text").
                onTextBox.DataBindings.Clear();
                onTextBox.DataBindings.Add(new Binding("Text", bindingSourceOutput, "AVOnString", true));
                offTextBox.DataBindings.Clear();
                offTextBox.DataBindings.Add(new Binding("Text", bindingSourceOutput, "AVOffString", true));
            }
            else
            {
                onLabel.Text = @"Pre Level Text:";
                offLabel.Text = @"Post Level Text:";

                onTextBox.DataBindings.Clear();
                onTextBox.DataBindings.Add(new Binding("Text", bindingSourceOutput, "AVPreString", true));
                offTextBox.DataBindings.Clear();
                offTextBox.DataBindings.Add(new Binding("Text", bindingSourceOutput, "AVPostString", true));
            }            
        }

        private void OnLoad(object sender, EventArgs e)
        {
            Initialize();
        }
    }
}
