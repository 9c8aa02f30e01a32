namespace PC_Config_Software.ConflictManager
{
    /// <summary>
    /// Determines how the conflict will resolve
    /// </summary>
    public interface IConflictControlInterface
    {
        /// <summary>
        /// Gets or sets the resolution.
        /// </summary>
        ConflictResolution Resolution { get; set; }
    }
}
