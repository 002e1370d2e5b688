using Newtonsoft.Json.Linq;

namespace Rendator
{
    /// <summary>
    /// The signed-in user: the tokens of the oauth/token reply, and the profile.
    /// </summary>
    public class User : BaseEntity
    {
        public User()
        {
        }

        public User(ProfileModel profile)
        {
            Set(profile);
        }

        public string AccessToken { get; set; }

        public string RefreshToken { get; set; }

        public string FirstName { get; set; }

        public string LastName { get; set; }

        public string Title { get; set; }

        public string Company { get; set; }

        public string PhoneNumber { get; set; }

        public string Email { get; set; }

        public bool EmailAllowed { get; set; }

        public bool SmsAllowed { get; set; }

        /// <summary>
        /// First and last name, or "" when neither is known; never null.
        /// </summary>
        public string FullName => string.Format("{0} {1}", FirstName, LastName).Trim();

        public override string Get()
        {
            return string.Empty;
        }

        /// <summary>
        /// Reads the tokens of an oauth/token reply.
        /// </summary>
        public override void Set(string input)
        {
            var token = JObject.Parse(input);
            AccessToken = ParseUtils.StringValue(token, "access_token");
            RefreshToken = ParseUtils.StringValue(token, "refresh_token");
        }

        /// <summary>
        /// Reads the stored profile JSON, as ProfileModel reads the profile reply.
        /// </summary>
        public void Parse(string json)
        {
            var profile = new ProfileModel();
            profile.Set(json);
            Set(profile);
        }

        public void Set(ProfileModel profile)
        {
            FirstName = profile.FirstName;
            LastName = profile.LastName;
            Title = profile.JobTitle;
            Company = profile.Company;
            PhoneNumber = profile.Phone;
            Email = profile.Email;
            EmailAllowed = profile.EmailAllowed;
            SmsAllowed = profile.SmsAllowed;
        }

        public User Copy()
        {
            return (User)MemberwiseClone();
        }
    }
}
