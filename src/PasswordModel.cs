/*
 * Holds OldPassword, NewPassword and NewPasswordConfirm as settable strings alongside the
 * BaseEntity contract, whose Get returns an empty string here.
 */
using Newtonsoft.Json.Linq;
using Xamarin.Forms;

namespace Rendator
{
    public class PasswordModel : BaseEntity
    {
        public PasswordModel()
        {
        }

        public string OldPassword { get; set; }

        public string NewPassword { get; set; }

        public string NewPasswordConfirm { get; set; }

        public override string Get()
        {
            return string.Empty;
        }

        public override void Set(string input)
        {
           
        }
    }
}
