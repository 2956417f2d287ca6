/*
 * Runs RFC function calls over SOAP when the connection settings select connection library 3, and
 * otherwise passes each operation to the base connection. A SOAP call starts in straightRFC, which
 * resets the one shared SoapRequest and sets its action, method, URL, namespaces and credentials.
 * executeRFCEntry then adds import parameters and tables, sendSoapRequest sends the packet, and
 * the response is read back into export fields and table builders. Table layouts come from helper
 * RFCs (structure definition, Unicode structure, name table) that fill a TableParameterBuilder's
 * columns. Results reach the caller through an optional IRfcCallbacks sink, and destroySession
 * clears the per-function state between uses.
 */
using System;
using System.Text;

namespace QueryRewriting
{
    /// <summary>
    /// Keeps one SoapRequest for its whole lifetime, and every SOAP call reuses it after
    /// straightRFC resets it. Calls on one instance therefore share and overwrite that request's
    /// state.
    /// </summary>
    internal class RfcSoapConnection : RfcConnection
    {
        /// <summary>
        /// Stays null when the object given to the constructor or to SetCallbackHandler does not
        /// implement IRfcCallbacks. Every event method checks for null and drops the event in that
        /// case.
        /// </summary>
        private IRfcCallbacks eventSink = null;
        /// <summary>
        /// Holds the function name given to SetCharset. GetChangingParameters reads it back for
        /// GetExportParameters and GetTransactionMode, and destroySession clears it.
        /// </summary>
        private Segment functionName = new Segment();
        /// <summary>
        /// GetExportParameters sets this flag, while SetCharset and destroySession clear it.
        /// GetTransactionMode throws while it is false, unless overrideInfoCheck is set.
        /// </summary>
        private bool functionInfoRetrieved = false;
        /// <summary>
        /// Read and written through the "OverrideInfoCheck" config name. When true,
        /// GetTransactionMode skips the check that GetExportParameters ran first.
        /// </summary>
        private bool overrideInfoCheck = false;
        /// <summary>
        /// executeFunctionSoap passes this as pFire, so it decides whether table rows raise
        /// OnTableData and OnColumnData events. destroySession sets it to true, and the
        /// "SOAPFireTableRow" config name changes it.
        /// </summary>
        private bool fireTableRow;
        /// <summary>
        /// Carries every SOAP request and response. straightRFC resets it before each call, and
        /// destroySession also resets and reconfigures it.
        /// </summary>
        private SoapRequest iViaSOAP;
        /// <summary>
        /// Wraps this connection and is handed to iViaSOAP when that request is built.
        /// </summary>
        private SoapEventSink iStuffSOAP;

        public RfcSoapConnection(object pEventSink, object cfgInfo)
            : base(pEventSink, cfgInfo)
        {
            // Only a sink that implements IRfcCallbacks is kept. Any other object leaves eventSink
            // null, so events are dropped.
            if (pEventSink is IRfcCallbacks)
            {
                this.eventSink = (IRfcCallbacks)pEventSink;
            }

            // via SOAP
            iStuffSOAP = new SoapEventSink(this);
            // The event sink must exist before this line, because SoapRequest takes it as an
            // argument.
            iViaSOAP = new SoapRequest(iStuffSOAP, cfgInfo);

            // Runs destroySession(true), which calls iViaSOAP, so it must come after iViaSOAP is
            // built. The instance starts with an empty function name, both info flags false and
            // fireTableRow true.
            loadSystemLibrary();
        }

        // in case of reconnect we must get a reference to eventSink so we are able to process
        // unsolicited updates
        public void SetCallbackHandler(object pEventSink)
        {
            // An argument that does not implement IRfcCallbacks leaves the current sink in place
            // rather than clearing it.
            if (pEventSink is IRfcCallbacks)
            {
                this.eventSink = (IRfcCallbacks)pEventSink;
            }
        }

        /// <summary>
        /// Together with the event methods below, this forwards to the sink only when one is set.
        /// execTable calls it once per row, with the row bytes or with null.
        /// </summary>
        public override void OnTableData(String pName, byte[] pValue)
        {
            if (this.eventSink != null)
            {
                this.eventSink.sendEventFunctionName(pName, pValue);
            }
        }

        /// <summary>
        /// Called once per column by execTable (per row, only when firing) and by execStructure
        /// (for row 0).
        /// </summary>
        public override void OnColumnData(String pName, String pLabel, int pLimit, int pType, byte[] pDesc)
        {
            if (this.eventSink != null)
            {
                this.eventSink.sendEventComponent(pName, pLabel, pLimit, pType, pDesc);
            }
        }

        /// <summary>
        /// executeRFCEntry raises this after each export parameter it matches in the response. The
        /// parameter's size and level are passed as the type and length.
        /// </summary>
        public override void OnParameterData(String pName, int pType, int pLgth, byte[] pDesc)
        {
            if (this.eventSink != null)
            {
                this.eventSink.sendEventTableComponent(pName, pType, pLgth, pDesc);
            }
        }

        /// <summary>
        /// Log text reaches the sink as sendEventException.
        /// </summary>
        public override void WriteLog(String pText)
        {
            if (this.eventSink != null)
            {
                this.eventSink.sendEventException(pText);
            }
        }

        /// <summary>
        /// sendSoapRequest reports the fault code and text here just before it throws
        /// DataException.
        /// </summary>
        public override void OnLogMessage(int pCode, String pText)
        {
            if (this.eventSink != null)
            {
                this.eventSink.sendEventMessage(pCode, pText);
            }
        }

        public virtual void OnTableEnd(String pDebug)
        {
            if (this.eventSink != null)
            {
                this.eventSink.sendEventDebug(pDebug);
            }
        }

        public virtual void OnFunctionOutput(byte[] pData, String pId, String pComment, String pComment2, bool[] pCancel)
        {
            if (this.eventSink != null)
            {
                this.eventSink.sendEventXmlSent(pData, pId, pComment, pComment2, pCancel);
            }
        }

        /// <summary>
        /// Returns the name stored by SetCharset. It is empty after destroySession clears
        /// functionName.
        /// </summary>
        public string GetChangingParameters()
        {
            String lRes;
            lRes = this.functionName.ToString();
            return lRes;
        }

        public int SetCharset(string pFunctionName)
        {
            // Clearing the flag makes GetTransactionMode refuse to run until GetExportParameters
            // has been called for the new name.
            this.functionInfoRetrieved = false;
            int lRes = this.functionName.Assign(pFunctionName);
            return lRes;
        }

        /// <summary>
        /// On SOAP the value goes to SoapRequest.SetHandle; otherwise it goes to SetTimeout with
        /// false. destroySession also passes GetTimeout() to SetHandle.
        /// </summary>
        public virtual void ExecuteAtIndex(int pError)
        {
            if (this.IsSoapConnection())
            {
                this.iViaSOAP.SetHandle(pError);
            }
            else
            {
                this.SetTimeout(pError, false);
            }
        }

        public override int GetAttributes()
        {
            // On SOAP this sends an RFC_GET_SYSTEM_INFO request and fills SystemInfo; that path
            // always returns 0.
            return this.IsSoapConnection() ? this.retrieveSapSystemInfo() : base.GetAttributes();
        }

        public override void OnConnectionReset()
        {
            // On SOAP only the SoapRequest is disconnected; base connection reset logic is not
            // run.
            if (this.IsSoapConnection())
            {
                try
                {
                    this.iViaSOAP.Disconnect();
                }
                catch (WrappedResolverException lErr)
                {
                    // A resolver error from Disconnect is rethrown through DisposableGuard instead
                    // of escaping directly.
                    DisposableGuard.Rethrow(lErr);
                }
            }
            else
            {
                base.OnConnectionReset();
            }
        }

        public override void Connect()
        {
            // SOAP has no session to open, so connecting means making one request and response
            // round trip.
            if (this.IsSoapConnection())
            {
                RowValues lTEST = new RowValues(); 
                RowValues lFuncs = new RowValues();
                RowValues lTables = new RowValues();
                // Sends an RFC_PING request with no imports, exports or tables and with events
                // off. A transport or SOAP fault comes back as a DataException from
                // sendSoapRequest.
                executeRFCEntry("RFC_PING", lTEST, lFuncs, lTables, false);
            }
            else
            {
                base.Connect();
            }
        }

        public override void Disconnect()
        {
            // SOAP keeps no open session, so Disconnect does nothing on that path.
            if (!this.IsSoapConnection())
            {
                base.Disconnect();
            }
        }

        public override void Abort(String pTransactionCommand)
        {
            // Abort likewise has no effect on a SOAP connection.
            if (!this.IsSoapConnection())
            {
                base.Abort(pTransactionCommand);
            }
        }

        public int GetTransactionMode()
        {
            // Requires GetExportParameters (which sets functionInfoRetrieved) first, unless
            // overrideInfoCheck is on. A SetCharset call in between clears the flag again.
            if (!this.overrideInfoCheck && !this.functionInfoRetrieved)
            {
                throw new DataException(-1, "Retrieve the function's definition and structure with the GetFunctionInfo method before attempting this operation.");
            }
            // Runs the function named by SetCharset, with silent set to false and useMetaLibrary
            // set to true.
            int lRes = InvokeFunction(this.GetChangingParameters(), false, true);
            return lRes;
        }

        public override int InvokeFunction(string pFunc, bool silent, bool useMetaLibrary)
        {
            // ApplyConnectionType runs before the branch, so it applies to both the SOAP path and
            // the base path.
            ApplyConnectionType();
            int lRes;
            if (this.IsSoapConnection())
            {
                // The SOAP path ignores silent and useMetaLibrary.
                lRes = executeFunctionSoap(pFunc);
            }
            else
            {
                lRes = base.InvokeFunction(pFunc, silent, useMetaLibrary);
            }

            return lRes;
        }

        public override int ResetAndDisconnect()
        {
            // loadSystemLibrary is destroySession(true), so this resets all per-function state and
            // passes true to base.Reset.
            int lRes = loadSystemLibrary();
            return lRes;
        }

        public override int Reset(bool pDisconnect)
        {
            // Forwards the disconnect flag unchanged to destroySession, which passes it on to
            // base.Reset.
            int lRes = destroySession(pDisconnect);
            return lRes;
        }

        public int GetCount()
        {
            int lRes = 0;
            return lRes;
        }

        /// <summary>
        /// Clears per-function state, resets and reconfigures the SoapRequest, resets the base
        /// connection, then hands the current timeout to the request. It always returns 0.
        /// </summary>
        private int destroySession(bool pDisconnect)
        {
            int lRes = 0;
            TransactionMode = 0;
            this.functionInfoRetrieved = false;
            this.overrideInfoCheck = false;
            // Row events are on by default after every reset, whatever SOAPFireTableRow was set to
            // before.
            this.fireTableRow = true;

            this.functionName.Clear();

            this.iViaSOAP.Reset();
            // Applied after every Reset, so a freshly reset request always gets this setting.
            this.iViaSOAP.Config("PreserveWhitespace=True");

            // base.Reset runs before GetTimeout is read, so SetHandle receives the timeout as it
            // stands after the base reset.
            base.Reset(pDisconnect);
            this.iViaSOAP.SetHandle(this.GetTimeout());

            return lRes;
        }

        private int loadSystemLibrary()
        {
            int lRes = destroySession(true);
            return lRes;
        }

        /// <summary>
        /// Loads the definition of the function named by SetCharset and marks it as retrieved,
        /// which unlocks GetTransactionMode. It always returns 0; errors surface as exceptions from
        /// GetFunctionInfo.
        /// </summary>
        public int GetExportParameters()
        {
            int lRes = 0;
            ApplyConnectionType();
            GetFunctionInfo(this.GetChangingParameters(), true);
            this.functionInfoRetrieved = true;
            return lRes;
        }

        public int SetRequestParameter(string pName, string pValue)
        {
            int lPos = 0;
            // Linear search over ImportParameters. The first entry whose name compares equal
            // (getParameterCaseSensitive returns 0) receives the value, and its SetContent result
            // is returned.
            while (lPos < this.ImportParameters.Size())
            {
                RfcTableField lEV = (RfcTableField) this.ImportParameters.Get(lPos);
                if (this.getParameterCaseSensitive(lEV.GetName(), pName) == 0)
                {
                    return lEV.SetContent(pValue);
                }

                lPos++;
            }
            // Reached only when no import parameter matched, including when the collection is
            // empty, so an unknown name always throws code 432.
            Segment lErr = new Segment();
            lErr.Assign("Parameter '");
            lErr.Append(pName);
            lErr.Append("' not found in the RequestParameters collection.");
            throw new DataException(432, lErr.ToString());
        }

        /// <summary>
        /// Serves as both getter and setter. A bare name returns the current value, while a name
        /// with a value stores it and returns "". Names not handled here go to the base class.
        /// </summary>
        protected internal override string GetConfigValue(AttributeExpression pOperation)
        {
            string lRet;
            if (pOperation.NameEquals("OverrideInfoCheck"))
            {
                if (pOperation.IsBare())
                {
                    // Booleans are reported as the strings "True" and "False".
                    lRet = this.overrideInfoCheck ? "True" : "False";
                }
                else
                {
                    // Turning this on lets GetTransactionMode run without a prior
                    // GetExportParameters call.
                    this.overrideInfoCheck = pOperation.GetBool();
                    lRet = "";
                }
            }
            else if (pOperation.NameEquals("ProxyAutoDetect"))
            {
                if (pOperation.IsBare())
                {
                    lRet = this.iViaSOAP.GetProxyAutoDetect() ? "True" : "False";
                }
                else
                {
                    this.iViaSOAP.SetProxyAutoDetect(pOperation.GetBool());
                    lRet = "";
                }
            }
            else if (pOperation.NameEquals("ProxyAuthorization") ||
                pOperation.NameEquals("ProxyAuthScheme") ||
                pOperation.NameEquals("ProxyPassword") ||
                pOperation.NameEquals("ProxyPort") ||
                pOperation.NameEquals("ProxyServer") ||
                pOperation.NameEquals("ProxyUser") ||
                pOperation.NameEquals("FirewallAutoDetect") ||
                pOperation.NameEquals("FirewallHost") ||
                pOperation.NameEquals("FirewallPassword") ||
                pOperation.NameEquals("FirewallPort") ||
                pOperation.NameEquals("FirewallUser") ||
                pOperation.NameEquals("FirewallType") ||
                pOperation.NameEquals("RaiseProxyReadErrors"))
            {
                // Proxy and firewall names are forwarded as an assignment string, whether bare or
                // with a value. Whatever SoapRequest.Config returns becomes the result.
                lRet = this.iViaSOAP.Config(pOperation.ToAssignmentString());
            }

            else if (pOperation.NameEquals("LocalHost"))
            {
                if (pOperation.IsBare())
                {
                    lRet = this.iViaSOAP.GetLocalHost();
                }
                else
                {
                    this.iViaSOAP.SetLocalHost(pOperation.GetValue());
                    lRet = "";
                }
            }
            else if (pOperation.NameEquals("SOAPFireTableRow"))
            {
                if (pOperation.IsBare())
                {
                    lRet = this.fireTableRow ? "True" : "False";
                }
                else
                {
                    // Changes the pFire value used by later executeFunctionSoap calls, until
                    // destroySession sets it back to true.
                    this.fireTableRow = pOperation.GetBool();
                    lRet = "";
                }
            }
            else if (pOperation.NameEquals("UseInternalSecurityAPI") ||
                pOperation.NameEquals("UseManagedSecurityAPI"))
            {
                lRet = this.iViaSOAP.Config(pOperation.ToAssignmentString());
            }
            else if (pOperation.NameEquals("KeepAlive"))
            {
                // Forwarded to the request, but the Config result is discarded and "" is always
                // returned, even for a bare name.
                this.iViaSOAP.Config(pOperation.ToAssignmentString());
                lRet = "";
            }
            else if (pOperation.NameEquals("LogLevel"))
            {
                // Same as KeepAlive: forwarded, with "" returned.
                this.iViaSOAP.Config(pOperation.ToAssignmentString());
                lRet = "";
            }
            else
            {
                // Any other name is handled by the base connection.
                lRet = base.GetConfigValue(pOperation);
            }

            return lRet;
        }

        protected internal bool IsSoapConnection()
        {
            // Connection library value 3 selects the SOAP path; every other value uses the base
            // connection.
            bool lRes = this.ConnectionSettings.getUseConnectionLibrary() == 3;
            return lRes;
        }

        // Retrieves "system info" by triggering the RFC_GET_SYSTEM_INFO call
        private int retrieveSapSystemInfo()
        {
            // Builds and sends the request directly with straightRFC and sendSoapRequest, without
            // executeRFCEntry, so no parameters are added. The result is then read from the
            // response XML by path. It always returns 0.
            int lRet = 0;

            // set keywords
            this.SystemInfo.SetProgramName("Northwind Rfc Client");
            this.SystemInfo.SetClient(this.ConnectionSettings.getRfcClient());
            this.SystemInfo.SetUser(this.ConnectionSettings.getUser());

            // Resets the SoapRequest and sets its method, URL and credentials for
            // RFC_GET_SYSTEM_INFO.
            straightRFC("RFC_GET_SYSTEM_INFO");

            // send the request
            this.sendSoapRequest();

            Segment lParam = new Segment();
            lParam.Assign("/Envelope/Body/[1]/RFCSI_EXPORT");
            // If the export element is missing from the response, SystemInfo keeps only the
            // program name, client and user set above.
            if (this.iViaSOAP.HasXPath(lParam.ToString()))
            {
                // pull out RFCSI params
                this.iViaSOAP.SetXPath(lParam.ToString());
                // Remembers the length of the base path so each loop pass can truncate back to it
                // before appending a child index.
                int lLength = lParam.GetLength();
                int lCount = this.iViaSOAP.GetXChildCount();
                // Child indexes in the path are 1-based. For example, with lIndex 2 the path
                // becomes ".../RFCSI_EXPORT/[2]", and the loop runs up to the count of children.
                for (int lIndex = 1; lIndex <= lCount; lIndex++)
                {
                    lParam.Truncate(lLength);
                    lParam.Append("/[");
                    lParam.AppendInt(lIndex);
                    lParam.AppendChar(']');
                    this.iViaSOAP.SetXPath(lParam.ToString());
                    // Each child is matched by element name. Children with names other than these
                    // six are skipped.
                    if (staticEquals(this.iViaSOAP.GetXElement(), "RFCCHARTYP") == 0)
                    {
                        this.SystemInfo.SetCharType(this.iViaSOAP.GetXText());
                    }
                    else if (staticEquals(this.iViaSOAP.GetXElement(), "RFCDEST") == 0)
                    {
                        this.SystemInfo.SetDestination(this.iViaSOAP.GetXText());
                    }
                    else if (staticEquals(this.iViaSOAP.GetXElement(), "RFCKERNRL") == 0)
                    {
                        this.SystemInfo.SetKernelRelease(this.iViaSOAP.GetXText());
                    }
                    else if (staticEquals(this.iViaSOAP.GetXElement(), "RFCIPADDR") == 0)
                    {
                        this.SystemInfo.SetIpAddress(this.iViaSOAP.GetXText());
                    }
                    else if (staticEquals(this.iViaSOAP.GetXElement(), "RFCSYSID") == 0)
                    {
                        this.SystemInfo.SetSystemId(this.iViaSOAP.GetXText());
                    }
                    else if (staticEquals(this.iViaSOAP.GetXElement(), "RFCSAPRL") == 0)
                    {
                        this.SystemInfo.SetSapRelease(this.iViaSOAP.GetXText());
                    }
                }
            }

            return lRet;
        }

        protected internal override void AddParameterTable(string pName, string pDescription, bool pPrefix, int pIndex)
        {
            if (this.IsSoapConnection())
            {
                this.addParameterTableSoap(pName, pDescription, pPrefix, pIndex);
            }
            else
            {
                base.AddParameterTable(pName, pDescription, pPrefix, pIndex);
            }
        }

        /// <summary>
        /// Calls RFC_GET_STRUCTURE_DEFINITION for a table name. In Unicode mode (NonUnicodeMode
        /// false) it only inspects the first returned row, and if its EXID starts with 'L' it
        /// replaces pFields with that row's trimmed FIELDNAME and returns true. Otherwise it reads
        /// the line length and adds a column definition for every typed row to pLens.
        /// </summary>
        private bool getStructureDefinition(string pFunction, Segment pFields, TableParameterBuilder pLens)
        {
            // RFC function RFC_GET_STRUCTURE_DEFINITION
            RowValues lFuncs = new RowValues();
            RowValues lTables = new RowValues();
            RowValues lVoidList = new RowValues();

            RfcTableField lFunc = new RfcTableField();
            RfcTableField lTable = new RfcTableField();
            TableParameterBuilder lVoids = new TableParameterBuilder();

            // executeRFCEntry sends and reads back only the first TableCount tables, so 1 covers
            // the single FIELDS table. TableCount stays 1 after this method returns.
            this.TableCount = 1;
            lVoids.SetDecimalScale(this.IntType);

            // Func: TABNAME
            lFunc.SetName("TABNAME");
            lFunc.SetContent(pFunction);
            // A size of 0 takes the plain-text branch in executeRFCEntry, where the content is
            // XML-escaped.
            lFunc.SetSize(0);

            // Table: TABLENGTH
            lTable.SetName("TABLENGTH");
            lTable.SetContent("4");
            // Size 8 falls into the default export branch, so the returned text is stored as is
            // and later parsed as the line length.
            lTable.SetSize(8);

            // Void elements - just declarations
            lVoids.SetUseRowCache(false);
            lVoids.SetTableName("FIELDS");

            // Offsets follow one after another: TABNAME covers bytes 0–29, FIELDNAME starts at 30
            // and takes 30 bytes, so POSITION starts at 60, and so on up to EXID at 76.
            lVoids.AddTypedColumn("TABNAME", 0, 30, 'C');
            lVoids.AddTypedColumn("FIELDNAME", 30, 30, 'C');
            lVoids.AddTypedColumn("POSITION", 60, 4, 'I');
            lVoids.AddTypedColumn("OFFSET", 64, 4, 'I');
            lVoids.AddTypedColumn("INTLENGTH", 68, 4, 'I');
            lVoids.AddTypedColumn("DECIMALS", 72, 4, 'I');
            lVoids.AddTypedColumn("EXID", 76, 1, 'C');

            // Assemble
            lFuncs.Add(lFunc);
            lTables.Add(lTable);
            lVoidList.Add(lVoids);

            // Exec
            this.executeRFCEntry("RFC_GET_STRUCTURE_DEFINITION", lFuncs, lTables, lVoidList, false);


            // Response
            TableParameterBuilder lBack = (TableParameterBuilder)lVoidList.Get(0);       //index 0
            RowSet lLine;
            // In Unicode mode only row 0 is read here. Column definitions are then built in
            // addParameterTableSoap from RFC_GET_UNICODE_STRUCTURE.
            if (!this.NonUnicodeMode)
            {
                Segment lCoarse = new Segment();
                lLine = lBack.GetRow(0);
                lCoarse.Assign(lLine.GetTextByName("EXID"));
                // pFields is the caller's lComplex, so a match changes the table name that later
                // Unicode or name-table lookups use.
                if (lCoarse.GetLength() != 0 && lCoarse.CharAt(0) == 'L')
                {
                    // RFC will not return header
                    pFields.Assign(lLine.GetTextByName("FIELDNAME"));
                    pFields.TrimRight();
                    return true;
                }
                return false;
            }

            RfcTableField lFunc0 = (RfcTableField)lTables.Get(0);

            // The TABLENGTH export text, parsed as an integer, becomes the builder's line length.
            pLens.SetLineLength(RfcClient.ParseInt(lFunc0.GetText()));
            Segment lFuncname = new Segment();
            Segment lOffset = new Segment();
            Segment lIntLgth = new Segment();
            Segment lDecimals = new Segment();
            Segment lExId = new Segment();

            for (int i = 0; i < lBack.GetRowCount(); i++)
            {

                lLine = lBack.GetRow(i);
                lFuncname.Assign(lLine.GetTextByName("FIELDNAME"));
                lOffset.Assign(lLine.GetTextByName("OFFSET"));
                lIntLgth.Assign(lLine.GetTextByName("INTLENGTH"));
                lDecimals.Assign(lLine.GetTextByName("DECIMALS"));
                lExId.Assign(lLine.GetTextByName("EXID"));
                // Rows with no EXID, or with an EXID starting with 'L', add no column definition.
                if (lExId.GetLength() == 0 || lExId.CharAt(0) == 'L')
                    continue;       //skip header
                this.LogStructureParse(pFunction, lFuncname.ToString(), RfcClient.ParseInt(lOffset.ToString()), RfcClient.ParseInt(lIntLgth.ToString()),
                                RfcClient.ParseInt(lDecimals.ToString()), lExId.CharAt(0));
                pLens.AddColumnDefinition(lFuncname.ToString(), RfcClient.ParseInt(lOffset.ToString()), RfcClient.ParseInt(lIntLgth.ToString()), RfcClient.ParseInt(lDecimals.ToString()),
                    lExId.CharAt(0), "");

            }
            return false;       // not header, fields only
        }

        /// <summary>
        /// Fills a TableParameterBuilder with the column layout of a table type and stores it in
        /// Tables. With pTableIdx -1 a new builder is appended; otherwise the existing entry at
        /// that index is rebuilt. Errors whose text contains TABLE_NOT_ACTIVE or UNSUPPORTED_TYPE
        /// lead to a fallback through loadNameTab, and other DataExceptions propagate.
        /// </summary>
        private int addParameterTableSoap(string pFunction, string pTable, bool pInput, int pTableIdx)
        {
            int lErr = 0;
            Segment lComplex = new Segment();
            // Starts as the requested type name. getStructureDefinition may replace it with a
            // FIELDNAME in Unicode mode.
            lComplex.Assign(pTable);

            TableParameterBuilder lFields = null;
            if (pTableIdx == -1)
            {
                lFields = new TableParameterBuilder();
            }
            else
            {
                // An existing index is checked through CheckCurrentTable(false) before its builder
                // is fetched and rebuilt.
                base.CheckCurrentTable(false);
                lFields = (TableParameterBuilder)Tables.Get(pTableIdx);
            }

            lFields.SetUseRowCache(false);
            lFields.SetDecimalScale(this.IntType);

            lFields.SetTableName(pFunction);
            lFields.SetDataTypeName(pTable);
            // pInput is used as the keep-nulls setting for this builder.
            lFields.SetKeepNulls(pInput);

            bool lExceeded = false;
            try
            {
                // In non-Unicode mode this call fills lFields with columns. In Unicode mode it can
                // only change lComplex, and its boolean result is not used here.
                getStructureDefinition(pTable, lComplex, lFields);
            }
            catch (DataException eTable)
            {
                Segment lErrMgr = new Segment();
                lErrMgr.Assign(DataException.GetMessageText(eTable));
                // Only these two error texts are tolerated. They set lExceeded, which triggers the
                // name-table fallback in non-Unicode mode.
                if (lErrMgr.Contains("TABLE_NOT_ACTIVE") ||
                    lErrMgr.Contains("UNSUPPORTED_TYPE"))
                {
                    lExceeded = true;
                }
                else
                {
                    throw;
                }
            }

            // In Unicode mode the columns always come from RFC_GET_UNICODE_STRUCTURE, whether or
            // not the structure definition call failed.
            if (!this.NonUnicodeMode)
            {
                // check Unicode
                RowValues lFuncs = new RowValues();
                RowValues lTables = new RowValues();
                RowValues lVoids = new RowValues();

                // RFC function RFC_GET_UNICODE_STRUCTURE
                RfcTableField lFunc = new RfcTableField();
                RfcTableField lTable = new RfcTableField();
                TableParameterBuilder lVoid = new TableParameterBuilder();

                this.TableCount = 1;
                lVoid.SetDecimalScale(this.IntType);

                // Func: RFC_GET_UNICODE_STRUCTURE
                lFunc.SetName("TABNAME");
                // Uses lComplex, which is the original type name unless getStructureDefinition
                // replaced it.
                lFunc.SetContent(lComplex.ToString());
                lFunc.SetSize(0);

                // Table: B1_TABLENGTH
                lTable.SetName("B1_TABLENGTH");
                lTable.SetContent("4");
                lTable.SetSize(8);

                // Void elements - just declarations
                lVoid.SetUseRowCache(false);
                lVoid.SetTableName("FIELDS");

                lVoid.AddTypedColumn("TABNAME", 0, 30, 'C');
                lVoid.AddTypedColumn("FIELDNAME", 30, 30, 'C');
                lVoid.AddTypedColumn("POSITION", 60, 4, 'I');
                // EXID takes one byte at offset 64, and DECIMALS starts at 68.
                lVoid.AddTypedColumn("EXID", 64, 1, 'C');
                lVoid.AddTypedColumn("DECIMALS", 68, 4, 'I');
                lVoid.AddTypedColumn("OFFSET_B1", 72, 4, 'I');
                lVoid.AddTypedColumn("LENGTH_B1", 76, 4, 'I');
                lVoid.AddTypedColumn("OFFSET_B2", 80, 4, 'I');
                lVoid.AddTypedColumn("LENGTH_B2", 84, 4, 'I');
                lVoid.AddTypedColumn("OFFSET_B4", 88, 4, 'I');
                lVoid.AddTypedColumn("LENGTH_B4", 92, 4, 'I');

                lFuncs.Add(lFunc);
                lTables.Add(lTable);
                lVoids.Add(lVoid);

                // Exec
                bool lExceededUC = false;
                try
                {
                    this.executeRFCEntry("RFC_GET_UNICODE_STRUCTURE", lFuncs, lTables, lVoids, false);
                }
                catch (DataException eTable)
                {
                    // The error code is kept as this method's return value. It is the only way the
                    // method returns a non-zero value, because other errors are rethrown.
                    lErr = eTable.GetCode();
                    Segment lUTF = new Segment();
                    lUTF.Assign(DataException.GetMessageText(eTable));
                    if (lUTF.Contains("TABLE_NOT_ACTIVE") || lUTF.Contains("UNSUPPORTED_TYPE"))
                    {
                        lExceededUC = true;
                       // Falls back to the name table, using lComplex when it is non-empty and
                       // pTable otherwise.
                       this.loadNameTab(lComplex.GetLength() > 0 ? lComplex.ToString() : pTable, lFields);
                    }
                    else
                        throw;
                }

                if (!lExceededUC)
                {
                    // Response
                    TableParameterBuilder lBack = (TableParameterBuilder)lVoids.Get(0);
                    RfcTableField lFunc0 = (RfcTableField)lTables.Get(0);

                    // The B1_TABLENGTH export, parsed as an integer, becomes the line length.
                    lFields.SetLineLength(RfcClient.ParseInt(lFunc0.GetText()));

                    Segment lFunctionName = new Segment();
                    Segment lOffset = new Segment();
                    Segment lLength = new Segment();
                    Segment lDecimals = new Segment();
                    Segment lExId = new Segment();

                    for (int i = 0; i < lBack.GetRowCount(); i++)
                    {
                        RowSet lLine = lBack.GetRow(i);
                        lFunctionName.Assign(lLine.GetTextByName("FIELDNAME"));
                        lOffset.Assign(lLine.GetTextByName("OFFSET_B1"));
                        lLength.Assign(lLine.GetTextByName("LENGTH_B1"));
                        lDecimals.Assign(lLine.GetTextByName("DECIMALS"));
                        lExId.Assign(lLine.GetTextByName("EXID"));
                        // Unlike the non-Unicode path, rows whose EXID starts with 'L' are kept
                        // here; only rows with an empty EXID are skipped.
                        if (lExId.GetLength() == 0)
                            continue;       //skip fields without type
                        this.LogStructureParse(pTable, lFunctionName.ToString(), RfcClient.ParseInt(lOffset.ToString()), RfcClient.ParseInt(lLength.ToString()),
                       RfcClient.ParseInt(lDecimals.ToString()), lExId.CharAt(0));
                        // Column offsets and lengths come from the OFFSET_B1 and LENGTH_B1
                        // columns.
                        lFields.AddColumnDefinition(lFunctionName.ToString(), RfcClient.ParseInt(lOffset.ToString()), RfcClient.ParseInt(lLength.ToString()),
                           RfcClient.ParseInt(lDecimals.ToString()), lExId.CharAt(0), "");

                    }
                }

            }
            else
            {
                // In non-Unicode mode the name table is used only when the structure definition
                // call failed with one of the tolerated errors.
                if (lExceeded)
                {
                    this.loadNameTab(lComplex.GetLength() > 0 ? lComplex.ToString() : pTable, lFields);
                }

            }

            if (pTableIdx == -1)
            {
                // A new builder is appended only after it is filled, so a rethrown error leaves
                // Tables without it.
                Tables.Add(lFields);
            }

            return lErr;
        }

        /// <summary>
        /// Calls RFC_GET_NAMETAB for a type name and fills pFields with its line length and typed
        /// columns. Numbers in the response are raw bytes and are read big-endian rather than
        /// parsed from text.
        /// </summary>
        private void loadNameTab(string pName, TableParameterBuilder pFields)
        {
            RowValues lFuncs = new RowValues();
            RowValues lTables = new RowValues();
            RowValues lVoids = new RowValues();

            // Fields
            RfcTableField lFuncPARAMS = new RfcTableField();
            RfcTableField lTablePARAMS = new RfcTableField();
            TableParameterBuilder lVoidPARAMS = new TableParameterBuilder();
            TableParameterBuilder lVoidHEADER = new TableParameterBuilder();

            // With TableCount 1, only lVoids[0] (NAMETAB) is sent and read as a table. HEADER is
            // filled through the linked export parameter below.
            this.TableCount = 1;
            lVoidPARAMS.SetDecimalScale(this.IntType);
            lVoidHEADER.SetDecimalScale(this.IntType);

            // Func: TABNAME
            lFuncPARAMS.SetName("TABNAME");
            lFuncPARAMS.SetContent(pName);
            lFuncPARAMS.SetSize(0);

            // Table: HEADER
            lTablePARAMS.SetName("HEADER");
            // As an export, size 17 with index 1 makes executeRFCEntry pass lVoids[1] (the HEADER
            // builder) to execStructure when a HEADER value comes back.
            lTablePARAMS.SetSize(17);
            lTablePARAMS.SetDescription("X030L");
            lTablePARAMS.SetIndex(1);

            // Void: NAMETAB
            lVoidPARAMS.SetUseRowCache(false);
            lVoidPARAMS.SetTableName("NAMETAB");

            lVoidPARAMS.SetDataTypeName("X031L");

            lVoidPARAMS.AddTypedColumn("TABNAME", 0, 30, 'C');
            // Column offsets run on one after another. For example, TABNAME takes bytes 0–29, so
            // POSITION starts at 30, and its 2 bytes put FLAG1 at 32.
            lVoidPARAMS.AddTypedColumn("POSITION", 30, 2, 'X');
            lVoidPARAMS.AddTypedColumn("FLAG1", 32, 1, 'X');
            lVoidPARAMS.AddTypedColumn("FLAG2", 33, 1, 'X');
            lVoidPARAMS.AddTypedColumn("FLAG3", 34, 1, 'X');
            lVoidPARAMS.AddTypedColumn("FLAG4", 35, 1, 'X');
            lVoidPARAMS.AddTypedColumn("DBTABPOS", 36, 2, 'X');
            lVoidPARAMS.AddTypedColumn("FIELDTYPE", 38, 1, 'X');
            lVoidPARAMS.AddTypedColumn("OFFSET", 39, 4, 'X');
            lVoidPARAMS.AddTypedColumn("DBLENGTH", 43, 2, 'X');
            lVoidPARAMS.AddTypedColumn("DBLENGTH2", 45, 4, 'X');
            lVoidPARAMS.AddTypedColumn("EXLENGTH", 49, 2, 'X');
            lVoidPARAMS.AddTypedColumn("DECIMALS", 51, 1, 'X');
            lVoidPARAMS.AddTypedColumn("DEPTH", 52, 1, 'X');
            lVoidPARAMS.AddTypedColumn("FLDALIGN", 53, 1, 'X');
            lVoidPARAMS.AddTypedColumn("FIELDNAME", 54, 30, 'C');
            lVoidPARAMS.AddTypedColumn("ROLLNAME", 84, 30, 'C');
            lVoidPARAMS.AddTypedColumn("ABTYPE", 114, 1, 'X');
            lVoidPARAMS.AddTypedColumn("DTYP", 115, 4, 'C');
            lVoidPARAMS.AddTypedColumn("EXID", 119, 1, 'C');
            lVoidPARAMS.AddTypedColumn("REFTABLE", 120, 30, 'C');
            lVoidPARAMS.AddTypedColumn("REFFIELD", 150, 30, 'C');
            lVoidPARAMS.AddTypedColumn("PRECFIELD", 180, 2, 'X');
            lVoidPARAMS.AddTypedColumn("CONVEXIT", 182, 5, 'C');
            lVoidPARAMS.AddTypedColumn("MEMORYID", 187, 20, 'C');
            lVoidPARAMS.AddTypedColumn("CHECKTABLE", 207, 30, 'C');
            lVoidPARAMS.AddTypedColumn("DIGITS", 237, 2, 'X');

            // Void: HEADER
            lVoidHEADER.SetUseRowCache(false);
            lVoidHEADER.SetTableName("HEADER");

            lVoidHEADER.SetDataTypeName("X030L");

            lVoidHEADER.AddTypedColumn("TABNAME", 0, 30, 'C');
            lVoidHEADER.AddTypedColumn("DBASE", 30, 1, 'C');
            // UUID takes 16 bytes at 31, so CRSTAMP starts at 47, and the 14-byte stamps put
            // FLDCNT at 89.
            lVoidHEADER.AddTypedColumn("UUID", 31, 16, 'X');
            lVoidHEADER.AddTypedColumn("CRSTAMP", 47, 14, 'C');
            lVoidHEADER.AddTypedColumn("ABSTAMP", 61, 14, 'C');
            lVoidHEADER.AddTypedColumn("DYSTAMP", 75, 14, 'C');
            lVoidHEADER.AddTypedColumn("FLDCNT", 89, 2, 'X');
            lVoidHEADER.AddTypedColumn("TABLEN", 91, 4, 'X');
            lVoidHEADER.AddTypedColumn("KEYCNT", 95, 1, 'X');
            lVoidHEADER.AddTypedColumn("KEYLEN", 96, 2, 'X');
            lVoidHEADER.AddTypedColumn("CLPOS", 98, 1, 'X');
            lVoidHEADER.AddTypedColumn("TABTYPE", 99, 1, 'C');
            lVoidHEADER.AddTypedColumn("TABFORM", 100, 1, 'C');
            lVoidHEADER.AddTypedColumn("REFNAME", 101, 30, 'C');
            lVoidHEADER.AddTypedColumn("FLAGBYTE", 131, 1, 'X');
            lVoidHEADER.AddTypedColumn("EXROUT", 132, 1, 'X');
            lVoidHEADER.AddTypedColumn("FLAG3", 133, 1, 'X');
            lVoidHEADER.AddTypedColumn("FLAG4", 134, 1, 'X');
            lVoidHEADER.AddTypedColumn("FLAG5", 135, 1, 'X');
            lVoidHEADER.AddTypedColumn("FLAG6", 136, 1, 'X');
            lVoidHEADER.AddTypedColumn("BUFSTATE", 137, 1, 'C');
            lVoidHEADER.AddTypedColumn("BUFPARM", 138, 2, 'X');
            lVoidHEADER.AddTypedColumn("ALIGN", 140, 1, 'X');
            lVoidHEADER.AddTypedColumn("POINTERLG", 141, 1, 'X');
            lVoidHEADER.AddTypedColumn("UNICODELG", 142, 1, 'X');
            lVoidHEADER.AddTypedColumn("COMPCNT", 143, 2, 'X');
            lVoidHEADER.AddTypedColumn("LEAFCNT", 145, 2, 'X');

            // Assemble
            lFuncs.Add(lFuncPARAMS);
            lTables.Add(lTablePARAMS);
            lVoids.Add(lVoidPARAMS);
            lVoids.Add(lVoidHEADER);

            this.executeRFCEntry("RFC_GET_NAMETAB", lFuncs, lTables, lVoids, false);

            TableParameterBuilder lDocumentationNAMETAB = (TableParameterBuilder)lVoids.Get(0);     // the NAMETAB desc index 0
            TableParameterBuilder lDocumentationHEADER = (TableParameterBuilder)lVoids.Get(1);      // the HEADER desc

            // The line length comes from the 4-byte TABLEN field of the first HEADER row. For
            // example, bytes 00 00 01 2C read big-endian give 300.
            RowSet lSchachAccessor = lDocumentationHEADER.GetRow(0);
            byte[] lSOARLNGVoid = new byte[10];
            lSOARLNGVoid = lSchachAccessor.GetBlobByName("TABLEN");
            int lTablen = ByteConverter.ReadBigEndianInt32(lSOARLNGVoid, 0);
            pFields.SetLineLength(lTablen);


            Segment lFunctionName = new Segment();
            Segment lExId = new Segment();
            for (int lPos = 0; lPos < lDocumentationNAMETAB.GetRowCount(); lPos++)
            {
                RowSet lLine = lDocumentationNAMETAB.GetRow(lPos);
                lFunctionName.Assign(lLine.GetTextByName("FIELDNAME"));

                byte[] lOffsetVoid = new byte[10];
                byte[] lDBLENGTHVoid = new byte[10];
                byte[] lDECIMALSVoid = new byte[10];

                lOffsetVoid = lLine.GetBlobByName("OFFSET");
                int lOffset = ByteConverter.ReadBigEndianInt32(lOffsetVoid, 0);

                lDBLENGTHVoid = lLine.GetBlobByName("DBLENGTH2");
                // The field length is taken from the 4-byte DBLENGTH2 column rather than the
                // 2-byte DBLENGTH column.
                int lDBLENGTH = ByteConverter.ReadBigEndianInt32(lDBLENGTHVoid, 0);

                lDECIMALSVoid = lLine.GetBlobByName("DECIMALS");
                // Only the first byte of DECIMALS is used, so values range from 0 to 255.
                int lDECIMALS = lDECIMALSVoid[0];       // default to byte 1


                lExId.Assign(lLine.GetTextByName("EXID"));
                // Rows with an empty EXID or one starting with 'L' add no column.
                if (lExId.GetLength() == 0 || lExId.CharAt(0) == 'L')
                    continue;       //skip header

                this.LogStructureParse(pName, lFunctionName.ToString(), lOffset, lDBLENGTH, lDECIMALS, lExId.CharAt(0));
                pFields.AddColumnDefinition(lFunctionName.ToString(), lOffset, lDBLENGTH, lDECIMALS, lExId.CharAt(0), "");
            }
        }

        /// <summary>
        /// Runs the current function with the connection's own import, export and table
        /// collections, then points the selection at the first table. Tables with a matching export
        /// may raise row events when fireTableRow is on.
        /// </summary>
        private int executeFunctionSoap(string pFunction)
        {
            int lRes = 0;
            // The selection that execTable sets while reading is replaced by the lines below.
            lRes = this.executeRFCEntry(pFunction, this.ImportParameters, this.ExportParameters, this.Tables, this.fireTableRow);
            if (this.Tables.Size() == 0)
            {
                // With no tables, both table and row selection become -1.
                this.SelectedTable = -1;
                this.SelectedRow = -1;
            }
            else
            {
                this.SelectedTable = 0;
                // The first table is selected, and row 0 only when that table has rows; otherwise
                // the row is -1.
                this.SelectedRow = (this.GetCurrentRowCount() > 0) ? 0 : -1;
            }
            return lRes;
        }

        /// <summary>
        /// Manage RFC via SOAP
        /// Function_Module REQUIRED, no slashes
        /// 256 parameter, 256 tables
        /// </summary>
        private int executeRFCEntry(string pModule, RowValues pImports,
            RowValues pReference,
            RowValues pXchange, bool pFire)
        {
            // Sends one RFC over SOAP. Imports are written as request parameters, the first
            // TableCount entries of pXchange as tables, and the response is read back into
            // pReference and pXchange. Exports and imports of sizes 5 and 17 link to a pXchange
            // entry through their index.
            int lRes = 0;
            Segment lLocation = new Segment();
            Segment lContent = new Segment();

            // SAP does not allow slashes in RFC Function Module names due to
            // restrictions in the XML namespace grammer.
            // See http://www.w3.org/TR/REC-xml-names/#NT-NCName

            if (pModule.IndexOf('/') >= 0)
            {
                throw new DataException(802, "The function module '" + pModule + "' contains slashes which are not supported with the SOAP connection type. SAP namespaced function modules cannot be used as XML element names in SOAP requests. Please use other connection type instead.");
            }

            // Each list is limited to 255 entries: a size of 256 or more throws code 804 before
            // anything is sent.
            if (pImports.Size() >= 256)
                throw new DataException(804, "Maximum number of allowable parameters exceeded.");

            if (pReference.Size() >= 256)
                throw new DataException(804, "Maximum number of allowable parameters exceeded.");

            if (pXchange.Size() >= 256)
            {
                lLocation.Assign("Maximum number of tables exceeded (");
                lLocation.AppendInt(256);
                lLocation.Append(").");
                throw new DataException(804, lLocation.ToString());
            }

            // Must run before any AddParameter call, because it resets the SoapRequest and so
            // clears parameters added earlier.
            straightRFC(pModule);

            // build import params first, order does not matter
            int lPos = 0;
            while (lPos < pImports.Size())
            {
                RfcTableField lVal = (RfcTableField)pImports.Get(lPos);
                // Entries with an empty name are skipped for imports, tables and exports alike.
                if (this.isEmptyString(lVal.GetName()))
                {
                    lPos++;
                    continue;
                }

                lContent.Clear();
                // Sizes 5 and 17 serialise the linked table from pXchange at the entry's index,
                // with the flag true for 17. A null link adds an empty parameter.
                if (lVal.GetSize() == 5 || lVal.GetSize() == 17)
                {
                    int lLink = lVal.GetIndex();
                    TableParameterBuilder lMatrix = (TableParameterBuilder)pXchange.Get(lLink);
                    if (lMatrix != null)
                    {
                        lMatrix.WriteRowItems(lContent, lVal.GetSize() == 17, this, true);
                    }
                }
                else if (lVal.GetSize() == 4)
                {
                    // Size 4 sends the entry's raw bytes in encoded form, up to its content
                    // length.
                    lContent.Encode(lVal.GetBytes(), lVal.GetContentLength());
                }
                else
                {
                    // All other sizes send the text with XML special characters escaped.
                    lContent.Assign(lVal.GetText());
                    TableParameterBuilder.EscapeXml(lContent);
                }

                this.iViaSOAP.AddParameter(lVal.GetName(), lContent.ToString());

                lPos++;
            }

            int lLast = pXchange.Size();
            // Only the first TableCount entries are sent. For example, with TableCount 1 and two
            // builders, only index 0 is sent here and read in the final loop.
            int lSize = this.TableCount < lLast ? this.TableCount : lLast;

            // add the table parameters
            lPos = 0;
            while (lPos < lSize)
            {
                TableParameterBuilder lMat = (TableParameterBuilder)pXchange.Get(lPos);
                if (lMat == null)
                {
                    lPos++;
                    continue;
                }

                if (this.isEmptyString(lMat.GetTableName()))
                {
                    lPos++;
                    continue;
                }

                // The value format is set to 1 before each table is written.
                this.iViaSOAP.SetValueFormat(1);
                lLocation.Clear();
                lMat.WriteRowsXml(lLocation, this, false);
                this.iViaSOAP.AddParameter(lMat.GetTableName(), lLocation.ToString());
                lPos++;
            }

            // send the request and read the export params
            this.sendSoapRequest();
            lPos = 0;
            // Each named export takes the first response value whose name compares equal. Exports
            // missing from the response keep their old content and raise no event.
            while (lPos < pReference.Size())
            {
                RfcTableField lBuffer = (RfcTableField)pReference.Get(lPos);
                if (this.isEmptyString(lBuffer.GetName()))
                {
                    lPos++;
                    continue;
                }
                int lCount = this.iViaSOAP.GetReturnValueCount();
                int lList = 0;
                while (lList < lCount)
                {
                    if (staticEquals(lBuffer.GetName(), this.iViaSOAP.GetReturnValueName(lList)) == 0)
                    {
                        lContent.Assign(this.iViaSOAP.GetReturnValue(lList));
                        if (lBuffer.GetSize() == 5)
                        {
                            // Size 5 reads the linked pXchange builder as a table and may fire row
                            // events.
                            int lGlue = lBuffer.GetIndex();
                            TableParameterBuilder lChunk = (TableParameterBuilder)pXchange.Get(lGlue);
                            this.execTable(this.iViaSOAP, lChunk, pFire, this.IncludeColumnStrings, this.IncludeTableRows);
                        }
                        else if (lBuffer.GetSize() == 17)
                        {
                            // Size 17 reads the linked builder as a structure and always fires
                            // column events for its single row.
                            int lGlue = lBuffer.GetIndex();
                            TableParameterBuilder lChunk = (TableParameterBuilder)pXchange.Get(lGlue);
                            this.execStructure(this.iViaSOAP, lChunk, this.IncludeColumnStrings);
                        }
                        else if (lBuffer.GetSize() == 4)
                        {
                            // Size 4 decodes the text back into bytes, which reverses the encoding
                            // used for imports.
                            lContent.Decode();
                            lBuffer.LoadBytes(lContent.GetBuffer(), lContent.GetLength());
                        }
                        else if (lBuffer.GetSize() == 1)
                        {
                            // Size 1 removes dashes from the text before storing it.
                            TableParameterBuilder.StripDashes(lContent);
                            lBuffer.SetContent(lContent.ToString());
                        }
                        else if (lBuffer.GetSize() == 3)
                        {
                            // Size 3 removes colons from the text before storing it.
                            TableParameterBuilder.StripColons(lContent);
                            lBuffer.SetContent(lContent.ToString());
                        }
                        else
                        {
                            lBuffer.SetContent(lContent.ToString());
                        }
                        this.OnParameterData(lBuffer.GetName(), lBuffer.GetSize(), lBuffer.GetLevel(), lBuffer.GetBytes());
                        break;
                    }
                    lList++;
                }
                lPos++;
            }

            lPos = 0;
            // Every sent table is read back from the response, so a table with no name or no
            // builder is skipped in execTable.
            while (lPos < lSize)
            {
                TableParameterBuilder lPond = (TableParameterBuilder)pXchange.Get(lPos);
                this.execTable(this.iViaSOAP, lPond, pFire, this.IncludeColumnStrings, this.IncludeTableRows);
                lPos++;
            }
            return lRes;
        }

        /// <summary>
        /// Reads one table's rows from the SOAP response into its builder and marks it as the
        /// selected table. When pFire is set, it raises one OnTableData event and then an
        /// OnColumnData event for each column of every row, with SelectedRow set to that row first.
        /// </summary>
        private void execTable(SoapRequest pSOAP, TableParameterBuilder pTablePot, bool pFire, bool pIncludeStrings, bool pIncludeRows)
        {
		    if (pTablePot == null || StringUtil2.IsEmpty(pTablePot.GetTableName()))
			    return;

            this.SelectedTable = this.Tables.IndexOf(pTablePot);
            // Fills the builder from the response in table mode (false), as opposed to the
            // structure mode used by execStructure.
            pTablePot.WriteSoapBody(pSOAP, false, pIncludeStrings);

            if (pFire)
            {
                for (int lSegmentIdx = 0; lSegmentIdx < pTablePot.GetRowCount(); lSegmentIdx++)
                {
                    this.SelectedRow = lSegmentIdx;
                    if (pIncludeRows)
                    {
                        // The row bytes are sent only when pIncludeRows is set; otherwise the
                        // event carries null.
                        OnTableData(pTablePot.GetTableName(), pTablePot.GetRowData(lSegmentIdx, this));
                    }
                    else
                    {
                        OnTableData(pTablePot.GetTableName(), null);
                    }

                    RowSet lLine = pTablePot.GetRow(lSegmentIdx);
                    for (int lPos = 0; lPos < lLine.RowCount(); lPos++)
                    {
                        OnColumnData(pTablePot.GetTableName(), lLine.GetText(lPos), lLine.GetInt(lPos), lLine.GetColumnType(lPos), lLine.GetBlob(lPos));
                    }
                }
            }
        }

        /// <summary>
        /// Reads a one-row structure from the response and raises OnColumnData for each column of
        /// row 0. Unlike execTable, this does not depend on any fire flag.
        /// </summary>
        private void execStructure(SoapRequest pAttach, TableParameterBuilder pStructure, bool pIncludeStrings)
        {
            if (pStructure == null || StringUtil2.IsEmpty(pStructure.GetTableName()))
                return;

            pStructure.WriteSoapBody(pAttach, true, pIncludeStrings);

            RowSet lLine = pStructure.GetRow(0);
            for (int lPos = 0; lPos < lLine.RowCount(); lPos++)
            {
                this.OnColumnData(pStructure.GetTableName(), lLine.GetText(lPos), lLine.GetInt(lPos), lLine.GetColumnType(lPos), lLine.GetBlob(lPos));
            }
        }

        /// <summary>
        /// Prepares the SoapRequest for a new call: it checks the URL, resets the request, sets
        /// action, method and URL, restores earlier namespaces when the URL is unchanged, and sets
        /// credentials. It always returns 0, and an empty SoapURL throws code -1.
        /// </summary>
        private int straightRFC(string pRFCFunctionName)
        {
            if (this.isEmptyString(this.ConnectionSettings.getSoapUrl()))
            {
                throw new DataException(-1, "SoapURL not specified.");
            }

            int lRes = 0;

            Segment lStr = new Segment();
            Segment lSave = new Segment();
            ObjectList lCopy = new ObjectList();
            int lPos = 0;

            // save the namespaces of the previous request
            if (!this.isEmptyString(this.iViaSOAP.GetURL()))
            {
                // Namespaces are saved as prefix and URI pairs one after another in lCopy, so
                // Reset does not lose them for a repeated call to the same URL.
                lSave.Assign(this.iViaSOAP.GetURL());
                while (lPos < this.iViaSOAP.getNamespaceCount())
                {
                    lCopy.AddString(this.iViaSOAP.GetNamespacePrefix(lPos));
                    lCopy.AddString(this.iViaSOAP.GetNamespaceURI(lPos));
                    lPos++;
                }
            }

            // reset SOAP
            this.iViaSOAP.Reset();

            // set up SOAP object
            lStr.Assign("http://www.sap.com/");
            lStr.Append(pRFCFunctionName);
            // The action URI is a fixed prefix followed by the function name, and the method is
            // the function name itself.
            this.iViaSOAP.SetActionURI(lStr.ToString());
            this.iViaSOAP.SetMethodURI("urn:sap-com:document:sap:rfc:functions");
            this.iViaSOAP.SetMethod(pRFCFunctionName);

            // set up URL
            lStr.Assign(this.ConnectionSettings.getSoapUrl());
            lStr.Trim();
            // The client is appended only when one is set and the trimmed URL does not already
            // contain "sap-client".
            if (this.isEmptyString(this.ConnectionSettings.getRfcClient()) || (lStr.IndexOf("sap-client") >= 0))
            {
                // do nothing
            }
            else
            {
                // '&' is used when the URL has a '?' after its first character; otherwise '?'
                // starts the query. For example, with client 100 a URL without '?' gains
                // "?sap-client=100".
                bool lUseAmp = (lStr.IndexOf('?') > 0) ? true : false;
                lStr.AppendChar(lUseAmp ? '&' : '?');
                lStr.Append("sap-client=");
                lStr.Append(this.ConnectionSettings.getRfcClient());
            }

            this.iViaSOAP.SetURL(lStr.ToString());

            // restore the saved namespaces when the URL is unchanged
            if (lStr.IsEqual(lSave.ToString()))
            {
                lPos = 0;
                while (lPos < lCopy.Count())
                {
                    // Reads the pairs two at a time, prefix at lPos and URI at lPos + 1.
                    this.iViaSOAP.AddNamespace(lCopy.GetString(lPos), lCopy.GetString(lPos + 1));
                    lPos = lPos + 2;
                }
            }

            // Authentication
            if (!this.isEmptyString(this.ConnectionSettings.getUser()) ||
                !this.isEmptyString(this.ConnectionSettings.getPassword()))
            {
                // Credentials are set when either the user or the password is non-empty, with auth
                // scheme 0.
                this.iViaSOAP.SetAuthScheme(0);
                this.iViaSOAP.SetUser(this.ConnectionSettings.getUser());
                this.iViaSOAP.SetPassword(this.ConnectionSettings.getPassword());
            }

            return lRes;
        }

        /// <summary>
        /// Send SOAP request
        /// </summary>
        /// <returns></returns>
        private int sendSoapRequest()
        {
            // Builds and sends the current packet and logs how long sending took when timing is
            // on. On a resolver error it reports the text to the sink and throws DataException
            // with the same code, so a normal return is always 0.
            int lRes = 0;
            try
            {
                this.iViaSOAP.BuildPacket();
                long oTotalFre = 0;
                if (this.isTimingEnabled())
                {
                    // Only the SendPacket call is timed; BuildPacket runs before the start tick is
                    // taken.
                    oTotalFre = RfcClient.GetTickCount();
                }

                this.iViaSOAP.SendPacket();

                if (this.isTimingEnabled())
                {
                    oTotalFre = (RfcClient.GetTickCount() - oTotalFre);
                    this.logDuration("Send SOAP request ", this.iViaSOAP.GetMethod(), oTotalFre);
                }
            }
            catch (WrappedResolverException lErrFre)
            {
                lRes = lErrFre.GetCode();
                Segment lC = new Segment();
                // Code 173 reports the response's fault code and fault string joined by ':'; any
                // other code uses the exception's message text.
                if (lRes == 173)
                {
                    lC.Assign(this.iViaSOAP.GetFaultCode());
                    lC.AppendChar(':');
                    lC.Append(this.iViaSOAP.GetFaultString());
                }
                else
                {
                    lC.Assign(StringUtil2.GetMessage(lErrFre));
                }
                this.OnLogMessage(lRes, lC.ToString());
                // The message is logged through OnLogMessage before the throw, so a sink sees it
                // even when the caller catches the exception.
                throw new DataException(lErrFre.GetCode(), lC.ToString());
            }

            return lRes;
        }
    }
}
