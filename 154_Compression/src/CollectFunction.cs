/*
 * Collects every input into a Pqk accumulator through its Q method, skipping inputs whose Jx() is
 * true, and reports function code 16.
 */
using System;


namespace Compression
{
    class CollectFunction : PqL
    {
        public CollectFunction(Pqb node, ColumnInfo column, CompositionState state) : base(node, column, state)
        {
        }

        protected override ValueBase SelectInput(ParameterSet inputs, int index, bool skip)
        {
            return inputs.Count <= index ? new Pqk() : inputs.pM(index);
        }

        protected override IEntryKey ApplyCollect(ValueBase accumulator, IEntryKey input)
        {
            // A skipped input returns the accumulator unchanged. The Pqk cast below throws
            // InvalidCastException if the accumulator is of any other type.
            if (input.Jx())
            {
                return accumulator;
            }

            ((Pqk)accumulator).Q(input, a().P(), c());

            return accumulator;
        }

        public override int GetFunctionCode()
        {
            int type = 16;

            return type;
        }
    }
}
