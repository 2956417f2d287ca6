/*
 * Rewrites an expression tree to inline correlated column values. Each qualified column reference
 * is compared with each row source whose last child is a qualified column. On the first match, by
 * qualifier and by column name, the reference is replaced with a constant built from the source's
 * next value, and that source is marked as matched. AllMatched then reports whether every source
 * was used.
 */
namespace ConnectionProperties
{
    internal sealed class CorrelationMatcher : ExpressionRewriter
	{
        private ElementList<IRowSource> sources;
        private int[] matched;


        public CorrelationMatcher(RowCollection rows) {
            sources = rows.Rows();
            matched = new int[sources.Size()];
        }


        protected override IParameterValue MatchExpression(IParameterValue expression) {
            if (expression is ColumnEntry) {
                ColumnEntry column = (ColumnEntry)expression;
                // Unqualified columns are never replaced; they go to the base rewrite.
                if (column.GetQualifier() != null) {
                    for (int i = 0; i < sources.Size(); i++) {
                        IRowSource source = sources.Get(i);
                        IParameterValue sourceExpression = source.GetNode().GetLastChild();
                        if (sourceExpression is ColumnEntry) {
                            ColumnEntry sourceColumn = (ColumnEntry)sourceExpression;
                            // Sources whose expression has no qualifier cannot match and are
                            // skipped.
                            if (sourceColumn.GetQualifier() == null) { continue; }

                            string qualifier = sourceColumn.GetQualifier().ToText(), columnName = sourceColumn.GetColumnName();
                            if (NameComparer.NamesEqual(qualifier, column.GetQualifier().ToText()) && NameComparer.NamesEqual(columnName, column.GetColumnName())) {
                                // Pulls the source's current value, passing no row, and wraps its
                                // flags and value as a constant column spec.
                                IValueNode value = source.Next(null);
                                ColumnSpec replacement = new ColumnSpec(new ProviderDefaults(value.GetFlags(), value.Value(), null));
                                matched[i] = 1;
                                return replacement;
                            }
                        }
                    }
                }
            }
            return base.MatchExpression(expression);
        }


        public bool AllMatched()
        {
            // With no sources the loop does not run, so the result is true.
            for (int i = 0; i < matched.Length; i++) { if (matched[i] == 0) { return false; } }
            return true;
        }
    }

}
