/*
 * Reads one page of rows from an SAP table and hands each converted row back to the invoking
 * connection. ExecuteRead merges connection and query settings into an info property set. It
 * fetches the table's column metadata and builds the column list and filter text. It then runs a
 * TableReader operation, or a RowCountHandler when only a count is wanted, with this object as the
 * sink. ProcessRows is called back for each returned row. It reads the columns that ExecuteRead
 * stored in select_cols, and the bulkSize, limit, offset and blockCount counters, to convert cells
 * and decide the continuation row index.
 */
using System;
using SapConnector;

namespace SapConnector {
internal class RfcTableReader: SapValueConverter, IActionDescriptor, IRecordSink 
{
    string   sOffsetMode       =     "";     // offset mode - initial value, null, etc
    string   sLangMode         =     "SAP";  // language mode - ISO639 or SAP
    string   logFile           =     "";     // log file
    int      verbosity         =     1;      // verbosity for the log
    int      limit             =     1000;    // default number of rows and pagesize of returned rows
    /// <summary>
    /// First row index of the page being read, taken from the query's Offset and overridden by the
    /// caller's rows@next value.
    /// </summary>
    int      rows_next         =     0;
    int      offset            =     0;      // default offset
    int      bulkSize          =     100000; // internal working size - number of rows retrieved per RFC call
    /// <summary>
    /// Because it starts at 1 and rises once per row in ProcessRows, it equals the 1-based position
    /// of the row being converted within the current page.
    /// </summary>
    int      blockCount        =     1;      // internal count of rows retrieved from SAP
    bool     countOnly         =     false;
    /// <summary>
    /// Column metadata for the queried table, one property set per column, as returned by the
    /// TableQueryOperation.
    /// </summary>
    ConnectionProperties[]    query_cols        =     null;
    /// <summary>
    /// Requested columns in the order ProcessRows emits them, filled by ExecuteRead and reordered
    /// on the first row.
    /// </summary>
    ItemList<ColumnInfo> select_cols       =     new ItemList<ColumnInfo>();
    ObjectList      values            =     new ObjectList();  // contains data
    ConnectionProperties      query_connection  =     null;
    ConnectionProperties      result_fields     =     null;
    ITableConnection      ctx               =     null;


    /// <summary>
    /// Static, so it is shared by every reader in the process; it maps a query's _hashcode to its
    /// connection's _hashcode.
    /// </summary>
    private static ObjectDictionary    cachedcon_map =     new ObjectDictionary();

    /// <summary>
    /// Builds the fixed rsb:info description of this operation's inputs and outputs; it does not
    /// depend on any instance state.
    /// </summary>
    public string GetInfoXml() {
        TextBuilder mdtinfo = new TextBuilder();
        mdtinfo.VJ("<rsb:info                     desc='Reads rows using the RFC_READ_TABLES.'>");
        mdtinfo.VJ("<input name='table'           desc='The name of the table.' />");
        mdtinfo.VJ("<input name='*'               desc='Inputs may vary for various operations.' />");
        mdtinfo.VJ("<output name='id'             desc='Id of the returned row.' />");
        mdtinfo.VJ("<output name='*'              desc='Rows may be returned with many values.' />");
        mdtinfo.VJ("</rsb:info>");
        return mdtinfo.ToString();
    }


    /// <summary>
    /// Must run before ProcessRows, since it sets ctx, query_connection, select_cols and the paging
    /// counters that ProcessRows reads.
    /// </summary>
    public void ExecuteRead(ITableConnection invocation) {
        ctx = invocation;
        ConnectionProperties info = invocation.GetParameters();
        CommonHelpers.CopyItems(invocation.GetTableList(), info, false);
        ConnectionSettingsReader.CopyConnectionProperties(invocation, info);
        info.mC("domain", invocation.GetFieldType("table"));

        LanguageService li = (LanguageService) invocation.ReadScalar("language.service");
        ConnectionProperties query_properties = li.CX("_query");
        query_connection = li.CX("_connection");

        logFile = query_connection.Vi("logfile");

        // A verbosity value that cannot be parsed falls back to 1.
        if (!CommonHelpers.IsNullOrEmpty(query_connection.Vi("verbosity"))) verbosity = CommonHelpers.ParseIntOrDefault(query_connection.Vi("verbosity"), 1);
        // Lower-cased so the later comparisons against "null" in ProcessRows match regardless of
        // how the setting was written.
        sOffsetMode = query_connection.Vi("InitialValueMode");
        if (!CommonHelpers.IsNullOrEmpty(sOffsetMode)) {
            sOffsetMode = sOffsetMode.ToLower();
        }
        if (!CommonHelpers.IsNullOrEmpty(query_connection.Vi("LangCodeFormat"))) {
            sLangMode = query_connection.Vi("LangCodeFormat");
            // Normalised so "iso 639" and "ISO639" both become ISO639, the form ProcessRows checks
            // for.
            sLangMode = sLangMode.ToUpper().Replace(" ", "");
        }
        if (!CommonHelpers.IsNullOrEmpty(query_connection.Vi("Pagesize"))) {
            int pagesize = (int) NumberParser.g(query_connection.Vi("Pagesize"));
            // A positive Pagesize replaces the default of 100000 rows per call. Zero or negative
            // is kept only for RFC_READ_TABLE or an unset function name; any other function gets
            // 0.
            if (pagesize > 0) {
                this.bulkSize = pagesize;
            }
            else {
                if (CommonHelpers.IsNullOrEmpty(query_connection.Vi("ReadTableFunction")) || query_connection.Vi("ReadTableFunction").ToLower().Equals("rfc_read_table")) {
                    this.bulkSize = pagesize;
                }
                else {
                    this.bulkSize = 0;
                }
            }
        }
        // SOAP connections are capped at 5000 rows per call whatever Pagesize said.
        if (!CommonHelpers.IsNullOrEmpty(query_connection.Vi("ConnectionType")) && query_connection.Vi("ConnectionType").ToLower().Equals("soap") && bulkSize > 5000) {
            this.bulkSize = 5000;
        }
        if (!CommonHelpers.IsNullOrEmpty(query_properties.Vi("Offset"))) {
            this.offset = CommonHelpers.ParseInteger(query_properties.Vi("Offset"));
            this.rows_next = this.offset;
        }
        // A rows@next value from the caller means a later page is being requested, so it replaces
        // the start computed from Offset.
        if (invocation.GetFieldType("rows@next") != null && !invocation.GetFieldType("rows@next").Equals("")) {
            this.rows_next = (int) NumberParser.g(invocation.GetFieldType("rows@next"));
        }

        info.mC("RowIndex", "" + this.rows_next); 

        // MaxRows counts only when no QueryCache is set; a positive value becomes the limit and
        // zero or negative means unlimited (-1). With QueryCache set the limit is also -1. An
        // explicit Limit in the query overrides both.
        if (!CommonHelpers.IsNullOrEmpty(ConnectionSettingsReader.GetMaxRows(invocation)) && CommonHelpers.IsNullOrEmpty(query_connection.Vi("QueryCache"))) {
            if ((int) NumberParser.g(ConnectionSettingsReader.GetMaxRows(invocation)) > 0) {
                this.limit = (int) NumberParser.g(ConnectionSettingsReader.GetMaxRows(invocation));
            }
            else {
                this.limit = -1;
            }
        }
        else {
            if (!CommonHelpers.IsNullOrEmpty(query_connection.Vi("QueryCache"))) {
                this.limit = -1; 
            }
        }
        if (!CommonHelpers.IsNullOrEmpty(query_properties.Vi("Limit"))) {
            this.limit = (int) NumberParser.g(query_properties.Vi("Limit")); 
        }

        this.countOnly = CommonHelpers.ParseBoolOrDefault(query_properties.Vi("SAPCount"), false);
        // A count-only read is used only when the read function is not RFC_READ_TABLE; otherwise
        // countOnly is forced back to false and a normal read runs.
        if (this.countOnly && !ConnectionSettingsReader.GetReadTableFunction(invocation).Equals("RFC_READ_TABLE")) {
            info.mC("RowCount", "-1");
            this.rows_next = 1;
            this.limit = 1;
        }
        else {
            this.countOnly = false;
            // Shrinks the page so it stops at limit plus offset. Example: limit 1000, offset 0,
            // rows_next 900, bulkSize 100000 gives 1000 < 100900, so bulkSize becomes 1000 - (900
            // - 0) = 100. With limit at zero or below, the page size is left alone.
            if (!((this.limit + this.offset >= this.rows_next + this.bulkSize || this.limit <= 0) && (this.limit <= 0 || this.bulkSize > 0))) {
                this.bulkSize = this.limit - (this.rows_next - this.offset);
            }
            info.mC("RowCount", "" + this.bulkSize);
        }

        // Query Columns
        string selectcols  = query_properties.Vi("SelectColumns");
        ObjectList    requestcols =  new ObjectList();
        // Requested names are trimmed and upper-cased; a "*" anywhere empties the list, which the
        // column loop treats as "all columns".
        string[] newReqCols    =  selectcols.Split(new char[] {','});
        for (int i=0; i<newReqCols.Length; i++) {
            newReqCols[i] = newReqCols[i].Trim();
            if (newReqCols[i].Equals("*")) {
                requestcols = new ObjectList();
                break;
            }
            else {
                requestcols.Add(newReqCols[i].ToUpper());
            }
        }

        // Query Table
        ConnectionProperties tableinfo   =  invocation.GetParameters();
        // The table metadata lookup reuses the current connection object and names the table from
        // the query.
        tableinfo.mC(CacheConnection.ConnectionObjectKey, query_connection.Vi(CacheConnection.ConnectionObjectKey));
        tableinfo.mC("query:table", query_properties.Vi("Table"));
        query_cols = ((IExecutionHost) invocation).hG(new TableQueryOperation(), tableinfo);

        // Sized to the column count plus one slot for the rows@next value that ProcessRows appends
        // to each row.
        values = new ObjectList(query_cols.Length + 1);

        ObjectList  extralang     = new ObjectList();
        ObjectDictionary  colSizeMap    = new ObjectDictionary();
        int  totalColsSize = 0;

        string reqCols = "";
        // This entire for loop is for creating the table columns generically, we also get and create Columns name, type, and properties (if they exist)
        for (int z=0; z<query_cols.Length; z++) {
            // When specific columns were requested, any metadata column not in that list is
            // skipped; names are compared in upper case.
            string colname = query_cols[z].Vi("ColumnName").ToUpper();
            if (requestcols.w() > 0 && !requestcols.Contains(colname)) {
                continue;
            }
            string columnType        = query_cols[z].Vi("DataType").ToUpper();
            string columnOtherType   = query_cols[z].Vi("other:datatype");
            if (!CommonHelpers.IsNullOrEmpty(columnOtherType)) {
                columnOtherType = columnOtherType.ToUpper();
            }
            string columnProps       = query_cols[z].Vi("Properties");
            string columnName = colname;
            // A column with Properties set is queried under that name instead of its ColumnName,
            // and is remembered in extralang so the explicit column list can be renamed the same
            // way.
            if (!(columnProps == null || columnProps.Equals(""))) {
                extralang.Add(query_cols[z]);
                columnName = columnProps;
            }

            ColumnInfo  newcol   = new ColumnInfo();
            newcol.SapType      = columnType;
            newcol.Name      = colname;
            newcol.Properties      = columnProps;
            if (!CommonHelpers.IsNullOrEmpty(columnOtherType)) {
                newcol.ExtendedType    = columnOtherType; // TYPENAME / other:datatype
            }
            string cInitVal    = "";
            // This bit of logic below is for getting the column size and the column initial value for SAP.
            if (!CommonHelpers.IsNullOrEmpty(query_cols[z].Vi("other:leng"))) {
                // When other:leng is present, RFC_READ_TABLE uses it as the field length, while
                // other read functions use other:outputlen.
                int outLen         = CommonHelpers.ParseInteger(query_cols[z].Vi("other:outputlen"));
                if (CommonHelpers.IsNullOrEmpty(query_connection.Vi("ReadTableFunction")) || query_connection.Vi("ReadTableFunction").ToLower().Equals("rfc_read_table")) {
                    newcol.Length       = CommonHelpers.ParseInteger(query_cols[z].Vi("other:leng"));
                }
                else {
                    newcol.Length       = outLen; 
                }
                cInitVal           = query_cols[z].Vi("other:initialvalue");
            }
            else {
                if (!CommonHelpers.IsNullOrEmpty(query_cols[z].Vi("other"))) {
                    // Otherwise the length and initial value come from the comma-separated "other"
                    // field: element 1 is the length and element 2 the initial value. Values
                    // longer than two characters go through StringHelper.p with 1 and Length-1.
                    // One ending in "..." is rebuilt as its first character repeated element-1
                    // times, so "0..." with length 8 gives "00000000".
                    string[] otherFields = CommonHelpers.SplitAndTrim(query_cols[z].Vi("other"), ",");
                    if (otherFields.Length >= 3) {
                        cInitVal       = otherFields[2];
                        if (cInitVal.Length > 2) {
                            cInitVal       = StringHelper.p(cInitVal, 1, cInitVal.Length - 1);
                        }
                        if (cInitVal.EndsWith("...")) {
                            char    initChar       = cInitVal[0];
                            cInitVal       = "";
                            int     repeatCount    = int.Parse(otherFields[1]);
                            for (int a=0; a < repeatCount; a++) {
                                cInitVal       = cInitVal + initChar;
                            }
                        }
                    }
                    newcol.Length           = CommonHelpers.ParseInteger(otherFields[1]);
                }
            }
            if (!(cInitVal == null || cInitVal.Equals(""))) {
                newcol.InitialValue           = cInitVal;
            }
            // Add column to columns generated from SAP.
            select_cols.Add(newcol);

            // Only for figuring out reqCols;
            if (reqCols.Length > 0){
                reqCols = reqCols + ",";
            }
            // reqCols collects the SAP-side names of every kept column and is used only when the
            // request was "*".
            reqCols = reqCols + columnName;

            // Lengths are summed for the 512-byte row check, and each is kept per column so that
            // check can be redone for an explicit column list.
            colSizeMap.u(query_cols[z].Vi("ColumnName"), newcol.Length);
            totalColsSize = totalColsSize + newcol.Length;
        }
        if (selectcols.Equals("*")) {
            selectcols        = reqCols;
        }
        else {
            // We don't want to name the columns count( or other "functions",
            //     we just want to do the function and name the column before returning the value
            if (selectcols.ToUpper().Contains("COUNT(") && selectcols.IndexOf(",") == -1) {
                selectcols = "*";
            }
            else {
                // In case the foo AS booga, the columns we are querying for from SAP are foo
                totalColsSize = 0;
                selectcols = "";
                // For an explicit list, the byte total is recomputed over the requested columns
                // only, COUNT( entries are dropped, and any column with Properties is renamed to
                // that name.
                for (int z=0; z < requestcols.w(); z++) {
                    string col = (string) requestcols.s(z);
                    string colRenamed = col.ToUpper();
                    if (col.StartsWith("COUNT(")) {
                        continue;
                    }

                    if (colSizeMap.ContainsKey(colRenamed)) {
                        totalColsSize = totalColsSize + (int) colSizeMap.H(colRenamed);
                    }
                    for (int x=0; x<extralang.w(); x++) {
                        ConnectionProperties langcols = (ConnectionProperties) extralang.s(x);
                        string extralangColName = langcols.Vi("ColumnName").ToUpper();
                        if (extralangColName.Equals(colRenamed)) {
                            colRenamed = langcols.Vi("Properties").ToUpper();
                        }
                    }
                    if (selectcols.Length > 0) {
                        selectcols = selectcols + ",";
                    }
                    selectcols = selectcols + colRenamed;

                }
            }
        }
        // RFC_READ_TABLE rows are limited to 512 bytes, so wider selections fail here before any
        // call to SAP is made.
        if (totalColsSize > 512 && ConnectionSettingsReader.GetReadTableFunction(invocation).Equals("RFC_READ_TABLE")) {
            throw MessageCatalog.CreateException("RFC Get Table", "You have selected to return {0} bytes worth of data per row. However, SAP only allows 512 bytes to be returned. Select fewer columns to avoid this error. If you need to select more than 512 bytes of data, you can install the Z_CUSTOM_READ_TABLE function to SAP and update the connection to refer to it.", new object[] { totalColsSize });
        }

        info.mC("Cols", selectcols);

        // The filter sent to SAP is the translated SAPCriteria unless UseRawFilter parses as true,
        // in which case the raw WHERE text is passed.
        if (CommonHelpers.IsNullOrEmpty(query_connection.Vi("UseRawFilter")) || !CommonHelpers.ParseBoolOrDefault(query_connection.Vi("UseRawFilter"), false)) {
            info.mC("Query", query_properties.Vi("SAPCriteria"));
        }
        else {
            info.mC("Query", query_properties.Vi("SAPRawFilter"));
        }
        // The query-to-connection entry is added only the first time a query hash is seen, so
        // later pages of the same query reuse it.
        if (!cachedcon_map.ContainsKey(query_properties.Vi("_hashcode")))
        {
            cachedcon_map.u(query_properties.Vi("_hashcode"), query_connection.Vi("_hashcode"));
        }
        info.mC("ConnectionGuid", query_properties.Vi("_hashcode"));

        // For a normal read, ProcessRows receives each returned row during the TableReader call.
        // The follow-up check afterwards uses the blockCount those callbacks left behind.
        if (!countOnly) {
            this.result_fields = this.ctx.GetFieldList();
            this.result_fields.VS(true);
            ((IExecutionHost) invocation).EK(new TableReader(), info, this);
            // Once this page comes back short or reaches limit + offset, the follow-up operation
            // runs and the cached connection entry is removed.
            if (this.blockCount <= this.bulkSize || this.rows_next + this.blockCount >= this.limit + this.offset) {
                ((IExecutionHost) invocation).EK(new dLK(), info, this);
                cachedcon_map.w(query_properties.Vi("_hashcode"));
            }
        }
        else {
            ((IExecutionHost) invocation).EK(new RowCountHandler(), info, this);
        }
    }

    /// <summary>
    /// Called once per returned row, or once with the count in count-only mode. Each call emits a
    /// single row through result_fields and then clears the invocation's parameters.
    /// </summary>
    public void  ProcessRows(ConnectionProperties response) {
        if (countOnly) {
            this.ctx.SetFieldValue("count", response.Vi("Count"));
            this.ctx.ClearParameters();
        }
        else {
            TextBuilder log = new TextBuilder();
            ObjectList cells = (ObjectList) response.CX();
            // Positions are unknown until the first row arrives; two leading columns both at
            // Position 0 mark that state. The offset dictionary from the response is then used to
            // assign each column's Position and reorder select_cols. After that the check fails on
            // later rows.
            if (this.select_cols.e() > 1) {
                ColumnInfo col1 = (ColumnInfo) this.select_cols.N(0);
                ColumnInfo col2 = (ColumnInfo) this.select_cols.N(1);
                if (col1.Position == 0 && col2.Position == 0) {
                    ItemList<ColumnInfo> newSelectCols = new ItemList<ColumnInfo>();
                    ObjectDictionary offMap = new ObjectDictionary();
                    ObjectDictionary colOffsets = (ObjectDictionary) response.Cb();
                    KeyEnumerator newColNames = CommonHelpers.GetEntryCursor(colOffsets);
                    while (newColNames.Cr()) {
                        string newColName = (string) newColNames.CS();
                        // Keys containing '/' are matched against a column's Properties name, and
                        // other keys against its plain Name.
                        bool newColIsProperties = (newColName.IndexOf('/') == -1) ? false : true;
                        int colOff = int.Parse("" + colOffsets.H(newColName));
                        for (int i=0; i < this.select_cols.e(); i++) {
                            ColumnInfo oldcol = (ColumnInfo) this.select_cols.N(i);
                            if (!((newColIsProperties == false && newColName.Equals(oldcol.Name)) || (newColIsProperties == true && newColName.Equals(oldcol.Properties)))) {
                                continue;
                            }
                            oldcol.Position = colOff;
                            // offMap records each column's output index under its lower-case name,
                            // in the order of the response's offset keys.
                            offMap.u(oldcol.Name.ToLower(), newSelectCols.e());
                            newSelectCols.Add(oldcol);
                            select_cols.j(i);
                            i--;
                            break;
                        }
                    }
                    // Columns that matched no offset key are not carried into newSelectCols, so
                    // they drop out of every row emitted from here on.
                    this.select_cols = newSelectCols;
                    // rows@next is placed after the last column, matching the where_pos value
                    // appended at the end of each row.
                    offMap.u("rows@next", newSelectCols.e());
                    result_fields.Vr(offMap);
                    this.select_cols = newSelectCols;
                }
            }
            else {
                // A single selected column has no positions to discover, so it is mapped to index
                // 0 with rows@next at index 1. This happens only when the field list does not
                // already hold exactly two entries.
                if (this.select_cols.e() == 1 && result_fields.Cb().Count != 2) {
                    ColumnInfo col1 = (ColumnInfo) this.select_cols.N(0);
                    ObjectDictionary  offMap = new ObjectDictionary();
                    offMap.u(col1.Name.ToLower(), 0);
                    offMap.u("rows@next", 1);
                    result_fields.Vr(offMap);
                }
            }

            this.values = new ObjectList(this.values.w());
            for (int i=0; i<this.select_cols.e(); i++) {
                // We get the col with type info.
                ColumnInfo colmeta = (ColumnInfo) this.select_cols.N(i);
                string celldata = "";
                celldata = (string) cells.g(colmeta.Position);
                // When InitialValueMode is empty or "null", a cell equal to the column's SAP
                // initial value becomes null. Initial values containing a space are compared with
                // the untrimmed cell, and others with the trimmed one.
                if (colmeta.InitialValue != null && query_connection != null && (CommonHelpers.IsNullOrEmpty(this.sOffsetMode) || this.sOffsetMode.Equals("null"))) {
                    if (colmeta.InitialValue.IndexOf(' ') > -1) {
                        if (colmeta.InitialValue.Equals(celldata)) {
                            this.values.Add(null);
                            continue;
                        }
                    }
                    else {
                        if (colmeta.InitialValue.Equals(celldata.Trim())) {
                            this.values.Add(null);
                            continue;
                        }
                    }
                }
                //only problem there is dates are returned as YYYYMMDD and does not need special trimming
                celldata = celldata.Trim();
                // Language columns are turned into ISO codes only in ISO639 or ISO639-1 mode, and
                // only for one-character values. The character's index in CodeAlphabet selects the
                // entry in LanguageCodes, and an unmatched character is left as is.
                if(colmeta.SapType.Equals("STRING")) {
                    if (colmeta.ExtendedType.Equals("LANG") && (sLangMode.Equals("ISO639") || sLangMode.Equals("ISO639-1"))) {
                        if (!CommonHelpers.IsNullOrEmpty(celldata) && celldata.Length == 1) {
                            char langCode = celldata[0];
                            for (int langIndex = 0; langIndex < SapValueConverter.CodeAlphabet.Length; langIndex++) {
                                if (SapValueConverter.CodeAlphabet[langIndex] == langCode) {
                                    celldata = SapValueConverter.LanguageCodes[langIndex];
                                    break;
                                }
                            }
                        }
                    }
                } 
                else if (colmeta.SapType.Equals("DOUBLE") || colmeta.SapType.Equals("INTEGER") || colmeta.SapType.Equals("INT") || colmeta.SapType.Equals("DECIMAL")) {
                    celldata = NormalizeTrailingMinus(celldata);
                } 
                else if (SapValueConverter.IsDigits(celldata)) {
                    if (colmeta.SapType.Equals("DATE") && celldata.Length >= 8) {
                        celldata = ConvertSapDate(celldata, 0, 0);
                        if (celldata == null) {
                            this.values.Add(null);
                            continue;
                        }
                        if (!CommonHelpers.IsNullOrEmpty(logFile) && this.verbosity > 4) {
                            if(log.f() > 0) {
                                log.VJ(",");
                            }
                            log.VJ((colmeta.Name + "=" + celldata));
                        }
                    } 
                    else if (colmeta.SapType.Equals("TIME") && celldata.Length >= 6) {
                        celldata = ConvertSapTime(celldata);
                        if (celldata == null) {
                            this.values.Add(null);
                            continue;
                        }
                    }
                }
                // With InitialValueMode empty or "null", an empty cell is emitted as null rather
                // than an empty string.
                if(celldata.Equals("") && (CommonHelpers.IsNullOrEmpty(this.sOffsetMode) || this.sOffsetMode.Equals("null"))) {
                    this.values.Add(null);
                    continue;
                }
                celldata = celldata.Trim();
                this.values.Add(celldata);
            }
            string where_pos = null;
            // A continuation index is emitted only when this row fills the page, and only if the
            // limit has not been reached. Example: rows_next 0, bulkSize 100, limit 1000, offset
            // 0; on the 100th row 0 + 100 < 1000, so where_pos is "100". Otherwise it stays null.
            if(blockCount == bulkSize) {
                if (limit > 0) {
                    if (rows_next + blockCount < limit + this.offset) {
                        where_pos = "" + (rows_next + blockCount);
                    }
                }
                else {
                    where_pos = "" + (rows_next + blockCount);
                }
            }

            this.values.Add(where_pos);
            this.result_fields.VD(this.values);
            this.blockCount++;
            // Date conversions are logged only when a log file is set and verbosity is above 4.
            if (!CommonHelpers.IsNullOrEmpty(logFile) && this.verbosity > 4) {
                if (log.f() > 0) {
                    TraceWriter.d(logFile).t(5, log.ToString());
                }
            }
            this.ctx.ClearParameters();
        }
    }
}
}
