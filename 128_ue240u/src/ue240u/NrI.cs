/*
 * Implements FROM_UNIXTIME, turning a count since the Unix epoch in UTC into an FH. An optional
 * second argument, converted by K.SF with true as the fallback, says whether the count is in
 * seconds. When it is, the count is scaled to milliseconds before fromUnixTime adds it to the
 * epoch.
 */
using System;

namespace ue240u
{
    internal class NrI : Clr
    {
        public NrI()
            : base("FROM_UNIXTIME", 6, 1, 2)
        {
        }

        public override Object Sh(CNH context, Object[] args)
        {
            n(args);
            // A null input yields null.
            if (X(args[0]))
            {
                return null;
            }
            long t = K.Sk(args[0], -1L);
            bool seconds = true;
            if (args.Length > 1)
            {
                seconds = K.SF(args[1], true);
            }
            if (seconds)
            {
                // Seconds become milliseconds here, so 1500 becomes 1500000 before fromUnixTime
                // adds it.
                t = t * 1000;
            }

            FH result = fromUnixTime(t);
            return result;
        }

        private FH fromUnixTime(long time)
        {
            try
            {
                DateTime unixStartTime = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
                return new FH(unixStartTime.AddMilliseconds(time));
            }
            catch (Exception e)
            {
                // AddMilliseconds throws when the result falls outside DateTime's range, and its
                // message is rethrown as an FD under the "Function" category.
                throw Nro.X("Function", e.Message);
            }
        }
    }
}
