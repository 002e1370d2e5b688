/*
 * Contract that returns the device's current culture.
 */
namespace Rendator
{
    public interface ILocalize
    {
        System.Globalization.CultureInfo GetCurrentCultureInfo();
    }
}
