// Part of the stand-in for the Windows Phone 7.1 platform: Silverlight's touch input event data
// (System.Windows.Input; ICommand is .NET's own and is not redefined here).
using System;

namespace System.Windows.Input
{
    public class GestureEventArgs : RoutedEventArgs
    {
        public bool Handled { get; set; }
    }

    public sealed class ManipulationStartedEventArgs : RoutedEventArgs
    {
        public Point ManipulationOrigin { get; internal set; }
    }

    public class MouseEventArgs : RoutedEventArgs { }

    public delegate void MouseEventHandler(object sender, MouseEventArgs e);
}
