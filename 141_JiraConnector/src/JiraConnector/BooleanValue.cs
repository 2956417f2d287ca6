/*
 * Defines three shared Boolean constants, with Unknown holding neither a raw value nor text, plus
 * two static combinators over IValue operands.
 */
namespace JiraConnector
{
    /// <summary>
    /// This class represents the Boolean constant values TRUE, FALSE, and Unknown.
    /// </summary>
    internal class BooleanValue : LiteralValue
    {
        public static BooleanValue LogicalAnd(IValue left, IValue right)
        {
            if (left.Equals(True) || right.Equals(True))
            {
                return True;
            }

            if (left.Equals(False) && right.Equals(False))
            {
                return False;
            }

            return Unknown;
        }

        public static BooleanValue LogicalOr(IValue left, IValue right)
        {
            if (left.Equals(True) && right.Equals(True))
            {
                return True;
            }

            if (left.Equals(False) || right.Equals(False))
            {
                return False;
            }

            return Unknown;
        }

        public static BooleanValue True = new BooleanValue(true);

        public static BooleanValue False = new BooleanValue(false);

        /// <summary>
        /// Unknown has no raw value or text, so ToString falls back to the NullLiteral text.
        /// </summary>
        public static BooleanValue Unknown = new BooleanValue();

        private BooleanValue() : base(null, null)
        {
        }

        private BooleanValue(bool value) : base(value, value ? "true" : "false")
        {
        }

        /// <summary>
        /// Unknown prints as &lt;null&gt;; the other two print their stored text, true or false.
        /// </summary>
        public override string ToString()
        {
            object value = RawValue();
            return value == null ? LiteralValue.NullLiteral.ToString() : base.ToString();
        }

        /// <summary>
        /// Builds a new instance instead of returning a shared constant, so the copy is not
        /// reference-equal to True, False or Unknown.
        /// </summary>
        public override IValue Duplicate()
        {
            object value = RawValue();
            return value == null ? new BooleanValue() : new BooleanValue((bool)value);
        }

        /// <summary>
        /// Gives each state its own code: int.MinValue + 1 for Unknown, int.MaxValue for true and 0
        /// for false.
        /// </summary>
        public override int GetHashCode()
        {
            object value = RawValue();
            return value == null ? -2147483647 : (bool)value ? int.MaxValue : 0;
        }
    }
}
