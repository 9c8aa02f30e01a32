/*
 * Exposes a user's name, password and firmware access level without any setters.
 */
using static PC_Config_Software.Utility.FrescoFileUtilities;

namespace PC_Config_Software.User.Model
{
    public interface IReadOnlyUser
    {
        string Name { get; }
        string Password { get; }
        FirmwareUserAccess Access { get; }
    }
}
