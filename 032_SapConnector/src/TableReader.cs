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

	///<details>
	/// Executes the SAP function call.
	///</details>
	internal class TableReader : RfcFunctionOperationBase, IRfcFunction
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
                + "</rsb:info>";
            return sXML;
        }
        /// <summary>
        /// Reads table rows and writes them as output columns named from the FIELDS table.
        /// </summary>
        public void Execute(ITableConnection centObj)
        {
            bool bNoData = false;
            try
            {
                if (!CommonHelpers.IsNullOrEmpty(centObj.GetFieldType("ConnectionGuid")) && TableReader.Connections.ContainsKey(centObj.GetFieldType("ConnectionGuid")))
                {
                    Function = (RfcFunctionData)TableReader.Connections.Get(centObj.GetFieldType("ConnectionGuid"));
                    if (!Function.IsConnected())
                        Function.Connect();
                    for (int i = 0; i < Function.GetTableCount(); i++)
                    {
                        Function.SelectTable(i);
                        if (Function.GetTableName().ToLower().Equals("data"))
                        {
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
                        fn = centObj.GetFieldType("ReadTableFunction"); ;
                    }
                    Function.SetFunction(fn);

                    HasError = false;
                    Function.LoadMetadata();
                    HasError = false;
                    String[] cols = SplitList(centObj, "Cols");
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
                                do
                                {
                                    String s = sql.ToUpper();
                                    int ind = s.IndexOf(" ");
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
                    // The table name is upper-cased here, while RowCountHandler sends it as
                    // entered.
                    Function.SetParameter("QUERY_TABLE", centObj.GetFieldType("Table").ToUpper()); //table
                    bNoData = CommonHelpers.ParseBoolOrDefault((centObj.GetFieldType("NoData")), false);
                    if (bNoData)
                    {
                        Function.SetParameter("NO_DATA", centObj.GetFieldType("NoData"));
                    }
                    if (!CommonHelpers.IsNullOrEmpty(centObj.GetFieldType("ConnectionGuid")))
                    {
                        TableReader.Connections.Put(centObj.GetFieldType("ConnectionGuid"), Function);
                    }
                }
                if (!CommonHelpers.IsNullOrEmpty(centObj.GetFieldType("RowCount")))
                {
                    Function.SetParameter("ROWCOUNT", centObj.GetFieldType("RowCount"));
                }
                if (!CommonHelpers.IsNullOrEmpty(centObj.GetFieldType("RowIndex")))
                {
                    Function.SetParameter("ROWSKIPS", centObj.GetFieldType("RowIndex"));
                }
                HasError = false;
                // IncludeColumnStr makes each DATA row available as one string through
                // ColumnStr[0]; it is turned off again in finally.
                Function.Config("IncludeColumnStr=True");
                Function.Execute();
                HasError = false;
            }
            catch (Exception CsException)
            {
                String msg = CsException.Message;
                if (msg.IndexOf("DATA_BUFFER_EXCEEDED") != -1)
                {
                    msg += " You may only select limited columns at a time to avoid exceeding the SAP row buffer. Please select fewer columns and try again.";
                }
                if (HasError && !CommonHelpers.IsNullOrEmpty(centObj.GetFieldType("RFCUrl")))
                {
                    throw MessageCatalog.CreateException("GetTable", "ERROR: {0}. Message: {1}", new object[2] { ErrorCode, this.ErrorMessage });
                }
                else
                {
                    throw new ConnectorException(msg);
                }

            }
            finally
            {
                Function.Config("IncludeColumnStr=False");
                Function.Close();
            }

            // After the call, FIELDS gives, for each column, its name, its LENGTH (width) and its
            // OFFSET within the row string.
            ColumnIndex colStrVector = new ColumnIndex();
            int[] offsets = new int[0];
            int[] widths = new int[0];
            String sB = "";
            for (int i = 0; i < Function.GetTableCount(); i++)
            {
                Function.SelectTable(i);
                if (Function.GetTableName().ToLower().Equals("fields"))
                {
                    // offsets and widths are indexed by FIELDS row, matching the order of the
                    // names added to colStrVector.
                    offsets = new int[Function.GetRowCount()];
                    widths = new int[Function.GetRowCount()];
                    for (int j = 0; j < Function.GetRowCount(); j++)
                    {
                        Function.SelectRow(j);
                        for (int k = 0; k < Function.GetFieldCount(); k++)
                        {
                            sB = Function.GetFieldName(k).ToLower();
                            if (sB.Equals("fieldname"))
                            {
                                if (!CommonHelpers.IsNullOrEmpty(CharacterSet))
                                {
                                    colStrVector.Add(CommonHelpers.GetStringWithEncoding(Function.GetFieldBytes(k), CharacterSet).Trim());
                                }
                                else
                                {
                                    colStrVector.Add(CommonHelpers.BytesToString(Function.GetFieldBytes(k)).Trim());
                                }
                            }
                            else if (sB.Equals("length"))
                            {
                                if (!CommonHelpers.IsNullOrEmpty(CharacterSet))
                                {
                                    // Int32.Parse throws on a non-numeric LENGTH or OFFSET, and
                                    // that exception is not caught here.
                                    widths[j] = Int32.Parse(CommonHelpers.GetStringWithEncoding(Function.GetFieldBytes(k), CharacterSet).Trim());
                                }
                                else
                                {
                                    widths[j] = Int32.Parse(CommonHelpers.BytesToString(Function.GetFieldBytes(k)).Trim());
                                }
                            }
                            else if (sB.Equals("offset"))
                            {
                                if (!CommonHelpers.IsNullOrEmpty(CharacterSet))
                                {
                                    offsets[j] = Int32.Parse(CommonHelpers.GetStringWithEncoding(Function.GetFieldBytes(k), CharacterSet).Trim());
                                }
                                else
                                {
                                    offsets[j] = Int32.Parse(CommonHelpers.BytesToString(Function.GetFieldBytes(k)).Trim());
                                }
                            }
                        }
                    }
                }
            }

            ColumnInfo2 disOutput = centObj.GetFieldList();
            NameIndex disOutputColNames = new NameIndex();
            for (int k = 0; k < colStrVector.Size(); k++)
            {
                disOutputColNames.Put(colStrVector.GetString(k), k);
            }
            // Column names are set now so output has a schema even with NoData or no rows; they
            // are set again after the first row.
            disOutput.SetAutoAdvance(true);
            disOutput.SetColumnNames(disOutputColNames);


            //Data rows (skip if done early - no data is true)
            if (!(bNoData))
            {
                for (int i = 0; i < Function.GetTableCount(); i++)
                {
                    Function.SelectTable(i);
                    if (Function.GetTableName().ToLower().Equals("data"))
                    {
                        for (int j = 0; j < Function.GetRowCount(); j++)
                        {
                            ColumnIndex colStrVector_1 = new ColumnIndex(colStrVector.Size());
                            Function.SelectRow(j);
                            // The whole row is read as one fixed-width string and split using the
                            // offsets.
                            String b = Function.Config("ColumnStr[0]");
                            for (int k = 0; k < colStrVector.Size(); k++)
                            {
                                int of = offsets[k];
                                int of_ = widths[k];
                                String sActual = "";

                                //Account for the full and partial results...
                                if (b.Length > (of + of_))
                                    sActual = StringSlicer.Slice(b, of, (of + of_));
                                else if (b.Length > of)
                                    sActual = StringSlicer.Slice(b, of, b.Length);
                                colStrVector_1.Add(sActual);
                                //Vector is static. So only add the first time.
                                if (j == 0)
                                {
                                    disOutputColNames.Put(colStrVector.GetString(k), k);
                                }
                            }
                            if (j == 0)
                            {
                                disOutput.SetColumnNames(disOutputColNames);
                            }
                            disOutput.AddRow(colStrVector_1);
                            centObj.ClearParameters();
                        }
                    }
                }
            }
        }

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
