/*
 * Where an element's icon comes from, written as "source:path": "xaml:" names an embedded
 * resource, the other sources go by their own name ("file:", "story:", ...).
 */
using System;

namespace Depiction.API.ValueObject
{
    public class IconPath
    {
        private const string EmbeddedResourcePrefix = "xaml";

        public IconPathSource Source { get; set; }
        public string Path { get; set; }
        public bool IsValid { get; set; }

        public static IconPath Parse(string iconPath)
        {
            var result = new IconPath();
            // Null, text without a colon, and text starting with one all give a result with
            // IsValid false and no Path.
            int colon = iconPath == null ? -1 : iconPath.IndexOf(':');
            if (colon <= 0) return result;
            string prefix = iconPath.Substring(0, colon);
            IconPathSource source;
            // The "xaml" prefix is matched first, ignoring case; any other prefix must name an
            // IconPathSource member, also ignoring case.
            if (prefix.Equals(EmbeddedResourcePrefix, StringComparison.OrdinalIgnoreCase))
                source = IconPathSource.EmbeddedResource;
            else if (!Enum.TryParse(prefix, true, out source))
                return result;
            result.Source = source;
            // Only the first colon splits the text, so "xaml:a:b" has the path "a:b".
            result.Path = iconPath.Substring(colon + 1);
            result.IsValid = true;
            return result;
        }

        public override string ToString()
        {
            // Writes the lower-cased member name, which Parse reads back since it ignores case; an
            // embedded resource goes back to "xaml".
            string prefix = Source == IconPathSource.EmbeddedResource ? EmbeddedResourcePrefix : Source.ToString().ToLowerInvariant();
            return prefix + ":" + Path;
        }
    }
}
