/*
 * Collects inputs into a PSZ, but only when the type of the first input whose Jx() is false passes
 * a check against selected SharedState.qA kinds. That decision is made once per instance and then
 * applies to every later input. ResolveValue hands the collection the function code from
 * CachedRankFunction instead of running the base offset step.
 */
using System;

namespace Compression
{
    class DistinctFunction : CachedRankFunction
    {
        public DistinctFunction(Pqb node, ColumnInfo column, CompositionState state) : base(node, column, state)
        {
        }

        protected override ValueBase SelectInput(ParameterSet inputs, int index, bool skip)
        {
            if (inputs.Count <= index)
            {
                return new PSZ();
            }

            ValueBase result = inputs.pM(index);

            return result;
        }

        protected override IEntryKey ApplyCast(ValueBase accumulator, IEntryKey input)
        {
            // Until an input with a false Jx() arrives, isSupported stays false, so any earlier
            // inputs are dropped.
            if (isFirst && !input.Jx())
            {
                int type = input.Jd();

                isSupported = type == SharedState.qA.u.D() ||
                    type == SharedState.qA.B.D() ||
                    type == SharedState.qA.l.D() ||
                    SharedState.qA.X(type);

                isFirst = false;
            }

            if (isSupported)
            {
                accumulator.WS(input);
            }

            return accumulator;
        }

        protected override IEntryKey ResolveValue(ValueBase accumulator)
        {
            if (accumulator == null || accumulator.Jx())
            {
                return accumulator;
            }

            PSZ distinctValues = (PSZ)accumulator;

            distinctValues.m(GetFunctionCode(), c());

            return accumulator;
        }

        private bool isSupported = false;
        private bool isFirst = true;
    }
}
