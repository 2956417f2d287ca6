/*
 * Builds the rows of the sys_identity schema table: one row per result of the last operation run
 * on the connection, carrying the record key, the batch, an operation label and an error text.
 * ReadRows casts the handle to a DriverConnection and takes its row source; with no source it
 * returns an empty list. When the source carries a result list, each entry becomes a row.
 * Otherwise rows are read through a statement over the "LastResultInfo" table, and the reader and
 * statement are released afterwards. FindResultValue picks the key column name used by both paths.
 */
using System;

namespace Compression
{
    // 
    //  Holds the status of each batch operation the client issued,
    //  as a single row per operation.
    // 
    internal sealed class IdentityTable : SchemaTableBase
    {
        // Id column ordinal
        public static readonly int IdColumn = 0;
        // Batch Number
        public static readonly int BatchColumn = 1;
        // Operation column ordinal
        public static readonly int OperationColumn = 2;
        // Message column ordinal
        public static readonly int MessageColumn = 3;

        /// <summary>
        /// Registers the table under the name "sys_identity" through the base constructor.
        /// </summary>
        public IdentityTable()
            : base("sys_identity")
        {
        }

        #region Definition
        /// <summary>
        /// Each column is stored at the index given by its ordinal field, so the array length of
        /// four must stay one more than the highest ordinal. The columns are filled before
        /// base.InitializeColumns runs.
        /// </summary>
        public override void InitializeColumns()
        {
            Columns = new ColumnInfo[4];
            Columns[IdColumn] = CreateVarcharColumn(IdColumn, "Id", 255);
            Columns[BatchColumn] = CreateVarcharColumn(BatchColumn, "Batch", 255);
            Columns[OperationColumn] = CreateVarcharColumn(OperationColumn, "Operation", 255);
            Columns[MessageColumn] = CreateVarcharColumn(MessageColumn, "Message", 255);
            base.InitializeColumns();
        }
        #endregion

        #region Helper Methods

        /// <summary>
        /// Both row paths write the same four values per row: key, batch, operation label and, for
        /// failed results only, a message. The batch and operation values are computed once per
        /// call and are the same on every row.
        /// </summary>
        public override RowList<BatchResponse> ReadRows(ConnectionHandle handle, SchemaRestrictions restrictions, SchemaContext context)
        {
            DriverConnection connection = (DriverConnection)((ConnectionWrapper)handle).Rd();
            IRowSource source = connection.FY();
            RowList<BatchResponse> rows = new RowList<BatchResponse>();

            // Every row's value list is sized to columns.Length. Any slots that
            // AppendReferenceColumns adds beyond the four declared columns are left unset.
            ColumnInfo[] columns = AppendReferenceColumns(Columns, null);
            ColumnSchema schema = BuildColumnIndex(columns);
            // A null source skips all work, and the empty list created above is returned.
            if (source != null)
            {
                // keyColumn is "" when FindResultValue finds no matching column or its lookup
                // throws.
                string keyColumn = FindResultValue(source.G(), connection);
                RowList<BatchResponse> results = source.D();
                string batch = source.N();

                // "UNKNOWN" stays when kind is null or when j() matches none of the four operation
                // kinds checked below.
                string operation = "UNKNOWN";

                QueryOperation kind = source.B();
                if (kind != null)
                {
                    if (kind.j() == OperationKind.Insert)
                    {
                        operation = "INSERTED";
                    }
                    else if (kind.j() == OperationKind.Update)
                    {
                        operation = "UPDATED";
                    }
                    else if (kind.j() == OperationKind.Delete)
                    {
                        operation = "DELETED";
                    }
                    else if (kind.j() == OperationKind.Upsert)
                    {
                        operation = "UPSERTED";
                    }
                }

                // The result list from the source takes priority. The last-result statement is
                // only opened when that list is null.
                if (results != null)
                {
                    using (ItemEnumerator<BatchResponse> items = results.i())
                    {
                        while (items.MoveNext())
                        {
                            BatchResponse result = items.Current;
                            BatchPartList values = new BatchPartList(columns.Length);
                            values.i(columns.Length);

                            // When StringUtil.Ts holds for keyColumn, the field name "Id" is used
                            // instead of keyColumn.
                            values.v(IdColumn, result.dI(StringUtil.Ts(keyColumn) ? "Id" : keyColumn));
                            values.v(BatchColumn, batch);
                            values.v(OperationColumn, operation);
                            // The message column is filled only when this Success check fails and
                            // an error message is present. Otherwise it stays unset.
                            if (!StringUtil.HL(result.dI("Success"), false))
                            {
                                string message = result.dI("ErrorMessage");
                                string statusCode = result.dI("ErrorStatusCode");
                                if (!StringUtil.Ts(message))
                                {
                                    // With status code "400" and message "Bad Request" this gives
                                    // "400:Bad Request". When the Ts check holds for the status
                                    // code, the fixed text "FAILED" is written and the message
                                    // itself is dropped.
                                    string text = StringUtil.Ts(statusCode) ? "FAILED" : statusCode + ":" + message;
                                    values.v(MessageColumn, text);
                                }
                            }
                            BatchResponse row = new RowResult(new RowData(cJ.RH, new RowMetadata(false, schema, values, null)), true);
                            rows.Add(row);
                        }
                    }
                }
                else
                {
                    // Use last statement information
                    BatchSession session = connection.FA();
                    // The reader and statement start as null so the catch block can tell what was
                    // opened before a failure.
                    IStatement statement = null;
                    IResultReader reader = null;
                    ColumnFilter resultColumns;
                    try
                    {
                        // Opens a statement and a reader over the "LastResultInfo" table from the
                        // connection's session.
                        UriResolver table = UriResolver.i("LastResultInfo").D();
                        statement = session.G(table);
                        ConnectionHandle resultHandle = session.e(table);
                        reader = resultHandle.qJ(statement, null, 0);
                        resultColumns = new ColumnFilter(reader.It());
                    }
                    catch (Exception)
                    {
                        // A failure while opening releases whatever was opened and returns the
                        // still-empty list, so the caller gets no rows rather than an exception.
                        if (reader != null)
                        {
                            reader.IH();
                        }

                        if (statement != null)
                        {
                            statement.CU();
                        }

                        return rows;
                    }

                    try
                    {
                        // Column indices are resolved once, before reading. keyIndex is -1 when
                        // the Ts check holds for keyColumn, which leaves the Id column unset on
                        // every row.
                        int successIndex = resultColumns.Q("Success", null);
                        int statusCodeIndex = resultColumns.Q("ErrorStatusCode", null);
                        int messageIndex = resultColumns.Q("ErrorMessage", null);
                        int keyIndex = StringUtil.Ts(keyColumn) ? -1 : resultColumns.Q(keyColumn, null);
                        while (reader.IS())
                        {
                            BatchPartList values = new BatchPartList(columns.Length);
                            values.i(columns.Length);
                            if (keyIndex > -1)
                            {
                                values.v(IdColumn, (string)reader.KH(keyIndex, 16));
                            }
                            values.v(BatchColumn, batch);
                            values.v(OperationColumn, operation);
                            // The Success value is cast to bool and the message and status values
                            // to string, with the same "FAILED" or "code:message" rule as the list
                            // path.
                            if (!(bool)reader.KH(successIndex, 3))
                            {
                                string message = (string)reader.KH(messageIndex, 16);
                                string statusCode = (string)reader.KH(statusCodeIndex, 16);
                                if (!StringUtil.Ts(message))
                                {
                                    string text = StringUtil.Ts(statusCode) ? "FAILED" : statusCode + ":" + message;
                                    values.v(MessageColumn, text);
                                }
                            }
                            BatchResponse row = new RowResult(new RowData(cJ.RH, new RowMetadata(false, schema, values, null)), true);
                            rows.Add(row);
                        }
                    }
                    finally
                    {
                        // Releasing the reader sits in its own try so that a failure there still
                        // lets the statement be released.
                        try
                        {
                            reader.IH();
                        }
                        catch (Exception)
                        {
                        }

                        if (statement != null)
                        {
                            statement.CU();
                        }
                    }
                }
            }

            return rows;
        }

        /// <summary>
        /// Returns the name of the first column of the given table for which tm() is true. The
        /// columns are fetched through the context's Kn method using three parts of the table.
        /// </summary>
        public static string FindResultValue(UriResolver table, ServiceContext context)
        {
            // The "" default is returned when table is null, no column passes tm(), or the lookup
            // throws, since the exception is caught and ignored.
            string name = "";
            try
            {
                if (table != null)
                {
                    ColumnInfo[] columns = context.Kn(table.m(), table.e(), table.G());
                    foreach (ColumnInfo column in columns)
                    {
                        if (column.tm())
                        {
                            // The break keeps the first matching column when more than one
                            // qualifies.
                            name = column.v();
                            break;
                        }
                    }
                }
            }
            catch (Exception)
            {
            }

            string result = name;
            return result;
        }

        #endregion
    }
}
