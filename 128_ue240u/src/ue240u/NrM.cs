/*
 * Implements GETUTCDATE. With no arguments it delegates to NeH.Sh, passing the same context and
 * arguments. With one argument, either a string parsed by FH.t or an FH value, it returns that
 * value's xE() result. Text that fails to parse, or an argument of any other type, gives null.
 */
using System;

namespace ue240u
{
    internal class NrM : Clr
    {
        public NrM()
            : base("GETUTCDATE", 6, 0, 1)
        {
        }

        public override object Sh(CNH context, object[] args)
        {
            n(args);

            if (args != null && args.Length > 0)
            {
                object value = args[0];

                FH timeValue = null;
                if (value is string)
                {
                    try
                    {
                        // Parse failures are swallowed, so unparseable text leaves timeValue null
                        // and the call returns null rather than throwing.
                        timeValue = FH.t((string)value);
                    }
                    catch (Exception)
                    {
                    }
                }
                else if (value is FH)
                {
                    timeValue = (FH)value;
                }

                if (timeValue != null)
                {
                    return timeValue.xE();
                }
            }
            else
            {
                NeH getTimeFunction = new NeH();
                return getTimeFunction.Sh(context, args);
            }

            return null;
        }

    }
}
