// Stand-in for Android's main looper and message queue (android.os.Looper / MessageQueue): the one
// UI thread, with a SynchronizationContext installed on it so awaits and WebClient events return there.
using System;
using System.Collections.Generic;
using System.Threading;

namespace Android.Host
{
    internal sealed class UiThread : SynchronizationContext
    {
        sealed class Message
        {
            public long Due;
            public long Seq;
            public Action Action;
        }

        static readonly object creation = new object();
        static UiThread main;

        readonly List<Message> queue = new List<Message>();
        readonly Thread thread;
        long seq;
        bool running;

        UiThread()
        {
            thread = new Thread(Loop) { IsBackground = true, Name = "main" };
            thread.Start();
        }

        internal static UiThread Main
        {
            get
            {
                lock (creation)
                {
                    if (main == null)
                    {
                        main = new UiThread();
                    }
                    return main;
                }
            }
        }

        internal bool IsCurrent
        {
            get { return Thread.CurrentThread == thread; }
        }

        static long Now
        {
            get { return Environment.TickCount64; }
        }

        // Queues the action after the messages already due (Handler.post / postDelayed).
        internal void Post(Action action, long delayMillis = 0)
        {
            lock (queue)
            {
                var message = new Message { Due = Now + Math.Max(0, delayMillis), Seq = seq++, Action = action };
                int index = queue.FindIndex(m => m.Due > message.Due);
                queue.Insert(index < 0 ? queue.Count : index, message);
                Monitor.PulseAll(queue);
            }
        }

        // Runs at once when already on the UI thread, otherwise posts (Activity.runOnUiThread).
        internal void Run(Action action)
        {
            if (IsCurrent)
            {
                action();
            }
            else
            {
                Post(action);
            }
        }

        /// <summary>
        /// Drops every queued message whose action equals this one by delegate equality (same
        /// method and same target), so separately created delegates for one method on one object
        /// all go; Android's Handler.removeCallbacks drops only messages holding that very Runnable
        /// object.
        /// </summary>
        internal void Remove(Action action)
        {
            lock (queue)
            {
                queue.RemoveAll(m => Equals(m.Action, action));
            }
        }

        // Runs the action on the UI thread and waits for it at most timeout; false when it did not finish in time.
        internal bool Invoke(Action action, TimeSpan timeout)
        {
            if (IsCurrent)
            {
                action();
                return true;
            }
            var done = new ManualResetEventSlim();
            Post(() =>
            {
                try
                {
                    action();
                }
                finally
                {
                    done.Set();
                }
            });
            return done.Wait(timeout);
        }

        // True when nothing runs and no message falls due within the horizon.
        internal bool IsIdle(long horizonMillis)
        {
            lock (queue)
            {
                return !running && (queue.Count == 0 || queue[0].Due > Now + horizonMillis);
            }
        }

        internal void Clear()
        {
            lock (queue)
            {
                queue.Clear();
            }
        }

        public override void Post(SendOrPostCallback d, object state)
        {
            Post(() => d(state));
        }

        public override void Send(SendOrPostCallback d, object state)
        {
            Exception error = null;
            Invoke(() =>
            {
                try
                {
                    d(state);
                }
                catch (Exception e)
                {
                    error = e;
                }
            }, Timeout.InfiniteTimeSpan);
            if (error != null)
            {
                throw error;
            }
        }

        public override SynchronizationContext CreateCopy()
        {
            return this;
        }

        void Loop()
        {
            SetSynchronizationContext(this);
            while (true)
            {
                Message message;
                lock (queue)
                {
                    running = false;
                    while (queue.Count == 0 || queue[0].Due > Now)
                    {
                        Monitor.Wait(queue, queue.Count == 0 ? Timeout.Infinite : (int)Math.Max(1, queue[0].Due - Now));
                    }
                    message = queue[0];
                    queue.RemoveAt(0);
                    running = true;
                }
                Os.Guard(message.Action);
            }
        }
    }
}
