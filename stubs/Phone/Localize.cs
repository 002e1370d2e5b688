// Stands in for the Android head's ILocalize: the phone's language is English (United States).
using System.Globalization;

namespace Rendator.Phone
{
    /// <summary>
    /// The phone's culture, en-US, so that texts and dates come out the same on every machine.
    /// </summary>
    public class Localize : ILocalize
    {
        public CultureInfo GetCurrentCultureInfo() => new CultureInfo("en-US");
    }
}
