/*
 * Runs a select against one table and writes each result row, adding mapped option values and a
 * combined key. Execute sends three requests in order and reuses Rows for each. The first resolves
 * the entity set name. The second collects column metadata into ColumnDefs and into cache: request
 * parameters. The third runs the query itself, as FetchXML built here, as FetchXML supplied as
 * input, or through the query expression reader. ColumnDefs is not cleared in Execute, so it keeps
 * growing across calls on the same instance.
 */
using System;
using System.Linq;

namespace CrmConnector
{
    internal class FetchXmlSelectCommand : CrmRequestBuilder, IConnector, IOperationCallback
    {
        /// <summary>
        /// Used by all three requests and cleared before each one, so each loop only sees the rows
        /// from the request just made.
        /// </summary>
        internal ObjectList Rows = new ObjectList();
        /// <summary>
        /// Keeps only the columns that need work on output: renamed columns when display or simple
        /// names are on, and otherwise columns that have option values or are marked as keys.
        /// </summary>
        internal ObjectList ColumnDefs = new ObjectList();

        /**
         * Called once for each row returned by the request being executed.
         * @param row an Object containing values for the row.
         */
        public void AddRecord(ClientSettings row)
        {
            // Rows must be EntityAdapter instances; what is stored is the object returned by c().
            DataRow criteria = ((EntityAdapter) row).c();
            this.Rows.Add(criteria);
        }

        public void Execute(ConnectorContext resultSet)
        {
            // Initialize the connection
            Initialize(resultSet);

            var service = (LanguageService) resultSet.nv("language.service");
            // The _query settings supply limit, isJoin, the JOIN entries, AGGREGATE, FetchXML and
            // the MSCRM entries read further down.
            ClientSettings queryObject = service.KC("_query");
            bool useDisplayNames = StringUtil.t(connection.ns("usedisplaynames"), false);
            bool useSimpleNames = StringUtil.t(connection.ns("usesimplenames"), false);
            DeploymentProfile profile = DeploymentProfile.Create(deploymentType);
            ApplySecurityContext(profile);

            //determine the table being queried
            this.Rows.Clear();
            requestParams.Io("tablename", resultSet.no("Table"));
            ((Dispatcher) resultSet).Hn(new FetchRequestBuilder(), requestParams, this);
            for (int i = 0; i < this.Rows.u(); i++)
            {
                var metadata = (DataRow) Rows.O(i);
                if (metadata.x("tablename").ToLower().Equals(resultSet.no("Table").ToLower()))
                {
                    // A match sets both entityset and query:table to the same name passed through
                    // GetCaseSensitiveName.
                    requestParams.Io("entityset", GetCaseSensitiveName(metadata.x("internaltablename")));
                    requestParams.Io("query:table", GetCaseSensitiveName(metadata.x("internaltablename")));
                    break;
                }
            }

            if (StringUtil.Na(requestParams.ns("entityset")))
            {
                requestParams.Io("entityset", GetCaseSensitiveName(resultSet.no("table")));
                requestParams.Io("query:table", GetCaseSensitiveName(resultSet.no("table")));
            }

            // UseNameForPickListValue defaults to true. It decides whether joins ask for picklist
            // values and whether option values are mapped through MapOptionValue on output. It is
            // separate from the usedisplaynames connection flag read earlier.
            var usedisplaynames = StringUtil.t(connection.ns("UseNameForPickListValue"), true);
            var keyColumns = "";
            var keyColumnName = "";

            //column info
            this.Rows.Clear();
            ((Dispatcher) resultSet).Hn(new ColumnQueryCommand(), requestParams, this);
            for (int j = 0; j < this.Rows.u(); j++)
            {
                var metaData = (DataRow) Rows.O(j);
                var column = new ConnectionSettings();
                column.Kind = metaData.x("datasourcedatatype").ToLower();
                column.Caller = metaData.x("internalcolumnname").ToLower();
                column.Domain = metaData.x("columnname").ToLower();
                column.Username = metaData.x("values");
                // Metadata names are lowercased before comparing, so a column counts as renamed
                // only when its internal and display names really differ.
                if ((useDisplayNames || useSimpleNames) && !column.Caller.Equals(column.Domain))
                {
                    ColumnDefs.Add(column);
                }
                else if (!StringUtil.Na(column.Username) || metaData.x("iskey").Equals("true"))
                {
                    ColumnDefs.Add(column);
                }

                string cacheName = metaData.x("internalcolumnname");
                // Composite names holding ColumnSeparator get no cache entry. For Lookup, Owner or
                // Customer columns whose name ends in _id, the span passed to NameMatcher.c stops
                // three characters short of the end, the length of _id, before the type is stored
                // under cache: plus that name.
                if (!cacheName.Contains(ColumnSeparator))
                {
                    if ((metaData.x("datasourcedatatype").Equals("Lookup") || metaData.x("datasourcedatatype").Equals("Owner") || metaData.x("datasourcedatatype").Equals("Customer")) && cacheName.ToLower().EndsWith("_id"))
                    {
                        cacheName = NameMatcher.c(cacheName, 0, cacheName.Length - 3);
                    }

                    requestParams.Io("cache:" + cacheName, metaData.x("datasourcedatatype"));
                }

                // If several columns are marked as keys, the last one seen sets keyColumns and
                // keyColumnName.
                if (metaData.x("iskey").Equals("true"))
                {
                    keyColumns = column.Caller;
                    keyColumnName = column.Domain;
                }
            }

            // Default operations
            int pageSize = 5000;
            // The page size starts at 5000 and is replaced by the StringUtil.NQ result for a
            // pagesize connection setting.
            if (!StringUtil.Na(connection.ns("pagesize")))
            {
                pageSize = StringUtil.NQ(connection.ns("pagesize"));
            }

            int top = 5000;
            if (!StringUtil.Na(queryObject.ns("limit")))
            {
                top = StringUtil.NQ(queryObject.ns("limit"));
                requestParams.Io("top", queryObject.ns("limit"));
            }

            // If NQ gives 100 for a limit and the page size is 5000, pagesize is sent as 100 when
            // no pagecount parameter is set; a limit of 0, or one at least as large as the page
            // size, leaves pagesize alone.
            if (StringUtil.Na(requestParams.ns("pagecount")) && top > 0 && top < pageSize)
            {
                requestParams.Io("pagesize", "" + top);
            }

            // v picks the FetchXML path; the query expression reader is used only when QueryMethod
            // reads queryexpression in any case.
            var v = true;
            if (!StringUtil.Na(connection.ns("QueryMethod")) && connection.ns("QueryMethod").ToLower().Equals("queryexpression"))
            {
                v = false;
            }

            var entityName = "";
            var joinedTable = "";
            var leftJoinField = "";
            var rightJoinField = "";
            var isJoin = StringUtil.t(queryObject.ns("isJoin"), false);
            var isAggregate = (StringUtil.Na(queryObject.ns("AGGREGATE")) ? false : true);

            // The query is built here when StringUtil.Na returns true for resultSet.no("");
            // otherwise that value is taken as the full FetchXML.
            if (StringUtil.Na(resultSet.no("")))
            {
                if (v)
                {
                    var joinXML = "";
                    if (isJoin)
                    {
                        entityName = requestParams.ns("entityset").ToLower();
                        joinedTable = queryObject.ns("JoinTable").ToLower();
                        string leftCriteria = queryObject.ns("JOIN_CRITERIA_LEFT").ToLower();
                        string rightCriteria = queryObject.ns("JOIN_CRITERIA_RIGHT").ToLower();
                        string joinType = queryObject.ns("JoinType").ToLower();

                        // The join criteria may name the two tables in either order. With entity
                        // account joined to contact on account.accountid and
                        // contact.parentcustomerid, leftJoinField becomes accountid and
                        // rightJoinField becomes parentcustomerid. Criteria naming neither table
                        // throw ExecuteSelectException.
                        if (leftCriteria.StartsWith(entityName) && rightCriteria.StartsWith(joinedTable))
                        {
                            leftJoinField = leftCriteria.Replace(entityName + ".", "");
                            rightJoinField = rightCriteria.Replace(joinedTable + ".", "");
                        }
                        else if (leftCriteria.StartsWith(joinedTable) && rightCriteria.StartsWith(entityName))
                        {
                            rightJoinField = leftCriteria.Replace(joinedTable + ".", "");
                            leftJoinField = rightCriteria.Replace(entityName + ".", "");
                        }
                        else
                        {
                            throw ExceptionFactory.u("ExecuteSelectException", "The table specified in the JOIN criteria does not match the tables in the JOIN.", new object[0]);
                        }

                        joinXML = "    <link-entity from='" + rightJoinField + "' intersect='true' name='" + joinedTable + "' to='" + leftJoinField + "' visible='true' ";

                        // Inner and natural joins add nothing more and left and left outer joins
                        // add link-type outer; any other join type is rejected with its name in
                        // upper case.
                        if (NameMatcher.J(joinType, "inner") || NameMatcher.J(joinType, "natural"))
                        {
                            joinXML = joinXML + ">\r\n";
                        }
                        else if (NameMatcher.J(joinType, "left") || NameMatcher.J(joinType, "left outer"))
                        {
                            joinXML = joinXML + "link-type='outer'>\r\n";
                        }
                        else
                        {
                            var exceptionCode = "ExecuteSelectException";
                            var message = "{0} JOIN is not supported in the current version.";
                            object[] args = new object[1];
                            args[0] = joinType.ToUpper();
                            throw ExceptionFactory.u(exceptionCode, message, args);
                        }

                        // JOIN_QUERY is inserted as raw text inside the link-entity.
                        joinXML = joinXML + queryObject.ns("JOIN_QUERY");
                        joinXML = joinXML + "    </link-entity>\r\n";

                        if (usedisplaynames)
                        {
                            requestParams.Io("usepicklistvalue", "true");
                        }
                    }

                    // The AGGREGATE text is placed as raw attributes on the fetch element, and the
                    // query's FetchXML part plus any link-entity go inside the entity element.
                    string fetchXML = "<fetch version=\"1.0\" output-format=\"xml-platform\" mapping=\"logical\" distinct=\"false\" " + queryObject.ns("AGGREGATE") + " >\r\n  <entity name=\"" + requestParams.ns("entityset") + "\">\r\n" + queryObject.ns("FetchXML") + joinXML + "  </entity>\r\n</fetch>";
                    requestParams.Io("", fetchXML);

                    //Execute the query
                    this.Rows.Clear();
                    ((Dispatcher) resultSet).Hn(profile.CreateIdReader(), requestParams, this);
                }
                else
                {
                    requestParams.Io("select", queryObject.ns("MSCRMSelect"));
                    requestParams.Io("query", queryObject.ns("MSCRMQuery"));
                    requestParams.Io("orderby", queryObject.ns("MSCRMOrderBy"));

                    //Execute the query
                    this.Rows.Clear();
                    ((Dispatcher) resultSet).Hn(profile.CreateOrgReader(), requestParams, this);
                }
            }
            else
            {
                //set criteria to fetch xml
                string fetchXML = resultSet.no("");
                // Supplied FetchXML must contain an entity element for the resolved entity set,
                // with the name in either double or single quotes; the match is made against the
                // lowercased FetchXML text.
                if ((fetchXML.ToLower().IndexOf("<entity name=\"" + requestParams.ns("entityset") + "\">") < 0) && fetchXML.ToLower().IndexOf("<entity name='" + requestParams.ns("entityset") + "'>") < 0)
                {
                    var exceptionCode = "ExecuteSelectException";
                    var message = "The FetchXML specified does not correspond to the {0} table selected. Select data from the same table as the FetchXML is designed to return data from.";
                    object[] args = new object[1];
                    args[0] = resultSet.no("table");
                    throw ExceptionFactory.u(exceptionCode, message, args);
                }

                requestParams.Io("", fetchXML);

                //Execute the query
                this.Rows.Clear();
                ((Dispatcher) resultSet).Hn(profile.CreateIdReader(), requestParams, this);
            }

            //Serialize the results
            for (int w = 0; w < this.Rows.u(); w++)
            {
                var queryCriteria = (DataRow) Rows.P(w);
                DataRow row = ((EntityAdapter) resultSet.Kl()).c();

                // For joins, each key loses its crm: prefix and gets a table prefix. Keys for the
                // joined table become jointable_field, with the referenced key renamed id. Every
                // other key becomes tablename_field, with the table's own id field or the left
                // join field renamed id. Only value.O(0) is written for each key, converted with
                // ToString.
                if (isJoin)
                {
                    string tablename = requestParams.ns("entityset");
                    string jointable = queryObject.ns("JoinTable").ToLower();
                    var values = queryCriteria.B();
                    var metaEnum = StringUtil.bs(values);

                    while (metaEnum.nD())
                    {
                        var key = (string) metaEnum.KZ();

                        var value = (ObjectList) values.u(key);

                        key = StringUtil.d(key, "crm:", "");

                        // In legacy mode, fields of the joined table are recognised by the
                        // leftJoinField_ prefix, excluding leftJoinField_id; otherwise they are
                        // recognised by the jointable_ prefix. For example,
                        // contact_parentcustomerid becomes contact_id when rightJoinField is
                        // parentcustomerid.
                        bool aliasFilter = key.StartsWith(leftJoinField + "_") && !NameMatcher.J(key, leftJoinField + "_id") && useLegacyTypeMap;

                        if (aliasFilter)
                        {
                            key = StringUtil.d(key, leftJoinField + "_", "");

                            string referencedFilter = (StringUtil.Na(rightJoinField) ? (jointable + "id") : rightJoinField);
                            if (NameMatcher.J(key, referencedFilter))
                            {
                                key = "id";
                            }

                            row.aj(jointable + "_" + key, value.O(0).ToString());
                        }
                        else if (key.StartsWith(jointable + "_") && !useLegacyTypeMap)
                        {
                            key = StringUtil.d(key, jointable + "_", "");

                            string referencedFilter = (StringUtil.Na(rightJoinField) ? (jointable + "id") : rightJoinField);
                            if (NameMatcher.J(key, referencedFilter))
                            {
                                key = "id";
                            }

                            row.aj(jointable + "_" + key, value.O(0).ToString());
                        }
                        else
                        {
                            string referencedKeyFilter = tablename + "id";
                            if (NameMatcher.J(key, referencedKeyFilter) || NameMatcher.J(key, leftJoinField))
                            {
                                key = "id";
                            }

                            row.aj(tablename + "_" + key, value.O(0).ToString());

                            // For aggregate joins, the whole source row is passed to w again after
                            // each key that is not a join key.
                            if (isAggregate)
                            {
                                row.w(queryCriteria.B());
                            }
                        }
                    }
                }
                else
                {
                    row.w(queryCriteria.B());
                }

                for (int i = 0; i < this.ColumnDefs.u(); i++)
                {
                    var metaColumn = (ConnectionSettings) ColumnDefs.P(i);
                    // A column is written only when the row has a value for its Caller, under
                    // StringUtil.NU of its Domain; option values are mapped only when
                    // usedisplaynames is true and the column has Values text.
                    if (!StringUtil.Na(queryCriteria.x(metaColumn.Caller)))
                    {
                        if (usedisplaynames && !StringUtil.Na(metaColumn.Username))
                        {
                            resultSet.aR(StringUtil.NU(metaColumn.Domain), CrmRequestBuilder.MapOptionValue(metaColumn.Kind, queryCriteria.x(metaColumn.Caller), metaColumn.Username));
                        }
                        else
                        {
                            resultSet.aR(StringUtil.NU(metaColumn.Domain), queryCriteria.x(metaColumn.Caller));
                        }
                    }
                }

                // combine the parts of a composite key into one value
                if (keyColumns.Contains(CrmRequestBuilder.ColumnSeparator))
                {
                    // When the key's internal name holds ColumnSeparator, each part is looked up
                    // in the row and the values are joined with ValueSeparator; parts with values
                    // X and Y give X, then ValueSeparator, then Y.
                    string[] idFields = StringUtil.Ux(keyColumns, CrmRequestBuilder.ColumnSeparator);
                    string idValue = "";
                    for (int i = 0; i < idFields.Length; i++)
                    {
                        if (i != 0)
                        {
                            idValue = idValue + CrmRequestBuilder.ValueSeparator;
                        }

                        idValue = idValue + queryCriteria.x(idFields[i]);
                    }

                    resultSet.aR(StringUtil.NU(keyColumnName), idValue);
                }

                // rows@next is copied onto every output row, not only the last one.
                resultSet.aR("rows@next", queryCriteria.x("rows@next"));
                resultSet.Ks();
            }
        }

        /// <summary>
        /// Returns a fixed rsb:info block listing callerid and a wildcard as inputs, and id and a
        /// wildcard as outputs.
        /// </summary>
        public string GetDescription()
        {
            DescriptionBuilder sb = new DescriptionBuilder();
            sb.qD("<rsb:info                     desc='Executes a stored procedure.'>");
            sb.qD("<input name='callerid'        desc='Caller Id.' />");
            sb.qD("<input name='*'               desc='Inputs may vary for various operations.' />");
            sb.qD("<output name='id'             desc='Id of the returned entity.' />");
            sb.qD("<output name='*'              desc='Entities may be returned with many values.' />");
            sb.qD("</rsb:info>");

            return sb.ToString();
        }
    }
}
