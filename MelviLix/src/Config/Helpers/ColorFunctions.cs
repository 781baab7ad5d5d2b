/*
 * Picks text and border colors for a background from its weighted brightness.
 */
using System.Drawing;

namespace MelviLix.Config.Helpers
{
	public static class ColorFunctions
	{
		/// <summary>
		/// The weights sum to 1, so the result runs from 0 to 255: white gives 255 and pure blue
		/// (0,0,255) about 66.
		/// </summary>
		public static int Brightness(Color c)
		{
			return (int)Math.Sqrt(
				c.R * c.R * .241 +
				c.G * c.G * .691 +
				c.B * c.B * .068);
		}

		public static Color GetBorderColor(Color backColor)
		{
			// At 130 or above the border darkens and text is black; below that the border
			// brightens and text is white.
			if (Brightness(backColor) >= 130)
			{
				return Darken(backColor);
			}

			return Brighten(backColor);
		}

		/// <summary>
		/// Adds 40 to each channel, clamped at 255, and keeps alpha, so (230,10,100) becomes
		/// (255,50,140); Darken mirrors this down to 0.
		/// </summary>
		public static Color Brighten(Color c)
		{
			var r = c.R + 40;
			var g = c.G + 40;
			var b = c.B + 40;

			if (r > 255)
			{
				r = 255;
			}

			if (g > 255)
			{
				g = 255;
			}

			if (b > 255)
			{
				b = 255;
			}

			return Color.FromArgb(c.A, r, g, b);
		}

		public static Color Darken(Color c)
		{
			var r = c.R - 40;
			var g = c.G - 40;
			var b = c.B - 40;

			if (r < 0)
			{
				r = 0;
			}

			if (g < 0)
			{
				g = 0;
			}

			if (b < 0)
			{
				b = 0;
			}

			return Color.FromArgb(c.A, r, g, b);
		}

		public static Color GetTextColor(Color backColor)
		{
			if (Brightness(backColor) >= 130)
			{
				return Color.Black;
			}

			return Color.White;
		}
	}
}
