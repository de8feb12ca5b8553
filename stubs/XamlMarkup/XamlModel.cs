// Stands in for the Windows Phone SDK's XAML markup compiler: what one XAML file tells the generator.
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using Microsoft.CodeAnalysis.Text;

namespace XamlMarkup
{
    /// <summary>One x:Name found in a XAML file, with the CLR types it may be.</summary>
    internal sealed class NamedElement : IEquatable<NamedElement>
    {
        public NamedElement(string name, ImmutableArray<string> candidateTypes, string elementName,
            string fieldModifier, bool fromNameProperty, LinePositionSpan span)
        {
            Name = name;
            CandidateTypes = candidateTypes;
            ElementName = elementName;
            FieldModifier = fieldModifier;
            FromNameProperty = fromNameProperty;
            Span = span;
        }

        /// <summary>The value of x:Name (or of Name).</summary>
        public string Name { get; }

        /// <summary>Metadata names to try, in order; empty when the XML namespace maps to no CLR namespace.</summary>
        public ImmutableArray<string> CandidateTypes { get; }

        /// <summary>The element's qualified name as written, for messages.</summary>
        public string ElementName { get; }

        /// <summary>C# modifier of the field (from x:FieldModifier), "internal" by default.</summary>
        public string FieldModifier { get; }

        /// <summary>True when the name came from the plain Name property rather than x:Name.</summary>
        public bool FromNameProperty { get; }

        public LinePositionSpan Span { get; }

        public bool Equals(NamedElement other) =>
            other != null && Name == other.Name && ElementName == other.ElementName
            && FieldModifier == other.FieldModifier && FromNameProperty == other.FromNameProperty
            && Span.Equals(other.Span) && CandidateTypes.SequenceEqual(other.CandidateTypes);

        public override bool Equals(object obj) => Equals(obj as NamedElement);

        public override int GetHashCode() => (Name ?? "").GetHashCode() ^ Span.GetHashCode();
    }

    /// <summary>The outcome of reading one .xaml AdditionalFile.</summary>
    internal sealed class XamlFileModel : IEquatable<XamlFileModel>
    {
        public string FullPath { get; set; } = "";

        /// <summary>Path relative to the project directory, with '/' separators.</summary>
        public string RelativePath { get; set; } = "";

        /// <summary>True when the project directory was unknown or did not contain the file.</summary>
        public bool RelativePathIsGuess { get; set; }

        /// <summary>Namespace part of x:Class; empty for the global namespace.</summary>
        public string Namespace { get; set; } = "";

        /// <summary>Class part of x:Class; null when the file has no (usable) x:Class.</summary>
        public string ClassName { get; set; }

        /// <summary>Metadata names the root element may be (to recognise an Application root).</summary>
        public ImmutableArray<string> RootCandidateTypes { get; set; } = ImmutableArray<string>.Empty;

        /// <summary>True when the root element is literally &lt;Application&gt; in the presentation namespace.</summary>
        public bool RootIsApplicationElement { get; set; }

        public ImmutableArray<NamedElement> Names { get; set; } = ImmutableArray<NamedElement>.Empty;

        /// <summary>Non-null when the file could not be read as XAML; nothing is emitted then.</summary>
        public string Error { get; set; }

        public LinePositionSpan ErrorSpan { get; set; }

        /// <summary>Problems worth a warning that do not stop generation (duplicate names, bad identifiers).</summary>
        public ImmutableArray<(string Message, LinePositionSpan Span)> Warnings { get; set; } =
            ImmutableArray<(string, LinePositionSpan)>.Empty;

        public string FullClassName => Namespace.Length == 0 ? ClassName : Namespace + "." + ClassName;

        public bool Equals(XamlFileModel other) =>
            other != null && FullPath == other.FullPath && RelativePath == other.RelativePath
            && RelativePathIsGuess == other.RelativePathIsGuess && Namespace == other.Namespace
            && ClassName == other.ClassName && RootIsApplicationElement == other.RootIsApplicationElement
            && Error == other.Error && ErrorSpan.Equals(other.ErrorSpan)
            && RootCandidateTypes.SequenceEqual(other.RootCandidateTypes)
            && Names.SequenceEqual(other.Names)
            && Warnings.SequenceEqual(other.Warnings);

        public override bool Equals(object obj) => Equals(obj as XamlFileModel);

        public override int GetHashCode() => (FullPath ?? "").GetHashCode();
    }
}
