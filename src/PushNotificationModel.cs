using Newtonsoft.Json.Linq;

namespace Rendator
{
    /// <summary>
    /// A push notification's payload, as the phone stored it when the notification was tapped.
    /// It has the shape of a message.
    /// </summary>
    public class PushNotificationModel
    {
        public Message pushNotification { get; private set; }

        public void Parse(string json)
        {
            pushNotification = new Message();
            pushNotification.Parse(JObject.Parse(json));
        }
    }
}
