/*
 * Implements JSON_ESCAPE. A string argument is passed to jj.nY with false and the result is
 * returned. Any other non-null type throws a "not a valid value" error.
 */
using System;

namespace ue240u
{
    internal class Nrq : Clr
    {

        public Nrq()
            : base("JSON_ESCAPE", 16, 1, 1)
        {
        }

        public override Object Sh(CNH context, Object[] args)
        {
            n(args);

            if (X(args[0]))
            {
                return null;
            }


            if (args[0] is string)
            {
                return jj.nY((string)args[0], false);
            }

            throw Nro.X("Function", Nro.e("The parameter is not a valid value."));
        }

    }
}
