using System.Collections.Concurrent;

namespace EvteTo.Horizon.Client
{
    /// <summary>
    /// The single-threaded UI loop: Post queues work that the thread which created the loop runs.
    /// </summary>
    public sealed class UiLoop : SynchronizationContext
    {
        private readonly BlockingCollection<(SendOrPostCallback Callback, object State)> queue = new();
        private readonly int threadId = Environment.CurrentManagedThreadId;
        private volatile bool quit;

        public bool IsLoopThread => Environment.CurrentManagedThreadId == threadId;

        public override void Post(SendOrPostCallback d, object state) => queue.Add((d, state));

        public override void Send(SendOrPostCallback d, object state)
        {
            if (IsLoopThread)
            {
                d(state);
                return;
            }

            using var done = new ManualResetEventSlim();
            Post(s =>
            {
                try
                {
                    d(s);
                }
                finally
                {
                    done.Set();
                }
            }, state);
            done.Wait();
        }

        /// <summary>
        /// Runs queued work until Quit is called.
        /// </summary>
        public void Run()
        {
            while (!quit)
            {
                var (callback, state) = queue.Take();
                callback(state);
            }
        }

        /// <summary>
        /// Runs queued work, including work queued meanwhile, until the queue is empty.
        /// </summary>
        public void RunUntilIdle()
        {
            while (queue.TryTake(out var item))
            {
                item.Callback(item.State);
            }
        }

        public void Quit() => Post(_ => quit = true, null);
    }
}
