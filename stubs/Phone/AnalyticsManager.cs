// Stands in for the Android head's IAnalyticsManager: nothing is tracked.
namespace Rendator.Phone
{
    /// <summary>
    /// Tracks nothing.
    /// </summary>
    public class AnalyticsManager : IAnalyticsManager
    {
        public void TrackAppPage(string pageNameToTrack) { }

        public void TrackAppEvent(string category, string eventToTrack) { }

        public void TrackAppException(string exceptionMessageToTrack, bool isFatalException) { }
    }
}
