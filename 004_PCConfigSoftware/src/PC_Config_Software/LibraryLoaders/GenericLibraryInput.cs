using System;
using System.Xml;
using PC_Config_Software.Utility;

namespace PC_Config_Software.LibraryLoaders
{
    /// <summary>One library input of a device model: its switch type, which settings it has, and how many times it repeats.</summary>
    public class GenericLibraryInput
    {
        public int Repeats { get; set; }
        public FrescoFileUtilities.FirmwareInputType SwitchType { get; set; } = FrescoFileUtilities.FirmwareInputType.Invalid;
        public bool HasTimeout { get; set; }
        public bool HasPhotocellSetPoint { get; set; }
        public bool HasMicrophonics { get; set; }
        public bool HasMicrophonicsGracePeriod { get; set; }

        /// <summary>Reads the input element's attributes; a missing one keeps its default.</summary>
        public void LoadFromXML(XmlNode node)
        {
            string Attr(string key) => node.Attributes?[key]?.Value;
            if (Attr("repeat") != null) Repeats = Convert.ToInt32(Attr("repeat"));
            if (Attr("type") != null) SwitchType = (FrescoFileUtilities.FirmwareInputType)Enum.Parse(typeof(FrescoFileUtilities.FirmwareInputType), Attr("type"), true);
            if (Attr("timeout") != null) HasTimeout = Convert.ToBoolean(Attr("timeout"));
            if (Attr("setpoint") != null) HasPhotocellSetPoint = Convert.ToBoolean(Attr("setpoint"));
            if (Attr("microphonics") != null) HasMicrophonics = Convert.ToBoolean(Attr("microphonics"));
            if (Attr("gracePeriod") != null) HasMicrophonicsGracePeriod = Convert.ToBoolean(Attr("gracePeriod"));
        }
    }
}
