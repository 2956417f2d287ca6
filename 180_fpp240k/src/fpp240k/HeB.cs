/*
 * Wraps another MT and forwards most calls to it unchanged, adding a few routes. Calls that name
 * the GetAdminConsentURL or GetOAuthAuthorizationUrl procedure go to a fresh LpJ built on the same
 * settings and inner object. A test setting can make ew return eTX.S() instead of running
 * anything, and eN and ek always return empty arrays. The Mq and Bv members, sc and sU work on
 * inner.so() rather than inner, and sk and sw choose between the two by the usesOAuth flag fixed
 * in the constructor.
 */
using System;

namespace fpp240k
{
    internal class HeB : MT, Mq, Bv
    {
        private MT inner;

        private bool usesOAuth;

        private cL settings;

        private bool dummyResult;

        /// <summary>
        /// Stores whether C matches the scheme from settings.Mo(""). For matching schemes, an
        /// initiateoauth value that vG.nv does not accept and that vG.Yo does not pair with OFF is
        /// overwritten with GETANDREFRESH. The write goes to settings itself when it is a BJ,
        /// otherwise to the BJ from ((ce)settings).Ma(), so any other settings type makes the cast
        /// throw. Any non-null testmode_dummyresult value turns dummyResult on.
        /// </summary>
        public HeB(cL settings, MT inner)
        {
            this.inner = inner;
            this.settings = settings;
            string scheme = settings.Mo("");
            usesOAuth = C(scheme);
            if (usesOAuth)
            {
                string text = settings.Mo("initiateoauth");
                if (!vG.nv(text) && !vG.Yo("OFF", text))
                {
                    BJ target = (settings is BJ) ? ((BJ)settings) : ((ce)settings).Ma();
                    target.le("initiateoauth", "GETANDREFRESH");
                }
            }
            dummyResult = (settings.Mo("testmode_dummyresult") != null);
        }

        public static bool C(string scheme)
        {
            // C returns true when vG.Yo holds for the scheme and any of the six names: the first
            // match turns result false, the remaining checks are skipped, and the final negation
            // gives true. With no match, result stays true and C returns false.
            bool result = !vG.Yo(scheme, "AzureAD");
            if (result)
            {
                result = !vG.Yo(scheme, "AzureADPKCE");
            }
            if (result)
            {
                result = !vG.Yo(scheme, "AzurePassword");
            }
            if (result)
            {
                result = !vG.Yo(scheme, "AzureMSI");
            }
            if (result)
            {
                result = !vG.Yo(scheme, "GCPServiceAccount");
            }
            if (result)
            {
                result = !vG.Yo(scheme, "OAuth");
            }
            return !result;
        }

        public bool sP()
        {
            bool result = inner.sP();
            return result;
        }

        public void lx(bool value)
        {
            inner.lx(value);
        }

        public void st()
        {
            inner.st();
        }

        public void sD()
        {
            inner.sD();
        }

        public void sb()
        {
            inner.sb();
        }

        public MT so()
        {
            MT result = inner;
            return result;
        }

        public int sc()
        {
            int result = inner.so().sc();
            return result;
        }

        public void lo(int value)
        {
            inner.lo(value);
        }

        public void lc(ci command)
        {
            inner.lc(command);
        }

        public void sU()
        {
            inner.so().sU();
        }

        public eeq[] sN()
        {
            var result = inner.sN();
            return result;
        }

        public eHD[] lv(string a)
        {
            var result = inner.lv(a);
            return result;
        }

        public eHr[] N(string a, string b, string c, string[] d)
        {
            var result = inner.N(a, b, c, d);
            return result;
        }

        public eeA[] k(string a, string b, string c, string d)
        {
            var result = inner.k(a, b, c, d);
            return result;
        }

        public eHe[] ex(string a, string b, string c)
        {
            var result = inner.ex(a, b, c);
            return result;
        }

        public eNi[] w(string a, string b, string c, int d)
        {
            var result = inner.w(a, b, c, d);
            return result;
        }

        public eNs[] eo(string a, string b, string c)
        {
            var result = inner.eo(a, b, c);
            return result;
        }

        public eHf[] ec(string a, string b, string c)
        {
            var result = inner.ec(a, b, c);
            return result;
        }

        public eHp[] eP(string a, string b, string c)
        {
            // eP, lh and ew share one rule: when the procedure name is one of the two URL
            // procedures, a new LpJ over settings and inner answers and inner is not called. Here
            // the name is c; in lh and ew it is taken from the parsed statement.
            if (IsOAuthUrlProcedure(c))
            {
                return new LpJ(settings, inner).eP(a, b, c);
            }

            return inner.eP(a, b, c);
        }

        public eHf[] eN(string a, string b, string c)
        {
            // eN and ek both ignore their arguments and inner and return an empty array.
            return new eHf[0];
        }

        public eHp[] ek(string a, string b, string c)
        {
            return new eHp[0];
        }

        public ci lM(eHv query)
        {
            // When inner.so() is null, a cw is built from settings and the query instead of asking
            // inner.
            if (inner.so() == null)
            {
                return new cw(settings, query);
            }
            return inner.lM(query);
        }

        public eHL lh(ci command)
        {
            if (IsOAuthUrlRequest(command))
            {
                return new LpJ(settings, inner).lh(command);
            }
            return inner.lh(command);
        }

        public Xc ew(ci command, eHH parameters, int options)
        {
            if (IsOAuthUrlRequest(command))
            {
                return new LpJ(settings, inner).ew(command, parameters, options);
            }
            // This check runs after the URL-procedure route, so the two URL procedures still reach
            // LpJ in test mode; every other command returns eTX.S() without touching inner.
            if (dummyResult)
            {
                return eTX.S();
            }

            return inner.ew(command, parameters, options);
        }

        public void sk()
        {
            Target().sk();
        }

        public void sw()
        {
            Target().sw();
        }

        public void sG()
        {
            inner.sG();
        }

        private MT Target()
        {
            // With usesOAuth set, sk and sw go to inner itself; otherwise they bypass inner and go
            // to inner.so().
            return (usesOAuth) ? inner : inner.so();
        }

        private bool IsOAuthUrlRequest(ci command)
        {
            // The statement comes from command.hx().m(). An Exec statement supplies its name
            // through Mz().T() and a Call statement through S(); a null statement or any other
            // kind is not treated as a URL request.
            eKJ statement = command.hx().m();
            if (statement != null)
            {
                eLr statementKind = statement.d();
                if (statementKind == eLr.Exec)
                {
                    return IsOAuthUrlProcedure(statement.Mz().T());
                }
                if (statementKind == eLr.Call)
                {
                    return IsOAuthUrlProcedure(statement.S());
                }
            }
            return false;
        }

        private bool IsOAuthUrlProcedure(string name)
        {
            return (vG.Yo(name, "GetAdminConsentURL") || vG.Yo(name, "GetOAuthAuthorizationUrl"));
        }

        public Xc hN(string a)
        {
            // These casts require inner.so() to implement Bv, and the Mq members below require Mq;
            // otherwise an InvalidCastException is thrown, and a null inner.so() leads to a
            // NullReferenceException.
            Xc result = ((Bv)inner.so()).hN(a);
            return result;
        }

        public Xc hk(string a)
        {
            Xc result = ((Bv)inner.so()).hk(a);
            return result;
        }

        public void hw(string a)
        {
            ((Bv)inner.so()).hw(a);
        }

        public void se(ci command, eKJ statement)
        {
            ((Mq)inner.so()).se(command, statement);
        }

        public void eU(ci command, eKJ statement, eHH parameters)
        {
            ((Mq)inner.so()).eU(command, statement, parameters);
        }

        public void si()
        {
            ((Mq)inner.so()).si();
        }

        public int[] sZ()
        {
            int[] result = ((Mq)inner.so()).sZ();
            return result;
        }

        public int lw(int index)
        {
            int result;
            // Any exception from the underlying call is caught and reported as 0; lj does the
            // same, and lG returns the caught exception instead of throwing it.
            try
            {
                result = ((Mq)inner.so()).lw(index);
            }
            catch (Exception)
            {
                result = 0;
            }
            return result;
        }

        public Exception lG(int index)
        {
            Exception result;
            try
            {
                result = ((Mq)inner.so()).lG(index);
            }
            catch (Exception ex)
            {
                result = ex;
            }
            return result;
        }

        public int lj()
        {
            int result;
            try
            {
                result = ((Mq)inner.so()).lj();
            }
            catch (Exception)
            {
                result = 0;
            }
            return result;
        }

        /// <summary>
        /// Takes two strings and does nothing.
        /// </summary>
        public void ss(string a, string b)
        {
        }
    }
}
