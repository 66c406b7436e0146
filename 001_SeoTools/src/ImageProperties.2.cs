using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using ExifLib;
using HtmlAgilityPack;
using SeoTools.Utils;

namespace SeoTools
{
    public partial class ImageProperties
    {
        private int? width;
        private int? height;
        private long? size;
        private string type;
        private string name;
        private string title;
        private double? resolution;
        private DateTime? created;
        private DateTime? modified;
        private double? longitude;
        private double? latitude;
        private ushort? orientation;
        private string device_manufacturer;
        private string device_model;
        private double? exposure_time;
        private string luminanceTable;
        private string chrominanceTable;
        private string compression;
        private ushort? isoSpeedRatings;
        private string colorSpace;
        private string exposureMode;
        private double? digitalZoomRatio;
        private string whiteBalance;
        private string contrast;
        private string saturation;
        private string sharpness;
        private bool? exif_flash;
        private bool? exif_flash_strobe_detection_function;
        private bool? exif_flash_strobe_return_light_detection;
        private bool? exif_flash_compulsory_flash;
        private bool? exif_flash_flash_suppression;
        private bool? exif_flash_auto_mode;
        private bool? exif_flash_no_flash_function;
        private bool? exif_flash_red_eye_reduction;

        /// <summary>
        /// Same as the overload below, but the call cannot be cancelled.
        /// </summary>
        public static Task<ImageProperties> Get(string url)
        {
            return Get(url, CancellationToken.None);
        }

        public static async Task<ImageProperties> Get(string url, CancellationToken ct)
        {
            // A null address is rejected before any download starts.
            if (url == null) throw new ArgumentNullException(Module1.adf<string>(1027161233u));
            Uri uri;
            try
            {
                uri = new Uri(url);
            }
            catch (UriFormatException ex)
            {
                // A malformed address becomes an ArgumentException that keeps the
                // UriFormatException as its inner exception.
                throw new ArgumentException(Module1.adc<string>(2296878254u), Module1.adf<string>(1027161233u), ex);
            }
            var img = new ImageProperties();
            {
                var fileBytes = await GetFileBytes(uri, img, ct);
                // Decoding is not given the token, so cancellation is checked after the download
                // and before each parsing step.
                ct.ThrowIfCancellationRequested();
                GetImageProperties(fileBytes, img);

                // EXIF is read when FileType matches the value that a mapped path extension is
                // normalised to, or when the file name ends with one of two suffixes. EndsWith
                // here is case-sensitive and culture-aware, so a suffix in other letter case fails
                // this name test.
                if (img.FileType == Module1.adf<string>(2489366594u)
                    || img.FileName != null && (img.FileName.EndsWith(Module1.adc<string>(3961336472u)) || img.FileName.EndsWith(Module1.adh<string>(2500441555u))))
                {
                    ct.ThrowIfCancellationRequested();
                    GetExifProperties(fileBytes, img);
                }
            }
            ct.ThrowIfCancellationRequested();
            return img;
        }
        private static async Task<byte[]> GetFileBytes(Uri uri, ImageProperties img, CancellationToken ct)
        {
            byte[] filedata;

            using (var wc = new WebClientWithProxy())
            {

                filedata = await wc.DownloadDataTaskAsync(uri, ct);
                try
                {
                    // Path.GetFileName throws on characters that are invalid in a path; FileName
                    // then stays null instead of failing the whole call.
                    img.FileName = Path.GetFileName(uri.AbsolutePath);
                }
                catch { img.FileName = null; }
                // For one scheme the type comes from the path extension. For every other scheme it
                // comes from a response header. The headers are read inside the using block,
                // before the client is disposed.
                if (uri.Scheme != Module1.ade<string>(2586034917u))
                {
                    var mime = wc.ResponseHeaders[Module1.adf<string>(3688432593u)];
                    if (mime != null)
                        if (mime.StartsWith(Module1.adc<string>(570392261u)))
                        {
                            // Only the text after the first six characters and before any ';' is
                            // kept, trimmed and lower-cased. A missing header, a header with another
                            // prefix, or one no longer than six characters leaves FileType null.
                            if (mime.Length > 6)
                                img.FileType = mime.Substring(6).Split(';')[0].Trim().ToLower();
                        }
                }
                else
                {
                    var extension = Path.GetExtension(uri.AbsolutePath).ToLower();
                    // A leading separator is dropped, and one extension is mapped to the same
                    // value that the EXIF check compares FileType against. An address with no
                    // extension yields an empty FileType.
                    if (extension.StartsWith(Module1.adg<string>(2759902143u)))
                        extension = extension.Substring(1);
                    if (extension == Module1.adc<string>(3550105018u))
                        extension = Module1.adf<string>(2489366594u);
                    img.FileType = extension;
                }
            }
            // An empty download is treated as unreadable image data, the same as a failed decode.
            if (filedata == null || filedata.Length == 0)
            {
                Throw();
            }

            return filedata;
        }

        private static void GetImageProperties(byte[] fileBytes, ImageProperties img)
        {
            using (var ms = new MemoryStream(fileBytes))
                try
                {
                    using (var bitmap = new Bitmap(ms))
                    {
                        img.Width = bitmap.Width;
                        img.Height = bitmap.Height;
                        // FileSize is the number of bytes actually downloaded, not a size reported
                        // by the server.
                        img.FileSize = ms.Length;
                    }
                }
                catch (ArgumentException ex)
                {
                    // Bitmap throws ArgumentException for data it cannot decode. It is rethrown as
                    // InvalidDataException with the original exception kept as the inner one.
                    Throw(ex);
                }
        }
        private static void Throw(Exception inner = null)
        {
            throw new InvalidDataException(Module1.ade<string>(3639307431u), inner);
        }


        /// <summary>
        /// Returns null when the tag is absent. Value types and reference types need separate
        /// helpers because T? is only allowed for structs.
        /// </summary>
        private static T? ReadExifStruct<T>(ExifReader reader, ExifTags tag)
        where T : struct
        {
            T value;
            if (!reader.GetTagValue(tag, out value))
                return null;
            return value;
        }

        private static T ReadExifClass<T>(ExifReader reader, ExifTags tag)
        where T : class
        {
            T value = null;
            if (!reader.GetTagValue(tag, out value))
                return null;
            return value;
        }

        /// <summary>
        /// Expects degrees, minutes and seconds in that order, and at least three entries when not
        /// null. For example, [12, 30, 36] gives 12 + 30/60 + 36/3600 = 12.51. A null array gives
        /// null.
        /// </summary>
        private static double? CalculateGPSValue(IReadOnlyList<double> coordinate)
        {
            return coordinate?[0] + coordinate?[1] / 60 +
                   coordinate?[2] / 3600;
        }

        private static double? GetLongitude(ExifReader reader)
        {
            var coordinate = CalculateGPSValue(
                ReadExifClass<double[]>(reader, ExifTags.GPSLongitude));
            var longitudeRef = ReadExifClass<string>(
                reader, ExifTags.GPSLongitudeRef);
            // A missing coordinate or a blank reference gives null. One reference value keeps the
            // sign and the other negates it. Any other reference throws InvalidCastException,
            // which is not caught here, so it reaches the caller.
            if (coordinate == null)
                return null;
            if (string.IsNullOrWhiteSpace(longitudeRef))
                return null;
            if (string.Equals(longitudeRef, Module1.adh<string>(495465956u), StringComparison.OrdinalIgnoreCase))
                return coordinate.Value;
            if (string.Equals(longitudeRef, Module1.adh<string>(2917506122u), StringComparison.OrdinalIgnoreCase))
                return -coordinate.Value;
            throw new System.InvalidCastException(Module1.adc<string>(1823619025u) + longitudeRef + Module1.adc<string>(1063183892u));
        }

        private static double? GetLatitude(ExifReader reader)
        {
            var coordinate = CalculateGPSValue(
                ReadExifClass<double[]>(reader, ExifTags.GPSLatitude));
            var latitudeRef = ReadExifClass<string>(
                reader, ExifTags.GPSLatitudeRef);
            // Same rules as GetLongitude: a missing value or blank reference gives null, and an
            // unknown reference throws.
            if (coordinate == null)
                return null;
            if (string.IsNullOrWhiteSpace(latitudeRef))
                return null;
            if (string.Equals(latitudeRef, Module1.adc<string>(1412387571u), StringComparison.OrdinalIgnoreCase))
                return coordinate.Value;
            if (string.Equals(latitudeRef, Module1.adh<string>(3241031136u), StringComparison.OrdinalIgnoreCase))
                return -coordinate.Value;
            throw new System.InvalidCastException(Module1.adf<string>(1745160937u) + latitudeRef + Module1.adc<string>(2522026383u));
        }

        private static ExifFlash? GetExifFlash(ExifReader reader)
        {
            // A missing Flash tag gives null rather than a value with every flag cleared.
            var value = ReadExifStruct<ushort>(reader, ExifTags.Flash);
            if (!value.HasValue)
                return null;
            return new ExifFlash(value.Value);
        }

        public int? Width
        {
            get => width;
            set => width = value;
        }

        public int? Height
        {
            get => height;
            set => height = value;
        }

        public long? FileSize
        {
            get => size;
            set => size = value;
        }

        public string FileType
        {
            get => type;
            set => type = value;
        }

        public string FileName
        {
            get => name;
            set => name = value;
        }

        public string Title
        {
            get => title;
            set => title = value;
        }

        public double? Resolution
        {
            get => resolution;
            set => resolution = value;
        }


        public DateTime? Created
        {
            get => created;
            set => created = value;
        }

        public DateTime? Modified
        {
            get => modified;
            set => modified = value;
        }

        public double? Longitude
        {
            get => longitude;
            set => longitude = value;
        }

        public double? Latitude
        {
            get => latitude;
            set => latitude = value;
        }

        public ushort? Orientation
        {
            get => orientation;
            set => orientation = value;
        }

        public string EquipmentManufacturer
        {
            get => device_manufacturer;
            set => device_manufacturer = value;
        }

        public string EquipmentModel
        {
            get => device_model;
            set => device_model = value;
        }

        public double? ExifExposureTime
        {
            get => exposure_time;
            set => exposure_time = value;
        }

        public string LuminanceTable
        {
            get => luminanceTable;
            set => luminanceTable = value;
        }

        public string ChrominanceTable
        {
            get => chrominanceTable;
            set => chrominanceTable = value;
        }

        public string Compression
        {
            get => compression;
            set => compression = value;
        }

        public ushort? ISO
        {
            get => isoSpeedRatings;
            set => isoSpeedRatings = value;
        }

        public string ColorSpace
        {
            get => colorSpace;
            set => colorSpace = value;
        }

        public string ExposureMode
        {
            get => exposureMode;
            set => exposureMode = value;
        }

        public double? DigitalZoomRatio
        {
            get => digitalZoomRatio;
            set => digitalZoomRatio = value;
        }

        public string WhiteBalance
        {
            get => whiteBalance;
            set => whiteBalance = value;
        }

        public string Contrast
        {
            get => contrast;
            set => contrast = value;
        }

        public string Saturation
        {
            get => saturation;
            set => saturation = value;
        }

        public string Sharpness
        {
            get => sharpness;
            set => sharpness = value;
        }

        public bool? ExifFlashFired
        {
            get => exif_flash;
            set => exif_flash = value;
        }

        public bool? ExifFlashStrobeDetectionFunction
        {
            get => exif_flash_strobe_detection_function;
            set => exif_flash_strobe_detection_function = value;
        }

        public bool? ExifFlashStrobeReturnLightDetected
        {
            get => exif_flash_strobe_return_light_detection;
            set => exif_flash_strobe_return_light_detection = value;
        }

        public bool? ExifFlashCompulsoryFlash
        {
            get => exif_flash_compulsory_flash;
            set => exif_flash_compulsory_flash = value;
        }

        public bool? ExifFlashFlashSuppression
        {
            get => exif_flash_flash_suppression;
            set => exif_flash_flash_suppression = value;
        }

        public bool? ExifFlashAutoMode
        {
            get => exif_flash_auto_mode;
            set => exif_flash_auto_mode = value;
        }

        public bool? ExifFlashNoFlashFunction
        {
            get => exif_flash_no_flash_function;
            set => exif_flash_no_flash_function = value;
        }

        public bool? ExifFlashRedEyeReduction
        {
            get => exif_flash_red_eye_reduction;
            set => exif_flash_red_eye_reduction = value;
        }
    }
}
