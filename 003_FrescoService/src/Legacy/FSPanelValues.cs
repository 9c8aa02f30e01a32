/*
 * Mutable holder for a panel's addressing, channel and dimmer-curve settings, whose public fields
 * callers read and write directly.
 */
using System.IO.Ports;

using System.Collections.Generic;

using System.Management;


namespace FrescoService.Legacy
{
    public class FSPanelValues
    {
        public int startAdddress = 0;
        public int channelCount = 0;
        public int dimmmerChannel = 0;
        public int hiTrimChannel = 0;

        public Dictionary<int, string> dimmerCurves = new Dictionary<int, string>();

        /// <summary>
        /// The four trim maps start out null, unlike dimmerCurves, so a caller must assign them
        /// before adding entries.
        /// </summary>
        public Dictionary<int, int> hiTrimMax;
        public Dictionary<int, int> hiTrimMin;

        public Dictionary<int, int> LoTrimMax;
        public Dictionary<int, int> LoTrimMin;

    }
}
