using System;
using System.ComponentModel;
using System.Xml;

namespace PC_Config_Software.OrgTree
{
    /// <summary>
    /// Base of the organisation objects (areas, rooms, room channels): a name that falls back to a
    /// default, change notification, and the name attribute of their XML element.
    /// </summary>
    public class OrgModel : INotifyPropertyChanged
    {
        public const string XmlNodeName = "OrgModel";

        private string name;

        public event PropertyChangedEventHandler PropertyChanged;

        public virtual string Name
        {
            get { return string.IsNullOrEmpty(name) ? DefaultName : name; }
            set
            {
                if (string.Equals(name, value, StringComparison.Ordinal)) return;
                name = value;
                NotifyPropertyChanged(nameof(Name));
            }
        }

        public virtual string DefaultName => string.Empty;

        public void NotifyPropertyChanged(string propertyName = "") => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));

        public virtual bool IsEqual(object value) => value is OrgModel other && Name == other.Name;

        /// <summary>Writes the name (when one is set) as an attribute of the element the subclass opened.</summary>
        public virtual void SaveToXml(XmlWriter writer)
        {
            if (!string.IsNullOrEmpty(name)) writer.WriteAttributeString("Name", name.Trim('\0'));
        }

        public virtual bool LoadFromXml(XmlNode xmlNode)
        {
            if (xmlNode.Attributes?["Name"] != null) name = xmlNode.Attributes["Name"].Value;
            return true;
        }
    }
}
