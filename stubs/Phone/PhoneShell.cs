// Part of the stand-in for the Windows Phone 7.1 platform: Microsoft.Phone.Shell (the application
// service with its State, the application bar, Start tiles, the system tray attached property).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using PhoneStandIn;

namespace Microsoft.Phone.Shell
{
    /// <summary>Declared in App.xaml's ApplicationLifetimeObjects; the constructor makes it Current.</summary>
    public class PhoneApplicationService
    {
        public static PhoneApplicationService Current { get; private set; }

        public PhoneApplicationService()
        {
            State = new Dictionary<string, object>();
            Current = this;
        }

        public IDictionary<string, object> State { get; private set; }
        public event EventHandler<LaunchingEventArgs> Launching;

        internal static void ClearCurrent() { Current = null; }

        internal void RaiseLaunching()
        {
            EventHandler<LaunchingEventArgs> h = Launching;
            if (h != null) h(this, new LaunchingEventArgs());
        }
    }

    public sealed class LaunchingEventArgs : EventArgs { }

    public interface IApplicationBar
    {
        bool IsVisible { get; set; }
        bool IsMenuEnabled { get; set; }
        IList Buttons { get; }
        IList MenuItems { get; }
    }

    public sealed class ApplicationBar : IApplicationBar
    {
        public ApplicationBar()
        {
            IsVisible = true;
            IsMenuEnabled = true;
            // There is no limit on Buttons here, while the phone's application bar takes at most
            // four icon buttons.
            Buttons = new List<object>();
            MenuItems = new List<object>();
        }

        public bool IsVisible { get; set; }
        public bool IsMenuEnabled { get; set; }
        public IList Buttons { get; private set; }
        public IList MenuItems { get; private set; }
    }

    public sealed class ApplicationBarIconButton
    {
        public ApplicationBarIconButton() { IsEnabled = true; }
        public Uri IconUri { get; set; }
        public string Text { get; set; }
        public bool IsEnabled { get; set; }
        public event EventHandler Click;

        internal void RaiseClick() { EventHandler h = Click; if (h != null) h(this, EventArgs.Empty); }
    }

    public sealed class ApplicationBarMenuItem
    {
        public ApplicationBarMenuItem() { IsEnabled = true; }
        public string Text { get; set; }
        public bool IsEnabled { get; set; }
        public event EventHandler Click;

        internal void RaiseClick() { EventHandler h = Click; if (h != null) h(this, EventArgs.Empty); }
    }

    public static class SystemTray
    {
        static readonly DependencyProperty IsVisibleProperty = new DependencyProperty("IsVisible", true);
        public static bool GetIsVisible(DependencyObject element) { return (bool)element.GetValue(IsVisibleProperty); }
        public static void SetIsVisible(DependencyObject element, bool isVisible) { element.SetValue(IsVisibleProperty, isVisible); }
    }

    /// <summary>Start-screen tiles: the app's primary tile is always there; pinning prints.</summary>
    public sealed class ShellTile
    {
        internal ShellTile(Uri navigationUri) { NavigationUri = navigationUri; }

        public Uri NavigationUri { get; private set; }

        public static IEnumerable<ShellTile> ActiveTiles { get { return World.Current.Tiles.ToArray(); } }

        /// <summary>
        /// This prints the title only. The phone redraws the Start tile from all of the data's
        /// fields.
        /// </summary>
        public void Update(ShellTileData data)
        {
            World.Print("[Tile] updated " + NavigationUri.OriginalString + ": " + (data != null ? data.Title : ""));
        }

        /// <summary>
        /// Here the tile is appended even when one with the same URI exists, and the app keeps
        /// running. The phone throws InvalidOperationException for a duplicate and leaves the app
        /// for the Start screen.
        /// </summary>
        public static void Create(Uri navigationUri, ShellTileData initialData)
        {
            World.Current.Tiles.Add(new ShellTile(navigationUri));
            World.Print("[Tile] pinned " + navigationUri.OriginalString + ": " + (initialData != null ? initialData.Title : ""));
        }
    }

    public abstract class ShellTileData
    {
        public string Title { get; set; }
    }

    public class StandardTileData : ShellTileData
    {
        public Uri BackgroundImage { get; set; }
        public string BackTitle { get; set; }
        public Uri BackBackgroundImage { get; set; }
        public string BackContent { get; set; }
    }
}
