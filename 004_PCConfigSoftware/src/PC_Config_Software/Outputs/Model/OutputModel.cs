/*
 * Holds the settings of one output as a set of read-write auto-properties. It has no validation,
 * no logic and no links between fields, so any rule about valid values or combinations must be
 * enforced by the code that fills or reads it. The values mix enums from Constants, enums from
 * FrescoFileUtilities and raw numbers.
 */
using System;
using PC_Config_Software.LibraryLoaders.ViewModel;
using PC_Config_Software.Model;
using PC_Config_Software.Utility;

namespace PC_Config_Software.Outputs.Model {
    public class OutputModel {
        /// <summary>
        /// Index and ZoneId are unsigned, so they cannot hold negative values, but nothing here
        /// checks them against an upper limit.
        /// </summary>
        public  uint                          Index                        { get; set; }
        public  uint                          ZoneId                       { get; set; }
        public  Constants.PhaseType           PhaseType                    { get; set; }
        public  int                           Threshold                    { get; set; }
        public  uint                          Avserial                     { get; set; }
        /// <summary>
        /// RelayType and DalriRioRelayType are stored independently. Nothing here keeps the two in
        /// step, so code that changes one must update the other itself.
        /// </summary>
        public  Constants.RelayType           RelayType                    { get; set; }
        public  FrescoFileUtilities.FirmwareDalriRioRelayType
                DalriRioRelayType { get; set; }
        
        /// <summary>
        /// DimmerCurve and DalriRioDimmerCurve are likewise separate fields with no link between
        /// them.
        /// </summary>
        public  Constants.DimmerCurve         DimmerCurve          { get; set; }
        public  FrescoFileUtilities.FirmwareDalriRioDimmerCurve
                DalriRioDimmerCurve { get; set; }
        
        /// <summary>
        /// Nothing here requires DimmerHighSet to be at least DimmerLowSet, or either value to fall
        /// within a range; both are signed ints.
        /// </summary>
        public int                            DimmerHighSet                { get; set; }
        public int                            DimmerLowSet                 { get; set; }
        
        public  FrescoFileUtilities.DalriRioDimmingRateType
                DimmingRateType { get; set; }
        
        public  FrescoFileUtilities.DalriRioDualZoneOffset
                DualZoneOffset { get; set; }
        
        public  FrescoFileUtilities.DalriRioFollowPhotocellMode
                FollowPhotocellMode { get; set; }
        
        /// <summary>
        /// OutputCapability holds a view-model object by reference, so a shallow copy of this model
        /// shares that object until the property is replaced.
        /// </summary>
        public  OutputCapabilityViewModel     OutputCapability             { get; set; }
        /// <summary>
        /// Both byte arrays start as null and are held by reference, so readers must handle null,
        /// and changes to an assigned array show through this property.
        /// </summary>
        public  byte[]                        NameUndefinedData            { get; set; }
        public  byte[]                        UndefinedData                { get; set; }

        public Constants.DalriRioRelayStates  AlarmInputState           { get; set; }
        public Constants.DalriRioRelayMode    RelayMode                 { get; set; }
        public Constants.DalriRioRelayStates  RelayEndState             { get; set; }
        public Constants.RelayThrowDelay    RelayThrowDelay           { get; set; }
        
        /// <summary>
        /// BACnetObjectInstance and BACnetControlId are plain unsigned numbers with no range check
        /// here.
        /// </summary>
        public uint                         BACnetObjectInstance      { get; set; }
        
        public FrescoFileUtilities.FirmwareBACnetObjectType
            BACnetAttributeType { get; set; }
        
        public FrescoFileUtilities.BACnetPriority
            BACnetPriority { get; set; }
        
        /// <summary>
        /// BACnetWriteInterval is a byte, so it holds 0 to 255; a larger int cast in an unchecked
        /// context wraps, for example 300 becomes 44.
        /// </summary>
        public byte                         BACnetWriteInterval       { get; set; }
        
        public FrescoFileUtilities.BACnetOffType
            BACnetOffType { get; set; }
        
        public FrescoFileUtilities.BACnetMappedControlAttributeType
            BACnetMappedControlAttributeType { get; set; }
        
        public FrescoFileUtilities.FirmwareBACnetControlType2
            BACnetControlType { get; set; }
        
        public uint                         BACnetControlId           { get; set; }
        /// <summary>
        /// The three strings start from "" through an implicit conversion to FixedLengthString, so
        /// a new instance has non-null values here, unlike the byte arrays.
        /// </summary>
        public FixedLengthString            Name                      { get; set; } = "";
        public FixedLengthString            AVOnString                { get; set; } = "";
        public FixedLengthString            AVOffString               { get; set; } = "";
    }
}
