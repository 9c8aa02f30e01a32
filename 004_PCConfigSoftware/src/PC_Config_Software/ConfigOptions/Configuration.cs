namespace PC_Config_Software.ConfigOptions
{
    /// <summary>Switches for testing the controller files.</summary>
    public static class Configuration
    {
        /// <summary>
        /// When set, records written without data of a newer version get a "Phat File" marker in
        /// its place, so a controller's handling of longer records can be tried. Off by default.
        /// </summary>
        public static bool CreatePhatFile { get; set; }
    }
}
