// Part of the stand-in for the Windows Phone 7.1 platform: the UI thread's dispatcher and its
// timers (System.Windows.Threading). Timers run on the virtual clock that the host's `wait` advances.
using System;
using PhoneStandIn;

namespace System.Windows.Threading
{
    /// <summary>Queues work for the UI thread; callable from any thread.</summary>
    public sealed class Dispatcher
    {
        readonly World world;
        internal Dispatcher(World world) { this.world = world; }

        public void BeginInvoke(Action a) { world.Post(a); }
    }

    public class DispatcherTimer
    {
        readonly World world = World.Current;
        internal long NextDue;
        internal long Sequence;

        public TimeSpan Interval { get; set; }
        public event EventHandler Tick;

        public void Start()
        {
            Schedule(world.Now);
            if (!world.Timers.Contains(this)) world.Timers.Add(this);
        }

        public void Stop()
        {
            world.Timers.Remove(this);
        }

        void Schedule(long from)
        {
            NextDue = from + Math.Max(1L, (long)Interval.TotalMilliseconds);
            Sequence = world.NextSequence();
        }

        internal void Fire()
        {
            Schedule(NextDue);
            EventHandler h = Tick;
            if (h != null) h(this, EventArgs.Empty);
        }
    }
}
