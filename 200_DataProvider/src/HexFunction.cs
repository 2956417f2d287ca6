/*
 * Implements HEX for one argument and returns uppercase hexadecimal text. When IsTrueValue holds,
 * the text is "null", uppercased to "NULL". A ulong is formatted directly, and other integral and
 * floating types go through Functions.VO to a long. A string gives the code of each character in
 * turn, and any other type throws.
 */
using System;

namespace DataProvider
{
    internal class HexFunction : ScalarFunction
    {
        public HexFunction()
            : base("HEX", 16, 1, 1)
        {

        }

        public override object Evaluate(FormulaContext context, object[] args)
        {
            ValidateArguments(args);

            object o = args[0];
            string s;
            if (IsTrueValue(o))
            {
                s = "null";
            }
            else if (o is ulong)
            {
                return string.Format("{0:X}", o);
            }
            else if (o is short || o is long || o is int || o is double || o is decimal || o is byte || o is sbyte || o is ushort || o is uint)
            {
                long l = Functions.VO(o, 0);
                // Convert.ToString with base 16 writes negative numbers as two's complement, so -1
                // gives sixteen F digits.
                s = Convert.ToString(l, 16);
            }
            else if (o is String)
            {
                string str = Functions.VN(o, null);
                SqlBuilder sb = new SqlBuilder();
                foreach (int i in str)
                {
                    // Codes are not padded: for example, "A\n" gives "41" followed by "A", so the
                    // result is "41A".
                    sb.NM(string.Format("{0:X}", i));
                }
                s = sb.ToString();
            }
            else
            {
                throw ErrorMessages2.CreateException("Function", ErrorMessages2.FormatMessage("The parameter is not a valid value."));
            }
            return s.ToUpper();
        }

    }
}
