using System;
using CommandLine;

namespace EldaLia
{
    /// <summary>
    /// Arguments App reads at start: the controllers' UDP port and the project whose passphrases are used.
    /// </summary>
    public class CommandLineOptions
    {
        [Option('p', "port", Default = (ushort)61680, HelpText = "UDP port of the controllers")]
        public ushort Port { get; set; }

        [Option("projectId", HelpText = "Project id used for encrypted controllers")]
        public Guid? ProjectId { get; set; }
    }
}
