using System;
using System.Drawing;
using System.Globalization;
using System.Runtime;

namespace Brareza.Diagnostics.Utility
{
	/// <summary>
	/// Helpers for working with colors.
	/// </summary>
	internal static class ColorOps
	{
		/// <summary>
		/// Convert a Color to a 24-bit integer bitmap suitable for a CSS file (like #000 or #FFF)
		/// </summary>
		public static int ToInt(this Color co)
		{
			// Packs the colour as 0xRRGGBB and drops alpha. Example: R=0x12, G=0x34, B=0x56 gives
			// 0x123456.
			return (co.R << 16) | (co.G << 8) | (co.B);
		}

		/// <summary>
		/// Convert a 24-bit integer bitmap to a color
		/// </summary>
		public static Color ToColor(this int co)
		{
			// Masking ignores any bits above 24, such as alpha or sign bits in co.
			int r = (co >> 16) & 0xFF;
			int g = (co >> 8) & 0xFF;
			int b = (co) & 0xFF;
			return Color.FromArgb(r, g, b);
		}

		/// <summary>
		/// Convert a 24-bit color to a hex string
		/// </summary>
		public static string ToHexString(this Color co)
		{
			return ToInt(co).ToString("X4");
		}

		/// <summary>
		/// Convert a hex string into a color
		/// </summary>
		public static Color ToColor(this string co, Color def)
		{
			int i;
			// HexNumber style rejects a leading "#" or "0x", so "#FF0000" returns def while
			// "FF0000" gives red.
			if (!int.TryParse(co, NumberStyles.HexNumber, CultureInfo.CurrentCulture, out i))
				return def;

			return i.ToColor();
		}

		/// <summary>
		/// Convert from HSL to RGB
		/// </summary>
		/// <param name="h">Hue (between 0.0 and 1.0)</param>
		/// <param name="sl">Saturation (between 0.0 and 1.0)</param>
		/// <param name="l">Lightness (between 0.0 and 1.0)</param>
		public static Color HSL2RGB(double h, double sl, double l)
		{
			double v;
			double r, g, b;

			r = l;   // default to gray
			g = l;
			b = l;
			// v is the largest channel value and m below is the smallest. When l is 0 or less, v
			// is not positive and the gray default stands.
			v = (l <= 0.5) ? (l * (1.0 + sl)) : (l + sl - l * sl);
			if (v > 0)
			{
				double m;
				double sv;
				int sextant;
				double fract, vsf, mid1, mid2;

				m = l + l - v;
				sv = (v - m) / v;
				// Scales hue into six sextants. For example, h=0.5 gives sextant 3 with fract 0.
				h *= 6.0;
				sextant = (int)h;
				fract = h - sextant;
				vsf = v * sv * fract;
				mid1 = m + vsf;
				mid2 = v - vsf;
				// An h of 1.0 gives sextant 6, which matches no case, so the colour stays at the
				// gray default.
				switch (sextant)
				{
					case 0:
						r = v;
						g = mid1;
						b = m;
						break;
					case 1:
						r = mid2;
						g = v;
						b = m;
						break;
					case 2:
						r = m;
						g = v;
						b = mid1;
						break;
					case 3:
						r = m;
						g = mid2;
						b = v;
						break;
					case 4:
						r = mid1;
						g = m;
						b = v;
						break;
					case 5:
						r = v;
						g = m;
						b = mid2;
						break;
				}
			}
			// Truncates rather than rounds, so only an exact 1.0 maps to 255.
			return Color.FromArgb((int)(r * 255), (int)(g * 255), (int)(b * 255));
		}

		/// <summary>
		/// Returns a color with highly saturated hue and high lightness
		/// </summary>
		public static Color RandomHighSaturationColor()
		{
			// Multiplying and then dividing by 255 leaves h uniform in [0, 1).
			double h = (RandomOps.NextDouble() * 255) / 255.0; // Arc
			// Both s and l range from about 0.78 up to 1.0.
			double s = (RandomOps.NextDouble() * 55 + 200) / 255.0;
			double l = (RandomOps.NextDouble() * 55 + 200) / 255.0;
			return HSL2RGB(h, s, l);
		}

		/// <summary>
		/// returns a low saturation color with a more limited range of lightness
		/// </summary>
		public static Color RandomLowSaturationColor()
		{
			double h = (RandomOps.NextDouble() * 255) / 255.0; // Arc
			// s ranges about 0.12 to 0.20 and l about 0.51 to 0.59.
			double s = (RandomOps.NextDouble() * 20 + 30) / 255.0;
			double l = (RandomOps.NextDouble() * 20 + 130) / 255.0;
			return HSL2RGB(h, s, l);
		}

  }
}
