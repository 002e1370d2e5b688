/*
 * Callback raised with the new range text when a range changes.
 */
namespace Rendator
{
    public interface IProviderRangePickerListener
    {
        void OnRangeChanged(string newRange);
    }
}
