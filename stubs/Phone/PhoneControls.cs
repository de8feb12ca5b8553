// Part of the stand-in for the Windows Phone 7.1 platform: Microsoft.Phone.Controls, the phone's
// page and frame plus the Silverlight Toolkit's ContextMenu, MenuItem, LongListSelector and SlideTransition.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Phone.Shell;
using PhoneStandIn;

namespace Microsoft.Phone.Controls
{
    public class PhoneApplicationPage : Page
    {
        public IApplicationBar ApplicationBar { get; set; }

        protected virtual void OnBackKeyPress(CancelEventArgs e) { }

        internal void CallBackKeyPress(CancelEventArgs e) { OnBackKeyPress(e); }
    }

    public class PhoneApplicationFrame : Frame
    {
        internal static PhoneApplicationFrame LastCreated;
        public PhoneApplicationFrame() { LastCreated = this; }
    }

    /// <summary>Toolkit context menu: opened by a long press on its owner; Opened/Closed follow IsOpen.</summary>
    public class ContextMenu : ItemsControl
    {
        bool isOpen;

        public event RoutedEventHandler Opened;
        public event RoutedEventHandler Closed;

        /// <summary>
        /// Opening shows nothing here. It only closes the world's other open menu, records this one
        /// and raises Opened. The toolkit's menu also shows its items in a popup over the page.
        /// </summary>
        public bool IsOpen
        {
            get { return isOpen; }
            set
            {
                if (isOpen == value) return;
                isOpen = value;
                World w = World.Current;
                RoutedEventHandler h;
                if (value)
                {
                    if (w.OpenMenu != null && w.OpenMenu != this) w.OpenMenu.IsOpen = false;
                    w.OpenMenu = this;
                    h = Opened;
                }
                else
                {
                    if (w.OpenMenu == this) w.OpenMenu = null;
                    h = Closed;
                }
                if (h != null) h(this, new RoutedEventArgs { OriginalSource = this });
            }
        }
    }

    public class MenuItem : Control
    {
        public object Header { get; set; }
        public event RoutedEventHandler Click;

        internal void RaiseClick()
        {
            RoutedEventHandler h = Click;
            if (h != null) h(this, new RoutedEventArgs { OriginalSource = this });
        }
    }

    public static class ContextMenuService
    {
        public static readonly DependencyProperty ContextMenuProperty = new DependencyProperty("ContextMenu", null);

        public static ContextMenu GetContextMenu(DependencyObject element)
        {
            return (ContextMenu)element.GetValue(ContextMenuProperty);
        }

        /// <summary>Attaches the menu; its DataContext is then its owner's.</summary>
        public static void SetContextMenu(DependencyObject element, ContextMenu value)
        {
            element.SetValue(ContextMenuProperty, value);
            FrameworkElement owner = element as FrameworkElement;
            if (owner != null && value != null) owner.Adopt(value);
        }
    }

    /// <summary>Toolkit grouped list. ItemsSource holds groups (each an IEnumerable of items) or plain items.</summary>
    public class LongListSelector : Control
    {
        /// <summary>What SelectionChanged's AddedItems hold.</summary>
        public class LongListSelectorItem
        {
            public object Item { get; set; }
        }

        internal readonly ItemContainers Containers;
        public LongListSelector() { Containers = new ItemContainers(this); }

        public IEnumerable ItemsSource { get; set; }
        public DataTemplate ItemTemplate { get; set; }
        public event SelectionChangedEventHandler SelectionChanged;

        /// <summary>The groups' items in order, with the title of the group each begins (or null).</summary>
        internal List<KeyValuePair<string, object>> FlatItems()
        {
            List<KeyValuePair<string, object>> list = new List<KeyValuePair<string, object>>();
            if (ItemsSource == null) return list;
            foreach (object group in ItemsSource)
            {
                IEnumerable items = group as IEnumerable;
                if (items == null || group is string) { list.Add(new KeyValuePair<string, object>(null, group)); continue; }
                System.Reflection.PropertyInfo title = group.GetType().GetProperty("Title");
                string header = title != null ? Convert.ToString(title.GetValue(group)) : Convert.ToString(group);
                bool first = true;
                foreach (object item in items)
                {
                    list.Add(new KeyValuePair<string, object>(first ? header : null, item));
                    first = false;
                }
            }
            return list;
        }

        internal void Select(object item)
        {
            SelectionChangedEventHandler h = SelectionChanged;
            if (h != null)
                h(this, new SelectionChangedEventArgs(new List<object>(), new List<object> { new LongListSelectorItem { Item = item } }));
        }
    }

    public enum SlideTransitionMode
    {
        SlideUpFadeIn, SlideUpFadeOut, SlideDownFadeIn, SlideDownFadeOut,
        SlideLeftFadeIn, SlideLeftFadeOut, SlideRightFadeIn, SlideRightFadeOut
    }

    public interface ITransition
    {
        event EventHandler Completed;
        void Begin();
    }

    public class SlideTransition
    {
        public SlideTransitionMode Mode { get; set; }

        /// <summary>
        /// Here the element and Mode are ignored: the transition changes nothing on screen and
        /// raises Completed once the world's queue runs the posted callback, while the toolkit's
        /// transition slides and fades the element in the direction Mode names.
        /// </summary>
        public ITransition GetTransition(UIElement element) { return new Run(); }

        /// <summary>A transition that is over as soon as the dispatcher gets to it.</summary>
        sealed class Run : ITransition
        {
            public event EventHandler Completed;

            public void Begin()
            {
                World.Current.Post(() =>
                {
                    EventHandler h = Completed;
                    if (h != null) h(this, EventArgs.Empty);
                });
            }
        }
    }
}
