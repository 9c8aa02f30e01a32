/*
 * Builds a room editing panel in code and fills it from an org tree node through Initialize.
 * Initialize must run before Add Scene is used, since that handler reads the room field. Scene
 * edits go through a modal form, and afterwards the list is rebuilt from the room's scene
 * collection.
 */
using System;
using System.Linq;
using System.Drawing;
using System.Windows.Forms;
using PC_Config_Software.App;
using PC_Config_Software.OrgTree;
using PC_Config_Software.Scene;

namespace PC_Config_Software.Room
{
    /// <summary>
    /// Edits the name of the room of the selected org tree node, as AreaEditor does for areas:
    /// Save hands the name to the project, Cancel hides the editor. It lists the room's scenes;
    /// Add Scene and Edit Scene (or a double click) open AddSceneForm.
    /// </summary>
    public class RoomEditor : UserControl
    {
        private readonly MainDocumentClass mainDocument;
        private readonly Label labelId = new Label { Location = new Point(10, 40), AutoSize = true };
        private readonly TextBox textBoxName = new TextBox { Location = new Point(75, 67), Width = 250 };
        private readonly ListBox listScenes = new ListBox { Name = "listScenes", Location = new Point(10, 160), Size = new Size(315, 200), DisplayMember = "FormattedName" };
        private RoomModel room;

        public RoomEditor(MainDocumentClass document)
        {
            mainDocument = document;
            var group = new GroupBox { Text = "Room Editor", Dock = DockStyle.Fill };
            var save = new Button { Text = "Update", Location = new Point(75, 100) };
            var cancel = new Button { Text = "Cancel", Location = new Point(160, 100) };
            save.Click += (o, e) => SaveData();
            // Hiding the editor leaves the typed name in the box, and the box is reset only when
            // Initialize runs again.
            cancel.Click += (o, e) => Visible = false;
            var addScene = new Button { Text = "Add Scene", Location = new Point(10, 370), AutoSize = true };
            var editScene = new Button { Text = "Edit Scene", Location = new Point(110, 370), AutoSize = true };
            // The new scene gets an id not yet used in the room's scene collection.
            addScene.Click += (o, e) => EditScene(new SceneModel(room.Scenes.GetNewUniqueId()));
            // With nothing selected the cast gives null, and EditScene then does nothing.
            editScene.Click += (o, e) => EditScene(listScenes.SelectedItem as SceneModel);
            listScenes.DoubleClick += (o, e) => EditScene(listScenes.SelectedItem as SceneModel);
            group.Controls.AddRange(new Control[] { labelId, new Label { Text = "Name:", Location = new Point(10, 70), AutoSize = true }, textBoxName, save, cancel,
                new Label { Text = "Scenes:", Location = new Point(10, 140), AutoSize = true }, listScenes, addScene, editScene });
            Controls.Add(group);
        }

        public void Initialize(OrgTreeNode node)
        {
            // The node's OrgObject must be a RoomModel, or the cast throws InvalidCastException.
            room = (RoomModel)node.OrgObject;
            labelId.Text = "Room ID: " + room.Id;
            textBoxName.Text = room.Name;
            ListScenes();
        }

        private void ListScenes()
        {
            // Clearing first keeps a relist from showing scenes twice.
            listScenes.Items.Clear();
            listScenes.Items.AddRange(room.Scenes.Collection.ToArray());
        }

        /// <summary>A new scene joins the room when its form's Done is pressed.</summary>
        private void EditScene(SceneModel scene)
        {
            if (scene == null) return;
            using (var form = new AddSceneForm(mainDocument, room, scene)) form.ShowDialog(this);
            // Relisting after the form closes shows the scenes that were added or changed.
            ListScenes();
        }

        private void SaveData()
        {
            // Only a changed name marks the project dirty, so pressing Update with no edit leaves
            // it clean.
            if (room.Name != textBoxName.Text)
            {
                room.Name = textBoxName.Text;
                mainDocument.Dirty = true;
            }
        }
    }
}
