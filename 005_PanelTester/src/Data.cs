/*
 * Plain property bags for a panel and its modules, with no logic or validation of their own;
 * ModuleData extends PanelData, so a module carries the panel's type, serial address, short id and
 * controller version beside its own settings and readings.
 */
using System;


namespace PanelTester
{
    public class PersonalityInfo
    {
        public int PersonalityIndex { get; set; }
        public string PersonalityDescription { get; set; }
    }
    public class PanelData
    {
        public string Type { get; set; }
        public string SerialAddress { get; set; }
        public string ShortId { get; set; }
        public string ControllerVersion { get; set; }

    }
    public class ModuleData:PanelData
    {
        public int StartAddress { get; set; }
        public string FirmwareVersion { get; set; }
        public string BootVersion { get; set; }

        /// <summary>
        /// Array properties start null, and nothing here sizes them or keeps their lengths in step
        /// with Channels, so callers must allocate and index them consistently.
        /// </summary>
        public string[] Channels { get; set; }


        public CurveInfo[] Curve { get; set; }

        public PersonalityInfo[] Personality { get; set; }

        public int[] HiTrim { get; set; }
        public int[] LoTrim { get; set; }
        //a signle voltage for the module
        public string Voltage { get; set; }
        //a signle temperature for the whole module
        public string Temperature { get; set; }
        public int TotalCurrent { get; set; }

        public int[] ChannelCurrent { get; set; }
        public int[] Level { get; set; }

        /// <summary>
        /// Startup and failure settings are strings, so any numeric parsing or range checks happen
        /// where they are read or written.
        /// </summary>
        public string StartupDelayTime { get; set; }

        public string StartupHoldTime { get; set; }

        public string StartupLevel { get; set; }

        public string FailureDelayTime { get; set; }


        public string DMX { get; set; }
        public string FailureHoldTime { get; set; }

        public string FailureLevel { get; set; }

        /// <summary>
        /// Nothing here clamps HiTrim or LoTrim to these bounds.
        /// </summary>
        public int[] HiTrimMax { get; set; }
        public int[] HiTrimMin { get; set; }
        public int[] LoTrimMax { get; set; }
        public int[] LoTrimMin { get; set; }

        public int[] SelectedCurveNumber { get; set; }
        public int[] SelectedPersonalityNumber { get; set; }
    }
}
