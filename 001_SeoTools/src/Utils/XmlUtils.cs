/*
 * LINQ to XML helpers used for the settings file, the connector definitions and the ribbon
 * template. Paths are child element names joined with dots ("ribbon.tabs.tab"), starting below
 * the given element, with "*" for any child. Attribute and child values are converted to the
 * requested type, and objects go to and from XML text with XmlSerializer.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using System.Xml.Serialization;

namespace SeoTools.Utils
{
    public static class XmlUtils
    {
        /// <summary>
        /// All elements reached by the dotted path below element, in document order. Each step
        /// is a child name in ns (no namespace when ns is null) or "*" for every child.
        /// </summary>
        public static IEnumerable<XElement> GetElements(this XElement element, string path, XNamespace ns = null)
        {
            IEnumerable<XElement> current = new[] { element };
            foreach (var name in path.Split('.', '/'))
            {
                current = name == "*" ? current.Elements() : current.Elements((ns ?? XNamespace.None) + name);
            }
            return current;
        }

        /// <summary>
        /// The first element reached by the dotted path, or null.
        /// </summary>
        public static XElement GetElement(this XElement element, string path, XNamespace ns = null)
        {
            return element.GetElements(path, ns).FirstOrDefault();
        }

        /// <summary>
        /// Like GetElement, but a missing element throws.
        /// </summary>
        public static XElement ElementOrThrow(XElement element, string path)
        {
            var result = element.GetElement(path);
            if (result == null)
                throw new Exception($"Element '{path}' not found in '{element.Name.LocalName}'.");
            return result;
        }

        /// <summary>
        /// Walks down the named children, adding each one that is missing, and returns the last:
        /// ("HttpDownloader", "GlobalSettings") gives HttpDownloader/GlobalSettings.
        /// </summary>
        public static XElement GetOrBuildChildNodes(this XElement element, params string[] names)
        {
            var current = element;
            foreach (var name in names)
            {
                var child = current.Element(name);
                if (child == null)
                {
                    child = new XElement(name);
                    current.Add(child);
                }
                current = child;
            }
            return current;
        }

        /// <summary>
        /// Puts child in place of the first child element with the same name, or adds it at the
        /// end when there is none.
        /// </summary>
        public static void ReplaceOrAdd(this XElement element, XElement child)
        {
            var existing = element.Element(child.Name);
            if (existing != null)
                existing.ReplaceWith(child);
            else
                element.Add(child);
        }

        /// <summary>
        /// The value of the attribute (its full name, dots included, e.g. "Converter.SourceFormat")
        /// passed through transform and converted to T; defaultValue when the attribute is missing.
        /// </summary>
        public static T AttributeValueOrDefault<T>(this XElement element, string name, T defaultValue = default(T), Func<string, string> transform = null)
        {
            var attribute = element.Attribute(name);
            if (attribute == null) return defaultValue;
            var value = transform != null ? transform(attribute.Value) : attribute.Value;
            return ConvertValue(value, defaultValue);
        }

        /// <summary>
        /// The value of the attribute converted to T; a missing attribute throws, and so does an
        /// empty one when throwIfEmpty is set.
        /// </summary>
        public static T AttributeValueOrThrow<T>(this XElement element, string name, bool throwIfEmpty = false)
        {
            var attribute = element.Attribute(name);
            if (attribute == null)
                throw new Exception($"Attribute '{name}' is missing on '{element.Name.LocalName}'.");
            if (throwIfEmpty && string.IsNullOrEmpty(attribute.Value))
                throw new Exception($"Attribute '{name}' is empty on '{element.Name.LocalName}'.");
            return ConvertValue(attribute.Value, default(T));
        }

        public static string AttributeValueOrThrow(this XElement element, string name)
        {
            return element.AttributeValueOrThrow<string>(name);
        }

        /// <summary>
        /// The text of the named child passed through transform and converted to T; defaultValue
        /// when there is no such child.
        /// </summary>
        public static T ChildValueOrDefault<T>(this XElement element, string name, T defaultValue = default(T), Func<string, string> transform = null)
        {
            var child = element.Element(name);
            if (child == null) return defaultValue;
            var value = transform != null ? transform(child.Value) : child.Value;
            return ConvertValue(value, defaultValue);
        }

        /// <summary>
        /// Strings are returned as they are. For other types an empty value gives defaultValue;
        /// numbers are read with the invariant culture and enums by name, case ignored.
        /// </summary>
        private static T ConvertValue<T>(string value, T defaultValue)
        {
            if (typeof(T) == typeof(string)) return (T)(object)value;
            if (string.IsNullOrEmpty(value)) return defaultValue;
            var type = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
            if (type.IsEnum) return (T)Enum.Parse(type, value, true);
            return (T)Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        }

        public static string SerializeToString<T>(T value)
        {
            var serializer = new XmlSerializer(typeof(T));
            using (var writer = new StringWriter())
            {
                serializer.Serialize(writer, value);
                return writer.ToString();
            }
        }

        public static T DeserializeFromString<T>(string xml)
        {
            var serializer = new XmlSerializer(typeof(T));
            using (var reader = new StringReader(xml))
            {
                return (T)serializer.Deserialize(reader);
            }
        }
    }
}
