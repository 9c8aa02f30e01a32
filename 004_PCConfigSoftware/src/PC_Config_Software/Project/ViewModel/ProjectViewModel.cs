/*
 * Holds a project's descriptive details and moves them to and from one XML element whose
 * attributes carry each field as text. LoadFromXml fills it from a saved element. LoadFromBinary
 * only renews the id and version for data read from controllers and leaves the text fields as they
 * were. UndefinedData goes through Base64, so bytes this version cannot interpret survive a load
 * and save.
 */
using System;
using System.Reflection;
using System.Xml;
using GalaSoft.MvvmLight;

namespace PC_Config_Software.Project.ViewModel
{
    /// <summary>The project's details: id, names, notes, the studio version that wrote it and whether its archive is encrypted.</summary>
    public class ProjectViewModel : ViewModelBase
    {
        public const string XmlNodeName = "Project";

        private string name = string.Empty;
        private string systemName = string.Empty;
        private string designer = string.Empty;
        private string contactName = string.Empty;
        private string notes = string.Empty;
        private bool isEncrypted;

        /// <summary>
        /// A blank project has a fresh id, empty texts, the running program's version, no
        /// encryption and no undefined bytes.
        /// </summary>
        public ProjectViewModel() : this(Guid.NewGuid(), string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, StudioVersion, false, null)
        {
        }

        /// <summary>
        /// The arguments go into the fields directly, so no change notice is raised and a null
        /// string stays null, unlike with the property setters.
        /// </summary>
        public ProjectViewModel(Guid id, string designer, string systemName, string name, string contactName, string notes, Version studioVersion, bool encrypted, byte[] undefinedData)
        {
            Id = id;
            this.designer = designer;
            this.systemName = systemName;
            this.name = name;
            this.contactName = contactName;
            this.notes = notes;
            ProjectStudioVersion = studioVersion;
            isEncrypted = encrypted;
            UndefinedData = undefinedData;
        }

        /// <summary>Version of this program.</summary>
        public static Version StudioVersion => Assembly.GetExecutingAssembly().GetName().Version;

        public Guid Id { get; set; }

        /// <summary>
        /// A null value becomes an empty string, and Set raises PropertyChanged only when the value
        /// differs.
        /// </summary>
        public string Name { get => name; set => Set(ref name, value ?? string.Empty); }
        public string SystemName { get => systemName; set => Set(ref systemName, value ?? string.Empty); }
        public string Designer { get => designer; set => Set(ref designer, value ?? string.Empty); }
        public string ContactName { get => contactName; set => Set(ref contactName, value ?? string.Empty); }
        public string Notes { get => notes; set => Set(ref notes, value ?? string.Empty); }
        public bool IsEncrypted { get => isEncrypted; set => Set(ref isEncrypted, value); }

        /// <summary>Version of the studio that last wrote the project.</summary>
        public Version ProjectStudioVersion { get; set; }

        /// <summary>Bytes of the project record this version does not understand, written back unchanged.</summary>
        public byte[] UndefinedData { get; set; }

        /// <summary>
        /// Makes this a new project for data imported from controllers, which carry no project
        /// details: a new id, written by this version.
        /// </summary>
        public void LoadFromBinary()
        {
            Id = Guid.NewGuid();
            ProjectStudioVersion = StudioVersion;
        }

        public void SaveToXml(XmlWriter writer)
        {
            writer.WriteStartElement(XmlNodeName);
            writer.WriteAttributeString("Id", Id.ToString());
            writer.WriteAttributeString("Name", Name);
            writer.WriteAttributeString("SystemName", SystemName);
            writer.WriteAttributeString("Designer", Designer);
            writer.WriteAttributeString("ContactName", ContactName);
            writer.WriteAttributeString("Notes", Notes);
            // This writes the running program's version, not ProjectStudioVersion, so the saved
            // project records the studio that wrote it.
            writer.WriteAttributeString("StudioVersion", StudioVersion.ToString());
            writer.WriteAttributeString("IsEncrypted", IsEncrypted.ToString());
            // The attribute is skipped when UndefinedData is null, and LoadFromXml then leaves
            // UndefinedData as it was. Bytes 1, 2, 3 are written as AQID.
            if (UndefinedData != null) writer.WriteAttributeString("UndefinedData", Convert.ToBase64String(UndefinedData));
            writer.WriteEndElement();
        }

        public bool LoadFromXml(XmlNode xmlNode)
        {
            // Attr gives null when the attribute is absent or the node has no attribute
            // collection, and the string setters then store an empty string.
            string Attr(string key) => xmlNode.Attributes?[key]?.Value;
            // An absent or malformed id keeps the current Id.
            if (Guid.TryParse(Attr("Id"), out var id)) Id = id;
            Name = Attr("Name");
            SystemName = Attr("SystemName");
            Designer = Attr("Designer");
            ContactName = Attr("ContactName");
            Notes = Attr("Notes");
            ProjectStudioVersion = Version.TryParse(Attr("StudioVersion"), out var version) ? version : new Version(0, 0);
            // Parsing ignores case, so "True" and "true" both count, and anything else or no
            // attribute gives false.
            IsEncrypted = bool.TryParse(Attr("IsEncrypted"), out var encrypted) && encrypted;
            // Text that is not valid Base64 makes Convert.FromBase64String throw FormatException,
            // which leaves this method.
            if (Attr("UndefinedData") != null) UndefinedData = Convert.FromBase64String(Attr("UndefinedData"));
            return true;
        }
    }
}
