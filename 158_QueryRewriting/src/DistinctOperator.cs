/*
 * Implements a DISTINCT function over its forwarded operand by turning repeated values into a
 * shared null value, tracking raw keys in a hash set. The set exists only when the source is not
 * an IFieldCollection; otherwise values pass through unchanged. When the operand is a "*" table
 * row, BuildEvaluator instead flattens all rows into a DistinctRowList bound to the execution
 * context. Bind stores that context, so it must run before evaluation.
 */
using System;
using System.Collections.Generic;

namespace QueryRewriting
{
    /// <summary>
    /// This represents the DISTINCT(input) aggregate function,
    /// not the DISTINCT/ALL quantifier.
    /// </summary>
    internal class DistinctOperator : ForwardingOperator
    {
        private static IDataValue NullValue = LiteralValue2.Null;
        private System.Collections.Generic.HashSet<object> seen;
        private IExecutionContext context;
        private bool allColumns;

        public DistinctOperator(RoutineReference routine, IFieldSet source)
            : base("DISTINCT", source)
        {
            if (!(source is IFieldCollection))
            {
                // No set is made for an IFieldCollection source, and ProcessRow then returns every
                // value unchanged.
                this.seen = new System.Collections.Generic.HashSet<object>();
            }

            bm(routine);

        }

        internal bool IsPassThrough()
        {
            return allColumns;
        }

        public override void ReplaceOperand(IFieldValue a, IFieldValue b)
        {
            // True only when the new operand is a table row whose name matches "*" through
            // IdentifierUtils.C. BuildEvaluator then builds a DistinctRowList instead of the base
            // evaluation.
            allColumns = b != null && (b is ITableRow && IdentifierUtils.C(((ITableRow)b).ba(), "*"));
            base.ReplaceOperand(a, b);
        }

        public override void Bind(IExecutionContext a)
        {
            base.Bind(a);
            context = a;
        }

        public override void SetRowLimit(int p)
        {
            if (this.wS() != null) // only if an inner table exists
            {
                this.wS().SetRowLimit(p);
            }
        }

        protected override IDataValue BuildEvaluator(IRowList2 rows)
        {
            return allColumns ? BuildDistinctList(rows) : base.BuildEvaluator(rows);
        }

        // duplicate values are replaced by the null value
        protected override IDataValue ProcessRow(IDataValue x)
        {
            if (seen == null)
            {
                return x;
            }

            // Null values, and values with only a null key, become NullValue without entering the
            // set.
            if (x == null || x.HasOnlyNullKey())
            {
                return NullValue;
            }

            IDataValue key = x; // in case of error
            try
            {
                // The key is normalised through CellMath.x with the bound context, so Bind must
                // come before this. If it throws, the input itself serves as the key.
                key = CellMath.x(x, x.GetMaxParameters(), x.GetUnsetIndex(), context);
            }
            catch (System.Exception)
            {
            }

            // Example: the values 5, 5, 7 come out as 5, NullValue, 7, because the second 5 finds
            // its raw value already in the set.
            if (this.seen.Contains(key.GetRawValue()))
            {
                return NullValue;
            }

            this.seen.Add(key.GetRawValue());

            return x;
        }

        private IDataValue BuildDistinctList(IRowList2 rows)
        {
            DistinctRowList list = new DistinctRowList(context);

            foreach (IDataValue value in rows)
            {
                list.AddFlattened(value);
            }

            return list;
        }

        protected override IDataValue ProcessOutput(IDataValue value)
        {
            return value;
        }

        private sealed class DistinctRowList : sQQ
        {
            public DistinctRowList(IExecutionContext context) : base(context) { }
            /// <summary>
            /// Returns the list itself as its raw value.
            /// </summary>
            public override object GetRawValue() { return this; }
        }
    }
}
