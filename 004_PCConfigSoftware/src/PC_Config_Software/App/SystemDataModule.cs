using System.Linq;
using PC_Config_Software.Inputs.ViewModel;
using PC_Config_Software.Room;

namespace PC_Config_Software.App
{
    /// <summary>Room look-ups and removal over the whole project.</summary>
    public static class SystemDataModule
    {
        /// <summary>The room an input's channel or scene control acts in; a room the project lacks has no channels or scenes.</summary>
        public static RoomModel GetRoom(SystemDataModel systemData, InputViewModel input)
        {
            return systemData.GetRoom(0, input.RoomId) ?? new RoomModel(input.RoomId);
        }

        /// <summary>Removes the room, with its scenes and channels, from its area and clears the inputs that act in it.</summary>
        public static void RemoveRoom(SystemDataModel systemData, RoomModel room)
        {
            var area = systemData.Areas.Collection.FirstOrDefault(a => a.RoomCollection.Contains(room));
            if (area == null) return;

            // The overload taking the room also clears its scenes and channel assignments.
            area.RemoveRoom(room);
            foreach (var input in systemData.Inputs.Collection.Where(i => i.RoomId == room.Id))
                input.RoomId = 0;
        }
    }
}
