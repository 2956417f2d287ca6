/*
 * Feeds each input into a PRR accumulator, using an offset and a default value read from the
 * group's arguments. Null inputs can optionally be replaced with the last non-null input.
 * ReadArguments runs on every ApplyLag call but does its work only until initialized is set. When
 * a().r() is true, initialized stays false and the arguments are read again on each call; the same
 * flag also chooses PRR.e over PRR.m.
 */
using System;


namespace Compression
{
    class LagFunction : PqL
    {
        public LagFunction(Pqb node, ColumnInfo column, CompositionState state) : base(node, column, state)
        {
            // ignore_nulls counts as false when the node has no options.
            ignoreNulls = ((GroupByNode)node).GetOptions() != null && (bool)((GroupByNode)node).GetOptions().X("ignore_nulls");
        }

        private void ReadArguments(RowList<IEntryKey> arguments)
        {
            if (initialized)
            {
                return;
            }
            // With no arguments the offset is 1; otherwise the first argument supplies it, and a
            // negative result throws.
            offset = arguments == null || arguments.bC() < 1 ? 1 : c().gq(true).Ft(arguments.pM(0).JE(), 1);

            if (offset < 0)
            {
                throw new Exception("Offset parameter for LAG function cannot be a negative value.");
            }

            // The optional second argument is converted using this function's code and compare
            // kind. Without it, the default value is null.
            defaultValue = arguments == null || arguments.bC() < 2 ? null : c().gO(true).VO(c().gO(true).RI(arguments.pM(1).JE()), GetFunctionCode(), GetCompareKind(GetFunctionCode(), true));
            initialized = !a().r();
        }

        private object ApplyIgnoreNulls(object value)
        {
            object result;

            {
                // Example with ignoreNulls set: inputs 5, null, null, 7 produce 5, 5, 5, 7. A null
                // that comes before any non-null input stays null.
                if (ignoreNulls)
                {
                    if (value != null)
                    {
                        lastValue = value;
                    }
                    else
                    {
                        value = lastValue;
                    }
                }

                result = value;
            }

            return result;
        }

        protected override ValueBase SelectInput(ParameterSet inputs, int index, bool skip)
        {
            return inputs.Count <= index ? new PRR((object)null) : inputs.pM(index);
        }

        public override void ValidateArguments(string name, NodeOptions scope, NodeOptions partition, NodeOptions order)
        {
            if (order == null)
            {
                PqL.i(name);
            }
        }

        protected override IEntryKey ApplyLag(ValueBase accumulator, IEntryKey input)
        {
            GroupByNode group = (GroupByNode)a();

            ReadArguments(group.P());

            // lastValue is cleared here, before ApplyIgnoreNulls runs, so a value seen before the
            // reset cannot fill a null in this call.
            if (group.IsGrouped())
            {
                lastValue = null;
            }

            if (a().r())
            {
                ((PRR)accumulator).e(ApplyIgnoreNulls(input.JE()), offset, defaultValue);
            }
            else
            {
                ((PRR)accumulator).m(ApplyIgnoreNulls(input.JE()), offset, defaultValue);
            }

            return accumulator;
        }

        public override bool SupportsNulls()
        {
            bool result = false;

            return result;
        }

        public override bool RequiresOrdering()
        {
            bool result = false;

            return result;
        }

        private int offset;
        private object defaultValue;
        private bool initialized;
        private bool ignoreNulls;
        private object lastValue = null;
    }
}
