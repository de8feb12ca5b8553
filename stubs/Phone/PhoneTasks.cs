// Part of the stand-in for the Windows Phone 7.1 platform: launchers and choosers
// (Microsoft.Phone.Tasks), device information (Microsoft.Phone.Info) and AudioTrack
// (Microsoft.Phone.BackgroundAudio). Launchers print; photo choosers wait for the host.
using System;
using System.IO;
using PhoneStandIn;

namespace Microsoft.Phone.Tasks
{
    public enum TaskResult { None, OK, Cancel }

    public class TaskEventArgs : EventArgs
    {
        public TaskEventArgs() { }
        public TaskEventArgs(TaskResult taskResult) { TaskResult = taskResult; }
        public TaskResult TaskResult { get; set; }
    }

    public class PhotoResult : TaskEventArgs
    {
        public PhotoResult() { }
        public PhotoResult(TaskResult taskResult) : base(taskResult) { }
        public Stream ChosenPhoto { get; internal set; }
    }

    /// <summary>Show() waits for the host's `photo PATH` or `photo-cancel`.</summary>
    public abstract class ChooserBase<TTaskEventArgs> where TTaskEventArgs : EventArgs
    {
        public event EventHandler<TTaskEventArgs> Completed;

        /// <summary>
        /// No picker or camera opens here. The task is only recorded as the world's pending one,
        /// replacing any earlier one, and Completed comes later through Complete.
        /// </summary>
        public void Show()
        {
            World.Current.PendingPhotoTask = this;
            World.Print("[" + GetType().Name + "] waiting for a photo (photo PATH / photo-cancel)");
        }

        internal void Complete(TTaskEventArgs e)
        {
            EventHandler<TTaskEventArgs> h = Completed;
            if (h != null) h(this, e);
        }
    }

    public sealed class PhotoChooserTask : ChooserBase<PhotoResult> { }
    public sealed class CameraCaptureTask : ChooserBase<PhotoResult> { }

    public sealed class EmailComposeTask
    {
        public string To { get; set; }
        public string Subject { get; set; }
        public string Body { get; set; }

        public void Show()
        {
            World.Print("[Email] to: " + To + ", subject: " + Subject + ", body: " + Body);
        }
    }

    public sealed class WebBrowserTask
    {
        public Uri Uri { get; set; }
        public void Show() { World.Print("[WebBrowser] " + (Uri != null ? Uri.OriginalString : "")); }
    }

    public enum MediaLocationType { None, Install, Data }

    [Flags]
    public enum MediaPlaybackControls
    {
        None = 0, Pause = 1, Stop = 2, Seek = 4, FastForward = 8, Rewind = 16, Skip = 32, All = 63
    }

    public sealed class MediaPlayerLauncher
    {
        public Uri Media { get; set; }
        public MediaLocationType Location { get; set; }
        public MediaPlaybackControls Controls { get; set; }
        public void Show() { World.Print("[MediaPlayer] " + (Media != null ? Media.OriginalString : "")); }
    }
}

namespace Microsoft.Phone.Info
{
    public static class DeviceStatus
    {
        public static string DeviceManufacturer { get { return "StandIn"; } }
        public static string DeviceName { get { return "StandInPhone"; } }
    }

    public static class DeviceExtendedProperties
    {
        static readonly byte[] uniqueId = { 0x46, 0x65, 0x6E, 0x62, 0x65, 0x54, 0x65, 0x63, 0x50, 0x68, 0x6F, 0x6E, 0x65, 0x53, 0x74, 0x61, 0x6E, 0x64, 0x49, 0x6E };

        public static bool TryGetValue(string propertyName, out object propertyValue)
        {
            // Only DeviceUniqueId is answered here, always with the same fixed bytes and a fresh
            // copy on each call. The phone also answers other names such as DeviceName and
            // DeviceTotalMemory.
            if (propertyName == "DeviceUniqueId") { propertyValue = uniqueId.Clone(); return true; }
            propertyValue = null;
            return false;
        }
    }
}

namespace Microsoft.Phone.BackgroundAudio
{
    public sealed class AudioTrack
    {
        public AudioTrack() { }
        public AudioTrack(Uri source, string title, string artist, string album, Uri albumArt)
        {
            Source = source; Title = title; Artist = artist; Album = album; AlbumArt = albumArt;
        }
        public Uri Source { get; set; }
        public string Title { get; set; }
        public string Artist { get; set; }
        public string Album { get; set; }
        public Uri AlbumArt { get; set; }
    }
}
