using System;

namespace QueryRewriting
{
    /// <summary>
    /// Service for ServiceNow REST query.
    /// </summary>
    internal partial class ColumnImporter : CommandBase, IRestTask, IRecordProcessor, IRetryableImport
    {
        /// <summary>
        /// A column to fetch and its post-processing information
        /// </summary>
        internal sealed class ColumnInfo
        {
            /// <summary>
            /// The columns to fetch
            /// </summary>
            public ColumnInfo(string name, bool reference, GlideType type, string internalColumnName, bool domainKey, string valuePath)
            {
                fieldName = name;
                isReference = reference;
                glideType = type;                   /* enum Type { Default, GlideDuration, GlideTime, Currency }  */
                internalName = internalColumnName;  /* This column name will be used for displayValue="true"      */
                isDomainKey = domainKey;            /* True if the column is a domain key                         */
                displayValuePath = valuePath;       /* displayValuePath                                           */
                hasDisplayValuePath = !ImportHelpers.dG(valuePath);  /* True if a displayValuePath is given       */
            }


            /// <summary>
            /// A fetched column's name
            /// </summary>
            public string fieldName;


            /// <summary>
            /// A fetched column's displayValuePath
            /// </summary>
            public string displayValuePath;


            /// <summary>
            /// A fetched column's internal name
            /// </summary>
            public string internalName;


            /// <summary>
            /// A fetched column's type
            /// </summary>
            public GlideType glideType;


            /// <summary>
            /// True if a fetched column is a reference
            /// </summary>
            public bool isReference;


            /// <summary>
            /// True if a fetched column is a domain key
            /// </summary>
            public bool isDomainKey;


            /// <summary>
            ///  True if a fetched column has a displayValuePath
            /// </summary>
            public bool hasDisplayValuePath;


            /// <summary>
            /// Index of the column in the result row
            /// </summary>
            public int resultIndex = -1;
        }


        /// <summary>
        /// Selects a table and its columns.
        /// </summary>
        public void ImportColumns(ImportRequest query)
        {
            // snippet
            Prepare(query, ImportOption.Aggregate);

            // Pushdown only available in Aggregation
            Paginator.Yk(ImportOption.Aggregate);
            Paginator.n(Connection.fu("FullOrderByPushDown", false));
            Paginator.b();

            // only to mirror "null" instead of Nan resulting from push-downing the aggregation
            pushEmptyValuesAsNull = Connection.fu("PushEmptyValuesAsNull", false);

            foreach (ProcedureInfo column in Table.K())
            {
                bool referenceType = ImportHelpers.bw(new string[] { "reference", "document_id" },
                    column.NV("other:internaldatatype"), true);

                bool reference = ImportHelpers.CN(column.NV("other:domainid"), false);
                ColumnImporter.GlideType type = ParseGlideType(column.NV("other:internaldatatype"));
                int typeId = column.T();
                string name = ImportHelpers.@do(column.K());

                // Only columns that need per-row work are kept: references, domain keys, time,
                // duration and currency-like types, bracket display mode, or empty-to-null mode.
                bool plain = !pushEmptyValuesAsNull &&
                    DisplayMode != CommandBase.DisplayValueMode.BRACKETS &&
                    !referenceType &&
                    !reference &&
                    (typeId != 7 && typeId != 17 && typeId != 5 && typeId != 6) &&
                    type != ColumnImporter.GlideType.DURATION;

                if (!plain)
                {
                    columns.Add(new ColumnImporter.ColumnInfo(
                        name,
                        referenceType,
                        type,
                        column.NV("other:internalname"),
                        reference,
                        column.NV("other:displayvaluepath")
                        ));
                }

                // Internal names are gathered for every column, including plain ones, because
                // ProcessRecord uses them when mapping result indexes.
                DbTypeConverter.S(column, internalNames, "other:internalname");
                DbTypeConverter.m(column, Request, "other:aggregate",
                    "aggregatexpaths#", "aggregatenames#");
            }
            Request.tY("url", BuildUrl());
            Request.tY("requesttype", "GET");
            Request.tY("jsonPath", "/json/result");    // result path

            serviceRequest = new ServiceNowRequest(Context);

            try
            {
                Context.dY(serviceRequest, Request, this);
            }
            catch (RequestException ex)
            {
                // Only the server's execution-time error leads to split and retry; any other
                // request error is rethrown unchanged.
                bool timedOut = ImportHelpers.be(ImportHelpers.oV(ex), "maximum execution time exceeded", true);

                if (timedOut)
                {
                    // retry if MaximumRequestRetries > 0
                    if (GetMaximumRetries() >= 0)
                    {
                        SplitAndRetry();
                    }
                    else
                    {
                        throw new ImportException("500", ImportHelpers.oV(ex));
                    }
                }
                else
                {
                    throw;
                }
            }
            
            // This runs after a successful request or a successful split and retry; a failure
            // throws before reaching it.
            AppendPageTokens(Rows, serviceRequest.GetTotalCount());
        }


        /// <summary>
        /// Splits and retries.
        /// </summary>
        private void SplitAndRetry()
        {
            // query take too much time. split and retry.
            RetryRunner runner = new RetryRunner(Connection, this, RetryRunner.b(Connection), GetMaximumRetries());
            try
            {
                // This call loops to make attempts to split query
                runner.rY(); 
            }
            catch (System.Exception ex)
            {
                RethrowKnownErrors(ex);
            }
            
            // If errors were collected without throwing, the first one is reported as the failure.
            ItemList<RequestException> errors = runner.c();
            if (errors.sC() > 0)
            {
                RequestException error = errors.tk(0);  // use the first one
                throw new ImportException("Select", ImportHelpers.oV(error));
            }
        }


        /// <summary>
        /// This is invoked by splitting of query.
        /// </summary>
        public void ExecuteRequest()
        {
            Context.dY(serviceRequest, Request, this);
        }


        /// <summary>
        /// not in use
        /// </summary>
        public ItemList<ImportRecord> GetPendingRecords()
        {
            // not in use
            ItemList<ImportRecord> records = null;
            return records;
        }
        

        /// <summary>
        /// Returns the number of request retries, or -1 if none.
        /// </summary>
        private int GetMaximumRetries()
        {
            int retries;
            try
            {
                // The setting defaults to 2, which gives 1 retry; a value of 0 gives -1, and an
                // unparsable value also gives -1, meaning no retry.
                int i = ImportHelpers.Cq(Connection.MM("MaximumRequestRetries"), 2) - 1;
            
                retries = (i >= 0) ? i : -1;
            }
            catch (ImportException)
            {
                retries = -1;
            }
            return retries;
        }


        /// <summary>
        /// Constructs a JSON URL and reads JSON REST resource data.
        /// </summary>
        private string BuildUrl()
        {
            string tableName = ResolveColumnName(Rows.m().ToLower(), false);  // query's table name
 
            string queryComponent = Paginator.y();              // query's where params
            string baseUri = Request.pq("BaseUrl");             // user-specified BaseURL

            string url;
            // The "items" table is served by the service catalog API, so the base URL is cut at
            // "now/v1" and no display-value parameter is added.
            if (ImportHelpers.Cr(tableName, "items"))
            {
                // http://hostname/api/sn_sc/servicecatalog/items
                url = StringHelper.i(baseUri, 0, baseUri.IndexOf("now/v1")) +
                    "sn_sc/servicecatalog/items" + queryComponent;
            }
            else
            {
                // http://hostname/api/now/v1/table/{tableName}
                url = Paginator.F.kC() == 0 ? baseUri : ImportHelpers.bi(baseUri, "table", "stats");
                url = url + tableName + queryComponent + 
                    "sysparm_display_value=" + CommandBase.DisplayModeToString(DisplayMode);
            }
            
            // add exclude_reference_link if reference links are excluded
            if (ExcludeReferenceLink) url = url + "&sysparm_exclude_reference_link=true";

            return url;
        }


        /// <summary>
        /// Not in use.
        /// </summary>
        public string GetDisplayText()
        {
            // ServiceNow supports none
            string text = null;
            return text;
        }


        /// <summary>
        /// This method is called repeatedly for each row of result set.
        /// </summary>
        public void ProcessRecord(ImportRecord row)
        {
            string timeoutError = row.pq("ServerTimeOutError");
            // A row that carries the server timeout error is skipped whole, with no row emitted.
            bool timedOut = !ImportHelpers.dG(timeoutError) &&
                ImportHelpers.be(timeoutError, "maximum execution time exceeded", true);

            if (!timedOut)
            {
                // map the selected columns to their indexes once
                if (columnIndexes == null)
                {
                    columnIndexes = (ProviderEventArgs)row.Bk();
                    DbTypeConverter.rN(columnIndexes, internalNames);
                    DbTypeConverter.J(columnIndexes, Table, Query.w(), mirrorMap, "other:mirror");

                    using (ItemEnumerator<ColumnInfo> enumerator = columns.m())
                    {
                        while (enumerator.MoveNext())
                        {
                            ColumnInfo column = enumerator.Current;
                            if (DisplayMode == CommandBase.DisplayValueMode.BRACKETS)
                            {
                                string key;
                                if (column.hasDisplayValuePath)
                                {
                                    key = ImportHelpers.Ce(column.displayValuePath, column.fieldName);
                                }
                                else
                                {
                                    // In bracket mode without a display value path, the key is the
                                    // internal name plus _link or _value, or the field name plus
                                    // _value.
                                    key = UseDisplayColumnNames ?
                                        column.internalName + (ImportHelpers.be(column.fieldName, "link", true) ? "_link" : "_value") :
                                        column.fieldName + "_value";
                                }

                                object index = columnIndexes.L(key);
                                if (index != null)
                                {
                                    column.resultIndex = (int)index;
                                    // The field name is also mapped to the same index, so lookups
                                    // by the plain name reach the suffixed value.
                                    columnIndexes.L(column.fieldName, column.resultIndex);
                                }
                            }
                            else
                            {
                                string suffix = column.isReference || column.isDomainKey ?
                                    (DisplayMode == CommandBase.DisplayValueMode.ALL ? "_display_value" : "_value") : "";
                                string key = column.fieldName + suffix;
                                // If the name with its suffix is missing from the result, the
                                // internal name is tried with the same suffix.
                                if (!ImportHelpers.dG(column.internalName) && !columnIndexes.ContainsKey(key.ToLower()))
                                {
                                    key = column.internalName + suffix;
                                }

                                object index = columnIndexes.L(key.ToLower());
                                if (index != null)
                                {
                                    column.resultIndex = (int)index;
                                    if (column.isReference || column.isDomainKey)
                                    {
                                        columnIndexes.L(column.fieldName, column.resultIndex);
                                    }
                                }
                            }
                        }
                    }
                }

                // convert the values of the selected columns
                RowData values = (RowData)row.BW();
                DbTypeConverter.D(columnIndexes, values, mirrorMap);

                using (ItemEnumerator<ColumnInfo> enumerator = columns.m())
                {
                    while (enumerator.MoveNext())
                    {
                        ColumnInfo column = enumerator.Current;
                        // Columns whose key was never found stay at -1 and are left untouched.
                        if (column.resultIndex > -1 && column.resultIndex < values.S())
                        {
                            string value = (string)values.j(column.resultIndex);
                            if (!ImportHelpers.dG(value))
                            {
                                if (column.glideType == ColumnImporter.GlideType.DURATION)
                                {
                                    // Durations that arrive as display text are kept as they are;
                                    // raw values are converted to the difference from the
                                    // 1970-01-01 epoch.
                                    bool displayed = (column.hasDisplayValuePath || DisplayMode != CommandBase.DisplayValueMode.BRACKETS) &&
                                        (DisplayMode == CommandBase.DisplayValueMode.ALL || DisplayMode == CommandBase.DisplayValueMode.BRACKETS);
                                    if (!displayed)
                                    {
                                        value = string.Concat(EvdeFenDateTime.S(value, true).L(EvdeFenDateTime.S("1970-01-01 00:00:00", true), 3));
                                    }
                                }
                                else if (column.glideType == ColumnImporter.GlideType.TIME)
                                {
                                    value = NumberHelper.K(value).ToString();
                                }
                                else if (column.glideType == ColumnImporter.GlideType.CURRENCY)
                                {
                                    value = ImportHelpers.dq(value);
                                }
                            }
                            else
                            {
                                if (pushEmptyValuesAsNull)
                                {
                                    value = null;
                                }
                                else if (!column.isReference)
                                {
                                    // With nulls not pushed, an empty non-reference value becomes
                                    // null, except an empty duration, which becomes "0"; empty
                                    // references keep their value.
                                    value = column.glideType == ColumnImporter.GlideType.DURATION ? "0" : null;
                                }
                            }
                            values.h(column.resultIndex, value);
                        }
                    }
                }

                // copy the aggregated values to their aliases
                KeyEnumerator keys = ImportHelpers.oH<string, string>(Paginator.F);
                while (keys.If())
                {
                    string key = (string)keys.Iq();
                    // Aggregate results are copied to their alias names only when they are not
                    // empty.
                    if (!ImportHelpers.dG(row.pq(key)))
                    {
                        string alias = Paginator.F.m(key);
                        row.tY(alias, row.pq(key));
                    }
                }

                // copy the grouped values to their fields
                foreach (string field in row.pd("groupby_fields*_field"))
                {
                    string fieldName = row.pq(field);
                    // The value key is the field key with its trailing "field" replaced by
                    // "value", e.g. groupby_fields0_field becomes groupby_fields0_value.
                    string value = row.pq(StringHelper.i(field, 0, field.Length - "field".Length) + "value");
                    if (!ImportHelpers.dG(value))
                    {
                        row.tY(fieldName, value);
                    }
                }

                Context.Bt();
            }
        }


        /// <summary>
        /// Maps an internal data type to its glide type.
        /// </summary>
        protected internal static GlideType ParseGlideType(string type)
        {
            GlideType result;
            // A null type maps to DEFAULT, and matching is case-insensitive.
            if (type == null)
            {
                result = GlideType.DEFAULT;
            }
            else
            {
                string lower = type.ToLower();
                if (lower.Equals("glide_duration"))
                {
                    result = GlideType.DURATION;
                }
                else if (lower.Equals("glide_time"))
                {
                    result = GlideType.TIME;
                }
                else if (lower.Equals("currency"))
                {
                    result = GlideType.CURRENCY;
                }
                else
                {
                    result = GlideType.DEFAULT;
                }
            }
            return result;
        }


        /// <summary>
        /// Selected columns identified by its name and property
        /// </summary>
        private ItemList<ColumnImporter.ColumnInfo> columns = new ItemList<ColumnImporter.ColumnInfo>();


        /// <summary>
        /// Column names mapped to their indexes in the result row
        /// </summary>
        private ProviderEventArgs columnIndexes = null;


        /// <summary>
        /// Internal names filled in ImportColumns()
        /// </summary>
        private ContextVariableDictionary<string, string> internalNames = new ContextVariableDictionary<string, string>();


        /// <summary>
        /// Mirrored columns
        /// </summary>
        private ProviderEventArgs mirrorMap = new ProviderEventArgs();


        /// <summary>
        /// The request for the table's records
        /// </summary>
        private ServiceNowRequest serviceRequest;


        /// <summary>
        /// Whether empty values are pushed as null
        /// </summary>
        private bool pushEmptyValuesAsNull = false;
    }
}
