/*
 * Adds extra filter conditions to SELECT statements before the base provider executes them.
 * Execute calls BuildFilters unless ColumnBinder.xn says otherwise. BuildFilters collects the
 * statement's column sources and calls ApplyFilter for each source's primary field and each of its
 * index items. ApplyFilter records the equality and LIKE comparisons already in the source's
 * condition into the shared conditions table, chooses filter specs and classifies them by
 * FilterKind. It then runs a FilterQueryVisitor that ANDs a generated subquery condition onto the
 * WHERE clause where the target table appears. The conditions table is reset for each column
 * source, and again, together with aliasLimits, after the walk.
 */
#pragma warning disable 109


namespace QueryEngine {
    using System;
    
    
    internal partial class FilterQueryBuilder : MetadataProviderBase {
        
        /// <summary>
        /// The base Execute gets the original arguments on both paths; the only difference is
        /// whether BuildFilters first works on the session context obtained through Ke().
        /// </summary>
        public override DbConnection2 Execute(ConnectionHandle query, DataValueCollection metaData, int queryOptions) {
            SessionContext any_query = query.Ke();
            DbConnection2 result;
            if (ColumnBinder.xn(radConnection, query)) {
                result = base.Execute(query, metaData, queryOptions);
            }
            else {
                this.BuildFilters(any_query);
                result = base.Execute(query, metaData, queryOptions);
            }
            return result;
        }
        
        /// <summary>
        /// Collection finishes before any source is filtered, so the list of sources is fixed for
        /// this pass and subqueries added by the visitors are not collected or filtered here.
        /// </summary>
        public virtual void BuildFilters(SessionContext query) {
            if ((query.GetSession().a() != CommandKind.Select)) {
                return;
            }
            ItemCollector q = new ItemCollector(query.GetSession());
            TypedList<ColumnSource> queryList = q.GetCollected();
            Cursor2<ColumnSource> queryEnumerator = queryList.CreateEnumerator();
            try {
                while (queryEnumerator.MoveNext()) {
                    ColumnSource select = queryEnumerator.Current;
                    // Clearing per source means comparisons from one source never affect alias
                    // selection for another. They do carry over between a source's primary field
                    // and its index items, because each ApplyFilter call rescans the same
                    // condition into this table.
                    this.conditions = new SynchronizedTable<string, FilterCondition>();
                    // Wrapped queries and sources without a primary field are skipped entirely,
                    // including their index items.
                    if ((((select is WrappedQuery) 
                                || (select.GetPrimaryField() == null)))) {
                        continue;
                    }
                    // A primary field holding a nested query is not filtered itself, but the
                    // source's index items are still visited.
                    if ((!(select.GetPrimaryField().HasNestedQuery()))) {
                        this.ApplyFilter(select, select.GetPrimaryField().GetColumnName(), select.GetPrimaryField().GetAlias());
                    }
                    ItemSequence<Binding> joinEnumerator = select.GetIndexItems().n();
                    try {
                        while (joinEnumerator.MoveNext()) {
                            Binding join = joinEnumerator.Current;
                            if ((!(join.q().HasNestedQuery()))) {
                                this.ApplyFilter(select, join.q().GetColumnName(), join.q().GetAlias());
                            }
                        }
                    }
                    finally {
                        if ((joinEnumerator != null)) {
                            ((IDisposable)(joinEnumerator)).Dispose();
                        }
                    }
                }
            }
            finally {
                if ((queryEnumerator != null)) {
                    ((IDisposable)(queryEnumerator)).Dispose();
                }
            }
            // Both tables are replaced after the walk so nothing carries into the next statement.
            // Limits present when the walk starts apply to it; afterwards aliasLimits is empty, so
            // SelectAvailableAlias uses its default of 1 until entries are added again.
            this.conditions = new SynchronizedTable<string, FilterCondition>();
            this.aliasLimits = new SynchronizedTable<string, int>();
        }
        
        public virtual void ApplyFilter(ColumnSource select, string targetTable, string targetAlias) {
            // Scanning comes first because it fills the conditions table that SelectAvailableAlias
            // reads through HasMatchingKey.
            if ((select.bx() != null)) {
                ScanExpression(select.bx(), targetAlias);
            }
            // FindEntries returns null in this class, so everything below runs only when
            // GetEntries or FindEntries is overridden to supply specs.
            TypedList<FilterSpec> refTableAlisases = GetEntries(targetTable, targetAlias);
            if (((refTableAlisases != null) 
                        && (refTableAlisases.CountItems() > 0))) {
                refTableAlisases = SelectAvailableAlias(targetTable, targetAlias, refTableAlisases);
                int pos = 0;
                TypedList<FilterSpec> newCondOrExpList = new TypedList<FilterSpec>();
                Cursor2<FilterSpec> specEnumerator = refTableAlisases.CreateEnumerator();
                try {
                    while (specEnumerator.MoveNext()) {
                        FilterSpec refTable = specEnumerator.Current;
                        // The kind is stored on the spec because GenerateQueryJoinTable chooses
                        // its SQL template from it.
                        refTable.status = DetermineKind(refTable, this.radConnection);
                        // ValueList and SubQuery share one counter, so only the first spec of
                        // either kind is kept. For example, [SingleValue A, ValueList B, SubQuery
                        // C, None D] keeps A and B. ConditionOnly and SingleValue specs are all
                        // kept, and None specs are dropped.
                        if (((refTable.status == FilterKind.ValueList) 
                                    || (refTable.status == FilterKind.SubQuery))) {
                            if ((pos == 0)) {
                                newCondOrExpList.Add(refTable);
                            }
                            pos = (pos + 1);
                            continue;
                        }
                        if ((refTable.status != FilterKind.None)) {
                            newCondOrExpList.Add(refTable);
                        }
                    }
                }
                finally {
                    if ((specEnumerator != null)) {
                        ((IDisposable)(specEnumerator)).Dispose();
                    }
                }
                Cursor2<FilterSpec> listEnumerator = newCondOrExpList.CreateEnumerator();
                try {
                    while (listEnumerator.MoveNext()) {
                        FilterSpec refTable = listEnumerator.Current;
                        // The user's own comparisons on the spec's related aliases are carried
                        // into the generated subquery as its {4} slot, with column names mapped
                        // through the spec's column map.
                        if ((refTable.relatedAliases.Length > 0)) {
                            string condOrExp = BuildCondition(select.bx(), refTable.relatedAliases, refTable.GetColumnMap());
                            // An empty result leaves condOrExpString unchanged.
                            if ((!(StringUtil.yv(condOrExp)))) {
                                refTable.condOrExpString = ("WHERE " + condOrExp);
                            }
                        }
                        // A new visitor per spec walks the whole source, so each kept spec adds
                        // its own condition.
                        new FilterQueryVisitor(this.radConnection, targetTable, targetAlias, refTable).RunFilter(select);
                    }
                }
                finally {
                    if ((listEnumerator != null)) {
                        ((IDisposable)(listEnumerator)).Dispose();
                    }
                }
            }
        }
        
        /// <summary>
        /// Only AND chains are descended. An OR, any other node kind, or null yields an empty
        /// string. A leaf counts only when one side is a ResultColumn whose h() matches one of the
        /// aliases and the other side is a ColumnRef literal.
        /// </summary>
        private string BuildCondition(ExpressionBase node, string[] tableAliasList, SynchronizedTable<string, string> namedAliases) {
            TextBuilder sb1 = new TextBuilder();
            if (((node is BinaryExpression) 
                        && (((BinaryExpression)(node)).a() == Connective.And))) {
                BinaryExpression xop = ((BinaryExpression)(node));
                string leftString = BuildCondition(xop.v(), tableAliasList, namedAliases);
                string rightString = BuildCondition(xop.t(), tableAliasList, namedAliases);
                if ((!(StringUtil.yv(leftString)) 
                            && !(StringUtil.yv(rightString)))) {
                    // If both sides are non-empty, they are wrapped in parentheses with the
                    // connective between them. If only one side is non-empty, it is used alone; if
                    // neither is, the result stays empty.
                    sb1.NV("(").NV(leftString).NV(" ").NV(xop.a()).NV(" ").NV(rightString).NV(")");
                }
                else if ((!(StringUtil.yv(leftString)))) {
                    sb1.NV(leftString);
                }
                else {
                    sb1.NV(rightString);
                }
            }
            else if ((node is LeafExpression)) {
                LeafExpression binop = ((LeafExpression)(node));
                // The column side goes through ResolveAlias. The literal is written in single
                // quotes, with embedded quotes doubled by EscapeLiteral.
                foreach (string tableAlias in tableAliasList) {
                    if (((binop.L() is ResultColumn) 
                                && StringUtil.Qn(((ResultColumn)(binop.L())).h(), tableAlias))) {
                        if ((binop.M() is ColumnRef)) {
                            sb1.NV(ResolveAlias(((ResultColumn)(binop.L())).h(), namedAliases)).NV(" ").NV(binop.n()).NV(" \'").NV(EscapeLiteral(((ColumnRef)(binop.M())).g())).NV("\'");
                        }
                    }
                    else if (((binop.M() is ResultColumn) 
                                && StringUtil.Qn(((ResultColumn)(binop.M())).h(), tableAlias))) {
                        if ((binop.L() is ColumnRef)) {
                            sb1.NV("\'").NV(EscapeLiteral(((ColumnRef)(binop.L())).g())).NV("\' ").NV(binop.n()).NV(" ").NV(ResolveAlias(((ResultColumn)(binop.M())).h(), namedAliases));
                        }
                    }
                }
            }
            string result = sb1.ToString();
            return result;
        }
        
        private string BuildSubCondition(ExpressionBase node, string[] tableAliasList) {
            // Passes no alias map, so names are not resolved through the spec's column map.
            string strNode = BuildCondition(node, tableAliasList, null);
            return strNode;
        }
        
        /// <summary>
        /// With no map or an empty map, and for names missing from the map, the name is returned
        /// unchanged. For example, a map {cust -&gt; c1} turns cust into c1.
        /// </summary>
        private string ResolveAlias(string tableAlias, SynchronizedTable<string, string> namedAliases) {
            string alias;
            if (((namedAliases == null) 
                        || (namedAliases.GetCount() == 0))) {
                alias = tableAlias;
            }
            else {
                alias = (namedAliases.ContainsKey(tableAlias) ? namedAliases.GetItem(tableAlias) : tableAlias);
            }
            return alias;
        }
        
        /// <summary>
        /// Only strings change: each single quote is doubled, so it's becomes it''s. Other values,
        /// including null, are returned as they are.
        /// </summary>
        private static object EscapeLiteral(object value) {
            string text = value as string;
            return ((text == null) ? value : text.Replace("\'", "\'\'"));
        }
        
        /// <summary>
        /// Doubling braces keeps a value containing text like {0} from being read as a slot when
        /// StringUtil.mw fills the template; null stays null.
        /// </summary>
        private static string EscapeBraces(object value) {
            return ((value == null) ? null : value.ToString().Replace("{", "{{").Replace("}", "}}"));
        }
        
        /// <summary>
        /// Records equality and LIKE comparisons between a column and a value into this.conditions,
        /// for HasMatchingKey to find later. Every path returns false.
        /// </summary>
        public virtual bool ScanExpression(ExpressionBase node, string targetAlias) {
            if ((node is BinaryExpression)) {
                BinaryExpression xop = ((BinaryExpression)(node));
                // When requireRestrictedSearchCriteria is set, only AND branches are followed, so
                // comparisons under an OR are not recorded.
                if (((this.requireRestrictedSearchCriteria == false) 
                            || (xop.a() == Connective.And))) {
                    ScanExpression(xop.v(), targetAlias);
                    ScanExpression(xop.t(), targetAlias);
                }
            }
            else if ((node is ConditionWrapper)) {
                return ScanExpression(((ConditionWrapper)(node)).GetInner(), targetAlias);
            }
            else if ((node is LeafExpression)) {
                LeafExpression binop = ((LeafExpression)(node));
                AtomKind op = binop.g();
                if ((IsPlaceholderKind(op) == true)) {
                    ResultColumn left = null;
                    ExpressionBase right = null;
                    // The column may be on either side. The other operand must have a non-null
                    // be(), which supplies the recorded value through i(null).
                    if ((binop.L() is ResultColumn)) {
                        left = ((ResultColumn)(binop.L()));
                        right = binop.M();
                    }
                    else if ((binop.M() is ResultColumn)) {
                        left = ((ResultColumn)(binop.M()));
                        right = binop.L();
                    }
                    if (((left != null) 
                                && ((right != null) && (right.be() != null)))) {
                        QueryField columnAlias = left.GetTable();
                        FilterCondition entry = new FilterCondition();
                        entry.SetName(left.h());
                        entry.SetValue(right.be().i(null));
                        entry.SetDataType(columnAlias);
                        entry.SetOperator(op);
                        // When a table field exists, the key is qualified with that field's alias,
                        // else its column name, else the incoming target alias; for example, alias
                        // o and name Region give BuildQualifiedName("o", "Region"). Without a
                        // table field, the key is the lowercased bare name.
                        if ((columnAlias != null)) {
                            targetAlias = StringUtil.Qs(StringUtil.Qs(columnAlias.GetAlias(), columnAlias.GetColumnName()), targetAlias);
                            this.conditions.Swap(BuildQualifiedName(targetAlias, entry.GetName()), entry);
                            return false;
                        }
                        this.conditions.Swap(entry.GetName().ToLower(), entry);
                    }
                }
            }
            return false;
        }
        
        public virtual bool IsPlaceholderKind(AtomKind op) {
            bool result = ((op == AtomKind.Equal) 
                        || (op == AtomKind.Like));
            return result;
        }
        
        /// <summary>
        /// A null field becomes empty. An empty prefix yields the field alone; otherwise the result
        /// is prefix.field, so ("o", "id") gives "o.id". Either form is then passed through
        /// StringUtil.cH.
        /// </summary>
        protected internal virtual string BuildQualifiedName(string prefix, string fieldlength) {
            fieldlength = StringUtil.Qs(fieldlength, "");
            string ret = StringUtil.cH((StringUtil.yv(prefix) ? fieldlength : (prefix + ("." + fieldlength))));
            return ret;
        }
        
        /// <summary>
        /// Looks up the alias-qualified key first, then the bare field name. A condition recorded
        /// without a table field matches any alias. One with a table field matches only when that
        /// field's alias equals alias.
        /// </summary>
        protected internal bool HasMatchingKey(string alias, string curfield) {
            curfield = StringUtil.Qs(curfield, "").ToLower();
            FilterCondition queryCond = this.conditions.GetItem(BuildQualifiedName(alias, curfield));
            if ((queryCond == null)) {
                queryCond = this.conditions.GetItem(curfield);
            }
            bool result;
            if ((queryCond == null)) {
                result = false;
            }
            else {
                result = ((queryCond.GetDataType() == null) 
                            || StringUtil.Qn(queryCond.GetDataType().GetAlias(), alias));
            }
            return result;
        }
        
        /// <summary>
        /// The base version delegates to FindEntries and ignores the alias.
        /// </summary>
        public virtual TypedList<FilterSpec> GetEntries(string targetTable, string targetAlias) {
            TypedList<FilterSpec> result = FindEntries(targetTable);
            return result;
        }
        
        /// <summary>
        /// Returns null, which ApplyFilter treats as no specs.
        /// </summary>
        public virtual TypedList<FilterSpec> FindEntries(string targetTable) {
            TypedList<FilterSpec> result = null;
            return result;
        }
        
        /// <summary>
        /// Checks run in a fixed order and the first match wins. An empty InternalTable gives
        /// ConditionOnly even when other fields are set. Next, a valueProperty that connection.Hb
        /// resolves to non-empty text gives SingleValue. Then a non-empty tblAliasColRelations
        /// gives ValueList, and a non-empty InternalColumn gives SubQuery. Anything else is None.
        /// </summary>
        private static FilterKind DetermineKind(FilterSpec refTable, DataConnection connection) {
            FilterKind kind;
            if (StringUtil.yv(refTable.InternalTable)) {
                kind = FilterKind.ConditionOnly;
            }
            else if (((refTable.valueProperty != null) 
                        && !(StringUtil.yv(connection.Hb(refTable.valueProperty))))) {
                kind = FilterKind.SingleValue;
            }
            else if (((refTable.tblAliasColRelations != null) 
                        && (refTable.tblAliasColRelations.Length > 0))) {
                kind = FilterKind.ValueList;
            }
            else if ((!(StringUtil.yv(refTable.InternalColumn)))) {
                kind = FilterKind.SubQuery;
            }
            else {
                kind = FilterKind.None;
            }
            return kind;
        }
        
        /// <summary>
        /// The limit comes from aliasLimits under the lowercased table name and defaults to 1.
        /// Specs whose relation column already has a recorded condition count towards the limit but
        /// are never returned. Unmatched specs are added in order while the count is below the
        /// limit. Example with limit 1 and specs X (matched), Y, Z: count starts at 1, so nothing
        /// is returned. If X is unmatched too, only X is returned.
        /// </summary>
        private TypedList<FilterSpec> SelectAvailableAlias(string targetTable, string targetAlias, TypedList<FilterSpec> refTableAlisases) {
            TypedList<FilterSpec> selected = new TypedList<FilterSpec>();
            int count = 0;
            int limit = (this.aliasLimits.ContainsKey(targetTable.ToLower()) ? this.aliasLimits.GetItem(targetTable.ToLower()) : 1);
            Cursor2<FilterSpec> entryEnumerator = refTableAlisases.CreateEnumerator();
            try {
                while (entryEnumerator.MoveNext()) {
                    FilterSpec refTable = entryEnumerator.Current;
                    if (HasMatchingKey(targetAlias, refTable.usrIntTblAliasRelation)) {
                        count = (count + 1);
                    }
                }
            }
            finally {
                if ((entryEnumerator != null)) {
                    ((IDisposable)(entryEnumerator)).Dispose();
                }
            }
            // The second pass starts again at the beginning of the list, with the count carried
            // over from the first pass.
            entryEnumerator = refTableAlisases.CreateEnumerator();
            try {
                while (entryEnumerator.MoveNext()) {
                    FilterSpec refTable = entryEnumerator.Current;
                    if (((HasMatchingKey(targetAlias, refTable.usrIntTblAliasRelation) == false) 
                                && (count < limit))) {
                        selected.Add(refTable);
                        count = (count + 1);
                    }
                }
            }
            finally {
                if ((entryEnumerator != null)) {
                    ((IDisposable)(entryEnumerator)).Dispose();
                }
            }
            TypedList<FilterSpec> result = selected;
            return result;
        }
        
        public sealed partial class FilterSpec {
            
            /// <summary>
            /// Returns the spec's namedAliases table, which BuildCondition uses through
            /// ResolveAlias.
            /// </summary>
            public SynchronizedTable<string, string> GetColumnMap() {
                SynchronizedTable<string, string> result = namedAliases;
                return result;
            }
        }
        
        private sealed partial class FilterQueryVisitor : SqlTreeRewriter {
            
            /// <summary>
            /// Each visitor serves one spec. It holds the main table and alias to look for and the
            /// spec whose subquery it injects; its skip list starts empty.
            /// </summary>
            public FilterQueryVisitor(DataConnection connection, string sqlMainTable, string sqlMainAlias, FilterQueryBuilder.FilterSpec curTableAlias) {
                this.skipNext = false;
                this.processedSel = new TypedList<QueryField>();
                this.selsForSkip = new TypedList<IQueryNode>();
                this.connection = connection;
                this.mainTable = sqlMainTable;
                this.mainAlias = sqlMainAlias;
                this.curTableAlias = curTableAlias;
            }
            
            /// <summary>
            /// Any exception from the walk is rethrown as a SinkException with an empty message and
            /// StringUtil.vb of the original.
            /// </summary>
            public void RunFilter(IQueryNode select) {
                try {
                    ProcessNode(select);
                }
                catch (System.Exception ex) {
                    throw new SinkException("", StringUtil.vb(ex));
                }
            }
            
            /// <summary>
            /// A pending skipNext, set when the previous field held a nested query, makes this node
            /// be passed over once and then cleared. Otherwise the per-node state is reset. Nodes
            /// in selsForSkip, the subqueries this visitor inserted, are not walked, so an injected
            /// query is not filtered again.
            /// </summary>
            protected override bool ProcessNode(IQueryNode select) {
                bool result;
                if ((this.skipNext == true)) {
                    this.skipNext = false;
                    result = false;
                }
                else {
                    this.isImplicitCrossJoinConditionFound = false;
                    this.processedSel = new TypedList<QueryField>();
                    if ((this.selsForSkip.Contains(select) == true)) {
                        result = false;
                    }
                    else {
                        result = base.ProcessNode(select);
                    }
                }
                return result;
            }
            
            /// <summary>
            /// Fields with a nested query are left out of processedSel and arm skipNext, so the
            /// next ProcessNode call returns false without walking.
            /// </summary>
            protected override QueryField Rewrite(QueryField select) {
                this.skipNext = select.HasNestedQuery();
                QueryField newSelect;
                if ((this.skipNext == false)) {
                    this.processedSel.Add(select);
                }
                newSelect = base.Rewrite(select);
                return newSelect;
            }
            
            /// <summary>
            /// This runs only in the WHERE phase and at most once per node. The generated condition
            /// is added only when a field of the main table under the main alias was seen in this
            /// node.
            /// </summary>
            protected override Expression Rewrite(Expression foundTable) {
                if (((this.currentPhase == ResolveMode.Where) 
                            && (this.isImplicitCrossJoinConditionFound == false))) {
                    if ((IsImplicitCrossJoinCondition() == true)) {
                        this.isImplicitCrossJoinConditionFound = true;
                        Expression retTable = GenerateQueryJoinTable();
                        if ((retTable is ChildRef)) {
                            this.selsForSkip.Add(((ChildRef)(retTable)).Y());
                        }
                        // An existing condition is kept and ANDed with the generated one; if there
                        // is no condition, the generated one stands alone.
                        foundTable = (foundTable == null ? retTable : new BinaryExpression(foundTable, Connective.And, retTable));
                    }
                }
                Expression returnTable = base.Rewrite(foundTable);
                return returnTable;
            }
            
            /// <summary>
            /// Uses | instead of ||, so every field is checked. The result is true when any
            /// processed field has the main table as its column name and the main alias as its
            /// alias, both compared with StringUtil.Qn.
            /// </summary>
            private bool IsImplicitCrossJoinCondition() {
                bool result = false;
                Cursor2<QueryField> fieldEnumerator = this.processedSel.CreateEnumerator();
                try {
                    while (fieldEnumerator.MoveNext()) {
                        QueryField aliasedColumn = fieldEnumerator.Current;
                        result = (result 
                                    | ((StringUtil.Qn(aliasedColumn.GetColumnName(), this.mainTable) 
                                    && StringUtil.Qn(aliasedColumn.GetAlias(), this.mainAlias))));
                    }
                }
                finally {
                    if ((fieldEnumerator != null)) {
                        ((IDisposable)(fieldEnumerator)).Dispose();
                    }
                }
                bool returnBool = result;
                return returnBool;
            }
            
            /// <summary>
            /// Example: for main table Orders, alias o, relation column Region and ValueList values
            /// a and b, the text becomes Select * From [Orders] AS [o] WHERE [o].[Region] IN
            /// ('a','b'). A None status matches no branch and leaves the template empty.
            /// </summary>
            private Expression GenerateQueryJoinTable() {
                TextBuilder sb = new TextBuilder();
                string targetTableOnly;
                if ((StringUtil.yv(this.mainAlias))) {
                    targetTableOnly = ("[" + this.mainTable + "]");
                }
                else {
                    targetTableOnly = "[" + this.mainTable + "] AS [" + this.mainAlias + "]";
                }
                if ((this.curTableAlias.status == FilterKind.ConditionOnly)) {
                    // ConditionOnly uses only the carried user condition in slot {4}, which may be
                    // empty.
                    sb.NV("Select * From " + targetTableOnly + " {4}");
                }
                else if ((this.curTableAlias.status == FilterKind.SingleValue)) {
                    // The value from connection.Hb is quote-escaped first and then brace-escaped
                    // before it enters the template.
                    sb.NV("Select * From " + targetTableOnly + " WHERE [{0}].[{1}] = \'" + EscapeBraces(EscapeLiteral(this.connection.Hb(this.curTableAlias.valueProperty))) + "\'");
                }
                else if ((this.curTableAlias.status == FilterKind.ValueList)) {
                    sb.NV("Select * From " + targetTableOnly + " WHERE [{0}].[{1}] IN (");
                    // Values are comma separated and each is escaped like the single value above.
                    for (int loop = 0; (loop < this.curTableAlias.tblAliasColRelations.Length); loop = (loop + 1)) {
                        sb.NV((loop == 0 ? "" : ",")).NV("\'" + EscapeBraces(EscapeLiteral(this.curTableAlias.tblAliasColRelations[loop])) + "\'");
                    }
                    sb.NV(")");
                }
                else if ((this.curTableAlias.status == FilterKind.SubQuery)) {
                    sb.NV("Select * From " + targetTableOnly + " WHERE [{0}].[{1}] IN (SELECT [{2}].[{3}] FROM [{2}] {4})");
                }
                // Slots: {0} main alias (the main table when there is none), {1} relation column,
                // {2} internal table, {3} internal column, {4} the user's carried condition or empty.
                string sqlstr = StringUtil.mw(sb.ToString(), new string[] {
                            StringUtil.Qs(this.mainAlias, this.mainTable),
                            this.curTableAlias.usrIntTblAliasRelation,
                            this.curTableAlias.InternalTable,
                            this.curTableAlias.InternalColumn,
                            StringUtil.Qs(this.curTableAlias.condOrExpString, "")});
                // The filled text is parsed, alias resolution is registered, and aliases and
                // columns are resolved. The parsed statement's bx() expression, the same accessor
                // ApplyFilter scans, is returned for ANDing.
                SqlText rdParser = SqlText.g(sqlstr);
                rdParser.W(Configuration.u(new string[] {
                                "ResolveTableAlias"}), new AliasResolver(this.connection));
                new AliasVisitor(this.connection).ProcessQuery(rdParser);
                ResolveColumn(rdParser);
                Expression returnTable = rdParser.Z().bx();
                return returnTable;
            }
            
            /// <summary>
            /// Walks the provider chain from connection.HN() through ry() and stops at the first
            /// ScriptedMetadataProvider. For each field found in the statement, a new
            /// ScriptedMetadataProvider is asked for index metadata, and non-null results are
            /// stored under the column name. Lookup errors are swallowed and whatever was gathered
            /// is kept. PseudoColumnRewriter runs even when the map is empty.
            /// </summary>
            private void ResolveColumn(SqlText ar) {
                BaseProvider cUpdateColumn1 = this.connection.HN();
                SynchronizedTable<string, ColumnCollection2> columnList1 = new SynchronizedTable<string, ColumnCollection2>();
                while ((cUpdateColumn1 != null)) {
                    if ((cUpdateColumn1 is ScriptedMetadataProvider)) {
                        try {
                            ScriptedMetadataProvider cSchema1 = new ScriptedMetadataProvider(this.connection, null);
                            ItemSequence<QueryField> columnEnumerator = DataTypeMapper.X(ar.B()).n();
                            try {
                                while (columnEnumerator.MoveNext()) {
                                    QueryField columnExp = columnEnumerator.Current;
                                    ColumnMetadata[] pkColumArray1 = cSchema1.GetIndexes(columnExp.GetSchemaName(), columnExp.GetTableName(), columnExp.GetColumnName());
                                    if ((pkColumArray1 != null)) {
                                        columnList1.Swap(columnExp.GetColumnName(), new ColumnCollection2(pkColumArray1));
                                    }
                                }
                            }
                            finally {
                                if ((columnEnumerator != null)) {
                                    ((IDisposable)(columnEnumerator)).Dispose();
                                }
                            }
                        }
                        catch (System.Exception) {
                        }
                        break;
                    }
                    cUpdateColumn1 = cUpdateColumn1.ry();
                }
                new PseudoColumnRewriter(this.connection, columnList1).ProcessQuery(ar);
            }
        }
        
        private sealed partial class ItemCollector : SqlTreeRewriter {
            
            /// <summary>
            /// Only the statement is stored here; the walk itself runs in GetCollected.
            /// </summary>
            public ItemCollector(SqlText select) {
                this.collected = new TypedList<ColumnSource>();
                this.curQuerySpec = select;
            }
            
            protected override bool ProcessNode(IQueryNode select) {
                bool result;
                // Each source is added before its children are walked, so an outer source comes
                // before the sources nested in it.
                if ((select is ColumnSource)) {
                    this.collected.Add(((ColumnSource)(select)));
                }
                result = base.ProcessNode(select);
                return result;
            }
            
            /// <summary>
            /// Each call walks the statement again and appends to the same list. Exceptions are
            /// rethrown as SinkException, as in RunFilter.
            /// </summary>
            public TypedList<ColumnSource> GetCollected() {
                try {
                    ProcessQuery(this.curQuerySpec);
                }
                catch (System.Exception e) {
                    throw new SinkException("", StringUtil.vb(e));
                }
                TypedList<ColumnSource> retVal = this.collected;
                return retVal;
            }
        }
        
        /// <summary>
        /// DetermineKind sets these values. ApplyFilter keeps only one ValueList or SubQuery spec
        /// per field and drops None specs; the remaining kinds choose the SQL template in
        /// GenerateQueryJoinTable.
        /// </summary>
        public enum FilterKind {
            
            None,
            
            ConditionOnly,
            
            SingleValue,
            
            ValueList,
            
            SubQuery,
        }
    }
}
