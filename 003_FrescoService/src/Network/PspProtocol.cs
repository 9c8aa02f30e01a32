/*
 * Builds short text commands: a command letter, then space-separated fields, with numeric
 * addresses written in hexadecimal.
 */
namespace FrescoService.Network
{
    /// <summary>
    /// Processor Specific Protocol methods
    /// OUTDATED class for reference
    /// </summary>
    public static class PspProtocol
    {
        public static string Identify()
        {
            return "I";
        }
        public static string ModuleFind(uint longaddress)
        {
            // The long address is padded to eight upper-case hex digits, e.g. 0x1A2B becomes
            // 00001A2B.
            return $"F {longaddress.ToString("X8")} 1";
        }

        public static string ModuleAssign(uint longaddress, byte shortaddress)
        {
            // The short address is unpadded hex, e.g. 10 becomes A.
            return $"R {longaddress.ToString("X8")} {shortaddress.ToString("X")}";
        }

        public static string Get(string shortaddress, string parameter)
        {
            return $"G {shortaddress} {parameter}";
        }

        public static string Set(string shortaddress, string parameter)
        {
            return $"S {shortaddress} {parameter}";
        }
    }
}
