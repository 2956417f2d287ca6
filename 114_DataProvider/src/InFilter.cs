/*
 * Builds an IN term from a single-column subquery. BuildResult reads each row's first column into
 * a ValueSet, and GetSqlText later reads that set back through GetSubqueryValue. GetSqlText turns
 * the stored values into a quoted IN list.
 */
using System;

namespace DataProvider
{
    internal class InFilter : SubqueryTerm
    {
        /**
         * Simple constructor.
         */
        internal InFilter(ColumnReference cq, string a, INode jq, ExecModelBase jqq, IDataSource np) : base(cq, a, jq, jqq, np, true) { }

        protected override QueryTerm CreateInstance(ColumnReference b, string a, INode jq, ExecModelBase jqq, IDataSource np)
        {
            QueryTerm term = new InFilter(b, a, jq, jqq, np);
            return term;
        }

        protected override bool TryApply(IRecordCursor b)
        {
            // Only a one-column subquery result can feed an IN list; a wider result makes the term
            // not apply.
            bool applies = b.GetColumnCount() == 1;
            return applies;
        }

        /**
         * Overridden to get multi-row results.
         */
        protected override IListItem BuildResult(IRecordCursor b)
        {
            ColumnInfo[] columns = b.GetColumns();
            int type = columns[0].p();
            // With column type code 16, the set passes each non-null key through the config's j
            // method before storing or looking it up.
            bool convertKeys = type == 16;
            ValueSet values = new ValueSet(convertKeys);
            while (b.MoveNext())
            {
                object value = b.GetValue(0);
                // Null cells are dropped, so a subquery returning only nulls yields an empty set.
                if (value != null)
                {
                    values.Include(new NullValue(value, type));
                }
            }
            IListItem res = values;
            return res;
        }


        /**
         * Returns an IN list for the values of the subquery; null if there are none.
         */
        protected override string GetSqlText(ExpressionGroups qp)
        {
            ValueSet netos = (ValueSet)(object)GetSubqueryValue(qp);
            if (netos.CountKeys() == 0)
            {
                return null; // don't apply this rule!
            }
            TextBuilder sb = new TextBuilder();
            sb.tx("IN (");
            bool any = false;
            foreach (IListItem k in netos.Keys)
            {
                bool qz = k.IsNull();
                if (qz)
                {
                    continue;
                }
                if (any)
                {
                    sb.tx(", ");
                }
                string text = QueryContext.GetConfig(false).j(k.GetRawValue());
                // Each value is quoted with embedded quotes doubled, e.g. O'Neil becomes
                // 'O''Neil'.
                sb.tx("'").tx(text == null ? null : text.Replace("'", "''")).tx("'");
                any = true;
            }
            // Reached when every key was null; returning null means the rule is not applied, as
            // with an empty set.
            if (!any)
            {
                return null;
            }
            sb.tx(")");
            string res = sb.ToString();
            return res;
        }
    }
}
