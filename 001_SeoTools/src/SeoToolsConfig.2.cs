using ExcelDna.Integration;
using SeoTools.Store;
using System;

namespace SeoTools
{
    internal static class SeoToolsConfig
    {
        /// <summary>
        /// Not readonly, and its elements are mutable. Replacing or editing it affects every
        /// reader.
        /// </summary>
        internal static ThirdPartySoftware[] ThirdPartySoftwareList;

        internal static readonly string SecondaryUrl;

        internal static readonly string HomeLabel;

        internal static readonly string PrimaryUrl;

        internal static readonly string FooterLabel;

        internal static readonly string ModeKey;

        internal static readonly string ModeValue;

        internal static readonly string CacheKey;

        internal static readonly string LoaderKey;

        internal static readonly string ExportLabel;

        internal static readonly string ExportKey;

        internal static readonly string ExportFormat;

        internal static readonly string PreviewLabel;

        internal static readonly string FallbackUrl;

        internal static readonly string TertiaryUrl;

        internal static readonly string ReportKey;

        internal static readonly int DEFAULT_CTP_WIDTH;

        internal static readonly string TimeoutLabel;

        /// <summary>
        /// The fields from here on are not readonly. They can be reassigned at run time, and every
        /// caller sees the change.
        /// </summary>
        internal static object ErrorNullValue;

        internal static object ERROR_EXCEPTION;

        internal static object ERROR_ARGUMENT;

        internal static object EmptyTextA;

        internal static object EmptyTextB;

        internal static object EmptyErrorValue;

        internal static object RETURN_IF_ASYNC;

        internal static int MaxConcurrency;

        internal static string BaseUrl;

        internal static string ConfigPath;

        internal static string ScriptPath;

        internal static string GuidLabel;

        internal static Guid ConfigGuid;

        internal static StoreFeature PrimaryFeature;

        internal static StoreFeature FallbackFeature;

        internal static StoreFeature TertiaryFeature;

        internal static StoreFeature DefaultFeature;

        internal static StoreFeature HomeFeature;

        internal static StoreFeature SecondaryFeature;

        internal static string StylePath;

        internal static string APPLICATION_LONG_NAME;

        internal static string[] ExcludedPaths;

        /// <summary>
        /// Plain name and location holder with no checks. Null or empty values are stored as given.
        /// </summary>
        internal class ThirdPartySoftware
        {
            private string name;

            private string location;

            public string Name
            {
                get
                {
                    return this.name;
                }
                set
                {
                    this.name = value;
                }
            }

            public string Location
            {
                get
                {
                    return this.location;
                }
                set
                {
                    this.location = value;
                }
            }
        }

        /// <summary>
        /// Computed on every read, so reassigning the mutable BaseUrl moves the image, script and
        /// style roots at once.
        /// </summary>
        internal static string RootUrl
        {
            get
            {
                return SeoToolsConfig.BaseUrl;
            }
        }

        internal static string ImageRootUrl
        {
            get
            {
                return SeoToolsConfig.Concat(SeoToolsConfig.RootUrl, Module1.adc<string>(1575507925u));
            }
        }

        internal static string ScriptRootUrl
        {
            get
            {
                return SeoToolsConfig.Concat(SeoToolsConfig.RootUrl, Module1.adc<string>(815072792u));
            }
        }

        internal static string StyleRootUrl
        {
            get
            {
                return SeoToolsConfig.Concat(SeoToolsConfig.RootUrl, Module1.adg<string>(2317669331u));
            }
        }

        /// <summary>
        /// Runs once, before first use of any member. Order matters: later lines read fields set
        /// earlier. If it throws, such as at the Guid parse, every later access to this class
        /// throws TypeInitializationException.
        /// </summary>
        static SeoToolsConfig()
        {
            SeoToolsConfig.ThirdPartySoftwareList = new ThirdPartySoftware[]
            {
                new ThirdPartySoftware
                {
                    Name = Module1.adf<string>(4203984150u),
                    Location = Module1.adg<string>(2021786957u)
                },
                new ThirdPartySoftware
                {
                    Name = Module1.adf<string>(3490736065u),
                    Location = Module1.adf<string>(2095197467u)
                },
                new ThirdPartySoftware
                {
                    Name = Module1.adh<string>(2100966744u),
                    Location = Module1.ade<string>(575265244u)
                },
                new ThirdPartySoftware
                {
                    Name = Module1.adg<string>(3008061537u),
                    Location = Module1.adg<string>(3156002724u)
                },
                new ThirdPartySoftware
                {
                    Name = Module1.adg<string>(3900381532u),
                    Location = Module1.ade<string>(742108194u)
                },
                new ThirdPartySoftware
                {
                    Name = Module1.adf<string>(2607221334u),
                    Location = Module1.adc<string>(2126896762u)
                },
                new ThirdPartySoftware
                {
                    Name = Module1.adh<string>(973026634u),
                    Location = Module1.ade<string>(4201316505u)
                },
                new ThirdPartySoftware
                {
                    Name = Module1.ade<string>(3816960026u),
                    Location = Module1.adc<string>(3709794803u)
                },
                new ThirdPartySoftware
                {
                    Name = Module1.adg<string>(596361689u),
                    Location = Module1.ade<string>(1911553079u)
                },
                new ThirdPartySoftware
                {
                    Name = Module1.ade<string>(374127163u),
                    Location = Module1.ade<string>(908951144u)
                },
                new ThirdPartySoftware
                {
                    Name = Module1.adf<string>(4095632648u),
                    Location = Module1.adf<string>(3656251092u)
                },
                new ThirdPartySoftware
                {
                    Name = Module1.adc<string>(916165371u),
                    Location = Module1.adc<string>(3895878128u)
                },
                new ThirdPartySoftware
                {
                    Name = Module1.adh<string>(2317759888u),
                    Location = Module1.adf<string>(3470505660u)
                },
                new ThirdPartySoftware
                {
                    Name = Module1.adf<string>(2969208960u),
                    Location = Module1.adh<string>(2866872924u)
                },
                new ThirdPartySoftware
                {
                    Name = Module1.adc<string>(1735197710u),
                    Location = Module1.ade<string>(3933132397u)
                },
                new ThirdPartySoftware
                {
                    Name = Module1.ade<string>(3164419439u),
                    Location = Module1.adc<string>(3748859607u)
                }
            };
            SeoToolsConfig.SecondaryUrl = Module1.adh<string>(1057771309u);
            SeoToolsConfig.HomeLabel = Module1.ade<string>(2946905910u);
            SeoToolsConfig.PrimaryUrl = Module1.adg<string>(2205023254u);
            SeoToolsConfig.FooterLabel = Module1.ade<string>(4167021374u);
            SeoToolsConfig.ModeKey = Module1.adf<string>(679428464u);
            SeoToolsConfig.ModeValue = Module1.adc<string>(543998721u);
            SeoToolsConfig.CacheKey = Module1.adg<string>(3541166810u);
            SeoToolsConfig.LoaderKey = Module1.adc<string>(334952425u);
            SeoToolsConfig.ExportLabel = Module1.adc<string>(3663868861u);
            SeoToolsConfig.ExportKey = Module1.ade<string>(1977054871u);
            SeoToolsConfig.ExportFormat = Module1.adf<string>(1935657988u);
            SeoToolsConfig.PreviewLabel = Module1.ade<string>(1509276917u);
            SeoToolsConfig.FallbackUrl = Module1.adh<string>(1258042732u);
            SeoToolsConfig.TertiaryUrl = Module1.ade<string>(3898837266u);
            SeoToolsConfig.ReportKey = Module1.ade<string>(2762143277u);
            // The task pane's width in pixels, before ScaleForDpi.
            SeoToolsConfig.DEFAULT_CTP_WIDTH = 300;
            SeoToolsConfig.TimeoutLabel = Module1.adg<string>(1174107818u);
            // Same #NULL! error as EmptyErrorValue.
            SeoToolsConfig.ErrorNullValue = ExcelError.ExcelErrorNull;
            // This field and the next hold the same #VALUE! error. Callers may tell them apart
            // only by field, not by value.
            SeoToolsConfig.ERROR_EXCEPTION = ExcelError.ExcelErrorValue;
            SeoToolsConfig.ERROR_ARGUMENT = ExcelError.ExcelErrorValue;
            // Returns blank text to the cell instead of an error.
            SeoToolsConfig.EmptyTextA = string.Empty;
            SeoToolsConfig.EmptyTextB = string.Empty;
            SeoToolsConfig.EmptyErrorValue = ExcelError.ExcelErrorNull;
            // Excel-DNA convention: this is returned while an async result is pending, so the cell
            // shows #GETTING_DATA until the value arrives.
            SeoToolsConfig.RETURN_IF_ASYNC = ExcelError.ExcelErrorGettingData;
            SeoToolsConfig.MaxConcurrency = 6;
            // Must stay above the feature setup. PrimaryFeature reads ImageRootUrl, which reads
            // BaseUrl. Set later, BaseUrl would still be null here, and the feature URL would be
            // the bare suffix.
            SeoToolsConfig.BaseUrl = Module1.adc<string>(1487086610u);
            SeoToolsConfig.ConfigPath = Module1.adh<string>(1309743965u);
            SeoToolsConfig.ScriptPath = Module1.adf<string>(1980870417u);
            SeoToolsConfig.GuidLabel = Module1.adf<string>(53077547u);
            // new Guid throws FormatException on a string that does not parse as a GUID.
            SeoToolsConfig.ConfigGuid = new Guid(Module1.adh<string>(1471506472u));
            // Only this feature takes its URL from a root built on BaseUrl. The string is computed
            // once here, so a later change to BaseUrl does not reach it.
            SeoToolsConfig.PrimaryFeature = new StoreFeature
            {
                Title = Module1.adc<string>(3826989215u),
                Url = SeoToolsConfig.ImageRootUrl
            };
            SeoToolsConfig.FallbackFeature = new StoreFeature
            {
                Title = Module1.ade<string>(4082055664u),
                Url = SeoToolsConfig.FallbackUrl
            };
            SeoToolsConfig.TertiaryFeature = new StoreFeature
            {
                Title = Module1.adh<string>(1922682516u),
                Url = SeoToolsConfig.TertiaryUrl
            };
            // DefaultFeature and HomeFeature share PrimaryUrl and differ only by title.
            SeoToolsConfig.DefaultFeature = new StoreFeature
            {
                Title = Module1.ade<string>(817808494u),
                Url = SeoToolsConfig.PrimaryUrl
            };
            SeoToolsConfig.HomeFeature = new StoreFeature
            {
                Title = Module1.adh<string>(3135367301u),
                Url = SeoToolsConfig.PrimaryUrl
            };
            SeoToolsConfig.SecondaryFeature = new StoreFeature
            {
                Title = Module1.adh<string>(2471795552u),
                Url = SeoToolsConfig.SecondaryUrl
            };
            SeoToolsConfig.StylePath = Module1.adh<string>(996081864u);
            SeoToolsConfig.APPLICATION_LONG_NAME = Module1.adc<string>(3244447724u);
            SeoToolsConfig.ExcludedPaths = new string[]
            {
                Module1.adh<string>(3633847139u)
            };
        }

        /// <summary>
        /// The first match wins. Comparison is ordinal and case-sensitive, so a key differing only
        /// in case gets SecondaryFeature, like any other unmatched key.
        /// </summary>
        public static StoreFeature SelectFeature(string key)
        {
            if (SeoToolsConfig.IsSame(key, Module1.adf<string>(598506844u)))
            {
                return SeoToolsConfig.DefaultFeature;
            }
            if (SeoToolsConfig.IsSame(key, Module1.adg<string>(2514924247u)))
            {
                return SeoToolsConfig.HomeFeature;
            }
            return SeoToolsConfig.SecondaryFeature;
        }

        /// <summary>
        /// No separator is inserted. A null operand counts as empty: Concat(null, "x") gives "x"
        /// and Concat(null, null) gives "".
        /// </summary>
        internal static string Concat(string value, string suffix)
        {
            return value + suffix;
        }

        /// <summary>
        /// String == is an ordinal, case-sensitive comparison. Two nulls are equal, and null never
        /// equals a non-null string.
        /// </summary>
        internal static bool IsSame(string left, string right)
        {
            return left == right;
        }
    }
}
