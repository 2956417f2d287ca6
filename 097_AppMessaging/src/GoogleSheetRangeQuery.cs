using System;
using System.Collections.Generic;
using System.Collections;

namespace App.Messaging {
	#region CellRange
	/// <summary>
	/// CellRange is a class used to describe a column and row position for a spreadsheet range. Convenient for representing positions in
	/// spreadsheet as A2, then using functions to get them in numerical format.
	/// </summary>
	internal class CellRange {
		#region Private Fields
		/// <summary> top-left X </summary>
		private int MinX;
		/// <summary> top-left Y </summary>
		private int MinY;
		/// <summary> bottom-right X </summary>
		private int MaxX;
		/// <summary> bottom-right X as a column name </summary>
		private string MaxXStr;
		/// <summary> bottom-right Y </summary>
		private int MaxY;
		/// <summary> top-left X as a column name </summary>
		private string MinXStr;
		#endregion

		#region List of characters used for ordinal position piece names
		/// <summary> List of characters used for ordinal pos pieces</summary>
		private static char[] chars = { 'A', 'B', 'C', 'D', 'E', 'F', 'G', 'H', 'I', 'J', 'K', 'L',
														'M', 'N', 'O', 'P', 'Q', 'R', 'S', 'T', 'U', 'V', 'W', 'X', 'Y', 'Z' };
		#endregion

		#region Constructors
		/// <summary>
		/// Initializes the ordinal position with no data.
		/// </summary>
		public CellRange() { }
		/// <summary>
		/// Constructs and initializes a new ordinal position with the specified range.
		/// Range must be in Excel format, A1:C3.
		/// </summary>
		public CellRange(string range) {
			// The range is upper-cased first because the parsers below only accept 'A'-'Z' as
			// column letters and test for "RC" in that case.
			Set(range.ToUpper());
		}
		#endregion

		#region Set
		/// <summary>
		/// Set a new range for the object
		/// </summary>
		/// <param name="range"></param>
		private void Set(string range) {
			// "A1:C3" fills both corners from "A1" and "C3". A single part such as "A1" sets only
			// the start, so the end row stays 0 and the end column name stays null.
			if (range.IndexOf(":") > -1 && range.IndexOf(":") != range.Length) {
				ConvertRangePart(StringHelper.Slice(range, 0, range.IndexOf(":")), true);
				ConvertRangePart(StringHelper.Slice(range, range.IndexOf(":")+1, range.Length), false);
			}
			else {
				if(range.IndexOf(":") == range.Length)
					throw ErrorFactory2.Create("GoogleSheets Exception", "The range format was invalid. Use the format A1:C4 to specify a range.");
				ConvertRangePart(range, true);
			}
		}

		/// <summary>
		/// converts a range part, A3, into ints.
		/// </summary>
		/// <param name="range"></param>
		/// <param name="min">flag indicating to use as minimum or max.</param>
		private void ConvertRangePart(string range, bool min) {
			// Each corner is either A1 style (letters, then digits) or R1C1 style (R, row digits,
			// C, column digits). IsRC picks which one to parse.
			if (min) {
				if (!IsRC(range)) {
					// range is in excel format A3
					string iMinXStr = "";
					int index = 0;
					// Leading letters form the column name, for example "AB" in "AB12". Whatever
					// follows is parsed as the row, and a missing or unreadable row gives 0.
					while (index < range.Length && range[index] >= 'A' && range[index] <= 'Z') {
						iMinXStr = iMinXStr + range[index];
						index++;
					}
					MinY = FormatHelpers.ParseInt(StringHelper.Tail(range, index), 0);
					SetStartColumnName(iMinXStr);
				}
				else { //range is in R1C1 format.
					// This drops the leading "R". For "R4C7" the first digits give row 4, the "C"
					// is skipped, and the next digits give column 7, index 6.
					range = StringHelper.Tail(range, 1);

					string iMinYStr = "";
					int index = 0;
					while (index < range.Length && range[index] >= '0' && range[index] <= '9') {
						iMinYStr = iMinYStr + range[index];
						index++;
					}
					MinY = FormatHelpers.ParseInt(iMinYStr, 0);
					index = index + 1; // increment past the "C"
					iMinYStr = "";
					while (index < range.Length && range[index] >= '0' && range[index] <= '9') {
						iMinYStr = iMinYStr + range[index];
						index++;
					}
					SetStartColumnIndex(FormatHelpers.ParseInt(iMinYStr, 0) - 1);
				}
			}
			else {
				// This is the same parsing as the start corner, but it writes the end row and end
				// column.
				if (!IsRC(range)) {
					string iMinXStr = "";
					int index = 0;
					while (index < range.Length && range[index] >= 'A' && range[index] <= 'Z') {
						iMinXStr = iMinXStr + range[index];
						index++;
					}
					this.MaxY = FormatHelpers.ParseInt(StringHelper.Tail(range, index), 0);
					SetEndColumnName(iMinXStr);
				}
				else { //range is in R1C1 format.
					range = StringHelper.Tail(range, 1);
					string iMinYStr = "";
					int index = 0;
					while (index < range.Length && range[index] >= '0' && range[index] <= '9') {
						iMinYStr = iMinYStr + range[index];
						index++;
					}
					this.MaxY = FormatHelpers.ParseInt(iMinYStr, 0);

					index = index + 1; // increment past the "C"
					iMinYStr = "";
					while (index < range.Length && range[index] >= '0' && range[index] <= '9') {
						iMinYStr = iMinYStr + range[index];
						index++;
					}
					SetEndColumnIndex(FormatHelpers.ParseInt(iMinYStr, 0) - 1);
				}
			}
		}

		/// <summary>
		/// is the range part in the R1C1 format?
		/// </summary>
		/// <returns></returns>
		private bool IsRC(string range) {
			// Every letter in the part is collected, so "R4C7" yields "RC" and counts as R1C1. A
			// part whose letters are exactly "RC" is treated the same way.
			string x = "";
			int index = 0;
			while (index < range.Length) {
				if (range[index] >= 'A' && range[index] <= 'Z')
					x = x + range[index];
				index = index + 1;
			}
			return StringHelper.EqualsIgnoreCase(x, "RC");
		}
		#endregion

		#region Letter to column number
		/// <summary>
		/// Converts an ordinal -letter- range into a column number
		/// A = 0, B = 1, etc...
		/// </summary>
		/// <param name="letter"></param>
		/// <returns></returns>
		public static int ColumnNameToIndex(string letter) {
			// The name is read as base 26 with A=1, less one. "B" gives 1, and "BA" gives 2*26 + 1 - 1 = 52.
			// Characters outside A-Z count as A.
			letter = letter.ToUpper();
			int numDigits = letter.Length;
			int sum = 0;
			for (int leftIndex = 0; leftIndex < letter.Length; leftIndex++) {
				sum = sum + ((CharToRangeNumber(letter[leftIndex]) + 1) * (int)System.Math.Pow(26, numDigits - (leftIndex + 1)));
			}
			return sum - 1;
		}

		/// <summary>
		/// Converts a single character into a column number [A = 0, B = 1]
		/// </summary>
		/// <param name="letter"></param>
		/// <returns></returns>
		private static int CharToRangeNumber(char letter) {
			// A character not found in chars returns 0, so it reads as column A.
			for (int c = 0; c < chars.Length; c++) {
				if (letter == chars[c]) {
					return c;
				}
			}
			return 0;
		}

		/// <summary>
		/// converts a range number into its character representation.
		/// A = 0, B = 1, etc...
		/// </summary>
		/// <param name="i"></param>
		/// <returns></returns>
		private static string RangeNumberToLetter(int i) {
			// i must be 0-25, or indexing chars throws.
			string r = chars[i] + "";
			return r;
		}

		/// <summary>
		/// Converts a range a number to its appropriate Excel Column format.
		/// 
		/// </summary>
		/// <param name="i"></param>
		/// <returns></returns>
		public static string ColumnIndexToName(int i) {
			// Digits are built from the right, base 26 with A=0. 0 gives "A" and 25 gives "Z".
			String retVal = "";

			while (i >= 26) {
				retVal = RangeNumberToLetter(i % 26) + retVal;
				i = i / 26 - 1;
			}
			retVal = RangeNumberToLetter(i % 26) + retVal;
			return retVal;
		}
		#endregion

		#region Get
		/// <summary>
		/// Get the start row
		/// </summary>
		/// <returns></returns>
		public int GetStartRow() {
			int r = this.MinY;
			return r;
		}

		/// <summary>
		/// get the end row
		/// </summary>
		/// <returns></returns>
		public int GetEndRow() {
			int r = this.MaxY;
			return r;
		}

		/// <summary>
		/// Get the start column name
		/// </summary>
		/// <returns></returns>
		public string GetStartColumn() {
			string r = this.MinXStr;
			return r;
		}

		/// <summary>
		/// get the end column name
		/// </summary>
		/// <returns></returns>
		public string GetEndColumn() {
			string r = MaxXStr;
			return r;
		}
		#endregion

		#region Set
		/// <summary>
		/// Set the start row
		/// </summary>
		/// <param name="y"></param>
		public void SetStartRow(int y) {
			this.MinY = y;
		}

		/// <summary>
		/// Set the end row
		/// </summary>
		/// <param name="y"></param>
		public void SetEndRow(int y) {
			this.MaxY = y;
		}

		/// <summary>
		/// Sets the min X, as an int, and converts it and stores it as a string as well.
		/// </summary>
		/// <param name="x"></param>
		public void SetStartColumnIndex(int x) {
			MinX = x;
			this.MinXStr = ColumnIndexToName(x);
		}

		/// <summary>
		/// Sets the min X to the string, and converts it, and stores it as an int as well.
		/// </summary>
		/// <param name="x"></param>
		public void SetStartColumnName(string x) {
			this.MinXStr = x;
			this.MinX = ColumnNameToIndex(x);
		}

		/// <summary>
		/// Sets the max X, as an int, and converts it and stores it as a string as well.
		/// </summary>
		/// <param name="x"></param>
		public void SetEndColumnIndex(int x) {
			MaxX = x;
			this.MaxXStr = ColumnIndexToName(x);
		}

		/// <summary>
		/// Sets the max X to the string, and converts it, and stores it as an int as well.
		/// </summary>
		/// <param name="x"></param>
		public void SetEndColumnName(string x) {
			MaxXStr = x;
			this.MaxX = ColumnNameToIndex(x);
		}
		#endregion

		#region Convert To Range
		/// <summary>
		/// Converts all of the ordinal position information to Excel RANGE format.
		/// </summary>
		/// <returns></returns>
		public string ToRangeString() {
			// Start B, row 2, end D, row 5 produces "B2:D5". Unset corners show up as an empty
			// name and row 0.
			string retVal = this.GetStartColumn() + this.GetStartRow() + ":"
								 + this.GetEndColumn() + this.GetEndRow();
			return retVal;
		}
		#endregion
	}
	#endregion

	#region ColumnSchemaProvider

	/// <summary>
	/// Describes a worksheet's columns. An "Id" key column always comes first, followed either by
	/// one column per header name or by one column per cell column found in a range.
	/// </summary>
	internal class ColumnSchemaProvider : IOperation {
		public OperationContext Context;
		#region IDataSchemaCommand Members
		public string GetMetadataDescription() {
			XmlBuilder builder = new XmlBuilder();
			builder.Append("<rsb:info                     desc='Gets table names by listing sheets available for each spreadsheet, after first setting up the connection.'>");
			builder.Append("<input name='*'               desc='Inputs may vary for various operations.' />");
			builder.Append("<output name='id'             desc='Id of the returned entity.' />");
			builder.Append("<output name='*'              desc='Entities may be returned with many values.' />");
			builder.Append("</rsb:info>");

			return builder.ToString();
		}

		/// <summary>
		/// Connection attributes are merged over a clone of the request bag, so connection values
		/// take part in every lookup below.
		/// </summary>
		public void DescribeColumns(OperationContext properties) {
			Context = properties;
			AttributeBag CP = Context.CloneDataBag();
			CP.CopyFrom(Context.ConnectionDataBag());
			ConnectionProperties.ApplyConformance(Context, CP);
			int rowScanDepth = FormatHelpers.ParseInt(CP.GetAttr("RowScanDepth"),0);
			string typeDetectScheme = CP.GetAttr("TypeDetectionScheme");
			string culture = CP.GetAttr("culture");
			// With no spreadsheet given, the first listed spreadsheet is used. Its feed link is
			// also stored on the "_connection" object as the default for later calls.
			if (FormatHelpers.IsNullOrEmpty(CP.GetAttr("spreadsheet"))) {
				AttributeBag[] results = ((QueryEngine)Context).ExecuteQuery(new ListSpreadsheetsOperation(), CP); ;
				AttributeBag result = results[0];
				LanguageService ls = (LanguageService)properties.GetService("language.service");
				AttributeBag conObj = ls.GetObject("_connection");
				if (FormatHelpers.IsNullOrEmpty(result.GetAttr("ggl:feedlink")))
					throw ErrorFactory2.Create("Google Exception", "The specified spreadsheet or worksheet cannot be found.");
				CP.SetAttr("feedlink",result.GetAttr("ggl:feedlink"));
				conObj.SetAttr("_defaultSpreadsheet", result.GetAttr("ggl:feedlink"));
			}
			if (!FormatHelpers.IsNullOrEmpty(CP.GetAttr("TableName"))) {
				// A TableName such as "Sheet1#A1:C3" gives sheet "Sheet1" and range "A1:C3".
				// Without '#', only the sheet is set.
				string[] tableDetails = FormatHelpers.Split(CP.GetAttr("TableName"), "#");
				CP.SetAttr("sheetname", tableDetails[0]);
				if (tableDetails.Length >= 2)
					CP.SetAttr("range", tableDetails[1]);
			}
			Context.SetSchemaAttr("ColumnName", "Id");
			Context.SetSchemaAttr("TableName", CP.GetAttr("TableName"));
			Context.SetSchemaAttr("IsKey", "true");
			Context.SetSchemaAttr("SystemDataType", "string");
			Context.SetSchemaAttr("IsReadOnly", "true");
			Context.SetSchemaAttr("Description", "The primary key of the table.");
			if (!FormatHelpers.IsNullOrEmpty(CP.GetAttr("feedlink")))
				Context.SetSchemaAttr("other:feedlink", CP.GetAttr("feedlink"));
			Context.AcceptSchemaRow();
			// In header mode, the RowScan scheme with a positive depth fetches that many rows for
			// type guessing. Otherwise one row is enough to read the header names.
			if (FormatHelpers.ParseBool(CP.GetAttr("header"), true)) {
				if (rowScanDepth > 0 && StringHelper.EqualsIgnoreCase(typeDetectScheme, "RowScan")) {
					CP.SetAttr("maxresults", FormatHelpers.FormatInt(rowScanDepth));
				} else {
					CP.SetAttr("maxresults", "1");
				}
				AttributeBag[] results = ((QueryEngine)Context).ExecuteQuery(new GoogleSheetQuery(), CP);
				if (results.Length == 0)
					throw ErrorFactory2.Create("Google Exception", "No columns exist on this worksheet. Set Header to False to modify data by ranges.");

				CellCollection columns = new CellCollection();
				for (int i = 0; i < results[0].GetAttrCount("ggl:columnorder"); i++) {
					string newCol = results[0].GetAttr("ggl:columnorder", i);
					newCol = FormatHelpers.GetSafeColumnName(newCol);
					// A header named "id" becomes "_id", so it cannot clash with the key column
					// "Id" emitted above.
					if (StringHelper.EqualsIgnoreCase(newCol, "id"))
						newCol = "_id";
					ColumnDescriptor newColumn = new ColumnDescriptor(newCol);
					columns.Add(newColumn);
				}
				//ok, we've read the headers. 
				//1. Fill in the datatypes for the columns.
				if (rowScanDepth > 0 && StringHelper.EqualsIgnoreCase(typeDetectScheme, "RowScan")) {
					for (int rows = 0; rows < results.Length; rows++) {
						for (int cols = 0; cols < columns.Size(); cols++) {
							ColumnDescriptor c = (ColumnDescriptor)columns.GetItem(cols);
							string dType = c.GetDataType();
							// A column that has already settled on "string" is not rescanned. Each
							// other column refines its guessed type with every sampled row's
							// value, read under the lower-cased "gsx:" name.
							if (!StringHelper.EqualsIgnoreCase(dType, "string")) {
								c.Set(results[rows].GetAttr("gsx:" + c.GetColumnName().ToLower()), culture);
							}
						}
					}
				}
				//2. Output the schema row.
				for (int c = 0; c < columns.Size(); c++) {
					ColumnDescriptor colm = ((ColumnDescriptor)columns.GetItem(c));
					string dataType = colm.GetDataType();
					Context.SetSchemaAttr("ColumnName", colm.GetColumnName());
					Context.SetSchemaAttr("TableName", CP.GetAttr("TableName"));
					Context.SetSchemaAttr("IsKey", "false");
					// "unknown" is reported as string and "currency" as decimal. The raw guess is
					// still kept in other:CalculatedDataType, which the query handler reads to
					// find currency columns.
					if (StringHelper.EqualsIgnoreCase(dataType, "unknown")) {
						Context.SetSchemaAttr("SystemDataType", "string");
					}
					else if (StringHelper.EqualsIgnoreCase(dataType, "currency")) {
						Context.SetSchemaAttr("SystemDataType", "decimal");
					}
					else {
						Context.SetSchemaAttr("SystemDataType", dataType);
					}
					Context.SetSchemaAttr("other:CalculatedDataType", dataType);
					Context.SetSchemaAttr("IsReadOnly", "false");
					Context.SetSchemaAttr("Description", "This field is dynamic and maps to the spreadsheet column with the same name.");
					if (!FormatHelpers.IsNullOrEmpty(CP.GetAttr("feedlink")))
						Context.SetSchemaAttr("other:feedlink", CP.GetAttr("feedlink"));
					Context.AcceptSchemaRow();
				}
			} else {
				// Without a range, only the first row, or the first rowScanDepth rows under
				// RowScan, is fetched for sampling.
				if(FormatHelpers.IsNullOrEmpty(CP.GetAttr("range"))) {
					if (rowScanDepth > 0 && StringHelper.EqualsIgnoreCase(typeDetectScheme, "RowScan")) {
						CP.SetAttr("maxrow", FormatHelpers.FormatInt(rowScanDepth));
					} else {
						CP.SetAttr("maxrow", "1");
					}
				} else if (rowScanDepth > 0 && StringHelper.EqualsIgnoreCase(typeDetectScheme, "RowScan")) {
					CellRange od = new CellRange(CP.GetAttr("range"));
					// Under RowScan, a range taller than the depth is cut down. "A1:C100" with
					// depth 10 becomes "A1:C10".
					if ((od.GetEndRow() - od.GetStartRow()) > rowScanDepth) {
						od.SetEndRow(od.GetStartRow() + rowScanDepth - 1);
						CP.SetAttr("range", od.ToRangeString());
					}
				}

				AttributeBag[] results = null;
				try {
					results = ((QueryEngine)Context).ExecuteQuery(new SheetRangeOperation(), CP);
				} catch(ConnectorException2 e) {
					// A "max-row." failure means the sheet has fewer rows than were asked for, so
					// it is reported in terms of the scan depth. Other failures are rethrown
					// unchanged.
					if (FormatHelpers.GetMessage(e).Contains("max-row.")) {
						throw ErrorFactory2.Create("Google Exception", "Unable to detect column data types. " +
							"There are fewer than {0} rows in the spreadsheet. Lower the number of rows specified " +
							"in the DetectDataTypes connection property.", rowScanDepth);
					} else {
						throw e;
					}
				}
				

				CellCollection columns = new CellCollection();
				for (int i = 0; i < results.Length; i++) {
					string[] cols = results[i].ListAttrs("ggl:*");
					// Sorting by length and then ordinal keeps spreadsheet order: "ggl:b" before
					// "ggl:aa".
					FormatHelpers.Sort(cols, new ColumnNameComparer());
					for (int c = 0; c < cols.Length; c++) {
						// Substring(4) removes the "GGL:" prefix, which leaves the upper-case
						// column letters.
						string newCol = cols[c].ToUpper().Substring(4);
						//resolve dupes here
						if (StringHelper.EqualsIgnoreCase(newCol, "id"))
							newCol = "_id";
						ColumnDescriptor newColumn = new ColumnDescriptor(newCol);

						if (!columns.Contains(newColumn))
							columns.Add(newColumn);
					}
					// Column names are collected from the first seven result rows only. The loop
					// stops after index 6.
					if (i > 5)
						break;
				}
				LanguageService ls = (LanguageService)Context.GetService("language.service");
				AttributeBag where = ls.GetObject("_query");
				string table = where == null ? "" : where.GetAttr("Table");
				// For an ordinary table query, columns named in the SELECT list are added even if
				// no sampled row had them, so the query can still bind them. "*" is skipped.
				if (!(FormatHelpers.IsNullOrEmpty(table) || StringHelper.EqualsIgnoreCase(table, "sys_tablecolumns") == true || where == null)) {
					string[] selectColumns = FormatHelpers.Split(where.GetAttr("SelectColumns"), ",");
					for (int c = 0; c < selectColumns.Length; c++) {
						if (!(selectColumns[c].Equals("*"))) {
							ColumnDescriptor newColumn = new ColumnDescriptor(selectColumns[c]);
							if (!columns.Contains(newColumn))
								columns.Add(newColumn);
						}
					}
				}

				if (rowScanDepth > 0 && StringHelper.EqualsIgnoreCase(typeDetectScheme, "RowScan")) {
					for (int rows = 0; rows < results.Length; rows++) {
						for (int cols = 0; cols < columns.Size(); cols++) {
							ColumnDescriptor c = (ColumnDescriptor)columns.GetItem(cols);
							string dType = c.GetDataType();
							if (!StringHelper.EqualsIgnoreCase(dType, "string")) {
								c.Set(results[rows].GetAttr("ggl:" + c.GetColumnName().ToLower()), culture);
							}
						}
					}
				}
				for (int c = 0; c < columns.Size(); c++) {
					ColumnDescriptor colm = ((ColumnDescriptor)columns.GetItem(c));
					string dataType = colm.GetDataType();
					Context.SetSchemaAttr("ColumnName", colm.GetColumnName());
					Context.SetSchemaAttr("TableName", CP.GetAttr("TableName"));
					Context.SetSchemaAttr("IsKey", "false");
					if (StringHelper.EqualsIgnoreCase(dataType, "unknown")) {
						Context.SetSchemaAttr("SystemDataType", "string");
					}
					else if (StringHelper.EqualsIgnoreCase(dataType, "currency")) {
						Context.SetSchemaAttr("SystemDataType", "decimal");
					}
					else {
						Context.SetSchemaAttr("SystemDataType", dataType);
					}
					Context.SetSchemaAttr("other:CalculatedDataType", dataType);
					Context.SetSchemaAttr("IsReadOnly", "false");
					Context.SetSchemaAttr("Description", "This field is dynamic and maps to the corresponding spreadsheet column.");
					if (!FormatHelpers.IsNullOrEmpty(CP.GetAttr("feedlink")))
						Context.SetSchemaAttr("other:feedlink", CP.GetAttr("feedlink"));
					Context.AcceptSchemaRow();
				}
			}
		}
		#endregion
	}

	/// <summary>
	/// Orders column names the way a sheet orders columns: shorter names first, then ordinal within
	/// the same length. "Z" sorts before "AA".
	/// </summary>
	internal sealed class ColumnNameComparer : IComparer {
		#region IComparer Members

		public int Compare(object x, object y) {
			string x1 = (string)x;
			string y1 = (string)y;
			if (x1.Length == y1.Length) {
				// Both arguments must be strings, or the casts above throw.
				return (x1.CompareTo(y1));
			}
			else {
				if (x1.Length > y1.Length)
					return 1;
				return -1;
			}
		}
		#endregion
	}
	#endregion
}
