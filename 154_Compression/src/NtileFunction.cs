/*
 * Validates the NTILE argument, then passes the bucket count, the group total and the grouping
 * flag to a PqX accumulator. A missing input starts as a PqX holding 1.
 */
using System;


namespace Compression
{
    class NtileFunction : PqL
    {
        public NtileFunction(Pqb node, ColumnInfo column, CompositionState state) : base(node, column, state)
        {
        }

        protected override ValueBase SelectInput(ParameterSet inputs, int index, bool skip)
        {
            return inputs.Count <= index ? new PqX((long)1) : inputs.pM(index);
        }

        public override void ValidateArguments(string name, NodeOptions scope, NodeOptions partition, NodeOptions order)
        {
            if (order == null)
            {
                PqL.i(name);
            }

            // scope must be a PDY whose JZ() holds. A null scope also fails the is test and
            // throws.
            if (!((scope is PDY) && scope.JZ()))
            {
                throw new Exception("Only an outer scope or standalone expressions and sub-queries are allowed in the function 'NTILE'");
            }
        }

        protected override IEntryKey ApplyNtile(ValueBase accumulator, IEntryKey input)
        {
            int type = input.JM();
            long buckets;
            // Only type codes 11 and 12 from JM() are accepted. Code 11 is unboxed as int and code
            // 12 as long; for example, an argument of code 11 holding 4 gives 4 buckets. Zero or a
            // negative count is rejected just below.
            if (type != 11 && type != 12)
            {
                throw new Exception("Only constant integer value is allowed in th" +
                    "e 'NTILE' argument.");
            }
            buckets = type == 11 ? (int)input.JE() : (long)input.JE();

            if (buckets <= 0)
            {
                throw new Exception("Function 'NTILE' takes only positive integer" +
                    " values");
            }

            GroupByNode group = (GroupByNode)a();

            ((PqX)accumulator).m(buckets, group.GetTotalCount(), group.IsGrouped());

            return accumulator;
        }
    }
}
