// Stand-in for Syncfusion Essential Studio for WinForms (Syncfusion.Grid.Windows): GridControl and the types
// the program names with it. Not served here; paid licence. GridControl shows its cells through a DataGridView
// it holds. Indexes are as in the program: rows 1..RowCount and columns 1..ColCount hold the data, row 0 is the
// column header row and column 0 the row header column.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Syncfusion.Windows.Forms.Grid
{
    public enum GridCellActivateAction
    {
        None,
        DblClickOnCell
    }

    public class GridCellClickEventArgs : EventArgs
    {
        private readonly int rowIndex;
        private readonly int colIndex;

        public GridCellClickEventArgs(int rowIndex, int colIndex)
        {
            this.rowIndex = rowIndex;
            this.colIndex = colIndex;
        }

        public int RowIndex
        {
            get { return rowIndex; }
        }

        public int ColIndex
        {
            get { return colIndex; }
        }
    }

    public delegate void GridCellClickEventHandler(object sender, GridCellClickEventArgs e);

    public class GridSelectionChangedEventArgs : EventArgs
    {
    }

    public delegate void GridSelectionChangedEventHandler(object sender, GridSelectionChangedEventArgs e);

    /// <summary>A range of cells; the program only names single cells.</summary>
    public class GridRangeInfo
    {
        internal readonly int Row;
        internal readonly int Col;

        private GridRangeInfo(int row, int col)
        {
            Row = row;
            Col = col;
        }

        public static GridRangeInfo Cell(int rowIndex, int colIndex)
        {
            return new GridRangeInfo(rowIndex, colIndex);
        }
    }

    /// <summary>The look and content of one cell. Text reads and writes the cell shown in the grid.</summary>
    public class GridStyleInfo
    {
        private readonly GridControl grid;
        private readonly int row;
        private readonly int col;
        private string text;
        private Font font;

        internal GridStyleInfo(GridControl grid, int row, int col)
        {
            this.grid = grid;
            this.row = row;
            this.col = col;
            ImageIndex = -1;
        }

        public string Text
        {
            get { return grid != null && grid.HasCell(row, col) ? grid.GetText(row, col) : text; }
            set
            {
                if (grid != null && grid.HasCell(row, col))
                    grid.SetText(row, col, value);
                else
                    text = value;
            }
        }

        public Font GdipFont
        {
            get { return font ?? (grid != null ? grid.Font : Control.DefaultFont); }
            set { font = value; }
        }

        public ImageList ImageList { get; set; }

        public int ImageIndex { get; set; }
    }

    public class GridMargins
    {
        private readonly int left, top, right, bottom;

        internal GridMargins(int left, int top, int right, int bottom)
        {
            this.left = left;
            this.top = top;
            this.right = right;
            this.bottom = bottom;
        }

        public static Size AddMargins(Size size, GridMargins margins)
        {
            return new Size(size.Width + margins.left + margins.right, size.Height + margins.top + margins.bottom);
        }
    }

    public enum GridQueryBounds
    {
        Height,
        Width
    }

    public class GridModel
    {
        /// <summary>The room a cell's borders take: the one-pixel grid lines right and below it.</summary>
        public GridMargins StyleInfoBordersToMargins(GridStyleInfo style)
        {
            return new GridMargins(0, 0, 1, 1);
        }
    }

    /// <summary>The grid control proper: a DataGridView filling it.</summary>
    public class GridControlBase : Control
    {
        internal readonly DataGridView View;

        public static bool UseOldHiddenScrollLogic { get; set; }

        public GridControlBase()
        {
            View = new DataGridView();
            View.Dock = DockStyle.Fill;
            View.AllowUserToAddRows = false;
            View.AllowUserToDeleteRows = false;
            View.AllowUserToResizeRows = false;
            View.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            View.MultiSelect = false;
            View.RowHeadersWidth = 24;
            Controls.Add(View);
        }

        /// <summary>Where the cell shows, in this control's coordinates.</summary>
        public Rectangle RangeInfoToRectangle(GridRangeInfo range)
        {
            if (range.Row > View.RowCount || range.Col > View.ColumnCount)
                return Rectangle.Empty;
            return View.GetCellDisplayRectangle(range.Col - 1, range.Row - 1, false);
        }

        protected override void OnBackColorChanged(EventArgs e)
        {
            base.OnBackColorChanged(e);
            View.BackgroundColor = BackColor;
            View.DefaultCellStyle.BackColor = BackColor;
        }

        protected override void OnForeColorChanged(EventArgs e)
        {
            base.OnForeColorChanged(e);
            View.DefaultCellStyle.ForeColor = ForeColor;
        }
    }

    public class GridControl : GridControlBase
    {
        private readonly GridRows rows;
        private readonly GridSelections selections;
        private GridCellActivateAction activateCurrentCellBehavior = GridCellActivateAction.DblClickOnCell;

        public event GridCellClickEventHandler CellClick;

        public event GridSelectionChangedEventHandler SelectionChanged;

        public GridControl()
        {
            rows = new GridRows(this);
            selections = new GridSelections(this);
            ColCount = 3;
            View.CellClick += delegate(object sender, DataGridViewCellEventArgs e)
            {
                GridCellClickEventHandler handler = CellClick;
                if (handler != null)
                    handler(this, new GridCellClickEventArgs(e.RowIndex + 1, e.ColumnIndex + 1));
            };
            View.SelectionChanged += delegate
            {
                GridSelectionChangedEventHandler handler = SelectionChanged;
                if (handler != null)
                    handler(this, new GridSelectionChangedEventArgs());
            };
        }

        /// <summary>The number of data rows (rows 1..RowCount); setting it adds empty rows or drops the last ones.</summary>
        public int RowCount
        {
            get { return View.RowCount; }
            set
            {
                if (value <= 0)
                    View.Rows.Clear();
                else if (value > View.RowCount && View.ColumnCount > 0)
                    View.Rows.Add(value - View.RowCount);
                else
                    while (View.RowCount > value)
                        View.Rows.RemoveAt(View.RowCount - 1);
                ForgetSelection();
            }
        }

        /// <summary>The number of data columns (columns 1..ColCount).</summary>
        public int ColCount
        {
            get { return View.ColumnCount; }
            set
            {
                View.ColumnCount = Math.Max(0, value);
                foreach (DataGridViewColumn column in View.Columns)
                    column.SortMode = DataGridViewColumnSortMode.NotSortable;
                ForgetSelection();
            }
        }

        public GridStyleInfo this[int rowIndex, int colIndex]
        {
            get { return new GridStyleInfo(this, rowIndex, colIndex); }
        }

        public GridRows Rows
        {
            get { return rows; }
        }

        public GridSelections Selections
        {
            get { return selections; }
        }

        public GridCellActivateAction ActivateCurrentCellBehavior
        {
            get { return activateCurrentCellBehavior; }
            set
            {
                activateCurrentCellBehavior = value;
                View.ReadOnly = value == GridCellActivateAction.None;
            }
        }

        // Cells set from code are not a selection by the user: drop the one DataGridView makes by itself.
        internal void ForgetSelection()
        {
            View.ClearSelection();
        }

        internal bool HasCell(int row, int col)
        {
            if (row == 0 && col == 0)
                return false;
            return row >= 0 && col >= 0 && row <= View.RowCount && col <= View.ColumnCount;
        }

        internal string GetText(int row, int col)
        {
            object value;
            if (row == 0)
                value = View.Columns[col - 1].HeaderText;
            else if (col == 0)
                value = View.Rows[row - 1].HeaderCell.Value;
            else
                value = View.Rows[row - 1].Cells[col - 1].Value;
            return value == null ? "" : value.ToString();
        }

        internal void SetText(int row, int col, string text)
        {
            if (row == 0)
                View.Columns[col - 1].HeaderText = text;
            else if (col == 0)
                View.Rows[row - 1].HeaderCell.Value = text;
            else
                View.Rows[row - 1].Cells[col - 1].Value = text;
        }
    }

    /// <summary>The grid's rows as a whole.</summary>
    public class GridRows
    {
        private readonly GridControl grid;

        internal GridRows(GridControl grid)
        {
            this.grid = grid;
        }

        /// <summary>Removes rows from..to (both included, 1-based); the rows below move up.</summary>
        public void RemoveRange(int from, int to)
        {
            DataGridViewRowCollection rows = grid.View.Rows;
            for (int row = Math.Min(to, rows.Count); row >= Math.Max(from, 1); row--)
                rows.RemoveAt(row - 1);
            grid.ForgetSelection();
        }
    }

    /// <summary>What the user has selected: a row, by clicking one of its cells.</summary>
    public class GridSelections
    {
        private readonly GridControl grid;

        internal GridSelections(GridControl grid)
        {
            this.grid = grid;
        }

        public int Count
        {
            get { return grid.View.SelectedRows.Count; }
        }
    }
}
