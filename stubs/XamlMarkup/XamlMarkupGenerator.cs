// Stands in for the Windows Phone SDK's XAML markup compiler: emits the x:Class partial classes (.g.cs).
using System;
using System.Collections.Immutable;
using System.Linq;
using System.Text;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.Text;

namespace XamlMarkup
{
    /// <summary>
    /// For every .xaml AdditionalFile whose root carries x:Class="Ns.Cls", emits the partial class the
    /// phone build's markup compiler would: an internal field per x:Name and an InitializeComponent()
    /// that calls Application.LoadComponent with the file's component URI and then fills each field
    /// from FindName.
    /// </summary>
    [Generator(LanguageNames.CSharp)]
    public sealed class XamlMarkupGenerator : IIncrementalGenerator
    {
        private const string Category = "XamlMarkup";

        private static readonly DiagnosticDescriptor MalformedXaml = new DiagnosticDescriptor(
            "XAMLGEN001", "XAML file could not be read",
            "No code generated for '{0}': {1}", Category, DiagnosticSeverity.Warning, isEnabledByDefault: true);

        private static readonly DiagnosticDescriptor XamlProblem = new DiagnosticDescriptor(
            "XAMLGEN002", "XAML problem",
            "{0}: {1}", Category, DiagnosticSeverity.Warning, isEnabledByDefault: true);

        private static readonly DiagnosticDescriptor NameClashesWithCodeBehind = new DiagnosticDescriptor(
            "XAMLGEN003", "x:Name clashes with a member of the class",
            "'{0}' already declares a member named '{1}'; no field is generated for x:Name=\"{1}\"",
            Category, DiagnosticSeverity.Warning, isEnabledByDefault: true);

        private static readonly DiagnosticDescriptor NoProjectDir = new DiagnosticDescriptor(
            "XAMLGEN004", "Component path unknown",
            "Cannot place '{0}' relative to the project directory (build_property.ProjectDir is '{1}'); its component URI uses '{2}'",
            Category, DiagnosticSeverity.Warning, isEnabledByDefault: true);

        private static readonly DiagnosticDescriptor NoCodeBehind = new DiagnosticDescriptor(
            "XAMLGEN005", "No code-behind class",
            "'{0}' names x:Class '{1}', but no such class is declared in the project; the generated partial class has no base class",
            Category, DiagnosticSeverity.Warning, isEnabledByDefault: true);

        public void Initialize(IncrementalGeneratorInitializationContext context)
        {
            var projectDir = context.AnalyzerConfigOptionsProvider.Select(static (provider, _) =>
            {
                var options = provider.GlobalOptions;
                if (options.TryGetValue("build_property.ProjectDir", out var dir) && !string.IsNullOrWhiteSpace(dir))
                    return dir;
                if (options.TryGetValue("build_property.projectdir", out dir) && !string.IsNullOrWhiteSpace(dir))
                    return dir;
                if (options.TryGetValue("build_property.MSBuildProjectDirectory", out dir) && !string.IsNullOrWhiteSpace(dir))
                    return dir;
                return "";
            });

            var files = context.AdditionalTextsProvider
                .Where(static t => t.Path.EndsWith(".xaml", StringComparison.OrdinalIgnoreCase))
                .Combine(projectDir)
                .Select(static (pair, ct) =>
                {
                    var text = pair.Left.GetText(ct);
                    if (text == null)
                        return new XamlFileModel { FullPath = pair.Left.Path, Error = "the file could not be read" };
                    var model = XamlReader.Read(pair.Left.Path, text.ToString(), pair.Right);
                    return model;
                });

            var withProjectDir = files.Combine(projectDir);
            var withCompilation = withProjectDir.Combine(context.CompilationProvider);

            context.RegisterSourceOutput(withCompilation, static (spc, pair) =>
            {
                var model = pair.Left.Left;
                var dir = pair.Left.Right;
                var compilation = pair.Right;
                try
                {
                    Emit(spc, model, dir, compilation);
                }
                catch (Exception ex) when (!(ex is OperationCanceledException))
                {
                    spc.ReportDiagnostic(Diagnostic.Create(MalformedXaml, LocationOf(model, default), model.FullPath, ex.Message));
                }
            });
        }

        private static void Emit(SourceProductionContext spc, XamlFileModel model, string projectDir, Compilation compilation)
        {
            if (model.Error != null)
            {
                spc.ReportDiagnostic(Diagnostic.Create(MalformedXaml, LocationOf(model, model.ErrorSpan), model.FullPath, model.Error));
                return;
            }
            if (model.ClassName == null)
                return; // No x:Class: nothing to generate.

            foreach (var (message, span) in model.Warnings)
                spc.ReportDiagnostic(Diagnostic.Create(XamlProblem, LocationOf(model, span), model.RelativePath, message));
            if (model.RelativePathIsGuess)
                spc.ReportDiagnostic(Diagnostic.Create(NoProjectDir, LocationOf(model, default), model.FullPath, projectDir, model.RelativePath));

            var codeBehind = compilation.GetTypeByMetadataName(model.FullClassName);
            if (codeBehind == null)
                spc.ReportDiagnostic(Diagnostic.Create(NoCodeBehind, LocationOf(model, default), model.RelativePath, model.FullClassName));
            var frameworkElement = FindType(compilation, "System.Windows.FrameworkElement");
            var application = FindType(compilation, "System.Windows.Application");

            bool isApplication = model.RootIsApplicationElement;
            if (!isApplication && application != null)
            {
                var rootType = Resolve(compilation, model.RootCandidateTypes);
                isApplication = rootType != null && InheritsFrom(rootType, application);
            }

            string uri = "/" + compilation.AssemblyName + ";component/" + model.RelativePath;

            var fields = new StringBuilder();
            var assignments = new StringBuilder();
            if (!isApplication)
            {
                foreach (var named in model.Names)
                {
                    var type = Resolve(compilation, named.CandidateTypes);
                    if (named.FromNameProperty)
                    {
                        // A plain Name attribute names the element only on FrameworkElements.
                        if (type == null || frameworkElement == null || !InheritsFrom(type, frameworkElement))
                            continue;
                    }
                    if (named.Name == model.ClassName
                        || (codeBehind != null && !codeBehind.GetMembers(named.Name).IsEmpty)
                        || named.Name == "_contentLoaded" || named.Name == "InitializeComponent")
                    {
                        spc.ReportDiagnostic(Diagnostic.Create(NameClashesWithCodeBehind, LocationOf(model, named.Span),
                            model.FullClassName, named.Name));
                        continue;
                    }

                    string typeName;
                    if (type != null)
                        typeName = type.ToDisplayString(SymbolDisplayFormat.FullyQualifiedFormat);
                    else if (frameworkElement != null)
                        typeName = "global::System.Windows.FrameworkElement";
                    else
                        typeName = null; // object

                    string field = EscapeIdentifier(named.Name);
                    fields.Append("    ").Append(named.FieldModifier).Append(' ')
                        .Append(typeName ?? "object").Append(' ').Append(field).Append(";\n");
                    assignments.Append("        this.").Append(field).Append(" = this.FindName(")
                        .Append(Literal(named.Name)).Append(')');
                    if (typeName != null)
                        assignments.Append(" as ").Append(typeName);
                    assignments.Append(";\n");
                }
            }

            var sb = new StringBuilder();
            sb.Append("// <auto-generated>\n");
            sb.Append("// Stands in for the Windows Phone SDK's XAML markup compiler: generated from ")
              .Append(model.RelativePath.Replace("\n", " ").Replace("\r", " ")).Append(".\n");
            sb.Append("// </auto-generated>\n");
            sb.Append("#pragma warning disable\n\n");
            string indent = "";
            if (model.Namespace.Length > 0)
            {
                sb.Append("namespace ").Append(string.Join(".", model.Namespace.Split('.').Select(EscapeIdentifier))).Append(" {\n\n");
                indent = "    ";
            }
            sb.Append(indent).Append("partial class ").Append(EscapeIdentifier(model.ClassName)).Append(" {\n\n");
            if (fields.Length > 0)
                sb.Append(Indent(fields.ToString(), indent)).Append('\n');
            sb.Append(indent).Append("    private bool _contentLoaded;\n\n");
            sb.Append(indent).Append("    /// <summary>\n");
            sb.Append(indent).Append("    /// InitializeComponent\n");
            sb.Append(indent).Append("    /// </summary>\n");
            sb.Append(indent).Append("    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]\n");
            sb.Append(indent).Append("    public void InitializeComponent() {\n");
            sb.Append(indent).Append("        if (_contentLoaded) {\n");
            sb.Append(indent).Append("            return;\n");
            sb.Append(indent).Append("        }\n");
            sb.Append(indent).Append("        _contentLoaded = true;\n");
            sb.Append(indent).Append("        global::System.Windows.Application.LoadComponent(this, new global::System.Uri(")
              .Append(Literal(uri)).Append(", global::System.UriKind.Relative));\n");
            if (assignments.Length > 0)
                sb.Append(Indent(assignments.ToString(), indent));
            sb.Append(indent).Append("    }\n");
            sb.Append(indent).Append("}\n");
            if (model.Namespace.Length > 0)
                sb.Append("}\n");

            spc.AddSource(HintName(model.RelativePath, model.RelativePathIsGuess ? model.FullPath : model.RelativePath),
                SourceText.From(sb.ToString(), new UTF8Encoding(false)));
        }

        /// <summary>The first candidate that names a type the compilation can use.</summary>
        private static INamedTypeSymbol Resolve(Compilation compilation, ImmutableArray<string> candidates)
        {
            foreach (var name in candidates)
            {
                var type = FindType(compilation, name);
                if (type != null && type.IsReferenceType)
                    return type;
            }
            return null;
        }

        /// <summary>GetTypeByMetadataName, falling back to the accessible one when several assemblies define it.</summary>
        private static INamedTypeSymbol FindType(Compilation compilation, string metadataName)
        {
            var type = compilation.GetTypeByMetadataName(metadataName);
            if (type != null)
                return type;
            foreach (var candidate in compilation.GetTypesByMetadataName(metadataName))
            {
                if (compilation.IsSymbolAccessibleWithin(candidate, compilation.Assembly))
                    return candidate;
            }
            return null;
        }

        private static bool InheritsFrom(ITypeSymbol type, INamedTypeSymbol baseType)
        {
            for (var t = type; t != null; t = t.BaseType)
            {
                if (SymbolEqualityComparer.Default.Equals(t, baseType))
                    return true;
            }
            return false;
        }

        private static string Indent(string block, string indent)
        {
            if (indent.Length == 0)
                return block;
            var sb = new StringBuilder();
            foreach (var line in block.Split('\n'))
            {
                if (line.Length > 0)
                    sb.Append(indent).Append(line);
                sb.Append('\n');
            }
            // Split leaves one empty piece after the final newline; drop the extra newline it adds.
            sb.Length -= 1;
            return sb.ToString();
        }

        private static string EscapeIdentifier(string name) =>
            SyntaxFacts.GetKeywordKind(name) != SyntaxKind.None ? "@" + name : name;

        private static string Literal(string value) =>
            SymbolDisplay.FormatLiteral(value, quote: true);

        private static Location LocationOf(XamlFileModel model, LinePositionSpan span) =>
            string.IsNullOrEmpty(model.FullPath)
                ? Location.None
                : Location.Create(model.FullPath, default(TextSpan), span);

        /// <summary>A hint name unique per file: the relative path made safe, plus a hash of <paramref name="key"/>.</summary>
        private static string HintName(string relativePath, string key)
        {
            var sb = new StringBuilder();
            foreach (char c in relativePath)
                sb.Append(char.IsLetterOrDigit(c) && c < 128 || c == '.' || c == '-' || c == '_' ? c : '_');
            uint hash = 2166136261;
            foreach (char c in key ?? "")
            {
                hash ^= c;
                hash *= 16777619;
            }
            return sb.ToString() + "." + hash.ToString("x8") + ".g.cs";
        }
    }
}
