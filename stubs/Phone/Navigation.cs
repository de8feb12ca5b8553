// Part of the stand-in for the Windows Phone 7.1 platform: Silverlight's page navigation
// (System.Windows.Navigation: the service pages use, its event data, and the frame's URI mapper).
using System;
using System.Collections.ObjectModel;
using System.Windows.Controls;

namespace System.Windows.Navigation
{
    /// <summary>A page's handle on its frame; Navigate and GoBack are queued, as on the phone.</summary>
    public sealed class NavigationService
    {
        readonly Frame frame;
        internal NavigationService(Frame frame) { this.frame = frame; }

        public bool CanGoBack { get { return frame.CanGoBack; } }
        public bool Navigate(Uri source) { return frame.Navigate(source); }
        public void GoBack() { frame.GoBack(); }
    }

    public sealed class NavigationEventArgs : EventArgs
    {
        internal NavigationEventArgs(object content, Uri uri) { Content = content; Uri = uri; }
        public object Content { get; private set; }
        public Uri Uri { get; private set; }
    }

    public abstract class UriMapperBase
    {
        public abstract Uri MapUri(Uri uri);
    }

    /// <summary>Maps a navigation target whose text equals a mapping's Uri to its MappedUri.</summary>
    public sealed class UriMapper : UriMapperBase
    {
        public UriMapper() { UriMappings = new Collection<UriMapping>(); }
        public Collection<UriMapping> UriMappings { get; private set; }

        public override Uri MapUri(Uri uri)
        {
            foreach (UriMapping m in UriMappings)
                if (m.Uri != null && string.Equals(m.Uri.OriginalString, uri.OriginalString, StringComparison.OrdinalIgnoreCase))
                    return m.MappedUri ?? uri;
            return uri;
        }
    }

    public sealed class UriMapping
    {
        public Uri Uri { get; set; }
        public Uri MappedUri { get; set; }
    }
}
