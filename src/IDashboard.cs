/*
 * Callbacks a dashboard takes: asset and case selection, session expiry, the search view, and
 * continuing the push notification flow on each platform.
 */
using System.Threading.Tasks;

namespace Rendator
{
    public interface IDashboard
    {
        void OnAssetItemSelection(Item item);

        void OnCaseItemSelection(Item item);

        void OnSessionExpired();

        void SlideSearchView();

        void OpenSearchView();

        Task CountineToPushNotificationFlowForIOS();

        Task CountineToPushNotificationFlowForAndroid();
    }
}
