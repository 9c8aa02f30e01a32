/*
 * Three states a control can be in: enabled, disabled or read-only.
 */
namespace PC_Config_Software.CustomControls
{
    using System.ComponentModel;

    public enum EnableEnum
    {
        Enabled = 0,
        Disabled = 1,
        ReadOnly = 2
    }
}
