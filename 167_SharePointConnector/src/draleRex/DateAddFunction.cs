/*
 * Implements DATEADD(part, amount, date). The part name is lowercased and looked up in a static
 * table that maps each accepted spelling to a code, and the switch sends the amount to the LC call
 * for that code before returning the same LC object. The static constructor fills the table once,
 * and the runtime runs it before any Kc can read the table. A null date returns null before the
 * part is checked; unknown, null, microsecond and nanosecond parts throw.
 */
namespace draleRex {

    // DATEADD()
    internal class DateAddFunction : Py
    {
        private static Roo DateParts;

        public DateAddFunction() : base("DATEADD", 6, 3, 3)
        {
        }

        public override object Kc(object[] args)
        {
            this.b(args);

            if (args[2] == null) {
                return null;
            }

            long amount = Py.t.w(args[1], 0L);
            LC date = Py.t.q(args[2], new LC());
            // Every table key is lowercase, so lowercasing first makes "YY" and "yy" hit the same
            // entry; a null part becomes "", which is not a key.
            string datePart = args[0] == null ? "" : Py.t.g(args[0], "").ToLower();
            int partCode = -1;

            // partCode stays -1 for any name missing from the table, which falls to the default
            // case and throws with the name in the message.
            if (DateAddFunction.DateParts.ContainsKey(datePart)) {
                partCode = (int)DateAddFunction.DateParts.F(datePart);
            }

            switch (partCode) {
                case 0:
                    date.e((int)amount);
                    break;
                case 1:
                    // Quarter spellings (quarter, qq, q) reuse the month call with three times the
                    // amount: DATEADD('qq', 2, d) passes 6 to g.
                    date.g((int)amount * 3);
                    break;
                case 2:
                    date.g((int)amount);
                    break;
                // The dayofyear, day and weekday spellings (codes 3, 4 and 6) all reach the same C
                // call with the amount unchanged.
                case 3:
                    date.C((int)amount);
                    break;
                case 4:
                    date.C((int)amount);
                    break;
                case 5:
                    // A week goes to C as seven times the amount, so 2 weeks passes 14, the same
                    // as DATEADD('day', 14, d).
                    date.C(7 * (int)amount);
                    break;
                case 6:
                    date.C((int)amount);
                    break;
                case 7:
                    date.N((int)amount);
                    break;
                case 8:
                    date.o((int)amount);
                    break;
                case 9:
                    // Second and millisecond calls take the long amount as it is, while the other
                    // cases cast it to int first.
                    date.r(amount);
                    break;
                case 10:
                    date.F(amount);
                    break;
                case 11:
                    throw RCQ.m("Function", RCQ.H("Microsecond is not yet supported.", new object[0]), new object[0]);
                case 12:
                    throw RCQ.m("Function", RCQ.H("Nanosecond is not yet supported.", new object[0]), new object[0]);
                default:
                    throw RCQ.m("Function", RCQ.H("Invalid date part string [{0}],", new object[] { datePart }), new object[0]);
            }

            return date;
        }

        static DateAddFunction()
        {
            DateAddFunction.DateParts = new Roo();
            DateAddFunction.DateParts.b("year", 0);
            DateAddFunction.DateParts.b("yy", 0);
            DateAddFunction.DateParts.b("yyyy", 0);
            DateAddFunction.DateParts.b("quarter", 1);
            DateAddFunction.DateParts.b("qq", 1);
            DateAddFunction.DateParts.b("q", 1);
            DateAddFunction.DateParts.b("month", 2);
            DateAddFunction.DateParts.b("mm", 2);
            DateAddFunction.DateParts.b("m", 2);
            DateAddFunction.DateParts.b("dayofyear", 3);
            DateAddFunction.DateParts.b("dy", 3);
            DateAddFunction.DateParts.b("y", 3);
            DateAddFunction.DateParts.b("day", 4);
            DateAddFunction.DateParts.b("dd", 4);
            DateAddFunction.DateParts.b("d", 4);
            DateAddFunction.DateParts.b("week", 5);
            DateAddFunction.DateParts.b("wk", 5);
            DateAddFunction.DateParts.b("ww", 5);
            DateAddFunction.DateParts.b("weekday", 6);
            DateAddFunction.DateParts.b("dw", 6);
            DateAddFunction.DateParts.b("hour", 7);
            DateAddFunction.DateParts.b("hh", 7);
            DateAddFunction.DateParts.b("minute", 8);
            DateAddFunction.DateParts.b("mi", 8);
            DateAddFunction.DateParts.b("n", 8);
            DateAddFunction.DateParts.b("second", 9);
            DateAddFunction.DateParts.b("ss", 9);
            DateAddFunction.DateParts.b("s", 9);
            DateAddFunction.DateParts.b("millisecond", 10);
            DateAddFunction.DateParts.b("ms", 10);
            DateAddFunction.DateParts.b("microsecond", 11);
            DateAddFunction.DateParts.b("mcs", 11);
            DateAddFunction.DateParts.b("nanosecond", 12);
            DateAddFunction.DateParts.b("ns", 12);
        }

    }

}
