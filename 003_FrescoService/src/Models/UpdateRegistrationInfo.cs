/*
 * Carries a registration's nine text values unchanged. The constructor checks nothing for null or
 * empty, and the getter-only properties keep the values fixed afterward.
 */
namespace FrescoService.Models
{
    /// <summary>
    /// Who registers with the update service: the registration key (Auth) and the site's contact.
    /// </summary>
    public class UpdateRegistrationInfo
    {
        /// <summary>
        /// The parameters follow the order of Register3's arguments after channelName and
        /// productName.
        /// </summary>
        public UpdateRegistrationInfo(string auth, string site, string address, string city, string state, string zip, string contact, string phone, string email)
        {
            Auth = auth;
            Site = site;
            Address = address;
            City = city;
            State = state;
            Zip = zip;
            Contact = contact;
            Phone = phone;
            Email = email;
        }

        public string Auth { get; }
        public string Site { get; }
        public string Address { get; }
        public string City { get; }
        public string State { get; }
        public string Zip { get; }
        public string Contact { get; }
        public string Phone { get; }
        public string Email { get; }
    }
}
