/*
 * Builds a merge dialog from the rooms that the imported project shares with the open one;
 * MergeData then moves the imported objects into the open project. The constructor collects the
 * room addresses already in use, makes one RoomConflict row per clash and proposes a free room
 * number for each. MergeData runs on the Merge button's click and reads each row's choice back by
 * room. It adds controllers with their outputs and inputs first, then zones, groups and rooms,
 * passing the imported objects themselves to the project's collections.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using PC_Config_Software.App;
using PC_Config_Software.Area;
using PC_Config_Software.Frescos;
using PC_Config_Software.HardwareTree;
using PC_Config_Software.Room;

namespace PC_Config_Software.ConflictManager
{
    /// <summary>
    /// Merges a project read from a controller (the Import page's merge) into the open project.
    /// A room whose area and number the open project already has is a conflict, shown as a
    /// RoomConflict row: Ignore keeps the open project's room, Overwrite puts the imported room in
    /// its place, Reassign adds it under the new number (proposed: the lowest free one), and with
    /// Update Controllers the imported controllers of that room follow it. Everything else the open
    /// project lacks is added: the controllers of networks it does not have, zones, groups and the
    /// rooms that do not conflict.
    /// </summary>
    public class ConflictManager : Form
    {
        private readonly MainDocumentClass mainDocument;
        private readonly SystemDataModel imported;

        public ConflictManager(MainDocumentClass mainDocument, SystemDataModel imported)
        {
            this.mainDocument = mainDocument;
            this.imported = imported;
            var project = mainDocument.SystemData;
            // Every area and room pair of the open project, used to find free numbers.
            var usedAreaRooms = project.Areas.Collection.SelectMany(a => a.RoomCollection.Select(r => new AreaRoom { Area = a.Id, Room = r.Id })).ToList();
            // One list shared by every row; its entries count as taken when numbers are proposed
            // below.
            var newAreaRooms = new List<AreaRoom>();
            // A clash is an imported room, other than room 0, whose area and number the open
            // project already has.
            RoomConflicts = imported.Areas.Collection
                .SelectMany(a => a.RoomCollection.Where(r => r.Id != 0 && project.GetRoom(a.Id, r.Id) != null)
                    .Select(r => new RoomConflict(a, r, usedAreaRooms, newAreaRooms) { Dock = DockStyle.Top }))
                .ToList();
            foreach (var conflict in RoomConflicts)
            {
                var reserved = usedAreaRooms.Concat(newAreaRooms).Where(a => a.Area == conflict.Area.Id).Select(a => a.Room).ToList();
                // The lowest number from 1 that is neither used nor taken in the conflict's area:
                // if that area has rooms 1, 2 and 4, the proposal is 3.
                conflict.NewRoomId = Enumerable.Range(1, int.MaxValue - 1).Select(i => (uint)i).First(i => !reserved.Contains(i));
            }

            Text = "Merge Conflicts";
            Font = WinFormFonts.ExtraSmallFont;
            ClientSize = new System.Drawing.Size(900, 320);
            var rows = new Panel { Dock = DockStyle.Fill, AutoScroll = true };
            // Top-docked controls stack with the last one added on top, so adding them in reverse
            // shows the rows in list order.
            foreach (var conflict in Enumerable.Reverse(RoomConflicts)) rows.Controls.Add(conflict);
            var buttonMerge = new Button { Text = "Merge", DialogResult = DialogResult.OK };
            var buttonCancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
            // The button's DialogResult closes the form after this handler has run the merge.
            buttonMerge.Click += (s, e) => MergeData();
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, Height = 34 };
            buttons.Controls.Add(buttonCancel);
            buttons.Controls.Add(buttonMerge);
            // The Fill panel is added first so that it takes the space the top label and the
            // bottom buttons leave.
            Controls.Add(rows);
            Controls.Add(new Label { Dock = DockStyle.Top, Height = 30, Text = "These rooms of the imported project are in the open project already. Choose for each:" });
            Controls.Add(buttons);
            CancelButton = buttonCancel;
        }

        /// <summary>One row per imported room that the open project already has.</summary>
        public List<RoomConflict> RoomConflicts { get; }

        public bool ConflictExist => RoomConflicts.Count > 0;

        public void MergeData()
        {
            var project = mainDocument.SystemData;
            // Collected before any node moves, so the room renumbering below still reaches
            // controllers that have been moved into the project.
            var importedControllers = imported.HardwareNodes.Collection.Descendants().Select(n => n.DataObject).OfType<FrescoModel>().ToList();

            // Controller nodes of networks that none of the open project's top-level nodes has;
            // ToList is needed because the loop removes them from the imported tree.
            foreach (var node in imported.HardwareNodes.Collection.Where(n => n.NodeType == Utility.Constants.HardwareNodeType.ZENROTROController
                         && project.HardwareNodes.Collection.All(p => p.DataObject?.NetworkId != n.DataObject.NetworkId)).ToList())
            {
                // Collected before Remove, so the node's outputs and inputs can still be matched
                // by parent device.
                var devices = new[] { node }.Descendants().Select(n => n.DataObject).ToList();
                node.Remove();
                project.HardwareNodes.MergeHardwareNode(null, node, false);
                foreach (var output in imported.Outputs.Collection.Where(o => devices.Contains(o.ParentDevice)).ToList()) project.Outputs.Add(output, false);
                foreach (var input in imported.Inputs.Collection.Where(i => devices.Contains(i.ParentDevice)).ToList()) project.Inputs.Add(input, false);
            }

            // Only zone ids that the project lacks are added; existing zones are left alone.
            foreach (var zone in imported.Zones.Collection.Where(z => project.Zones.GetZone(z.Id) == null).ToList())
                project.Zones.AddZone(zone, false);
            foreach (var group in imported.Groups.Collection.ToList())
            {
                var existing = project.Groups.GetGroup(group.Id);
                // A group already in the project gains only the zones it lacks, using the
                // project's zone of that id where there is one.
                if (existing == null)
                    project.AddGroup(group, false);
                else
                    foreach (var zone in group.ZoneCollection.Where(z => !existing.DoesZoneExist(z.Id)).ToList()) existing.AddZone(project.Zones.GetZone(zone.Id) ?? zone);
            }

            foreach (var area in imported.Areas.Collection)
            {
                var projectArea = project.Areas.GetArea(area.Id);
                if (projectArea == null)
                {
                    projectArea = new AreaModel { Id = area.Id, Name = area.Name };
                    project.Areas.Add(projectArea, false);
                }
                // Room 0 is never merged.
                foreach (var room in area.RoomCollection.Where(r => r.Id != 0).ToList())
                {
                    var conflict = RoomConflicts.FirstOrDefault(c => c.Room == room);
                    // No row means no clash; Ignore and Invalid match no case and keep the
                    // project's room.
                    switch (conflict?.Resolution)
                    {
                        case null:
                            projectArea.AddRoom(room);
                            break;
                        case ConflictResolution.Overwrite:
                            projectArea.RemoveRoom(room.Id);
                            projectArea.AddRoom(room);
                            break;
                        case ConflictResolution.Update:
                            // Controllers are renumbered before room.Id changes, because the
                            // filter finds them by the old number.
                            if (conflict.UpdateController)
                            {
                                foreach (var fresco in importedControllers.Where(f => f.AreaNumber == area.Id && f.RoomNumber == room.Id))
                                    fresco.RoomNumber = conflict.NewRoomId;
                            }
                            room.Id = conflict.NewRoomId;
                            projectArea.AddRoom(room);
                            break;
                    }
                }
            }
        }
    }
}
