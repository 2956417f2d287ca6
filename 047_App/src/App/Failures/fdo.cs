/*
 * Reads the XML parts of a SpreadsheetML (.xlsx) package through callback handlers: the workbook
 * part for sheets, defined names and the 1904 date flag; shared strings; the workbook
 * relationships; styles for number formats; worksheets cell by cell; and table parts. Each handler
 * derives from XmlPartHandler, is built over a PartReaderBase, and opens its part in the
 * constructor (TableParser opens its parts in ProcessParts). Parsing then drives the
 * OnStartElement/OnEndElement callbacks, which fill lists and maps that the query methods read
 * afterwards. Those queries give meaningful results only once the part has been parsed.
 * PartReaderBase takes raw byte chunks, carries over the tail of each chunk to the next one, and
 * forwards tag text to a sink.
 */
namespace App.Failures {
	/// <summary>
	/// Collects sheet entries and defined names from xl/workbook.xml and answers lookups that
	/// connect sheet names, relationship ids and defined-name references.
	/// </summary>
	internal sealed class WorkbookParser : XmlPartHandler {
		public WorkbookParser(PartReaderBase reader, object context): base(reader, context) {
			gte.OpenPart("xl/workbook.xml");
		}

		/// <summary>
		/// Linear scan in document order; the first sheet whose Name matches under StringUtil2.pk
		/// wins, and null comes back when none matches.
		/// </summary>
		public string GetRelIdBySheetName(string sheetName) {
			int index = 0;
			while(index < sheets.GB()) {
				WorkbookParser.SheetInfo sheet = sheets.Gr(index);
				if(StringUtil2.pk(sheet.Name, sheetName)) {
					return sheet.RelId;
				}

				index++;
			}

			return null;
		}

		/// <summary>
		/// With checkDefinedNames the name is tried as a sheet name first, and only when that
		/// result fails the StringUtil2.TU check are defined names searched; without it, only sheet
		/// names are looked up.
		/// </summary>
		public string ResolveReference(string name, bool checkDefinedNames) {
			string relId;
			int index;
			WorkbookParser.DefinedNameInfo definedName;
			if(checkDefinedNames) {
				relId = GetRelIdBySheetName(name);
				if(StringUtil2.TU(relId)) {
					index = 0;
					while(index < definedNames.GB()) {
						definedName = definedNames.Gr(index);
						if(StringUtil2.pk(definedName.Name, name)) {
							// The sheet part before "!" in the defined name's reference is
							// resolved, so a name "Totals" with reference "Data!$A$1:$B$4" looks
							// up the sheet "Data" and returns that sheet's relationship id.
							return GetRelIdBySheetName(definedName.Reference.Substring(0, definedName.Reference.IndexOf("!")));
						}

						index++;
					}
				} else {
					return relId;
				}
			} else {
				return GetRelIdBySheetName(name);
			}

			return null;
		}

		public CellList<WorkbookParser.SheetInfo> GetSheets() {
			CellList<WorkbookParser.SheetInfo> result = this.sheets;
			return result;
		}

		/// <summary>
		/// A sheet element becomes a SheetInfo immediately, while a definedName element only stores
		/// its attributes here; its entry is built in OnEndElement once the reference text is
		/// known.
		/// </summary>
		public override void OnStartElement(string name, bool isEmpty) {
			string sheetName, sheetId, relId, state;
			WorkbookParser.SheetInfo sheet;
			if(name.Equals("sheet")) {
				sheetName = StringUtil2.Ts(h.jB("name"));
				sheetId = h.jB("sheetId");
				relId = h.jB("id");
				state = h.jB("state");
				sheet = new WorkbookParser.SheetInfo();
				sheet.Name = sheetName;
				sheet.SheetId = sheetId;
				sheet.RelId = relId;
				// Hidden is true only when the state attribute fails the StringUtil2.TU check and
				// matches "hidden" under StringUtil2.pk; every other state, including none, leaves
				// the sheet visible.
				if(!(StringUtil2.TU(state) || !StringUtil2.pk(state, "hidden"))) {
					sheet.Hidden = true;
				} else {
					sheet.Hidden = false;
				}

				sheets.Add(sheet);
			} else if(name.Equals("workbookPr")) {
				// Both "1" and "true" turn the flag on; a later workbookPr without either value
				// never turns it back off.
				if("1".Equals(h.jB("date1904")) || "true".Equals(h.jB("date1904"))) {
					this.date1904 = true;
				}
			} else if(name.Equals("definedName")) {
				this.definedNameName = h.jB("name");
				this.definedNameSheetId = h.jB("localSheetId");
				this.definedNameHidden = h.jB("hidden");
				this.X = true;
			}
		}

		/// <summary>
		/// Closing a definedName combines the attributes stored at its start with the string form
		/// of l as the reference, so start and end must arrive in pairs.
		/// </summary>
		public override void OnEndElement(string name, bool isEmpty) {
			WorkbookParser.DefinedNameInfo definedName;
			if(name.Equals("definedName")) {
				this.X = false;
				definedName = new WorkbookParser.DefinedNameInfo();
				definedName.Name = this.definedNameName;
				definedName.LocalSheetId = this.definedNameSheetId;
				definedName.Reference = this.l.ToString();
				definedName.Hidden = StringUtil2.pk(this.definedNameHidden, "1");
				// Whether the entry is stored depends on StringUtil2.z comparing the name with "";
				// the call on l below runs in either case.
				if(!StringUtil2.z(this.definedNameName, "", true)) {
					definedNames.Add(definedName);
				}

				this.l.x(0);
			}
		}

		/// <summary>
		/// A "Sheet!Name" input restricts the match to names scoped to that sheet; a bare name
		/// returns the first matching defined name's reference, whatever its scope.
		/// </summary>
		public string FindDefinedNameFormula(string name) {
			string sheetName = null;
			string localName = name;
			if(name.Contains("!")) {
				string[] parts = PathUtil.j(name, "!");
				// Only an exact two-way split is used; any other result keeps the whole input as
				// the name with no sheet filter.
				if(!(parts == null || !(parts.Length == 2))) {
					sheetName = parts[0];
					localName = parts[1];
				}
			}

			int index = 0;
			while(index < definedNames.GB()) {
				WorkbookParser.DefinedNameInfo definedName = definedNames.Gr(index);
				if(StringUtil2.pk(definedName.Name, localName)) {
					if(sheetName != null) {
						// LocalSheetId is read as a position in the sheets list, not as a sheetId;
						// values StringUtil2.pu maps to -1 or positions past the list end never
						// match.
						int sheetIndex = StringUtil2.pu(definedName.LocalSheetId, -1);
						if(!(sheetIndex == -1 || !(sheetIndex < sheets.GB()))) {
							if(StringUtil2.pk(sheetName, sheets.Gr(sheetIndex).Name)) {
								return definedName.Reference;
							}
						}
					} else {
						return definedName.Reference;
					}
				}

				index++;
			}

			return null;
		}

		/// <summary>
		/// Builds a map from display key to reference for every defined name that is not hidden and
		/// passes IsValidReference; sheet-scoped names are keyed with their sheet name in front.
		/// </summary>
		public KeyValueMap<string, string> BuildNameMap() {
			KeyValueMap<string, string> map = new KeyValueMap<string, string>();
			if(this.definedNames != null) {
				for(int index = 0; index < this.definedNames.GB(); index++) {
					WorkbookParser.DefinedNameInfo definedName = definedNames.Gr(index);
					XmlBuilder key = new XmlBuilder();
					// Hidden names and names whose reference fails validation are left out of the
					// map.
					if(!(definedName.Hidden || !IsValidReference(definedName.Reference, definedName.LocalSheetId))) {
						if(StringUtil2.TU(definedName.LocalSheetId)) {
							key.Bn(definedName.Name);
						} else {
							// The zero-based position is turned into a sheetId by adding one, so
							// localSheetId "0" looks up the sheet whose SheetId is "1", giving a
							// key such as "Data!Total" before StringUtil2.TJ is applied.
							int sheetId = StringUtil2.TT(definedName.LocalSheetId) + 1;
							key.Bn(GetSheetNameById(StringUtil2.To(sheetId))).Bn("!").Bn(definedName.Name);
						}

						map.Qr(StringUtil2.TJ(key.ToString()), definedName.Reference);
					}
				}
			}

			return map;
		}

		/// <summary>
		/// Matches on the SheetId attribute string, not on list position; returns null when no
		/// sheet has that id.
		/// </summary>
		private string GetSheetNameById(string sheetId) {
			int index = 0;
			while(index < sheets.GB()) {
				WorkbookParser.SheetInfo sheet = sheets.Gr(index);
				if(StringUtil2.pk(sheet.SheetId, sheetId)) {
					return sheet.Name;
				}

				index++;
			}

			return null;
		}

		/// <summary>
		/// Accepts a reference only when it has a "!" separator, contains no "#REF!", names the
		/// scoped sheet (if there is a scope), and has a range part of one cell or two cells split
		/// by ":".
		/// </summary>
		private bool IsValidReference(string reference, string localSheetId) {
			int separator = reference.IndexOf("!");
			try {
				// Without "!" or with "#REF!" the method falls through to false.
				if(!(separator == -1 || reference.Contains("#REF!"))) {
					string sheetName = RangeHelpers.e(PathUtil.N(reference, 0, separator));
					// For a scoped name, the sheet part after RangeHelpers.e must match the sheet
					// at position localSheetId; a mismatch rejects the reference.
					if(!(StringUtil2.TU(localSheetId) || StringUtil2.pk(sheetName, sheets.Gr(StringUtil2.TT(localSheetId)).Name))) {
						return false;
					}

					string range = PathUtil.K(reference, separator + 1);
					string[] cells = StringUtil2.fT(range, ":");
					// "A1:B5" splits into two parts and "A1" into one; each part goes to
					// RangeHelpers.w, and any other count of parts falls through to false.
					if(cells.Length == 2) {
						RangeHelpers.w(cells[0]);
						RangeHelpers.w(cells[1]);
						return true;
					} else if(cells.Length == 1) {
						RangeHelpers.w(cells[0]);
						return true;
					}
				}

				return false;
			} catch(System.Exception) {
				return false;
			}
		}

		/// <summary>
		/// Reports the date1904 flag gathered by OnStartElement; it stays false until a workbookPr
		/// element sets it.
		/// </summary>
		public bool HasDate1904() {
			bool result = this.date1904;
			return result;
		}
		/// <summary>
		/// One sheet element: display name, sheetId attribute, relationship id (used to find the
		/// worksheet part) and hidden flag.
		/// </summary>
		public sealed class SheetInfo {
			public string Name;
			public string SheetId;
			public string RelId;
			public bool Hidden;
			public SheetInfo() {
			}
		}

		/// <summary>
		/// One defined name: name, optional sheet position as a string, reference text and hidden
		/// flag, which is set only when the attribute equals "1" under StringUtil2.pk.
		/// </summary>
		private sealed class DefinedNameInfo {
			public string Name;
			public string LocalSheetId;
			public string Reference;
			public bool Hidden;
			public DefinedNameInfo() {
			}
		}

		/// <summary>
		/// Attributes of the definedName being read, held from its start tag until its end tag.
		/// </summary>
		private string definedNameName;
		private string definedNameSheetId;
		private string definedNameHidden;
		private CellList<WorkbookParser.SheetInfo> sheets = new CellList<WorkbookParser.SheetInfo>();
		private CellList<WorkbookParser.DefinedNameInfo> definedNames = new CellList<WorkbookParser.DefinedNameInfo>();
		private bool date1904 = false;
	}

	/// <summary>
	/// Builds the shared string list from xl/sharedStrings.xml, one string per si element, in
	/// order, so a list position is the index that cells refer to.
	/// </summary>
	internal sealed class SharedStringsParser : XmlPartHandler, IElementHandler {
		private TextBuffer textBuffer;
		private XmlBuilder currentString;
		private XmlBuilder currentText;
		/// <summary>
		/// 0 outside any run, 1 inside rPh, 2 inside r; t text is kept only in states 0 and 2,
		/// which leaves rPh text out of the stored strings.
		/// </summary>
		private int runState = 0;
		private ObjectList strings = null;
		private string currentElement = null;
		public SharedStringsParser(PartReaderBase reader, object context): base(reader, context) {
			gte.OpenPart("xl/sharedStrings.xml");
			textBuffer = new TextBuffer(this, context);
			textBuffer.e(2);
			strings = new ObjectList();
			currentString = new XmlBuilder();
			currentText = new XmlBuilder();
		}

		public override void OnCharacters(string data) {
			textBuffer.V(data);
		}

		public override void OnTextNode(string text) {
			if(!(currentElement == null || !currentElement.Equals("t"))) {
				currentText.Bn(text);
			}
		}

		/// <summary>
		/// Every start tag records its name as currentElement, which decides whether incoming text
		/// is collected; si starts a fresh string and t starts fresh text.
		/// </summary>
		public override void OnStartElement(string name, bool isEmpty) {
			this.currentElement = name;
			if(name.Equals("si")) {
				this.currentString.x(0);
				this.runState = 0;
			} else if(name.Equals("rPh")) {
				this.runState = 1;
			} else if(name.Equals("r")) {
				this.runState = 2;
			} else if(name.Equals("t")) {
				this.currentText.x(0);
			}

			this.X = true;
		}

		/// <summary>
		/// Text of a t element joins the current string when the t closes, so for
		/// "&lt;si&gt;&lt;r&gt;&lt;t&gt;Ab&lt;/t&gt;&lt;/r&gt;&lt;rPh&gt;&lt;t&gt;x&lt;/t&gt;&lt;/rPh&gt;&lt;/si&gt;"
		/// the stored string is "Ab".
		/// </summary>
		public override void OnEndElement(string name, bool isEmpty) {
			if(name.Equals("si")) {
				this.strings.Add((object)currentString.ToString());
				this.runState = 0;
			} else if(name.Equals("r") || name.Equals("rPh")) {
				this.runState = 0;
			} else if(name.Equals("t") && (this.runState == 0 || this.runState == 2)) {
				this.currentString.Bn(StringUtil2.Ts(currentText.ToString()));
			}
		}

		public override void OnEndDocument() {
			base.OnEndDocument();
			textBuffer.x();
		}

		public void OnComment(string text) {
		}

		/// <summary>
		/// Returns the string at the given position in strings, which is the si order of the part.
		/// </summary>
		public string GetString(int index) {
			string value = (string)strings.a(index);
			return value;
		}

		/// <summary>
		/// Text is taken only while the last start tag was t; when textBuffer.U() holds, the text
		/// first goes through StringUtil2.NM with "\r\n" and "\n".
		/// </summary>
		public void OnTextFragment(string text) {
			if(!(currentElement == null || !currentElement.Equals("t"))) {
				if(textBuffer.U()) {
					text = StringUtil2.NM(text, "\r\n", "\n");
				}

				currentText.Bn(text);
			}
		}

		public void SetPreserveSpace(bool preserve) {
			textBuffer.x(preserve);
		}
	}

	/// <summary>
	/// Maps relationship ids to target paths from a relationships part and resolves ids to paths
	/// inside the package.
	/// </summary>
	internal sealed class RelationshipsParser : XmlPartHandler {
		private IndexedValues targets;
		public RelationshipsParser(PartReaderBase reader, object context): base(reader, context) {
			gte.OpenPart("xl/_rels/workbook.xml.rels");
			targets = new IndexedValues();
		}

		/// <summary>
		/// Reads any relationships part given by path instead of the workbook's.
		/// </summary>
		public RelationshipsParser(PartReaderBase reader, object context, string path): base(reader, context) {
			gte.OpenPart(path);
			targets = new IndexedValues();
		}

		public override void OnStartElement(string name, bool isEmpty) {
			if(name.Equals("Relationship")) {
				// Ids are stored upper-cased, and lookups upper-case their input too, so "rId1"
				// and "RID1" find the same target.
				targets.h(h.jB("Id").ToUpper(), h.jB("Target"));
			}
		}

		/// <summary>
		/// Targets starting with "/" go through PathUtil.K(target, 1); other targets are taken
		/// relative to xl/, so "worksheets/sheet1.xml" becomes "xl/worksheets/sheet1.xml". Returns
		/// null for an unknown id.
		/// </summary>
		public string GetTargetPath(string relId) {
			if(targets.ContainsKey((object)relId.ToUpper())) {
				string target = (string)targets.d(relId.ToUpper());
				if(target.StartsWith("/")) {
					return PathUtil.K(target, 1);
				} else {
					return "xl/" + target;
				}
			}

			return null;
		}

		/// <summary>
		/// Copies every stored target in the order targets.O() yields them, as raw Target strings
		/// without the xl/ prefixing of GetTargetPath.
		/// </summary>
		public CellList<string> GetAllTargets() {
			CellList<string> result = new CellList<string>();
			foreach(object target in targets.O()) {
				result.Add(string.Concat(target));
			}

			return result;
		}
	}

	/// <summary>
	/// Reads xl/styles.xml to map a cell style index to its number format code and to a numeric
	/// category.
	/// </summary>
	internal sealed class StylesParser : XmlPartHandler {
		private IndexedValues customFormats;
		private ObjectList formatIds;
		/// <summary>
		/// 1 inside numFmts, 2 inside cellXfs, 0 elsewhere, so xf elements outside cellXfs are not
		/// added to formatIds.
		/// </summary>
		private int section = 0;
		public StylesParser(PartReaderBase reader, object context): base(reader, context) {
			gte.OpenPart("xl/styles.xml");
			customFormats = new IndexedValues();
			formatIds = new ObjectList();
		}

		public override void OnStartElement(string name, bool isEmpty) {
			if(name.Equals("cellXfs")) {
				section = 2;
			} else if(name.Equals("numFmts")) {
				section = 1;
			} else if((section == 1) && (name.Equals("numFmt"))) {
				customFormats.h(h.jB("numFmtId"), StringUtil2.Hb(h.jB("formatCode")));
			} else if((section == 2) && (name.Equals("xf"))) {
				formatIds.e(h.jB("numFmtId"));
			}
		}

		public override void OnEndElement(string name, bool isEmpty) {
			if(name.Equals("cellXfs")) {
				section = 0;
			} else if(name.Equals("numFmts")) {
				section = 0;
			}
		}

		/// <summary>
		/// Custom formats from numFmts win over built-in ones; for example an xf with numFmtId "14"
		/// and no custom entry yields "m/d/yyyy", while a custom id absent from the built-in table
		/// yields whatever numFmts declared for it.
		/// </summary>
		public string GetFormatCode(int styleIndex) {
			string formatId = (string)formatIds.a(styleIndex);
			if(StringUtil2.TU(formatId)) {
				return null;
			} else {
				if(this.customFormats.ContainsKey((object)formatId)) {
					return (string)customFormats.d(formatId);
				} else {
					return NumberFormats.GetFormatCode(formatId);
				}
			}
		}

		/// <summary>
		/// A style whose numFmtId fails the StringUtil2.TU check gets 16, the same value that
		/// built-in id 49 maps to; otherwise the category comes from the built-in id mapping.
		/// </summary>
		public int GetFormatCategory(int styleIndex) {
			string formatId = (string)formatIds.a(styleIndex);
			if(StringUtil2.TU(formatId)) {
				return 16;
			} else {
				return NumberFormats.GetFormatCategory(formatId);
			}
		}
	}

	/// <summary>
	/// Streams a worksheet part, tracking the current element in state and reporting the dimension,
	/// column styles, row starts and ends and each finished cell to an ISheetHandler.
	/// </summary>
	internal sealed class SheetParser : XmlPartHandler, IElementHandler, ICellReader, ITextSink {
		private SheetParser.CellState cell = new SheetParser.CellState();
		private SheetParser.ColumnRange column = new SheetParser.ColumnRange();
		private TextBuffer textBuffer;
		private ISheetHandler handler;
		private bool firstCellInRow = true;
		/// <summary>
		/// 0 in dimension, 1 in cols, 2 in row, 3 in c, 4 in t or v, 5 in f; -1 before any of them.
		/// </summary>
		private int state = -1;
		/// <summary>
		/// Last reported column and last finished row; cells and rows without an r attribute get
		/// their position from these.
		/// </summary>
		private int lastColumn = 0;
		private int lastRow = 0;
		private TextDecoder decoder;
		/// <summary>
		/// Holds one cell being read; text is kept as a single string until a second fragment
		/// arrives, so a one-fragment value needs no builder.
		/// </summary>
		private sealed class CellState {
			public int RowIndex;
			public int ColumnIndex;
			public string Type;
			public string Style;
			public XmlBuilder textBuilder;
			public string pendingText;
			public CellState() {
			}

			/// <summary>
			/// Folds any pending fragment into the builder first; empty text in either form comes
			/// back as null.
			/// </summary>
			public string GetText() {
				if(textBuilder != null) {
					if(pendingText != null) {
						textBuilder.Bn(pendingText);
						pendingText = null;
					}

					return textBuilder.L() == 0 ? null : textBuilder.ToString();
				} else {
					return pendingText == null || pendingText.Length == 0 ? null : pendingText;
				}
			}

			/// <summary>
			/// With "12" then "34", the first call stores "12" as pendingText and the second builds
			/// "1234" in a builder sized 4.
			/// </summary>
			public void AppendText(string text) {
				if(textBuilder != null) {
					textBuilder.Bn(text);
				} else if(pendingText == null) {
					pendingText = text;
				} else {
					textBuilder = new XmlBuilder(pendingText.Length + text.Length);
					textBuilder.Bn(pendingText).Bn(text);
					pendingText = null;
				}
			}

			public void Reset() {
				textBuilder = null;
				pendingText = null;
			}
		}

		private sealed class ColumnRange {
			public int MinColumn;
			public int MaxColumn;
			public string Style;
			public ColumnRange() {
			}
		}

		/// <summary>
		/// The textBuffer.e(1) call here differs from the 2 used by SharedStringsParser.
		/// </summary>
		public SheetParser(PartReaderBase reader, object context, ISheetHandler sheetHandler): base(reader, context) {
			handler = sheetHandler;
			textBuffer = new TextBuffer(this, context);
			textBuffer.e(1);
			decoder = new TextDecoder();
		}

		/// <summary>
		/// Scratch buffer of 256 chars that textBuffer.O fills with attribute text; it is reused
		/// for each r attribute.
		/// </summary>
		private char[] digits = new char[256];
		private string prefix = null;
		public void SetPrefix(string value) {
			this.prefix = value;
		}

		public bool ContinueParsing() {
			bool result = gte.ContinueParsing();
			return result;
		}

		public override void OnCharacters(string data) {
			textBuffer.V(data);
		}

		public void AppendChars(char[] chars, int start, int length) {
			textBuffer.I(chars, start, length);
		}

		public override void OnTextNode(string text) {
			if(!(this.state != 4)) {
				cell.AppendText(text);
			}
		}
		/// <summary>
		/// Dispatching on name length first means most elements cost one switch and one char test;
		/// elements not listed leave state unchanged.
		/// </summary>
		public override void OnElementStart(string namespaceUri, string localName, string qualifiedName, bool isEmpty) {
			if(prefix != null) {
				localName = PathUtil.K(localName, prefix.Length);
			}

			int length = localName.Length;
			// When a prefix is set, the name is first passed through PathUtil.K with the prefix
			// length.
			switch(length) {
				case 1:
					switch(localName[0]) {
						case 'c':
							state = 3;
							break;
						case 't':
						case 'v':
							state = 4;
							break;
						case 'f':
							state = 5;
							break;
						case 'u':
							break;
					}

					break;
				case 3:
					if(localName.Equals("row")) {
						this.state = 2;
					} else if(state == 1 && localName.Equals("col")) {
						this.column.MinColumn = -1;
						this.column.MaxColumn = -1;
						this.column.Style = null;
					}

					break;
				case 4:
					if(localName.Equals("cols")) {
						this.state = 1;
					}

					break;
				default:
					if(localName.Equals("dimension")) {
						this.state = 0;
					}

					break;
			}
		}

		/// <summary>
		/// Closing c hands the cell to handler.rH and returns to state 2; closing f goes back to
		/// state 3, so text inside f is never added to the cell value.
		/// </summary>
		public override void OnElementEnd(string namespaceUri, string localName, string qualifiedName, bool isEmpty) {
			int columnIndex;
			if(prefix != null) {
				localName = PathUtil.K(localName, prefix.Length);
			}

			if((this.state == 4 || this.state == 3) && localName.Equals("c")) {
				// Column -1 means no r attribute was read; zero is also treated as missing.
				if(this.cell.ColumnIndex == -1 || this.cell.ColumnIndex == 0) {
					if(this.firstCellInRow) {
						// For a first cell after row 5 whose row index is still 0 or 5, the row
						// becomes 6, handler.HHo is called with it, and the cell gets column 1;
						// the next cell without r gets lastColumn + 1, here 2.
						if(this.cell.RowIndex == 0 || this.cell.RowIndex == lastRow) {
							this.cell.RowIndex = lastRow + 1;
						}

						this.handler.HHo(this.cell.RowIndex);
						this.cell.ColumnIndex = 1;
						this.firstCellInRow = false;
					} else {
						this.cell.ColumnIndex = lastColumn + 1;
					}
				}

				this.handler.rH(this.cell.RowIndex, this.cell.ColumnIndex, this.cell.GetText(), this.cell.Style, this.cell.Type);
				this.lastColumn = this.cell.ColumnIndex;
				this.cell.Reset();
				this.cell.ColumnIndex = -1;
				this.cell.Style = null;
				this.cell.Type = null;
				this.state = 2;
			} else if(this.state == 2 && localName.Equals("row")) {
				this.handler.HHE(this.cell.RowIndex);
				this.lastRow = this.cell.RowIndex;
				this.firstCellInRow = true;
			} else if(this.state == 1 && localName.Equals("col")) {
				// The range is inclusive, so min 2 and max 4 call handler.nH three times with the
				// same style.
				for(columnIndex = this.column.MinColumn; columnIndex <= this.column.MaxColumn; columnIndex++) {
					this.handler.nH(columnIndex, this.column.Style);
				}
			} else if(this.state == 5 && localName.Equals("f")) {
				this.state = 3;
			}
		}

		public override void OnEndDocument() {
			base.OnEndDocument();
			textBuffer.x();
		}

		/// <summary>
		/// The name received here is matched as an attribute name of the current element, while its
		/// value is read through textBuffer; state decides which attributes matter.
		/// </summary>
		public void OnComment(string name) {
			char attribute;
			int length, columnIndex, rowIndex;
			int[] range;
			switch(this.state) {
				case 3:
					if(name.Length == 1) {
						attribute = name[0];
						switch(attribute) {
							case 'r':
								// RangeHelpers.T turns the chars of r into the column index stored
								// for the cell.
								length = textBuffer.O(this.digits, 0, this.digits.Length);
								columnIndex = RangeHelpers.T(this.digits, 0, length);
								this.cell.ColumnIndex = columnIndex;
								break;
							case 's':
								this.cell.Style = textBuffer.s(this.decoder);
								break;
							case 't':
								this.cell.Type = textBuffer.s(this.decoder);
								break;
						}
					}

					break;
				case 1:
					if(StringUtil2.pM("min", name)) {
						this.column.MinColumn = int.Parse(textBuffer.Y());
					} else if(StringUtil2.pM("max", name)) {
						this.column.MaxColumn = int.Parse(textBuffer.Y());
					} else if(StringUtil2.pM("style", name)) {
						this.column.Style = textBuffer.Y();
					}

					break;
				case 2:
					// An explicit row r sets the row index and calls handler.HHo right away,
					// before any cell of the row is read.
					if(this.IsSingleChar(name, 'r')) {
						rowIndex = this.ParseNumber();
						this.cell.RowIndex = rowIndex;
						this.handler.HHo(rowIndex);
					}

					break;
				case 0:
					// The four values RangeHelpers.N returns for the ref are passed to handler.XA
					// in order.
					if(StringUtil2.pM("ref", name)) {
						range = RangeHelpers.N(textBuffer.Y());
						this.handler.XA(range[0], range[1], range[2], range[3]);
					}

					break;
			}
		}

		public void OnTextFragment(string text) {
			if(!(this.state != 4)) {
				if(textBuffer.U()) {
					text = StringUtil2.NM(text, "\r\n", "\n");
				}

				this.cell.AppendText(text);
			}
		}

		public void SetPreserveSpace(bool preserve) {
			textBuffer.x(preserve);
		}

		private bool IsSingleChar(string value, char expected) {
			bool result = (value.Length == 1 && value[0] == expected);
			return result;
		}

		/// <summary>
		/// Builds a decimal value from ASCII digits, e.g. "123" gives 1, 12, then 123; other chars
		/// are not rejected.
		/// </summary>
		private int ParseNumber() {
			int length = textBuffer.O(this.digits, 0, this.digits.Length);
			int number = 0;
			for(int index = 0; index < length; index++) {
				int digit = this.digits[index] - 48;
				number = number * 10 + digit;
			}

			int result = number;
			return result;
		}
	}

	/// <summary>
	/// Static lookup tables, filled once by the static constructor: built-in format id to format
	/// code, and format code to category name.
	/// </summary>
	internal sealed class NumberFormats {
		public static KeyValueMap<string, string> BuiltInFormats;
		public static KeyValueMap<string, string> FormatCategories;
		static NumberFormats() {
			BuiltInFormats = new KeyValueMap<string, string>();
			FormatCategories = new KeyValueMap<string, string>();
			LoadBuiltInFormats();
			LoadFormatCategories();
		}

		/// <summary>
		/// Ids missing here, such as 5 or 23, have no built-in code, so GetFormatCode returns null
		/// for them.
		/// </summary>
		private static void LoadBuiltInFormats() {
			BuiltInFormats.Clear();
			BuiltInFormats.Qr("0", "");
			BuiltInFormats.Qr("1", "0");
			BuiltInFormats.Qr("2", "0.00");
			BuiltInFormats.Qr("3", "#,##0");
			BuiltInFormats.Qr("4", "#,##0.00");
			BuiltInFormats.Qr("9", "0%");
			BuiltInFormats.Qr("10", "0.00%");
			BuiltInFormats.Qr("11", "0.00E+00");
			BuiltInFormats.Qr("12", "# ?/?");
			BuiltInFormats.Qr("13", "# ??/??");
			BuiltInFormats.Qr("14", "m/d/yyyy");
			BuiltInFormats.Qr("15", "d-mmm-yy");
			BuiltInFormats.Qr("16", "d-mmm");
			BuiltInFormats.Qr("17", "mmm-yy");
			BuiltInFormats.Qr("18", "h:mm AM/PM");
			BuiltInFormats.Qr("19", "h:mm:ss AM/PM");
			BuiltInFormats.Qr("20", "h:mm");
			BuiltInFormats.Qr("21", "h:mm:ss");
			BuiltInFormats.Qr("22", "m/d/yyyy h:mm");
			BuiltInFormats.Qr("31", "yyyy/m/d");
			BuiltInFormats.Qr("37", "#,##0_);(#,##0)");
			BuiltInFormats.Qr("38", "#,##0_);[Red](#,##0)");
			BuiltInFormats.Qr("39", "#,##0.00_);(#,##0.00)");
			BuiltInFormats.Qr("40", "#,##0.00_);[Red](#,##0.00)");
			BuiltInFormats.Qr("45", "mm:ss");
			BuiltInFormats.Qr("46", "[h]:mm:ss");
			BuiltInFormats.Qr("47", "mm:ss.0");
			BuiltInFormats.Qr("48", "##0.0E+0");
			BuiltInFormats.Qr("49", "@");
		}

		/// <summary>
		/// Keys are format codes with XML entities such as &amp;quot; and &amp;lt; still in their
		/// text, so a lookup matches only codes in that same form.
		/// </summary>
		private static void LoadFormatCategories() {
			FormatCategories.Clear();
			FormatCategories.Qr("", "General");
			FormatCategories.Qr("0", "General");
			FormatCategories.Qr("0.00%", "Percentage");
			FormatCategories.Qr("0.00E+00", "Scientific");
			FormatCategories.Qr("# ?/?", "Fraction");
			FormatCategories.Qr("# ??/??", "Fraction");
			FormatCategories.Qr("m/d/yyyy", "Date&Time");
			FormatCategories.Qr("d-mmm-yy", "Date&Time");
			FormatCategories.Qr("d-mmm", "Date&Time");
			FormatCategories.Qr("yyyy/m/d", "Date&Time");
			FormatCategories.Qr("0.00;[Red]0.00", "Number");
			FormatCategories.Qr("0.00_);\\(0.00\\)", "Number");
			FormatCategories.Qr("0.00_);[Red]\\(0.00\\)", "Number");
			FormatCategories.Qr("#,##0.00;[Red]#,##0.00", "Number");
			FormatCategories.Qr("&quot;$&quot;#,##0.00", "Currency");
			FormatCategories.Qr("&quot;$&quot;#,##0.00;[Red]&quot;$&quot;#,##0.00", "Currency");
			FormatCategories.Qr("mmm-yy", "Date&Time");
			FormatCategories.Qr("[$-F800]dddd\\,\\ mmmm\\ dd\\,\\ yyyy", "Date&Time");
			FormatCategories.Qr("m/d;@", "Date&Time");
			FormatCategories.Qr("m/d/yy;@", "Date&Time");
			FormatCategories.Qr("mm/dd/yy;@", "Date&Time");
			FormatCategories.Qr("[$-409]d\\-mmm;@", "Date&Time");
			FormatCategories.Qr("[$-409]d\\-mmm\\-yy;@", "Date&Time");
			FormatCategories.Qr("[$-409]mmm\\-yy;@", "Date&Time");
			FormatCategories.Qr("[$-409]mmmm\\-yy;@", "Date&Time");
			FormatCategories.Qr("[$-409]mmmm\\ d\\,\\ yyyy;@", "Date&Time");
			FormatCategories.Qr("[$-409]m/d/yy\\ h:mm\\ AM/PM;@", "Date&Time");
			FormatCategories.Qr("h:mm AM/PM", "Date&Time");
			FormatCategories.Qr("h:mm:ss AM/PM", "Date&Time");
			FormatCategories.Qr("h:mm", "Date&Time");
			FormatCategories.Qr("m/d/yy\\ h:mm;@", "Date&Time");
			FormatCategories.Qr("[$-409]mmmmm;@", "Date&Time");
			FormatCategories.Qr("[$-409]mmmmm\\-yy;@", "Date&Time");
			FormatCategories.Qr("[$-409]d\\-mmm\\-yy;@", "Date&Time");
			FormatCategories.Qr("m/d/yyyy;@", "Date&Time");
			FormatCategories.Qr("yyyy/m/d;@", "Date&Time");
			FormatCategories.Qr("[$-409]d\\-mmm\\-yyyy;@", "Date&Time");
			FormatCategories.Qr("[$-F400]h:mm:ss\\ AM/PM", "Date&Time");
			FormatCategories.Qr("h:mm;@", "Date&Time");
			FormatCategories.Qr("[$-409]h:mm\\ AM/PM;@", "Date&Time");
			FormatCategories.Qr("h:mm:ss;@", "Date&Time");
			FormatCategories.Qr("[$-409]h:mm:ss\\ AM/PM;@", "Date&Time");
			FormatCategories.Qr("mm:ss.0;@", "Date&Time");
			FormatCategories.Qr("[h]:mm:ss;@", "Date&Time");
			FormatCategories.Qr("[$-40C]d\\-mmm;@", "Date&Time");
			FormatCategories.Qr("#\\ ???/???", "Fraction");
			FormatCategories.Qr("#\\ ?/2", "Fraction");
			FormatCategories.Qr("#\\ ?/4", "Fraction");
			FormatCategories.Qr("#\\ ?/8", "Fraction");
			FormatCategories.Qr("#\\ ??/16", "Fraction");
			FormatCategories.Qr("#\\ ?/10", "Fraction");
			FormatCategories.Qr("#\\ ??/100", "Fraction");
			FormatCategories.Qr("00000", "Special");
			FormatCategories.Qr("0.00", "Number");
			FormatCategories.Qr("00000\\-0000", "Special");
			FormatCategories.Qr("[&lt;=9999999]###\\-####;\\(###\\)\\ ###\\-####", "Special");
			FormatCategories.Qr("000\\-00\\-0000", "Special");
			FormatCategories.Qr("h:mm:ss", "Date&Time");
			FormatCategories.Qr("m/d/yyyy h:mm", "Date&Time");
			FormatCategories.Qr("#,##0", "Number");
			FormatCategories.Qr("#,##0_);(#,##0)", "Number");
			FormatCategories.Qr("#,##0_);[Red](#,##0)", "Number");
			FormatCategories.Qr("#,##0.00_);(#,##0.00)", "Number");
			FormatCategories.Qr("#,##0.00", "Number");
			FormatCategories.Qr("#,##0.00_);[Red](#,##0.00)", "Number");
			FormatCategories.Qr("_(* #,##0_);_(* \\(#,##0\\);_(* &quot;-&quot;_);_(@_)", "Number");
			FormatCategories.Qr("_(&quot;$&quot;* #,##0_);_(&quot;$&quot;* \\(#,##0\\);_(&quot;$&quot;* &quot;-&quot;_);_(@_)", "Currency");
			FormatCategories.Qr("_(* #,##0.00_);_(* \\(#,##0.00\\);_(* &quot;-&quot;??_);_(@_)", "Number");
			FormatCategories.Qr("_(&quot;$&quot;* #,##0.00_);_(&quot;$&quot;* \\(#,##0.00\\);_(&quot;$&quot;* &quot;-&quot;??_);_(@_)", "Currency");
			FormatCategories.Qr("mm:ss", "Date&Time");
			FormatCategories.Qr("[h]:mm:ss", "Date&Time");
			FormatCategories.Qr("mm:ss.0", "Date&Time");
			FormatCategories.Qr("##0.0E+0", "Scientific");
			FormatCategories.Qr("@", "Text");
			FormatCategories.Qr("&quot;$&quot;#,##0_);\\(&quot;$&quot;#,##0\\)", "Currency");
			FormatCategories.Qr("&quot;$&quot;#,##0_);[Red]\\(&quot;$&quot;#,##0\\)", "Currency");
			FormatCategories.Qr("&quot;$&quot;#,##0.00_);\\(&quot;$&quot;#,##0.00\\)", "Currency");
			FormatCategories.Qr("&quot;$&quot;#,##0.00_);[Red]\\(&quot;$&quot;#,##0.00\\)", "Currency");
			FormatCategories.Qr("&quot;¥&quot;#,##0.00", "Currency");
			FormatCategories.Qr("0%", "Percentage");
			FormatCategories.Qr("[$-409]dd\\-mmm\\-yy;@", "Date&Time");
			FormatCategories.Qr("0.0000", "Number");
			FormatCategories.Qr("0.0", "Number");
			FormatCategories.Qr("0.000", "Number");
			FormatCategories.Qr("0.00000", "Number");
			FormatCategories.Qr("0.000000", "Number");
			FormatCategories.Qr("0.0000000", "Number");
			FormatCategories.Qr("0.00000000", "Number");
			FormatCategories.Qr("&quot;$&quot;#,##0.00;\\-&quot;$&quot;#,##0.00", "Currency");
			FormatCategories.Qr("\\$#,##0_);\\(\\$#,##0\\)", "Currency");
			FormatCategories.Qr("\\$#,##0_);[Red]\\(\\$#,##0\\)", "Currency");
			FormatCategories.Qr("\\$#,##0.00_);[Red]\\(\\$#,##0.00\\)", "Currency");
			FormatCategories.Qr("#,##0_-\\ &quot;\\&quot;;#,##0\\-\\ &quot;\\&quot;", "Currency");
			FormatCategories.Qr("#,##0_-\\ &quot;\\&quot;;[Red]#,##0\\-\\ &quot;\\&quot;", "Currency");
			FormatCategories.Qr("#,##0.00_-\\ &quot;\\&quot;;#,##0.00\\-\\ &quot;\\&quot;", "Currency");
			FormatCategories.Qr("#,##0.00_-\\ &quot;\\&quot;;[Red]#,##0.00\\-\\ &quot;\\&quot;", "Currency");
			FormatCategories.Qr("###.#", "Number");
		}

		/// <summary>
		/// Returns null for any id absent from BuiltInFormats, including every custom id.
		/// </summary>
		public static string GetFormatCode(string formatId) {
			string code;
			if(BuiltInFormats.ContainsKey((object)formatId)) {
				code = BuiltInFormats.x(formatId);
			} else {
				code = null;
			}

			return code;
		}

		/// <summary>
		/// The id must be a decimal string, since int.Parse is used; for example "14" gives 5, "22"
		/// gives 6, and 0 or any id not listed gives -99.
		/// </summary>
		public static int GetFormatCategory(string formatId) {
			int id = int.Parse(formatId);
			int category;
			switch(id) {
				case 0:
					category = -99;
					break;
				case 49:
					category = 16;
					break;
				case 1:
				case 3:
				case 37:
				case 38:
					category = 11;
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
					category = 8;
					break;
				case 14:
				case 15:
				case 16:
				case 17:
				case 31:
					category = 5;
					break;
				case 18:
				case 19:
				case 20:
				case 21:
				case 45:
				case 46:
				case 47:
					category = 17;
					break;
				case 22:
					category = 6;
					break;
				default:
					category = -99;
					break;
			}

			return category;
		}
	}

	/// <summary>
	/// Parses a set of table parts for one sheet and maps each table's displayName to a
	/// sheet-qualified range.
	/// </summary>
	internal sealed class TableParser : XmlPartHandler {
		private KeyValueMap<string, string> tables;
		private CellList<string> tablePaths;
		private string sheetName;
		public TableParser(PartReaderBase reader, object context, string sheetName, CellList<string> tablePaths): base(reader, context) {
			this.tablePaths = tablePaths;
			this.sheetName = sheetName;
			this.tables = new KeyValueMap<string, string>();
		}

		public KeyValueMap<string, string> GetTables() {
			KeyValueMap<string, string> result = this.tables;
			return result;
		}

		/// <summary>
		/// Opens and fully parses each table part in list order; the finally block disposes the
		/// cursor even if parsing throws.
		/// </summary>
		public override void ProcessParts() {
			string path;
			SequenceCursor<string> cursor = tablePaths.c();
			try {
				while(cursor.MoveNext()) {
					path = cursor.Current;
					gte.OpenPart(path);
					gte.ContinueParsing();
				}
			} finally {
				if(!(cursor == null)) {
					((System.IDisposable)cursor).Dispose();
				}
			}
		}

		public override void OnStartElement(string name, bool isEmpty) {
			if(name.Equals("table")) {
				// A table "Sales" with ref "A1:C10" on sheet "Data" maps to RangeHelpers.Y("Data")
				// + "!A1:C10"; a repeated displayName goes through Qr again with the new value.
				this.tables.Qr(h.jB("displayName"), RangeHelpers.Y(this.sheetName) + "!" + h.jB("ref"));
			}
		}
	}

	/// <summary>
	/// Base for readers that feed part content to a text sink; it receives byte chunks through the
	/// IBatchWriter callbacks and keeps incomplete data between calls.
	/// </summary>
	internal abstract class PartReaderBase : IBatchWriter {
		public OperationContext Options;
		protected string partPath;
		protected ITextSink sink;
		protected byte[] pendingBytes;
		public abstract void Reset();
		public abstract bool ContinueParsing();
		/// <summary>
		/// The two option strings are set on the context before any part is opened.
		/// </summary>
		protected PartReaderBase(OperationContext context) {
			Options = context;
			Options.h("WriteToProgressEvent=true");
			Options.h("WriteToFile=false");
		}

		/// <summary>
		/// Registers this reader with the context through Options.p, then records the path for
		/// later use by ContinueParsing in subclasses.
		/// </summary>
		public virtual void OpenPart(string path) {
			Options.p(this);
			partPath = path;
		}

		public void SetSink(ITextSink textSink) {
			sink = textSink;
		}

		public void WriteBatchList(int count, string[] values) {
		}

		/// <summary>
		/// Chunks are ignored until a sink is set; each non-empty tag text found in a chunk is
		/// forwarded to sink.OnCharacters.
		/// </summary>
		public virtual void WriteBatchBlobSized(byte[] data, string name, long offset, int size) {
			if(data != null && sink != null) {
				byte[] buffer = null;
				// Bytes kept from the previous chunk go in front, so 3 kept bytes and a 10-byte
				// chunk form a 13-byte buffer.
				if(pendingBytes != null) {
					buffer = new byte[data.Length + pendingBytes.Length];
					ArrayHelpers.j(pendingBytes, 0, buffer, 0, pendingBytes.Length);
					ArrayHelpers.j(data, 0, buffer, pendingBytes.Length, data.Length);
					pendingBytes = null;
				} else {
					buffer = data;
				}

				// Extraction stops at the first tag end with no text, leaving the rest for
				// TakeRemainder.
				TagChunkParser chunks = new TagChunkParser(buffer);
				while(chunks.ReachTagEnd()) {
					string text = chunks.ReadTagText();
					if(text != null && text.Length > 0) {
						sink.OnCharacters(text);
					} else {
						break;
					}
				}

				// Whatever TakeRemainder returns is held and prepended to the next chunk.
				pendingBytes = chunks.TakeRemainder();
			}
		}

		public void WriteBatchNames(string[] names, bool[] flags) {
		}

		public void WriteBatchRecordFlagged(string name, int start, int length, string value, bool[] flags) {
		}

		public void WriteBatchFlags(int count, bool[] flags) {
		}

		public virtual void WriteBatchCount(int count) {
		}
	}

	/// <summary>
	/// Reader whose parse step hands the current path to Options.oJ and reports that parsing is
	/// finished.
	/// </summary>
	internal sealed class SkipPartReader : PartReaderBase {
		public SkipPartReader(OperationContext context): base(context) {
		}

		/// <summary>
		/// Always returns false, so a loop that calls ContinueParsing until false ends after one
		/// call.
		/// </summary>
		public override bool ContinueParsing() {
			Options.oJ(partPath);
			bool result = false;
			return result;
		}

		public override void Reset() {
		}
	}
}
