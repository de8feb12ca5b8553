// Stands in for the Windows Phone SDK's XAML markup compiler: reads x:Class and the x:Name elements of one XAML file.
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.IO;
using System.Xml;
using System.Xml.Linq;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.Text;

namespace XamlMarkup
{
    /// <summary>
    /// Turns the text of one XAML file into a XamlFileModel. Read parses it with DTDs and external
    /// resolution refused, splits the root's x:Class into namespace and class, and hands each child
    /// element to Walk. Walk gathers x:Name or plain Name values depth-first, leaving out names
    /// that sit on property elements or inside template elements. CandidateTypes supplies the CLR
    /// type names each element may have. Parse failures and a bad x:Class go into Error; other
    /// problems go into Warnings.
    /// </summary>
    internal static class XamlReader
    {
        internal const string XamlNamespace = "http://schemas.microsoft.com/winfx/2006/xaml";

        private static readonly string[] PresentationNamespaces =
        {
            "http://schemas.microsoft.com/winfx/2006/xaml/presentation",
            "http://schemas.microsoft.com/client/2007",
        };

        /// <summary>CLR namespaces searched, in order, for an element in the default presentation namespace.</summary>
        private static readonly string[] PresentationClrNamespaces =
        {
            "System.Windows.Controls",
            "System.Windows.Controls.Primitives",
            "System.Windows",
            "System.Windows.Shapes",
            "System.Windows.Documents",
            "System.Windows.Media",
        };

        /// <summary>Elements whose content is instantiated per use, so names inside are not fields.</summary>
        private static readonly HashSet<string> TemplateElements = new HashSet<string>(StringComparer.Ordinal)
        {
            "DataTemplate", "ControlTemplate", "ItemsPanelTemplate", "HierarchicalDataTemplate",
        };

        private static readonly XName XClass = XName.Get("Class", XamlNamespace);
        private static readonly XName XName_ = XName.Get("Name", XamlNamespace);
        private static readonly XName XFieldModifier = XName.Get("FieldModifier", XamlNamespace);
        private static readonly XName PlainName = XName.Get("Name", "");

        public static XamlFileModel Read(string fullPath, string text, string projectDir)
        {
            var model = new XamlFileModel { FullPath = fullPath ?? "" };
            model.RelativePath = MakeRelative(fullPath ?? "", projectDir, out bool guess);
            model.RelativePathIsGuess = guess;

            XDocument doc;
            try
            {
                var settings = new XmlReaderSettings
                {
                    DtdProcessing = DtdProcessing.Prohibit,
                    XmlResolver = null,
                    IgnoreComments = true,
                    IgnoreProcessingInstructions = true,
                };
                using (var sr = new StringReader(text ?? ""))
                using (var xr = XmlReader.Create(sr, settings))
                {
                    doc = XDocument.Load(xr, LoadOptions.SetLineInfo);
                }
            }
            catch (XmlException ex)
            {
                model.Error = ex.Message;
                var pos = new LinePosition(Math.Max(0, ex.LineNumber - 1), Math.Max(0, ex.LinePosition - 1));
                model.ErrorSpan = new LinePositionSpan(pos, pos);
                return model;
            }
            catch (Exception ex) when (!(ex is OperationCanceledException))
            {
                model.Error = ex.Message;
                return model;
            }

            var root = doc.Root;
            if (root == null)
                return model;

            var classAttr = root.Attribute(XClass);
            if (classAttr == null)
                return model; // Not a code-behind XAML (e.g. a resource dictionary): nothing to emit.

            var warnings = ImmutableArray.CreateBuilder<(string, LinePositionSpan)>();
            string classValue = classAttr.Value.Trim();
            int semicolon = classValue.IndexOf(';'); // WPF allows "Ns.Cls;assembly=X".
            if (semicolon >= 0)
                classValue = classValue.Substring(0, semicolon).Trim();
            int lastDot = classValue.LastIndexOf('.');
            string ns = lastDot < 0 ? "" : classValue.Substring(0, lastDot);
            string cls = lastDot < 0 ? classValue : classValue.Substring(lastDot + 1);
            bool classOk = IsIdentifier(cls);
            if (ns.Length > 0)
                foreach (var part in ns.Split('.'))
                    classOk &= IsIdentifier(part);
            if (!classOk)
            {
                model.Error = "x:Class=\"" + classAttr.Value + "\" is not a valid C# class name";
                model.ErrorSpan = SpanOf(classAttr);
                return model;
            }
            model.Namespace = ns;
            model.ClassName = cls;
            model.RootCandidateTypes = CandidateTypes(root);
            model.RootIsApplicationElement = root.Name.LocalName == "Application"
                && Array.IndexOf(PresentationNamespaces, root.Name.NamespaceName) >= 0;

            var names = ImmutableArray.CreateBuilder<NamedElement>();
            var seen = new HashSet<string>(StringComparer.Ordinal);
            foreach (var child in root.Elements())
                Walk(child, names, seen, warnings);

            model.Names = names.ToImmutable();
            model.Warnings = warnings.ToImmutable();
            return model;
        }

        private static void Walk(XElement e, ImmutableArray<NamedElement>.Builder names, HashSet<string> seen,
            ImmutableArray<(string, LinePositionSpan)>.Builder warnings)
        {
            string local = e.Name.LocalName;
            bool isPropertyElement = local.IndexOf('.') >= 0;
            if (!isPropertyElement)
            {
                var nameAttr = e.Attribute(XName_);
                bool fromNameProperty = false;
                if (nameAttr == null)
                {
                    nameAttr = e.Attribute(PlainName);
                    fromNameProperty = nameAttr != null;
                }
                if (nameAttr != null)
                {
                    string name = nameAttr.Value.Trim();
                    if (!IsIdentifier(name))
                    {
                        if (!fromNameProperty)
                            warnings.Add(("x:Name=\"" + nameAttr.Value + "\" is not a valid C# identifier; no field is generated", SpanOf(nameAttr)));
                    }
                    else if (!seen.Add(name))
                    {
                        warnings.Add(("x:Name \"" + name + "\" is declared more than once; only the first gets a field", SpanOf(nameAttr)));
                    }
                    else
                    {
                        names.Add(new NamedElement(name, CandidateTypes(e), QualifiedName(e),
                            FieldModifier(e.Attribute(XFieldModifier)?.Value), fromNameProperty, SpanOf(nameAttr)));
                    }
                }

                if (TemplateElements.Contains(local))
                    return; // Template content is instantiated per item: its names are not fields.
            }

            foreach (var child in e.Elements())
                Walk(child, names, seen, warnings);
        }

        /// <summary>Metadata names the element's type may have, in lookup order.</summary>
        private static ImmutableArray<string> CandidateTypes(XElement e)
        {
            string ns = e.Name.NamespaceName;
            string local = e.Name.LocalName;
            if (local.IndexOf('.') >= 0)
                return ImmutableArray<string>.Empty;
            if (Array.IndexOf(PresentationNamespaces, ns) >= 0)
            {
                // The element's type is guessed from a fixed list of CLR namespaces. The real XAML
                // tooling maps a presentation namespace through the XmlnsDefinition attributes of
                // the referenced assemblies instead.
                var b = ImmutableArray.CreateBuilder<string>(PresentationClrNamespaces.Length);
                foreach (var clr in PresentationClrNamespaces)
                    b.Add(clr + "." + local);
                return b.ToImmutable();
            }
            if (ns == XamlNamespace)
                return ImmutableArray.Create("System." + local); // x:String, x:Double, ...
            string clrNs = ClrNamespaceOf(ns);
            if (clrNs != null)
                return ImmutableArray.Create(clrNs.Length == 0 ? local : clrNs + "." + local);
            return ImmutableArray<string>.Empty;
        }

        /// <summary>"clr-namespace:N;assembly=A" or "using:N" to N (the assembly is ignored); null otherwise.</summary>
        private static string ClrNamespaceOf(string xmlns)
        {
            string rest;
            if (xmlns.StartsWith("clr-namespace:", StringComparison.Ordinal))
                rest = xmlns.Substring("clr-namespace:".Length);
            else if (xmlns.StartsWith("using:", StringComparison.Ordinal))
                rest = xmlns.Substring("using:".Length);
            else
                return null;
            // The real markup compiler looks the type up in the named assembly. Here the assembly
            // part is dropped, so the generator later searches the whole compilation for the type.
            int semicolon = rest.IndexOf(';');
            if (semicolon >= 0)
                rest = rest.Substring(0, semicolon);
            return rest.Trim();
        }

        private static string QualifiedName(XElement e)
        {
            string prefix = e.GetPrefixOfNamespace(e.Name.Namespace);
            return string.IsNullOrEmpty(prefix) ? e.Name.LocalName : prefix + ":" + e.Name.LocalName;
        }

        private static string FieldModifier(string value)
        {
            switch ((value ?? "").Trim().ToLowerInvariant())
            {
                case "public": return "public";
                case "private": return "private";
                case "protected": return "protected";
                case "protected internal":
                case "protectedinternal": return "protected internal";
                default: return "internal"; // "internal", "NotPublic", "Friend" or absent
            }
        }

        private static bool IsIdentifier(string s) =>
            !string.IsNullOrEmpty(s) && SyntaxFacts.IsValidIdentifier(s);

        private static LinePositionSpan SpanOf(XObject o)
        {
            if (o is IXmlLineInfo info && info.HasLineInfo())
            {
                var start = new LinePosition(Math.Max(0, info.LineNumber - 1), Math.Max(0, info.LinePosition - 1));
                return new LinePositionSpan(start, start);
            }
            return default;
        }

        /// <summary>
        /// The file's path relative to the project directory with '/' separators, as the phone build puts
        /// it into the component URI. When the directory is unknown or does not contain the file, the
        /// file name alone is returned and <paramref name="guess"/> is set.
        /// </summary>
        internal static string MakeRelative(string fullPath, string projectDir, out bool guess)
        {
            string file = NormalizePath(fullPath);
            guess = false;
            if (!string.IsNullOrWhiteSpace(projectDir))
            {
                string dir = NormalizePath(projectDir.Trim());
                if (!dir.EndsWith("/", StringComparison.Ordinal))
                    dir += "/";
                if (file.StartsWith(dir, StringComparison.Ordinal))
                    return file.Substring(dir.Length);
                // Windows paths may differ only in case.
                if (file.Length > 1 && file[1] == ':' && file.StartsWith(dir, StringComparison.OrdinalIgnoreCase))
                    return file.Substring(dir.Length);
            }
            guess = true;
            int slash = file.LastIndexOf('/');
            return slash < 0 ? file : file.Substring(slash + 1);
        }

        /// <summary>Uses '/' separators and folds "." and ".." segments.</summary>
        private static string NormalizePath(string path)
        {
            string p = (path ?? "").Replace('\\', '/');
            bool rooted = p.StartsWith("/", StringComparison.Ordinal);
            var parts = new List<string>();
            foreach (var seg in p.Split('/'))
            {
                if (seg.Length == 0 || seg == ".")
                    continue;
                if (seg == ".." && parts.Count > 0 && parts[parts.Count - 1] != "..")
                    parts.RemoveAt(parts.Count - 1);
                else
                    parts.Add(seg);
            }
            string joined = string.Join("/", parts);
            return rooted ? "/" + joined : joined;
        }
    }
}
