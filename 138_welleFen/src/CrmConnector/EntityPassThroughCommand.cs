/*
 * Implements several connector commands and two item functions that prepare from the
 * ConnectorContext, send a request through that same context cast to Dispatcher, and turn what
 * comes back into output. The commands that implement IOperationCallback pass themselves as the
 * callback. Most of them keep each row handed to AddRecord in an ObjectList field and only walk
 * that list after the request call returns; TableListCommand instead writes each row from inside
 * AddRecord. Before sending a request, most Execute methods call Initialize, then build a
 * DeploymentProfile from deploymentType and pass it to ApplySecurityContext. ColumnMetadataCommand
 * makes two requests in a row, reusing SourceFields for both. GetStsUrlCommand does without the
 * base class and hands its request to the StsUrlCollector helper.
 */
using System;
using System.Linq;

namespace CrmConnector
{
    /// <summary>
    /// Passes every returned row through to the output unchanged; ds holds the rows between the
    /// request and the copy loop and is not cleared in Execute, so it keeps growing across calls on
    /// the same instance.
    /// </summary>
    internal class EntityPassThroughCommand : CrmRequestBuilder, IConnector, IOperationCallback
    {
        // Temporary variables used during query execution.
        private ObjectList ds = new ObjectList();

        /**
         * Called once for each row returned by the request being executed.
         * @param row an Object containing values for the row.
         */
        public void AddRecord(ClientSettings row)
        {
            // The incoming settings object is cast to EntityAdapter, so any other row type throws
            // InvalidCastException; what is stored is the object returned by c(), not the row
            // itself.
            DataRow criteria = ((EntityAdapter) row).c();
            ds.Add(criteria);
        }

        public void Execute(ConnectorContext resultSet)
        {
            // Initialize runs before deploymentType and requestParams are read below.
            Initialize(resultSet);
            DeploymentProfile profile = DeploymentProfile.Create(deploymentType);
            // Security settings are applied to the profile before its session handler is created
            // for the request on the next line.
            ApplySecurityContext(profile);

            ((Dispatcher) resultSet).Hn(profile.CreateSessionHandler(), requestParams, this);

            // The copy loop starts only after the request call has returned and reads whatever
            // AddRecord stored in ds; with nothing stored, no output rows are written.
            int rowIndex = 0;
            while (rowIndex < this.ds.u())
            {
                var value = (DataRow) this.ds.O(rowIndex);
                // Each stored row gets its own new target from resultSet.Kl(), which is also
                // unwrapped through EntityAdapter, and the stored row's B() values are passed to
                // it through w before Ks is called.
                DataRow rs = ((EntityAdapter) resultSet.Kl()).c();

                rs.w(value.B());
                //set the result values
                resultSet.Ks();
                rowIndex++;
            }
        }

        /// <summary>
        /// Returns a fixed rsb:info block whose wildcard input and output entries name no specific
        /// parameters; the text is identical on every call.
        /// </summary>
        public string GetDescription()
        {
            DescriptionBuilder sb = new DescriptionBuilder();
            sb.qD("<rsb:info                     desc='Executes a stored procedure.'>");
            sb.qD("<input name='*'               desc='Inputs may vary for various operations.' />");
            sb.qD("<output name='*'              desc='Entities may be returned with many values.' />");
            sb.qD("</rsb:info>");

            return sb.ToString();
        }
    }

    // Used for getting STS information.
    internal class StsUrlCollector : IOperationCallback
    {
        /// <summary>
        /// Starts as an empty string and is only overwritten when a lookup collects at least one
        /// row, so a failed lookup leaves the previous value in place.
        /// </summary>
        public string StsUrl = "";
        private ObjectList results = new ObjectList();

        /// <summary>
        /// Sends a GetStsUrlOperation with the given criteria, passing this collector as the
        /// callback, then reads the stsurl field of the first collected row only; any further rows
        /// are ignored.
        /// </summary>
        public void LoadStsUrl(ConnectorContext resultSet, ClientSettings queryCriteria)
        {
            ((Dispatcher) resultSet).Hn(new GetStsUrlOperation(), queryCriteria, this);

            if (results.u() > 0)
            {
                var rs = (DataRow) results.O(0);
                StsUrl = rs.x("stsurl");
            }

            // Clearing after every lookup stops rows from one call being read by the next call on
            // the same collector.
            results.Clear();
        }

        public void AddRecord(ClientSettings row)
        {
            DataRow criteria = ((EntityAdapter) row).c();
            results.Add(criteria);
        }
    }

    /// <summary>
    /// Describes itself with an empty string and, after Initialize, only passes a new
    /// DeviceRegistrationConnector and requestParams to the dispatcher's aF call; it writes no
    /// output of its own and builds no DeploymentProfile.
    /// </summary>
    internal class NoOpCommand : CrmRequestBuilder, IConnector
    {
        public string GetDescription()
        {
            string sb = "";
            return sb;
        }

        public void Execute(ConnectorContext resultSet)
        {
            //Initialize the connection
            Initialize(resultSet);

            ((Dispatcher) resultSet).aF(new DeviceRegistrationConnector(), requestParams);
        }
    }

    /// <summary>
    /// Reads four named values from the item and hands them, with null as the last argument, to
    /// CrmRequestBuilder.ValidateOptionValue, returning its string unchanged; the parameters array
    /// is not read.
    /// </summary>
    internal class GetCommitValueFunction : FunctionBase
    {
        public string GetMetadata()
        {
            // The title ties the function to the item.* | getcommitvalue() call form, and all four
            // inputs are marked required.
            string sb =
                "<rsb:info title='[item.* | getcommitvalue()]' desc='Return the commit value from the display value of the property.'><input name='propertyname' desc='propertyname' required='true' /><input name='propertytype' desc='propertytype' required='true' /><input name='propertyvalue' desc='propertyvalue' required='true' /><input name='propertyvalues' desc='propertyvalues' required='true' /><output desc='Return the commit value from the display value of the property.' xs:type='double'/></rsb:info>";
            return sb;
        }

        public string Invoke(ClientSettings item, string[] parameters)
        {
            try
            {
                var propertyname = item.ns("propertyname");
                var propertytype = item.ns("propertytype");
                var propertyvalue = item.ns("propertyvalue");
                var propertyvalues = item.ns("propertyvalues");
                string displayValue = CrmRequestBuilder.ValidateOptionValue(propertyname, propertytype, propertyvalue, propertyvalues, null);
                return displayValue;
            }
            catch (Exception exc)
            {
                // Any failure, including one thrown by ValidateOptionValue, is rethrown as a
                // BulkOperationException built from StringUtil.bc(this) and StringUtil.bU(exc), so
                // callers only ever see that exception type.
                throw new BulkOperationException(StringUtil.bc(this), StringUtil.bU(exc));
            }
        }
    }

    /// <summary>
    /// Has the same shape as GetCommitValueFunction but without propertyname: the three item values
    /// go to CrmRequestBuilder.MapOptionValue, and its result is returned.
    /// </summary>
    internal class GetDisplayValueFunction : FunctionBase
    {
        public string GetMetadata()
        {
            string sb =
                "<rsb:info title='[item.* | getdisplayvalue()]' desc='Return the commit value from the display value of the property.'><input name='propertytype' desc='propertytype' required='true' /><input name='propertyvalue' desc='propertyvalue' required='true' /><input name='propertyvalues' desc='propertyvalues' required='true' /><output desc='Return the commit value from the display value of the property.' xs:type='double'/></rsb:info>";
            return sb;
        }

        public string Invoke(ClientSettings item, string[] parameters)
        {
            try
            {
                var propertytype = item.ns("propertytype");
                var propertyvalue = item.ns("propertyvalue");
                var propertyvalues = item.ns("propertyvalues");
                string commitValue = CrmRequestBuilder.MapOptionValue(propertytype, propertyvalue, propertyvalues);
                return commitValue;
            }
            catch (Exception exc)
            {
                // Errors are wrapped the same way as in GetCommitValueFunction.
                throw new BulkOperationException(StringUtil.bc(this), StringUtil.bU(exc));
            }
        }
    }

    /// <summary>
    /// Turns option-set metadata into one output row per option: the request fills optionRows, then
    /// each entry's Values text is split into lines, and every line with a tab produces a row
    /// carrying the attribute's metadata plus the option text and number.
    /// </summary>
    internal class OptionSetInfoCommand : CrmRequestBuilder, IConnector, IOperationCallback
    {
        // Temporary attributes used for storing data during premente operations.
        private ObjectList optionRows = new ObjectList();

        public void Execute(ConnectorContext resultSet)
        {
            Initialize(resultSet);
            DeploymentProfile profile = DeploymentProfile.Create(deploymentType);
            ApplySecurityContext(profile);

            //query operations
            string table = resultSet.no("tablename");
            // A tablename input that StringUtil.Na rejects stops execution before any request is
            // sent, with a DynamicsCRMException saying that TableName is required.
            if (StringUtil.Na(table))
            {
                throw new BulkOperationException("DynamicsCRMException", "OptionSetInfo is a special view. The TableName column must be specified in order to retrieve data from OptionSetInfo.");
            }

            // The table name is stored under an empty-named request parameter before the date
            // reader request is sent.
            requestParams.Io("", table);
            ((Dispatcher) resultSet).Hn(profile.CreateDateReader(), requestParams, this);

            // optionRows is read only after the request has returned; unlike the other commands in
            // this file, it holds the raw ClientSettings rows, so ns can be called on each entry
            // directly.
            for (var w = 0; w < this.optionRows.u(); w++)
            {
                var metaData = (ClientSettings) optionRows.P(w);
                var values = metaData.ns("Values");
                if ((values != null && values.Length > 0))
                {
                    // Values is split on newline characters; empty lines and lines without a tab
                    // are skipped and produce no output row.
                    string[] valueRows = NameMatcher.P(values, "\n");
                    for (var p = 0; p < valueRows.Length; p++)
                    {
                        string value = valueRows[p];
                        if (value.Length > 0)
                        {
                            if (value.IndexOf("\t") > -1)
                            {
                                // The attribute's metadata is written again for each option line
                                // because each option becomes a separate output row that needs the
                                // full description.
                                addStaticMetaData(metaData, resultSet);
                                //split the string
                                var stringValue = NameMatcher.c(value, 0, value.IndexOf("\t"));
                                var intValue = NameMatcher.c(value, value.IndexOf("\t") + 1, value.Length);
                                // The number is cut again only when its own tab index is above 0,
                                // so a second tab directly after the first one leaves intValue as
                                // it is.
                                if (intValue.IndexOf("\t") > 0)
                                {
                                    intValue = NameMatcher.c(intValue, 0, intValue.IndexOf("\t"));
                                }

                                resultSet.aR("OptionSetString", stringValue);
                                resultSet.aR("OptionSetInt", intValue);
                                resultSet.Ks();
                            }
                        }
                    }
                }
            }
        }

        public string GetDescription()
        {
            DescriptionBuilder sb = new DescriptionBuilder();
            sb.qD("<rsb:info                     desc='Executes a stored procedure.'>");
            sb.qD("<input name='table'           desc='The name of the table being used.' required='true' />");
            sb.qD("<input name='callerid'        desc='Caller Id.' />");
            sb.qD("<output name='*'              desc='Entities may be returned with many values.' />");
            sb.qD("</rsb:info>");

            return sb.ToString();
        }

        public void AddRecord(ClientSettings row)
        {
            this.optionRows.Add(row);
        }

        /// <summary>
        /// Writes seven values describing the option's attribute; DataType goes through
        /// ResolveTypeName, while DataSourceDataType keeps the raw Type string.
        /// </summary>
        private void addStaticMetaData(ClientSettings row, ConnectorContext resultSet)
        {
            resultSet.aR("TableName", resultSet.no("Table"));
            resultSet.aR("ColumnName", row.ns("DisplayName"));
            resultSet.aR("APIColumnName", row.ns("SchemaName"));
            resultSet.aR("DataType", this.ResolveTypeName(row.ns("Type")));
            resultSet.aR("DataSourceDataType", row.ns("Type"));
            resultSet.aR("Description", row.ns("Description"));
            resultSet.aR("IsReadOnly", row.ns("ReadOnly"));
        }
    }

    /// <summary>
    /// Builds the column list for one table. A first request resolves the table's entity set name.
    /// A second request collects the column metadata into SourceFields. Each column then becomes a
    /// ConnectionSettings whose fields carry the name, type, key flag and size; the columns are
    /// sorted and written through context.
    /// </summary>
    internal class ColumnMetadataCommand : CrmRequestBuilder, IConnector, IOperationCallback
    {
        /// <summary>
        /// Used by both requests in Execute and cleared before each; AddRecord routes rows marked
        /// as keys to position 0.
        /// </summary>
        protected internal ObjectList SourceFields = new ObjectList();

        /// <summary>
        /// These defaults are replaced at the start of every Execute from the connection settings,
        /// so values from an earlier call do not carry over.
        /// </summary>
        private bool useDisplayNames = false;
        private bool useSimpleNames = false;
        private bool getLookupFields = true;
        private bool normalizeSchema = false;

        public string GetDescription()
        {
            DescriptionBuilder sb = new DescriptionBuilder();
            sb.qD("<rsb:info                     desc='Executes a stored procedure.'>");
            sb.qD("<input name='table'           desc='The name of the table.' required='true' />");
            sb.qD("<output name='*'              desc='Entities may be returned with many values.' />");
            sb.qD("</rsb:info>");

            return sb.ToString();
        }

        public void Execute(ConnectorContext resultSet)
        {
            Initialize(resultSet);

            useDisplayNames = StringUtil.t(this.connection.ns("usedisplaynames"), false);
            this.useSimpleNames = StringUtil.t(this.connection.ns("usesimplenames"), false);
            getLookupFields = StringUtil.t(this.connection.ns("getlookupfields"), true);
            this.normalizeSchema = StringUtil.t(this.connection.ns("normalizeschema"), false);
            // normalizeschema set to true overrides getlookupfields, so the _Name lookup columns
            // are filtered out below whatever getlookupfields says.
            if (this.normalizeSchema == true)
            {
                this.getLookupFields = false;
            }

            DeploymentProfile profile = DeploymentProfile.Create(deploymentType);
            ApplySecurityContext(profile);

            //table info
            this.SourceFields.Clear();
            // The Table input is sent as tablename with a FetchRequestBuilder; the loop then takes
            // internaltablename from the first returned row whose tablename matches
            // case-insensitively and stores it as entityset.
            requestParams.Io("tablename", resultSet.no("Table"));
            ((Dispatcher) resultSet).Hn(new FetchRequestBuilder(), requestParams, this);
            for (var i = 0; i < this.SourceFields.u(); i++)
            {
                ClientSettings row = (ClientSettings) SourceFields.O(i);
                if (row.ns("tablename").ToLower().Equals(resultSet.no("Table").ToLower()))
                {
                    requestParams.Io("entityset", GetCaseSensitiveName(row.ns("internaltablename")));
                    break;
                }
            }

            // If no row matched, the table input itself, passed through GetCaseSensitiveName, is
            // used as the entity set name.
            if (StringUtil.Na(requestParams.ns("entityset")))
            {
                requestParams.Io("entityset", GetCaseSensitiveName(resultSet.no("table")));
            }

            // These exact, case-sensitive tests pick out the two tables that later get a combined
            // Id column; for them, the key columns are treated as ordinary columns.
            var isListMemberTable = (requestParams.ns("entityset").Equals("listmember"));
            var isListTable = requestParams.ns("entityset").Equals("campaignitem");

            //column info
            this.SourceFields.Clear();
            ((Dispatcher) resultSet).Hn(profile.CreateDateReader(), requestParams, this);

            //sort
            var orderedCriteria = new ObjectList();
            // hFields counts lowercased display names, so names that differ only in case still
            // count as repeats.
            var hFields = new EntityCache();
            for (var i = 0; i < this.SourceFields.u(); i++)
            {
                ConnectionSettings col = new ConnectionSettings();
                var row = (ClientSettings) SourceFields.P(i);
                var type = row.ns("type");

                // With lookup fields turned off, lookup, owner and customer columns whose schema
                // name ends in _Name are skipped; the type test uses NameMatcher.J, while the
                // suffix test is a case-sensitive EndsWith.
                if (!this.getLookupFields && (NameMatcher.J(type, "lookup") || NameMatcher.J(type, "owner") || NameMatcher.J(type, "customer")))
                {
                    if (row.ns("schemaname").EndsWith("_Name"))
                    {
                        continue;
                    }
                }

                // Mode holds the key flag as the text true or false and is reset to false for each
                // column.
                col.Mode = "false";
                var displayName = StringUtil.Nd(row.ns("displayname"));
                // The schema name replaces the display name whenever display names are off or
                // StringUtil.Na returns true for the value from StringUtil.Nd.
                if ((StringUtil.Na(displayName) || !useDisplayNames))
                {
                    displayName = row.ns("schemaname");
                }

                // A key column outside the two list tables is renamed Id unless NormalizeId is set
                // false, and gets Mode true and Path false; every other column gets Path false for
                // the Status and State types and the row's readonly value otherwise.
                if ((row.ns("key").ToLower().Equals("true")) && (!isListMemberTable && !isListTable))
                {
                    if (StringUtil.t(this.connection.ns("NormalizeId"), true))
                    {
                        displayName = "Id";
                    }

                    col.Mode = "true";
                    col.Path = "false";
                }
                else
                {
                    col.Path = (type.Equals("Status") || type.Equals("State") ? "false" : row.ns("readonly"));
                }

                // For a repeated name, the value from hFields.u for the lowercased name is
                // incremented, appended and stored again; if that value is 1, the second Name
                // becomes Name2 and a third becomes Name3.
                if ((hFields.ContainsKey(displayName.ToLower())))
                {
                    var key = displayName;
                    int count = (int) hFields.u(key.ToLower());
                    count++;
                    displayName = "" + displayName + count;
                    hFields.S(key.ToLower());
                    hFields.u(key.ToLower(), count);
                }
                else
                {
                    hFields.u(displayName.ToLower(), 1);
                }

                // Domain, which is written as ColumnName, comes from StringUtil.Nj by default and
                // from StringUtil.NG when simple names are on.
                if (!this.useSimpleNames)
                {
                    col.Domain = StringUtil.Nj(displayName);
                }
                else
                {
                    col.Domain = StringUtil.NG(displayName);
                }

                // Caller gets schemaname and Secret gets logicalname; they are written as
                // InternalColumnName and OriginalName.
                col.Caller = row.ns("schemaname");
                col.Secret = row.ns("logicalname");
                col.FilterText = this.ResolveTypeName(type);
                col.Kind = type;
                col.QueryText = row.ns("description");
                col.Username = row.ns("values");
                col.Window = row.ns("scale");

                // Numeric types take precision as their size and get a scale of 2 when none is
                // given. Picklist, Status and State get no size. Lookup-like columns whose Domain
                // ends in _Name get 255. Any other type uses size when one is present. These type
                // tests are exact and case-sensitive.
                if ((type.Equals("Money") || type.Equals("Decimal") || type.Equals("Float") || type.Equals("Integer") || type.Equals("Double") || type.Equals("BigInt")))
                {
                    col.Header = row.ns("precision");
                    if (StringUtil.Na(col.Window))
                    {
                        col.Window = "2";
                    }
                }
                else if ((type.Equals("Picklist") || type.Equals("Status") || type.Equals("State")))
                {
                }
                else if ((type.Equals("Lookup") || type.Equals("Owner") || type.Equals("Customer")) && col.Domain.EndsWith("_Name"))
                {
                    col.Header = "255";
                }
                else if ((!StringUtil.Na(row.ns("size"))))
                {
                    col.Header = row.ns("size");
                }

                orderedCriteria.N(col);
            }

            // Sorting happens before the combined Id columns are added, so those combined columns
            // are inserted at position 0, ahead of the key column that sorting placed first.
            orderedCriteria = SortColumns(orderedCriteria);

            if (isListMemberTable)
            {
                var informationcol = new ConnectionSettings();
                informationcol.Mode = "true";
                informationcol.Domain = "Id";
                // Secret, Caller and Kind each join two names with ColumnSeparator; the column is
                // marked as a key with Mode true and has Path set to true.
                informationcol.Secret = "listid_id" + ColumnSeparator + "entityid_id";
                informationcol.FilterText = "string";
                informationcol.Kind = "Lookup" + ColumnSeparator + "Lookup";
                informationcol.Caller = "listid_id" + ColumnSeparator + "entityid_id";
                informationcol.QueryText = "This is the combined primary key. The format is listid_id|entityid_id. For instance, \"A6BFB396-25C8-E211-B712-000C29CEC65F|0C5BA23B-EDDE-E211-9C53-000C29CE15AD\"";
                informationcol.Path = "true";
                informationcol.Header = "76";
                orderedCriteria.Q(informationcol, 0);
            }

            if (isListTable)
            {
                var informationcol = new ConnectionSettings();
                informationcol.Mode = "true";
                informationcol.Domain = "Id";
                informationcol.Secret = "campaignid_id" + ColumnSeparator + "entityid";
                informationcol.FilterText = "string";
                informationcol.Kind = "Lookup" + ColumnSeparator + "string";
                informationcol.Caller = "campaignid_id" + ColumnSeparator + "entityid";
                informationcol.QueryText = "This is the combined primary key. The format is campaignid_id|entityid. For instance, \"A6BFB396-25C8-E211-B712-000C29CEC65F|0C5BA23B-EDDE-E211-9C53-000C29CE15AD\"";
                informationcol.Path = "true";
                informationcol.Header = "76";
                orderedCriteria.Q(informationcol, 0);
            }

            // Null fields are written as empty strings. IsReadOnly and IsDbGenerated are both
            // taken from Path, and IsOwnedByDB and IsKey are both taken from Mode.
            for (var i = 0; i < orderedCriteria.u(); i++)
            {
                var col = (ConnectionSettings) orderedCriteria.P(i);

                context.aR("ColumnName", col.Domain == null ? "" : col.Domain);
                context.aR("InternalColumnName", col.Caller == null ? "" : col.Caller);
                context.aR("OriginalName", col.Secret == null ? "" : col.Secret);
                context.aR("SystemDataType", col.FilterText == null ? "" : col.FilterText);
                context.aR("DataSourceDataType", col.Kind == null ? "" : col.Kind);
                context.aR("Description", col.QueryText == null ? "" : col.QueryText);
                context.aR("IsReadOnly", col.Path == null ? "" : col.Path);
                context.aR("IsOwnedByDB", col.Mode == null ? "" : col.Mode);
                context.aR("IsDbGenerated", col.Path == null ? "" : col.Path);
                context.aR("Values", col.Username == null ? "" : col.Username);
                context.aR("Scale", col.Window == null ? "" : col.Window);
                context.aR("ColumnSize", col.Header == null ? "" : col.Header);
                context.aR("IsKey", col.Mode == null ? "" : col.Mode);
                context.Ks();
            }

            //custom BLOB info
            if ((this.connection.ns("pseudocolumns") != null) && this.connection.ns("pseudocolumns").Equals("*=*"))
            {
                // The FetchXML and CallerId columns are described only when pseudocolumns is
                // exactly *=*, and each is finished with al instead of Ks.
                context.aR("ColumnName", "FetchXML");
                context.aR("InternalColumnName", "FetchXML");
                context.aR("OriginalName", "FetchXML");
                context.aR("IsKey", "false");
                context.aR("SystemDataType", "String");
                context.aR("DataSourceDataType", "String");
                context.aR("IsReadOnly", "false");
                context.aR("Description",
                    "The full value for the FetchXML. If this is specified in a SELECT query, the remainder of the WHERE clause will be ignored.");
                context.aR("Normalized", "false");
                context.al("FetchXML", "FetchXML");

                context.aR("ColumnName", "CallerId");
                context.aR("InternalColumnName", "CallerId");
                context.aR("OriginalName", "CallerId");
                context.aR("IsKey", "false");
                context.aR("SystemDataType", "String");
                context.aR("DataSourceDataType", "String");
                context.aR("IsReadOnly", "false");
                context.aR("Normalized", "false");
                context.aR("Description",
                    "Set the Caller Id to impersonate another user when making calls to Dynamics CRM. The specified user must have sufficient security privileges to make the request.");
                context.al("CallerId", "CallerId");
            }
        }

        /**
         * Sorts the columns by name and places the key column first.
         * 
         * @param originalArray Array to be sorted.
         * @return the sorted array.
         */
        private ObjectList SortColumns(ObjectList originalArray)
        {
            var returnArray = new ObjectList();
            ConnectionSettings idField = null;
            for (var i = 0; i < originalArray.u(); i++)
            {
                ConnectionSettings newCol = (ConnectionSettings) originalArray.P(i);

                //other criteria second
                if (!newCol.Mode.Equals("true"))
                {
                    // Ordinary columns are placed by insertion: each new column goes before the
                    // first column already placed whose Domain compares greater, so columns with
                    // equal names keep their arrival order; for example, Beta goes between Alpha
                    // and Gamma.
                    var entered = false;
                    for (var j = 0; j < returnArray.u(); j++)
                    {
                        ConnectionSettings oldCol = (ConnectionSettings) returnArray.P(j);

                        // CompareTo is the culture-sensitive string comparison, so the order can
                        // differ from a plain ordinal sort.
                        if (newCol.Domain.CompareTo(oldCol.Domain) < 0)
                        {
                            returnArray.Q(newCol, j);
                            entered = true;
                            break;
                        }
                    }

                    if (!entered)
                    {
                        returnArray.Add(newCol);
                    }
                }
                else
                {
                    // Only one key column is carried over: each later column with Mode true
                    // replaces the one held in idField.
                    idField = newCol;
                    continue;
                }
            }

            if ((idField != null))
            {
                returnArray.Q(idField, 0);
            }

            return returnArray;
        }

        public void AddRecord(ClientSettings row)
        {
            //add the row to the result set list
            bool isPrimaryhCriterium = (row.ns("key") != null && row.ns("key").ToLower().Equals("true"));
            // A row counts as a key only when its key field is non-null and reads true in any
            // case; key rows go to SourceFields.Q at index 0, and all other rows go to Add.
            if (isPrimaryhCriterium)
            {
                this.SourceFields.Q(row, 0);
            }
            else
            {
                this.SourceFields.Add(row);
            }
        }
    }

    /// <summary>
    /// Lists tables. Unlike the commands that collect rows first, AddRecord works out each table's
    /// name and writes it to context as the row arrives.
    /// </summary>
    internal class TableListCommand : CrmRequestBuilder, IConnector, IOperationCallback
    {
        /// <summary>
        /// Counts names exactly as written, without lowercasing, so names that differ only in case
        /// are not treated as repeats.
        /// </summary>
        private EntityCache tableCounts = new EntityCache();
        private string tables = "";
        private bool useDisplayNames;
        private bool useSimpleNames;

        public void Execute(ConnectorContext resultSet)
        {
            Initialize(resultSet);

            DeploymentProfile profile = DeploymentProfile.Create(deploymentType);
            ApplySecurityContext(profile);
            useDisplayNames = StringUtil.t(this.connection.ns("usedisplaynames"), false);
            this.useSimpleNames = StringUtil.t(this.connection.ns("usesimplenames"), false);
            // tables is lowercased so that the Contains check in AddRecord can compare it with the
            // lowercased name; a null value is left null.
            this.tables = this.connection.ns("tables");
            if ((this.tables != null))
            {
                this.tables = this.tables.ToLower();
            }

            ((Dispatcher) resultSet).Hn(profile.CreateStringReader(), requestParams, this);
        }

        public string GetDescription()
        {
            DescriptionBuilder sb = new DescriptionBuilder();
            sb.qD("<rsb:info                     desc='Executes a stored procedure.'>");
            sb.qD("<input name='*'               desc='Inputs may vary for various operations.' />");
            sb.qD("<output name='tablename'           desc='Displayed table name.' />");
            sb.qD("<output name='internaltablename'   desc='Internal table name.' />");
            sb.qD("<output name='basetemplate'        desc='Base template for the table.' />");
            sb.qD("</rsb:info>");

            return sb.ToString();
        }

        public void AddRecord(ClientSettings row)
        {
            string table = row.ns("displayname");
            if ((StringUtil.Na(table) || !this.useDisplayNames))
            {
                table = row.ns("entityset");
            }

            // A repeated name gets a count suffix before StringUtil.NG or Nj is applied; if the
            // stored count is 1, the second Contact becomes Contact2.
            if ((this.tableCounts.ContainsKey(table)))
            {
                string key = table;
                int count = (int) tableCounts.u(key);
                count++;
                table = "" + table + count;
                tableCounts.S(key);
                tableCounts.u(key, count);
            }
            else
            {
                tableCounts.u(table, 1);
            }

            if ((this.useSimpleNames))
            {
                table = StringUtil.NG(table);
            }
            else
            {
                table = StringUtil.Nj(table);
            }

            context.aR("tablename", table);
            context.aR("internaltablename", row.ns("entityset"));
            // The filter is a substring test on the lowercased tables text, so account passes when
            // tables holds accountlist; with no filter set, every table is written.
            if ((StringUtil.Na(this.tables) || this.tables.Contains(table.ToLower())))
            {
                context.Ks();
            }
        }
    }

    /// <summary>
    /// Reads the _connection settings from the language.service object and copies url and user into
    /// a new query object, along with crmversion from EndpointBuilder.Q and getonlinests set to
    /// true. StsUrlCollector then performs the lookup. A single row is written, with STSUrl left
    /// empty when nothing came back.
    /// </summary>
    internal class GetStsUrlCommand : IConnector
    {
        public string GetDescription()
        {
            DescriptionBuilder sb = new DescriptionBuilder();
            sb.qD("<rsb:info title='GetSTSUrl'  description='Set GetSTSUrl of CRM Online or 2011 IDF.'>");
            sb.qD("<output name='STSUrl'        desc='STSURL for the CRM instance.'/>");
            sb.qD("</rsb:info>");

            return sb.ToString();
        }

        public void Execute(ConnectorContext resultSet)
        {
            //Initialize the connection
            var service = (LanguageService) resultSet.nv("language.service");
            var connection = service.KC("_connection");

            var queryObject = resultSet.Ke();
            queryObject.Io("url", connection.ns("url"));
            queryObject.Io("user", connection.ns("user"));
            queryObject.Io("crmversion", EndpointBuilder.Q(connection));
            queryObject.Io("getonlinests", "true");

            StsUrlCollector sts = new StsUrlCollector();
            sts.LoadStsUrl(resultSet, queryObject);
            resultSet.aR("STSUrl", sts.StsUrl);
            resultSet.Ks();
        }
    }
}
