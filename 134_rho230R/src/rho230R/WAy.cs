/*
 * Holds per-run state built in M from a tEV context, and offers static helpers that turn typed
 * values into the strings used in filters. M reads the connection, query and parameters from named
 * entries of a, creates a WAA bound to that connection, and then passes the same WCB to KO.LK and
 * WMy.g. The static g overloads pick formatting by type code: 6 goes to date-time formatting, 8,
 * 15 and 12 use the connection's culture or u, and every other code uses the invariant culture.
 */
using System;

namespace rho230R
{
    internal class WAy
    {
        protected internal WtG dcs = new WtG();
        protected internal tEV R = null;
        protected internal WCB N = null;
        protected internal ef dct = null;
        protected internal WAA dcu;
        protected internal LGD O;
        protected internal tCx U;
        protected internal pF q;
        /// <summary>
        /// This must run before the fields are used, because they are all null until it does.
        /// </summary>
        protected internal void M(tEV a)
        {
            R = a;
            dct = (ef)a.la("connection");
            O = (LGD)a.la("query");
            this.U = (tCx)a.la("parameters");
            dcu = new WAA();
            dcu.Q(dct);
            this.N = a.qY();
            KO.LK(a.qG(), this.N, false);
            WMy.g(a, this.N);
            q = dct.bq();
        }
        /// <summary>
        /// Returns null when b.P() is (LUV)1. WAA.CreateFilter hands such a condition to its
        /// post-filter instead of building a node. Any exception is rethrown as pA with an empty
        /// source name.
        /// </summary>
        public static string g(int a, LUD b, int c, ef d)
        {
            try
            {
                if (b.P() == (LUV)1)
                {
                    return null;
                }
                if (a == 6)
                {
                    return g(b.s(null), d);
                }
                if (a == 8 || a == 15 || a == 12)
                {
                    // Type codes 8, 15 and 12 take u only when the value kind is (LUV)2 and the
                    // connection's "Culture" setting is not rejected by KO.jj. Otherwise the
                    // connection's culture from GF().Yp() is used.
                    if (b.P() == (LUV)2 && !KO.jj(d.bb("Culture")))
                    {
                        return u(b.s(null), a, c, d);
                    }
                    return b.H(null, d.GF().Yp());
                }
                return b.H(null, System.Globalization.CultureInfo.InvariantCulture);
            }
            catch (System.Exception e)
            {
                throw new pA("", WDK.y(e));
            }
        }
        /// <summary>
        /// Returns null when KO.jj(a) is true and returns a unchanged when there is no connection.
        /// Otherwise a is parsed using PreferredDateFormats. With convertdatetimetogmt set, it is
        /// formatted through V with "zzz" in DatetimeFormat replaced by "Z"; without it, through
        /// tU.
        /// </summary>
        public static string g(string a, ef b)
        {
            string c;
            pO d;
            string e;
            bool f = !KO.jj(a);
            if (!f)
            {
                e = null;
            }
            else
            {
                f = !(b == null);
                if (!f)
                {
                    e = a;
                }
                else
                {
                    c = b.bb("DatetimeFormat");
                    d = pO.K(a, KO.RA(b.bb("PreferredDateFormats"), ""));
                    f = !b.ti("convertdatetimetogmt", false);
                    if (!f)
                    {
                        e = d.V(KO.Jt(c, "zzz", "Z"), true);
                    }
                    else
                    {
                        e = d.tU(c);
                    }
                }
            }
            return e;
        }
        /// <summary>
        /// Returns a unchanged when there is no connection. Otherwise the value is converted by the
        /// connection's bz().L using type b and scale c, wrapped in a new LUD and formatted with
        /// the connection's culture.
        /// </summary>
        public static string u(string a, int b, int c, ef d)
        {
            zy e;
            object f;
            LUD h;
            string i;
            bool k = !(d == null);
            if (!k)
            {
                i = a;
            }
            else
            {
                e = d.bz();
                f = e.L(a, b, c);
                h = new LUD(b, f, (tCA)null);
                i = h.H(null, d.GF().Yp());
            }
            return i;
        }
    }
}
