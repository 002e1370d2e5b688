using Xamarin.Forms;

/// <summary>
/// Analytics.
/// </summary>
namespace Rendator
{
    /// <summary>
    /// Analytics connect.
    /// </summary>
    public class GASConnect
    {
        #region constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="GASConnect"/> class.
        /// </summary>
        public GASConnect()
        {

        }
        #endregion

        /// <summary>
        /// Tracks application page.
        /// </summary>
        /// <param name="pageNameToTrack">Page name to track.</param>
        public static void TrackAppPage(string pageNameToTrack)
        {
            var analyticsManager = DependencyService.Get<IAnalyticsManager>();
            analyticsManager.TrackAppPage(pageNameToTrack);
        }

        /// <summary>
        /// Tracks application event.
        /// </summary>
        /// <param name="GAEventCategory">Event category.</param>
        /// <param name="EventToTrack">Event to track.</param>
        public static void TrackAppEvent(string GAEventCategory, string EventToTrack)
        {
            var analyticsManager = DependencyService.Get<IAnalyticsManager>();
            analyticsManager.TrackAppEvent(GAEventCategory, EventToTrack);
        }

        /// <summary>
        /// Tracks application exception.
        /// </summary>
        /// <param name="ExceptionMessageToTrack">Exception message to track.</param>
        /// <param name="isFatalException">If set to <c>true</c> is fatal exception.</param>
        public static void TrackAppException(string ExceptionMessageToTrack, bool isFatalException)
        {
            var analyticsManager = DependencyService.Get<IAnalyticsManager>();
            analyticsManager.TrackAppException(ExceptionMessageToTrack, isFatalException);
        }

    }
}
