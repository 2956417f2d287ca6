/*
 * Two helpers for SQL syntax trees live here. ReferenceCollector starts from a predicate and walks
 * predicates, expressions, sources and qualified names by mutual recursion, gathering every
 * ColumnExpression it reaches into one list. ColumnResolver3 is an IRowLogger callback: each
 * CollectColumn call turns a selected value into an ExtendedSettings entry in its own column
 * collection, and may skip wildcard-expanded columns or record an exception. The strict-mode flag
 * and the column filter are read inside CollectColumn, so set them before the columns arrive; read
 * the results afterwards through GetColumns and GetError.
 */
using System;

namespace DataProvider
{
	internal sealed class ReferenceCollector
    {
        /// <summary>
        /// One list is created here and passed down every recursive call, so all matches from the
        /// whole tree end up in a single result; an empty list means no ColumnExpression was
        /// reachable.
        /// </summary>
        public static RecordList2<SqlNode> Collect(Predicate predicate)
        {
            var result = new RecordList2<SqlNode>();
            CollectPredicate(result, predicate);
            return result;
        }
        private static void CollectNode(RecordList2<SqlNode> list, SqlNode node)
        {
            // The type checks run in order and the first match wins. Node kinds that match none of
            // them add nothing and are not descended into.
            bool flag = !(node is FunctionCall);
            if (!flag)
            {
                // Each expression in the sequence from GP().W() is walked as a full expression, so
                // columns nested inside function arguments are found.
                var enumerator = ((FunctionCall)node).GP().W();
                try
                {
                    while (enumerator.MoveNext())
                    {
                        Expression item = enumerator.Current;
                        CollectExpression(list, item);
                    }
                }
                finally { flag = enumerator == null; if (!flag) { enumerator.Dispose(); } }
            }
            else
            {
                flag = !(node is ColumnItem) && !(node is ExpressionWrapper);
                if (!flag)
                {
                    CollectExpression(list, node.GetExpression());
                }
                else
                {
                    flag = !(node is ColumnExpression);
                    if (!flag)
                    {
                        // This is the only place anything is added, and nothing checks the list
                        // first, so a node reached along two paths is added twice.
                        list.Add(node);
                    }
                }
            }
        }
        private static void CollectName(RecordList2<SqlNode> list, QualifiedName name)
        {
            // The source is always walked. The condition, the projection's parts and the name's
            // options are walked only when GetCondition is non-null.
            ReferenceCollector.CollectSource(list, name.GetSource());
            Projection projection = name.GetCondition();
            if (projection != null)
            {
                ReferenceCollector.CollectPredicate(list, projection.j());
                ReferenceCollector.CollectName(list, projection.g());
                // These options are enumerated only when a condition exists; without one they are
                // not visited.
                var enumerator = name.GetOptions().x().W();
                try
                {
                    while (enumerator.MoveNext())
                    {
                        Expression item = enumerator.Current;
                        ReferenceCollector.CollectExpression(list, item);
                    }
                }
                finally { var flag = enumerator == null; if (!flag) { enumerator.Dispose(); } }
            }
        }
        private static void CollectSource(RecordList2<SqlNode> list, SelectStatement statement)
        {
            // A compound source recurses into its left side and then its right. A DerivedTable
            // walks three sequences: its nodes, then the Gy() predicate, then the qualified names
            // from r(). Any other source adds nothing.
            bool flag = !(statement is CompoundSource);
            if (!flag)
            {
                var compound = (CompoundSource)statement;
                ReferenceCollector.CollectSource(list, compound.GetLeft());
                ReferenceCollector.CollectSource(list, compound.GetRight());
            }
            else
            {
                flag = !(statement is DerivedTable);
                if (!flag)
                {
                    var derived = (DerivedTable)statement;
                    var enumerator = derived.Ga().W();
                    try
                    {
                        while (enumerator.MoveNext())
                        {
                            SqlNode item = enumerator.Current;
                            ReferenceCollector.CollectNode(list, item);
                        }
                    }
                    finally { flag = enumerator == null; if (!flag) { enumerator.Dispose(); } }
                    ReferenceCollector.CollectPredicate(list, derived.Gy());
                    var enumerator2 = derived.r().W();
                    try
                    {
                        while (enumerator2.MoveNext())
                        {
                            QualifiedName item2 = enumerator2.Current;
                            ReferenceCollector.CollectName(list, item2);
                        }
                    }
                    finally { flag = enumerator2 == null; if (!flag) { enumerator2.Dispose(); } }
                }
            }
        }
        private static void CollectExpression(RecordList2<SqlNode> list, Expression expression)
        {
            // SqlNode is tested first, so anything that is a SqlNode goes to CollectNode even if
            // it also matches a later type.
            bool flag = !(expression is SqlNode);
            if (!flag)
            {
                ReferenceCollector.CollectNode(list, (SqlNode)expression);
            }
            else
            {
                flag = !(expression is SourceExpression);
                if (!flag)
                {
                    ReferenceCollector.CollectSource(list, ((SourceExpression)expression).GetSource());
                }
                else
                {
                    flag = !(expression is BinaryExpression);
                    if (!flag)
                    {
                        var binary = (BinaryExpression)expression;
                        ReferenceCollector.CollectExpression(list, binary.GetLeft());
                        ReferenceCollector.CollectExpression(list, binary.GetRight());
                    }
                    else
                    {
                        flag = !(expression is Predicate);
                        if (!flag)
                        {
                            var predicate = (Predicate)expression;
                            ReferenceCollector.CollectPredicate(list, predicate);
                        }
                        else
                        {
                            flag = !(expression is ExpressionGroup);
                            if (!flag)
                            {
                                var group = (ExpressionGroup)expression;
                                // Each member of the group is walked as an ordinary expression, so
                                // groups may nest to any depth.
                                foreach (Expression current in group.q())
                                {
                                    ReferenceCollector.CollectExpression(list, current);
                                }
                            }
                        }
                    }
                }
            }
        }
        private static void CollectPredicate(RecordList2<SqlNode> list, Predicate predicate)
        {
            bool flag = !(predicate is BinaryPredicate);
            if (!flag)
            {
                var binary = (BinaryPredicate)predicate;
                ReferenceCollector.CollectExpression(list, binary.GetLeft());
                ReferenceCollector.CollectExpression(list, binary.GetRight());
            }
            else
            {
                flag = !(predicate is PredicateWrapper2);
                if (!flag)
                {
                    var wrapper = (PredicateWrapper2)predicate;
                    // Only the expression returned by d() is walked; the wrapper adds nothing
                    // else.
                    ReferenceCollector.CollectExpression(list, wrapper.d());
                }
                else
                {
                    flag = !(predicate is ValuePredicate);
                    if (!flag)
                    {
                        var valuePredicate = (ValuePredicate)predicate;
                        ReferenceCollector.CollectSource(list, valuePredicate.GetValue());
                    }
                    else
                    {
                        flag = !(predicate is IJoinNode);
                        if (!flag)
                        {
                            var join = (IJoinNode)predicate;
                            ReferenceCollector.CollectExpression(list, join.r());
                            Expression condition = join.C();
                            flag = condition == null;
                            if (!flag)
                            {
                                // A non-null condition must be a SourceExpression, or this cast
                                // throws InvalidCastException; a null condition is simply skipped.
                                ReferenceCollector.CollectSource(list, ((SourceExpression)condition).GetSource());
                            }
                        }
                        else
                        {
                            flag = !(predicate is ComparePredicate);
                            if (!flag)
                            {
                                var compare = (ComparePredicate)predicate;
                                // When r() is null, both r() and C() are skipped, but rt() is
                                // still walked below.
                                flag = compare.r() == null;
                                if (!flag)
                                {
                                    ReferenceCollector.CollectExpression(list, compare.r());
                                    // C() is walked only when StringUtil.tA returns false for
                                    // "PREDICT TRUE" and A().
                                    flag = StringUtil.tA("PREDICT TRUE", compare.A());
                                    if (!flag)
                                    {
                                        ReferenceCollector.CollectExpression(list, compare.C());
                                    }
                                }
                                ReferenceCollector.CollectExpression(list, compare.rt());
                            }
                        }
                    }
                }
            }
        }
    }


    /// <summary>
    /// The binding flag is fixed at construction. Strict mode and the filter can be changed later,
    /// and each change affects only the CollectColumn calls made after it.
    /// </summary>
    internal sealed class ColumnResolver3 : IRowLogger
    {
        private bool strictMode = false;
        private bool binding = false;
        /// <summary>
        /// Each instance starts with its own empty column collection, so results from separate
        /// resolvers never mix.
        /// </summary>
        public ColumnResolver3(bool binding)
        {
            this.columns = new ColumnInfoCollection();
            this.binding = binding;
        }
        public void SetStrictMode(bool flag)
        {
            this.strictMode = flag;
        }
        public void SetColumnFilter(PseudoColumnFilter columnFilter)
        {
            this.filter = columnFilter;
        }
        public void CollectColumn(CommandColumnMapper selectStmt, QualifiedName column, SqlNode value, ConnectionSettings5 columnDescriptor)
        {
            // In binding mode a missing descriptor is built from the column name, or "" when
            // column is null, and value.q(). Outside binding mode columnDescriptor must be
            // non-null, or the next GetUsername call throws.
            bool flag = !this.binding;
            if (!flag)
            {
                string text = (column != null) ? column.GetName() : "";
                string text2 = value.q();
                flag = (columnDescriptor == null);
                if (flag)
                {
                    columnDescriptor = new ConnectionSettings5(-1, "", "", text, text2, 16, 0, 2000, 0, 0, false, false, false, true, true, false, false, null, null, null);
                }
            }
            string name = columnDescriptor.GetUsername();
            string columnTypeName = columnDescriptor.GetPassword();
            // The name starts as the descriptor's GetUsername value, and a non-null column
            // replaces it with its alias.
            flag = (column != null);
            if (flag)
            {
                name = column.GetAlias();
            }
            bool flag2 = false;
            // Only WildcardSource values can be skipped. Any other value always gets an entry, and
            // its type name is replaced by value.l().
            bool flag3 = value is WildcardSource;
            if (flag3)
            {
                try
                {
                    bool flag4 = StringUtil.tX(columnDescriptor.ResolveName("IsPseudoColumn"), false);
                    // A wildcard column is skipped when it is flagged IsPseudoColumn, a filter is
                    // set, and the filter rejects the name and type. If it survives that check, it
                    // is also skipped when UseCache() is true.
                    bool flag5 = !flag4 || this.filter == null || this.filter.Matches(name, columnTypeName);
                    if (!flag5)
                    {
                        flag2 = true;
                    }
                    else
                    {
                        bool flag7 = columnDescriptor.UseCache();
                        if (flag7)
                        {
                            flag2 = true;
                        }
                    }
                }
                catch (Exception e)
                {
                    // An exception in this check is stored instead of thrown, and only the latest
                    // one is kept. The column is then still added, because flag2 remains false
                    // unless an exception comes only after it was set.
                    this.error = e;
                }
            }
            else
            {
                columnTypeName = value.l();
            }
            bool flag8 = !flag2;
            if (flag8)
            {
                // The position comes from columns.U() at the moment of the call, so it depends on
                // the entries already present.
                this.columns.r(CreateColumnInfo(this.columns.U(), columnDescriptor, name, columnTypeName));
            }
        }
        public void OnError(CommandColumnMapper mapper, QualifiedName column, SqlNode value, DetailedException exception, bool[] handled)
        {
            bool flag = !this.binding;
            if (!flag)
            {
                // Only in binding mode, and only when StringUtil.tA returns true for the exception
                // code and "COLUMN_NOT_FOUND", is handled[0] set. handled needs at least one
                // element. Other errors leave it untouched.
                flag = !StringUtil.tA(exception.GetCode(), "COLUMN_NOT_FOUND");
                if (!flag)
                {
                    handled[0] = true;
                }
            }
        }
        public ColumnInfoCollection GetColumns()
        {
            // This is the live collection, so later CollectColumn calls keep adding to the object
            // returned here.
            ColumnInfoCollection result = this.columns; 
            return result;
        }
        public Exception GetError()
        {
            Exception result = this.error;
            return result;
        }
        private ExtendedSettings CreateColumnInfo(int position, ConnectionSettings5 columnDesc, string columnName, string columnTypeName)
        {
            ExtendedSettings result;
            // The two branches differ in only three constructor arguments. Strict mode passes true
            // instead of TrackChanges() and false instead of AllowBatch() and LogQueries().
            // Everything else is the same, including columnTypeName passed twice.
            bool flag = !strictMode;
            if (!flag)
            {
                result = new ExtendedSettings(position, columnDesc.GetHost(), columnDesc.GetDatabase(), columnDesc.GetUsername(), columnName, columnTypeName, columnTypeName, columnDesc.GetPort(), columnDesc.GetTimeout(), columnDesc.GetRetryCount(), columnDesc.GetRetryDelay(), columnDesc.GetPoolSize(), columnDesc.AllowNulls(), columnDesc.IsPooled(), columnDesc.UseCache(), true, columnDesc.ForceEncryption(), false, false, columnDesc.GetCharset(), columnDesc.GetCollation(), OptionListHelpers.Flatten(columnDesc));
            }
            else
            {
                result = new ExtendedSettings(position, columnDesc.GetHost(), columnDesc.GetDatabase(), columnDesc.GetUsername(), columnName, columnTypeName, columnTypeName, columnDesc.GetPort(), columnDesc.GetTimeout(), columnDesc.GetRetryCount(), columnDesc.GetRetryDelay(), columnDesc.GetPoolSize(), columnDesc.AllowNulls(), columnDesc.IsPooled(), columnDesc.UseCache(), columnDesc.TrackChanges(), columnDesc.ForceEncryption(), columnDesc.AllowBatch(), columnDesc.LogQueries(), columnDesc.GetCharset(), columnDesc.GetCollation(), OptionListHelpers.Flatten(columnDesc));
            }
            return result;
        }
        /// <summary>
        /// The error stays null until the wildcard check in CollectColumn throws.
        /// </summary>
        private Exception error;
        private ColumnInfoCollection columns;
        private PseudoColumnFilter filter;
    }
}
