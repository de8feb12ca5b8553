// Part of the stand-in for the Windows Phone 7.1 platform: Silverlight's System.Windows core
// (Application, the element base classes with DataContext and names, resources, MessageBox).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using PhoneStandIn;

namespace System.Windows
{
    public class Application
    {
        public static Application Current { get; private set; }

        public Application()
        {
            World.StartNew();                      // a new app starts on a fresh phone
            PhoneApplicationService.ClearCurrent();
            Current = this;
            Resources = new ResourceDictionary();
            // Only these theme keys are seeded. Their fixed values always report the dark theme,
            // with plain brushes and empty styles, while the phone supplies its full set of theme
            // resources.
            Resources["PhoneFontFamilyNormal"] = new FontFamily("Segoe WP");
            Resources["PhoneFontSizeNormal"] = 20.0;
            Resources["PhoneForegroundBrush"] = new SolidColorBrush();
            Resources["PhoneChromeBrush"] = new SolidColorBrush();
            Resources["PhoneTextTitle1Style"] = new Style();
            Resources["PhoneTextNormalStyle"] = new Style();
            Resources["PhoneTextLargeStyle"] = new Style();
            Resources["PhoneTextSubtleStyle"] = new Style();
            Resources["PhoneLightThemeVisibility"] = Visibility.Collapsed;
            Resources["PhoneDarkThemeVisibility"] = Visibility.Visible;
            ApplicationLifetimeObjects = new List<object>();
        }

        public UIElement RootVisual { get; set; }
        public ResourceDictionary Resources { get; set; }
        public IList ApplicationLifetimeObjects { get; private set; }

        /// <summary>Fills component from the XAML embedded as "/Assembly;component/path.xaml".</summary>
        public static void LoadComponent(object component, Uri resourceLocator)
        {
            XamlLoader.LoadComponent(component, resourceLocator);
        }
    }

    public class Deployment : DependencyObject
    {
        static Deployment current;
        public static Deployment Current
        {
            get
            {
                Deployment d = current;
                if (d == null || d.world != World.Current) current = d = new Deployment();
                return d;
            }
        }
    }

    public class DependencyObject
    {
        internal readonly World world = World.Current;
        Dictionary<DependencyProperty, object> values;

        public Dispatcher Dispatcher { get { return world.Dispatcher; } }

        public object GetValue(DependencyProperty dp)
        {
            object v;
            if (values != null && values.TryGetValue(dp, out v)) return v;
            return dp.DefaultValue;
        }

        /// <summary>
        /// This stores the value with no type check and no change notification, unlike Silverlight,
        /// which rejects a value of the wrong type and updates bindings and property callbacks.
        /// </summary>
        public void SetValue(DependencyProperty dp, object value)
        {
            if (values == null) values = new Dictionary<DependencyProperty, object>();
            values[dp] = value;
        }
    }

    public sealed class DependencyProperty
    {
        internal readonly string Name;
        internal readonly object DefaultValue;
        internal DependencyProperty(string name, object defaultValue) { Name = name; DefaultValue = defaultValue; }
    }

    public class UIElement : DependencyObject
    {
        public Visibility Visibility { get; set; }
        public double Opacity { get; set; } = 1.0;

        public event EventHandler<GestureEventArgs> Tap;
        public event EventHandler<ManipulationStartedEventArgs> ManipulationStarted;
        public event MouseEventHandler MouseEnter;

        internal bool HasTap { get { return Tap != null; } }
        internal bool HasMouseEnter { get { return MouseEnter != null; } }
        internal void RaiseTap(GestureEventArgs e) { EventHandler<GestureEventArgs> h = Tap; if (h != null) h(this, e); }
        internal void RaiseManipulationStarted(ManipulationStartedEventArgs e) { EventHandler<ManipulationStartedEventArgs> h = ManipulationStarted; if (h != null) h(this, e); }
        internal void RaiseMouseEnter(MouseEventArgs e) { MouseEventHandler h = MouseEnter; if (h != null) h(this, e); }
    }

    public class FrameworkElement : UIElement
    {
        object dataContext;
        bool hasDataContext;
        internal FrameworkElement parent;
        internal Dictionary<string, object> NameScope;       // set on the root of a loaded XAML
        internal List<BindingExpression> Bindings;

        public FrameworkElement() { Resources = new ResourceDictionary(); Width = double.NaN; }

        public string Name { get; set; }
        public ResourceDictionary Resources { get; set; }
        public double Width { get; set; }
        public DependencyObject Parent { get { return parent; } }

        /// <summary>Inherited from the parent unless set here.</summary>
        public object DataContext
        {
            get { return hasDataContext ? dataContext : (parent != null ? parent.DataContext : null); }
            set { dataContext = value; hasDataContext = true; OnDataContextChanged(); }
        }

        public event RoutedEventHandler Loaded;
        internal void RaiseLoaded() { RoutedEventHandler h = Loaded; if (h != null) h(this, new RoutedEventArgs { OriginalSource = this }); }

        /// <summary>Looks the name up in the name scope of the XAML this element came from.</summary>
        public object FindName(string name)
        {
            for (FrameworkElement e = this; e != null; e = e.parent)
            {
                if (e.NameScope != null)
                {
                    object found;
                    return e.NameScope.TryGetValue(name, out found) ? found : null;
                }
            }
            return null;
        }

        /// <summary>The elements below this one (content, children, item containers, attached menu).</summary>
        internal virtual IEnumerable<FrameworkElement> LogicalChildren
        {
            get
            {
                ContextMenu menu = GetValue(ContextMenuService.ContextMenuProperty) as ContextMenu;
                if (menu != null) yield return menu;
            }
        }

        internal void Adopt(object child)
        {
            FrameworkElement fe = child as FrameworkElement;
            if (fe == null) return;
            fe.parent = this;
            if (!fe.hasDataContext) fe.OnDataContextChanged();
        }

        internal void OnDataContextChanged()
        {
            if (Bindings != null) foreach (BindingExpression b in Bindings.ToArray()) b.Refresh();
            foreach (FrameworkElement child in LogicalChildren)
                if (child != null && !child.hasDataContext) child.OnDataContextChanged();
        }
    }

    public sealed class ResourceDictionary
    {
        readonly Dictionary<object, object> items = new Dictionary<object, object>();

        public object this[object key]
        {
            get { object v; return items.TryGetValue(key, out v) ? v : null; }
            set { items[key] = value; }
        }

        public bool Contains(object key) { return items.ContainsKey(key); }
    }

    public class RoutedEventArgs : EventArgs
    {
        public object OriginalSource { get; internal set; }
    }

    public delegate void RoutedEventHandler(object sender, RoutedEventArgs e);

    public enum Visibility { Visible, Collapsed }

    public struct Point
    {
        public Point(double x, double y) { X = x; Y = y; }
        public double X { get; set; }
        public double Y { get; set; }
    }

    public sealed class Style : DependencyObject { }

    /// <summary>An item template: keeps its XAML and builds a fresh element tree per item.</summary>
    public class DataTemplate : DependencyObject
    {
        internal System.Xml.Linq.XElement Content;
        internal XamlLoader.Context Definition;

        public DependencyObject LoadContent() { return XamlLoader.Instantiate(this); }
    }

    public enum MessageBoxButton { OK = 0, OKCancel = 1 }
    public enum MessageBoxResult { None = 0, OK = 1, Cancel = 2, Yes = 6, No = 7 }

    /// <summary>Prints the message; the answer is the host's next queued one (OK when none).</summary>
    public static class MessageBox
    {
        public static MessageBoxResult Show(string messageBoxText)
        {
            return Show(messageBoxText, null, MessageBoxButton.OK);
        }

        /// <summary>
        /// This returns at once instead of blocking until the user taps a button, as Silverlight
        /// does. With the OK button the answer queue is not consumed, so a queued answer waits for
        /// the next OKCancel box.
        /// </summary>
        public static MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button)
        {
            World.Print(string.IsNullOrEmpty(caption) ? "[MessageBox] " + messageBoxText : "[MessageBox] " + caption + ": " + messageBoxText);
            if (button == MessageBoxButton.OK) return MessageBoxResult.OK;
            World w = World.Current;
            lock (w.Gate) return w.Answers.Count > 0 ? w.Answers.Dequeue() : MessageBoxResult.OK;
        }
    }
}
