/*
 * Aggregate that stores each input in its accumulator. While accumulator.Jx() is true the input
 * value is widened by its kind; otherwise it is merged with SharedState.y. It also remaps the base
 * function codes, forces the compare and operand flags from the type alone, and always reports
 * that ordering is required.
 */
namespace Compression
{
    class CastAggregate : PqL
    {
        public CastAggregate(Pqb node, ColumnInfo column, CompositionState state) : base(node, column, state)
        {
        }

        protected override IEntryKey ApplyCast(ValueBase accumulator, IEntryKey input)
        {
            if (accumulator.Jx())
            {
                object value = input.JE();

                int kind = input.Jd();

                // A boxed value must be unboxed to its exact type before it can be converted,
                // which is why each branch uses a double cast. For example, a boxed int 5 becomes
                // a boxed long 5. Kinds not matched here are stored unchanged.
                if (kind == SharedState.qA.w.D())
                {
                    // int --> long

                    value = (long)(int)value;
                }
                else if (kind == SharedState.qA.R.D())
                {
                    // short --> long

                    value = (long)(short)value;
                }
                else if (kind == SharedState.qA.V.D())
                {
                    // sbyte --> int

                    value = (int)(sbyte)value;
                }
                else if (kind == SharedState.qA.m.D())
                {
                    // uint --> ulong

                    value = (ulong)(uint)value;
                }
                else if (kind == SharedState.qA.S.D())
                {
                    // ushort --> ulong

                    value = (ulong)(ushort)value;
                }
                else if (kind == SharedState.qA.t.D())
                {
                    // byte --> uint

                    value = (uint)(byte)value;
                }

                accumulator.WS(value);
            }
            else
            {
                accumulator.WS(SharedState.y(accumulator, input, c()).JE());
            }

            // s() runs on both branches, after the new value has been stored.
            accumulator.s();

            return accumulator;
        }

        public override int GetFunctionCode()
        {
            int code;
            int type = base.GetFunctionCode();

            // Example: a base code of 14 gives 11, a base code of 10 or 11 gives 12, and any other
            // code such as 7 passes through unchanged.
            if (type == 14)
            {
                code = 11;
            }
            else if (type == 10 || type == 11)
            {
                code = 12;
            }
            else
            {
                code = type;
            }

            return code;
        }

        public override int GetCompareKind(int type, bool flag)
        {
            // The caller's flag is ignored and replaced: it is false only for type 7 and true for
            // every other type. GetOperandKind below applies the same rule.
            return base.GetCompareKind(type, !(type == 7));
        }

        public override int GetOperandKind(int type, int other, bool flag)
        {
            return base.GetOperandKind(type, other, !(type == 7));
        }

        public override bool RequiresOrdering()
        {
            bool result = true;

            return result;
        }
    }
}
