/*
 * Wraps a DQC object R, forwarding configuration calls to it and relaying its events to an
 * optional LMF listener. The constructor creates R with this object as its first argument, then
 * applies a fixed set of initial settings. Most members wrap a single call on R, R.WN() or R.JD()
 * and convert SWO into VDi. The string setters M, x, yy and yM upper-case a name and translate it
 * into an int for the matching numeric setter. The virtual event methods forward their arguments
 * to listener when one is set, and WAx is an obsolete subclass built on the same constructors.
 */
using System;

namespace rho230R
{
    internal class WAK : WAr, WAp, WAV, LG, System.IDisposable
    {
        /// <summary>
        /// May be null. Every event relay method then does nothing.
        /// </summary>
        private LMF listener;
        public WAK()
            : this(null)
        {
        }
        public WAK(LMF a)
            : this(a, null)
        {
        }
        /// <summary>
        /// When c is null, this object is passed to DQC as its second argument as well.
        /// </summary>
        public WAK(LMF a, object c)
        {
            // R is cleared first so that a failed DQC construction leaves it null.
            R = null;
            listener = null;
            listener = a;
            try
            {
                // These are the starting values for R: empty strings, zeros, false, a default
                // region string and 60 passed to Rp, which yf can change later.
                R = new DQC(this, c == null ? this : c);
                R.e("");
                R.M(0);
                R.A("");
                R.K(0);
                R.AE(0);
                R.H("");
                R.T(false);
                R.ei("us-east-1");
                R.eD("");
                R.Lz(0);
                R.Rp(60);
            }
            catch (SWO)
            {
            }
        }
        /// <summary>
        /// R is nulled after disposal, so a second call does nothing.
        /// </summary>
        public void Dispose()
        {
            bool a = R == null;
            if (!a)
            {
                R.Dispose();
                R = null;
            }
        }
        /// <summary>
        /// y and the methods after it, apart from D, make one call on R or its WN()/JD() parts and
        /// rethrow SWO as VDi. Callers therefore see VDi rather than SWO from these calls.
        /// </summary>
        public void y(string a)
        {
            try
            {
                R.A(a);
            }
            catch (SWO c)
            {
                throw new VDi(c);
            }
        }
        public void w(int a)
        {
            try
            {
                R.WN().M(a);
            }
            catch (SWO c)
            {
                throw new VDi(c);
            }
        }
        /// <summary>
        /// Names are upper-cased, so "socks5" and "SOCKS5" select the same value. The numbers are
        /// not consecutive: SOCKS4A maps to 10. A null or unknown name raises SWO, which the catch
        /// turns into VDi.
        /// </summary>
        public void M(string a)
        {
            try
            {
                bool d = !(a == null);
                if (!d)
                {
                    throw new SWO("The Enum string value can't be null.");
                }
                string e = a.ToUpper();
                switch (e)
                {
                    case "NONE":
                        {
                            // w reports its own failures as VDi, which passes through this catch
                            // unchanged because only SWO is caught.
                            w(0);
                            break;
                        }

                    case "TUNNEL":
                        {
                            w(1);
                            break;
                        }

                    case "SOCKS4":
                        {
                            w(2);
                            break;
                        }

                    case "SOCKS5":
                        {
                            w(3);
                            break;
                        }

                    case "SOCKS4A":
                        {
                            w(10);
                            break;
                        }

                    default:
                        {
                            throw new SWO("The Enum string value '" + a + "' is invalid.");
                        }

                }
            }
            catch (SWO c)
            {
                throw new VDi(c);
            }
        }
        public void f(string a)
        {
            try
            {
                R.WN().P(a);
            }
            catch (SWO c)
            {
                throw new VDi(c);
            }
        }
        public void P(string a)
        {
            try
            {
                R.WN().x(a);
            }
            catch (SWO c)
            {
                throw new VDi(c);
            }
        }
        public void N(int a)
        {
            try
            {
                R.WN().o(a);
            }
            catch (SWO c)
            {
                throw new VDi(c);
            }
        }
        public void L(string a)
        {
            try
            {
                R.WN().I(a);
            }
            catch (SWO c)
            {
                throw new VDi(c);
            }
        }
        /// <summary>
        /// D has no try block, so an SWO from R.Q() reaches the caller unconverted.
        /// </summary>
        public byte[] D()
        {
            byte[] a = R.Q();
            return a;
        }
        public void Q(byte[] a)
        {
            try
            {
                R.J(a);
            }
            catch (SWO c)
            {
                throw new VDi(c);
            }
        }
        public void K(bool a)
        {
            try
            {
                R.T(a);
            }
            catch (SWO c)
            {
                throw new VDi(c);
            }
        }
        public void J(int a)
        {
            try
            {
                R.JD().I(a);
            }
            catch (SWO c)
            {
                throw new VDi(c);
            }
        }
        /// <summary>
        /// Authentication names map to 0–5 in the order listed and are passed to J, which sets
        /// R.JD().I. A null or unknown name ends as VDi.
        /// </summary>
        public void x(string a)
        {
            try
            {
                bool d = !(a == null);
                if (!d)
                {
                    throw new SWO("The Enum string value can't be null.");
                }
                switch (a.ToUpper())
                {
                    case "BASIC":
                        {
                            J(0);
                            break;
                        }

                    case "DIGEST":
                        {
                            J(1);
                            break;
                        }

                    case "PROPRIETARY":
                        {
                            J(2);
                            break;
                        }

                    case "NONE":
                        {
                            J(3);
                            break;
                        }

                    case "NTLM":
                        {
                            J(4);
                            break;
                        }

                    case "NEGOTIATE":
                        {
                            J(5);
                            break;
                        }

                    default:
                        {
                            throw new SWO("The Enum string value '" + a + "' is invalid.");
                        }

                }
            }
            catch (SWO c)
            {
                throw new VDi(c);
            }
        }
        public void T(bool a)
        {
            try
            {
                R.JD().K(a);
            }
            catch (SWO c)
            {
                throw new VDi(c);
            }
        }
        public void B(string a)
        {
            try
            {
                R.JD().g(a);
            }
            catch (SWO c)
            {
                throw new VDi(c);
            }
        }
        public void r(int a)
        {
            try
            {
                R.JD().T(a);
            }
            catch (SWO c)
            {
                throw new VDi(c);
            }
        }
        public void Z(string a)
        {
            try
            {
                R.JD().s(a);
            }
            catch (SWO c)
            {
                throw new VDi(c);
            }
        }
        public void yd(int a)
        {
            try
            {
                R.JD().y(a);
            }
            catch (SWO c)
            {
                throw new VDi(c);
            }
        }
        /// <summary>
        /// Same pattern as M, but the four names map to 0–3 and go through yd to R.JD().y.
        /// </summary>
        public void yy(string a)
        {
            try
            {
                bool d = !(a == null);
                if (!d)
                {
                    throw new SWO("The Enum string value can't be null.");
                }
                string e = a.ToUpper();
                switch (e)
                {
                    case "AUTOMATIC":
                        {
                            yd(0);
                            break;
                        }

                    case "ALWAYS":
                        {
                            yd(1);
                            break;
                        }

                    case "NEVER":
                        {
                            yd(2);
                            break;
                        }

                    case "TUNNEL":
                        {
                            yd(3);
                            break;
                        }

                    default:
                        {
                            throw new SWO("The Enum string value '" + a + "' is invalid.");
                        }

                }
            }
            catch (SWO c)
            {
                throw new VDi(c);
            }
        }
        public void yw(string a)
        {
            try
            {
                R.JD().Q(a);
            }
            catch (SWO c)
            {
                throw new VDi(c);
            }
        }
        public void yU(string a)
        {
            try
            {
                R.ei(a);
            }
            catch (SWO c)
            {
                throw new VDi(c);
            }
        }
        public void ya(int a)
        {
            try
            {
                R.eY(a);
            }
            catch (SWO c)
            {
                throw new VDi(c);
            }
        }
        /// <summary>
        /// Provider names map to 0–12 in the order listed, with CUSTOM as 255. The value goes
        /// through ya to R.eY, and an unknown name ends as VDi.
        /// </summary>
        public void yM(string a)
        {
            try
            {
                bool d = !(a == null);
                if (!d)
                {
                    throw new SWO("The Enum string value can't be null.");
                }
                switch (a.ToUpper())
                {
                    case "AMAZON_S3":
                        {
                            ya(0);
                            break;
                        }

                    case "DIGITAL_OCEAN":
                        {
                            ya(1);
                            break;
                        }

                    case "GOOGLE_STORAGE":
                        {
                            ya(2);
                            break;
                        }

                    case "WASABI":
                        {
                            ya(3);
                            break;
                        }

                    case "BACKBLAZE_B2":
                        {
                            ya(4);
                            break;
                        }

                    case "HUAWEI":
                        {
                            ya(5);
                            break;
                        }

                    case "ALIBABA":
                        {
                            ya(6);
                            break;
                        }

                    case "IBM":
                        {
                            ya(7);
                            break;
                        }

                    case "ORACLE":
                        {
                            ya(8);
                            break;
                        }

                    case "LINODE":
                        {
                            ya(9);
                            break;
                        }

                    case "CLOUDFLARE_R2":
                        {
                            ya(10);
                            break;
                        }

                    case "SEAGATE_LYVE_CLOUD":
                        {
                            ya(11);
                            break;
                        }

                    case "OORT_DSS":
                        {
                            ya(12);
                            break;
                        }

                    case "CUSTOM":
                        {
                            ya(255);
                            break;
                        }

                    default:
                        {
                            throw new SWO("The Enum string value '" + a + "' is invalid.");
                        }

                }
            }
            catch (SWO c)
            {
                throw new VDi(c);
            }
        }
        /// <summary>
        /// yE builds a DAA from one string, while g builds one from an int and three strings. Both
        /// hand the result to R.RY.
        /// </summary>
        public void yE(string a)
        {
            try
            {
                R.RY(new DAA(a));
            }
            catch (SWO c)
            {
                throw new VDi(c);
            }
        }
        public void g(int a, string c, string d, string e)
        {
            try
            {
                R.RY(new DAA(a, c, d, e));
            }
            catch (SWO h)
            {
                throw new VDi(h);
            }
        }
        public void yf(int a)
        {
            try
            {
                R.Rp(a);
            }
            catch (SWO c)
            {
                throw new VDi(c);
            }
        }
        /// <summary>
        /// yO and w() return R's result directly and convert only SWO.
        /// </summary>
        public string yO(string a)
        {
            try
            {
                return R.RF(a);
            }
            catch (SWO c)
            {
                throw new VDi(c);
            }
        }
        public void yi(string a)
        {
            try
            {
                R.eg(a);
            }
            catch (SWO c)
            {
                throw new VDi(c);
            }
        }
        public string w()
        {
            try
            {
                return R.Ux();
            }
            catch (SWO a)
            {
                throw new VDi(a);
            }
        }
        public void yv(string a)
        {
            try
            {
                R.eR(a);
            }
            catch (SWO c)
            {
                throw new VDi(c);
            }
        }
        /// <summary>
        /// Each relay below is virtual and passes its arguments unchanged to the listener method it
        /// names. A subclass can override a relay to intercept an event before, or instead of, the
        /// listener.
        /// </summary>
        public virtual void tv(string a, string c, string d, string e)
        {
            bool h = listener == null;
            if (!h)
            {
                listener.CS(a, c, d, e);
            }
        }
        public virtual void X(int a)
        {
            bool c = listener == null;
            if (!c)
            {
                listener.UU(a);
            }
        }
        public virtual void Y(int a, string c)
        {
            bool d = listener == null;
            if (!d)
            {
                listener.bn(a, c);
            }
        }
        public virtual void bj(int a, int c, bool[] d)
        {
            bool e = listener == null;
            if (!e)
            {
                listener.pY(a, c, d);
            }
        }
        public virtual void Uq(string a, string c)
        {
            bool d = listener == null;
            if (!d)
            {
                listener.bz(a, c);
            }
        }
        public virtual void bd(int a, string c, string d)
        {
            bool e = listener == null;
            if (!e)
            {
                listener.pU(a, c, d);
            }
        }
        public virtual void UR(string a, string c)
        {
            bool d = listener == null;
            if (!d)
            {
                listener.GF(a, c);
            }
        }
        public virtual void C(string a, string c, string d, long e, string h, string i, string k, string l, string m, bool n, bool o)
        {
            bool q = listener == null;
            if (!q)
            {
                listener.F(a, c, d, e, h, i, k, l, m, n, o);
            }
        }
        public virtual void b(int a, string c, string d, long e, string h, string i, string k)
        {
            bool l = listener == null;
            if (!l)
            {
                listener.p(a, c, d, e, h, i, k);
            }
        }
        public virtual void Ud(string a, string c)
        {
            bool d = listener == null;
            if (!d)
            {
                listener.GC(a, c);
            }
        }
        public virtual void ta(int a, long c, long d, int e)
        {
            bool h = listener == null;
            if (!h)
            {
                listener.Cn(a, c, d, e);
            }
        }
        public virtual void F(byte[] a, string c, string d, string e, bool[] h)
        {
            bool i = listener == null;
            if (!i)
            {
                listener.R(a, c, d, e, h);
            }
        }
        public virtual void O(string a)
        {
            bool c = listener == null;
            if (!c)
            {
                listener.UX(a);
            }
        }
        public virtual void W(int a)
        {
            bool c = listener == null;
            if (!c)
            {
                listener.UW(a);
            }
        }
        public virtual void C(int a, long c, int d, byte[] e)
        {
            bool h = listener == null;
            if (!h)
            {
                listener.Cz(a, c, d, e);
            }
        }
    }
    /// <summary>
    /// Kept only for compatibility. Its second constructor casts the LMy argument to LMF and
    /// otherwise behaves exactly like WAK.
    /// </summary>
    [Obsolete]
    internal class WAx : WAK
    {
        [Obsolete]
        public WAx()
            : base()
        {
        }
        [Obsolete]
        public WAx(LMy a)
            : base((LMF)a)
        {
        }
    }
}
