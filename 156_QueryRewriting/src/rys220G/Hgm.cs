/*
 * Runs a named query through three remote function calls. AM fetches the query's output columns
 * and selection parameters. Aj sends the user group, variant and selection options, then decodes
 * the returned list data into result rows. AI lists catalog entries for the user group and query
 * name. The calls share instance fields: setters fill the query name, user group, variant,
 * workspace and database-access values, AM fills fields and selectionParams and sets hasQueryInfo,
 * and Aj reads them and fills results, so Aj must follow a completed AM for the same query name.
 */
using System;
using System.Data.Common;
using EvdeFen.ODBCm.SAPERP;

namespace rys220G {
	internal class Hgm : HRl {
		/// <summary>
		/// Public integer constants; W and s hold the same values 0 and 1 as y and dlg, so equal
		/// values can be reached through either name.
		/// </summary>
		public static readonly int y = 0;
        public static readonly int dlg = 1;
        public static readonly int dlh = 2;
        public static readonly int i = 3;
        public static readonly int F = 4;
        public static readonly int d = 5;
        public static readonly int dli = 6;
        public static readonly int dlj = 7;
        public static readonly int B = 8;
        public static readonly int dlk = 9;
        public static readonly int dll = 10;
        public static readonly int g = 14;
        public static readonly int K = 17;
        public static readonly int A = 23;
        public static readonly int dlm = 24;
        public static readonly int R = 28;
        public static readonly int dln = 29;
        public static readonly int n = 30;
        public static readonly int W = 0;
        public static readonly int s = 1;

		/// <summary>
		/// Stores the owner as the event sink when it is an Hgc, then brings all query state to its
		/// initial values through Reset.
		/// </summary>
		public Hgm(Object owner, Object context):base(owner, context) {
			// eventSink is set only when the owner is an Hgc; otherwise it stays null and each
			// forwarding override below drops the event without error.
			if (owner is Hgc)
			{
				eventSink = (Hgc)owner;
			}
			// Reset sets both indexes to -1 and empties every collection, so a new instance starts
			// with no query info and no chosen parameter or row.
			Reset();
		}
        /// <summary>
        /// Passes code and message on to the sink's cE method when a sink exists.
        /// </summary>
        public override void Og(int code, string message) {
            if (eventSink != null)
            {
                eventSink.cE(code, message);
            }
        }

        /// <summary>
        /// Forwards to the sink's QA method, which differs from the name of this override.
        /// </summary>
        public override void Qt(string message) {
			if (eventSink != null) {
				eventSink.QA(message);
			}
        }

        /// <summary>
        /// Forwards the message to the sink's QE method when a sink exists.
        /// </summary>
        public override void QE(string message) {
			if (eventSink != null) {
				eventSink.QE(message);
			}
        }

		/// <summary>
		/// Passes the data buffer, the three strings and the flags array on to the sink unchanged
		/// when a sink exists.
		/// </summary>
		public override void P(byte[] data, string first, string second, string third, bool[] flags) {
			if (eventSink != null) 
			{
				eventSink.P(data, first, second, third, flags);
			}
		}

		/// <summary>
		/// Puts every field back to its starting value; the constructor and gy both call it before
		/// anything else happens.
		/// </summary>
		private void Reset() 
		{
			dbAccess = 0;
			// -1 marks that no selection parameter or result row is chosen; the accessors that
			// validate these indexes throw until o(int) or QQ(int) picks a valid one.
			selectionIndex = -1;
			rowIndex = -1;
			this.workspace = 0;
			// Cleared so that Aj refuses to run until AM has filled fields and selectionParams
			// again.
			hasQueryInfo = false;
			queryName.gx();
			fields.Clear();
			catalog.Clear();
            results.S();
            results.a(false);
			extra.gx();
			userGroup.gx();
			variant.gx();
			selectionParams.Clear();
		}

		/// <summary>
		/// Stores the database-access value that Aj later sends as DBACC text.
		/// </summary>
		public void L(int value) {
			dbAccess = value;
		}

		/// <summary>
		/// Changing the query name clears hasQueryInfo, so AM must be called again before Aj; the
		/// field and selection lists from the previous query stay until AM clears them.
		/// </summary>
		public void I(string name) {
            hasQueryInfo = false;
			queryName.e(name);
		}

		/// <summary>
		/// Stores the user group sent as USERGROUP by AM and Aj and as GENERIC_USERGROUP by AI.
		/// </summary>
		public void D(string group) {
			userGroup.e(group);
		}

		/// <summary>
		/// Stores the variant name that Aj sends as VARIANT.
		/// </summary>
		public void r(string name) {
			variant.e(name);
		}

        /// <summary>
        /// Only 0 and 1 are accepted; 1 makes AM, AI and Aj add WORKSPACE = "X" to their
        /// parameters.
        /// </summary>
        public void T(int value) {
            if ((value == 0) || (value == 1))
            {
                this.workspace = value;
            }
            else
            {
                // Any other value throws HdA 804 and leaves workspace unchanged.
                throw new HdA(804, "Invalid WorkSpace.");
            }
        }

        /// <summary>
        /// Validates the index through h before storing it, so an out-of-range index throws HdA 432
        /// and selectionIndex keeps its old value.
        /// </summary>
        public void o(int index) {
            h(index);
            selectionIndex = index;
        }

        /// <summary>
        /// Returns the stored index without any bounds check, so it can be -1.
        /// </summary>
        public int M() {
            int value = selectionIndex;
            return value;
        }

        /// <summary>
        /// Bounds-checks the stored selectionIndex: returns 0 when valid and throws otherwise, so
        /// right after Reset (index -1) it always throws.
        /// </summary>
        public int I() {
            int value = h(selectionIndex);
            return value;
        }

        /// <summary>
        /// Returns 0 for any index in [0, selectionParams.G()) and throws HdA 432 otherwise; e.g.
        /// with 3 parameters, index 2 gives 0 and index 3 throws. CurrentSelection compares this
        /// result with 0.
        /// </summary>
        public int h(int index) {
            int value;
            if ((index < 0) || (index >= selectionParams.G()))
            {
                throw new HdA(432, "Invalid Selection Parameter Index (out of bounds).");
            }
            value = 0;
            return value;
        }

        /// <summary>
        /// Validates the stored rowIndex through Z(int), so it throws until QQ(int) has chosen a
        /// valid row.
        /// </summary>
        public int S() {
            int value = Z(rowIndex);
            return value;
        }

        /// <summary>
        /// Same rule as h(int) but against the result row count results.D(); e.g. with no rows
        /// every index throws HdA 432.
        /// </summary>
        public int Z(int index) {
            int value;
            if ((index < 0) || (index >= results.D()))
            {
                throw new HdA(432, "Invalid Query Result Row Index (out of bounds).");
            }
            value = 0;
            return value;
        }

        /// <summary>
        /// Returns the live fields list, not a copy, so callers see what AM or Aj later puts into
        /// it.
        /// </summary>
        public Pbo C() {
            Pbo value = fields;
            return value;
        }

        /// <summary>
        /// Returns the catalog list that AI fills.
        /// </summary>
        public Pbo h() {
            Pbo value = catalog;
            return value;
        }

        /// <summary>
        /// Calls S first so an unset or out-of-range rowIndex throws HdA 432 before results.eP is
        /// reached; the row's T() result is returned.
        /// </summary>
        public Pbo p() {
            Pbo value;
            S();
            value = results.eP(rowIndex).T();
            return value;
        }

        /// <summary>
        /// Unlike the other selection accessors, checks the bounds itself and returns a new empty
        /// Pbo instead of throwing when no valid parameter is chosen.
        /// </summary>
        public Pbo V() {
            Hde selection;
            Pbo value;
            if ((selectionIndex < 0) || (selectionIndex >= selectionParams.G()))
            {
                value = new Pbo();
            }
            else
            {
                selection = CurrentSelection();
                if (selection != null)
                {
                    value = selection.q();
                }
                else
                {
                    value = new Pbo();
                }
            }
            return value;
        }

        /// <summary>
        /// Number of result rows built by the last Aj, which also bounds QQ(int) and Z(int).
        /// </summary>
        public int o() {
            int value = results.D();
            return value;
        }

        /// <summary>
        /// Validates through Z before storing, so an invalid index throws and rowIndex keeps its
        /// old value.
        /// </summary>
        public void QQ(int index) {
            Z(index);
            rowIndex = index;
        }

        /// <summary>
        /// Number of selection parameters AM read; bounds for o(int) and h(int).
        /// </summary>
        public int L() {
            int value = selectionParams.G();
            return value;
        }

        /// <summary>
        /// Because I() throws on a bad selectionIndex and otherwise returns 0, this either throws
        /// HdA 432 or returns the Hde stored at selectionIndex.
        /// </summary>
        private Hde CurrentSelection() {
            Hde value;
            if (I() == 0)
            {
                value = (Hde)selectionParams.N(selectionIndex);
            }
            else
            {
                value = null;
            }
            return value;
        }

        /// <summary>
        /// X, r, b, q and Z each read one property of the current selection through
        /// CurrentSelection, so they throw HdA 432 when no valid parameter is chosen; their
        /// empty-string or zero fallbacks apply only when CurrentSelection gives null.
        /// </summary>
        public string X() {
            Hde selection;
            string value;
            selection = CurrentSelection();
            if (selection != null)
            {
                value = selection.j();
            }
            else
            {
                value = "";
            }
            return value;
        }

        public string r() {
            Hde selection;
            string value;
            selection = CurrentSelection();
            if (selection != null)
            {
                value = selection.M();
            }
            else
            {
                value = "";
            }
            return value;
        }

        public string b() {
            Hde selection;
            string value;
            selection = CurrentSelection();
            if (selection != null)
            {
                value = selection.o();
            }
            else
            {
                value = "";
            }
            return value;
        }

        public int q() {
            Hde selection;
            int value;
            selection = CurrentSelection();
            if (selection != null)
            {
                value = selection.T();
            }
            else
            {
                value = 0;
            }
            return value;
        }

        public int Z() {
            Hde selection;
            int value;
            selection = CurrentSelection();
            if (selection != null)
            {
                value = selection.h();
            }
            else
            {
                value = 0;
            }
            return value;
        }

        /// <summary>
        /// Clears all query state before delegating to the base gy, so the base class runs against
        /// an instance already back at its initial state.
        /// </summary>
        public override int gy() {
            Reset();
            int value = base.gy();
            return value;
        }

        /// <summary>
        /// Runs the query and turns the returned list into columns and rows; needs a query name and
        /// a prior AM.
        /// </summary>
        public void Aj() {
            HgW dbAccessText;
            int index;
            Hde selection;
            HgW selectionName;
            HgW selectionKind;
            int optionIndex;
            Hdg option;
            HgW sign;
            HgW optionText;
            HgW high;
            HgW low;
            int rowNumber;
            int fieldIndex;
            HgW fieldName;
            Hdl field;
            int encoding;
            int charMode;
            bool unicode;
            HdR column;
            HgW internalName;
            HgW newName;
            HgW typeText;
            HgW lengthText;
            HgW decimalsText;
            HgW description;
            HgA fieldValue;
            int columnCount;
            int columnIndex;
            Hgo currentRow;
            HgW buffer;
            Hdl dataField;
            string text;
            HgW prefix;
            HgA lineData;
            int length;
            int charSize;
            int consumed;
            // An empty query name (gd() of zero) throws before any remote parameter is set.
            if (queryName.gd() == 0)
            {
                throw new HdA(-1, "QueryName not specified.");
            }
            // hasQueryInfo is set only at the end of a completed AM, which also supplies the
            // selectionParams written below.
            if (!hasQueryInfo)
            {
                throw new HdA(-1, "Missing query information. Call GetQueryInfo before attempting this operation.");
            }
            // DBACC is sent as text, so the integer from L(int) is converted through HgW.U first.
            dbAccessText = new HgW();
            dbAccessText.U(dbAccess);
            // Names the remote function and calls base.V() before the N calls set its scalar
            // parameters by name.
            X("RSAQ_REMOTE_QUERY_CALL");
            base.V();
            N("QUERY", queryName.gE());
            N("USERGROUP", userGroup.gE());
            N("VARIANT", variant.gE());
            N("SKIP_SELSCREEN", "X");
            N("DATA_TO_MEMORY", "X");
            N("DBACC", dbAccessText.gE());
            if (this.workspace == 1)
            {
                N("WORKSPACE", "X");
            }
            // Selects tables by index until oD() equals SELECTION_TABLE; the rows added below go
            // into whichever table is selected when the loop ends.
            for (index = 0; index < base.r(); index++)
            {
                f(index);
                if (this.b(oD(), "SELECTION_TABLE") == 0)
                {
                    break;
                }
            }
            // Each option of each selection parameter becomes one row carrying the parameter's
            // name and kind plus the option's sign, option text, low and high values; kind and
            // sign are turned into text by Hde.U and Hdg.U.
            for (index = 0; index < selectionParams.G(); index++)
            {
                selection = (Hde)selectionParams.N(index);
                selectionName = new HgW();
                selectionKind = new HgW();
                selectionName.e(selection.M());
                Hde.U(selection.K(), selectionKind);
                for (optionIndex = 0; optionIndex < selection.q().G(); optionIndex++)
                {
                    option = (Hdg)selection.q().N(optionIndex);
                    sign = new HgW();
                    optionText = new HgW();
                    high = new HgW();
                    low = new HgW();
                    high.e(option.j());
                    low.e(option.o());
                    Hdg.U(option.h(), sign);
                    Hdg.j(option.T(), optionText);
                    // a(n + 1) and X(n) target a row just past the n rows already present, so each
                    // option lands in its own new row; e.g. with 2 rows present, index 2 is
                    // filled.
                    rowNumber = this.oo();
                    a(rowNumber + 1);
                    X(rowNumber);
                    // Fields are matched by name, so their order in the table does not matter; a
                    // field whose name matches none of the six is left untouched.
                    for (fieldIndex = 0; fieldIndex < oU().G(); fieldIndex++)
                    {
                        fieldName = new HgW();
                        field = (Hdl)oU().N(fieldIndex);
                        fieldName.e(field.Y());
                        if (this.b(fieldName.gE(), "SELNAME") == 0)
                        {
                            SetField(fieldIndex, selectionName.gE(), selectionName.gd());
                        }
                        else
                        {
                            if (this.b(fieldName.gE(), "KIND") == 0)
                            {
                                SetField(fieldIndex, selectionKind.gE(), selectionKind.gd());
                            }
                            else
                            {
                                if (this.b(fieldName.gE(), "SIGN") == 0)
                                {
                                    SetField(fieldIndex, sign.gE(), sign.gd());
                                }
                                else
                                {
                                    if (this.b(fieldName.gE(), "OPTION") == 0)
                                    {
                                        SetField(fieldIndex, optionText.gE(), optionText.gd());
                                    }
                                    else
                                    {
                                        if (this.b(fieldName.gE(), "LOW") == 0)
                                        {
                                            SetField(fieldIndex, low.gE(), low.gd());
                                        }
                                        else
                                        {
                                            if (this.b(fieldName.gE(), "HIGH") == 0)
                                            {
                                                SetField(fieldIndex, high.gE(), high.gd());
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // Maps base.Q.V() to charMode: 2, 0 and 4 give 1, 3 gives 2, any other value stays 0.
            // charMode 1 selects the unicode decoding path below, and charMode 2 the
            // variable-width byte counting.
            encoding = base.Q.V();
            charMode = 0;
            if ((encoding == 2) || (encoding == 0) || (encoding == 4))
            {
                charMode = 1;
            }
            else
            {
                if (encoding == 3)
                {
                    charMode = 2;
                }
            }
            unicode = charMode == 1;
            // In unicode mode base.K() is bracketed by o(true) and o(false), so the flag is back
            // to false once the call returns normally.
            if (unicode)
            {
                base.o(true);
            }
            base.K();
            if (unicode)
            {
                base.o(false);
            }
            // If no table is named LISTDESC the loop ends on the last table and the check after it
            // throws HdA 833.
            for (index = 0; index < base.r(); index++)
            {
                f(index);
                if (this.b(oD(), "LISTDESC") == 0)
                {
                    break;
                }
            }
            if (this.b(oD(), "LISTDESC") != 0)
            {
                throw new HdA(833, "Execute Query error, can't get LISTDESC table parameter.");
            }
            // Old columns and rows are cleared only after the call returned and LISTDESC was
            // found.
            fields.Clear();
            results.S();
            // Each LISTDESC row becomes one HdR column, with fields matched by name as in the
            // selection loop.
            for (index = 0; index < this.oo(); index++)
            {
                X(index);
                column = new HdR();
                internalName = new HgW();
                newName = new HgW();
                typeText = new HgW();
                lengthText = new HgW();
                decimalsText = new HgW();
                description = new HgW();
                for (fieldIndex = 0; fieldIndex < oU().G(); fieldIndex++)
                {
                    fieldName = new HgW();
                    fieldValue = new HgA();
                    field = (Hdl)oU().N(fieldIndex);
                    fieldName.e(field.Y());
                    fieldValue.U(field.V());
                    if (this.b(fieldName.gE(), "FNAMEINT") == 0)
                    {
                        internalName.e(fieldValue.I());
                    }
                    else
                    {
                        if (this.b(fieldName.gE(), "FNAMENEW") == 0)
                        {
                            newName.e(fieldValue.I());
                        }
                        else
                        {
                            if (this.b(fieldName.gE(), "FTYP") == 0)
                            {
                                typeText.e(fieldValue.I());
                            }
                            else
                            {
                                if (this.b(fieldName.gE(), "FLEN") == 0)
                                {
                                    lengthText.e(fieldValue.I());
                                }
                                else
                                {
                                    if (this.b(fieldName.gE(), "FDEC") == 0)
                                    {
                                        decimalsText.e(fieldValue.I());
                                    }
                                    else
                                    {
                                        if (this.b(fieldName.gE(), "FDESC") == 0)
                                        {
                                            description.e(fieldValue.I());
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                // FLEN and FDEC are parsed through gF, and the type code comes from the first
                // character of FTYP through MivaVik.e.
                column.b(internalName.gE());
                column.G(decimalsText.gF());
                column.e(lengthText.gF());
                column.V(description.gE());
                column.I(newName.gE());
                column.Y(MivaVik.e(typeText.xw(0)));
                fields.Add(column);
                // Registers the column with results as well, so fields and results keep the same
                // column order by which LDATA values are assigned below.
                results.U(column.a(), 0, column.C(), column.b(), column.Y(), "");
            }
            // Same search as for LISTDESC; a missing LDATA table throws HdA 833.
            for (index = 0; index < base.r(); index++)
            {
                f(index);
                if (this.b(oD(), "LDATA") == 0)
                {
                    break;
                }
            }
            if (this.b(oD(), "LDATA") != 0)
            {
                throw new HdA(833, "Execute Query Error (Table parameter LDATA not found).");
            }
            // columnIndex and currentRow persist across LDATA rows, so one result row can take its
            // values from more than one LDATA row.
            columnCount = fields.G();
            columnIndex = 0;
            currentRow = null;
            for (index = 0; index < this.oo(); index++)
            {
                X(index);
                buffer = new HgW();
                // Only the first field of each LDATA row is read; in unicode mode its bytes are
                // replaced by HdK.r applied to the field's string form.
                dataField = (Hdl)oU().N(0);
                buffer.I(dataField.V());
                if (unicode)
                {
                    text = dataField.C();
                    buffer.I(HdK.r(text, true));
                }
                // Each pass cuts one value off the front of buffer. In byte mode a value takes
                // three length characters, one further byte, the value and one trailing byte; in
                // unicode mode each position takes two bytes. The loop ends once 4 or fewer bytes
                // (8 in unicode) remain.
                while (buffer.gd() > (unicode ? 8 : 4))
                {
                    prefix = new HgW();
                    lineData = new HgA();
                    // prefix and lineData both start as copies of buffer; prefix is then cut with
                    // V(0, 3), or with V(0, 6) and decoded by HdK.p in unicode mode, and trimmed
                    // of spaces.
                    prefix.xh(buffer);
                    lineData.a(buffer);
                    prefix.V(0, unicode ? 6 : 3);
                    if (unicode)
                    {
                        prefix.e(HdK.p(prefix.gl(), 0, prefix.gd(), true));
                    }
                    prefix.xI(' ');
                    // An empty prefix, or one that f matches against "/", ends processing of the
                    // rest of this LDATA row.
                    if ((prefix.gd() == 0) || (prefix.f("/")))
                    {
                        break;
                    }
                    // The prefix parsed by gF gives the value's length in characters.
                    length = prefix.gF();
                    if (unicode)
                    {
                        // Keeps bytes 8 up to (4 + length) * 2, that is characters 4 through 3 +
                        // length, then decodes them with HdK.p and re-encodes them through HdW.T;
                        // e.g. length 5 keeps bytes 8 to 18.
                        lineData.b(8, (4 + length) * 2);
                        text = HdK.p(lineData.V(), 0, lineData.S(), true);
                        lineData.U(HdW.T(text));
                    }
                    else
                    {
                        // Here length counts characters, so each multibyte character sized by
                        // MivaVik.eI extends the byte length by its extra bytes; e.g. length 3
                        // with one 2-byte character ends as 4 bytes taken from offset 4.
                        if (charMode == 2)
                        {
                            for (optionIndex = 0; optionIndex < length; )
                            {
                                charSize = MivaVik.eI(lineData.N(4 + optionIndex));
                                optionIndex += charSize;
                                if (charSize > 1)
                                {
                                    length += charSize - 1;
                                }
                            }
                            lineData.b(4, 4 + length);
                        }
                        else
                        {
                            // Byte mode with charMode 0 takes exactly length bytes starting at
                            // offset 4.
                            lineData.b(4, 4 + length);
                        }
                    }
                    // Applies the leading-zero trimming only when the current column's type code
                    // is 6; the column is the one the cycling columnIndex points at.
                    TrimLeadingZeros(columnIndex, lineData);
                    // Bytes to drop from buffer: the 4 header positions, the value and one
                    // trailing position, doubled in unicode; e.g. length 5 drops 10 bytes, or 20
                    // in unicode. In charMode 2 the length already includes the extra multibyte
                    // bytes.
                    consumed = (4 + length + 1) * (unicode ? 2 : 1);
                    // When the value reaches or passes the end of buffer, the buffer is emptied,
                    // which ends the while loop for this LDATA row.
                    if (consumed >= buffer.gd())
                    {
                        buffer.gx();
                    }
                    else
                    {
                        buffer.w(consumed);
                    }
                    // A new result row is appended each time the column index wraps to 0, and
                    // values fill it left to right; e.g. with 3 columns, the 4th value starts the
                    // second row.
                    if (columnIndex == 0)
                    {
                        results.j();
                        currentRow = results.eP(results.D() - 1);
                    }
                    currentRow.Y(columnIndex, lineData.V(), a());
                    columnIndex++;
                    columnIndex %= columnCount;
                }
            }
        }

		/// <summary>
		/// For a column of type code 6, removes one byte from the front with w(1) while h("0")
		/// holds and more than one byte remains, so the value is never emptied; other columns are
		/// left unchanged. The result is always 0 and Aj ignores it.
		/// </summary>
		private int TrimLeadingZeros(int columnIndex, HgA data) {
			int value = 0;
			HdR column = (HdR) fields.N(columnIndex);
            if (column.Y() == 6)
            {
                while (data.h("0") && data.S() > 1)
                {
                    data.w(1);
                }
            }
            else
            {
                return value;
            }
			return value;
		}

        /// <summary>
        /// Writes text into the field at index of the selected row; when a() is true the text also
        /// goes to field.p first. Returns field.I's result, which the callers in Aj discard.
        /// </summary>
        private int SetField(int index, string text, int length) {
            Hdl field;
            int value;
            field = (Hdl)oU().N(index);
            if (a())
            {
                field.p(text);
            }
            value = field.I(text, length);
            return value;
        }

          /// <summary>
          /// Reads the query's output fields and selection parameters and marks the query info as
          /// present for Aj.
          /// </summary>
          public void AM() {
            int tableIndex;
            int rowIndexInTable;
            HdR column;
            HgW listId;
            HgW line;
            HgW position;
            HgW name;
            HgW outputLength;
            HgW decimals;
            HgW currency;
            HgW typeText;
            int fieldIndex;
            HgW fieldName;
            HgA fieldValue;
            Hdl field;
            Hde selection;
            HgW selectionName;
            HgW selectionField;
            HgW selectionText;
            HgW selectionLength;
            HgW selectionKind;
            if (queryName.gd() == 0)
            {
                throw new HdA(-1, "QueryName not specified.");
            }
            // Parameters are set between base.V() and base.K(); the three lists are cleared before
            // the call, so if it throws they stay empty.
            X("RSAQ_REMOTE_QUERY_FIELDLIST");
            base.V();
            fields.Clear();
            results.S();
            selectionParams.Clear();
            N("QUERY", queryName.gE());
            N("USERGROUP", userGroup.gE());
            if (this.workspace == 1)
            {
                N("WORKSPACE", "X");
            }
            base.K();
            // Walks every returned table: FIELDS rows become output columns in fields, SEL_FIELDS
            // rows become Hde selection parameters, and any other table is skipped.
            for (tableIndex = 0; tableIndex < base.r(); tableIndex++)
            {
                f(tableIndex);
                if (this.b(oD(), "FIELDS") == 0)
                {
                    for (rowIndexInTable = 0; rowIndexInTable < this.oo(); rowIndexInTable++)
                    {
                        X(rowIndexInTable);
                        column = new HdR();
                        listId = new HgW();
                        line = new HgW();
                        position = new HgW();
                        name = new HgW();
                        outputLength = new HgW();
                        decimals = new HgW();
                        currency = new HgW();
                        typeText = new HgW();
                        for (fieldIndex = 0; fieldIndex < oU().G(); fieldIndex++)
                        {
                            fieldName = new HgW();
                            fieldValue = new HgA();
                            field = (Hdl)oU().N(fieldIndex);
                            fieldName.e(field.Y());
                            fieldValue.U(field.V());
                            if (this.b(fieldName.gE(), "LID") == 0)
                            {
                                listId.e(fieldValue.I());
                            }
                            else
                            {
                                if (this.b(fieldName.gE(), "LINE") == 0)
                                {
                                    line.e(fieldValue.I());
                                }
                                else
                                {
                                    if (this.b(fieldName.gE(), "POS") == 0)
                                    {
                                        position.e(fieldValue.I());
                                    }
                                    else
                                    {
                                        if (this.b(fieldName.gE(), "NAME") == 0)
                                        {
                                            name.e(fieldValue.I());
                                        }
                                        else
                                        {
                                            if (this.b(fieldName.gE(), "OLENG") == 0)
                                            {
                                                outputLength.e(fieldValue.I());
                                            }
                                            else
                                            {
                                                if (this.b(fieldName.gE(), "DECIMALS") == 0)
                                                {
                                                    decimals.e(fieldValue.I());
                                                }
                                                else
                                                {
                                                    if (this.b(fieldName.gE(), "CURRY") == 0)
                                                    {
                                                        currency.e(fieldValue.I());
                                                    }
                                                    else
                                                    {
                                                        if (this.b(fieldName.gE(), "TYPE") == 0)
                                                        {
                                                            typeText.e(fieldValue.I());
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        // The column takes NAME, OLENG, DECIMALS and a type code derived from the
                        // first character of TYPE.
                        column.b(name.gE());
                        column.e(outputLength.gF());
                        column.G(decimals.gF());
                        column.Y(MivaVik.e(typeText.xw(0)));
                        fields.Add(column);
                    }
                }
                else
                {
                    if (this.b(oD(), "SEL_FIELDS") == 0)
                    {
                        for (rowIndexInTable = 0; rowIndexInTable < this.oo(); rowIndexInTable++)
                        {
                            X(rowIndexInTable);
                            selection = new Hde();
                            selectionName = new HgW();
                            selectionField = new HgW();
                            selectionText = new HgW();
                            selectionLength = new HgW();
                            selectionKind = new HgW();
                            typeText = new HgW();
                            for (fieldIndex = 0; fieldIndex < oU().G(); fieldIndex++)
                            {
                                fieldName = new HgW();
                                fieldValue = new HgA();
                                field = (Hdl)oU().N(fieldIndex);
                                fieldName.e(field.Y());
                                fieldValue.U(field.V());
                                if (this.b(fieldName.gE(), "KIND") == 0)
                                {
                                    selectionKind.e(fieldValue.I());
                                }
                                else
                                {
                                    if (this.b(fieldName.gE(), "SPNAME") == 0)
                                    {
                                        selectionName.e(fieldValue.I());
                                    }
                                    else
                                    {
                                        if (this.b(fieldName.gE(), "FTEXT") == 0)
                                        {
                                            selectionText.e(fieldValue.I());
                                        }
                                        else
                                        {
                                            if (this.b(fieldName.gE(), "FNAME") == 0)
                                            {
                                                selectionField.e(fieldValue.I());
                                            }
                                            else
                                            {
                                                if (this.b(fieldName.gE(), "LENGTH") == 0)
                                                {
                                                    selectionLength.e(fieldValue.I());
                                                }
                                                else
                                                {
                                                    if (this.b(fieldName.gE(), "TYPE") == 0)
                                                    {
                                                        typeText.e(fieldValue.I());
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            // Rows whose SPNAME xC reports for "%" are skipped, so they never
                            // appear among selectionParams or in Aj's SELECTION_TABLE.
                            if (!selectionName.xC("%"))
                            {
                                selection.o(MivaVik.e(typeText.xw(0)));
                                selection.U(selectionText.gE());
                                selection.K(selectionName.gE());
                                selection.j(selectionField.gE());
                                selection.T(selectionLength.gF());
                                // A KIND that f matches to "S" stores 0; anything else, including
                                // an empty KIND, stores 1. Aj turns this value back into text with
                                // Hde.U.
                                if (selectionKind.f("S"))
                                {
                                    selection.h(0);
                                }
                                else
                                {
                                    selection.h(1);
                                }
                                selectionParams.Add(selection);
                            }
                        }
                    }
                }
            }
            // Set only after every table was read; Aj checks this flag before running.
            hasQueryInfo = true;
        }

        /// <summary>
        /// Lists catalog entries: the function area is always "*" and the user group falls back to
        /// "*" when empty; each row of the first returned table becomes an Hdd holding its NUM,
        /// QUERY and VARIANT values.
        /// </summary>
        public void AI() {
            int rowNumber;
            Hdd entry;
            int fieldIndex;
            HgW fieldName;
            HgA fieldValue;
            Hdl field;
            if (queryName.gd() == 0)
            {
                throw new HdA(-1, "QueryName not specified.");
            }
            X("RSAQ_REMOTE_QUERY_CALL_CATALOG");
            base.V();
            N("GENERIC_FUNCAREA", "*");
            if (this.workspace == 1)
            {
                N("WORKSPACE", "X");
            }
            if (userGroup.gd() != 0)
            {
                N("GENERIC_USERGROUP", userGroup.gE());
            }
            else
            {
                N("GENERIC_USERGROUP", "*");
            }
            if (queryName.gd() != 0)
            {
                N("GENERIC_QUERYNAME", queryName.gE());
            }
            else
            {
                N("GENERIC_QUERYNAME", "*");
            }
            base.K();
            // catalog is cleared only after base.K() returns, so a failing call leaves the
            // previous catalog in place.
            catalog.Clear();
            // Only table 0 is read, whatever its name.
            f(0);
            for (rowNumber = 0; rowNumber < this.oo(); rowNumber++)
            {
                X(rowNumber);
                entry = new Hdd();
                for (fieldIndex = 0; fieldIndex < oU().G(); fieldIndex++)
                {
                    fieldName = new HgW();
                    fieldValue = new HgA();
                    field = (Hdl)oU().N(fieldIndex);
                    fieldName.e(field.Y());
                    fieldValue.U(field.V());
                    if (this.b(fieldName.gE(), "NUM") == 0)
                    {
                        entry.I(fieldValue.I());
                    }
                    else
                    {
                        if (this.b(fieldName.gE(), "QUERY") == 0)
                        {
                            entry.h(fieldValue.I());
                        }
                        else
                        {
                            if (this.b(fieldName.gE(), "VARIANT") == 0)
                            {
                                entry.p(fieldValue.I());
                            }
                        }
                    }
                }
                catalog.Add(entry);
            }
        }

        /// <summary>
        /// Answers property requests for this class before falling back to the base class.
        /// </summary>
        protected internal override string Qy(HdN request) {
            int index;
            HdR column;
            string value;
            // Handles only the QueryFieldsOriginalName request: an index outside fields, or a
            // request where N() is false, yields an empty string; any other request name goes to
            // the base class.
            if (request.D("QueryFieldsOriginalName"))
            {
                index = request.o();
                if ((index < 0) || (index >= fields.G()))
                {
                    value = "";
                }
                else
                {
                    column = (HdR)fields.N(index);
                    if (request.N())
                    {
                        value = column.o();
                    }
                    else
                    {
                        value = "";
                    }
                }
            }
            else
            {
                value = base.Qy(request);
            }
            return value;
        }

        /// <summary>
        /// Set through L(int) and sent as DBACC text by Aj.
        /// </summary>
        private int dbAccess;
        /// <summary>
        /// Only 0 or 1, enforced by T(int).
        /// </summary>
        private int workspace;
        /// <summary>
        /// -1 when unset; checked by h(int) on each use through I().
        /// </summary>
        private int selectionIndex;
        private int rowIndex;
        /// <summary>
        /// True from the end of a completed AM until the next Reset or I(string).
        /// </summary>
        private bool hasQueryInfo;
        /// <summary>
        /// Null unless the owner passed to the constructor was an Hgc.
        /// </summary>
        private Hgc eventSink = null;
        private HgW queryName = new HgW();
        /// <summary>
        /// HdR output columns from AM's FIELDS table or Aj's LISTDESC; Aj registers the same
        /// columns with results in the same order.
        /// </summary>
        private Pbo fields = new Pbo();
        /// <summary>
        /// Hdd entries filled by AI.
        /// </summary>
        private Pbo catalog = new Pbo();
        /// <summary>
        /// Hde entries from AM's SEL_FIELDS table; Aj sends their options.
        /// </summary>
        private Pbo selectionParams = new Pbo();
        /// <summary>
        /// Result rows built by Aj; o() counts them, and QQ(int) and p() choose and read one.
        /// </summary>
        private MivaVik results = new MivaVik();
        private HgW extra = new HgW();
        private HgW userGroup = new HgW();
        private HgW variant = new HgW();
	}
}
