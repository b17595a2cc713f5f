// Stand-in for Syncfusion Essential Studio for WinForms (Syncfusion.Grid.Windows): the cell model, cell renderer
// and cell button bases that the program's own cell types (frmMain's ImagewithText*) derive from. Not served
// here; paid licence. Only the members those derived types call or override.
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.Serialization;
using System.Windows.Forms;

namespace Syncfusion.Windows.Forms.Grid
{
    /// <summary>What a kind of cell is: its size rules, and the renderer that draws it.</summary>
    public abstract class GridCellModelBase
    {
        private readonly GridModel grid;

        protected GridCellModelBase(GridModel grid)
        {
            this.grid = grid;
        }

        protected GridCellModelBase(SerializationInfo info, StreamingContext context)
        {
        }

        public GridModel Grid
        {
            get { return grid; }
        }

        public bool AllowFloating { get; set; }

        /// <summary>The size of the cell's buttons.</summary>
        public Size ButtonBarSize { get; set; }

        public abstract GridCellRendererBase CreateRenderer(GridControlBase control);

        public virtual Size CalculatePreferredCellSize(Graphics g, int rowIndex, int colIndex, GridStyleInfo style, GridQueryBounds queryBounds)
        {
            return GridMargins.AddMargins(OnQueryPrefferedClientSize(g, rowIndex, colIndex, style, queryBounds), grid.StyleInfoBordersToMargins(style));
        }

        /// <summary>The size the cell's text needs.</summary>
        protected virtual Size OnQueryPrefferedClientSize(Graphics g, int rowIndex, int colIndex, GridStyleInfo style, GridQueryBounds queryBounds)
        {
            return Size.Ceiling(g.MeasureString(style.Text ?? "", style.GdipFont));
        }
    }

    public class GridTextBoxCellModel : GridCellModelBase
    {
        public GridTextBoxCellModel(GridModel grid)
            : base(grid)
        {
        }

        protected GridTextBoxCellModel(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        public override GridCellRendererBase CreateRenderer(GridControlBase control)
        {
            return new GridTextBoxCellRenderer(control, this);
        }
    }

    /// <summary>Draws a kind of cell: its text, then its buttons at its right end.</summary>
    public abstract class GridCellRendererBase
    {
        private readonly GridControlBase grid;
        private readonly GridCellModelBase model;
        private readonly List<GridCellButton> buttons = new List<GridCellButton>();

        protected GridCellRendererBase(GridControlBase grid, GridCellModelBase cellModel)
        {
            this.grid = grid;
            model = cellModel;
        }

        public GridControlBase Grid
        {
            get { return grid; }
        }

        protected void AddButton(GridCellButton button)
        {
            buttons.Add(button);
        }

        public virtual void Draw(Graphics g, Rectangle cellRectangle, int rowIndex, int colIndex, GridStyleInfo style)
        {
            TextRenderer.DrawText(g, style.Text ?? "", style.GdipFont, cellRectangle, grid.ForeColor,
                TextFormatFlags.Left | TextFormatFlags.VerticalCenter);
            Size size = model.ButtonBarSize;
            int width = size.Width > 0 ? size.Width : cellRectangle.Height;
            int right = cellRectangle.Right;
            foreach (GridCellButton button in buttons)
            {
                right -= width;
                button.Bounds = new Rectangle(right, cellRectangle.Top, width, cellRectangle.Height);
                button.Draw(g, rowIndex, colIndex, false, style);
            }
        }
    }

    public class GridTextBoxCellRenderer : GridCellRendererBase
    {
        public GridTextBoxCellRenderer(GridControlBase grid, GridCellModelBase cellModel)
            : base(grid, cellModel)
        {
        }
    }

    /// <summary>A button drawn inside a cell, at Bounds.</summary>
    public class GridCellButton
    {
        private readonly GridControlBase grid;

        public GridCellButton(GridCellRendererBase control)
        {
            grid = control.Grid;
        }

        public Rectangle Bounds { get; set; }

        public GridControlBase Grid
        {
            get { return grid; }
        }

        public virtual void Draw(Graphics g, int rowIndex, int colIndex, bool bActive, GridStyleInfo style)
        {
            ControlPaint.DrawButton(g, Bounds, bActive ? ButtonState.Pushed : ButtonState.Normal);
        }
    }
}
