// Part of the stand-in for the Windows Phone 7.1 platform: the XNA members the app uses
// (Microsoft.Xna.Framework: Game to quit, FrameworkDispatcher; .Audio: the microphone, which
// records from the WAV file the host names, and SoundEffect, which plays by printing its length).
using System;
using System.IO;
using PhoneStandIn;

namespace Microsoft.Xna.Framework
{
    public class Game
    {
        /// <summary>Ends the app.</summary>
        public void Exit() { World.Current.End(); }
    }

    public static class FrameworkDispatcher
    {
        public static void Update() { }
    }
}

namespace Microsoft.Xna.Framework.Audio
{
    public enum MicrophoneState { Started, Stopped }
    public enum SoundState { Playing, Paused, Stopped }
    public enum AudioChannels { Mono = 1, Stereo = 2 }

    /// <summary>16 kHz, 16-bit mono. While started, BufferReady comes every BufferDuration of virtual time.</summary>
    public sealed class Microphone
    {
        byte[] source;          // PCM bytes of the host's WAV file
        int position;
        internal long NextBuffer;
        internal long Sequence;

        internal Microphone() { BufferDuration = TimeSpan.FromSeconds(1); State = MicrophoneState.Stopped; }

        public static Microphone Default { get { return World.Current.Microphone; } }

        public int SampleRate { get { return 16000; } }
        public TimeSpan BufferDuration { get; set; }
        public MicrophoneState State { get; private set; }
        public event EventHandler<EventArgs> BufferReady;

        public int GetSampleSizeInBytes(TimeSpan duration)
        {
            return (int)(duration.TotalMilliseconds * SampleRate / 1000) * 2;
        }

        public void Start()
        {
            if (State == MicrophoneState.Started) return;
            State = MicrophoneState.Started;
            Schedule(World.Current.Now);
        }

        public void Stop() { State = MicrophoneState.Stopped; }

        /// <summary>Fills the buffer with the next recorded bytes (silence past the end or without a file).</summary>
        public int GetData(byte[] buffer)
        {
            int n = 0;
            if (source != null && position < source.Length)
            {
                n = Math.Min(buffer.Length, source.Length - position);
                Array.Copy(source, position, buffer, 0, n);
                position += n;
            }
            Array.Clear(buffer, n, buffer.Length - n);
            return buffer.Length;
        }

        void Schedule(long from)
        {
            NextBuffer = from + Math.Max(1L, (long)BufferDuration.TotalMilliseconds);
            Sequence = World.Current.NextSequence();
        }

        internal void FireBufferReady()
        {
            Schedule(NextBuffer);
            EventHandler<EventArgs> h = BufferReady;
            if (h != null) h(this, EventArgs.Empty);
        }

        /// <summary>The host's `mic PATH`: record from this WAV file from its start.</summary>
        internal void UseFile(string path)
        {
            byte[] bytes = File.ReadAllBytes(path);
            source = PcmOf(bytes);
            position = 0;
        }

        static byte[] PcmOf(byte[] wav)
        {
            if (wav.Length < 12 || wav[0] != 'R' || wav[1] != 'I' || wav[2] != 'F' || wav[3] != 'F') return wav;
            int p = 12;
            while (p + 8 <= wav.Length)
            {
                string id = System.Text.Encoding.ASCII.GetString(wav, p, 4);
                int size = BitConverter.ToInt32(wav, p + 4);
                if (id == "data")
                {
                    int len = Math.Max(0, Math.Min(size, wav.Length - p - 8));
                    byte[] pcm = new byte[len];
                    Array.Copy(wav, p + 8, pcm, 0, len);
                    return pcm;
                }
                p += 8 + size + (size & 1);
            }
            return new byte[0];
        }
    }

    public sealed class SoundEffect
    {
        readonly int milliseconds;

        public SoundEffect(byte[] buffer, int sampleRate, AudioChannels channels)
        {
            World.Current.Touch();
            int bytesPerSecond = Math.Max(1, sampleRate) * (int)channels * 2;
            milliseconds = (int)((long)(buffer != null ? buffer.Length : 0) * 1000 / bytesPerSecond);
        }

        public SoundEffectInstance CreateInstance() { return new SoundEffectInstance(milliseconds); }
    }

    /// <summary>Playing from Play() until its length of virtual time has passed or Stop().</summary>
    public sealed class SoundEffectInstance
    {
        readonly World world = World.Current;
        readonly int milliseconds;
        long end = long.MinValue;
        bool stopped = true;

        internal SoundEffectInstance(int milliseconds) { this.milliseconds = milliseconds; }

        public SoundState State
        {
            get { lock (world.Gate) return !stopped && world.Now < end ? SoundState.Playing : SoundState.Stopped; }
        }

        public void Play()
        {
            lock (world.Gate) { end = world.Now + milliseconds; stopped = false; }
            World.Print("[Sound] playing " + milliseconds + " ms");
            world.Touch();
        }

        public void Stop()
        {
            lock (world.Gate) stopped = true;
        }
    }
}
