namespace PC_Config_Software.Inputs.Model
{
    using System.ComponentModel;
    using FrescoUI.Utility;
    using HardwareTree;

    /// <summary>
    /// Describes type of Input
    /// </summary>
    public enum GridInputType
    {
        /// <summary>
        /// All types
        /// </summary>
        [Description("All")]
        All = 0,

        /// <summary>
        /// Basic Input
        /// </summary>
        [Description("Button")]
        Input,

        /// <summary>
        /// dalriRio Input
        /// </summary>
        [Description("dalriRio Button")]
        dalriRioInput,

        /// <summary>
        /// dalriRioSensor
        /// </summary>
        [Description("Occupancy Sensor")]
        dalriRioOccupancySensor,

        /// <summary>
        /// Scene
        /// </summary>
        [Description("Scene")]
        dalriRioScene,

        /// <summary>
        /// dalriRioDaylight
        /// </summary>
        [Description("Photocell")]
        dalriRioDaylight,

        /// <summary>
        /// Dry Contact
        /// </summary>
        [Description("Dry Contact")]
        DryContact,

        /// <summary>
        /// Analog Input
        /// </summary>
        [Description("dalriRio Analog Input")]
        dalriRioAnalogInput,

        /// <summary>
        /// BACnet Input
        /// </summary>
        [Description("BACnet Input")]
        BACnetInput
    }

    /// <summary>
    /// Describes various types of input control. Used in filtering objects.
    /// </summary>
    public enum GridInputControlType : byte
    {
        /// <summary>
        /// Any control type
        /// </summary>
        [Description("All")]
        All = 0,
        
        /// <summary>
        /// No control for objects of this type.
        /// </summary>
        [Description("None")]
        None,

        /// <summary>
        /// Control Group on object
        /// </summary>
        [Description("Group")]
        Group,

        /// <summary>
        /// Control Zone on object
        /// </summary>
        [Description("Zone")]
        Zone,

        /// <summary>
        /// Control Scene on object
        /// </summary>
        [Description("Scene")]
        Scene,
        
        /// <summary>
        /// Channel Control
        /// </summary>
        [Description("Channel")]
        Channel,
        
        /// <summary>
        /// Link Control
        /// </summary>
        [Description("Link")]
        Link,

        /// <summary>
        /// Script
        /// </summary>
        [Description("Script")]
        Script
    }
}
