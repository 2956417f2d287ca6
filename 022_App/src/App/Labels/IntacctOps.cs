/*
 * Builds and sends requests to a remote service, then reads the answers back: ReadItemsOperation
 * reads one page of rows into a RecordWriter, InsertOperation posts a change and maps the returned
 * status, and GetColumnsOperation reads an entity's field list and caches it. Each Execute first
 * stores its context and chooses record mode or parser mode. It then calls ConfigureRequest, which
 * assigns a new requestBuilder, before any request settings are applied. Bytes arriving through
 * OnBinaryFrame go to recordWriter in record mode and to responseParser otherwise, so each Execute
 * creates its consumer first. Errors inside a response text become an IntacctException through
 * ValidateResponse, and column metadata is shared through the static CachedColumns.
 */
using System;

namespace App.Labels {
    internal class ServiceOperationBaseImpl : ServiceOperationBase {
        /// <summary>
        /// This must stay declared above ProxyInputDefinitions. Static fields initialize in text
        /// order, and ProxyInputDefinitions appends this value. If it moved below, that
        /// concatenation would see null and the logging inputs would be dropped from every
        /// descriptor.
        /// </summary>
        public static string LogInputDefinitions = "<input name=logfile      desc='Specifies a file where the request and response XML is logged.'/><input name=verbosity    desc='An integer describing the level of logging detail to use.'/>";
        /// <summary>
        /// Shared input-description XML that all three Build*Descriptor methods below embed; it
        /// ends with the logging inputs.
        /// </summary>
        public static string ProxyInputDefinitions = "<input name='kerberoskdc'       desc='The KDC setting of Kerberos, available when authscheme is Negotiate. '/><input name='kerberosrealm'     desc='The Realm setting of Kerberos, available when authscheme is Negotiate. '/><input name='firewall_server'   desc='IP Address or host name of the firewall.' source='firewall_host' /><input name='firewall_port'     desc='Port number of the firewall.' source='firewall_port' /><input name='firewall_user'     desc='User ID used to authenticate with the firewall.' source='firewall_user' /><input name='firewall_password' desc='Password used to authenticate with the firewall.' source='firewall_password' /><input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/><input name='proxy_server'      desc='IP Address or host name of the proxy server used for the request.' source='proxy_server' /><input name='proxy_auto'        desc='Whether or not Proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' /><input name='proxy_port'        desc='Port number of the proxy server.' source='proxy_port' /><input name='proxy_user'        desc='User ID used to authenticate with the proxy server.' source='proxy_user' /><input name='proxy_password'    desc='Password used to authenticate with the proxy server.' source='proxy_password' /><input name='proxy_authscheme'  desc='The proxy server&apos;s authentication scheme.'  values='BASIC, DIGEST, PROPRIETARY, NONE, NTLM' def='BASIC' /><input name='proxy_authtoken'   desc='The proxy authentication token.' /><input name='proxy_ssltype'     desc='The proxy server&apos;s SSL type.'  values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/>" + LogInputDefinitions;
        public static string ServiceName = "intacctops";
        /// <summary>
        /// DataPath and StatusPath are built from this value, so it must stay declared before them
        /// for the same initialization-order reason; for example, DataPath is
        /// /response/operation/result/data.
        /// </summary>
        public static string ResultPath = "/response/operation/result";
        public static string DataPath = ResultPath + "/data";
        public static string StatusPath = ResultPath + "/status";
        public static string FieldPath = DataPath + "/Type/Fields/Field/";
        public static string PathSeparator = "/";
        /// <summary>
        /// These attribute paths are joined with no separator, so ResultIdPath is
        /// /response/operation/result/data@resultId.
        /// </summary>
        public static string ResultIdPath = DataPath + "@resultId";
        public static string RemainingCountPath = DataPath + "@numremaining";
        public static string CountPath = DataPath + "@count";
        /// <summary>
        /// The error paths are relative. ValidateResponse prefixes each one with /response,
        /// /response/operation or /response/operation/result to read errors at three levels, for
        /// example /response/errormessage/error/errorno/.
        /// </summary>
        public static string ErrorNumberPath = "/errormessage/error/errorno/";
        public static string ErrorDescriptionPath = "/errormessage/error/description/";
        public static string ErrorDescription2Path = "/errormessage/error/description2/";
        public static string[] SupportedTables = {"ACCTTITLEBYLOC","APADVANCE","APADVANCEITEM","APDETAIL","APPYMTENTRY","APRECORD","ARADVANCE","ARADVANCEITEM","ARDETAIL","ARINVOICEPAYMENT","ARRECORD","AUDUSERTRAIL","BANKACCOUNT","BILLABLEEXPENSES","BILLINGTEMPLATE","CHECKLAYOUT","CLOSEBOOKS","CMDETAIL","CMRECORD","CNSACCOUNT","CNSPERIOD","COMPANYPREF","CONTRACT","CONTRACTDETAIL","DOCRECALLS","DOCUMENTPARINVGL","DOCUMENTPARPRGL","DOCUMENTPARSUBTOTAL","EEDETAIL","EERECORD","EXPENSESAPPROVAL","FINANCIALACCOUNT","GLDOCDETAIL","GLJOURNAL","IERELATION","INVDOCUMENTPARTOTALS","INVRECURDOCUMENT","ITEMVENDOR","ITEMWAREHOUSEINFO","KITCOSTING","LOCATIONENTITY","OPENBOOKS","PODOCUMENTAPPROVAL","PORECURDOCUMENT","PRENTRY","PROJECTTOTALS","PRTAXENTRY","PSADOCUMENT","REPORTINGAC","REPORTINGACHEADER","SUBSIDIARY","TAXADJJRNL","TIMESHEETAPPROVAL","USERADJBOOK","WFPMBATCH","ALLOCATIONITEMPRICELIST","ALLOCATIONPRICELIST","CONTRACTBILLINGSCHEDULE","CONTRACTBILLINGSCHEDULEENTRY","CONTRACTBILLINGTEMPLATE","CONTRACTBILLINGTEMPLATEENTRY","CONTRACTDETEAILEXPENSEDETAIL","CONTRACTEXPENSE","CONTRACTEXPENSE2SCHUEDLE","CONTRACTEXPENSEDETAIL","CONTRACTEXPENSEGLCONFIG","CONTRACTEXPENSESCHEDULE","CONTRACTEXPENSESCHEDULEENTRY","CONTRACTEXPENSETEMPLATE","CONTRACTITEMPRCLSTENTYTIER","CONTRACTITEMPRICELIST","CONTRACTITEMPRICELISTENTRY","CONTRACTPRICELIST","CONTRACTREVENUE2SCHEDULE","CONTRACTREVENUEGLCONFIG","CONTRACTREVENUESCHEDULE","CONTRACTREVENUESCHEDULEENTRY","CONTRACTREVENUETEMPLATE","CONTRACTUSAGEBILLING"};
        /// <summary>
        /// Entries use TABLE:COLUMN form. ReadColumns builds the same form from the table and
        /// column names and drops any column that IndexOfKey finds here.
        /// </summary>
        public static string[] ExcludedColumns = {"APBILLPAYMENT:RECORD_URL","EEXPENSESPAYMENT:RECORD_URL","GLACCTGRPHIERARCHY:RECORD_URL","GLACCOUNT:RSEMINAR_PACKAGE","GLDOCDETAIL:RECORD_URL","GLRESOLVE:RECORD_URL","RECURDOCUMENTENTRY:VENDORID","RECURDOCUMENTENTRY:VENDORNAME","RECURDOCUMENTENTRY:EMPLOYEEID","RECURDOCUMENTENTRY:EMPLOYEENAME","ARINVOICE:RSEMINAR_REGISTRATION","CUSTOMER:RATTENDEE","CUSTOMER:RMISC_SUPPORTING_DOCUMENT","ITEM:RSEMINAR_PACKAGE","LOCATION:RSEMINAR","VENDOR:RMISC_SUPPORTING_DOCUMENT","CONTRACTITEMPRICELISTENTRY:RECORD_URL","CUSTOMERVISIBILITY:RECORD_URL","EXCHANGERATETYPES:RECORD_URL","USERROLES:RECORD_URL","VENDORVISIBILITY:RECORD_URL"};
        public static string[] DetailEntryTables = {"APADJUSTMENTITEM","APBILLITEM","APIUSAGEDETAIL","APPAYMENTITEM","APRECURBILLENTRY","ARADJUSTMENTITEM","ARINVOICEITEM","ARPAYMENTITEM","ARRECURINVOICEENTRY","ALLOCATIONENTRY","BANKFEEENTRY","CCTRANSACTIONENTRY","CHARGEPAYOFFENTRY","CREDITCARDFEEENTRY","DEPOSITENTRY","EEXPENSESITEM","EPPAYMENTITEM","EXCHANGERATEENTRY","EXPENSEADJUSTMENTSITEM","FUNDSTRANSFERENTRY","GLDETAIL","GLENTRY","GLRESOLVE","INVDOCUMENTENTRY","INVPRICELISTENTRY","OTHERRECEIPTSENTRY","PODOCUMENTENTRY","POPRICELISTENTRY","PSADOCUMENTENTRY","RECURDOCUMENTENTRY","RECURGLENTRY","REVRECSCHEDULEENTRY","REVRECSCHEDULEENTRYTASK","SODOCUMENTENTRY","SOPRICELISTENTRY","STKITDOCUMENTENTRY","TIMESHEETENTRY","TRANSTMPLENTRY","UOMDETAIL"};
        /// <summary>
        /// TABLE:COLUMN pairs. When HasKeyColumns finds a table here, ReadColumns marks as key only
        /// the columns listed for it, instead of the column at index 0.
        /// </summary>
        private static string[] KeyColumns = {"AISLE:AISLEID","ALLOCATION:ALLOCATIONID","APBILLPAYMENT:PAYITEMKEY","BIN:BINID","BUDGETHEADER:BUDGETID","CLASS:CLASSID","CREDITCARD:CARDID","CUSTOMER:CUSTOMERID","EEACCOUNTLABEL:ACCOUNTLABEL","EMPLOYEE:EMPLOYEEID","EXPENSEPAYMENTTYPE:NAME","GAAPADJJRNL:TITLE","GLACCOUNT:ACCOUNTNO","GLACCTGRP:NAME","ICROW:ROWKEY","INVPRICELIST:NAME","ITEM:ITEMID","JOURNAL:TITLE","POPRICELIST:NAME","POSITIONSKILL:NAME","PRODUCTLINE:PRODUCTLINEID","PROJECT:PROJECTID","SOPRICELIST:NAME","STATACCOUNT:ACCOUNTNO","STATJOURNAL:TITLE","TRANSACTIONRULE:NAME","TRXCURRENCIES:CODE","UOM:NAME","USERADJJRNL:TITLE","VENDOR:VENDORID","WAREHOUSE:LOCATIONID"};
        /// <summary>
        /// This is static, so one column list is shared by every operation instance in the process;
        /// GetColumnsOperation clears it and refills it on each run.
        /// </summary>
        public static RecordList<IRecordReader> CachedColumns = null;
        /// <summary>
        /// These fields are set by each subclass's Execute, and the base methods only read them;
        /// the exception is ConfigureRequest, which assigns requestBuilder.
        /// </summary>
        public ResponseParser responseParser = null;
        public RecordWriter recordWriter = null;
        public RequestBuilder requestBuilder = null;
        public IRequestContext context = null;

        private XmlBuffer xmlBuffer = new XmlBuffer();
        /// <summary>
        /// Holds an IntacctException raised while a frame is handled, because OnBinaryFrame catches
        /// that type instead of letting it escape.
        /// </summary>
        private IntacctException lastError = null;
        /// <summary>
        /// Chooses where OnBinaryFrame sends buffered text: true sends it to recordWriter, false
        /// sends it to responseParser.
        /// </summary>
        public bool isRecordMode = false;
        /// <summary>
        /// Needs context to be set first, because every setting is read from it. It replaces
        /// requestBuilder with one built from context.OZ() and GetConnectionId, so any later
        /// request setup must use this new instance. The logging and record-to-file options are
        /// added only when ValueParser.lY is false for their values.
        /// </summary>
        public void ConfigureRequest() {
            this.requestBuilder = new RequestBuilder(this.context.OZ(), this.GetConnectionId(this.context));
            this.requestBuilder.C(this.context.bP("contenttype"));
            if (!ValueParser.lY(this.context.bP("logfile"))) {
                this.requestBuilder.N("TransferredRequest=On");
            }
            string recordfile = this.context.bP("recordtofile");
            if (!ValueParser.lY(recordfile)) {
                // The value is wrapped in double quotes; for example, out.xml gives
                // RecordToFile="out.xml".
                this.requestBuilder.N("RecordToFile=\"" + recordfile + "\"");
            }
        }

        /// <summary>
        /// Picks a single error by precedence: the top-level code, then the operation-level code,
        /// then the result-level code, taking the first whose code ValueParser.lY does not flag. If
        /// none qualifies, it returns an empty string. Example: errorcode E1, errordesc1 Bad and
        /// errordesc2 Retry give [E1] Bad. Retry.
        /// </summary>
        public static string BuildErrorMessage(IRecordReader s) {
            string error = "";
            if (!ValueParser.lY(s.bZ("errorcode"))) {
                error = "[" + s.bZ("errorcode") + "] " + s.bZ("errordesc1") + ". " + s.bZ("errordesc2") + ".";
            } else
            if (!ValueParser.lY(s.bZ("operrorcode"))) {
                error = "[" + s.bZ("operrorcode") + "] " + s.bZ("operrordesc1") + ". " + s.bZ("operrordesc2") + ".";
            } else
            if (!ValueParser.lY(s.bZ("resulterrorcode"))) {
                error = "[" + s.bZ("resulterrorcode") + "] " + s.bZ("resulterrordesc1") + ". " + s.bZ("resulterrordesc2") + ".";
            }
            return error;
        }

        /// <summary>
        /// Works on raw response text and does nothing unless that text contains &lt;errorno&gt;. A
        /// text containing the exact &lt;errorno&gt;readMore failed&lt;/errorno&gt; element is let
        /// through whatever else it holds. Otherwise the nine error paths are parsed onto fixed
        /// names, and an IntacctException carrying BuildErrorMessage's text is thrown, even when
        /// that text is empty.
        /// </summary>
        public void ValidateResponse(string str, IRequestContext messageContext) {
            if (str.IndexOf("<errorno>") > -1) {
                if (str.IndexOf("<errorno>readMore failed</errorno>") < 0) {
                    ResponseParser tokenizer = new ResponseParser(messageContext);
                    FieldMap colInfo = new FieldMap();
                    colInfo.U("/response" + ErrorNumberPath, "errorcode");
                    colInfo.U("/response" + ErrorDescriptionPath, "errordesc1");
                    colInfo.U("/response" + ErrorDescription2Path, "errordesc2");
                    colInfo.U("/response/operation" + ErrorNumberPath, "operrorcode");
                    colInfo.U("/response/operation" + ErrorDescriptionPath, "operrordesc1");
                    colInfo.U("/response/operation" + ErrorDescription2Path, "operrordesc2");
                    colInfo.U("/response/operation/result" + ErrorNumberPath, "resulterrorcode");
                    colInfo.U("/response/operation/result" + ErrorDescriptionPath, "resulterrordesc1");
                    colInfo.U("/response/operation/result" + ErrorDescription2Path, "resulterrordesc2");
                    // The order is required: the field map is registered, the text is supplied,
                    // and parsing runs before the record is taken from tokenizer.W().
                    tokenizer.N(colInfo, "/", false);
                    tokenizer.H(str);
                    tokenizer.J();
                    throw new IntacctException("IntacctError", BuildErrorMessage(tokenizer.W().H(0)));
                }
            }
        }

        /// <summary>
        /// Converts an API column name into the property name used by the adapter
        /// </summary>
        /// <param name="columnName"></param>
        /// <returns>Property name for the column</returns>
        public String ToPropertyName(String columnName)
        {
            // Strip period and replace with an underscore
            string formatted = columnName.Replace(".", "_").ToLower();
            // Example: ENTRY.AMOUNT reaches this line as entry_amount. Here the result of
            // StringHelper.I over positions 0 to 1 is upper-cased and joined to StringHelper.C
            // from position 1.
            formatted = StringHelper.I(formatted, 0, 1).ToUpper() + StringHelper.C(formatted, 1);
            // LastIndexOf picks the final #, and the suffix NUM is appended to StringHelper.I's
            // result up to that index. A name with no # skips this step and is returned as it
            // stands.
            int lastPoundIndex = formatted.LastIndexOf("#");
            if (lastPoundIndex > -1)
            {
                //Transform this numbered column into a count column
                formatted = StringHelper.I(formatted, 0, lastPoundIndex) + "NUM";
            }
            return formatted;
        }

        /// <summary>
        /// Gets the unique identifier for this connection instance.
        /// </summary>
        /// <param name="c">Context </param>
        /// <returns>Unique ID or null if non-existent</returns>
        public String GetConnectionId (IRequestContext c)
        {
            // Returns null unless ValueParser.HH, called with false as its second argument,
            // accepts the context value. Only then is connectionid returned, and ConfigureRequest
            // hands that value to the new RequestBuilder.
            String instanceKey = null;
            if(ValueParser.HH(c.bP(""), false)) {
                instanceKey = c.bP("connectionid");
            }
            return instanceKey;
        }

        /// <summary>
        /// Evaluates a string by comparing it against a list of strings and returning the found index
        /// </summary>
        /// <param name="list">Items to search for</param>
        /// <param name="value"></param>
        /// <param name="single">True iff only an exact match counts</param>
        /// <returns>List index if found, -1 if not found</returns>
        public Int32 IndexOfKey(String[] list, String value, Boolean single)
        {
            // Scans in order and returns the first index that matches. When single is false,
            // StringHelper.S is tried first for each entry. An exact Equals match is accepted in
            // both modes, so an entry identical to value always yields a match at or before its
            // own index. An empty list returns -1.
            for (int i = 0; i < list.Length; i++) {
                if (!single && StringHelper.S(value, list[i]))
                {
                    return i;
                } else if (value.Equals(list[i]))
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Returns a list of the columns of a table given the supplied columns of the API
        /// </summary>
        /// <param name="c">Message context</param>
        /// <param name="tableName">Table to get the columns for</param>
        /// <param name="source">Columns of the API</param>
        /// <returns>Table of the columns for the supplied table</returns>
        public RecordList<IRecordReader> ReadColumns(IRequestContext c, String tableName, RecordList<IRecordReader> source)
        {
            RecordList<IRecordReader> ret = new RecordList<IRecordReader>();
            // isV2 decides the key rule. For tables that HasKeyColumns finds, only the columns
            // listed in KeyColumns are keys; for other tables, only the column at index 0 is.
            bool isV2 = HasKeyColumns(tableName);            
            // An empty source raises an IntacctException that names the table, instead of
            // returning an empty list.
            if (source.T() == 0)
            {
                throw new IntacctException("IntacctException", "There was no data in the table (" + tableName + ").");
            }
            for (int i = 0; i < source.T(); i++)
            {
                IRecordReader column = source.H(i);
                String colName = column.bZ("ColumnName");
                // Example: when isV2 holds for CUSTOMER, column CUSTOMERID gives
                // CUSTOMER:CUSTOMERID. That string equals entry 7 of KeyColumns, so isPrimary is
                // true.
                bool isPrimary = (isV2) ? IsKeyColumn(tableName, colName) : i == 0;
                // The delete key is the column at source index 0. Skipped columns count toward
                // that index, so if the first source column is excluded, no kept column is the
                // delete key.
                Boolean isDelKey = i == 0;
                // A column is dropped when StringHelper.S matches its name against RECORD_URL, or
                // when its TABLE:COLUMN pair is found in ExcludedColumns.
                if (!(StringHelper.S(colName, "RECORD_URL") || (IndexOfKey(ExcludedColumns, tableName + ":" + colName, false) >= 0)))
                {
                    String col0Type = column.bZ("DataType");
                    String col0ReadOnly = column.bZ("isReadOnly");
                    String col0Description = column.bZ("description");
                    // Each attribute is set on the context under a fixed name. Then tmpCol, taken
                    // from c.bL(), gets vR(c.bq()) and is added to ret, and c.bR() follows every
                    // kept column; keep this order for each column.
                    c.RR("columnname", ToPropertyName(colName));
                    c.RR("tablename", tableName);
                    c.RR("iskey", Convert.ToString(isPrimary));
                    c.RR("systemdatatype", GetSystemDataType(col0Type, isPrimary));
                    c.RR("isreadonly", col0ReadOnly);
                    c.RR("description", col0Description);
                    // The raw API column name is stored next to the converted columnname.
                    c.RR("other:internalName", colName);
                    c.RR("other:isDeleteKey", Convert.ToString(isDelKey));
                    IRecordReader tmpCol = c.bL();
                    tmpCol.vR(c.bq());
                    ret.Add(tmpCol);
                    c.bR();
                }
            }
            return ret;
        }

        /// <summary>
        /// Returns true when StringHelper.S matches the table against StringHelper.I of an entry
        /// taken up to its colon index. Every KeyColumns entry contains a colon, so that index is
        /// never -1.
        /// </summary>
        private bool HasKeyColumns(String table)
        {
            foreach (String t in KeyColumns)
            {
                if (StringHelper.S(table, StringHelper.I(t, 0, t.IndexOf(":"))))
                {
                    return true;
                }
            }
            return false;
        }

        private bool IsKeyColumn(String table, String column)
        {
            return IndexOfKey(KeyColumns, table + ":" + column, false) > -1;
        }

        /// <summary>
        /// Describes the data type for this adapter, since the Intacct API data types are human readable strings, we have to do some converstions 
        /// </summary>
        /// <param name="dataType">Intacct data type</param>
        /// <returns>Equivalent data type used by adapter</returns>
        public string GetSystemDataType(string dataType, Boolean isPrimary)
        {
            // Key columns are reported as string whatever their API type; for example, an integer
            // key gives string, not long.
            if (isPrimary)
            {
               return "string";
            }
            return MapDataType(dataType);
        }

        /// <summary>
        /// Evaluates the data type of the column
        /// </summary>
        /// <param name="dataTypeIn"></param>
        /// <returns>String representation of column type</returns>
        public string MapDataType(string dataTypeIn)
        {
            // The checks run in order and the first StringHelper.S match wins: number maps to
            // double, integer maps to long, and any other text passes through unchanged.
            if (StringHelper.S(dataTypeIn, "number"))
            {
                return "double";
            }

            if (StringHelper.S(dataTypeIn, "integer"))
            {
                return "long";
            }

            return dataTypeIn;
        }

        /// <summary>
        /// The callbacks from here down are empty except OnBinaryFrame, which is the only one in
        /// this class that forwards data.
        /// </summary>
        public void OnIndexedText(int index, string text) {
        }

        public void OnTaggedValue(string tag, int position, string value) {
        }

        public void OnTextAt(int position, string text) {
        }

        public void OnDepthChange(int depth) {
        }

        public void OnNamedText(int index, string name) {
        }

        public void OnPairBegin(string name, string value) {
        }

        public void OnFlagArray(string name, bool[] flags) {
        }

        public void OnBinaryBlock(byte[] bytes, string name, string value, string type, bool[] flags) {
        }

        public void OnRawText(string text) {
        }

        public void OnTagAttributes(string name, string prefix, string uri, string value, string type, bool isEmpty) {
        }

        public void OnCountMarker(int count) {
        }

        public void OnSizedTag(string tag, int size, string value) {
        }

        /// <summary>
        /// Only frames of type 1 are used; all others are ignored. Each frame's bytes go to
        /// xmlBuffer.Q, and xmlBuffer.W() goes to recordWriter in record mode or to responseParser
        /// otherwise, so Execute must have created the matching one. An IntacctException is stored
        /// in lastError instead of being thrown; other exception types propagate.
        /// </summary>
        public void OnBinaryFrame(int frameType, long position, int length, byte[] bytes) {
            if (frameType == 1) {
                try {
                    xmlBuffer.Q(bytes);
                    if (isRecordMode) {
                        recordWriter.d(xmlBuffer.W());
                    } else {
                        responseParser.H(xmlBuffer.W());
                    }
                } catch (IntacctException e) {
                    this.lastError = e;
                }
            }
        }

        /// <summary>
        /// Must run after ConfigureRequest, because it uses the requestBuilder that method creates.
        /// A handler that is not a ServiceOperationBase makes the cast throw InvalidCastException.
        /// </summary>
        public void AttachHandler(object handler) {
            requestBuilder.p((ServiceOperationBase)handler);
        }
    }

    /// <summary>
    /// Reads one page of rows into recordWriter. Through AdvancePage it then emits rows, tracking
    /// pushedRows against limit and publishing rows@next; SelectOperation supplies these paging
    /// inputs.
    /// </summary>
    internal class ReadItemsOperation : ServiceOperationBaseImpl, IHandler, IPagingHandler {

        private static String ReadByQueryFunction = "ReadByQuery";
        private static String ReadMoreFunction = "ReadMore";

        /// <summary>
        /// pushedRows and limit are read from the PushedRows and Limit inputs on each Execute;
        /// hasMorePages decides whether AdvancePage sets rows@next.
        /// </summary>
        private int pushedRows = 0;
        private int limit;
        private bool hasMorePages = false;
        /// <summary>
        /// Reads a page of items from the entity and writes them as records.
        /// </summary>
        /// <param name="context">Request context</param>
        public void Execute(IRequestContext context) {
            // Record mode and recordWriter are set up before the request is sent, because
            // OnBinaryFrame writes incoming frames to recordWriter when isRecordMode is true.
            this.context = context;
            this.isRecordMode = true;
            recordWriter = new RecordWriter(this.context);
            FieldMap select = new FieldMap();
            ConfigureRequest();
            AttachHandler(this);
            // When ValueParser.Q() is true, ValueParser.Hv is called on the context and the
            // builder is set to use the platform HTTP client. Each Execute in this file repeats
            // this block.
            if (ValueParser.Q()) {
                ValueParser.Hv(this.context, null);
                requestBuilder.N("UsePlatformHTTPClient=true");
            }
            String tableName = this.context.bP("TableName");
            try {
                recordWriter.y(true);
                pushedRows = ValueParser.lN(this.context.bP("PushedRows"));
                limit = ValueParser.lN(this.context.bP("Limit")); 
                // The columns must be mapped before recordWriter.y registers select with the /
                // separator, and the request is sent only after that.
                AddColumns(select, PathSeparator);
                recordWriter.J(this);
                recordWriter.y(select, PathSeparator, false);

                requestBuilder.G(this.context.bP("data"));
                requestBuilder.a(this.context.bP("url"));
                // Paging rule: hasMorePages is true only when recordWriter.S().T() is exactly 100;
                // any other count ends paging.
                hasMorePages = (recordWriter.S().T() == 100);
                recordWriter.B();
            }
            catch (Exception e)
            {
                // A failure with exactly this message is treated as a possible error response.
                // ValidateResponse runs on the text from requestBuilder.G() and throws if it finds
                // an error; otherwise the failure is dropped and paging stops. Any other exception
                // is wrapped in a WrappedException.
                if (e.Message.Equals("Invalid JSON markup."))
                {
                    new ServiceOperationBaseImpl().ValidateResponse(requestBuilder.G(), this.context);
                } else
                {
                    throw new WrappedException(e);
                }
                hasMorePages = false;
            }
        }

        /// <summary>
        /// Each column token becomes one selection. Its key is jsonElement plus the token in
        /// brackets, with / turned into ., and it maps to ToPropertyName of the token. Example:
        /// with separator / and token GL/TITLE, the key is /[GL.TITLE].
        /// </summary>
        private void AddColumns(FieldMap select, String jsonElement)
        {
            String[] toks = ValueParser.H(this.context.bP("columns"), true, ',');
            foreach (String tok in toks)
            {
                select.Add(jsonElement + "[" + tok.Replace("/", ".") + "]", ToPropertyName(tok));
            }
        }

        /// <summary>
        /// Emits a row only while limit is negative or pushedRows is below limit, and it counts the
        /// row first. When hasMorePages is set, rows@next then carries the new count. Example:
        /// limit 5 and pushedRows 4 give pushedRows 5 and rows@next 5, and the next call does
        /// nothing.
        /// </summary>
        public void AdvancePage(IRequestContext context)
        {
            if(limit < 0 || pushedRows < limit)
            {
                pushedRows++;
                if (hasMorePages)
                {
                    context.bq().RD("rows@next", Convert.ToString(pushedRows));
                }
                context.bR();
            }
            return;
        }

        public String GetDescriptor() {
            return BuildReadDescriptor();
        }

        /// <summary>
        /// Virtual, so a subclass can change the descriptor. It joins ProxyInputDefinitions with
        /// the timeout, certificate and URL inputs and the Data, Limit, PushedRows, TableName and
        /// Columns inputs that Execute reads.
        /// </summary>
        protected internal virtual String BuildReadDescriptor() {
            String result = "<rsb:info desc='Gets items from the specified entity on the Intacct server.'>" +
                ProxyInputDefinitions +
                "<input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' /><input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/><input name=URL                   desc='The URL of the Intacct server.'/>" +
                "<input name=Data                  desc='The POST data required to get the items from the entity.'/>" +
                "<input name=Limit                 desc='The maximum number of items to return from the entity.'/>" +
                "<input name=PushedRows            desc='The total number of items retrieved from the entity so far.'/>" +
                "<input name=TableName             desc='The table (entity) to get the items for.' />" +
                "<input name=Columns               desc='The columns being selected.' />" +
                "<output name=rows@next            desc='The next page token of current result page.' />" +
                "<output name=*                    desc='Entities may be returned with many values.'/></rsb:info>";
            return result;
        }
    }

    internal class InsertOperation : ServiceOperationBaseImpl, IHandler {
        public void Execute(IRequestContext context) {
            // Runs in parser mode without AttachHandler. The response is taken whole from
            // requestBuilder.G(), checked by ValidateResponse, and only then parsed for the status
            // field under ResultPath. The RequestBuilder created first is replaced inside
            // ConfigureRequest, so the later request settings apply to the replacement.
            this.context = context;
            this.isRecordMode = false;
            requestBuilder = new RequestBuilder();
            responseParser = new ResponseParser(this.context);
            FieldMap select = new FieldMap();
            ConfigureRequest();

            if (ValueParser.Q()) {
                ValueParser.Hv(this.context, null);
                requestBuilder.N("UsePlatformHTTPClient=true");
            }
            requestBuilder.G(this.context.bP("data"));
            requestBuilder.a(this.context.bP("url"));
            String result = requestBuilder.G();
            ValidateResponse(result, this.context);
            // Here you return your status columns
            select.U(StatusPath, "status");
            responseParser.N(select, ResultPath, false);
            responseParser.J();
        }

        public String GetDescriptor() {
            return BuildInsertDescriptor();
        }

        /// <summary>
        /// One descriptor covers insert, update and delete; UpdateOperation also sends its non-bulk
        /// requests through this class.
        /// </summary>
        protected internal virtual String BuildInsertDescriptor() {
            String result = "<rsb:info desc='Performs an INSERT, UPDATE, or DELETE operation on the Intacct data.'>" + ProxyInputDefinitions + "<input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' /><input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/><input name=URL                   desc='The URL of the Intacct server.'/><input name=Data                  desc='The POST data of the operation.'/><output name=*                    desc='Entities may be returned with many values.'/></rsb:info>";
            return result;
        }
    }

    internal class GetColumnsOperation : ServiceOperationBaseImpl, IHandler {
        public void Execute(IRequestContext context) {
            // CachedColumns is set to null before the request. If the request, ValidateResponse or
            // ReadColumns throws, no list from an earlier run remains.
            this.context = context;
            isRecordMode = false;
            responseParser = new ResponseParser(this.context);
            ConfigureRequest();
            AttachHandler(this);

            if (ValueParser.Q()) {
                ValueParser.Hv(this.context, null);
                requestBuilder.N("UsePlatformHTTPClient=true");
            }

            String tableName = ToPropertyName(context.bP("TableName"));

            CachedColumns = null;
            responseParser.p('.');
            FieldMap cols = null;
                   cols = new FieldMap();
                   // The four field paths feed ReadColumns, which reads back ColumnName, DataType
                   // and isReadOnly; DataType is taken from externalDataName.
                   cols.U(FieldPath + "/Name", "ColumnName");
                   cols.U(FieldPath + "/externalDataName", "DataType");
                   cols.U(FieldPath + "/isReadOnly", "isReadOnly");
                   cols.U(FieldPath + "/Description", "Description");
                   responseParser.N(cols, FieldPath, false);
                   requestBuilder.G(this.context.bP("data"));
                   requestBuilder.a(this.context.bP("url"));
                   ValidateResponse(requestBuilder.G(), this.context);
            // The table name reaching ReadColumns is the ToPropertyName form computed above, and
            // the result replaces the shared cache.
            CachedColumns = ReadColumns(this.context, tableName, responseParser.U());
        }

        public String GetDescriptor() {
            return BuildColumnsDescriptor();
        }

        /// <summary>
        /// Virtual, so a subclass can change the descriptor; it lists the Data and TableName inputs
        /// that Execute reads.
        /// </summary>
        protected internal virtual String BuildColumnsDescriptor() {
            String result = "<rsb:info desc='Gets fields from the specified entity on the Intacct server.'>" +
                ProxyInputDefinitions +
                "<input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' /><input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/><input name=URL                   desc='The URL of the Intacct server.'/>" +
                "<input name=Data                  desc='The XML request to inspect the Intacct entity.'/>" +
                "<input name=TableName             desc='The table (entity) to get the columns (fields) for.' />" +
                "<output name=*                    desc='Entities may be returned with many values.'/></rsb:info>";
            return result;
        }
    }
}
