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

    /// <summary>The kind of organisation object a room conflict concerns.</summary>
    public enum AreaRoom
    {
        Area,
        Room
    }
}
