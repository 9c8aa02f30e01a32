/*
 * Models a controller's user accounts and their XML form. UserModel holds one account and compares
 * by value. UserCollection keeps accounts in an observable list, writes them as a user_collection
 * element of user children, and reads user children back from a node. Loading appends to the list,
 * so loading into a non-empty collection keeps what was already there.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Xml;
using static PC_Config_Software.Utility.FrescoFileUtilities;

namespace PC_Config_Software.User.Model
{
    /// <summary>A user account of a controller: name, password and access level.</summary>
    public class UserModel : IReadOnlyUser
    {
        public const string XmlNodeName = "user";

        public string Name { get; set; } = string.Empty;
        public string Password { get; set; } = string.Empty;
        public FirmwareUserAccess Access { get; set; }

        /// <summary>
        /// Equal only when name, password and access all match, with ordinal string comparison.
        /// GetHashCode uses the name alone, which stays consistent because equal users have equal
        /// names; a null name hashes like an empty one.
        /// </summary>
        public override bool Equals(object obj) => obj is UserModel other && Name == other.Name && Password == other.Password && Access == other.Access;

        public override int GetHashCode() => (Name ?? string.Empty).GetHashCode();
    }

    /// <summary>The user accounts of a controller, saved inside the controller's XML element.</summary>
    public class UserCollection
    {
        public const string XmlNodeName = "user_collection";

        public ObservableCollection<UserModel> Collection { get; } = new ObservableCollection<UserModel>();

        public int Count => Collection.Count;

        /// <summary>Adds the user; with unique set, not when a user of that name exists. False when not added.</summary>
        public bool Add(UserModel user, bool unique)
        {
            // The name check is ordinal and case-sensitive, so "Admin" and "admin" are both
            // accepted. With unique false, duplicate names are added freely.
            if (unique && Collection.Any(u => string.Equals(u.Name, user.Name, StringComparison.Ordinal))) return false;
            Collection.Add(user);
            return true;
        }

        /// <summary>
        /// Remove matches by Equals, so it removes the first user with the same name, password and
        /// access, not necessarily this instance.
        /// </summary>
        public bool Delete(UserModel user) => Collection.Remove(user);

        public void SaveToXml(XmlWriter writer)
        {
            writer.WriteStartElement(XmlNodeName);
            foreach (var user in Collection)
            {
                writer.WriteStartElement(UserModel.XmlNodeName);
                writer.WriteAttributeString("Name", user.Name);
                writer.WriteAttributeString("Password", user.Password);
                // Access is written as its enum name; LoadFromXml parses it back ignoring case.
                writer.WriteAttributeString("Access", user.Access.ToString());
                writer.WriteEndElement();
            }
            writer.WriteEndElement();
        }

        public bool LoadFromXml(XmlNode xmlNode)
        {
            foreach (XmlNode node in xmlNode.ChildNodes)
            {
                // Any other child, such as a comment or whitespace node, is skipped.
                if (node.Name != UserModel.XmlNodeName) continue;
                Collection.Add(new UserModel
                {
                    Name = node.Attributes?["Name"]?.Value ?? string.Empty,
                    Password = node.Attributes?["Password"]?.Value ?? string.Empty,
                    Access = (FirmwareUserAccess)Enum.Parse(typeof(FirmwareUserAccess), node.Attributes?["Access"]?.Value ?? nameof(FirmwareUserAccess.None), true)
                });
            }
            // True whenever the loop finishes without throwing.
            return true;
        }
    }
}
