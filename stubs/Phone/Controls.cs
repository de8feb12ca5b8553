// Part of the stand-in for the Windows Phone 7.1 platform: Silverlight's controls
// (System.Windows.Controls and .Primitives: panels, text, buttons, lists, the page, the frame, Popup).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Navigation;
using PhoneStandIn;

namespace System.Windows.Controls
{
    public class Control : FrameworkElement { }

    public class ContentControl : Control
    {
        object content;
        public object Content
        {
            get { return content; }
            set { FrameworkElement old = content as FrameworkElement; if (old != null && old.parent == this) old.parent = null; content = value; Adopt(value); }
        }

        internal override IEnumerable<FrameworkElement> LogicalChildren
        {
            get
            {
                foreach (FrameworkElement c in base.LogicalChildren) yield return c;
                FrameworkElement fe = content as FrameworkElement;
                if (fe != null) yield return fe;
            }
        }
    }

    public class UserControl : Control
    {
        UIElement content;
        public UIElement Content
        {
            get { return content; }
            set { content = value; Adopt(value); }
        }

        internal override IEnumerable<FrameworkElement> LogicalChildren
        {
            get
            {
                foreach (FrameworkElement c in base.LogicalChildren) yield return c;
                FrameworkElement fe = content as FrameworkElement;
                if (fe != null) yield return fe;
            }
        }
    }

    public class Page : UserControl
    {
        /// <summary>Null inside the constructor; set by the frame before OnNavigatedTo and Loaded.</summary>
        public NavigationService NavigationService { get; internal set; }

        protected virtual void OnNavigatedTo(NavigationEventArgs e) { }
        protected virtual void OnNavigatedFrom(NavigationEventArgs e) { }

        internal void CallNavigatedTo(NavigationEventArgs e) { OnNavigatedTo(e); }
        internal void CallNavigatedFrom(NavigationEventArgs e) { OnNavigatedFrom(e); }
    }

    /// <summary>Hosts the pages. Navigate and GoBack are queued on the dispatcher, as on the phone.</summary>
    public class Frame : ContentControl
    {
        sealed class Entry { public object Page; public Uri Uri; }

        readonly Stack<Entry> backStack = new Stack<Entry>();
        readonly NavigationService service;
        Uri currentUri;
        internal int Requests;   // navigations asked for (the back key checks whether a handler asked)

        public Frame() { service = new NavigationService(this); }

        public UriMapperBase UriMapper { get; set; }
        public bool CanGoBack { get { return backStack.Count > 0; } }

        public bool Navigate(Uri source)
        {
            Requests++;
            World.Current.Post(() => DoNavigate(source));
            // Always returns true, even when no page is later found for the URI. In Silverlight,
            // the result tells whether the navigation started.
            return true;
        }

        public void GoBack()
        {
            Requests++;
            World.Current.Post(DoGoBack);
        }

        void DoNavigate(Uri source)
        {
            Uri target = source;
            if (UriMapper != null) target = UriMapper.MapUri(source) ?? source;
            Type pageType = PageLocator.Find(target);
            if (pageType == null)
            {
                // An unknown URI only prints a line here. In Silverlight, a failed navigation
                // raises the frame's NavigationFailed event.
                World.Print("[Navigation] no page for " + target.OriginalString);
                return;
            }
            object page;
            try { page = Activator.CreateInstance(pageType); }
            catch (Exception ex) { World.Report(ex); return; }
            if (Content != null) backStack.Push(new Entry { Page = Content, Uri = currentUri });
            Show(page, target);
        }

        void DoGoBack()
        {
            // With an empty back stack this stub prints a line and does nothing, whereas
            // Silverlight's GoBack throws InvalidOperationException.
            if (backStack.Count == 0) { World.Print("[Navigation] cannot go back"); return; }
            Entry e = backStack.Pop();
            Show(e.Page, e.Uri);
        }

        void Show(object page, Uri uri)
        {
            object old = Content;
            World.Current.CloseTransientPopups();
            Content = page;
            currentUri = uri;
            Page newPage = page as Page;
            if (newPage != null) newPage.NavigationService = service;
            NavigationEventArgs args = new NavigationEventArgs(page, uri);
            Page oldPage = old as Page;
            if (oldPage != null) World.Guard(() => oldPage.CallNavigatedFrom(args));
            if (newPage != null) World.Guard(() => newPage.CallNavigatedTo(args));
            FrameworkElement fe = page as FrameworkElement;
            if (fe != null) World.Guard(fe.RaiseLoaded);
        }
    }

    public abstract class Panel : FrameworkElement
    {
        protected Panel() { Children = new UIElementCollection(this); }
        public UIElementCollection Children { get; private set; }

        internal override IEnumerable<FrameworkElement> LogicalChildren
        {
            get
            {
                foreach (FrameworkElement c in base.LogicalChildren) yield return c;
                foreach (UIElement c in Children) { FrameworkElement fe = c as FrameworkElement; if (fe != null) yield return fe; }
            }
        }
    }

    public sealed class UIElementCollection : Collection<UIElement>
    {
        readonly FrameworkElement owner;
        internal UIElementCollection(FrameworkElement owner) { this.owner = owner; }
        protected override void InsertItem(int index, UIElement item) { base.InsertItem(index, item); owner.Adopt(item); }
    }

    public class Grid : Panel { }
    public class StackPanel : Panel { }

    public class ScrollViewer : ContentControl { }

    public sealed class TextBlock : FrameworkElement
    {
        string text = "";
        public string Text { get { return text; } set { text = value ?? ""; } }
    }

    public class TextBox : Control
    {
        string text = "";
        public string Text { get { return text; } set { text = value ?? ""; } }
    }

    public sealed class PasswordBox : Control
    {
        string password = "";
        public string Password { get { return password; } set { password = value ?? ""; } }
    }

    public sealed class Image : FrameworkElement
    {
        public ImageSource Source { get; set; }
    }

    public class Button : ButtonBase { }
    public class HyperlinkButton : ButtonBase { }
    public class CheckBox : ToggleButton { }

    public class RadioButton : ToggleButton
    {
        public string GroupName { get; set; }

        internal override void Toggle() { IsChecked = true; }

        internal override void OnIsCheckedChanged()
        {
            if (IsChecked != true) return;
            FrameworkElement root = this;
            while (root.parent != null) root = root.parent;
            foreach (RadioButton other in Walk(root))
            {
                if (other == this || other.IsChecked != true) continue;
                bool sameGroup = string.IsNullOrEmpty(GroupName)
                    ? string.IsNullOrEmpty(other.GroupName) && other.parent == parent
                    : other.GroupName == GroupName;
                if (sameGroup) other.IsChecked = false;
            }
        }

        static IEnumerable<RadioButton> Walk(FrameworkElement e)
        {
            RadioButton rb = e as RadioButton;
            if (rb != null) yield return rb;
            foreach (FrameworkElement c in e.LogicalChildren)
                foreach (RadioButton r in Walk(c)) yield return r;
        }
    }

    public sealed class ProgressBar : RangeBase
    {
        public bool IsIndeterminate { get; set; }
    }

    public class ItemsControl : Control
    {
        IEnumerable itemsSource;
        internal readonly ItemContainers Containers;

        public ItemsControl()
        {
            Items = new ItemCollection(this);
            Containers = new ItemContainers(this);
            ItemContainerGenerator = new ItemContainerGenerator(this);
        }

        public ItemCollection Items { get; private set; }
        public DataTemplate ItemTemplate { get; set; }
        public ItemContainerGenerator ItemContainerGenerator { get; private set; }

        public IEnumerable ItemsSource
        {
            get { return itemsSource; }
            set { itemsSource = value; OnItemsSourceChanged(); }
        }

        internal virtual void OnItemsSourceChanged() { }

        /// <summary>The items shown now (from ItemsSource, else the XAML items).</summary>
        internal List<object> CurrentItems()
        {
            List<object> list = new List<object>();
            IEnumerable source = itemsSource ?? Items;
            foreach (object o in source) list.Add(o);
            return list;
        }

        internal override IEnumerable<FrameworkElement> LogicalChildren
        {
            get
            {
                foreach (FrameworkElement c in base.LogicalChildren) yield return c;
                foreach (object o in Items) { FrameworkElement fe = o as FrameworkElement; if (fe != null) yield return fe; }
            }
        }
    }

    public sealed class ItemCollection : Collection<object>
    {
        readonly FrameworkElement owner;
        internal ItemCollection(FrameworkElement owner) { this.owner = owner; }
        protected override void InsertItem(int index, object item) { base.InsertItem(index, item); owner.Adopt(item); }
    }

    public sealed class ItemContainerGenerator
    {
        readonly ItemsControl owner;
        internal ItemContainerGenerator(ItemsControl owner) { this.owner = owner; }

        /// <summary>The ListBoxItem showing item (one per item while the ItemsSource stays the same).</summary>
        public DependencyObject ContainerFromItem(object item)
        {
            // Gives a container for any listed item, matched by reference or Equals and created on
            // request. Silverlight returns null for items whose containers have not been generated
            // yet.
            foreach (object o in owner.CurrentItems())
                if (ReferenceEquals(o, item) || (o != null && o.Equals(item)))
                    return owner.Containers.For(o, owner.ItemsSource, owner.ItemTemplate);
            return null;
        }
    }

    public class Selector : ItemsControl
    {
        int selectedIndex = -1;
        object selectedItem;

        public event SelectionChangedEventHandler SelectionChanged;

        public int SelectedIndex
        {
            get { return selectedIndex; }
            set
            {
                List<object> items = CurrentItems();
                if (value < -1 || value >= items.Count) throw new ArgumentOutOfRangeException("value");
                if (value == selectedIndex) return;
                object old = selectedItem;
                selectedIndex = value;
                selectedItem = value >= 0 ? items[value] : null;
                RaiseSelectionChanged(old, selectedItem);
            }
        }

        void RaiseSelectionChanged(object removed, object added)
        {
            SelectionChangedEventHandler h = SelectionChanged;
            if (h != null)
                h(this, new SelectionChangedEventArgs(removed != null ? new List<object> { removed } : new List<object>(),
                                                      added != null ? new List<object> { added } : new List<object>()));
        }

        internal override void OnItemsSourceChanged()
        {
            if (selectedIndex == -1) return;
            object old = selectedItem;
            selectedIndex = -1;
            selectedItem = null;
            RaiseSelectionChanged(old, null);
        }
    }

    public class ListBox : Selector { }
    public class ListBoxItem : ContentControl { }

    public delegate void SelectionChangedEventHandler(object sender, SelectionChangedEventArgs e);

    public class SelectionChangedEventArgs : RoutedEventArgs
    {
        public SelectionChangedEventArgs(IList removedItems, IList addedItems)
        {
            RemovedItems = removedItems;
            AddedItems = addedItems;
        }
        public IList AddedItems { get; private set; }
        public IList RemovedItems { get; private set; }
    }
}

namespace System.Windows.Controls.Primitives
{
    public abstract class ButtonBase : ContentControl
    {
        public event RoutedEventHandler Click;
        internal bool HasClick { get { return Click != null; } }

        /// <summary>What a tap on the button does.</summary>
        internal virtual void PerformClick()
        {
            RoutedEventHandler h = Click;
            if (h != null) h(this, new RoutedEventArgs { OriginalSource = this });
        }
    }

    public class ToggleButton : ButtonBase
    {
        bool? isChecked = false;

        public event RoutedEventHandler Checked;
        public event RoutedEventHandler Unchecked;

        /// <summary>Raises Checked or Unchecked when the value changes (also when code sets it).</summary>
        public bool? IsChecked
        {
            get { return isChecked; }
            set
            {
                if (isChecked == value) return;
                isChecked = value;
                OnIsCheckedChanged();
                // Setting null raises no event here, while Silverlight's ToggleButton raises an
                // Indeterminate event, which this stub does not have.
                RoutedEventHandler h = value == true ? Checked : value == false ? Unchecked : null;
                if (h != null) h(this, new RoutedEventArgs { OriginalSource = this });
            }
        }

        internal virtual void OnIsCheckedChanged() { }
        internal virtual void Toggle() { IsChecked = IsChecked != true; }

        internal override void PerformClick()
        {
            Toggle();
            base.PerformClick();
        }
    }

    public abstract class RangeBase : Control
    {
        public static readonly DependencyProperty MaximumProperty = new DependencyProperty("Maximum", 1.0);
        public static readonly DependencyProperty ValueProperty = new DependencyProperty("Value", 0.0);

        public double Maximum { get { return (double)GetValue(MaximumProperty); } set { SetValue(MaximumProperty, value); } }
        /// <summary>
        /// Value is stored as given, with no clamping, while Silverlight's RangeBase coerces Value
        /// into its Minimum to Maximum range.
        /// </summary>
        public double Value { get { return (double)GetValue(ValueProperty); } set { SetValue(ValueProperty, value); } }
    }

    public sealed class ScrollBar : RangeBase { }

    /// <summary>Shows its child over the page while open (the screen print lists it).</summary>
    public sealed class Popup : FrameworkElement
    {
        UIElement child;
        bool isOpen;

        public UIElement Child { get { return child; } set { child = value; Adopt(value); } }
        public double VerticalOffset { get; set; }
        public double HorizontalOffset { get; set; }

        public bool IsOpen
        {
            get { return isOpen; }
            set
            {
                isOpen = value;
                World w = World.Current;
                lock (w.Gate)
                {
                    w.Popups.Remove(this);
                    if (value) w.Popups.Add(this);
                }
            }
        }

        internal override IEnumerable<FrameworkElement> LogicalChildren
        {
            get
            {
                foreach (FrameworkElement c in base.LogicalChildren) yield return c;
                FrameworkElement fe = child as FrameworkElement;
                if (fe != null) yield return fe;
            }
        }
    }
}
