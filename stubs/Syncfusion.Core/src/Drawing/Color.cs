// Stand-in: Syncfusion.Drawing.Color and ColorTranslator (replaces the vendor's drawing colour
// types). A plain ARGB value; names and HTML colour strings are read through System.Drawing.
namespace Syncfusion.Drawing
{
    public struct Color : IEquatable<Color>
    {
        private readonly int argb;
        private readonly bool isSet;
        private readonly string name;

        private Color(int argb, string name)
        {
            this.argb = argb;
            this.isSet = true;
            this.name = name;
        }

        public static readonly Color Empty = default;

        public byte A => (byte)((argb >> 24) & 0xFF);

        public byte R => (byte)((argb >> 16) & 0xFF);

        public byte G => (byte)((argb >> 8) & 0xFF);

        public byte B => (byte)(argb & 0xFF);

        public bool IsEmpty => !isSet;

        public string Name => name ?? (isSet ? argb.ToString("x8") : "0");

        public static Color FromArgb(int argb) => new Color(argb, null);

        public static Color FromArgb(int red, int green, int blue) => FromArgb(255, red, green, blue);

        public static Color FromArgb(int alpha, int red, int green, int blue)
        {
            Check(alpha, nameof(alpha));
            Check(red, nameof(red));
            Check(green, nameof(green));
            Check(blue, nameof(blue));
            return new Color((alpha << 24) | (red << 16) | (green << 8) | blue, null);
        }

        public static Color FromArgb(int alpha, Color baseColor) => FromArgb(alpha, baseColor.R, baseColor.G, baseColor.B);

        /// <summary>A known colour name ("Red", "DarkBlue"...); an unknown name gives a colour with no value (ToArgb 0).</summary>
        public static Color FromName(string name)
        {
            System.Drawing.Color known = System.Drawing.Color.FromName(name);
            return known.IsKnownColor ? new Color(known.ToArgb(), known.Name) : new Color(0, name);
        }

        public int ToArgb() => argb;

        public static Color Black => FromName("Black");

        public static Color White => FromName("White");

        public static Color Transparent => FromName("Transparent");

        /// <summary>
        /// Equality here compares only the ARGB value and whether a value is set, so
        /// FromName("Red") equals FromArgb(255, 255, 0, 0); System.Drawing.Color also compares the
        /// name and known-colour state, so those two are not equal there.
        /// </summary>
        public bool Equals(Color other) => argb == other.argb && isSet == other.isSet;

        public override bool Equals(object obj) => obj is Color other && Equals(other);

        public override int GetHashCode() => HashCode.Combine(argb, isSet);

        public static bool operator ==(Color left, Color right) => left.Equals(right);

        public static bool operator !=(Color left, Color right) => !left.Equals(right);

        public override string ToString() => IsEmpty ? "Color [Empty]" : $"Color [A={A}, R={R}, G={G}, B={B}]";

        private static void Check(int value, string name)
        {
            if (value < 0 || value > 255)
            {
                throw new ArgumentException($"Value of '{value}' is not valid for '{name}'.", name);
            }
        }
    }

    public static class ColorTranslator
    {
        /// <summary>Reads "#rgb", "#rrggbb", "#aarrggbb" or a colour name; an empty string gives Color.Empty.</summary>
        public static Color FromHtml(string htmlColor)
        {
            if (string.IsNullOrWhiteSpace(htmlColor))
            {
                return Color.Empty;
            }
            System.Drawing.Color color = System.Drawing.ColorTranslator.FromHtml(htmlColor.Trim());
            return color.IsKnownColor ? Color.FromName(color.Name) : Color.FromArgb(color.ToArgb());
        }

        /// <summary>
        /// Always writes hex digits, so Red gives "#FF0000"; System.Drawing.ColorTranslator.ToHtml
        /// gives the name ("Red") for a named colour.
        /// </summary>
        public static string ToHtml(Color color) => color.IsEmpty ? string.Empty : $"#{color.R:X2}{color.G:X2}{color.B:X2}";
    }
}
