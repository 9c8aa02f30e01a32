/*
 * Reports duplicated ADR objects on each ADR server as warnings, and each warning carries a fix
 * that deletes an object. Two objects clash when they share an object type and an object id. An
 * object is also flagged when its zone already belongs to a group that a Group-type object on the
 * same server covers. The two predicate builders can also be used on their own.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PC_Config_Software.ADR;
using PC_Config_Software.App;
using PC_Config_Software.Utility;
using PC_Config_Software.Validation.ViewModel;

namespace PC_Config_Software.Validation
{
    public static class ValidateAdr
    {
        /// <summary>
        /// Matches any other object of the same type with the given id; comparing Id keeps vm from
        /// matching itself.
        /// </summary>
        public static Func<AdrObjectViewModel, bool> ObjectIdIsDuplicatedValidator(AdrObjectViewModel vm,
            uint objectId) =>
            other =>
                other.ObjectType == vm.ObjectType && other.ObjectId == objectId && !Equals(other.Id, vm.Id);

        public static Func<AdrObjectViewModel, bool> ZoneIdIsDuplicatedValidator(SystemDataModel systemData, uint zoneId)
        {
            return other =>
                other.ObjectType == FrescoFileUtilities.FirmwareControlType2.Group &&
                (systemData.Groups.GetGroup(other.GroupId)?.DoesZoneExist(zoneId) ?? false);
        }

        public static IEnumerable<ValidateErrorViewModel> Check(SystemDataModel systemData)
        {
            return systemData.AdrEditorViewModel.AdrServers.Bind(s => Check(s, systemData));
        }

        public static IEnumerable<ValidateErrorViewModel> Check(AdrServerConfigurationViewModel server,
            SystemDataModel systemData)
        {
            // Tuple compares by value, so objects with equal type and id fall into one group; only
            // groups with two or more members are kept.
            var errorGroupsList = server.AdrObjectViews
                .GroupBy(s => new Tuple<FrescoFileUtilities.FirmwareControlType2, uint>(s.ObjectType, s.ObjectId))
                .Where(s => s.Count() > 1)
                .ToList();


            foreach (var group in errorGroupsList)
            {
                foreach (var o in group)
                {
                    yield return new ValidateErrorViewModel(ValidationErrorType.InvalidAdr,
                        ValidationErrorSeverity.Warning, $"ADR Object {o.Id} on Network {server.NetworkId}",
                        $"This object's {group.Key.Item1} {o.ObjectName} overlaps with ADR Objects {String.Join(",", group.Where(y => !Equals(y.Id, o.Id)).Select(y => y.Id))}",
                        () =>
                        {
                            // The fix repeats the duplicate check when it runs, so applying every
                            // fix in a group leaves one survivor: if A, B and C share an id,
                            // deleting A and B leaves C with no match, and C's fix does nothing.
                            if (server.AdrObjectViews.Any(ObjectIdIsDuplicatedValidator(o, o.ObjectId)))
                                server.Delete(o);
                        });
                }
            }


            foreach (var o in server.AdrObjectViews.Where(x => server.AdrObjectViews.Any(ZoneIdIsDuplicatedValidator(systemData, x.ZoneId))))
            {
                yield return new ValidateErrorViewModel(ValidationErrorType.InvalidAdr,
                    ValidationErrorSeverity.Warning, $"ADR Object {o.Id} on Network {server.NetworkId}",
                    $"This object's zone {o.ObjectName} is already covered by group {systemData.GetGroupContainingZone(o.ZoneId).FormattedName}",
                    () => server.Delete(o));
            }
        }
    }
}
