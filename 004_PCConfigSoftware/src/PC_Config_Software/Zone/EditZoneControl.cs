using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using PC_Config_Software.App;
using PC_Config_Software.Zone.ViewModel;

namespace PC_Config_Software.Zone
{
    /// <summary>
    /// The editor strip of the zone page: the selected zone's number (changed through
    /// ChangeZoneIdViewModel, with or without its assignments), name and comment, and what the
    /// zone's outputs can do. Every edit raises PropertyChanged, so the page retitles the zone's node.
    /// </summary>
    public class EditZoneControl : UserControl, INotifyPropertyChanged
    {
        private ZoneModel zone;
        private MainDocumentClass mainDocument;
        /// <summary>True while the fields are filled from the zone, so the fill is no edit.</summary>
        private bool filling;

        private readonly TextBox textId = new TextBox { Width = 80 };
        /// <summary>
        /// Black text because the control's white ForeColor would otherwise be inherited.
        /// </summary>
        private readonly Button buttonChangeId = new Button { Text = "Change Id", AutoSize = true, ForeColor = Color.Black, BackColor = SystemColors.Control };
        private readonly CheckBox checkUpdateAssignments = new CheckBox { Text = "Update assignments", Checked = true, AutoSize = true };
        private readonly TextBox textName = new TextBox { Dock = DockStyle.Fill };
        private readonly TextBox textComment = new TextBox { Dock = DockStyle.Fill };
        private readonly Label labelAttributes = new Label { AutoSize = true, Dock = DockStyle.Fill };

        public event PropertyChangedEventHandler PropertyChanged;

        public EditZoneControl()
        {
            ForeColor = Color.White;
            // The last column takes the remaining width; name, comment and attributes span the
            // columns after their labels.
            var table = new TableLayoutPanel { Dock = DockStyle.Fill, AutoSize = true, ColumnCount = 4 };
            table.ColumnStyles.Add(new ColumnStyle());
            table.ColumnStyles.Add(new ColumnStyle());
            table.ColumnStyles.Add(new ColumnStyle());
            table.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            table.Controls.Add(new Label { Text = "Zone Id", AutoSize = true, Anchor = AnchorStyles.Left }, 0, 0);
            table.Controls.Add(textId, 1, 0);
            table.Controls.Add(buttonChangeId, 2, 0);
            table.Controls.Add(checkUpdateAssignments, 3, 0);
            table.Controls.Add(new Label { Text = "Name", AutoSize = true, Anchor = AnchorStyles.Left }, 0, 1);
            table.Controls.Add(textName, 1, 1);
            table.SetColumnSpan(textName, 3);
            table.Controls.Add(new Label { Text = "Comment", AutoSize = true, Anchor = AnchorStyles.Left }, 0, 2);
            table.Controls.Add(textComment, 1, 2);
            table.SetColumnSpan(textComment, 3);
            table.Controls.Add(labelAttributes, 0, 3);
            table.SetColumnSpan(labelAttributes, 4);
            Controls.Add(table);

            buttonChangeId.Click += (s, e) => ChangeId();
            // Edit drops these changes while the fields are being filled.
            textName.TextChanged += (s, e) => Edit(() => zone.Name = textName.Text);
            textComment.TextChanged += (s, e) => Edit(() => zone.Comment = textComment.Text);
            // Starts empty and disabled until a zone is bound.
            Zone = null;
        }

        /// <summary>The zone shown; null leaves the fields empty and disabled.</summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public ZoneModel Zone
        {
            get => zone;
            set
            {
                zone = value;
                // Setting Text raises TextChanged at once. Without this flag the fill would write
                // back into the zone and mark the document dirty.
                filling = true;
                textId.Text = zone?.Id.ToString() ?? string.Empty;
                textName.Text = zone?.Name ?? string.Empty;
                textComment.Text = zone?.Comment ?? string.Empty;
                filling = false;
                Enabled = zone != null;
                UpdateAttributes();
            }
        }

        public void SetBinding(ZoneModel zoneToEdit, MainDocumentClass document)
        {
            mainDocument = document;
            // The document is set before the zone so that UpdateAttributes can count the outputs.
            Zone = zoneToEdit;
        }

        /// <summary>Shows how many outputs the zone has and what they can do beyond intensity.</summary>
        public void UpdateAttributes()
        {
            if (zone == null || mainDocument == null)
            {
                labelAttributes.Text = string.Empty;
                return;
            }

            // Counts every output in the system whose ZoneId is this zone's.
            var outputs = mainDocument.SystemData.Outputs.Collection.Count(o => o.ZoneId == zone.Id);
            var description = mainDocument.SystemData.GetZoneOutputCapability(zone.Id).Description;
            // An empty capability description is shown as "intensity only".
            labelAttributes.Text = $"Outputs: {outputs}    Attributes: {(description.Length == 0 ? "intensity only" : description)}";
        }

        private void Edit(Action change)
        {
            if (filling || zone == null) return;
            change();
            Changed();
        }

        private void Changed()
        {
            // The document is marked dirty only when one is bound; the page is told in either
            // case.
            if (mainDocument != null) mainDocument.Dirty = true;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Zone)));
        }

        /// <summary>
        /// The number is refused when it is 0, 65535, unchanged or another zone's. Without
        /// updating assignments, the zone's assignments are deleted, after a confirmation.
        /// </summary>
        private void ChangeId()
        {
            if (zone == null || mainDocument == null) return;
            // The trimmed text is handed to the view model, which judges it.
            var change = new ChangeZoneIdViewModel { SystemData = mainDocument.SystemData, Zone = zone, ProposedZoneId = textId.Text.Trim(), UpdateAssignments = checkUpdateAssignments.Checked };
            // CanExecute is the validity check; when it fails nothing is changed.
            if (!change.ProcessZoneIdChangeCommand.CanExecute(null))
            {
                MessageBox.Show(this, "The zone id must be a number from 1 to 65534 that no other zone uses.", "Change Zone Id", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            // "&&" short-circuits, so the confirmation appears only when assignments are not
            // updated. Any answer but Yes stops the change.
            if (!change.UpdateAssignments &&
                MessageBox.Show(this, "If you choose not to update assignments, any prior assignments will be deleted.  This will not be reversible.  Are you sure?", "Alert", MessageBoxButtons.YesNo, MessageBoxIcon.Warning) != DialogResult.Yes)
            {
                return;
            }

            change.ProcessZoneIdChangeCommand.Execute(null);
            // Assigning the same zone again refills the fields with the new id and recounts its
            // outputs.
            Zone = zone;
            Changed();
        }
    }
}
