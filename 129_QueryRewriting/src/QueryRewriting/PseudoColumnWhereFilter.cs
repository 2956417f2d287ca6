/*
 * Removes WHERE conditions on columns that the fixed table's field metadata does not allow in a
 * filter. In the Where phase, a column reference is replaced with null when dropUnfiltered is set
 * and its column is neither a parameter nor flagged IsValidInWhere. Tables absent from the field
 * sources are left alone. RewritePredicate then carries those nulls upward: a Pair keeps whichever
 * side survived, and a Binary with a missing side becomes null.
 */
using System;

namespace QueryRewriting
{
    internal class PseudoColumnWhereFilter : QueryRewriter
    {
        private readonly KeyedMap<string, FieldSource> fieldSources;
        private readonly bool dropUnfiltered;
        private readonly SqlTable table;

        public PseudoColumnWhereFilter(KeyedMap<string, FieldSource> s, SqlTable o, bool d) : base()
        {
            fieldSources = s;
            dropUnfiltered = d;
            table = o;
        }
        protected override ColumnReference2 RewriteTableSource(ColumnReference2 c)
        {
            if (CurrentPhase == NodeKind.Where && c is ColumnReference) {
                // Field sources are keyed by the lower-cased table name.
                string g = Compare.ToLower(table.GetName());
                
                if (fieldSources.ContainsKey(g)) {

                    FieldSource i = fieldSources.Get(g);

                    Column t = i.GetColumn(c.GetName());
                    bool x = false;

                    if (t != null && (t.IsParameter() || Compare.ToBoolean(t.GetProperty("IsValidInWhere"), false))) {
                        x = true;
                    }

                    // A column not found in the table's metadata also counts as not allowed, since
                    // x stays false.
                    if (!x && dropUnfiltered) {
                        return null;
                    }
                }
            }

            return base.RewriteTableSource(c);
        }

        protected override Condition RewritePredicate(Condition r) {
            Condition rt;

            if (r is Pair) {
                Pair rx = (Pair)r;

                Expression g = RewriteExpression(rx.GetLeft());
                Expression t = RewriteExpression(rx.GetRight());

                if (g != rx.GetLeft() || t != rx.GetRight()) {
                    // When only one side of a Pair remains, that side is cast to Condition and
                    // used alone. With neither side left, the whole Pair disappears.
                    if (null != g && null != t)
                        rt = new Pair(g, rx.GetOperator(), t);
                    else if (null != g)
                        rt = (Condition)g;
                    else if (null != t)
                        rt = (Condition)t;
                    else
                        rt = null;
                } else {
                    rt = rx;
                }
            } else if (r is Binary) {
                Binary d = (Binary)r;

                Expression g = RewriteExpression(d.GetLeft());
                Expression t = RewriteExpression(d.GetRight());

                if (g != d.GetLeft() || t != d.GetRight()) {
                    // The rebuilt Binary is made from the rewritten sides and the operator only.
                    if (null != g && null != t)
                        rt = new Binary(g, d.GetOperator(), t);
                    else
                        rt = null;
                } else {
                    rt = d;
                }

            } else {
                rt = base.RewritePredicate(r);
            }

            return rt;
        }
    }
}
