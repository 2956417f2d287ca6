/*
 * For each input, passes the group's level, its grouping flag and c() to a PRc accumulator.
 * useLast is fixed at construction and decides whether a missing input starts as a PRA or a PRc.
 * The function reports code 12.
 */
using System;


namespace Compression
{
    class RangeFunction : PqL
    {
        public RangeFunction(Pqb node, ColumnInfo column, CompositionState state, bool useLast) : base(node, column, state)
        {
            this.useLast = useLast;
        }

        public override void ValidateArguments(string name, NodeOptions scope, NodeOptions partition, NodeOptions order)
        {
            if (order == null)
            {
                PqL.i(name);
            }
        }

        protected override ValueBase SelectInput(ParameterSet inputs, int index, bool skip)
        {
            return inputs.Count <= index ?
                   (useLast ? (ValueBase)new PRA() : new PRc()) : inputs.pM(index);
        }

        protected override IEntryKey ApplyRange(ValueBase accumulator, IEntryKey input)
        {
            // The cast requires the accumulator to be a PRc; any other type throws
            // InvalidCastException.
            GroupByNode group = (GroupByNode)a();

            ((PRc)accumulator).IY(group.GetLevel(), group.IsGrouped(), c());

            return accumulator;
        }

        public override int GetFunctionCode()
        {
            int result = 12;

            return result;
        }

        private bool useLast = false;
    }
}
