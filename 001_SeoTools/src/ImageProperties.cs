/*
 * Downloads an image from a file or web address and fills one ImageProperties object in three
 * steps. LoadImage fetches the bytes and sets FileName and FileType. LoadPropertiesFromBitmap
 * decodes those bytes with System.Drawing for size and dimensions. LoadPropertiesFromExif then
 * reads camera tags with ExifLib, but only when the image looks like a JPEG. All three steps share
 * the same byte array and result object, and the order matters because the JPEG test needs the
 * type and name taken from the download. Data that can't be decoded surfaces as
 * InvalidDataException, and any property that isn't found stays null.
 */
using ExifLib;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace SeoTools
{
  public class ImageProperties
  {
    /// <summary>
    /// Overload that can't be cancelled; it passes CancellationToken.None to the full version.
    /// </summary>
    public static Task<ImageProperties> Get(string url)
    {
      return Get(url, CancellationToken.None);
    }

    /// <summary>
    /// Throws ArgumentNullException for null and ArgumentException for a string Uri can't parse,
    /// which includes a relative path. Cancellation is checked only between steps, because decoding
    /// a bitmap or reading EXIF can't be interrupted once started.
    /// </summary>
    public static async Task<ImageProperties> Get(string url, CancellationToken ct)
    {
      if (url == null)
      {
        throw new ArgumentNullException("url");
      }
      Uri uri;
      byte[] imageData;
      try
      {
        uri = new Uri(url);
      }
      catch (UriFormatException ex)
      {
        throw new ArgumentException("Invalid URL.", "url", ex);
      }
      ImageProperties imageProperties = new ImageProperties();
      imageData = await ImageProperties.LoadImage(uri, imageProperties, ct);
      ct.ThrowIfCancellationRequested();
      ImageProperties.LoadPropertiesFromBitmap(imageData, imageProperties);
      // EXIF is read when the header or extension gave jpeg, or when the name ends in .jpg or
      // .jpeg. For example, a file served as image/png but named photo.jpg still gets the EXIF
      // pass, which just returns if no EXIF block is present.
      if (imageProperties.FileType == "jpeg" || imageProperties.FileName != null && (imageProperties.FileName.EndsWith(".jpg", StringComparison.OrdinalIgnoreCase) || imageProperties.FileName.EndsWith(".jpeg", StringComparison.OrdinalIgnoreCase)))
      {
        ct.ThrowIfCancellationRequested();
        ImageProperties.LoadPropertiesFromExif(imageData, imageProperties);
      }
      ct.ThrowIfCancellationRequested();
      return imageProperties;
    }

    public int? Width { get; set; }

    public int? Height { get; set; }

    public long? FileSize { get; set; }

    public string FileType { get; set; }

    public string FileName { get; set; }

    public string Title { get; set; }

    public double? Resolution { get; set; }

    public DateTime? Created { get; set; }

    public DateTime? Modified { get; set; }

    public double? Longitude { get; set; }

    public double? Latitude { get; set; }

    public ushort? Orientation { get; set; }

    public string EquipmentManufacturer { get; set; }

    public string EquipmentModel { get; set; }

    public double? ExifExposureTime { get; set; }

    public string LuminanceTable { get; set; }

    public string ChrominanceTable { get; set; }

    public string Compression { get; set; }

    public ushort? ISO { get; set; }

    public string ColorSpace { get; set; }

    public string ExposureMode { get; set; }

    public double? DigitalZoomRatio { get; set; }

    public string WhiteBalance { get; set; }

    public string Contrast { get; set; }

    public string Saturation { get; set; }

    public string Sharpness { get; set; }

    public bool? ExifFlashFired { get; set; }

    public bool? ExifFlashStrobeDetectionFunction { get; set; }

    public bool? ExifFlashStrobeReturnLightDetected { get; set; }

    public bool? ExifFlashCompulsoryFlash { get; set; }

    public bool? ExifFlashFlashSuppression { get; set; }

    public bool? ExifFlashAutoMode { get; set; }

    public bool? ExifFlashNoFlashFunction { get; set; }

    public bool? ExifFlashRedEyeReduction { get; set; }

    /// <summary>
    /// Response headers are read after the download has finished, when they are filled in. The
    /// using block disposes the client only after both name and type have been taken from it.
    /// </summary>
    private static async Task<byte[]> LoadImage(Uri uri, ImageProperties imageProperties, CancellationToken cancellationToken)
    {
      byte[] imageData;
      using (SeoTools.Utils.WebClientWithProxy webClient = new SeoTools.Utils.WebClientWithProxy())
      {
        imageData =  await webClient.DownloadDataTaskAsync(uri, cancellationToken);
        try
        {
          // For /img/cat.png this gives cat.png; a path that Path rejects leaves FileName null
          // instead of failing the whole request.
          imageProperties.FileName = Path.GetFileName(uri.AbsolutePath);
        }
        catch
        {
          imageProperties.FileName = null;
        }
        // Local files have no Content-Type header, so their type comes from the extension instead.
        if (uri.Scheme != "file")
        {
          string str = webClient.ResponseHeaders["Content-Type"];
          // For image/png this gives png; a bare image/ with nothing after it leaves FileType
          // null.
          if (str != null && str.StartsWith("image/") && str.Length > 6)
            imageProperties.FileType = str.Substring(6).Split(';')[0].Trim().ToLower();
        }
        else
        {
          // Lower-cased so that .JPG becomes jpg and then jpeg, matching the header form that Get
          // tests for.
          string mime = Path.GetExtension(uri.AbsolutePath).ToLower();
          if (mime.StartsWith("."))
            mime = mime.Substring(1);
          if (mime == "jpg")
            mime = "jpeg";
          imageProperties.FileType = mime;
        }
      }
      // An empty body is rejected as an invalid image rather than handed to Bitmap.
      if (imageData == null || imageData.Length == 0)
        ImageProperties.ThrowInvalidImage(null);
      return imageData;
    }

    /// <summary>
    /// FileSize is the downloaded byte count, not a size reported by the server. Bitmap throws
    /// ArgumentException for data it can't decode, and that is rethrown as InvalidDataException
    /// with the original inside.
    /// </summary>
    private static void LoadPropertiesFromBitmap(byte[] imageData, ImageProperties imageProperties)
    {
      using (MemoryStream ms = new MemoryStream(imageData))
      {
        Bitmap bitmap = null;
        try
        {
          bitmap = new Bitmap((Stream) ms);
          imageProperties.FileSize = new long?(ms.Length);
          imageProperties.Width = new int?(bitmap.Width);
          imageProperties.Height = new int?(bitmap.Height);
        }
        catch (ArgumentException ex)
        {
          ImageProperties.ThrowInvalidImage((Exception) ex);
        }
        finally
        {
          bitmap?.Dispose();
        }
      }
    }

    /// <summary>
    /// A missing EXIF block is common in JPEGs, so it returns quietly and leaves every EXIF
    /// property null. Any other ExifLib failure means broken data and becomes InvalidDataException.
    /// ThrowInvalidImage always throws, so once past the catches, exifReader is set.
    /// </summary>
    private static void LoadPropertiesFromExif(byte[] imageData, ImageProperties imageProperties)
    {
      using (MemoryStream ms = new MemoryStream(imageData))
      {
        ExifReader exifReader = null;
        try
        {
          try
          {
            exifReader = new ExifReader((Stream) ms);
          }
          catch (ExifLibException ex) when ((ex.InnerException as ExifLibException)?.Message == "Could not find Exif data block" || (ex.InnerException as ExifLibException)?.Message == "Exif data not found")
          {
            return;
          }
          catch (ExifLibException ex)
          {
            ImageProperties.ThrowInvalidImage((Exception) ex);
          }
          imageProperties.Title = ImageProperties.GetExifTagRefType<string>(exifReader, ExifTags.DocumentName);
          imageProperties.Resolution = ImageProperties.GetExifTagValueType<double>(exifReader, ExifTags.XResolution);
          imageProperties.Created = ImageProperties.GetExifTagValueType<DateTime>(exifReader, ExifTags.DateTimeOriginal);
          imageProperties.Modified = ImageProperties.GetExifTagValueType<DateTime>(exifReader, ExifTags.DateTime);
          imageProperties.Longitude = ImageProperties.GetLongitude(exifReader);
          imageProperties.Latitude = ImageProperties.GetLatitude(exifReader);
          imageProperties.Orientation = ImageProperties.GetExifTagValueType<ushort>(exifReader, ExifTags.Orientation);
          imageProperties.EquipmentManufacturer = ImageProperties.GetExifTagRefType<string>(exifReader, ExifTags.Make);
          imageProperties.EquipmentModel = ImageProperties.GetExifTagRefType<string>(exifReader, ExifTags.Model);
          imageProperties.ExifExposureTime = ImageProperties.GetExifTagValueType<double>(exifReader, ExifTags.ExposureTime);
          imageProperties.LuminanceTable = ImageProperties.GetExifTagRefType<string>(exifReader, ExifTags.LuminanceTable);
          imageProperties.ChrominanceTable = ImageProperties.GetExifTagRefType<string>(exifReader, ExifTags.ChrominanceTable);
          // When the tag is absent, the nullable's ToString yields an empty string rather than
          // null. When the tag is present, it yields the enum member name, or the number if the
          // value isn't a defined member.
          imageProperties.Compression = ImageProperties.GetExifTagValueType<ExifCompression>(exifReader, ExifTags.Compression).ToString();
          imageProperties.ISO = ImageProperties.GetExifTagValueType<ushort>(exifReader, ExifTags.ISOSpeedRatings);
          imageProperties.ColorSpace = ImageProperties.GetExifTagValueType<ExifColorSpace>(exifReader, ExifTags.ColorSpace).ToString();
          imageProperties.ExposureMode = ImageProperties.GetExifTagValueType<ExifExposureMode>(exifReader, ExifTags.ExposureMode).ToString();
          imageProperties.DigitalZoomRatio = ImageProperties.GetExifTagValueType<double>(exifReader, ExifTags.DigitalZoomRatio);
          imageProperties.WhiteBalance = ImageProperties.GetExifTagValueType<ExifWhiteBalance>(exifReader, ExifTags.WhiteBalance).ToString();
          imageProperties.Contrast = ImageProperties.GetExifTagValueType<ExifContrast>(exifReader, ExifTags.Contrast).ToString();
          imageProperties.Saturation = ImageProperties.GetExifTagValueType<ExifSaturation>(exifReader, ExifTags.Saturation).ToString();
          imageProperties.Sharpness = ImageProperties.GetExifTagValueType<ExifSharpness>(exifReader, ExifTags.Sharpness).ToString();
          // Flash flags are set only when the Flash tag exists, so for images without it each flag
          // stays null rather than false.
          ExifFlash? flash = ImageProperties.GetFlash(exifReader);
          if (flash.HasValue)
          {
            imageProperties.ExifFlashFired = new bool?(flash.Value.Fired);
            imageProperties.ExifFlashStrobeDetectionFunction = new bool?(flash.Value.StrobeDetectionFunction);
            imageProperties.ExifFlashStrobeReturnLightDetected = new bool?(flash.Value.StrobeReturnLightDetected);
            imageProperties.ExifFlashCompulsoryFlash = new bool?(flash.Value.CompulsoryFlash);
            imageProperties.ExifFlashFlashSuppression = new bool?(flash.Value.FlashSuppression);
            imageProperties.ExifFlashAutoMode = new bool?(flash.Value.AutoMode);
            imageProperties.ExifFlashNoFlashFunction = new bool?(flash.Value.NoFlashFunction);
            imageProperties.ExifFlashRedEyeReduction = new bool?(flash.Value.RedEyeReduction);
          }
        }
        finally
        {
          exifReader?.Dispose();
        }
      }
    }

    /// <summary>
    /// Always throws and never returns to its caller.
    /// </summary>
    private static void ThrowInvalidImage(Exception innerException = null)
    {
      throw new InvalidDataException("Downloaded data is not a valid image file.", innerException);
    }

    /// <summary>
    /// Turns ExifReader's bool-plus-out pattern into a nullable, so a tag that GetTagValue reports
    /// as not found becomes null.
    /// </summary>
    private static T? GetExifTagValueType<T>(ExifReader reader, ExifTags tag) where T : struct
    {
      T obj;
      if (!reader.GetTagValue<T>(tag, out obj))
        return new T?();
      return new T?(obj);
    }

    /// <summary>
    /// Reference-type counterpart: a tag that isn't found gives null.
    /// </summary>
    private static T GetExifTagRefType<T>(ExifReader reader, ExifTags tag) where T : class
    {
      T obj;
      if (!reader.GetTagValue<T>(tag, out obj))
        return default (T);
      return obj;
    }

    /// <summary>
    /// Combines degrees, minutes and seconds into decimal degrees. For example, [51, 30, 36] gives
    /// 51 + 30/60 + 36/3600 = 51.51. A null array gives null, and every nested nullable check
    /// depends only on that null test.
    /// </summary>
    private static double? DegreesArrayToDouble(IReadOnlyList<double> degrees)
    {
      double? nullable1 = degrees == null ? new double?() : new double?(degrees[0]);
      double? nullable2 = degrees == null ? new double?() : new double?(degrees[1] / 60.0);
      double? nullable3;
      if (!(nullable1.HasValue & nullable2.HasValue))
      {
        nullable3 = new double?();
      }
      else
      {
        double? nullable4 = nullable1;
        double? nullable5 = nullable2;
        nullable3 = nullable4.HasValue & nullable5.HasValue ? new double?(nullable4.GetValueOrDefault() + nullable5.GetValueOrDefault()) : new double?();
      }
      double? nullable6 = degrees == null ? new double?() : new double?(degrees[2] / 3600.0);
      double? nullable7;
      if (!(nullable3.HasValue & nullable6.HasValue))
      {
        nullable7 = new double?();
      }
      else
      {
        double? nullable4 = nullable3;
        double? nullable5 = nullable6;
        nullable7 = nullable4.HasValue & nullable5.HasValue ? new double?(nullable4.GetValueOrDefault() + nullable5.GetValueOrDefault()) : new double?();
      }
      return nullable7;
    }

    /// <summary>
    /// Needs both the coordinate and its reference letter; if either is missing the result is null.
    /// E keeps the sign and W negates it, so 0.5 with W gives -0.5. Any other letter throws
    /// InvalidCastException, which nothing here catches, so the whole Get call fails.
    /// </summary>
    private static double? GetLongitude(ExifReader exifReader)
    {
      double? nullable = ImageProperties.DegreesArrayToDouble(ImageProperties.GetExifTagRefType<double[]>(exifReader, ExifTags.GPSLongitude));
      string str = ImageProperties.GetExifTagRefType<string>(exifReader, ExifTags.GPSLongitudeRef);
      if (!nullable.HasValue || string.IsNullOrWhiteSpace(str))
        return new double?();
      if (string.Equals(str, "e", StringComparison.OrdinalIgnoreCase))
        return new double?(nullable.Value);
      if (string.Equals(str, "w", StringComparison.OrdinalIgnoreCase))
        return new double?(-nullable.Value);
      throw new InvalidCastException("Unknown string \"" + str + "\" in GPSLongitudeRef EXIF field.");
    }

    /// <summary>
    /// Same scheme as longitude, with N positive and S negative.
    /// </summary>
    private static double? GetLatitude(ExifReader exifReader)
    {
      double? nullable = ImageProperties.DegreesArrayToDouble(ImageProperties.GetExifTagRefType<double[]>(exifReader, ExifTags.GPSLatitude));
      string str = ImageProperties.GetExifTagRefType<string>(exifReader, ExifTags.GPSLatitudeRef);
      if (!nullable.HasValue || string.IsNullOrWhiteSpace(str))
        return new double?();
      if (string.Equals(str, "n", StringComparison.OrdinalIgnoreCase))
        return new double?(nullable.Value);
      if (string.Equals(str, "s", StringComparison.OrdinalIgnoreCase))
        return new double?(-nullable.Value);
      throw new InvalidCastException("Unknown string \"" + str + "\" in GPSLatitudeRef EXIF field.");
    }

    /// <summary>
    /// Decodes the raw Flash bit field through ExifFlash; an absent tag gives null.
    /// </summary>
    private static ExifFlash? GetFlash(ExifReader exifReader)
    {
      ushort? nullable = ImageProperties.GetExifTagValueType<ushort>(exifReader, ExifTags.Flash);
      if (!nullable.HasValue)
        return new ExifFlash?();
      return new ExifFlash?(new ExifFlash(nullable.Value));
    }
  }
}
