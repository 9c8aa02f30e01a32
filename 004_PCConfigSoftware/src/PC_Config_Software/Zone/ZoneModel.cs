/*
 * Holds one zone's id, name, comment and two opaque byte blocks, and raises change notices for
 * bindings. It writes itself as a ZONE.BIN XML element, reads one back, and orders zones by id.
 * The stored name is empty whenever the default is in use, so Name reads "Zone " plus the current
 * id and follows id changes. Setting the name to the current default stores it empty again.
 */
using GalaSoft.MvvmLight;
using PC_Config_Software.Model;
using PC_Config_Software.Utility;
using System;
using System.Diagnostics;
using System.Reflection;
using System.Xml;

namespace PC_Config_Software.Zone
{
    public class ZoneModel : ViewModelBase, IComparable<ZoneModel>
    {
        bool fireEvents = true;
        public bool FireEvents
        {
            get { return fireEvents; }
            set
            {
                if (fireEvents == value)
                {
                    return;
                }

                fireEvents = value;
                RaisePropertyChanged("FireEvents");
            }
        }

        /// <summary>
        /// Byte blocks kept only to be written back: they are saved as Base64 attributes and
        /// restored on load, and no other member reads them.
        /// </summary>
        private byte[] _zoneNameUndefinedData;
        public byte[] NameUndefinedData
        {
            get { return _zoneNameUndefinedData; }
            set
            {
                // Arrays compare by reference here, so a new array with the same bytes still
                // raises a change.
                if (Equals(_zoneNameUndefinedData, value))
                {
                    return;
                }

                _zoneNameUndefinedData = value;
                RaisePropertyChanged("NameUndefinedData");
            }
        }

        private byte[] _zoneUndefinedData;
        public byte[] UndefinedData
        {
            get { return _zoneUndefinedData; }
            set
            {
                if (Equals(_zoneUndefinedData, value))
                {
                    return;
                }

                _zoneUndefinedData = value;
                RaisePropertyChanged("UndefinedData");
            }
        }

        private String comment = String.Empty;
        public String Comment
        {
            get { return comment; }
            set
            {
                if (String.Equals(comment, value, StringComparison.Ordinal))
                {
                    return;
                }

                comment = value;
                RaisePropertyChanged("Comment");
            }
        }

        /// <summary>
        /// Stays UInt32.MaxValue until a public constructor or the setter assigns it.
        /// </summary>
        UInt32 id = UInt32.MaxValue;
        public UInt32 Id
        {
            get { return id; }
            set
            {
                if (id == value)
                {
                    return;
                }

                id = value;
                // DefaultName, Name and FormattedName are all derived from Id, so each is
                // announced along with it.
                RaisePropertyChanged("DefaultName");
                RaisePropertyChanged("Name");
                RaisePropertyChanged("Id");
                RaisePropertyChanged("FormattedName");
            }
        }


        /// <summary>
        /// Empty means the default name is in use. It is read and assigned as a string through
        /// conversions.
        /// </summary>
        FixedLengthString name = "";
        public String Name
        {
            get
            {
                if (String.IsNullOrEmpty(name)) return DefaultName;
                else return name;
            }
            // Null and the current default both store empty, and Name and FormattedName are raised
            // even when nothing changed. With Id 4, setting "Zone 4" stores empty and Name still
            // reads "Zone 4"; after Id becomes 9 it reads "Zone 9".
            set
            {
                if (value == null)
                {
                    name = String.Empty;
                }
                else if (value.Equals(DefaultName))
                {
                    name = String.Empty;
                }
                else
                {
                    name = value;
                }

                RaisePropertyChanged("Name");
                RaisePropertyChanged("FormattedName");
            }
        }

        public String DefaultName
        {
            get { return "Zone " + Id; }
        }

        /// <summary>
        /// Id 0 shows the name alone and ZoneNotSet shows "Unassigned". Any other id is prefixed,
        /// e.g. Id 5 named "Kitchen" gives "5 - Kitchen".
        /// </summary>
        public String FormattedName
        {
            get
            {
                if (Id == 0)
                {
                    return Name;
                }
                else if (Id == Constants.ZoneNotSet)
                {
                    return "Unassigned";
                }
                else
                {
                    return Id + " - " + Name;
                }
            }
        }

        private ZoneModel()
        { }

        public ZoneModel(UInt32 id)
            : this()
        {
            Id = id;
        }

        public ZoneModel(UInt32 id, String name)
            : this()
        {
            // Id is set before Name so the default check uses the new id: new ZoneModel(4, "Zone
            // 4") stores an empty name.
            Id = id;
            Name = name;
        }


        /// <summary>
        /// Compares the effective Name, so an empty stored name and the spelled-out default count
        /// as equal; the byte blocks are not compared.
        /// </summary>
        public bool IsEqual(object value)
        {
            if (value == null) return false;
            if (value.GetType() != GetType()) return false;
            ZoneModel s = (ZoneModel)value;
            if (Id != s.Id) return false;
            if (Name != s.Name) return false;
            if (Comment != s.Comment) return false;
            return true;
        }

        public const String ZoneNodeName = "ZONE.BIN";
        public const Double FileVersion = 0.001;

        /// <summary>
        /// Name is written through its getter, so a default name is saved as text such as "Zone 4".
        /// Loading sets Id first through the constructor, so that text is recognised as the default
        /// and stored empty again. With writeEndElement false the element stays open for the caller
        /// to close.
        /// </summary>
        public void SaveToXml(XmlWriter writer, bool writeEndElement = true)
        {
            writer.WriteStartElement(ZoneNodeName);
            {
                writer.WriteAttributeString("Version", System.Convert.ToString(FileVersion));

                writer.WriteAttributeString("Comment", Comment);

                writer.WriteAttributeString("Name", Name);
                writer.WriteAttributeString("Id", Id.ToString());
                if (NameUndefinedData != null)
                {
                    writer.WriteAttributeString("NameUndefinedData", System.Convert.ToBase64String(NameUndefinedData));
                }

                if (UndefinedData != null)
                {
                    writer.WriteAttributeString("UndefinedData", System.Convert.ToBase64String(UndefinedData));
                }
            }
            if (writeEndElement)
                writer.WriteEndElement();
        }

        /// <summary>
        /// Any failure, such as a missing Id attribute, a non-numeric or out-of-range id, or bad
        /// Base64, is reported through ErrorHandler and the method returns null. Name, Comment and
        /// both byte blocks are optional, and the Version attribute is not read.
        /// </summary>
        public static ZoneModel LoadFromXml(XmlNode xmlNode)
        {
            try
            {
                ZoneModel zone = new ZoneModel(System.Convert.ToUInt32(xmlNode.Attributes["Id"].Value));

                if (xmlNode.Attributes["Name"] != null)
                {
                    zone.Name = xmlNode.Attributes["Name"].Value;
                }

                if (xmlNode.Attributes["Comment"] != null)
                {
                    zone.Comment = xmlNode.Attributes["Comment"].Value;
                }

                if (xmlNode.Attributes["NameUndefinedData"] != null)
                {
                    zone.NameUndefinedData = System.Convert.FromBase64String(xmlNode.Attributes["NameUndefinedData"].Value);
                }

                if (xmlNode.Attributes["UndefinedData"] != null)
                {
                    zone.UndefinedData = System.Convert.FromBase64String(xmlNode.Attributes["UndefinedData"].Value);
                }

                return zone;
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorMessage("Error reading project file.", ErrorTypes.FileError, MethodBase.GetCurrentMethod().Name, e, TraceEventType.Error);
            }
            return null;
        }

        /// <summary>
        /// Orders by Id alone, so two zones with the same id compare as equal whatever their names.
        /// </summary>
        public int CompareTo(ZoneModel other)
        {
            // A null value means that this object is greater.
            if (other == null)
                return 1;
            else
                return Id.CompareTo(other.Id);
        }
    }
}
