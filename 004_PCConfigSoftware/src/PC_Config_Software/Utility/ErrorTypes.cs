/*
 * Names error categories, each with a Description attribute holding readable label text. The
 * members take implicit values counting up from zero, so inserting one renumbers every member
 * after it.
 */
using System.ComponentModel;

namespace PC_Config_Software.Utility
{
    public enum ErrorTypes
    {
        [Description("Incompatible Version")]
        IncompatibleVersion,
        [Description("File Error")]
        FileError,
        [Description("Invalid Data")]
        InvalidData,
        [Description("Missing Data")]
        MissingData,
        [Description("Corrupted Data")]
        CorruptedData,
        [Description("Not Supported")]
        NotSupported,
        [Description("Library entry not found")]
        LibraryEntryMissingError,
        [Description("Error")]
        GeneralError
    }
}
