/*
 * Holds one worksheet of an Open XML spreadsheet in memory: cell values, per-cell type codes,
 * number formats and borders in separate sparse stores, plus row and column settings in bb, merged
 * ranges, a frozen pane and the comments, drawing, table and printer-settings parts. bq parses the
 * sheet XML through wC and wM, which call back into the setters, and later writes the sheet again.
 * gW loads the related parts after the sheet's relationships are known. gt writes the related
 * parts and assigns the relationship ids, so it must run before Z writes the sheet XML that refers
 * to those ids. Cell type lookups fall back from cell to row to column, and the insert and remove
 * methods shift every store together with the merged ranges and the frozen pane.
 */
using System;
using System.Collections;
using rxo200P;
namespace rxo200P
{
	sealed class eeW
	{
		/// <summary>
		/// Largest zero-based row index; Jt checks against it, whole-column scans use it as their
		/// last row, and the mergeCell handler compares against it to tell whole-column merges from
		/// plain ones.
		/// </summary>
		const int MaxExcelRow=1048575;
		const int MaxExcelCol=16383;
		/// <summary>
		/// Type codes held in valueTypes and in the row and column type lists; a lookup that finds
		/// nothing at any level falls back to StringType.
		/// </summary>
		const int StringType=0;
		const int NumberType=1;
		const int BooleanType=2;
		const int InlineStringType=5;
		/// <summary>
		/// Range kinds compared with edv: B, X and the merged-range updates branch on them, and the
		/// mergeCell handler assigns them.
		/// </summary>
		const int PlainRange=0;
		const int WholeColumns=1;
		const int WholeRows=2;
		const int WholeSheet=3;
		string reference;
		string name;
		int index;
		bool visible;
		eed workbook;
		/// <summary>
		/// Cell contents. k stores an eBM object as given when the cell's type is a string type;
		/// numeric and boolean cells hold strings.
		/// </summary>
		eeU	values;
		eWR numberFormats;
		eWR borders;
		/// <summary>
		/// WriteSheetData walks this store rather than values, so a cell appears in the output only
		/// once it has an entry here. gv, o and k create such entries.
		/// </summary>
		eWR valueTypes;
		bb rowsColumns;
		eWW mergedRanges;
		bq sheetXml;
		/// <summary>
		/// eWi.edw means no frozen pane; Fn, FF and the insert and remove methods check for it
		/// before they touch the split.
		/// </summary>
		eWi frozenPane=eWi.edw;
		double defaultColWidth, defaultRowHeight;
		bool	parsed;
		eek relationships;
		eWL comments;
		eec vmlDrawing;
		eWB drawing;
		eeR tables;
		eRN printerSettings;
		/// <summary>
		/// Formula store taken from workbook.n(); every call passes index, so its entries are keyed
		/// by this sheet's position as well as row and column.
		/// </summary>
		eWA formulas;
		/// <summary>
		/// When true, which is the default, h and k return an empty string instead of null for a
		/// missing value.
		/// </summary>
		bool nullAsEmpty;
		/// <summary>
		/// Relationship ids assigned in gt and read back by bq.g through e() and W(); both stay
		/// null until gt has run.
		/// </summary>
		string	legacyDrawingId, drawingId;
		/// <summary>
		/// Every store starts empty and the default sizes come from eWX. bq is created with this
		/// sheet as owner and reads the workbook's shared strings and styles in its own
		/// constructor, so workbook has to be able to supply them at this point.
		/// </summary>
		public eeW(eed workbook, string name, int index)
		{
			this.workbook=workbook;
			this.name=name;
			this.index=index;
			values=new eeU();
			numberFormats=new eWR();
			borders=new eWR();
			valueTypes=new eWR();
			rowsColumns=new bb();
			sheetXml=new bq(this);
			mergedRanges=new eWW(this);
			formulas=workbook.n();
			visible=true;
			defaultColWidth=eWX.K;
			defaultRowHeight=eWX.R;
			parsed=false;
			nullAsEmpty=true;
			relationships=new eek();
			comments=new eWL(this);
			vmlDrawing=new eec(this);
			drawing=new eWB(this);
			tables=new eeR();
			printerSettings=new eRN();
		}
		public eed n() {
			return workbook;
		}
		public int F() {
			return values.g();
		}
		public int h() {
			return values.s();
		}
		public string Q() {
			return name;
		}
		public string r() {
			return reference;
		}
		public bool V() {
			return visible;
		}
		public bool B() {
			return nullAsEmpty;
		}
		public int Y() {
			return index;
		}
		public int p() {
			return mergedRanges.U();
		}
		/// <summary>
		/// Bounds check against the current merge count, so an index of -1 or of U() or more throws
		/// eAA 516 instead of reaching the list.
		/// </summary>
		public eWi J(int mergeIndex) {
			if(!(mergeIndex>=0 && mergeIndex<mergedRanges.U()))
				throw new eAA(516, "Invalid MergedRange index.");
			return mergedRanges.V(mergeIndex);
		}
		/// <summary>
		/// The effective type is resolved in this order: the cell's own entry, then the row type,
		/// then the column type, and 0 (StringType) when none is set. No entry is written here,
		/// unlike gv.
		/// </summary>
		public int W(int row, int col) {
			object type=valueTypes.qH(row, col);
			if(type==null)
				type=rowsColumns.c(row);
			if(type==null)
				type=rowsColumns.I(col);
			return type==null ? 0 : (int)type;
		}
		public int t(eWi cell) {
			return W(cell.W, cell.edu);
		}
		/// <summary>
		/// Derives a code from the column style's format category only. A category of "date" gives
		/// 6 and any other category goes through eWX.I; a column without style info gives 0.
		/// </summary>
		public int p(int col) {
			eWe style=rowsColumns.m(col);//col style
			if(style!=null) {
				string formatCode=style.iX();
				string category=eWX.SQ(formatCode);
				if("date".Equals(category))
					return 6;
				else
					return eWX.I(category);
			}
			return 0;
		}
		public bool X() {
			return this.parsed;
		}
		public string e() {
			return legacyDrawingId;
		}
		public string W() {
			return drawingId;
		}
		public string J() {
			// Joins the rebuilt pageSetup element from k() with the recorded sheetPr text, or with
			// "" when no sheetPr was parsed.
			string setup=sheetXml.k()+sheetXml.Y("sheetPr");
			return setup;
		}
		/// <summary>
		/// Checks only the cell's own format and border entries, so a style inherited from the row
		/// or column does not count.
		/// </summary>
		public bool B(eWi cell) {
			return numberFormats.qH(cell.W, cell.edu)!=null || borders.qH(cell.W, cell.edu)!=null;
		}
		/// <summary>
		/// True when the cell's row has a height, a format or a border; a height of -1 means the
		/// row has no height set.
		/// </summary>
		public bool W(eWi cell) {
			return rowsColumns.d(cell.W)!=-1 || rowsColumns.A(cell.W)!=null || rowsColumns.n(cell.W)!=null;
		}
		/// <summary>
		/// Column counterpart of the row test above, using the width, format and border of the
		/// column info.
		/// </summary>
		public bool V(eWi cell) {
			return rowsColumns.V(cell.edu)!=-1 || rowsColumns.Z(cell.edu)!=null || rowsColumns.cd(cell.edu)!=null;
		}
		public bool I(eWi cell) {
			return drawing.B(cell);
		}
		/// <summary>
		/// Builds the displayed text. For numeric cells the format code is the cell's own format or
		/// "0", with no row or column fallback, and eWX.r reformats the text unless ees.U reports
		/// "Unknown". Boolean cells show FALSE for "0" and TRUE for any other text.
		/// </summary>
		public string g(int row, int col) {
			int type=W(row, col);
			string text=t(row, col);
			if(type==NumberType) {
				string formatCode="0";
				eWV format=(eWV)numberFormats.qH(row, col);
				if(format!=null)
					formatCode=format.Wt();
				string category=ees.U(formatCode);
				if(!category.Equals("Unknown")) {
					text=eWX.r(category, formatCode, text, formulas.w);
				}
			}
			if(type==BooleanType) {
				if(text.Equals("0"))
					return "FALSE";
				else
					return "TRUE";
			}
			return text;
		}
		/// <summary>
		/// Returns "General" when the cell has no format of its own or its code is exactly "0";
		/// otherwise the category comes from ees.U.
		/// </summary>
		public string Y(eWi cell) {
			string category="General";
			eWV format=(eWV)numberFormats.qH(cell.W, cell.edu);
			if(format!=null) {
				string formatCode=format.Wt();
				if(formatCode.Equals("0"))
					return category;
				category=ees.U(formatCode);
			}
			return category;
		}
		public string t(int row, int col) {
			object value=values.qH(row, col);
			return value==null ? "" : (string)value;
		}
		public object c(int row, int col) {
			object value=values.qH(row, col);
			return value;
		}
		/// <summary>
		/// Casts the stored object to string; unlike t, it returns null for a missing value when
		/// nullAsEmpty is off.
		/// </summary>
		public string h(eWi cell) {
			string text=(string)values.qH(cell.W, cell.edu);
			if(nullAsEmpty)
				return text==null ? "" : text;
			return text;
		}
		public string k(eWi cell) {
			string text=values.r(cell.W, cell.edu);
			if(nullAsEmpty)
				return text==null ? "" : text;
			return text;
		}
		/// <summary>
		/// True only if values.g holds for each of the range.Q() rows starting at range.W; a count
		/// of zero gives true.
		/// </summary>
		public bool F(eWi range) {
			int end=range.Q()+range.W;
			for(int row=range.W; row<end; row++) {
				if(!values.g(row))
					return false;
			}
			return true;
		}
		/// <summary>
		/// Returns the shared pixel height of count rows, or -1 as soon as one differs. Points
		/// become pixels by height*dpi/72, truncated: 15 points at 96 dpi gives 20 pixels.
		/// </summary>
		public int Y(int row, int count) {
			int dpi=workbook.B();
			int height=(int)(RowHeight(row)*dpi/72);
			for(int next=row+1; next<row+count; next++) {
				int nextHeight=(int)(RowHeight(next)*dpi/72);
				if(nextHeight!=height)
					return -1;
			}
			return height;
		}
		/// <summary>
		/// Uses the row's own height when set; -1 from bb.d means it is unset, and then
		/// defaultRowHeight applies.
		/// </summary>
		double RowHeight(int row) {
			double height=rowsColumns.d(row);
			if(height==-1)
				height=defaultRowHeight;
			return height;
		}
		/// <summary>
		/// Column counterpart of Y: the width is multiplied by workbook.X() and truncated, so with
		/// a factor of 7 a width of 8.43 gives 59. Any mismatch among the count columns gives -1.
		/// </summary>
		public int A(int col, int count) {
			int dpi=workbook.X();
			int width=(int)(ColumnWidth(col)*dpi);
			for(int next=col+1; next<col+count; next++) {
				int nextWidth=(int)(ColumnWidth(next)*dpi);
				if(nextWidth!=width)
					return -1;
			}
			return width;
		}
		double ColumnWidth(int col) {
			double width=rowsColumns.V(col);
			if(width==-1)
				width=defaultColWidth;
			return width;
		}
		public eWe l(int col) {
			eWe style=rowsColumns.m(col);
			return style;
		}
		public string s() {
			string used=values.k();
			return used;
		}
		/// <summary>
		/// Starts from the range parsed out of valueTypes.k() and widens its column bounds to cover
		/// each column that has a non-null column-info entry. cA(0) must come first because the bb
		/// iterator keeps its position between calls.
		/// </summary>
		public string Z() {
			int[] col={0};
			object[] column={null};
			eWi range=new eWi(0, 0);
			eWi.h(valueTypes.k(), range);
			rowsColumns.cA(0);
			while(rowsColumns.e(col, column, bb.ColumnList)) {
				if(col[0]<range.edu)
					range.edu=col[0];
				if(col[0]>range.t)
					range.t=col[0];
			}
			string used=range.n();
			return used;
		}
		/// <summary>
		/// Scans one row across all columns and returns the largest column index that holds a
		/// value. An empty row gives 0, the same as a row used only in column 0.
		/// </summary>
		public int U(int row) {
			int[] rowIndex={0}, colIndex={0};
			object[] item={null};
			int last=0;
			values.Y(new eWi(row, 0, row, MaxExcelCol));
			while(values.az(rowIndex, colIndex, item)) {
				if(colIndex[0]>last)
					last=colIndex[0];
			}
			int result=last;
			return result;
		}
		/// <summary>
		/// Scans one column across all rows and returns the largest row index that holds a value,
		/// or 0 when the column is empty.
		/// </summary>
		public int o(int col) {
			int[] rowIndex={0}, colIndex={0};
			object[] item={null};
			int last=0;
			values.Y(new eWi(0, col, MaxExcelRow, col));
			while(values.az(rowIndex, colIndex, item)) {
				if(rowIndex[0]>last)
					last=rowIndex[0];
			}
			int result=last;
			return result;
		}
		public void g(string value) {
			name=value;
		}
		public void Z(string value) {
			reference=value;
		}
		public void JS(bool value) {
			visible=value;
		}
		public void JJ(bool value) {
			nullAsEmpty=value;
		}
		/// <summary>
		/// Accepts counts from 0 to MaxExcelRow and passes the limit to the value, format, type and
		/// border stores; bb.cc drops row info and row types at index count and beyond.
		/// </summary>
		public void Jt(int count) {
			if(!(count>=0 && !(count>MaxExcelRow)))
				throw new eAA(503, "Invalid row count. Valid values are 1-"+MaxExcelRow+".");
			values.c(count);
			numberFormats.c(count);
			rowsColumns.cc(count);
			valueTypes.c(count);
			borders.c(count);
		}
		public void JM(int count) {
			if(!(count>=0 && !(count>MaxExcelCol)))
				throw new eAA(504, "Invalid column count. Valid values are 1-"+MaxExcelCol+".");
			values.k(count);
			numberFormats.k(count);
			rowsColumns.cB(count);
			valueTypes.k(count);
			borders.k(count);
		}
		/// <summary>
		/// Writes text and its formula entry into every cell of the range. A range for which
		/// range.h() holds gets one cell. A plain range takes the entries of mergedRanges.n as
		/// single cells and walks each block from mergedRanges.g cell by cell. Whole rows or
		/// columns are first split by mergedRanges.e or k, and each part is walked the same way.
		/// </summary>
		public void B(eWi range, string text) {
			if(range.h()) {
				k(range.W, range.edu, text);
				formulas.A(index, range.W, range.edu, text);
			}
			else if(range.edv==PlainRange) {
				ePU singles=mergedRanges.n(range);
				for(int i=0; i<singles.I(); i++) {
					eWi cell=(eWi)singles.g(i);
					k(cell.W, cell.edu, text);
					formulas.A(index, cell.W, cell.edu, text);
				}
				ePU blocks=mergedRanges.g(range);
				for(int i=0; i<blocks.I(); i++) {
					eWi block=(eWi)blocks.g(i);
					for(int row=block.W; row<=block.c; row++) {
						for(int col=block.edu; col<=block.t; col++) {
							k(row, col, text);
							formulas.A(index, row, col, text);
						}
					}
				}
			}
			else {
				ePU parts=new ePU();
				if(range.edv==WholeColumns)
					parts=mergedRanges.k(range);
				if(range.edv==WholeRows)
					parts=mergedRanges.e(range);
				ePU singles=mergedRanges.n(range);
				for(int j=0; j<singles.I(); j++) {
					eWi cell=(eWi)singles.g(j);
					k(cell.W, cell.edu, text);
					formulas.A(index, cell.W, cell.edu, text);
				}
				for(int i=0; i<parts.I(); i++) {
					eWi part=(eWi)parts.g(i);
					ePU blocks=mergedRanges.g(part);
					for(int j=0; j<blocks.I(); j++) {
						eWi block=(eWi)blocks.g(j);
						for(int row=block.W; row<=block.c; row++) {
							for(int col=block.edu; col<=block.t; col++) {
								k(row, col, text);
								formulas.A(index, row, col, text);
							}
						}
					}
				}
			}
		}
		/// <summary>
		/// A format with a code other than "" or "0" whose category is not General or Text forces
		/// the cell to NumberType before the type is resolved. Otherwise the cell type falls back
		/// to the row type, then the column type, then StringType, and an inherited type is written
		/// back to the cell so later reads and WriteSheetData see the same type.
		/// </summary>
		public void k(int row, int col, object value) {
			string formatCode=GetNumberFormat(row, col).Wt();
			if(formatCode.Length>0 && !formatCode.Equals("0")) {
				string category=ees.U(formatCode);
				if(!(category.Equals("General") || category.Equals("Text")))
					valueTypes.c(row, col, NumberType);
			}
			bool inherited=false;
			object type=valueTypes.qH(row, col);
			if(type==null) {
				inherited=true;
				type=rowsColumns.c(row);
			}
			if(type==null)
				type=rowsColumns.I(col);
			if(type==null)
				type=StringType;
			if(inherited)
				valueTypes.c(row, col, type);
			int valueType=(int)type;
			string text=null;
			// Rich text is reduced to its enz string for the numeric and boolean conversions; the
			// string branch below still stores the original object.
			if(value is eBM)
				text=((eBM)value).enz;
			else
				text=(string)value;
			// Numbers go through SetDateValue, which may turn the cell back into a string cell.
			// Booleans store "0" for "0" or for text matching "false" through eAg.lG, and "1"
			// otherwise; text must not be null on that path.
			if(valueType==NumberType)
				SetDateValue(text, row, col);
			else if(valueType==BooleanType) {
				if(text.Equals("0") || eAg.lG(text, "false"))
					values.c(row, col, "0");
				else
					values.c(row, col, "1");
			}
			else
				values.c(row, col, value);
		}
		/// <summary>
		/// A plain range is typed cell by cell through o, which also converts the existing text.
		/// Whole columns and whole rows store the type at column or row level and then overwrite
		/// the cell entries in their parts, because a cell entry would otherwise win over the new
		/// type.
		/// </summary>
		public void X(eWi range, int type) {
			if(range.edv==PlainRange) {
				for(int row=range.W; row<=range.c; row++) {
					for(int col=range.edu; col<=range.t; col++)
						o(row, col, type);
				}
			}
			else if(range.edv==WholeColumns) {
				ePU parts=mergedRanges.k(range);
				// Column-level type for range.Y() columns starting at range.edu.
				rowsColumns.r(range.edu, range.Y(), type);
				for(int i=0; i<parts.I(); i++) {
					eWi part=(eWi)parts.g(i);
					FillRange(part, valueTypes, type);
					int[] row={0};
					object[] rowType={null};
					rowsColumns.cA(part.W);
					// Rows that carry a row-level type would override the new column type in the
					// cell, then row, then column order, so each such row up to part.c gets
					// explicit cell entries in the part's columns.
					while(rowsColumns.e(row, rowType, bb.RowTypeList)) {
						if(row[0]>part.c)
							break;
						for(int col=part.edu; col<=part.t; col++)
							valueTypes.c(row[0], col, type);
					}
				}
			}
			else if(range.edv==WholeRows) {
				ePU parts=mergedRanges.e(range);
				rowsColumns.X(range.W, range.Q(), type);
				for(int i=0; i<parts.I(); i++) {
					eWi part=(eWi)parts.g(i);
					FillRange(part, valueTypes, type);
				}
			}
		}
		/// <summary>
		/// Sets the cell type, then converts any text already present: numbers go through
		/// SetDateValue, and booleans become "0" or "1" by the same rule as k. Other types leave
		/// the value as it is.
		/// </summary>
		public void o(int row, int col, int type) {
			valueTypes.c(row, col, type);
			if(type==NumberType || type==BooleanType) {
				string text=(string)values.qH(row, col);
				if(text!=null) {
					if(type==NumberType)
						SetDateValue(text, row, col);
					if(type==BooleanType) {
						if(text.Equals("0") || eAg.lG(text, "false"))
							values.c(row, col, "0");
						else
							values.c(row, col, "1");
					}
				}
			}
		}
		/// <summary>
		/// Stores the style's format and border parts separately, then gv gives the cell a type
		/// entry so that WriteSheetData writes the styled cell even without a value.
		/// </summary>
		public void U(int row, int col, eWe style) {
			numberFormats.c(row, col, style.h());
			borders.c(row, col, style.g());
			gv(row, col);
		}
		/// <summary>
		/// gv on column 0 of each affected row creates a type entry there, because WriteSheetData
		/// writes a row element only while it walks such entries.
		/// </summary>
		public void m(int row, int count, double height, bool custom, bool hidden) {
			rowsColumns.d(row, count, height, custom, hidden);
			for(int i=0; i<count; i++)
				gv(row+i, 0);
		}
		public void l(int row, eWe style) {
			rowsColumns.Y(row, style);
			gv(row, 0);
		}
		public void U(int col, int count, double width, bool custom, bool hidden) {
			rowsColumns.c(col, count, width, custom, hidden);
		}
		public void n(int col, eWe style) {
			rowsColumns.l(col, style);
		}
		/// <summary>
		/// Comments are keyed by the string eWX.l makes from row and column; Jq, JV and JI use the
		/// same key.
		/// </summary>
		public void t(int row, int col, eec.bA comment) {
			comments.r(eWX.l(row, col), comment);
		}
		/// <summary>
		/// Builds a style from the cell's own format and border only and returns null when it has
		/// neither; GetNumberFormat and GetBorder are the versions that fall back to the row and
		/// column.
		/// </summary>
		public eWe d(int row, int col) {
			eWV format=(eWV)numberFormats.qH(row, col);
			eWk border=(eWk)borders.qH(row, col);
			eWe style=null;
			if(format!=null || border!=null)
				style=new eWe(format, border);
			return style;
		}
		/// <summary>
		/// Inserts count columns at col. Every store shifts first. When col&gt;0 and workbook.J()
		/// holds, the new columns copy formats from column col-1, take borders merged from their
		/// left and right neighbours, and copy the width, custom and hidden flags of the left
		/// column. After that the merged ranges and the frozen pane are moved.
		/// </summary>
		public void I(int col, int count) {
			((eWR)values).r(col, count);
			numberFormats.r(col, count);
			rowsColumns.n(col, count);
			valueTypes.r(col, count);
			borders.r(col, count);
			comments.l(col, count);
			if(col>0 && workbook.J()) {
				int[] rowIndex={0}, colIndex={0};
				object[] item={null};
				numberFormats.Y(new eWi(0, col-1, MaxExcelRow, col-1));
				while(numberFormats.az(rowIndex, colIndex, item)) {
					eWV format=(eWV)item[0];
					if(format!=null) {
						for(int i=0; i<count; i++) {
							numberFormats.c(rowIndex[0], col+i, format.W());
							gv(rowIndex[0], col+i);
						}
					}
				}
				// A border survives into the new cells only where both the cell to the left and
				// the cell now at col+count have one; MergeBorders keeps just the sides they agree
				// on.
				borders.Y(new eWi(0, col-1, MaxExcelRow, col-1));
				while(borders.az(rowIndex, colIndex, item)) {
					eWk left=(eWk)item[0];
					eWk right=(eWk)borders.qH(rowIndex[0], col+count);
					if(left==null || right==null)
						continue;
					eWk merged=MergeBorders(right, left);
					for(int i=0; i<count; i++) {
						borders.c(rowIndex[0], col+i, merged.U());
						gv(rowIndex[0], col+i);
					}
				}
				eWk leftBorder=rowsColumns.cd(col-1);
				eWk rightBorder=rowsColumns.cd(col+count);
				if(leftBorder!=null && rightBorder!=null) {
					eWk merged=MergeBorders(leftBorder, rightBorder);
					for(int i=0; i<count; i++)
						rowsColumns.B(col+i, merged.U());
				}
				eWV leftFormat=rowsColumns.Z(col-1);
				if(leftFormat!=null) {
					for(int i=0; i<count; i++)
						rowsColumns.t(col+i, leftFormat.W());
				}
				bb.bJ leftColumn=rowsColumns.h(col-1);
				if(leftColumn!=null)
					rowsColumns.c(col, count, leftColumn.D, leftColumn.i, leftColumn.C);
			}
			// Ranges starting at or right of col move by count, and ranges that col cuts through
			// only grow at the right end. For example, a merge over columns 2..4 becomes 3..5
			// after inserting one column at 2, and 2..5 after inserting one at 3.
			for(int i=0; i<mergedRanges.U(); i++) {
				eWi range=mergedRanges.V(i);
				if(col<=range.edu) {
					range.edu+=count;
					range.t+=count;
				}
				else if(col>range.edu & col<=range.t) {
					range.t+=count;
				}
			}
			// A freeze column right of col moves right by count but is capped at h()-1.
			if(!eWi.edw.Equals(frozenPane) && frozenPane.edu>col) {
				if(frozenPane.edu+count>=h()) {
					frozenPane.edu=frozenPane.t=h()-1;
				}
				else {
					frozenPane.edu=frozenPane.t=frozenPane.edu+count;
				}
			}
		}
		/// <summary>
		/// Row counterpart of I: the stores shift, the inserted rows inherit from row-1 and the row
		/// at row+count, then the merged ranges and the frozen pane move down; the cap uses F().
		/// </summary>
		public void J(int row, int count) {
			values.l(row, count);
			numberFormats.l(row, count);
			rowsColumns.F(row, count);
			valueTypes.l(row, count);
			borders.l(row, count);
			comments.W(row, count);
			if(row>0 && workbook.J()) {
				int[] rowIndex={0}, colIndex={0};
				object[] item={null};
				numberFormats.Y(new eWi(row-1, 0, row-1, MaxExcelCol));
				while(numberFormats.az(rowIndex, colIndex, item)) {
					eWV format=(eWV)item[0];
					if(format!=null) {
						for(int i=0; i<count; i++) {
							numberFormats.c(row+i, colIndex[0], format.W());
							gv(row+i, colIndex[0]);
						}
					}
				}
				borders.Y(new eWi(row-1, 0, row-1, MaxExcelCol));
				while(borders.az(rowIndex, colIndex, item)) {
					eWk above=(eWk)item[0];
					eWk below=(eWk)borders.qH(row+count, colIndex[0]);
					if(above==null || below==null)
						continue;
					eWk merged=MergeBorders(below, above);
					for(int i=0; i<count; i++) {
						borders.c(row+i, colIndex[0], merged);
						gv(row+i, colIndex[0]);
					}
				}
				eWk aboveBorder=rowsColumns.n(row-1);
				eWk belowBorder=rowsColumns.n(row+count);
				if(aboveBorder!=null && belowBorder!=null) {
					eWk merged=MergeBorders(aboveBorder, belowBorder);
					for(int i=0; i<count; i++)
						rowsColumns.c(row+i, merged.U());
				}
				eWV aboveFormat=rowsColumns.A(row-1);
				if(aboveFormat!=null) {
					for(int i=0; i<count; i++)
						rowsColumns.e(row+i, aboveFormat.W());
				}
				bb.bd aboveRow=rowsColumns.B(row-1);
				if(aboveRow!=null)
					rowsColumns.d(row, count, aboveRow.e, aboveRow.G, aboveRow.H);
			}
			for(int i=0; i<mergedRanges.U(); i++) {
				eWi range=mergedRanges.V(i);
				if(row<=range.W) {
					range.W+=count;
					range.c+=count;
				}
				else if(row>range.W & row<=range.c) {
					range.c+=count;
				}
			}
			if(!eWi.edw.Equals(frozenPane) && frozenPane.W>row)	{
				if(frozenPane.W+count>=this.F()) {
					frozenPane.W=frozenPane.c=this.F()-1;
				}
				else {
					frozenPane.W=frozenPane.c=frozenPane.W+count;
				}
			}
		}
		/// <summary>
		/// Removes count columns at col. Merged ranges for which eWW.I(removed, range) holds are
		/// deleted, and i steps back so the entry that moves into slot i is not skipped. The other
		/// ranges shift or shrink. A freeze column right of col moves left by count and is held at
		/// 1 once that would reach zero or below, or at 0 if it was already 0.
		/// </summary>
		public void F(int col, int count) {
			values.A(col, count);
			numberFormats.A(col, count);
			rowsColumns.Z(col, count);
			valueTypes.A(col, count);
			borders.A(col, count);
			comments.A(col, count);
			eWi removed=new eWi(0, col, this.F(), col+count-1, WholeColumns);
			for(int i=0; i<mergedRanges.U(); i++) {
				eWi range=mergedRanges.V(i);
				if(eWW.I(removed, range)) {
					mergedRanges.Q(range);
					i--;
				}
				else {
					// The removed block lies wholly left of the range, so both ends move. For
					// example, deleting columns 1..2 turns 5..8 into 3..6.
					if(removed.t<range.edu) {
						range.edu-=count;
						range.t-=count;
					}
					else if(removed.t>=range.edu && removed.t<=range.t) {
						range.t-=count;
						range.edu=col<range.edu ? col : range.edu;
					}
					else if(removed.edu>=range.edu && removed.edu<=range.t)
						range.t=removed.t>range.t ? removed.edu : range.t-count;
				}
			}
			if(!eWi.edw.Equals(frozenPane) && frozenPane.edu>col) {
				if(frozenPane.edu-count<=0)
					frozenPane.edu=frozenPane.t=frozenPane.edu==0 ? 0 : 1;
				else
					frozenPane.edu=frozenPane.t=frozenPane.edu-count;
			}
		}
		/// <summary>
		/// Row counterpart of F, with the same rules for merged ranges and for the frozen row.
		/// </summary>
		public void Q(int row, int count) {
			values.W(row, count);
			numberFormats.W(row, count);
			rowsColumns.eY(row, count);
			valueTypes.W(row, count);
			borders.W(row, count);
			comments.d(row, count);
			eWi removed=new eWi(row, 0, row+count-1, h(), WholeRows);
			for(int i=0; i<mergedRanges.U(); i++) {
				eWi range=mergedRanges.V(i);
				if(eWW.I(removed, range)) {
					mergedRanges.Q(range);
					i--;
				}
				else {
					if(removed.c<range.W) {
						range.W-=count;
						range.c-=count;
					}
					else if(removed.c>=range.W && removed.c<=range.c) {
						range.c-=count;
						range.W=row<range.W ? row : range.W;
					}
					else if(removed.W>=range.W && removed.W<=range.c)
						range.c=removed.c>range.c ? removed.W : range.c-count;
				}
			}
			if(!eWi.edw.Equals(frozenPane) && frozenPane.W>row) {
				if(frozenPane.W-count<=0) {
					frozenPane.W=frozenPane.c=frozenPane.W==0 ? 0 : 1;
				}
				else {
					frozenPane.W=frozenPane.c=frozenPane.W-count;
				}
			}
		}
		/// <summary>
		/// Autofits columns: each column starts from its current pixel width and only grows, to the
		/// largest width eWX.J returns for the column's non-empty display texts. The pixels are
		/// divided back by workbook.X() and stored with custom set and hidden cleared.
		/// </summary>
		public void JR(eWi range) {
			int[] rowIndex={0}, colIndex={0};
			object[] item={null};
			int dpi=workbook.B();
			for(int col=range.edu; col<=range.t; col++) {
				int width=this.A(col, 1);
				values.Y(new eWi(0, col, MaxExcelRow, col));
				while(values.az(rowIndex, colIndex, item)) {
					string text=this.g(rowIndex[0], colIndex[0]);
					eWV format=GetNumberFormat(rowIndex[0], colIndex[0]);
					if(text.Length>0) {
						int needed=eWX.J(format.I(), (int)format.s(), dpi, text);
						if(needed>width)
							width=needed;
					}
				}
				U(col, 1, (double)width/workbook.X(), true, false);
			}
		}
		/// <summary>
		/// Autofits row heights the same way using eWX.s. The pixels go back to points by
		/// height*72/dpi, so 20 pixels at 96 dpi become 15 points.
		/// </summary>
		public void Jp(eWi range) {
			int[] rowIndex={0}, colIndex={0};
			object[] item={null};
			int dpi=workbook.B();
			for(int row=range.W; row<=range.c; row++) {
				int height=this.Y(row, 1);
				values.Y(new eWi(row, 0, row, MaxExcelCol));
				while(values.az(rowIndex, colIndex, item)) {
					string text=this.g(rowIndex[0], colIndex[0]);
					eWV format=GetNumberFormat(rowIndex[0], colIndex[0]);
					if(text.Length>0) {
						int needed=eWX.s(format.I(), (int)format.s(), dpi, text);
						if(needed>height)
							height=needed;
					}
				}
				m(row, 1, height*72d/workbook.B(), true, false);
			}
		}
		/// <summary>
		/// parsed becomes true only after sheetXml.X has returned, so X() reports false if parsing
		/// throws.
		/// </summary>
		public void JB(eee reader) {
			sheetXml.X(reader);
			parsed=true;
		}
		public void Z(HFe output, bool keepLayout) {
			sheetXml.g(output, keepLayout);
		}
		/// <summary>
		/// Loads the parts that the sheet's relationships name. Relationship lookups 4, 6, 7 and 8
		/// feed comments, the VML drawing, the printer settings and the drawing, each rebuilt as a
		/// path under a fixed xl folder from the target and its last '/'. A part is read only when
		/// archive.r(path) holds.
		/// </summary>
		public void gW(eWN archive, string path) {
			if(archive.r(path))
				relationships.X(archive.Y(path));
			string commentsPath=relationships.X(4);
			if(!eAg.lS(commentsPath)) {
				commentsPath="xl"+eAg.lT(commentsPath, commentsPath.LastIndexOf("/"));
				if(archive.r(commentsPath))
					comments.X(archive.Y(commentsPath));
			}
			string vmlPath=relationships.X(6);
			if(!eAg.lS(vmlPath)) {
				vmlPath="xl/drawings"+eAg.lT(vmlPath, vmlPath.LastIndexOf("/"));
				if(archive.r(vmlPath))
					vmlDrawing.X(archive.Y(vmlPath));
			}
			string settingsPath=relationships.X(7);
			if(!eAg.lS(settingsPath)) {
				settingsPath="xl/printerSettings"+eAg.lT(settingsPath, settingsPath.LastIndexOf("/"));
				if(archive.r(settingsPath)) {
					eeH reader=new eeH(archive.Y(settingsPath).F);
					reader.xP(settingsPath);
					reader.xq();
					printerSettings.A(reader.J());
					reader.xE();
				}
			}
			string drawingPath=relationships.X(8);
			if(!eAg.lS(drawingPath)) {
				drawingPath="xl/drawings"+eAg.lT(drawingPath, drawingPath.LastIndexOf("/"));
				if(archive.r(drawingPath)) {
					drawing.X(archive.Y(drawingPath));
				}
				// The drawing's own relationships file is derived from the drawing path with or
				// without the drawing part present, and is loaded only if the archive has it.
				string relsPath="xl/drawings/_rels/"+eAg.lT(drawingPath, drawingPath.LastIndexOf("/")+1)+".rels";
				if(archive.r(relsPath)) {
					drawing.o(archive, relsPath);
				}
			}
			// Relationship list 5 may hold several targets; each one becomes an xl/tables path and
			// is handed to tables with that path.
			ePU tableParts=relationships.n(5);
			if(tableParts.I()>0) {
				int tableCount=tableParts.I();
				for(int i=0; i<tableCount; i++) {
					string tablePath=(string)tableParts.g(i);
					tablePath="xl/tables"+eAg.lT(tablePath, tablePath.LastIndexOf("/"));
					if(archive.r(tablePath))
						tables.d(tablePath, archive.Y(tablePath));
				}
			}
		}
		public int Fn() {
			if(frozenPane.Equals(eWi.edw))
				return 0;
			return frozenPane.W;
		}
		public int FF() {
			if(frozenPane.Equals(eWi.edw))
				return 0;
			return frozenPane.edu;
		}
		/// <summary>
		/// Replaces the other sheet's printer settings with this sheet's and copies the page setup,
		/// grid line flag and recorded elements through bq.B.
		/// </summary>
		public void JW(eeW other) {
			other.printerSettings.t();
			other.printerSettings.m(printerSettings);
			sheetXml.B(other.sheetXml);
		}
		public void W(eeW other, eWi source, eWi target) {
			drawing.B(other.drawing, source, target);
		}
		public void gg(eWi source, eWi target) {
			mergedRanges.r(source, target);
		}
		public void Fh() {
			mergedRanges.d();
		}
		public bool Jq(eWi cell) {
			bool found=comments.r(eWX.l(cell.W, cell.edu));
			return found;
		}
		public string JV(eWi cell) {
			string text=comments.A(eWX.l(cell.W, cell.edu));
			return text;
		}
		public void JI(eWi cell) {
			comments.l(eWX.l(cell.W, cell.edu));
		}
		public int FQ() {
			int count=comments.r();
			return count;
		}
		public int FM() {
			int count=drawing.W();
			return count;
		}
		public bool Fa() {
			bool present=drawing.s();
			return present;
		}
		public eWO JY(int chartIndex) {
			eWO chart=drawing.r(chartIndex);
			return chart;
		}
		public int Fr() {
			int count=tables.t();
			return count;
		}
		public int Jh(int tableIndex) {
			int number=tables.r(tableIndex);
			return number;
		}
		public string FG() {
			string text=comments.A();
			return text;
		}
		/// <summary>
		/// Writes the related parts and the sheet's .rels file, numbering ids from rId1 in the
		/// order printer settings, VML drawing, comments, drawing, then tables. For example, a
		/// sheet with comments and one table gets rId1 for the VML drawing, which becomes
		/// legacyDrawingId, rId2 for comments and rId3 for the table. The sheet XML written
		/// afterwards refers to these ids.
		/// </summary>
		public void gt(eWN archive, int sheetNumber) {
			HFe rels=new HFe();
			int relId=1;
			rels.zj("<Relationships xmlns=\"http://schemas.openxmlformats.org/package/2006/relationships\">");
			if(printerSettings.o()>0) {
				sheetXml.F("rId"+relId);
				archive.m(eWX.h("xl/printerSettings/printerSettings{0}.bin", eWX.U(sheetNumber)), printerSettings.m());
				rels.zj(eWX.h("<Relationship Id=\"rId{0}\" Target=\"../printerSettings/printerSettings{1}.bin\" Type=\"http://schemas.openxmlformats.org/officeDocument/2006/relationships/printerSettings\"/>", eWX.U(relId), eWX.U(sheetNumber)));
				relId++;
			}
			if(comments.r()>0) {
				rels.zj(eWX.h("<Relationship Id=\"rId{0}\" Target=\"../drawings/vmlDrawing{1}.vml\" Type=\"http://schemas.openxmlformats.org/officeDocument/2006/relationships/vmlDrawing\"/>", eWX.U(relId), eWX.U(sheetNumber)));
				legacyDrawingId="rId"+relId;
				relId++;

				rels.zj(eWX.h("<Relationship Id=\"rId{0}\" Target=\"../comments{1}.xml\" Type=\"http://schemas.openxmlformats.org/officeDocument/2006/relationships/comments\"/>", eWX.U(relId), eWX.U(sheetNumber)));
				relId++;

				archive.m(eWX.h("xl/comments{0}.xml", eWX.U(sheetNumber)), eAg.lX(comments.l()));
				archive.m(eWX.h("xl/drawings/vmlDrawing{0}.vml", eWX.U(sheetNumber)), eAg.lX(vmlDrawing.Y()));
			}
			// The drawing part, its relationship file and every chart are written together, and
			// relId advances only after the chart loop.
			if(drawing.s()) {
				rels.zj(eWX.h("<Relationship Id=\"rId{0}\" Target=\"../drawings/drawing{1}.xml\" Type=\"http://schemas.openxmlformats.org/officeDocument/2006/relationships/drawing\"/>", eWX.U(relId), eWX.U(sheetNumber)));
				drawingId="rId"+relId;
				archive.m(eWX.h("xl/drawings/drawing{0}.xml", eWX.U(sheetNumber)), eAg.lX(drawing.F()));
				archive.m(eWX.h("xl/drawings/_rels/drawing{0}.xml.rels", eWX.U(sheetNumber)), eAg.lX(drawing.h()));
				int chartCount=drawing.W();
				for(int i=0; i<chartCount; i++) {
					eWO chart=drawing.r(i);
					archive.m("xl/charts/"+chart.W(), eAg.lX(chart.t()));
				}
				relId++;
			}
			int tableCount=tables.t();
			if(tableCount>0) {
				for(int i=0; i<tableCount; i++) {
					int tableNumber=tables.r(i);
					// Each table records the id it receives here; bq.g reads it back through
					// tables.g(i) for tablePart.
					tables.g(i, "rId"+relId);
					rels.zj(eWX.h("<Relationship Id=\"rId{0}\" Target=\"../tables/table{1}.xml\" Type=\"http://schemas.openxmlformats.org/officeDocument/2006/relationships/table\"/>", eWX.U(relId), eWX.U(tableNumber)));
					archive.m(eWX.h("xl/tables/table{0}.xml", eWX.U(tableNumber)), eAg.lX(tables.I(i)));
					relId++;
				}
			}
			rels.zj("</Relationships>");
			archive.m(eWX.h("xl/worksheets/_rels/sheet{0}.xml.rels", eWX.U(sheetNumber)), eAg.lX(rels.V()));
		}
		/// <summary>
		/// Jk and Ja return the indices of rows or columns at the given outline level; l and h
		/// assign levels.
		/// </summary>
		public ePU Jk(int level) {
			ePU rows=rowsColumns.cw(level);
			return rows;
		}
		public ePU Ja(int level) {
			ePU columns=rowsColumns.cU(level);
			return columns;
		}
		public void l(int row, int count, int level) {
			rowsColumns.U(row, count, level);
		}
		public void h(int col, int count, int level) {
			rowsColumns.Y(col, count, level);
		}
		/// <summary>
		/// Overwrites with value each entry that target.az yields after target.Y(range); no new
		/// entries are created here.
		/// </summary>
		void FillRange(eWi range, eWR target, object value) {
			int[] rowIndex={0}, colIndex={0};
			object[] item={null};
			target.Y(range);
			while(target.az(rowIndex, colIndex, item))
				target.c(rowIndex[0], colIndex[0], value);
		}
		/// <summary>
		/// Text that eWX.Sc accepts is stored unchanged. Text that eWX.c reads as a number is
		/// stored as that number's string form, and a cell whose format category is not
		/// Date&amp;Time gets a copy of its format with Dk(""). Any other text stays as is, and the
		/// cell is switched to StringType.
		/// </summary>
		void SetDateValue(string text, int row, int col) {
			double[] number={0};
			if(eWX.Sc(text)) {
				values.c(row, col, text);
			}
			else if(eWX.c(text, number, formulas.w)) {
				values.c(row, col, number[0]+"");
				eWV format=GetNumberFormat(row, col);
				string category=ees.U(format.Wt());
				if(!category.Equals("Date&Time")) {
					format=format.W();
					format.Dk("");
					numberFormats.c(row, col, format);
				}
			}
			else {
				values.c(row, col, text);
				valueTypes.c(row, col, StringType);
			}
		}
		/// <summary>
		/// Falls back from the cell's border to the row border and then to the column border; the
		/// result may be null.
		/// </summary>
		eWk GetBorder(int row, int col) {
			eWk border=(eWk)borders.qH(row, col);
			if(border==null) {
				border=rowsColumns.n(row);
				if(border==null)
					border=rowsColumns.cd(col);
			}
			return border;
		}
		/// <summary>
		/// Falls back from the cell format to the row format, the column format and the format from
		/// workbook.gg().V().h(), and finally to eWV.r, so callers never receive null.
		/// </summary>
		eWV GetNumberFormat(int row, int col) {
			eWV format=(eWV)numberFormats.qH(row, col);
			if(format==null) {
				format=rowsColumns.A(row);
				if(format==null)
					format=rowsColumns.Z(col);
				if(format==null && workbook.gg().V()!=null)
					format=workbook.gg().V().h();
			}
			if(format==null)
				format=eWV.r;
			return format;
		}
		/// <summary>
		/// Gives a cell a type entry if it has none, copied from the row type, then the column
		/// type, or StringType; an existing entry is left alone.
		/// </summary>
		public void gv(int row, int col) {
			object type=valueTypes.qH(row, col);
			if(type!=null)
				return;
			type=rowsColumns.c(row);
			if(type!=null)
				valueTypes.c(row, col, type);
			else {
				type=rowsColumns.I(col);
				if(type!=null)
					valueTypes.c(row, col, type);
				else
					valueTypes.c(row, col, StringType);
			}
		}
		/// <summary>
		/// Starts from second.U() and, for each of the four pairs of a number and a colour string,
		/// resets the pair to 0 and the blank colour text wherever first and second differ, so only
		/// the sides both neighbours share survive.
		/// </summary>
		eWk MergeBorders(eWk first, eWk second) {
			eWk merged=second.U();
			if(second.M!=first.M || !second.edt.Equals(first.edt)) {
				merged.M=0;
				merged.edt="auto=;indexed=;rgb=;tint=;theme=";
			}
			if(second.t!=first.t || !second.r.Equals(first.r)) {
				merged.t=0;
				merged.r="auto=;indexed=;rgb=;tint=;theme=";
			}
			if(second.S!=first.S || !second.k.Equals(first.k)) {
				merged.S=0;
				merged.k="auto=;indexed=;rgb=;tint=;theme=";
			}
			if(second.J!=first.J || !second.A.Equals(first.A)) {
				merged.J=0;
				merged.A="auto=;indexed=;rgb=;tint=;theme=";
			}
			return merged;
		}
		/// <summary>
		/// Row and column settings kept in four lists indexed by row or column: row info (bd),
		/// column info (bJ), row types and column types. Reads past the end of a list return -1 or
		/// null, so an unset row and a row beyond the list look the same.
		/// </summary>
		internal sealed class bb
		{
			public const int RowList=0;
			public const int ColumnList=1;
			public const int RowTypeList=2;
			public const int ColumnTypeList=3;
			ePU rows, columns, rowTypes, columnTypes;
			/// <summary>
			/// Cursor shared by all four lists for e, so cA must be called before each walk and two
			/// walks must not be interleaved.
			/// </summary>
			int position;
			public bb() {
				rows=new ePU();
				columns=new ePU();
				rowTypes=new ePU();
				columnTypes=new ePU();
			}
			/// <summary>
			/// Row height, or -1 when the row has no info; bd.e itself also holds -1 until a height
			/// is set.
			/// </summary>
			public double d(int row) {
				if(row>=rows.I())
					return -1;
				return rows.g(row)==null ? -1 : ((bd)rows.g(row)).e;
			}
			public object c(int row) {
				if(row>=rowTypes.I())
					return null;
				return rowTypes.g(row);
			}
			public bd B(int row) {
				if(row>=rows.I())
					return null;
				return (bd)rows.g(row);
			}
			/// <summary>
			/// Builds a style only when the row has a format or a border; WriteSheetData uses it to
			/// decide on the s and customFormat attributes.
			/// </summary>
			public eWe U(int row) {
				bd info=null;
				if(row<rows.I())
					info=(bd)rows.g(row);
				if(info==null || (info.N==null && info.i==null))
					return null;
				return new eWe(info.i, info.N);
			}
			public eWV A(int row) {
				if(row>=rows.I())
					return null;
				bd info=(bd)rows.g(row);
				return info==null ? null : info.i;
			}
			public eWk n(int row) {
				if(row>=rows.I())
					return null;
				bd info=(bd)rows.g(row);
				return info==null ? null : info.N;
			}
			public double V(int col) {
				if(col>=columns.I())
					return -1;
				return columns.g(col)==null ? -1 : ((bJ)columns.g(col)).D;
			}
			public object I(int col) {
				if(col>=columnTypes.I())
					return null;
				return columnTypes.g(col);
			}
			public bJ h(int col) {
				if(col>=columns.I())
					return null;
				return (bJ)columns.g(col);
			}
			public eWe m(int col) {
				bJ info=null;
				if(col<columns.I())
					info=(bJ)columns.g(col);
				if(info==null || (info.w==null && info.u==null))
					return null;
				return new eWe(info.w, info.u);
			}
			public eWV Z(int col) {
				if(col>=columns.I())
					return null;
				bJ info=(bJ)columns.g(col);
				return info==null ? null : info.w;
			}
			public eWk cd(int col) {
				if(col>=columns.I())
					return null;
				bJ info=(bJ)columns.g(col);
				return info==null ? null : info.u;
			}
			/// <summary>
			/// Creates missing bd entries for each of the count rows and sets height, custom and
			/// hidden on every one of them; columns use the same pattern with bJ.
			/// </summary>
			public void d(int row, int count, double height, bool custom, bool hidden) {
				eWX.n(rows, row+count);
				for(int i=0; i<count; i++) {
					bd info=(bd)rows.g(row+i);
					if(info==null) {
						info=new bd();
						rows.h(info, row+i);
					}
					info.e=height;
					info.G=custom;
					info.H=hidden;
				}
			}
			public void X(int row, int count, object type) {
				eWX.n(rowTypes, row+count);
				for(int i=0; i<count; i++) {
					rowTypes.h(type, row+i);
				}
			}
			public void Y(int row, eWe style) {
				eWX.n(rows, row);
				bd info=(bd)rows.g(row);
				if(info==null) {
					info=new bd();
					rows.h(info, row);
				}
				info.N=style.g();
				info.i=style.h();
			}
			public void e(int row, eWV format) {
				eWX.n(rows, row);
				bd info=(bd)rows.g(row);
				if(info==null) {
					info=new bd();
					rows.h(info, row);
				}
				info.i=format;
			}
			public void c(int row, eWk border) {
				eWX.n(rows, row);
				bd info=(bd)rows.g(row);
				if(info==null) {
					info=new bd();
					rows.h(info, row);
				}
				info.N=border;
			}
			public void c(int col, int count, double width, bool custom, bool hidden) {
				eWX.n(columns, col+count);
				for(int i=0; i<count; i++) {
					bJ info=(bJ)columns.g(col+i);
					if(info==null) {
						info=new bJ();
						columns.h(info, col+i);
					}
					info.i=custom;
					info.D=width;
					info.C=hidden;
				}
			}
			public void r(int col, int count, object type) {
				eWX.n(columnTypes, col+count);
				for(int i=0; i<count; i++) {
					columnTypes.h(type, col+i);
				}
			}
			public void l(int col, eWe style) {
				eWX.n(columns, col);
				bJ info=(bJ)columns.g(col);
				if(info==null) {
					info=new bJ();
					columns.h(info, col);
				}
				info.u=style.g();
				info.w=style.h();
			}
			public void t(int col, eWV format) {
				eWX.n(columns, col);
				bJ info=(bJ)columns.g(col);
				if(info==null) {
					info=new bJ();
					columns.h(info, col);
				}
				info.w=format;
			}
			public void B(int col, eWk border) {
				eWX.n(columns, col);
				bJ info=(bJ)columns.g(col);
				if(info==null) {
					info=new bJ();
					columns.h(info, col);
				}
				info.u=border;
			}
			/// <summary>
			/// Cuts both row lists to count entries by removing everything from index count on.
			/// </summary>
			public void cc(int count) {
				if(rows.I()>count)
					eY(count, rows.I()-count);
				if(rowTypes.I()>count)
					eY(count, rowTypes.I()-count);
			}
			public void cB(int count) {
				if(columns.I()>count)
					Z(count, columns.I()-count);
				if(columnTypes.I()>count)
					Z(count, columnTypes.I()-count);
			}
			/// <summary>
			/// Inserting only shifts entries when col lies inside the list; past the end there is
			/// nothing to move, and the missing entries already read as unset.
			/// </summary>
			public void n(int col, int count) {
				InsertEmpty(columns, col, count);
				InsertEmpty(columnTypes, col, count);
			}
			public void F(int row, int count) {
				InsertEmpty(rows, row, count);
				InsertEmpty(rowTypes, row, count);
			}
			public void U(int row, int count, int level) {
				eWX.n(rows, row+count);
				for(int i=0; i<count; i++) {
					bd info=(bd)rows.g(row+i);
					if(info==null) {
						info=new bd();
						rows.h(info, row+i);
					}
					info.P=level;
				}
			}
			public void Y(int col, int count, int level) {
				eWX.n(columns, col+count);
				for(int i=0; i<count; i++) {
					bJ info=(bJ)columns.g(col+i);
					if(info==null) {
						info=new bJ();
						columns.h(info, col+i);
					}
					info.F=level;
				}
			}
			public void Z(int col, int count) {
				RemoveRange(columns, col, count);
				RemoveRange(columnTypes, col, count);
			}
			public void eY(int row, int count) {
				RemoveRange(rows, row, count);
				RemoveRange(rowTypes, row, count);
			}
			/// <summary>
			/// Only rows with a bd entry are considered, so rows that were never touched are not
			/// listed even when level is 0.
			/// </summary>
			public ePU cw(int level) {
				ePU found=new ePU();
				int count=rows.I();
				for(int i=0; i<count; i++) {
					bd info=(bd)rows.g(i);
					if(info==null || info.P!=level)
						continue;
					found.Add(i);
				}
				return found;
			}
			public ePU cU(int level) {
				ePU found=new ePU();
				int count=columns.I();
				for(int i=0; i<count; i++) {
					bJ info=(bJ)columns.g(i);
					if(info==null || info.F!=level)
						continue;
					found.Add(i);
				}
				return found;
			}
			public void cA(int start) {
				position=start;
			}
			/// <summary>
			/// Returns the next non-null entry of the chosen list at or after position, writes it
			/// and its index into item and found, and moves past it. It returns false at the end of
			/// the list and for an unknown list code, leaving found and item unchanged.
			/// </summary>
			public bool e(int[] found, object[] item, int list) {
				ePU source;
				if(list==ColumnList)
					source=columns;
				else if(list==RowList)
					source=rows;
				else if(list==ColumnTypeList)
					source=columnTypes;
				else if(list==RowTypeList)
					source=rowTypes;
				else
					return false;
				object current=null;
				for(; position<source.I(); position++) {
					current=source.g(position);
					if(current!=null)
						break;
				}
				if(current!=null) {
					item[0]=current;
					found[0]=position;
					position++;
				}
				return current!=null;
			}
			void InsertEmpty(ePU list, int at, int count) {
				if(at<list.I()) {
					for(int i=0; i<count; i++)
						list.c(null, at);
				}
			}
			/// <summary>
			/// Removes at most count entries at the same index, stopping early once the list is
			/// shorter than at.
			/// </summary>
			void RemoveRange(ePU list, int at, int count) {
				if(at<list.I())
					for(int i=0; i<count; i++) {
						if(at<list.I())
							list.A(at);
						else
							break;
					}
			}
			/// <summary>
			/// Row info: e is the height (-1 when unset), G the custom flag, H hidden, N the
			/// border, i the number format and P the outline level.
			/// </summary>
			public sealed class bd
			{
				public double e=-1;
				public bool G=false;
				public bool H=false;
				public eWk N=null;
				public eWV i=null;
				public int P=0;
				public bd() {
				}
			}
			/// <summary>
			/// Column info: D is the width (-1 when unset), i the custom flag, C hidden, u the
			/// border, w the number format and F the outline level.
			/// </summary>
			public sealed class bJ
			{
				public double D=-1;
				public bool i=false;
				public bool C=false;
				public eWk u=null;
				public eWV w=null;
				public int F=0;
				public bJ() {
				}
			}
		}
		/// <summary>
		/// Reads and writes the worksheet XML for its sheet. wC and wM handle start and end tags,
		/// collect the current cell's text and formula, and pass them to the sheet's setters.
		/// Elements that are not rebuilt are recorded in order, so g can replay them or insert them
		/// at fixed places when writing.
		/// </summary>
		internal sealed class bq : eWH
		{
			/// <summary>
			/// si of the current f element, or -1 when that formula is not shared; reset at each f
			/// start tag.
			/// </summary>
			int sharedFormulaIndex;
			eei sharedStrings;
			ees styles;
			string blackAndWhite;
			string cellComments;
			string copies;
			string draftQuality;
			string errors;
			string firstPageNumber;
			string fitToHeight;
			string fitToWidth;
			string horizontalDpi;
			string orientation;
			string pageOrder;
			string paperHeight;
			string paperSize;
			string paperWidth;
			string scale;
			string useFirstPageNumber;
			string usePrinterDefaults;
			string verticalDpi;
			string printerSettingsId;
			eeW sheet=null;
			string cellValue="";
			bool showGridLines=true;
			/// <summary>
			/// Compiled shared-formula masters keyed by si, filled from the cells that carry the
			/// formula text and read by later cells of the same group.
			/// </summary>
			Hashtable sharedFormulas=new Hashtable();
			/// <summary>
			/// Current zero-based row and column: ejm comes from the row element, ejn from the c
			/// element.
			/// </summary>
			public int ejm=0;
			public int ejn=0;
			/// <summary>
			/// Element objects recorded in document order: worksheet and sheetData at their start,
			/// the other listed elements at their end.
			/// </summary>
			ePU elements=new ePU();
			/// <summary>
			/// 1 while inside rPh, so phonetic t text is not added to the cell value.
			/// </summary>
			int phonetic=0;
			public bq(eeW owner) {
				sheet=owner;
				sharedStrings=sheet.n().gW();
				styles=sheet.n().gg();
				this.A(sheet.n().F());
			}
			/// <summary>
			/// Start-tag handler. It resets the cell text, reads the frozen pane, column and row
			/// settings, the default sizes, merge ranges and the shared-formula index, and calls
			/// J() for the elements that are later recorded whole.
			/// </summary>
			protected internal override void wC(string uri, string element, string qualifiedName, bool isEmpty) {
				if(element.Equals("c")) {
					cellValue="";
					ejn=eWX.c(e("r"));
				}
				else if(element.Equals("pane")) {
					if(e("state").Equals("frozen") || e("state").Equals("frozenSplit")) {
						int ySplit=e("ySplit").Equals("") ? 0 : int.Parse(e("ySplit"));
						int xSplit=e("xSplit").Equals("") ? 0 : int.Parse(e("xSplit"));
						sheet.frozenPane=new eWi(ySplit, xSplit, ySplit, xSplit);
					}
				}
				else if(element.Equals("col")) {
					string style=e("style");
					string width=e("width");
					if(width.Equals(""))
						width=sheet.defaultColWidth+"";
					bool customWidth=e("customWidth").Equals("1") ? true : false;
					bool hidden=e("hidden").Equals("1") ? true : false;
					// min and max are one-based and inclusive. After clamping to 1..MaxExcelCol+1
					// they become zero-based columns min-1..max-1, so min 2 and max 4 set columns
					// 1..3, a count of 3.
					int max=int.Parse(e("max"));
					int min=int.Parse(e("min"));
					if(min<1)
						min=1;
					if(max>MaxExcelCol+1)
						max=MaxExcelCol+1;
					if(!style.Equals("") && min<=max) {
						eWe columnStyle=styles.Y(int.Parse(style));
						for(int col=min-1; col<max; col++) {
							sheet.n(col, columnStyle);
						}
					}
					// Width and hidden state are stored only for custom or hidden columns; other
					// columns keep the default width.
					if((customWidth || hidden) && min<=max) {
						double[] number={0};
						if(eWX.e(width, number)) {
							sheet.U(min-1, max-min+1, number[0], customWidth, hidden);
						}
					}
				}
				else if(element.Equals("row")) {
					// r is one-based, so row 1 becomes index 0. Height is stored only for custom
					// or hidden rows, and the style only when customFormat is 1.
					ejm=int.Parse(e("r"))-1;
					string height=e("ht");
					if(height.Equals(""))
						height=sheet.defaultRowHeight+"";
					string style=e("s");
					bool hidden=e("hidden").Equals("1") ? true : false;
					bool customHeight=e("customHeight").Equals("1") ? true : false;
					string customFormat=e("customFormat");
					bool rowInRange=ejm>=0 && ejm<=MaxExcelRow;
					if((customHeight || hidden) && rowInRange) {
						double[] number={0};
						if(eWX.e(height, number)) {
							sheet.m(ejm, 1, number[0], customHeight, hidden);
						}
					}
					if(customFormat.Equals("1") && !style.Equals("") && rowInRange) {
						eWe rowStyle=styles.Y(int.Parse(style));
						sheet.l(ejm, rowStyle);
					}
				}
				else if(element.Equals("sheetFormatPr")) {
					J();
					string rowHeight=e("defaultRowHeight");
					if(!rowHeight.Equals("")) {
						double[] number={0};
						if(eWX.e(rowHeight, number)) {
							sheet.defaultRowHeight=number[0];
						}
					}
					string colWidth=e("defaultColWidth");
					if(!colWidth.Equals("")) {
						double[] number={0};
						if(eWX.e(colWidth, number)) {
							sheet.defaultColWidth=number[0];
						}
					}
				}
				else if(element.Equals("mergeCell")) {
					// A ref covering every column and every row becomes WholeSheet, every column
					// only WholeRows, every row only WholeColumns, and anything else stays as
					// parsed.
					eWi range=new eWi(0, 0);
					eWi.h(e("ref"), range);
					if(range.edu==0 && range.t==MaxExcelCol && range.c==MaxExcelRow && range.W==0)
						range.edv=WholeSheet;
					else if(range.edu==0 && range.t==MaxExcelCol)
						range.edv=WholeRows;
					else if(range.c==MaxExcelRow && range.W==0)
						range.edv=WholeColumns;
					sheet.mergedRanges.t(range);
				}
				else if(element.Equals("f")) {
					string formulaType=e("t");
					string sharedIndex=e("si");
					sharedFormulaIndex=-1;
					if(formulaType.Equals("shared") && sharedIndex.Length>0)
						sharedFormulaIndex=int.Parse(sharedIndex);
				}
				else if(element.Equals("sheetView")) {
					if(e("showGridLines").Equals("0"))
						showGridLines=false;
				}
				else if(element.Equals("worksheet")) {
					elements.Add(new Element(element, r()));
				}
				else if(element.Equals("sheetData")) {
					elements.Add(new Element(element, ""));
				}
				else if(element.Equals("rPh")) {
					phonetic=1;
				}
				else if(element.Equals("autoFilter")
					|| element.Equals("cellWatches")
					|| element.Equals("colBreaks")
					|| element.Equals("cols")
					|| element.Equals("conditionalFormatting")
					|| element.Equals("controls")
					|| element.Equals("customProperties")
					|| element.Equals("customSheetViews")
					|| element.Equals("dataConsolidate")
					|| element.Equals("dataValidations")
					|| element.Equals("drawing")
					|| element.Equals("drawingHF")
					|| element.Equals("headerFooter")
					|| element.Equals("hyperlinks")
					|| element.Equals("ignoredErrors")
					|| element.Equals("legacyDrawing")
					|| element.Equals("legacyDrawingHF")
					|| element.Equals("mergeCells")
					|| element.Equals("oleObjects")
					|| element.Equals("pageMargins")
					|| element.Equals("pageSetup")
					|| element.Equals("phoneticPr")
					|| element.Equals("picture")
					|| element.Equals("printOptions")
					|| element.Equals("protectedRanges")
					|| element.Equals("rowBreaks")
					|| element.Equals("scenarios")
					|| element.Equals("sheetCalcPr")
					|| element.Equals("sheetPr")
					|| element.Equals("sheetProtection")
					|| element.Equals("sheetViews")
					|| element.Equals("sortState")
					|| element.Equals("tableParts")
					|| element.Equals("webPublishItems")) {
					J();
				}
			}
			/// <summary>
			/// End-tag handler: it stores the cell text and formula, commits the cell at the end of
			/// c, and records the listed elements, capturing the pageSetup attributes into fields
			/// for k().
			/// </summary>
			protected internal override void wM(string uri, string element, string qualifiedName, bool isEmpty) {
				if(element.Equals("v")) {
					cellValue=V();
				}
				else if(element.Equals("f")) {
					string formula=eWX.SM(V());
					if(formula.Length>0) {
						sheet.formulas.B(sheet.index, ejm, ejn, formula);
					}
					// A shared-formula master, which carries text, stores its compiled form under
					// si; a follower with empty text reuses the stored form for its own cell.
					if(sharedFormulaIndex>-1) {
						if(formula.Length>0) {
							// A master that fails to compile is skipped so that the rest of the
							// sheet still loads; its followers then find nothing to reuse.
							try {
								eHy compiled=sheet.formulas.c(sheet.index, ejm, ejn);
								eAR.t(sharedFormulas, sharedFormulaIndex, compiled);
							}
							catch(System.Exception) {}
						}
						else {
							eHy shared=(eHy)eAR.s(sharedFormulas, sharedFormulaIndex);
							if(shared!=null) {
								sheet.formulas.r(sheet.index, ejm, ejn, shared);
							}
						}
					}
				}
				else if(element.Equals("c")) {
					// The type code comes from the t attribute through eWX.I. A string cell's
					// value is read as an index into the shared strings, so it must parse as an
					// integer.
					phonetic=0;
					string cellRef=W("r");
					string style=W("s");
					string type=W("t");
					if(!cellRef.Equals("")) {
						eBM richText=null;
						int valueType=eWX.I(type);
						if(valueType==StringType && !eAg.lS(cellValue)) {
							richText=sharedStrings.V(int.Parse(cellValue));
						}
						// The type is set before the value so that k resolves to the parsed type
						// instead of inheriting one; the style is applied last.
						sheet.o(ejm, ejn, valueType);
						if(richText!=null) {
							sheet.k(ejm, ejn, richText);
						}
						else if(!cellValue.Equals("")) {
							// Non-string values pass through eWX.SM first; string values are kept
							// as read.
							if(valueType!=StringType)
								cellValue=eWX.SM(cellValue);
							sheet.k(ejm, ejn, cellValue);
						}
						if(!style.Equals("")) {
							eWe cellStyle=styles.Y(int.Parse(style));
							sheet.U(ejm, ejn, cellStyle);
						}
					}
				}
				else if(element.Equals("rPh")) {
					phonetic=0;
				}
				else if(element.Equals("t") && phonetic!=1) {
					cellValue+=V();
				}
				else if(element.Equals("autoFilter")
					|| element.Equals("dimension")
					|| element.Equals("cellWatches")
					|| element.Equals("colBreaks")
					|| element.Equals("cols")
					|| element.Equals("conditionalFormatting")
					|| element.Equals("controls")
					|| element.Equals("customProperties")
					|| element.Equals("customSheetViews")
					|| element.Equals("dataConsolidate")
					|| element.Equals("dataValidations")
					|| element.Equals("drawing")
					|| element.Equals("drawingHF")
					|| element.Equals("headerFooter")
					|| element.Equals("hyperlinks")
					|| element.Equals("ignoredErrors")
					|| element.Equals("legacyDrawing")
					|| element.Equals("legacyDrawingHF")
					|| element.Equals("mergeCells")
					|| element.Equals("oleObjects")
					|| element.Equals("pageMargins")
					|| element.Equals("pageSetup")
					|| element.Equals("phoneticPr")
					|| element.Equals("picture")
					|| element.Equals("printOptions")
					|| element.Equals("protectedRanges")
					|| element.Equals("rowBreaks")
					|| element.Equals("scenarios")
					|| element.Equals("sheetCalcPr")
					|| element.Equals("sheetFormatPr")
					|| element.Equals("sheetPr")
					|| element.Equals("sheetProtection")
					|| element.Equals("sheetViews")
					|| element.Equals("sortState")
					|| element.Equals("tableParts")
					|| element.Equals("webPublishItems")) {
					elements.Add(new Element(element, r()));
					if(element.Equals("pageSetup")) {
						blackAndWhite=W("blackAndWhite");
						cellComments=W("cellComments");
						copies=W("copies");
						draftQuality=W("draft");
						errors=W("errors");
						firstPageNumber=W("firstPageNumber");
						fitToHeight=W("fitToHeight");
						fitToWidth=W("fitToWidth");
						horizontalDpi=W("horizontalDpi");
						orientation=W("orientation");
						pageOrder=W("pageOrder");
						paperHeight=W("paperHeight");
						paperSize=W("paperSize");
						paperWidth=W("paperWidth");
						scale=W("scale");
						useFirstPageNumber=W("useFirstPageNumber");
						usePrinterDefaults=W("usePrinterDefaults");
						verticalDpi=W("verticalDpi");
					}
				}
			}
			/// <summary>
			/// WriteSheetData runs first because it computes the dimension. With keepLayout and
			/// recorded elements, the recording is replayed in order, with fresh sheetData,
			/// dimension and mergeCells put in their places. Otherwise a fixed element order is
			/// written from the recorded parts and the sheet's current state.
			/// </summary>
			public void g(HFe output, bool keepLayout) {
				string[] dimension={""};
				string sheetData=WriteSheetData(dimension);
				string dimensionXml="  <dimension ref=\""+dimension[0]+"\" />";
				string mergeCells=WriteMergeCells();
				output.zj("<?xml version=\"1.0\" encoding=\"UTF-8\" standalone=\"yes\"?>\r\n");
				if(keepLayout && elements.I()>0) {
					for(int i=0; i<elements.I(); i++) {
						Element item=(Element)elements.g(i);
						string itemName=item.Name();
						if(itemName.Equals("sheetData")) {
							output.zj(sheetData);
							continue;
						}
						if(itemName.Equals("dimension")) {
							output.zj(dimensionXml);
							continue;
						}
						if(itemName.Equals("mergeCells")) {
							output.zj(mergeCells);
							continue;
						}
						output.zj(item.Xml());
					}
					output.zj("</worksheet>");
					return;
				}
				// The fixed layout writes the drawing, legacyDrawing and tableParts references
				// from the ids gt assigned, so gt must have run for those ids to be set.
				output.zj("<worksheet xmlns=\"http://schemas.openxmlformats.org/spreadsheetml/2006/main\" xmlns:r=\"http://schemas.openxmlformats.org/officeDocument/2006/relationships\">");
				output.zj(Y("sheetPr"));
				output.zj(dimensionXml);
				WriteSheetViews(output);
				WriteSheetFormat(output);
				output.zj(this.WriteColumns());
				output.zj(sheetData);
				output.zj(Y("sheetProtection"));
				output.zj(mergeCells);
				output.zj(Y("printOptions"));
				string pageMargins=Y("pageMargins");
				// Without a recorded pageMargins element, default margins are written.
				if(eAg.lS(pageMargins))
					output.zj("  <pageMargins left=\"0.7\" right=\"0.7\" top=\"0.75\" bottom=\"0.75\" header=\"0.3\" footer=\"0.3\" />");
				else
					output.zj(pageMargins);
				output.zj(k());
				output.zj(Y("headerFooter"));
				if(sheet.Fa())
					output.zj(eWX.h("<drawing r:id=\"{0}\"/>", sheet.W()));
				if(sheet.FQ()>0)
					output.zj(eWX.h("<legacyDrawing r:id=\"{0}\"/>", sheet.e()));
				int tableCount=sheet.Fr();
				if(tableCount>0) {
					output.zj("<tableParts count=\"").zj(tableCount).zj("\">");
					for(int i=0; i<tableCount; i++)
						output.zj("<tablePart r:id=\"").zj(sheet.tables.g(i)).zj("\"/>");
					output.zj("</tableParts>");
				}
				output.zj("</worksheet>");
			}
			/// <summary>
			/// Copies the page setup fields and the grid line flag, and appends this sheet's
			/// recorded Element objects to the target's list.
			/// </summary>
			public void B(bq target) {
				target.showGridLines=showGridLines;
				target.blackAndWhite=blackAndWhite;
				target.cellComments=cellComments;
				target.copies=copies;
				target.draftQuality=draftQuality;
				target.errors=errors;
				target.firstPageNumber=firstPageNumber;
				target.fitToHeight=fitToHeight;
				target.fitToWidth=fitToWidth;
				target.horizontalDpi=horizontalDpi;
				target.orientation=orientation;
				target.pageOrder=pageOrder;
				target.paperHeight=paperHeight;
				target.paperSize=paperSize;
				target.paperWidth=paperWidth;
				target.scale=scale;
				target.useFirstPageNumber=useFirstPageNumber;
				target.usePrinterDefaults=usePrinterDefaults;
				target.verticalDpi=verticalDpi;
				for(int i=0; i<elements.I(); i++) {
					target.elements.Add(elements.g(i));
				}
			}
			public void F(string relId) {
				printerSettingsId=relId;
			}
			/// <summary>
			/// Walks valueTypes in its own order, opening a row element whenever the row index
			/// changes and closing the previous one. Each visited entry may yield a c element, and
			/// the smallest and largest rows and columns seen give the dimension, or "A1" when
			/// nothing was visited.
			/// </summary>
			string WriteSheetData(string[] dimension) {
				HFe output=new HFe();
				output.zj("  <sheetData>");
				object[] type={null};
				int[] row={0}, col={0};
				int lastRow=-1, minRow=Int32.MaxValue, maxRow=-1, minCol=Int32.MaxValue, maxCol=-1;
				ePU columnNames=new ePU();
				eWA sheetFormulas=sheet.formulas;
				sheet.valueTypes.e();
				string rowNumber=null;
				while(sheet.valueTypes.az(row, col, type)) {
					// Column names are built once, on the first entry, for the h() columns.
					if(columnNames.I()==0) {
						for(int i=0; i<sheet.h(); i++)
							columnNames.g(i, eWX.Q(i));
					}
					if(row[0]!=lastRow) {
						rowNumber=(row[0]+1)+"";
						if(lastRow>=0)
							output.zj("</row>");
						output.zj("<row r=\"").zj(rowNumber).zj("\"");
						eWe rowStyle=sheet.rowsColumns.U(row[0]);
						if(rowStyle!=null) {
							output.zj(eWX.h(" s=\"{0}\"  customFormat=\"1\"", eWX.U(styles.p(rowStyle))));
						}
						double height=sheet.rowsColumns.d(row[0]);
						bool hidden=false;
						bb.bd rowInfo=sheet.rowsColumns.B(row[0]);
						if(rowInfo!=null) {
							height=rowInfo.e;
							hidden=rowInfo.H;
						}
						// ht and customHeight are written only for rows with a set height; -1
						// means none.
						if(height!=-1) {
							output.zj(eWX.h(" ht=\"{0}\"  customHeight=\"1\"", eWX.V(height)));
						}
						if(hidden)
							output.zj(" hidden=\"1\"");
						output.zj(">");
						lastRow=row[0];
					}
					string value=(string)sheet.values.qH(row[0], col[0]);
					eWe cellStyle;
					// A cell with text uses only its own style; otherwise the inherited format and
					// border are combined, so that branch never yields a null style and the cell
					// is written with it.
					if(!eAg.lS(value))
						cellStyle=sheet.d(row[0], col[0]);
					else
						cellStyle=new eWe(sheet.GetNumberFormat(row[0], col[0]), sheet.GetBorder(row[0], col[0]));
					string formula=sheetFormulas.e(sheet.index, row[0], col[0]);
					if(value!=null || cellStyle!=null || formula!=null) {
						output.zj("").zj(columnNames.g(col[0])).zj(rowNumber).zj("\"");
						if(cellStyle!=null) {
							int styleIndex=styles.p(cellStyle);
							if(styleIndex>0) {
								output.zj(" s=\"").zj(styleIndex).zj("\"");
							}
						}
						if(value!=null || formula!=null) {
							int valueType=(int)type[0];
							// Numeric cells omit t; every other type writes its code through
							// eWX.o.
							if(valueType!=NumberType) {
								output.zj(" t=\"").zj(eWX.o(valueType)).zj("\">");
							}
							else {
								output.zj(">");
							}
							if(formula!=null) {
								output.zj(" <f>").zj(eWX.SW(formula)).zj("</f>");
								if(value==null) {
									output.zj("<v/>");
								}
							}
							if(value!=null) {
								string text;
								// String values are replaced by their shared-string index; inline
								// strings are written inside is and t and skip the index.
								if(valueType==StringType) {
									text=sharedStrings.r(value)+"";
								}
								else {
									text=value;
								}
								if(valueType!=InlineStringType)
									output.zj("<v>").zj(eWX.SW(text)).zj("</v>");
								else
									output.zj("<is><t>").zj(eWX.SW(value)).zj("</t></is>");
							}
							output.zj("</c>");
						}
						else {
							output.zj("/>");
						}
					}
					if(row[0]<minRow)
						minRow=row[0];
					if(row[0]>maxRow)
						maxRow=row[0];
					if(col[0]<minCol)
						minCol=col[0];
					if(col[0]>maxCol)
						maxCol=col[0];
				}
				if(lastRow>=0)
					output.zj("</row>");
				if(maxRow<0 || maxCol<0)
					dimension[0]="A1";
				else
					dimension[0]=eWX.A(minRow, minCol, maxRow, maxCol);
				output.zj("  </sheetData>");
				string xml=output.V();
				return xml;
			}
			/// <summary>
			/// Merges runs of column-info entries with identical attribute text into one col
			/// element, using one-based min and max. For example, columns 0..2 that all have width
			/// 12 and column 3 with width 9 give min 1, max 3 and then min 4, max 4.
			/// </summary>
			string WriteColumns() {
				HFe output=new HFe();
				string attributes="", previous="";
				int start=0;
				string result="";
				int[] col={0};
				bb.bJ[] column={null};
				bb info=sheet.rowsColumns;
				info.cA(0);
				while(info.e(col, column, bb.ColumnList)) {
					eWe columnStyle=null;
					if(column[0].u!=null || column[0].w!=null) {
						columnStyle=new eWe(column[0].w, column[0].u);
					}
					string width="", style="", hidden="", customWidth="";
					if(columnStyle!=null) {
						int styleIndex=styles.p(columnStyle);
						if(styleIndex!=0)
							style=" style=\""+styleIndex+"\"";
					}
					double size=column[0].D;
					if(size==-1)
						size=sheet.defaultColWidth;
					else
						customWidth=" customWidth=\"1\" ";
					if(column[0].C)
						hidden=" hidden=\"1\"";
					width=" width=\""+eWX.V(size)+"\"";
					attributes=width+style+hidden+customWidth;
					// An attribute change closes the previous run at col[0], which is the previous
					// column's one-based number, and opens a new run at col[0]+1.
					if(!attributes.Equals(previous) && !previous.Equals("")) {
						output.zj(eWX.h("<col min=\"{0}\" max=\"{1}\""+previous+" />", eWX.U(start), eWX.U(col[0])));
						start=col[0]+1;
						previous=attributes;
					}
					else if(!attributes.Equals(previous)) {
						start=col[0]+1;
						previous=attributes;
					}
				}
				// The last run closes at col[0]+1 because a failed e call leaves col at the last
				// column found.
				if(!previous.Equals("")) {
					output.zj(eWX.h("<col min=\"{0}\" max=\"{1}\""+previous+" />", eWX.U(start), eWX.U(col[0]+1)));
				}
				if(!output.V().Equals("")) {
					result="<cols>"+output.V()+"</cols>";
				}
				return result;
			}
			string WriteMergeCells() {
				HFe output=new HFe();
				int count=sheet.mergedRanges.U();
				if(count>0) {
					output.zj("<mergeCells count=\"").zj(count).zj("\">");
					for(int i=0; i<count; i++) {
						output.zj("<mergeCell ref=\""+sheet.mergedRanges.V(i).n()+"\" />");
					}
					output.zj("</mergeCells>");
				}
				string xml=output.V();
				return xml;
			}
			/// <summary>
			/// Rebuilds pageSetup only when one was recorded, writing the non-empty captured
			/// attributes and the printer-settings r:id given to F.
			/// </summary>
			public string k() {
				HFe output=new HFe();
				string pageSetup=Y("pageSetup");
				if(pageSetup.Length>0) {
					output.zj("<pageSetup");
					if(!eAg.lS(blackAndWhite))
						output.zj(eWX.h(" blackAndWhite=\"{0}\"", blackAndWhite));
					if(!eAg.lS(cellComments))
						output.zj(eWX.h(" cellComments=\"{0}\"", cellComments));
					if(!eAg.lS(copies))
						output.zj(eWX.h(" copies=\"{0}\"", copies));
					if(!eAg.lS(draftQuality))
						output.zj(eWX.h(" draft=\"{0}\"", draftQuality));
					if(!eAg.lS(errors))
						output.zj(eWX.h(" errors=\"{0}\"", errors));
					if(!eAg.lS(firstPageNumber))
						output.zj(eWX.h(" firstPageNumber=\"{0}\"", firstPageNumber));
					if(!eAg.lS(fitToHeight))
						output.zj(eWX.h(" fitToHeight=\"{0}\"", fitToHeight));
					if(!eAg.lS(fitToWidth))
						output.zj(eWX.h(" fitToWidth=\"{0}\"", fitToWidth));
					if(!eAg.lS(horizontalDpi))
						output.zj(eWX.h(" horizontalDpi=\"{0}\"", horizontalDpi));
					if(!eAg.lS(printerSettingsId))
						output.zj(eWX.h(" r:id=\"{0}\"", printerSettingsId));
					if(!eAg.lS(orientation))
						output.zj(eWX.h(" orientation=\"{0}\"", orientation));
					if(!eAg.lS(pageOrder))
						output.zj(eWX.h(" pageOrder=\"{0}\"", pageOrder));
					if(!eAg.lS(paperHeight))
						output.zj(eWX.h(" paperHeight=\"{0}\"", paperHeight));
					if(!eAg.lS(paperSize))
						output.zj(eWX.h(" paperSize=\"{0}\"", paperSize));
					if(!eAg.lS(paperWidth))
						output.zj(eWX.h(" paperWidth=\"{0}\"", paperWidth));
					if(!eAg.lS(scale))
						output.zj(eWX.h(" scale=\"{0}\"", scale));
					if(!eAg.lS(useFirstPageNumber))
						output.zj(eWX.h(" useFirstPageNumber=\"{0}\"", useFirstPageNumber));
					if(!eAg.lS(usePrinterDefaults))
						output.zj(eWX.h(" usePrinterDefaults=\"{0}\"", usePrinterDefaults));
					if(!eAg.lS(verticalDpi))
						output.zj(eWX.h(" verticalDpi=\"{0}\"", verticalDpi));
					output.zj("/>");
				}
				string xml=output.V();
				return xml;
			}
			void WriteSheetViews(HFe output) {
				output.zj("  <sheetViews>");
				output.zj("<sheetView");
				if(!showGridLines) {
					output.zj(" showGridLines=\"0\"");
				}
				output.zj(" workbookViewId=\"0\">");
				string xSplit="", ySplit="";
				if(sheet.frozenPane.edu>0) {
					xSplit=eWX.h(" xSplit=\"{0}\"", eWX.U(sheet.frozenPane.edu));
				}
				if(sheet.frozenPane.W>0) {
					ySplit=eWX.h(" ySplit=\"{0}\"", eWX.U(sheet.frozenPane.W));
				}
				// A pane is written only when frozenPane.g() does not hold, with xSplit and ySplit
				// present only when they are positive.
				if(!sheet.frozenPane.g()) {
					output.zj(eWX.h("<pane "+xSplit+ySplit+" topLeftCell=\"{0}\" state=\"frozen\"/>", sheet.frozenPane.n()));
				}
				output.zj("</sheetView>");
				output.zj("  </sheetViews>");
			}
			void WriteSheetFormat(HFe output) {
				output.zj("  <sheetFormatPr ");
				output.zj(" defaultColWidth=\""+eWX.V(sheet.defaultColWidth)+"\"");
				output.zj(" defaultRowHeight=\""+eWX.V(sheet.defaultRowHeight)+"\"");
				output.zj("/>");
			}
			/// <summary>
			/// Returns the text of the first recorded element with that name, or "" when none was
			/// recorded.
			/// </summary>
			public string Y(string elementName) {
				for(int i=0; i<elements.I(); i++) {
					Element item=(Element)elements.g(i);
					if(item.Name().Equals(elementName)) {
						return item.Xml();
					}
				}
				return "";
			}
			sealed class Element
			{
				string name, xml;
				public Element(string name, string xml) {
					this.name=name;
					this.xml=xml;
				}
				public string Xml() {
					return xml;
				}
				public string Name() {
					return name;
				}
			}
		}
	}
}
