namespace PC_Config_Software.Inputs
{
    /// <summary>
    /// The room warning when an input is given its controller's own room by number (room 0
    /// already means that room). Callers read DialogResult as for RoomAssignmentWarning.
    /// </summary>
    public class ExplicitRoomAssignmentWarning : RoomAssignmentWarning
    {
        public ExplicitRoomAssignmentWarning()
        {
            Controls["labelSameRoom"].Text = "This room is the room of the input's controller, which room 0 already follows.\nDo you want to assign it to this room by its number?";
        }
    }
}
