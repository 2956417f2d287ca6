/*
 * Builds the column rows of a view. Ug runs retrieveSchema once for each entry o.gK returns for
 * the requested table name. retrieveSchema resets the shared column list and fills it in passes
 * that all feed vX, whose branch follows schemaParserVersion. The data source description yields
 * prompt columns and date flags, and the field pages yield one or more columns per field, with
 * later pages fetched in parallel by AYe and AYP. addWorkdayTableIDs then filters the fields
 * through an AYD lookup, and the survivors are sorted by AYj and written, followed by optional
 * date prompt columns.
 */
using System;
using System.Threading;


namespace alviNor
{
	class AYv : Wzz, LP, FY
	{
		//Kinds of response parsed by vX()
		private const int DATA_SOURCE_PARSER = 0;
		private const int FIELDS_PARSER = 1;
		private const int SPLIT_FIELDS_PARSER = 2;

		private bool isMultiThreaded;
		private bool distinguishSuperInstances;
		private int threadCount;
		private int timeoutSeconds;
		private string tableName = "";

		/// <summary>
		/// Starts at -1; in multi-instance mode it is read from the view's other:splitRangeMin, so
		/// a view with split index 2 fetches fields from offset 100.
		/// </summary>
		private int siloPrimaryForSplitRange = -1;

		/// <summary>
		/// Passed with each column name to WBC.I when rows are written; reset for every view.
		/// </summary>
		private xjF<string, string> concealedRepeatersEmbeddingXPath = new xjF<string, string>();
		/// <summary>
		/// Columns of the current view: vX, addFilter and AYP add to it, addWorkdayTableIDs
		/// replaces it with a filtered copy, and retrieveSchema sorts and emits it.
		/// </summary>
		private RCR<WFQ> resultColumnMetaData = new RCR<WFQ>();

		//Determined from the data source description
		private bool allowsEffectiveAsOfDate;
		private bool allowsEntryDate;

		private int totalRows; //Returned from the @total attribute

		/// <summary>
		/// Kept so vX can set dtw on the running reader when the description row carries an error.
		/// </summary>
		private AYt currentGetSchemaCallback;
		/// <summary>
		/// Selects the vX branch; it is set just before each request, so rows from the description
		/// and rows from field pages are told apart.
		/// </summary>
		private int schemaParserVersion;
		/// <summary>
		/// Bit flags from f(): 1 adds calculations to the lookup query, 2 skips multi-instance
		/// fields, and 4 keeps only fields the lookup flags true.
		/// </summary>
		private int requestOptions;
		string reportAlias;

		//----------End variable declarations------------

		public void Ug(WWY otherTablesMetaData)
		{
			XW(otherTablesMetaData);

			//Select the report to get MetaData for
			tableName = otherTablesMetaData.dd("tablename");
			xWP[] availableReports = null;
			try
			{
				availableReports = o.gK(null, "WQL", tableName);
			}
			catch (System.Exception e) 
			{
				throw WiL.V(e);
			}
			if (availableReports.Length == 0)
			{
				throw WiL.n("No data source found with the name: {0}.", new string[] { tableName });
			}
			foreach (xWP report in availableReports)
			{
				// retrieveSchema reads the view through E, so E must be set before each call.
				E = report;
				retrieveSchema(otherTablesMetaData);
			}
		}

		//Fetch the list of columns in the report
		void retrieveSchema(WWY otherTablesMetaData)
		{		
			// Settings are re-read for every view, and the lists below are reset, so one view's
			// columns never mix with the previous view's.
			tableName = E.Q();
            isMultiThreaded = WiR.o(o);
            distinguishSuperInstances = WiR.L(o);
            threadCount = sR.Rm(o.JJ("MaxThreads"), 10);
			timeoutSeconds = sR.Rm(o.JJ("Timeout"), 60);

            requestOptions = f();

			concealedRepeatersEmbeddingXPath = new xjF<string, string>();
			resultColumnMetaData = new RCR<WFQ>();

			if (Hk.h(o))
			{
				threadCount = 1;
			}
			if (isMultiThreaded)
			{
				siloPrimaryForSplitRange = sR.Rm(E.KO("other:splitRangeMin"), -1);

				// In multi-instance mode the ID, optional index and last-updated rows are written
				// directly, ahead of the sorted list and outside it.
				addWorkdayIDColumn(otherTablesMetaData);
			} 
			else
			{
				// Otherwise only the integer index column is added, and only when super instances
				// are distinguished; it joins the list, so AYj sorts it into second place.
				if (distinguishSuperInstances)
				{
					WFQ workdayIDIndex = otherTablesMetaData.Xb();
					workdayIDIndex.tH("TableName", tableName);
					workdayIDIndex.tH("ColumnName", "workdayIDIndex");
					workdayIDIndex.tH("DataTypeName", "integer");
					workdayIDIndex.tH("IsKey", "true");
					workdayIDIndex.tH("BaseCatalogName", o.yz());
					workdayIDIndex.tH("BaseSchemaName", "WQL");
					workdayIDIndex.tH("other:FilterAlias", reportAlias);
					resultColumnMetaData.Add(workdayIDIndex);
				}
			}

			// Order matters: the description pass adds prompts and the fields pass adds field
			// columns, and addWorkdayTableIDs must run last because it filters the list that the
			// first two built.
			addColumnsFromAllFields(otherTablesMetaData, E);
			addColumnsFromWorkdayReport(otherTablesMetaData, E);
			addWorkdayTableIDs(otherTablesMetaData);

			//Sort column indexes
			WFQ[] sortedResultColumnMetaData = resultColumnMetaData.m();
			sR.kR(sortedResultColumnMetaData, new AYj(distinguishSuperInstances));
            foreach (WFQ column in sortedResultColumnMetaData)
            {
                // The column name is mapped through WBC.I, while every other value is copied from
                // the collected column.
                string rawColumnName = WBC.I(concealedRepeatersEmbeddingXPath, column.Wy("ColumnName"));
                WFQ rowData = otherTablesMetaData.Xy();
                rowData.Wt(false);

                sR.KX(column, rowData, false); //Read everything from the schema query

                rowData.tH("ColumnName", rawColumnName);
                // Written after copying, so every column carries the alias chosen while reading
                // the description, including columns built before that alias was known.
                rowData.tH("other:FilterAlias", reportAlias);
                otherTablesMetaData.XU();
            }

            // These date prompt columns are added after the sorted list, so for each view they
            // come last.
            if (allowsEffectiveAsOfDate)
            {
                addColumn(otherTablesMetaData, "effectiveAsOfDate");
                addColumn(otherTablesMetaData, "effectiveAsOfMoment");
            }
            if (allowsEntryDate)
            {
                addColumn(otherTablesMetaData, "entryDate");
                addColumn(otherTablesMetaData, "entryMoment");
            }
		}

		//Reads the filters and prompts of the data source
		void addColumnsFromAllFields(WWY otherTablesMetaData, xWP report)
        {
			RCR<string> pathFilter = new RCR<string>();
			pathFilter.Add("/");

			WMN selectorNamespace = new WMN();
			// Each selector maps a path in the description response to a row column; addFilter
			// later reads these columns by prefix plus Types or Aliases.
			selectorNamespace.k("/dataSourceFilters/alias", "filterAlias");
			selectorNamespace.k("/requiredParameters/type", "requiredParameterTypes");		
			selectorNamespace.k("/requiredParameters/alias", "requiredParameterAliases");
			selectorNamespace.k("/optionalParameters/type", "optionalParameterTypes");
			selectorNamespace.k("/optionalParameters/alias", "optionalParameterAliases");
			string schemaQueryUri = n() + "/dataSources/" + report.KO("other:ID");
			schemaParserVersion = DATA_SOURCE_PARSER;
            dmz.tH("URL", schemaQueryUri);
			currentGetSchemaCallback = new AYt(otherTablesMetaData, dmz, this);
			currentGetSchemaCallback.k(pathFilter, selectorNamespace, 2);

			try
			{
				currentGetSchemaCallback.m();
			} catch (System.Exception e) 
			{
				throw WiL.V(e);
			}
		}
		
		//Reads the fields of the data source, page by page
		void addColumnsFromWorkdayReport(WWY otherTablesMetaData, xWP report)
		{
            RCR<string> pathFilter = new RCR<string>();
            pathFilter.Add("/data");

            WMN selectorNamespace = new WMN();
            selectorNamespace.k("/total", "@total");

			string schemaQueryUri = n() + "/dataSources/"+ report.KO("other:ID") + "/fields?limit=" + 50;
			// A split view reads only its own page: the offset from other:splitRangeMin is
			// applied, and no further pages are fetched below.
			if (isMultiThreaded)
			{
				schemaQueryUri = Wzz.w(schemaQueryUri, siloPrimaryForSplitRange);
			}
			schemaParserVersion = isMultiThreaded ? SPLIT_FIELDS_PARSER : FIELDS_PARSER;
            dmz.tH("URL", schemaQueryUri);
			currentGetSchemaCallback = new AYt(otherTablesMetaData, dmz, this);
			currentGetSchemaCallback.k(pathFilter, selectorNamespace, 2);

			try
			{
				currentGetSchemaCallback.m();
			}
			catch (System.Exception e) 
			{
				throw WiL.V(e);
			}

			// A non-split view with more than 50 fields fetches the remaining pages in parallel:
			// for 130 fields the offsets are 50 and 100, and AYP appends to resultColumnMetaData.
			if (!isMultiThreaded && totalRows > 50)
			{
				//Make second pass to retrieve remaining columns
				AYe<int> multiThreader = new AYe<int>(threadCount, timeoutSeconds, 50);
				// AYP receives the same list and the same options, so its rows pass the same
				// multi-instance test as those in vX.
				AYP firstGetAllNamesAndtypes = new AYP(o.yz(), tableName, schemaQueryUri, resultColumnMetaData, requestOptions, distinguishSuperInstances);
	
				RCR<int> offset = new RCR<int>();
				int total = (totalRows + 50 - 1) / 50; //Ceiling division
				for (int i = 1; i < total; i++)
				{
					offset.Add(i * 50);
				}
				multiThreader.f(otherTablesMetaData, dmz, firstGetAllNamesAndtypes, offset);
			}
		}


		void addWorkdayTableIDs(WWY otherTablesMetaData)
		{
			AYe<RequestBatch> multiThreader = new AYe<RequestBatch>(threadCount, timeoutSeconds, 50);
			AYD getSecondSchemaData = new AYD();
            RCR<RequestBatch> pageIterator = this.generateSecondRequestPaging(requestOptions);
            
            // All lookup batches are sent in parallel; AYD fills U with each field alias and
            // whether that field has neither prompts nor a calculation.
            multiThreader.f(otherTablesMetaData, dmz, getSecondSchemaData, pageIterator);
			
			/*
			 * Keep only the columns that belong to the returned table
			 */
			RCR<WFQ> previousResultColumnMetaData = resultColumnMetaData;
			resultColumnMetaData = new RCR<WFQ>();
			WFQ column;
			string alias;
			bool isMultiInstanceOfSuperInstance;
			bool isActualColumn;
			var columnsIt = previousResultColumnMetaData.T();
            try {
                while (columnsIt.MoveNext())
                {
                    column = columnsIt.get_Current();
                    alias = column.Wy("other:alias");
                    // Columns whose alias passes sR.TV, such as the prompt rows and the index
                    // column, which set no alias, are kept without a lookup.
                    isActualColumn = sR.TV(alias);
                    if (!isActualColumn)
                    {
                        isMultiInstanceOfSuperInstance = getSecondSchemaData.U.ContainsKey(alias);
                        // With bit 4 set, only fields found in the lookup and flagged true are
                        // kept. Otherwise only fields found and flagged false are dropped, and
                        // fields missing from the lookup stay.
                        if ((requestOptions & 4) != 0)
                        {
                            isActualColumn = isMultiInstanceOfSuperInstance && getSecondSchemaData.U.Y(alias);
                        }
                        else
                        {
                            isActualColumn = !isMultiInstanceOfSuperInstance || getSecondSchemaData.U.Y(alias);
                        }
                    }
                    if (isActualColumn)
                    {
                        resultColumnMetaData.Add(column);
                    }
                }
            }
            finally
            {
                if (columnsIt != null) {((IDisposable)columnsIt).Dispose();}
            }
        }


		RCR<RequestBatch> generateSecondRequestPaging(int options) 
		{
			int iterations = 0;
			Wee getIDsStringBuilder = new Wee();
			RCR<RequestBatch> pageIterator = new RCR<RequestBatch>();
            WFQ column;
            string columnName;

			var columnIt = resultColumnMetaData.T();
            try {
                while(columnIt.MoveNext())
                {
                    column = columnIt.get_Current();

				    // The batch is flushed when 50 IDs are held and another column arrives, so the
				    // check runs before adding; 120 usable IDs give batches of 50 and 50, with the
				    // last 20 sent after the loop.
				    if (iterations == 50)
				    {
                        // Bit 1 adds calculatedFieldFunction to the query, which AYD reads when it
                        // flags each alias.
                        string allFields = (options & 1) != 0 ?
                            "SELECT WQLAlias, built_InPrompts, calculatedFieldFunction FROM allFields WHERE field in ({0})" :
                            "SELECT WQLAlias, built_InPrompts FROM allFields WHERE field in ({0})";
					    string query = sR.kx(allFields, getIDsStringBuilder.ToString());
					    pageIterator.Add(new RequestBatch(n() + "/data?limit=" + 50, query));
					    getIDsStringBuilder.L(0); //Delete string
					    iterations = 0;
				    }
				    columnName = column.Wy("other:ID");
				    // Columns whose other:ID passes sR.TV, such as prompts, are left out of the
				    // lookup and do not count toward the 50.
				    if (sR.TV(columnName)) {continue;} //Skip columns with empty / unpopulated ID
				
				    if (getIDsStringBuilder.Y() > 0) {getIDsStringBuilder.WF(",");}
				    getIDsStringBuilder.WF(columnName);

				    iterations++;
                }
            }
            finally
            {
                if (columnIt != null) {((IDisposable)columnIt).Dispose();}
            }

			// Sends the last, partial batch; with no IDs at all the list stays empty and AYe
			// submits no requests.
			if (getIDsStringBuilder.Y() > 0)
			{
                string allFields = (options & 1) != 0 ?
                    "SELECT WQLAlias, built_InPrompts, calculatedFieldFunction FROM allFields WHERE field in ({0})" :
                    "SELECT WQLAlias, built_InPrompts FROM allFields WHERE field in ({0})";
                string query = sR.kx(allFields, getIDsStringBuilder.ToString());
                pageIterator.Add(new RequestBatch(n() + "/data?limit=" + 50, query));
			}

			return pageIterator;
		}


		private void addFilter(WWY otherTablesMetaData, WFQ newSchemaQueryRequestData, string connectionStringSettingBaseValue, bool isRequired, bool isIndexed)
		{
			int max = 0;
			string parameterName;
			string parameterType;
			WFQ parameterColumn;
			string parameterDataTypeName;
			
			// Indexed keys have the form prefix, number, period, name. The highest number found
			// sets the count, so keys for 0 and 2 give max 3 and index 1 is read too.
			if (isIndexed)
			{
				String[] allHeaderNames = newSchemaQueryRequestData.Xc();
				foreach (string headerName in allHeaderNames)
				{
					if (!headerName.StartsWith(connectionStringSettingBaseValue)) {continue;}

					string rest = WeA.k(headerName, connectionStringSettingBaseValue.Length);
					int period = rest.IndexOf('.');
					int foundIndex = sR.Rm(WeA.Y(rest, 0, period), 0);
					max = Math.Max(max, foundIndex + 1);
				}
			} else {
				// Unindexed parameters are counted by the number of values in the Types column.
				max = newSchemaQueryRequestData.WJ(connectionStringSettingBaseValue + "Types");
			}

			for (int which = 0; which < max; which++)
			{
				if (isIndexed)
				{
					parameterName = newSchemaQueryRequestData.Wy(connectionStringSettingBaseValue + which + ".alias");
					parameterType = newSchemaQueryRequestData.Wy(connectionStringSettingBaseValue + which + ".type");
				} else {
					parameterName = newSchemaQueryRequestData.tF(connectionStringSettingBaseValue + "Aliases", which);
					parameterType = newSchemaQueryRequestData.tF(connectionStringSettingBaseValue + "Types", which);
				}
				if (sR.Rj(parameterName, "from")) {continue;}

				parameterColumn = otherTablesMetaData.Xb();
				parameterColumn.tH("TableName", tableName);
				// Prompt columns get a _Prompt suffix, so a parameter aliased worker becomes
				// worker_Prompt.
				parameterColumn.tH("ColumnName", parameterName + "_Prompt");
				parameterDataTypeName = ARR.G(parameterType);
				// A type for which ARR.G returns null becomes string, and timestamp becomes date.
				if (parameterDataTypeName == null)
				{
					parameterDataTypeName = "string";
				}
				else if (sR.Rj(parameterDataTypeName, "timestamp"))
				{
					parameterDataTypeName = "date";
				}
				parameterColumn.tH("DataTypeName", parameterDataTypeName);
				parameterColumn.tH("TableName", tableName);
				parameterColumn.tH("BaseCatalogName", o.yz());
				parameterColumn.tH("BaseSchemaName", "WQL");
				parameterColumn.tH("DataTypeName", parameterDataTypeName);
				parameterColumn.tH("other:FilterAlias", reportAlias);
				parameterColumn.tH("other:PromptName", parameterName);
				parameterColumn.tH("other:PromptOptional", isRequired ? "false" : "true");
				parameterColumn.tH("other:wqltype", parameterType);
				// The raw type stays in other:wqltype; only PromptType uses the multipleid and
				// singleid names.
				if (sR.Rj(parameterType, "multi-instance"))
				{
					parameterType = "multipleid";
				}
				else if (sR.Rj(parameterType, "single instance"))
				{
					parameterType = "singleid";
				}
				parameterColumn.tH("other:PromptType", parameterType);
				resultColumnMetaData.Add(parameterColumn);
			}
		}

		//Builds the column rows for one field of the report
		public static WFQ[] f(WWY batch, WFQ field, string catalogName, string tableName, bool distinguishSuperInstances)
		{
			// A type for which ARR.G returns null is still emitted, as a string column marked
			// other:isfake.
			string workdayType = sR.RL(field.Wy("type"), "Text");
			string dataTypeName = ARR.G(workdayType); //Convert to basic types

			bool isBad = false;
			if (dataTypeName == null)
			{
				isBad = true;
				dataTypeName = "string";
			}

			string fieldAlias = field.Wy("alias");
			string fieldName = field.Wy("descriptor");

			WFQ subcolumn;
			String subcolumnName = null;

			String[] WQLSubTypes;
			// Instance fields split into id and descriptor columns and currency into value and
			// currency. Multi-instance fields also split into id and descriptor when super
			// instances are distinguished, with other:subrepeat set to the field path. Every other
			// field gives one column named by its alias.
			if (sR.Rj(workdayType, "Self referencing instance") || sR.Rj(workdayType, "Single instance"))
			{
				String[] tmp2 = {"id","descriptor"};
				WQLSubTypes = tmp2;
			}
			else if (sR.Rj(workdayType, "currency"))
			{
				String[] tmp3 = {"value","currency"};
				WQLSubTypes = tmp3;
			}
			else if (distinguishSuperInstances && sR.Rj(workdayType, "Multi-instance"))
			{
				String[] tmp4 = {"id","descriptor"};
				WQLSubTypes = tmp4;
				subcolumnName = "/data/" + fieldAlias;
			}
			else {
				WQLSubTypes = SHALLOW_COLUMNS;
			}
			WFQ[] output = new WFQ[WQLSubTypes.Length];
			for (int t=0; t<WQLSubTypes.Length; t++) {
				subcolumn = batch.Xb();

				string columnName;
				string description;
				string xpath;
				if (sR.TV(WQLSubTypes[t])) {
					columnName = fieldAlias;
					description = fieldName;
                    xpath = "/data/" + fieldAlias;					
				} else {
					// For a currency field aliased amount, this gives amount.value at
					// /data/amount/value and amount.currency at /data/amount/currency.
					columnName = fieldAlias + "." + WQLSubTypes[t];
					description = fieldName + " " + WQLSubTypes[t];
                    xpath = "/data/" + fieldAlias + "/" + WQLSubTypes[t];
				}

				subcolumn.tH("TableName", tableName);
				subcolumn.tH("ColumnName", columnName);
				subcolumn.tH("IsKey", sR.Rj(fieldAlias, "workdayID") ? "true" : "false");
				subcolumn.tH("Description", description);
				// Currency amounts are typed decimal, whatever ARR.G returned for the currency
				// type.
				if (sR.Rj(workdayType, "currency") && sR.Rj(WQLSubTypes[t], "value"))
				{
					//Cast currency values to decimal
					subcolumn.tH("DataTypeName", "decimal"); 
				}
				else
				{
					subcolumn.tH("DataTypeName", dataTypeName);
				}
				subcolumn.tH("BaseCatalogName", catalogName);
				subcolumn.tH("BaseSchemaName", "WQL");
				subcolumn.tH("TableName", tableName);
				subcolumn.tH("other:wqltype", workdayType);
				subcolumn.tH("other:ID", field.Wy("ID"));
				subcolumn.tH("other:alias", fieldAlias);
				subcolumn.tH("other:xpath", xpath);
				if (!sR.TV(subcolumnName))
				{
					subcolumn.tH("other:subrepeat", subcolumnName);
				}
				if (isBad) {
					subcolumn.tH("other:isfake", "true");
				}
				output[t] = subcolumn;
			}
			return output;
		}

        public void vX(WWY batch)
        {
            WFQ row = batch.Xy();
			string rowsetName;
			int index;
			int i;

			switch (schemaParserVersion)
			{
				case DATA_SOURCE_PARSER:
					// A description carrying an error clears both date flags and sets dtw on the
					// running reader, and no prompt columns are added.
					if (!sR.TV(row.Wy("@errors.error")) || !sR.TV(row.Wy("@error")))
					{
                        allowsEffectiveAsOfDate = false;
                        allowsEntryDate = false;
                        currentGetSchemaCallback.dtw = true;
					}
					else
					{
                        // The filter used is the one whose alias matches, under sR.Rj, the name
                        // WiR.w gives for this view's alias. When none matches and the description
                        // marks a filter as required, the first filter is used.
                        rowsetName = WiR.w(o, E.KO("other:alias"));						
						index = -1;
						if (!sR.TV(rowsetName))
						{
							for (i = 0; i < row.WJ("filterAlias"); i++)
							{
								if (sR.Rj(row.tF("filterAlias", i), rowsetName))
								{
									index = i;
									break;
								}
							}
						}

						if (index == -1 && sR.RY(row.Wy("filterIsRequired"), false))
						{
							index = 0;
						}
						if (index != -1)
						{
							// A chosen filter supplies the alias for all columns and its own
							// indexed parameter keys; without one, the top-level parameter lists
							// are read.
							reportAlias = row.tF("filterAlias", index);

                            addFilter(batch, row, "dataSourceFilters." + index + ".requiredParameters.", true, true);
							addFilter(batch, row, "dataSourceFilters." + index + ".optionalParameters.", false, true);
						}
						else
						{
							addFilter(batch, row, "requiredParameter", true, false);
							addFilter(batch, row, "optionalParameter", false, false);
						}

						// These flags decide in retrieveSchema whether the effective and entry
						// date prompt columns are appended.
						allowsEffectiveAsOfDate = sR.RY(row.Wy("supportsEffectiveDate"), false);
						allowsEntryDate = sR.RY(row.Wy("supportsEntryDate"), false);
					}
					break;
				case FIELDS_PARSER:
				case SPLIT_FIELDS_PARSER:

					ARx.o(row);						
					// Only a row carrying @total updates totalRows, which
					// addColumnsFromWorkdayReport reads after the first page.
					if (!sR.TV(row.Wy("@total"))) {
						totalRows = sR.VH((row.Wy("@total")));
					}

                    string primaryOrSecondaryAlias = row.Wy("alias");
					// A split view already has the ID and last-updated rows from
					// addWorkdayIDColumn, so skipping those fields here keeps each from appearing
					// twice.
					if (schemaParserVersion == SPLIT_FIELDS_PARSER ) {
						if (sR.Rj(primaryOrSecondaryAlias, "workdayID") || sR.Rj(primaryOrSecondaryAlias, "lastFunctionallyUpdated"))
						{
							break;
						} 
					}
					if ((requestOptions & 2) != 0 && 
							sR.Rj(row.Wy("type"), "Multi-instance") //does this column have multiple?
					)
					{
						break;
					}
					WFQ[] output = f(batch, row, o.yz(), tableName, distinguishSuperInstances);
					foreach (WFQ column in output)
					{
						resultColumnMetaData.Add(column);
					}
					break;
			}
		}		


		public string Uy()
		{
			string secondRequestXPath = "";
			return secondRequestXPath;
		}

        //Dynamically create the identifier columns of the table
        private void addWorkdayIDColumn(WWY otherTablesMetaData)
        {
            WFQ valueColumn = otherTablesMetaData.Xy();
            valueColumn.tH("TableName", tableName);
            // Each name goes through WBC.I, as in retrieveSchema; these rows are written at once,
            // before the sorted list.
            valueColumn.tH("ColumnName", WBC.I(concealedRepeatersEmbeddingXPath, "workdayID"));
            valueColumn.tH("DataTypeName", "string");
            valueColumn.tH("IsKey", "true");
            valueColumn.tH("BaseCatalogName", o.yz());
            valueColumn.tH("BaseSchemaName", "WQL");
            valueColumn.tH("other:wqltype", "Text");
            valueColumn.tH("other:alias", "workdayID");
            valueColumn.tH("other:FilterAlias", reportAlias);
            otherTablesMetaData.XU();

            if (distinguishSuperInstances)
            {
                //Dynamically create a single WQL column of int type
                valueColumn = otherTablesMetaData.Xy();
                valueColumn.tH("TableName", tableName);
                valueColumn.tH("ColumnName", WBC.I(concealedRepeatersEmbeddingXPath, "workdayIDIndex"));
                valueColumn.tH("DataTypeName", "integer");
                valueColumn.tH("IsKey", "true");
                valueColumn.tH("BaseCatalogName", o.yz());
                valueColumn.tH("BaseSchemaName", "WQL");
                valueColumn.tH("other:FilterAlias", reportAlias);
                otherTablesMetaData.XU();
            }

            valueColumn = otherTablesMetaData.Xy();
            valueColumn.tH("TableName", tableName);
            valueColumn.tH("ColumnName", WBC.I(concealedRepeatersEmbeddingXPath, "lastFunctionallyUpdated"));
            valueColumn.tH("DataTypeName", "datetime");
            valueColumn.tH("BaseCatalogName", o.yz());
            valueColumn.tH("BaseSchemaName", "WQL");
            valueColumn.tH("other:wqltype", "Date");
            valueColumn.tH("other:alias", "lastFunctionallyUpdated");
            valueColumn.tH("other:FilterAlias", reportAlias);
            otherTablesMetaData.XU();
        }
		
		private void addColumn(WWY otherTablesMetaData, string columnName)
		{
            //Dynamically create a single WQL column
            WFQ valueColumn = otherTablesMetaData.Xy();
            // effectiveAsOfDate and entryDate become date prompts, and the two Moment names become
            // timestamp prompts, all optional.
            string columnType = columnName.Contains("Date") ? "date" : "timestamp";
            valueColumn.tH("TableName", tableName);
            valueColumn.tH("ColumnName", WBC.I(concealedRepeatersEmbeddingXPath, columnName));
            valueColumn.tH("DataTypeName", columnType);
            valueColumn.tH("BaseCatalogName", o.yz());
            valueColumn.tH("BaseSchemaName", "WQL");
            valueColumn.tH("other:FilterAlias", reportAlias);
            valueColumn.tH("other:PromptName", columnName);
            valueColumn.tH("other:PromptType", columnType);
            valueColumn.tH("other:PromptOptional", "true");
            otherTablesMetaData.XU();
        }

		static string[] SHALLOW_COLUMNS = { "" };
	}
}
