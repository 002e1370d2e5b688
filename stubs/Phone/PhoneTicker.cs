// Stands in for the Android animation ticker (the Choreographer's frame callback): animations run
// on the main loop at about 60 frames a second.
using System.Threading;
using Xamarin.Forms.Internals;

namespace Rendator.Phone
{
    /// <summary>
    /// Sends Xamarin.Forms' animation frames on the main loop while any animation runs.
    /// </summary>
    public class PhoneTicker : Ticker
    {
        readonly MainLoop loop;
        Timer timer;

        public PhoneTicker(MainLoop loop)
        {
            this.loop = loop;
        }

        public bool IsRunning => timer != null;

        protected override void EnableTimer()
        {
            timer = new Timer(_ => loop.Post(() => SendSignals()), null, 16, 16);
        }

        protected override void DisableTimer()
        {
            timer?.Dispose();
            timer = null;
        }
    }
}
