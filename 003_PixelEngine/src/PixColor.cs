namespace PixelEngine
{
    /// <summary>
    /// An RGBA colour of four bytes, in the order the sprite batch hands to the vertex format.
    /// </summary>
    public struct PixColor
    {
        public byte R;
        public byte G;
        public byte B;
        public byte A;

        public static PixColor White { get { return new PixColor(255, 255, 255); } }
        public static PixColor Black { get { return new PixColor(0, 0, 0); } }
        public static PixColor Transparent { get { return new PixColor(0, 0, 0, 0); } }

        public PixColor(int r, int g, int b)
            : this(r, g, b, 255)
        {
        }

        /// <summary>
        /// Components run from 0 to 255; values outside are clamped.
        /// </summary>
        public PixColor(int r, int g, int b, int a)
        {
            R = ToByte(r);
            G = ToByte(g);
            B = ToByte(b);
            A = ToByte(a);
        }

        public PixColor(float r, float g, float b)
            : this(r, g, b, 1f)
        {
        }

        /// <summary>
        /// Components run from 0 to 1.
        /// </summary>
        public PixColor(float r, float g, float b, float a)
            : this((int)(r * 255), (int)(g * 255), (int)(b * 255), (int)(a * 255))
        {
        }

        /// <summary>
        /// Scales all four components, alpha included, so a colour fades as a whole.
        /// </summary>
        public static PixColor operator *(PixColor color, float scale)
        {
            return new PixColor((int)(color.R * scale), (int)(color.G * scale), (int)(color.B * scale), (int)(color.A * scale));
        }

        static byte ToByte(int value)
        {
            return (byte)(value < 0 ? 0 : value > 255 ? 255 : value);
        }
    }
}
