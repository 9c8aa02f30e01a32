namespace PC_Config_Software.Frescos
{
    /// <summary>
    /// Whether daylight savings time is enabled.
    /// </summary>
    public enum DSTActivationMode
    {
        /// <summary>
        /// Daylight savings time disabled.
        /// </summary>
        Off = 0,

        /// <summary>
        /// Daylight savings time enabled.
        /// </summary>
        On = 1
    }
}
