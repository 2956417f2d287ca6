/*
 * Implements ISDATE. It returns 1 when the argument's text parses as a date-time and 0 when
 * parsing throws. FH.f is used when a format is given and FH.t when it is not.
 */
using System;

namespace ue240u
{
    internal class Nrw : Clr
    {
        public Nrw()
            : base("ISDATE", 11, 1, 2)
        {
        }

        public override object Sh(CNH context, object[] args)
        {
            n(args);
            if (X(args[0])) {
                return 0;
            }


            String value = K.SM(args[0], null);
            String format = "";
            if (args.Length > 1)
            {
                // A null or empty format from this conversion falls through to FH.t below.
                format = K.SM(args[1], null);
            }

            if (value == null || value.Length <= 0)
            {
                return "0";
            }

            try {
                if (format != null && format.Length > 0) {
                    FH.f(value, format);
                } else {
                    FH.t(value);
                }

                // The parse results are discarded; only whether the call threw decides the answer.
                return 1;
            } catch (Exception) {
                return 0;
            }
        }
    }
}
