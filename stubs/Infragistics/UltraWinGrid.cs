// Stand-in for Infragistics.Win.UltraWinGrid: an UltraGrid that shows its DataSource in a DataGridView,
// with the layout, band, column, row and cell members that FinLib calls and nothing else.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

namespace Infragistics.Win.UltraWinGrid
{
    public enum AllowAddNew { Default, Yes, No }

    public enum HeaderClickAction { Default, Select, SortSingle, SortMulti }

    public enum CellClickAction { Default, Edit, RowSelect, CellSelect }

    public delegate void InitializeLayoutEventHandler(object sender, InitializeLayoutEventArgs e);

    public class InitializeLayoutEventArgs : EventArgs
    {
        public InitializeLayoutEventArgs(UltraGridLayout layout) { Layout = layout; }
        public UltraGridLayout Layout { get; }
    }

    public class ColumnHeader
    {
        public string Caption = "";
    }

    public class UltraGridColumn
    {
        public string Key;
        public ColumnHeader Header = new ColumnHeader();
        public int Width = 100;
        public string Format = "";
        public bool Hidden;
        public Appearance CellAppearance = new Appearance();
        public ValueList ValueList;

        // The text a cell of this column shows for a value: its value list item, else the value in the column's format.
        public string TextOf(object value)
        {
            string text = ValueList?.TextOf(value);
            if (text != null) return text;
            if (value is IFormattable formattable && Format != "") return formattable.ToString(Format, null);
            return Convert.ToString(value);
        }
    }

    public class ColumnsCollection : List<UltraGridColumn>
    {
        public UltraGridColumn this[string key] => Find(c => string.Equals(c.Key, key, StringComparison.OrdinalIgnoreCase));
    }

    public class UltraGridBand
    {
        public int Index;
        public ColumnsCollection Columns = new ColumnsCollection();
    }

    public class UltraGridOverride
    {
        public AllowAddNew AllowAddNew;
        public DefaultableBoolean AllowDelete;
        public DefaultableBoolean AllowUpdate;
        public Appearance RowAppearance = new Appearance();
        public Appearance RowAlternateAppearance = new Appearance();
        public Appearance HeaderAppearance = new Appearance();
        public HeaderClickAction HeaderClickAction;
        public CellClickAction CellClickAction;
    }

    public class UltraGridLayout
    {
        public bool AutoFitColumns;
        public Appearance Appearance = new Appearance();
        public UltraGridOverride Override = new UltraGridOverride();
        public List<UltraGridBand> Bands = new List<UltraGridBand> { new UltraGridBand() };
        public UIElement UIElement;
    }

    public class UltraGridCell
    {
        private readonly UltraGridColumn column;
        private readonly DataRow row;

        public UltraGridCell(UltraGridColumn column, DataRow row)
        {
            this.column = column;
            this.row = row;
        }

        public object Value => row[column.Key];
        public string Text => column.TextOf(Value);
    }

    public class CellsCollection
    {
        private readonly UltraGridRow row;

        public CellsCollection(UltraGridRow row) { this.row = row; }

        public UltraGridCell this[UltraGridColumn column] => new UltraGridCell(column, row.DataRow);
        public UltraGridCell this[string key] => this[row.Band.Columns[key]];
    }

    public class UltraGridRow
    {
        public UltraGridRow(UltraGridBand band, DataRow dataRow)
        {
            Band = band;
            DataRow = dataRow;
            Cells = new CellsCollection(this);
        }

        public UltraGridBand Band { get; }
        public DataRow DataRow { get; }
        public CellsCollection Cells { get; }
    }

    public class RowsCollection : IEnumerable<UltraGridRow>
    {
        private readonly List<UltraGridRow> rows;

        public RowsCollection(List<UltraGridRow> rows) { this.rows = rows; }

        public int Count => rows.Count;
        public IEnumerator<UltraGridRow> GetEnumerator() => rows.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => rows.GetEnumerator();
    }

    public class UltraGrid : Control, ISupportInitialize
    {
        private readonly DataGridView grid = new DataGridView();
        private DataTable table;

        public event InitializeLayoutEventHandler InitializeLayout;

        public UltraGrid()
        {
            DisplayLayout.UIElement = new UIElement(RowAt, null);
            grid.Dock = DockStyle.Fill;
            // This stub grid is always read-only, with no add or delete rows, and it ignores the
            // Override settings AllowAddNew, AllowUpdate, AllowDelete, HeaderClickAction and
            // CellClickAction. The real UltraGrid follows them.
            grid.ReadOnly = true;
            grid.AllowUserToAddRows = false;
            grid.AllowUserToDeleteRows = false;
            grid.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            grid.MouseDown += (sender, e) => OnMouseDown(e);
            grid.DataBindingComplete += (sender, e) => ApplyLayout();
            grid.CellFormatting += Grid_CellFormatting;
            Controls.Add(grid);
        }

        public UltraGridLayout DisplayLayout { get; } = new UltraGridLayout();

        public object DataSource
        {
            get { return table; }
            set
            {
                // This stub accepts only a DataTable, and the cast throws for anything else. The
                // real UltraGrid also binds a DataSet, a DataView or a list.
                table = (DataTable)value;
                UltraGridBand band = DisplayLayout.Bands[0];
                band.Columns.Clear();
                foreach (DataColumn column in table.Columns)
                    band.Columns.Add(new UltraGridColumn { Key = column.ColumnName, Header = { Caption = column.ColumnName } });
                grid.DataSource = table;
                InitializeLayout?.Invoke(this, new InitializeLayoutEventArgs(DisplayLayout));
                ApplyLayout();
            }
        }

        public RowsCollection Rows
        {
            get
            {
                List<UltraGridRow> rows = new List<UltraGridRow>();
                if (table != null)
                    foreach (DataRowView view in table.DefaultView)
                        rows.Add(new UltraGridRow(DisplayLayout.Bands[0], view.Row));
                return new RowsCollection(rows);
            }
        }

        public void BeginInit() { }
        public void EndInit() { }

        private object RowAt(Point point)
        {
            DataGridView.HitTestInfo hit = grid.HitTest(point.X, point.Y);
            if (hit.RowIndex < 0 || hit.RowIndex >= grid.Rows.Count) return null;
            DataRowView view = grid.Rows[hit.RowIndex].DataBoundItem as DataRowView;
            return view == null ? null : new UltraGridRow(DisplayLayout.Bands[0], view.Row);
        }

        private void ApplyLayout()
        {
            UltraGridLayout layout = DisplayLayout;
            grid.AutoSizeColumnsMode = layout.AutoFitColumns ? DataGridViewAutoSizeColumnsMode.Fill : DataGridViewAutoSizeColumnsMode.None;
            // Of the appearances, only BackColor is applied here, and HeaderAppearance not at all.
            // The real grid also applies fore colors, fonts and header appearance.
            if (!layout.Appearance.BackColor.IsEmpty) grid.BackgroundColor = layout.Appearance.BackColor;
            if (!layout.Override.RowAppearance.BackColor.IsEmpty) grid.RowsDefaultCellStyle.BackColor = layout.Override.RowAppearance.BackColor;
            if (!layout.Override.RowAlternateAppearance.BackColor.IsEmpty)
                grid.AlternatingRowsDefaultCellStyle.BackColor = layout.Override.RowAlternateAppearance.BackColor;
            // Only the first band is laid out and shown here, while the real grid also shows child
            // bands of related data.
            foreach (UltraGridColumn column in layout.Bands[0].Columns)
            {
                DataGridViewColumn shown = grid.Columns[column.Key];
                if (shown == null) continue;
                shown.HeaderText = column.Header.Caption;
                shown.Width = column.Width;
                shown.Visible = !column.Hidden;
                shown.DefaultCellStyle.Format = column.Format;
                if (column.CellAppearance.TextHAlign == HAlign.Right) shown.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
                if (column.CellAppearance.TextHAlign == HAlign.Center) shown.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
            }
        }

        private void Grid_CellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
        {
            UltraGridColumn column = DisplayLayout.Bands[0].Columns[grid.Columns[e.ColumnIndex].DataPropertyName];
            if (column?.ValueList == null) return;
            e.Value = column.TextOf(e.Value);
            e.FormattingApplied = true;
        }
    }
}
