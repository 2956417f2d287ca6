/*
 * Runs remote function calls either through an inherited transport or, when q() reports mode 3
 * from dur.A(), by building SOAP envelopes through the XAe client held in soap. A typical SOAP
 * call flows through PrepareRequest (endpoint and headers), InvokeFunction (serializes parameters
 * and tables, then reads outputs back), and SendRequest (transmits and turns errors into af
 * events). Structure layouts are loaded by LoadStructure, which tries three metadata calls in
 * turn. Result values and rows are forwarded to an optional iAm listener through the an, np, ua,
 * Zt, af, ZB and nJ overrides. G() must run before the parameterless N() can execute a function,
 * unless the OverrideInfoCheck setting is on.
 */
namespace rys250J {
    internal class inA : inL {
        /// <summary>
        /// Set only by G(); cleared by N(string) and by Reset, so picking a new function name
        /// forces its definition to be fetched again before N() will run.
        /// </summary>
        private bool infoRetrieved;

        /// <summary>
        /// Lets N() skip the G() check; changed only through the OverrideInfoCheck setting in ZQ
        /// and reset to false by Reset.
        /// </summary>
        private bool overrideInfoCheck;

        /// <summary>
        /// Passed by ExecuteFunction to InvokeFunction as fireRows, which decides whether returned
        /// table rows raise an and np events. Reset sets it to true; the SOAPFireTableRow setting
        /// changes it.
        /// </summary>
        private bool fireTableRows;

        /// <summary>
        /// The SOAP client used by every method on the q() path; it is created in the constructor
        /// and reconfigured by Reset and by PrepareRequest.
        /// </summary>
        private XAe soap;

        /// <summary>
        /// Wraps this instance and is handed to the SOAP client when the client is built.
        /// </summary>
        private iLA soapSink;

        /// <summary>
        /// Null unless the owner or a later T(object) target is an iAm; every event forwarder does
        /// nothing while it is null.
        /// </summary>
        private iAm listener = null;

        /// <summary>
        /// Holds the current function name: N(string) sets it, T() reads it, and Reset clears it.
        /// </summary>
        private iAt functionName = new iAt ();

        /// <summary>
        /// The sink and the SOAP client must exist before Reset runs, because Reset calls into
        /// soap; creating them after Reset would dereference a null field.
        /// </summary>
        public inA (object owner, object config) : base (owner, config) {
            if (owner is iAm) {
                listener = (iAm)owner;
            }

            this.soapSink = new iLA (this);
            soap = new XAe ((iLL)this.soapSink, config);
            Reset ();
        }

        /// <summary>
        /// Replaces the listener only when the target is an iAm; any other object, null included,
        /// leaves the current listener as it is.
        /// </summary>
        public void T (object target) {
            if (target is iAm) {
                listener = (iAm)target;
            }
        }

        /// <summary>
        /// The overrides below forward each event to the listener unchanged and drop it when no
        /// listener is set.
        /// </summary>
        public override void an (string name, byte[] data) {
            if (listener != null) {
                listener.at (name, data);
            }
        }

        public override void np (string tableName, string fieldName, int fieldType, int fieldSize, byte[] value) {
            if (listener != null) {
                listener.Df (tableName, fieldName, fieldType, fieldSize, value);
            }
        }

        public override void ua (string name, int type, int flags, byte[] value) {
            if (listener != null) {
                listener.uC (name, type, flags, value);
            }
        }

        public override void Zt (string message) {
            if (listener != null) {
                listener.Zt (message);
            }
        }

        public override void af (int code, string description) {
            if (listener != null) {
                listener.af (code, description);
            }
        }

        public virtual void ZB (string text) {
            if (listener != null) {
                listener.ZB (text);
            }
        }

        public virtual void nJ (byte[] data, string name, string text, string type, bool[] flags) {
            if (listener != null) {
                listener.nJ (data, name, text, type, flags);
            }
        }

        /// <summary>
        /// Returns the name last stored by N(string), or the cleared value after Reset.
        /// </summary>
        public string T () {
            return functionName.e ();
        }

        /// <summary>
        /// Stores a new name; the returned value is whatever iAt.O reports.
        /// </summary>
        public int N (string name) {
            infoRetrieved = false;
            return functionName.O (name);
        }

        /// <summary>
        /// On the SOAP path the index goes to the SOAP client; otherwise it goes to the base d
        /// method with false.
        /// </summary>
        public virtual void W (int index) {
            if (q ()) {
                soap.DO (index);
            } else {
                this.d (index, false);
            }
        }

        /// <summary>
        /// On the SOAP path the system information comes from a remote call, not from the base
        /// class.
        /// </summary>
        public override int SE () {
            return q () ? GetSystemInfo () : base.SE ();
        }

        /// <summary>
        /// On the SOAP path, an XoQ thrown by soap.rd is passed to tQ.PC rather than propagated.
        /// </summary>
        public override void Sx () {
            if (q ()) {
                try {
                    soap.rd ();
                }
                catch (XoQ ex) {
                    tQ.PC (ex);
                }
            } else {
                base.Sx ();
            }
        }

        /// <summary>
        /// On the SOAP path, sends RFC_PING with empty input, output and table collections and with
        /// fireRows false, so no row events are raised.
        /// </summary>
        public override void Su () {
            if (q ()) {
                iVB inputs = new iVB ();
                iVB outputs = new iVB ();
                iVB tables = new iVB ();
                InvokeFunction ("RFC_PING", inputs, outputs, tables, false);
            } else {
                base.Su ();
            }
        }

        /// <summary>
        /// Does nothing on the SOAP path; only the base implementation acts.
        /// </summary>
        public override void Sw () {
            if (!q ()) {
                base.Sw ();
            }
        }

        /// <summary>
        /// The value is ignored on the SOAP path.
        /// </summary>
        public override void Zv (string value) {
            if (!q ()) {
                base.Zv (value);
            }
        }

        /// <summary>
        /// Requires a prior G() call, unless overrideInfoCheck is set. Without either, it throws
        /// iLt code -1 before any request is built.
        /// </summary>
        public int N () {
            if (!overrideInfoCheck && !infoRetrieved) {
                throw new iLt (-1, "Retrieve the function's definition and structure with the GetFunctionInfo method before attempting this operation.");
            }

            return Ex (this.T (), false, true);
        }

        /// <summary>
        /// Te() runs first on both paths. On the SOAP path the two flags are ignored and the result
        /// comes from ExecuteFunction.
        /// </summary>
        public override int Ex (string name, bool firstFlag, bool secondFlag) {
            Te ();
            if (q ()) {
                return ExecuteFunction (name);
            }

            return base.Ex (name, firstFlag, secondFlag);
        }

        /// <summary>
        /// SK and Za both reset the whole component; SK always uses full mode.
        /// </summary>
        public override int SK () {
            return Reset ();
        }

        public override int Za (bool full) {
            return Reset (full);
        }

        /// <summary>
        /// Always returns 0.
        /// </summary>
        public int W () {
            return 0;
        }

        /// <summary>
        /// Clears local state, then resets the SOAP client, and only after that calls soap.cj, so
        /// the PreserveWhitespace option is set again on every reset. base.Za runs before soap.DO
        /// so that the value handed to the SOAP client is read from the base after its own reset.
        /// </summary>
        private int Reset (bool full) {
            duv = 0;
            infoRetrieved = false;
            overrideInfoCheck = false;
            fireTableRows = true;
            functionName.s ();
            soap.ry ();
            soap.cj ("PreserveWhitespace=True");
            base.Za (full);
            soap.DO (base.G ());
            return 0;
        }

        private int Reset () {
            return Reset (true);
        }

        /// <summary>
        /// Loads the definition of the current function through the base l method, passing whether
        /// the SOAP path is active. It then marks the information as retrieved, which unlocks N().
        /// </summary>
        public int G () {
            Te ();
            l (this.T (), q (), true);
            infoRetrieved = true;
            return 0;
        }

        /// <summary>
        /// Scans the request parameters in duu in order and sets the value on the first one whose
        /// name compares equal through l(...) == 0, returning that parameter's result. If no name
        /// matches, it throws iLt 432; for example, P("X", "1") with no parameter X gives
        /// "Parameter 'X' not found in the RequestParameters collection."
        /// </summary>
        public int P (string name, string value) {
            for (int i = 0; i < duu.T (); i++) {
                iAe param = (iAe)duu.s (i);
                if (l (param.s (), name) == 0) {
                    return param.V (value);
                }
            }

            iAt message = new iAt ();
            message.O ("Parameter '");
            message.b (name);
            message.b ("' not found in the RequestParameters collection.");
            throw new iLt (432, message.e ());
        }

        /// <summary>
        /// Each recognized setting is read when setting.N() is true, which returns its current
        /// value. Otherwise the setting is written and the method falls through to return "".
        /// Proxy, firewall and security API settings, and writes of the KeepAlive and LogLevel
        /// settings, pass the raw setting text to soap.cj. For proxy, firewall and security API
        /// settings, soap.cj's reply is returned; for KeepAlive and LogLevel it is discarded.
        /// Unrecognized settings go to the base class.
        /// </summary>
        protected internal override string ZQ (iLV setting) {
            if (setting.l ("OverrideInfoCheck")) {
                if (setting.N ()) {
                    return overrideInfoCheck ? "True" : "False";
                }

                overrideInfoCheck = setting.q ();
            } else if (setting.l ("ProxyAutoDetect")) {
                if (setting.N ()) {
                    return soap.cu () ? "True" : "False";
                }

                soap.eW (setting.q ());
            } else if (setting.l ("ProxyAuthorization") || setting.l ("ProxyAuthScheme") || setting.l ("ProxyPassword") || setting.l ("ProxyPort") || setting.l ("ProxyServer") || setting.l ("ProxyUser") || setting.l ("FirewallAutoDetect") || setting.l ("FirewallHost") || setting.l ("FirewallPassword") || setting.l ("FirewallPort") || setting.l ("FirewallUser") || setting.l ("FirewallType") || setting.l ("RaiseProxyReadErrors")) {
                return soap.cj (setting.e ());
            } else if (setting.l ("LocalHost")) {
                if (setting.N ()) {
                    return soap.cs ();
                }

                soap.ec (setting.X ());
            } else if (setting.l ("SOAPFireTableRow")) {
                if (setting.N ()) {
                    return fireTableRows ? "True" : "False";
                }

                fireTableRows = setting.q ();
            } else if (setting.l ("UseInternalSecurityAPI") || setting.l ("UseManagedSecurityAPI")) {
                return soap.cj (setting.e ());
            } else if (setting.l ("KeepAlive")) {
                soap.cj (setting.e ());
            } else if (setting.l ("LogLevel")) {
                soap.cj (setting.e ());
            } else {
                return base.ZQ (setting);
            }

            return "";
        }

        /// <summary>
        /// Every overridden operation branches on this check; 3 is the only value of dur.A() that
        /// selects the SOAP-backed code.
        /// </summary>
        protected internal bool q () {
            return dur.A () == 3;
        }

        /// <summary>
        /// Copies values from dur into dus, calls RFC_GET_SYSTEM_INFO, and then walks the children
        /// of RFCSI_EXPORT by 1-based index. It returns 0 even when that element is missing from
        /// the response.
        /// </summary>
        private int GetSystemInfo () {
            dus.fB ("Northwind SAP Integrator");
            dus.h (dur.T ());
            dus.q (dur.W ());
            PrepareRequest ("RFC_GET_SYSTEM_INFO");
            SendRequest ();
            iAt path = new iAt ();
            path.O ("/Envelope/Body/[1]/RFCSI_EXPORT");
            if (soap.cx (path.e ())) {
                soap.cc (path.e ());
                // The path is cut back to this length on each pass and a new index is appended.
                // The path is the base path followed by "/[1]", then the base path followed by
                // "/[2]", and so on up to the count that soap.re reports.
                int baseLength = path.c ();
                int count = soap.re ();
                for (int i = 1; i <= count; i++) {
                    path.KN (baseLength);
                    path.b ("/[");
                    path.i (i);
                    path.l (']');
                    soap.cc (path.e ());
                    // Each child element is matched by name against six known fields; a child with
                    // any other name is ignored.
                    if (G (soap.rf (), "RFCCHARTYP") == 0) {
                        dus.fk (soap.rI ());
                    } else if (G (soap.rf (), "RFCDEST") == 0) {
                        dus.k (soap.rI ());
                    } else if (G (soap.rf (), "RFCKERNRL") == 0) {
                        dus.fj (soap.rI ());
                    } else if (G (soap.rf (), "RFCIPADDR") == 0) {
                        dus.s (soap.rI ());
                    } else if (G (soap.rf (), "RFCSYSID") == 0) {
                        dus.d (soap.rI ());
                    } else if (G (soap.rf (), "RFCSAPRL") == 0) {
                        dus.fE (soap.rI ());
                    }
                }
            }

            return 0;
        }

        /// <summary>
        /// On the SOAP path, structure definitions come from LoadStructure and its remote metadata
        /// calls instead of the base class.
        /// </summary>
        protected internal override void uB (string name, string structure, bool flag, int index) {
            if (q ()) {
                LoadStructure (name, structure, flag, index);
            } else {
                base.uB (name, structure, flag, index);
            }
        }

        /// <summary>
        /// Calls RFC_GET_STRUCTURE_DEFINITION with TABNAME set to the structure name, a TABLENGTH
        /// export, and a FIELDS table laid out as fixed 77-byte rows (EXID at offset 76, length 1).
        /// When duz is false, only the first row is checked. If that row's EXID starts with 'L',
        /// its FIELDNAME replaces typeName and the method returns true. When duz is true, the
        /// method fills target and always returns false.
        /// </summary>
        private bool GetStructureDefinition (string structure, iAt typeName, iAP target) {
            iVB importParams = new iVB ();
            iVB exportParams = new iVB ();
            iVB tableParams = new iVB ();
            iAe tabName = new iAe ();
            iAe tabLength = new iAe ();
            iAP fields = new iAP ();
            // InvokeFunction sends and reads back at most dvb tables, so a value of 1 restricts it
            // to the FIELDS table at index 0.
            dvb = 1;
            fields.sf (duy);
            tabName.e ("TABNAME");
            tabName.V (structure);
            tabName.P (0);
            tabLength.e ("TABLENGTH");
            tabLength.V ("4");
            tabLength.P (8);
            fields.s (false);
            fields.b ("FIELDS");
            fields.h ("TABNAME", 0, 30, 'C');
            fields.h ("FIELDNAME", 30, 30, 'C');
            fields.h ("POSITION", 60, 4, 'I');
            fields.h ("OFFSET", 64, 4, 'I');
            fields.h ("INTLENGTH", 68, 4, 'I');
            fields.h ("DECIMALS", 72, 4, 'I');
            fields.h ("EXID", 76, 1, 'C');
            importParams.k ((object)tabName);
            exportParams.k ((object)tabLength);
            tableParams.k ((object)fields);
            InvokeFunction ("RFC_GET_STRUCTURE_DEFINITION", importParams, exportParams, tableParams, false);
            iAP result = (iAP)tableParams.s (0);
            iAt exid = new iAt ();
            iAV row;
            if (!duz) {
                row = result.sW (0);
                exid.O (row.nfu ("EXID"));
                if (exid.c () != 0 && exid.Kd (0) == 'L') {
                    typeName.O (row.nfu ("FIELDNAME"));
                    typeName.q ();
                    return true;
                }

                return false;
            }

            // The export parameter now holds the length returned by the remote call; it becomes
            // the total length of target.
            iAe length = (iAe)exportParams.s (0);
            target.l (inn.uT (length.k ()));
            iAt fieldName = new iAt ();
            iAt offset = new iAt ();
            iAt intLength = new iAt ();
            iAt decimals = new iAt ();
            for (int i = 0; i < result.j (); i++) {
                row = result.sW (i);
                fieldName.O (row.nfu ("FIELDNAME"));
                offset.O (row.nfu ("OFFSET"));
                intLength.O (row.nfu ("INTLENGTH"));
                decimals.O (row.nfu ("DECIMALS"));
                exid.O (row.nfu ("EXID"));
                // Fields with an empty EXID or an EXID starting with 'L' are skipped. Each other
                // field is registered through q and also added to target with its offset, length
                // and decimals parsed by inn.uT.
                if (exid.c () != 0 && exid.Kd (0) != 'L') {
                    q (structure, fieldName.e (), inn.uT (offset.e ()), inn.uT (intLength.e ()), inn.uT (decimals.e ()), exid.Kd (0));
                    target.S (fieldName.e (), inn.uT (offset.e ()), inn.uT (intLength.e ()), inn.uT (decimals.e ()), exid.Kd (0), "");
                }
            }

            return false;
        }

        /// <summary>
        /// When index is -1, a new layout is created and appended to dut at the end. Otherwise,
        /// c(false) runs first and the existing layout at that index is refilled in place.
        /// GetStructureDefinition runs first and can replace typeName. When duz is false,
        /// RFC_GET_UNICODE_STRUCTURE is then queried for that type name. The return value is 0, or
        /// the iLt code from a failed Unicode query that led to the LoadNametab fallback.
        /// </summary>
        private int LoadStructure (string name, string structure, bool flag, int index) {
            int result = 0;
            iAt typeName = new iAt ();
            typeName.O (structure);
            iAP target = null;
            if (index == -1) {
                target = new iAP ();
            } else {
                c (false);
                target = (iAP)dut.s (index);
            }

            target.s (false);
            target.sf (duy);
            target.b (name);
            target.G (structure);
            target.j (flag);
            // The boolean result is not used; its effect here is the possible change to typeName.
            GetStructureDefinition (structure, typeName, target);
            if (!duz) {
                iVB importParams = new iVB ();
                iVB exportParams = new iVB ();
                iVB tableParams = new iVB ();
                iAe tabName = new iAe ();
                iAe tabLength = new iAe ();
                // These FIELDS rows use a 96-byte layout. Only the OFFSET_B1 and LENGTH_B1 columns
                // are read back; the B2 and B4 columns are declared so the row layout matches.
                iAP fields = new iAP ();
                dvb = 1;
                fields.s (false);
                fields.sf (duy);
                tabName.e ("TABNAME");
                tabName.V (typeName.e ());
                tabName.P (0);
                tabLength.e ("B1_TABLENGTH");
                tabLength.V ("4");
                tabLength.P (8);
                fields.b ("FIELDS");
                fields.h ("TABNAME", 0, 30, 'C');
                fields.h ("FIELDNAME", 30, 30, 'C');
                fields.h ("POSITION", 60, 4, 'I');
                fields.h ("EXID", 64, 1, 'C');
                fields.h ("DECIMALS", 68, 4, 'I');
                fields.h ("OFFSET_B1", 72, 4, 'I');
                fields.h ("LENGTH_B1", 76, 4, 'I');
                fields.h ("OFFSET_B2", 80, 4, 'I');
                fields.h ("LENGTH_B2", 84, 4, 'I');
                fields.h ("OFFSET_B4", 88, 4, 'I');
                fields.h ("LENGTH_B4", 92, 4, 'I');
                importParams.k ((object)tabName);
                exportParams.k ((object)tabLength);
                tableParams.k ((object)fields);
                bool useNametab = false;
                try {
                    InvokeFunction ("RFC_GET_UNICODE_STRUCTURE", importParams, exportParams, tableParams, false);
                }
                catch (iLt ex) {
                    result = ex.k ();
                    iAt error = new iAt ();
                    error.O (iLt.d (ex));
                    if (error.F ("TABLE_NOT_ACTIVE") || error.F ("UNSUPPORTED_TYPE")) {
                        useNametab = true;
                        // typeName starts as the structure name, so the structure name is used
                        // here only when typeName is empty.
                        LoadNametab (typeName.c () > 0 ? typeName.e () : structure, target);
                    } else {
                        throw;
                    }
                }

                if (!useNametab) {
                    iAe length = (iAe)exportParams.s (0);
                    iAP rows = (iAP)tableParams.s (0);
                    target.l (inn.uT (length.k ()));
                    iAt fieldName = new iAt ();
                    iAt offset = new iAt ();
                    iAt fieldLength = new iAt ();
                    iAt decimals = new iAt ();
                    iAt exid = new iAt ();
                    for (int i = 0; i < rows.j (); i++) {
                        iAV row = rows.sW (i);
                        fieldName.O (row.nfu ("FIELDNAME"));
                        offset.O (row.nfu ("OFFSET_B1"));
                        fieldLength.O (row.nfu ("LENGTH_B1"));
                        decimals.O (row.nfu ("DECIMALS"));
                        exid.O (row.nfu ("EXID"));
                        // Unlike the other two loaders, this loop accepts any non-empty EXID,
                        // including 'L'.
                        if (exid.c () != 0) {
                            q (structure, fieldName.e (), inn.uT (offset.e ()), inn.uT (fieldLength.e ()), inn.uT (decimals.e ()), exid.Kd (0));
                            target.S (fieldName.e (), inn.uT (offset.e ()), inn.uT (fieldLength.e ()), inn.uT (decimals.e ()), exid.Kd (0), "");
                        }
                    }
                }
            }

            // A refilled existing layout is already in dut; appending it again would duplicate it.
            if (index == -1) {
                dut.k ((object)target);
            }

            return result;
        }

        /// <summary>
        /// Calls RFC_GET_NAMETAB, declaring a NAMETAB table of X031L rows, a HEADER table of X030L
        /// rows, and a HEADER export parameter. TABLEN from the first header row becomes the layout
        /// length. Numeric columns are declared as raw 'X' bytes and decoded here instead of being
        /// parsed as text.
        /// </summary>
        private void LoadNametab (string structure, iAP target) {
            iVB importParams = new iVB ();
            iVB exportParams = new iVB ();
            iVB tableParams = new iVB ();
            iAe tabName = new iAe ();
            iAe header = new iAe ();
            iAP nametab = new iAP ();
            iAP headerTable = new iAP ();
            // As in the other loaders, this caps the tables that InvokeFunction serializes and
            // reads back at the one at index 0.
            dvb = 1;
            nametab.sf (duy);
            headerTable.sf (duy);
            tabName.e ("TABNAME");
            tabName.V (structure);
            tabName.P (0);
            header.e ("HEADER");
            header.P (17);
            header.k ("X030L");
            header.c (1);
            nametab.s (false);
            nametab.b ("NAMETAB");
            nametab.G ("X031L");
            nametab.h ("TABNAME", 0, 30, 'C');
            nametab.h ("POSITION", 30, 2, 'X');
            nametab.h ("FLAG1", 32, 1, 'X');
            nametab.h ("FLAG2", 33, 1, 'X');
            nametab.h ("FLAG3", 34, 1, 'X');
            nametab.h ("FLAG4", 35, 1, 'X');
            nametab.h ("DBTABPOS", 36, 2, 'X');
            nametab.h ("FIELDTYPE", 38, 1, 'X');
            nametab.h ("OFFSET", 39, 4, 'X');
            nametab.h ("DBLENGTH", 43, 2, 'X');
            nametab.h ("DBLENGTH2", 45, 4, 'X');
            nametab.h ("EXLENGTH", 49, 2, 'X');
            nametab.h ("DECIMALS", 51, 1, 'X');
            nametab.h ("DEPTH", 52, 1, 'X');
            nametab.h ("FLDALIGN", 53, 1, 'X');
            nametab.h ("FIELDNAME", 54, 30, 'C');
            nametab.h ("ROLLNAME", 84, 30, 'C');
            nametab.h ("ABTYPE", 114, 1, 'X');
            nametab.h ("DTYP", 115, 4, 'C');
            nametab.h ("EXID", 119, 1, 'C');
            nametab.h ("REFTABLE", 120, 30, 'C');
            nametab.h ("REFFIELD", 150, 30, 'C');
            nametab.h ("PRECFIELD", 180, 2, 'X');
            nametab.h ("CONVEXIT", 182, 5, 'C');
            nametab.h ("MEMORYID", 187, 20, 'C');
            nametab.h ("CHECKTABLE", 207, 30, 'C');
            nametab.h ("DIGITS", 237, 2, 'X');
            headerTable.s (false);
            headerTable.b ("HEADER");
            headerTable.G ("X030L");
            headerTable.h ("TABNAME", 0, 30, 'C');
            headerTable.h ("DBASE", 30, 1, 'C');
            headerTable.h ("UUID", 31, 16, 'X');
            headerTable.h ("CRSTAMP", 47, 14, 'C');
            headerTable.h ("ABSTAMP", 61, 14, 'C');
            headerTable.h ("DYSTAMP", 75, 14, 'C');
            headerTable.h ("FLDCNT", 89, 2, 'X');
            headerTable.h ("TABLEN", 91, 4, 'X');
            headerTable.h ("KEYCNT", 95, 1, 'X');
            headerTable.h ("KEYLEN", 96, 2, 'X');
            headerTable.h ("CLPOS", 98, 1, 'X');
            headerTable.h ("TABTYPE", 99, 1, 'C');
            headerTable.h ("TABFORM", 100, 1, 'C');
            headerTable.h ("REFNAME", 101, 30, 'C');
            headerTable.h ("FLAGBYTE", 131, 1, 'X');
            headerTable.h ("EXROUT", 132, 1, 'X');
            headerTable.h ("FLAG3", 133, 1, 'X');
            headerTable.h ("FLAG4", 134, 1, 'X');
            headerTable.h ("FLAG5", 135, 1, 'X');
            headerTable.h ("FLAG6", 136, 1, 'X');
            headerTable.h ("BUFSTATE", 137, 1, 'C');
            headerTable.h ("BUFPARM", 138, 2, 'X');
            headerTable.h ("ALIGN", 140, 1, 'X');
            headerTable.h ("POINTERLG", 141, 1, 'X');
            headerTable.h ("UNICODELG", 142, 1, 'X');
            headerTable.h ("COMPCNT", 143, 2, 'X');
            headerTable.h ("LEAFCNT", 145, 2, 'X');
            importParams.k ((object)tabName);
            exportParams.k ((object)header);
            tableParams.k ((object)nametab);
            tableParams.k ((object)headerTable);
            InvokeFunction ("RFC_GET_NAMETAB", importParams, exportParams, tableParams, false);
            iAP nametabRows = (iAP)tableParams.s (0);
            iAP headerRows = (iAP)tableParams.s (1);
            iAV row = headerRows.sW (0);
            byte[] bytes = row.nfn ("TABLEN");
            // TABLEN is decoded from its 4 raw bytes by iAr.O starting at byte 0, not parsed from
            // text.
            int tableLength = iAr.O (bytes, 0);
            target.l (tableLength);
            iAt fieldName = new iAt ();
            iAt exid = new iAt ();
            for (int i = 0; i < nametabRows.j (); i++) {
                row = nametabRows.sW (i);
                fieldName.O (row.nfu ("FIELDNAME"));
                bytes = row.nfn ("OFFSET");
                int offset = iAr.O (bytes, 0);
                bytes = row.nfn ("DBLENGTH2");
                int length = iAr.O (bytes, 0);
                bytes = row.nfn ("DECIMALS");
                // DECIMALS is a single raw byte, so it is used directly and can only range from 0
                // to 255.
                int decimals = bytes[0];
                exid.O (row.nfu ("EXID"));
                // As in GetStructureDefinition, fields with an empty EXID or an EXID starting with
                // 'L' are left out of the layout.
                if (exid.c () != 0 && exid.Kd (0) != 'L') {
                    q (structure, fieldName.e (), offset, length, decimals, exid.Kd (0));
                    target.S (fieldName.e (), offset, length, decimals, exid.Kd (0), "");
                }
            }
        }

        /// <summary>
        /// Runs the function with the component's request parameters (duu), response parameters (L)
        /// and tables (dut). It then places the cursors: with no tables, dun and duo are both -1.
        /// Otherwise dun is 0, and duo is 0 only when TI() is above 0.
        /// </summary>
        private int ExecuteFunction (string name) {
            int result = InvokeFunction (name, duu, L, dut, fireTableRows);
            if (dut.T () == 0) {
                dun = -1;
                duo = -1;
            } else {
                dun = 0;
                duo = TI () > 0 ? 0 : -1;
            }

            return result;
        }

        /// <summary>
        /// Serializes every named input, then up to dvb tables, then sends the request. Afterwards,
        /// each named output is filled from the response element of the same name, and the tables
        /// are read back, optionally raising row events. Counts are checked before anything is
        /// built: 255 of each is accepted, while 256 or more inputs, outputs or tables throw iLt
        /// 804.
        /// </summary>
        private int InvokeFunction (string name, iVB inputs, iVB outputs, iVB tables, bool fireRows) {
            iAt buffer = new iAt ();
            iAt value = new iAt ();
            if (inputs.T () >= 256) {
                throw new iLt (804, "Maximum number of allowable parameters exceeded.");
            }

            if (outputs.T () >= 256) {
                throw new iLt (804, "Maximum number of allowable parameters exceeded.");
            }

            if (tables.T () >= 256) {
                buffer.O ("Maximum number of tables exceeded (");
                buffer.i (256);
                buffer.b (").");
                throw new iLt (804, buffer.e ());
            }

            PrepareRequest (name);
            for (int i = 0; i < inputs.T (); i++) {
                iAe param = (iAe)inputs.s (i);
                // Parameters with an empty name (z returns 0) are neither sent nor filled from the
                // response.
                if (z (param.s ()) == 0) {
                    continue;
                }

                value.s ();
                // Kinds 5 and 17 serialize the table at the index given by param.F(), passing true
                // for kind 17. Kind 4 writes the value through M with its data and W(). All other
                // kinds send the string value after iAP.su has processed it.
                if (param.c () == 5 || param.c () == 17) {
                    iAP table = (iAP)tables.s (param.F ());
                    if (table != null) {
                        table.j (value, param.c () == 17, (inL)this, true);
                    }
                } else if (param.c () == 4) {
                    value.M (param.e (), param.W ());
                } else {
                    value.O (param.k ());
                    iAP.su (value);
                }

                soap.A (param.s (), value.e ());
            }

            // For example, three tables with dvb at 1 give one table sent and one read back.
            int tableCount = tables.T ();
            if (dvb < tableCount) {
                tableCount = dvb;
            }

            for (int i = 0; i < tableCount; i++) {
                iAP table = (iAP)tables.s (i);
                if (table == null || z (table.e ()) == 0) {
                    continue;
                }

                soap.DoE (1);
                buffer.s ();
                table.k (buffer, (inL)this, false);
                soap.A (table.e (), buffer.e ());
            }

            SendRequest ();
            for (int i = 0; i < outputs.T (); i++) {
                iAe param = (iAe)outputs.s (i);
                if (z (param.s ()) == 0) {
                    continue;
                }

                // Only the first response element whose name matches is used, because of the
                // break. An output with no matching element keeps its previous value and raises no
                // ua event.
                int count = soap.cy ();
                for (int j = 0; j < count; j++) {
                    if (G (param.s (), soap.eL (j)) != 0) {
                        continue;
                    }

                    value.O (soap.eO (j));
                    if (param.c () == 5 || param.c () == 17) {
                        iAP table = (iAP)tables.s (param.F ());
                        if (table != null) {
                            table.c (soap, param.c () == 17, dva);
                        }
                    } else if (param.c () == 4) {
                        // Kind 4 stores the response text through value.z and e(V, c), kinds 1 and
                        // 3 pass it through iAP.se and iAP.sD first, and every other kind stores
                        // the text directly; each filled output raises a ua event.
                        value.z ();
                        param.e (value.V (), value.c ());
                    } else if (param.c () == 1) {
                        iAP.se (value);
                        param.V (value.e ());
                    } else if (param.c () == 3) {
                        iAP.sD (value);
                        param.V (value.e ());
                    } else {
                        param.V (value.e ());
                    }

                    ua (param.s (), param.c (), param.P (), param.e ());
                    break;
                }
            }

            for (int i = 0; i < tableCount; i++) {
                iAP table = (iAP)tables.s (i);
                if (table == null || z (table.e ()) == 0) {
                    continue;
                }

                // Each table is loaded from the response even when fireRows is false, so the data
                // is available without events.
                table.M (soap, dva);
                if (fireRows && table.j () > 0) {
                    for (int row = 0; row < table.j (); row++) {
                        // The an event carries the raw row from N(row) only when dvc is set, and
                        // null otherwise. An np event follows for each field of that row.
                        if (dvc) {
                            an (table.e (), table.N (row, (inn)this));
                        } else {
                            an (table.e (), null);
                        }

                        iAV record = table.sW (row);
                        for (int field = 0; field < record.W (); field++) {
                            np (table.e (), record.ZR (field), record.Zp (field), record.ZJ (field), record.nff (field));
                        }
                    }
                }
            }

            return 0;
        }

        /// <summary>
        /// Throws iLt -1 when no URL is set in dur.k(). Any headers on the SOAP client are saved as
        /// flattened name/value pairs before soap.ry() clears it. The action, namespace and method
        /// name are then set from the function name, and the endpoint is built from dur.k().
        /// </summary>
        private int PrepareRequest (string name) {
            if (z (dur.k ()) == 0) {
                throw new iLt (-1, "SoapURL not specified.");
            }

            iAt address = new iAt ();
            iAt previousUrl = new iAt ();
            iAY headers = new iAY ();
            if (z (soap.jq ()) > 0) {
                previousUrl.O (soap.jq ());
                for (int i = 0; i < soap.d (); i++) {
                    headers.T (soap.i (i));
                    headers.T (soap.W (i));
                }
            }

            soap.ry ();
            address.O ("http://www.sap.com/");
            address.b (name);
            soap.c (address.e ());
            soap.ej ("urn:sap-com:document:sap:rfc:functions");
            soap.eG (name);
            address.O (dur.k ());
            address.W ();
            // The client value is added only when it is non-empty and the URL does not already
            // contain "sap-client". A URL without '?' gets "?sap-client=" and the value; a URL
            // with '?' at position 1 or later gets "&sap-client=" and the value.
            if (z (dur.T ()) > 0 && address.A ("sap-client") < 0) {
                address.l (address.W ('?') > 0 ? '&' : '?');
                address.b ("sap-client=");
                address.b (dur.T ());
            }

            soap.DV (address.e ());
            // The saved headers are restored in pairs only when h reports that the new address
            // matches the saved one; otherwise they are dropped.
            if (address.h (previousUrl.e ())) {
                for (int i = 0; i < headers.k (); i += 2) {
                    soap.W (headers.k (i), headers.k (i + 1));
                }
            }

            // When either dur.W() or dur.G() is non-empty, DIm(0) is set and both values are
            // passed to the SOAP client, even if one of them is empty.
            if (z (dur.W ()) > 0 || z (dur.G ()) > 0) {
                soap.DIm (0);
                soap.Dq (dur.W ());
                soap.eu (dur.G ());
            }

            return 0;
        }

        /// <summary>
        /// Sends the built request and times it when ((inn)this).e() is true: the start value from
        /// inn.T() is subtracted from a second reading, and the result is logged with soap.cm(). An
        /// XoQ goes to tQ.PC and the method returns 0. An iLt raises an af event and is rethrown as
        /// a new iLt with the same code.
        /// </summary>
        private int SendRequest () {
            int result = 0;
            try {
                soap.rs ();
                long elapsed = 0L;
                if (((inn)this).e ()) {
                    elapsed = inn.T ();
                }

                soap.rO ();
                if (((inn)this).e ()) {
                    elapsed = inn.T () - elapsed;
                    ((inn)this).W ("Send SOAP request ", soap.cm (), elapsed);
                }
            }
            catch (XoQ ex) {
                tQ.PC (ex);
            } catch (iLt ex) {
                result = ex.k ();
                iAt message = new iAt ();
                // For code 173 the message is built from soap.T() and soap.O() joined by ':'. For
                // any other code it comes from the exception itself.
                if (result == 173) {
                    message.O (soap.T ());
                    message.l (':');
                    message.b (soap.O ());
                } else {
                    message.O (ex.c ());
                }

                af (result, message.e ());
                throw new iLt (ex.k (), message.e ());
            }

            return result;
        }
    }
}
