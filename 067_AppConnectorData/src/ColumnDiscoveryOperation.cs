/*
 * Produces one metadata record per column of a sheet: first a read-only "Id" key column, then one
 * record for each data column. The request parameters are filled from configuration, a spreadsheet
 * is looked up when none is given, and TableName is split into a sheet name and an optional range.
 * With a header row, column names come from the column order of the first returned row. Without
 * one, they come from the cell keys of fetched range rows plus any columns named in the current
 * query. Both paths build ColumnDefinition objects; row-scan detection refines their types through
 * Resolve, and the records are then written out through Context.
 */
using System;
using System.Collections.Generic;

namespace App.Connector.Data
{
    class ColumnDiscoveryOperation : OperationBase
    {
        public RequestContext Context;

        /// <summary>
        /// Returns a fixed XML description of the operation's inputs and outputs; nothing in it
        /// depends on the request.
        /// </summary>
        public String GetOperationInfo()
        {
            XmlBuilder buf = new XmlBuilder();
            buf.Write("<rsb:info                     desc='Gets table names by listing sheets available for each spreadsheet, after first setting up the connection.'>");
            buf.Write("<input name='*'               desc='Inputs may vary for various operations.' />");
            buf.Write("<output name='id'             desc='Id of the returned entity.' />");
            buf.Write("<output name='*'              desc='Entities may be returned with many values.' />");
            buf.Write("</rsb:info>");
            String info = buf.ToString();
            return info;
        }

        /// <summary>
        /// The context is kept in Context because AddResponseColumn and EndRecord write the result
        /// rows through it; each EndRecord closes one column record.
        /// </summary>
        public void ExecuteColumnDiscovery(RequestContext OMObj)
        {
            this.Context = OMObj;
            RequestParameters evdeFen = Context.GetData();
            evdeFen.SetErrorList(Context.GetErrorList());
            ConfigurationReader.GetConfigurationInfo(Context, evdeFen);
            // limit and typePref together decide sampling. Several rows are fetched and types
            // resolved only when RowScanDepth is above zero and TypeDetectionScheme is "RowScan";
            // otherwise a single row is read, just for the names.
            int limit = StringSplitter.GetIntValue(evdeFen.GetValue("RowScanDepth"), 0);
            String typePref = evdeFen.GetValue("TypeDetectionScheme");
            String currency = evdeFen.GetValue("culture");

            // With no spreadsheet given, the first item of the spreadsheet list supplies the feed
            // link, both for this request and as the connection's _defaultSpreadsheet. An empty
            // feed link ends the operation with a not-found error.
            if (StringSplitter.IsEmpty(evdeFen.GetValue("spreadsheet")))
            {
                ConnectionServices sweObj = (ConnectionServices)OMObj.GetService("language.service");
                RequestParameters connWalker = sweObj.GetCrdWalkerObj("_connection");

                RequestParameters[] items;
                items = ((IRequestExecutor)Context).InvokeInternalCommand(new SpreadsheetListRequest(), evdeFen);
                RequestParameters tempDoc = items[0];

                if (StringSplitter.IsEmpty(tempDoc.GetValue("ggl:feedlink")))
                {
                    throw ErrorFactory.GetException("Google Exception", "The specified spreadsheet or worksheet cannot be found.");
                }

                evdeFen.SetValue("feedlink", tempDoc.GetValue("ggl:feedlink"));
                connWalker.SetValue("_defaultSpreadsheet", tempDoc.GetValue("ggl:feedlink"));
            }

            if (!StringSplitter.IsEmpty(evdeFen.GetValue("TableName")))
            {
                // A table name of the form "Sheet1#A1:C10" names a sheet and a range; without a
                // '#', only the sheet name is set.
                String[] tableNameComponents = StringSplitter.Split(evdeFen.GetValue("TableName"), "#");


                evdeFen.SetValue("sheetname", tableNameComponents[0]);

                if (tableNameComponents.Length >= 2)
                {
                    evdeFen.SetValue("range", tableNameComponents[1]);
                }
            }

            // This key record is emitted before any sheet data is read, so it comes first on both
            // paths.
            Context.AddResponseColumn("ColumnName", "Id");
            Context.AddResponseColumn("TableName", evdeFen.GetValue("TableName"));
            Context.AddResponseColumn("IsKey", "true");
            Context.AddResponseColumn("SystemDataType", "string");
            Context.AddResponseColumn("IsReadOnly", "true");
            Context.AddResponseColumn("Description", "The primary key of the table.");

            if (!StringSplitter.IsEmpty(evdeFen.GetValue("feedlink")))
            {
                Context.AddResponseColumn("other:feedlink", evdeFen.GetValue("feedlink"));
            }
            Context.EndRecord();

            // In header mode the first row holds the column names, so rows are listed rather than
            // fetched as cell ranges.
            if (StringSplitter.GetBooleanValue(evdeFen.GetValue("header"), true))
            {
                if (limit > 0 && StringHelper.AreEqualIgnoreCase(typePref, "RowScan") )
                {
                    // maxresults caps how many rows are listed: the sampling depth when row
                    // scanning, otherwise one row, which is enough for the column order.
                    evdeFen.SetValue("maxresults", StringSplitter.GetAsStringValue(limit));
                }
                else
                {
                    evdeFen.SetValue("maxresults", "1");
                }

                RequestParameters[] hdr = ((IRequestExecutor)Context).InvokeInternalCommand(new ListRowsRequest(), evdeFen);

                // An empty result means there is no header row to read names from.
                if (hdr.Length == 0)
                {
                    throw ErrorFactory.GetException("Google Exception", "No columns exist on this worksheet. Set Header to False to modify data by ranges.");
                }
                ColumnList columnOrder = new ColumnList();
                // Names come only from the first row's ggl:columnorder entries. A column called
                // "id" becomes "_id" so that it does not clash with the key column emitted above.
                for (int j = 0; j < hdr[0].GetRepeatingElementSize("ggl:columnorder"); j++)
                {
                    String colname = hdr[0].GetValue("ggl:columnorder", j);
                    colname = StringSplitter.ProcessValue(colname);
                    if (StringHelper.AreEqualIgnoreCase(colname, "id"))
                    {
                        colname = "_id";
                    }

                    ColumnDefinition item = new ColumnDefinition(colname);
                    columnOrder.Add(item);
                }

                // Each sampled row is offered to each column whose type is not yet "string", so a
                // column that resolves to string is not checked again. The value is read under the
                // "gsx:" key built from the lowercased name.
                if (limit > 0 && StringHelper.AreEqualIgnoreCase(typePref, "RowScan") )
                {
                    for (int j = 0; j < hdr.Length; j++)
                    {
                        for (int p = 0; p < columnOrder.Size(); p++)
                        {
                            ColumnDefinition currCol = (ColumnDefinition)columnOrder.At(p);
                            String name = currCol.GetValue();
                            if (!StringHelper.AreEqualIgnoreCase(name, "string"))
                            {
                                currCol.Resolve(hdr[j].GetValue("gsx:" + currCol.GetName().ToLower()), currency);
                            }
                        }
                    }
                }

                // Types are mapped for output: "unknown" is reported as string and "currency" as
                // decimal, while the raw detected value is kept in other:CalculatedDataType. For
                // example, a currency column shows SystemDataType decimal and CalculatedDataType
                // currency.
                for (int j = 0; j < columnOrder.Size(); j++)
                {
                    ColumnDefinition currCol = (ColumnDefinition)columnOrder.At(j);
                    String kindOfDataType = currCol.GetValue();
                    Context.AddResponseColumn("ColumnName", currCol.GetName());
                    Context.AddResponseColumn("TableName", evdeFen.GetValue("TableName"));
                    Context.AddResponseColumn("IsKey", "false");
                    if (StringHelper.AreEqualIgnoreCase(kindOfDataType, "unknown") )
                    {
                        Context.AddResponseColumn("SystemDataType", "string");
                    }

                    else if (StringHelper.AreEqualIgnoreCase(kindOfDataType, "currency"))
                    {
                        Context.AddResponseColumn("SystemDataType", "decimal");
                    }
                    else
                    {
                        Context.AddResponseColumn("SystemDataType", kindOfDataType);
                    }

                    Context.AddResponseColumn("other:CalculatedDataType", kindOfDataType);
                    Context.AddResponseColumn("IsReadOnly", "false");
                    Context.AddResponseColumn("Description", "This field is dynamic and maps to the spreadsheet column with the same name.");

                    if (!StringSplitter.IsEmpty(evdeFen.GetValue("feedlink")))
                    {
                        Context.AddResponseColumn("other:feedlink", evdeFen.GetValue("feedlink"));
                    }
                    Context.EndRecord();
                }
            }
            else
            {
                // Without a range, maxrow limits the range request to the sampling depth, or to
                // one row when not row scanning, by the same rule as the header path.
                if (StringSplitter.IsEmpty(evdeFen.GetValue("range")))
                {
                    if (limit > 0 && StringHelper.AreEqualIgnoreCase(typePref, "RowScan") )
                    {
                        evdeFen.SetValue("maxrow", StringSplitter.GetAsStringValue(limit));
                    }
                    else
                    {
                        evdeFen.SetValue("maxrow", "1");
                    }
                    
                }
                else
                {
                    // A given range is cut to the sampling depth, counting from its first row.
                    // "A1:C100" with a limit of 10 has 99 > 10, so the end row becomes 1 + 10 - 1
                    // = 10 and the range is rewritten as "A1:C10". Without row scanning the range
                    // is used as given.
                    if (limit > 0 && StringHelper.AreEqualIgnoreCase(typePref, "RowScan"))
                    {
                        CellRange range = new CellRange(evdeFen.GetValue("range"));
                        if(range.GetEndRow() - range.GetStartRow() > limit)
                        {
                            range.SetEndRow(range.GetStartRow() + limit - 1);
                            evdeFen.SetValue("range", range.ToRangeString());
                        }
                    }
                }
                RequestParameters[] columns = null;

                try
                {
                    columns = ((IRequestExecutor)Context).InvokeInternalCommand(new GetRangeRequest(), evdeFen);
                }
                catch (SheetsServiceException ex)
                {
                    // A "max-row." message is turned into an explanation that the sheet has fewer
                    // rows than the sampling depth; any other service error is thrown again.
                    if (StringSplitter.GetExceptionText(ex).Contains("max-row."))
                    {
                       
                        throw ErrorFactory.GetException("Google Exception", 
                            "Unable to detect column data types. There are fewer than {0} rows in the spreadsheet. Lower the number of rows specified in the DetectDataTypes connection property.", limit);
                    }
                    throw ex;
                }

                ColumnList columnOrder = new ColumnList();

                // Only the first seven rows, indexes 0 to 6, are scanned for cell keys.
                for (int j = 0; j <= 6 && j < columns.Length; j++)
                {
                    String[] namePartsOfTheCols = columns[j].GetCols("");
                    // Sorting with ColumnNameComparer puts the keys in spreadsheet column order,
                    // so "ggl:B" comes before "ggl:AA".
                    StringSplitter.Sort(namePartsOfTheCols, new ColumnNameComparer());
          
                    for (int i = 0; i < namePartsOfTheCols.Length; i++)
                    {
                        // Substring(4) drops a four-character prefix such as "ggl:" and leaves the
                        // uppercased column letters; a key shorter than four characters throws
                        // here.
                        String name = namePartsOfTheCols[i].ToUpper().Substring(4); 
                        
                        if (StringHelper.AreEqualIgnoreCase(name, "id"))
                        {
                            name = "_id";
                        }
                        ColumnDefinition currCol = new ColumnDefinition(name);
                        // Contains keeps a single definition per column name, even when the same
                        // name is seen in several rows.
                        if (!columnOrder.Contains(currCol))
                        {
                            columnOrder.Add(currCol);
                                
                        }
                    }
                }

                // Columns named in the current query's SelectColumns are also added, except "*",
                // and not at all when the query is against sys_tablecolumns. This lets a select
                // name a column that the scanned rows did not show.
                ConnectionServices sweObj = (ConnectionServices)Context.GetService("language.service");
                RequestParameters connWalker = sweObj.GetCrdWalkerObj("_query");
                String tblName = connWalker != null ? connWalker.GetValue("Table") : "";

                if (!StringSplitter.IsEmpty(tblName) && !StringHelper.AreEqualIgnoreCase(tblName, "sys_tablecolumns") && connWalker != null)
                {
                    String[] selCols = StringSplitter.Split(connWalker.GetValue("SelectColumns"), ",");
                    for (int i = 0; i < selCols.Length; i++)
                    {
                        if ( ! selCols[i].Equals("*") )
                        {
                            ColumnDefinition currCol = new ColumnDefinition(selCols[i]);
                            if ( ! columnOrder.Contains(currCol) )
                            {
                                columnOrder.Add(currCol);
                            }
                        }
                    }
                }

                // Uses the same sampling as the header path, but runs over every fetched row and
                // reads values under "ggl:" keys.
                if (limit > 0 && StringHelper.AreEqualIgnoreCase(typePref, "RowScan") )
                {
                    for (int j = 0; j < columns.Length; j++)
                    {
                        for (int p = 0; p < columnOrder.Size(); p++)
                        {
                            ColumnDefinition currCol = (ColumnDefinition)columnOrder.At(p);
                            String name = currCol.GetValue();
                            if (!StringHelper.AreEqualIgnoreCase(name, "string"))
                            {
                                currCol.Resolve(columns[j].GetValue("ggl:" + currCol.GetName().ToLower()), currency);
                            }
                        }
                    }
                }
                for (int j = 0; j < columnOrder.Size(); j++)
                {
                    ColumnDefinition currCol = (ColumnDefinition)columnOrder.At(j);
                    String kindOfDataType = currCol.GetValue();
                    Context.AddResponseColumn("ColumnName", currCol.GetName());
                    Context.AddResponseColumn("TableName", evdeFen.GetValue("TableName"));
                    Context.AddResponseColumn("IsKey", "false");
                    if (StringHelper.AreEqualIgnoreCase(kindOfDataType, "unknown") )
                    {
                        Context.AddResponseColumn("SystemDataType", "string");
                    }

                    else if (StringHelper.AreEqualIgnoreCase(kindOfDataType, "currency"))
                    {
                        Context.AddResponseColumn("SystemDataType", "decimal");
                    }
                    else
                    {
                        Context.AddResponseColumn("SystemDataType", kindOfDataType);
                    }

                    Context.AddResponseColumn("other:CalculatedDataType", kindOfDataType);
                    Context.AddResponseColumn("IsReadOnly", "false");
                    Context.AddResponseColumn("Description", "This field is dynamic and maps to the corresponding spreadsheet column.");

                    if (!StringSplitter.IsEmpty(evdeFen.GetValue("feedlink")))
                    {
                        Context.AddResponseColumn("other:feedlink", evdeFen.GetValue("feedlink"));
                    }
                    Context.EndRecord();
                }
            }
        } 
    }

    /// <summary>
    /// Orders by length first and then by CompareTo, which matches spreadsheet column order for
    /// keys that share a prefix. "ggl:Z" (5 characters) sorts before "ggl:AA" (6), and keys of
    /// equal length compare alphabetically. Both arguments must be strings, or the cast fails.
    /// </summary>
    sealed class ColumnNameComparer : System.Collections.IComparer
    {

        public int Compare(Object cRec, Object dRec)
        {
            String firstName = (String)cRec;
            String secondName = (String)dRec;
            int  returnValue;
            if (firstName.Length != secondName.Length)
            {
                if (firstName.Length > secondName.Length)
                {
                    returnValue = 1;
                }
                else
                {
                    returnValue = -1;
                }
            }
            else
            {
                returnValue = firstName.CompareTo(secondName);
            }

            return returnValue;
        }
    }
}
