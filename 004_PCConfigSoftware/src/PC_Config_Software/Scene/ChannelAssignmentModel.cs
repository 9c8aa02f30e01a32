/*
 * Represents one channel of a scene: its zero-based number, the zone or group it targets, and its
 * dimming and shade flags. Each property setter raises a property-change notification when the
 * value changes. SaveToXml writes these values as attributes of one element, and LoadFromXml reads
 * them back. GetChannelCapability resolves what the target can output from the system data.
 * Ordering, Equals and GetHashCode use the channel number alone, while IsEqual compares most of
 * the stored fields.
 */
using PC_Config_Software.App;
using PC_Config_Software.LibraryLoaders.ViewModel;
using PC_Config_Software.Utility;
using System;
using System.Xml;

namespace PC_Config_Software.Scene
{
    /// <summary>
    /// Two notions of equality sit side by side: Equals, CompareTo and GetHashCode key on
    /// ChannelNumber only, so collections treat two records with the same number as duplicates;
    /// IsEqual compares content field by field.
    /// </summary>
    public class ChannelAssignmentModel : OrgTree.OrgModel, IComparable<ChannelAssignmentModel>, IEquatable<ChannelAssignmentModel>
    {
        /// <summary>
        /// Hides the base constant; SaveToXml uses it as the element name.
        /// </summary>
        public new const string XmlNodeName = "ChannelAssignmentModel";

        public ChannelAssignmentModel()
        {
        }

        /// <summary>
        /// Falls back to DefaultName when the stored name is null or empty, so an unnamed channel
        /// with number 4 reads "Channel 5".
        /// </summary>
        public override string Name {
            get {
                if (string.IsNullOrEmpty(base.Name))
                    return DefaultName;
                else
                    return base.Name;
            }
        }

        public override string DefaultName
        {
            get {
                // The byte is promoted to int before the addition, so number 255 gives "Channel
                // 256" rather than wrapping.
                return "Channel " + (channelNumber + 1);
            }
        }

        public Constants.ChannelRecType Type
        {
            get { return this.type; }
            set
            {
                if (this.type != value)
                {
                    this.type = value;
                    this.NotifyPropertyChanged("Type");
                }
            }
        }
        Constants.ChannelRecType type;

        ///<summary>
        /// Channels can be assigned to a zone or group
        ///</summary>
        public uint TargetId
        {
            get { return this.targetId; }
            set
            {
                if (this.targetId != value)
                {
                    this.targetId = value;
                    this.NotifyPropertyChanged("TargetId");
                }
            }
        }
        /// <summary>
        /// uint.MaxValue marks "no target"; SaveToXml leaves the TargetId attribute out in that
        /// case, so a reload keeps this default.
        /// </summary>
        uint targetId = uint.MaxValue;   // Default to undefined ID 

        /// <summary>
        /// Preserved numeric data loaded from the file.
        /// </summary>
        public byte[] UndefinedData
        {
            get { return this.re; }
            set
            {
                // Object.Equals on arrays compares references, so assigning a new array with
                // identical bytes still stores it and notifies.
                if (Object.Equals(this.re, value)) return;
                this.re = value;
                this.NotifyPropertyChanged("UndefinedData");
            }
        }
        byte[] re; // Undefined data preserved from the file.

        /// <summary>
        /// Zero based channel number
        /// </summary>
        public byte ChannelNumber
        {
            get { return this.channelNumber; }
            set
            {
                // Raises notifications for the computed properties derived from the number as well
                // as for ChannelNumber itself, so bound displays refresh together.
                if (this.channelNumber != value) {
                    this.channelNumber = value;
                    this.NotifyPropertyChanged("DefaultName");
                    this.NotifyPropertyChanged("DisplayChannelNumber");
                    this.NotifyPropertyChanged("ChannelNumberAsUInt");
                    this.NotifyPropertyChanged("FormattedName");
                    this.NotifyPropertyChanged("ChannelNumber");
                }
            }
        }
        byte channelNumber;

        /// <summary>
        /// The sum is cast back to byte, so in the default unchecked context number 255 displays as
        /// 0.
        /// </summary>
        public byte DisplayChannelNumber { get { return ((byte)(this.channelNumber + 1)); }}

        public uint ChannelNumberAsUInt
        {
            get { return (uint)this.channelNumber; }
            // The comparison widens the byte to uint, but the store truncates: 300 is saved as 44.
            // This setter raises only ChannelNumber and ChannelNumberAsUInt, and it raises
            // ChannelNumberAsUInt even when nothing changed.
            set {
                if (this.channelNumber != value) {
                    this.channelNumber = (byte)value;
                    this.NotifyPropertyChanged("ChannelNumber");
                }
                this.NotifyPropertyChanged("ChannelNumberAsUInt");
            }
        }


        /// <summary>
        /// Uses int arithmetic, unlike DisplayChannelNumber, so number 255 formats as "256 - name".
        /// </summary>
        public string FormattedName { get { return (this.ChannelNumber + 1).ToString() + " - " + this.Name; } }

        public bool MasterAffects
        {
            get { return this.masterAffects; }
            set
            {
                if (this.masterAffects != value) {
                    this.masterAffects = value;
                    this.NotifyPropertyChanged("MasterAffects");
                }
            }
        }
        bool masterAffects = true;

        public bool NonDimming
        {
            get { return this.nonDimming; }
            set
            {
                if (this.nonDimming != value) {
                    this.nonDimming = value;
                    this.NotifyPropertyChanged("NonDimming");
                }
            }
        }
        bool nonDimming = false;

        public bool ShadeChannel
        {
            get { return this.shadeChannel; }
            set
            {
                if (this.shadeChannel != value)
                {
                    this.shadeChannel = value;
                    this.NotifyPropertyChanged("ShadeChannel");
                }
            }
        }
        bool shadeChannel = false;

        public bool RaiseLower
        {
            get { return this.raiseLower; }
            set
            {
                if (this.raiseLower != value)
                {
                    this.raiseLower = value;
                    this.NotifyPropertyChanged("RaiseLower");
                }
            }
        }
        bool raiseLower = false;

        public bool ShadeBlackout
        {
            get { return this.shadeBlackout; }
            set
            {
                if (this.shadeBlackout != value)
                {
                    this.shadeBlackout = value;
                    this.NotifyPropertyChanged("ShadeBlackout");
                }
            }
        }
        bool shadeBlackout = false;

        public Constants.ChannelTargetTypeEnum TargetType {
            get { return this.channelTargetType; }
            set {
                if (this.channelTargetType != value) {
                    this.channelTargetType = value;
                    // Raises both the property name and the field-style name ChannelTargetType.
                    this.NotifyPropertyChanged("TargetType");
                    this.NotifyPropertyChanged("ChannelTargetType");
                }
            }
        }
        Constants.ChannelTargetTypeEnum channelTargetType;

        /// <summary>
        /// Zone targets look up the zone capability and group targets ask the group; any other
        /// target type, or a group id that is not found, returns null. The returned object is then
        /// set to support exactly one of shade or intensity, depending on ShadeChannel.
        /// </summary>
        public OutputCapabilityViewModel GetChannelCapability(SystemDataModel systemData)
        {
            OutputCapabilityViewModel channelCapability = null;
            if (channelTargetType == Constants.ChannelTargetTypeEnum.Zone) {
                channelCapability = systemData.GetZoneOutputCapability(this.TargetId);
            } else if(channelTargetType == Constants.ChannelTargetTypeEnum.Group) {
                Group.ViewModel.GroupViewModel groupCapability = systemData.Groups.GetGroup(this.TargetId);
                if (groupCapability == null) return null;
                channelCapability = groupCapability.OutputCapability(systemData);
            } else {
                return null;
            }           
            if (this.ShadeChannel) {
                channelCapability.ShadeSupported = true;
                channelCapability.IntensitySupported = false;
            }else {
                channelCapability.IntensitySupported = true;
                channelCapability.ShadeSupported = false;
            }
            return channelCapability;
        }

        /// <summary>
        /// Requires the exact same runtime type, so a subclass instance never matches. Name is
        /// compared through the override, so two unnamed channels with the same number match on
        /// their default names. RaiseLower, ShadeBlackout and UndefinedData are not compared.
        /// </summary>
        public override bool IsEqual(Object value)
        {
            if (value == null)
                return false;
            if (value.GetType() != this.GetType())
                return false;

            ChannelAssignmentModel testItem = (ChannelAssignmentModel)value;
            if (base.IsEqual(testItem)
                && this.Type == testItem.Type
                && this.Name == testItem.Name
                && this.TargetId == testItem.TargetId
                && this.ChannelNumber == testItem.ChannelNumber
                && this.MasterAffects == testItem.MasterAffects
                && this.NonDimming == testItem.NonDimming
                && this.ShadeChannel == testItem.ShadeChannel
                && this.TargetType == testItem.TargetType
            ) {
                return true;
            }
            return false;
        }

        public override void SaveToXml(XmlWriter writer)
        {
            // The base attributes are written inside this element, before the channel's own
            // attributes.
            writer.WriteStartElement(XmlNodeName);
            base.SaveToXml(writer);
            writer.WriteAttributeString("Type", this.Type.ToString());
            // Optional values are written only when they differ from their "unset" markers
            // (uint.MaxValue, NA); LoadFromXml then keeps its current values for them.
            if (this.TargetId != uint.MaxValue) {
                writer.WriteAttributeString("TargetId", this.TargetId.ToString());
            }
            if (this.TargetType != Constants.ChannelTargetTypeEnum.NA) {
                writer.WriteAttributeString("TargetType", this.TargetType.ToString());
            }
            writer.WriteAttributeString("ChannelNumber", this.ChannelNumber.ToString());
            // bool.ToString gives "True" or "False", which Convert.ToBoolean accepts when reading
            // back.
            writer.WriteAttributeString("MasterAffects", this.MasterAffects.ToString());
            writer.WriteAttributeString("NonDimming", this.NonDimming.ToString());
            writer.WriteAttributeString("Shades", this.ShadeChannel.ToString());
            writer.WriteAttributeString("RaiseLower", this.RaiseLower.ToString());
            writer.WriteAttributeString("ShadeBlackout", this.ShadeBlackout.ToString());
            if (this.UndefinedData != null) {
                // The raw bytes are stored as Base64 so they fit in an attribute value.
                writer.WriteAttributeString("UndefinedData", Convert.ToBase64String(this.UndefinedData));
            }
            writer.WriteEndElement();
        }

        /// <summary>
        /// Every attribute is optional, and a missing one leaves the current value untouched.
        /// Values go through the property setters, so notifications fire during load. A malformed
        /// value throws out of this method; the method returns true otherwise.
        /// </summary>
        public override bool LoadFromXml(XmlNode xmlNode)
        {
            base.LoadFromXml(xmlNode);
            if (xmlNode.Attributes["Type"] != null)
            {
                // The final true argument makes enum parsing case-insensitive.
                this.Type = (PC_Config_Software.Utility.Constants.ChannelRecType)Enum.Parse(typeof(PC_Config_Software.Utility.Constants.ChannelRecType), xmlNode.Attributes["Type"].Value, true);
            }
            if (xmlNode.Attributes["TargetId"] != null)
            {
                // This is parsed as UInt32, matching the stored id's type.
                this.TargetId = Convert.ToUInt32(xmlNode.Attributes["TargetId"].Value);
            }
            if (xmlNode.Attributes["TargetType"] != null)
            {
                this.TargetType = (PC_Config_Software.Utility.Constants.ChannelTargetTypeEnum)Enum.Parse(typeof(PC_Config_Software.Utility.Constants.ChannelTargetTypeEnum), xmlNode.Attributes["TargetType"].Value, true);
            }
            if (xmlNode.Attributes["ChannelNumber"] != null) {
                // Convert.ToByte throws OverflowException for values above 255, such as "256".
                this.ChannelNumber = Convert.ToByte(xmlNode.Attributes["ChannelNumber"].Value);
            }
            if (xmlNode.Attributes["MasterAffects"] != null) {
                this.MasterAffects = Convert.ToBoolean(xmlNode.Attributes["MasterAffects"].Value);
            }
            if (xmlNode.Attributes["NonDimming"] != null) {
                this.NonDimming = Convert.ToBoolean(xmlNode.Attributes["NonDimming"].Value);
            }
            if (xmlNode.Attributes["Shades"] != null) {
                // The attribute is named "Shades" in the file but maps to ShadeChannel.
                this.ShadeChannel = Convert.ToBoolean(xmlNode.Attributes["Shades"].Value);
            }
            if (xmlNode.Attributes["RaiseLower"] != null) {
                this.RaiseLower = Convert.ToBoolean(xmlNode.Attributes["RaiseLower"].Value);
            }
            if (xmlNode.Attributes["ShadeBlackout"] != null) {
                this.ShadeBlackout = Convert.ToBoolean(xmlNode.Attributes["ShadeBlackout"].Value);
            }
            if (xmlNode.Attributes["UndefinedData"] != null) {
                this.UndefinedData = Convert.FromBase64String(xmlNode.Attributes["UndefinedData"].Value);
            }
            return true;
        }
        /// <summary>
        /// A null argument sorts before every channel; otherwise channels order by number.
        /// </summary>
        public int CompareTo(ChannelAssignmentModel obj)
        {
            if (obj == null)
                return 1;

            return ChannelNumber.CompareTo(obj.ChannelNumber);
        }

        public override bool Equals(object obj)
        {
            // Any ChannelAssignmentModel, including a subclass instance, is routed to the typed
            // Equals; anything else is unequal.
            ChannelAssignmentModel pet = obj as ChannelAssignmentModel;
            if (pet is ChannelAssignmentModel) {
                return Equals(pet);
            }
            return false;
        }
        public override int GetHashCode() {
            // Matches Equals, which compares only ChannelNumber, so equal records always share a
            // hash.
            return ChannelNumber.GetHashCode();
        }

        public bool Equals(ChannelAssignmentModel other)
        {
            return ChannelNumber == other.ChannelNumber;
        }
    }
}
