/*
 * Recolors a solid brush by scaling its HSL lightness, and optionally its alpha, by a fixed
 * factor. Convert turns the brush color into an HslColor, calls ChangeBrightness with Value and
 * Alpha, and converts the result back to RGB. The last result is kept in a field, which is also
 * used to answer inputs that are not solid brushes.
 */
using System;
using System.Globalization;
using System.Windows.Media;
using WelroTor.Lib.UI.Converters.Base;

namespace WelroTor.Lib.UI.Converters.Color
{
    using Color = System.Windows.Media.Color;

    public class BrightnessConverter : Converter
    {
        public double Value { get; set; }
        public bool Alpha { get; set; }

        /// <summary>
        /// Last computed color, shared by every Convert call on this instance; it starts as
        /// transparent.
        /// </summary>
        private Color _colorAfter = Colors.Transparent;

        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Any value that is not a SolidColorBrush, null included, gets a brush of the last
            // computed color.
            if (!(value is SolidColorBrush colorBrushValue))
            {
                return new SolidColorBrush(_colorAfter);
            };

            // A brush that already carries the last output color is returned unchanged instead of
            // being scaled again.
            if (colorBrushValue.Color == _colorAfter)
            {
                return colorBrushValue;
            }

            // Example with Value 0.5: gray (128,128,128) has a lightness of about 0.502, which is
            // halved to about 0.251 and maps back to (64,64,64).
            _colorAfter = new HslColor(colorBrushValue.Color).ChangeBrightness(Value, Alpha).ToRgb();
            return new SolidColorBrush(_colorAfter);
        }
    }

    public class HslColor
    {
        /// <summary>
        /// H is in degrees, from 0 up to 360; S, L and A run from 0 to 1.
        /// </summary>
        public readonly double H, S, L, A;

        public HslColor(double h, double s, double l, double a)
        {
            H = h; S = s; L = l; A = a;
        }

        public HslColor(Color rgb)
        {
            RgbToHls(rgb.R, rgb.G, rgb.B, out double h, out double l, out double s);
            H = h; S = s; L = l; A = rgb.A / 255.0;
        }

        public Color ToRgb()
        {
            HlsToRgb(H, L, S, out int r, out int g, out int b);
            return Color.FromArgb((byte)(A * 255), (byte)r, (byte)g, (byte)b);
        }

        public HslColor ChangeBrightness(double amount, bool alpha)
        {
            // Lightness and, if requested, alpha are clamped to 0..1, so a factor above 1
            // saturates at white or at full opacity.
            return new HslColor(
                H,
                S,
                Clamp(L * amount, 0, 1),
                alpha ? Clamp(A * amount, 0, 1) : A);
        }

        private static double Clamp(double value, double min, double max)
        {
            return value < min
                ? min
                : value > max
                    ? max
                    : value;
        }

        private static void RgbToHls(int r, int g, int b, out double h, out double l, out double s)
        {
            var varR = r / 255.0;
            var varG = g / 255.0;
            var varB = b / 255.0;

            var varMin = varR;
            if (varMin > varG) varMin = varG;
            if (varMin > varB) varMin = varB;

            var varMax = varR;
            if (varMax < varG) varMax = varG;
            if (varMax < varB) varMax = varB;

            var varMaxSubVarMin = varMax - varMin;

            l = (varMax + varMin) / 2;

            // A spread near zero means a gray, so saturation and hue are both zero.
            if (Math.Abs(varMaxSubVarMin) < 0.00001)
            {
                s = 0;
                h = 0;
            }
            else
            {
                if (l <= .5)
                {
                    s = varMaxSubVarMin / (varMax + varMin);
                }
                else
                {
                    s = varMaxSubVarMin / (2 - varMax - varMin);
                }

                var varRdd = (varMax - varR) / varMaxSubVarMin;
                var varGdd = (varMax - varG) / varMaxSubVarMin;
                var varBdd = (varMax - varB) / varMaxSubVarMin;

                // The channel that equals the maximum, within a tolerance, picks the hue sector:
                // red, green or blue gives 0, 2 or 4 before the scaling to degrees. For example,
                // pure red (255,0,0) gives l 0.5, s 1 and h 0.
                if (Math.Abs(varR - varMax) < .01)
                {
                    h = varBdd - varGdd;
                }
                else if (Math.Abs(varG - varMax) < .01)
                {
                    h = 2.0 + varRdd - varBdd;
                }
                else
                {
                    h = 4.0 + varGdd - varRdd;
                }

                h = h * 60;
                if (h < 0) h = h + 360;
            }
        }

        private static void HlsToRgb(double h, double l, double s, out int r, out int g, out int b)
        {
            // num1 and num4 are the upper and lower channel bounds for this lightness and
            // saturation. Each channel lies between them, offset in hue by 120 degrees.
            var num1 = (l <= 0.5) ? (l * (1.0 + s)) : (l + s - (l * s));
            var num4 = (2.0 * l) - num1;

            double red, green, blue;
            if (s == 0.0)
            {
                red = l;
                green = l;
                blue = l;
            }
            else
            {
                red = QqhToRgb(num4, num1, h + 120.0);
                green = QqhToRgb(num4, num1, h);
                blue = QqhToRgb(num4, num1, h - 120.0);
            }

            r = (int)(red * 255.0);
            g = (int)(green * 255.0);
            b = (int)(blue * 255.0);
        }

        private static double QqhToRgb(double q1, double q2, double hue)
        {
            // The hue is wrapped once and then mapped on a ramp: it rises over 0..60, stays at q2
            // up to 180, falls over 180..240 and stays at q1 beyond that. For h 0, l 0.5 and s 1
            // the bounds are 0 and 1, and red, green and blue come out as 1, 0 and 0.
            hue = (hue < 0.0) ? (hue + 360.0) : (hue > 360.0) ? (hue - 360.0) : hue;
            return (hue < 60.0)
                ? (q1 + (((q2 - q1) * hue) / 60.0))
                : (hue < 180.0)
                    ? q2
                    : (hue < 240.0)
                        ? (q1 + (((q2 - q1) * (240.0 - hue)) / 60.0))
                        : q1;
        }
    }
}
