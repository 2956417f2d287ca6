/*
 * Wraps a non-compound query in a derived query. Each root column is expanded into the items
 * Collect finds for it among argument list 0. The expanded list becomes the select list of an
 * inner AliasScope, which is derived under a unique alias, and the distinct SqlNode entries of
 * argument list 0 become that derived query's columns. Expansion items other than the column
 * itself are placed on the returned outer AliasScope's source list. If the inner select list comes
 * out empty, it is filled with columns of the first plain source, and a diagnostic is reported.
 */
namespace DataProvider {
    internal sealed class SelectListExpander : CreateFor {
        public SelectListExpander(PlanBuilder context) : base(context) { }
        /// <summary>
        /// Returns null when argument list 0 is missing or empty, or when the root is a
        /// CompoundSource.
        /// </summary>
        protected override SelectStatement Build(PlanBuilder ownerContext, IScopeContext scope) {
            RecordList2<object> columnProperties = ownerContext.GetList((ArgumentKind)0);
            if (((columnProperties == null) || (columnProperties.Length() == 0))) {
                return null;
            }
            if ((ownerContext.GetRoot() is CompoundSource)) {
                return null;
            }
            CreateFor.ReferenceIndex visibleMap = BuildVisibilityMap(ownerContext, columnProperties);
            ItemList2<SqlNode> columns = ownerContext.GetRoot().Ga();
            DerivedTable root = (DerivedTable)ownerContext.GetRoot().Gh();
            ItemList2<SqlNode> selectList = new ItemList2<SqlNode>();
            ItemList2<SqlNode> hidden = new ItemList2<SqlNode>();
            // A column with no visible list is copied through Gh(). Otherwise each visible item
            // goes to the select list, and items other than the column itself are also kept as
            // hidden.
            foreach (SqlNode column in columns) {
                ItemList2<SqlNode> visible = visibleMap.p(column);
                if ((visible == null)) {
                    selectList.Add((SqlNode)column.Gh());
                    continue;
                }
                foreach (SqlNode item in visible) {
                    if ((item != (object)column)) {
                        hidden.Add(item);
                    }
                    selectList.Add(item);
                }
            }
            // Emptiness is recorded before the fallback below adds table columns to selectList.
            bool empty = ((selectList.GetCount() == 0));
            root = new AliasScope(root, true, (AliasScope.AliasMode)1);
            ((AliasScope)root).ac(selectList);
            string innerAlias = CreateFor.Uniquify("mq1234567890");
            DerivedTable innerQuery = CreateFor.Derive(root, innerAlias, null);
            ItemList2<SqlNode> columnList = innerQuery.Ga();
            // An empty list is filled with QueryCompiler.GetPivotColumns for the first plain
            // source. The added columns are traced only when the reporter is not a NullTracer and
            // there are some.
            if ((empty)) {
                IDiagnosticsReporter reporter = QueryExecModel.m((EvdeFenStatement)scope);
                reporter.ReportNamed("Mocking with nested query having an empty SELECT list.", (TraceLevel)2);
                columnList.Clear();
                QualifiedName table = FindFirstPlainSource(root.r());
                if ((table != null)) {
                    ItemList2<SqlNode> tableColumns = QueryCompiler.GetPivotColumns(ownerContext.GetEnvironment(), table);
                    selectList.AddRange(tableColumns);
                    if ((((reporter is NullTracer) == false) && ((tableColumns != null))) && (tableColumns.GetCount() > 0)) {
                        IdentifierFormatter formatter = IdentifierFormatter.I();
                        SqlBuilder builder = new SqlBuilder("Empty SELECT list is expanded implicitly with:\"\n");
                        foreach (SqlNode tableColumn in tableColumns)
                            builder.NM("\t\tSqlColumn: ").NM(formatter.AO(tableColumn)).NM("\n");
                        reporter.ReportNamed((builder.ToString()), (TraceLevel)2);
                    }
                }
            }
            // Entries that are SqlNodes are appended once each, in first-seen order; other entries
            // are skipped.
            System.Collections.Generic.HashSet<object> uniqueHash = new System.Collections.Generic.HashSet<object>();
            using (ItemEnumerator<object> enumerator = columnProperties.CreateEnumerator()) {
                while ((enumerator.MoveNext())) {
                    object property = enumerator.Current;
                    if ((property is SqlNode) && (uniqueHash.Contains(property) == false)) {
                        columnList.Add((SqlNode)property);
                        uniqueHash.Add(property);
                    }
                }
            }
            AliasScope retVal = new AliasScope(innerQuery, false, (AliasScope.AliasMode)0);
            retVal.GetSourceList().AddRange(hidden);// hidden columns
            return retVal;
        }
        /// <summary>
        /// Searches depth first, trying the join side before the parent. A name with options or a
        /// placeholder yields null, a plain name yields itself, and a name with a join but no
        /// source counts as found.
        /// </summary>
        private static QualifiedName FindPlainSource(QualifiedName name) {
            if (((name == null) || name.HasOptions() || name.IsPlaceholder()))
                return null;
            if ((name.IsPlain())) {
                return name;
            }
            if ((name.HasCondition())) {
                if ((!name.HasSource()))
                    return name;
                QualifiedName joined = FindPlainSource(name.GetCondition().g());
                if ((joined != null))
                    return joined;
            }
            if ((name.HasParent())) {
                QualifiedName parent = FindPlainSource(name.GetParent());
                if ((parent != null))
                    return parent;
            }
            return null;
        }
        /// <summary>
        /// Returns the first name for which FindPlainSource succeeds, or null for a null list or
        /// when none succeeds.
        /// </summary>
        private static QualifiedName FindFirstPlainSource(ItemList2<QualifiedName> names) {
            if ((names == null))
                return null;
            foreach (QualifiedName name in names) {
                QualifiedName found = FindPlainSource(name);
                if ((found != null))
                    return found;
            }
            return null;
        }
        /// <summary>
        /// Adds an entry for every root column, filled by Collect from properties.
        /// </summary>
        private CreateFor.ReferenceIndex BuildVisibilityMap(PlanBuilder context, RecordList2<object> properties) {
            ItemList2<SqlNode> columns = context.GetRoot().Ga();
            CreateFor.ReferenceIndex visibleMap = new CreateFor.ReferenceIndex();
            foreach (SqlNode column in columns) {
                ItemList2<SqlNode> visible = new ItemList2<SqlNode>();
                Collect(column, properties, visible, context, true);
                visibleMap.r(column, visible);
            }
            return visibleMap;
        }
    }
}
