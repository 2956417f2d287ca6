/*
 * Rewrites SELECT queries before they run so that tables with lookup candidates get extra WHERE
 * conditions, built as generated subqueries. ExecuteReader calls ProcessRelations, which collects
 * every ColumnSet in the query tree and records its Equal/In column comparisons in nestedColumns.
 * It then picks candidates through GetAllTableClasses and RemoveExtraClasses and hands each one to
 * LookupQueryBuilder, which ANDs a generated condition into the WHERE stage where the target table
 * appears. Tables listed in a set's projection items are instead replaced by NestedQueryRewriter
 * with a filtered SELECT * subquery. nestedColumns is rebuilt for each ColumnSet, so alias
 * collection has to run before candidate pruning in the same iteration, and both per-query maps
 * are cleared when ProcessRelations ends.
 */
namespace QueryEngine
{
    using System;
    using System.Data;
    using System.Data.SqlTypes;
    using System.Globalization;
    
    internal partial class QueryExpander : ForwardingBase 
    {
        /// <summary>
        /// Relation processing runs on the request taken from the cursor before the base reader
        /// executes, and is skipped entirely when DbUtilities.ShouldUseTransaction returns true for
        /// this connection and cursor.
        /// </summary>
        public override DataReader ExecuteReader(IResultCursor cursor, ExecutionContext context, int maxRows) 
        {
            DbRequest request = cursor.GetTable();
            
            if (!DbUtilities.ShouldUseTransaction(this.Connection, cursor))
            {
                this.ProcessRelations(request);
            }

            return base.ExecuteReader(cursor, context, maxRows);
        }

        /// <summary>
        /// Requests whose operation is not Select return at once. Each ColumnSet found anywhere in
        /// the query by ItemCollector is handled on its own: aliased sources and sets with no table
        /// from fu() are skipped, a non-nested table gets lookup filters through ApplyLookups, and
        /// a set for which fK() is true also has its projected tables expanded.
        /// </summary>
        public virtual void ProcessRelations(DbRequest request)
        {
            if (request.C().p() != OperationType.Select)
            {
                return;
            }

            ItemCollector ri = new ItemCollector(request.C());

            ItemList<ColumnSet> lstMappings = ri.GetCollected();
         
            using (ColumnEnumerator<ColumnSet> mappings = lstMappings.CreateEnumerator())
            {
                while (mappings.MoveNext())
                {
                    ColumnSet currentMapping = mappings.Current;
                    TableInfo currentTable;

                    // A fresh map for each ColumnSet keeps join columns gathered from one set's
                    // filter from affecting RemoveExtraClasses for another set.
                    this.nestedColumns = new SyncHashtable<string, ColumnBinding>();

                    // The assignment inside the condition runs only when the set is not an
                    // IAliasedSource, and currentTable is read only after both checks pass.
                    if (currentMapping is IAliasedSource || (currentTable = currentMapping.fu()) == null)
                    {
                        continue;
                    }

                    if (!currentTable.IN())
                    {
                        // ApplyLookups reads the table's I(), V(), A() and C() as catalog, schema,
                        // mapping and table names; the same order is used by every
                        // LookupQueryBuilder.
                        ApplyLookups(
                            currentMapping, 
                            currentTable.I(), 
                            currentTable.V(), 
                            currentTable.A(), 
                            currentTable.C());
                    }

                    if (currentMapping.fK())
                    {
                        ExpandNestedQueries(currentMapping);
                    }
                }
            }

            // Both per-query maps are cleared after the loop, so nothing gathered here carries
            // over to the next request handled by this instance.
            this.nestedColumns = new SyncHashtable<string, ColumnBinding>();
            this.singleClassLimits = new SyncHashtable<string, int>();
        }

        /// <summary>
        /// Copies the parts of the set's fw() expression that compare one of the candidate's
        /// FilterColumns with a constant into the candidate's WhereClause, prefixed by WHERE.
        /// CreateWhereCondition later appends this text to the lookup subquery. With no filter
        /// columns, or text that StringUtil.wF returns true for, the previous WhereClause stays.
        /// </summary>
        public void ApplyFilter(ColumnSet schemaMapping, LookupCandidate tableClass)
        {
            string tableClassName;

            if (tableClass.FilterColumns.Length > 0)
            {
                tableClassName = getExpressionFromConstantsAndColumns(
                    schemaMapping.fw(),
                    tableClass.FilterColumns, 
                    tableClass.GetAliases());
                
                if (!StringUtil.wF(tableClassName))
                {
                    tableClass.WhereClause = "WHERE " + tableClassName;
                }
            }
        }

        /// <summary>
        /// Each candidate that survives GetAllTableClasses gets its own LookupQueryBuilder pass
        /// over schemaMapping, so the WHERE stage can gain one ANDed condition per candidate.
        /// </summary>
        public virtual void ApplyLookups(
            ColumnSet schemaMapping, 
            string catalogName, 
            string schemaName, 
            string mappingName,
            string tableName)
        {
            using (ColumnEnumerator<LookupCandidate> tableClasses = this.GetAllTableClasses(schemaMapping, catalogName, schemaName, mappingName, tableName).CreateEnumerator())
            {
                while (tableClasses.MoveNext())
                {
                    LookupCandidate tableClass = tableClasses.Current;

                    new LookupQueryBuilder(
                        Connection, 
                        catalogName, 
                        schemaName, 
                        mappingName, 
                        tableName, 
                        tableClass).Process(schemaMapping);
                }
            }
        }

        /// <summary>
        /// Alias collection must come first, because RemoveExtraClasses calls IsReferencedBy, which
        /// reads the nestedColumns entries that CollectTableAliases writes. A null or empty
        /// candidate list yields an empty list, never null.
        /// </summary>
        private ItemList<LookupCandidate> GetAllTableClasses(
            ColumnSet schemaMapping, 
            string catalogName, 
            string schemaName, 
            string mappingName, 
            string tableName)
        {
            if (schemaMapping.fw() != null)
            {
                CollectTableAliases(schemaMapping.fw(), tableName);    
            }

            // In this class GetCandidatesForTable returns null, so unless a subclass overrides one
            // of the GetCandidates hooks this is null and the method returns an empty list.
            ItemList<LookupCandidate> tableClassNames = this.GetCandidates(catalogName, schemaName, mappingName, tableName);

            ItemList<LookupCandidate> tableClasses = new ItemList<LookupCandidate>();

            if (tableClassNames != null && tableClassNames.CountItems() > 0)
            {
                tableClassNames = RemoveExtraClasses(mappingName, tableName, tableClassNames);

                Int32 classesAdded = 0;

                using (ColumnEnumerator<LookupCandidate> entries = tableClassNames.CreateEnumerator())
                {
                    while (entries.MoveNext())
                    {
                        LookupCandidate tableClass = entries.Current;

                        // The mode is stored on the candidate because CreateWhereCondition later
                        // branches on it.
                        var cardOpt = GetCardinalityOption(tableClass, Connection);

                        tableClass.Mode = cardOpt;

                        // Only the first SET_BY_ATTRIBUTE_VALUE or NESTED candidate is filtered
                        // and kept, and later ones of either mode are counted and dropped. ALL
                        // candidates are dropped and other modes are kept. Example: modes NESTED,
                        // BY_ATTRIBUTE_NAME, SET_BY_ATTRIBUTE_VALUE, ALL give NESTED and
                        // BY_ATTRIBUTE_NAME.
                        if (cardOpt == LookupMode.SET_BY_ATTRIBUTE_VALUE || cardOpt == LookupMode.NESTED)
                        {
                            if (classesAdded == 0)
                            {
                                ApplyFilter(schemaMapping, tableClass);
                                tableClasses.Add(tableClass);    
                            }
                            
                            classesAdded++;
                        }
                        else if (cardOpt != LookupMode.ALL)
                        {
                            ApplyFilter(schemaMapping, tableClass);
                            tableClasses.Add(tableClass);    
                        }
                    }
                }
            }

            return tableClasses;
        }

        /// <summary>
        /// Builds a map from each non-nested projected table's C() to its candidate list, then lets
        /// NestedQueryRewriter replace those tables with filtered subqueries. Tables without
        /// candidates never enter the map, so the rewriter leaves them as they are.
        /// </summary>
        public virtual void ExpandNestedQueries(ColumnSet matchingMapping)
        {
            SyncHashtable<string, ItemList<LookupCandidate>> viewMap = new SyncHashtable<string, ItemList<LookupCandidate>>();

            using (IExpressionEnumerator<ProjectionItem> viewDefs = matchingMapping.ms().fr())
            {
                while (viewDefs.MoveNext())
                {
                    ProjectionItem viewDef = viewDefs.Current;

                    TableInfo viewTable = viewDef.U();

                    if (viewTable.IN())
                    {
                        continue;
                    }
                
                    string viewName = viewTable.C();

                    // Each call also runs CollectTableAliases again over matchingMapping's fw()
                    // expression, with viewName as the fallback namespace.
                    ItemList<LookupCandidate> tables = this.GetAllTableClasses(
                        matchingMapping,
                        viewTable.I(),
                        viewTable.V(),
                        viewTable.A(),
                        viewName);

                    if (tables == null || tables.CountItems() == 0)
                    {
                        continue;
                    }

                    viewMap.Put(viewName, tables);
                }
            }

            new NestedQueryRewriter(
                this.Connection,
                viewMap).Run(matchingMapping);
        }

        /// <summary>
        /// Renders as SQL text only the comparisons of one of columnNames against a BoolConstant,
        /// in either operand order, with the constant quoted through escapeLiteral. AND nodes are
        /// walked recursively, and any other expression shape yields an empty string. For (A = 'x')
        /// AND (B &gt; 3) with columnNames {A}, the right side renders empty, so the result is the
        /// left comparison alone, without parentheses.
        /// </summary>
        private string getExpressionFromConstantsAndColumns(Expr expression, string[] columnNames, SyncHashtable<string, string> aliases)
        {
            SqlBuilder builder = new SqlBuilder();

            if (expression is BinaryNode && ((BinaryNode) expression).F() == LogicalOperator.And)
            {
                BinaryNode binaryExpr = (BinaryNode) expression;

                // Sub-expressions go through getPartialExpression, which passes null aliases, so
                // columns below an AND node are written under their own names and not through the
                // alias map.
                string leftText = getPartialExpression(binaryExpr.C(), columnNames);
                string rightText = getPartialExpression(binaryExpr.W(), columnNames);

                // Parentheses are added only when both sides produced text. If both are empty, the
                // final branch appends the empty right text and the result stays empty.
                if (!StringUtil.wF(leftText) && !StringUtil.wF(rightText))
                {
                    builder.Py("(").Py(leftText).Py(" ").Py(binaryExpr.F()).Py(" ").Py(rightText).Py(")");
                }
                else if (!StringUtil.wF(leftText))
                {
                    builder.Py(leftText);
                }
                else
                {
                    builder.Py(rightText);
                }
            }
            else if (expression is ComparisonNode)
            {
                ComparisonNode comparison = (ComparisonNode) expression;

                // The column side is checked against every listed name in turn; when the other
                // operand is not a BoolConstant, nothing is written for that comparison.
                foreach (string columnName in columnNames)
                {
                    if (comparison.H() is ColumnExpression && StringUtil.Ay(((ColumnExpression) comparison.H()).e(), columnName))
                    {
                        if (comparison.I() is BoolConstant)
                        {
                            builder.Py(resolveColumnAlias(((ColumnExpression) comparison.H()).e(), aliases)).Py(" ").Py(comparison.O()).Py(" '").Py(escapeLiteral(((BoolConstant) comparison.I()).d())).Py("'");
                        }
                    }
                    else if (comparison.I() is ColumnExpression && StringUtil.Ay(((ColumnExpression) comparison.I()).e(), columnName))
                    {
                        if (comparison.H() is BoolConstant)
                        {
                            builder.Py("'").Py(escapeLiteral(((BoolConstant) comparison.H()).d())).Py("' ").Py(comparison.O()).Py(" ").Py(resolveColumnAlias(((ColumnExpression) comparison.I()).e(), aliases));
                        }
                    }
                }
            }

            return builder.ToString();
        }

        /// <summary>
        /// Converting with the invariant culture makes numbers render the same under any locale,
        /// and doubling single quotes keeps the value inside its quotes, so it's becomes it''s.
        /// </summary>
        private static string escapeLiteral(object value)
        {
            return Convert.ToString(value, CultureInfo.InvariantCulture).Replace("'", "''");
        }

        private string getPartialExpression(Expr expression, string[] columnNames)
        {
            string partialText = getExpressionFromConstantsAndColumns(expression, columnNames, null);

            return partialText;
        }

        /// <summary>
        /// Packs the four parts into a TableInfo and renders it through TranslateTable; the fourth
        /// part is the alias.
        /// </summary>
        public static string FormatTableReference(string catalogName, string schemaName, string tableName, string aliasName)
        {
            string tableText = TranslateTable(new TableInfo(catalogName, schemaName, tableName, aliasName));

            return tableText;
        }

        /// <summary>
        /// Renders one table-qualified column through the dialect's column-list formatter. Any
        /// failure is rethrown as a CdcException with an empty first argument, the StringUtil.jE
        /// text and the original exception as inner exception.
        /// </summary>
        public static string TranslateJoinKey(TableInfo table, string columnName)
        {
            try
            {
                NodeList<Expr> columns = new NodeList<Expr>();
                columns.Add(new ColumnExpression(table, columnName));
                return SqlDialect.U().mm(columns);
            }
            catch (Exception ex)
            {
                throw new CdcException("", StringUtil.jE(ex), ex);
            }
        }

        /// <summary>
        /// Renders a table reference through the current SqlDialect, wrapping failures the same way
        /// TranslateJoinKey does.
        /// </summary>
        public static string TranslateTable(TableInfo table)
        {
            try
            {
                return SqlDialect.U().mI(table);
            }
            catch (Exception ex)
            {
                throw new CdcException("", StringUtil.jE(ex), ex);
            }
        }

        /// <summary>
        /// Returns the mapped alias when the map holds the column, otherwise the name unchanged; a
        /// null or empty map returns the name at once.
        /// </summary>
        private string resolveColumnAlias(string columnName, SyncHashtable<string, string> aliases)
        {
            if (aliases == null || aliases.GetCount() == 0)
            {
                return columnName;
            }

            return aliases.ContainsKey(columnName) ? aliases.Get(columnName) : columnName;
        }

        /// <summary>
        /// Records in nestedColumns each column that is compared by Equal or In against an
        /// expression whose fr() is non-null, together with that expression's Q(null) text, the
        /// column's table and the operator. Entries are keyed by QualifyName over a namespace built
        /// with StringUtil.AS from the column table's C(), its A() and the passed nameSpace.
        /// </summary>
        public virtual bool CollectTableAliases(Expr expression, string nameSpace)
        {
            if (expression is BinaryNode)
            {
                BinaryNode mExpr = (BinaryNode) expression;

                // With NestedColumnsOpt off, every binary node is descended; with it on, only AND
                // nodes are, so columns under OR and other operators are not recorded.
                if (!this.NestedColumnsOpt || mExpr.F() == LogicalOperator.And)
                {
                    CollectTableAliases(mExpr.C(), nameSpace);
                    CollectTableAliases(mExpr.W(), nameSpace);    
                }
            }
            else if (expression is NotExpr)
            {
                return CollectTableAliases(((NotExpr) expression).U(), nameSpace);
            }
            else if (expression is ComparisonNode)
            {
                ComparisonNode comparison = (ComparisonNode) expression;

                CompareOp opType = comparison.Q();

                if (IsJoinOperator(opType) == false)
                {
                    return false;
                }

                ColumnExpression columnExpr = null;
                Expr rightExpr = null;

                // The column may be on either side. When both operands are columns, the left one
                // is taken as the column and the right one as the target.
                if (comparison.H() is ColumnExpression)
                {
                    columnExpr = (ColumnExpression) comparison.H();
                    rightExpr = comparison.I();
                }
                else if (comparison.I() is ColumnExpression)
                {
                    columnExpr = (ColumnExpression) comparison.I();
                    rightExpr = comparison.H();
                }

                // Comparisons with no column operand, or against an expression without fr(), are
                // not recorded.
                if (columnExpr == null || rightExpr == null || rightExpr.fr() == null)
                {
                    return false;
                }

                TableInfo dynamoTable = columnExpr.fv();

                ColumnBinding newNestedDesc = new ColumnBinding();

                newNestedDesc.SetName(columnExpr.e());
                newNestedDesc.SetTargetName(rightExpr.fr().Q(null));
                newNestedDesc.SetMetadata(dynamoTable);
                newNestedDesc.SetFilterOperator(opType);

                if (dynamoTable != null)
                {
                    nameSpace = StringUtil.AS(
                        StringUtil.AS(
                            dynamoTable.C(), 
                            dynamoTable.A()), 
                        nameSpace);
                    
                    this.nestedColumns.Put(
                        QualifyName(
                            nameSpace, 
                            newNestedDesc.GetName()), 
                        newNestedDesc);
                }
                else
                {
                    // Without a table the key is just the lower-cased column name, which is the
                    // key IsReferencedBy tries second.
                    this.nestedColumns.Put(newNestedDesc.GetName().ToLower(), newNestedDesc);
                }
            }

            return false;
        }
        
        /// <summary>
        /// CollectTableAliases records only comparisons for which this returns true: equality and
        /// IN.
        /// </summary>
        public virtual bool IsJoinOperator(CompareOp op)
        {
            return 
                op == CompareOp.Equal || 
                op == CompareOp.In;                    
        }
        
        /// <summary>
        /// Joins mappingName and columnName with a dot, or uses the column alone when StringUtil.wF
        /// returns true for the mapping name; a null column becomes empty first. The result passes
        /// through StringUtil.mU, and the same method builds the keys for storing and for looking
        /// up nestedColumns. Example: ORDERS and id give ORDERS.id before mU.
        /// </summary>
        protected internal virtual string QualifyName(
            string mappingName, 
            string columnName)
        {
            columnName = StringUtil.AS(columnName, "");
            string resolvedName = StringUtil.mU(
                StringUtil.wF(mappingName) ? 
                    columnName : mappingName + "." + columnName);
            
            return resolvedName;
        }
        
        /// <summary>
        /// Looks up the qualified key first and falls back to the bare lower-cased column. A hit
        /// counts only if the recorded binding has no table metadata, or its table's C() matches
        /// mappingName per StringUtil.Ay. No entry means false.
        /// </summary>
        protected internal bool IsReferencedBy(
            string mappingName, 
            string columnName)
        {
            columnName = StringUtil.AS(columnName, "").ToLower();

            ColumnBinding columnDescriptor =
                this.nestedColumns.Get(
                    this.QualifyName(mappingName, columnName));
            
            if (columnDescriptor == null)
            {
                columnDescriptor = this.nestedColumns.Get(columnName);
            }

            return 
                ((columnDescriptor == null) ? 
                    false : 
                    columnDescriptor.GetMetadata() == null || StringUtil.Ay(
                        columnDescriptor.GetMetadata().C(), 
                        mappingName) == true);
        }    
        
        /// <summary>
        /// Overridable chain of hooks: GetCandidates passes its third and fourth arguments to
        /// GetCandidatesByKey, which passes only the first of them to GetCandidatesForTable.
        /// Catalog and schema are not used at this level.
        /// </summary>
        public virtual ItemList<LookupCandidate> GetCandidates(string catalogName, string schemaName, string tableName, string mappingName) 
        {
            ItemList<LookupCandidate> mapEntries = 
                this.GetCandidatesByKey(tableName, mappingName);

            return mapEntries;
        }
        
        public virtual ItemList<LookupCandidate> GetCandidatesByKey(string tableName, string mappingName) 
        {
            ItemList<LookupCandidate> mapEntries = this.GetCandidatesForTable(tableName);

            return mapEntries;
        }
    
        /// <summary>
        /// Returns null here, which GetAllTableClasses treats as having no candidates.
        /// </summary>
        public virtual ItemList<LookupCandidate> GetCandidatesForTable(string tableName) 
        {
            ItemList<LookupCandidate> mapEntries = null;

            return mapEntries;
        }

        /// <summary>
        /// Checks run in order and the first match wins. A LookupTable for which StringUtil.wF is
        /// true gives BY_ATTRIBUTE_NAME. Otherwise a ValueOption whose connection option string
        /// passes wF gives BY_ATTRIBUTE_VALUE, then non-empty Values gives SET_BY_ATTRIBUTE_VALUE,
        /// then a LookupColumn passing wF gives NESTED, and anything else gives ALL. With
        /// LookupTable set, no ValueOption and Values {"A","B"}, the mode is SET_BY_ATTRIBUTE_VALUE
        /// even if LookupColumn is set.
        /// </summary>
        private static LookupMode GetCardinalityOption(LookupCandidate tableClass, DataConnection connection)
        {
            if (StringUtil.wF(tableClass.LookupTable))
            {
                return LookupMode.BY_ATTRIBUTE_NAME;
            }
            else if (tableClass.ValueOption != null && StringUtil.wF(connection.GetOptionString(tableClass.ValueOption)) == false)
            {
                return LookupMode.BY_ATTRIBUTE_VALUE;
            }
            else if (tableClass.Values != null && tableClass.Values.Length > 0)
            {
                return LookupMode.SET_BY_ATTRIBUTE_VALUE;
            }
            else if (StringUtil.wF(tableClass.LookupColumn) == false)
            {
                return LookupMode.NESTED;
            }
            else
            {
                return LookupMode.ALL;
            }
        }

        /// <summary>
        /// The first pass counts candidates whose KeyColumn IsReferencedBy finds among the query's
        /// join columns. The second adds unreferenced candidates while the count stays below the
        /// limit, and referenced candidates are never returned. Example with limit 1: if one key is
        /// referenced, the count starts at 1 and the result is empty; if none is, only the first
        /// unreferenced candidate is kept.
        /// </summary>
        private ItemList<LookupCandidate> RemoveExtraClasses(
            string mappingName, 
            string tableName,
            ItemList<LookupCandidate> mapEntries) 
        {
            ItemList<LookupCandidate> returnMap = new ItemList<LookupCandidate>();
            int classesAdded = 0;
            
            // The limit is read under the lower-cased mapping name and defaults to 1.
            // ProcessRelations clears singleClassLimits at the end of each request.
            int maxSingleClasses = this.singleClassLimits.ContainsKey(mappingName.ToLower()) ? this.singleClassLimits.Get(mappingName.ToLower()) : 1;

            using (ColumnEnumerator<LookupCandidate> entries = mapEntries.CreateEnumerator())
            {
                while (entries.MoveNext())
                {
                    LookupCandidate entryPair = entries.Current;

                    if (this.IsReferencedBy(tableName, entryPair.KeyColumn) == true)
                    {
                        classesAdded++;
                    }
                }
            }

            using (ColumnEnumerator<LookupCandidate> entries = mapEntries.CreateEnumerator())
            {
                while (entries.MoveNext())
                {
                    LookupCandidate entryPair = entries.Current;

                    if (this.IsReferencedBy(tableName, entryPair.KeyColumn) == false && classesAdded < maxSingleClasses)
                    {
                        returnMap.Add(entryPair);
                        classesAdded++;
                    }
                }
            }

            return returnMap;
        }

        /// <summary>
        /// Walks the executor layers from GetExecutorWithViews through GetInnerLayer and stops at
        /// the first ColumnResolver. For each table found in the query it resolves the columns and
        /// stores them under the table's A(). An exception during resolution is swallowed and keeps
        /// whatever was gathered so far. PseudoColumnMarker then runs with that map even when it is
        /// empty.
        /// </summary>
        public static void ApplyMappings(DataConnection connection, CommandParameter query) 
        {
            IExecutionSource metaData = connection.GetExecutorWithViews();

            SyncHashtable<string, ColumnMetadataCollection> mappings = new SyncHashtable<string, ColumnMetadataCollection>();
            
            while (metaData != null) 
            {
                if (metaData is ColumnResolver) 
                {
                    try
                    {
                        // A new resolver on the connection does the work; the layer itself is only
                        // tested for its type.
                        ColumnResolver resolver = new ColumnResolver(connection, null);
                        NodeList<TableInfo> tables = IdentifierValidator.x(query.U());

                        using (IExpressionEnumerator<TableInfo> tableEntries = tables.fr())
                        {
                            while (tableEntries.MoveNext())
                            {
                                TableInfo table = tableEntries.Current;

                                IColumnInfo[] columns = resolver.Eq(table.I(), table.V(), table.A(), null);

                                if (columns != null)
                                {
                                    mappings.Put(table.A(), new ColumnMetadataCollection(columns));
                                }
                            }
                        }
                    }
                    catch (Exception)
                    {
                    }

                    break;
                }

                metaData = metaData.GetInnerLayer();
            }
            
            new PseudoColumnMarker(connection, mappings).VisitNode(query);
        }

        public sealed partial class LookupCandidate 
        {
            public SyncHashtable<string, string> GetAliases() 
            {
                SyncHashtable<string, string> newMap = aliasMap;
                
                return newMap;        
            }
        }
    
        private sealed partial class NestedQueryRewriter : QueryTreeRewriter
        {
            /// <summary>
            /// schemaMap is keyed by table C() as ExpandNestedQueries built it, and Rewrite looks
            /// tables up by the same value.
            /// </summary>
            public NestedQueryRewriter(DataConnection connection, SyncHashtable<string, ItemList<LookupCandidate>> schemaMap)
            {
                this.Connection = connection;
                this.schemaMap = schemaMap;
            }
            
            /// <summary>
            /// Errors are rethrown as CdcException carrying the StringUtil.jE text, with no inner
            /// exception attached.
            /// </summary>
            public void Run(DbObject obj) 
            {
                try 
                {
                    base.VisitNode(obj);
                } 
                catch (Exception ex) 
                {
                    throw new CdcException("", StringUtil.jE(ex));
                }
            }

            /// <summary>
            /// A null table passes through. Tables that are nested, IV(), ID() or have a B() are
            /// first rewritten by the base. Then a table whose C() has candidates is replaced by a
            /// SELECT * over the same catalog, schema and A(), aliased as C(), and every candidate
            /// filters it through LookupQueryBuilder.
            /// </summary>
            protected override TableInfo Rewrite(TableInfo table) 
            {
                TableInfo selectTable;

                if (table == null)
                {
                    selectTable = table;
                }
                else
                {
                    if (table.IN() || table.IV() || table.ID() || table.B() != null) 
                    {
                        table = base.Rewrite(table);    
                    }

                    if (this.schemaMap.ContainsKey(table.C())) 
                    {
                        ItemList<LookupCandidate> tableClasses = this.schemaMap.Get(table.C());
                        
                        // For a table with A() ITEMS and C() i, this is SELECT * FROM followed by
                        // the dialect's rendering of ITEMS with alias i.
                        var querySelect = CommandParameter.A("SELECT * FROM " + QueryExpander.FormatTableReference(table.I(), table.V(), table.A(), table.C()));
                        
                        // The UseInPredicate connection option, false by default, decides whether
                        // the query is first passed through ApplyRootFilter with a statement built
                        // for it.
                        if (this.Connection.GetOptionBool(ConnectionOption.UseInPredicate, false) == true) 
                        {
                            querySelect = QueryTreeRewriter2.ApplyRootFilter(querySelect,
                                new StatementBuilder().BuildStatement(this.Connection, querySelect));
                        }

                        QueryExpander.ApplyMappings(this.Connection, querySelect);

                        ColumnSet selectSchema = querySelect.S();

                        using (ColumnEnumerator<LookupCandidate> entries = tableClasses.CreateEnumerator())
                        {
                            while (entries.MoveNext())
                            {
                                LookupCandidate tableClass = entries.Current;

                                new LookupQueryBuilder(
                                    Connection, 
                                    table.I(), 
                                    table.V(), 
                                    table.A(), 
                                    table.C(), 
                                    tableClass).Process(selectSchema);
                            }
                        }

                        // The replacement carries selectSchema and the fixed name NESTED_QUERY as
                        // its third argument, and keeps the original's I(), V(), C(), R(), H(),
                        // B(), Iw() and II().
                        selectTable = new TableInfo(table.I(), table.V(), "NESTED_QUERY", table.C(),
                                              table.R(), table.H(), selectSchema, table.B(), table.Iw(), table.II());
                    }
                    else
                    {
                        selectTable = table;
                    }
                }

                return selectTable;
            }
        }

        private sealed partial class LookupQueryBuilder : QueryTreeRewriter
        {
            /// <summary>
            /// One builder serves one candidate for one table: mappingName is matched against a
            /// visited table's A() and tableName against its C().
            /// </summary>
            public LookupQueryBuilder(DataConnection connection, string catalogName, string schemaName, string mappingName, string tableName, LookupCandidate tableClass)
            {
                this.isNestedTable = false;
                this.visitedTables = new ItemList<TableInfo>();
                this.processedNodes = new ItemList<DbObject>();
                this.Connection = connection;
                this.mappingName = mappingName;
                this.schemaName = schemaName;
                this.catalogName = catalogName;
                this.tableName = tableName;
                this.candidate = tableClass;
            }

            public void Process(DbObject obj)
            {
                try
                {
                    this.VisitNode(obj);
                }
                catch (Exception ex)
                {
                    throw new CdcException("", StringUtil.jE(ex));
                }
            }

            /// <summary>
            /// When the previous Rewrite(TableInfo) saw a nested table, the next visit returns
            /// false without descending and clears the flag. Otherwise each visit starts with no
            /// filter added and no tables seen. Nodes in processedNodes, the bodies of conditions
            /// this builder injected, are not visited, so a generated lookup query is not filtered
            /// a second time.
            /// </summary>
            protected override bool VisitNode(DbObject schemaObj)
            {
                bool retVal;

                if (this.isNestedTable == true)
                {
                    this.isNestedTable = false;

                    retVal = false;
                }
                else
                {
                    this.filterAdded = false;
                    this.visitedTables = new ItemList<TableInfo>();
                    
                    if (processedNodes.Contains(schemaObj))
                    {
                        retVal = false;
                    }
                    else
                    {
                        retVal = base.VisitNode(schemaObj);
                    }
                }

                return retVal;
            }

            /// <summary>
            /// Non-nested tables are recorded so IsClassKeyPresentInExpression can tell whether the
            /// target table occurs in the current node.
            /// </summary>
            protected override TableInfo Rewrite(TableInfo table)
            {
                this.isNestedTable = table.IN();

                if (this.isNestedTable == false)
                {
                    this.visitedTables.Add(table);
                }
                
                return base.Rewrite(table);
            }

            /// <summary>
            /// In the WHERE stage, at most once per visited node and only when the target table was
            /// seen, the lookup condition is ANDed to the existing filter, or becomes the filter
            /// when there was none.
            /// </summary>
            protected override CaptureFilter Rewrite(CaptureFilter expr)
            {
                if (this.currentStage == ExecutionMode.Where && this.filterAdded == false && IsClassKeyPresentInExpression() == true)
                {
                    this.filterAdded = true;
                    
                    CaptureFilter whereCondition = CreateWhereCondition();

                    // A CastNode2 result wraps the injected subquery; its C() goes into
                    // processedNodes so VisitNode skips it when the rewrite descends into the new
                    // condition.
                    if (whereCondition is CastNode2)
                    {
                        processedNodes.Add(((CastNode2) whereCondition).C());
                    }

                    expr = expr == null ? whereCondition : new BinaryNode(expr, LogicalOperator.And, whereCondition);
                }

                return base.Rewrite(expr);
            }

            /// <summary>
            /// True when any recorded table has A() matching mappingName and C() matching tableName
            /// per StringUtil.Ay; false when no tables were seen.
            /// </summary>
            private bool IsClassKeyPresentInExpression()
            {
                bool retVal = false;

                using (ColumnEnumerator<TableInfo> tables = this.visitedTables.CreateEnumerator())
                {
                    while (tables.MoveNext())
                    {
                        TableInfo selectClass = tables.Current;

                        retVal |= StringUtil.Ay(selectClass.A(), this.mappingName) && StringUtil.Ay(selectClass.C(), this.tableName);
                    }
                }

                return retVal;
            }

            /// <summary>
            /// Builds a separate SELECT * over the target table with the candidate's condition and
            /// returns its fw() expression for splicing into the outer WHERE. BY_ATTRIBUTE_NAME
            /// appends the WhereClause from ApplyFilter, BY_ATTRIBUTE_VALUE adds KeyColumn equal to
            /// the connection option named by ValueOption, SET_BY_ATTRIBUTE_VALUE adds KeyColumn IN
            /// the Values as strings, and NESTED uses an IN subquery on LookupTable. Any other mode
            /// returns null.
            /// </summary>
            private CaptureFilter CreateWhereCondition()
            {
                var nameTable = new TableInfo(this.catalogName, this.schemaName, this.mappingName, this.tableName);
                
                string fullyQualifiedNameTable = QueryExpander.TranslateTable(nameTable);

                CommandParameter retQuery;

                if (this.candidate.Mode == LookupMode.BY_ATTRIBUTE_NAME) 
                {
                    retQuery = CommandParameter.A("SELECT * FROM " + fullyQualifiedNameTable + " " + 
                        StringUtil.AS(this.candidate.WhereClause, ""));
                }
                else if (this.candidate.Mode == LookupMode.BY_ATTRIBUTE_VALUE) 
                {
                    retQuery = CommandParameter.A("SELECT * FROM " + fullyQualifiedNameTable);

                    retQuery.S().
                        Kv(new ComparisonNode(
                        new ColumnExpression(nameTable, this.candidate.KeyColumn), CompareOp.Equal, 
                        new BoolConstant(new MarkerStyle(DataKind.String, this.Connection.GetOptionString(this.candidate.ValueOption)))));
                }
                else if (this.candidate.Mode == LookupMode.SET_BY_ATTRIBUTE_VALUE) 
                {
                    NodeList<Expr> attrValues = new NodeList<Expr>();
                    
                    for (int idx = 0; idx < this.candidate.Values.Length; idx++) 
                    {
                        attrValues.Add(new BoolConstant(DataKind.String, this.candidate.Values[idx]));
                    }

                    retQuery = CommandParameter.A("SELECT * FROM " + fullyQualifiedNameTable);

                    retQuery.S().
                        Kv(new ComparisonNode(new ColumnExpression(
                        nameTable, this.candidate.KeyColumn), CompareOp.In, new ExprList(attrValues.e(typeof(Expr)))));
                }
                else if (this.candidate.Mode == LookupMode.NESTED) 
                {
                    var nestedTable 
                        = new TableInfo(this.catalogName, this.schemaName, this.candidate.LookupTable);

                    // With KeyColumn CODE, LookupTable LK, LookupColumn REF and WhereClause WHERE
                    // X = 'y', this gives SELECT * FROM t WHERE t.CODE IN ( SELECT LK.REF FROM LK
                    // WHERE X = 'y'), with names as the dialect renders them.
                    retQuery = CommandParameter.A("SELECT * FROM " + fullyQualifiedNameTable + " WHERE " + 
                        QueryExpander.TranslateJoinKey(nameTable, this.candidate.KeyColumn) + 
                        " IN ( SELECT " + QueryExpander.TranslateJoinKey(nestedTable, this.candidate.LookupColumn) + 
                        " FROM " + QueryExpander.TranslateTable(nestedTable) + 
                        " " + StringUtil.AS(this.candidate.WhereClause, "") + ")");
                }
                else 
                {
                    return null;
                }

                // The ResolveTableAlias setting with a MetadataGateway, the QueryRewriter pass and
                // ApplyMappings all run on the generated query before its fw() filter is read.
                retQuery.O(ColumnFilter2.KX("ResolveTableAlias"), new MetadataGateway(this.Connection));

                new QueryRewriter(this.Connection).VisitNode(retQuery);

                QueryExpander.ApplyMappings(this.Connection, retQuery);

                return retQuery.S().fw();
            }
        }

        private sealed partial class ItemCollector : QueryTreeRewriter
        {
            /// <summary>
            /// The query is only stored here; nothing is collected until GetCollected runs the
            /// visit.
            /// </summary>
            public ItemCollector(CommandParameter selectQuery)
            {
                this.collected = new ItemList<ColumnSet>();
                this.query = selectQuery;
            }

            /// <summary>
            /// The node is added before descending, so each ColumnSet precedes the ones nested
            /// inside it in the list.
            /// </summary>
            protected override bool VisitNode(DbObject obj)
            {
                bool retVal;

                if (obj is ColumnSet)
                {
                    this.collected.Add((ColumnSet) obj);
                }

                retVal = base.VisitNode(obj);
            
                return retVal;
            }
            
            /// <summary>
            /// Visits the stored query and returns the list those visits filled; any failure
            /// becomes a CdcException with the StringUtil.jE text.
            /// </summary>
            public ItemList<ColumnSet> GetCollected()
            {
                try
                {
                    this.VisitNode(this.query);
                }
                catch (Exception ex)
                {
                    throw new CdcException("", StringUtil.jE(ex));
                }

                ItemList<ColumnSet> selList = this.collected;
                
                return selList;
            }
        }
    }
}
