/*
 * On each input, passes the group's total count, its grouping flag and whether its level is
 * nonzero to a PqH accumulator. A missing input starts as a PqH holding 0.0. The function requires
 * ordering and reports code 8.
 */
using System;


namespace Compression
{
    class PercentFunction : PqL
    {
        public PercentFunction(Pqb node, ColumnInfo column, CompositionState state) : base(node, column, state)
        {
        }

        protected override ValueBase SelectInput(ParameterSet inputs, int index, bool skip)
        {
            return inputs.Count <= index ? new PqH(0.0d) : inputs.pM(index);
        }

        public override void ValidateArguments(string name, NodeOptions scope, NodeOptions partition, NodeOptions order)
        {
            if (order == null)
            {
                PqL.i(name);
            }
        }

        protected override IEntryKey ApplyPercent(ValueBase accumulator, IEntryKey input)
        {
            // The input value itself is never read; only the group's state feeds the accumulator.
            GroupByNode group = (GroupByNode)a();

            ((PqH)accumulator).m(group.GetTotalCount(), group.IsGrouped(), group.GetLevel() != 0);

            return accumulator;
        }

        public override bool RequiresOrdering()
        {
            bool result = true;

            return result;
        }

        public override int GetFunctionCode()
        {
            int result = 8;

            return result;
        }
    }
}
