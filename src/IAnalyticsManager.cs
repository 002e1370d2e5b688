/*
 * Tracks page views, events under a category, and exceptions marked fatal or not.
 */
namespace Rendator
{
    public interface IAnalyticsManager
    {
        void TrackAppPage(string pageNameToTrack);

        void TrackAppEvent(string category, string eventToTrack);

        void TrackAppException(string exceptionMessageToTrack, bool isFatalException);
    }
}
