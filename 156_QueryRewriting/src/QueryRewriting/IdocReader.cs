/*
 * Parses IDoc input, either fixed-width flat text or XML, into trees of SchemaSegment objects and
 * forwards parse events to an optional IIdocHandler. Input comes from a LookaheadStream, a file
 * path or in-memory text, tried in that order. GetCharset runs one parse and picks flat or XML
 * from ImportFormat or, for format 2, from the first bytes of the input. Flat text is split into
 * lines at CR or LF: an EDI_DC40 control record opens each document, later lines become segments
 * linked by parent number, and events are raised once the document ends. XML input raises segment
 * and field events while its nodes are walked, and SetCharset selects a segment by a
 * slash-separated path.
 */
using System;
using System.Data;
using System.IO;

namespace QueryRewriting {
	internal class IdocReader : IdocSender, IIdocHandler, IRfcSession {

		#region Private Fields

		/// <summary>
		/// Running total of characters passed to ProcessChar during one parse; ResetParseState sets
		/// it back to zero.
		/// </summary>
		private long charCount;
		/// <summary>
		/// Holds the characters of the current flat line; ReadHeader also uses it for the first
		/// bytes examined by DetectInputKind.
		/// </summary>
		private readonly Segment lineBuffer = new Segment();
		/// <summary>
		/// Set once a control record has been parsed for the current document. Strict mode refuses
		/// data segments until it is set, and while it is set a new EDI_DC40 line closes the
		/// previous document.
		/// </summary>
		protected internal bool ControlRecordRead;
		/// <summary>
		/// Strict mode flag: when true, the control record must come before any segment. Initial
		/// and GetCharset both set it to true.
		/// </summary>
		private bool requireControlRecord;
		/// <summary>
		/// Start point for relative paths in FindPath; a successful SelectPath updates it.
		/// </summary>
		private SchemaSegment selectedSegment;
		/// <summary>
		/// In-memory input, used only when neither inputStream nor sourcePath is set.
		/// </summary>
		private Segment inputData = new Segment();
		private StringHolder sourcePath = new StringHolder();
		private Segment currentXPath = new Segment();
		/// <summary>
		/// Takes precedence over sourcePath and inputData when set; AddSourcePath sets it to null
		/// when it is given a non-empty path.
		/// </summary>
		private LookaheadStream inputStream = null;
		/// <summary>
		/// Assigned only when the event listener implements IIdocHandler; every forwarder below
		/// checks it for null, so without a handler the events are dropped.
		/// </summary>
		private IIdocHandler handler = null;

		/// <summary>
		/// Requested format: 0 for flat, 1 for XML, 2 to detect it from the input; SetImportFormat
		/// rejects any other value.
		/// </summary>
		protected internal int ImportFormat;
		/// <summary>
		/// Format used by the current parse: 0 runs the flat parser and any other value runs the
		/// XML parser.
		/// </summary>
		protected internal int InputKind;

		#endregion


		#region Constructors

		/// <summary>
		/// Construct the iDoc parser; the event listener receives the parse events
		/// when it implements the handler interface.
		/// </summary>
		public IdocReader(object eventListener, object IDocSchema) : base(eventListener, IDocSchema) {
			if (eventListener is IIdocHandler) {
				handler = (IIdocHandler) eventListener;
			}
			Initial();
		}

		#endregion

		#region Methods

		/// <summary>
		/// The On* methods and WriteLog below only relay to the handler, when one exists.
		/// </summary>
		public override void OnLogMessage(int errorCode, string message) {
			if (handler != null) {
				handler.OnLogMessage(errorCode, message);
			}
		}

		public override void WriteLog(string dataNamespace) {
			if (handler != null) {
				handler.WriteLog(dataNamespace);
			}
		}

		public void OnSegmentStart(string dataElement, string fieldValue) {
			if (handler != null) {
				handler.OnSegmentStart(dataElement, fieldValue);
			}
		}

		public void OnSegmentEnd(string dataElement) {
			if (handler != null) {
				handler.OnSegmentEnd(dataElement);
			}
		}

		public void OnFieldValue(string xmlElement, string fieldValue) {
			if (handler != null) {
				handler.OnFieldValue(xmlElement, fieldValue);
			}
		}

		public void OnRecordStart(string xmlElement) {
			if (handler != null) {
				handler.OnRecordStart(xmlElement);
			}
		}

		public override void OnTableEnd(string xmlSchema) {
			if (handler != null) {
				handler.OnTableEnd(xmlSchema);
			}
		}

		public override void OnFunctionOutput(byte[] idocdata, string numOfEdiSegments, string numOfAttrSegments, string numOfDataSegments, bool[] resultCode) {
			if (handler != null) {
				handler.OnFunctionOutput(idocdata, numOfEdiSegments, numOfAttrSegments, numOfDataSegments, resultCode);
			}
		}

		public void OnRecordEnd() {
			if (handler != null) {
				handler.OnRecordEnd();
			}
		}

		private void Initial()
		{
			// Defaults for a fresh reader: no stream, control record required, format forced to
			// flat (0) until SetImportFormat changes it, no selected segment.
			this.inputStream = null;
			this.ControlRecordRead = false;
			this.requireControlRecord = true;
			this.charCount = 0;
			this.ImportFormat = 0;
			this.InputKind = 2;
			this.selectedSegment = null;

			inputData.W();
			sourcePath.Clear();
			this.lineBuffer.W();
		}
	
		/// <summary>
		/// Selects the segment addressed by the given path.
		/// </summary>
		/// <param name="str">Path of the segment.</param>
		/// <returns>0 when the path was found; otherwise error 845 is thrown.</returns>
		public int SetCharset(string str) {
			// Despite its name this selects a segment path. A path that cannot be resolved throws
			// 845 instead of returning a code, so a normal return is always 0.
			if (!SelectPath(str)) {
				throw new DataException(845, "Invalid XPath.");
			}
			return 0;
		}

		public int AddSourcePath(string str)
		{
			sourcePath.SetValue(str);
			// A non-empty path drops the stream, so the next parse reads the file instead of the
			// stream.
			if (sourcePath.Length() > 0) {
				inputStream = null;
			}
			return 0;
		}

		public int SetImportFormat(int i)
		{
			// Any value other than 0, 1 or 2 throws 840 and leaves ImportFormat unchanged.
			if ( i != 0 && i != 1 && i != 2 )
				throw new DataException(840, "Invalid import format value.");

			ImportFormat = i;

			return 0;
		}

		public void GetSystemInfo()
		{
			lineBuffer.W();
		}

		public void GetCharset()
		{
			// Runs one complete parse. Strict mode and the per-parse state are reset first, so the
			// first line or node is expected to be a control record.
			requireControlRecord = true;
			ResetParseState();

			// Format 2 reads up to 4096 leading bytes into lineBuffer and sets InputKind from
			// them; formats 0 and 1 are used as given.
			if(ImportFormat==2)
			{
				ReadHeader();
				DetectInputKind(lineBuffer);
			}
			else
			{
				InputKind = ImportFormat;
			}

			if(InputKind==0)
			{
				ParseFlatData();
			}
			else
			{
				ParseXmlData();
				// The XML parser raises segment events while it walks the nodes, so only the
				// record end is signalled here; the flat parser does both inside FinishParse.
				OnRecordEnd();
			}
			// Returns the selection to the root after every parse; if the root path cannot be
			// resolved, this throws 845.
			SetCharset("/");
		}

		public override int Reset(bool hasEdiData)
		{
			// The reader's own fields go back to their defaults before the base class reset runs.
			Initial();
			return base.Reset(hasEdiData);
		}

		private void ResetParseState()
		{
			base.IsProcessLogged();
			lineBuffer.W();
			charCount = 0;
			// With this false, ProcessLine sends the next line to ParseControlRecord in strict
			// mode.
			ControlRecordRead = false;
		}
	
		private void ParseFlatData() {
			// Source precedence is stream, then file, then inputData, and the same order is used
			// for XML input.
			if (inputStream != null) {
				if (lineBuffer.F() > 0) {
					lineBuffer.W();
				}
				ParseStream();
			} else if (sourcePath.Length() > 0) {
				lineBuffer.W();
				ParseFile();
			} else {
				lineBuffer.W();
				ParseBuffer(inputData);
			}
			GetSystemInfo();
		}

		private void ParseBuffer(Segment bh) {
			// The single-buffer form is a complete parse, so lastCall is true and FinishParse
			// flushes the last line.
			ParseBuffer(bh, true);
		}
		private void ParseBuffer(Segment bh, bool lastCall) {
			if (bh.F() == 0)
				throw new DataException(843, "InputData is null.");
			for (int k = 0; k < bh.F(); ++k)
			{
				charCount++;
				ProcessChar(bh.NY(k));
				// k % 10000 == 0 also holds at k = 0, so a 25000-character buffer calls
				// GetParseTables at k = 0, 10000 and 20000, three times in all. The stream and
				// file readers call it once per block of up to 10000 characters.
				if (k % 10000 == 0)
				{
					GetParseTables();
				}
			}

			if (lastCall)
			  FinishParse();
		}
	
		private void ParseStream() {
			System.IO.StreamReader sr = null;
			if (inputStream == null)
				throw new DataException(844, "InputStream is null.");
			try {
				// The decoder's encoding comes from the base class Encoding setting through
				// System.Text.Encoding.GetEncoding.
				sr = new System.IO.StreamReader(inputStream, System.Text.Encoding.GetEncoding(base.Encoding.R()));
				char[] buf = new char[10000];
				int sz = 0;
				// Read returns 0 at end of input, which ends the loop; each block is then fed to
				// ProcessChar one character at a time.
				for (; (sz = sr.Read(buf, 0, buf.Length)) > 0; ) {
					for (int k = 0; k < sz; ++k) {
						charCount++;
						ProcessChar(buf[k]);
					}
					GetParseTables();
				}
				FinishParse();
			} catch (IOException ex) {
				throw new DataException(ex, 844, DataException.U(ex));
			}
		}

		private void ParseFile() {
			System.IO.TextReader sr = null;
			try {
				sr = TextReaderFactory.p(new TestFileReader(sourcePath.GetValue()), base.Encoding.R());
				char[] buf = new char[10000];
				int sz = 0;
				for (; (sz = sr.Read(buf, 0, buf.Length)) > 0; ) {
					for (int k = 0; k < sz; ++k) {
						charCount++;
						ProcessChar(buf[k]);
					}
					GetParseTables();
				}

				FinishParse();
			} catch (IOException ex) {
				throw new DataException(ex, 844, DataException.U(ex));
			} finally {
				if (sr != null) {
					try {
						sr.Close();
					} catch (Exception) {
					}
				}
			}
		}

		private void ProcessChar(char c) {
			// CR (13) and LF (10) are never passed to the line buffer; each of them triggers
			// ProcessLine, so a CR LF pair triggers it twice.
			if (!(c == 13 || c == 10)) {
				this.lineBuffer.c(c);
			}
			else {
				ProcessLine();
			}
		}

		private void FinishParse() {
			// The input may end without a line break, so the pending line is processed here. The
			// last document's tree is then emitted and its record end is signalled.
			ProcessLine();
			RaiseRootEvents();
			OnRecordEnd();
		}

		private void ProcessLine() {
			if (this.lineBuffer.F() > 0) {
				// A second EDI_DC40 line while a control record is active closes the previous
				// document: its tree is emitted, its record end is signalled, and
				// ControlRecordRead is cleared so this line is parsed as the new control record.
				if (this.ControlRecordRead && this.lineBuffer.F("EDI_DC40")) {
					RaiseRootEvents();
					OnRecordEnd();
					base.IsProcessLogged();
					this.ControlRecordRead = false;
				}

				// In strict mode the order of lines decides the routing: the first line goes to
				// ParseControlRecord and later lines go to ParseDataSegment. Otherwise each line
				// is routed by its own EDI_DC40 test.
				if (this.requireControlRecord) {
					if (!this.ControlRecordRead) {
						ParseControlRecord();
					} else {
						ParseDataSegment();
					}
				} else if (this.lineBuffer.F("EDI_DC40")) {
					ParseControlRecord();
				} else {
					ParseDataSegment();
				}

				this.lineBuffer.W();
			}
		}
	
		private void ParseDataSegment()
		{
			// Error 842 is raised when strict mode is on and no control record has been read yet.
			if (this.requireControlRecord && !this.ControlRecordRead)
				throw new DataException(842, "Control Record not found at the first line.");
			// The header fields below take offsets 0 to 62 (30 + 3 + 16 + 6 + 6 + 2 = 63), so the
			// bound 63 matches the end of the level field at offset 61, length 2.
			for (; this.lineBuffer.F() < 63; ) {
				this.lineBuffer.c(' ');
			}

			Segment segName = new Segment();
			Segment client = new Segment();
			Segment docNum = new Segment();
			Segment segNum = new Segment();
			Segment parentNum = new Segment();
			Segment level = new Segment();
			Segment data = new Segment();

			// The segment name takes offsets 0 to 29, client 30 to 32, document number 33 to 48,
			// segment number 49 to 54, parent number 55 to 60 and level 61 to 62.
			ExtractField(0, 30, segName);
			ExtractField(30, 3, client);
			ExtractField(33, 16, docNum);
			ExtractField(49, 6, segNum);
			ExtractField(55, 6, parentNum);
			ExtractField(61, 2, level);
			data.J(this.lineBuffer.R());
			data.U(63);

			// The segment name must exist in the IDoc type schema; otherwise 842 is thrown with
			// the name in the message.
			SchemaSegment ft = this.FindSegmentPath(segName.R());
			if (ft == null) {
				Segment temp = new Segment();
				temp.I("Invalid segment name, not found in IDoc type schema, segment name: ");
				temp.I(segName.R());
				temp.I(".");
				throw new DataException(842, temp.R());
			} else {
				// A fresh SchemaSegment is filled from the schema entry through CopyTo and then
				// given this line's segment number as alias, its layout options and its field
				// data.
				SchemaSegment t = new SchemaSegment();
				ft.CopyTo(t);
				t.SetTypeCode(this.lineBuffer.R());
				t.SetAlias(segNum.R());
				t.SetByteBasedLength(FixNonUnicodeChar);
				t.SetRightAligned(base.PreserveStartWs);
				t.ParseFields(data);
				// When the parent-number field passes the "000000" test, or FindSegment finds no
				// segment for it, the new segment becomes a root; otherwise it is attached under
				// that parent.
				if (parentNum.t("000000"))
					SetRoot(t);
				else {
					SchemaSegment parent = FindSegment(parentNum.R());
					if (parent == null)
						SetRoot(t);
					else
						parent.AttachChild(t);
				}
			}
		}

		private void ParseControlRecord() {
			if (this.lineBuffer.F("EDI_DC40"))
			{
				// 524 is the end of the last control field, SERIAL, at offset 504 with length 20
				// (504 + 20 = 524).
				int mis = this.lineBuffer.F();
				for (; mis++ < 524; ) {
					this.lineBuffer.c(' ');
				}

				Segment field = new Segment();
				ExtractField(0, 10, field);
				ControlFields.SetTabNam(field.R());
				ExtractField(10, 3, field);
				ControlFields.SetMandt(field.R());
				ExtractField(13, 16, field);
				ControlFields.SetDocNum(field.R());
				ExtractField(29, 4, field);
				ControlFields.SetDocRel(field.R());
				ExtractField(33, 2, field);
				ControlFields.SetStatus(field.R());
				ExtractField(35, 1, field);
				ControlFields.SetDirect(field.R());
				ExtractField(36, 1, field);
				ControlFields.SetOutMod(field.R());
				ExtractField(37, 1, field);
				ControlFields.SetReserved1(field.R());
				ExtractField(38, 1, field);
				ControlFields.SetTest(field.R());
				ExtractField(39, 30, field);
				ControlFields.SetIdocType(field.R());
				ExtractField(69, 30, field);
				ControlFields.SetCimType(field.R());
				ExtractField(99, 30, field);
				ControlFields.SetMesTyp(field.R());
				ExtractField(129, 3, field);
				ControlFields.SetMesCod(field.R());
				ExtractField(132, 3, field);
				ControlFields.SetMesFct(field.R());
				ExtractField(135, 1, field);
				ControlFields.SetStd(field.R());
				ExtractField(136, 6, field);
				ControlFields.SetReserved8(field.R());
				ExtractField(142, 6, field);
				ControlFields.SetStdMes(field.R());
				ExtractField(148, 10, field);
				ControlFields.SetSndPor(field.R());
				ExtractField(158, 2, field);
				ControlFields.SetReserved7(field.R());
				ExtractField(160, 2, field);
				ControlFields.SetReserved5(field.R());
				ExtractField(162, 10, field);
				ControlFields.SetReserved6(field.R());
				ExtractField(172, 21, field);
				ControlFields.SetSndSad(field.R());
				ExtractField(193, 70, field);
				ControlFields.SetSndLad(field.R());
				ExtractField(263, 10, field);
				ControlFields.SetRcvPor(field.R());
				ExtractField(273, 2, field);
				ControlFields.SetReserved4(field.R());
				ExtractField(275, 2, field);
				ControlFields.SetReserved2(field.R());
				ExtractField(277, 10, field);
				ControlFields.SetReserved3(field.R());
				ExtractField(287, 21, field);
				ControlFields.SetRcvSad(field.R());
				ExtractField(308, 70, field);
				ControlFields.SetRcvLad(field.R());
				ExtractField(378, 8, field);
				ControlFields.SetCreDat(field.R());
				ExtractField(386, 6, field);
				ControlFields.SetCreTim(field.R());
				ExtractField(392, 14, field);
				ControlFields.SetRefInt(field.R());
				ExtractField(406, 14, field);
				ControlFields.SetRefGrp(field.R());
				ExtractField(420, 14, field);
				ControlFields.SetRefMes(field.R());
				ExtractField(434, 70, field);
				ControlFields.SetArcKey(field.R());
				ExtractField(504, 20, field);
				ControlFields.SetSerial(field.R());

				// StartRecord runs only after every control field has been set, so the record
				// factory sees the parsed IDoc and CIM types.
				this.StartRecord(this.lineBuffer.R());
				this.ControlRecordRead = true;
			}
		}

		private void ExtractField(int ofset, int len, Segment t) {
			// The range passed on runs from ofset to ofset + len; for example, DOCNUM at ofset 13,
			// len 16 gives 13 to 29, and 29 is where DOCREL starts.
			t.J(this.lineBuffer.R());
			t.m(ofset, (ofset + len));
			t.J();
		}

		private void RaiseRootEvents() {
			// Emits every root tree of the current document in index order through
			// RaiseSegmentEvents.
			for(int k = 0; k < this.GetCurrentTableName(); k++) {
				SchemaSegment root = this.GetRootChild(k);
				RaiseSegmentEvents(root);
			}
		}

		private void RaiseSegmentEvents(SchemaSegment segment) {
				// CurrentIndex is set before the start event, so handlers see the index of the
				// segment being reported.
				this.CurrentIndex = base.IndexOfSegment(segment.GetName());

				// Depth-first order: start event, then the segment's field values, then each
				// child's full subtree, then the end event; recursion depth equals tree depth.
				this.OnSegmentStart(segment.GetName(), segment.GetTypeCode());
				RowValues fields = segment.GetFields();
				for (int k = 0; k < fields.p(); ++k) {
					SchemaField field = (SchemaField) fields.U(k);

					if (this.G(field.GetValue()) != 0) {
						this.OnFieldValue(field.GetName(), field.GetValue());
					}
				}

				for (int k = 0; k < segment.GetChildCount(); ++k) {
					SchemaSegment child = segment.GetChild(k);
					RaiseSegmentEvents(child);
				}

				this.OnSegmentEnd(segment.GetName());
		}

		private void ParseXmlData() {
			// The navigator gets this reader as its second argument and is configured before any
			// source is loaded.
			XmlNavigator xDoc = new XmlNavigator(null, this);
			xDoc.cm();
			xDoc.D(true);

			if (inputStream != null) {
				if (this.lineBuffer.F() > 0) {
					this.lineBuffer.W();
				}
				ParseXmlStream(xDoc);
			} else if (sourcePath.Length() > 0) {
				ParseXmlFile(xDoc);
			} else {
				ParseXmlText(xDoc, inputData);
			}
			GetSystemInfo();
		}

		private void ParseXmlStream(XmlNavigator x) {
			if (inputStream == null)
				throw new DataException(844, "InputStream is null.");
			x.MN(inputStream);
			ParseXmlDocument(x);
		}

		private void ParseXmlFile(XmlNavigator x) {
			x.MY(sourcePath.GetValue());
			ParseXmlDocument(x);
		}
	
		private void ParseXmlText(XmlNavigator x, Segment data) {
			x.Mb(data.R());
			ParseXmlDocument(x);
		}

		/// <summary>
		/// Selects the document root and has SchemaImporter collect into paths the node paths found
		/// under "IDOC"; an empty result means no IDOC element was found.
		/// </summary>
		private void CollectIdocPaths(XmlNavigator x, Segment paths) {
			Segment t = new Segment();

			x.Z("/");
			t.J(x.Y());

			SchemaImporter.CollectNodePaths(x, "IDOC", t.R(), paths);
		}

		private void ParseXmlDocument(XmlNavigator x) {
			// Strict mode requires the IDOC wrapper element, and ParseIdocNodes throws 842 without
			// it. Lenient mode also accepts a bare control record or a single segment as the root
			// element.
			if (requireControlRecord) {
				ParseIdocNodes(x, "");
			} else {
				ParseLenientXml(x);
			}
		}

		private void ParseLenientXml(XmlNavigator x) {
			Segment t = new Segment();
			CollectIdocPaths(x, t);
            SchemaSegment parent;
            if (t.F() > 0)
			{ // SEGMENT
                ParseIdocNodes(x, t.R());
                return;
            }
            t.J("/");
            x.Z(t.R());
            // A root element named EDI_DC40 is parsed as a control record only.
            if (0 == c(x.b(), "EDI_DC40"))
            {
                t.I("EDI_DC40");
                ParseControlRecordNode(x, t.R());
                return;
            }
            // Any other root element is parsed as a single segment tree and stored as a root.
            parent = new SchemaSegment();
            t.I(x.b());
            ParseSegmentNode(x, t.R(), parent);
            SetRoot(parent);
        }

		private void ParseIdocNodes(XmlNavigator x, string path) {
			Segment t = new Segment();
            // One branch locates the IDOC element through CollectIdocPaths and throws 842 when
            // nothing is collected; the other uses the given path unchanged.
            if (0 == G(path))
            {
                CollectIdocPaths(x, t);
                if (t.F() == 0)
                {
                    throw new DataException(842, "Invalid IDOC data, can't find IDOC xml tag.");
                }
            }
            else
            {
                t.J(path);
            }
            int sourcesl = t.F();
            x.Z(t.R());
            int mlcount = x.t();
            // Children are addressed by index with the "/[" and "]" pieces built around k, which
            // runs from 1 to mlcount inclusive, so indexing is 1-based.
            for (int k = 1; k <= mlcount; ++k)
            {
                Segment t1 = new Segment();
                t.NV(sourcesl);
                t.I("/[");
                t.O(k);
                t.I("]");
                x.Z(t.R());
                t1.J(x.b());
                // A child passing the EDI_DC40 test starts a new record; every other child must be
                // a segment, and in strict mode ParseSegmentNode throws 842 if no control record
                // came before it.
                if (t1.NI("EDI_DC40"))
                {
                    ParseControlRecordNode(x, t.R());
                }
                else
                {
                    SchemaSegment parent = new SchemaSegment();
                    ParseSegmentNode(x, t.R(), parent);
                    SetRoot(parent);
                }
            }
		}
	
		private void ParseControlRecordNode(XmlNavigator x, string path) {
			Segment t = new Segment();
			int sourcesl = 0;
			t.J(path);
			x.Z(t.R());
			sourcesl = t.F();
			int mlcount = x.t();
			// Each child element of the control record is mapped by name onto a control field;
			// names SetControlField does not recognise are ignored.
			for (int k = 1; k <= mlcount; ++k) {
				t.NV(sourcesl);
				t.I("/[");
				t.O(k);
				t.I("]");
				x.Z(t.R());
				SetControlField(x.b(), x.ck());
			}
            t.NV(sourcesl);
            x.Z(t.R());
            // The node's "XContents" value goes to StartRecord, matching the raw line used in the
            // flat format.
            StartRecord(x.MI("XContents"));
            this.ControlRecordRead = true;
		}
	
		private void SetControlField(string xpath, string value) {
			// Maps XML element names onto the same setters that ParseControlRecord fills by
			// offset; several land in Reserved setters, for example EXPRSS at offset 37 goes to
			// SetReserved1 and STDVRS at offset 136 goes to SetReserved8.
			if (0 == c(xpath, "TABNAM")) {
				ControlFields.SetTabNam(value);
			} else if (0 == c(xpath, "MANDT")) {
				ControlFields.SetMandt(value);
			} else if (0 == c(xpath, "DOCNUM")) {
				ControlFields.SetDocNum(value);
			} else if (0 == c(xpath, "DOCREL")) {
				ControlFields.SetDocRel(value);
			} else if (0 == c(xpath, "STATUS")) {
				ControlFields.SetStatus(value);
			} else if (0 == c(xpath, "DIRECT")) {
				ControlFields.SetDirect(value);
			} else if (0 == c(xpath, "OUTMOD")) {
				ControlFields.SetOutMod(value);
			} else if (0 == c(xpath, "EXPRSS")) {
				ControlFields.SetReserved1(value);
			} else if (0 == c(xpath, "TEST")) {
				ControlFields.SetTest(value);
			} else if (0 == c(xpath, "IDOCTYP")) {
				ControlFields.SetIdocType(value);
			} else if (0 == c(xpath, "CIMTYP")) {
				ControlFields.SetCimType(value);
			} else if (0 == c(xpath, "MESTYP")) {
				ControlFields.SetMesTyp(value);
			} else if (0 == c(xpath, "MESCOD")) {
				ControlFields.SetMesCod(value);
			} else if (0 == c(xpath, "MESFCT")) {
				ControlFields.SetMesFct(value);
			} else if (0 == c(xpath, "STD")) {
				ControlFields.SetStd(value);
			} else if (0 == c(xpath, "STDVRS")) {
				ControlFields.SetReserved8(value);
			} else if (0 == c(xpath, "STDMES")) {
				ControlFields.SetStdMes(value);
			} else if (0 == c(xpath, "SNDPOR")) {
				ControlFields.SetSndPor(value);
			} else if (0 == c(xpath, "SNDPRT")) {
				ControlFields.SetReserved7(value);
			} else if (0 == c(xpath, "SNDPFC")) {
				ControlFields.SetReserved5(value);
			} else if (0 == c(xpath, "SNDPRN")) {
				ControlFields.SetReserved6(value);
			} else if (0 == c(xpath, "SNDSAD")) {
				ControlFields.SetSndSad(value);
			} else if (0 == c(xpath, "SNDLAD")) {
				ControlFields.SetSndLad(value);
			} else if (0 == c(xpath, "RCVPOR")) {
				ControlFields.SetRcvPor(value);
			} else if (0 == c(xpath, "RCVPRT")) {
				ControlFields.SetReserved4(value);
			} else if (0 == c(xpath, "RCVPFC")) {
				ControlFields.SetReserved2(value);
			} else if (0 == c(xpath, "RCVPRN")) {
				ControlFields.SetReserved3(value);
			} else if (0 == c(xpath, "RCVSAD")) {
				ControlFields.SetRcvSad(value);
			} else if (0 == c(xpath, "RCVLAD")) {
				ControlFields.SetRcvLad(value);
			} else if (0 == c(xpath, "CREDAT")) {
				ControlFields.SetCreDat(value);
			} else if (0 == c(xpath, "CRETIM")) {
				ControlFields.SetCreTim(value);
			} else if (0 == c(xpath, "REFINT")) {
				ControlFields.SetRefInt(value);
			} else if (0 == c(xpath, "REFGRP")) {
				ControlFields.SetRefGrp(value);
			} else if (0 == c(xpath, "REFMES")) {
				ControlFields.SetRefMes(value);
			} else if (0 == c(xpath, "ARCKEY")) {
				ControlFields.SetArcKey(value);
			} else if (0 == c(xpath, "SERIAL")) {
				ControlFields.SetSerial(value);
			}
		}

		private void ParseSegmentNode(XmlNavigator x, string path, SchemaSegment t) {
			// Checked again on each recursive call, so a segment node can never be parsed before
			// the control record in strict mode.
			if (requireControlRecord && !this.ControlRecordRead) {
				throw new DataException(842, "Control Record not found at the first xml node.");
			}
			Segment nodePath = new Segment();
            int limit = G(path);
			Segment nodeName = new Segment();
			nodePath.J(path);
			x.Z(nodePath.R());
            nodeName.J(x.b());
            SchemaSegment.NormalizePath(nodeName);
            // The node name, after NormalizePath, must name a schema segment; otherwise 842 is
            // thrown, quoting the raw node name.
            SchemaSegment ft = this.FindSegmentPath(nodeName.R());
            if (ft == null)
            {
                Segment tmp = new Segment();
                tmp.I("Invalid segment name, not found in IDoc type schema, segment name: ");
                tmp.I(x.b());
                tmp.I(".");
                throw new DataException(842, tmp.R());
            }
            // The segment's start event fires before its children are read, so handlers receive
            // events in document order as nodes are walked.
            ft.CopyTo(t);
            this.OnSegmentStart(t.GetName(), x.MI("XContents"));

			int mlcount = x.t();
            for (int k = 1; k <= mlcount; ++k)
            {
                nodePath.NV(limit);
                nodePath.I("/[");
				nodePath.O(k);
				nodePath.I("]");
				x.Z(nodePath.R());
                nodeName.J(x.b());
                SchemaSegment.NormalizePath(nodeName);
                SchemaField fe = t.FindField(nodeName.R());
                // A name that is a field of this segment is never looked up as a segment, so ft is
                // cleared to force the field branch.
                if (fe != null)
				{
					ft = null;
				}
				else
				{
					ft = this.FindSegmentPath(nodeName.R());
				}
				
				if (ft == null)
				{
					// Only values that pass the G check are stored and reported. Known fields are
					// set directly, and unknown non-segment names go through SetFieldValue.
					if (G(x.ck()) > 0) {
						if (fe != null) {
							fe.SetValue(x.ck());
						} else {
							t.SetFieldValue(nodeName.R(), x.ck());
						}
						this.OnFieldValue(x.b(), x.ck());
					}
				}
				else
				{
					// A nested schema segment is parsed recursively and attached only after its
					// whole subtree has been read.
					SchemaSegment child = new SchemaSegment();
					ft.CopyTo(child);
					this.ParseSegmentNode(x, nodePath.R(), child);
					t.AttachChild(child);
				}
			}

			// The end event comes after all child nodes, mirroring RaiseSegmentEvents for flat
			// input.
			this.OnSegmentEnd(t.GetName());
		}
	
		private bool SelectPath(string str) {
			SchemaSegment cp = null;
			// Two guard checks reject the path before any lookup.
			if (G(str) == 0 || c(str, ".") == 0) return false;
			
			cp = FindPath(str);
			if (cp != null) {
				// Both the selected segment and its path text are updated only on success; a
				// failed lookup leaves the previous selection in place.
				this.selectedSegment = cp;
				currentXPath.J(str);
			}
			return cp != null;
		}

		private void StartRecord(string data) {
			IdocDocument doc = base.Records;
			this.OnRecordStart(data);
			// The handler may replace base.Records inside OnRecordStart. Only when the reference
			// is unchanged does RecordFactory choose a document by IDoc and CIM type, and a null
			// result keeps the current one.
			if (doc == base.Records) {
				doc = this.RecordFactory.U(ControlFields.IdocType(), ControlFields.CimType());
				base.Records = doc != null ? doc : base.Records;
			}
			// Each new record restarts the segment index at 0.
			CurrentIndex = 0;

			// The chosen document's own control record takes precedence: wherever StringUtil2.CZ
			// returns false for its value, that value overwrites the one just parsed.
			ControlRecordFields fields = base.Records.GetControlRecord();
			if (!StringUtil2.CZ(fields.ArcKey())) ControlFields.SetArcKey(fields.ArcKey());
			if (!StringUtil2.CZ(fields.CimType())) ControlFields.SetCimType(fields.CimType());
			if (!StringUtil2.CZ(fields.CreDat())) ControlFields.SetCreDat(fields.CreDat());
			if (!StringUtil2.CZ(fields.CreTim())) ControlFields.SetCreTim(fields.CreTim());
			if (!StringUtil2.CZ(fields.Direct())) ControlFields.SetDirect(fields.Direct());
			if (!StringUtil2.CZ(fields.DocNum())) ControlFields.SetDocNum(fields.DocNum());
			if (!StringUtil2.CZ(fields.DocRel())) ControlFields.SetDocRel(fields.DocRel());
			if (!StringUtil2.CZ(fields.Reserved1())) ControlFields.SetReserved1(fields.Reserved1());
			if (!StringUtil2.CZ(fields.IdocType())) ControlFields.SetIdocType(fields.IdocType());
			if (!StringUtil2.CZ(fields.Mandt())) ControlFields.SetMandt(fields.Mandt());
			if (!StringUtil2.CZ(fields.MesCod())) ControlFields.SetMesCod(fields.MesCod());
			if (!StringUtil2.CZ(fields.MesFct())) ControlFields.SetMesFct(fields.MesFct());
			if (!StringUtil2.CZ(fields.MesTyp())) ControlFields.SetMesTyp(fields.MesTyp());
			if (!StringUtil2.CZ(fields.OutMod())) ControlFields.SetOutMod(fields.OutMod());
			if (!StringUtil2.CZ(fields.RcvLad())) ControlFields.SetRcvLad(fields.RcvLad());
			if (!StringUtil2.CZ(fields.Reserved2())) ControlFields.SetReserved2(fields.Reserved2());
			if (!StringUtil2.CZ(fields.RcvPor())) ControlFields.SetRcvPor(fields.RcvPor());
			if (!StringUtil2.CZ(fields.Reserved3())) ControlFields.SetReserved3(fields.Reserved3());
			if (!StringUtil2.CZ(fields.Reserved4())) ControlFields.SetReserved4(fields.Reserved4());
			if (!StringUtil2.CZ(fields.RcvSad())) ControlFields.SetRcvSad(fields.RcvSad());
			if (!StringUtil2.CZ(fields.RefGrp())) ControlFields.SetRefGrp(fields.RefGrp());
			if (!StringUtil2.CZ(fields.RefInt())) ControlFields.SetRefInt(fields.RefInt());
			if (!StringUtil2.CZ(fields.RefMes())) ControlFields.SetRefMes(fields.RefMes());
			if (!StringUtil2.CZ(fields.Serial())) ControlFields.SetSerial(fields.Serial());
			if (!StringUtil2.CZ(fields.SndLad())) ControlFields.SetSndLad(fields.SndLad());
			if (!StringUtil2.CZ(fields.Reserved5())) ControlFields.SetReserved5(fields.Reserved5());
			if (!StringUtil2.CZ(fields.SndPor())) ControlFields.SetSndPor(fields.SndPor());
			if (!StringUtil2.CZ(fields.Reserved6())) ControlFields.SetReserved6(fields.Reserved6());
			if (!StringUtil2.CZ(fields.Reserved7())) ControlFields.SetReserved7(fields.Reserved7());
			if (!StringUtil2.CZ(fields.SndSad())) ControlFields.SetSndSad(fields.SndSad());
			if (!StringUtil2.CZ(fields.Status())) ControlFields.SetStatus(fields.Status());
			if (!StringUtil2.CZ(fields.Std())) ControlFields.SetStd(fields.Std());
			if (!StringUtil2.CZ(fields.StdMes())) ControlFields.SetStdMes(fields.StdMes());
			if (!StringUtil2.CZ(fields.Reserved8())) ControlFields.SetReserved8(fields.Reserved8());
			if (!StringUtil2.CZ(fields.TabNam())) ControlFields.SetTabNam(fields.TabNam());
			if (!StringUtil2.CZ(fields.Test())) ControlFields.SetTest(fields.Test());
		}

		private SchemaSegment FindPath(string str) {
			bool absolute = false;
			Segment s = new Segment();
			s.I(str);
			// A path passing the "/" test is absolute: the walk starts at RootSegment with "root"
			// built into the tokenized path. Any other path starts at selectedSegment.
			if (s.F("/")) {

				absolute = true;
				Segment root = new Segment();
				root.I("root");
				root.I(s.R());
				s.Z(root);
			}
			
			SchemaSegment segment;
			if (absolute) {
				segment = this.RootSegment;
			} else {
				segment = this.selectedSegment;
			}
			
			Tokenizer tokenizer = new Tokenizer();
			tokenizer.Begin(s.R(), s.F(), "/");
			// Each "/"-separated token moves one level through FindByPath; a null result stops the
			// walk and is returned, which SelectPath treats as not found.
			while (tokenizer.HasMoreTokens() && segment != null) {
				segment = segment.FindByPath(tokenizer, absolute);
			}
			return segment;
		}

		private void ReadHeader() {
			if (inputStream != null) {
				try {
					// A lookahead buffer of 4097 bytes is allocated before the 4096-byte peek, and
					// ResetBufferPosition is called afterwards, before the parse reads the same
					// stream again.
					inputStream.AllocateBuffer(1024*4+1);
					byte[] tmp = new byte[1024*4];
					int num = inputStream.Read(tmp, 0, tmp.Length);
					this.lineBuffer.U(tmp, num);
					inputStream.ResetBufferPosition();
				} catch (IOException ex) {
					throw new DataException(ex, 844, DataException.U(ex));
				}
				return;
			} else if (sourcePath.Length() > 0) {
			  StreamAdapter memory = null;
				try {
					// The file is opened separately for the peek and closed in finally; ParseFile
					// or ParseXmlFile later opens it again.
					memory = new TestFileReader(sourcePath.GetValue());
  					byte[] tmp = new byte[1024*4];
	  				int num = memory.ReadBlock(tmp, 0, tmp.Length);
		  			this.lineBuffer.U(tmp, num);
                    
                } catch (IOException ex) {
					throw new DataException(ex, 844, DataException.U(ex));
				} finally {
					if (memory != null) {
						try {
							memory.CloseStream();
						} catch (Exception) {
						}
					}
				}
				return;
			}
			// The count passed on is capped at 4096: a value of 10000 yields 4096, and 100 yields
			// 100.
			this.lineBuffer.U(inputData.p(), inputData.F() > (1024*4) ? 1024*4 : inputData.F());
        }
	
		private void DetectInputKind(Segment data) {
			int j = 0;
			byte[] t = data.p();
			// Skips a Unicode byte order mark: EF BB BF (UTF-8), 00 00 FE FF and FF FE 00 00
			// (UTF-32), FE FF and FF FE (UTF-16). FF FE 00 00 is tested before FF FE, so UTF-32
			// little-endian is not taken for UTF-16.
			if ((data.F() >= 3) && ((t[0] == 239) && (t[1] == 187) &&
				(t[2] == 191))) {
				j = 3;
			} else if ((data.F() >= 4) &&
				((t[0] == 0) && (t[1] == 0)
				&& (t[2] == 254) && (t[3] == 255))) {
				j = 4;
			} else if ((data.F() >= 4) &&
				((t[0] == 255) && (t[1] == 254)
				&& (t[2] == 0) && (t[3] == 0))) {
				j = 4;
			} else if ((data.F() >= 2) && ((t[0] == 254) && (t[1] == 255))) {
				j = 2;
			} else if ((data.F() >= 2) && ((t[0] == 255) && (t[1] == 254))) {
				j = 2;
			}

			// Zero bytes are skipped along with space, tab, CR and LF. In UTF-16 LE input FF FE 3C
			// 00, j starts at 2 and t[2] is '<' (60), so InputKind becomes 1.
			for (; j < data.F(); ++j) {
				if (!(t[j] == 0 || t[j] == 32 || t[j] == 9 || t[j] == 13 || t[j] == 10)) {
					break;

				}
			}

			// If only skipped bytes are present, InputKind keeps its previous value; any value
			// other than 0 then selects the XML parser.
			if (j < data.F()) {
				if (t[j] == 60) {
					InputKind = 1;
				} else {
					InputKind = 0;
				}
			}
		}

		#endregion
	}
}
