using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using PC_Config_Software.App;
using PC_Config_Software.Room;
using PC_Config_Software.Utility;

namespace PC_Config_Software.Scene
{
    /// <summary>
    /// Edits one scene of a room (AddSceneForm hosts it): its name, its fade time and its channels
    /// in a grid that SceneUtility fills, a mass change over the selected cells
    /// (SceneChannelMassChangeForm) and the advanced attributes of the selected channel
    /// (OtherChannelAttributeControl). Edits stay in the grid until FixData writes them to the
    /// scene and adds the scene to the room. A room with no channel assigned yet lists the
    /// project's groups and then its zones: each row still included becomes a channel of the room.
    /// </summary>
    public class SceneEditorControl : UserControl, INotifyPropertyChanged
    {
        private readonly Label labelId = new Label { AutoSize = true, Anchor = AnchorStyles.Left };
        private readonly TextBox textBoxName = new TextBox { Name = "textBoxName", Width = 250 };
        private readonly NumericUpDown numericFadeTime = new NumericUpDown { DecimalPlaces = 1, Increment = 0.1m, Maximum = 3600, Width = 70 };
        private readonly Button buttonMassChange = new Button { Text = "Mass Change...", AutoSize = true };
        private readonly DataGridView grid = new DataGridView { Name = "dataGridViewChannels", Dock = DockStyle.Fill };
        private readonly OtherChannelAttributeControl otherAttributes = new OtherChannelAttributeControl { Dock = DockStyle.Bottom, AutoSize = false, Height = 180, Visible = false };
        private MainDocumentClass mainDocument;
        private RoomModel room;
        private DataTable dataTable;
        private DataTable filled;
        /// <summary>True while the grid lists the project's groups and zones (the room has no channel yet).</summary>
        private bool pickTargets;

        public SceneEditorControl()
        {
            var top = new FlowLayoutPanel { Dock = DockStyle.Top, AutoSize = true };
            top.Controls.AddRange(new Control[]
            {
                labelId, new Label { Text = "Name:", AutoSize = true, Anchor = AnchorStyles.Left }, textBoxName,
                new Label { Text = "Fade time (s):", AutoSize = true, Anchor = AnchorStyles.Left }, numericFadeTime, buttonMassChange
            });
            Controls.Add(grid);
            Controls.Add(otherAttributes);
            Controls.Add(top);

            textBoxName.TextChanged += (o, e) =>
            {
                CurrentSceneName = textBoxName.Text;
                NotifyPropertyChanged(nameof(CurrentSceneName));
            };
            numericFadeTime.ValueChanged += (o, e) => NotifyPropertyChanged("FadeTime");
            // Not while SceneUtility fills the grid.
            grid.CellValueChanged += (o, e) => { if (filled != null) NotifyPropertyChanged("Channels"); };
            grid.CellClick += Grid_CellClick;
            Load += (o, e) => { if (room != null) FillGrid(); };
            buttonMassChange.Click += (o, e) =>
            {
                using (var form = new SceneChannelMassChangeForm(mainDocument, grid)) form.ShowDialog(this);
            };
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>Id of the scene shown; -1 before Initialize.</summary>
        public int CurrentSceneId { get; set; } = -1;

        /// <summary>The name as typed; FixData gives it to the scene.</summary>
        public string CurrentSceneName { get; set; }

        public SceneModel Scene { get; set; }

        public void Initialize(MainDocumentClass document, RoomModel roomModel, SceneModel scene)
        {
            mainDocument = document;
            room = roomModel;
            Scene = scene;
            CurrentSceneId = scene.Id;
            CurrentSceneName = scene.Name;
            labelId.Text = "Scene " + scene.Id + " of room " + room.Id;
            textBoxName.Text = scene.Name;
            numericFadeTime.Value = Math.Max(0, Math.Min(numericFadeTime.Maximum, scene.FadeTimeWithDecimal));

            pickTargets = room.GetLastAssignedChannel() == 0;
            if (IsHandleCreated) FillGrid();
        }

        /// <summary>
        /// Filled once shown: showing the grid makes its bound rows again (under Mono), and the
        /// cells that SceneUtility enabled would go back to their columns' state.
        /// </summary>
        private void FillGrid()
        {
            filled = null;
            SceneUtility.FillSceneGrid(mainDocument, ref dataTable, grid, room, pickTargets ? null : Scene);
            // Several cells at once for the mass change.
            grid.MultiSelect = true;
            // What the grid was filled with, so FixData writes only what was edited. (Accepting the
            // table's changes instead would make the grid's rows again, without SceneUtility's enabled cells.)
            filled = dataTable.Copy();
            otherAttributes.Visible = false;
        }

        /// <summary>
        /// Writes the grid's edits to the scene (and, for a room without channels, the included
        /// rows as new channels of the room), then adds the scene to the room if it is new.
        /// Returns what could not be done.
        /// </summary>
        public List<string> FixData()
        {
            var failed = new List<string>();
            grid.EndEdit();
            Scene.Name = CurrentSceneName;
            Scene.FadeTimeWithDecimal = numericFadeTime.Value;

            var groupRows = mainDocument.SystemData.Groups.Collection.Count;
            for (var row = 0; row < dataTable.Rows.Count; row++)
            {
                var values = dataTable.Rows[row];
                var original = filled.Rows[row];
                var attribute = values["Node"] as ChannelAttributeModel;
                ChannelAssignmentModel channel;
                if (pickTargets)
                {
                    if (!(bool)values["Include"]) continue;
                    var number = Enumerable.Range(0, Constants.MaxNumberOfChannels)
                        .Where(n => (room.GetChannelAssignment((byte)n)?.TargetType ?? Constants.ChannelTargetTypeEnum.NA) == Constants.ChannelTargetTypeEnum.NA)
                        .DefaultIfEmpty(-1).First();
                    if (number < 0)
                    {
                        failed.Add("No free channel in room " + room.Id + " for " + values["ChannelName"]);
                        continue;
                    }
                    channel = room.GetChannelAssignment((byte)number);
                    if (channel == null) room.AddChannel(channel = new ChannelAssignmentModel { ChannelNumber = (byte)number });
                    channel.TargetType = row < groupRows ? Constants.ChannelTargetTypeEnum.Group : Constants.ChannelTargetTypeEnum.Zone;
                    channel.TargetId = (uint)values["ChannelId"];
                    attribute = Scene.GetChannel(number);
                    if (attribute == null)
                    {
                        failed.Add("Scene " + Scene.Id + " has no channel " + (number + 1));
                        continue;
                    }
                }
                else
                {
                    channel = room.GetChannelAssignment(attribute.ChannelNumber);
                    if (Changed(values, original, "Include")) attribute.Include = (bool)values["Include"];
                }

                if (Changed(values, original, "ChannelName")) channel.Name = values["ChannelName"] as string;
                if (Changed(values, original, "Color")) attribute.MyColor = (Color)values["Color"];
                if (Changed(values, original, "Intensity")) attribute.Intensity = Convert.ToInt32(values["Intensity"]) * ChannelAttributeModel.IntensityMultiplier;
                if (Changed(values, original, "Pan")) attribute.Pan = Convert.ToInt32(values["Pan"]) * ChannelAttributeModel.PanMultiplier;
                if (Changed(values, original, "Tilt")) attribute.Tilt = Convert.ToInt32(values["Tilt"]) * ChannelAttributeModel.TiltMultiplier;
                if (Changed(values, original, "Zoom")) attribute.Zoom = Convert.ToInt32(values["Zoom"]) * ChannelAttributeModel.ZoomMultiplier;
                if (Changed(values, original, "Focus")) attribute.Focus = Convert.ToInt32(values["Focus"]) * ChannelAttributeModel.FocusMultiplier;
                if (Changed(values, original, "ColorTemp")) attribute.ColorTemp = Convert.ToInt32(values["ColorTemp"]);
                if (Changed(values, original, "DeltaUV")) attribute.DeltaUV = Convert.ToInt32(values["DeltaUV"]);
            }

            if (!room.Scenes.Collection.Contains(Scene) && !room.Scenes.Add(Scene, true))
                failed.Add("Room " + room.Id + " already holds this scene");
            return failed;
        }

        private static bool Changed(DataRow values, DataRow original, string column) => !Equals(values[column], original[column]);

        /// <summary>A click on a channel of the scene shows its advanced attributes, if its target has any.</summary>
        private void Grid_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            var attribute = e.RowIndex < 0 ? null : ((DataRowView)grid.Rows[e.RowIndex].DataBoundItem).Row["Node"] as ChannelAttributeModel;
            var channel = attribute == null ? null : room.GetChannelAssignment(attribute.ChannelNumber);
            var capability = channel?.GetChannelCapability(mainDocument.SystemData);
            otherAttributes.Visible = capability != null
                && (capability.GetBinaryAttributeFlags() & ~(uint)LibraryLoaders.ViewModel.OutputCapabilityViewModel.BinaryAttributeFlags.Intensity) != 0;
            if (otherAttributes.Visible) otherAttributes.Initialize(mainDocument, channel, attribute);
        }

        private void NotifyPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
