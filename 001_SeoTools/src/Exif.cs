using System.Drawing;
using SeoTools.Utils;

namespace SeoTools
{
    /// <summary>
    /// Describes the exposure mode of the camera. Corresponds to EXIF tag 0xA402.
    /// </summary>
    public enum ExifExposureMode : ushort
    {
        /// <summary>
        /// Automatic exposure.
        /// </summary>
        Auto = 0,

        /// <summary>
        /// Manual exposure.
        /// </summary>
        Manual = 1,


        /// <summary>
        /// Automatic bracket exposure.
        /// </summary>
        AutoBracket = 2
    }

    /// <summary>
    /// Describes white balance mode of the camera. Corresponds to EXIF tag 0xA403.
    /// </summary>
    public enum ExifWhiteBalance : ushort
    {
        /// <summary>
        /// Automatic white balance.
        /// </summary>
        Auto = 0,

        /// <summary>
        /// Manual white balance.
        /// </summary>
        Manual = 1
    }

    /// <summary>
    /// Describes sharpness mode of the camera. Corresponds to EXIF tag 0xA40A.
    /// </summary>
    public enum ExifSharpness : ushort
    {
        /// <summary>
        /// Normal sharpness.
        /// </summary>
        Normal = 0,

        /// <summary>
        /// Soft blur.
        /// </summary>
        Soft = 1,

        /// <summary>
        /// Hard focus.
        /// </summary>
        Hard = 2
    }

    /// <summary>
    /// Describes contrast mode of the camera. Corresponds to EXIF tag 0xA408.
    /// </summary>
    public enum ExifContrast : ushort
    {
        /// <summary>
        /// Normal contrast
        /// </summary>
        Normal = 0,

        /// <summary>
        /// Low contrast.
        /// </summary>
        Low = 1,

        /// <summary>
        /// High contrast.
        /// </summary>
        High = 2
    }

    /// <summary>
    /// Describes saturation mode of the camera. Corresponds to EXIF tag 0xA409.
    /// </summary>
    public enum ExifSaturation : ushort
    {
        /// <summary>
        /// Normal saturation.
        /// </summary>
        Normal = 0,

        /// <summary>
        /// Low (desaturated).
        /// </summary>
        Low = 1,

        /// <summary>
        /// High.
        /// </summary>
        High = 2
    }


    /// <summary>
    /// Defines the color space to which the image pixel value belongs.
    /// Corresponds to EXIF tag 0xA001.
    /// </summary>
    public enum ExifColorSpace : ushort
    {
        /// <summary>
        /// Standard Red-Green-Blue images.
        /// </summary>
        sRGB = 1,

        /// <summary>
        /// Images belong to non-standard color space defined by the computer.
        /// </summary>
        Uncalibrated = 0xFFFF,

        /// <summary>
        /// Adobe wide RGB color space.
        /// </summary>
        AdobeRGB = 0x2,

        /// <summary>
        /// Apple ProPhoto RGB space.
        /// </summary>
        WideGamutRGB = 0xFFFD,

        /// <summary>
        /// Image uses ICC profile.
        /// </summary>
        ICCProfile = 0xFFFE
    }

    /// <summary>
    /// Describes the compression type of the image.
    /// Corresponds to EXIF tag 0x0103.
    /// </summary>
    public enum ExifCompression : ushort
    {
        /// <summary>
        /// Values are the raw numeric codes of tag 0x0103, held as ushort; a code not listed here
        /// still casts, and ToString then gives the bare number.
        /// </summary>
        Uncompressed = 1,
        CCITT1D = 2,
        T4Group3Fax = 3,
        T6Group4Fax = 4,
        LZW = 5,
        JpegOldStyle = 6,
        /// <summary>
        /// Jpeg (7) and JPEG (99) differ only in case, so case-insensitive name matching cannot
        /// tell them apart.
        /// </summary>
        Jpeg = 7,
        AdobeDeflate = 8,
        JBIGBW = 9,
        JBIGColor = 10,
        JPEG = 99,
        Kodak262 = 262,
        Next = 32766,
        SonyARWCompressed = 32767,
        PackedRAW = 32769,
        SamsungSRWCompressed = 32770,
        CCIRLEW = 32771,
        SamsungSRWCompressed2 = 32772,
        PackBits = 32773,
        Thunderscan = 32809,
        KodakKDCCompressed = 32867,
        IT8CTPAD = 32895,
        IT8LW = 32896,
        IT8MP = 32897,
        IT8BL = 32898,
        PixarFilm = 32908,
        PixarLog = 32909,
        Deflate = 32946,
        DCS = 32947,
        JBIG = 34661,
        SGILog = 34676,
        SGILog24 = 34677,
        JPEG2000 = 34712,
        NikonNEFCompressed = 34713,
        JBIG2TIFFFX = 34715,
        MDIBinaryLevel = 34718,
        MDIProgressiveTransform = 34719,
        MDIVector = 34720,
        LossyJPEG = 34892,
        KodakDCRCompressed = 65000,
        /// <summary>
        /// 65535 is the largest ushort, so no code above it can be added to this enum.
        /// </summary>
        PentaxPEFCompressed = 65535
    }
}
