namespace FrescoService.Network
{
    /// <summary>
    /// Processor Specific Protocol methods
    /// OUTDATED class for reference
    /// </summary>
    public static class PspProtocol
    {
        /// <summary>
        /// Each method builds a text command with a leading letter; long addresses are written as 8
        /// upper-case hex digits, short addresses as hex with no padding.
        /// </summary>
        public static string Identify()
        {
            string command = $"I";
            return command;
        }
        /// <summary>
        /// The trailing 1 is always sent as the last argument.
        /// </summary>
        public static string ModuleFind(uint longaddress)
        {
            string command = $"F {longaddress.ToString("X8")} 1";
            return command;
        }

        public static string ModuleAssign(uint longaddress, byte shortaddress)
        {
            string command = $"R {longaddress.ToString("X8")} {shortaddress.ToString("X")}";
            return command;
        }

        public static string Get(string shortaddress, string parameter)
        {
            string command = $"G {shortaddress} {parameter}";
            return command;
        }

        public static string Set(string shortaddress, string parameter)
        {
            string command = $"S {shortaddress} {parameter}";
            return command;
        }
    }
}
