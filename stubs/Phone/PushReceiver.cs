// Stands in for the Android head's push notification receiver: when the user taps a notification,
// its payload is stored and the app is asked to open what it points at.
using Xamarin.Forms;

namespace Rendator.Phone
{
    /// <summary>
    /// A tapped push notification.
    /// </summary>
    public static class PushReceiver
    {
        /// <summary>
        /// Stores the payload (a message's JSON: id, type, title, message, caseId, assetId,
        /// navigateTo...) under "push_object", sets App.notification and lets the app navigate.
        /// </summary>
        public static void Tapped(string json)
        {
            DeviceUtils.SetString("push_object", json);
            var model = new PushNotificationModel();
            model.Parse(json);
            App.notification = model.pushNotification;
            App.CurrentApp.HandlePushNotificationNavigation();
        }
    }
}
