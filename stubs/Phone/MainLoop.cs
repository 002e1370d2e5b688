// Stands in for the phone's UI thread and its message loop (Android's main Looper): one thread
// runs everything posted to it in order, and says when the app has nothing left to do.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.Tracing;
using System.Threading;
using System.Threading.Tasks;

namespace Rendator.Phone
{
    /// <summary>
    /// The main thread. Work is posted to it; it knows when the app is idle: nothing queued, no
    /// awaited work of async void handlers and no HTTP call in flight (unless the app is waiting for
    /// the user to answer an alert), no animation running, and that for a short quiet period.
    /// </summary>
    public class MainLoop
    {
        static readonly TimeSpan QuietPeriod = TimeSpan.FromMilliseconds(80);

        readonly object gate = new object();
        readonly Queue<Action> queue = new Queue<Action>();
        readonly Thread thread;
        readonly Stopwatch clock = Stopwatch.StartNew();
        readonly HttpRequests httpListener;
        bool running;
        bool stopped;
        int pendingOperations;
        int httpCalls;
        TimeSpan lastActivity;

        public MainLoop()
        {
            httpListener = new HttpRequests(change => Change(() => httpCalls += change));
            thread = new Thread(Run) { IsBackground = true, Name = "main" };
            thread.Start();
        }

        /// <summary>Runs after every piece of work, on the main thread (the renderer's turn).</summary>
        public Action AfterEach { get; set; }

        /// <summary>Unhandled exceptions of posted work: the phone would show a crash.</summary>
        public Action<Exception> Crashed { get; set; }

        /// <summary>True while the app waits on the user (an open alert), not on itself.</summary>
        public Func<bool> WaitingForUser { get; set; } = () => false;

        /// <summary>True while an animation runs.</summary>
        public Func<bool> Animating { get; set; } = () => false;

        /// <summary>How many pieces of work have run; tells whether anything happened meanwhile.</summary>
        public long Processed { get; private set; }

        public bool IsMainThread => Thread.CurrentThread == thread;

        public void Post(Action action)
        {
            Change(() => queue.Enqueue(action));
        }

        /// <summary>Runs the function on the main thread and returns its result.</summary>
        public T Invoke<T>(Func<T> function)
        {
            if (IsMainThread)
                return function();
            var result = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
            Post(() =>
            {
                try { result.SetResult(function()); }
                catch (Exception e) { result.SetException(e); }
            });
            return result.Task.GetAwaiter().GetResult();
        }

        public void OperationStarted() => Change(() => pendingOperations++);

        public void OperationCompleted() => Change(() => pendingOperations--);

        /// <summary>
        /// Waits until the app is idle; false when it was still busy after the timeout.
        /// </summary>
        public bool WaitIdle(TimeSpan timeout)
        {
            var deadline = clock.Elapsed + timeout;
            lock (gate)
            {
                while (true)
                {
                    var busy = queue.Count > 0 || running || httpCalls > 0 || Animating()
                        || (pendingOperations > 0 && !WaitingForUser());
                    var quiet = clock.Elapsed - lastActivity;
                    if (!busy && quiet >= QuietPeriod)
                        return true;
                    if (clock.Elapsed >= deadline)
                        return false;
                    Monitor.Wait(gate, busy ? 20 : (int)(QuietPeriod - quiet).TotalMilliseconds + 1);
                }
            }
        }

        /// <summary>Ends the loop after the work already posted.</summary>
        public void Stop()
        {
            httpListener.Dispose();
            Post(() => stopped = true);
        }

        void Change(Action change)
        {
            lock (gate)
            {
                change();
                lastActivity = clock.Elapsed;
                Monitor.PulseAll(gate);
            }
        }

        void Run()
        {
            SynchronizationContext.SetSynchronizationContext(new MainLoopContext(this));
            while (!stopped)
            {
                Action action;
                lock (gate)
                {
                    while (queue.Count == 0)
                        Monitor.Wait(gate);
                    action = queue.Dequeue();
                    running = true;
                }
                try
                {
                    action();
                    AfterEach?.Invoke();
                }
                catch (Exception e)
                {
                    Crashed?.Invoke(e);
                }
                Change(() => { running = false; Processed++; });
            }
        }

        /// <summary>
        /// Counts the HttpClient requests of the process from their start until their reply's
        /// body has been read (the "System.Net.Http" event source's RequestStart and RequestStop).
        /// </summary>
        class HttpRequests : EventListener
        {
            readonly Action<int> change;

            public HttpRequests(Action<int> change)
            {
                this.change = change;
            }

            protected override void OnEventSourceCreated(EventSource source)
            {
                if (source.Name == "System.Net.Http")
                    EnableEvents(source, EventLevel.Informational);
            }

            protected override void OnEventWritten(EventWrittenEventArgs e)
            {
                if (e.EventName == "RequestStart")
                    change?.Invoke(1);
                else if (e.EventName == "RequestStop")
                    change?.Invoke(-1);
            }
        }
    }
}
