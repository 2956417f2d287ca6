/*
 * Builds the column list for a worksheet-backed table. It resolves the sheet and workbook ids from
 * the table definition and reads the used range of the sheet. It then sends one request, shaped by
 * the mode in u (ColumnFormat, RowScan or None) and by the header flag dcl. The reply comes back
 * as one row array split into four sections, from which one of the Add*Columns methods fills a
 * list; in RowScan mode, ScanTypes then feeds cell values into each column. AddColumns finally
 * emits an Id record and one record per column through g.gE and g.uZ.
 */
using System;
using EvdeFen;
using System.Data.SqlTypes;
using System.Data.Odbc;
using EvdeFen.ODBCm;
namespace EvdeFen.ODBCm.ExcelOnline
{
	///<summary>
    ///Discovers the columns of a worksheet and their data types.  
	///</summary>
	class ODA : OWp, ry {
		private string schemaName;
		/// <summary>
		/// One instance is handed to k for the Id name and for every column name, so all names
		/// emitted by this object pass through the same set.
		/// </summary>
		private Jif usedNames = new Jif();
		/// <summary>
		/// Index into the returned rows. FindHeaderRow overwrites it, while AddHeaderColumns and
		/// AddLetterColumns add a section start to it.
		/// </summary>
		private int headerRow = 0;
		/// <summary>
		/// -1 means not yet read; ReadCounts fills it and rowCount once from the first returned
		/// row, and later calls keep those values.
		/// </summary>
		private int columnCount = -1;
		private int rowCount = -1;
		/// <summary>
		/// Set by ReadUsedRange. AddFormattedColumns gives positions below firstUsedColumn - 1 the
		/// fixed "@" type.
		/// </summary>
		private int firstUsedColumn = 0;
		public void Qm(Jgl command) {
			U(command); //do not remove
		
			L();
			J = 0;
			
			ry module;
			
			JiH columns = new JiH();
										
			// This definition supplies the schema name, the sheet and workbook ids and the DriveId
			// used to build worksheetsUrl.
			HXf table = uK.L(command, dcj, true);
			e(table);
			schemaName = table.r();
			
			string sheetId = table.ER("other:SheetId");
			string workbookId = table.ER("other:WorkbookId");
			
			
			
			// No URL can be built without a workbook id, so the call fails with code 500, naming
			// dcj.
			if (Ts.Jz(workbookId)) {
				throw ODg.e("500","A worksheet could not be found that matches the definition of the define table [{0}]", dcj);
			}
			// For example, the drive base plus "/items/W/workbook/worksheets/"; the sheet id and a
			// range or path are appended later.
			string worksheetsUrl = q(table.ER("DriveId"))+"/items/" + workbookId + "/workbook/worksheets/";
			bool simpleNames = Ts.yU(h.Ku("UseSimpleNames"), false);
			string culture = dcc.hS("culture");
			// The header setting defaults to true; it chooses between header-named columns and
			// key-named columns throughout the class.
			dcl = Ts.yU(dcc.hS("header"), true);
			int maxRow = 0;
			int scanDepth = 0;
			// ColumnFormat and None ask for four sections in the order text, numberFormat,
			// valueTypes, formulas. maxRow is 100 with headers and 1 without.
			if ((Ts.yE("ColumnFormat", u) || Ts.yE("None", u))) {
				dcc.vg("repeatelementxpath", "/json/text[i]", 0);
				dcc.vg("repeatelementxpath", "/json/numberFormat[i]", 1);
				dcc.vg("repeatelementxpath", "/json/valueTypes[i]", 2);
				dcc.vg("repeatelementxpath", "/json/formulas[i]", 3);
				if (dcl) { maxRow = 100;}
				else { maxRow = 1;}
			}
			else if (Ts.yE("RowScan", u)) {
				// RowScan puts raw values first. RowScanDepth, or 0 if unparsable, becomes maxRow
				// only when positive.
				scanDepth = Ts.yL(dcc.hS("RowScanDepth"), 0);

				dcc.vg("repeatelementxpath", "/json/values[i]", 0);
				dcc.vg("repeatelementxpath", "/json/numberFormat[i]", 1);
				dcc.vg("repeatelementxpath", "/json/text[i]", 2);
				dcc.vg("repeatelementxpath", "/json/formulas[i]", 3);

				
				if (scanDepth > 0) {
					maxRow = scanDepth;
				}
			}

			// These pairs map columnCount, rowCount and rowIndex from the reply onto rss:colcount,
			// rss:rowcount and rss:rowindex, which ReadCounts reads from rows[0].
			dcc.NY("elementpath#", "json/columnCount");
			dcc.NY("elementname#", "rss:colcount");
			dcc.NY("elementpath#", "json/rowCount");
			dcc.NY("elementname#", "rss:rowcount");
			dcc.NY("elementpath#", "json/rowIndex");
			dcc.NY("elementname#", "rss:rowindex");
			dcc.NY("useIndexParentNodes","true");
			dcc.NY("requesttype","GET");
			dcc.NY("pushprefix", "excel");
			dcc.NY("pushRepeatElementName", "true");
			
			q(dcc, table);
			// ReadUsedRange must run before any range is built, because it sets l, B, dcn and
			// firstUsedColumn. B is later sent as OTHER:STARTROWNUMBER.
			string lastColumn = ReadUsedRange(worksheetsUrl, sheetId);
			if (dcl) {
				string range="";
				// With a positive depth in RowScan, the range is A1 to the last column at row
				// scanDepth; for example, lastColumn F and depth 50 give Range(address='A1:F50').
				// When G is set, G's b() is first moved down by scanDepth.
				if ((scanDepth > 0) && (Ts.yE("RowScan", u))) {
					if (G==null) {
						range += "Range(address='A1:" + lastColumn + scanDepth + "')";} else {
						G.s(G.b() + scanDepth); range += G.U();
					}
				} else if ((W == true) && (G != null)) {
						range += G.U();
				} else {
						
					// For ColumnFormat with headers and last column F, this gives
					// Range(address='A1:F100').
					range += "Range(address='A1:" + lastColumn + maxRow + "')";
				}
				string url = worksheetsUrl + sheetId + "/" + range;
				dcc.NY("url",url);
				module = new ODq();
			}
			else {
				if (G==null) {
					dcc.NY("maxrow", Ts.JF(maxRow));
				} else if (W == true) {
					// G's b() and F() are saved, set to B and 0 so that P() yields the range, and
					// then restored, so G leaves this block unchanged.
					int headerIndex = G.b();
					int firstColumn = G.F();
					G.U(B);						
					G.X(0);
					dcc.NY("range", G.P());
					G.U(headerIndex);
					G.X(firstColumn);
				} else if ((scanDepth > 0) && (Ts.yE("RowScan", u))) {
					dcc.NY("range", G.P());
				} else if (Ts.yE("ColumnFormat", u)) {
					dcc.NY("range", G.P());
				}
				
				dcc.NY("url",worksheetsUrl);
				// STARTROWNUMBER is sent in every mode except RowScan.
				if (!Ts.yE("RowScan", u)) {
					dcc.NY("OTHER:STARTROWNUMBER", ""+B);
				}
				dcc.NY("lastColumn", lastColumn);
				dcc.NY("isListColumns", "true");
				dcc.NY("sheetname", sheetId);
				module = new ObN();
			}
			JrZ[] rows = g.gS(module, dcc);
			if (Ts.yE("ColumnFormat", u)) {
				AddFormattedColumns(rows, columns);
			} else if (Ts.yE("RowScan", u)) {
				JfH<string, int> sections = IndexSections(rows);
				// This is the distance from the section named by OWp.T(dcp) to the formulas
				// section. For example, values starting at 0 and formulas at 150 give 150.
				int formulaOffset = sections.V("formulas")-sections.V(OWp.T(dcp));
				if (dcl) {
					AddHeaderColumns(rows, columns, sections);
				} else {
					AddLetterColumns(rows, columns, sections);
				}
				ScanTypes(culture, u, scanDepth, rows, columns, formulaOffset);
			} else if (Ts.yE("None", u)) {
				AddPlainColumns(rows, columns);
			}
			
			// This runs even if no mode branch matched, so the Id record is still emitted when
			// columns is empty.
			AddColumns(simpleNames, columns);
		}
		/// <summary>
		/// Requests usedRange/address for the sheet, for example "Sheet1!A1:F40". It splits the
		/// address at '!' and parses the part after it with ODi, so the address must contain '!'.
		/// </summary>
		private string ReadUsedRange( string worksheetsUrl, string sheetId) {
			JrZ request = g.uo();
			Ts.CQ(dcc, request, false);
			request.NY("url",worksheetsUrl+sheetId+"/usedRange/address");
			request.vg("repeatelementxpath", "/json",0);
			JrZ[] response = g.gS(new ODq(), request);
			string address = response[0].hS("excel:value");
			string[] parts = Ts.Lr(address, "!");
			ODi usedRange = new ODi(parts[1]);
			// dcn takes s() when it is positive and falls back to 100. l takes n() and falls back
			// to "C" when n() is null.
			if (usedRange.s() > 0) {
				dcn = usedRange.s();
			}
			else {
				dcn = 100;
			}
			
			if (usedRange.n() != null) {
				l = usedRange.n();
			}
			else {
				l = "C";
			}
			firstUsedColumn = usedRange.F();
			
			// With headers, B is one past b(); without headers, it equals b().
			if (dcl) {
				B = usedRange.b() + 1;
			} else {
				B = usedRange.b();
			}
			
			return l;
		}
		/// <summary>
		/// All columns are typed "string" with the format "text". With headers, names come from the
		/// header row's excel:_ cells, and blank cells are replaced by ColumnName(p).
		/// </summary>
		private void AddPlainColumns(JrZ[] rows, JiH columns) {
			ReadCounts(rows);
			if (dcl) {
				FindHeaderRow(rows,IndexSections(rows));
				int count = rows[headerRow].hi("excel:_");
				for (int p = 0;p < count;p++) {
					String name=rows[headerRow].NQ("excel:_", p);
					if (Ts.Jz(name)) {
						name = ColumnName(p);
					}
					columns.Add(new OWp.Gs(name, "string", "text"));
				}
			} else {	//no headers
				int firstRow = 0;

				// Without headers, names are the excel:* keys of rows[0], sorted by
				// ColumnNameComparer and upper-cased; Substring(6) drops "excel:", so excel:b
				// becomes B, and "_" is skipped.
				String[] keys = rows[firstRow].hh("excel:*");
				
				Ts.Lf(keys, new ColumnNameComparer());
				foreach (string key in keys) {
					String name = key.ToUpper().Substring(6);
					if (("_".Equals(name))) {
						continue;
					}
					columns.Add(new OWp.Gs(name, "string", "text"));
				}
			}
		}
		/// <summary>
		/// Types follow this order: positions before firstUsedColumn - 1 get ODN.q("@"); a formula
		/// starting with "=" while dcm is set also gets ODN.q("@"); the General format maps Double
		/// to decimal, Boolean to boolean and anything else to string; any other format goes
		/// through ODN.q.
		/// </summary>
		private void AddFormattedColumns(JrZ[] rows, JiH columns) {
			ReadCounts(rows);
			if (dcl) {
				JfH<string, int> sections = IndexSections(rows);
				FindHeaderRow(rows,sections);
	
				int count = rows[headerRow].hi("excel:_");
				String[] 
					names = new String[count],
					valueTypes = new String[count],
					formulas = new String[count],
					formats = new String[count];
				for (int p = 0;p < count;p++) {
					String name=rows[headerRow].NQ("excel:_", p);
					if (Ts.Jz(name)) {
						if (W) {name = ColumnName(p + firstUsedColumn);}
						else { name = ColumnName(p);}
					}
					names[p] = name;
					// J counts the rows FindHeaderRow stepped past, so each section is read at the
					// same offset, the row below the header.
					valueTypes[p] = rows[sections.V("valueTypes") + J].NQ("excel:_", p);
					formulas[p] = rows[sections.V("formulas") + J].NQ("excel:_", p);
					formats[p] = rows[sections.V("numberFormat") + J].NQ("excel:_", p);
				}
				for (int p = 0;p < names.Length;p++) {
					String format = formats[p], valueType = valueTypes[p];
					String name = names[p];
					// For example, a firstUsedColumn of 3 fixes positions 0 and 1 at ODN.q("@").
					if (p < (firstUsedColumn - 1)) {
						columns.Add(new OWp.Gs(name, ODN.q("@"), "@"));
						continue;
					}
					String dataType;
					if (((formulas[p].StartsWith("=")) && dcm)) {
						dataType = ODN.q("@");
					}
					else if (Ts.yE(format, "General")) {
						if (Ts.yE(valueType, "Double")) { dataType = "decimal";}
						else if (Ts.yE(valueType, "Boolean")) { dataType = "boolean";}
						else { dataType = "string";}
					}
					else {
						dataType = ODN.q(format);
					}
					columns.Add(new OWp.Gs(name, dataType, format));
					
				}
			} else {	//no headers
				// Fixed row indices replace IndexSections here. The keys and the formula test come
				// from row 2, formats from row 0 and value types from row 3.
				int keyRow = 2;
				int formatRow = 0;

				int typeRow = 3;

				String[] keys = rows[keyRow].hh("excel:*");
				
				Ts.Lf(keys, new ColumnNameComparer());
				string key;
				for (int p = 0;p < keys.Length;p++) {
					key = keys[p];
					String name = key.ToUpper().Substring(6);
					if (("_".Equals(name))) {
						continue;
					}
					else if (p < (firstUsedColumn - 1)) {
						columns.Add(new OWp.Gs(name, ODN.q("@"), "@"));
					}
					else {
						// The cell key is built from position p - 1 in lower case, not from the
						// sorted key itself.
						String cellKey="excel:" + ODi.y(p - 1).ToLower();
						String dataType;
						if ((Ts.P(rows[keyRow].hS(cellKey), "=", true)) && dcm) {
							dataType = "string";
						} 
						else if (Ts.yE(rows[typeRow].hS(cellKey), "String")) {
							dataType = "@";
						} 
						else {
							dataType = ODN.q(rows[formatRow].hS(cellKey));
						}
						columns.Add(new OWp.Gs(name, dataType, rows[formatRow].hS(cellKey)));
					}
				}
			}
		}
		/// <summary>
		/// Cuts the rows into four equal blocks and maps each block's first json:repeatElementName
		/// to its start index; for example, 200 rows give 0, 50, 100 and 150. With fewer than four
		/// rows, several starts are 0, and an empty array fails at rows[0].
		/// </summary>
		private JfH<string, int> IndexSections(JrZ[] rows) {
			int first = 0;
			int second = rows.Length / 4;
			int third = second * 2;
			int fourth = second * 3;
			JfH<string, int> sections = new JfH<string, int>();
			sections.b(rows[first].hS("json:repeatElementName"), first);
			sections.b(rows[second].hS("json:repeatElementName"), second);
			sections.b(rows[third].hS("json:repeatElementName"), third);
			sections.b(rows[fourth].hS("json:repeatElementName"), fourth);
			return sections;
		}
		/// <summary>
		/// Moves headerRow to the start of the section named by OWp.T(dcp) and steps past rows for
		/// which TY is true, stopping at the last row. Header cells are trimmed and passed through
		/// Ts.Je.
		/// </summary>
		private void AddHeaderColumns(JrZ[] rows, JiH columns, JfH<string, int> sections) {
			ReadCounts(rows);
			headerRow += sections.V(OWp.T(dcp));
			while ((headerRow < rows.Length - 1) && TY(rows[headerRow])) {
				headerRow++;
			}
			int count = rows[headerRow].hi("excel:_");
			int maxCount = count;
			for (int p = 0;p < count;p++) {
				string name = rows[headerRow].NQ("excel:_", p).Trim();
				if (Ts.Jz(name)) {
					name = ColumnName(p);
				}
				AddColumn(columns, Ts.Je(name));
			}
			// Looks for the widest row from headerRow up to rows.Length / 4. For example, a 5-cell
			// header and a 7-cell data row add ColumnName(5) and ColumnName(6).
			for (int p = headerRow;p < rows.Length / 4;p++) {
				if (rows[p].hi("excel:_") > maxCount) {
					maxCount = rows[p].hi("excel:_");
				}
			}
			for (int p = count;p < maxCount;p++) {
				AddColumn(columns, ColumnName(p));
			}
		}
		/// <summary>
		/// Gathers the sorted excel:* keys of every row in the first quarter. Because dcl is false
		/// on this path, AddColumn adds a column only when columns.Contains returns false for it.
		/// </summary>
		private void AddLetterColumns(JrZ[] rows, JiH columns, JfH<string, int> sections) {
			ReadCounts(rows);
			headerRow += sections.V(OWp.T(dcp));
			for (int r = 0;r < rows.Length / 4;r++) {
				string[] keys = rows[r].hh("excel:*");
				Ts.Lf(keys, new ColumnNameComparer());
				foreach (string key in keys) {
					AddColumn(columns, key.ToUpper().Substring(6));
				}
			}
		}
		/// <summary>
		/// Starts at the text section. SkipEmptyRows advances while TY holds and the next row is
		/// still text. With headers, J then grows past the header row while headerRow stays put.
		/// </summary>
		private void FindHeaderRow(JrZ[] rows, JfH<string, int> sections) {
			int count = rows.Length;
			headerRow = sections.V("text");

			headerRow = SkipEmptyRows(rows, headerRow, count);
			if ((dcl) && (NextIsText(rows,headerRow,count))) {
				J++;
				SkipEmptyRows(rows, headerRow+1, count);
			}
		}
		private int SkipEmptyRows(JrZ[] rows, int row, int count) {
			// This stops at the last text row, because NextIsText checks next < count, so row
			// never leaves the array.
			while (((TY(rows[row])) && (NextIsText(rows,row,count)))) {
				J++; row++;
			}
			return row;
		}
		private bool NextIsText(JrZ[] rows, int row, int count) {
			int next = row+1;
			bool isText = (((next < count)) && ((Ts.yE(rows[next].hS("json:repeatelementname"), "text"))));
			return isText;
		}
		private void ReadCounts(JrZ[] rows) {
			if (columnCount < 0) {
				columnCount = Ts.Jd(rows[0].hS("rss:colcount"));
			}
			if (rowCount < 0) {
				// rowCount is the row count plus the starting row index; for example, 40 and 2
				// give 42.
				rowCount = Ts.Jd(rows[0].hS("rss:rowcount")) + Ts.Jd(rows[0].hS("rss:rowindex"));
			}
			// Throws only when the reply is a single row, reports one column and one row, and has
			// an empty excel:a cell.
			if ((((rows.Length == 1) && (columnCount == 1)) && (rowCount == 1)) && (Ts.Jz(rows[0].hS("excel:a")))) {
				throw ODg.e("500", "No columns exist on this worksheet.");						
			}
		}
		private void AddColumn(JiH columns, string name) {
			Ke options = new Ke();
			options.WQ();
			options.s = true;
			options.R = true;
			options.F = true;
			options.o = true;
			options.q = true;
			options.j = true;
			options.H = true;
			Ku column = new Ku(name, options);
			// With dcl set, every column is added, even a repeat.
			if (!columns.Contains(column) || dcl) {
				columns.Add(column);
			}
		}
		/// <summary>
		/// When G is set and W is false, the index is shifted by G.F() - 1; for example, an F() of
		/// 3 turns index 0 into ODi.y(2).
		/// </summary>
		private string ColumnName(int index) {
			int offset = 0;
			if (G != null && !W) {
				offset = G.F() - 1;
			}
			return ODi.y(index + offset);
		}
		private void ScanTypes(string culture, string format, int scanDepth, JrZ[] rows, JiH columns, int formulaOffset) {
			// Runs only in RowScan mode with a positive depth. It scans one section's worth of
			// rows, starting one row below headerRow when headers are on; for example, 200 rows
			// with headerRow 0 scan rows 1 through 49.
			if ((scanDepth > 0) && Jig.C(format, "RowScan")) {
				int firstRow = dcl ? headerRow + 1 : headerRow;
				int lastRow = firstRow + rows.Length / 4 - 1;
				if (lastRow > rows.Length) {
					lastRow = rows.Length;
				}
				for (int col = 0;col < columns.V();col++) {
					Ku column = (Ku)columns.s(col);
					// Columns whose b() is "String" are not scanned.
					if (Ts.yE(column.b(), "String")) {
						continue;
					}
					for (int row = firstRow;row < lastRow;row++) {
						// With dcm set and formulaOffset above 0, a formula cell (starting with
						// "=") in the matching row of the formulas section sets the column to
						// "string", and that row's value is skipped.
						if (dcm && (formulaOffset > 0)) {
							// With headers, the cell is read by position col in excel:_; without
							// headers, it is read by the excel:<lower-case name> key at index 0.
							string cell = rows[row + formulaOffset].NQ(dcl ? "excel:_" : "excel:" + column.F().ToLower(), dcl ? col : 0);
							if (Ts.P(cell, "=", true)) {
								column.I("string");
								continue;
							}
						}
						if (dcl) {
							column.b(rows[row].NQ("excel:_", col), culture);
						} else {
							column.G(rows[row].NQ("excel:" + column.F().ToLower(), 0));
						}
					}
				}
			}
		}
		/// <summary>
		/// Emits the read-only int key record. It also carries the header index, counts, dcn and l,
		/// which ODO reads back from dcf column 0 as OTHER:HEADERINDEX and other:lastColumn.
		/// </summary>
		private void AddIdColumn() {
			string idName = k("Id", usedNames, false);
			g.gE("ColumnName",idName);
			g.gE("TableName",dcc.hS("TableName"));
			g.gE("BaseSchemaName",schemaName);
			g.gE("IsKey","true");
			g.gE("DataTypeName","int");
			g.gE("IsReadOnly","true");
			g.gE("Description","The primary key of the table.");
			// The header index is G.b() when W is set and G exists; otherwise it is B.
			if (W && G != null) {
				g.gE("OTHER:HEADERINDEX", ""+G.b());
			} else {
				g.gE("OTHER:HEADERINDEX", ""+B);
			}
			g.gE("other:columncount", ""+columnCount);
			g.gE("other:rowcount", ""+rowCount);
			g.gE("other:maxrow", ""+dcn);
			g.gE("other:lastColumn", l);
			
			
			g.uZ();
		}
		
		private void AddColumns(bool simpleNames, JiH columns) {
			AddIdColumn();
			
			for (int p = 0;p < columns.V();p++){
				// With W set, no headers and a G, positions before G.F() are left out.
				if (W && !dcl && G != null && (p + 1 < G.F())) {
					continue;
				}
				string name, dataType, format="";
				object column=columns.s(p);
				// AddHeaderColumns and AddLetterColumns store Ku entries, while AddPlainColumns
				// and AddFormattedColumns store OWp.Gs entries. Only Gs carries a format, so Ku
				// columns pass the empty format.
				if (column is Ku) { 
					name=k(((Ku)column).F(), usedNames, simpleNames);
					dataType = ((Ku)column).b();
				} else {
					name=k(((OWp.Gs)column).y(), usedNames, simpleNames);
					dataType = ((OWp.Gs)column).L();
					format = ((OWp.Gs)column).V();
				}
				if (Ts.yE(name, "_")) {
					continue;
				}
				g.gE("ColumnName",name);
				g.gE("TableName",dcc.hS("TableName"));
				g.gE("BaseSchemaName",schemaName);
				g.gE("IsKey","false");
				
				// DataTypeName is forced to string for FormattedValue outside RowScan and for the
				// None mode. "unknown" becomes string and "currency" becomes decimal, while
				// other:CalculatedDataType keeps the computed type.
				if (((Ts.yE(dcp, "FormattedValue")) && (!Ts.yE(u, "RowScan"))) || (Ts.yE(u, "None"))) {
					g.gE("DataTypeName","string");
				}
				else if ((Jig.C(dataType, "unknown"))) {
					g.gE("DataTypeName","string");
				}
				else if ((Jig.C(dataType, "currency"))) {
					g.gE("DataTypeName","decimal");
				}
				else {
					g.gE("DataTypeName",dataType);
				}
				
				g.gE("other:CalculatedDataType", dataType);
				AddColumnIndex(p);
				
				AddColumnFormat(u, format);
				g.gE("IsReadOnly","false");
				g.gE("Description","This field is dynamic and maps to the corresponding spreadsheet column.");
				g.uZ();
				
			} 
		}
		/// <summary>
		/// The index depends on the mode. With W, headers or no G give the index as is, while no
		/// headers with G give index - G.F() + 1, so p 4 and F() 3 give 2. In RowScan mode without
		/// headers the index is index - 1; otherwise it is the index unchanged.
		/// </summary>
		private void AddColumnIndex(int index) {
			if (W) {
				if (dcl) {
					g.gE("other:ColumnIndex", ""+index);
				} else if (G == null) {
					g.gE("other:ColumnIndex", ""+index);
				} else {
					g.gE("other:ColumnIndex", ""+(index - G.F() + 1));
				}
			} else if (Ts.yE("RowScan", u)) {
				if (!dcl) {
					g.gE("other:ColumnIndex", ""+(index-1));
				} else {
					g.gE("other:ColumnIndex", ""+index);
				}
			} else {
				g.gE("other:ColumnIndex", ""+index);
			}
		}
		/// <summary>
		/// Only the ColumnFormat mode passes the real format; every other mode sends "@".
		/// </summary>
		private void AddColumnFormat(string mode, string format) {
			if (Ts.yE("ColumnFormat", mode)) {
				g.gE("OTHER:COLUMNFORMAT", format);
			} else {
				g.gE("OTHER:COLUMNFORMAT", "@");
			}
		}
		
		public string YA() {
			string s = "";
			return s;
		}
	}
}
