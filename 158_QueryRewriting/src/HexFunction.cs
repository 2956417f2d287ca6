/*
 * Implements HEX, producing upper-case hexadecimal text from one argument. Unsigned 64-bit values
 * are formatted directly, other integer and numeric types go through ValueConverter.pg to a long,
 * and strings are rendered code unit by code unit. Any other type raises a function error.
 */
namespace QueryRewriting
{
    using System;
    using System.Text;

    /// <summary>Expression HEX implementation.</summary>
    internal class HexFunction : ScalarFunctionBase
    {
        public HexFunction()
            : base("HEX", 16, 1, 1)
        {
        }

        public override object Invoke(EvaluationContext ctx, object[] args)
        {
            if (!this.AllArgumentsValid(args, true))
            {
                return null;
            }

            object value = args[0];

            // ulong is formatted before the long path, so 18446744073709551615 gives
            // "FFFFFFFFFFFFFFFF" without passing through a signed long.
            if (value is ulong)
            {
                return string.Format("{0:X}", value);
            }

            string hex_value;

            if ((value is short || value is long || value is int || value is double || value is decimal || value is byte || value is sbyte || value is ushort || value is uint))
            {
                long number = ValueConverter.pg(value, 0L);
                // For a negative long, Convert.ToString in base 16 gives the two's-complement
                // form, so -1 becomes "ffffffffffffffff" and then upper case.
                hex_value = Convert.ToString(number, 16);
            }
            else if (value is string)
            {
                string st = ValueConverter.pn(value, null);
                StringBuilder hexs = new StringBuilder();
                for (int i = 0; i < st.Length; i++)
                {
                    int ch = st[i];
                    // Each UTF-16 code unit is written without padding, so "AB" gives "4142".
                    hexs.Append(string.Format("{0:X}", ch));
                }

                hex_value = hexs.ToString();
            }
            else
            {
                throw FunctionErrors.CreateException("Function", "Function '{0}': The parameter is not a valid value.", this.GetName());
            }

            return hex_value.ToUpper();
        }
    }
}
