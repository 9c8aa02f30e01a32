/*
 * Describes one DMX device library entry: name, mode, manufacturer, record number, a fixed 34-byte
 * channel array and a GenericLibraryOutput. The constructor builds the array and the output first,
 * then SetDefaults writes display and DMX spans into the output's seven capability ranges. The
 * nested structs give the same seven attributes a packed lower/upper int layout.
 */
using System.Runtime.InteropServices;

namespace PC_Config_Software.LibraryLoaders
{
    public class DeviceDMXLibraryNode
    {
        public string Name { get; set; } = string.Empty;
        public string Mode { get; set; } = string.Empty;
        /// <summary>
        /// Both start at 255, the largest byte value, not at 0.
        /// </summary>
        public byte Footprint { get; set; } = 255;
        public byte ChannelCount { get; set; } = 255;

        /// <summary>
        /// SetDefaults writes into LibraryOutput, so it has to run after that object is created;
        /// Channels starts as 34 zero bytes.
        /// </summary>
        public DeviceDMXLibraryNode()
        {
            Channels = new byte[ChannelArraySize];
            LibraryOutput = new GenericLibraryOutput();

            SetDefaults();
        }

        public ushort RecordNumber { get; set; }

        public string Manufacturer { get; set; }

        public byte[] Channels { get; set; }

        public GenericLibraryOutput LibraryOutput { get; set; }

        public const int ChannelArraySize = 34;

        /// <summary>
        /// Every range gets a DMX span of 0 to 65535, the full unsigned 16-bit span, while the
        /// display spans differ. For example, intensity shows 0 to 10000 and pan shows -360 to 360.
        /// </summary>
        private void SetDefaults()
        {
            LibraryOutput.OutputCapability.IntensityRange.DisplayLow = 0;
            LibraryOutput.OutputCapability.IntensityRange.DisplayHigh = 10000;
            LibraryOutput.OutputCapability.ColorTempRange.DisplayLow = 2700;
            LibraryOutput.OutputCapability.ColorTempRange.DisplayHigh = 6500;
            LibraryOutput.OutputCapability.DeltaUVRange.DisplayLow = -100;
            LibraryOutput.OutputCapability.DeltaUVRange.DisplayHigh = 100;
            LibraryOutput.OutputCapability.PanRange.DisplayLow = -360;
            LibraryOutput.OutputCapability.PanRange.DisplayHigh = 360;
            LibraryOutput.OutputCapability.TiltRange.DisplayLow = -180;
            LibraryOutput.OutputCapability.TiltRange.DisplayHigh = 180;
            LibraryOutput.OutputCapability.ZoomRange.DisplayLow = 0;
            LibraryOutput.OutputCapability.ZoomRange.DisplayHigh = 100;
            LibraryOutput.OutputCapability.FocusRange.DisplayLow = 0;
            LibraryOutput.OutputCapability.FocusRange.DisplayHigh = 100;

            LibraryOutput.OutputCapability.IntensityRange.DMXLow = 0;
            LibraryOutput.OutputCapability.IntensityRange.DMXHigh = 65535;
            LibraryOutput.OutputCapability.ColorTempRange.DMXLow = 0;
            LibraryOutput.OutputCapability.ColorTempRange.DMXHigh = 65535;
            LibraryOutput.OutputCapability.DeltaUVRange.DMXLow = 0;
            LibraryOutput.OutputCapability.DeltaUVRange.DMXHigh = 65535;
            LibraryOutput.OutputCapability.PanRange.DMXLow = 0;
            LibraryOutput.OutputCapability.PanRange.DMXHigh = 65535;
            LibraryOutput.OutputCapability.TiltRange.DMXLow = 0;
            LibraryOutput.OutputCapability.TiltRange.DMXHigh = 65535;
            LibraryOutput.OutputCapability.ZoomRange.DMXLow = 0;
            LibraryOutput.OutputCapability.ZoomRange.DMXHigh = 65535;
            LibraryOutput.OutputCapability.FocusRange.DMXLow = 0;
            LibraryOutput.OutputCapability.FocusRange.DMXHigh = 65535;
        }

        /// <summary>
        /// Sequential layout with Pack = 1 keeps the fields in declared order with no padding. Each
        /// Limits is 8 bytes, so this struct is 7 × 8 = 56 bytes.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        internal struct AttributeLimitsStruct
        {
            public Limits Intensity;
            public Limits ColorTemp;
            public Limits DeltaUV;
            public Limits Pan;
            public Limits Tilt;
            public Limits Zoom;
            public Limits Focus;
        }

        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        internal struct Limits
        {
            public int Lower;
            public int Upper;
        }
    }
}
