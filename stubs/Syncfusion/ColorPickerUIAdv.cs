// Stand-in for Syncfusion Essential Studio for WinForms (Syncfusion.Tools.Windows): ColorPickerUIAdv.
// Not served here; paid licence. A palette of colour swatches: a click makes the swatch's colour SelectedColor
// and raises Picked with a ColorPickedEventArgs.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Syncfusion.Windows.Forms.Tools
{
    public class ColorPickerUIAdv : UserControl
    {
        private const int Columns = 12;
        private const int Rows = 6;
        private Color selectedColor = Color.White;

        public delegate void ColorPickedEventHandler(object sender, ColorPickedEventArgs e);

        public class ColorPickedEventArgs : EventArgs
        {
            private readonly Color color;

            public ColorPickedEventArgs(Color color)
            {
                this.color = color;
            }

            public Color Color
            {
                get { return color; }
            }
        }

        public event ColorPickedEventHandler Picked;

        public ColorPickerUIAdv()
        {
            DoubleBuffered = true;
            ResizeRedraw = true;
        }

        public Color SelectedColor
        {
            get { return selectedColor; }
            set { selectedColor = value; Invalidate(); }
        }

        // Swatch (col, row): rows 0..4 are the twelve hues from light to dark, row 5 greys from white to black.
        private static Color Swatch(int col, int row)
        {
            if (row == Rows - 1)
            {
                int v = 255 - col * 255 / (Columns - 1);
                return Color.FromArgb(v, v, v);
            }
            double lightness = 0.85 - row * 0.15;
            return FromHsl(col * 360.0 / Columns, 1.0, lightness);
        }

        private static Color FromHsl(double h, double s, double l)
        {
            double c = (1 - Math.Abs(2 * l - 1)) * s;
            double x = c * (1 - Math.Abs((h / 60) % 2 - 1));
            double m = l - c / 2;
            double r = 0, g = 0, b = 0;
            if (h < 60) { r = c; g = x; }
            else if (h < 120) { r = x; g = c; }
            else if (h < 180) { g = c; b = x; }
            else if (h < 240) { g = x; b = c; }
            else if (h < 300) { r = x; b = c; }
            else { r = c; b = x; }
            return Color.FromArgb((int)Math.Round((r + m) * 255), (int)Math.Round((g + m) * 255), (int)Math.Round((b + m) * 255));
        }

        private Rectangle Cell(int col, int row)
        {
            int w = Math.Max(1, ClientSize.Width / Columns);
            int h = Math.Max(1, ClientSize.Height / Rows);
            return new Rectangle(col * w, row * h, w, h);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            for (int row = 0; row < Rows; row++)
            {
                for (int col = 0; col < Columns; col++)
                {
                    Rectangle r = Cell(col, row);
                    Color c = Swatch(col, row);
                    using (SolidBrush brush = new SolidBrush(c))
                        e.Graphics.FillRectangle(brush, r);
                    Pen edge = c.ToArgb() == selectedColor.ToArgb() ? Pens.Black : Pens.Gray;
                    e.Graphics.DrawRectangle(edge, r.X, r.Y, r.Width - 1, r.Height - 1);
                }
            }
        }

        protected override void OnMouseClick(MouseEventArgs e)
        {
            base.OnMouseClick(e);
            for (int row = 0; row < Rows; row++)
            {
                for (int col = 0; col < Columns; col++)
                {
                    if (!Cell(col, row).Contains(e.Location))
                        continue;
                    SelectedColor = Swatch(col, row);
                    ColorPickedEventHandler handler = Picked;
                    if (handler != null)
                        handler(this, new ColorPickedEventArgs(selectedColor));
                    return;
                }
            }
        }
    }
}
