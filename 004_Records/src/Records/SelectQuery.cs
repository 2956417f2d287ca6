/*
 * Prepares a query text for a server and drives up to three steps from the PushSchema and PushData
 * flags. In a schema-only step, rows are scanned into the SchemaList. In the first data page, the
 * select list is rebuilt and rows are scanned again. Every data page then runs the data query with
 * this object passed to cdr.i. ScanRow builds the schema, while GetAlias, IsPlainName and
 * GetTableName pick apart query text. The static schemaColumns carries the CommandBase.p result
 * from the schema steps to the data step, and errors go through CommandBase.l before a
 * PluginException is thrown.
 */
using System;

namespace Records
{
    /// <summary>
    /// The select procedure.
    /// </summary>
    internal class SelectQuery : CommandBase, ICommand, IRowWriter
    {
        private IRequest context = null;
        private SchemaList schema = null;
        /// <summary>
        /// Because this field is static, columns set on an earlier call are still present when a
        /// later data page (PushedRows not zero) skips the schema steps and reads them in the
        /// mapping loop.
        /// </summary>
        private static ResultList<ResultRow> schemaColumns;
        /// <summary>
        /// pushedRows is added into the rows@next token by WriteNextPage; limit is compared against
        /// -1 by the LIMIT rewrite and is appended to that token.
        /// </summary>
        int pushedRows = 0;
        int limit = 0;

        public void Execute(IRequest context)
        {
            this.context = context;
            schema = new SchemaList ();
            this.d(this);
            cdr = new ResultFormatter (this.context);
            ValueMap args = new ValueMap();
            ValueMap aggMap = new ValueMap();
            CommandBase.s(this.context, cds);

            if (ArgumentHelper.g()) {
                ArgumentHelper.je(this.context, null);
                cds.Pc("UsePlatformHTTPClient=true");
            }
            
            string server = this.context.Dq("server");
            string query = this.context.Dq("n1qlQuery");
            string tableName = this.context.Dq("TableName");

            // Without a TableName, the name is taken from the query text by GetTableName.
            if (ArgumentHelper.Md(tableName)) {
                tableName = GetTableName(query);
            }
            // If the backticked name is absent, every occurrence of the bare name is wrapped, so
            // SELECT * FROM beer becomes SELECT * FROM `beer`. Later steps search for " `name` "
            // and build META(`name`), so they depend on this wrapping.
            if (query.IndexOf("`" + tableName + "`") < 0) {
                query = query.Replace(tableName, "`" + tableName + "`");
            }
            
            string selectColumns = this.context.Dq("SelectColumns");
            string selectAliases = this.context.Dq("SelectAliases");
            bool pushSchema = ArgumentHelper.ee(this.context.Dq("PushSchema"), false);
            bool pushData = ArgumentHelper.ee(this.context.Dq("PushData"), false);
            bool detectDataTypes = ArgumentHelper.ee(this.context.Dq("DetectDataTypes"), false);

            int rowScanDepth = ArgumentHelper.i (this.context.Dq("RowScanDepth"), 100);
            this.limit = ArgumentHelper.i (this.context.Dq("Limit"), -1);
                                        
            try 
            {
                cds.PO (CommandBase.v (server, CommandBase.cdo));
                cds.g ("application/xml");
                
                this.cdr.J(true);
                this.cdr.MU('.');

                ResultList<ResultRow> rows = new ResultList<ResultRow> ();
                // In the schema-only case, schemaColumns is cleared first. At most rowScanDepth
                // rows are then scanned with the table prefix stripped, and the collected schema
                // is passed to CommandBase.p with false as its last argument.
                if (pushSchema && !pushData) {
                    schemaColumns = null;
                    this.cdr.v(null, "/results", true);
                    
                    cds.Pe(query);
                    cds.Pf (cds.n());
                    CommandBase.Q(this.context, cds);
                    
                    rows = this.cdr.J();
                    for (int i = 0; i < rowScanDepth && i < rows.g (); i++) {
                        this.ScanRow(rows.g (i), pushData);
                    }

                    schemaColumns = CommandBase.p (this.context, schema, !pushSchema);
                }
                if (pushData) {
                    pushedRows = ArgumentHelper.MJ (this.context.Dq("PushedRows"));
                    // The select list is rebuilt and the schema rescanned only on the first page
                    // with PushSchema set; later pages reuse schemaColumns as they stand.
                    if (pushSchema && pushedRows == 0) {
                        bool hasId = false;
                        args = new ValueMap ();

                        string[] tokens = ArgumentHelper.O(selectColumns, true, ',');
                        string[] aliasTokens = ArgumentHelper.O(selectAliases, true, ',');

                        selectColumns = "";
                        // The alias-aware rebuild runs when the column and alias lists have equal
                        // length and the first column is not *, or whenever the first alias is *.
                        // Otherwise the list is cut from the query between "SELECT " and " FROM ".
                        // For example, columns a,b with the single alias x differ in length, so
                        // the query's own list is used.
                        if (!((tokens.Length != aliasTokens.Length ||  tokens[0].Equals("*")) && !aliasTokens[0].Equals("*")))
                        {
                            for (int i = 0; i < tokens.Length; i++) {

                                // The comparison ignores case, so an alias ID for column id counts
                                // as no alias.
                                bool hasAlias = i < aliasTokens.Length && !aliasTokens[i].Equals("*") && !aliasTokens[i].ToLower().Equals(tokens[i].ToLower());
                                if (!selectColumns.Equals("")) {
                                    selectColumns += ",";
                                }
                                string name = ArgumentHelper.Wq(ArgumentHelper.Wl(tokens[i]));
                                string aliasName = ArgumentHelper.Wq(ArgumentHelper.Wl(aliasTokens[i]));
                                int columnIndex = CommandBase.R(schemaColumns, name);
                                // Only the first column named id, in any case, becomes the
                                // document key expression META(`table`).id AS id; any later id
                                // column takes the normal branch.
                                if (!hasId && name.ToLower().Equals("id"))
                                {
                                    hasId = true;
                                    tokens[i] = "META(`" + tableName + "`).id AS id";
                                } else {
                                    // An aliased column becomes "name AS " plus
                                    // CommandBase.O(alias), a column found in schemaColumns takes
                                    // its stored ColumnName, and anything else goes through
                                    // CommandBase.h.
                                    tokens[i] = hasAlias ? name + " AS " + CommandBase.O(aliasName) : columnIndex > -1 ? schemaColumns.g(columnIndex).Kr("ColumnName") : CommandBase.h(name);
                                }
							
                                if (name.IndexOf("[") == 0 && name.IndexOf("]") == name.Length - 1) {

                                    name = StringUtil.h(name, 1);
                                    name = StringUtil.d(name, 0, name.Length - 1);
                                }
							
                                // The /results/ key uses the alias, or else the name, unchanged
                                // when that text has no underscore. Otherwise the key starts just
                                // past the last dot of the alias, or just past the last underscore
                                // of the name.
                                String key = "/results/" + (hasAlias ? (aliasName.IndexOf("_") < 0 ? aliasName : StringUtil.h(aliasName, aliasName.LastIndexOf(".") + 1)) : (name.IndexOf("_") < 0 ? name : StringUtil.h(name, name.LastIndexOf("_") + 1)));

                                args.e(key, hasAlias ? aliasName : name);
                                selectColumns += tokens[i];

                            }
                        } else {
                            selectColumns = StringUtil.d (query, query.IndexOf("SELECT ") + "SELECT ".Length, query.IndexOf(" FROM "));
                        }
					
                        // When types are not detected and the list is explicit, the schema comes
                        // straight from the select expressions and no rows are scanned.
                        // aliasCounter restarts so that generated names begin at $1.
                        if (!detectDataTypes && !selectColumns.Equals("*")) {
                            this.aliasCounter = 0;
                            string[] columns = ArgumentHelper.O(selectColumns.Replace("`", ""), true, ',');
                            for (int i = 0; i < columns.Length; i++) {
                                schema.Add(new SchemaColumn(GetAlias(columns[i]), ""));
                            }
                        } else {
                            if (ArgumentHelper.ee(this.context.Dq(""), false)) {
                                if (query.IndexOf("LIMIT") > -1 && (this.limit == -1 || rowScanDepth < this.limit)) {
                                    query = query.Substring(0, query.IndexOf("LIMIT")) + "LIMIT " + rowScanDepth;
                                }
                                cds.Pe (query);
                            } else {
                                // tableName.Length + 4 is the length of the " `name` " marker (8
                                // for beer), so the clause starts just after the table reference.
                                // LIMIT and OFFSET parts are cut off, a USE KEYS query keeps no
                                // clause, and rowScanDepth is passed to CommandBase.q separately.
                                string clause = StringUtil.h (query, query.IndexOf(" `" + tableName + "` ") + tableName.Length + 4);
                                if (clause.IndexOf("LIMIT") > -1) {
                                    clause = StringUtil.d (clause, 0, clause.IndexOf("LIMIT"));
                                }
                                if (clause.IndexOf("OFFSET") > -1) {
                                    clause = StringUtil.d (clause, 0, clause.IndexOf("OFFSET"));
                                }
                                if (clause.IndexOf("USE KEYS") > -1) {
                                    clause = "";
                                }

                                // Position 7 is the length of "SELECT ", so selectList runs from
                                // there up to " FROM".
                                string selectList = StringUtil.d(query, 7, query.IndexOf(" FROM"));
                                cds.Pe (CommandBase.q (tableName, selectList, clause , rowScanDepth));
                            }

                            this.cdr.v(args, "/results", true);
                            cds.Pf (cds.n());
                            CommandBase.Q(this.context, cds);

                            ResultList<ResultRow> pushResults = this.cdr.J();
                            for (int i=0; i < rowScanDepth && i < pushResults.g(); i++) {
                                // PushSchema is true on this path, so strip is false and field
                                // names keep no table prefix.
                                this.ScanRow (pushResults.g(i), pushData, !pushSchema);
                            }
                        }
						
                        // Unlike the schema-only call, this call passes true to CommandBase.p.
                        schemaColumns = CommandBase.p (this.context, schema, pushSchema);
					
                    }

                    // Every data page builds a fresh formatter and mapping from schemaColumns, and
                    // keeps only the columns whose names CommandBase.n finds among the
                    // SelectAliases.
                    args.Clear();
                    this.cdr = new ResultFormatter (this.context);
                    this.cdr.J(true);
                    this.cdr.MU('.');
                    using (ResultEnumerator<ResultRow> columnRows = schemaColumns.R())
                    {
                        while (columnRows.MoveNext()) {
                            ResultRow row = columnRows.Current;
                            string columnName = row.Kr("ColumnName");
                            if (CommandBase.n(ArgumentHelper.O(selectAliases, true, ','), columnName, false) > -1)
                            {
                                string qualifier = row.Kr("other:LeafName");
                                string alias = row.Kr("other:DefaultAlias");
                                // The key uses the LeafName when StringUtil.R accepts it together
                                // with the DefaultAlias, and the alias otherwise. Aggregate
                                // columns are also listed in aggMap, which is handed to cdr.l.
                                string key = "/results/" + (StringUtil.R (qualifier, alias) ? qualifier : alias);
                                args.e(key, columnName);

                                if (ArgumentHelper.ee(row.Kr("other:IsAggregate"), false)) {
                                    aggMap.e(key, columnName);
                                }
                            }
                        }
                    }

                    // The result count maps to rows@next, which is the token WriteNextPage later
                    // rewrites with pushedRows and limit added.
                    args.e ("/metrics/resultCount/", "rows@next");

                    this.cdr.l(aggMap);
                    this.cdr.v(args, "/results", false);
					
                    cds.Pe (query);
                    cds.Pf (cds.n());
                    CommandBase.Q(this.context, cds);
                    this.cdr.i (this);
                    this.cdr.d();


                    // A schema name whose exact spelling is missing from the metadata, but whose
                    // lower-case form exists, gets an extra entry under the exact name. For
                    // example, City is added with the value stored under city.
                    ValueMap metadataColumns = new ValueMap(this.context.Dr().DI());
                    using (ResultEnumerator<ResultRow> columnRows = schemaColumns.R())
                    {
                        while (columnRows.MoveNext()) {
                            ResultRow row = columnRows.Current;
                            if (!metadataColumns.ContainsKey (row.Kr ("ColumnName")) && metadataColumns.ContainsKey(row.Kr("ColumnName").ToLower()))
                            {
                                this.context.Dr().DI().Add(row.Kr("ColumnName"), metadataColumns.T(row.Kr("ColumnName").ToLower()));
                            }
                        }
                    }
                }
			
            }
            catch (Exception ex)
            {
                CommandBase.l(this.context, cds, ex);
                throw new PluginException(ex);
            }
        }
	
        /// <summary>
        /// Gets a alias for an expression if it exists.
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        private string GetAlias(string str)
        {
            // The alias is narrowed in three cuts with StringUtil.h: from just past " AS ", from
            // just past the last space, and from just past the last dot. A result containing
            // brackets, parentheses or a colon is replaced by "$" plus the incremented
            // aliasCounter, so COUNT(*) becomes $1 after a reset.
            string alias = str.Trim();
			
            if (alias.IndexOf(" AS ") > -1) {
                alias = StringUtil.h(alias, alias.IndexOf(" AS ") + " AS ".Length);
            }
            if (alias.IndexOf(" ") > -1) {
                alias = StringUtil.h(alias, alias.LastIndexOf(" ") + 1);
            }
            if (alias.IndexOf(".") > -1) {
                alias = StringUtil.h(alias, alias.LastIndexOf(".") + 1);
            }
			
            if (!this.IsPlainName(alias)) {
                aliasCounter++;
                alias = "$" + aliasCounter;
            }
			
            // A [] suffix is added when the original expression has [], has [ and : and ], or
            // contains AGG(. For example, ARRAY_AGG(x) becomes $2[] if it is the second generated
            // name.
            if (str.IndexOf("[]") > -1 || (str.IndexOf("[") > -1 && str.IndexOf(":") > -1 && str.IndexOf("]") > -1) || str.IndexOf("AGG(") > -1) {
                alias += "[]";
            }
            return alias;
        }
	
        /// <summary>
        /// Verifies that a string contains no brackets, parentheses or colons.
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        private bool IsPlainName(string str)
        {
            // The method returns false at the first [, ], (, ) or colon it meets. An empty string
            // has nothing to reject and yields true; a[0] gives false and name gives true.
            char[] chars = str.ToCharArray();

            foreach (char c in chars)
            {
                switch(c)
                {
                    case '[':
                    case ']':
                    case '(':
                    case ')':
                    case ':':
                    {
                        return false;
                    }
                    default:
                    {
                        break;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Attempts to find a table name from a query in case one is not given.
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        private string GetTableName(string str)
        {

            // The cut starts just past the first "FROM " and ends at the next space in the
            // remainder, and then all backticks are removed.
            string tableName = StringUtil.h(str, str.IndexOf("FROM ") + "FROM ".Length);
            tableName = StringUtil.d (tableName, 0, tableName.IndexOf(" ")).Replace("`", "");

            return tableName;
        }

        private void ScanRow(ResultRow row, bool push)
        {
            // The two-argument form always strips the "TableName." prefix.
            this.ScanRow(row, push, true);
        }
	
        private void ScanRow(ResultRow row, bool push, bool strip)
        {
            string tableName = context.Dq("TableName");
            // With strip set, only fields under "TableName." are requested from CommandBase.n, and
            // prefix.Length is the offset later passed to StringUtil.h to form the column name.
            string prefix = strip ? tableName + ".": "";
            object [] names = CommandBase.n(row, prefix + "*");
            ResultList<string> collapsedKeys = new ResultList<string> ();
            foreach (object name in names) {
                string fieldName = name.ToString();

                // On push scans, names containing a colon are skipped entirely and never enter the
                // schema.
                if (push && fieldName.IndexOf(":") > -1) {
                    continue;
                }
                string column = StringUtil.h(fieldName, prefix.Length);

                string dataType = "";

                bool detectDataTypes = ArgumentHelper.ee(context.Dq("detectdatatypes"), true);

                // A field that CommandBase.O rejects is recorded with a [] suffix and no type.
                // Otherwise row.KC(true) runs before the field is read, and the value is kept as a
                // type only when detection is on and the value is not empty.
                if (!CommandBase.O (row, fieldName)) {
                    column += "[]";
                    dataType = "";
                } else {
                    row.KC(true);
                    dataType = detectDataTypes && !ArgumentHelper.Md(row.Kr(fieldName)) ? row.Kr(fieldName) : "";
                }

                // When detection is on, a column seen again gets "|" plus the new dataType
                // appended, so types from several rows accumulate in one text. A new column is
                // added with its first type.
                int index = this.schema.Q(column);
                if (index > -1) {
                    if (detectDataTypes) {
                        this.schema.l (index).n(this.schema.l(index).B() + "|" + dataType);
                    }
                } else {
                    this.schema.T(new SchemaColumn(column, dataType));
                }

                // Each column is rewritten with the digit pattern and the ".0." replacement, and
                // any distinct result that differs from the column is kept once.
                string arrayCollapse = ArgumentHelper.T(column, ".[\\d]+." , ".0.");
                if (!arrayCollapse.Equals(column) && collapsedKeys.IndexOf(arrayCollapse) < 0) {
                    collapsedKeys.Add(arrayCollapse);
                }
            }

            using (ResultEnumerator<string> keys = collapsedKeys.R())
            {
                while (keys.MoveNext()) {
                    string key = keys.Current;
                    // Turning ".0." back into "." maps tags.0.name to tags.name. A schema entry
                    // with that name receives the collapsed key through p.
                    string arraykey = key.Replace(".0.", ".");
                    int arrayIndex = this.schema.Q(arraykey);
                    if (arrayIndex > -1) {
                        this.schema.l (arrayIndex).p (key);
                    }
                }
            }
        }
	
        public void WriteNextPage(IRequest results)
        {
            // The addition happens before the string joining: if MJ yields 50, pushedRows is 100
            // and limit is -1, the token becomes 150|-1.
            results.Dr().Yz("rows@next" , ArgumentHelper.MJ (results.Dr().Kr("rows@next")) + pushedRows + "|" + this.limit);
            results.DK();
        }

        public string GetDescription()
        {
            string to = BuildDescription ();
            return to;
        }

        protected internal virtual string BuildDescription()
        {
            string to = "<rsb:info desc='Gets fields from the specified bucket on the Couchbase server.'>"+CommandBase.g+"<input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' /><input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/><input name=Server                desc='The address of the Couchbase server.'/><input name=TableName             desc='The table (bucket) to get the columns (fields) for.' /><input name=n1qlQuery             desc='The N1QL query to use to list the columns.' /><input name=DetectDataTypes       desc='Whether or not to determine data types of columns.' /><input name=RowScanDepth          desc='The number of documents to scan to determine column names.' /><input name=SelectColumns         desc='The columns being selected.' /><input name=PushSchema            desc='Whether or not to push the table schema from results.' /><input name=PushData              desc='Whether or not to push the table data from results.' /><output name=rows@next            desc='The next page token of current result page.' /><output name=*                    desc='Entities may be returned with many values.'/></rsb:info>";
            return to;
        }

        /// <summary>
        /// aliasCounter numbers the generated $ aliases and is reset only before the
        /// select-expression schema loop.
        /// </summary>
        private int aliasCounter = 0;
    }
}
