// Stand-in for the FontAwesome icon library for WinForms (namespace com.fkosoft.FontAwesome). Not served here.
// Draws the named glyph itself with System.Drawing (arrows, the four-pane Windows logo, three bars) at the size
// and colour asked, instead of taking it from the icon font.
using System.Drawing;
using System.Drawing.Drawing2D;

namespace com.fkosoft.FontAwesome
{
    public class FontAwesome
    {
        public enum Type
        {
            ArrowUp,
            ArrowDown,
            ArrowLeft,
            ArrowRight,
            Windows,
            Bars
        }

        /// <summary>What to draw: the glyph, its colour, its size in pixels (square) and whether to frame it.</summary>
        public class Properties
        {
            public Properties(Type type)
            {
                this.Type = type;
                ForeColor = Color.Black;
                Size = 16;
            }

            internal Type Type { get; private set; }

            public Color ForeColor { get; set; }

            public int Size { get; set; }

            public bool ShowBorder { get; set; }
        }
    }

    public static class FontAwesomeExtensions
    {
        /// <summary>The glyph drawn on a transparent square bitmap of properties.Size pixels.</summary>
        public static Bitmap AsImage(this FontAwesome.Properties properties)
        {
            int size = properties.Size > 0 ? properties.Size : 16;
            Bitmap bitmap = new Bitmap(size, size);
            using (Graphics g = Graphics.FromImage(bitmap))
            using (SolidBrush brush = new SolidBrush(properties.ForeColor))
            {
                g.Clear(Color.Transparent);
                g.SmoothingMode = SmoothingMode.AntiAlias;
                float s = size;
                switch (properties.Type)
                {
                    case FontAwesome.Type.ArrowUp:
                    case FontAwesome.Type.ArrowDown:
                    case FontAwesome.Type.ArrowLeft:
                    case FontAwesome.Type.ArrowRight:
                        g.FillPolygon(brush, Arrow(properties.Type, s));
                        break;
                    case FontAwesome.Type.Windows:
                        float gap = s / 16f;
                        float pane = (s * 0.8f - gap) / 2f;
                        float o = s * 0.1f;
                        g.FillRectangle(brush, o, o, pane, pane);
                        g.FillRectangle(brush, o + pane + gap, o, pane, pane);
                        g.FillRectangle(brush, o, o + pane + gap, pane, pane);
                        g.FillRectangle(brush, o + pane + gap, o + pane + gap, pane, pane);
                        break;
                    case FontAwesome.Type.Bars:
                        float bar = s / 8f;
                        for (int i = 0; i < 3; i++)
                            g.FillRectangle(brush, s * 0.1f, s * 0.2f + i * (s * 0.3f), s * 0.8f, bar);
                        break;
                }
                if (properties.ShowBorder)
                {
                    using (Pen pen = new Pen(properties.ForeColor))
                        g.DrawRectangle(pen, 0, 0, size - 1, size - 1);
                }
            }
            return bitmap;
        }

        // An arrow pointing up (head a triangle, shaft a bar), turned to the direction asked.
        private static PointF[] Arrow(FontAwesome.Type type, float s)
        {
            PointF[] up =
            {
                new PointF(0.5f, 0.08f), new PointF(0.9f, 0.5f), new PointF(0.62f, 0.5f), new PointF(0.62f, 0.92f),
                new PointF(0.38f, 0.92f), new PointF(0.38f, 0.5f), new PointF(0.1f, 0.5f)
            };
            PointF[] points = new PointF[up.Length];
            for (int i = 0; i < up.Length; i++)
            {
                float x = up[i].X, y = up[i].Y;
                switch (type)
                {
                    case FontAwesome.Type.ArrowDown: y = 1 - y; break;
                    case FontAwesome.Type.ArrowLeft: { float t = x; x = y; y = t; } break;
                    case FontAwesome.Type.ArrowRight: { float t = x; x = 1 - y; y = t; } break;
                }
                points[i] = new PointF(x * s, y * s);
            }
            return points;
        }
    }
}
