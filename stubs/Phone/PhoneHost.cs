// Part of the stand-in for the Windows Phone 7.1 platform: the phone's user and hardware. The host
// launches the app as the phone does, turns command lines into touches, keys, answers, photos,
// microphone input and the passing of time, and prints the screen.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Xml.Linq;
using Coding4Fun.Phone.Controls;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using Microsoft.Phone.Tasks;

namespace PhoneStandIn
{
    public sealed class PhoneHost
    {
        /// <summary>Every print of the stand-in (message boxes, launchers, exceptions...) goes to output.</summary>
        public PhoneHost(TextWriter output)
        {
            World.Output = output ?? Console.Out;
        }

        public bool Ended { get { return World.Current.Ended; } }
        public PhoneApplicationFrame Frame { get; private set; }
        public object Page { get { return Frame != null ? Frame.Content : null; } }

        /// <summary>"/" + the NavigationPage of the manifest's DefaultTask.</summary>
        public static string ReadStartPage(string manifestPath)
        {
            XDocument doc = XDocument.Load(manifestPath);
            XElement task = doc.Descendants().FirstOrDefault(e => e.Name.LocalName == "DefaultTask");
            XAttribute page = task != null ? task.Attribute("NavigationPage") : null;
            if (page == null) throw new InvalidOperationException("no DefaultTask NavigationPage in " + manifestPath);
            string p = page.Value.Trim();
            return p.StartsWith("/") ? p : "/" + p;
        }

        /// <summary>Starts the app on the calling thread: Launching, then the start page.</summary>
        public void Launch(Application app, string startPage)
        {
            if (World.Current.Launched) World.StartNew();
            World w = World.Current;
            w.Launched = true;
            BecomeUiThread(w);
            Frame = (app != null ? app.RootVisual as PhoneApplicationFrame : null) ?? PhoneApplicationFrame.LastCreated;
            if (Frame == null) { World.Print("[Host] the app has no PhoneApplicationFrame"); return; }
            if (app != null && app.RootVisual == null) app.RootVisual = Frame;
            World.Guard(() =>
            {
                PhoneApplicationService service = PhoneApplicationService.Current;
                if (service != null) service.RaiseLaunching();
            });
            if (!w.Ended) Frame.Navigate(new Uri(startPage, UriKind.Relative));
            w.Settle();
        }

        /// <summary>Carries out one command line, then runs the UI queue until it is quiet.</summary>
        public void Run(string command)
        {
            World w = World.Current;
            BecomeUiThread(w);
            string line = (command ?? "").Trim();
            if (line.Length == 0 || line.StartsWith("#")) return;
            if (w.Ended) { World.Print("[Host] the app has ended"); return; }
            if (Frame == null) { World.Print("[Host] the app has not been launched"); return; }
            int sp = line.IndexOf(' ');
            string verb = (sp < 0 ? line : line.Substring(0, sp)).ToLowerInvariant();
            string rest = sp < 0 ? "" : line.Substring(sp + 1).Trim();
            World.Guard(() => Execute(w, verb, rest));
            w.Settle();
        }

        static void BecomeUiThread(World w)
        {
            w.UiThread = Thread.CurrentThread;
            SynchronizationContext.SetSynchronizationContext(w.Context);
        }

        void Execute(World w, string verb, string rest)
        {
            switch (verb)
            {
                case "tap": Tap(rest); break;
                case "appbar": AppBar(rest, false); break;
                case "appmenu": AppBar(rest, true); break;
                case "type": TypeText(rest); break;
                case "check": Check(rest); break;
                case "select": Select(rest); break;
                case "hold": Hold(w, rest); break;
                case "menu": Menu(w, rest); break;
                case "answer": Answer(w, rest); break;
                case "input": Input(w, rest, false); break;
                case "input-cancel": Input(w, rest, true); break;
                case "photo": Photo(w, rest, false); break;
                case "photo-cancel": Photo(w, rest, true); break;
                case "mic": Mic(w, rest); break;
                case "wait": Wait(w, rest); break;
                case "back": Back(w); break;
                case "show": break;
                default: World.Print("[Host] unknown command: " + verb); break;
            }
        }

        // ------------------------------------------------------------------ commands

        /// <summary>An element by x:Name: in an open MessagePrompt's body first, then in the page.</summary>
        object FindNamed(string name)
        {
            World w = World.Current;
            for (int i = w.MessagePrompts.Count - 1; i >= 0; i--)
            {
                FrameworkElement body = w.MessagePrompts[i].Body as FrameworkElement;
                object found = body != null ? body.FindName(name) : null;
                if (found != null) return found;
            }
            FrameworkElement page = Page as FrameworkElement;
            return page != null ? page.FindName(name) : null;
        }

        /// <summary>For a tap only: an unnamed button or text showing exactly this text.</summary>
        object FindByText(string text)
        {
            World w = World.Current;
            List<FrameworkElement> roots = new List<FrameworkElement>();
            for (int i = w.MessagePrompts.Count - 1; i >= 0; i--)
                if (w.MessagePrompts[i].Body is FrameworkElement) roots.Add((FrameworkElement)w.MessagePrompts[i].Body);
            if (Page is FrameworkElement) roots.Add((FrameworkElement)Page);
            foreach (FrameworkElement root in roots)
            {
                FrameworkElement found = FindByText(root, text);
                if (found != null) return found;
            }
            return null;
        }

        static FrameworkElement FindByText(FrameworkElement e, string text)
        {
            if (e.Visibility == Visibility.Collapsed || e is ContextMenu || e is ItemsControl || e is LongListSelector) return null;
            if (e is ButtonBase && ContentText(((ButtonBase)e).Content) == text) return e;
            if (e is TextBlock) return ((TextBlock)e).Text == text ? e : null;
            foreach (FrameworkElement c in e.LogicalChildren)
            {
                FrameworkElement found = FindByText(c, text);
                if (found != null) return found;
            }
            return null;
        }

        object Need(string name)
        {
            object o = name.Length > 0 ? FindNamed(name) : null;
            if (o == null) World.Print("[Host] no element named '" + name + "'");
            return o;
        }

        void Tap(string name)
        {
            object o = name.Length > 0 ? FindNamed(name) ?? FindByText(name) : null;
            if (o == null) { World.Print("[Host] no element named '" + name + "'"); return; }
            ApplicationBarIconButton barButton = o as ApplicationBarIconButton;
            if (barButton != null)
            {
                if (barButton.IsEnabled) barButton.RaiseClick(); else World.Print("[AppBar] " + name + " is disabled");
                return;
            }
            FrameworkElement element = o as FrameworkElement;
            if (element == null) { World.Print("[Host] " + name + " cannot be tapped"); return; }
            bool handled = false;
            GestureEventArgs e = new GestureEventArgs { OriginalSource = element };
            for (FrameworkElement cur = element; cur != null && !e.Handled; cur = cur.parent)   // Tap bubbles
            {
                if (cur.HasTap) { cur.RaiseTap(e); handled = true; }
            }
            ButtonBase button = element as ButtonBase;
            if (button != null) { button.PerformClick(); handled = true; }
            if (!handled) World.Print("[Host] nothing handles a tap on " + name);
        }

        void AppBar(string rest, bool menu)
        {
            PhoneApplicationPage page = Page as PhoneApplicationPage;
            IApplicationBar bar = page != null ? page.ApplicationBar : null;
            int n;
            if (!int.TryParse(rest, out n)) { World.Print("[Host] usage: " + (menu ? "appmenu" : "appbar") + " N"); return; }
            if (bar == null) { World.Print("[AppBar] this page has no application bar"); return; }
            if (!bar.IsVisible) { World.Print("[AppBar] the application bar is hidden"); return; }
            if (menu && !bar.IsMenuEnabled) { World.Print("[AppBar] the menu is disabled"); return; }
            System.Collections.IList list = menu ? bar.MenuItems : bar.Buttons;
            string what = menu ? "menu item " : "button ";
            if (n < 0 || n >= list.Count) { World.Print("[AppBar] no " + what + n); return; }
            ApplicationBarIconButton b = list[n] as ApplicationBarIconButton;
            ApplicationBarMenuItem m = list[n] as ApplicationBarMenuItem;
            bool enabled = b != null ? b.IsEnabled : m != null && m.IsEnabled;
            if (!enabled) { World.Print("[AppBar] " + what + n + " is disabled"); return; }
            if (b != null) b.RaiseClick(); else m.RaiseClick();
        }

        void TypeText(string rest)
        {
            int sp = rest.IndexOf(' ');
            string name = sp < 0 ? rest : rest.Substring(0, sp);
            string text = sp < 0 ? "" : rest.Substring(sp + 1);
            object o = Need(name);
            if (o == null) return;
            if (o is TextBox) ((TextBox)o).Text = text;
            else if (o is PasswordBox) ((PasswordBox)o).Password = text;
            else World.Print("[Host] " + name + " is not a text box");
        }

        void Check(string name)
        {
            object o = Need(name);
            if (o == null) return;
            ToggleButton t = o as ToggleButton;
            if (t == null) { World.Print("[Host] " + name + " is not a check box"); return; }
            t.PerformClick();
        }

        /// <summary>A list's items: ListBox items, or LongListSelector items flattened across groups.</summary>
        bool ListItem(string rest, string verb, out FrameworkElement list, out object item, out int index)
        {
            list = null; item = null; index = -1;
            string[] parts = rest.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length != 2 || !int.TryParse(parts[1], out index)) { World.Print("[Host] usage: " + verb + " LIST N"); return false; }
            object o = Need(parts[0]);
            if (o == null) return false;
            List<object> items;
            if (o is ItemsControl) items = ((ItemsControl)o).CurrentItems();
            else if (o is LongListSelector) items = ((LongListSelector)o).FlatItems().Select(p => p.Value).ToList();
            else { World.Print("[Host] " + parts[0] + " is not a list"); return false; }
            if (index < 0 || index >= items.Count) { World.Print("[Host] " + parts[0] + " has no item " + index + " (" + items.Count + " items)"); return false; }
            list = (FrameworkElement)o;
            item = items[index];
            return true;
        }

        void Select(string rest)
        {
            FrameworkElement list; object item; int index;
            if (!ListItem(rest, "select", out list, out item, out index)) return;
            list.RaiseManipulationStarted(new ManipulationStartedEventArgs { OriginalSource = list, ManipulationOrigin = new Point(0, 0) });
            if (list is Selector) ((Selector)list).SelectedIndex = index;
            else if (list is LongListSelector) ((LongListSelector)list).Select(item);
            else World.Print("[Host] items of " + list.Name + " cannot be selected");
        }

        void Hold(World w, string rest)
        {
            FrameworkElement list; object item; int index;
            if (!ListItem(rest, "hold", out list, out item, out index)) return;
            ListBoxItem container = Container(list, item);
            MouseEventArgs me = new MouseEventArgs { OriginalSource = container };
            if (container.HasMouseEnter) container.RaiseMouseEnter(me);
            FrameworkElement root = container.Content as FrameworkElement;
            if (root != null && root.HasMouseEnter) root.RaiseMouseEnter(me);
            ContextMenu menu = FindMenu(container);
            if (menu == null) { World.Print("[Host] item " + index + " of " + list.Name + " has no context menu"); return; }
            if (menu.IsOpen) menu.IsOpen = false;
            menu.IsOpen = true;
        }

        static ListBoxItem Container(FrameworkElement list, object item)
        {
            ItemsControl ic = list as ItemsControl;
            if (ic != null) return ic.Containers.For(item, ic.ItemsSource, ic.ItemTemplate);
            LongListSelector lls = (LongListSelector)list;
            return lls.Containers.For(item, lls.ItemsSource, lls.ItemTemplate);
        }

        static ContextMenu FindMenu(FrameworkElement e)
        {
            ContextMenu m = ContextMenuService.GetContextMenu(e);
            if (m != null) return m;
            foreach (FrameworkElement c in e.LogicalChildren)
            {
                if (c is ContextMenu) continue;
                m = FindMenu(c);
                if (m != null) return m;
            }
            return null;
        }

        void Menu(World w, string rest)
        {
            ContextMenu menu = w.OpenMenu;
            if (menu == null) { World.Print("[Host] no context menu is open"); return; }
            int index;
            if (!int.TryParse(rest, out index) || index < 0 || index >= menu.Items.Count)
            {
                index = -1;
                foreach (StringComparison cmp in new[] { StringComparison.Ordinal, StringComparison.OrdinalIgnoreCase })
                {
                    for (int i = 0; i < menu.Items.Count && index < 0; i++)
                    {
                        MenuItem mi = menu.Items[i] as MenuItem;
                        if (mi != null && string.Equals(Convert.ToString(mi.Header), rest, cmp)) index = i;
                    }
                    if (index >= 0) break;
                }
            }
            MenuItem item = index >= 0 ? menu.Items[index] as MenuItem : null;
            if (item == null) { World.Print("[Host] the context menu has no item '" + rest + "'"); return; }
            item.RaiseClick();
            if (menu.IsOpen) menu.IsOpen = false;
        }

        static void Answer(World w, string rest)
        {
            string a = rest.Trim().ToLowerInvariant();
            MessageBoxResult r;
            if (a == "ok") r = MessageBoxResult.OK;
            else if (a == "cancel") r = MessageBoxResult.Cancel;
            else { World.Print("[Host] usage: answer ok|cancel"); return; }
            lock (w.Gate) w.Answers.Enqueue(r);
        }

        static void Input(World w, string rest, bool cancel)
        {
            if (w.InputPrompts.Count == 0) { World.Print("[Host] no input prompt is open"); return; }
            w.InputPrompts[w.InputPrompts.Count - 1].Complete(cancel ? null : rest);
        }

        /// <summary>
        /// The chosen photo is the whole file at the given host path, copied into a MemoryStream,
        /// where the phone's chooser lets the user pick one of the phone's photos; a missing file
        /// leaves the chooser waiting.
        /// </summary>
        static void Photo(World w, string path, bool cancel)
        {
            ChooserBase<PhotoResult> task = w.PendingPhotoTask as ChooserBase<PhotoResult>;
            if (task == null) { World.Print("[Host] no photo chooser is waiting"); return; }
            PhotoResult result;
            if (cancel) result = new PhotoResult(TaskResult.Cancel);
            else
            {
                if (!File.Exists(path)) { World.Print("[Host] no such file: " + path); return; }
                result = new PhotoResult(TaskResult.OK) { ChosenPhoto = new MemoryStream(File.ReadAllBytes(path)) };
            }
            w.PendingPhotoTask = null;
            task.Complete(result);
        }

        static void Mic(World w, string path)
        {
            if (!File.Exists(path)) { World.Print("[Host] no such file: " + path); return; }
            w.Microphone.UseFile(path);
        }

        static void Wait(World w, string rest)
        {
            long ms;
            if (!long.TryParse(rest, out ms) || ms < 0) { World.Print("[Host] usage: wait MS"); return; }
            w.Advance(ms);
        }

        /// <summary>The back key closes the topmost popup; otherwise the page's OnBackKeyPress decides,
        /// and if it neither cancels nor navigates the frame goes back (or the app ends).</summary>
        void Back(World w)
        {
            if (w.InputPrompts.Count > 0) { w.InputPrompts[w.InputPrompts.Count - 1].Complete(null); return; }
            if (w.OpenMenu != null) { w.OpenMenu.IsOpen = false; return; }
            if (w.MessagePrompts.Count > 0) { w.MessagePrompts[w.MessagePrompts.Count - 1].Hide(); return; }
            PhoneApplicationPage page = Page as PhoneApplicationPage;
            int before = Frame.Requests;
            CancelEventArgs e = new CancelEventArgs();
            if (page != null)
            {
                try { page.CallBackKeyPress(e); }
                catch (Exception ex) { World.Report(ex); return; }
            }
            if (w.Ended || e.Cancel || Frame.Requests != before) return;
            if (Frame.CanGoBack) Frame.GoBack(); else w.End();
        }

        // ------------------------------------------------------------------ screen

        /// <summary>The screen as text: page class, texts, lists, application bar, open popups.</summary>
        public string Screen()
        {
            World w = World.Current;
            StringBuilder sb = new StringBuilder();
            if (w.Ended) return "== app ended" + Environment.NewLine;
            object page = Page;
            sb.AppendLine("== " + (page != null ? page.GetType().FullName : "(no page)"));
            List<string> lines = new List<string>();
            FrameworkElement root = page as FrameworkElement;
            if (root != null) Walk(root, lines, "");

            PhoneApplicationPage phonePage = page as PhoneApplicationPage;
            IApplicationBar bar = phonePage != null ? phonePage.ApplicationBar : null;
            if (bar != null && bar.IsVisible)
            {
                if (bar.Buttons.Count > 0) lines.Add("[appbar] " + BarItems(bar.Buttons));
                if (bar.MenuItems.Count > 0 && bar.IsMenuEnabled) lines.Add("[appmenu] " + BarItems(bar.MenuItems));
            }

            foreach (Popup p in w.Popups.ToArray())
            {
                List<string> texts = new List<string>();
                bool progress = false;
                FrameworkElement child = p.Child as FrameworkElement;
                if (child != null) Texts(child, texts, ref progress);
                string text = string.Join(" | ", texts);
                lines.Add("[Popup] " + (progress ? "progress" + (text.Length > 0 ? ": " : "") : "") + text);
            }
            foreach (MessagePrompt mp in w.MessagePrompts.ToArray())
            {
                lines.Add("[MessagePrompt] " + Flat(mp.Title) + (string.IsNullOrEmpty(mp.Message) ? "" : " " + Flat(mp.Message)));
                FrameworkElement body = mp.Body as FrameworkElement;
                if (body != null) Walk(body, lines, "  ");
                else if (mp.Body != null) lines.Add("  " + Flat(Convert.ToString(mp.Body)));
            }
            foreach (InputPrompt ip in w.InputPrompts.ToArray())
                lines.Add("[InputPrompt] " + Flat(ip.Message) + " = " + Flat(ip.Value));
            if (w.OpenMenu != null)
            {
                List<string> items = new List<string>();
                for (int i = 0; i < w.OpenMenu.Items.Count; i++)
                {
                    MenuItem mi = w.OpenMenu.Items[i] as MenuItem;
                    items.Add(i + ":" + (mi != null ? Flat(Convert.ToString(mi.Header)) : ""));
                }
                lines.Add("[ContextMenu] " + string.Join(" ", items));
            }
            if (w.PendingPhotoTask != null)
                lines.Add("[" + w.PendingPhotoTask.GetType().Name + "] waiting for a photo");

            foreach (string l in lines) sb.AppendLine(l.TrimEnd());
            return sb.ToString();
        }

        static string BarItems(System.Collections.IList items)
        {
            List<string> parts = new List<string>();
            for (int i = 0; i < items.Count; i++)
            {
                ApplicationBarIconButton b = items[i] as ApplicationBarIconButton;
                ApplicationBarMenuItem m = items[i] as ApplicationBarMenuItem;
                string text = b != null ? b.Text : m != null ? m.Text : "";
                bool enabled = b != null ? b.IsEnabled : m == null || m.IsEnabled;
                parts.Add(i + ":" + Flat(text) + (enabled ? "" : "(disabled)"));
            }
            return string.Join(" ", parts);
        }

        static string Flat(string s)
        {
            return (s ?? "").Replace("\r\n", " ").Replace('\n', ' ').Replace('\r', ' ');
        }

        static string Label(string name, string text)
        {
            return string.IsNullOrEmpty(name) ? Flat(text) : name + ": " + Flat(text);
        }

        static void Walk(FrameworkElement e, List<string> lines, string indent)
        {
            if (e.Visibility == Visibility.Collapsed) return;
            if (e is TextBlock)
            {
                string t = ((TextBlock)e).Text;
                if (!string.IsNullOrEmpty(e.Name) || t.Length > 0) lines.Add(indent + Label(e.Name, t));
            }
            else if (e is PasswordBox) lines.Add(indent + Label(e.Name, ((PasswordBox)e).Password.Length > 0 ? "***" : ""));
            else if (e is TextBox) lines.Add(indent + Label(e.Name, ((TextBox)e).Text));
            else if (e is ToggleButton)
            {
                ToggleButton t = (ToggleButton)e;
                lines.Add(indent + Label(e.Name, (t.IsChecked == true ? "[x] " : "[ ] ") + ContentText(t.Content)));
            }
            else if (e is ButtonBase)
            {
                string t = ContentText(((ButtonBase)e).Content);
                if (!string.IsNullOrEmpty(e.Name) || t.Length > 0) lines.Add(indent + Label(e.Name, t));
            }
            else if (e is ContextMenu) { }
            else if (e is Image)
            {
                List<string> t = new List<string>();
                bool progress = false;
                Texts(e, t, ref progress);
                if (t.Count > 0) lines.Add(indent + Label(e.Name, t[0]));
            }
            else if (e is ItemsControl)
            {
                ItemsControl ic = (ItemsControl)e;
                lines.Add(indent + ListHeader(e));
                List<object> items = ic.CurrentItems();
                for (int i = 0; i < items.Count; i++)
                    lines.Add(indent + "  " + i + ": " + ItemText(ic.Containers.For(items[i], ic.ItemsSource, ic.ItemTemplate), items[i], ic.ItemTemplate));
            }
            else if (e is LongListSelector)
            {
                LongListSelector lls = (LongListSelector)e;
                lines.Add(indent + ListHeader(e));
                List<KeyValuePair<string, object>> items = lls.FlatItems();
                for (int i = 0; i < items.Count; i++)
                {
                    if (items[i].Key != null) lines.Add(indent + "  -- " + Flat(items[i].Key));
                    lines.Add(indent + "  " + i + ": " + ItemText(lls.Containers.For(items[i].Value, lls.ItemsSource, lls.ItemTemplate), items[i].Value, lls.ItemTemplate));
                }
            }
            else
            {
                foreach (FrameworkElement c in e.LogicalChildren)
                    if (!(c is ContextMenu)) Walk(c, lines, indent);
            }
        }

        static string ListHeader(FrameworkElement list)
        {
            return string.IsNullOrEmpty(list.Name) ? "[list]" : "[list " + list.Name + "]";
        }

        static string ItemText(ListBoxItem container, object item, DataTemplate template)
        {
            FrameworkElement content = container.Content as FrameworkElement;
            if (template == null && content == null) return Flat(Convert.ToString(item));
            List<string> texts = new List<string>();
            bool progress = false;
            if (content != null) Texts(content, texts, ref progress);
            return string.Join(" | ", texts);
        }

        static string ContentText(object content)
        {
            FrameworkElement fe = content as FrameworkElement;
            if (fe == null) return Flat(Convert.ToString(content));
            List<string> texts = new List<string>();
            bool progress = false;
            Texts(fe, texts, ref progress);
            return string.Join(" ", texts);
        }

        /// <summary>The visible texts under e, in tree order.</summary>
        static void Texts(FrameworkElement e, List<string> texts, ref bool progress)
        {
            if (e.Visibility == Visibility.Collapsed || e is ContextMenu) return;
            if (e is TextBlock) { string t = ((TextBlock)e).Text; if (t.Length > 0) texts.Add(Flat(t)); return; }
            if (e is PasswordBox) { if (((PasswordBox)e).Password.Length > 0) texts.Add("***"); return; }
            if (e is TextBox) { string t = ((TextBox)e).Text; if (t.Length > 0) texts.Add(Flat(t)); return; }
            if (e is ButtonBase && !(((ButtonBase)e).Content is FrameworkElement))
            {
                string t = Flat(Convert.ToString(((ButtonBase)e).Content));
                if (t.Length > 0) texts.Add(t);
                return;
            }
            if (e is ProgressBar) progress = true;
            if (e is Image && ((Image)e).Source is BitmapImage && ((BitmapImage)((Image)e).Source).UriSource != null)
            {
                Uri uri = ((BitmapImage)((Image)e).Source).UriSource;
                texts.Add("[" + (uri.IsAbsoluteUri ? uri.OriginalString : uri.OriginalString.Substring(uri.OriginalString.LastIndexOf('/') + 1)) + "]");
            }
            foreach (FrameworkElement c in e.LogicalChildren) Texts(c, texts, ref progress);
        }
    }
}
