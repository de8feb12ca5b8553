// Part of the stand-in for the Windows Phone 7.1 platform: the device's runtime state
// (the UI thread's work queue, the virtual clock that drives timers, the microphone and
// sounds, the popups and choosers that are open, and the print-out that replaces the screen).
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using Microsoft.Phone.Tasks;
using Microsoft.Xna.Framework.Audio;
using Coding4Fun.Phone.Controls;

namespace PhoneStandIn
{
    /// <summary>Everything one run of the app sees of the phone. A new Application or a new
    /// Launch starts a new world, so old worker threads that still post reach a dead queue.</summary>
    internal sealed class World
    {
        static World current = new World();
        public static World Current { get { return current; } }
        public static void StartNew() { current = new World(); }

        static readonly object printGate = new object();
        public static TextWriter Output = Console.Out;

        public readonly object Gate = new object();
        readonly Queue<Action> queue = new Queue<Action>();
        long activity;
        long sequence;

        public bool Launched;
        public bool Ended;
        public Thread UiThread;
        public readonly Dispatcher Dispatcher;
        public readonly PhoneSynchronizationContext Context;
        public long Now;   // virtual milliseconds

        public readonly List<DispatcherTimer> Timers = new List<DispatcherTimer>();
        public readonly Queue<MessageBoxResult> Answers = new Queue<MessageBoxResult>();
        public readonly List<InputPrompt> InputPrompts = new List<InputPrompt>();
        public readonly List<MessagePrompt> MessagePrompts = new List<MessagePrompt>();
        public readonly List<System.Windows.Controls.Primitives.Popup> Popups = new List<System.Windows.Controls.Primitives.Popup>();
        public ContextMenu OpenMenu;
        public object PendingPhotoTask;   // PhotoChooserTask or CameraCaptureTask
        public readonly Microphone Microphone = new Microphone();
        public readonly List<ShellTile> Tiles = new List<ShellTile>();

        World()
        {
            Dispatcher = new Dispatcher(this);
            Context = new PhoneSynchronizationContext(this);
            UiThread = Thread.CurrentThread;
            Tiles.Add(new ShellTile(new Uri("/", UriKind.Relative)));
        }

        public static void Print(string line)
        {
            lock (printGate)
            {
                Output.WriteLine(line);
                Output.Flush();
            }
        }

        public bool OnUiThread { get { return Thread.CurrentThread == UiThread; } }

        public long NextSequence() { return Interlocked.Increment(ref sequence); }

        /// <summary>Queues work for the UI thread (any thread may call it).</summary>
        public void Post(Action action)
        {
            lock (Gate)
            {
                if (Ended) return;
                queue.Enqueue(action);
                activity++;
                Monitor.PulseAll(Gate);
            }
        }

        /// <summary>Marks that a worker thread did something the host should wait for.</summary>
        public void Touch()
        {
            if (OnUiThread) return;
            lock (Gate) { activity++; Monitor.PulseAll(Gate); }
        }

        /// <summary>Runs the queued work (and what it queues) until the queue is empty.</summary>
        public void RunQueue()
        {
            while (true)
            {
                Action next;
                lock (Gate)
                {
                    if (Ended || queue.Count == 0) return;
                    next = queue.Dequeue();
                }
                Guard(next);
            }
        }

        /// <summary>Runs the queue, then keeps running while worker threads keep posting
        /// (quiet for 50 ms ends it; 2 s of real time at most).</summary>
        public void Settle()
        {
            DateTime deadline = DateTime.UtcNow.AddSeconds(2);
            while (true)
            {
                RunQueue();
                if (Ended) return;
                lock (Gate)
                {
                    long seen = activity;
                    DateTime quietEnd = DateTime.UtcNow.AddMilliseconds(50);
                    while (activity == seen && queue.Count == 0)
                    {
                        TimeSpan left = (quietEnd < deadline ? quietEnd : deadline) - DateTime.UtcNow;
                        if (left <= TimeSpan.Zero) break;
                        Monitor.Wait(Gate, left);
                    }
                    if (queue.Count == 0 && (activity == seen || DateTime.UtcNow >= deadline)) return;
                }
            }
        }

        /// <summary>Advances the virtual clock, firing timers and microphone buffers in time order.</summary>
        public void Advance(long milliseconds)
        {
            long target = Now + Math.Max(0, milliseconds);
            while (!Ended)
            {
                RunQueue();
                DispatcherTimer timer = null;
                long due = long.MaxValue, seq = long.MaxValue;
                foreach (DispatcherTimer t in Timers)
                {
                    if (t.NextDue < due || (t.NextDue == due && t.Sequence < seq)) { timer = t; due = t.NextDue; seq = t.Sequence; }
                }
                bool mic = false;
                if (Microphone.State == MicrophoneState.Started &&
                    (Microphone.NextBuffer < due || (Microphone.NextBuffer == due && Microphone.Sequence < seq)))
                {
                    mic = true; due = Microphone.NextBuffer;
                }
                if (due > target) break;
                Now = due;
                if (mic) Guard(Microphone.FireBufferReady);
                else Guard(timer.Fire);
            }
            if (!Ended) Now = target;
        }

        /// <summary>Navigation closes the open context menu and message prompts.</summary>
        public void CloseTransientPopups()
        {
            ContextMenu menu = OpenMenu;
            if (menu != null) Guard(() => menu.IsOpen = false);
            foreach (MessagePrompt prompt in MessagePrompts.ToArray()) prompt.Hide();
        }

        public void End()
        {
            lock (Gate)
            {
                Ended = true;
                queue.Clear();
                Monitor.PulseAll(Gate);
            }
        }

        /// <summary>Runs app code; an exception it throws is printed like a crash report.</summary>
        public static void Guard(Action action)
        {
            try { action(); }
            catch (Exception ex) { Report(ex); }
        }

        public static void Report(Exception ex)
        {
            while (ex is TargetInvocationException && ex.InnerException != null) ex = ex.InnerException;
            Print("[Exception] " + ex.GetType().FullName + ": " + ex.Message);
            string trace = ex.StackTrace;
            if (!string.IsNullOrEmpty(trace))
            {
                string first = trace.Split('\n')[0].TrimEnd('\r');
                Print(first);
            }
        }
    }

    /// <summary>The SynchronizationContext of the UI thread: posts go to the world's queue.</summary>
    internal sealed class PhoneSynchronizationContext : SynchronizationContext
    {
        readonly World world;
        public PhoneSynchronizationContext(World world) { this.world = world; }

        public override void Post(SendOrPostCallback d, object state) { world.Post(() => d(state)); }

        public override void Send(SendOrPostCallback d, object state)
        {
            if (world.OnUiThread) { d(state); return; }
            using (ManualResetEventSlim done = new ManualResetEventSlim())
            {
                world.Post(() => { try { d(state); } finally { done.Set(); } });
                done.Wait(TimeSpan.FromSeconds(5));
            }
        }

        public override SynchronizationContext CreateCopy() { return this; }
    }
}
