namespace PC_Config_Software.ConflictManager
{
    /// <summary>What a merge does with an imported object whose id is already in the project.</summary>
    public enum ConflictResolution
    {
        Invalid,
        Ignore,
        Overwrite,
        Update
    }

    /// <summary>A room address (area and room number); equal when both numbers are.</summary>
    public struct AreaRoom
    {
        public byte Area { get; set; }
        public uint Room { get; set; }
    }
}
