// Stands in for the phone's main-thread synchronization context: `await` on the UI thread comes
// back to the UI thread, as it does on Android.
using System.Threading;

namespace Rendator.Phone
{
    /// <summary>
    /// Posts continuations to the main loop and counts the async void work still running.
    /// </summary>
    public class MainLoopContext : SynchronizationContext
    {
        readonly MainLoop loop;

        public MainLoopContext(MainLoop loop)
        {
            this.loop = loop;
        }

        public override void Post(SendOrPostCallback callback, object state) => loop.Post(() => callback(state));

        public override void Send(SendOrPostCallback callback, object state) => loop.Invoke<object>(() => { callback(state); return null; });

        public override void OperationStarted() => loop.OperationStarted();

        public override void OperationCompleted() => loop.OperationCompleted();

        public override SynchronizationContext CreateCopy() => this;
    }
}
