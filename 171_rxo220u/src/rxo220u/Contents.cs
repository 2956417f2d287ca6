/*
 * Reads the parts of an XLSX package (shared strings, workbook and sheet relationships, styles,
 * worksheets and table definitions) by streaming each entry as bytes and turning them into tag
 * strings for a handler per part. WYp owns the SeO core and builds each handler together with a
 * fresh extractor: most get a WYW, whose single tB call passes the entry name to the core, while
 * worksheets get a WYA, which buffers the entry in a MemoryStream and hands it out in 4096-byte
 * chunks. WYB cuts each byte buffer after every '>' byte and returns any unfinished tail. The
 * extractor keeps that tail in H and prepends it to the next chunk, so a tag split across chunks
 * arrives whole. Handlers keep a small state value that open, close and attribute callbacks
 * update, and they fill lookups that later calls read: shared strings by position, relationship
 * targets by id, and format codes by style index. The entry must be set through ts before any tB
 * call.
 */
using System;

namespace rxo220u{
internal sealed class SZO : SZe, SZf {
	private WJQ parser;
	private ckS text;
	private ckS run;
	/// <summary>
	/// Tracks where the current text sits: 0 directly under si, 1 inside rPh, 2 inside r. Only text
	/// closed in mode 0 or 2 is kept, so rPh text never reaches the stored string.
	/// </summary>
	private int mode = 0;

	private cup strings = null;
	/// <summary>
	/// Name of the element opened most recently; sa and so append only while it is "t".
	/// </summary>
	private string element = null;

	public SZO(WYS extractor, object context):base(extractor, context) {
		dpm.ts("xl/sharedStrings.xml");
		parser = new WJQ(this, context);
		parser.Y(2);
		strings = new cup();
		text = new ckS();
		run = new ckS();
	}

	public override void BX(string line) {
		parser.j(line);
	}

	/// <summary>
	/// Appends character data to run only while the latest opened element is t.
	/// </summary>
	public override void sa(string value) {
		if (element != null && element.Equals("t")) {
			run.Mg(value);
		}
	}

	/// <summary>
	/// Every open records the name. si resets mode to 0 for a new entry, rPh and r switch mode, and
	/// t works on run before its text arrives.
	/// </summary>
	public override void oL(string name, bool flag) {
		element = name;
		if (name.Equals("si")) {
			text.U(0);
			this.mode = 0;
		}
		else if (name.Equals("rPh")) {
			this.mode = 1;
		}
		else if (name.Equals("r")) {
			this.mode = 2;
		}
		else if (name.Equals("t")) {
			run.U(0);
		}
		dpp = true;
	}

	/// <summary>
	/// Closing si stores the collected text, so each position in strings equals the order of si
	/// elements, which G uses as its index. Closing t moves run into text only in mode 0 or 2.
	/// Example:
	/// &lt;si&gt;&lt;r&gt;&lt;t&gt;ab&lt;/t&gt;&lt;/r&gt;&lt;rPh&gt;&lt;t&gt;x&lt;/t&gt;&lt;/rPh&gt;&lt;/si&gt;
	/// stores a string built from "ab" alone, because the rPh t closes in mode 1.
	/// </summary>
	public override void os(string name, bool flag) {
		if (name.Equals("si")) {
			strings.Add(text.ToString());
			this.mode = 0;
		}
		else if (name.Equals("r") || name.Equals("rPh")) {
			this.mode = 0;
		}
		else if (name.Equals("t") && (this.mode == 0 || this.mode == 2)) {
			text.Mg(pO.YT(run.ToString()));
		}
	}

	public override void tF() {
		base.tF();
		parser.R();
	}

	public void BZ(string attribute) {
	}

	/// <summary>
	/// Index is the zero-based order of si elements, as filled in os.
	/// </summary>
	public string G(int index) {
		string result = (string) strings.C(index);
		return result;
	}

	/// <summary>
	/// Same rule as sa (only inside t), but when parser.U() returns true the value first goes
	/// through pO.fM with the CRLF and LF strings.
	/// </summary>
	public void so(string value) {
		if (element != null && element.Equals("t")) {
			if (parser.U()) {
				value = pO.fM(value, "\r\n", "\n");
			}
			run.Mg(value);
		}
	}

	public void f(bool enabled) {
		parser.d(enabled);
	}
}
}

namespace rxo220u{

/// <summary>
/// Maps relationship ids to targets from a rels entry. The parameterless constructor reads the
/// workbook rels, and the other reads any rels entry it is given.
/// </summary>
internal sealed class SZG : SZe {
	private cut relationships;

	public SZG(WYS extractor, object context):base(extractor, context) {
		dpm.ts("xl/_rels/workbook.xml.rels");
		this.relationships = new cut();
	}

	public SZG(WYS extractor, object context, string entry):base(extractor, context) {
		dpm.ts(entry);
		this.relationships = new cut();
	}

	/// <summary>
	/// Ids are stored upper-cased, and d upper-cases its argument, so lookups ignore case.
	/// </summary>
	public override void oL(string name, bool flag) {
		if (name.Equals("Relationship")) {
			this.relationships.E(dpn.AQ("Id").ToUpper(), dpn.AQ("Target"));
		}
	}

	/// <summary>
	/// Returns null for an unknown id. A relative target gets "xl/" in front, so
	/// "worksheets/sheet1.xml" becomes "xl/worksheets/sheet1.xml". A target starting with "/" goes
	/// through cuZ.l with 1 instead.
	/// </summary>
	public string d(string id) {
		if (this.relationships.ContainsKey(id.ToUpper())) {
			string path = (string) this.relationships.U(id.ToUpper());
			if (path.StartsWith("/")) {
				return cuZ.l(path, 1);
			}
			else {
				return "xl/" + path;
			}
		}
		else {
			return null;
		}
	}

	/// <summary>
	/// Builds a new list from the items of relationships.h(); the "" + form turns a null item into
	/// an empty string.
	/// </summary>
	public JQl<string> E() {
		JQl<string> targets = new JQl<string>();
		foreach (object target in this.relationships.h()) {
			targets.Add("" + target);
		}
		return targets;
	}
}
}

namespace rxo220u{

/// <summary>
/// Collects number formats and cell formats from the styles entry. section is 1 inside numFmts, 2
/// inside cellXfs and 0 elsewhere. Because of this, xf elements outside cellXfs are ignored.
/// </summary>
internal sealed class SZu : SZe {
	private cut numberFormats;
	private cup cellFormats;
	private int section = 0;

	public SZu(WYS extractor, object context):base(extractor, context) {
		dpm.ts("xl/styles.xml");
		numberFormats = new cut();
		cellFormats = new cup();
	}

	public override void oL(string name, bool flag) {
		if (name.Equals("cellXfs")) {
			section = 2;
		}
		else if (name.Equals("numFmts")) {
			section = 1;
		}
		else if (section == 1 && name.Equals("numFmt")) {
			// Custom format codes are keyed by their numFmtId string.
			numberFormats.E(dpn.AQ("numFmtId"), pO.YS(dpn.AQ("formatCode")));
		}
		else if (section == 2 && name.Equals("xf")) {
			// Each xf in cellXfs is appended in document order, so its position is the style index
			// that cells refer to.
			cellFormats.K(dpn.AQ("numFmtId"));
		}
	}

	public override void os(string name, bool flag) {
		if (name.Equals("cellXfs")) {
			section = 0;
		}
		else if (name.Equals("numFmts")) {
			section = 0;
		}
	}

	/// <summary>
	/// Resolves a style index to a format code, checking the custom numFmt map before WYY's
	/// built-in table. Example: if the xf at index 3 has numFmtId "14" and no custom entry uses 14,
	/// the result is "m/d/yyyy". An id found in neither map gives null, and so does one that pO.YF
	/// accepts.
	/// </summary>
	public string f(int index) {
		string format = (string) this.cellFormats.C(index);
		if (pO.YF(format)) {
			return null;
		}
		else {
            if (numberFormats.ContainsKey(format)) {
                return (string) numberFormats.U(format);
            } else {
                return WYY.h(format);
            }
		}
	}

	/// <summary>
	/// Returns 16 when pO.YF accepts the id. Otherwise WYY.R maps it, which gives -99 for ids
	/// outside its table (custom ids included) and throws if the id is not an integer.
	/// </summary>
	public int S(int index) {
		string formatId = (string) this.cellFormats.C(index);
		if (pO.YF(formatId)) {
			return 16;
		}
		else {
			return WYY.R(formatId);
		}
	}
}
}

namespace rxo220u{

/// <summary>
/// XLSXのWorksheetを解析するクラス
/// </summary>
internal sealed class SZZ : SZe, SZk, SZI, SZf {
	/// <summary>
	/// Receives each row and cell through tW, sa and tD, column styles through oH, and the sheet
	/// range through WJ.
	/// </summary>
	private WYl layout;
	private WJQ parser;
	private WJM attributeHelper;
	private CellValue cell = new CellValue();
	private ColumnRange columnRange = new ColumnRange();
	private bool firstInRow = true;
	/// <summary>
	/// -1 before any known element, 0 dimension, 1 cols, 2 row, 3 cell, 4 inside t or v (text is
	/// captured), 5 inside f (formula text is not captured).
	/// </summary>
	private int state = -1;
	/// <summary>
	/// Column and row of the previous cell and row, used to place cells that carry no r attribute.
	/// </summary>
	private int lastColumn = 0;
	private int lastRow = 0;
	/// <summary>
	/// Scratch buffer for attribute values read through parser.O; reads are capped at its 256
	/// characters.
	/// </summary>
	private char[] chars = new char[256];
	/// <summary>
	/// Namespace prefix cut from element names before matching; set through G.
	/// </summary>
	private string prefix = null;

	public SZZ(WYS extractor, object context, WYl target):base(extractor, context) {
		this.layout = target;
		parser = new WJQ(this, context);
		parser.Y(1);
		attributeHelper = new WJM();
	}

	public void G(string value) {
		prefix = value;
	}

	/// <summary>
	/// Runs one read step on the extractor. With the WYA that WYp.E supplies, this is one chunk of
	/// up to 4096 bytes.
	/// </summary>
	public bool i() {
		bool result = dpm.tB();
		return result;
	}

	public override void BX(string line) {
		parser.j(line);
	}

	public void HD(char[] buffer, int offset, int length) {
		parser.K(buffer, offset, length);
	}

	/// <summary>
	/// Only state 4 (inside t or v) collects text, so formula text and whitespace between elements
	/// are dropped.
	/// </summary>
	public override void sa(string value) {
		if (state == 4) {
			cell.Append(value);
		}
	}

	/// <summary>
	/// Element opens are told apart by name length first, so most single-letter names need no
	/// string compare. When a prefix is set its length is cut off, so with prefix "x:" the name
	/// "x:c" is treated as "c".
	/// </summary>
	public override void I(string ns, string name, string qualifiedName, bool flag) {
		if (prefix != null) {
			name = cuZ.l(name, prefix.Length);
		}

		int length = name.Length;
		switch (length) {
			case 1:
				switch (name[0]) {
					case  't' :
					case  'v' :
						this.state = 4;
						break;
					case  'c' :
						this.state = 3;
						break;
					case  'f' :
						this.state = 5;
						break;
				}
				break;
			case 3:
				if (name.Equals("row")) {
					this.state = 2;
				} else if (state == 1 && name.Equals("col")) {
					// Resets the range on each col so values from the previous col do not carry
					// over. BZ then fills min, max and style.
					columnRange.Min = -1;
					columnRange.Max = -1;
					columnRange.Style = null;
				}
				break;
			case 4:
				if (name.Equals("cols")) {
					this.state = 1;
				}
				break;
			default:
				if (name.Equals("dimension")) {
					this.state = 0;
				}
				break;
		}
	}

	/// <summary>
	/// Closing c sends the finished cell to layout; closing row, col and f finish those elements.
	/// Names are matched after the same prefix cut as in I.
	/// </summary>
	public override void D(string ns, string name, string qualifiedName, bool flag) {
		if (prefix != null) {
			name = cuZ.l(name, prefix.Length);
		}
		if ((state == 4 || state == 3) && name.Equals("c")) {
			// No r attribute set a column: Column is 0 for the very first cell and -1 after any
			// cell has been sent.
			if (cell.Column == -1 || cell.Column == 0) {
				if (firstInRow) {
					// An unset row, or one equal to the previous row, becomes the next row.
					// Example: after row 5 closes, a row without r gives cell.Row 6.
					if ((cell.Row == 0 || cell.Row == lastRow)) {
						cell.Row = lastRow + 1;
					}
					layout.tW(cell.Row);
					cell.Column = 1;
					firstInRow = false;
				} else {
					cell.Column = lastColumn + 1;
				}
			}
			// Row is not reset after a cell, so later cells in the same row keep it until the next
			// row's r attribute or inference changes it.
			layout.sa(cell.Row, cell.Column, cell.GetText(), cell.Style, cell.Type);
			lastColumn = cell.Column;
			cell.Clear();
			cell.Column = -1;
			cell.Style = null;
			cell.Type = null;
			// Returns to row state so the next c or the row close is recognized.
			state = 2;
		} else if (state == 2 && name.Equals("row")) {
			layout.tD(cell.Row);
			lastRow = cell.Row;
			firstInRow = true;
		} else if (state == 1 && name.Equals("col")) {
			// Applies the column style to every column from Min to Max inclusive. Example: min 2,
			// max 4 calls oH for 2, 3 and 4.
			for (int i = columnRange.Min; i <= columnRange.Max; i++) {
				layout.oH(i, columnRange.Style);
			}
		} else if ((state == 5) && name.Equals("f")) {
			// Back to cell state so a following v can collect the value.
			state = 3;
		}
	}

	public override void tF() {
		base.tF();
		parser.R();
	}

	/// <summary>
	/// WJQ.j()で使用するコールバック関数
	/// </summary>
	/// <param name="attribute">WJQ.j()で解析されたString</param>
	public void BZ(string attribute) {
		// Which attributes matter depends on state: cell attributes t, s and r; col attributes
		// min, max and style; the row attribute r; and the dimension attribute ref.
		int current = state;
		switch (current) {
			case 3:
				if (attribute.Length == 1) {
					char kind = attribute[0];
					switch (kind) {
						case  't' :
							cell.Type = parser.h(attributeHelper);
							break;
						case  's' :
							cell.Style = parser.h(attributeHelper);
							break;
						case  'r' :
							// The reference text (such as "C7") is read into chars and turned into
							// a column index by WJS.Y.
							int count = parser.O(chars, 0, chars.Length);
							int columnIndex = WJS.Y(chars, 0, count);
							cell.Column = columnIndex;
							break;
					}
				}
				break;
			case 1:
				if (pO.Qu("min", attribute)) {
					// int.Parse throws if min or max is not a plain integer.
					columnRange.Min = int.Parse(parser.z());
				} else if (pO.Qu("max", attribute)) {
					columnRange.Max = int.Parse(parser.z());
				} else if (pO.Qu("style", attribute)) {
					columnRange.Style = parser.z();
				}
				break;
			case 2:
				if (IsAttribute(attribute, 'r')) {
					// Announces the row to layout as soon as its number is known, before any of
					// its cells.
					int row = ReadNumber();
					cell.Row = row;
					layout.tW(row);
				}
				break;
			case 0:
				if (pO.Qu("ref", attribute)) {
					// WJS.n must return at least four values, which are passed on in order to
					// layout.WJ.
					int[] range = WJS.n(parser.z());
					layout.WJ(range[0], range[1], range[2], range[3]);
				}
				break;
		}
	}

	public void so(string value) {
		if (state == 4) {
			if (parser.U()) {
				value = pO.fM(value, "\r\n", "\n");
			}
			cell.Append(value);
		}
	}

	public void S(bool enabled) {
		parser.d(enabled);
	}

	private bool IsAttribute(string name, char expected) {
		bool result = name.Length == 1 && name[0] == expected;
		return result;
	}

	/// <summary>
	/// Builds a decimal value from the characters read, such as "123" → 1 → 12 → 123. It expects
	/// digits only: every character adds its offset from '0', and no overflow check is made.
	/// </summary>
	private int ReadNumber() {
		int count = parser.O(chars, 0, chars.Length);
		int value = 0;
		int index = 0;
		while (index < count) {
			int digit = chars[index] - '0';
			value = value * 10 + digit;
			index++;
		}

		int result = value;
		return result;
	}

	/// <summary>
	/// Holds one cell while it is parsed. The first text fragment stays in Pending, and Builder is
	/// created only when a second one arrives, so a single-fragment value costs no builder.
	/// </summary>
	private sealed class CellValue {
		public int Row;
		public int Column;
		public string Type;
		public string Style;

		public ckS Builder;
		public string Pending;

		public CellValue() {
		}

		/// <summary>
		/// Folds Pending into Builder if both exist, and returns null instead of an empty string.
		/// </summary>
		public string GetText() {
			if (Builder != null) {
				if (Pending != null) {
					Builder.Mg(Pending);
					Pending = null;
				}
				string text = (Builder.Y() == 0) ? null : Builder.ToString();
				return text;
			}
			else {
				return ((Pending == null || Pending.Length == 0)) ? null : Pending;
			}
		}

		/// <summary>
		/// Example: "ab" then "cd" creates a builder sized 4 holding "abcd" and clears Pending. A
		/// third fragment goes straight into Builder.
		/// </summary>
		public void Append(string value) {
			if (Builder != null) {
				Builder.Mg(value);
			}
			else if (Pending == null) {
				Pending = value;
			}
			else {
				Builder = new ckS(Pending.Length + value.Length);
				Builder.Mg(Pending).Mg(value);
				Pending = null;
			}
		}

		/// <summary>
		/// Drops only the text; D resets Column, Style and Type itself and keeps Row.
		/// </summary>
		public void Clear() {
			Builder = null;
			Pending = null;
		}
	}

	/// <summary>
	/// 列の範囲とスタイルの情報を保存するクラス
	/// </summary>
	private sealed class ColumnRange {
		public int Min;
		public int Max;
		public string Style;

		public ColumnRange() {
		}
	}
}
}

namespace rxo220u{

internal sealed class WYY {
	/// <summary>
	/// L maps built-in numFmtId strings to format codes, and s maps format codes to category names.
	/// Both are filled once by the static constructor.
	/// </summary>
	public static clp<string, string> L = new clp<string, string>();
	public static clp<string, string> s = new clp<string, string>();

	static WYY() {
		LoadBuiltInFormats();
		LoadFormatCategories();
	}

	private static void LoadBuiltInFormats() {
		L.Clear();
		L.HJ("0", "");
		L.HJ("1", "0");
		L.HJ("2", "0.00");
		L.HJ("3", "#,##0");
		L.HJ("4", "#,##0.00");
		L.HJ("9", "0%");
		L.HJ("10", "0.00%");
		L.HJ("11", "0.00E+00");
		L.HJ("12", "# ?/?");
		L.HJ("13", "# ??/??");
		L.HJ("14", "m/d/yyyy");
		L.HJ("15", "d-mmm-yy");
		L.HJ("16", "d-mmm");
		L.HJ("17", "mmm-yy");
		L.HJ("18", "h:mm AM/PM");
		L.HJ("19", "h:mm:ss AM/PM");
		L.HJ("20", "h:mm");
		L.HJ("21", "h:mm:ss");
		L.HJ("22", "m/d/yyyy h:mm");
		L.HJ("31", "yyyy/m/d");
		L.HJ("37", "#,##0_);(#,##0)");
		L.HJ("38", "#,##0_);[Red](#,##0)");
		L.HJ("39", "#,##0.00_);(#,##0.00)");
		L.HJ("40", "#,##0.00_);[Red](#,##0.00)");
		L.HJ("45", "mm:ss");
		L.HJ("46", "[h]:mm:ss");
		L.HJ("47", "mm:ss.0");
		L.HJ("48", "##0.0E+0");
		L.HJ("49", "@");
	}

	private static void LoadFormatCategories() {
		s.Clear();
		s.HJ("", "General");
		s.HJ("0", "General");
		s.HJ("0.00%", "Percentage");
		s.HJ("0.00E+00", "Scientific");
		s.HJ("# ?/?", "Fraction");
		s.HJ("# ??/??", "Fraction");
		s.HJ("m/d/yyyy", "Date&Time");
		s.HJ("d-mmm-yy", "Date&Time");
		s.HJ("d-mmm", "Date&Time");
		s.HJ("yyyy/m/d", "Date&Time");
		s.HJ("0.00;[Red]0.00", "Number");
		s.HJ("0.00_);\\(0.00\\)", "Number");
		s.HJ("0.00_);[Red]\\(0.00\\)", "Number");
		s.HJ("#,##0.00;[Red]#,##0.00", "Number");
		s.HJ("&quot;$&quot;#,##0.00", "Currency");
		s.HJ("&quot;$&quot;#,##0.00;[Red]&quot;$&quot;#,##0.00", "Currency");
		s.HJ("mmm-yy", "Date&Time");
		s.HJ("[$-F800]dddd\\,\\ mmmm\\ dd\\,\\ yyyy", "Date&Time");
		s.HJ("m/d;@", "Date&Time");
		s.HJ("m/d/yy;@", "Date&Time");
		s.HJ("mm/dd/yy;@", "Date&Time");
		s.HJ("[$-409]d\\-mmm;@", "Date&Time");
		s.HJ("[$-409]d\\-mmm\\-yy;@", "Date&Time");
		s.HJ("[$-409]mmm\\-yy;@", "Date&Time");
		s.HJ("[$-409]mmmm\\-yy;@", "Date&Time");
		s.HJ("[$-409]mmmm\\ d\\,\\ yyyy;@", "Date&Time");
		s.HJ("[$-409]m/d/yy\\ h:mm\\ AM/PM;@", "Date&Time");
		s.HJ("h:mm AM/PM", "Date&Time");
		s.HJ("h:mm:ss AM/PM", "Date&Time");
		s.HJ("h:mm", "Date&Time");
		s.HJ("m/d/yy\\ h:mm;@", "Date&Time");
		s.HJ("[$-409]mmmmm;@", "Date&Time");
		s.HJ("[$-409]mmmmm\\-yy;@", "Date&Time");
		s.HJ("[$-409]d\\-mmm\\-yy;@", "Date&Time");
		s.HJ("m/d/yyyy;@", "Date&Time");
		s.HJ("yyyy/m/d;@", "Date&Time");
		s.HJ("[$-409]d\\-mmm\\-yyyy;@", "Date&Time");
		s.HJ("[$-F400]h:mm:ss\\ AM/PM", "Date&Time");
		s.HJ("h:mm;@", "Date&Time");
		s.HJ("[$-409]h:mm\\ AM/PM;@", "Date&Time");
		s.HJ("h:mm:ss;@", "Date&Time");
		s.HJ("[$-409]h:mm:ss\\ AM/PM;@", "Date&Time");
		s.HJ("mm:ss.0;@", "Date&Time");
		s.HJ("[h]:mm:ss;@", "Date&Time");
		s.HJ("[$-40C]d\\-mmm;@", "Date&Time");
		s.HJ("#\\ ???/???", "Fraction");
		s.HJ("#\\ ?/2", "Fraction");
		s.HJ("#\\ ?/4", "Fraction");
		s.HJ("#\\ ?/8", "Fraction");
		s.HJ("#\\ ??/16", "Fraction");
		s.HJ("#\\ ?/10", "Fraction");
		s.HJ("#\\ ??/100", "Fraction");
		s.HJ("00000", "Special");
		s.HJ("0.00", "Number");
		s.HJ("00000\\-0000", "Special");
		s.HJ("[&lt;=9999999]###\\-####;\\(###\\)\\ ###\\-####", "Special");
		s.HJ("000\\-00\\-0000", "Special");
		s.HJ("h:mm:ss", "Date&Time");
		s.HJ("m/d/yyyy h:mm", "Date&Time");
		s.HJ("#,##0", "Number");
		s.HJ("#,##0_);(#,##0)", "Number");
		s.HJ("#,##0_);[Red](#,##0)", "Number");
		s.HJ("#,##0.00_);(#,##0.00)", "Number");
		s.HJ("#,##0.00", "Number");
		s.HJ("#,##0.00_);[Red](#,##0.00)", "Number");
		s.HJ("_(* #,##0_);_(* \\(#,##0\\);_(* &quot;-&quot;_);_(@_)", "Number");
		s.HJ("_(&quot;$&quot;* #,##0_);_(&quot;$&quot;* \\(#,##0\\);_(&quot;$&quot;* &quot;-&quot;_);_(@_)", "Currency");
		s.HJ("_(* #,##0.00_);_(* \\(#,##0.00\\);_(* &quot;-&quot;??_);_(@_)", "Number");
		s.HJ("_(&quot;$&quot;* #,##0.00_);_(&quot;$&quot;* \\(#,##0.00\\);_(&quot;$&quot;* &quot;-&quot;??_);_(@_)", "Currency");
		s.HJ("mm:ss", "Date&Time");
		s.HJ("[h]:mm:ss", "Date&Time");
		s.HJ("mm:ss.0", "Date&Time");
		s.HJ("##0.0E+0", "Scientific");
		s.HJ("@", "Text");
		s.HJ("&quot;$&quot;#,##0_);\\(&quot;$&quot;#,##0\\)", "Currency");
		s.HJ("&quot;$&quot;#,##0_);[Red]\\(&quot;$&quot;#,##0\\)", "Currency");
		s.HJ("&quot;$&quot;#,##0.00_);\\(&quot;$&quot;#,##0.00\\)", "Currency");
		s.HJ("&quot;$&quot;#,##0.00_);[Red]\\(&quot;$&quot;#,##0.00\\)", "Currency");
		s.HJ("&quot;¥&quot;#,##0.00", "Currency");
		s.HJ("0%", "Percentage");
		s.HJ("[$-409]dd\\-mmm\\-yy;@", "Date&Time");
		s.HJ("0.0000", "Number");
		s.HJ("0.0", "Number");
		s.HJ("0.000", "Number");
		s.HJ("0.00000", "Number");
		s.HJ("0.000000", "Number");
		s.HJ("0.0000000", "Number");
		s.HJ("0.00000000", "Number");
		s.HJ("&quot;$&quot;#,##0.00;\\-&quot;$&quot;#,##0.00", "Currency");
		s.HJ("\\$#,##0_);\\(\\$#,##0\\)", "Currency");
		s.HJ("\\$#,##0_);[Red]\\(\\$#,##0\\)", "Currency");
		s.HJ("\\$#,##0.00_);[Red]\\(\\$#,##0.00\\)", "Currency");
		s.HJ("#,##0_-\\ &quot;\\&quot;;#,##0\\-\\ &quot;\\&quot;", "Currency");
		s.HJ("#,##0_-\\ &quot;\\&quot;;[Red]#,##0\\-\\ &quot;\\&quot;", "Currency");
		s.HJ("#,##0.00_-\\ &quot;\\&quot;;#,##0.00\\-\\ &quot;\\&quot;", "Currency");
		s.HJ("#,##0.00_-\\ &quot;\\&quot;;[Red]#,##0.00\\-\\ &quot;\\&quot;", "Currency");
		s.HJ("###.#", "Number");
	}

	/// <summary>
	/// Returns null for ids missing from L, such as "5" or any custom id.
	/// </summary>
	public static string h(string id) {
		if (L.ContainsKey(id)) {
			return L.m(id);
		}
		else {
			return null;
		}
	}

	/// <summary>
	/// Maps a numeric format id to an int code. For example "14" gives 5, "22" gives 6, "49" gives
	/// 16, and 0 or any unlisted id gives -99. int.Parse throws on a non-numeric id.
	/// </summary>
	public static int R(string id) {
		int formatId = int.Parse(id);

		int result;
		switch (formatId) {
		case 0:
			result = -99;
			break;
		case 49:
			result = 16;
			break;
		case 1:
		case 3:
		case 37:
		case 38:
			result = 11;
			break;
		case 2:
		case 4:
		case 9:
		case 10:
		case 11:
		case 12:
		case 13:
		case 39:
		case 40:
		case 48:
			result = 8;
			break;
		case 14:
		case 15:
		case 16:
		case 17:
		case 31:
			result = 5;
			break;
		case 18:
		case 19:
		case 20:
		case 21:
		case 45:
		case 46:
		case 47:
			result = 17;
			break;
		case 22:
			result = 6;
			break;
		default:
			result = -99;
			break;
		}

		return result;
	}
}
}

namespace rxo220u{

/// <summary>
/// Builds a map from table displayName to a reference made of the sheet name passed through WJS.Y,
/// "!" and the table's ref.
/// </summary>
internal sealed class WYJ : SZe {
	private clp<string, string> tables;
	private JQl<string> entries;
	private string sheetName;

	public WYJ(WYS extractor, object context, string sheet, JQl<string> tableEntries):base(extractor, context) {
		entries = tableEntries;
		sheetName = sheet;
		tables = new clp<string, string>();
	}

	public clp<string, string> C() {
		clp<string, string> result = tables;
		return result;
	}

	/// <summary>
	/// For each table entry in turn, sets it as the current entry and runs a single tB read. Each
	/// entry's table element must therefore be delivered within that one call.
	/// </summary>
	public override void tJ() {
		cue<string> iterator = entries.U();
		try {
			while (iterator.MoveNext()) {
				string entry = iterator.Current;
				dpm.ts(entry);
				dpm.tB();
			}
		}
		finally {
		    // Disposes the iterator even when reading an entry throws.
		    if (iterator != null) iterator.Dispose();
		}
	}

	public override void oL(string name, bool flag) {
		if (name.Equals("table")) {
			tables.HJ(dpn.AQ("displayName"), WJS.Y(sheetName) + "!" + dpn.AQ("ref"));
		}
	}
}
}

namespace rxo220u{

/// <summary>
/// ストリームから入力情報を抽出するためのクラス。
/// </summary>
internal abstract class WYS : WYc {
    /// <summary>
    /// dpy is the shared core, dpz the entry being read, dqa the handler that receives tags, and H
    /// the unfinished bytes left over from the previous chunk.
    /// </summary>
    public SeO dpy;
    protected string dpz;
    protected SZI dqa;
    protected byte[] H;

    protected WYS(SeO core) {
        dpy = core;
        // Both options are set on the core for every extractor built on it.
        dpy.R("WriteToProgressEvent=true");
        dpy.R("WriteToFile=false");
    }

    /// <summary>
    /// Registers this extractor with the core and records the entry name that tB implementations
    /// pass to the core.
    /// </summary>
    public virtual void ts(string entry) {
        dpy.T(this);
        dpz = entry;
    }

    public void w(SZI handler) {
        dqa = handler;
    }

    public void oI(int index, string[] values) {
    }

    /// <summary>
    /// Prepends any saved tail and passes each complete tag to dqa, stopping at the first empty
    /// piece. It then saves the new tail. Example: a chunk ending in "&lt;row r=" keeps those bytes
    /// in H, and the next chunk starting "\"1\"&gt;" completes "&lt;row r=\"1\"&gt;". Nothing
    /// happens without a handler or data.
    /// </summary>
    public virtual void WM(byte[] data, string entry, long id, int offset) {
        if ((data != null) && (dqa != null)) {
            byte[] buffer;
            if (H != null) {
                buffer = new byte[data.Length + H.Length];
                cuW.n(H, 0, buffer, 0, H.Length);
                cuW.n(data, 0, buffer, H.Length, data.Length);
                H = null;
            } else {
                buffer = data;
            }

            WYB splitter = new WYB(buffer);
            while (splitter.j()) {
                string tag = splitter.h();
                if ((tag != null) && (tag.Length > 0)) {
                    dqa.BX(tag);
                } else {
                    break;
                }
            }

            H = splitter.A();
        }
    }

    public void oD(string[] values, bool[] flags) {
    }

    public void sy(string value, int first, int second, string text, bool[] flags) {
    }

    public void oW(int index, bool[] flags) {
    }

    public virtual void tL(int position) {
    }

    public abstract void tc();

    /// <summary>
    /// データを次の位置まで解析する。
    /// </summary>
    public abstract bool tB();
}

internal sealed class WYW : WYS {

	public WYW(SeO core):base(core) {
	}

	/// <summary>
	/// One call hands the entry to the core and returns false, so callers do not loop.
	/// </summary>
	public override bool tB() {
		dpy.cX(dpz);
		bool result = false;
		return result;
	}

	public override void tc() {
	}
}

internal sealed class WYA : WYS {
	private System.IO.MemoryStream stream;

	public WYA(SeO core):base(core) {
	}

	/// <summary>
	/// Finds the entry by name among the core's entries and starts buffering it into a new
	/// MemoryStream. It throws when no entry matches or when its size is above int.MaxValue,
	/// because reads below cast stream lengths to int.
	/// </summary>
	public override void ts(string entry) {
		base.ts(entry);
		int count = dpy.BQ();
		bool found = false;
		for (int i = 0; i < count; i++) {
			string name = dpy.O(i);
			if (pO.QN(entry, name)) {
				dpy.d(i, dpy.q(i));

				if (dpy.S(i) > int.MaxValue) {
					throw new System.Exception("The CXLSXStreamExtractor does not support the size is over than Int.MAX");
				}
				this.stream = new System.IO.MemoryStream();
				dpy.cX(entry);
				found = true;
				break;
			}
		}

		if (!found) {
			throw new System.Exception("The entry does not found. Entry:" + entry);
		}
	}

	public override bool tB() {
		bool result = ReadNext();
		return result;
	}

	/// <summary>
	/// データを次の位置まで解析する。
	/// </summary>
	/// <returns>解析に成功した場合は true 、正常に解析できなった場合は false 。</returns>
	private bool ReadNext() {
		// Reads at most 4096 bytes, the smaller of the chunk size and what remains, and prepends
		// any saved tail.
		byte[] data = null;
		byte[] chunk = new byte[4096];
		int read = -1;
		if ((stream != null) && (stream.Length - stream.Position > 0)) {
			read = (int) (((stream.Length - stream.Position) < (chunk.Length)) ? (stream.Length - stream.Position) : (chunk.Length));
			stream.Read(chunk, 0, read);
			if (H != null) {
				data = new byte[read + H.Length];
				cuW.n(H, 0, data, 0, H.Length);
				cuW.n(chunk, 0, data, H.Length, read);
				H = null;
			} else {
				data = new byte[read];
				cuW.n(chunk, 0, data, 0, read);
			}
		}

		// Returns true after every chunk it processes. Once the stream is exhausted it closes the
		// stream and returns false, which ends a read loop.
		if ((data != null) && (data.Length > 0)) {
			WYB splitter = new WYB(data);
			while (splitter.j()) {
				dqa.BX(splitter.h());
			}

			H = splitter.A();
			return !(read == -1);
		} else {
			CloseStream();
			return false;
		}
	}

	public override void tc() {
		if (!ReferenceEquals(dpy, null)) {
			CloseStream();
		}
	}

	/// <summary>
	/// データを抽出するメソッドです。
	/// </summary>
	public int d(byte[] buffer, int offset, int count) {
		// Copies at most count bytes from the current position and returns the number copied, or
		// -1 when nothing remains.
		int result;
		if ((stream != null) && (stream.Length - stream.Position > 0)) {
			count = (int) ((stream.Length - stream.Position < count) ? (stream.Length - stream.Position) : count);
			stream.Read(buffer, offset, count);
		} else {
			count = -1;
		}

		result = count;
		return result;
	}

	/// <summary>
	/// Data that arrives for the entry is appended to the buffer; nothing is stored before ts
	/// creates the stream.
	/// </summary>
	public override void WM(byte[] data, string entry, long id, int offset) {
		if ((stream == null) || (data == null)) {
			return;
		} else {
			stream.Write(data, 0, data.Length);
		}
	}

	/// <summary>
	/// Rewinds the buffer to its start, so reading starts from the first byte.
	/// </summary>
	public override void tL(int position) {
		if (stream == null) {
			return;
		} else {
			stream.Seek(0, System.IO.SeekOrigin.Begin);
		}
	}

	/// <summary>
	/// Closing twice is harmless because the field is nulled after the first close; a failure is
	/// rethrown wrapped with the original as inner exception.
	/// </summary>
	private void CloseStream() {
		try {
			if (stream != null) {
				stream.Close();
				stream = null;
			}
		} catch (System.Exception error) {
			throw new System.Exception("Closing CXLSXStreamExtractor is failed.", error);
		}
	}
}

/// <summary>
/// XML形式の入力を解析し、タグの情報を抽出するためのクラス。
/// </summary>
internal sealed class WYB {
	private byte[] data;
	private int position = 0;
	private int start = 0;

	/// <summary>
	/// コンストラクタ。
	/// </summary>
	/// <param name="input">入力の byte 配列。</param>
	public WYB(byte[] input) {
		data = input;
	}

	/// <summary>
	/// Advances from the current position through the next '&gt;' (byte 62) and marks where the
	/// piece began. It returns true when a '&gt;' ends the piece, and false when the data runs out
	/// first or was already consumed. Example: "&lt;a&gt;&lt;b" gives "&lt;a&gt;" then false with
	/// "&lt;b" pending.
	/// </summary>
	public bool j() {
		int length = data.Length;
		if (this.position >= length) {
			return false;
		}

		byte current;
		this.start = this.position;
		current = 0;
		while (this.position < length) {
			current = data[this.position];
			this.position++;
			if (current == 62) {
				break;
			}
		}

		if (current == 62) {
			return true;
		} else {
			return false;
		}
	}

	/// <summary>
	/// バッファされたXML形式の要素を文字列で返す。
	/// </summary>
	public string h() {
		// Decodes the bytes from the marked start up to the current position as the last piece
		// found.
		return pO.fo(data, this.start, this.position - this.start);
    }

    /// <summary>
    /// バッファに格納されたデータの内，未処理のデータを取得します。
    /// </summary>
    /// <returns>バッファに格納された未処理のデータ。</returns>
    public byte[] A() {
        // Returns the bytes after the last '>' when the buffer does not end with '>', and null
        // when it does or the buffer is empty. It must be called after j has returned false.
        if ((data.Length > 0) && (data[data.Length - 1] != 62)) {
			byte[] rest = new byte[this.position - this.start];
			cuW.n(data, this.start, rest, 0, this.position - this.start);
			return rest;
		} else {
			return null;
		}
	}
}

/// <summary>
/// Owns the SeO core and creates each part handler with its own extractor over that core. The
/// callback methods below are empty.
/// </summary>
internal sealed class WYp : WYc {
	private SeO core;
	private object context;

	public WYp(object owner) {
		context = owner;
		core = new SeO(this, owner);
	}

	/// <summary>
	/// Points the core at a source and starts it; the handlers created afterwards read entries from
	/// it.
	/// </summary>
	public void R(string uri) {
		core.cQ(uri);
		core.BP();
		return;
	}

	/// <summary>
	/// Shuts down and disposes the core once; later calls do nothing because the field is nulled.
	/// </summary>
	public void Y() {
		if (core != null) {
			core.n();
			core.Dispose();
			core = null;
		}
		return;
	}

	public SZR j() {
		WYS extractor = new WYW(core);
		SZR parser = new SZR(extractor, context);
		return parser;
	}

	public WYJ n(string sheetName, JQl<string> entries) {
		WYS extractor = new WYW(core);
		WYJ parser = new WYJ(extractor, context, sheetName, entries);
		return parser;
	}

	/// <summary>
	/// The sheet id goes into the rels path, so "5" reads "xl/worksheets/_rels/sheet5.xml.rels".
	/// </summary>
	public SZG j(string sheetId) {
		WYS extractor = new WYW(core);
		SZG parser = new SZG(extractor, context, "xl/worksheets/_rels/sheet" + sheetId + ".xml.rels");
		return parser;
	}

	/// <summary>
	/// The only handler built on WYA. ts is called before the handler exists because WYA.ts locates
	/// and starts buffering the entry, and it throws if the entry is missing.
	/// </summary>
	public SZZ E(string entry, WYl layout) {
		WYS extractor = new WYA(core);
		extractor.ts(entry);
		SZZ parser = new SZZ(extractor, context, layout);
		return parser;
	}

	public SZO O() {
		WYS extractor = new WYW(core);
		SZO parser = new SZO(extractor, context);
		return parser;
	}

	public SZG C() {
		WYS extractor = new WYW(core);
		SZG parser = new SZG(extractor, context);
		return parser;
	}

	public SZu q() {
		WYS extractor = new WYW(core);
		SZu parser = new SZu(extractor, context);
		return parser;
	}

	/// <summary>
	/// Same start sequence as R, but with an input object in place of a uri.
	/// </summary>
	public void C(cIZ input) {
		core.E(input);
		core.BP();
		return;
	}

	public SeO T() {
		SeO result = core;
		return result;
	}

	public void oI(int index, string[] values) {
	}

	public void WM(byte[] data, string entry, long id, int offset) {
	}

	public void oD(string[] values, bool[] flags) {
	}

	public void sy(string value, int first, int second, string text, bool[] flags) {
	}

	public void oW(int index, bool[] flags) {
	}

	public void tL(int position) {
	}
}

/// <summary>
/// Holds four fixed ints set once in the constructor. G is a shared instance built with fixed
/// values.
/// </summary>
internal sealed class WYd {
	public readonly int H;
	public readonly int R;
	public readonly int j;
	public readonly int a;

	public WYd(int first, int second, int third, int fourth) {
		H = first;
		R = second;
		j = third;
		a = fourth;
	}

	public static WYd G = new WYd(1, 255, 1, 0);
}
}
