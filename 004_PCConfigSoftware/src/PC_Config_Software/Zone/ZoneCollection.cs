/*
 * Keeps the project's zones in two stores, a sorted list for binding and an id-keyed dictionary
 * for lookup. It also rewrites every reference to a zone elsewhere in the system data when that
 * zone is deleted or renumbered. Adding and clearing go through InternalAddZone, and removing
 * through InternalRemoveZone, so both stores change together; a new or cleared collection holds
 * the Unassigned zone under Constants.ZoneNotSet. RemoveZoneAssignments and
 * ChangeZoneIdAndAssignments visit groups, hardware inputs and outputs, room channel assignments,
 * script trees, schedule events and BACnet objects in turn. Changes are announced through
 * RaisePropertyChanged with names that are not properties, such as EVENT_ZONES_UPDATED.
 */
using GalaSoft.MvvmLight;
using PC_Config_Software.App;
using PC_Config_Software.Outputs.ViewModel;
using PC_Config_Software.Utility;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Data;
using System.Xml;

namespace PC_Config_Software.Zone
{
    public class ZoneCollection : ViewModelBase
    {
        /// <summary>
        /// List the UI binds to; it holds the same ZoneModel objects as Lookup, and ZoneModel
        /// orders itself by Id through CompareTo.
        /// </summary>
        public SortedObservableCollection<ZoneModel> Collection { get; } = new SortedObservableCollection<ZoneModel>();

        /// <summary>
        /// Finds a zone by id in one step. Dictionary.Add throws on a repeated id, which is what
        /// stops a duplicate in InternalAddZone before Collection is touched.
        /// </summary>
        Dictionary<uint, ZoneModel> Lookup { get; } = new Dictionary<uint, ZoneModel>();

        public const String XmlNodeName = "zone_collection";
        /// <summary>
        /// Set by AddZone to hold back EVENT_ZONES_UPDATED; AddZone puts the earlier value back on
        /// both of its return paths.
        /// </summary>
        bool updating;
        private ICollectionView collectionViewSource;

        public ICollectionView CollectionView
        {
            // Made on first read (WPF bindings only), so the collection also works where WPF cannot load.
            get { return collectionViewSource ?? (collectionViewSource = new CollectionViewSource { Source = Collection }.View); }
            // A new view raises a change notice only when it is a different object from the
            // current one.
            set
            {
                if (Equals(collectionViewSource, value))
                {
                    return;
                }

                collectionViewSource = value;
                RaisePropertyChanged(nameof(CollectionView));
            }
        }

        /// <summary>
        /// Includes the Unassigned zone, so a collection with no user zones reports 1.
        /// </summary>
        public int Count
        {
            get { return Collection.Count; }
        }

        /// <summary>
        /// Seeds the Unassigned zone so every collection starts with it.
        /// </summary>
        public ZoneCollection()
        {
            InternalAddZone(new ZoneModel(Constants.ZoneNotSet, "Unassigned"));
        }

        /// <summary>
        /// Same text as ZoneModel.DefaultName, e.g. 12 gives "Zone 12".
        /// </summary>
        public static String GetNewName(UInt32 zoneId)
        {
            return "Zone " + zoneId;
        }

        /// <summary>
        /// Both stores are emptied before the Unassigned zone is added back; emptying only one
        /// would leave an id in Lookup that makes the next add of that id throw.
        /// </summary>
        public void Clear()
        {
            Collection.Clear();
            Lookup.Clear();

            InternalAddZone(new ZoneModel(Constants.ZoneNotSet, "Unassigned"));
        }

        /// <summary>
        /// Returns null when no zone has the id, including ids that were never used.
        /// </summary>
        public ZoneModel GetZone(UInt32 zoneId)
        {
            ZoneModel returnValue;

            if (Lookup.TryGetValue(zoneId, out returnValue))
                return returnValue;
            else
                return null;
        }

        public UInt32 GetNewZoneUniqueId()
        {
            // A zone id starts at 1
            UInt32 newUniqueId = 1;

            // Stops at the first id no zone uses, so ids 1, 2 and 4 give 3, and an empty run
            // from 1 gives 1. The Unassigned zone has the largest id, so it never
            // fills a gap.
            while (Collection.Any(z => z.Id == newUniqueId))
                newUniqueId++;
            // The id is not reserved; two calls before an AddZone return the same value.
            return newUniqueId;
        }


        /// <summary>
        /// Lookup goes first so a duplicate id throws before Collection changes, leaving both
        /// stores as they were.
        /// </summary>
        void InternalAddZone(ZoneModel zone)
        {
            Lookup.Add(zone.Id, zone);
            Collection.Add(zone);
        }

        /// <summary>
        /// Lookup is keyed by the zone's current Id, so the zone must still carry the id it is
        /// filed under.
        /// </summary>
        internal void InternalRemoveZone(ZoneModel zone)
        {
            Lookup.Remove(zone.Id);
            Collection.Remove(zone);
        }


        /// <summary>
        /// Returns false and adds nothing when a zone with the same id already exists.
        /// EVENT_ZONES_UPDATED is raised only when raiseEvent is true and updating was false on
        /// entry; passing false lets a caller add several zones without a notice for each.
        /// </summary>
        public bool AddZone(ZoneModel zone, bool raiseEvent = true)
        {
            bool originalUpdating = updating;

            if (!raiseEvent) updating = true;

            // Check to see if the zone already exists
            if (DoesZoneExist(zone))
            {
                updating = originalUpdating;
                return false;
            }

            // updating is held true around the insert and then put back, so the check below sees
            // the value from entry or from raiseEvent rather than anything set during the insert.
            bool cachedUpdating = updating;
            updating = true;
            InternalAddZone(zone);
            updating = cachedUpdating;

            if (updating == false)
                RaisePropertyChanged("EVENT_ZONES_UPDATED");

            updating = originalUpdating;

            return true;
        }

        /// <summary>
        /// Matches by Id alone; a zone with a different name but the same id counts as existing.
        /// </summary>
        public bool DoesZoneExist(ZoneModel zoneToTest)
        {
            return Lookup.ContainsKey(zoneToTest.Id);
        }

        /// <summary>
        /// Compares zones pair by pair at the same index, so both collections must be in the same
        /// order. A different count, for example one side missing the Unassigned zone, returns
        /// false at once.
        /// </summary>
        public bool IsEqual(object value)
        {
            if (value == null) return false;
            if (value.GetType() != GetType()) return false;
            ZoneCollection zc = (ZoneCollection)value;
            if (Count != zc.Count) return false;

            for (int i = 0; i < Count; i++)
                if (!Collection[i].Equals(zc.Collection[i])) return false;

            return true;
        }

        /// <summary>
        /// Writes one zone_collection element with a child for each zone except Unassigned; a
        /// collection with only that zone writes an empty element.
        /// </summary>
        public void SaveToXml(XmlWriter writer)
        {
            writer.WriteStartElement(XmlNodeName);
            for (int i = 0; i < Count; i++)
            {
                // We do not need to write out the unasigned zone
                if (Collection[i].Id != Constants.ZoneNotSet)
                    Collection[i].SaveToXml(writer);
            }
            writer.WriteEndElement();
        }

        /// <summary>
        /// Adds each child node as a zone on top of what is already held, without clearing first.
        /// Lookup.Add throws on any id already present, including the Unassigned zone from the
        /// constructor, which is why SaveToXml leaves that zone out. Returns true whenever it
        /// reaches the end.
        /// </summary>
        public bool LoadFromXml(XmlNode xmlNode)
        {
            if (xmlNode.HasChildNodes)
            {
                foreach (XmlNode node in xmlNode.ChildNodes)
                {
                    ZoneModel sc = ZoneModel.LoadFromXml(node);
                    InternalAddZone(sc);
                }
            }

            // Raised even when the node has no children and nothing was added.
            RaisePropertyChanged("EVENT_ZONES_UPDATED");

            return true;
        }

        /// <summary>
        /// Clears every reference to zoneId across the system data but leaves the zone itself in
        /// this collection. Outputs are reset to ZoneNotSet, inputs and room channel targets to
        /// UInt32.MaxValue with an empty type. Script nodes, schedule events and BACnet objects
        /// tied to the zone are deleted outright.
        /// </summary>
        public void RemoveZoneAssignments(UInt32 zoneId, SystemDataModel systemData)
        {
            systemData.Groups.RemoveZoneFromGroup(zoneId);

            RemoveAllInputsAndOutputsForAZone(zoneId, systemData);

            // Room channel assignment zone id remove
            foreach (var area in systemData.Areas.Collection)
            {
                foreach (var room in area.RoomCollection)
                {
                    foreach (var channelAssignment in room.ChannelAssignmentCollection)
                    {
                        if (channelAssignment.TargetType == Constants.ChannelTargetTypeEnum.Zone)
                        {
                            if (channelAssignment.TargetId == zoneId)
                            {
                                // MaxValue with type NA marks the channel as having no target;
                                // both fields change together so no channel is left typed as Zone
                                // with an invalid id.
                                channelAssignment.TargetId = UInt32.MaxValue;
                                channelAssignment.TargetType = Constants.ChannelTargetTypeEnum.NA;
                            }
                        }
                    }
                }
            }

            DeleteZoneIdInScripts(zoneId, systemData);

            // Event zone id remove
            foreach (var eventListViewModel in systemData.Schedules.ScheduleCollection)
            {
                // i advances only when the current event is kept. The loop relies on Delete
                // removing the event from Collection, so the next event moves into slot i and is
                // checked on the next pass.
                int i = 0;
                while (i < eventListViewModel.Collection.Count)
                {
                    if (eventListViewModel.Collection[i].ObjectType == Schedule.Model.ObjectType.Zone && eventListViewModel.Collection[i].ObjectId == zoneId)
                    {
                        eventListViewModel.Delete(eventListViewModel.Collection[i]);
                    }
                    else
                    {
                        i++;
                    }
                }
            }

            // BACNet remove object with zone id
            {
                // Same index pattern as the schedule loop: RemoveAt shifts the next object into
                // slot i, so i is left unchanged after a removal.
                int i = 0;
                while (i < systemData.BACNet.Collection.Count)
                {
                    if (systemData.BACNet.Collection[i].ObjectType == FirmwareObjType.OBJ_TYPE_ZONE && systemData.BACNet.Collection[i].ZoneId == zoneId)
                    {
                        systemData.BACNet.Collection.RemoveAt(i);
                    }
                    else
                    {
                        i++;
                    }
                }
            }
        }

        /// <summary>
        /// Walks each top-level script tree; matching nodes are removed in place through
        /// ScriptsModule.DeleteScriptNode.
        /// </summary>
        public bool DeleteZoneIdInScripts(UInt32 oldZoneId, SystemDataModel systemData)
        {
            // Call recursive function to do all the work
            bool returnValue = false;
            foreach (var scriptObject in systemData.ScriptCollection)
            {
                RecursiveDeleteZoneIdInScripts(oldZoneId, scriptObject, systemData);
            }
            return returnValue;
        }

        /// <summary>
        /// Renumbers one zone only; groups, hardware, scripts, schedules and BACnet objects keep
        /// the old id. When no zone has originalZoneId nothing changes, but the ChangeZoneId notice
        /// is still raised.
        /// </summary>
        public void ChangeZoneId(UInt32 originalZoneId, UInt32 newZoneId)
        {
            ZoneModel zone = GetZone(originalZoneId);
            if (zone != null)
            {
                // A name that matches the current default is cleared so the name stays derived
                // from the id; after the change to 7 the zone shows "Zone 7" rather than a stored
                // "Zone 3".
                if (zone.Name == zone.DefaultName)
                {
                    zone.Name = String.Empty;
                }

                zone.Id = newZoneId;
                // Removing newZoneId as well keeps Add from throwing when another zone already has
                // that id. That other zone then stays in Collection but can no longer be found
                // through GetZone. When both ids are equal, the entry is simply re-added.
                Lookup.Remove(originalZoneId);
                Lookup.Remove(newZoneId);
                Lookup.Add(zone.Id, zone);
            }
            RaisePropertyChanged("ChangeZoneId");
        }

        /// <summary>
        /// Renumbers the zone and moves every reference from originalZoneId to newZoneId, e.g. 3 to
        /// 8 turns outputs, inputs, channels, script nodes, schedule events and BACnet objects on
        /// zone 3 into zone 8. Unlike ChangeZoneId it keeps the stored name. References are moved
        /// even when no zone had originalZoneId.
        /// </summary>
        public void ChangeZoneIdAndAssignments(UInt32 originalZoneId, UInt32 newZoneId, SystemDataModel systemData)
        {
            ZoneModel zone = GetZone(originalZoneId);
            if (zone != null)
            {
                zone.Id = newZoneId;
                Lookup.Remove(originalZoneId);
                Lookup.Remove(newZoneId);
                Lookup.Add(zone.Id, zone);
            }

            ChangeAllInputsAndOutputsForAZone(originalZoneId, newZoneId, systemData);

            // Room channel assignment zone id change
            foreach (var area in systemData.Areas.Collection)
            {
                foreach (var room in area.RoomCollection)
                {
                    foreach (var channelAssignment in room.ChannelAssignmentCollection)
                    {
                        if (channelAssignment.TargetType == Constants.ChannelTargetTypeEnum.Zone)
                        {
                            if (channelAssignment.TargetId == originalZoneId)
                            {
                                channelAssignment.TargetId = newZoneId;
                            }
                        }
                    }
                }
            }

            ChangeZoneIdInScripts(originalZoneId, newZoneId, systemData);

            // Event zone id change
            foreach (var eventListViewModel in systemData.Schedules.ScheduleCollection)
            {
                for (int i = 0; i < eventListViewModel.Collection.Count; i++)
                {
                    if (eventListViewModel.Collection[i].ObjectType == Schedule.Model.ObjectType.Zone && eventListViewModel.Collection[i].ObjectId == originalZoneId)
                    {
                        eventListViewModel.Collection[i].ObjectId = newZoneId;
                    }
                }
            }

            // BACNet change object zone id
            {
                for (int i = 0; i < systemData.BACNet.Collection.Count; i++)
                {
                    if (systemData.BACNet.Collection[i].ObjectType == FirmwareObjType.OBJ_TYPE_ZONE && systemData.BACNet.Collection[i].ZoneId == originalZoneId)
                    {
                        systemData.BACNet.Collection[i].ZoneId = newZoneId;
                    }
                }
            }

            RaisePropertyChanged("ChangeZoneIdAndAssignments");
        }

        /// <summary>
        /// Walks the tree children first, then the node itself. It returns true only when this node
        /// was deleted, which tells the parent's loop that Children has shifted. Ids are matched as
        /// decimal text, e.g. zone 12 matches "12". Condition nodes are matched on ObjectID, Set
        /// and Get nodes on TargetID. The DataType test decides which cast is used.
        /// </summary>
        bool RecursiveDeleteZoneIdInScripts(UInt32 oldZoneId, Scripts.ViewModel.TreeViewItemViewModel currentNode, SystemDataModel systemData)
        {
            int i = 0;
            while (i < currentNode.Children.Count)
            {
                // Call with children
                // If child is deleted, don't increment to process next child node
                if (RecursiveDeleteZoneIdInScripts(oldZoneId, currentNode.Children[i], systemData) == false)
                    i++;
            }

            if (currentNode.DataType == Scripts.ViewModel.TreeViewItemViewModel.TaskItemType.Condition)
            {
                if (((Scripts.ViewModel.ConditionViewModel)currentNode).ObjectType == Scripts.Model.SubTaskModel.ObjectTypes.Zone)
                {
                    if (((Scripts.ViewModel.ConditionViewModel)currentNode).ObjectID == oldZoneId.ToString())
                    {
                        Scripts.ScriptsModule.DeleteScriptNode(currentNode);
                        return true;
                    }
                }
            }
            else if (currentNode.DataType == Scripts.ViewModel.TreeViewItemViewModel.TaskItemType.Set)
            {
                if (((Scripts.ViewModel.SetViewModel)currentNode).ObjectType == Scripts.Model.SubTaskModel.ObjectTypes.Zone)
                {
                    if (((Scripts.ViewModel.SetViewModel)currentNode).TargetID == oldZoneId.ToString())
                    {
                        Scripts.ScriptsModule.DeleteScriptNode(currentNode);
                        return true;
                    }
                }
            }
            else if (currentNode.DataType == Scripts.ViewModel.TreeViewItemViewModel.TaskItemType.Get)
            {
                if (((Scripts.ViewModel.GetViewModel)currentNode).ObjectType == Scripts.Model.SubTaskModel.ObjectTypes.Zone)
                {
                    if (((Scripts.ViewModel.GetViewModel)currentNode).TargetID == oldZoneId.ToString())
                    {
                        Scripts.ScriptsModule.DeleteScriptNode(currentNode);
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Walks each top-level script tree and rewrites matching ids in place.
        /// </summary>
        bool ChangeZoneIdInScripts(UInt32 oldZoneId, UInt32 newZoneId, SystemDataModel systemData)
        {
            // Call recursive function to do all the work
            bool returnValue = false;
            foreach (var scriptObject in systemData.ScriptCollection)
            {
                RecursiveChangeZoneIdInScripts(oldZoneId, newZoneId, scriptObject);
            }
            return returnValue;
        }

        /// <summary>
        /// A foreach over Children is enough here because nodes are only edited, never removed.
        /// Every matching node is rewritten, and the parent ignores the true returned by a match.
        /// </summary>
        bool RecursiveChangeZoneIdInScripts(UInt32 oldZoneId, UInt32 newZoneId, Scripts.ViewModel.TreeViewItemViewModel currentNode)
        {
            foreach (var childScript in currentNode.Children)
            {
                RecursiveChangeZoneIdInScripts(oldZoneId, newZoneId, childScript);
            }

            if (currentNode.DataType == Scripts.ViewModel.TreeViewItemViewModel.TaskItemType.Condition)
            {
                if (((Scripts.ViewModel.ConditionViewModel)currentNode).ObjectType == Scripts.Model.SubTaskModel.ObjectTypes.Zone)
                {
                    if (((Scripts.ViewModel.ConditionViewModel)currentNode).ObjectID == oldZoneId.ToString())
                    {
                        ((Scripts.ViewModel.ConditionViewModel)currentNode).ObjectID = newZoneId.ToString();
                        return true;
                    }
                }
            }
            else if (currentNode.DataType == Scripts.ViewModel.TreeViewItemViewModel.TaskItemType.Set)
            {
                if (((Scripts.ViewModel.SetViewModel)currentNode).ObjectType == Scripts.Model.SubTaskModel.ObjectTypes.Zone)
                {
                    if (((Scripts.ViewModel.SetViewModel)currentNode).TargetID == oldZoneId.ToString())
                    {
                        ((Scripts.ViewModel.SetViewModel)currentNode).TargetID = newZoneId.ToString();
                        return true;
                    }
                }
            }
            else if (currentNode.DataType == Scripts.ViewModel.TreeViewItemViewModel.TaskItemType.Get)
            {
                if (((Scripts.ViewModel.GetViewModel)currentNode).ObjectType == Scripts.Model.SubTaskModel.ObjectTypes.Zone)
                {
                    if (((Scripts.ViewModel.GetViewModel)currentNode).TargetID == oldZoneId.ToString())
                    {
                        ((Scripts.ViewModel.GetViewModel)currentNode).TargetID = newZoneId.ToString();
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Returns true when any top-level hardware node's own inputs or outputs changed.
        /// </summary>
        bool RemoveAllInputsAndOutputsForAZone(UInt32 zoneId, SystemDataModel systemData)
        {
            bool returnValue = false;

            // Search through hardware list
            foreach (var hardwareNode in systemData.HardwareNodes.Collection)
            {
                if (RecursiveRemoveInputsAndOutputForAZone(hardwareNode, zoneId, systemData))
                {
                    returnValue = true;
                }
            }

            return returnValue;
        }

        /// <summary>
        /// Changes made on sub nodes do not count toward the returned flag, which covers only this
        /// node's own outputs and inputs.
        /// </summary>
        bool RecursiveRemoveInputsAndOutputForAZone(HardwareTree.HardwareNode node, UInt32 zoneId, SystemDataModel systemData)
        {
            bool returnValue = false;

            var outputs = systemData.Outputs.GetOutputs(node.DataObject);
            foreach (OutputViewModel output in outputs)
            {
                if (output.ZoneId == zoneId)
                {
                    // Outputs go back to ZoneNotSet, while inputs further down are reset to
                    // UInt32.MaxValue.
                    output.ZoneId = Constants.ZoneNotSet;
                    returnValue = true;
                }

                // Checked on its own, apart from the ZoneId test above, so an output that both
                // belongs to the zone and controls it is cleared in both places.
                if (output.OutputType == Constants.OutputTypeEnum.BACnetOutput)
                {
                    if (output.BACnetControlType == FrescoFileUtilities.FirmwareBACnetControlType2.Zone)
                    {
                        if (output.BACnetControlId == zoneId)
                        {
                            output.BACnetControlId = Constants.ZoneNotSet;
                            output.BACnetControlType = FrescoFileUtilities.FirmwareBACnetControlType2.None;
                            returnValue = true;
                        }
                    }
                }
            }

            var inputs = systemData.Inputs.GetInputs(node.DataObject);
            // A null from GetInputs skips the input pass for this node; outputs have no such
            // check.
            if (inputs != null)
            {
                foreach (var input in inputs)
                {
                    if (input.ControlType == FrescoFileUtilities.FirmwareControlType2.Zone)
                    {
                        if (input.ObjectId == zoneId)
                        {
                            // Id, control type and attribute type are reset together so the input
                            // keeps no partial reference to the zone.
                            input.ObjectId = UInt32.MaxValue;
                            input.ControlType = FrescoFileUtilities.FirmwareControlType2.None;
                            input.ControlAttributeType = FrescoFileUtilities.FirmwareControlAttributeType.None;
                            returnValue = true;
                        }
                    }
                }
            }

            // Search sub nodes          
            foreach (HardwareTree.HardwareNode hardwareInsideNode in node.Nodes)
            {
                RecursiveRemoveInputsAndOutputForAZone(hardwareInsideNode, zoneId, systemData);
            }

            return returnValue;
        }


        /// <summary>
        /// Returns true when any top-level hardware node's own inputs or outputs were renumbered.
        /// </summary>
        bool ChangeAllInputsAndOutputsForAZone(UInt32 originalZoneId, UInt32 newZoneId, SystemDataModel systemData)
        {
            bool returnValue = false;

            // Search through hardware list
            foreach (var hardwareNode in systemData.HardwareNodes.Collection)
            {
                if (RecursiveChangeInputsAndOutputForAZone(hardwareNode, originalZoneId, newZoneId, systemData))
                {
                    returnValue = true;
                }
            }

            return returnValue;
        }

        /// <summary>
        /// Does the same work as RecursiveRemoveInputsAndOutputForAZone but rewrites ids instead of
        /// clearing them, and leaves control types as they are. As there, the returned flag covers
        /// only this node.
        /// </summary>
        bool RecursiveChangeInputsAndOutputForAZone(HardwareTree.HardwareNode node, UInt32 originalZoneId, UInt32 newZoneId, SystemDataModel systemData)
        {
            bool returnValue = false;

            var outputs = systemData.Outputs.GetOutputs(node.DataObject);

            foreach (OutputViewModel output in outputs)
            {
                if (output.ZoneId == originalZoneId)
                {
                    output.ZoneId = newZoneId;
                    returnValue = true;
                }

                if (output.OutputType == Constants.OutputTypeEnum.BACnetOutput)
                {
                    if (output.BACnetControlType == FrescoFileUtilities.FirmwareBACnetControlType2.Zone)
                    {
                        if (output.BACnetControlId == originalZoneId)
                        {
                            output.BACnetControlId = newZoneId;
                            returnValue = true;
                        }
                    }
                }
            }

            var inputs = systemData.Inputs.GetInputs(node.DataObject);
            if (inputs != null)
            {
                foreach (var input in inputs)
                {
                    if (input.ControlType == FrescoFileUtilities.FirmwareControlType2.Zone)
                    {
                        if (input.ObjectId == originalZoneId)
                        {
                            input.ObjectId = newZoneId;
                            returnValue = true;
                        }
                    }
                }
            }

            // Search sub nodes          
            foreach (HardwareTree.HardwareNode hardwareInsideNode in node.Nodes)
            {
                RecursiveChangeInputsAndOutputForAZone(hardwareInsideNode, originalZoneId, newZoneId, systemData);
            }

            return returnValue;
        }
    }
}
