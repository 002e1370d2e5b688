/*
 * Holds a user's profile: name, title, company, contact details and whether email and SMS are
 * allowed. Its only way of being filled is ModelToEntity, which copies the fields of a
 * ProfileModel into a new instance. Get returns an empty string and Set does nothing.
 */
using ModernHttpClient;
using System.Net.NetworkInformation;
using System.Net.Http;
using Rendator.Resources;
using Newtonsoft.Json.Linq;
using Plugin.Connectivity;

namespace Rendator
{
    public class Profile : BaseEntity
    {
        public Profile ()
        {
        }

        public string FirstName {
            get;
            set;
        }

        public string LastName {
            get;
            set;
        }

        public string Title {
            get;
            set;
        }

        public string Company {
            get;
            set;
        }

        public string Phone {
            get;
            set;
        }

        public string Email {
            get;
            set;
        }

        public bool EmailAllowed {
            get;
            set;
        }

        public bool SmsAllowed {
            get;
            set;
        }

        public override string Get ()
        {
            return string.Empty;
        }

        public override void Set (string input)
        {
        }

        /// <summary>
        /// The model's JobTitle is copied into Title, and all other fields map to properties of the
        /// same name. A null model throws a NullReferenceException.
        /// </summary>
        public static Profile ModelToEntity (ProfileModel model)
        {
            return new Profile {
                FirstName = model.FirstName,
                LastName = model.LastName,
                Company = model.Company,
                Phone = model.Phone,
                Title = model.JobTitle,
                Email = model.Email,
                SmsAllowed = model.SmsAllowed,
                EmailAllowed = model.EmailAllowed
            };
            
        }
    }
}
