/*
 * On each input that is not skipped, stores a value built from the accumulator's i(). SelectInput
 * records the skip flag, so it must run before ApplyInput for the same row. The column is passed
 * to the base as null, and code 11 is reported.
 */
using System;


namespace Compression
{
    class FirstValueFunction : PqL
    {
        public FirstValueFunction(Pqb node, CompositionState state) : base(node, null, state)
        {
        }

        protected override ValueBase SelectInput(ParameterSet inputs, int index, bool skip)
        {
            skipInput = skip;

            return inputs.Count <= index ? new ValueWrapper((object)0) : inputs.pM(index);
        }

        protected override IEntryKey ApplyInput(ValueBase accumulator, IEntryKey input)
        {
            if (skipInput)
            {
                return accumulator;
            }

            accumulator.s();

            accumulator.WS(GetFirstValue(accumulator));

            return accumulator;
        }

        public override bool RequiresOrdering()
        {
            bool result = true;

            return result;
        }

        public override int GetFunctionCode()
        {
            int type = 11;

            return type;
        }

        protected virtual object GetFirstValue(ValueBase accumulator)
        {
            // The value is narrowed to a boxed int here, whereas LastValueFunction stores it
            // without narrowing.
            object value = (int)accumulator.i();

            return value;
        }

        private bool skipInput;
    }
}
