/*
 * Prepares requests against a worksheet for Get, Post, Merge and Delete, and reshapes their
 * results. MapInputs picks the spreadsheet, the sheet name and an optional range, then chooses a
 * query type and request object for the command. It has separate paths for header mode, where rows
 * are addressed through a header row, and range mode, where cells are addressed by row number and
 * column letter. MapOutputs turns service row links or row numbers into "id", drops the ggl:/gsx:
 * prefix from column keys and strips currency symbols from currency columns. Column data is
 * fetched through TableQueryRequest once per instance and cached in CurrencyColumns and RowValues.
 */
using System;

namespace App.Connector.Data
{
    class SheetQueryMapper : SheetMapperBase
    {
        /// <summary>
        /// Maps the upper-cased column name to the new value for the current update;
        /// PrepareUpdateValues builds it once.
        /// </summary>
        internal RowValueMap RowValues;
        /// <summary>
        /// Holds the lowercased names of columns whose calculated type is currency, loaded on the
        /// first MapOutputs call.
        /// </summary>
        internal UniqueSet<string> CurrencyColumns;
        /// <summary>
        /// Holds the parameters seen by MapInputs, so that MapOutputs can later read Table,
        /// connectionobject and TypeDetectionScheme; MapInputs must therefore run before
        /// MapOutputs.
        /// </summary>
        internal RequestParameters Parameters;
        /// <summary>
        /// Set from the "header" setting in MapInputs; it selects the header-mode or range-mode
        /// path in both mapping methods.
        /// </summary>
        internal bool HasHeader = true;
        
        protected internal override void MapInputs(RequestParameters connectionConfig)
        {
            Parameters = connectionConfig;
            HasHeader = StringSplitter.GetBooleanValue(connectionConfig.GetValue("header"), true);

            // With no spreadsheet given, a table query for the current query's Table supplies the
            // feed link, which is stored as both Spreadsheet and feedlink; an empty link is an
            // error.
            if (StringSplitter.IsEmpty(connectionConfig.GetValue("Spreadsheet")))
            {
                ConnectionServices sweObj = (ConnectionServices)parent.GetService("language.service");
                RequestParameters cInfoWalkerDoc = parent.GetData();
                RequestParameters connWalker = sweObj.GetCrdWalkerObj("_query");
                cInfoWalkerDoc.SetValue("query:table", StringSplitter.GetStringValue(connWalker.GetValue("Table"), ""));
                cInfoWalkerDoc.SetValue("connectionobject", StringSplitter.GetStringValue(connectionConfig.GetValue("connectionobject"), ""));

                RequestParameters[] items;
                items = ((IRequestExecutor)parent).InvokeInternalCommand(new TableQueryRequest(), cInfoWalkerDoc);
                RequestParameters tempDoc = items[0];
                if (StringSplitter.IsEmpty(tempDoc.GetValue("other:feedlink")))
				{
					throw ErrorFactory.GetException("Google Exception", "The feedlink for the spreadsheet was null or empty. Specify the spreadsheet you wish to access in the Spreadsheet connection property.");
				}

                String url = tempDoc.GetValue("other:feedlink");

                connectionConfig.SetValue("Spreadsheet", url);
                connectionConfig.SetValue("feedlink", url);
            }

            if (!StringSplitter.IsEmpty(connectionConfig.GetValue("Table")))
            {
                // "Sheet#range" selects a range, which only works in range mode, so a range with
                // Header true is rejected.
                String[] tableNameComponents = StringSplitter.Split(connectionConfig.GetValue("Table"), "#");
                connectionConfig.SetValue("sheetname", tableNameComponents[0]);
                if (tableNameComponents.Length >= 2)
                {
                    if (HasHeader)
                    {
                        throw ErrorFactory.GetException("Google Exceptions", "Ranges cannot use headers. When specifying a range, set the Header property to false.");
                    }
                    connectionConfig.SetValue("range", tableNameComponents[1]);
                }
            }

            if (cmd.Equals("Get"))
			{
				if (HasHeader)
                {
                    // In header mode a given id addresses one row through rowid and is then
                    // cleared from id. Without an id, the listed pseudo columns are gathered into
                    // GSheetCriteria, MaxResults, Start and OrderBy.
                    if(!StringSplitter.IsEmpty(connectionConfig.GetValue("id"))) {
                        connectionConfig.SetValue("rowid", connectionConfig.GetValue("id"));
                        connectionConfig.SetValue("id", "");
                    }
					else
                    {
                        CriteriaHelper.AddPseudoColumnInfo(parent, connectionConfig, "GSheetCriteria", "MaxResults", "Start", "OrderBy");
                    }
                    if (StringSplitter.GetBooleanValue(connectionConfig.GetValue("ShowFormula"), false))
					{
						throw ErrorFactory.GetException("Google Exception", "Invalid pseudo column: The ShowFormula pseudo column cannot be used when Header is set to True.");
					}
					if (!StringSplitter.IsEmpty(connectionConfig.GetValue("GSheetCriteria")))
					{
						connectionConfig.SetValue("query", connectionConfig.GetValue("GSheetCriteria"));
					}
					queryType = "googleSheetQuery";
					label = new ListRowsRequest();
				}

                else
                {
                    if (!StringSplitter.IsEmpty(connectionConfig.GetValue("range")))
                    {
                        // An id narrows the range to that one row while keeping its columns, so
                        // "A1:C10" with id 5 becomes "A5:C5". Without an id the range is still
                        // rewritten through CellRange, which turns R/C form into A1 form.
                        CellRange range = new CellRange(connectionConfig.GetValue("range"));
                        if (!StringSplitter.IsEmpty(connectionConfig.GetValue("id")))
                        {
                            String id = connectionConfig.GetValue("id");
                            range.SetStartRow(StringSplitter.GetIntValue(id));
                            range.SetEndRow(StringSplitter.GetIntValue(id));
                            connectionConfig.SetValue("range", range.ToRangeString());
                            connectionConfig.SetValue("id", "");

                        }

                        else
                        {
                            connectionConfig.SetValue("range", range.ToRangeString());
                        }

                    }
                    else
                    {
                        if (!StringSplitter.IsEmpty(connectionConfig.GetValue("id")))
                        {
                            // Without a range, an id fetches just that row by setting both minrow
                            // and maxrow to it.
                            String id = connectionConfig.GetValue("id");
                            connectionConfig.SetValue("minrow", id);
                            connectionConfig.SetValue("maxrow", id);
                            connectionConfig.SetValue("id", "");
                        }
                        else
                        {
                            CriteriaHelper.AddPseudoColumnInfo(parent, connectionConfig, "GSheetCriteria", "MaxResults", "Start");

                            if (!StringSplitter.IsEmpty(connectionConfig.GetValue("Start")))
                            {
                                connectionConfig.SetValue("minrow", connectionConfig.GetValue("Start"));
                            }

                            // maxrow is an absolute row number, so with a Start it is MaxResults +
                            // Start - 1: Start 11 and MaxResults 10 read rows 11 to 20. Without a
                            // Start, MaxResults is used as maxrow directly.
                            if (!StringSplitter.IsEmpty(connectionConfig.GetValue("MaxResults")))
                            {
                                if (!StringSplitter.IsEmpty(connectionConfig.GetValue("Start")))
                                {
                                    connectionConfig.SetValue("maxrow", StringSplitter.GetAsStringValue((StringSplitter.GetIntValue(connectionConfig.GetValue("MaxResults"), 100) + StringSplitter.GetIntValue(connectionConfig.GetValue("Start"), 0) - 1)));
                                }
                                else
                                {
                                    connectionConfig.SetValue("maxrow", connectionConfig.GetValue("MaxResults"));
                                }
                            }
                            // In range mode only id can filter, so any remaining criteria end the
                            // request with an error.
                            if (!StringSplitter.IsEmpty(connectionConfig.GetValue("gsheetcriteria")))
                            {
                                throw ErrorFactory.GetException("Google Exception", "The WHERE clause only supports Id when Header=False. Remove any additional columns.");
                            }
                        }
                    }
                    queryType = "googleSheetGetRange";
                    label = new GetRangeRequest();
                }
			}
			
			else if (cmd.Equals("Post"))
			{
				if (HasHeader)
				{
					// In header mode the new values go out as new:<column> entries and id is
					// cleared, so the row is appended rather than addressed.
					CopyNewRowValues(connectionConfig);
					if (!StringSplitter.IsEmpty(connectionConfig.GetValue("id")))
					{
						connectionConfig.SetValue("id", "");
					}

                    
					queryType = "googleSheetAddRow";
					label = new AddRowRequest();
				}
				
				else
				{
					// In range mode Post writes single cells, so the target row number must come
					// from id.
					if (StringSplitter.IsEmpty(connectionConfig.GetValue("id")))
					{
						throw ErrorFactory.GetException("Google Exception", "To add new table rows when Header=False, set Id to the row number you want. Note that if you specify an Id already in use, it will overwrite existing data.");
					}
			
                    SetCellCoordinates(connectionConfig);

					queryType = "googleSheetUpdateMultiCells";
					label = new UpdateCellsRequest();
				}
			}
			
			else if (cmd.Equals("Merge"))
			{
				//have id as pseudo column
				if (HasHeader)
				{
					// Merge in header mode identifies the row to update through rowlink.
					if (!StringSplitter.IsEmpty(connectionConfig.GetValue("id")))
					{
						connectionConfig.SetValue("rowlink", connectionConfig.GetValue("id"));
					}

					CopyNewRowValues(connectionConfig);
				
					
                    queryType = "googleSheetUpdateRow";
					label = new UpdateRowRequest();
				}
				
				else
				{
                    // Merge in range mode also writes single cells, and SetCellCoordinates takes
                    // the row from the where or update id.
                    SetCellCoordinates(connectionConfig);
					
					queryType = "googleSheetUpdateMultiCells";
					label = new UpdateCellsRequest();
				}
			}
			
			else if (cmd.Equals("Delete"))
			{
				//have id as pseudo column
				if (!StringSplitter.IsEmpty(connectionConfig.GetValue("id")))
				{
					// Delete addresses the row through rowlink, which is filled from id.
					connectionConfig.SetValue("rowlink", connectionConfig.GetValue("id"));
					connectionConfig.SetValue("id", "");
				}
				
				// Delete is supported only in header mode; range mode ends with an error.
				if (HasHeader)
				{
					queryType = "googleSheetDeleteRow";
					label = new DeleteRowRequest();
				}
				
				else
				{
					throw ErrorFactory.GetException("Google Exceptions", "To add new table rows when Header=False, set Id to the row number you want. Note that if you specify an Id already in use, it will overwrite existing data.");
				}
			}
			else
			{
				throw ErrorFactory.GetException("Google Exceptions", "Action not supported. You must execute SELECT, UPDATE, INSERT, or DELETE.");
			}
        }

        protected internal override void MapOutputs(RequestParameters errorList)
		{
			String[] cs;
			
			if (HasHeader)
			{
				// A header-mode row reports its row link, which becomes the id that Merge and
				// Delete read back as rowlink.
				String rowLinkVal = errorList.GetValue("rowlink", 0);
				
				if ( !StringSplitter.IsEmpty(rowLinkVal) )
				{
					errorList.SetValue("id", errorList.GetValue("rowlink", 0));
				}
			}
			else
			{
				if (StringHelper.AreEqualIgnoreCase(queryType, "googleSheetGetRange"))
				{
					// In range mode the row number is the second ':'-separated part of rss:title;
					// a title without a ':' fails on cs[1].
					if (!StringSplitter.IsEmpty(errorList.GetValue("rss:title")))
					{
						cs = StringSplitter.Split(errorList.GetValue("rss:title"), ":");
						errorList.SetValue("id", cs[1]);
					}
				}
				else if (StringHelper.AreEqualIgnoreCase(queryType, "googleSheetUpdateMultiCells"))
				{
					// After a cell update, the service's row value becomes the id.
					if (!StringSplitter.IsEmpty(errorList.GetValue("row")))
					{
						errorList.SetValue("id", errorList.GetValue("row"));
					}
				}
			}
			
			// Currency columns are looked up once per instance with a table query and reused for
			// every later record.
			if (CurrencyColumns == null)
			{
				CurrencyColumns = new UniqueSet<string>();
			
				RequestParameters cInfoWalkerDoc = parent.GetData();
				cInfoWalkerDoc.SetValue("query:table", Parameters.GetValue("Table"));
				cInfoWalkerDoc.SetValue("connectionobject", Parameters.GetValue("connectionobject"));

				RequestParameters[] items;
				items = ((IRequestExecutor)parent).InvokeInternalCommand(new TableQueryRequest(), cInfoWalkerDoc);
			
				foreach (RequestParameters cItem in items)
				{
					String name = cItem.GetValue("columnName");
					String currType = StringSplitter.GetStringValue(cItem.GetValue("other:CalculatedDataType"), "");
					if (StringHelper.AreEqualIgnoreCase(currType, "currency") )
					{
						CurrencyColumns.Add(name.ToLower());
					}
				}



            }
			
			// Header-mode values carry "gsx:" keys and range-mode values carry "ggl:" keys. Each
			// is copied to its unprefixed name, and the "id" column becomes "_id" so that it stays
			// apart from the row id set above.
			String paramPrefix = (HasHeader?"gsx:":"ggl:");
			String[] cols = errorList.GetCols(paramPrefix+"*");
			String typPref = Parameters.GetValue("TypeDetectionScheme");
			
			foreach (String key in cols)
			{
				String name = key.Substring(paramPrefix.Length, key.Length - ( paramPrefix.Length ));
				if (StringHelper.AreEqualIgnoreCase(key, paramPrefix+"id"))
				{
					name = "_id";
				}
				String moneyVal = null;
				
				//We run this portion of the code because we need to remove the dollar sign from a currency data type
				if (errorList.HasRecordIndex())
				{
					int idx = errorList.GetRecordIndex(key);
					moneyVal = errorList.GetValue(idx);
				}
				else
				{
					moneyVal = errorList.GetValue(key);
				}
				
				
				// Symbols are stripped only when row scanning detected the types, since
				// CurrencyColumns comes from the calculated types; "$1,234.50" becomes "1,234.50".
				if (StringHelper.AreEqualIgnoreCase(typPref, "RowScan") && CurrencyColumns.Contains(name) )
				{
					errorList.SetValue(name, this.StripCurrencySymbols(moneyVal));
				}
				else
				{
					errorList.SetValue(name, moneyVal);
				}
			}
		}
		
		/// <summary>
		/// Removes each character in the Unicode CurrencySymbol category and keeps all the rest,
		/// separators included; a null value throws.
		/// </summary>
		protected internal String StripCurrencySymbols(String val)
		{
			String returnVal = "";
			
			for (int i = 0; i < val.Length; i++)
			{
				char c = val[i];
				if (!(Char.GetUnicodeCategory(c) == System.Globalization.UnicodeCategory.CurrencySymbol))
				{
					returnVal = returnVal + c;
				}
			}
			return returnVal;
		}
		
		/// <summary>
		/// Keeps only the columns that have a value in the update statement and are not "id", so
		/// the map holds exactly the fields being written, with upper-cased keys. Because the map
		/// is cached, a second call on the same instance reuses the first statement's values.
		/// </summary>
		protected internal void PrepareUpdateValues(RequestParameters connectionConfig)
		{
			if (RowValues == null)
			{
				RowValues = new RowValueMap();
				
				RequestParameters cInfoWalkerDoc = parent.GetData();
				cInfoWalkerDoc.SetValue("query:table", connectionConfig.GetValue("Table"));
				cInfoWalkerDoc.SetValue("connectionobject", connectionConfig.GetValue("connectionobject"));

				RequestParameters[] items;
				items = ((IRequestExecutor)parent).InvokeInternalCommand(new TableQueryRequest(), cInfoWalkerDoc);

				ConnectionServices sweObj = (ConnectionServices)parent.GetService("language.service");
				RequestParameters connWalker = sweObj.GetCrdWalkerObj("_update");
			
				foreach (RequestParameters cItem in items)
				{
					String name = cItem.GetValue("columnName");
					if (connWalker.GetValue(name) != null && !StringHelper.AreEqualIgnoreCase(name, "id"))
					{
						RowValues.AddItem(name.ToUpper(), connWalker.GetValue(name));
					}
				}
			}
		}
		
		/// <summary>
		/// Each update value is written as new:&lt;NAME&gt;, and "_id", the renamed sheet column
		/// "id", is written back as new:id.
		/// </summary>
		protected internal void CopyNewRowValues(RequestParameters connectionConfig)
		{
			PrepareUpdateValues(connectionConfig);
			RowValueEnumerator iter = RowValues.GetEnumerator();
			while (iter.MoveNext())
			{
				
				String name = (String) iter.GetKey();
				
				if (StringHelper.AreEqualIgnoreCase(name, "_id"))
				{
					connectionConfig.SetValue("new:id", (String) RowValues.GetItem(name));
				}
				else
				{
					connectionConfig.SetValue("new:"+name, (String) RowValues.GetItem(name));
				}
				
			}
		}
		
		/// <summary>
		/// For each request key that matches an update column, the row comes from the where id, or
		/// else from the update id. The column letter becomes a one-based number ("C" gives 2 + 1 =
		/// 3), and the value is taken from RowValues.
		/// </summary>
		protected internal void SetCellCoordinates(RequestParameters connectionConfig)
		{
			String[] ranges = connectionConfig.GetCols();
			PrepareUpdateValues(connectionConfig);
			
			for (int i = 0; i < ranges.Length; i++)
			{
				ConnectionServices sweObj = (ConnectionServices)parent.GetService("language.service");
				RequestParameters connWalker = sweObj.GetCrdWalkerObj("_where");
				RequestParameters updWalker = sweObj.GetCrdWalkerObj("_update");
				if (RowValues.ContainsKey(ranges[i].ToUpper()))
				{
					String name = ranges[i].ToUpper();

					if ( ! StringSplitter.IsEmpty(connWalker.GetValue("id")) )
					{
						connectionConfig.SetValue("row#", connWalker.GetValue("id"));
					}
					else if ( ! StringSplitter.IsEmpty(updWalker.GetValue("id")) )
					{
						connectionConfig.SetValue("row#", updWalker.GetValue("id"));
					}

					int q = CellRange.ColumnNameToNumber(name) + 1;
					connectionConfig.SetValue("col#", StringSplitter.GetAsStringValue(q));
					connectionConfig.SetValue("value#", (String) RowValues.GetItem(name));
				}
			}
			connectionConfig.SetValue("id", "");
		}
    }
}
