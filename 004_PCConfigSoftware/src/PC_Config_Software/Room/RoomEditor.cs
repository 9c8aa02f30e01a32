using System;
using System.Drawing;
using System.Windows.Forms;
using PC_Config_Software.App;
using PC_Config_Software.OrgTree;

namespace PC_Config_Software.Room
{
    /// <summary>
    /// Edits the name of the room of the selected org tree node, as AreaEditor does for areas:
    /// Save hands the name to the project, Cancel hides the editor.
    /// </summary>
    public class RoomEditor : UserControl
    {
        private readonly MainDocumentClass mainDocument;
        private readonly Label labelId = new Label { Location = new Point(10, 40), AutoSize = true };
        private readonly TextBox textBoxName = new TextBox { Location = new Point(75, 67), Width = 250 };
        private RoomModel room;

        public RoomEditor(MainDocumentClass document)
        {
            mainDocument = document;
            var group = new GroupBox { Text = "Room Editor", Dock = DockStyle.Fill };
            var save = new Button { Text = "Update", Location = new Point(75, 100) };
            var cancel = new Button { Text = "Cancel", Location = new Point(160, 100) };
            save.Click += (o, e) => SaveData();
            cancel.Click += (o, e) => Visible = false;
            group.Controls.AddRange(new Control[] { labelId, new Label { Text = "Name:", Location = new Point(10, 70), AutoSize = true }, textBoxName, save, cancel });
            Controls.Add(group);
        }

        public void Initialize(OrgTreeNode node)
        {
            room = (RoomModel)node.OrgObject;
            labelId.Text = "Room ID: " + room.Id;
            textBoxName.Text = room.Name;
        }

        private void SaveData()
        {
            if (room.Name != textBoxName.Text)
            {
                room.Name = textBoxName.Text;
                mainDocument.Dirty = true;
            }
        }
    }
}
