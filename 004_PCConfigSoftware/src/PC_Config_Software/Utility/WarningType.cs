/*
 * Names two warning styles: Blink and Dim.
 */
namespace PC_Config_Software.Utility
{
    public enum WarningType
    {
        Blink,
        Dim
    }
}
