/*
 * Holds one spreadsheet sheet in memory as sparse grids keyed by row and column (cell values,
 * fonts, cell styles and per-cell type codes), plus a row and column layout store, and keeps them
 * aligned through set, insert, remove and auto-fit operations. Reading goes through the nested
 * SheetXmlHandler, which turns parse events for cells, columns, rows, panes and merges into calls
 * on the sheet and records other elements for later replay. LoadFromPackage then pulls related
 * parts (comments, notes, printer settings, drawings, tables, pivot tables) out of the package by
 * relationship type. Writing has two phases: WriteRelationships adds those parts and assigns
 * relationship ids, which WriteXml reads back when it writes drawing, legacy drawing, table and
 * page setup references. Type, font and style lookups share one cascade: cell first, then row,
 * then column, then a default.
 */
using System;
using System.Drawing;
using System.IO.Compression;
using System.Windows.Forms;
using System.Data;
using System.Collections.Generic;
using System.Web.Security;
using System.Security;
using System.Security.Cryptography;
using System.Runtime.CompilerServices;

namespace App.Failures
{
	internal class Worksheet
	{
		/// <summary>
		/// Display title, kept apart from the sheet name; only GetTitle and SetTitle touch it.
		/// </summary>
		private string title;
		/// <summary>
		/// Sheet name; GetTableReference puts it, passed through CellUtil.xm, in front of "!" in
		/// table references.
		/// </summary>
		private string name = "";
		/// <summary>
		/// Index this sheet is known by in the formula engine; every engine call in this class
		/// passes it so formulas land on the right sheet.
		/// </summary>
		private int sheetIndex = 0;
		private bool visible = true;
		private Workbook workbook = null;
		/// <summary>
		/// Cell values, usually strings, though SetCellValue can store the FontTable object it was
		/// given for a type that is neither 1 nor 2.
		/// </summary>
		private WrappedValueReader values = null;
		private CellGrid cellFonts = null;
		private CellGrid cellStyles = null;
		/// <summary>
		/// Per-cell type codes. BuildSheetData walks this grid rather than the values grid, so a
		/// cell is written out only if it has an entry here; ApplyDefaultStyle exists to create
		/// such entries.
		/// </summary>
		private CellGrid cellTypes = null;		
		/// <summary>
		/// Row and column layout: heights, widths, hidden flags, row and column fonts and styles,
		/// outline levels and row and column type codes.
		/// </summary>
		private Worksheet.CellStore layout = null;
		private MergedRanges mergedRanges = null;		
		private Worksheet.SheetXmlHandler xmlHandler = null;
		private ObjectList pivotTables = null;
		/// <summary>
		/// Frozen split position; CellRange2.Empty means no frozen pane, otherwise firstRow and
		/// firstColumn give the frozen row and column counts and equal lastRow and lastColumn.
		/// </summary>
		private CellRange2 frozenPane = CellRange2.Empty;
		/// <summary>
		/// Used wherever a column has no width of its own (width -1); a sheetFormatPr element with
		/// defaultColColumn overwrites it during parsing.
		/// </summary>
		private double defaultColumnWidth = CellUtil.gze;
		/// <summary>
		/// Used wherever a row has no height of its own (height -1); a sheetFormatPr element with
		/// defaultRowHeight overwrites it during parsing.
		/// </summary>
		private double defaultRowHeight = CellUtil.gzd;
		private FormulaEngine formulaEngine = null;
		private bool showNulls = true;
		private bool loaded = false;
		private RelationshipReader relationships = null;
		private CommentsPart comments = null;
		private VmlNoteWriter vmlNotes = null;
		private DrawingStore drawings = null;
		private PartRegistry tables = null;
		/// <summary>
		/// Relationship id of the notes drawing, set by WriteRelationships and read by WriteSheet
		/// when it writes the legacyDrawing element.
		/// </summary>
		private string legacyDrawingId = null;
		/// <summary>
		/// Relationship id of the drawing part, set by WriteRelationships and read by WriteSheet
		/// when it writes the drawing element.
		/// </summary>
		private string drawingId = null;
		private PrinterSettingsStore printerSettings = null;
		/// <summary>
		/// Only gates whether a recorded dataValidations element is written back when the layout is
		/// not preserved.
		/// </summary>
		private bool hasDataValidation = false;
		
		/// <summary>
		/// The handler, merged ranges, comments, notes and drawings all receive this sheet. The
		/// handler's constructor reads the workbook's shared strings and styles, so the workbook
		/// must be non-null and ready before a sheet is built. The formula engine comes from the
		/// workbook rather than being created here.
		/// </summary>
		public Worksheet(Workbook workbook, string name, int sheetIndex)
		{
			this.workbook = workbook;
			this.name = name;
			this.sheetIndex = sheetIndex;
			this.values = new WrappedValueReader();
			this.cellFonts = new CellGrid();
			this.cellStyles = new CellGrid();
			this.cellTypes = new CellGrid();
			this.layout = new Worksheet.CellStore();
			this.xmlHandler = new Worksheet.SheetXmlHandler(this);
			this.mergedRanges = new MergedRanges(this);
			this.formulaEngine = workbook.GetFormulaEngine();
			this.relationships = new RelationshipReader();
			this.comments = new CommentsPart(this);
			this.vmlNotes = new VmlNoteWriter(this);
			this.drawings = new DrawingStore(this);
			this.tables = new PartRegistry();
			this.printerSettings = new PrinterSettingsStore();
			this.pivotTables = new ObjectList();
		}
		
		/// <summary>
		/// Empties every store, then resets the handler, formula engine and related parts, so a
		/// cleared sheet can be loaded again from scratch.
		/// </summary>
		public void Clear()
		{
			this.values.Clear();
			this.cellFonts.Clear();
			this.cellStyles.Clear();
			this.cellTypes.Clear();
			this.layout.Clear();
			this.xmlHandler.Reset();
			this.mergedRanges.I();
			this.formulaEngine.Reset();
			this.relationships.Clear();
			this.comments.Reset();
			this.vmlNotes.ResetState();
			this.drawings.V();
			this.tables.Clear();
			// Printer settings are cleared only when they hold content, the same h() > 0 test
			// WriteRelationships uses to decide whether to write the part.
			if (this.printerSettings.h() > 0)
			{
				this.printerSettings.x();
			}
			// Each pivot table is reset before the list is cleared, so none is dropped while still
			// holding its loaded parts.
			for (int i = 0; i < this.pivotTables.O(); i++)
			{
				((SessionContext)this.pivotTables.a(i)).Reset();
			}
			this.pivotTables.Clear();
		}
		
		public Workbook GetWorkbook()
		{
			return this.workbook;
		}
		
		/// <summary>
		/// Reports the values grid's maximum row count, the limit SetRowCount sets, not the highest
		/// row that holds data.
		/// </summary>
		public int GetRowCount()
		{
			return this.values.GetMaxRowCount();
		}
		
		public int GetColumnCount()
		{
			return this.values.GetMaxColumnCount();
		}
		
		public string GetName()
		{
			return this.name;
		}
		
		public string GetTitle()
		{
			return this.title;
		}
		
		public bool IsVisible()
		{
			return this.visible;
		}
		
		public bool GetShowNulls()
		{
			return this.showNulls;
		}
		
		public int GetSheetIndex()
		{
			return this.sheetIndex;
		}
		
		public int GetMergedRangeCount()
		{
			return this.mergedRanges.q();
		}
		
		public CellRange2 GetMergedRange(int index)
		{
			if (index < 0 || index >= this.mergedRanges.q())
			{
				throw new ProcessingException(516, "Invalid MergedRange index.");
			}
			return this.mergedRanges.T(index);
		}
		
		/// <summary>
		/// Despite its name, returns the cell's type code from the cascade cell, row type, column
		/// type, or 0 when none is set. Example: no cell entry, row 4 has type 2 and column 1 has
		/// type 1, so GetStyleIndex(4, 1) returns 2.
		/// </summary>
		public int GetStyleIndex(int row, int column)
		{
			object obj = this.cellTypes.GetValue(row, column);
			if (obj == null)
			{
				obj = this.layout.GetRowType(row);
			}
			if (obj == null)
			{
				obj = this.layout.GetColumnType(column);
			}
			return (obj == null) ? 0 : ((int)obj);
		}
		/// <summary>
		/// Looks only at the range's top-left cell.
		/// </summary>
		public int GetRangeStyleIndex(CellRange2 range)
		{
			return GetStyleIndex(range.firstRow, range.firstColumn);
		}
		/// <summary>
		/// Maps the column style's format text, through CellUtil.xq, to a category; "date" gives 6
		/// and any other category goes through CellUtil.d. A column with no style gives 0.
		/// </summary>
		public int GetColumnDataType(int column)
		{
			CellStyle2 style = this.layout.GetColumnStyle(column);
            if (style != null)
            {
                string text = style.nR();
                string category = CellUtil.xq(text);
                if ("date".Equals(category))
                {
                    return 6;
                }
                return CellUtil.d(category);
            }
            return 0;
		}
		
		public bool IsLoaded()
		{
			return this.loaded;
		}
		
		public string GetLegacyDrawingId()
		{
			return this.legacyDrawingId;
		}
		
		public string GetDrawingId()
		{
			return this.drawingId;
		}
		
		/// <summary>
		/// Joins the rebuilt pageSetup element with the recorded sheetPr content; either part is
		/// empty when nothing was recorded for it.
		/// </summary>
		public string GetSheetPropertiesXml()
		{
			return this.xmlHandler.BuildPageSetup() + this.xmlHandler.GetElementContent("sheetPr");
		}
		
		/// <summary>
		/// True when the top-left cell has its own font or cell style; row and column formats are
		/// not considered.
		/// </summary>
		public bool HasCellFormat(CellRange2 range)
		{
			return this.cellFonts.GetValue(range.firstRow, range.firstColumn) != null || this.cellStyles.GetValue(range.firstRow, range.firstColumn) != null;
		}
		
		/// <summary>
		/// Height -1 is the unset marker, so any stored height, row font or row style on the
		/// range's first row counts as row layout.
		/// </summary>
		public bool HasRowLayout(CellRange2 range)
		{
			return this.layout.GetRowHeight(range.firstRow) != -1.0 || this.layout.GetRowFont(range.firstRow) != null || this.layout.GetRowCellStyle(range.firstRow) != null;
		}
		
		/// <summary>
		/// Width -1 is the unset marker, so any stored width, column font or column style on the
		/// range's first column counts as column layout.
		/// </summary>
		public bool HasColumnLayout(CellRange2 range)
		{
			return this.layout.GetColumnWidth(range.firstColumn) != -1.0 || this.layout.GetColumnFont(range.firstColumn) != null || this.layout.GetColumnCellStyle(range.firstColumn) != null;
		}
		
		public bool HasDrawingAt(CellRange2 range)
		{
			return this.drawings.j(range);
		}
		
		public bool HasDataValidation()
		{
			return this.hasDataValidation;
		}
		
		/// <summary>
		/// Type 1 cells are formatted through their number format: a cell with no font of its own
		/// uses "0", and text is reformatted only when the format's category is not "Unknown". Type
		/// 2 cells show "FALSE" for stored "0" and "TRUE" for any other text, including an empty
		/// one. All other types return the stored text unchanged.
		/// </summary>
		public string GetDisplayText(int row, int column)
		{
			int type = this.GetStyleIndex(row, column);
			string text = this.GetCellText(row, column);
			if (type == 1)
			{
				string format = "0";
				CellFont font = (CellFont)this.cellFonts.GetValue(row, column);
				if (font != null)
				{
					format = font.GetNumberFormat();
				}
				string category = StyleSheet.GetFormatCategory(format);
				if (!category.Equals("Unknown"))
				{
					text = CellUtil.F(category, format, text, this.formulaEngine.IsSuspended);
				}
			}
			if (type == 2)
			{
				if (text.Equals("0"))
				{
					return "FALSE";
				}
				return "TRUE";
			}
			else
			{
				return text;
			}
		}
		
		/// <summary>
		/// Returns "General" when the cell has no font or its number format is exactly "0";
		/// otherwise returns the format's category from StyleSheet, not the format code itself.
		/// </summary>
		public string GetFormatCode(CellRange2 range)
		{
			string text = "General";
			CellFont font = (CellFont)this.cellFonts.GetValue(range.firstRow, range.firstColumn);
			if (font != null)
			{
				string format = font.GetNumberFormat();
				if (format.Equals("0"))
				{
					return text;
				}
				text = StyleSheet.GetFormatCategory(format);
			}
			return text;
		}
		
		/// <summary>
		/// A missing value becomes an empty string, so callers never get null from here.
		/// </summary>
		public string GetCellText(int row, int column)
		{
			object obj = this.values.GetValue(row, column);
			return (obj == null) ? "" : ((string)obj);
		}
		
		public object GetCellValue(int row, int column)
		{
			return this.values.GetValue(row, column);
		}
		
		/// <summary>
		/// With showNulls on, a missing value becomes ""; with it off, null is passed through to
		/// the caller.
		/// </summary>
		public string GetRangeText(CellRange2 range)
		{
			string text = (string)this.values.GetValue(range.firstRow, range.firstColumn);
			if (this.showNulls)
			{
				return (text == null) ? "" : text;
			}
			return text;
		}
		
		/// <summary>
		/// Same null handling as GetRangeText, but reads the values grid's GetText rather than the
		/// stored object.
		/// </summary>
		public string GetRangeRawText(CellRange2 range)
		{
			string text = this.values.GetText(range.firstRow, range.firstColumn);
			if (this.showNulls)
			{
				return (text == null) ? "" : text;
			}
			return text;
		}
		
		/// <summary>
		/// Tests whole rows from firstRow over the range's row count; the range's columns play no
		/// part. An empty range (row count 0) returns true.
		/// </summary>
		public bool IsRangeEmpty(CellRange2 range)
		{
			int end = range.GetRowCount() + range.firstRow;
			int row = range.firstRow;
			while (row < end)
			{
				if (!this.values.IsRowEmpty(row))
				{
					return false;
				}
				row++;
			}
			return true;
		}
		
		/// <summary>
		/// Converts row heights from points to pixels (points × dpi / 72) and returns -1 as soon as
		/// one row in the run differs. Example: 15 points at 96 dpi gives (int)20.0 = 20 for every
		/// row, so the result is 20. With count 1 the loop never runs, so -1 cannot come back.
		/// </summary>
		public int GetUniformRowHeight(int row, int count)
		{
			int dpi = this.workbook.GetDpi();
			int height = (int)(this.GetRowHeight(row) * (double)dpi / 72.0);
			for (int i = row + 1; i < row + count; i++)
			{
				int other = (int)(this.GetRowHeight(i) * (double)dpi / 72.0);
				if (other != height)
				{
					return -1;
				}
			}
			return height;
		}
		
		/// <summary>
		/// A stored height of -1 (the unset marker, tested as height + 1 == 0) falls back to the
		/// sheet default.
		/// </summary>
		private double GetRowHeight(int row)
		{
			double height = this.layout.GetRowHeight(row);
			if (height + 1.0 == 0.0)
			{
				height = this.defaultRowHeight;
			}
			return height;
		}
		
		/// <summary>
		/// Scales widths by the workbook's default column width and returns -1 if any column in the
		/// run differs. Example: width 8.43 with a unit of 7 gives (int)59.01 = 59. As with rows,
		/// count 1 never returns -1.
		/// </summary>
		public int GetUniformColumnWidth(int column, int count)
		{
			int unit = this.workbook.GetDefaultColumnWidth();
			int width = (int)(this.GetColumnWidth(column) * (double)unit);
			for (int i = column + 1; i < column + count; i++)
			{
				int other = (int)(this.GetColumnWidth(i) * (double)unit);
				if (other != width)
				{
					return -1;
				}
			}
			return width;
		}
		
		/// <summary>
		/// Width -1 means no width was stored, so the sheet default is used.
		/// </summary>
		private double GetColumnWidth(int column)
		{
			double width = this.layout.GetColumnWidth(column);
			if (width + 1.0 == 0.0)
			{
				width = this.defaultColumnWidth;
			}
			return width;
		}
		
		public CellStyle2 GetColumnStyle(int column)
		{
			return this.layout.GetColumnStyle(column);
		}
		
		public string GetValueKeys()
		{
			return this.values.GetDimension();
		}
		
		/// <summary>
		/// Starts from the type grid's dimension, then widens its columns to include every column
		/// that has a layout entry, even a column with no typed cells. The layout's scan cursor is
		/// shared, so it is set to 0 first.
		/// </summary>
		public string GetDimensionRef()
		{
			CellRange2 range = new CellRange2(0, 0);
			CellRange2.ParseInto(this.cellTypes.GetDimension(), range);
			int[] indexes = new int[1];
			Worksheet.CellStore.ColumnEntry[] entries = new Worksheet.CellStore.ColumnEntry[1];
			this.layout.SetScanCursor(0);
			while (this.layout.ScanNext(indexes, entries, 1))
			{
				if (indexes[0] < range.firstColumn)
				{
					range.firstColumn = indexes[0];
				}
				if (indexes[0] > range.lastColumn)
				{
					range.lastColumn = indexes[0];
				}
			}
			return range.ToReference();
		}
		
		/// <summary>
		/// Walks the values in the single row from column 0 to 16383 and keeps the largest column
		/// seen. An empty row also returns 0, the same as a row whose only value is in column 0.
		/// </summary>
		public int GetLastColumnInRow(int row)
		{
			int[] rows = new int[1];
			int[] columns = new int[1];
			object[] cellValues = new object[1];
			int last = 0;
			this.values.RestoreCursor(new CellRange2(row, 0, row, 16383));
			while (this.values.MoveNext(rows, columns, cellValues))
			{
				if (columns[0] > last)
				{
					last = columns[0];
				}
			}
			return last;
		}
		
		/// <summary>
		/// Walks the values in one column from row 0 to 1048575 and keeps the largest row seen; an
		/// empty column returns 0.
		/// </summary>
		public int GetLastRowInColumn(int column)
		{
			int[] rows = new int[1];
			int[] columns = new int[1];
			object[] cellValues = new object[1];
			int last = 0;
			this.values.RestoreCursor(new CellRange2(0, column, 1048575, column));
			while (this.values.MoveNext(rows, columns, cellValues))
			{
				if (rows[0] > last)
				{
					last = rows[0];
				}
			}
			return last;
		}
		
		public void SetName(string text)
		{
			this.name = text;
		}		
		public void SetTitle(string text)
		{
			this.title = text;
		}
		
		public void SetVisible(bool flag)
		{
			this.visible = flag;
		}
		
		public void SetShowNulls(bool flag)
		{
			this.showNulls = flag;
		}
		
		/// <summary>
		/// Accepts 0 through 1048575 and applies the limit to every grid and to the layout, which
		/// trims row entries past the limit.
		/// </summary>
		public void SetRowCount(int count)
		{
			if (count < 0 || count > 1048575)
			{
				throw new ProcessingException(503, "Invalid row count. Valid values are 1-" + 1048575 + ".");
			}
			this.values.SetMaxRowCount(count);
			this.cellFonts.SetMaxRowCount(count);
			this.layout.SetRowLimit(count);
			this.cellTypes.SetMaxRowCount(count);
			this.cellStyles.SetMaxRowCount(count);
		}
		
		/// <summary>
		/// Accepts 0 through 16383 and applies the limit to every grid and to the layout, which
		/// trims column entries past the limit.
		/// </summary>
		public void SetColumnCount(int count)
		{
			if (count < 0 || count > 16383)
			{
				throw new ProcessingException(504, "Invalid column count. Valid values are 1-" + 16383 + ".");
			}
			this.values.SetMaxColumnCount(count);
			this.cellFonts.SetMaxColumnCount(count);
			this.layout.SetColumnLimit(count);
			this.cellTypes.SetMaxColumnCount(count);
			this.cellStyles.SetMaxColumnCount(count);
		}
		
		/// <summary>
		/// Each assignment is followed by formulaEngine.RemoveCell for the same cell, so a typed
		/// value replaces whatever formula that cell had. A single cell is set directly. mergeState
		/// 0 sets the first cell of each range from mergedRanges.e, then every cell of each block
		/// from mergedRanges.F. States 1 and 2 take their parts from N or q and expand each part
		/// through F in the same way.
		/// </summary>
		public void SetRangeValue(CellRange2 range, string text)
		{
			if (range.IsSingleCell())
			{
				this.SetCellValue(range.firstRow, range.firstColumn, text);
				this.formulaEngine.RemoveCell(this.sheetIndex, range.firstRow, range.firstColumn, text);
				return;
			}
			if (range.mergeState == 0)
			{
				ObjectList cells = this.mergedRanges.e(range);
				for (int i = 0; i < cells.O(); i++)
				{
					CellRange2 cell = (CellRange2)cells.a(i);
					this.SetCellValue(cell.firstRow, cell.firstColumn, text);
					this.formulaEngine.RemoveCell(this.sheetIndex, cell.firstRow, cell.firstColumn, text);
				}
				ObjectList blocks = this.mergedRanges.F(range);
				for (int j = 0; j < blocks.O(); j++)
				{
					CellRange2 block = (CellRange2)blocks.a(j);
					for (int k = block.firstRow; k <= block.lastRow; k++)
					{
						for (int l = block.firstColumn; l <= block.lastColumn; l++)
						{
							this.SetCellValue(k, l, text);
							this.formulaEngine.RemoveCell(this.sheetIndex, k, l, text);
						}
					}
				}
				return;
			}
			ObjectList parts = new ObjectList();
			if (range.mergeState == 1)
			{
				parts = this.mergedRanges.N(range);
			}
			if (range.mergeState == 2)
			{
				parts = this.mergedRanges.q(range);
			}
			ObjectList singleCells = this.mergedRanges.e(range);
			for (int m = 0; m < singleCells.O(); m++)
			{
				CellRange2 cell = (CellRange2)singleCells.a(m);
				this.SetCellValue(cell.firstRow, cell.firstColumn, text);
				this.formulaEngine.RemoveCell(this.sheetIndex, cell.firstRow, cell.firstColumn, text);
			}
			for (int n = 0; n < parts.O(); n++)
			{
				CellRange2 part = (CellRange2)parts.a(n);
				ObjectList partBlocks = this.mergedRanges.F(part);
				for (int b = 0; b < partBlocks.O(); b++)
				{
					CellRange2 block = (CellRange2)partBlocks.a(b);
					for (int r = block.firstRow; r <= block.lastRow; r++)
					{
						for (int c = block.firstColumn; c <= block.lastColumn; c++)
						{
							this.SetCellValue(r, c, text);
							this.formulaEngine.RemoveCell(this.sheetIndex, r, c, text);
						}
					}
				}
			}
		}
		
		/// <summary>
		/// Stores a value under the cell's effective type. First, a number format other than empty,
		/// "0", General or Text forces type 1. When the type came from the row, the column or the 0
		/// default, it is written onto the cell so the cell gets a type entry and BuildSheetData
		/// will emit it. Type 1 goes through StoreNumericValue; type 2 is stored as "0" or "1"; any
		/// other type stores the original object, which may be a FontTable.
		/// </summary>
		public void SetCellValue(int row, int column, object value)
		{
			string format = this.GetEffectiveFont(row, column).GetNumberFormat();
			if (format.Length > 0 && !format.Equals("0"))
			{
				string category = StyleSheet.GetFormatCategory(format);
				if (!category.Equals("General") && !category.Equals("Text"))
				{
					this.cellTypes.SetValue(row, column, 1);
				}
			}
			bool inherited = false;
			object typeValue = this.cellTypes.GetValue(row, column);
			if (typeValue == null)
			{
				inherited = true;
				typeValue = this.layout.GetRowType(row);
			}
			if (typeValue == null)
			{
				typeValue = this.layout.GetColumnType(column);
			}
			if (typeValue == null)
			{
				typeValue = 0;
			}
            if (inherited)
            {
                this.cellTypes.SetValue(row, column, typeValue);
            }
			int type = (int)typeValue;
			string text = null;
			// A FontTable contributes only its Tag to the type 1 and type 2 paths; any other value
			// must be a string, because the cast throws for other types.
			if (value is FontTable)
			{
				text = ((FontTable)value).Tag;
			}
			else
			{
				text = (string)value;
			}
            if (type == 1)
            {
                this.StoreNumericValue(text, row, column);
                return;
            }
            if (type == 2)
            {
                // Stored "0", or text that PathUtil.w matches against "false", becomes "0";
                // anything else becomes "1". Example: "0" stores "0" and "yes" stores "1".
                if (text.Equals("0") || PathUtil.w(text, "false"))
                {
                    this.values.SetValue(row, column, "0");
                    return;
                }
                this.values.SetValue(row, column, "1");
                return;
            }
            else
            {
                this.values.SetValue(row, column, value);
            }
		}
		
		/// <summary>
		/// mergeState 0 sets the type on every cell of the rectangle. State 1 records a column type
		/// and state 2 a row type in the layout, then overwrites existing cell entries inside each
		/// merged part. Any other state leaves the sheet unchanged.
		/// </summary>
		public void ApplyStyle(CellRange2 range, int type)
		{
			if (range.mergeState == 0)
			{
				for (int i = range.firstRow; i <= range.lastRow; i++)
				{
					for (int j = range.firstColumn; j <= range.lastColumn; j++)
					{
						this.SetCellStyleIndex(i, j, type);
					}
				}
				return;
			}
			if (range.mergeState == 1)
			{
				ObjectList parts = this.mergedRanges.N(range);
				// Column types rank below row types in the cascade, so the loop below writes the
				// new type directly onto cells of rows that have a row type; without that, those
				// rows' types would still win for these columns.
				this.layout.SetColumnType(range.firstColumn, range.GetColumnCount(), type);
				for (int k = 0; k < parts.O(); k++)
				{
					CellRange2 part = (CellRange2)parts.a(k);
					this.FillRange(part, this.cellTypes, type);
					int[] indexes = new int[1];
					object[] entries = new object[1];
					// The scan walks the row-type list (kind 2) from the part's first row and
					// stops after its last row.
					this.layout.SetScanCursor(part.firstRow);
					while (this.layout.ScanNext(indexes, entries, 2))
					{
						if (indexes[0] > part.lastRow)
						{
							break;
						}
						for (int l = part.firstColumn; l <= part.lastColumn; l++)
						{
							this.cellTypes.SetValue(indexes[0], l, type);
						}
					}
				}
				return;
			}
			if (range.mergeState == 2)
			{
				ObjectList parts = this.mergedRanges.q(range);
				this.layout.SetRowType(range.firstRow, range.GetRowCount(), type);
				for (int m = 0; m < parts.O(); m++)
				{
					CellRange2 part = (CellRange2)parts.a(m);
					this.FillRange(part, this.cellTypes, type);
				}
			}
		}
		
		/// <summary>
		/// Stores the type, then brings an existing value into line with it: type 1 reparses it
		/// through StoreNumericValue and type 2 reduces it to "0" or "1". Other types leave the
		/// value as stored.
		/// </summary>
		public void SetCellStyleIndex(int row, int column, int type)
		{
			this.cellTypes.SetValue(row, column, type);
            if (type == 1 || type == 2)
            {
                string text = (string)this.values.GetValue(row, column);
                if (text != null)
                {
                    if (type == 1)
                    {
                        this.StoreNumericValue(text, row, column);
                    }
                    if (type == 2)
                    {
                        if (text.Equals("0") || PathUtil.w(text, "false"))
                        {
                            this.values.SetValue(row, column, "0");
                            return;
                        }
                        this.values.SetValue(row, column, "1");
                    }
                }
            }
		}
		
		/// <summary>
		/// Splits the combined style into its font and its cell style and stores each in its own
		/// grid. ApplyDefaultStyle then gives the cell a type entry so it is written out.
		/// </summary>
		public void SetCellFormat(int row, int column, CellStyle2 style)
		{
			this.cellFonts.SetValue(row, column, style.T());
			this.cellStyles.SetValue(row, column, style.d());
			this.ApplyDefaultStyle(row, column);
		}
		
		/// <summary>
		/// Giving column 0 of each affected row a type entry makes BuildSheetData reach the row and
		/// write its row element with the new height.
		/// </summary>
		public void SetRowHeight(int row, int count, double height, bool customHeight, bool hidden)
		{
			this.layout.SetRowHeight(row, count, height, customHeight, hidden);
			for (int i = 0; i < count; i++)
			{
				this.ApplyDefaultStyle(row + i, 0);
			}
		}
		
		/// <summary>
		/// Despite its name, stores the style as the row style of row index; the row parser uses it
		/// for rows marked customFormat. Column 0 of that row gets a type entry so the row is
		/// written.
		/// </summary>
		public void SetColumnStyle(int index, CellStyle2 style)
		{
			this.layout.SetRowStyle(index, style);
			this.ApplyDefaultStyle(index, 0);
		}
		
		public void SetColumnWidth(int column, int count, double width, bool customWidth, bool hidden)
		{
			this.layout.SetColumnWidth(column, count, width, customWidth, hidden);
		}
		
		public void SetColumnFormat(int column, CellStyle2 style)
		{
			this.layout.SetColumnStyle(column, style);
		}
		
		/// <summary>
		/// Comments are keyed by the value CellUtil.O builds from row and column; HasComment,
		/// GetComment and RemoveComment use the same key.
		/// </summary>
		public void SetComment(int row, int column, VmlNoteWriter.NoteShape shape)
		{
			this.comments.SetShiftListener(CellUtil.O(row, column), shape);
		}
		
		public void SetHasDataValidation(bool hidden)
		{
			this.hasDataValidation = hidden;
		}
		
		/// <summary>
		/// Returns null when the cell has neither font nor style of its own, so row and column
		/// formats are not merged in here.
		/// </summary>
		public CellStyle2 GetCellFormat(int row, int column)
		{
			CellFont font = (CellFont)this.cellFonts.GetValue(row, column);
			CellStyle style = (CellStyle)this.cellStyles.GetValue(row, column);
			if (font == null && style == null)
			{
				return null;
			}
			return new CellStyle2(font, style);
		}
		
		/// <summary>
		/// Works on column positions throughout: every grid and the layout open count empty columns
		/// at index. When index &gt; 0 and recalculation is enabled, the new columns copy the left
		/// neighbour's per-cell fonts, width and column font, and take a style merged with the
		/// right neighbour's. Merged ranges and the frozen pane are then shifted.
		/// </summary>
		public void InsertRowsAt(int index, int count)
		{
			this.values.InsertColumns(index, count);
			this.cellFonts.InsertColumns(index, count);
			this.layout.InsertColumns(index, count);
			this.cellTypes.InsertColumns(index, count);
			this.cellStyles.InsertColumns(index, count);
			this.comments.InsertRows(index, count);
			if (index > 0 && this.workbook.GetRecalcEnabled())
			{
				int[] rows = new int[1];
				int[] columns = new int[1];
				object[] cellValues = new object[1];
				// Scans column index - 1 over all rows; each font found is cloned into every new
				// column of that row so the inserted cells do not share one font object.
				this.cellFonts.RestoreCursor(new CellRange2(0, index - 1, 1048575, index - 1));
				while (this.cellFonts.MoveNext(rows, columns, cellValues))
				{
					CellFont font = (CellFont)cellValues[0];
					if (font != null)
					{
						for (int i = 0; i < count; i++)
						{
							this.cellFonts.SetValue(rows[0], index + i, font.Clone());
							this.ApplyDefaultStyle(rows[0], index + i);
						}
					}
				}
				this.cellStyles.RestoreCursor(new CellRange2(0, index - 1, 1048575, index - 1));
				while (this.cellStyles.MoveNext(rows, columns, cellValues))
				{
					CellStyle previous = (CellStyle)cellValues[0];
					// The right neighbour now sits at index + count because of the insert;
					// MergeStyles keeps the left style's parts and blanks those that differ.
					CellStyle next = (CellStyle)this.cellStyles.GetValue(rows[0], index + count);
					if (previous != null && next != null)
					{
						CellStyle merged = this.MergeStyles(next, previous);
						for (int j = 0; j < count; j++)
						{
							this.cellStyles.SetValue(rows[0], index + j, merged.Clone());
							this.ApplyDefaultStyle(rows[0], index + j);
						}
					}
				}
				CellStyle previousColumnStyle = this.layout.GetColumnCellStyle(index - 1);
				CellStyle nextColumnStyle = this.layout.GetColumnCellStyle(index + count);
				if (previousColumnStyle != null && nextColumnStyle != null)
				{
					CellStyle mergedColumnStyle = this.MergeStyles(previousColumnStyle, nextColumnStyle);
					for (int k = 0; k < count; k++)
					{
						this.layout.SetColumnCellStyle(index + k, mergedColumnStyle.Clone());
					}
				}
				CellFont columnFont = this.layout.GetColumnFont(index - 1);
				if (columnFont != null)
				{
					for (int l = 0; l < count; l++)
					{
						this.layout.SetColumnFont(index + l, columnFont.Clone());
					}
				}
				Worksheet.CellStore.ColumnEntry column = this.layout.GetColumn(index - 1);
				if (column != null)
				{
					this.layout.SetColumnWidth(index, count, column.Width, column.CustomWidth, column.Hidden);
				}
			}
			// Ranges starting at or after index move right by count; ranges that index cuts
			// through grow by count. Example: columns 2–4 with 2 inserted at 3 become 2–6, and
			// with 2 inserted at 2 become 4–6.
			for (int m = 0; m < this.mergedRanges.q(); m++)
			{
				CellRange2 range = this.mergedRanges.T(m);
				if (index <= range.firstColumn)
				{
					range.firstColumn += count;
					range.lastColumn += count;
				}
				else
				{
					if (index > range.firstColumn && index <= range.lastColumn)
					{
						range.lastColumn += count;
					}
				}
			}
			// A frozen column beyond index moves right by count but is clamped to the last column.
			// Example: frozen at 3, 2 inserted at 1, gives 5.
			if (!CellRange2.Empty.Equals(this.frozenPane) && this.frozenPane.firstColumn > index)
			{
				if (this.frozenPane.firstColumn + count >= this.GetColumnCount())
				{
					this.frozenPane.firstColumn = (this.frozenPane.lastColumn = this.GetColumnCount() - 1);
					return;
				}
				this.frozenPane.firstColumn = (this.frozenPane.lastColumn = this.frozenPane.firstColumn + count);
			}
		}
		
		/// <summary>
		/// Mirror image of InsertRowsAt on row positions: the grids open count empty rows at index,
		/// and the row above supplies fonts, height and row font while styles merge with the row
		/// below. Merged ranges and frozen rows are then shifted.
		/// </summary>
		public void InsertColumnsAt(int index, int count)
		{
			this.values.InsertRows(index, count);
			this.cellFonts.InsertRows(index, count);
			this.layout.InsertRows(index, count);
			this.cellTypes.InsertRows(index, count);
			this.cellStyles.InsertRows(index, count);
			this.comments.InsertColumns(index, count);
			if (index > 0 && this.workbook.GetRecalcEnabled())
			{
				int[] rows = new int[1];
				int[] columns = new int[1];
				object[] cellValues = new object[1];
				this.cellFonts.RestoreCursor(new CellRange2(index - 1, 0, index - 1, 16383));
				while (this.cellFonts.MoveNext(rows, columns, cellValues))
				{
					CellFont font = (CellFont)cellValues[0];
					if (font != null)
					{
						for (int i = 0; i < count; i++)
						{
							this.cellFonts.SetValue(index + i, columns[0], font.Clone());
							this.ApplyDefaultStyle(index + i, columns[0]);
						}
					}
				}
				this.cellStyles.RestoreCursor(new CellRange2(index - 1, 0, index - 1, 16383));
				while (this.cellStyles.MoveNext(rows, columns, cellValues))
				{
					CellStyle previous = (CellStyle)cellValues[0];
					CellStyle next = (CellStyle)this.cellStyles.GetValue(index + count, columns[0]);
					if (previous != null && next != null)
					{
						CellStyle merged = this.MergeStyles(next, previous);
						for (int j = 0; j < count; j++)
						{
							// Unlike the other copy loops, one merged style object is stored in
							// every new row rather than a clone for each.
							this.cellStyles.SetValue(index + j, columns[0], merged);
							this.ApplyDefaultStyle(index + j, columns[0]);
						}
					}
				}
				CellStyle previousRowStyle = this.layout.GetRowCellStyle(index - 1);
				CellStyle nextRowStyle = this.layout.GetRowCellStyle(index + count);
				if (previousRowStyle != null && nextRowStyle != null)
				{
					CellStyle mergedRowStyle = this.MergeStyles(previousRowStyle, nextRowStyle);
					for (int k = 0; k < count; k++)
					{
						this.layout.SetRowCellStyle(index + k, mergedRowStyle.Clone());
					}
				}
				CellFont rowFont = this.layout.GetRowFont(index - 1);
				if (rowFont != null)
				{
					for (int l = 0; l < count; l++)
					{
						this.layout.SetRowFont(index + l, rowFont.Clone());
					}
				}
				Worksheet.CellStore.RowEntry row = this.layout.GetRow(index - 1);
				if (row != null)
				{
					this.layout.SetRowHeight(index, count, row.Height, row.CustomHeight, row.Hidden);
				}
			}
			for (int m = 0; m < this.mergedRanges.q(); m++)
			{
				CellRange2 range = this.mergedRanges.T(m);
				if (index <= range.firstRow)
				{
					range.firstRow += count;
					range.lastRow += count;
				}
				else
				{
					if (index > range.firstRow && index <= range.lastRow)
					{
						range.lastRow += count;
					}
				}
			}
			// A frozen row beyond index moves down by count, clamped to the last row index.
			if (!CellRange2.Empty.Equals(this.frozenPane) && this.frozenPane.firstRow > index)
			{
				if (this.frozenPane.firstRow + count >= this.GetRowCount())
				{
					this.frozenPane.firstRow = (this.frozenPane.lastRow = this.GetRowCount() - 1);
					return;
				}
				this.frozenPane.firstRow = (this.frozenPane.lastRow = this.frozenPane.firstRow + count);
			}
		}
		
		/// <summary>
		/// Deletes count column positions from every grid, the layout and the comments. It then
		/// adjusts merged ranges against removed, a range over all rows and the deleted columns,
		/// and finally the frozen pane.
		/// </summary>
		public void RemoveRows(int index, int count)
		{
			this.values.RemoveColumns(index, count);
			this.cellFonts.RemoveColumns(index, count);
			this.layout.RemoveColumns(index, count);
			this.cellTypes.RemoveColumns(index, count);
			this.cellStyles.RemoveColumns(index, count);
			this.comments.DeleteRows(index, count);
			CellRange2 removed = new CellRange2(0, index, this.GetRowCount(), index + count - 1, 1);
			for (int i = 0; i < this.mergedRanges.q(); i++)
			{
				CellRange2 range = this.mergedRanges.T(i);
				// Ranges for which MergedRanges.e(removed, range) holds are dropped; i is stepped
				// back so the range that moves into that slot is not skipped.
				if (MergedRanges.e(removed, range))
				{
					this.mergedRanges.M(range);
					i--;
				}
				else
				{
					if (removed.lastColumn < range.firstColumn)
					{
						range.firstColumn -= count;
						range.lastColumn -= count;
					}
					else
					{
						// The deleted columns end inside the range: it loses count columns and its
						// start moves to index if index is further left. Example: range 5–9,
						// delete 4 at 3 (columns 3–6), gives 3–5, matching columns 7–9 moved down
						// by 4.
						if (removed.lastColumn >= range.firstColumn && removed.lastColumn <= range.lastColumn)
						{
							range.lastColumn -= count;
							range.firstColumn = ((index < range.firstColumn) ? index : range.firstColumn);
						}
						else
						{
							if (removed.firstColumn >= range.firstColumn && removed.firstColumn <= range.lastColumn)
							{
								range.lastColumn = ((removed.lastColumn > range.lastColumn) ? removed.firstColumn : (range.lastColumn - count));
							}
						}
					}
				}
			}
			// A frozen column beyond index moves left by count. Because it exceeds index here it
			// is at least 1, so a shift that would reach 0 or below leaves it at 1. Example:
			// frozen at 2, delete 3 at 0, gives 1.
			if (!CellRange2.Empty.Equals(this.frozenPane) && this.frozenPane.firstColumn > index)
			{
				if (this.frozenPane.firstColumn - count <= 0)
				{
					this.frozenPane.firstColumn = (this.frozenPane.lastColumn = ((this.frozenPane.firstColumn == 0) ? 0 : 1));
					return;
				}
				this.frozenPane.firstColumn = (this.frozenPane.lastColumn = this.frozenPane.firstColumn - count);
			}
		}
		
		/// <summary>
		/// Mirror image of RemoveRows on row positions: removed covers all columns of the deleted
		/// rows with mergeState 2, and merged ranges and frozen rows are adjusted the same way.
		/// </summary>
		public void RemoveColumns(int index, int count)
		{
			this.values.RemoveRows(index, count);
			this.cellFonts.RemoveRows(index, count);
			this.layout.RemoveRows(index, count);
			this.cellTypes.RemoveRows(index, count);
			this.cellStyles.RemoveRows(index, count);
			this.comments.DeleteColumns(index, count);
			CellRange2 removed = new CellRange2(index, 0, index + count - 1, this.GetColumnCount(), 2);
			for (int i = 0; i < this.mergedRanges.q(); i++)
			{
				CellRange2 range = this.mergedRanges.T(i);
				if (MergedRanges.e(removed, range))
				{
					this.mergedRanges.M(range);
					i--;
				}
				else
				{
					if (removed.lastRow < range.firstRow)
					{
						range.firstRow -= count;
						range.lastRow -= count;
					}
					else
					{
						if (removed.lastRow >= range.firstRow && removed.lastRow <= range.lastRow)
						{
							range.lastRow -= count;
							range.firstRow = ((index < range.firstRow) ? index : range.firstRow);
						}
						else
						{
							if (removed.firstRow >= range.firstRow && removed.firstRow <= range.lastRow)
							{
								range.lastRow = ((removed.lastRow > range.lastRow) ? removed.firstRow : (range.lastRow - count));
							}
						}
					}
				}
			}
			if (!CellRange2.Empty.Equals(this.frozenPane) && this.frozenPane.firstRow > index)
			{
				if (this.frozenPane.firstRow - count <= 0)
				{
					this.frozenPane.firstRow = (this.frozenPane.lastRow = ((this.frozenPane.firstRow == 0) ? 0 : 1));
					return;
				}
				this.frozenPane.firstRow = (this.frozenPane.lastRow = this.frozenPane.firstRow - count);
			}
		}
		
		/// <summary>
		/// Despite its name, fits the width of each column in the range: it starts from the
		/// column's current pixel width and widens it to the widest measured display text. The
		/// result is stored as a custom width in units of the workbook's default column width. A
		/// column with no values keeps its width but is marked custom.
		/// </summary>
		public void AutoFitRows(CellRange2 range)
		{
			int[] rows = new int[1];
			int[] columns = new int[1];
			object[] cellValues = new object[1];
			int dpi = this.workbook.GetDpi();
			for (int i = range.firstColumn; i <= range.lastColumn; i++)
			{
				int width = this.GetUniformColumnWidth(i, 1);
				this.values.RestoreCursor(new CellRange2(0, i, 1048575, i));
				while (this.values.MoveNext(rows, columns, cellValues))
				{
					string text = this.GetDisplayText(rows[0], columns[0]);
					CellFont font = this.GetEffectiveFont(rows[0], columns[0]);
					if (text.Length > 0)
					{
						int textWidth = CellUtil.q(font.GetFontName(), (int)font.GetFontSize(), dpi, text);
						if (textWidth > width)
						{
							width = textWidth;
						}
					}
				}
				this.SetColumnWidth(i, 1, (double)width / (double)this.workbook.GetDefaultColumnWidth(), true, false);
			}
		}
		
		/// <summary>
		/// Despite its name, fits the height of each row in the range to its tallest measured
		/// display text. The pixel result is converted back to points (pixels × 72 / dpi), so 20
		/// pixels at 96 dpi becomes 15 points, and stored as a custom height.
		/// </summary>
		public void AutoFitColumns(CellRange2 range)
		{
			int[] rows = new int[1];
			int[] columns = new int[1];
			object[] cellValues = new object[1];
			int dpi = this.workbook.GetDpi();
			for (int i = range.firstRow; i <= range.lastRow; i++)
			{
				int height = this.GetUniformRowHeight(i, 1);
				this.values.RestoreCursor(new CellRange2(i, 0, i, 16383));
				while (this.values.MoveNext(rows, columns, cellValues))
				{
					string text = this.GetDisplayText(rows[0], columns[0]);
					CellFont font = this.GetEffectiveFont(rows[0], columns[0]);
					if (text.Length > 0)
					{
						int textHeight = CellUtil.b(font.GetFontName(), (int)font.GetFontSize(), dpi, text);
						if (textHeight > height)
						{
							height = textHeight;
						}
					}
				}
				this.SetRowHeight(i, 1, (double)height * 72.0 / (double)this.workbook.GetDpi(), true, false);
			}
		}
		
		/// <summary>
		/// Parsing runs through the handler's event methods; loaded is set only if F returns
		/// without throwing.
		/// </summary>
		public void Load(LogWriterBase reader)
		{
			this.xmlHandler.F(reader);
			this.loaded = true;
		}
		
		/// <summary>
		/// preserveLayout replays recorded elements in their original order; otherwise a fixed
		/// element order is written.
		/// </summary>
		public void WriteXml(XmlBuilder builder, bool preserveLayout)
		{
			this.xmlHandler.WriteSheet(builder, preserveLayout);
		}
		
		/// <summary>
		/// Reads the sheet's relationships, if that entry exists, then loads each related part
		/// found by relationship type. Every part path is rebuilt under a fixed folder from the
		/// part of the target that PathUtil.K takes from its last slash, and a part whose entry is
		/// missing is skipped without error.
		/// </summary>
		public void LoadFromPackage(ZipPackageWriter package, string path)
		{
			if (package.HasEntry(path))
			{
				this.relationships.F(package.OpenProgressStream(path));
			}
			string commentsPath = this.relationships.GetTargetByType(4);
			if (!StringUtil2.TU(commentsPath))
			{
				commentsPath = "xl" + PathUtil.K(commentsPath, commentsPath.LastIndexOf("/"));
				if (package.HasEntry(commentsPath))
				{
					this.comments.F(package.OpenProgressStream(commentsPath));
				}
			}
			string vmlPath = this.relationships.GetTargetByType(6);
			if (!StringUtil2.TU(vmlPath))
			{
				vmlPath = "xl/drawings" + PathUtil.K(vmlPath, vmlPath.LastIndexOf("/"));
				if (package.HasEntry(vmlPath))
				{
					this.vmlNotes.F(package.OpenProgressStream(vmlPath));
				}
			}
			// Printer settings are read through a ProgressLogWriter into a buffer; any exception
			// from loading that buffer is rethrown as a ProcessingException.
			string printerPath = this.relationships.GetTargetByType(7);
			if (!StringUtil2.TU(printerPath))
			{
				printerPath = "xl/printerSettings" + PathUtil.K(printerPath, printerPath.LastIndexOf("/"));
				if (package.HasEntry(printerPath))
				{
					ProgressLogWriter progressWriter = new ProgressLogWriter(package.OpenProgressStream(printerPath).h);
					progressWriter.Start(printerPath);
					progressWriter.Finish();
					try
					{
						this.printerSettings.F(progressWriter.GetBuffer());
					}
					catch (Exception e)
					{
						throw new ProcessingException(e);
					}
					progressWriter.Start();
				}
			}
			string drawingPath = this.relationships.GetTargetByType(8);
			if (!StringUtil2.TU(drawingPath))
			{
				drawingPath = "xl/drawings" + PathUtil.K(drawingPath, drawingPath.LastIndexOf("/"));
				if (package.HasEntry(drawingPath))
				{
					this.drawings.F(package.OpenProgressStream(drawingPath));
				}
				// The drawing's own relationships file is looked up by the drawing file name under
				// xl/drawings/_rels, even when the drawing entry itself was missing.
				string drawingRelsPath = "xl/drawings/_rels/" + PathUtil.K(drawingPath, drawingPath.LastIndexOf("/") + 1) + ".rels";
				if (package.HasEntry(drawingRelsPath))
				{
					this.drawings.N(package, drawingRelsPath);
				}
			}
			ObjectList tableTargets = this.relationships.GetIdsByType(5);
			if (tableTargets.O() > 0)
			{
				int count = tableTargets.O();
				for (int i = 0; i < count; i++)
				{
					string tablePath = (string)tableTargets.a(i);
					tablePath = "xl/tables" + PathUtil.K(tablePath, tablePath.LastIndexOf("/"));
					if (package.HasEntry(tablePath))
					{
						this.tables.RegisterPart(tablePath, package.OpenProgressStream(tablePath));
					}
				}
			}
			// A SessionContext is added for every pivot target even when its entries are missing,
			// so WriteRelationships writes back one relationship for each. The token is the pivot
			// file name and the secret is that name plus ".rels".
			ObjectList pivotTargets = this.relationships.GetIdsByType(12);
			int pivotCount = pivotTargets.O();
			for (int j = 0; j < pivotCount; j++)
			{
				SessionContext pivotTable = new SessionContext();
				string fileName = (string)pivotTargets.a(j);
				fileName = PathUtil.K(fileName, fileName.LastIndexOf("/") + 1);
				pivotTable.SetToken(fileName);
				if (package.HasEntry("xl/pivotTables/" + fileName))
				{
					pivotTable.Primary.HHl(package.OpenProgressStream("xl/pivotTables/" + fileName));
				}
				string relsName = fileName + ".rels";
				pivotTable.SetSecret(relsName);
				if (package.HasEntry("xl/pivotTables/_rels/" + relsName))
				{
					pivotTable.Backup.HHl(package.OpenProgressStream("xl/pivotTables/_rels/" + relsName));
				}
				this.pivotTables.Add(pivotTable);
			}
		}
		
		/// <summary>
		/// firstRow of the frozen pane is the number of frozen rows, and 0 when there is no pane.
		/// </summary>
		public int GetFrozenRows()
		{
			if (this.frozenPane.Equals(CellRange2.Empty))
			{
				return 0;
			}
			return this.frozenPane.firstRow;
		}
		
		/// <summary>
		/// firstColumn of the frozen pane is the number of frozen columns, and 0 when there is no
		/// pane.
		/// </summary>
		public int GetFrozenColumns()
		{
			if (this.frozenPane.Equals(CellRange2.Empty))
			{
				return 0;
			}
			return this.frozenPane.firstColumn;
		}
		
		/// <summary>
		/// Copies from this sheet into target: target's printer settings are cleared and reloaded
		/// from this sheet's bytes, with failures rethrown as ProcessingException. The handler then
		/// copies page setup values and recorded elements.
		/// </summary>
		public void CopyFrom(Worksheet target)
		{
			target.printerSettings.x();
			try
			{
				target.printerSettings.F(this.printerSettings.I());
			}
			catch (Exception e)
			{
				throw new ProcessingException(e);
			}
			this.xmlHandler.CopyTo(target.xmlHandler);
		}
		
		public void CopyDrawingRange(Worksheet source, CellRange2 from, CellRange2 to)
		{
			this.drawings.V(source.drawings, from, to);
		}
		
		public void MergeRange(CellRange2 first, CellRange2 second)
		{
			this.mergedRanges.j(first, second);
		}
		
		public void ClearMergedRanges()
		{
			this.mergedRanges.b();
		}
		
		public bool HasComment(CellRange2 range)
		{
			return this.comments.HasComment(CellUtil.O(range.firstRow, range.firstColumn));
		}
		
		public string GetComment(CellRange2 range)
		{
			return this.comments.GetCommentText(CellUtil.O(range.firstRow, range.firstColumn));
		}
		
		public void RemoveComment(CellRange2 range)
		{
			this.comments.RemoveComment(CellUtil.O(range.firstRow, range.firstColumn));
		}
		
		public int GetCommentCount()
		{
			return this.comments.CountComments();
		}
		
		public int GetChartCount()
		{
			return this.drawings.I();
		}
		
		public bool HasDrawing()
		{
			return this.drawings.c();
		}
		
		public ChartXmlWriter GetChart(int index)
		{
			return this.drawings.d(index);
		}
		
		public int GetTableCount()
		{
			return this.tables.Count();
		}
		
		public int GetTableId(int index)
		{
			return this.tables.GetPartId(index);
		}
		
		public string GetTableName(int index)
		{
			return this.tables.GetDisplayName(index);
		}
		
		/// <summary>
		/// Builds the sheet-qualified reference: CellUtil.xm of the sheet name, then "!", then the
		/// table's own reference.
		/// </summary>
		public string GetTableReference(int index)
		{
			return CellUtil.xm(this.name) + "!" + this.tables.GetReference(index);
		}
		
		public string GetCommentsPath()
		{
			return this.comments.ToVml();
		}
		
		/// <summary>
		/// Writes the sheet's relationships part, adding each related part to the package as it
		/// goes. Ids are numbered from rId1 in a fixed order: printer settings, notes drawing and
		/// comments (two ids), drawing, tables, pivot tables. Example: with printer settings and
		/// comments present, printer is rId1, notes drawing rId2, comments rId3 and a drawing would
		/// be rId4. It stores the printer, legacy drawing, drawing and table ids that WriteSheet
		/// reads, so it must run before WriteXml for that sheet.
		/// </summary>
		public void WriteRelationships(ZipPackageWriter package, int sheetNumber)
		{
			XmlBuilder builder = new XmlBuilder();
			int relationId = 1;
			builder.Bn("<Relationships xmlns=\"http://schemas.openxmlformats.org/package/2006/relationships\">");
			try
			{
				if (this.printerSettings.h() > 0)
				{
					this.xmlHandler.SetPrinterRelId("rId" + relationId);
					package.AddEntry(CellUtil.x("xl/printerSettings/printerSettings{0}.bin", new string[]
					{
						CellUtil.I(sheetNumber)
					}), this.printerSettings.I());
					builder.Bn(CellUtil.x("<Relationship Id=\"rId{0}\" Target=\"../printerSettings/printerSettings{1}.bin\" Type=\"http://schemas.openxmlformats.org/officeDocument/2006/relationships/printerSettings\"/>", new string[]
					{
						CellUtil.I(relationId),
						CellUtil.I(sheetNumber)
					}));
					relationId++;
				}
				// Comments and their notes drawing are written together; the notes drawing takes
				// the lower id, which becomes the legacyDrawing reference.
				if (this.comments.CountComments() > 0)
				{
					builder.Bn(CellUtil.x("<Relationship Id=\"rId{0}\" Target=\"../drawings/vmlDrawing{1}.vml\" Type=\"http://schemas.openxmlformats.org/officeDocument/2006/relationships/vmlDrawing\"/>", new string[]
					{
						CellUtil.I(relationId),
						CellUtil.I(sheetNumber)
					}));
					this.legacyDrawingId = "rId" + relationId;
					relationId++;
					builder.Bn(CellUtil.x("<Relationship Id=\"rId{0}\" Target=\"../comments{1}.xml\" Type=\"http://schemas.openxmlformats.org/officeDocument/2006/relationships/comments\"/>", new string[]
					{
						CellUtil.I(relationId),
						CellUtil.I(sheetNumber)
					}));
					relationId++;
					package.AddEntry(CellUtil.x("xl/comments{0}.xml", new string[]
					{
						CellUtil.I(sheetNumber)
					}), StringUtil2.mU(this.comments.ToXml()));
					package.AddEntry(CellUtil.x("xl/drawings/vmlDrawing{0}.vml", new string[]
					{
						CellUtil.I(sheetNumber)
					}), StringUtil2.mU(this.vmlNotes.ToXml()));
				}
				if (this.drawings.c())
				{
					builder.Bn(CellUtil.x("<Relationship Id=\"rId{0}\" Target=\"../drawings/drawing{1}.xml\" Type=\"http://schemas.openxmlformats.org/officeDocument/2006/relationships/drawing\"/>", new string[]
					{
						CellUtil.I(relationId),
						CellUtil.I(sheetNumber)
					}));
					this.drawingId = "rId" + relationId;
					package.AddEntry(CellUtil.x("xl/drawings/drawing{0}.xml", new string[]
					{
						CellUtil.I(sheetNumber)
					}), StringUtil2.mU(this.drawings.g()));
					package.AddEntry(CellUtil.x("xl/drawings/_rels/drawing{0}.xml.rels", new string[]
					{
						CellUtil.I(sheetNumber)
					}), StringUtil2.mU(this.drawings.R()));
					// Each chart is added under xl/charts by its GetTitle value; the drawing id is
					// advanced only after all of them.
					int chartCount = this.drawings.I();
					for (int i = 0; i < chartCount; i++)
					{
						ChartXmlWriter chart = this.drawings.d(i);
						package.AddEntry("xl/charts/" + chart.GetTitle(), StringUtil2.mU(chart.ToXml()));
					}
					relationId++;
				}
				int tableCount = this.tables.Count();
				if (tableCount > 0)
				{
					for (int j = 0; j < tableCount; j++)
					{
						int tableId = this.tables.GetPartId(j);
						// The table's relationship id is stored on the table so WriteSheet can
						// list it in tableParts; the part file name uses the table's own id, not
						// the relationship number.
						this.tables.SetPartName(j, "rId" + relationId);
						builder.Bn(CellUtil.x("<Relationship Id=\"rId{0}\" Target=\"../tables/table{1}.xml\" Type=\"http://schemas.openxmlformats.org/officeDocument/2006/relationships/table\"/>", new string[]
						{
							CellUtil.I(relationId),
							CellUtil.I(tableId)
						}));
						package.AddEntry(CellUtil.x("xl/tables/table{0}.xml", new string[]
						{
							CellUtil.I(tableId)
						}), StringUtil2.mU(this.tables.GetPartXml(j)));
						relationId++;
					}
				}
				for (int k = 0; k < this.pivotTables.O(); k++)
				{
					SessionContext pivotTable = (SessionContext)this.pivotTables.a(k);
					builder.Bn(CellUtil.x("<Relationship Id=\"rId{0}\" Target=\"../pivotTables/{1}\" Type=\"http://schemas.openxmlformats.org/officeDocument/2006/relationships/pivotTable\"/>", new string[]
					{
						CellUtil.I(relationId),
						pivotTable.GetToken()
					}));
					package.AddEntry("xl/pivotTables/" + pivotTable.GetToken(), StringUtil2.mU(pivotTable.Primary.R()));
					package.AddEntry("xl/pivotTables/_rels/" + pivotTable.GetSecret(), StringUtil2.mU(pivotTable.Backup.R()));
					relationId++;
				}
				builder.Bn("</Relationships>");
				package.AddEntry(CellUtil.x("xl/worksheets/_rels/sheet{0}.xml.rels", new string[]
				{
					CellUtil.I(sheetNumber)
				}), StringUtil2.mU(builder.ToString()));
			}
			catch (Exception e)
			{
				throw new ProcessingException(e);
			}
		}
		
		public ObjectList GetRowsByOutlineLevel(int level)
		{
			return this.layout.GetRowsByOutlineLevel(level);
		}
		
		public ObjectList GetColumnsByOutlineLevel(int level)
		{
			return this.layout.GetColumnsByOutlineLevel(level);
		}
		
		public void SetRowOutlineLevel(int index, int count, int level)
		{
			this.layout.SetRowOutlineLevel(index, count, level);
		}
		
		public void SetColumnOutlineLevel(int index, int count, int level)
		{
			this.layout.SetColumnOutlineLevel(index, count, level);
		}
		
		public ObjectList GetPivotTables()
		{
			return this.pivotTables;
		}
		
		/// <summary>
		/// Overwrites only the positions the grid's cursor yields within range; positions the
		/// cursor does not yield are left as they are.
		/// </summary>
		private void FillRange(CellRange2 range, CellGrid grid, object value)
		{
			int[] rows = new int[1];
			int[] columns = new int[1];
			object[] cellValues = new object[1];
			grid.RestoreCursor(range);
			while (grid.MoveNext(rows, columns, cellValues))
			{
				grid.SetValue(rows[0], columns[0], value);
			}
		}
		
		/// <summary>
		/// Text for which CellUtil.xN holds is stored unchanged. Otherwise, when CellUtil.d returns
		/// true, the double it wrote into number[0] is stored as text, and unless the effective
		/// format's category is "Date&amp;Time" the cell gets a cloned font with an empty number
		/// format. When CellUtil.d fails, the text is kept and the cell falls back to type 0.
		/// </summary>
		private void StoreNumericValue(string text, int row, int column)
		{
            double[] number = new double[1];
            if (CellUtil.xN(text))
            {
                this.values.SetValue(row, column, text);
                return;
            }
			if (CellUtil.d(text, number, this.formulaEngine.IsSuspended))
			{
				this.values.SetValue(row, column, number[0] + "");
				CellFont font = this.GetEffectiveFont(row, column);
				string category = StyleSheet.GetFormatCategory(font.GetNumberFormat());
				if (!category.Equals("Date&Time"))
				{
					// Cloning keeps the blanked number format from reaching a row, column or
					// shared font that the effective lookup may have returned.
					font = font.Clone();
					font.SetNumberFormat("");
					this.cellFonts.SetValue(row, column, font);
					return;
				}
			}
			else
			{
				this.values.SetValue(row, column, text);
				this.cellTypes.SetValue(row, column, 0);
			}
		}
		
		/// <summary>
		/// Cell style, then row style, then column style; unlike GetEffectiveFont it returns null
		/// when none is set.
		/// </summary>
		private CellStyle GetEffectiveCellStyle(int row, int column)
		{
			CellStyle style = (CellStyle)this.cellStyles.GetValue(row, column);
			if (style == null)
			{
				style = this.layout.GetRowCellStyle(row);
				if (style == null)
				{
					style = this.layout.GetColumnCellStyle(column);
				}
			}
			return style;
		}
		
		/// <summary>
		/// Font cascade: cell, row, column, then the font of the workbook styles' current style,
		/// and finally CellFont.Default, so the result is never null.
		/// </summary>
		private CellFont GetEffectiveFont(int row, int column)
		{
			CellFont font = (CellFont)this.cellFonts.GetValue(row, column);
			if (font == null)
			{
				font = this.layout.GetRowFont(row);
				if (font == null)
				{
					font = this.layout.GetColumnFont(column);
				}
				if (font == null && this.workbook.GetStyles().GetCurrentStyle() != null)
				{
					font = this.workbook.GetStyles().GetCurrentStyle().T();
				}
			}
			if (font == null)
			{
				font = CellFont.Default;
			}
			return font;
		}
		
		/// <summary>
		/// Gives a cell without a type entry the row type, the column type or 0, in that order. A
		/// cell that already has a type is left alone, so calling this again changes nothing.
		/// </summary>
		public void ApplyDefaultStyle(int row, int column)
		{
			object type = this.cellTypes.GetValue(row, column);
			if (type != null)
			{
				return;
			}
			type = this.layout.GetRowType(row);
			if (type != null)
			{
				this.cellTypes.SetValue(row, column, type);
				return;
			}
			type = this.layout.GetColumnType(column);
			if (type != null)
			{
				this.cellTypes.SetValue(row, column, type);
				return;
			}
			this.cellTypes.SetValue(row, column, 0);
		}
		
		/// <summary>
		/// Starts from a clone of baseStyle and, for the number format, border, font and fill in
		/// turn, resets the index to 0 and the info to the blank descriptor whenever the two styles
		/// differ in index or info. Parts both styles share are kept.
		/// </summary>
		private CellStyle MergeStyles(CellStyle other, CellStyle baseStyle)
		{
			CellStyle merged = baseStyle.Clone();
			if (baseStyle.numberFormatIndex != other.numberFormatIndex || !baseStyle.numberFormatInfo.Equals(other.numberFormatInfo))
			{
				merged.numberFormatIndex = 0;
				merged.numberFormatInfo = "auto=;indexed=;rgb=;tint=;theme=";
			}
			if (baseStyle.borderIndex != other.borderIndex || !baseStyle.borderInfo.Equals(other.borderInfo))
			{
				merged.borderIndex = 0;
				merged.borderInfo = "auto=;indexed=;rgb=;tint=;theme=";
			}
			if (baseStyle.fontIndex != other.fontIndex || !baseStyle.fontInfo.Equals(other.fontInfo))
			{
				merged.fontIndex = 0;
				merged.fontInfo = "auto=;indexed=;rgb=;tint=;theme=";
			}
			if (baseStyle.fillIndex != other.fillIndex || !baseStyle.fillInfo.Equals(other.fillInfo))
			{
				merged.fillIndex = 0;
				merged.fillInfo = "auto=;indexed=;rgb=;tint=;theme=";
			}
			return merged;
		}
		
		/// <summary>
		/// Row and column layout kept in lists indexed by row or column number, with parallel lists
		/// for row and column type codes. A null slot, or an index past the end of a list, reads as
		/// unset: -1 for height and width, null for everything else.
		/// </summary>
		internal sealed class CellStore
		{
			private ObjectList rows = null;
			private ObjectList columns = null;
			private ObjectList rowTypes = null;
			private ObjectList columnTypes = null;
			private int scanCursor = 0;
			
			public CellStore()
			{
				this.rows = new ObjectList();
				this.columns = new ObjectList();
				this.rowTypes = new ObjectList();
				this.columnTypes = new ObjectList();
			}
			
			public void Clear()
			{
				this.rows.Clear();
				this.columns.Clear();
				this.rowTypes.Clear();
				this.columnTypes.Clear();
			}
			
			public double GetRowHeight(int index)
			{
				if (index >= this.rows.O())
				{
					return -1.0;
				}
				return (this.rows.a(index) == null) ? -1.0 : ((Worksheet.CellStore.RowEntry)this.rows.a(index)).Height;
			}
			
			public object GetRowType(int index)
			{
				if (index >= this.rowTypes.O())
				{
					return null;
				}
				return this.rowTypes.a(index);
			}
			
			public Worksheet.CellStore.RowEntry GetRow(int index)
			{
				if (index >= this.rows.O())
				{
					return null;
				}
				return (Worksheet.CellStore.RowEntry)this.rows.a(index);
			}
			
			/// <summary>
			/// Returns null unless the row has a style or a font, so an entry holding only a height
			/// yields no style.
			/// </summary>
			public CellStyle2 GetRowStyle(int index)
			{
				Worksheet.CellStore.RowEntry row = null;
				if (index < this.rows.O())
				{
					row = (Worksheet.CellStore.RowEntry)this.rows.a(index);
				}
				if (row == null || (row.Style == null && row.Font == null))
				{
					return null;
				}
				return new CellStyle2(row.Font, row.Style);
			}
			
			public CellFont GetRowFont(int index)
			{
				if (index >= this.rows.O())
				{
					return null;
				}
				Worksheet.CellStore.RowEntry row = (Worksheet.CellStore.RowEntry)this.rows.a(index);
				if (row != null)
				{
					return row.Font;
				}
				return null;
			}
			
			public CellStyle GetRowCellStyle(int index)
			{
				if (index >= this.rows.O())
				{
					return null;
				}
				Worksheet.CellStore.RowEntry row = (Worksheet.CellStore.RowEntry)this.rows.a(index);
				if (row != null)
				{
					return row.Style;
				}
				return null;
			}
			
			public double GetColumnWidth(int index)
			{
				if (index >= this.columns.O())
				{
					return -1.0;
				}
				return (this.columns.a(index) == null) ? -1.0 : ((Worksheet.CellStore.ColumnEntry)this.columns.a(index)).Width;
			}
			
			public object GetColumnType(int index)
			{
				if (index >= this.columnTypes.O())
				{
					return null;
				}
				return this.columnTypes.a(index);
			}
			
			public Worksheet.CellStore.ColumnEntry GetColumn(int index)
			{
				if (index >= this.columns.O())
				{
					return null;
				}
				return (Worksheet.CellStore.ColumnEntry)this.columns.a(index);
			}
			
			public CellStyle2 GetColumnStyle(int index)
			{
				Worksheet.CellStore.ColumnEntry column = null;
				if (index < this.columns.O())
				{
					column = (Worksheet.CellStore.ColumnEntry)this.columns.a(index);
				}
				if (column == null || (column.Font == null && column.Style == null))
				{
					return null;
				}
				return new CellStyle2(column.Font, column.Style);
			}
			
			public CellFont GetColumnFont(int index)
			{
				if (index >= this.columns.O())
				{
					return null;
				}
				Worksheet.CellStore.ColumnEntry column = (Worksheet.CellStore.ColumnEntry)this.columns.a(index);
				if (column != null)
				{
					return column.Font;
				}
				return null;
			}
			
			public CellStyle GetColumnCellStyle(int index)
			{
				if (index >= this.columns.O())
				{
					return null;
				}
				Worksheet.CellStore.ColumnEntry column = (Worksheet.CellStore.ColumnEntry)this.columns.a(index);
				if (column != null)
				{
					return column.Style;
				}
				return null;
			}
			
			public void SetRowHeight(int index, int count, double height, bool customHeight, bool hidden)
			{
				CellUtil.Y(this.rows, index + count);
				for (int i = 0; i < count; i++)
				{
					Worksheet.CellStore.RowEntry row = (Worksheet.CellStore.RowEntry)this.rows.a(index + i);
					if (row == null)
					{
						row = new Worksheet.CellStore.RowEntry();
						this.rows.R(row, index + i);
					}
					row.Height = height;
					row.CustomHeight = customHeight;
					row.Hidden = hidden;
				}
			}
			
			public void SetRowType(int index, int count, object type)
			{
				CellUtil.Y(this.rowTypes, index + count);
				for (int i = 0; i < count; i++)
				{
					this.rowTypes.R(type, index + i);
				}
			}
			
			/// <summary>
			/// Replaces both the row's style and its font with the two halves of the combined
			/// style.
			/// </summary>
			public void SetRowStyle(int index, CellStyle2 style)
			{
				CellUtil.Y(this.rows, index);
				Worksheet.CellStore.RowEntry row = (Worksheet.CellStore.RowEntry)this.rows.a(index);
				if (row == null)
				{
					row = new Worksheet.CellStore.RowEntry();
					this.rows.R(row, index);
				}
				row.Style = style.d();
				row.Font = style.T();
			}
			
			public void SetRowFont(int index, CellFont font)
			{
				CellUtil.Y(this.rows, index);
				Worksheet.CellStore.RowEntry row = (Worksheet.CellStore.RowEntry)this.rows.a(index);
				if (row == null)
				{
					row = new Worksheet.CellStore.RowEntry();
					this.rows.R(row, index);
				}
				row.Font = font;
			}
			
			public void SetRowCellStyle(int index, CellStyle style)
			{
				CellUtil.Y(this.rows, index);
				Worksheet.CellStore.RowEntry row = (Worksheet.CellStore.RowEntry)this.rows.a(index);
				if (row == null)
				{
					row = new Worksheet.CellStore.RowEntry();
					this.rows.R(row, index);
				}
				row.Style = style;
			}
			
			public void SetColumnWidth(int index, int count, double width, bool customWidth, bool hidden)
			{
				CellUtil.Y(this.columns, index + count);
				for (int i = 0; i < count; i++)
				{
					Worksheet.CellStore.ColumnEntry column = (Worksheet.CellStore.ColumnEntry)this.columns.a(index + i);
					if (column == null)
					{
						column = new Worksheet.CellStore.ColumnEntry();
						this.columns.R(column, index + i);
					}
					column.CustomWidth = customWidth;
					column.Width = width;
					column.Hidden = hidden;
				}
			}
			
			public void SetColumnType(int index, int count, object type)
			{
				CellUtil.Y(this.columnTypes, index + count);
				for (int i = 0; i < count; i++)
				{
					this.columnTypes.R(type, index + i);
				}
			}
			
			public void SetColumnStyle(int index, CellStyle2 style)
			{
				CellUtil.Y(this.columns, index);
				Worksheet.CellStore.ColumnEntry column = (Worksheet.CellStore.ColumnEntry)this.columns.a(index);
				if (column == null)
				{
					column = new Worksheet.CellStore.ColumnEntry();
					this.columns.R(column, index);
				}
				column.Style = style.d();
				column.Font = style.T();
			}
			
			public void SetColumnFont(int index, CellFont font)
			{
				CellUtil.Y(this.columns, index);
				Worksheet.CellStore.ColumnEntry column = (Worksheet.CellStore.ColumnEntry)this.columns.a(index);
				if (column == null)
				{
					column = new Worksheet.CellStore.ColumnEntry();
					this.columns.R(column, index);
				}
				column.Font = font;
			}
			
			public void SetColumnCellStyle(int index, CellStyle style)
			{
				CellUtil.Y(this.columns, index);
				Worksheet.CellStore.ColumnEntry column = (Worksheet.CellStore.ColumnEntry)this.columns.a(index);
				if (column == null)
				{
					column = new Worksheet.CellStore.ColumnEntry();
					this.columns.R(column, index);
				}
				column.Style = style;
			}
			
			/// <summary>
			/// Trims both the entry list and the type list to limit; RemoveRows removes from both
			/// lists at once, so the second check only matters when the type list is the longer
			/// one.
			/// </summary>
			public void SetRowLimit(int limit)
			{
				if (this.rows.O() > limit)
				{
					this.RemoveRows(limit, this.rows.O() - limit);
				}
				if (this.rowTypes.O() > limit)
				{
					this.RemoveRows(limit, this.rowTypes.O() - limit);
				}
			}
			
			public void SetColumnLimit(int limit)
			{
				if (this.columns.O() > limit)
				{
					this.RemoveColumns(limit, this.columns.O() - limit);
				}
				if (this.columnTypes.O() > limit)
				{
					this.RemoveColumns(limit, this.columnTypes.O() - limit);
				}
			}
			
			public void InsertColumns(int index, int count)
			{
				this.InsertEmpty(this.columns, index, count);
				this.InsertEmpty(this.columnTypes, index, count);
			}
			
			public void InsertRows(int index, int count)
			{
				this.InsertEmpty(this.rows, index, count);
				this.InsertEmpty(this.rowTypes, index, count);
			}
			
			public void SetRowOutlineLevel(int index, int count, int level)
			{
				CellUtil.Y(this.rows, index + count);
				for (int i = 0; i < count; i++)
				{
					Worksheet.CellStore.RowEntry row = (Worksheet.CellStore.RowEntry)this.rows.a(index + i);
					if (row == null)
					{
						row = new Worksheet.CellStore.RowEntry();
						this.rows.R(row, index + i);
					}
					row.OutlineLevel = level;
				}
			}
			
			public void SetColumnOutlineLevel(int index, int count, int level)
			{
				CellUtil.Y(this.columns, index + count);
				for (int i = 0; i < count; i++)
				{
					Worksheet.CellStore.ColumnEntry column = (Worksheet.CellStore.ColumnEntry)this.columns.a(index + i);
					if (column == null)
					{
						column = new Worksheet.CellStore.ColumnEntry();
						this.columns.R(column, index + i);
					}
					column.OutlineLevel = level;
				}
			}
			
			public void RemoveColumns(int index, int count)
			{
				this.RemoveRange(this.columns, index, count);
				this.RemoveRange(this.columnTypes, index, count);
			}
			
			public void RemoveRows(int index, int count)
			{
				this.RemoveRange(this.rows, index, count);
				this.RemoveRange(this.rowTypes, index, count);
			}
			
			public ObjectList GetRowsByOutlineLevel(int level)
			{
				ObjectList result = new ObjectList();
				int count = this.rows.O();
				for (int i = 0; i < count; i++)
				{
					Worksheet.CellStore.RowEntry row = (Worksheet.CellStore.RowEntry)this.rows.a(i);
					if (row != null)
					{
						if (row.OutlineLevel == level)
						{
							result.Add(i);
						}
					}
				}
				return result;
			}
			
			public ObjectList GetColumnsByOutlineLevel(int level)
			{
				ObjectList result = new ObjectList();
				int count = this.columns.O();
				for (int i = 0; i < count; i++)
				{
					Worksheet.CellStore.ColumnEntry column = (Worksheet.CellStore.ColumnEntry)this.columns.a(i);
					if (column != null)
					{
						if (column.OutlineLevel == level)
						{
							result.Add(i);
						}
					}
				}
				return result;
			}
			
			public void SetScanCursor(int index)
			{
				this.scanCursor = index;
			}
			
			/// <summary>
			/// Returns the next non-null entry at or after the shared scan cursor and its index,
			/// then moves the cursor past it. Kinds: 0 rows, 1 columns, 2 row types, 3 column
			/// types; any other kind returns false. The cursor is shared by all kinds, so callers
			/// must call SetScanCursor before a scan.
			/// </summary>
			public bool ScanNext(int[] indexes, object[] entries, int listKind)
			{
				ObjectList list;
				if (listKind == 1)
				{
					list = this.columns;
				}
				else
				{
					if (listKind == 0)
					{
						list = this.rows;
					}
					else
					{
						if (listKind == 3)
						{
							list = this.columnTypes;
						}
						else
						{
							if (listKind != 2)
							{
								return false;
							}
							list = this.rowTypes;
						}
					}
				}
				object entry = null;
				while (this.scanCursor < list.O())
				{
					entry = list.a(this.scanCursor);
					if (entry != null)
					{
						break;
					}
					this.scanCursor++;
				}
				if (entry != null)
				{
					entries[0] = entry;
					indexes[0] = this.scanCursor;
					this.scanCursor++;
				}
				return entry != null;
			}
			
			/// <summary>
			/// Inserting past the end of a list is skipped, since positions past the end already
			/// read as unset.
			/// </summary>
			private void InsertEmpty(ObjectList list, int index, int count)
			{
				if (index < list.O())
				{
					for (int i = 0; i < count; i++)
					{
						list.T(null, index);
					}
				}
			}
			
			/// <summary>
			/// Stops early when the list runs out, so a count past its end removes only what is
			/// there.
			/// </summary>
			private void RemoveRange(ObjectList list, int index, int count)
			{
				if (index < list.O())
				{
					for (int i = 0; i < count; i++)
					{
						if (index >= list.O())
						{
							break;
						}
						list.d(index);
					}
				}
			}
			/// <summary>
			/// Height -1 marks a row with no stored height; writers test it as height + 1 == 0.
			/// </summary>
			public sealed class RowEntry
			{
				public double Height = -1.0;
				public bool CustomHeight = false;
				public bool Hidden = false;
				public CellStyle Style = null;
				public CellFont Font = null;
				public int OutlineLevel = 0;
			}
			/// <summary>
			/// Width -1 marks a column with no stored width; the column writer then falls back to
			/// the sheet default.
			/// </summary>
			public sealed class ColumnEntry
			{
				public double Width = -1.0;
				public bool CustomWidth = false;
				public bool Hidden = false;
				public CellStyle Style = null;
				public CellFont Font = null;
				public int OutlineLevel = 0;
			}
		}
		
		/// <summary>
		/// Event handler for the sheet XML. StartElement handles attribute-bearing elements (cells,
		/// rows, columns, panes, merges, formulas), and EndElement handles text and commits each
		/// finished cell. Other elements are recorded as name and content pairs so WriteSheet can
		/// replay them or pull single ones back out.
		/// </summary>
		internal sealed class SheetXmlHandler : XmlElementHandler
		{
			/// <summary>
			/// Shared formula index of the formula element being read, or -1 when it is not part of
			/// a shared group.
			/// </summary>
			private int sharedFormulaIndex;
			
			private Worksheet sheet = null;
			
			/// <summary>
			/// Text collected for the current cell; reset when a cell starts and filled from v or t
			/// elements before the cell ends.
			/// </summary>
			private string cellValue = "";
			
			private bool showGridLines = true;
			
			private CellReader sharedStrings = null;
			
			private StyleSheet styles = null;
			
			/// <summary>
			/// Parsed formula per shared index, stored when the group's first formula is read and
			/// reused for later cells that carry only the index.
			/// </summary>
			private IndexedValues sharedFormulas = new IndexedValues();
			
			public int currentRow = 0;
			
			public int previousRow = 0;
			
			public int currentColumn = 0;
			
			private ObjectList elements = new ObjectList();
			
			/// <summary>
			/// 1 while inside an rPh element, so its t text is kept out of the cell value.
			/// </summary>
			private int phoneticLevel = 0;
			
			/// <summary>
			/// Page setup attributes below are kept as raw strings; BuildPageSetup writes back only
			/// those that are non-empty.
			/// </summary>
			private string blackAndWhite = null;
			
			private string cellComments = null;
			
			private string copies = null;
			
			private string draft = null;
			
			private string errors = null;
			
			private string firstPageNumber = null;
			
			private string fitToHeight = null;
			
			private string fitToWidth = null;
			
			private string horizontalDpi = null;
			
			private string orientation = null;
			
			private string pageOrder = null;
			
			private string paperHeight = null;
			
			private string paperSize = null;
			
			private string paperWidth = null;
			
			private string scale = null;
			
			private string useFirstPageNumber = null;
			
			private string usePrinterDefaults = null;
			
			private string verticalDpi = null;
			
			/// <summary>
			/// True until the first cell of the current row is seen; cells without an r attribute
			/// count from column 0.
			/// </summary>
			private bool firstCellInRow = true;
			
			private string printerRelId = null;
			
			public SheetXmlHandler(Worksheet sheet)
			{
				this.sheet = sheet;
				this.sharedStrings = this.sheet.GetWorkbook().GetSharedStrings();
				this.styles = this.sheet.GetWorkbook().GetStyles();
				this.R(this.sheet.GetWorkbook().IsProtected());
			}
			
			/// <summary>
			/// Resets the shared strings and styles objects obtained from the workbook at
			/// construction, not copies held by this sheet.
			/// </summary>
			public void Reset()
			{
				this.sharedStrings.Reset();
				this.styles.Reset();
				this.R(true);
			}
			
			protected internal override void StartElement(string namespaceUri, string localName, string qualifiedName, bool isEmpty)
			{
				// A cell's column comes from its r reference through CellUtil.s; without r, the
				// first cell of a row is column 0 and each later one is one further right.
				// Example: three cells without r in a row get columns 0, 1 and 2.
				if (localName.Equals("c"))
				{
					this.cellValue = "";
					string reference = this.j("r");
					if (reference.Equals(""))
					{
						if (this.firstCellInRow)
						{
							this.currentColumn = 0;
							this.firstCellInRow = false;
						}
						else
						{
							this.currentColumn++;
						}
					}
					else
					{
						this.currentColumn = CellUtil.s(reference);
					}
				}
				else
				{
					if (localName.Equals("pane"))
					{
						// Only frozen panes are kept; the split counts become a one-cell range, so
						// ySplit="1" with no xSplit freezes one row and no columns.
						if (this.j("state").Equals("frozen") || this.j("state").Equals("frozenSplit"))
						{
							int ySplit = this.j("ySplit").Equals("") ? 0 : int.Parse(this.j("ySplit"));
							int xSplit = this.j("xSplit").Equals("") ? 0 : int.Parse(this.j("xSplit"));
							this.sheet.frozenPane = new CellRange2(ySplit, xSplit, ySplit, xSplit);
						}
					}
					else
					{
						// min and max are 1-based and clamped to 1..16384; the style goes to
						// zero-based columns min-1 to max-1. Width is stored only for custom or
						// hidden columns. Example: min 2, max 4 styles columns 1–3 and stores a
						// width for 3 columns.
						if (localName.Equals("col"))
						{
							string styleText = this.j("style");
							string widthText = this.j("width");
							if (widthText.Equals(""))
							{
								widthText = this.sheet.defaultColumnWidth + "";
							}
							bool customWidth = this.j("customWidth").Equals("1");
							bool hidden = this.j("hidden").Equals("1");
							int max = int.Parse(this.j("max"));
							int min = int.Parse(this.j("min"));
							if (min < 1)
							{
								min = 1;
							}
							if (max > 16384)
							{
								max = 16384;
							}
							if (!styleText.Equals("") && min <= max)
							{
								CellStyle2 style = this.styles.GetCellStyle(int.Parse(styleText));
								for (int i = min - 1; i < max; i++)
								{
									this.sheet.SetColumnFormat(i, style);
								}
							}
							if ((customWidth || hidden) && min <= max)
							{
								double[] width = new double[1];
								if (CellUtil.p(widthText, width))
								{
									this.sheet.SetColumnWidth(min - 1, max - min + 1, width[0], customWidth, hidden);
								}
							}
						}
						else
						{
							// Rows are 1-based in r and stored zero-based; a row without r follows
							// the previous one. Height is stored only when custom or hidden, and
							// the row style only when customFormat is "1", each only for rows 0
							// through 1048575.
							if (localName.Equals("row"))
							{
								this.firstCellInRow = true;
								this.previousRow = this.currentRow;
								string rowText = this.j("r");
								if (rowText.Equals(""))
								{
									this.currentRow = this.previousRow + 1;
								}
								else
								{
									this.currentRow = int.Parse(this.j("r")) - 1;
								}
								string heightText = this.j("ht");
								if (heightText.Equals(""))
								{
									heightText = this.sheet.defaultRowHeight + "";
								}
								string styleText = this.j("s");
								bool hidden = this.j("hidden").Equals("1");
								bool customHeight = this.j("customHeight").Equals("1");
								string customFormat = this.j("customFormat");
								bool rowInRange = this.currentRow >= 0 && this.currentRow <= 1048575;
								if ((customHeight || hidden) && rowInRange)
								{
									double[] height = new double[1];
									if (CellUtil.p(heightText, height))
									{
										this.sheet.SetRowHeight(this.currentRow, 1, height[0], customHeight, hidden);
									}
								}
								if (customFormat.Equals("1") && !styleText.Equals("") && rowInRange)
								{
									CellStyle2 rowStyle = this.styles.GetCellStyle(int.Parse(styleText));
									this.sheet.SetColumnStyle(this.currentRow, rowStyle);
								}
							}
							else
							{
								if (localName.Equals("sheetFormatPr"))
								{
									base.b();
									string dValue = this.j("defaultRowHeight");
									if (!dValue.Equals(""))
                                    {
                                        double[] array3 = new double[1];
										if (CellUtil.p(dValue, array3))
										{
											this.sheet.defaultRowHeight = array3[0];
										}
									}
									string dValue2 = this.j("defaultColWidth");
									if (!dValue2.Equals(""))
									{
                                        double[] array4 = new double[1];
										if (CellUtil.p(dValue2, array4))
										{
											this.sheet.defaultColumnWidth = array4[0];
										}
									}
								}
								else
								{
									if (localName.Equals("mergeCell"))
									{
                                        // The range's state records how much of the sheet it
                                        // spans: 3 for the whole sheet, 2 for full width (columns
                                        // 0–16383), 1 for full height (rows 0–1048575), and
                                        // otherwise the state ParseInto left. ApplyStyle and
                                        // SetRangeValue branch on this state.
                                        CellRange2 range = new CellRange2(0, 0);
										CellRange2.ParseInto(this.j("ref"), range);
										if (range.firstColumn == 0 && range.lastColumn == 16383 && range.lastRow == 1048575 && range.firstRow == 0)
										{
											range.mergeState = 3;
										}
										else
										{
											if (range.firstColumn == 0 && range.lastColumn == 16383)
											{
												range.mergeState = 2;
											}
											else
											{
												if (range.lastRow == 1048575 && range.firstRow == 0)
												{
													range.mergeState = 1;
												}
											}
										}
										this.sheet.mergedRanges.j(range);
									}
									else
									{
										if (localName.Equals("f"))
										{
											string value = this.j("t");
											string sharedIndex = this.j("si");
											this.sharedFormulaIndex = -1;
											// Only t="shared" with a non-empty si starts or joins
											// a shared group; every other formula resets the index
											// to -1.
											if (value.Equals("shared") && sharedIndex.Length > 0)
											{
												this.sharedFormulaIndex = int.Parse(sharedIndex);
											}
										}
										else
										{
											if (localName.Equals("sheetView"))
											{
												if (this.j("showGridLines").Equals("0"))
												{
													this.showGridLines = false;
												}
											}
											else
											{
												if (localName.Equals("worksheet"))
												{
													this.elements.Add(new Worksheet.SheetXmlHandler.XmlElementRecord(localName, base.g()));
												}
												else
												{
													if (localName.Equals("sheetData"))
													{
														this.elements.Add(new Worksheet.SheetXmlHandler.XmlElementRecord(localName, ""));
													}
													else
													{
														if (localName.Equals("rPh"))
														{
															this.phoneticLevel = 1;
														}
														else
														{
															if (!localName.Equals("autoFilter") && !localName.Equals("cellWatches") && !localName.Equals("colBreaks") && !localName.Equals("cols") && !localName.Equals("conditionalFormatting") && !localName.Equals("controls") && !localName.Equals("customProperties") && !localName.Equals("customSheetViews") && !localName.Equals("dataConsolidate") && !localName.Equals("dataValidations") && !localName.Equals("drawing") && !localName.Equals("drawingHF") && !localName.Equals("headerFooter") && !localName.Equals("hyperlinks") && !localName.Equals("ignoredErrors") && !localName.Equals("legacyDrawing") && !localName.Equals("legacyDrawingHF") && !localName.Equals("mergeCells") && !localName.Equals("oleObjects") && !localName.Equals("pageMargins") && !localName.Equals("pageSetup") && !localName.Equals("phoneticPr") && !localName.Equals("picture") && !localName.Equals("printOptions") && !localName.Equals("protectedRanges") && !localName.Equals("rowBreaks") && !localName.Equals("scenarios") && !localName.Equals("sheetCalcPr") && !localName.Equals("sheetPr") && !localName.Equals("sheetProtection") && !localName.Equals("sheetViews") && !localName.Equals("sortState") && !localName.Equals("tableParts") && !localName.Equals("webPublishItems"))
															{
																base.b();
															}
														}
													}
												}
											}
										}
									}
								}
							}
						}
					}
				}
			}
			protected internal override void EndElement(string namespaceUri, string localName, string qualifiedName, bool isEmpty)
			{
				if (localName.Equals("v"))
				{
					this.cellValue = base.h();
				}
				else
				{
					if (localName.Equals("f"))
					{
						// A non-empty formula is stored as the cell's literal. In a shared group,
						// the first cell with text stores its parsed node under the group index
						// and later cells with no text reuse that node, so a group's first formula
						// must come before its followers. Failures while reading the node back are
						// ignored.
						string formula = CellUtil.xk(base.h());
						if (formula.Length > 0)
						{
							this.sheet.formulaEngine.SetCellLiteral(this.sheet.sheetIndex, this.currentRow, this.currentColumn, formula);
						}
						if (this.sharedFormulaIndex > -1)
						{
							if (formula.Length > 0)
							{
								try
								{
									ExpressionNode value = this.sheet.formulaEngine.GetCellValue(this.sheet.sheetIndex, this.currentRow, this.currentColumn);
									this.sharedFormulas.h(this.sharedFormulaIndex, value);
								}
								catch (Exception)
								{
								}
							}
							else
							{
								ExpressionNode node = (ExpressionNode)this.sharedFormulas.d(this.sharedFormulaIndex);
								if (node != null)
								{
									this.sheet.formulaEngine.SetCellValue(this.sheet.sheetIndex, this.currentRow, this.currentColumn, node);
								}
							}
						}
					}
					else
					{
						// Commits a finished cell. The type from t is applied before the value so
						// SetCellValue stores under it. Type 0 with a non-empty value is looked up
						// in the shared strings by number, other non-zero types pass their text
						// through CellUtil.xk, and the style from s is applied last.
						if (localName.Equals("c"))
						{
							this.phoneticLevel = 0;
							string styleIndex = this.x("s");
							string typeName = this.x("t");
							FontTable sharedString = null;
							int type = CellUtil.d(typeName);
							if (type == 0 && !StringUtil2.TU(this.cellValue))
							{
								sharedString = this.sharedStrings.GetCell(int.Parse(this.cellValue));
							}
							this.sheet.SetCellStyleIndex(this.currentRow, this.currentColumn, type);
							if (sharedString != null)
							{
								this.sheet.SetCellValue(this.currentRow, this.currentColumn, sharedString);
							}
							else
							{
								if (!this.cellValue.Equals(""))
								{
									if (type != 0)
									{
										this.cellValue = CellUtil.xk(this.cellValue);
									}
									this.sheet.SetCellValue(this.currentRow, this.currentColumn, this.cellValue);
								}
							}
							if (!styleIndex.Equals(""))
							{
								CellStyle2 style = this.styles.GetCellStyle(int.Parse(styleIndex));
								this.sheet.SetCellFormat(this.currentRow, this.currentColumn, style);
							}
						}
						else
						{
							if (localName.Equals("rPh"))
							{
								this.phoneticLevel = 0;
							}
							else
							{
								// Text runs outside rPh are appended, so a cell with several runs
								// gets their joined text.
								if (localName.Equals("t") && this.phoneticLevel != 1)
								{
									this.cellValue += base.h();
								}
								else
								{
									// Elements not in this list are recorded with their content
									// for replay by WriteSheet and lookup by GetElementContent.
									if (!localName.Equals("autoFilter") && !localName.Equals("dimension") && !localName.Equals("cellWatches") && !localName.Equals("colBreaks") && !localName.Equals("cols") && !localName.Equals("conditionalFormatting") && !localName.Equals("controls") && !localName.Equals("customProperties") && !localName.Equals("customSheetViews") && !localName.Equals("dataConsolidate") && !localName.Equals("dataValidations") && !localName.Equals("drawing") && !localName.Equals("drawingHF") && !localName.Equals("headerFooter") && !localName.Equals("hyperlinks") && !localName.Equals("ignoredErrors") && !localName.Equals("legacyDrawing") && !localName.Equals("legacyDrawingHF") && !localName.Equals("mergeCells") && !localName.Equals("oleObjects") && !localName.Equals("pageMargins") && !localName.Equals("pageSetup") && !localName.Equals("phoneticPr") && !localName.Equals("picture") && !localName.Equals("printOptions") && !localName.Equals("protectedRanges") && !localName.Equals("rowBreaks") && !localName.Equals("scenarios") && !localName.Equals("sheetCalcPr") && !localName.Equals("sheetFormatPr") && !localName.Equals("sheetPr") && !localName.Equals("sheetProtection") && !localName.Equals("sheetViews") && !localName.Equals("sortState") && !localName.Equals("tableParts") && !localName.Equals("webPublishItems"))
									{
										this.elements.Add(new Worksheet.SheetXmlHandler.XmlElementRecord(localName, base.g()));
										if (localName.Equals("pageSetup"))
										{
											this.blackAndWhite = this.x("blackAndWhite");
											this.cellComments = this.x("cellComments");
											this.copies = this.x("copies");
											this.draft = this.x("draft");
											this.errors = this.x("errors");
											this.firstPageNumber = this.x("firstPageNumber");
											this.fitToHeight = this.x("fitToHeight");
											this.fitToWidth = this.x("fitToWidth");
											this.horizontalDpi = this.x("horizontalDpi");
											this.orientation = this.x("orientation");
											this.pageOrder = this.x("pageOrder");
											this.paperHeight = this.x("paperHeight");
											this.paperSize = this.x("paperSize");
											this.paperWidth = this.x("paperWidth");
											this.scale = this.x("scale");
											this.useFirstPageNumber = this.x("useFirstPageNumber");
											this.usePrinterDefaults = this.x("usePrinterDefaults");
											this.verticalDpi = this.x("verticalDpi");
										}
									}
								}
							}
						}
					}
				}
			}
			/// <summary>
			/// Builds sheet data first, because that pass also computes the dimension reference.
			/// With preserveLayout and recorded elements, every record is replayed in order, with
			/// sheetData, dimension and mergeCells replaced by fresh output. Otherwise elements are
			/// written in a fixed order with default page margins when none were recorded.
			/// </summary>
			public void WriteSheet(XmlBuilder builder, bool preserveLayout)
			{
				string[] dimension = new string[]
				{
					""
				};
				string sheetData = this.BuildSheetData(dimension);
				string dimensionXml = "  <dimension ref=\"" + dimension[0] + "\" />";
				string mergeCells = this.BuildMergeCells();
				builder.Bn("<?xml version=\"1.0\" encoding=\"UTF-8\" standalone=\"yes\"?>\r\n");
				if (preserveLayout && this.elements.O() > 0)
				{
					for (int i = 0; i < this.elements.O(); i++)
					{
						Worksheet.SheetXmlHandler.XmlElementRecord element = (Worksheet.SheetXmlHandler.XmlElementRecord)this.elements.a(i);
						string elementName = element.GetName();
						if (elementName.Equals("sheetData"))
						{
							builder.Bn(sheetData);
						}
						else
						{
							if (elementName.Equals("dimension"))
							{
								builder.Bn(dimensionXml);
							}
							else
							{
								if (elementName.Equals("mergeCells"))
								{
									builder.Bn(mergeCells);
								}
								else
								{
									builder.Bn(element.GetContent());
								}
							}
						}
					}
				}
				else
				{
					builder.Bn("<worksheet xmlns=\"http://schemas.openxmlformats.org/spreadsheetml/2006/main\" xmlns:r=\"http://schemas.openxmlformats.org/officeDocument/2006/relationships\">");
					builder.Bn(this.GetElementContent("sheetPr"));
					builder.Bn(dimensionXml);
					this.WriteSheetViews(builder);
					this.WriteSheetFormat(builder);
					builder.Bn(this.BuildColumns());
					builder.Bn(sheetData);
					builder.Bn(this.GetElementContent("sheetProtection"));
					builder.Bn(mergeCells);
					builder.Bn(this.GetElementContent("printOptions"));
					if (this.sheet.HasDataValidation())
					{
						builder.Bn(this.GetElementContent("dataValidations"));
					}
					string pageMargins = this.GetElementContent("pageMargins");
					if (StringUtil2.TU(pageMargins))
					{
						builder.Bn("  <pageMargins left=\"0.7\" right=\"0.7\" top=\"0.75\" bottom=\"0.75\" header=\"0.3\" footer=\"0.3\" />");
					}
					else
					{
						builder.Bn(pageMargins);
					}
					builder.Bn(this.BuildPageSetup());
					builder.Bn(this.GetElementContent("headerFooter"));
					if (this.sheet.HasDrawing())
					{
						builder.Bn(CellUtil.x("<drawing r:id=\"{0}\"/>", new string[]
						{
							this.sheet.GetDrawingId()
						}));
					}
					if (this.sheet.GetCommentCount() > 0)
					{
						builder.Bn(CellUtil.x("<legacyDrawing r:id=\"{0}\"/>", new string[]
						{
							this.sheet.GetLegacyDrawingId()
						}));
					}
					int tableCount = this.sheet.GetTableCount();
					if (tableCount > 0)
					{
						builder.Bn("<tableParts count=\"").Bn(tableCount).Bn("\">");
						for (int i = 0; i < tableCount; i++)
						{
							builder.Bn("<tablePart r:id=\"").Bn(this.sheet.tables.GetPartName(i)).Bn("\"/>");
						}
						builder.Bn("</tableParts>");
					}
				}
				builder.Bn("</worksheet>");
			}
			
			/// <summary>
			/// Copies the grid line flag, the page setup values and the recorded elements onto
			/// target; records are added by reference and appended to target's own list.
			/// </summary>
			public void CopyTo(Worksheet.SheetXmlHandler target)
			{
				target.showGridLines = this.showGridLines;
				target.blackAndWhite = this.blackAndWhite;
				target.cellComments = this.cellComments;
				target.copies = this.copies;
				target.draft = this.draft;
				target.errors = this.errors;
				target.firstPageNumber = this.firstPageNumber;
				target.fitToHeight = this.fitToHeight;
				target.fitToWidth = this.fitToWidth;
				target.horizontalDpi = this.horizontalDpi;
				target.orientation = this.orientation;
				target.pageOrder = this.pageOrder;
				target.paperHeight = this.paperHeight;
				target.paperSize = this.paperSize;
				target.paperWidth = this.paperWidth;
				target.scale = this.scale;
				target.useFirstPageNumber = this.useFirstPageNumber;
				target.usePrinterDefaults = this.usePrinterDefaults;
				target.verticalDpi = this.verticalDpi;
				for (int i = 0; i < this.elements.O(); i++)
				{
					target.elements.Add(this.elements.a(i));
				}
			}
			
			public void SetPrinterRelId(string relationId)
			{
				this.printerRelId = relationId;
			}
			
			/// <summary>
			/// Walks the type grid, so only cells with a type entry are considered. A new row
			/// element is opened whenever the row differs from the previous cell's row, so the
			/// cursor must yield each row's cells together. A cell is written when it has text, a
			/// style or a formula. Every visited cell, written or not, widens the dimension, which
			/// is "A1" when none exist, and the result goes out through dimension[0].
			/// </summary>
			private string BuildSheetData(string[] dimension)
			{
				XmlBuilder builder = new XmlBuilder();
				builder.Bn("  <sheetData>");
				object[] types = new object[1];
				int[] rows = new int[1];
				int[] columns = new int[1];
				int lastRow = -1;
				int minRow = 2147483647;
				int maxRow = -1;
				int minColumn = 2147483647;
				int maxColumn = -1;
				ObjectList columnNames = new ObjectList();
				FormulaEngine engine = this.sheet.formulaEngine;
				this.sheet.cellTypes.ResetCursor();
				string rowNumber = null;
				while (this.sheet.cellTypes.MoveNext(rows, columns, types))
				{
					// Column names are built once, on the first cell, for every column up to
					// GetColumnCount.
					if (columnNames.O() == 0)
					{
						for (int i = 0; i < this.sheet.GetColumnCount(); i++)
						{
							columnNames.d(i, CellUtil.R(i));
						}
					}
					if (rows[0] != lastRow)
					{
						rowNumber = (rows[0] + 1) + "";
						if (lastRow >= 0)
						{
							builder.Bn("</row>");
						}
						builder.Bn("<row r=\"").Bn(rowNumber).Bn("\"");
						CellStyle2 rowStyle = this.sheet.layout.GetRowStyle(rows[0]);
						double height = this.sheet.layout.GetRowHeight(rows[0]);
						bool hidden = false;
						Worksheet.CellStore.RowEntry row = this.sheet.layout.GetRow(rows[0]);
						if (row != null)
						{
							height = row.Height;
							hidden = row.Hidden;
						}
						if (rowStyle != null)
						{
							builder.Bn(CellUtil.x(" s=\"{0}\"  customFormat=\"1\"", new string[]
							{
								CellUtil.I(this.styles.AddCellStyle(rowStyle))
							}));
						}
						if (height + 1.0 != 0.0)
						{
							builder.Bn(CellUtil.x(" ht=\"{0}\"  customHeight=\"1\"", new string[]
							{
								CellUtil.q(height)
							}));
						}
						if (hidden)
						{
							builder.Bn(" hidden=\"1\"");
						}
						builder.Bn(">");
						lastRow = rows[0];
					}
					string text = (string)this.sheet.values.GetValue(rows[0], columns[0]);
					CellStyle2 cellStyle;
					// Cells with non-empty text write only their own format, which may be null;
					// cells with no text always write a style built from the effective font and
					// cell style.
					if (!StringUtil2.TU(text))
					{
						cellStyle = this.sheet.GetCellFormat(rows[0], columns[0]);
					}
					else
					{
						cellStyle = new CellStyle2(this.sheet.GetEffectiveFont(rows[0], columns[0]), this.sheet.GetEffectiveCellStyle(rows[0], columns[0]));
					}
					string formula = engine.GetCellText(this.sheet.sheetIndex, rows[0], columns[0]);
					if (text != null || cellStyle != null || formula != null)
					{
						builder.Bn("").Bn(columnNames.a(columns[0])).Bn(rowNumber).Bn("\"");
						if (cellStyle != null)
						{
							int styleIndex = this.styles.AddCellStyle(cellStyle);
							if (styleIndex > 0)
							{
								builder.Bn(" s=\"").Bn(styleIndex).Bn("\"");
							}
						}
						if (text != null || formula != null)
						{
							// Type 1 is written with no t attribute; type 0 values are written as
							// their shared string index, type 5 as an inline string, and any other
							// type as the text itself.
							int type = (int)types[0];
							if (type != 1)
							{
								builder.Bn(" t=\"").Bn(CellUtil.e(type)).Bn("\">");
							}
							else
							{
								builder.Bn(">");
							}
							if (formula != null)
							{
								builder.Bn(" <f>").Bn(CellUtil.xI(formula)).Bn("</f>");
								// A formula with no stored value is followed by an empty v
								// element.
								if (text == null)
								{
									builder.Bn("<v/>");
								}
							}
							if (text != null)
							{
								string str;
								if (type == 0)
								{
									str = this.sharedStrings.GetIndex(text) + "";
								}
                                else
                                {
                                    str = text;
                                }
								if (type != 5)
								{
									builder.Bn("<v>").Bn(CellUtil.xI(str)).Bn("</v>");
								}
								else
								{
									builder.Bn("<is><t>").Bn(text).Bn("</t></is>");
								}
							}
							builder.Bn("</c>");
						}
						else
						{
							builder.Bn("/>");
						}
					}
					if (rows[0] < minRow)
					{
						minRow = rows[0];
					}
					if (rows[0] > maxRow)
					{
						maxRow = rows[0];
					}
					if (columns[0] < minColumn)
					{
						minColumn = columns[0];
					}
					if (columns[0] > maxColumn)
					{
						maxColumn = columns[0];
					}
				}
				if (lastRow >= 0)
				{
					builder.Bn("</row>");
				}
				if (maxRow < 0 || maxColumn < 0)
				{
					dimension[0] = "A1";
				}
				else
				{
					dimension[0] = CellUtil.M(minRow, minColumn, maxRow, maxColumn);
				}
				builder.Bn("  </sheetData>");
				return builder.ToString();
			}
			
			/// <summary>
			/// Groups runs of columns whose width, style, hidden and custom-width attributes
			/// produce the same text into one col element. Example: columns 0 and 1 alike and
			/// column 2 different give min 1 max 2, then min 3 max 3. After the scan, indexes[0]
			/// still holds the last column found, which closes the final run.
			/// </summary>
			private string BuildColumns()
			{
				XmlBuilder builder = new XmlBuilder();
				string text = "";
				int value = 0;
				string previous = "";
				int[] indexes = new int[1];
				Worksheet.CellStore.ColumnEntry[] entries = new Worksheet.CellStore.ColumnEntry[1];
				Worksheet.CellStore store = this.sheet.layout;
				store.SetScanCursor(0);
				while (store.ScanNext(indexes, entries, 1))
				{
					CellStyle2 style = null;
					if (entries[0].Style != null || entries[0].Font != null)
					{
						style = new CellStyle2(entries[0].Font, entries[0].Style);
					}
					string str = "";
					string str2 = "";
					string str3 = "";
					string str4 = "";
					if (style != null)
					{
						int styleIndex = this.styles.AddCellStyle(style);
						if (styleIndex != 0)
						{
							str2 = " style=\"" + styleIndex + "\"";
						}
					}
					double width = entries[0].Width;
					if (width + 1.0 == 0.0)
					{
						width = this.sheet.defaultColumnWidth;
					}
					else
					{
						str4 = " customWidth=\"1\" ";
					}
					if (entries[0].Hidden)
					{
						str3 = " hidden=\"1\"";
					}
					str = " width=\"" + CellUtil.q(width) + "\"";
					text = str + str2 + str3 + str4;
					if (!text.Equals(previous) && !previous.Equals(""))
					{
						builder.Bn(CellUtil.x("<col min=\"{0}\" max=\"{1}\"" + previous + " />", new string[]
						{
							CellUtil.I(value),
							CellUtil.I(indexes[0])
						}));
						value = indexes[0] + 1;
						previous = text;
					}
					else
					{
						if (!text.Equals(previous))
						{
							value = indexes[0] + 1;
							previous = text;
						}
					}
				}
				if (!previous.Equals(""))
				{
					builder.Bn(CellUtil.x("<col min=\"{0}\" max=\"{1}\"" + previous + " />", new string[]
					{
						CellUtil.I(value),
						CellUtil.I(indexes[0] + 1)
					}));
				}
				string result;
				if (!builder.ToString().Equals(""))
				{
					result = "<cols>" + builder.ToString() + "</cols>";
				}
				else
				{
					result = "";
				}
				return result;
			}
			
			/// <summary>
			/// Writes every merged range with a count attribute, or an empty string when there are
			/// none, which drops the element.
			/// </summary>
			private string BuildMergeCells()
			{
				XmlBuilder builder = new XmlBuilder();
				int count = this.sheet.mergedRanges.q();
				if (count > 0)
				{
					builder.Bn(string.Concat(new object[]
					{
						"<mergeCells count=\"",
						count,
						"\">"
					}));
					for (int i = 0; i < count; i++)
					{
						builder.Bn("<mergeCell ref=\"" + this.sheet.mergedRanges.T(i).ToReference() + "\" />");
					}
					builder.Bn("</mergeCells>");
				}
				return builder.ToString();
			}
			
			/// <summary>
			/// Writes a pageSetup element only when one was recorded, using the saved attributes in
			/// a fixed order with the printer relationship id from SetPrinterRelId inserted after
			/// horizontalDpi; empty attributes are left out.
			/// </summary>
			public string BuildPageSetup()
			{
				XmlBuilder builder = new XmlBuilder();
				string text = this.GetElementContent("pageSetup");
				if (text.Length > 0)
				{
					builder.Bn("<pageSetup");
					if (!StringUtil2.TU(this.blackAndWhite))
					{
						builder.Bn(CellUtil.x(" blackAndWhite=\"{0}\"", new string[]
						{
							this.blackAndWhite
						}));
					}
					if (!StringUtil2.TU(this.cellComments))
					{
						builder.Bn(CellUtil.x(" cellComments=\"{0}\"", new string[]
						{
							this.cellComments
						}));
					}
					if (!StringUtil2.TU(this.copies))
					{
						builder.Bn(CellUtil.x(" copies=\"{0}\"", new string[]
						{
							this.copies
						}));
					}
					if (!StringUtil2.TU(this.draft))
					{
						builder.Bn(CellUtil.x(" draft=\"{0}\"", new string[]
						{
							this.draft
						}));
					}
					if (!StringUtil2.TU(this.errors))
					{
						builder.Bn(CellUtil.x(" errors=\"{0}\"", new string[]
						{
							this.errors
						}));
					}
					if (!StringUtil2.TU(this.firstPageNumber))
					{
						builder.Bn(CellUtil.x(" firstPageNumber=\"{0}\"", new string[]
						{
							this.firstPageNumber
						}));
					}
					if (!StringUtil2.TU(this.fitToHeight))
					{
						builder.Bn(CellUtil.x(" fitToHeight=\"{0}\"", new string[]
						{
							this.fitToHeight
						}));
					}
					if (!StringUtil2.TU(this.fitToWidth))
					{
						builder.Bn(CellUtil.x(" fitToWidth=\"{0}\"", new string[]
						{
							this.fitToWidth
						}));
					}
					if (!StringUtil2.TU(this.horizontalDpi))
					{
						builder.Bn(CellUtil.x(" horizontalDpi=\"{0}\"", new string[]
						{
							this.horizontalDpi
						}));
					}
					if (!StringUtil2.TU(this.printerRelId))
					{
						builder.Bn(CellUtil.x(" r:id=\"{0}\"", new string[]
						{
							this.printerRelId
						}));
					}
					if (!StringUtil2.TU(this.orientation))
					{
						builder.Bn(CellUtil.x(" orientation=\"{0}\"", new string[]
						{
							this.orientation
						}));
					}
					if (!StringUtil2.TU(this.pageOrder))
					{
						builder.Bn(CellUtil.x(" pageOrder=\"{0}\"", new string[]
						{
							this.pageOrder
						}));
					}
					if (!StringUtil2.TU(this.paperHeight))
					{
						builder.Bn(CellUtil.x(" paperHeight=\"{0}\"", new string[]
						{
							this.paperHeight
						}));
					}
					if (!StringUtil2.TU(this.paperSize))
					{
						builder.Bn(CellUtil.x(" paperSize=\"{0}\"", new string[]
						{
							this.paperSize
						}));
					}
					if (!StringUtil2.TU(this.paperWidth))
					{
						builder.Bn(CellUtil.x(" paperWidth=\"{0}\"", new string[]
						{
							this.paperWidth
						}));
					}
					if (!StringUtil2.TU(this.scale))
					{
						builder.Bn(CellUtil.x(" scale=\"{0}\"", new string[]
						{
							this.scale
						}));
					}
					if (!StringUtil2.TU(this.useFirstPageNumber))
					{
						builder.Bn(CellUtil.x(" useFirstPageNumber=\"{0}\"", new string[]
						{
							this.useFirstPageNumber
						}));
					}
					if (!StringUtil2.TU(this.usePrinterDefaults))
					{
						builder.Bn(CellUtil.x(" usePrinterDefaults=\"{0}\"", new string[]
						{
							this.usePrinterDefaults
						}));
					}
					if (!StringUtil2.TU(this.verticalDpi))
					{
						builder.Bn(CellUtil.x(" verticalDpi=\"{0}\"", new string[]
						{
							this.verticalDpi
						}));
					}
					builder.Bn("/>");
				}
				return builder.ToString();
			}
			
			/// <summary>
			/// Writes one sheet view; the pane carries xSplit and ySplit only for counts above 0
			/// and names the frozen cell as topLeftCell.
			/// </summary>
			private void WriteSheetViews(XmlBuilder builder)
			{
				builder.Bn("  <sheetViews>");
				builder.Bn("<sheetView");
				if (!this.showGridLines)
				{
					builder.Bn(" showGridLines=\"0\"");
				}
				builder.Bn(" workbookViewId=\"0\">");
				string xSplit = "";
				string ySplit = "";
				if (this.sheet.frozenPane.firstColumn > 0)
				{
					xSplit = CellUtil.x(" xSplit=\"{0}\"", new string[]
					{
						CellUtil.I(this.sheet.frozenPane.firstColumn)
					});
				}
				if (this.sheet.frozenPane.firstRow > 0)
				{
					ySplit = CellUtil.x(" ySplit=\"{0}\"", new string[]
					{
						CellUtil.I(this.sheet.frozenPane.firstRow)
					});
				}
				if (!this.sheet.frozenPane.IsUnbounded())
				{
					builder.Bn(CellUtil.x("<pane " + xSplit + ySplit + " topLeftCell=\"{0}\" state=\"frozen\"/>", new string[]
					{
						this.sheet.frozenPane.ToReference()
					}));
				}
				builder.Bn("</sheetView>");
				builder.Bn("  </sheetViews>");
			}
			
			/// <summary>
			/// Always writes the current default width and height, which may be the values read
			/// from sheetFormatPr.
			/// </summary>
			private void WriteSheetFormat(XmlBuilder builder)
			{
				builder.Bn("  <sheetFormatPr ");
				builder.Bn(" defaultColWidth=\"" + CellUtil.q(this.sheet.defaultColumnWidth) + "\"");
				builder.Bn(" defaultRowHeight=\"" + CellUtil.q(this.sheet.defaultRowHeight) + "\"");
				builder.Bn("/>");
			}
			
			/// <summary>
			/// Returns the first recorded element with that name, or an empty string when none was
			/// recorded.
			/// </summary>
			public string GetElementContent(string elementName)
			{
				for (int i = 0; i < this.elements.O(); i++)
				{
					Worksheet.SheetXmlHandler.XmlElementRecord element = (Worksheet.SheetXmlHandler.XmlElementRecord)this.elements.a(i);
					if (element.GetName().Equals(elementName))
					{
						return element.GetContent();
					}
				}
				return "";
			}
			
			/// <summary>
			/// Name and content of one recorded element; both are set only by the constructor.
			/// </summary>
			private sealed class XmlElementRecord
			{
				private string name = null;
				
				private string content = null;
				
				public XmlElementRecord(string name, string content)
				{
					this.name = name;
					this.content = content;
				}
				
				public string GetContent()
				{
					return this.content;
				}
				
				public string GetName()
				{
					return this.name;
				}
			}
		}
	}
}
