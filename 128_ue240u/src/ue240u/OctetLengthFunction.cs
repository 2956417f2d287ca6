/*
 * Counts the UTF-8 bytes of the argument's text form and returns that count as an int, or null
 * when X holds.
 */
using System;
using System.Text;
using ue240u;

namespace ue240u
{
    internal class OctetLengthFunction : Clr
    {
        // OCTET_LENGTH(string_expression)
        public OctetLengthFunction() : base("OCTET_LENGTH", 11, 1, 1)
        {
        }

        public override object Sh(CNH a, object[] b)
        {
            n(b);
            object value;
            if (X(b[0]))
            {
                value = null;
            }
            else
            {
                string s = Clr.K.SM(b[0], "");
                try
                {
                    // Characters beyond ASCII take more than one byte, so "abc" gives 3 while "é"
                    // gives 2.
                    value = Encoding.UTF8.GetByteCount(s);
                }
                catch (Exception)
                {
                    throw Nro.X("Function", Nro.e("It doesn't support to convert the '{0}' to '{1}'.", new object[]{
                        b[0].GetType().ToString(),
                        "BINARY"
                    }), new object[0]);
                }
            }

            return value;
        }
    }
}
