/*
 * Represents SQL's three-valued logic with three shared instances: True, False and Unknown, where
 * Unknown holds a null value. The two combinators compare their operands against the shared True
 * and False with Equals and return one of those three instances. Copy rebuilds an instance from
 * the string form of its value. An Unknown value prints as the shared null constant's text.
 */
namespace QueryEngine
{
    using System;

    internal class BooleanValue : ConstantValue2
    {

        public static BooleanValue True = new BooleanValue(true);

        public static BooleanValue False = new BooleanValue(false);

        public static BooleanValue Unknown = new BooleanValue();
        /// <summary>
        /// Returns True if either operand equals True and False only if both equal False. Every
        /// other combination gives Unknown. For example, True with Unknown gives True, and False
        /// with Unknown gives Unknown.
        /// </summary>
        public static BooleanValue LogicalAnd(IValue left, IValue right)
        {
            BooleanValue result;
            bool check = !left.Equals((object)BooleanValue.True) && !right.Equals((object)BooleanValue.True);
            if (!check)
            {
                result = BooleanValue.True;
            }
            else
            {
                check = !left.Equals((object)BooleanValue.False) || !right.Equals((object)BooleanValue.False);
                if (!check)
                {
                    result = BooleanValue.False;
                }
                else
                {
                    result = BooleanValue.Unknown;
                }
            }

            return result;
        }
        
        /// <summary>
        /// Returns True only if both operands equal True and False if either equals False. Every
        /// other combination gives Unknown. For example, False with Unknown gives False, and True
        /// with Unknown gives Unknown.
        /// </summary>
        public static BooleanValue LogicalOr(IValue left, IValue right)
        {
            BooleanValue result;
            bool check = !left.Equals((object)BooleanValue.True) || !right.Equals((object)BooleanValue.True);
            if (!check)
            {
                result = BooleanValue.True;
            }
            else
            {
                check = !left.Equals((object)BooleanValue.False) && !right.Equals((object)BooleanValue.False);
                if (!check)
                {
                    result = BooleanValue.False;
                }
                else
                {
                    result = BooleanValue.Unknown;
                }
            }

            return result;
        }
        
        private BooleanValue() : base((object)null, (string)null)
        {
        }
        
        private BooleanValue(bool value) : base((object)value, value ? "true" : "false")
        {
        }
        
        public override string ToString()
        {
            bool isNull = this.GetValue() == null;
            string result;
            if (isNull)
            {
                result = ConstantValue2.Null.ToString();
            }
            else
            {
                result = base.ToString();
            }

            return result;
        }
        
        public override IValue Copy()
        {
            bool isNull = this.GetValue() == null;
            IValue result;
            if (isNull)
            {
                result = new BooleanValue();
            }
            else
            {
                // Round-trips the boxed bool through its string form; Unknown is handled above
                // because its value is null.
                result = new BooleanValue(bool.Parse(this.GetValue().ToString()));
            }

            return result;
        }
        
        public override int GetHashCode()
        {
            bool isNull = this.GetValue() == null;
            int result;
            if (isNull)
            {
                // Gives three distinct hashes: one for Unknown, int.MaxValue for true and 0 for
                // false.
                result = -2147483647;
            }
            else
            {
                result = bool.Parse(this.GetValue().ToString()) ? int.MaxValue : 0;
            }

            return result;
        }
    }
}
