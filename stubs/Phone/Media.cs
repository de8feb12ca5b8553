// Part of the stand-in for the Windows Phone 7.1 platform: Silverlight's media types
// (System.Windows.Media and .Imaging, VisualTreeHelper). No picture is ever decoded: an image is its Uri.
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using Microsoft.Phone.Controls;

namespace System.Windows.Media
{
    /// <summary>The element tree below an element: children, content, and the list items' containers.</summary>
    public static class VisualTreeHelper
    {
        public static int GetChildrenCount(DependencyObject reference) { return Children(reference).Count; }
        public static DependencyObject GetChild(DependencyObject reference, int childIndex) { return Children(reference)[childIndex]; }

        /// <summary>
        /// Children here are the logical children plus item containers, with no template parts.
        /// Silverlight's VisualTreeHelper walks the visual tree, where template elements such as
        /// borders sit between a control and its content.
        /// </summary>
        static List<DependencyObject> Children(DependencyObject reference)
        {
            List<DependencyObject> list = new List<DependencyObject>();
            FrameworkElement fe = reference as FrameworkElement;
            if (fe == null) return list;
            foreach (FrameworkElement c in fe.LogicalChildren)
                if (!(c is ContextMenu)) list.Add(c);
            ItemsControl ic = fe as ItemsControl;
            if (ic != null && !(ic is ContextMenu) && ic.ItemsSource != null)
                foreach (object item in ic.CurrentItems()) list.Add(ic.Containers.For(item, ic.ItemsSource, ic.ItemTemplate));
            LongListSelector lls = fe as LongListSelector;
            if (lls != null)
                foreach (KeyValuePair<string, object> item in lls.FlatItems()) list.Add(lls.Containers.For(item.Value, lls.ItemsSource, lls.ItemTemplate));
            return list;
        }
    }

    public abstract class ImageSource : DependencyObject { }

    public class Brush : DependencyObject { }
    public sealed class SolidColorBrush : Brush { }

    public sealed class FontFamily
    {
        public FontFamily(string familyName) { Source = familyName; }
        public string Source { get; private set; }
    }
}

namespace System.Windows.Media.Imaging
{
    public sealed class BitmapImage : ImageSource
    {
        public BitmapImage() { }
        public BitmapImage(Uri uriSource) { UriSource = uriSource; }
        public Uri UriSource { get; set; }
    }
}
