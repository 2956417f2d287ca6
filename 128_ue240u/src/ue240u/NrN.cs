/*
 * Implements FROM_DAYS. It turns a day number into an FH by adding an offset to a fixed start date
 * and then calling aW(1). Numbers below DAYS_TO_GREGORIAN are rejected.
 */
namespace ue240u
{
    internal class NrN : Clr
    {
        /// <summary>
        /// Smallest accepted day number. Sh passes days minus this value to m, so an input of
        /// 578101 adds an offset of 0 to the start date.
        /// </summary>
        private static int DAYS_TO_GREGORIAN = 578101;

        public NrN()
            : base("FROM_DAYS", 5, 1, 1)
        {
        }

        public override object Sh(CNH context, object[] args)
        {
            n(args);
            if (X(args[0]))
            {
                return null;
            }
            int days = K.SJ(args[0], 0);
            FH ldt = new FH(1582, 10, 15, 0, 0, 0);
            if (days < DAYS_TO_GREGORIAN)
            {
                throw Nro.X("Function", "The date should not be earlier than 1582-10-15, since the FROM_DAYS function is not reliable for date earlier than 1582-10-15.");
            }
            ldt.m(days - DAYS_TO_GREGORIAN);
            ldt.aW(1);
            return ldt;
        }


    }
}
