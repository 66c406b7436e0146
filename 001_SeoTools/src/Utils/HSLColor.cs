using System.Drawing;

namespace SeoTools.Utils
{
	/// <summary>
	/// Stores hue, saturation and luminosity as fractions from 0 to 1. The public properties show
	/// them on a 0–240 scale.
	/// </summary>
	public class HSLColor
	{

		private double hue = 1;
		private double saturation = 1;
		private double luminosity = 1;

		private const double Scale = 240;

		/// <summary>
		/// Setters divide by 240 and clamp, so 300 becomes 1 and -10 becomes 0.
		/// </summary>
		public double Hue { get { return hue * 240; } set { hue = CheckRange(value / 240); } }
		public double Saturation { get { return saturation * 240; } set { saturation = CheckRange(value / 240); } }
		public double Luminosity { get { return luminosity * 240; } set { luminosity = CheckRange(value / 240); } }


		private double CheckRange(double value)
		{
			if (value < 0) return 0;
			if (value > 1) return 1;
			return value;
		}


		public override string ToString()
		{
			return string.Format(Module1.adg<string>(212788352u), Hue, Saturation, Luminosity);
		}



		public string ToRGBString()
		{
			Color color = (Color)this;
			return string.Format(Module1.ade<string>(3151454422u), color.R, color.G, color.B);
		}

		
		/// <summary>
		/// Ramp over one hue cycle. It rises over the first sixth, holds temp2 until one half,
		/// falls until two thirds, then stays at temp1.
		/// </summary>
		private static double GetColorComponent(double temp1, double temp2, double temp3)
		{
			temp3 = MoveIntoRange(temp3);
			if (temp3 < 0.16666666666666666)
			{
				return temp1 + (temp2 - temp1) * 6.0 * temp3;
			}
			if (temp3 < 0.5)
			{
				return temp2;
			}
			if (temp3 < 0.6666666666666666)
			{
				return temp1 + (temp2 - temp1) * (0.6666666666666666 - temp3) * 6.0;
			}
			return temp1;
		}





		
		/// <summary>
		/// One shift of 1 is enough because callers pass hue ± 1/3 with hue in 0..1, which stays
		/// between -1/3 and 4/3.
		/// </summary>
		private static double MoveIntoRange(double temp3)
		{
			if (temp3 < 0.0)
			{
				temp3 += 1.0;
			}
			if (temp3 > 1.0)
			{
				temp3 -= 1.0;
			}
			return temp3;
		}




		
		private static double GetTemp2(HSLColor hslColor)
		{
			double temp2;
			if (hslColor.luminosity < 0.5)
			{
				temp2 = hslColor.luminosity * (1.0 + hslColor.saturation);
			}
			else
			{
				temp2 = hslColor.luminosity + hslColor.saturation - hslColor.luminosity * hslColor.saturation;
			}
			return temp2;
		}

		

		/// <summary>
		/// For example, Hue 0, Saturation 240 and Luminosity 120 give temp2 1, temp1 0 and Color
		/// (255, 0, 0). Zero luminosity always yields black.
		/// </summary>
		public static implicit operator Color(HSLColor hslColor)
		{
			double r = 0.0;
			double g = 0.0;
			double b = 0.0;
			if (hslColor.luminosity != 0.0)
			{
				if (hslColor.saturation == 0.0)
				{
					r = (g = (b = hslColor.luminosity));
				}
				else
				{
					double temp2 = GetTemp2(hslColor);
					double temp1 = 2.0 * hslColor.luminosity - temp2;
					r = GetColorComponent(temp1, temp2, hslColor.hue + 0.3333333333333333);
					g = GetColorComponent(temp1, temp2, hslColor.hue);
					b = GetColorComponent(temp1, temp2, hslColor.hue - 0.3333333333333333);
				}
			}
			// The cast truncates rather than rounds, so a component of 0.999 gives 254.
			return Color.FromArgb((int)(255.0 * r), (int)(255.0 * g), (int)(255.0 * b));
		}

		public static implicit operator HSLColor(Color color)
		{
			// GetHue returns degrees, hence the division by 360. This initializer bypasses
			// CheckRange.
			return new HSLColor
			{
				hue = (double) color.GetHue() / 360,
				luminosity = color.GetBrightness(),
				saturation = color.GetSaturation()
			};
		}


		
		public void SetRGB(int red, int green, int blue)
		{
			HSLColor hslcolor = (HSLColor)Color.FromArgb(red, green, blue);
			hue = hslcolor.hue;
			saturation = hslcolor.saturation;
			luminosity = hslcolor.luminosity;
		}

		public HSLColor()
		{
		}

		public HSLColor(Color color)
		{
			SetRGB(color.R, color.G, color.B);
		}

		public HSLColor(int red, int green, int blue)
		{
			SetRGB(red, green, blue);
		}

		public HSLColor(double hue, double saturation, double luminosity)
		{
			Hue = hue;
			Saturation = saturation;
			Luminosity = luminosity;
		}
	}
}
