/*
 * Converts 0–255 sRGB components to CIE 1931 xy chromaticity. Each channel is scaled to 0–1,
 * linearized with the sRGB transfer curve and multiplied by the sRGB-to-XYZ matrix, and X and Y
 * are then divided by X+Y+Z.
 */
using System;

namespace MelviLix.Drivers.Matter;

public static class CIE1931Converter
{
    /// <summary>
    /// Converts RGB to CIE 1931 xy Coordinates by D65 Illuminant
    /// </summary>
    public static (double x, double y) RGBToCIE1931XY(double r, double g, double b)
    {
        r /= 255.0;
        g /= 255.0;
        b /= 255.0;

        // Values up to 0.04045 use the linear segment; for example, 255 scales to 1.0 and stays
        // 1.0.
        r = r > 0.04045 ? Math.Pow((r + 0.055) / 1.055, 2.4) : r / 12.92;
        g = g > 0.04045 ? Math.Pow((g + 0.055) / 1.055, 2.4) : g / 12.92;
        b = b > 0.04045 ? Math.Pow((b + 0.055) / 1.055, 2.4) : b / 12.92;

        var x = (r * RGBtoXYZMatrix[0, 0]) + (g * RGBtoXYZMatrix[0, 1]) + (b * RGBtoXYZMatrix[0, 2]);
        var y = (r * RGBtoXYZMatrix[1, 0]) + (g * RGBtoXYZMatrix[1, 1]) + (b * RGBtoXYZMatrix[1, 2]);
        var z = (r * RGBtoXYZMatrix[2, 0]) + (g * RGBtoXYZMatrix[2, 1]) + (b * RGBtoXYZMatrix[2, 2]);

        var sum = x + y + z;
        // Reached for input such as 0,0,0. The recursive call with white returns about (0.3127,
        // 0.3290).
        if (sum == 0)
        {
            // Black has no chromaticity; use the white point of the same illuminant
            return RGBToCIE1931XY(255.0, 255.0, 255.0);
        }
        var xNorm = x / sum;
        var yNorm = y / sum;

        return (xNorm, yNorm);
    }

    /// <summary>
    /// The rows give X, Y and Z; the middle row sums to about 1, so white has Y ≈ 1.
    /// </summary>
    private static readonly double[,] RGBtoXYZMatrix = new double[,]
    {
        { 0.4124564, 0.3575761, 0.1804375},
        { 0.2126729, 0.7151522, 0.0721750 },
        { 0.0193339, 0.1191920, 0.9503041 }
    };
}
