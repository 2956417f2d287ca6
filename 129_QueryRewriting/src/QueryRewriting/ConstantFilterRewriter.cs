/*
 * Wraps a Builder statement in a new query from SqlHelper.d, which gets a fixed alias and the
 * limit read from a clone. The value read through O() stays inside the clone only when it exists
 * and options.J((ErrorKind)8) is null; otherwise the wrapper receives it through J. A flagged
 * source with a plain projection is first turned into a SelectBuilder, and its limit is handed to
 * context.RN.
 */
namespace QueryRewriting {
    using System.Transactions;

    using fv1508m.kLC;

    using fv1508m.ke0;

    using kz6eb89;

    using fo754r;

    using jUU.zabhih;

    using jf3519l;


    using ln394l;

using System.IO;using System.Xml;using System.Data;using System.Data.Common;using System.Text.RegularExpressions;

using k6;

internal class ConstantFilterRewriter : SubqueryColumnRewriter {
        /// <summary>
        /// True when QueryHelpers.y accepts the call's own name, or recursively any argument that
        /// is itself a Call. Arguments of other kinds are not inspected.
        /// </summary>
        private static bool ContainsAggregate(Call call) {
            bool isAggregate = QueryHelpers.y(((ColumnReference2)call).GetName());
            if (isAggregate) {
                return true;
            }
            foreach (Expression argument in call.I()) {
                if (argument is Call && ContainsAggregate((Call)argument)) {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// True for an empty list. Returns false at the first Call column for which
        /// ContainsAggregate holds.
        /// </summary>
        private static bool HasNoAggregates(ItemList<ColumnReference2> columns) {
            foreach (ColumnReference2 column in columns) {
                if (column is Call && ContainsAggregate((Call)column)) {
                    return false;
                }
            }
            return true;
        }

        public ConstantFilterRewriter(RewriteOptions options) : base(options) {
        }
        public override bool IsFlattenable() {
            bool flattenable = false;
            return flattenable;
        }
        protected override JobHandle Rewrite(RewriteOptions options, ExecutionContext context) {
            TableStatement statement = options.k();
            bool supported = statement is Builder;
            if (!supported) {
                return null;
            }
            // preserved and limit are read from the clone before F(null), and possibly J(null),
            // run on it.
            Builder query = (Builder)options.k().Clone();
            Expression preserved = query.O();
            Expression limit = query.x();
            // When keepInPlace holds, J(null) and the flagged-source branch are skipped, and the
            // wrapper never receives preserved.
            bool keepInPlace = preserved != null && options.J((ErrorKind)8) == null;
            query.F(null);
            if (!keepInPlace) {
                query.J(null);
                SqlTable table = statement.GetTable();
                object info = options.A(table);
                bool sourceFlagged = info is kfp && ((kfp)info).Q();
                if (sourceFlagged) {
                    // Conversion requires all of the following: the clone is not materialized,
                    // there is no preserved value, fo() and lh() are null or have V() of 0, there
                    // is no foreign key and no H() value, and no column contains an aggregate. A
                    // non-null limit is then cloned and registered for the new query's table
                    // through context.RN.
                    bool plain = !query.IsMaterialized() && preserved == null && (query.fo() == null || query.fo().V() == 0) && (query.lh() == null || query.lh().V() == 0) && (query.GetForeignKey() == null && query.H() == null) && HasNoAggregates(query.GetColumns());
                    if (plain) {
                        query = new SelectBuilder(query, true, (SelectBuilder.SelectMode)2);
                        if (limit != null) {
                            context.RN(query.GetTable(), (Expression)limit.Clone());
                        }
                    }
                }
            }
            string alias = SqlHelper.d("mq1234567890");
            Builder result = SqlHelper.d(query, alias, limit);
            // The wrapper receives preserved through the same J setter that was cleared on the
            // clone.
            if (!keepInPlace) {
                result.J(preserved);
            }
            return result;
        }
    }
}
