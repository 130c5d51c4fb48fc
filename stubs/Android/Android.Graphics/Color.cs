// Stand-in for Mono.Android: Android.Graphics.Color and PorterDuff.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Android.Graphics
{
    public struct Color
    {
        /// <summary>
        /// This table is shorter than Android's: spellings such as grey and names such as navy or
        /// teal throw here but parse on Android.
        /// </summary>
        static readonly Dictionary<string, uint> names = new Dictionary<string, uint>
        {
            { "black", 0xFF000000 }, { "darkgray", 0xFF444444 }, { "gray", 0xFF888888 }, { "lightgray", 0xFFCCCCCC },
            { "white", 0xFFFFFFFF }, { "red", 0xFFFF0000 }, { "green", 0xFF00FF00 }, { "blue", 0xFF0000FF },
            { "yellow", 0xFFFFFF00 }, { "cyan", 0xFF00FFFF }, { "magenta", 0xFFFF00FF }, { "transparent", 0 }
        };

        readonly uint argb;

        Color(uint argb)
        {
            this.argb = argb;
        }

        public static Color White
        {
            get { return new Color(0xFFFFFFFF); }
        }

        public static Color Red
        {
            get { return new Color(0xFFFF0000); }
        }

        public static Color Transparent
        {
            get { return new Color(0); }
        }

        public static Color Rgb(int red, int green, int blue)
        {
            return new Color(0xFF000000 | (uint)(red & 0xFF) << 16 | (uint)(green & 0xFF) << 8 | (uint)(blue & 0xFF));
        }

        // "#RRGGBB", "#AARRGGBB" or a color name; anything else throws, as on Android.
        public static Color ParseColor(string colorString)
        {
            if (colorString != null && colorString.StartsWith("#") && (colorString.Length == 7 || colorString.Length == 9)
                && uint.TryParse(colorString.Substring(1), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out uint value))
            {
                return new Color(colorString.Length == 7 ? value | 0xFF000000 : value);
            }
            if (colorString != null && names.TryGetValue(colorString.ToLowerInvariant(), out uint named))
            {
                return new Color(named);
            }
            throw new ArgumentException("Unknown color");
        }

        public override string ToString()
        {
            return (argb >> 24) == 0xFF ? "#" + (argb & 0xFFFFFF).ToString("X6") : "#" + argb.ToString("X8");
        }
    }

    public class PorterDuff : Java.Lang.Object
    {
        public enum Mode
        {
            SrcAtop = 9
        }
    }
}
