// Stands in for the Android head's background token refresh: the head starts RefreshTokenService
// when the app sends "StartRefreshTokenTaskMessage" and cancels it on "StopRefreshTokenTaskMessage".
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Rendator.Phone
{
    /// <summary>
    /// Runs RefreshTokenService between the app's start and stop messages; a second start while it
    /// runs does nothing.
    /// </summary>
    public class RefreshTokenTask
    {
        CancellationTokenSource cancellation;

        public void Subscribe()
        {
            MessagingCenter.Subscribe<RefreshTokenService.StartRefreshTokenTaskMessage>(this, "StartRefreshTokenTaskMessage", message => Start());
            MessagingCenter.Subscribe<RefreshTokenService.StopRefreshTokenTaskMessage>(this, "StopRefreshTokenTaskMessage", message => Stop());
        }

        public bool IsRunning => cancellation != null;

        void Start()
        {
            if (cancellation != null)
            {
                return;
            }
            cancellation = new CancellationTokenSource();
            // Ends with OperationCanceledException once stopped; that ending is observed here.
            new RefreshTokenService().CallRefreshTokenService(cancellation.Token)
                .ContinueWith(task => task.Exception, TaskContinuationOptions.OnlyOnFaulted);
        }

        public void Stop()
        {
            cancellation?.Cancel();
            cancellation = null;
        }
    }
}
