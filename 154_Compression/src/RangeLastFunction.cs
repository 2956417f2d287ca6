/*
 * Passes useLast as true to the base but replaces SelectInput, so a missing input starts as a PRg
 * rather than the base's PRA. The range step itself is inherited unchanged.
 */
using System;

namespace Compression
{
    class RangeLastFunction : RangeFunction
    {
        public RangeLastFunction(Pqb node, ColumnInfo column, CompositionState state) : base(node, column, state, true)
        {
        }

        protected override ValueBase SelectInput(ParameterSet inputs, int index, bool skip)
        {
            if (inputs.Count <= index)
            {
                return new PRg();
            }

            ValueBase result = inputs.pM(index);

            return result;
        }
    }
}
