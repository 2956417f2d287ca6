/*
 * Holds an immutable value node together with its display text. ReplaceValue is overridden to do
 * nothing, so code that updates values through it cannot alter shared constants such as One;
 * SetConvertedValue is the only path that changes the stored value. Four shared constants are
 * provided.
 */
namespace QueryEngine
{
    using System;

    internal class ConstantValue2 : ValueNode
    {
        private string text;
        public ConstantValue2(object value, string text) : this(value, text, -99, false)
        {
        }
        
        public ConstantValue2(object value, string text, int formatCode, bool flag) : base(value, formatCode, flag)
        {
            this.text = text;
        }
        
        public virtual IValue Copy()
        {
            // The copy keeps value, text and format code, but always passes false as the flag.
            IValue result = new ConstantValue2(this.GetValue(), this.text, this.GetFormatCode(), false);
            return result;
        }
        
        public override void ReplaceValue(object value)
        {
        }
        
        public override void SetConvertedValue(Object value)
        {
            base.ReplaceValue(value);
        }
        
        public override string ToString()
        {
            string result;
            bool noText = this.text == null;
            if (!noText)
            {
                result = this.text;
            }
            else
            {
                // Falls back to the shared Null constant's text, which is set, so this does not
                // recurse.
                result = Null.ToString();
            }

            return result;
        }
        
        public static ConstantValue2 One = new ConstantValue2((object)1, "1");

        public static ConstantValue2 Null = new ConstantValue2((object)null, "<null>");

        public static ConstantValue2 ZeroInt = new ConstantValue2((object)0, "0", 11, false);

        public static ConstantValue2 ZeroLong = new ConstantValue2((object)0L, "0", 12, false);
    }
}
