using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml.Linq;

namespace SeoTools.Utils
{
    public static class ExceptionUtils
    {
        /// <summary>
        /// Returns e itself when it has no inner exception.
        /// </summary>
        public static Exception GetInnerMostException(this Exception e)
        {
            while (e.InnerException != null) e = e.InnerException;
            return e;
        }
        /// <summary>
        /// Checks only the given exception, not its inner ones.
        /// </summary>
        public static bool IsCancelled(this Exception e) => e is OperationCanceledException || e is UI.CancelledException;
    }
    public static class Extensions
    {
        public static void Each<T>(this IEnumerable<T> ie, Action<T, int> action)
        {
            var i = 0;
            // The index passed to action starts at 0.
            foreach (var e in ie) action(e, i++);
        }
        public static void Each<T>(this IEnumerable<T> ie, Action<T> action)
        {
            foreach (var e in ie) action(e);
        }
        public static bool IsNotNullOrEmpty(this string value) => !string.IsNullOrEmpty(value);
        public static bool IsNullOrEmpty(this string value) => string.IsNullOrEmpty(value);
        public static void AddRange<T>(this ICollection<T> collection, IEnumerable<T> values)
        {
            foreach (var value in values)
                collection.Add(value);
        }
    }
    public class FileSizeFormatProvider : IFormatProvider, ICustomFormatter
    {
        private const string fmt = "fs";
        /// <summary>
        /// Binary units, so 1 KB here is 1024 bytes.
        /// </summary>
        private static readonly decimal KB = 1024M, MB = 1048576M, GB = 1073741824M;
        public object GetFormat(Type formatType)
        {
            if (formatType == typeof(ICustomFormatter))
                return this;
            return null;
        }
        public string Format(string format, object arg, IFormatProvider formatProvider)
        {
            string suffix, a;
            if (format == null || !format.StartsWith(fmt))
                return DefaultFormat(format, arg, formatProvider);
            if (arg is string) return DefaultFormat(format, arg, formatProvider);
            decimal size;
            // Only an InvalidCastException falls back to default formatting; overflow or format
            // errors from the conversion propagate.
            try { size = Convert.ToDecimal(arg); } catch (InvalidCastException) { return DefaultFormat(format, arg, formatProvider); }
            // Comparisons are strict, so exactly 1024 stays in bytes as "1,024.00B", while 1536
            // becomes "1.50KB".
            if (size > GB)
            {
                size /= GB;
                suffix = "GB";
            }
            else if (size > MB)
            {
                size /= MB;
                suffix = "MB";
            }
            else if (size > KB)
            {
                size /= KB;
                suffix = "KB";
            }
            else
            {
                suffix = "B";
            }
            // Digits after "fs" set the decimal places, so "fs1" gives "1.5KB" and a bare "fs"
            // gives two places.
            a = format.Substring(2);
            if (string.IsNullOrEmpty(a))
                a = "2";
            // Formats with the current culture, not formatProvider.
            return string.Format("{0:N" + a + "}{1}", size, suffix);
        }
        private static string DefaultFormat(string format, object arg, IFormatProvider formatProvider)
        {
            var fmt = arg as IFormattable;
            if (fmt != null)
                return fmt.ToString(format, formatProvider);
            return arg.ToString();
        }
    }
    public class Filter
    {
        private System.Text.RegularExpressions.Regex re;
        private string expr;
        private FilterType type;
        public string Expr
        {
            get { return expr; }
            // Expr is assigned before the regex is built, so a null or invalid pattern throws
            // after expr has already changed.
            set
            {
                expr = value;
                re = new System.Text.RegularExpressions.Regex(value, System.Text.RegularExpressions.RegexOptions.Compiled);
            }
        }
        public FilterType Type { get { return type; } set { type = value; } }
        /// <summary>
        /// Expr must be set first, or re is still null.
        /// </summary>
        public bool IsMatch(string input) => re.IsMatch(input);
        /// <summary>
        /// The type is never read from or written to XML; every loaded filter is a Regex filter.
        /// </summary>
        public static Filter ReadXml(XElement xNode) => new Filter { Expr = xNode.Value, Type = FilterType.Regex };
        public XElement WriteXml() => new XElement("regex", Expr);
    }
    public class FingerPrint
    {
        private static string Cache;
        public static string Value()
        {
            if (string.IsNullOrEmpty(Cache))
            {
                // Only a null stored value triggers a fresh computation. With caching on, the
                // result is written back so later runs reuse it.
                if (SeoToolsSettings.Instance.CacheFingerPrint) Cache = SeoToolsSettings.Instance.CachedFingerPrint;
                if (Cache == null) Cache = _Value();
                if (SeoToolsSettings.Instance.CacheFingerPrint) SeoToolsSettings.Instance.CachedFingerPrint = Cache;
            }
            return Cache;
        }
        private static string _Value()
        {
            // The labels and newlines are part of the hashed text, so changing them changes every
            // fingerprint. Empty WMI values still contribute their labels.
            var hashString = string.Concat("CPU >> ", cpuId(), "\nBIOS >> ", biosId(), "\nBASE >> ", baseId());

            var md5 = new System.Security.Cryptography.MD5CryptoServiceProvider();
            var bytes = md5.ComputeHash((new System.Text.ASCIIEncoding()).GetBytes(hashString));

            string r = System.String.Empty;
            for (int i = 0; i < bytes.Length; ++i)
            {
                // Each byte becomes two uppercase hex digits, high nibble first; 0xAF gives "AF".
                int low = bytes[i] & 0x0F;
                int high = (bytes[i] >> 4) & 0x0F;
                r += high > 9 ? ((char)(high + 0x41 - 10)).ToString() : high.ToString();
                r += low > 9 ? ((char)(low + 0x41 - 10)).ToString() : low.ToString();
                // A dash follows every second byte except the last, so 16 MD5 bytes give eight
                // four-digit groups.
                if (i + 1 != bytes.Length && (i + 1) % 2 == 0) r += "-";
            }
            return r; 
        }

        /// <summary>
        /// Returns the attribute of the first instance whose value converts to text. A null value
        /// throws on ToString, is swallowed, and the next instance is tried. Returns empty when
        /// none succeed.
        /// </summary>
        private static string idFromAttr(string WmiClass, string WmiAttribute)
        {
            string rs = System.String.Empty;
            var mc = new System.Management.ManagementClass(WmiClass);
            var moc = mc.GetInstances();
            foreach (System.Management.ManagementObject p in moc)
            {
                if (rs == System.String.Empty)
                {
                    try
                    {
                        rs = p[WmiAttribute].ToString();
                        break;
                    }
                    catch { }
                }
            }
            return rs;
        }

        // CPU
        private static string cpuId()
        {
            string s = idFromAttr("Win32_Processor", "UniqueID");
            if (s == System.String.Empty) 
            {
                s = idFromAttr("Win32_Processor", "UniqueID");
                if (s == System.String.Empty)
                {
                    // Manufacturer is used only when Name is empty, and ProcessorId is appended
                    // either way.
                    s = idFromAttr("Win32_Processor", "Name");
                    if (s == System.String.Empty) s = idFromAttr("Win32_Processor", "Manufacturer");
                    s += idFromAttr("Win32_Processor", "ProcessorId");
                }
            }
            return s;
        }
        // BIOS Identifier
        private static string biosId()
        {
            // Values are joined with no separator.
            return idFromAttr("Win32_BIOS", "Manufacturer")
                + idFromAttr("Win32_BIOS", "SMBIOSBIOSVersion")
                + idFromAttr("Win32_BIOS", "IdentificationCode")
                + idFromAttr("Win32_BIOS", "SerialNumber")
                + idFromAttr("Win32_BIOS", "ReleaseDate")
                + idFromAttr("Win32_BIOS", "Version");
        }
        // Motherboard ID
        private static string baseId()
        {
            return idFromAttr("Win32_BaseBoard"
                , "Model") 
                + idFromAttr("Win32_BaseBoard"
                    , "Manufacturer")
                + idFromAttr("Win32_BaseBoard"
                    , "Name")
                + idFromAttr("Win32_BaseBoard"
                    , "SerialNumber");
        }
    }

    public class FindOnPageRegexes
    {
        private string expr;
        private int group;
        public string Expr
        {
            get { return expr; }
            set { expr = value; }
        }
        public int Group
        {
            get { return group; }
            set { group = value; }
        }
        public FindOnPageRegexes(string name)
        {
            // Names match case-insensitively. Unknown names give an empty Expr and Group 0.
            var regex = name.ToLower();
            if (regex == "title")
            {
                Expr = @"<title[^\>]*>([^\<]*)</title>";
                Group = 1;
            }
            else if (regex == "meta title")
            {
                Expr = @"<meta\s+name=""title""\s+content=""([^\""]*)"" />";
                Group = 1;
            }
            else if (regex == "meta description")
            {
                Expr = @"<meta\s+name=""description""\s+content=""([^\""]*)"" />";
                Group = 1;
            }
            else if (regex == "meta keywords")
            {
                Expr = @"<meta\s+name=""keywords""\s+content=""([^\""]*)"" />";
                Group = 1;
            }
            else if (regex == "canonical")
            {
                Expr = @"<link rel=""canonical"" href=""([^\<\""]*)"" />";
                Group = 1;
            }
            else if (regex == "next")
            {
                Expr = @"<link rel=""next"" href=""([^\<\""]*)"" />";
                Group = 1;
            }
            else
            {
                Expr = "";
                Group = 0;
            }
        }
    }
    public class HashCounter<T> : Dictionary<T, long>
    {
        public void Add(T key)
        {
            // A key's first Add sets its count to 1.
            if (ContainsKey(key)) this[key]++;
            else this[key] = 1;
        }
        /// <summary>
        /// Each entry prints as "(count) key", for example "(3) foo".
        /// </summary>
        public override string ToString() => string.Join(", ", this.Select(a => "(" + a.Value + ") " + a.Key).ToArray());
    }
}
