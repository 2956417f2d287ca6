using System;
using System.Text;

namespace DataAccess
{
    // Handles a Core Reporting API operation and routes it to the matching connector.
    internal class AnalyticsQueryHandler : ScriptBase, IOperation, IQueryResultSink
    {
        private ColumnDefinition query;
        private ColumnDefinition conn;
        private ColumnDefinition[] entities;
        private string[] metricColumns;
        private bool useDefaultMetrics = true;
        private bool useDefaultDimensions = true;
        private int niItems = 0;
        private int rowCount = 0;

        #region AuxiliaryMethods

        // Get the local information of the class.
        public string BuildInfoXml()
        {
            StringBuilder info = new StringBuilder();
            // The padding inside these attribute strings is kept exactly as given.
            info.Append("<rsb:info                     desc='Perform a Google Analytics operation for the Core Reporting API.'>");
            info.Append("<input name='*'               desc='Inputs may vary for various operations.' />");
            info.Append("<output name='id'             desc='Id of the returned entity.' />");
            info.Append("<output name='*'              desc='Entities may be returned with many values.' />");
            info.Append("</rsb:info>");
            return info.ToString();
        }

        // Used by the RSB framework to initialize the processor.
        public void Execute(ExecutionContext context)
        {

            // Call base class initialization.
            Initialize(context);

            // Get the language info structure.
            ScriptingService languageService = (ScriptingService)Context.GetTag("language.service");

            // Process the query and connection information.
            query = languageService.GetElement("_query");
            conn = languageService.GetElement("_connection");
            // The table name and connection object are copied onto the connection for the
            // connectors to read.
            Connection.SetValue("query:table", query.GetAttribute("table"));
            Connection.SetValue("connectionobject", conn.GetAttribute("connectionobject"));

            // Obtain the operation and service requested.
            string operation = Context.First("operation");
            string service = Context.First("service");
            Connection.SetValue("service", service);

            // Get the columns of the requested table.
            entities = Context.GetEntities(new EntityOperation(), Connection);

            // An operation must be detected for complete service performance.
            if (string.IsNullOrEmpty(operation))
            {
                throw ErrorMessages.CreateException("GetAnalyticsDataException", "No operation specified", new object[0]);
            }

            // An OAuth access token is required.
            if (string.IsNullOrEmpty(Connection.GetAttribute("oauthaccesstoken")))
            {
                throw ErrorMessages.CreateException("GetAnalyticsDataException", "You must provide the OAuth access token. Refer to the help documentation to obtain the access token.", new object[0]);
            }

            // Check only for Google Analytics Management and Metadata API.
            if ((service != null) && (!service.ToLower().Equals("reporting")))
            {

                // Validations for filterable columns.
                if (!string.IsNullOrEmpty(query.GetAttribute("AnalyticsCriteriaFields")))
                {
                    string[] criteriaFields = StringHelper2.SplitString(query.GetAttribute("AnalyticsCriteriaFields"), true);

                    // Match each filter key in the query.
                    foreach (string key in criteriaFields)
                    {

                        // Iterate through each column and match the key.
                        foreach (ColumnDefinition ent in entities)
                        {
                            string columnName = ent.GetAttribute("columnname");
                            // Column names are compared case-insensitively. A filter key that
                            // matches no column is not rejected here.
                            if ((columnName != null) && (columnName.ToLower().Equals(key.ToLower())))
                            {
                                if (!StringHelper2.ParseBoolean(ent.GetAttribute("other:filterable"), false))
                                {
                                    throw ErrorMessages.CreateException("GetAnalyticsDataException", StringHelper2.Format("The column [{0}] is not supported for filtering in the Management API.", new string[] { columnName }), new object[0]);
                                }
                                // Only the first column with a matching name is checked.
                                break;
                            }
                        }
                    }
                }

                // ORDER BY seems to be not supported.
                if (!string.IsNullOrEmpty(query.GetAttribute("OrderBy")))
                {
                    throw ErrorMessages.CreateException("GetAnalyticsDataException", StringHelper2.Format("ORDER BY is not supported by the Management API.", new string[0]), new object[0]);
                }
            }

            // Get the number of records that the developer wants for each page
            int pageSize = 0;
            try
            {
                // An empty or unparsable PageSize falls back to 10000.
                pageSize = StringHelper2.ToIntegerDefaultIfFail(conn.GetAttribute("pagesize"), 10000);
            }
            catch (ConversionException)
            {
                throw ErrorMessages.CreateException("GetAnalyticsDataException", "The PageSize specified in the connection is not set to a valid integer.", new object[0]);
            }

            // Row count vaiable for limits.
            rowCount = StringHelper2.ToIntegerDefaultIfFail(query.GetAttribute("limit"), 0);

            // Verify if the limit is below the maximum row count expected.
            if ((rowCount > 0) && (rowCount < pageSize))
            {
                pageSize = rowCount;
            }

            // Set the important maxrows.
            Connection.SetValue("maxresults", pageSize + "");

            // Check if the offset is set in an integer.
            if (!string.IsNullOrEmpty(query.GetAttribute("offset")))
            {
                // The offset is passed through as the start index without being converted to an
                // integer.
                Connection.SetValue("startindex", query.GetAttribute("offset"));
            }

            // Consolidate the Analytics Operation parameters and validate them with the columns.
            ExtractAnalyticsParameters();

            // Select columns as dimension and metrics.
            StringBuilder reporting_dims_header = new StringBuilder();
            StringBuilder reporting_metric_header = new StringBuilder();
            BuildSelectColumnsForReportAPI(reporting_dims_header, reporting_metric_header);
            Connection.SetValue("selectdimensioncolumns", reporting_dims_header.ToString());
            Connection.SetValue("selectmetriccolumns", reporting_metric_header.ToString());

            // Usually when the operation is same, keep track of the previous information.
            if (!string.IsNullOrEmpty(Context.First("rows@next")))
            {

                // Split the column and obtain the results.
                string[] nextParts = StringHelper2.SplitString(Context.First("rows@next"), true, "|");

                // Set the next link.
                Connection.SetValue("nextLink", nextParts[0]);

                // Set the rows count from the last operation.
                niItems = StringHelper2.ToIntegerDefaultIfFail(nextParts[1], 0);
            }
            else
            {

                // For the Reporting API resolve the profile id.
                if ((service == null) || (service.ToLower().Equals("reporting")))
                {
                    string profileId = ResolveProfile(Context, Connection);
                    if (string.IsNullOrEmpty(profileId))
                    {
                        throw ErrorMessages.CreateException("GetAnalyticsDataException", "You must specify a profile Id to retrieve data from a Google Analytics profile.", new object[0]);
                    }
                    // The profile is sent as "ga:" followed by the resolved id. For example, id
                    // 12345 is sent as "ga:12345".
                    Connection.SetValue("profileid", "ga:" + profileId);

                    string filter = query.GetAttribute("AnalyticsFilter");
                    // A trailing ";" or "," is dropped, so "ga:country==US;" is sent as
                    // "ga:country==US". Only one trailing character is removed.
                    if (!string.IsNullOrEmpty(filter) && (filter.EndsWith(";") || filter.EndsWith(",")))
                    {
                        filter = filter.Substring(0, filter.Length - 1);
                    }
                    Connection.SetValue("filter", filter);
                    Connection.SetValue("segment", query.GetAttribute("AnalyticsSegments"));
                    Connection.SetValue("sort", query.GetAttribute("AnalyticsOrderBy"));
                    Connection.SetValue("samplinglevel", conn.GetAttribute("samplinglevel"));
                    Connection.SetValue("metrics", BuildMetricsForAnalytics());
                    Connection.SetValue("dimensions", BuildDimensionsForAnalytics());
                    string startDate = query.GetAttribute("AnalyticsStartDate");
                    string endDate = query.GetAttribute("AnalyticsEndDate");
                    // Only a comma after the first character is rejected, so a value that starts
                    // with a comma passes this check.
                    if (startDate != null && startDate.IndexOf(',') > 0)
                        throw ErrorMessages.CreateException("GetAnalyticsDataException", "Only one value can be set for StartDate.", new object[0]);
                    if (endDate != null && endDate.IndexOf(',') > 0)
                        throw ErrorMessages.CreateException("GetAnalyticsDataException", "Only one value can be set for EndDate.", new object[0]);

                    try
                    {
                        // When the date cannot be reformatted the raw text is kept, which lets
                        // relative values such as "7daysAgo" or "today" through unchanged.
                        startDate = StringHelper2.FormatDate(startDate, "yyyy-MM-dd");
                    }
                    catch (Exception)
                    {
                    }
                    try
                    {
                        endDate = StringHelper2.FormatDate(endDate, "yyyy-MM-dd");
                    }
                    catch (Exception)
                    {
                    }

                    // Default to yesterday and today.
                    DateValue today = DateValue.Now();
                    DateValue yesterday = DateValue.Now();
                    yesterday.AddDays(-1);
                    // An empty start date becomes yesterday and an empty end date becomes today,
                    // both as yyyy-MM-dd.
                    startDate = String.IsNullOrEmpty(startDate) ? yesterday.Format("yyyy-MM-dd") : startDate;
                    endDate = String.IsNullOrEmpty(endDate) ? today.Format("yyyy-MM-dd") : endDate;
                    // Lower-casing and then restoring "daysAgo" normalises any casing. For
                    // example, "7DAYSAGO" is sent as "7daysAgo".
                    Connection.SetValue("startdate", startDate.ToLower().Replace("daysago", "daysAgo"));
                    Connection.SetValue("enddate", endDate.ToLower().Replace("daysago", "daysAgo"));
                }
            }

            // Stop once the row limit has been reached.
            if (rowCount > 0 && niItems >= rowCount)
            {
                return;
            }
            else
            {
                // Process query the various services.
                Context.Sink(mapService(operation), Connection, this);
            }
        }

        // Build the metrics based on query arguments.
        private string BuildMetricsForAnalytics()
        {
            StringBuilder metrics = new StringBuilder();

            // Count of metrics.
            short metricCount = 0;

            // Select unique set of metrics.
            ItemSet<string> metricSet = new ItemSet<string>();

            // Check if in the query arguments the metrics are set.
            string[] queryMetrics = StringHelper2.SplitString(query.GetAttribute("AnalyticsMetrics"), true, ",");
            foreach (string metric in queryMetrics)
            {
                // Query metrics are lower-cased before going into the set, so names differing only
                // in case are kept once.
                metricSet.Add(metric.ToLower());
            }

            // Obtain the select columns for the query based on metrics.
            if (metricColumns == null)
            {
                metricColumns = StringHelper2.SplitString(query.GetAttribute("selectcolumns"), true, ",");
            }

            // Check whether all columns are selected.
            bool selectAll = (metricColumns.Length > 0 && metricColumns[0].Equals("*"));

            // If all columns match to default metrics then use all the default metrics or use any custom metrics specified.
            if (useDefaultMetrics)
            {

                // Use the columns marked as default metrics.
                foreach (ColumnDefinition ent in entities)
                {
                    if (StringHelper2.ParseBoolean(ent.GetAttribute("other:defaultmetric"), false))
                    {
                        if (metrics.Length > 0) metrics.Append(",");
                        metrics.Append("ga:" + ent.GetAttribute("ColumnName").ToLower());
                        metricCount++;
                    }
                }
            }
            else
            {
                // With defaults off and "*" selected, every non-dimension column is sent, followed
                // by any metrics named in the query.
                if (!useDefaultMetrics && selectAll)
                {
                    foreach (ColumnDefinition ent in entities)
                    {
                        if (!StringHelper2.ParseBoolean(ent.GetAttribute("other:dimension"), false))
                        {
                            if (metrics.Length > 0) metrics.Append(",");
                            metrics.Append("ga:" + ent.GetAttribute("ColumnName").ToLower());
                            metricCount++;
                        }
                    }
                    foreach (string key in metricSet)
                    {
                        if (metrics.Length > 0) metrics.Append(",");
                        metrics.Append("ga:" + key.ToLower());
                        metricCount++;
                    }
                }
                else
                {

                    // Check if in the query arguments the metrics are set.
                    foreach (string key in metricSet)
                    {
                        if (metrics.Length > 0) metrics.Append(",");
                        metrics.Append("ga:" + key.ToLower());
                        metricCount++;
                    }
                }
            }

            // Valid metrics selection.
            if (metricCount == 0)
            {
                throw ErrorMessages.CreateException("GetAnalyticsDataException", "At least one metric must be specified in the query.", new object[0]);
            }

            // Valid metrics selection.
            if (metricCount > 10)
            {
                throw ErrorMessages.CreateException("GetAnalyticsDataException", "At most ten metrics can be specified in the query.", new object[0]);
            }

            // Return the metrics list.
            return metrics.ToString();
        }

        // Build the dimensions based on requested input.
        private string BuildDimensionsForAnalytics()
        {

            // String builder for maintaining dimensions.
            StringBuilder dimensions = new StringBuilder();

            // Count dimensions.
            short dimensionCount = 0;

            // Get the dimensions given in the criteria.
            string[] whereDimensions = StringHelper2.SplitString(query.GetAttribute("AnalyticsDimensionsWhere"), true, ",");

            // Obtain the select columns for the query based on metrics.
            if (metricColumns == null)
            {
                metricColumns = StringHelper2.SplitString(query.GetAttribute("selectcolumns"), true, ",");
            }

            // Check whether all columns are selected.
            bool selectAll = (metricColumns.Length > 0 && metricColumns[0].Equals("*"));

            // Check if in the query arguments the matching criteria is set.
            if (useDefaultDimensions && whereDimensions != null && whereDimensions.Length > 0)
            {
                foreach (string key in whereDimensions)
                {
                    if (dimensions.Length > 0) dimensions.Append(",");
                    dimensions.Append("ga:" + key.ToLower());
                    dimensionCount++;
                }
            }
            else
            {
                // Default dimension columns are used only when defaults are on and the criteria
                // hold no dimension list at all.
                if (useDefaultDimensions && whereDimensions == null)
                {
                    foreach (ColumnDefinition ent in entities)
                    {
                        if (StringHelper2.ParseBoolean(ent.GetAttribute("other:defaultdimension"), false))
                        {
                            string key = ent.GetAttribute("ColumnName").ToLower();
                            if (dimensions.Length > 0) dimensions.Append(",");
                            dimensions.Append("ga:" + key);
                            dimensionCount++;
                        }
                    }
                }
                else
                {
                    if (!useDefaultDimensions && selectAll)
                    {
                        foreach (ColumnDefinition ent in entities)
                        {
                            if (StringHelper2.ParseBoolean(ent.GetAttribute("other:dimension"), false))
                            {
                                string key = ent.GetAttribute("ColumnName").ToLower();
                                if (dimensions.Length > 0) dimensions.Append(",");
                                dimensions.Append("ga:" + key);
                                dimensionCount++;
                            }
                        }

                        if (whereDimensions != null)
                        {
                            foreach (string key in whereDimensions)
                            {
                                if (dimensions.Length > 0) dimensions.Append(",");
                                dimensions.Append("ga:" + key.ToLower());
                                dimensionCount++;
                            }
                        }
                    }
                    else
                    {
                        // Otherwise the explicitly selected dimensions are sent, followed by the
                        // criteria dimensions.
                        string[] selectDimensions = StringHelper2.SplitString(query.GetAttribute("AnalyticsDimensionsSelectCols"), true, ",");
                        if (selectDimensions != null)
                        {
                            foreach (string key in selectDimensions)
                            {
                                if (dimensions.Length > 0) dimensions.Append(",");
                                dimensions.Append("ga:" + key.ToLower());
                                dimensionCount++;
                            }
                        }

                        if (whereDimensions != null)
                        {
                            foreach (string key in whereDimensions)
                            {
                                if (dimensions.Length > 0) dimensions.Append(",");
                                dimensions.Append("ga:" + key.ToLower());
                                dimensionCount++;
                            }
                        }
                    }
                }
            }

            // Valid dimensions selection.
            if (dimensionCount > 7)
            {
                throw ErrorMessages.CreateException("GetAnalyticsDataException", "At most seven dimensions can be specified in the query.", new object[0]);
            }

            // Return the dimensions list.
            return dimensions.ToString();
        }

        // Extract parameters for the request operation.
        private void ExtractAnalyticsParameters()
        {

            // Validate the connection.
            if (conn == null || query == null)
            {

                // Set the initial values.
                useDefaultMetrics = false;
                useDefaultDimensions = false;

            }
            else
            {

                // Check if in the query arguments the select columns are not set.
                if (metricColumns == null)
                {
                    metricColumns = StringHelper2.SplitString(query.GetAttribute("selectcolumns"), true, ",");
                }

                // Check whether all columns are selected. In this case take the defaults.
                if (metricColumns.Length > 0 && metricColumns[0].Equals("*"))
                {
                    useDefaultMetrics = true;
                    useDefaultDimensions = true;
                }
                else
                {

                    // Check that every column of the table is selected.
                    bool matched;
                    foreach (ColumnDefinition entity in entities)
                    {
                        matched = false;
                        string columnName = entity.GetAttribute("columnname");
                        if (columnName != null) columnName = columnName.ToLower(); else continue;
                        for (int i = 0; i < metricColumns.Length; i++)
                        {
                            if (metricColumns[i].ToLower().Equals(columnName))
                            {
                                matched = true;
                                break;
                            }
                        }

                        // In case a column is not matched set false.
                        if (!matched)
                        {
                            useDefaultMetrics = false;
                            useDefaultDimensions = false;
                            break;
                        }
                    }

                    // Match each column and segregate metric columns and dimension columns
                    bool found;
                    bool hasDimension = false;
                    // Every selected name must be a known column, otherwise the query fails. This
                    // pass also records whether any selected column is a dimension.
                    for (int j = 0; j < metricColumns.Length; j++)
                    {
                        found = false;
                        string selectedColumn = metricColumns[j];
                        foreach (ColumnDefinition column in entities)
                        {
                            if (selectedColumn.ToLower().Equals(column.GetAttribute("columnname").ToLower()))
                            {

                                // Check if the column is a dimension.
                                if (!hasDimension)
                                {
                                    hasDimension = StringHelper2.ParseBoolean(column.GetAttribute("other:dimension"), false);
                                }
                                found = true;
                                break;
                            }
                        }
                        if (!found)
                        {
                            throw ErrorMessages.CreateException("GetAnalyticsDataException", "Unrecognized column {0}.", new object[] { selectedColumn });
                        }
                    }

                    // Use the default dimensions when no dimension is selected.
                    if (!hasDimension)
                    {
                        useDefaultDimensions = true;
                    }
                }

                // Check if to use metrics defaults.
                if (!String.IsNullOrEmpty(conn.GetAttribute("usedefaultmetrics")))
                {
                    try
                    {
                        bool useMetrics = StringHelper2.ParseBoolean(conn.GetAttribute("usedefaultmetrics"), false);
                        useDefaultMetrics = useMetrics;
                    }
                    catch (ConversionException)
                    {
                        throw ErrorMessages.CreateException("GetAnalyticsDataException", "Value for UseDefaultMetrics connection property is not set to a valid boolean.", new object[0]);
                    }
                }

                {

                    // Check if to use dimension defaults.
                    if (!String.IsNullOrEmpty(conn.GetAttribute("usedefaultdimensions")))
                    {
                        try
                        {
                            bool useDimensions = StringHelper2.ParseBoolean(conn.GetAttribute("usedefaultdimensions"), false);
                            useDefaultDimensions = useDimensions;
                        }
                        catch (ConversionException)
                        {
                            throw ErrorMessages.CreateException("GetAnalyticsDataException", "Value for UseDefaultDimensions connection property is not set to a valid boolean.", new object[0]);
                        }
                    }
                }
            }
        }

        // Select columns as dimension and metrics.
        private void BuildSelectColumnsForReportAPI(StringBuilder header_dims, StringBuilder header_metrics)
        {

            // Validate the select columns based on the user-defined metrics and dimensions.
            if (!useDefaultMetrics || !useDefaultDimensions)
            {

                // For inner query.
                if (metricColumns == null)
                {
                    metricColumns = StringHelper2.SplitString(query.GetAttribute("selectcolumns"), true, ",");
                }

                // Add each column to the string builder
                foreach (string n in metricColumns)
                {
                    string key = n.ToLower();
                    // These names are query inputs rather than result columns, so they are left
                    // out of both headers.
                    if (key.Equals("startdate") || key.Equals("enddate") ||
                        key.Equals("dimensions") || key.Equals("metrics"))
                        continue;

                    // Check if the column is a dimension.
                    bool isDimension = false;
                    foreach (ColumnDefinition ent in entities)
                    {
                        if (key.Equals(ent.GetAttribute("columnname").ToLower()))
                        {
                            isDimension = StringHelper2.ParseBoolean(ent.GetAttribute("other:dimension"), false);
                            break;
                        }
                    }

                    // Match the column, either to dimension or metrics.
                    if (isDimension)
                    {
                        if (header_dims.Length > 0) header_dims.Append(",");
                        header_dims.Append(key);
                    }
                    else
                    {
                        if (header_metrics.Length > 0) header_metrics.Append(",");
                        header_metrics.Append(key);
                    }
                }
            }
            else
            {
                // Add each column to the string builder, both metrics and dimensions.
                foreach (ColumnDefinition e in entities)
                {
                    string key = e.GetAttribute("columnname").ToLower();
                    if (key.Equals("startdate") || key.Equals("enddate") ||
                        key.Equals("dimensions") || key.Equals("metrics"))
                        continue;

                    // Check if the column is a dimension.
                    bool isDimension = StringHelper2.ParseBoolean(e.GetAttribute("other:dimension"), false);

                    // Match the column, either to dimension or metrics.
                    if (isDimension)
                    {
                        if (header_dims.Length > 0) header_dims.Append(",");
                        header_dims.Append(key);
                    }
                    else
                    {
                        if (header_metrics.Length > 0) header_metrics.Append(",");
                        header_metrics.Append(key);
                    }
                }
            }
        }

        private IOperation mapService(string operation)
        {
            // Instantiate the required object on the basis of the operation.
            IOperation connector;
            if (operation.Equals("googleanalyticsReportingList"))
            {
                connector = new SessionReportConnector();
            }
            else if (operation.Equals("googleanalyticsAccountsList"))
            {
                connector = new AccountsListConnector();
            }
            else if (operation.Equals("googleanalyticsProfilesList"))
            {
                connector = new ProfilesListConnector();
            }

            else if (operation.Equals("googleanalyticsSegmentsList"))
            {
                connector = new SegmentsListConnector();
            }
            else if (operation.Equals("googleanalyticsWebPropertiesList"))
            {
                connector = new WebPropertiesListConnector();
            }
            else
            {
                throw ErrorMessages.CreateException("GetAnalyticsDataException", "Unknown operation: {0}", new object[] { operation });
            }

            // Return the object.
            return connector;
        }

        // Callback method used by service.
        public void SetNextPageLink(ColumnDefinition stt)
        {
            // Get the count of rows requested.
            if (rowCount > 0 && niItems >= rowCount)
            {
                return;
            }

            niItems++;

            // Store the next link with the row count.
            string nextLink = stt.GetAttribute("nextLink");
            if (!String.IsNullOrEmpty(nextLink))
            {
                // The current row count travels with the link so the next Execute can restore
                // niItems. With link "L" and 42 rows, this stores "L|42".
                stt.SetValue("rows@next", nextLink + "|" + niItems);
            }

            // Return results always.
            Context.SetReturnValue();
        }

        #endregion

    }
}
