/*
 * Base for the named objects that RJK's LK hands to mWarehouse: it passes a name, an int id and
 * two 1 values to Py, answers true to ff, fL and fK, returns null from Kc, and works out an int
 * for a call in Lc.
 */
namespace draleRex
{
    internal class RhE : Py
    {
        protected RhE(string classname, int typeId)
            : base(classname, typeId, 1, 1)
        {
        }

        /// <summary>
        /// Without an id, -99 is passed, the same value Lc skips when it comes from the argument.
        /// </summary>
        protected RhE(string classname)
            : base(classname, -99, 1, 1)
        {
        }

        public override bool ff()
        {
            bool qw = true;
            return qw;
        }

        public override object Kc(object[] values)
        {
            object qw = null;
            return qw;
        }

        public override bool fL()
        {
            bool qw = true;
            return qw;
        }

        public override bool fK()
        {
            bool qw = true;
            return qw;
        }

        /// <summary>
        /// Order of lookup: the argument's own id unless it is -99, then a Bi source's Ia().V(),
        /// then an xh source's id, returned even when it is -99, and otherwise fB().
        /// </summary>
        public virtual int Lc(xP fxa, oS src)
        {
            oy eox = fxa.g();

            bool tt14 = eox != null && eox.t() != null;
            if (tt14)
            {
                int qw = eox.t().C();
                if (-99 != qw)
                {
                    return qw;
                }
            }
            if (src is Bi)
            {
                BC bcx = ((Bi)src).Ia();
                return bcx.V();
            }
            if (src is xh)
            {
                eox = ((xh)src).g();
                tt14 = eox != null && eox.t() != null;
                if (tt14)
                {
                    return eox.t().C();
                }
            }
            return fB();
        }

        /// <summary>
        /// Names passed on by the subclasses; each of the eleven is used by exactly one subclass.
        /// </summary>
        public static string h = "AVG";

        public static string b = "STDEV";
        public static string J = "STDEVP";

        public static string E = "VAR";
        public static string D = "VARP";

        public static string r = "MEDIAN";

        public static string m = "SUM";
        public static string X = "MAX";
        public static string A = "MIN";
        public static string P = "COUNT";
        public static string k = "COUNT_BIG";
    }
}
