/*
 * Parses dotted property paths, whose segments are identifiers optionally followed by a quoted
 * index, and evaluates them against an object by reflection. TryGetPropertyValue calls
 * TryParsePropertyNames, which splits the path at dots through TryParsePropertyName, which uses
 * TryParseLiteral for the bracketed index. TryParseUserText then matches the rebuilt segment text.
 * Each segment is resolved as a public property, as a user text key, or as one of a few wrapped
 * views of a model object's geometry. A culture-aware Contains overload for strings sits
 * alongside.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;
using Grasshopper.Rhinoceros;
using Grasshopper.Rhinoceros.Annotations;
using Grasshopper.Rhinoceros.Drafting;
using Grasshopper.Rhinoceros.Model;

namespace IOComponents
{
    internal static class ReflectionExtensions
    {
        /// <summary>
        /// Recognises a segment of the form UserText["key"], with a case-insensitive prefix, and
        /// returns the text between the quotes unchanged. For UserText["abc"], length 15 and c 8
        /// give Substring(10, 3), which is "abc". Escapes are not decoded here because
        /// TryParsePropertyName already decoded them before rebuilding the segment.
        /// </summary>
        public static bool TryParseUserText(string text, out string key)
        {
            key = null;

            const string ut = "UserText";
            var c = ut.Length;

            if (!text.StartsWith(ut, StringComparison.OrdinalIgnoreCase))
                return false;
            if (text[c] != '[')
                return false;
            if (text[c + 1] != '"')
                return false;
            if (text[text.Length - 2] != '"')
                return false;
            if (text[text.Length - 1] != ']')
                return false;

            key = text.Substring(c + 2, text.Length - 4 - c);
            return true;
        }

        /// <summary>
        /// Reads a double-quoted literal starting at c and decodes C-style escapes. On success c is
        /// left just past the closing quote. Returns false when c is not at a quote, when the
        /// literal is unterminated, or when an escape is unknown or incomplete.
        /// </summary>
        public static bool TryParseLiteral(string text, ref int c, out string name)
        {
            name = null;

            const char dquot = '\"';
            const char bksl = '\\';
            if (text[c] != dquot)
                return false;
            c = c + 1;

            var sb = new StringBuilder();
            while (c < text.Length)
            {
                if (text[c] == dquot)
                {
                    c = c + 1;
                    name = sb.ToString();
                    return true;
                }
                if (text[c] == bksl)
                {
                    c = c + 1;
                    if (c < text.Length)
                    {
                        switch (text[c])
                        {
                            case '0': /* Null */ sb.Append('\0'); c = c + 1; continue;
                            case 'a': /* Bell */ sb.Append('\a'); c = c + 1; continue;
                            case 'b': /* BSpace */ sb.Append('\b'); c = c + 1; continue;
                            case 'f': /* Form feed */ sb.Append('\f'); c = c + 1; continue;
                            case 'n': /* New Line */ sb.Append('\n'); c = c + 1; continue;
                            case 'r': /* Car Return */ sb.Append('\r'); c = c + 1; continue;
                            case 't': /* Tab */ sb.Append('\t'); c = c + 1; continue;
                            case 'v': /* Vert Tab */ sb.Append('\v'); c = c + 1; continue;
                            case '\\': /* Backslash */ sb.Append('\\'); c = c + 1; continue;
                            case '\'': /* Single Quote */ sb.Append('\''); c = c + 1; continue;
                            case '\"': /* Double Quote */ sb.Append('\"'); c = c + 1; continue;
                            case '?': /* Literal Question Mark */ sb.Append('?'); c = c + 1; continue;
                            case 'x': /* Hexadecimal Character */
                                c = c + 1; const string hc = "0123456789ABCDEFabcdef";
                                var l = 0;
                                // The \x escape takes one to four hex digits and stops early at a
                                // non-hex character, so "\x41z" yields 'A' and resumes at z.
                                // Parsing as ushort keeps the value within one UTF-16 char.
                                while (l < 4 && c + l < text.Length && hc.Contains($"{text[c + l]}"))
                                    l = l + 1;
                                if (l > 0 && ushort.TryParse(text.Substring(c, l), NumberStyles.AllowHexSpecifier, null, out var u))
                                    sb.Append((char)u);
                                else
                                    return false;
                                c = c + l; continue;
                        }
                    }
                    // Reached on a backslash at the very end of text, or on an escape character
                    // not handled by the switch.
                    return false;
                }
                if (c < text.Length)
                    sb.Append(text[c++]);
            }
            return false;
        }

        /// <summary>
        /// Reads one path segment: a run of letters, digits and underscores, optionally followed by
        /// ["literal"]. The indexed form is rebuilt with the decoded index re-quoted, so callers
        /// always see name["index"] whatever escapes were used. c is advanced past everything
        /// consumed. Returns false if no identifier characters were found or the bracket part is
        /// malformed.
        /// </summary>
        public static bool TryParsePropertyName(string text, ref int c, out string name)
        {
            name = null;
            var start = c;

            // Parse indentifier
            if (text[c] == '_' || char.IsLetter(text[c]))
                c = c + 1;
            while (c < text.Length && (text[c] == '_' || char.IsLetterOrDigit(text[c])))
                c = c + 1;
            if (c == start)
                return false;
            name = text.Substring(start, c - start);

            // Parse index operator
            if (c < text.Length && text[c] == '[')
            {
                c = c + 1;

                // Parse Literal
                if (c >= text.Length || !TryParseLiteral(text, ref c, out var index))
                    return false;

                // Closing bracket
                if (c >= text.Length || text[c] != ']')
                    return false;
                c = c + 1;

                name = $"{name}[\"{index}\"]";
            }

            return true;
        }

        /// <summary>
        /// Splits text into segments separated by single dots. Any character after a segment other
        /// than a dot fails the whole parse. An empty text yields true with no names.
        /// </summary>
        public static bool TryParsePropertyNames(string text, out string[] names)
        {
            names = Array.Empty<string>();

            var tokens = new List<string>();
            for (var c = 0; c < text.Length;)
            {
                if (!TryParsePropertyName(text, ref c, out var property))
                    return false;
                tokens.Add(property);

                if (c < text.Length)
                {
                    if (text[c] == '.')
                        c = c + 1;
                    else
                        return false;
                }
            }

            names = tokens.ToArray();
            return true;
        }

        /// <summary>
        /// Walks the parsed path from instance one segment at a time. Returns true with null when
        /// instance is null or when any property along the way yields null. Returns false when the
        /// path does not parse or a segment cannot be resolved. A user text segment ends the walk
        /// and returns the result of that lookup directly, ignoring any later segments.
        /// </summary>
        public static bool TryGetPropertyValue(string fullName, object instance, out object value, bool collections = false)
        {
            value = null;

            if (instance == null)
                return true;

            if (!TryParsePropertyNames(fullName, out var names))
                return false;

            foreach (var property in names)
            {
                // Try to evaluate a property
                var prop = instance.GetType().GetProperty(property);
                // GetProperty matches only public properties by exact name, so indexed segments
                // such as UserText["k"] find nothing here and fall through to the checks below.
                if (prop != null)
                {
                    instance = prop.GetValue(instance);
                    // A null intermediate stops the walk early; the remaining segments are skipped
                    // and null is reported as success.
                    if (instance == null)
                        break;
                    continue;
                }

                // Try to evaluate UserText
                if (instance is IGH_UserTextHolder user && TryParseUserText(property, out var key))
                    return user.UserText.TryGetObject(key, out value, Instances.ActiveRhinoDoc);

                // Try to evaluate ModelObject attributes
                if (instance is ModelObject modelObject)
                {
                    // Model objects expose their geometry only through their attributes, so the
                    // four names below wrap that geometry in a typed model view. Instance,
                    // Annotation and Hatch apply only when the geometry has the matching type;
                    // otherwise the segment fails.
                    var geometry = (modelObject.Attribs as ModelObject.Attributes).Geometry;

                    switch (property)
                    {
                        case "Geometry":
                            instance = new ModelGeometry(geometry);
                            continue;
                        case "Instance" when geometry is GH_InstanceReference instanceReference:
                            instance = new ModelInstanceReference(instanceReference);
                            continue;
                        case "Annotation" when geometry is GH_AnnotationBase annotationBase:
                            instance = new ModelAnnotation(annotationBase);
                            continue;
                        case "Hatch" when geometry is GH_Hatch hatch:
                            instance = new ModelHatch(hatch);
                            continue;
                    }
                }

                // Could not evaluate the property
                return false;
            }

            // Use the count of items instead of the collection itself
            if (!collections && instance is ICollection collection)
            {
                // Unless collections is true, a collection result is replaced by its element
                // count, so a list property holding three items yields 3.
                value = collection.Count;
                return true;
            }

            value = instance;
            return true;
        }

        /// <summary>
        /// Culture-aware substring test; a null culture falls back to the current culture.
        /// Identical strings return true and a longer substring returns false before the
        /// CompareInfo search runs. That search returns -1 when the substring is not found.
        /// </summary>
        public static bool Contains(this string str, string substring, bool ignoreCase, CultureInfo culture)
        {
            if (substring == null)
                throw new ArgumentNullException(nameof(substring));

            if (str == substring)
                return true;

            if (substring.Length > str.Length)
                return false;

            return (culture ?? CultureInfo.CurrentCulture).CompareInfo
                .IndexOf(str, substring, ignoreCase ? CompareOptions.IgnoreCase : CompareOptions.None) != -1;
        }
    }
}
