/*
 * Wraps a WXp workbook engine for cell-level reading and writing. It drives the engine mostly
 * through string commands passed to U and keeps a row/column cursor that every cell operation
 * uses. The constructor registers this object with the engine and pushes load options derived from
 * Skn. tL then loads from a stream or path, Be selects and loads a sheet, and Br/Bv move the
 * cursor. Bo and ta read the current cell, applying calculation-error, null and empty rules before
 * type conversion. Each write passes EnsureWritable, which rejects stream-backed settings; ts
 * disposes the engine and closes any stream.
 */
using System;
using evdefen.util;


namespace rxo220u {
/// <summary>
/// Adapts the workbook engine to the cell reader and writer interfaces.
/// </summary>
	internal class SkQ : Skd, Skl {

		private WXp workbook;
		private Skn settings;
		private int column;
		private int row;
		/// <summary>
		/// Sheet list and named ranges are filled lazily on first request and then reused.
		/// </summary>
		private SZQ[] sheets;
		private clp<string, string> namedRanges = null;
		private bool useColumnFormat;
		public SkQ(WXp workbook, Skn settings) {
			this.workbook = workbook;
			this.settings = settings;
			// An R of -1 is the column-format scheme, which SkS also uses as its default. Under
			// it, tN and the numeric-in-string-column rule take the type from the column's format
			// rather than the cell's.
			this.useColumnFormat = settings.R == -1;
			Configure();
		}
		/// <summary>
		/// Stream settings load from settings.h and then call mK with an empty string; path
		/// settings pass settings.x to mK.
		/// </summary>
		public void tL() {
			if (settings.r) {
				workbook.mF((System.IO.Stream) settings.h);
				workbook.mK("");
			} else {
				workbook.mK(settings.x);
			}
		}
		/// <summary>
		/// The stream is closed only after Dispose, and an exception from Close is ignored so that
		/// the cleanup call itself does not throw.
		/// </summary>
		public void ts() {
			workbook.U("ResetWorkbook");
			workbook.Dispose();
			if (settings.r) {
				System.IO.Stream stream = (System.IO.Stream) settings.h;
				try {
					stream.Close();
				}
				catch (Exception) {
				}
			}
		}
		/// <summary>
		/// Overwrite is allowed when either the argument or settings.f is true. The path settings.x
		/// is then passed to mm.
		/// </summary>
		public void BH(bool overwrite) {
			EnsureWritable();
			workbook.E(overwrite || settings.f);
			workbook.mm(settings.x);
		}
		public void By(string sheetName) {
			EnsureWritable();
			// For an existing file, the new sheet goes at index h(), the current sheet count, and
			// is selected before being named. For a new file, sheet 0 is selected and renamed
			// instead.
			if (pO.h(settings.x) == false) {
				int sheetIndex = workbook.h();
				workbook.Y(sheetIndex);
				workbook.T(sheetIndex);
			}
			else workbook.T(0);
			workbook.d(sheetName);
		}
		public void Ba(string sheetName) {
			EnsureWritable();
			Be(sheetName);
			workbook.R();
		}
		/// <summary>
		/// Building the list selects every sheet in turn, so the engine's current sheet afterwards
		/// is the last one. Sheets added after the first call are not reflected because the array
		/// is cached.
		/// </summary>
		public SZQ[] tW() {
			if (sheets == null) {
				int count = workbook.h();
				sheets = new SZQ[count];
				for (int index = 0;index < count;index++) {
					workbook.T(index);
					SZQ sheet = new SZQ();
					sheet.Y = workbook.K();
					sheet.X = workbook.d();
					sheet.e = workbook.A() == false;
					sheets[index] = sheet;
				}
			}
			return sheets;
		}
		/// <summary>
		/// The engine returns "name=range" entries separated by ';'. Entries without exactly one
		/// '=' or whose range contains #REF! are skipped, e.g. "A=S!$A$1;B=#REF!" keeps only A.
		/// Names are normalised through pO.Wg before being stored.
		/// </summary>
		public clp<string, string> tD() {
			if (namedRanges == null)
			{
				namedRanges = new clp<string, string>();
				string list = workbook.U("ListNamedRanges");
				if (!pO.YF(list))
				{
					string[] entries = pO.bE(list, ";");
					for (int index = 0;index < entries.Length;index++)
					{
						string[] parts = pO.bE(entries[index], "=");
						if (parts.Length == 2)
						{
							if (parts[1].Contains("#REF!"))
							{
								continue;
							}
							string key = pO.Wg(parts[0]);
							namedRanges.HJ(key, parts[1]);
						}
					}
				}
			}
			return namedRanges;
		}
		public string BN(string name) {
			string range = workbook.U("NamedRange=" + name);
			return range;
		}
		public string tI() {
			string dimension = workbook.U("RefDimension");
			return dimension;
		}
		public int tH() {
			int result = column;
			return result;
		}
		public int ty() {
			int result = row;
			return result;
		}
		/// <summary>
		/// Order matters. A calculation-error value becomes null when ignore-errors is on, and null
		/// becomes "" under read-as-empty. Then "" becomes null under read-as-null, and values
		/// listed in settings.j become "" or null depending on read-as-empty. Anything else is
		/// converted by SkM.R using the cell type, the 1904 date flag and the invariant culture.
		/// </summary>
		public string Bo(string name) {
			string value = workbook.j();
			if (settings.dpe && WJS.i(workbook.f(), value)) {
				value = null;
			}
			if (value == null) {
				if (settings.dpd) {
					value = "";
				}
			}
			else if (value.Equals("")) {
				if (settings.w) value = null;
			}
			else if (pO.Qs(settings.j, value)) {
				if (settings.dpd) {
					value = "";
				}
				else value = null;
			}
			else {
				bool isDate = pO.QN(workbook.U("numberFormatCategory"), "Date&Time");
				string columnType = SkM.G(workbook.A(column), isDate);
				string cellType = SkM.G(workbook.V(), isDate);
				// Under column-format detection, a numeric cell in a string-formatted column is
				// first reformatted with the culture in settings.d.
				if (useColumnFormat && pO.QN(cellType, "double") && pO.QN(columnType, "string")) {
					value = SkM.S(value, settings.d);
				}
				value = SkM.R(value, tN(), m(), System.Globalization.CultureInfo.InvariantCulture);
			}
			return value;
		}
		/// <summary>
		/// Same rules as Bo, but it reads through m() and treats whitespace-only text as empty. It
		/// does not apply the settings.j null-value list.
		/// </summary>
		public string ta() {
			string value = workbook.m();
			if (settings.dpe && WJS.i(workbook.f(), value)) {
				value = null;
			}
			if (value == null) {
				if (settings.dpd) {
					value = "";
				}
			}
			else if (value.Trim().Equals("")) {
				if (settings.w) value = null;
			}
			else {
				bool isDate = pO.QN(workbook.U("numberFormatCategory"), "Date&Time");
				string columnType = SkM.G(workbook.A(column), isDate);
				string cellType = SkM.G(workbook.V(), isDate);
				if (useColumnFormat && pO.QN(cellType, "double") && pO.QN(columnType, "string")) {
					value = SkM.S(value, settings.d);
				}
				value = SkM.R(value, tN(), m(), System.Globalization.CultureInfo.InvariantCulture);
			}
			return value;
		}
		public string tN() {
			string type = SkM.G(useColumnFormat ? workbook.A(column) : workbook.V(), pO.QN(workbook.U("numberFormatCategory"), "Date&Time"));
			return type;
		}
		/// <summary>
		/// Each cursor setter re-selects the single cell at (row, column), so the engine's
		/// selection follows whichever coordinate changed last.
		/// </summary>
		public void Br(int value) {
			row = value;
			workbook.G(row, column, 1, 1);
		}
		public void Bv(int value) {
			column = value;
			workbook.G(row, column, 1, 1);
		}
		public void Bu(string value) {
			EnsureWritable();
			workbook.x(value);
		}
		public void Bk(string value) {
			EnsureWritable();
			workbook.w(SkM.R(value));
		}
		public void BM(string value) {
			EnsureWritable();
			workbook.m(value);
		}
		public void BJ(string format) {
			EnsureWritable();
			workbook.Y(column, format);
		}
		public void te() {
			workbook.z();
		}
		public void eJ(int first, int count) {
			EnsureWritable();
			workbook.S(first, count);
		}
		public void eF(int first, int count) {
			EnsureWritable();
			workbook.G(first, count);
		}
		public void ec(int first, int count) {
			EnsureWritable();
			workbook.A(first, count); 
		}
		public void eB(int first, int count) {
            EnsureWritable();
            workbook.f(first, count);
        }
		/// <summary>
		/// The sheet is matched by name through the cached list and an unknown name throws.
		/// ReadNullAsEmpty is switched off before loading, leaving null handling to Bo and ta.
		/// </summary>
		public void Be(String sheetName)
		{
			SZQ[] sheetList = this.tW();
			int sheetIndex = -1;
			for (int index = 0;index < sheetList.Length;index++)
			{
				if (pO.QN(sheetName, sheetList[index].X))
				{
					sheetIndex = index;
					break;
				}
			}
			if (sheetIndex == -1)
			{
				throw Skh.Y("ExcelException", "Sheet is invalid: {0}", new object[] { sheetName });
			}
			workbook.T(sheetIndex);
			workbook.U("ReadNullAsEmpty=false");
			workbook.U("LoadSelectedSheet");
		}
		/// <summary>
		/// Any failure while reading the Use1904Dates flag counts as false.
		/// </summary>
		public bool m() {
			try {
				return pO.QH(workbook.U("Use1904Dates"), false);
			}
			catch (Exception) {
			}
			return false;
		}
		/// <summary>
		/// Formula errors and custom function calls are only logged, at level 3, when a log file is
		/// set. The position and the arguments are not written.
		/// </summary>
		public void et(int position, string message) {
			if (pO.YF(settings.P) == false) {
				An log = An.f(settings.P);
				log.G(3, "Formula Error: {0}", new string[1]{message});
			}
		}
		public void HW(string function, string parameter, string[] arguments) {
			if (pO.YF(settings.P) == false) {
				An log = An.f(settings.P);
				log.G(3, "Custom function: {0}, function parameter: {1}", new string[2]{function, parameter});
			}
		}
		/// <summary>
		/// Guard used by every write. Workbooks opened from a stream can be read but not modified.
		/// </summary>
		private void EnsureWritable() {
			if (settings.r) {
				throw Skh.Y("ExcelException", "The stream data could not be modified", new object[0]);
			}
		}
		private void Configure() {
			workbook.K((Skl) this);
			// DeleteOnSave is the inverse of settings.G, which SkS.b fills from CloseFile with a
			// fallback of true.
			workbook.U("DeleteOnSave=" + (settings.G == false));
			SetLoadAllSheets(settings.k);
			SetIgnoreCalculationErrors(settings.dpe);
		}
		private void SetLoadAllSheets(bool loadAll) {
			if (loadAll) {
				workbook.U("LoadAllSheet=true");
			}
			else {
				workbook.U("LoadAllSheet=false");
			}
		}
		private void SetIgnoreCalculationErrors(bool ignore) {
			if (ignore) {
				workbook.U("IgnoreCalculationErrors=true");
			}
			else {
				workbook.U("IgnoreCalculationErrors=false");
			}
		}
	}
}
