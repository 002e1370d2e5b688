/*
 * Callback raised when a custom map pin is tapped.
 */
namespace Rendator
{
    public interface IMarkerListener
    {
        void onMarkerClick(CustomPin pin);
    }
}
