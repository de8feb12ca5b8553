// Part of the stand-in for the Windows Phone 7.1 platform: what the phone's XAML parser does for
// Application.LoadComponent (build the element tree from the embedded .xaml, hook handlers, names,
// resources, templates, {StaticResource} and one-way {Binding}), and how the frame finds a page's XAML.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Xml.Linq;
using Microsoft.Phone.Shell;

namespace PhoneStandIn
{
    internal static class XamlLoader
    {
        const string PresentationNs = "http://schemas.microsoft.com/winfx/2006/xaml/presentation";
        const string OldPresentationNs = "http://schemas.microsoft.com/client/2007";
        const string XamlNs = "http://schemas.microsoft.com/winfx/2006/xaml";

        static readonly string[] DefaultNamespaces =
        {
            "System.Windows.Controls", "System.Windows.Controls.Primitives", "System.Windows",
            "System.Windows.Shapes", "System.Windows.Documents", "System.Windows.Media",
            "System.Windows.Media.Imaging", "System.Windows.Navigation"
        };

        static readonly Dictionary<string, XDocument> documents = new Dictionary<string, XDocument>();
        static readonly Dictionary<string, Type> types = new Dictionary<string, Type>();

        /// <summary>Where the element being built stands: whose handlers, which names, which resources.</summary>
        internal sealed class Context
        {
            public object Component;
            public Dictionary<string, object> Names;
            public List<object> Scopes = new List<object>();   // objects whose Resources are searched, innermost last
            public string File;
        }

        public static void LoadComponent(object component, Uri uri)
        {
            if (component == null) throw new ArgumentNullException("component");
            if (uri == null) throw new ArgumentNullException("resourceLocator");
            string text = uri.OriginalString;
            string assemblyName = null, path;
            int marker = text.IndexOf(";component/", StringComparison.OrdinalIgnoreCase);
            if (marker >= 0)
            {
                assemblyName = text.Substring(0, marker).TrimStart('/');
                path = text.Substring(marker + ";component/".Length);
            }
            else path = text.TrimStart('/');

            Assembly assembly = FindAssembly(assemblyName) ?? component.GetType().Assembly;
            XDocument doc = ReadXaml(assembly, path);
            if (doc == null)
                throw new InvalidOperationException("XAML resource '" + path + "' not found in assembly " + assembly.GetName().Name);

            Context ctx = new Context { Component = component, Names = new Dictionary<string, object>(), File = path };
            FrameworkElement root = component as FrameworkElement;
            if (root != null) root.NameScope = ctx.Names;
            Populate(component, doc.Root, ctx);
        }

        /// <summary>Builds one item's elements from a DataTemplate.</summary>
        public static DependencyObject Instantiate(DataTemplate template)
        {
            if (template.Content == null || template.Definition == null) return null;
            Context def = template.Definition;
            Context ctx = new Context { Component = def.Component, Names = new Dictionary<string, object>(), Scopes = new List<object>(def.Scopes), File = def.File };
            object o = CreateObject(template.Content, ctx);
            FrameworkElement fe = o as FrameworkElement;
            if (fe != null) fe.NameScope = ctx.Names;
            return o as DependencyObject;
        }

        static Assembly FindAssembly(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
                if (string.Equals(a.GetName().Name, name, StringComparison.OrdinalIgnoreCase)) return a;
            try { return Assembly.Load(new AssemblyName(name)); }
            catch (Exception) { return null; }
        }

        /// <summary>The embedded XAML whose resource name is path ('/' separators).</summary>
        internal static XDocument ReadXaml(Assembly assembly, string path)
        {
            string wanted = path.Replace('\\', '/');
            string[] names = assembly.GetManifestResourceNames();
            string found = names.FirstOrDefault(n => n.Replace('\\', '/') == wanted)
                        ?? names.FirstOrDefault(n => string.Equals(n.Replace('\\', '/'), wanted, StringComparison.OrdinalIgnoreCase));
            if (found == null) return null;
            return ReadResource(assembly, found);
        }

        internal static XDocument ReadResource(Assembly assembly, string resourceName)
        {
            string key = assembly.FullName + "|" + resourceName;
            lock (documents)
            {
                XDocument doc;
                if (documents.TryGetValue(key, out doc)) return doc;
                using (Stream s = assembly.GetManifestResourceStream(resourceName))
                {
                    if (s == null) return null;
                    doc = XDocument.Load(s);
                }
                documents[key] = doc;
                return doc;
            }
        }

        // ---------------------------------------------------------------- elements

        static object CreateObject(XElement el, Context ctx)
        {
            Type type = ResolveType(el.Name);
            if (type == null)
            {
                // An element whose type cannot be resolved is printed and left out of the tree in
                // this stub, while the phone's XAML parser stops LoadComponent with a
                // XamlParseException.
                World.Print("[Xaml] unknown element <" + el.Name.LocalName + "> (" + el.Name.NamespaceName + ") in " + ctx.File);
                return null;
            }
            if (type == typeof(DataTemplate))
            {
                Context def = new Context { Component = ctx.Component, Scopes = new List<object>(ctx.Scopes), File = ctx.File };
                return new DataTemplate { Content = el.Elements().FirstOrDefault(), Definition = def };
            }
            object o;
            try { o = Activator.CreateInstance(type); }
            catch (TargetInvocationException ex) { ExceptionDispatchInfo.Capture(ex.InnerException ?? ex).Throw(); throw; }
            Populate(o, el, ctx);
            return o;
        }

        static void Populate(object obj, XElement el, Context ctx)
        {
            bool scoped = obj is FrameworkElement || obj is Application;
            if (scoped) ctx.Scopes.Add(obj);
            try
            {
                foreach (XAttribute attr in el.Attributes())
                {
                    if (attr.IsNamespaceDeclaration) continue;
                    string ns = attr.Name.NamespaceName, local = attr.Name.LocalName;
                    if (ns == XamlNs)
                    {
                        if (local == "Name") RegisterName(obj, attr.Value, ctx);
                        continue;
                    }
                    if (local.Contains("."))
                    {
                        int dot = local.IndexOf('.');
                        XNamespace ownerNs = ns.Length == 0 ? el.GetDefaultNamespace() : attr.Name.Namespace;
                        SetAttached(obj, ResolveType(ownerNs + local.Substring(0, dot)), local.Substring(dot + 1), attr.Value, ctx);
                        continue;
                    }
                    if (ns.Length != 0) continue;   // design-time and other foreign attributes
                    if (local == "Name" && obj is FrameworkElement) { RegisterName(obj, attr.Value, ctx); continue; }
                    EventInfo ev = obj.GetType().GetEvent(local, BindingFlags.Public | BindingFlags.Instance);
                    if (ev != null) { Hook(obj, ev, attr.Value, ctx); continue; }
                    SetProperty(obj, local, attr.Value, ctx);
                }

                foreach (XNode node in el.Nodes())
                {
                    XElement child = node as XElement;
                    if (child == null)
                    {
                        XText t = node as XText;
                        if (t != null && t.Value.Trim().Length > 0) SetText(obj, t.Value.Trim());
                        continue;
                    }
                    if (child.Name.LocalName.Contains(".")) PropertyElement(obj, child, ctx);
                    else
                    {
                        object value = CreateObject(child, ctx);
                        if (value != null) AddChild(obj, value, ctx);
                    }
                }
            }
            finally
            {
                if (scoped) ctx.Scopes.RemoveAt(ctx.Scopes.Count - 1);
            }
        }

        static void RegisterName(object obj, string name, Context ctx)
        {
            if (ctx.Names != null) ctx.Names[name] = obj;
            FrameworkElement fe = obj as FrameworkElement;
            if (fe != null) fe.Name = name;
        }

        static void PropertyElement(object obj, XElement el, Context ctx)
        {
            string local = el.Name.LocalName;
            int dot = local.IndexOf('.');
            string prop = local.Substring(dot + 1);
            List<XElement> children = el.Elements().ToList();

            if (prop == "Resources")
            {
                ResourceDictionary dict = obj is FrameworkElement ? ((FrameworkElement)obj).Resources
                                        : obj is Application ? ((Application)obj).Resources : null;
                if (dict == null) return;
                foreach (XElement c in children)
                {
                    XAttribute key = c.Attribute(XName.Get("Key", XamlNs)) ?? c.Attribute(XName.Get("Name", XamlNs));
                    object value = CreateObject(c, ctx);
                    if (key != null && value != null) dict[key.Value] = value;
                }
                return;
            }

            PropertyInfo p = FindProperty(obj.GetType(), prop);
            if (p != null)
            {
                if (p.SetMethod != null && p.SetMethod.IsPublic && children.Count == 1 && !IsCollection(p, obj))
                {
                    object value = CreateObject(children[0], ctx);
                    if (value != null) Assign(obj, p, value);
                    return;
                }
                IList list = p.GetValue(obj) as IList;
                if (list != null)
                {
                    foreach (XElement c in children)
                    {
                        object value = CreateObject(c, ctx);
                        if (value != null) list.Add(value);
                    }
                }
                return;
            }

            Type owner = ResolveType(el.Name.Namespace + local.Substring(0, dot));
            MethodInfo setter = owner != null ? owner.GetMethod("Set" + prop, BindingFlags.Public | BindingFlags.Static) : null;
            if (setter != null && children.Count == 1 && setter.GetParameters().Length == 2)
            {
                object value = CreateObject(children[0], ctx);
                if (value != null && setter.GetParameters()[0].ParameterType.IsInstanceOfType(obj))
                    setter.Invoke(null, new[] { obj, Values.Convert(value, setter.GetParameters()[1].ParameterType) });
            }
            // anything else (Grid.RowDefinitions, ...) is layout the stand-in does without
        }

        static bool IsCollection(PropertyInfo p, object obj)
        {
            return typeof(IList).IsAssignableFrom(p.PropertyType) && p.GetValue(obj) != null;
        }

        static void AddChild(object parent, object child, Context ctx)
        {
            // A child that is not a UIElement is dropped without a word when the parent is a Panel
            // in this stub, whereas on the phone adding it to the panel's children makes the load
            // fail.
            if (parent is Panel) { if (child is UIElement) ((Panel)parent).Children.Add((UIElement)child); }
            else if (parent is ItemsControl) ((ItemsControl)parent).Items.Add(child);
            else if (parent is ContentControl) ((ContentControl)parent).Content = child;
            else if (parent is UserControl) ((UserControl)parent).Content = child as UIElement;
            else if (parent is Popup) ((Popup)parent).Child = child as UIElement;
            else if (parent is ApplicationBar)
            {
                ApplicationBar bar = (ApplicationBar)parent;
                if (child is ApplicationBarMenuItem) bar.MenuItems.Add(child); else bar.Buttons.Add(child);
            }
            else if (parent is IList) ((IList)parent).Add(child);
            else World.Print("[Xaml] " + parent.GetType().Name + " cannot hold " + child.GetType().Name + " in " + ctx.File);
        }

        static void SetText(object obj, string text)
        {
            if (obj is TextBlock) ((TextBlock)obj).Text = text;
            else if (obj is TextBox) ((TextBox)obj).Text = text;
            else if (obj is ContentControl) ((ContentControl)obj).Content = text;
            else if (obj is Microsoft.Phone.Controls.MenuItem) ((Microsoft.Phone.Controls.MenuItem)obj).Header = text;
        }

        // ---------------------------------------------------------------- attributes

        static void Hook(object obj, EventInfo ev, string handler, Context ctx)
        {
            object target = ctx.Component;
            for (Type t = target.GetType(); t != null; t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name != handler) continue;
                    Delegate d = Delegate.CreateDelegate(ev.EventHandlerType, target, m, false);
                    if (d != null) { ev.AddEventHandler(obj, d); return; }
                }
            }
            // A handler name with no matching method on the component only prints a line in this
            // stub; on the phone the load fails with a XamlParseException instead.
            World.Print("[Xaml] no handler " + handler + " for " + obj.GetType().Name + "." + ev.Name + " on " + target.GetType().FullName);
        }

        static void SetProperty(object obj, string name, string raw, Context ctx)
        {
            // An attribute naming a property the type lacks, or one without a public setter, is
            // skipped quietly in this stub; the phone's parser rejects an unknown attribute with a
            // XamlParseException.
            PropertyInfo p = FindProperty(obj.GetType(), name);
            if (p == null || p.SetMethod == null || !p.SetMethod.IsPublic) return;   // layout/look the stand-in lacks
            object value;
            if (!Evaluate(obj, p, raw, ctx, out value)) return;
            Assign(obj, p, value);
        }

        /// <summary>Attached attributes (Grid.Row, shell:SystemTray.IsVisible) go to Owner.SetX when it exists.</summary>
        static void SetAttached(object obj, Type owner, string prop, string raw, Context ctx)
        {
            if (owner == null) return;
            MethodInfo setter = owner.GetMethod("Set" + prop, BindingFlags.Public | BindingFlags.Static);
            if (setter == null || setter.GetParameters().Length != 2 || !setter.GetParameters()[0].ParameterType.IsInstanceOfType(obj)) return;
            object value;
            // Only {StaticResource} is honoured in an attached attribute in this stub, so a
            // {Binding} there is ignored, while on the phone it binds the attached property like
            // any other dependency property.
            if (raw.StartsWith("{") && !raw.StartsWith("{}"))
            {
                Markup m = Markup.Parse(raw);
                if (m == null || m.Kind != "StaticResource" || !TryFindResource(m.Positional, ctx, out value)) return;
            }
            else value = raw;
            try { setter.Invoke(null, new[] { obj, Values.Convert(value, setter.GetParameters()[1].ParameterType) }); }
            catch (Exception ex) { World.Print("[Xaml] cannot set " + owner.Name + "." + prop + ": " + Inner(ex).Message); }
        }

        /// <summary>Turns an attribute value into the value to set; false means "leave it" (bindings set themselves).</summary>
        static bool Evaluate(object obj, PropertyInfo p, string raw, Context ctx, out object value)
        {
            value = raw;
            if (raw.StartsWith("{}")) { value = raw.Substring(2); return true; }
            if (!raw.StartsWith("{")) return true;
            Markup m = Markup.Parse(raw);
            if (m == null) return true;
            switch (m.Kind)
            {
                case "StaticResource":
                    // On the phone a StaticResource key that no dictionary holds makes the load
                    // throw; this stub returns false, so the property keeps its current value.
                    return TryFindResource(m.Positional, ctx, out value);   // unknown keys: skip the attribute
                case "x:Null":
                    value = null;
                    return true;
                case "Binding":
                {
                    FrameworkElement target = obj as FrameworkElement;
                    if (target == null) return false;
                    // Only the path and Source are read in this stub: Mode, Converter, ElementName
                    // and every other Binding setting are ignored, so each binding flows one way
                    // from the data. On the phone, Mode=TwoWay writes edits back and a Converter
                    // transforms the value.
                    string path = m.Positional ?? m.Get("Path") ?? "";
                    object source = null;
                    bool hasSource = false;
                    string sourceText = m.Get("Source");
                    if (sourceText != null)
                    {
                        Markup s = Markup.Parse(sourceText);
                        if (s != null && s.Kind == "StaticResource" && TryFindResource(s.Positional, ctx, out source)) hasSource = true;
                        else if (s == null) { source = sourceText; hasSource = true; }
                    }
                    BindingExpression b = new BindingExpression(target, p, path, hasSource, source);
                    if (target.Bindings == null) target.Bindings = new List<BindingExpression>();
                    target.Bindings.Add(b);
                    b.Refresh();
                    return false;
                }
                // Any other markup extension, such as {TemplateBinding}, leaves the property unset
                // in this stub, where the phone's parser evaluates it.
                default:
                    return false;
            }
        }

        static bool TryFindResource(string key, Context ctx, out object value)
        {
            value = null;
            if (key == null) return false;
            for (int i = ctx.Scopes.Count - 1; i >= 0; i--)
            {
                ResourceDictionary dict = ctx.Scopes[i] is FrameworkElement ? ((FrameworkElement)ctx.Scopes[i]).Resources
                                        : ctx.Scopes[i] is Application ? ((Application)ctx.Scopes[i]).Resources : null;
                if (dict != null && dict.Contains(key)) { value = dict[key]; return true; }
            }
            Application app = Application.Current;
            if (app != null && app.Resources != null && app.Resources.Contains(key)) { value = app.Resources[key]; return true; }
            return false;
        }

        internal static void Assign(object obj, PropertyInfo p, object value)
        {
            // When a XAML attribute value fails to convert or a setter throws, this stub prints
            // the failure and goes on building. On the phone, a bad attribute value stops
            // LoadComponent with a XamlParseException.
            try { p.SetValue(obj, Values.Convert(value, p.PropertyType)); }
            catch (Exception ex) { World.Print("[Xaml] cannot set " + obj.GetType().Name + "." + p.Name + ": " + Inner(ex).Message); }
        }

        static Exception Inner(Exception ex)
        {
            while (ex is TargetInvocationException && ex.InnerException != null) ex = ex.InnerException;
            return ex;
        }

        internal static PropertyInfo FindProperty(Type type, string name)
        {
            for (Type t = type; t != null; t = t.BaseType)
            {
                PropertyInfo p = t.GetProperty(name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
                if (p != null && p.GetIndexParameters().Length == 0) return p;
            }
            return null;
        }

        // ---------------------------------------------------------------- types

        /// <summary>Default namespace: the stand-in's System.Windows.* types; clr-namespace: that
        /// namespace in any loaded assembly (the assembly= part is ignored).</summary>
        internal static Type ResolveType(XName name)
        {
            string ns = name.NamespaceName, local = name.LocalName;
            string key = ns + "|" + local;
            lock (types)
            {
                Type cached;
                if (types.TryGetValue(key, out cached)) return cached;
            }
            Type found = null;
            if (ns == PresentationNs || ns == OldPresentationNs)
            {
                Assembly mine = typeof(XamlLoader).Assembly;
                foreach (string n in DefaultNamespaces)
                {
                    found = mine.GetType(n + "." + local, false);
                    if (found != null && found.IsPublic) break;
                    found = null;
                }
            }
            else if (ns.StartsWith("clr-namespace:", StringComparison.Ordinal))
            {
                string clr = ns.Substring("clr-namespace:".Length);
                int semi = clr.IndexOf(';');
                if (semi >= 0) clr = clr.Substring(0, semi);
                string full = clr.Trim() + "." + local;
                foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
                {
                    if (a.IsDynamic) continue;
                    found = a.GetType(full, false);
                    if (found != null) break;
                }
            }
            if (found != null) lock (types) types[key] = found;
            return found;
        }
    }

    /// <summary>A parsed {Kind positional, Name=Value, ...} markup extension.</summary>
    internal sealed class Markup
    {
        public string Kind;
        public string Positional;
        public readonly Dictionary<string, string> Named = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        public string Get(string name) { string v; return Named.TryGetValue(name, out v) ? v : null; }

        public static Markup Parse(string text)
        {
            text = text.Trim();
            if (!text.StartsWith("{") || !text.EndsWith("}")) return null;
            string body = text.Substring(1, text.Length - 2).Trim();
            int sp = 0;
            while (sp < body.Length && !char.IsWhiteSpace(body[sp]) && body[sp] != ',') sp++;
            Markup m = new Markup { Kind = body.Substring(0, sp) };
            if (m.Kind == "Null") m.Kind = "x:Null";
            foreach (string part in SplitTopLevel(body.Substring(sp)))
            {
                string p = part.Trim();
                if (p.Length == 0) continue;
                int eq = IndexOfTopLevel(p, '=');
                if (eq < 0) m.Positional = p;
                else m.Named[p.Substring(0, eq).Trim()] = p.Substring(eq + 1).Trim();
            }
            return m;
        }

        static IEnumerable<string> SplitTopLevel(string s)
        {
            int depth = 0, start = 0;
            for (int i = 0; i < s.Length; i++)
            {
                if (s[i] == '{') depth++;
                else if (s[i] == '}') depth--;
                else if (s[i] == ',' && depth == 0) { yield return s.Substring(start, i - start); start = i + 1; }
            }
            yield return s.Substring(start);
        }

        static int IndexOfTopLevel(string s, char c)
        {
            int depth = 0;
            for (int i = 0; i < s.Length; i++)
            {
                if (s[i] == '{') depth++;
                else if (s[i] == '}') depth--;
                else if (s[i] == c && depth == 0) return i;
            }
            return -1;
        }
    }

    /// <summary>A one-way {Binding Path}: from the DataContext (or Source) to the element's property,
    /// refreshed when the DataContext changes or the source raises PropertyChanged.</summary>
    internal sealed class BindingExpression
    {
        readonly FrameworkElement target;
        readonly PropertyInfo property;
        readonly string[] path;
        readonly bool hasSource;
        readonly object source;
        readonly List<KeyValuePair<INotifyPropertyChanged, PropertyChangedEventHandler>> hooks =
            new List<KeyValuePair<INotifyPropertyChanged, PropertyChangedEventHandler>>();

        public BindingExpression(FrameworkElement target, PropertyInfo property, string path, bool hasSource, object source)
        {
            this.target = target;
            this.property = property;
            this.path = path.Trim() == "." ? new string[0] : path.Split(new[] { '.' }, StringSplitOptions.RemoveEmptyEntries);
            this.hasSource = hasSource;
            this.source = source;
        }

        public void Refresh()
        {
            foreach (KeyValuePair<INotifyPropertyChanged, PropertyChangedEventHandler> h in hooks) h.Key.PropertyChanged -= h.Value;
            hooks.Clear();

            object value = hasSource ? source
                         : property.Name == "DataContext" ? (target.parent != null ? target.parent.DataContext : null)
                         : target.DataContext;
            foreach (string segment in path)
            {
                if (value == null) break;
                INotifyPropertyChanged npc = value as INotifyPropertyChanged;
                if (npc != null)
                {
                    string watched = segment;
                    PropertyChangedEventHandler handler = (s, e) =>
                    {
                        if (string.IsNullOrEmpty(e.PropertyName) || e.PropertyName == watched) Refresh();
                    };
                    npc.PropertyChanged += handler;
                    hooks.Add(new KeyValuePair<INotifyPropertyChanged, PropertyChangedEventHandler>(npc, handler));
                }
                PropertyInfo p = XamlLoader.FindProperty(value.GetType(), segment);
                try { value = p != null ? p.GetValue(value) : null; }
                catch (Exception) { value = null; }   // a throwing getter shows as no value, as on the phone
            }
            if (value == null && property.PropertyType.IsValueType && Nullable.GetUnderlyingType(property.PropertyType) == null) return;
            XamlLoader.Assign(target, property, value);
        }
    }

    internal static class Values
    {
        /// <summary>Converts XAML text (or a bound value) to the property's type.</summary>
        public static object Convert(object value, Type t)
        {
            if (value == null)
                return t.IsValueType && Nullable.GetUnderlyingType(t) == null ? Activator.CreateInstance(t) : null;
            if (t.IsInstanceOfType(value)) return value;
            Type underlying = Nullable.GetUnderlyingType(t);
            if (underlying != null) return Convert(value, underlying);
            string s = value as string;
            if (t == typeof(string)) return System.Convert.ToString(value, CultureInfo.InvariantCulture);
            if (typeof(ImageSource).IsAssignableFrom(t))
            {
                if (s != null) return new BitmapImage(new Uri(s, UriKind.RelativeOrAbsolute));
                if (value is Uri) return new BitmapImage((Uri)value);
            }
            if (t == typeof(Uri) && s != null) return new Uri(s, UriKind.RelativeOrAbsolute);
            if (s != null)
            {
                s = s.Trim();
                if (t.IsEnum) return Enum.Parse(t, s, true);
                if (t == typeof(bool)) return bool.Parse(s);
                if (t == typeof(double)) return s.Equals("Auto", StringComparison.OrdinalIgnoreCase) ? double.NaN : double.Parse(s, CultureInfo.InvariantCulture);
                if (t == typeof(TimeSpan)) return TimeSpan.Parse(s, CultureInfo.InvariantCulture);
            }
            if (value is IConvertible && typeof(IConvertible).IsAssignableFrom(t))
                return System.Convert.ChangeType(value, t, CultureInfo.InvariantCulture);
            throw new InvalidCastException("cannot convert " + value.GetType().Name + " '" + value + "' to " + t.Name);
        }
    }

    /// <summary>One ListBoxItem per item while the list's ItemsSource stays the same object, so the
    /// item's template instance (and its context menu) is stable.</summary>
    internal sealed class ItemContainers
    {
        readonly FrameworkElement owner;
        readonly Dictionary<object, ListBoxItem> map = new Dictionary<object, ListBoxItem>(ReferenceEqualityComparer.Instance);
        object source;

        public ItemContainers(FrameworkElement owner) { this.owner = owner; }

        public ListBoxItem For(object item, object currentSource, DataTemplate template)
        {
            if (item is ListBoxItem) return (ListBoxItem)item;
            if (!ReferenceEquals(currentSource, source)) { map.Clear(); source = currentSource; }
            ListBoxItem c;
            if (item != null && map.TryGetValue(item, out c)) return c;
            c = new ListBoxItem();
            c.DataContext = item;
            object content = item;
            if (template != null)
            {
                DependencyObject root = template.LoadContent();
                FrameworkElement fe = root as FrameworkElement;
                if (fe != null) fe.DataContext = item;
                if (root != null) content = root;
            }
            c.Content = content;
            owner.Adopt(c);
            if (item != null) map[item] = c;
            return c;
        }
    }

    /// <summary>Finds the page class for a navigation URI: the embedded XAML with the same file name.</summary>
    internal static class PageLocator
    {
        public static Type Find(Uri uri)
        {
            string s = uri.OriginalString;
            int cut = s.IndexOfAny(new[] { '?', '#' });
            if (cut >= 0) s = s.Substring(0, cut);
            // In this stub a page is matched by its file name alone, with folders dropped. So
            // "/Views/Main.xaml" and "/Other/Main.xaml" name the same page, and the ignore-case
            // pass below lets "main.xaml" find "Main.xaml". On the phone, the frame resolves the
            // full path.
            string file = s.Substring(s.LastIndexOf('/') + 1);
            if (file.Length == 0) return null;

            List<Assembly> assemblies = new List<Assembly>();
            if (Application.Current != null) assemblies.Add(Application.Current.GetType().Assembly);
            foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
                if (!a.IsDynamic && !assemblies.Contains(a)) assemblies.Add(a);

            foreach (StringComparison cmp in new[] { StringComparison.Ordinal, StringComparison.OrdinalIgnoreCase })
            {
                foreach (Assembly a in assemblies)
                {
                    string[] names;
                    try { names = a.GetManifestResourceNames(); } catch (Exception) { continue; }
                    foreach (string name in names)
                    {
                        string n = name.Replace('\\', '/');
                        if (!string.Equals(n.Substring(n.LastIndexOf('/') + 1), file, cmp)) continue;
                        XDocument doc = XamlLoader.ReadResource(a, name);
                        XAttribute cls = doc != null && doc.Root != null ? doc.Root.Attribute(XName.Get("Class", "http://schemas.microsoft.com/winfx/2006/xaml")) : null;
                        if (cls == null) continue;
                        Type t = a.GetType(cls.Value, false);
                        if (t == null)
                            foreach (Assembly b in assemblies) { t = b.GetType(cls.Value, false); if (t != null) break; }
                        if (t != null && typeof(UIElement).IsAssignableFrom(t)) return t;
                    }
                }
            }
            return null;
        }
    }
}
