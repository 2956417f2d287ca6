/*
 * Implements HEX, which returns upper-case hexadecimal text. A ulong is formatted directly. Other
 * numeric types are converted to long by K.Sk and written in base 16. A string is encoded by
 * appending the hex code of each UTF-16 character, and any other type throws.
 */
using System;

namespace ue240u
{
    internal class Nre : Clr
    {
        public Nre()
            : base("HEX", 16, 1, 1)
        {
        }

        public override Object Sh(CNH context, Object[] args)
        {
            n(args);

            string result;
            object value = args[0];

            if (X(value))
            {
                // The literal is upper-cased on return, so the caller receives "NULL".
                result = "null";
            }
            else if (value is ulong)
            {
                // A ulong returns early through its own format so values above long's range are
                // not converted; {0:X} already yields upper case.
                return string.Format("{0:X}", value);
            }
            else if (value is short || value is long || value is int || value is double || value is decimal
                    || value is byte || value is sbyte || value is ushort || value is uint)
            {
                long integerValue = K.Sk(value, 0L);
                // Convert.ToString with base 16 uses two's complement for negatives, so -1 becomes
                // ffffffffffffffff, which is upper-cased on return.
                result = Convert.ToString(integerValue, 16);
            }
            else if (value is string)
            {
                string input = K.SM(value, null);
                Ieu sb = new Ieu();
                for (int i = 0; i < input.Length; i++)
                {
                    // No padding is applied, so 'A' gives 41 but a tab gives just 9, and codes of
                    // different widths run together in the result.
                    sb.Gc(String.Format("{0:X}", (int)input[i]));
                }
                result = sb.ToString();
            }
            else
            {
                throw Nro.X("Function", Nro.e("The parameter is not a valid value."));
            }

            return result.ToUpper();
        }

    }
}
