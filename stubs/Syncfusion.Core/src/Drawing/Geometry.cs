// Stand-in: Syncfusion.Drawing.PointF, SizeF and RectangleF (replaces the vendor's drawing
// geometry types used by the PDF and spreadsheet code). Plain float value types.
namespace Syncfusion.Drawing
{
    public struct PointF
    {
        public PointF(float x, float y)
        {
            X = x;
            Y = y;
        }

        public float X { get; set; }

        public float Y { get; set; }

        public static readonly PointF Empty = default;

        public bool IsEmpty => X == 0 && Y == 0;

        public override string ToString() => $"{{X={X}, Y={Y}}}";
    }

    public struct SizeF
    {
        public SizeF(float width, float height)
        {
            Width = width;
            Height = height;
        }

        public float Width { get; set; }

        public float Height { get; set; }

        public static readonly SizeF Empty = default;

        public bool IsEmpty => Width == 0 && Height == 0;

        public override string ToString() => $"{{Width={Width}, Height={Height}}}";
    }

    public struct RectangleF
    {
        public RectangleF(float x, float y, float width, float height)
        {
            X = x;
            Y = y;
            Width = width;
            Height = height;
        }

        public RectangleF(PointF location, SizeF size) : this(location.X, location.Y, size.Width, size.Height)
        {
        }

        public float X { get; set; }

        public float Y { get; set; }

        public float Width { get; set; }

        public float Height { get; set; }

        public PointF Location => new PointF(X, Y);

        public SizeF Size => new SizeF(Width, Height);

        public float Left => X;

        public float Top => Y;

        public float Right => X + Width;

        public float Bottom => Y + Height;

        public static readonly RectangleF Empty = default;

        public bool IsEmpty => Width <= 0 || Height <= 0;

        public override string ToString() => $"{{X={X}, Y={Y}, Width={Width}, Height={Height}}}";
    }
}
