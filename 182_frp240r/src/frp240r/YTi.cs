/*
 * Wraps another cb and forwards most calls to it, adding behaviour for OAuth-style auth schemes
 * and a test mode. The constructor reads the auth scheme from the runtime and, for the listed
 * schemes, sets initiateoauth to GETANDREFRESH when that setting is empty or OFF. Metadata and
 * execution requests for two OAuth procedures go to a JKM built around the same runtime and inner
 * object instead of to inner. When the testmode_dummyresult setting exists, other executions
 * return TPN.a() results. Many calls go to the object from inner.Gy(), cast to lA or cz.
 */
using System;

namespace frp240r
{
    class YTi : cb, cz, lA
    {
        private cb inner;
        private qO connectionRuntime;
        private bool dummyResults;
        private bool oauthScheme;

        public YTi(qO runtime, cb option)
        {
            inner = option;
            connectionRuntime = runtime;
            var value = runtime.Fy("");
            // V decides whether the value just read is one of the OAuth-style schemes.
            oauthScheme = V(value);
            if (oauthScheme)
            {
                string value2 = runtime.Fy("initiateoauth");
                // An unset value, or one equal to "OFF" per cJ.DE, is overwritten with
                // GETANDREFRESH; any other explicit value is kept.
                if (cJ.vm(value2) || cJ.DE("OFF", value2))
                {
                    // The setting is written through the runtime itself when it is an lc,
                    // otherwise through the lc that Fe returns from the qY; a runtime of neither
                    // type throws InvalidCastException.
                    var exec = runtime is lc ? (lc)runtime : ((qY)runtime).Fe();
                    exec.lr("initiateoauth", "GETANDREFRESH");
                }
            }
            // Test mode depends only on the setting being present: any non-null value turns it on.
            dummyResults = runtime.Fy("testmode_dummyresult") != null;
        }

        public static bool V(string authscheme)
        {
            // Matches any of six scheme names via cJ.DE, so "OAuth" returns true and an unlisted
            // name returns false.
            var ret = cJ.DE(authscheme, "AzureAD") || cJ.DE(authscheme, "AzureADPKCE") || cJ.DE(authscheme, "AzurePassword") || cJ.DE(authscheme, "AzureMSI") || cJ.DE(authscheme, "GCPServiceAccount") || cJ.DE(authscheme, "OAuth");
            return ret;
        }

        public bool GT()
        {
            var ret = inner.GT();
            return ret;
        }

        public void li(bool b)
        {
            inner.li(b);
        }

        public void GS()
        {
            inner.GS();
        }

        public void Gw()
        {
            inner.Gw();
        }

        public void GN()
        {
            inner.GN();
        }

        public cb Gy()
        {
            var ret = inner;
            return ret;
        }

        public int GX()
        {
            // Reads from inner's Gy object rather than from inner, as Go does as well.
            var ret = inner.Gy().GX();
            return ret;
        }

        public void ly(int n)
        {
            inner.ly(n);
        }

        public void lX(qq option)
        {
            inner.lX(option);
        }

        public void Go()
        {
            inner.Gy().Go();
        }

        public TJS[] Gb()
        {
            var ret = inner.Gb();
            return ret;
        }

        public TOK[] lJ(string catalog)
        {
            var ret = inner.lJ(catalog);
            return ret;
        }

        public TOX[] b(string catalog, string schema, string table, string[] types)
        {
            var ret = inner.b(catalog, schema, table, types);
            return ret;
        }

        public TJz[] C(string catalog, string schema, string table, string term)
        {
            var ret = inner.C(catalog, schema, table, term);
            return ret;
        }

        public TOY[] ri(string catalog, string schema, string type)
        {
            var ret = inner.ri(catalog, schema, type);
            return ret;
        }

        public TTq[] m(string catalog, string schema, string table, int unique)
        {
            var ret = inner.m(catalog, schema, table, unique);
            return ret;
        }

        public TTl[] ry(string catalog, string schema, string table)
        {
            var ret = inner.ry(catalog, schema, table);
            return ret;
        }

        public TOc[] rX(string catalog, string schema, string procedure)
        {
            var ret = inner.rX(catalog, schema, procedure);
            return ret;
        }

        public TOr[] rT(string catalog, string schema, string procedure)
        {
            TOr[] ret;
            // Parameter metadata for the two OAuth procedures comes from a fresh JKM; every other
            // procedure name goes to inner.
            if (IsOAuthProcedure(procedure))
                ret = new JKM(connectionRuntime, inner).rT(catalog, schema, procedure);
            else
                ret = inner.rT(catalog, schema, procedure);
            return ret;
        }

        /// <summary>
        /// Returns an empty array without consulting inner, as rC does too.
        /// </summary>
        public TOc[] rb(string catalog, string schema, string procedure)
        {
            var ret = new TOc[0];
            return ret;
        }

        public TOr[] rC(string catalog, string schema, string procedure)
        {
            var ret = new TOr[0];
            return ret;
        }

        public qq lF(TOE executionContext)
        {
            qq ret;
            // With no Gy object behind inner, a qN is built from the runtime and the context
            // instead of asking inner.
            if (inner.Gy() == null)
                ret = new qN(connectionRuntime, executionContext);
            else
                ret = inner.lF(executionContext);
            return ret;
        }

        public TOO lQ(qq option)
        {
            TOO ret;
            if (IsOAuthRequest(option))
                ret = new JKM(connectionRuntime, inner).lQ(option);
            else
                ret = inner.lQ(option);
            return ret;
        }

        public El rm(qq option, TOV runtime, int n)
        {
            El ret;
            // Order matters: OAuth procedure calls are checked before test mode, so they still run
            // through JKM while dummy results are on.
            if (IsOAuthRequest(option))
                ret = new JKM(connectionRuntime, inner).rm(option, runtime, n);
            else if (dummyResults)
                ret = TPN.a();
            else
                ret = inner.rm(option, runtime, n);
            return ret;
        }

        public void GC()
        {
            Target().GC();
        }

        public void Gm()
        {
            Target().Gm();
        }

        public void GU()
        {
            inner.GU();
        }

        private cb Target()
        {
            // With an OAuth scheme, GC and Gm go to inner itself; otherwise they bypass it and go
            // to inner's Gy object.
            var ret = oauthScheme ? inner : inner.Gy();
            return ret;
        }

        private bool IsOAuthRequest(qq option)
        {
            // Only GET_METADATA requests (procedure name from DK().x()) and INVOKE_METHOD requests
            // (name from Y) are examined; null properties or any other kind count as non-OAuth.
            var properties = option.Qi().n();
            bool ret;
            if (properties != null && properties.R() == TdX.GET_METADATA)
            {
                ret = IsOAuthProcedure(properties.DK().x());
            }
            else if (properties != null && properties.R() == TdX.INVOKE_METHOD)
            {
                ret = IsOAuthProcedure(properties.Y());
            }
            else
                ret = false;
            return ret;
        }

        private bool IsOAuthProcedure(string procedurename)
        {
            // Exactly two procedure names qualify, compared with cJ.DE.
            var ret = cJ.DE(procedurename, "GetAdminConsentURL") || cJ.DE(procedurename, "GetOAuthAuthorizationUrl");
            return ret;
        }

        public El Qb(string b)
        {
            // These casts require inner.Gy() to implement lA, or cz for the methods below;
            // otherwise they throw InvalidCastException.
            var ret = ((lA)inner.Gy()).Qb(b);
            return ret;
        }

        public El QC(string n)
        {
            var ret = ((lA)inner.Gy()).QC(n);
            return ret;
        }

        public void Qm(string n)
        {
            ((lA)inner.Gy()).Qm(n);
        }

        public void Gr(qq query, JzM type)
        {
            ((cz)inner.Gy()).Gr(query, type);
        }

        public void ro(qq query, JzM type, TOV runtime)
        {
            ((cz)inner.Gy()).ro(query, type, runtime);
        }

        public void Gp()
        {
            ((cz)inner.Gy()).Gp();
        }

        public int[] GZ()
        {
            var ret = ((cz)inner.Gy()).GZ();
            return ret;
        }

        /// <summary>
        /// Failures are swallowed here: lm and lK return 0 and lU returns the caught exception
        /// instead of throwing.
        /// </summary>
        public int lm(int n)
        {
            int ret;
            try
            {
                ret = ((cz)inner.Gy()).lm(n);
            }
            catch (Exception)
            {
                ret = 0;
            }
            return ret;
        }

        public Exception lU(int n)
        {
            Exception ret;
            try
            {
                ret = ((cz)inner.Gy()).lU(n);
            }
            catch (Exception e)
            {
                ret = e;
            }
            return ret;
        }

        public int lK()
        {
            int ret;
            try
            {
                ret = ((cz)inner.Gy()).lK();
            }
            catch (Exception)
            {
                ret = 0;
            }
            return ret;
        }

        public void GG(string username, string password)
        {
        }
    }
}
