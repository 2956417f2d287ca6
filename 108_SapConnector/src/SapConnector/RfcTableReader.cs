/*
 * Reads rows of an SAP table through a read-table function call and turns each returned row into
 * an output row with cleaned and converted values. ReadRows gathers paging, limit, column and
 * filter settings from the query and connection rows, and fetches column metadata to work out
 * lengths and initial values. It then checks the per-row byte budget and runs the table or
 * row-count function with this object as the header applier. ApplyHeader maps columns to positions
 * in the returned key index on the first header, converts values, emits a rows@next index on the
 * last row of a full page and counts rows in rowsReturned. ReadRows must run first, since
 * ApplyHeader depends on the context, connection, column and paging fields it sets, and the static
 * connectionGuids map is shared by every instance.
 */
using System;
using System.Data.SqlTypes;



using System.Management;

namespace SapConnector {
    internal class RfcTableReader : SapValueFormatter, IOperation, IHeaderApplier {
        private ActionContext currentContext;
        /// <summary>
        /// Returns a fixed rsb:info block describing the table input and the id and wildcard
        /// outputs; it reads no instance state.
        /// </summary>
        public string GetDescription() {
            TextBuffer buffer = new TextBuffer();
            buffer.Sy("<rsb:info                     desc='Reads rows using the RFC_READ_TABLES.'>");
            buffer.Sy("<input name='table'           desc='The name of the table.' />");
            buffer.Sy("<input name='*'               desc='Inputs may vary for various operations.' />");
            buffer.Sy("<output name='id'             desc='Id of the returned row.' />");
            buffer.Sy("<output name='*'              desc='Rows may be returned with many values.' />");
            buffer.Sy("</rsb:info>");
            string description = buffer.ToString();
            return description;
        }
        public void ReadRows(ActionContext context) {
            // Kept so ApplyHeader, which is reached later through the operation runner, writes its
            // count or row output to this same context.
            currentContext = context;
            IAttributeRow callInput = context.HH();
            HttpUtil.J(context.Ha(), callInput, false);
            ConnectionAttributes.CopyConnectionAttributes(context, callInput);
            // The domain sent to the function is the table named in the operation's own table
            // input, not the query's Table attribute used for metadata.
            callInput.SetAttr("domain", context.Sr("table"));
            LanguageService languageService = (LanguageService)context.Sl("language.service");
            IAttributeRow query = languageService.HE("_query");
            // Stored as a field because ApplyHeader reads it again for the initial-value test;
            // logFile, verbosity, initialValueMode and langCodeFormat set below are likewise read
            // for every row.
            this.connection = languageService.HE("_connection");
            this.logFile = this.connection.GetAttr("logfile");
            // log verbosity
            bool flag = HttpUtil.AK(this.connection.GetAttr("verbosity"));
            // When HttpUtil.AK returns true for the verbosity attribute, the field default of 1
            // stays.
            if (!flag) {
                verbosity = HttpUtil.O(this.connection.GetAttr("verbosity"), 1);
            }
            initialValueMode = this.connection.GetAttr("InitialValueMode");
            flag = HttpUtil.AK(initialValueMode);
            if (!flag) {
                // Lower-cased so the per-row comparison with "null" ignores case.
                initialValueMode = initialValueMode.ToLower();
            }
            flag = HttpUtil.AK(this.connection.GetAttr("LangCodeFormat"));
            if (!flag) {
                langCodeFormat = this.connection.GetAttr("LangCodeFormat");
                // Upper-cased with spaces removed, so "iso 639-1" becomes "ISO639-1" and matches
                // the language-key check in ApplyHeader.
                langCodeFormat = langCodeFormat.ToUpper().Replace(" ", "");
            }
            // page-size
            flag = HttpUtil.AK(this.connection.GetAttr("Pagesize"));
            if (!flag) {
                int pageSizeValue = IntParser.Y(this.connection.GetAttr("Pagesize"));
                // A positive Pagesize is used as is. A non-positive one is kept when
                // ReadTableFunction is rfc_read_table (or HttpUtil.AK returns true for it) and
                // becomes 0 for any other function; the RowCount step below can later replace a 0
                // with the rows still owed under a limit.
                flag = pageSizeValue <= 0;
                if (!flag) {
                    pageSize = pageSizeValue;
                } else {
                    flag = !HttpUtil.AK(this.connection.GetAttr("ReadTableFunction")) && !this.connection.GetAttr("ReadTableFunction").ToLower().Equals("rfc_read_table");
                    if (!flag) {
                        pageSize = pageSizeValue;
                    } else {
                        pageSize = 0;
                    }
                }
            }
            // max of 5000
            flag = HttpUtil.AK(this.connection.GetAttr("ConnectionType")) || !this.connection.GetAttr("ConnectionType").ToLower().Equals("soap") || !(pageSize > 5000);
            if (!flag) {
                pageSize = 5000;
            }
            flag = HttpUtil.AK(query.GetAttr("Offset"));
            if (!flag) {
                // rowIndex starts at the query offset so the first page begins there.
                offset = HttpUtil.Av(query.GetAttr("Offset"));
                rowIndex = offset;
            }
            // A non-empty rows@next input, which ApplyHeader writes on the last row of a full
            // page, overrides the start index so this call continues where the previous page
            // stopped.
            flag = context.Sr("rows@next") == null || context.Sr("rows@next").Equals("");
            if (!flag) {
                rowIndex = IntParser.Y(context.Sr("rows@next"));
            }
            callInput.SetAttr("RowIndex", "" + rowIndex);
            // When HttpUtil.AK returns false for QueryCache, maxRows ends up -1 whatever the
            // connection max-rows value is. Otherwise a positive max-rows value is taken and a
            // non-positive one gives -1; if HttpUtil.AK returns true for both, the default 1000
            // stays. Later checks treat maxRows <= 0 as no limit.
            flag = HttpUtil.AK(ConnectionAttributes.GetMaxRows(context)) || !HttpUtil.AK(this.connection.GetAttr("QueryCache"));
            if (!flag) {
                flag = IntParser.Y(ConnectionAttributes.GetMaxRows(context)) <= 0;
                if (!flag) {
                    maxRows = IntParser.Y(ConnectionAttributes.GetMaxRows(context));
                } else {
                    maxRows = -1;
                }
            } else {
                flag = HttpUtil.AK(this.connection.GetAttr("QueryCache"));
                if (!flag) {
                    maxRows = -1;
                }
            }
            // A query Limit overrides whatever maxRows was derived above.
            flag = HttpUtil.AK(query.GetAttr("Limit"));
            if (!flag) {
                maxRows = IntParser.Y(query.GetAttr("Limit"));
            }
            // Count-only flag
            countOnly = HttpUtil.i(query.GetAttr("SAPCount"), false);
            // Count-only mode is honoured only when the read function is not RFC_READ_TABLE; in
            // that mode RowCount is -1 and the window is one row, otherwise countOnly is cleared
            // and a normal row read runs.
            flag = !countOnly || ConnectionAttributes.GetReadTableFunction(context).Equals("RFC_READ_TABLE");
            if (!flag) {
                callInput.SetAttr("RowCount", "-1");
                rowIndex = 1;
                maxRows = 1;
            }
            else {
                countOnly = false;
                // SAP will return max of rowCount rows per call. connection must be smart enough to reduce this count
                // if < page size.
                flag = (maxRows + offset >= rowIndex + pageSize || maxRows <= 0) && (maxRows <= 0 || pageSize > 0);
                if (!flag) {
                    pageSize = maxRows - (rowIndex - offset);
                }
                callInput.SetAttr("RowCount", "" + pageSize);
            }
            // Split throws if SelectColumns is null. A "*" anywhere in the list empties
            // selectedNames and stops parsing, and an empty list later means every column is
            // selected.
            string selectColumns = query.GetAttr("SelectColumns");
            CookieList selectedNames = new CookieList();
            string[] selectParts = selectColumns.Split(',');
            int i = 0;
            while (i < selectParts.Length) {
                selectParts[i] = selectParts[i].Trim();
                flag = !selectParts[i].Equals("*");
                if (!flag) {
                    selectedNames = new CookieList();
                    break;
                }
                selectedNames.Add(selectParts[i].ToUpper());
                i++;
            }
            IAttributeRow metadataInput = context.HH();
            metadataInput.SetAttr(ConnectionKeys.bga, this.connection.GetAttr(ConnectionKeys.bga));
            metadataInput.SetAttr("query:table", query.GetAttr("Table"));
            // Column metadata for the query table comes from a separate ColumnMetadataOperation;
            // each returned row supplies ColumnName, DataType, Properties and the other:* details
            // read below.
            columns = ((IOperationRunner) context).av(new ColumnMetadataOperation(), metadataInput);
            // One slot per column plus one for the rows@next value appended to every output row.
            rowValues = new CookieList(columns.Length + 1);
            CookieList propertyColumns = new CookieList();
            NameValueStore columnLengths = new NameValueStore();
            int rowBytes = 0;
            string allColumns = "";
            // save off the length of each selected column by name. Coming back from
            // the SAP we get row data back in generic column order, not in the order you selected.
            for (i = 0; i < columns.Length; i++) {
                string columnName = columns[i].GetAttr("ColumnName").ToUpper();
                // Unselected columns are skipped, so columnInfos, allColumns and rowBytes cover
                // only the selected ones.
                flag = selectedNames.m() <= 0 || selectedNames.Contains(columnName);
                if (!flag) {
                    continue;
                }
                string dataType = columns[i].GetAttr("DataType").ToUpper();
                string otherDataType = columns[i].GetAttr("other:datatype");
                flag = HttpUtil.AK(otherDataType);
                if (!flag) {
                    otherDataType = otherDataType.ToUpper();
                }
                string properties = columns[i].GetAttr("Properties");
                string fieldName = columnName;
                // A non-empty Properties value becomes the field name sent to SAP, and the column
                // is remembered so an explicit select list can be rewritten the same way.
                flag = properties == null || properties.Equals("");
                if (!flag) {
                    propertyColumns.Add(columns[i]);
                    fieldName = properties;
                }
                ColumnInfo column = new ColumnInfo();
                column.ColumnName = columnName; // ColumnName 
                column.Properties = properties; // Properties
                column.DataType = dataType; // DataType
                flag = HttpUtil.AK(otherDataType);
                if (!flag) {
                    column.AbapType = otherDataType; // other:datatype
                }
                string initialValue = "";
                // When other:leng is usable, the length comes from it for rfc_read_table (or when
                // HttpUtil.AK returns true for ReadTableFunction) and from other:outputlen for any
                // other function.
                flag = HttpUtil.AK(columns[i].GetAttr("other:leng"));
                if (!flag) {
                    int outputLength = HttpUtil.Av(columns[i].GetAttr("other:outputlen"));
                    flag = !HttpUtil.AK(this.connection.GetAttr("ReadTableFunction")) && !this.connection.GetAttr("ReadTableFunction").ToLower().Equals("rfc_read_table");
                    if (!flag) {
                        column.Length = HttpUtil.Av(columns[i].GetAttr("other:leng"));
                    } else {
                        column.Length = outputLength;
                    }
                    initialValue = columns[i].GetAttr("other:initialvalue");
                } else {
                    // Fallback: the comma-separated other attribute gives the length in its second
                    // part and, with at least three parts, an initial value in its third.
                    flag = HttpUtil.AK(columns[i].GetAttr("other"));
                    if (!flag) {
                        string[] otherParts = HttpUtil.Yp(columns[i].GetAttr("other"), ",");
                        flag = otherParts.Length < 3;
                        if (!flag) {
                            initialValue = otherParts[2];
                            flag = initialValue.Length <= 2;
                            if (!flag) {
                                initialValue = StringUtil.A(initialValue, 1, initialValue.Length - 1);
                            }
                            // An initial value ending in "..." is expanded to its first character
                            // repeated as many times as the second part says, so a second part of
                            // "4" with a value starting '0' yields "0000"; int.Parse throws if
                            // that part is not a whole number.
                            flag = !initialValue.EndsWith("...");
                            if (!flag) {
                                char fillChar = initialValue[0];
                                initialValue = "";
                                int fillLength = int.Parse(otherParts[1]);
                                for (int n = 0; n < fillLength; n++) {
                                    initialValue += fillChar;
                                }
                            }
                        }
                        column.Length = HttpUtil.Av(otherParts[1]);
                    }
                }
                // InitialValue stays null when none was found, which switches off the
                // initial-value test for this column in ApplyHeader.
                flag = initialValue == null || initialValue.Equals("");
                if (!flag) {
                    column.InitialValue = initialValue;
                }
                columnInfos.Add(column);
                flag = allColumns.Length <= 0;
                if (!flag) {
                    allColumns += ",";
                }
                allColumns += fieldName;
                // rowBytes here totals every selected column; columnLengths lets an explicit
                // select list total its own columns below.
                columnLengths.J(columns[i].GetAttr("ColumnName"), column.Length);
                rowBytes += column.Length;
            }
            // "*" sends every selected field name, with Properties names standing in for column
            // names.
            flag = !selectColumns.Equals("*");
            if (!flag) {
                selectColumns = allColumns;
            } else {
                // A lone COUNT( expression with no comma is sent as "*".
                flag = !selectColumns.ToUpper().Contains("COUNT(") || !(selectColumns.IndexOf(",") == -1);
                if (!flag) {
                    selectColumns = "*";
                } else {
                    // For an explicit list, rowBytes is recomputed from only the named columns,
                    // COUNT( entries are left out, and a name whose column has Properties is
                    // replaced by that Properties value, upper-cased.
                    rowBytes = 0;
                    selectColumns = "";
                    for (i = 0; i < selectedNames.m(); i++) {
                        string columnName = (string) selectedNames.x(i);
                        string upperName = columnName.ToUpper();
                        flag = !columnName.StartsWith("COUNT(");
                        if (!flag) {
                            continue;
                        }
                        flag = !columnLengths.ContainsKey(upperName);
                        if (!flag) {
                            rowBytes += (int)columnLengths.w(upperName);
                        }
                        for (int n = 0; n < propertyColumns.m(); n++) {
                            IAttributeRow propertyColumn = (IAttributeRow)propertyColumns.x(n);
                            string propertyColumnName = propertyColumn.GetAttr("ColumnName").ToUpper();
                            flag = !propertyColumnName.Equals(upperName);
                            if (!flag) {
                                upperName = propertyColumn.GetAttr("Properties").ToUpper();
                            }
                        }
                        flag = selectColumns.Length <= 0;
                        if (!flag) {
                            selectColumns += ",";
                        }
                        selectColumns += upperName;
                    }
                }
            }
            // The 512-byte row limit is enforced only for RFC_READ_TABLE; other read functions
            // skip this check.
            flag = rowBytes <= 512 || !ConnectionAttributes.GetReadTableFunction(context).Equals("RFC_READ_TABLE");
            if (!flag) {
                throw MessageCatalog.CreateException("RFC Get Table", "You have selected to return {0} bytes worth of data per row. However, SAP only allows 512 bytes to be returned. Select fewer columns to avoid this error. If you need to select more than 512 bytes of data, you can install the Z_CUSTOM_READ_TABLE function to SAP and update the connection to refer to it.", new object[] { rowBytes });
            }
            callInput.SetAttr("Cols", selectColumns);
            // SAPRawFilter is sent only when UseRawFilter is present and HttpUtil.i yields true
            // for it; otherwise SAPCriteria becomes the Query.
            flag = HttpUtil.AK(this.connection.GetAttr("UseRawFilter")) || !HttpUtil.i(this.connection.GetAttr("UseRawFilter"), false);
            if (!flag) {
                callInput.SetAttr("Query", query.GetAttr("SAPRawFilter"));
            } else {
                callInput.SetAttr("Query", query.GetAttr("SAPCriteria"));
            }
            // The first call for a query records its connection hash code in the map shared by all
            // readers; later pages of the same query find the entry already present. The call is
            // identified by the query's hash code.
            flag = connectionGuids.ContainsKey(query.GetAttr("_hashcode"));
            if (!flag) {
                connectionGuids.J(query.GetAttr("_hashcode"), this.connection.GetAttr("_hashcode"));
            }
            callInput.SetAttr("ConnectionGuid", query.GetAttr("_hashcode"));
            flag = countOnly;
            if (!flag) {
                // Created before the call because ApplyHeader writes each row into it and may
                // replace its key index.
                output = currentContext.Hq();
                output.UseVectorItem(true);
                ((IOperationRunner) context).jb(new GetTableFunction(), callInput, this);
                // Another page is fetched only while this page came back full and rowIndex plus
                // rowsReturned stays below maxRows + offset. Otherwise, the remote connection is
                // closed and its entry is dropped from the shared guid map.
                flag = rowsReturned > pageSize && rowIndex + rowsReturned < maxRows + offset;
                if (!flag) {
                    ((IOperationRunner) context).jb(new ConnectionCloser(), callInput, this);
                    connectionGuids.m(query.GetAttr("_hashcode"));
                }
            }
            else {
                ((IOperationRunner) context).jb(new GetRowCountFunction(), callInput, this);
            }
        }
        /// <summary>
        /// Handles one header from the function call: in count mode it writes the Count attribute
        /// to the context, otherwise it turns the header's values into one output row.
        /// </summary>
        public void ApplyHeader(IAttributeRow header) {
            TextBuffer logBuffer;
            CookieList values;
            ColumnInfo first, second;
            ItemList<ColumnInfo> ordered;
            NameValueStore keyIndex, sourceIndex;
            KeyEnumerator keys;
            string key;
            bool isPath;
            int position, k;
            ColumnInfo column;
            int i;
            string value;
            char langKey;
            int n;
            bool flag = !countOnly;
            if (!flag) {
                currentContext.au("count", header.GetAttr("Count"));
                currentContext.HS();
            } else {
                logBuffer = new TextBuffer();
                values = (CookieList) header.GetValues();
                // Positions are mapped only once, while columnInfos.B() exceeds 1 and the first
                // two columns both still have ByteOffset 0, as ReadRows leaves them.
                flag = columnInfos.B() <= 1;
                if (!flag) {
                    first = columnInfos.T(0);
                    second = columnInfos.T(1);
                    flag = first.ByteOffset != 0 || second.ByteOffset != 0;
                    if (!flag) {
                        ordered = new ItemList<ColumnInfo>();
                        keyIndex = new NameValueStore();
                        sourceIndex = (NameValueStore) header.GetKeyIndex();
                        keys = HttpUtil.Of(sourceIndex);
                        while (keys.HX()) {
                            key = (string) keys.Hk();
                            // Keys containing '/' are matched against Properties, other keys
                            // against ColumnName; the key's position in the header becomes the
                            // column's ByteOffset.
                            isPath = (key.IndexOf('/') == -1 ? 0 : 1) != 0;
                            position = int.Parse("" + sourceIndex.w(key));
                            for (k = 0; k < columnInfos.B(); k++) {
                                column = columnInfos.T(k);
                                flag = (isPath || !key.Equals(column.ColumnName)) && (!isPath || !key.Equals(column.Properties));
                                if (!flag) {
                                    column.ByteOffset = position;
                                    // A matched column moves from columnInfos into ordered and
                                    // takes the next output slot under its lower-cased name, so
                                    // each column is matched at most once and a column no key
                                    // matches is dropped.
                                    keyIndex.J(column.ColumnName.ToLower(), ordered.B());
                                    ordered.Add(column);
                                    columnInfos.P(k);
                                    k--;
                                    break;
                                }
                            }
                        }
                        columnInfos = ordered;
                        // rows@next takes the slot after the last mapped column, matching the
                        // value appended at the end of each row.
                        keyIndex.J("rows@next", ordered.B());
                        output.SetKeyIndex(keyIndex);
                        columnInfos = ordered;
                    }
                } else {
                    // When columnInfos.B() is 1, output gets a key index with that column at slot
                    // 0 and rows@next at slot 1, unless its key index already holds two entries.
                    flag = columnInfos.B() != 1 || output.GetKeyIndex().Count == 2;
                    if (!flag) {
                        column = columnInfos.T(0);
                        keyIndex = new NameValueStore();
                        keyIndex.J(column.ColumnName.ToLower(), 0);
                        keyIndex.J("rows@next", 1);
                        output.SetKeyIndex(keyIndex);
                    }
                }
                // A new list for each row, since the previous one was handed to output.SetValues.
                rowValues = new CookieList(rowValues.m());
                for (i = 0; i < columnInfos.B(); i++) {
                    column = columnInfos.T(i);
                    value = "";
                    value = (string) values.e(column.ByteOffset);
                    // The initial-value test runs only when the column has an initial value and
                    // HttpUtil.AK returns true for initialValueMode or it equals "null"; a value
                    // equal to the initial one becomes null. Initial values containing a space are
                    // compared with the untrimmed value, others with the trimmed one.
                    flag = column.InitialValue == null || this.connection == null || !HttpUtil.AK(initialValueMode) && !initialValueMode.Equals("null");
                    if (!flag) {
                        flag = column.InitialValue.IndexOf(' ') <= -1;
                        if (!flag) {
                            flag = !column.InitialValue.Equals(value);
                            if (!flag) {
                                rowValues.Add(null);
                                continue;
                            }
                        } else {
                            flag = !column.InitialValue.Equals(value.Trim());
                            if (!flag) {
                                rowValues.Add(null);
                                continue;
                            }
                        }
                    }
                    value = value.Trim();
                    flag = !column.DataType.Equals("STRING");
                    if (!flag) {
                        flag = !column.AbapType.Equals("LANG");
                        if (!flag) {
                            // With ISO639 or ISO639-1 format, a one-character SAP language key is
                            // replaced by the entry at the same index in IsoLanguageCodes; a key
                            // not in SapLanguageKeys is left unchanged.
                            flag = !langCodeFormat.Equals("ISO639") && !langCodeFormat.Equals("ISO639-1");
                            if (!flag) {
                                flag = HttpUtil.AK(value) || !(value.Length == 1);
                                if (!flag) {
                                    langKey = value[0];
                                    for (n = 0; n < SapValueFormatter.SapLanguageKeys.Length; n++) {
                                        flag = !(SapValueFormatter.SapLanguageKeys[n] == langKey);
                                        if (!flag) {
                                            value = SapValueFormatter.IsoLanguageCodes[n];
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                    } else {
                        // Numeric types go through NormalizeTrailingSign; other non-string types
                        // are converted only when IsDigitsOnly accepts the value.
                        flag = !column.DataType.Equals("DOUBLE") && !column.DataType.Equals("INTEGER") && !column.DataType.Equals("INT") && !column.DataType.Equals("DECIMAL");
                        if (!flag) {
                            value = this.NormalizeTrailingSign(value);
                        } else {
                            flag = !SapValueFormatter.IsDigitsOnly(value);
                            if (!flag) {
                                // Dates need at least 8 characters and a null ParseSapDate result
                                // is stored as null; successful conversions are logged as
                                // name=value when verbosity is above 4 and HttpUtil.AK returns
                                // false for logFile.
                                flag = !column.DataType.Equals("DATE") || value.Length < 8;
                                if (!flag) {
                                    value = ParseSapDate(value, 0, 0);
                                    flag = !(value == null);
                                    if (!flag) {
                                        rowValues.Add(value);
                                        continue;
                                    }
                                    flag = HttpUtil.AK(this.logFile) || !(verbosity > 4);
                                    if (!flag) {
                                        flag = logBuffer.A() <= 0;
                                        if (!flag) {
                                            logBuffer.Sy(",");
                                        }
                                        logBuffer.Sy(column.ColumnName + "=" + value);
                                    }
                                } else {
                                    // Times need at least 6 characters; a null ParseSapTime result
                                    // becomes a null value.
                                    flag = !column.DataType.Equals("TIME") || value.Length < 6;
                                    if (!flag) {
                                        value = ParseSapTime(value);
                                        flag = !(value == null);
                                        if (!flag) {
                                            rowValues.Add(null);
                                            continue;
                                        }
                                    }
                                }
                            }
                        }
                    }
                    // An empty value becomes null under the same initialValueMode condition as the
                    // initial-value test; otherwise the trimmed value is kept.
                    flag = !value.Equals("") || !HttpUtil.AK(initialValueMode) && !initialValueMode.Equals("null");
                    if (!flag) {
                        rowValues.Add(null);
                    } else {
                        value = value.Trim();
                        rowValues.Add(value);
                    }
                }
                string next = null;
                // rowsReturned counts from 1, so it equals pageSize on the last row of a full page
                // and only that row gets an index. Example: rowIndex 0, pageSize 100, maxRows
                // 1000, offset 0 gives "100" on row 100 because 0 + 100 < 1000; with maxRows <= 0
                // every full page gets one.
                flag = !(rowsReturned == pageSize);
                if (!flag) {
                    flag = maxRows <= 0;
                    if (!flag) {
                        flag = rowIndex + rowsReturned >= maxRows + offset;
                        if (!flag) {
                            next = "" + (rowIndex + rowsReturned);
                        }
                    } else {
                        next = "" + (rowIndex + rowsReturned);
                    }
                }
                rowValues.Add(next);
                output.SetValues(rowValues);
                // Incremented after the row so ReadRows can compare it with pageSize once the
                // function call returns.
                rowsReturned++;
                // Date conversions collected for this row are written at trace level 5 only when
                // verbosity exceeds 4.
                flag = HttpUtil.AK(this.logFile) || verbosity <= 4 || !(logBuffer.A() > 0);
                if (!flag) {
                    TraceLogger.B(this.logFile).V(5, logBuffer.ToString());
                }
                currentContext.HS();
            }
        }
        /// <summary>
        /// When HttpUtil.AK returns true for it or it equals "null", values matching a column's
        /// initial value and empty strings become null.
        /// </summary>
        private string initialValueMode = "";
        /// <summary>
        /// ISO639 or ISO639-1 turns on conversion of one-letter SAP language keys; the default SAP
        /// leaves them as returned.
        /// </summary>
        private string langCodeFormat = "SAP";
        private string logFile = "";
        private int verbosity = 1;
        /// <summary>
        /// Upper bound on rows counted from offset across pages; zero or negative means no limit.
        /// </summary>
        private int maxRows = 1000;
        private int rowIndex = 0;
        private int offset = 0;
        /// <summary>
        /// Rows requested per call; the RowCount step in ReadRows may shrink it to fit maxRows.
        /// </summary>
        private int pageSize = 100000;
        /// <summary>
        /// Starts at 1 and counts rows given to ApplyHeader, so after n rows it is n + 1.
        /// </summary>
        private int rowsReturned = 1;
        private bool countOnly = false;
        private IAttributeRow[] columns = null;
        /// <summary>
        /// Selected columns in metadata order until ApplyHeader reorders them to the returned key
        /// order.
        /// </summary>
        private ItemList<ColumnInfo> columnInfos = new ItemList<ColumnInfo>();
        private CookieList rowValues = new CookieList();
        private IAttributeRow connection = null;
        private IAttributeRow output = null;
        public RfcTableReader() {
        }
        /// <summary>
        /// Static, so all reader instances share it; maps a query hash code to its connection hash
        /// code until the last page closes the connection.
        /// </summary>
        private static NameValueStore connectionGuids = new NameValueStore();
    }
    internal sealed class ColumnInfo {
        public string DataType = "STRING";
        public string ColumnName = "";
        public string Properties = "";
        public string InitialValue = null;
        public string AbapType = "";
        public int Length = 0;
        public int ByteOffset = 0;
        public ColumnInfo() {
        }
    }
}
