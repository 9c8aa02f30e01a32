/*
 * Severity levels rise from NoError 0 through Note and Warning to Critical 3, so they compare
 * numerically.
 */
namespace PC_Config_Software.Validation
{
    public enum ValidationErrorSeverity
    {
        NoError = 0,
        Note,
        Warning,
        Critical
    }
}
