/*
 * Stand-in of the Silverlight runtime: the dispatcher and its timers on a virtual clock. The host
 * and the tests run the clock; each 100 ms step runs the queued work, downloads the open media,
 * advances the playing media and then ticks the timers that are due, so a readout shows the step's
 * end.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;

namespace System.Windows.Threading
{
    public class DispatcherTimer
    {
        private TimeSpan elapsed;

        public TimeSpan Interval { get; set; }

        public event EventHandler Tick;

        public void Start()
        {
            elapsed = TimeSpan.Zero;
            VirtualClock.Timers.Remove(this);
            VirtualClock.Timers.Add(this);
        }

        public void Stop()
        {
            VirtualClock.Timers.Remove(this);
        }

        internal void Advance(TimeSpan step)
        {
            elapsed += step;
            if (elapsed < Interval)
                return;
            elapsed = TimeSpan.Zero;
            Tick?.Invoke(this, EventArgs.Empty);
        }
    }

    public static class VirtualClock
    {
        private static readonly TimeSpan Step = TimeSpan.FromMilliseconds(100);
        private static readonly Queue<Action> Queue = new Queue<Action>();
        internal static readonly List<DispatcherTimer> Timers = new List<DispatcherTimer>();
        internal static readonly List<MediaElement> Media = new List<MediaElement>();

        internal static void Enqueue(Action work)
        {
            Queue.Enqueue(work);
        }

        internal static void Reset()
        {
            Queue.Clear();
            Timers.Clear();
            Media.Clear();
        }

        /// <summary>Runs the dispatcher's queued work, the work it queues included.</summary>
        public static void RunQueued()
        {
            while (Queue.Count > 0)
                Queue.Dequeue()();
        }

        public static void Run(TimeSpan span)
        {
            for (TimeSpan time = TimeSpan.Zero; time < span; time += Step)
            {
                RunQueued();
                foreach (MediaElement media in Media.ToList())
                {
                    media.Download(Step);
                    if (media.CurrentState == System.Windows.Media.MediaElementState.Playing)
                        media.Advance(Step);
                }
                foreach (DispatcherTimer timer in Timers.ToList())
                    timer.Advance(Step);
            }
        }
    }
}
