namespace PC_Config_Software.Utility
{
    /// <summary>File versions of the controller firmware, as INFO.TXT gives them.</summary>
    public static class Firmware
    {
        /// <summary>Layouts of names.bin (INFO.TXT's NAMES version).</summary>
        public enum NamesFileVersion : byte
        {
            NamesVersion0,
            NamesVersion1,
            NamesVersion2
        }
    }
}
