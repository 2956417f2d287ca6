/*
 * Returns Math.PI as a double after n(b) has run; no argument is read.
 */
using System;
using ue240u;

namespace ue240u
{
    internal class PiFunction : Clr
    {
        // PI()
        public PiFunction() : base("PI", 8, 0, 0)
        {
        }

        public override object Sh(CNH a, object[] b)
        {
            n(b);
            object value = Math.PI;
            return value;
        }
    }
}
