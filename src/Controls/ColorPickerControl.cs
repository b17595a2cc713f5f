using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Nordeza.Controls
{
    /// <summary>
    /// The lighting panel's palette: twelve hues in five shades (row 2 holds the pure hues, pure red first) and a row
    /// of greys. Clicking a cell makes its colour <see cref="SelectedColor"/>, raises <see cref="ColorSelected"/> and
    /// hides the palette again; the cross in the title strip hides it unchanged.
    /// </summary>
    public class ColorPickerControl : UserControl
    {
        private const int Columns = 12;
        private const int Rows = 6;
        private const int TitleHeight = 18;

        // (saturation, value) of the five hue rows: two tints, the pure hues, two darker shades.
        private static readonly double[,] Shades = { { 0.25, 1.0 }, { 0.5, 1.0 }, { 1.0, 1.0 }, { 1.0, 0.75 }, { 1.0, 0.5 } };

        private readonly List<Color> palette = new List<Color>();
        private Color selectedColor = Color.Red;

        /// <summary>Raised when the user (or <see cref="PickColor"/>) chooses a colour; read it from SelectedColor.</summary>
        public event EventHandler ColorSelected;

        public ColorPickerControl()
        {
            DoubleBuffered = true;
            ResizeRedraw = true;
            BackColor = Color.FromArgb(40, 40, 40);
            ForeColor = Color.White;
            Size = new Size(290, 128);
            for (int row = 0; row < Rows; row++)
                for (int col = 0; col < Columns; col++)
                    palette.Add(MakeColor(col, row));
        }

        /// <summary>The last colour chosen.</summary>
        public Color SelectedColor
        {
            get { return selectedColor; }
            set { selectedColor = value; Invalidate(); }
        }

        private Rectangle GetCellRectangle(int index)
        {
            int w = Math.Max(1, ClientSize.Width / Columns);
            int h = Math.Max(1, (ClientSize.Height - TitleHeight) / Rows);
            return new Rectangle((index % Columns) * w, TitleHeight + (index / Columns) * h, w, h);
        }

        /// <summary>Chooses <paramref name="color"/> as a click on a cell does.</summary>
        public void PickColor(Color color)
        {
            SelectedColor = color;
            EventHandler handler = ColorSelected;
            if (handler != null)
                handler(this, EventArgs.Empty);
            Visible = false;
        }

        private Rectangle CloseBox
        {
            get { return new Rectangle(ClientSize.Width - TitleHeight, 0, TitleHeight, TitleHeight); }
        }

        private static Color MakeColor(int col, int row)
        {
            if (row == Rows - 1)
            {
                int v = 255 - col * 255 / (Columns - 1);
                return Color.FromArgb(v, v, v);
            }
            return FromHsv(col * 360.0 / Columns, Shades[row, 0], Shades[row, 1]);
        }

        private static Color FromHsv(double h, double s, double v)
        {
            double c = v * s;
            double x = c * (1 - Math.Abs((h / 60) % 2 - 1));
            double m = v - c;
            double r = 0, g = 0, b = 0;
            if (h < 60) { r = c; g = x; }
            else if (h < 120) { r = x; g = c; }
            else if (h < 180) { g = c; b = x; }
            else if (h < 240) { g = x; b = c; }
            else if (h < 300) { r = x; b = c; }
            else { r = c; b = x; }
            return Color.FromArgb((int)Math.Round((r + m) * 255), (int)Math.Round((g + m) * 255), (int)Math.Round((b + m) * 255));
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            TextRenderer.DrawText(e.Graphics, "Choose a colour", Font, new Rectangle(2, 0, ClientSize.Width - TitleHeight, TitleHeight), ForeColor, TextFormatFlags.VerticalCenter | TextFormatFlags.Left);
            TextRenderer.DrawText(e.Graphics, "x", Font, CloseBox, ForeColor, TextFormatFlags.VerticalCenter | TextFormatFlags.HorizontalCenter);
            for (int i = 0; i < palette.Count; i++)
            {
                Rectangle r = GetCellRectangle(i);
                using (SolidBrush brush = new SolidBrush(palette[i]))
                    e.Graphics.FillRectangle(brush, r);
                Pen edge = palette[i].ToArgb() == selectedColor.ToArgb() ? Pens.White : Pens.Black;
                e.Graphics.DrawRectangle(edge, r.X, r.Y, r.Width - 1, r.Height - 1);
            }
        }

        protected override void OnMouseClick(MouseEventArgs e)
        {
            base.OnMouseClick(e);
            if (e.Button != MouseButtons.Left)
                return;
            if (CloseBox.Contains(e.Location))
            {
                Visible = false;
                return;
            }
            for (int i = 0; i < palette.Count; i++)
            {
                if (GetCellRectangle(i).Contains(e.Location))
                {
                    PickColor(palette[i]);
                    return;
                }
            }
        }
    }
}
