// Stand-in for ExifLib (not served), not the library itself: ExifReader reads the EXIF tags of a
// JPEG stream through MetadataExtractor and hands them out in ExifLib's form (rationals as
// double, rational triples as double[], EXIF dates as DateTime, short values as ushort or an
// enum over ushort, text without its trailing NULs). Only what ImageProperties calls.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using MetadataExtractor;
using MetadataExtractor.Formats.Exif;
using Directory = MetadataExtractor.Directory;

namespace ExifLib
{
    public class ExifLibException : Exception
    {
        public ExifLibException(string message) : base(message) { }
        public ExifLibException(string message, Exception innerException) : base(message, innerException) { }
    }

    /// <summary>
    /// The tags the callers read. GPS tags have their own numbering in EXIF; here they carry
    /// GpsOffset so that they differ from the main tags of the same number.
    /// </summary>
    public enum ExifTags
    {
        Compression = 0x0103,
        DocumentName = 0x010D,
        Make = 0x010F,
        Model = 0x0110,
        Orientation = 0x0112,
        XResolution = 0x011A,
        DateTime = 0x0132,
        LuminanceTable = 0x0507,
        ChrominanceTable = 0x0508,
        ExposureTime = 0x829A,
        ISOSpeedRatings = 0x8827,
        DateTimeOriginal = 0x9003,
        Flash = 0x9209,
        ColorSpace = 0xA001,
        ExposureMode = 0xA402,
        WhiteBalance = 0xA403,
        DigitalZoomRatio = 0xA404,
        Contrast = 0xA408,
        Saturation = 0xA409,
        Sharpness = 0xA40A,
        GPSLatitudeRef = ExifReader.GpsOffset + 1,
        GPSLatitude = ExifReader.GpsOffset + 2,
        GPSLongitudeRef = ExifReader.GpsOffset + 3,
        GPSLongitude = ExifReader.GpsOffset + 4,
    }

    public sealed class ExifReader : IDisposable
    {
        internal const int GpsOffset = 0x10000;

        private readonly List<Directory> _main;
        private readonly List<Directory> _gps;

        /// <summary>
        /// Reads the whole stream. A stream that holds no image format MetadataExtractor knows
        /// throws ExifLibException around the reader's error; an image without an EXIF block
        /// throws ExifLibException whose inner ExifLibException says "Could not find Exif data
        /// block", as ExifLib does.
        /// </summary>
        public ExifReader(Stream stream)
        {
            IReadOnlyList<Directory> directories;
            try
            {
                directories = ImageMetadataReader.ReadMetadata(stream);
            }
            catch (Exception ex) when (ex is ImageProcessingException || ex is IOException)
            {
                throw new ExifLibException("Unable to read the image data: " + ex.Message, ex);
            }
            _main = directories.Where(d => d is ExifIfd0Directory || d is ExifSubIfdDirectory || d is ExifThumbnailDirectory).ToList();
            _gps = directories.OfType<GpsDirectory>().Cast<Directory>().ToList();
            if (_main.Count == 0 && _gps.Count == 0)
                throw new ExifLibException("Unable to read Exif data", new ExifLibException("Could not find Exif data block"));
        }

        /// <summary>
        /// False when the tag is absent or its value cannot be given as T.
        /// </summary>
        public bool GetTagValue<T>(ExifTags tag, out T result)
        {
            result = default(T);
            var id = (int)tag;
            var directories = id >= GpsOffset ? _gps : _main;
            var directory = directories.FirstOrDefault(d => d.ContainsTag(id % GpsOffset));
            if (directory == null) return false;
            id %= GpsOffset;

            var type = typeof(T);
            object value;
            if (type == typeof(string))
                value = directory.GetString(id)?.TrimEnd('\0');
            else if (type == typeof(double))
                value = directory.TryGetRational(id, out var rational) ? rational.ToDouble() : (object)directory.GetDouble(id);
            else if (type == typeof(double[]))
                value = directory.GetRationalArray(id)?.Select(r => r.ToDouble()).ToArray();
            else if (type == typeof(DateTime))
            {
                if (!DateTime.TryParseExact(directory.GetString(id)?.TrimEnd('\0'), "yyyy:MM:dd HH:mm:ss", CultureInfo.InvariantCulture, DateTimeStyles.None, out var date))
                    return false;
                value = date;
            }
            else if (type == typeof(ushort) || type.IsEnum)
            {
                if (!directory.TryGetInt32(id, out var number)) return false;
                value = type.IsEnum ? Enum.ToObject(type, (ushort)number) : (object)(ushort)number;
            }
            else
                value = directory.GetObject(id);

            if (!(value is T typed)) return false;
            result = typed;
            return true;
        }

        public void Dispose()
        {
        }
    }
}
