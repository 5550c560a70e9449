/*
 * Turns color text into a Color (or, as a binding converter, into a brush) and a brush back into
 * hex text. ConvertFromString accepts either comma-separated scRGB floats or 6- or 8-digit hex,
 * after stripping "#" and "sc". ConvertBack always writes the 8-digit #AARRGGBB form.
 */
using System;
using System.Windows.Media;
using System.Globalization;
using System.Windows.Data;

namespace DepictionSilverlight.Services
{
    // Convert hex colors into something Silverlight can display

    public class ColorConverter : IValueConverter
    {
        /// <summary>
        /// Draws published colour text (an element's FillColor or StrokeColor); no text gives no
        /// brush. Written explicitly so that Convert inside this class still names System.Convert.
        /// </summary>
        object IValueConverter.Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var text = value as string;
            return string.IsNullOrEmpty(text) ? null : new SolidColorBrush(ConvertFromString(text));
        }

        public static Color ConvertFromString(string value)
        {
            string colorString = value;
            colorString = colorString.Replace("#", "");
            // Removing "sc" and "#" lets "sc#1,0.5,0,0" and "#80FF0000" reach the same parsing
            // code.
            colorString = colorString.Replace("sc", "");

            // Alpha defaults to 255, so 6-digit hex is opaque.
            byte alpha = Convert.ToByte("ff", 16);
            byte red, green, blue;
            byte substringPos = 0;

            string[] split = colorString.Split(',');
            // A comma means scRGB floats in A,R,G,B order, each scaled from 0..1 to 0..255. For
            // example, "1,0.5,0,0" gives A=255 and R=Convert.ToByte(127.5)=128. Values above 1
            // overflow the byte, and the numbers are read in the invariant culture.
            if (split.Length > 1)
            {
                alpha = Convert.ToByte(Convert.ToSingle(split[0], CultureInfo.InvariantCulture) * 255);
                red = Convert.ToByte(Convert.ToSingle(split[1], CultureInfo.InvariantCulture) * 255);
                green = Convert.ToByte(Convert.ToSingle(split[2], CultureInfo.InvariantCulture) * 255);
                blue = Convert.ToByte(Convert.ToSingle(split[3], CultureInfo.InvariantCulture) * 255);
                return Color.FromArgb(alpha, red, green, blue);
            }
            else
            {
                // Eight digits means AARRGGBB, so the colour channels start two characters later.
                // For example, "80FF0000" gives A=128 and R=255.
                if (colorString.Length == 8)
                {
                    alpha = Convert.ToByte(colorString.Substring(substringPos, 2), 16);
                    substringPos = 2;
                }
                red = Convert.ToByte(colorString.Substring(substringPos, 2), 16);
                substringPos += 2;
                green = Convert.ToByte(colorString.Substring(substringPos, 2), 16);
                substringPos += 2;
                blue = Convert.ToByte(colorString.Substring(substringPos, 2), 16);
                return Color.FromArgb(alpha, red, green, blue);
            }
        }
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var sbrush = value as SolidColorBrush;
            // The output matches the 8-digit input form, so ConvertFromString can read it back.
            return "#" + sbrush.Color.A.ToString("X2") + sbrush.Color.R.ToString("X2") + sbrush.Color.G.ToString("X2") + sbrush.Color.B.ToString("X2");
        }
    }
}
