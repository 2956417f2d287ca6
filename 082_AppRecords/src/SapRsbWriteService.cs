/*
 * Runs table reads against SAP and turns the rows that come back into result rows.
 * RfcTableQuery.ExecuteQuery builds the request from connection and query settings: paging, row
 * limit, selected columns with their byte lengths, criteria and a connection hash entry. It then
 * hands the request and itself to the request context. FetchRows relies on the columns, paging
 * counters and resultRow that ExecuteQuery left in instance fields, so it must run after it.
 * SapQueryBuilder turns a parsed filter tree into SAP criteria text and into operator, value and
 * column lists kept in a static list; SapQueryProvider wraps it and SapProviderFactory creates the
 * provider.
 */
using System;

namespace App.Records
{
    #region Read Service
    /// <summary>
    /// Per-query state lives in the private instance fields at the end of the class. ExecuteQuery
    /// fills them and FetchRows reads and updates them, so one instance serves one query at a time.
    /// Only connectionHashes is static and shared by every instance.
    /// </summary>
    internal class RfcTableQuery : sEU, BT, xG
    {
        /// <summary>
        /// Builds the same fixed description text on every call: the table input, wildcard inputs,
        /// the row id output and wildcard outputs.
        /// </summary>
        public string DescribeOperation()
        {
            var sb = new TextBuilder();
            sb.Dn("<rsb:info                     desc='Reads rows using the RFC_READ_TABLES.'>");
            sb.Dn("<input name='table'           desc='The name of the table.' />");
            sb.Dn("<input name='*'               desc='Inputs may vary for various operations.' />");
            sb.Dn("<output name='id'             desc='Id of the returned row.' />");
            sb.Dn("<output name='*'              desc='Rows may be returned with many values.' />");
            sb.Dn("</rsb:info>");

            var sRsbOperation = sb.ToString();

            return sRsbOperation;
        }

        /// <summary>
        /// Sets up a request for one page of rows. The order of steps matters: paging values
        /// (offset, rowIndex, pageSize, maxRows) are settled before RowCount is computed, and the
        /// column metadata is read before Cols and the 512-byte check. The method ends by
        /// dispatching the read, or the count request when this is a count query.
        /// </summary>
        public void ExecuteQuery(IRequestContext requestNode)
        {
            // FetchRows writes its results through this stored context, so it must be set before
            // the request is dispatched.
            this.requestContext = requestNode;

            var request = requestNode.gg();

            StringUtil.EE(requestNode.gr(), request, false);

            #region " validate "
           
            QueryHelper.t(requestNode, request);

            request.iB("domain", requestNode.hk("table"));

            #endregion

            #region " initialize "
            
            var languageService = (sWp)requestNode.hA("language.service");

            #endregion

            #region " explode table name and query (table(columns)[criteria]) "

            var BtQuery = languageService.gn("_query");
            this.connection = languageService.gn("_connection");

            this.logFile = this.connection.Dr("logfile");

            // isVerbose is reused below as a scratch flag for the initial value mode, language
            // code and rows@next checks; it does not stay tied to verbosity.
            var isVerbose = StringUtil.Wn(this.connection.Dr("verbosity"));
            if (!isVerbose)
            {
                // verbosity keeps its field default of 1 unless this branch runs; FetchRows logs
                // dates only when verbosity is above 4.
                this.verbosity = StringUtil.a(this.connection.Dr("verbosity"), 1);
            }

            this.initialValueMode = this.connection.Dr("InitialValueMode");
            isVerbose = StringUtil.Wn(this.initialValueMode);
            if (!isVerbose)
            {
                // Lower-cased so FetchRows and the "null" comparisons can test against lower-case
                // text.
                this.initialValueMode = this.initialValueMode.ToLower();
            }

            isVerbose = StringUtil.Wn(this.connection.Dr("LangCodeFormat"));
            if (!isVerbose)
            {
                this.langCodeFormat = this.connection.Dr("LangCodeFormat");
                // Upper-cased with spaces removed, so a setting of "iso 639-1" becomes "ISO639-1"
                // and matches the comparison in FetchRows.
                this.langCodeFormat = this.langCodeFormat.ToUpper().Replace(" ", "");
            }

            if (!StringUtil.Wn(this.connection.Dr("Pagesize")))
            {
                // A positive page size is taken as is. For a value of zero or less, the result
                // depends on the ReadTableFunction entry. If the Wn check on it is true, or it
                // names rfc_read_table in any case, the zero or negative value is kept. If it
                // names another function, pageSize becomes 0. Example: Pagesize "-5" with
                // ReadTableFunction "Z_CUSTOM_READ_TABLE" gives 0.
                int iTemp = IntParser.y(this.connection.Dr("Pagesize"));
                if (!(iTemp <= 0))
                {
                    this.pageSize = iTemp;
                }
                else if (!(StringUtil.Wn(this.connection.Dr("ReadTableFunction")) == false && this.connection.Dr("ReadTableFunction").ToLower().Equals("rfc_read_table") == false))
                {
                    this.pageSize = iTemp;
                }
                else
                {
                    this.pageSize = 0;
                }
            }

            // The condition holds only when ConnectionType passes the Wn check as false, equals
            // "soap" ignoring case, and pageSize is above 5000. Example: a SOAP connection with
            // the default pageSize of 100000 is capped to 5000.
            if (!(StringUtil.Wn(this.connection.Dr("ConnectionType")) == true || this.connection.Dr("ConnectionType").ToLower().Equals("soap") == false || !(this.pageSize > 5000)))
            {
                this.pageSize = 5000;
            }

            
            if (!StringUtil.Wn(BtQuery.Dr("Offset")))
            {
                // The read starts at the query's offset; rows@next below can move rowIndex further
                // on.
                this.offset = StringUtil.WS(BtQuery.Dr("Offset"));
                this.rowIndex = this.offset;
            }

            // rows@next carries the continuation value that FetchRows places after the last column
            // of a full page. A follow-up call resumes at that row instead of at the offset.
            isVerbose = (!(requestNode.hk("rows@next") == null || requestNode.hk("rows@next").Equals("")));
            if (isVerbose)
            {
                this.rowIndex = IntParser.y(requestNode.hk("rows@next"));
            }

            // The starting row goes into the request as text, built by concatenating with an empty
            // string.
            request.iB("RowIndex", this.rowIndex + "");

            // maxRows comes from QueryHelper.N only when QueryCache passes the Wn check. A value
            // of zero or less there becomes -1, which the paging checks treat as no limit. If
            // QueryCache fails the Wn check, maxRows is -1. Otherwise it keeps its field default
            // of 1000.
            if (!StringUtil.Wn(QueryHelper.N(requestNode)) && StringUtil.Wn(this.connection.Dr("QueryCache")))
            {
                isVerbose = (IntParser.y(QueryHelper.N(requestNode)) > 0);
                if (isVerbose)
                {
                    this.maxRows = IntParser.y(QueryHelper.N(requestNode));
                }
                else
                {
                    this.maxRows = -1;
                }
            }
            else if (StringUtil.Wn(this.connection.Dr("QueryCache")) == false)
            {
                this.maxRows = -1;
            }

            // An explicit Limit on the query overrides every maxRows value set above.
            if (!StringUtil.Wn(BtQuery.Dr("Limit")))
            {
                this.maxRows = IntParser.y(BtQuery.Dr("Limit"));
            }

            // A count request is honoured only when QueryHelper.K does not return RFC_READ_TABLE.
            // It then asks for RowCount -1 and forces rowIndex and maxRows to 1. Otherwise
            // isCountQuery is cleared and the normal row path runs.
            this.isCountQuery = StringUtil.M(BtQuery.Dr("SAPCount"), false);
            if (this.isCountQuery == true && !QueryHelper.K(requestNode).Equals("RFC_READ_TABLE"))
            {
                request.iB("RowCount", "-1");
                this.rowIndex = 1;
                this.maxRows = 1;
            }
            else
            {
                this.isCountQuery = false;
                // pageSize is trimmed to the rows still allowed when maxRows is positive and
                // either the page would run past maxRows + offset or pageSize is zero or less.
                // Example: offset 0, rowIndex 900, maxRows 1000, pageSize 5000 gives 900 + 5000 >
                // 1000, so pageSize = 1000 - 900 = 100.
                if (!((this.maxRows + this.offset >= this.rowIndex + this.pageSize || this.maxRows <= 0) && (this.maxRows <= 0 || this.pageSize > 0)))
                {
                    this.pageSize = (this.maxRows - (this.rowIndex - this.offset));
                }

                request.iB("RowCount", this.pageSize + "");
            }

            // Each comma-separated name is trimmed and upper-cased. A "*" anywhere throws away the
            // names gathered so far and stops, leaving requestColumns empty, which means every
            // column.
            string sColumns = BtQuery.Dr("SelectColumns");
            ObjectList requestColumns = new ObjectList();
            {
                string[] arrColumns = sColumns.Split(new char[] { ',' });
                for (int i = 0; i < arrColumns.Length; i++)
                {
                    arrColumns[i] = arrColumns[i].Trim();
                    if (arrColumns[i].Equals("*"))
                    {
                        requestColumns = new ObjectList();
                        break;
                    }

                    requestColumns.Add(arrColumns[i].ToUpper());
                }
            }

            // tableInfo is a separate object from request. It carries the connection's xW.bll
            // value and the query's table name for the metadata call on the next line.
            var tableInfo = requestNode.gg();
            tableInfo.iB(xW.bll, this.connection.Dr(xW.bll));
            tableInfo.iB("query:table", BtQuery.Dr("Table"));

            this.columnRows = ((sGY)requestNode).ru(new Bn(), tableInfo);

            // One slot per column plus one for the continuation value that FetchRows appends to
            // each row.
            this.rowValues = new ObjectList(this.columnRows.Length + 1);

            #region " read table metadata for columns "
            // aliasedColumns holds the metadata rows that have a Properties value, so the
            // explicit-column path below can swap a column name for its alias. aColumnLengths maps
            // ColumnName to byte length so a selection's total width can be recomputed.
            var aliasedColumns = new ObjectList();
            ObjectDictionary aColumnLengths = new ObjectDictionary();
            int iTotalRSBLen = 0;
            string sSelectColumns = "";
            for (int i = 0; i < this.columnRows.Length; i++)
            {
                string columnname = this.columnRows[i].Dr("ColumnName").ToUpper();

                // A column is kept when requestColumns.W() is zero or less, or when the list
                // contains its upper-cased name.
                if ((!(requestColumns.W() <= 0 || requestColumns.Contains(columnname))))
                {
                    continue;
                }

                string sDataType = this.columnRows[i].Dr("DataType").ToUpper();
                string sOTHER = this.columnRows[i].Dr("other:datatype");

                if (!StringUtil.Wn(sOTHER))
                {
                    sOTHER = sOTHER.ToUpper();
                }

                string sProperties = this.columnRows[i].Dr("Properties");
                string sColName = columnname;

                // A non-empty Properties value becomes the name used in the select list instead of
                // ColumnName.
                if ((!(sProperties == null || sProperties.Equals(""))))
                {
                    aliasedColumns.Add(this.columnRows[i]);
                    sColName = sProperties;
                }

                var column = new ColumnInfo();
                column.columnName = columnname;
                column.properties = sProperties;
                column.dataType = sDataType;
                if (!StringUtil.Wn(sOTHER))
                {
                    column.externalType = sOTHER;
                }

                string sInitialValue = "";
                if (!StringUtil.Wn(this.columnRows[i].Dr("other:leng")))
                {
                    int iInternalLength = StringUtil.WS(this.columnRows[i].Dr("other:outputlen"));
                    // With a ReadTableFunction that passes the Wn check, or that names
                    // rfc_read_table, the width comes from other:leng. With any other function it
                    // comes from other:outputlen.
                    if ((!(StringUtil.Wn(this.connection.Dr("ReadTableFunction")) == false && this.connection.Dr("ReadTableFunction").ToLower().Equals("rfc_read_table") == false)))
                    {
                        column.length = StringUtil.WS(this.columnRows[i].Dr("other:leng"));
                    }
                    else 
                    {
                        column.length = iInternalLength;
                    }

                    sInitialValue = this.columnRows[i].Dr("other:initialvalue");
                }
                else
                {
                    if (!StringUtil.Wn(this.columnRows[i].Dr("other")))
                    {
                        // arrOTHER comes from StringUtil.kx over the other text and ","; index 1
                        // is used as the length and index 2 as the quoted initial value.
                        var arrOTHER = StringUtil.kx(this.columnRows[i].Dr("other"), ",");
                        if (!(arrOTHER.Length < 3))
                        {
                            sInitialValue = arrOTHER[2];
                            if (sInitialValue.Length > 2)
                            {
                                // Strips the first and last character, the quotes, only when the
                                // text is longer than 2. Example: "'0...'" becomes "0...".
                                sInitialValue = sInitialValue.Substring(1, sInitialValue.Length - 2);
                            }

                            // A trailing "..." means the first character is repeated as many times
                            // as arrOTHER[1] says. Example: "0..." with arrOTHER[1] = "4" becomes
                            // "0000".
                            if (sInitialValue.EndsWith("..."))
                            {
                                char cInitial = sInitialValue[0];
                                sInitialValue = "";
                                int iRepeat = int.Parse(arrOTHER[1]);
                                for (int iRep = 0; iRep < iRepeat; iRep++)
                                {
                                    sInitialValue = sInitialValue + cInitial;
                                }
                            }
                        }

                        // The width is taken from arrOTHER[1] even when fewer than three parts
                        // were found.
                        column.length = StringUtil.WS(arrOTHER[1]);
                    }
                }

                if (!(sInitialValue == null || sInitialValue.Equals("")))
                {
                    // defaultValue stays null when no initial value was found. FetchRows maps raw
                    // values to null only when this is non-null.
                    column.defaultValue = sInitialValue;
                }

                // columns keeps metadata order here. FetchRows later reorders it to match the
                // fields of the first returned row.
                this.columns.Add(column);

                if (sSelectColumns.Length > 0)
                {
                    sSelectColumns = sSelectColumns + ",";
                }

                sSelectColumns = sSelectColumns + sColName;

                // The key is ColumnName as returned by the metadata, while the later lookup uses
                // the upper-cased selected name.
                aColumnLengths.R(this.columnRows[i].Dr("ColumnName"), column.length);
                iTotalRSBLen += column.length;
            }
            

            #endregion
            #region " extract select columns "

            // Three cases: "*" sends the generated list of all kept columns; a single COUNT(
            // expression with no comma becomes "*"; any other selection is rebuilt from
            // requestColumns.
            if (sColumns.Equals("*"))
            {
                sColumns = sSelectColumns;
            }
            else if (sColumns.ToUpper().Contains("COUNT(") && sColumns.IndexOf(",") == -1)
            {
                sColumns = "*";
            }
            else
            {
                #region " determine length of selection "
                // The width is recomputed from the explicitly selected columns only, so metadata
                // columns outside the selection do not count toward the 512-byte limit.
                iTotalRSBLen = 0;
                sColumns = "";
                for (int iSel = 0; iSel < requestColumns.W(); iSel++)
                {
                    string sOriginalSelColumn = (string)requestColumns.Ds(iSel);

                    string sSelColumn = sOriginalSelColumn.ToUpper();
                
                    // COUNT( items are left out of Cols and of the width total.
                    if (!sOriginalSelColumn.StartsWith("COUNT("))
                    {
                        if (aColumnLengths.ContainsKey(sSelColumn) == true)
                        {
                            iTotalRSBLen = iTotalRSBLen + (int)aColumnLengths.W(sSelColumn);
                        }

                        // Swaps the selected name for its alias. If several aliased rows matched,
                        // the last one would win.
                        for (int iCol = 0; iCol < aliasedColumns.W(); iCol++)
                        {
                            SapRow info = (SapRow)aliasedColumns.Ds(iCol);

                            string InfoColumn = info.Dr("ColumnName").ToUpper();
                            if (InfoColumn.Equals(sSelColumn))
                            {
                                sSelColumn = info.Dr("Properties").ToUpper();
                            }
                        }

                        if (sColumns.Length > 0)
                        {
                            sColumns += ",";
                        }

                        sColumns += sSelColumn;
                    }
                }
                #endregion
            }

            #region " validate column selection length "
            // The 512-byte row limit is enforced only when QueryHelper.K returns RFC_READ_TABLE.
            // Example: selecting columns of 300 and 250 bytes gives 550 and throws, with the total
            // put into the message.
            if (iTotalRSBLen > 512 && QueryHelper.K(requestNode).Equals("RFC_READ_TABLE"))
            {
                throw sEh.P("RFC Get Table", "You have selected to return {0} bytes worth of data per row. However, SAP only allows 512 bytes to be returned. Select fewer columns to avoid this error. If you need to select more than 512 bytes of data, you can install the Z_CUSTOM_READ_TABLE function to SAP and update the connection to refer to it.", new object[] { iTotalRSBLen });
            }
            #endregion

            request.iB("Cols", sColumns);

            // SAPCriteria text is used unless the UseRawFilter check passes as false and
            // StringUtil.M reads UseRawFilter as true; then the SAPRawFilter text is used. Both
            // names match keys that SapQueryBuilder.ListKeys adds.
            if (StringUtil.Wn(this.connection.Dr("UseRawFilter")) || !StringUtil.M(this.connection.Dr("UseRawFilter"), false))
            {
                request.iB("Query", BtQuery.Dr("SAPCriteria"));
            }
            else
            {
                request.iB("Query", BtQuery.Dr("SAPRawFilter"));
            }

            #endregion

            #endregion

            #region " connect to SAP for this query "
            
            // The first request for a query hash records the connection hash against it. Later
            // pages of the same query find the key already present and leave the entry unchanged.
            if (!RfcTableQuery.connectionHashes.ContainsKey(BtQuery.Dr("_hashcode")))
            {
                RfcTableQuery.connectionHashes.R(BtQuery.Dr("_hashcode"), this.connection.Dr("_hashcode"));
            }

            // The query hash, not the connection hash, is what travels in the request.
            request.iB("ConnectionGuid", BtQuery.Dr("_hashcode"));

            #endregion

            #region " main work - obtain the row data from SAP"
            if (!this.isCountQuery)
            {
                // A fresh resultRow is taken before dispatch, because FetchRows appends rows and
                // its column map to it while the read runs.
                this.resultRow = this.requestContext.gi();
                this.resultRow.DD(true);
            
                ((sGY)requestNode).mX(new sEO(), request, this);

                // Once a page comes back short or the rows read reach the limit, the follow-up
                // operation runs and the query's connection entry is dropped. Until then the entry
                // persists for the next page.
                if (rowCounter <= pageSize || rowIndex + rowCounter >= maxRows + this.offset)
                {
                    ((sGY)requestNode).mX(new sxj(), request, this);

                    // Trace with pageSize 100, maxRows 1000, offset 0, rowIndex 0: after 100 rows
                    // rowCounter is 101, so 101 <= 100 fails and 0 + 101 >= 1000 fails. Neither
                    // test holds and the entry is kept for the next page.
                    RfcTableQuery.connectionHashes.t(BtQuery.Dr("_hashcode"));
                }
            }
            else
            {
                ((sGY)requestNode).mX(new sEI(), request, this);
            }
            #endregion
        }

        /// <summary>
        /// Handles one returned row. In count mode it passes the row's Count value on as count.
        /// Otherwise it maps fields to columns on first use, converts each raw value, appends a
        /// continuation value and advances rowCounter.
        /// </summary>
        public void FetchRows(SapRow rowNode)
        {
            if (isCountQuery)
            {
                requestContext.rJ("count", rowNode.Dr("Count"));
                requestContext.gh();

            }
            else
            {

                #region " write row "
            
                var sDs = new TextBuilder();
                // requestColumns here holds the row's raw field values, read by each column's
                // position, not the requested names used in ExecuteQuery.
                var requestColumns = (ObjectList)rowNode.hF();

                if (columns.e() > 1)
                {
                    ColumnInfo Col1 = columns.O(0);
                    ColumnInfo Col2 = columns.O(1);

                    // Both of the first two columns still hold position 0, the value ColumnInfo
                    // starts with, so their field positions have not been set yet.
                    if (Col1.position == 0 && Col2.position == 0)
                    {
                        var newtColumns = new scs<ColumnInfo>();

                        var rid = new ObjectDictionary();

                        var hashTable = (ObjectDictionary)rowNode.hw();
                        var arrHashKeys = StringUtil.tk(hashTable);
                        while (arrHashKeys.hT())
                        {

                            string sHashKey = (string)arrHashKeys.hY();
                            // A key containing '/' is matched against a column's Properties alias;
                            // any other key is matched against its ColumnName.
                            bool hashKeyContainsParams = (sHashKey.IndexOf('/') == -1 ? false : true);

                            // The dictionary value for the key is read as that field's position
                            // within the row's values.
                            int iHashItem = int.Parse(hashTable.W(sHashKey) + "");

                            for (int iCol = 0; iCol < columns.e(); iCol++)
                            {
                                ColumnInfo col = columns.O(iCol);

                                if ((hashKeyContainsParams == true || sHashKey.Equals(col.columnName) == false) &&
                                    (hashKeyContainsParams == false || sHashKey.Equals(col.properties) == false))
                                {
                                    continue;
                                }

                                col.position = iHashItem;

                                // rid maps the lower-cased column name to its index in the new
                                // column order. Columns whose names match no key are not carried
                                // into newtColumns, so they produce no values.
                                rid.R(col.columnName.ToLower(), newtColumns.e());
                                newtColumns.Add(col);

                                columns.L(iCol);
                                break;
                            }
                        }

                        columns = newtColumns;
                        // The continuation value gets the index just after the last column, which
                        // matches where it is appended to rowValues below.
                        rid.R("rows@next", newtColumns.e());
                        resultRow.DX(rid);
                        columns = newtColumns;

                    }
                }
                else if (columns.e() == 1 && resultRow.hw().Count != 2)
                {
                    ColumnInfo Col1 = columns.O(0);
                    var rid = new ObjectDictionary();
                    rid.R(Col1.columnName.ToLower(), 0);
                    rid.R("rows@next", 1);
                    resultRow.DX(rid);
                }

                // A new list is made per row, so the list already passed to resultRow.DV for the
                // previous row is not reused.
                rowValues = new ObjectList(rowValues.W());
            
                for (int i = 0; i < columns.e(); i++)
                {
                    ColumnInfo Col = columns.O(i);

                    string sCol = "";
                    sCol = (string)requestColumns.Dw(Col.position);

                    // Initial-value mapping runs only when the column has a default, a connection
                    // is set, and initialValueMode passes the Wn check or equals "null".
                    if (!(Col.defaultValue == null || this.connection == null || (!StringUtil.Wn(this.initialValueMode) && !this.initialValueMode.Equals("null"))))
                    {
                        // A default containing a space is compared with the untrimmed raw value,
                        // so blank-padded initial values still match. Other defaults are compared
                        // with the trimmed value. Example: default "0000" and raw "0000 " give
                        // null.
                        if ((Col.defaultValue.IndexOf(' ') > -1))
                        {
                            if (Col.defaultValue.Equals(sCol))
                            {
                                rowValues.Add(null);
                                continue;
                            }
                        }
                        else if (Col.defaultValue.Equals(sCol.Trim()))
                        {
                            rowValues.Add(null);
                            continue;
                        }
                    }

                    sCol = sCol.Trim();

                    if (Col.dataType.Equals("STRING"))
                    {
                        if (Col.externalType.Equals("LANG"))
                        {
                            // For language columns, a one-character code is looked up in sEU.o and
                            // replaced by the entry at the same index in sEU.y. An unmatched
                            // character is left as it was.
                            if (langCodeFormat.Equals("ISO639") || langCodeFormat.Equals("ISO639-1"))
                            {
                                if (!(StringUtil.Wn(sCol) || !(sCol.Length == 1)))
                                {
                                    char c = sCol[0];
                                    for (int l = 0; l < sEU.o.Length; l++)
                                    {
                                        if (sEU.o[l] == c)
                                        {
                                            sCol = sEU.y[l];
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                    }
                    else if (Col.dataType.Equals("DOUBLE") || Col.dataType.Equals("INTEGER") || Col.dataType.Equals("INT") || Col.dataType.Equals("DECIMAL"))
                    {
                        // DOUBLE, INTEGER, INT and DECIMAL values all go through this.e, whatever
                        // the connection settings.
                        sCol = this.e(sCol);
                    }
                    else if (sEU.q(sCol))
                    {

                        // DATE values of at least 8 characters are passed to this.v. A null result
                        // is stored as a null value and skips the later empty-string step.
                        if (Col.dataType.Equals("DATE") && sCol.Length >= 8)
                        {
                            sCol = this.v(sCol, 0, 0);
                            if (sCol == null)
                            {
                                rowValues.Add(sCol);
                                continue;
                            }

                            // Converted dates are gathered into sDs as name=value pairs only when
                            // verbosity is above 4 and logFile fails the Wn check.
                            if (!(StringUtil.Wn(this.logFile) || !(this.verbosity > 4)))
                            {
                                if ((sDs.K() > 0))
                                {
                                    sDs.Dn(",");
                                }

                                sDs.Dn(Col.columnName + "=" + sCol);
                            }
                        }
                        else if (Col.dataType.Equals("TIME") && sCol.Length >= 6)
                        {
                            // TIME values of at least 6 characters are passed to this.j; a null
                            // result becomes a null value.
                            sCol = this.j(sCol);

                            if (sCol == null)
                            {
                                rowValues.Add(null);
                                continue;
                            }
                        }
                    }

                    // An empty value becomes null when initialValueMode passes the Wn check or is
                    // "null". Under any other mode the empty string is kept.
                    if (sCol.Equals("") && (StringUtil.Wn(this.initialValueMode) || this.initialValueMode.Equals("null")))
                    {
                        rowValues.Add(null);
                    }
                    else
                    {
                        sCol = sCol.Trim();
                        rowValues.Add(sCol);
                    }
                }

                string rowidval = null;
                // Only the row that fills the page gets a continuation value. It is rowIndex +
                // rowCounter, the next row to read. Example: rowIndex 0, pageSize 100, maxRows
                // 1000: row 100 gets "100". With maxRows 100 instead, 0 + 100 < 100 fails and no
                // value is set.
                if (rowCounter == pageSize)
                {
                    if (maxRows > 0)
                    {
                        if ((rowIndex + rowCounter < maxRows + this.offset))
                        {
                            rowidval = rowIndex + rowCounter + "";
                        }
                    }
                    else
                    {
                        rowidval = rowIndex + rowCounter + "";
                    }
                }
                // Every row carries this extra slot; it is null on every row except one that fills
                // a page within the limit.
                rowValues.Add(rowidval);
                resultRow.DV(rowValues);
                rowCounter++;

                // sDs only gets text in the DATE branch, so this writes a log line only for rows
                // where a date was converted and logging conditions held.
                if (!((StringUtil.Wn(logFile) || verbosity <= 4 || !(sDs.K() > 0))))
                {
                    sdc.N(logFile).K(5, sDs.ToString());
                }

                requestContext.gh();

            }

            #endregion

        }

        /// <summary>
        /// Lower-cased mode text; a Wn result or "null" turns on null mapping in FetchRows.
        /// </summary>
        private string initialValueMode = "";
        /// <summary>
        /// Stays "SAP" unless LangCodeFormat is set, in which case FetchRows compares it with
        /// ISO639 and ISO639-1.
        /// </summary>
        private string langCodeFormat = "SAP";
        private string logFile = "";
        private int verbosity = 1;
        /// <summary>
        /// -1 or any value of zero or less means no row limit in the paging checks.
        /// </summary>
        private int maxRows = 1000;
        private int rowIndex = 0;
        private int offset = 0;
        /// <summary>
        /// Rows per page. It can be capped to 5000 for SOAP or trimmed to the remaining limit, and
        /// a full page of this many rows triggers a continuation value.
        /// </summary>
        private int pageSize = 100000;
        /// <summary>
        /// Holds the 1-based number of the row FetchRows is processing; after n rows it is n + 1.
        /// That is why ExecuteQuery treats rowCounter &lt;= pageSize as a short page. Example: 40
        /// rows on a page of 100 leave 41, and 41 &lt;= 100 holds.
        /// </summary>
        private int rowCounter = 1;
        private bool isCountQuery = false;
        private SapRow[] columnRows = null;
        /// <summary>
        /// Filled in metadata order by ExecuteQuery, then replaced with the field-ordered list by
        /// FetchRows on the first row.
        /// </summary>
        private scs<ColumnInfo> columns = new scs<ColumnInfo>();
        private ObjectList rowValues = new ObjectList();
        private SapRow connection = null;
        private IRequestContext requestContext = null;
        private SapRow resultRow = null;
        /// <summary>
        /// Maps query hash codes to connection hash codes. Being static, it is shared by every
        /// RfcTableQuery instance, and its entries outlive a single request until the last page is
        /// read.
        /// </summary>
        private static ObjectDictionary connectionHashes = new ObjectDictionary();
}
    #endregion
    #region " Helper Classes"

    #region " Query Interpreter Service "
    
    /// <summary>
    /// Passes both members straight to its own SapQueryBuilder, adding nothing of its own.
    /// </summary>
    internal class SapQueryProvider : Ec
    {
        private SapQueryBuilder queryBuilder = new SapQueryBuilder();
        public override scT<string> ListKeys()
        {
            var qualifierFunctionList = queryBuilder.ListKeys();
            return qualifierFunctionList;
        }

        public override string TransformValue(string name, Kn args)
        {
            var martiniQlQualifier = queryBuilder.TransformValue(name, args);
            return martiniQlQualifier;
        }
    }

    /// <summary>
    /// Resolves the SAP-specific keys itself and hands every other key, and any key that yields
    /// null or empty text, to the base class. The conditions list it uses is static, so state from
    /// one query remains visible to later calls until SAPClearQueryInfo resets it.
    /// </summary>
    internal class SapQueryBuilder : Eh
    {
        private sdz dateParser = new sdz();

        public override scT<string> ListKeys()
        {
            var qualifierFunctionList = base.ListKeys();
            qualifierFunctionList.Add("SAPCriteria");
            qualifierFunctionList.Add("SAPQueryOperators");
            qualifierFunctionList.Add("SAPQueryValues");
            qualifierFunctionList.Add("SAPQueryColumns");
            qualifierFunctionList.Add("SAPClearQueryInfo");
            qualifierFunctionList.Add("SAPRawFilter");
            return qualifierFunctionList;
        }

        /// <summary>
        /// The name is matched in lower case, so key names are case-insensitive.
        /// </summary>
        public override string TransformValue(string name, Kn args)
        {
            string martiniQlQualifier = name.ToLower();
            string result = null;

            if (martiniQlQualifier.Equals("sapcriteria"))
            {
                result = this.BuildCriteria(args);
            }
            else if (martiniQlQualifier.Equals("SAPQueryOperators".ToLower()))
            {
                // The operator, value and column keys share one lazily filled list. Whichever of
                // them runs first after a reset walks the filter tree, and the others reuse the
                // result, so line n of each output refers to the same condition.
                if (conditions == null)
                {
                    conditions = new ObjectList();
                    if ((!(args.o == null || args.o.R() == null || args.o.R().Q == null)))
                    {
                        CollectConditions(args.o.R().Q, args.bkk);
                    }
                }

                result = JoinOperators();
            }
            else if (martiniQlQualifier.Equals("SAPQueryValues".ToLower()))
            {
                if (conditions == null)
                {
                    conditions = new ObjectList();
                    if ((!(args.o == null || args.o.R() == null || args.o.R().Q == null)))
                    {
                        CollectConditions(args.o.R().Q, args.bkk);
                    }
                }

                result = JoinValues();
            }
            else if (martiniQlQualifier.Equals("SAPQueryColumns".ToLower()))
            {
                if (conditions == null)
                {
                    conditions = new ObjectList();
                    if ((!(args.o == null || args.o.R() == null || args.o.R().Q == null)))
                    {
                        CollectConditions(args.o.R().Q, args.bkk);
                    }
                }

                result = JoinColumns();
            }
            else if (martiniQlQualifier.Equals("SAPClearQueryInfo".ToLower()))
            {
                // Resets the shared list so the next query's conditions are collected afresh. The
                // "" result then drops to base.TransformValue through the empty-result check
                // below.
                conditions = null;
                result = "";
            }
            else if (martiniQlQualifier.Equals("SAPCount".ToLower()))
            {
                // The result becomes "true" at the first select entry whose o equals jr.e5, that
                // passes args.W.bmd.j, and whose J is COUNT in any case. Otherwise it stays
                // "false".
                result = "false";
        
                if ((!(args.o.R() == null || args.o.R().o == null)))
                {
                    foreach (jA filter in args.o.R().o)
                    {
                        if (filter.o != jr.e5)
                        {
                            continue;
                        }

                        var ascendable = (jf)(filter);

                        if (!args.W.bmd.j(ascendable))
                        {
                            continue;
                        }

                        if (!(ascendable.J.ToUpper().Equals("COUNT")))
                        {
                            continue;
                        }
                        result = "true";
                        break;
                    }
                }
            }
            else if (martiniQlQualifier.Equals("SAPRawFilter".ToLower()))
            {
                result = "";

                if (!(args.o.R() == null
                    || args.o.R().Q == null))
                {
                    if (args.o.d().ToUpper().IndexOf("WHERE") > -1)
                    {
                        string sw = args.o.d();
                        // FindKeyword returns the index of the space or newline before WHERE, so
                        // skipping 7 characters passes that character, the 5 letters and the
                        // following space. Example: "SELECT * FROM T WHERE A = 1 ORDER BY A" gives
                        // "A = 1 ORDER BY A".
                        int iWhere = this.FindKeyword(args.o.d(), "WHERE");
                        if (iWhere > -1)
                        {
                            result = sw.Substring(iWhere + 7);
                            int ish = FindKeyword(result, "GROUP BY");
                            int shi = FindKeyword(result, "ORDER BY");
                            int shz = FindKeyword(result, "LIMIT");

                            // At most one clause is cut, tried in order: GROUP BY when P is set,
                            // then ORDER BY when bqh is set, then LIMIT. In the example above,
                            // ORDER BY is found and the result becomes "A = 1".
                            if (((qj)args.o.R()).P != null
                                && ish > -1)
                            {
                                result = result.Substring(0, ish);
                            }
                            else if (!(args.o.R().bqh == null
                                || shi <= -1))
                            {
                                result = result.Substring(0, shi);
                            }
                            else if (shz > -1)
                            {
                                result = result.Substring(0, shz);
                            }
                        }
                    }
                }
            }

            // Keys this class does not handle, and handled keys that produced nothing, fall
            // through to the base class.
            if ((result == null || result.Length <= 0))
            {
                result = base.TransformValue(name, args);
            }

            return result;
        }

        /// <summary>
        /// Case-insensitive search for the keyword with a space before and after it, or else a
        /// newline before and a space after. It returns the index of that leading character, and a
        /// match at index 0 counts as not found.
        /// </summary>
        private int FindKeyword(string text, string keyword)
        {
            int iKeyword = -1;
            text = text.ToUpper();
            keyword = keyword.ToUpper();
            if ((text.IndexOf(" " + keyword + " ") > 0))
            {
                iKeyword = text.IndexOf(" " + keyword + " ");
            }
            else if ((text.IndexOf("\n" + keyword + " ") > 0))
            {
                iKeyword = text.IndexOf("\n" + keyword + " ");
            }

            return iKeyword;
        }

        /// <summary>
        /// Any exception during building gives an empty string, which TransformValue then replaces
        /// with the base class result.
        /// </summary>
        private string BuildCriteria(Kn args)
        {
            string martiniQlSelector;
            try
            {
                var list = new TextBuilder();
                if ((args.o != null && args.o.R() != null && args.o.R().Q != null))
                {
                    var aBtParameter = args.K;
                    this.AppendCondition(args.o.R().Q, list, args.bkk, aBtParameter, args.o.R().o, args);
                }

                martiniQlSelector = list.ToString();
            }
            catch (Exception)
            {
                martiniQlSelector = "";
            }
            return martiniQlSelector;
        }


        /// <summary>
        /// Recursive: a jV node becomes "( left AND right )" or "( left OR right )", and any other
        /// node is treated as a jI leaf. A leaf becomes "( column OP value )", with its column and
        /// values adjusted from the select list and the table metadata in list.
        /// </summary>
        private void AppendCondition(jG condition, TextBuilder builder, scT<KB> parameters, scT<SapRow> list, scT<jA> selectColumns, Kn args)

        {
            bool mapsInitialValueToNull = false;

            // Null mapping applies when the initialvaluemode setting passes the Wn check or
            // matches "null" by sfp.bG, mirroring the initialValueMode test in
            // RfcTableQuery.FetchRows.
            if (StringUtil.Wn(args.W.N("initialvaluemode")) || sfp.bG("null", args.W.N("initialvaluemode")))
            {
                mapsInitialValueToNull = true;
            }

            if ((condition is jV))
            {
                var predicate = (jV)(condition);

                builder.Dn("( ");
                this.AppendCondition(predicate.p, builder, parameters, list, selectColumns, args);
                builder.Dn(" ");

                switch (predicate.L)
                {
                    case jp.bye:
                        builder.Dn("AND ");
                        break;
                    case jp.bxm:
                        builder.Dn("OR ");
                        break;
                }

                this.AppendCondition(predicate.A, builder, parameters, list, selectColumns, args);
                builder.Dn(" )");
            }
            else
            {

                var opredicate = (jI)(condition);

                string column = opredicate.A.t;

                // A column written under a select entry's S name is replaced by that entry's J
                // name before the metadata lookup.
                foreach (jA current in selectColumns)
                {
                    if (current.S.Equals(column))
                    {
                        column = current.J;
                        break;
                    }
                }

                var datatype = "string";
                var sInitialValue = "";
                // Only the first metadata row whose ColumnName matches is used. It gives the data
                // type, an optional alias from PROPERTIES and the initial value, parsed from OTHER
                // the same way as in ExecuteQuery.
                foreach (SapRow field in list)
                {
                    if (field.Dr("ColumnName") == null || !sfp.bG(field.Dr("ColumnName"), column))
                    {
                        continue;
                    }

                    datatype = field.Dr("DataType").ToLower();
                    if (!(StringUtil.Wn(field.Dr("PROPERTIES"))))
                    {
                        column = field.Dr("PROPERTIES");
                    }

                    string[] arrOTHER = StringUtil.kx(field.Dr("OTHER"), ",");
                    if (!(arrOTHER.Length < 3))
                    {
                        sInitialValue = arrOTHER[2];

                        if (sInitialValue.Length > 2)
                        {
                            sInitialValue = sInitialValue.Substring(1, sInitialValue.Length - 2);
                        }

                        if (sInitialValue.EndsWith("..."))
                        {
                            var sInitialChar = sInitialValue[0];

                            sInitialValue = "";

                            int iRepeat = int.Parse(arrOTHER[1]);
                            for (int iRep = 0; iRep < iRepeat; iRep++)
                            {
                                sInitialValue = sInitialValue + sInitialChar;
                            }
                        }
                    }
                    break;
                }

                ObjectList entries = new ObjectList();
                // For IN and NOT IN, parameter operands are replaced by their resolved values. An
                // operand whose parameter cannot be resolved, or whose value is null, is left out
                // of the list.
                if (((opredicate.bqt.ToUpper().Equals("IN"))
                    || (opredicate.bqt.ToUpper().Equals("NOT IN"))))
                {
                    var inOps = (Ys)(opredicate.s);
        
                    for (int i = 0; i < inOps.W(); i++)
                    {
                        if (inOps.e(i).q() && parameters != null)
                        {
                            KB oValue = Kp.I(parameters, inOps.e(i).t);
                            if ((!(oValue == null || oValue.T == null)))
                            {
                                entries.Add(oValue.T + "");
                            }
                        }
                        else
                        {
                            entries.Add(inOps.e(i).t + "");
                        }
                    }
                }
                else
                {

                    // A single value starts as the literal text and is replaced only when the
                    // operand is a parameter that resolves to a non-null value.
                    entries.Add(opredicate.s.t);

                    if (opredicate.s.q() && parameters != null)
                    {
                        KB oValue = Kp.I(parameters, opredicate.s.t);
                        if (!(oValue == null || oValue.T == null))
                        {
                            entries.O(0, oValue.T + "");
                        }
                    }
                }

                // Values of date and time columns are reformatted, and a value matching "null" by
                // sfp.bG becomes "NULL" so the checks below can compare it exactly.
                for (int i = 0; i < entries.W(); i++)
                {
                    if (datatype.Equals("date"))
                    {
                        entries.O(i, this.FormatDate((string)entries.Dw(i)));
                    }
                    else if (datatype.Equals("time"))
                    {
                        entries.O(i, this.FormatTime((string)entries.Dw(i)));
                    }

                    if (sfp.bG((string)entries.Dw(i), "null"))
                    {
                        entries.O(i, "NULL");
                    }
                }

                builder.Dn("( ");
                builder.Dn(column);
                builder.Dn(" ").Dn(opredicate.bqt.ToUpper()).Dn(" ");

                string item = "";
                // List form is used for IN and NOT IN, or whenever more than one value exists.
                // Example with initial value "000" and null mapping on: "( MATNR IN ( 'A', NULL,
                // '000' ) )".
                if ((entries.W() > 1
                    || opredicate.bqt.ToUpper().Equals("IN") || opredicate.bqt.ToUpper().Equals("NOT IN")))
                {
                    builder.Dn("( ");

                    for (int i = 0; i < entries.W(); i++)
                    {
                        item = (string)entries.Dw(i);

                        if (i > 0)
                        {
                            builder.Dn(", ");
                        }

                        if (item.Equals("NULL"))
                        {
                            builder.Dn(item);

                            if (mapsInitialValueToNull && sInitialValue.Length > 0)
                            {
                                builder.Dn(", '" + sInitialValue + "'");
                            }
                        }
                        else
                        {
                            builder.Dn("'" + EscapeLiteral(item) + "'");
                        }
                    }

                    builder.Dn(" )");
                }
                else
                {
                    item = (string)entries.Dw(0);
                    if (sfp.bG(item, "null"))
                    {
                        builder.Dn("NULL");

                        // IS NULL also matches the initial value, and IS NOT NULL also excludes
                        // it. Example: "( MATNR IS NULL OR MATNR = '000' )".
                        if (mapsInitialValueToNull && sInitialValue.Length > 0)
                        {
                            var Op = opredicate.bqt.ToUpper();

                            if (Op.Equals("IS"))
                            {
                                builder.Dn(" OR " + column + " = '" + sInitialValue + "'");
                            }
                            else if (Op.Equals("IS NOT"))
                            {
                                builder.Dn(" AND " + column + " <> '" + sInitialValue + "'");
                            }
                        }
                    }
                    else
                    {

                        builder.Dn("'" + EscapeLiteral(item) + "'");

                        // A comparison that equals the initial value also matches or excludes
                        // nulls. Example: "( MATNR = '000' OR MATNR IS NULL )".
                        if (mapsInitialValueToNull && sInitialValue.Length > 0 && item.Equals(sInitialValue))
                        {
                            var Op = opredicate.bqt.ToUpper();

                            if (Op.Equals("="))
                            {
                                builder.Dn(" OR " + column + " IS NULL");
                            }
                            else if (Op.Equals("<>"))
                            {
                                builder.Dn(" AND " + column + " IS NOT NULL");
                            }
                        }
                    }
                }


                builder.Dn(" )");
            }
        }

        /// <summary>
        /// Doubles each single quote so the value stays inside its quoted literal: O'Brien becomes
        /// O''Brien.
        /// </summary>
        private static string EscapeLiteral(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// Joins the operator of each collected condition with CRLF, in collection order. This runs
        /// only after TransformValue has made sure conditions is not null.
        /// </summary>
        private static string JoinOperators()
        {
            var sSelector = new TextBuilder();
            for (int i = 0; i < conditions.W(); i++)
            {
                var item = (FilterCondition)conditions.Ds(i);

                if ((sSelector.K() > 0))
                {
                    sSelector.Dn("\r\n");
                }
                sSelector.Dn(item.operatorName);
            }
            return sSelector.ToString();
        }

        /// <summary>
        /// Same join over firstValue, which holds the resolved value of each condition.
        /// </summary>
        private static string JoinValues()
        {
            var sSelector = new TextBuilder();
            for (int i = 0; i < conditions.W(); i++)
            {
                var item = (FilterCondition)conditions.Ds(i);

                if ((sSelector.K() > 0))
                {
                    sSelector.Dn("\r\n");
                }
                sSelector.Dn(item.firstValue);
            }
            return sSelector.ToString();
        }

        /// <summary>
        /// Same join over the raw column names as written in the filter, with no alias swap.
        /// </summary>
        private static string JoinColumns()
        {
            var sSelector = new TextBuilder();
            for (int i = 0; i < conditions.W(); i++)
            {
                var item = (FilterCondition)conditions.Ds(i);

                if ((sSelector.K() > 0))
                {
                    sSelector.Dn("\r\n");
                }
                sSelector.Dn(item.columnName);
            }
            return sSelector.ToString();
        }

        /// <summary>
        /// Walks the filter tree depth-first, left before right, adding only leaves, so the list
        /// order matches the reading order of the filter.
        /// </summary>
        private static void CollectConditions(jG condition, scT<KB> parameters)
        {
            if ((condition is jV))
            {
                var predicate = (jV)(condition);
                CollectConditions(predicate.p, parameters);
                CollectConditions(predicate.A, parameters);
                return;
            }

            var opredicate = (jI)(condition);

            string value = opredicate.s.t;
            if (opredicate.s.q() && parameters != null)
            {
                KB oValue = Kp.I(parameters, opredicate.s.t);
                if (!(oValue == null || oValue.T == null))
                {
                    value = oValue.T + "";
                }
            }

            // The resolved value is stored as both firstValue and secondValue.
            var qV = new FilterCondition(opredicate.A.t, opredicate.bqt, value, value);

            // For LIKE conditions, both values are passed through StringUtil.M with "%" and "*".
            if ((qV.operatorName.ToUpper().Equals("LIKE")))
            {
                qV.firstValue = StringUtil.M(qV.firstValue, "%", "*");
                qV.secondValue = StringUtil.M(qV.secondValue, "%", "*");
            }

            conditions.Add(qV);
        }

        /// <summary>
        /// Pads values up to 9 with a leading zero: 7 gives "07", 12 gives "12".
        /// </summary>
        private static string TwoDigits(int value)
        {
            if (value <= 9)
            {
                return "0" + value;
            }

            return value + "";
        }

        /// <summary>
        /// Concatenates d.S() with the two-digit forms of d.b() and d.x(), with no separators. Any
        /// parse or format exception returns the input unchanged.
        /// </summary>
        private string FormatDate(string aBtDateDatasetValue)
        {
            string martiniQlSelector;
            try
            {
                var d = dateParser.t(aBtDateDatasetValue);
                martiniQlSelector = d.S() + TwoDigits(d.b()) + TwoDigits(d.x());
            }
            catch (Exception)
            {
                martiniQlSelector = aBtDateDatasetValue;
            }
            return martiniQlSelector;
        }

        /// <summary>
        /// Concatenates the two-digit forms of d.v(), d.G() and d.O(). Any exception returns the
        /// input unchanged.
        /// </summary>
        private string FormatTime(string aBtTimeDatasetValue)
        {
            string martiniQlSelector;
            try
            {
                var d = dateParser.t(aBtTimeDatasetValue);
                martiniQlSelector = TwoDigits(d.v()) + TwoDigits(d.G()) + TwoDigits(d.O());
            }
            catch (Exception)
            {
                martiniQlSelector = aBtTimeDatasetValue;
            }
            return martiniQlSelector;
        }

        /// <summary>
        /// Static, so it is shared by every SapQueryBuilder. It stays null until an operator, value
        /// or column key fills it and returns to null on SAPClearQueryInfo.
        /// </summary>
        private static ObjectList conditions = null;
    }

    /// <summary>
    /// Per-column settings used by ExecuteQuery and FetchRows. A position of 0 in the first two
    /// columns tells FetchRows the field map is not built yet, and a null defaultValue turns off
    /// initial-value mapping.
    /// </summary>
    internal sealed class ColumnInfo
    {
        public string dataType = "STRING";
        public string columnName = "";
        public string properties = "";
        public string defaultValue = null;
        public string externalType = "";
        public int length = 0;
        public int position = 0;
    }

    /// <summary>
    /// One flattened filter leaf: its column, operator and resolved value, held in both value
    /// fields.
    /// </summary>
    internal sealed class FilterCondition
    {
        public string columnName = "", operatorName = "", firstValue = "", secondValue = "";

        public FilterCondition() { }

        public FilterCondition(string columnName, string operatorName, string firstValue, string secondValue)
        {
            this.columnName = columnName;
            this.operatorName = operatorName;
            this.firstValue = firstValue;
            this.secondValue = secondValue;
        }
    }

    #endregion

    #region "Query Interpreter Factory"
    
    /// <summary>
    /// Each call returns a new provider with its own builder, though all builders still share the
    /// static conditions list.
    /// </summary>
    internal sealed class SapProviderFactory : qG
    {
        public override Ec CreateQueryProvider()
        {
            var qualifierService = new SapQueryProvider();
            return qualifierService;
        }
    }
    #endregion

    #endregion
}
