/*
 * Unpacks the EXIF Flash bit field into named flags, or builds the same flags directly from
 * arguments.
 */
namespace SeoTools
{
  public struct ExifFlash
  {
    public bool Fired { get; private set; }

    public bool StrobeDetectionFunction { get; private set; }

    public bool StrobeReturnLightDetected { get; private set; }

    public bool CompulsoryFlash { get; private set; }

    public bool FlashSuppression { get; private set; }

    public bool AutoMode { get; private set; }

    public bool NoFlashFunction { get; private set; }

    public bool RedEyeReduction { get; private set; }

    /// <summary>
    /// Bits 0, 1, 2, 5 and 6 each map to a single flag. Bits 3 and 4 form a two-bit mode: 01 means
    /// compulsory flash, 10 means suppression and 11 means auto, so at most one of those three
    /// flags is true. For 25 (binary 11001), Fired and AutoMode are true and all the others are
    /// false.
    /// </summary>
    public ExifFlash(ushort exifFlash)
    {
      this.Fired = ((int) exifFlash & 1) > 0;
      this.StrobeDetectionFunction = ((int) exifFlash & 2) > 0;
      this.StrobeReturnLightDetected = ((int) exifFlash & 4) > 0;
      // Because & binds tighter than ^, this tests whether (value & 24) equals 24.
      this.AutoMode = ((int) exifFlash & 24 ^ 24) == 0;
      this.CompulsoryFlash = ((int) exifFlash & 24 ^ 8) == 0;
      this.FlashSuppression = ((int) exifFlash & 24 ^ 16) == 0;
      this.NoFlashFunction = ((int) exifFlash & 32) > 0;
      this.RedEyeReduction = ((int) exifFlash & 64) > 0;
    }

    /// <summary>
    /// Every flag defaults to false, which matches what a raw value of 0 decodes to.
    /// </summary>
    public ExifFlash(bool fired = false, bool strobeDetectionFunction = false, bool strobeReturnLightDetected = false, bool compulsoryFlash = false, bool flashSuppression = false, bool autoMode = false, bool noFlashFunction = false, bool redEyeReduction = false)
    {
      this.Fired = fired;
      this.StrobeDetectionFunction = strobeDetectionFunction;
      this.StrobeReturnLightDetected = strobeReturnLightDetected;
      this.CompulsoryFlash = compulsoryFlash;
      this.FlashSuppression = flashSuppression;
      this.AutoMode = autoMode;
      this.NoFlashFunction = noFlashFunction;
      this.RedEyeReduction = redEyeReduction;
    }
  }
}
