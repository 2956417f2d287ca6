using System;
using System.Drawing;
using System.Web;
using System.Data;

namespace SapConnector
{
    using System.Resources;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using System.Runtime.Versioning;

    /// <summary>
    /// Counts table rows with the same read-table call as TableReader, then reports the TABLE_ROWS
    /// export.
    /// </summary>
    internal class RowCountHandler : RfcFunctionOperationBase, IRfcFunction
    {

        public string Describe()
        {
            string sXML = "<rsb:info desc='Get columns and data from a table.'>" + RfcDocConstants.CommonInputs + "<input name=internalconfig#     desc='Sets a configuration setting on component.'/>"
                + "<input name='Table' desc='The table to retrieve from SAP.' required='true'/>"
                + "<input name='RowCount' desc='The number of rows to return.'/>"
                + "<input name='RowIndex' desc='The index of the row to start returning data.'/>"
                + "<input name='NoData' desc='Return only the column schema of the table.' values='true, false' default='false'/>"
                + "<input name='Cols' desc='The columns that will constitute the result. These can be comma separated. Default (*) includes all columns.' default='*' required=true/>"
                + "<input name='Query' desc='The query string used to filter rows.'/>"
                + "<input name='ReadTableFunction' desc='The get table function to use in case the user wants to replace RFC_READ_TABLE.' default='RFC_READ_TABLE'/>"
                + "<input name='ConnectionGuid' desc='Optional guid that can be passed in to preserve the connection.'/>"
                + "<output name='Count' desc='The number of rows.'/>"
                + "</rsb:info>";
            return sXML;
        }
        public void Execute(ITableConnection centObj)
        {
            bool bNoData = false;
            try
            {
                // A known ConnectionGuid reuses the cached function and its column and filter
                // setup, and only the DATA table is emptied.
                if (!CommonHelpers.IsNullOrEmpty(centObj.GetFieldType("ConnectionGuid")) && RowCountHandler.Connections.ContainsKey(centObj.GetFieldType("ConnectionGuid")))
                {
                    Function = (RfcFunctionData)RowCountHandler.Connections.Get(centObj.GetFieldType("ConnectionGuid"));
                    if (!Function.IsConnected())
                        Function.Connect();
                    for (int i = 0; i < Function.GetTableCount(); i++)
                    {
                        Function.SelectTable(i);
                        if (Function.GetTableName().ToLower().Equals("data"))
                        {
                            // Setting DATA to zero rows drops the previous call's results before
                            // this call runs.
                            Function.SetRowCount(0);
                            break;
                        }
                    }
                }
                else
                {
                    InitializeConnection(centObj);
                    //RFC_READ_TABLE
                    String fn = "RFC_READ_TABLE";
                    if (!CommonHelpers.IsNullOrEmpty(centObj.GetFieldType("ReadTableFunction")))
                    {
                        fn = centObj.GetFieldType("ReadTableFunction");
                    }
                    Function.SetFunction(fn);

                    HasError = false;
                    Function.LoadMetadata();
                    HasError = false;
                    // The lookup name is lowercase "cols" here, while TableReader uses "Cols".
                    String[] cols = this.SplitList(centObj, "cols");
                    //pass * if that is the only column
                    if (cols != null && cols.Length == 1 && cols[0].Equals("*"))
                    {
                        cols = null;
                    }
                    String sql = centObj.GetFieldType("Query");

                    for (int i = 0; i < Function.GetTableCount(); i++)
                    {
                        Function.SelectTable(i);
                        if (Function.GetTableName().ToLower().Equals("fields"))
                        {
                            if (cols != null && cols.Length > 0)
                            {
                                // FIELDS gets one row per requested column, with the column name
                                // in its FIELDNAME field.
                                Function.SetRowCount(cols.Length);
                                for (int j = 0; j < cols.Length; j++)
                                {
                                    Function.SelectRow(j);
                                    for (int k = 0; k < Function.GetFieldCount(); k++)
                                    {
                                        if (Function.GetFieldName(k).ToLower().Equals("fieldname"))
                                        {
                                            Function.SetFieldValue(k, cols[j]);
                                        }
                                    }
                                }
                            }
                        }
                        else if (Function.GetTableName().ToLower().Equals("options"))
                        {
                            if (sql != null && sql.Length > 0)
                            {

                                bool commaSeparator = true;
                                ColumnIndex sqls = new ColumnIndex();
                                // Splits the filter after each space, keeping the space at the end
                                // of each piece. Example: "A = 1" becomes "A ", "= ", "1". Each
                                // piece is one OPTIONS row.
                                do
                                {
                                    String s_1 = sql.ToUpper();
                                    // When the text starts with a space, ind is 0 and the loop
                                    // stops, so the rest of the text stays in one piece.
                                    int ind = s_1.IndexOf(" ");
                                    if (ind > 0)
                                    {
                                        sqls.Add(StringSlicer.Slice(sql, 0, ind + 1));
                                        sql = StringSlicer.SliceFrom(sql, (ind + 1));
                                    }
                                    else
                                    {
                                        commaSeparator = false;
                                    }
                                } while (commaSeparator);
                                sqls.Add(sql);
                                Function.SetRowCount(sqls.Size());
                                for (int j = 0; j < sqls.Size(); j++)
                                {
                                    Function.SelectRow(j);
                                    for (int k = 0; k < Function.GetFieldCount(); k++)
                                    {
                                        if (Function.GetFieldName(k).ToLower().Equals("text"))
                                        {
                                            // The error state is set before SetFieldValue so that
                                            // a failure while writing the text reports this length
                                            // message. It is cleared again after the write
                                            // succeeds.
                                            this.HasError = true;
                                            this.ErrorMessage = "Failed on condition \"" +
                                                sqls.ItemAt(j) + "\". The entered condition exceeds the maximum length allowed by SAP. Please enter a shorter condition. The allowed length is: "
                                                + Function.GetFieldLength(0) + ", the entered length is: " + CommonHelpers.GetUtf8Bytes(sql).Length + ".";
                                            this.ErrorCode = 500;
                                            Function.SetFieldValue(k, (String)(sqls.ItemAt(j)));
                                            this.HasError = false;
                                        }
                                    }
                                }
                            }
                        }
                    }
                    Function.SetParameter("QUERY_TABLE", centObj.GetFieldType("Table"));
                    // NO_DATA is sent only when the input parses as true, and the raw input text
                    // is passed as the value.
                    bNoData = CommonHelpers.ParseBoolOrDefault((centObj.GetFieldType("NoData")), false);
                    if (bNoData)
                    {
                        Function.SetParameter("NO_DATA", centObj.GetFieldType("NoData"));
                    }
                    // The function is cached only after setup, so a reused connection keeps this
                    // column and filter setup.
                    if (!CommonHelpers.IsNullOrEmpty(centObj.GetFieldType("ConnectionGuid")))
                    {
                        RowCountHandler.Connections.Put(centObj.GetFieldType("ConnectionGuid"), Function);
                    }
                }
                // ROWCOUNT and ROWSKIPS are set on every call, including reused connections, so
                // paging can change between calls.
                if (!CommonHelpers.IsNullOrEmpty(centObj.GetFieldType("RowCount")))
                {
                    Function.SetParameter("ROWCOUNT", centObj.GetFieldType("RowCount"));
                }
                if (!CommonHelpers.IsNullOrEmpty(centObj.GetFieldType("RowIndex")))
                {
                    Function.SetParameter("ROWSKIPS", centObj.GetFieldType("RowIndex"));
                }
                // HasError is cleared on both sides of Execute, so only the flag set by the
                // OPTIONS length check can reach the catch block.
                HasError = false;
                Function.Execute();
                HasError = false;
            }
            catch (Exception CsException)
            {
                String msg = CsException.Message;
                // A buffer overflow gets extra advice added to the message because too many
                // columns were selected.
                if (msg.IndexOf("DATA_BUFFER_EXCEEDED") != -1)
                {
                    msg = MessageCatalog.FormatMessage("{0} SAP row buffer exceeded. Fewer columns must be selected.", new object[] { msg });
                }
                if (HasError && !CommonHelpers.IsNullOrEmpty(centObj.GetFieldType("RFCUrl")))
                {
                    throw MessageCatalog.CreateException("Get Row Count", "ERROR: {0}. Message: {1}", new object[2] { ErrorCode, this.ErrorMessage });
                }
                else
                {
                    throw new ConnectorException(msg);
                }

            }
            finally
            {
                // Exports are read after Close, so their values must stay available once the
                // connection is closed.
                Function.Close();
            }
            bool bFound = false;
            for (int i = 0; i < Function.GetExportCount(); i++)
            {

                string s = Function.GetExportName(i).ToUpper();
                // TABLE_ROWS is matched case-insensitively; if it is missing, the count cannot be
                // reported and an exception is thrown.
                if (s.Equals("TABLE_ROWS"))
                {
                    centObj.SetFieldValue("Count", CommonHelpers.GetUtf8String(Function.GetExportBytes(i)));
                    centObj.ClearParameters();
                    bFound = true;
                    break;
                }
            }
            if (!bFound)
            {
                throw MessageCatalog.CreateException("Get Row Count", "The row count could not be determined. Make sure the custom RFC_READ_TABLE has been added.", new object[0]);
            }
        }

        /// <summary>
        /// Splits a comma list into trimmed entries; null or empty input gives an empty array,
        /// never null.
        /// </summary>
        protected internal String[] SplitList(ITableConnection centerObj, String sName)
        {
            String sConfig = centerObj.GetFieldType(sName);
            if (sConfig == null)
            {
                return new String[0];
            }
            else if ("".Equals(sConfig))
            {
                return new String[0];
            }
            else
            {
                String[] splitARR = CommonHelpers.SplitAndTrim(sConfig, ",");
                String[] strs = new String[splitARR.Length];
                for (int i = 0; i < splitARR.Length; i++)
                {
                    strs[i] = splitARR[i].Trim();
                }
                return strs;
            }
        }
    }
}
