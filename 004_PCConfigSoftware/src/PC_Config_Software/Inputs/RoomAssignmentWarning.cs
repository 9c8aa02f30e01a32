/*
 * Modal yes/no dialog about room assignment: Yes returns OK and No returns Cancel from ShowDialog,
 * while ticking the check box switches off the DisplayRoomSettingWarning setting immediately,
 * before either button is pressed.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using PC_Config_Software.App;
using PC_Config_Software.Properties;

namespace PC_Config_Software.Inputs
{
    public class RoomAssignmentWarning : Form
    {
        private IContainer components;
        private Button buttonYes;
        private Button buttonNo;
        private CheckBox checkBoxDoNotShowMeAgain;
        private Label labelSameRoom;

        public RoomAssignmentWarning()
        {
            // Set before InitializeComponent so the designer layout, sized for a 6x13 font, is
            // rescaled to this font by font auto-scaling.
            Font = WinFormFonts.ExtraSmallFont;
            InitializeComponent();
        }

        private void ButtonYes_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.OK;
            Close();
        }

        private void ButtonNo_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }

        private void CheckBoxDoNotShowMeAgain_CheckedChanged(object sender, EventArgs e)
        {
            // Only ticking writes the setting; unticking afterwards leaves it false.
            if (checkBoxDoNotShowMeAgain.Checked)
            {
                Settings.Default.DisplayRoomSettingWarning = false;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(RoomAssignmentWarning));
            buttonYes = new Button();
            buttonNo = new Button();
            checkBoxDoNotShowMeAgain = new CheckBox();
            labelSameRoom = new Label();
            SuspendLayout();
            // 
            // buttonYes
            // 
            buttonYes.Location = new Point(44, 105);
            buttonYes.Name = "buttonYes";
            buttonYes.Size = new Size(75, 23);
            buttonYes.TabIndex = 0;
            buttonYes.Text = "Yes";
            buttonYes.UseVisualStyleBackColor = true;
            buttonYes.Click += new EventHandler(ButtonYes_Click);
            // 
            // buttonNo
            // 
            buttonNo.Location = new Point(160, 105);
            buttonNo.Name = "buttonNo";
            buttonNo.Size = new Size(75, 23);
            buttonNo.TabIndex = 1;
            buttonNo.Text = "No";
            buttonNo.UseVisualStyleBackColor = true;
            buttonNo.Click += new EventHandler(ButtonNo_Click);
            // 
            // checkBoxDoNotShowMeAgain
            // 
            checkBoxDoNotShowMeAgain.AutoSize = true;
            checkBoxDoNotShowMeAgain.Location = new Point(13, 82);
            checkBoxDoNotShowMeAgain.Name = "checkBoxDoNotShowMeAgain";
            checkBoxDoNotShowMeAgain.Size = new Size(194, 17);
            checkBoxDoNotShowMeAgain.TabIndex = 2;
            checkBoxDoNotShowMeAgain.Text = "Do not show me this warning again.";
            checkBoxDoNotShowMeAgain.UseVisualStyleBackColor = true;
            checkBoxDoNotShowMeAgain.CheckedChanged += new EventHandler(CheckBoxDoNotShowMeAgain_CheckedChanged);
            // 
            // labelSameRoom
            // 
            labelSameRoom.AutoSize = true;
            labelSameRoom.Location = new Point(13, 13);
            labelSameRoom.Name = "labelSameRoom";
            labelSameRoom.Size = new Size(266, 52);
            labelSameRoom.TabIndex = 3;
            labelSameRoom.Text = resources.GetString("labelSameRoom.Text");
            // 
            // RoomAssignmentWarning
            // 
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(284, 140);
            Controls.Add(labelSameRoom);
            Controls.Add(checkBoxDoNotShowMeAgain);
            Controls.Add(buttonNo);
            Controls.Add(buttonYes);
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "RoomAssignmentWarning";
            StartPosition = FormStartPosition.CenterParent;
            Text = "Room Assignment Warning";
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
