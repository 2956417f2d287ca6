using System;
using System.Collections.Generic;

namespace fn240G
{
    /// <summary>
    /// The settings behind SAPConcurConnectionStringBuilder, one field a setting, each starting at
    /// the default the builder declares.
    /// </summary>
    internal sealed class PropertyManager : EvdeFen.BuilderSettings
    {
        internal bool E, v, A, c, ts, ua, u, uj, uk, ul, X, T;
        internal int e, qo, q, d, p, ue, uf, Y, W, um;
        internal string V, a, k, j, l, qk, M, sj, b, D, sk, w, so, su, sx, y, tg, Q, x, O, s, t, N, I, uh, z,
            aV, aa, ak, aj, al, aG, aM, af, ab, aD, ae, aw, aU, ah, aP, ay, ar, aQ, ax, aO, @as,
            at, aN, aI;

        private static readonly string[] settings = {
            "V=Auth Scheme", "E=Auto Cache", "e=Batch Size", "a=Browsable Schemas", "k=Cache Connection",
            "j=Cache Driver", "l=Cache Location", "v=Cache Metadata", "qk=Cache Provider",
            "qo=Cache Tolerance", "M=Callback URL", "sj=Company Id", "b=Company Request Token",
            "D=Concur Instance URL", "sk=Default Domain", "A=Enable Foreign Key Detection",
            "w=Firewall Password", "q=Firewall Port", "so=Firewall Server", "su=Firewall Type",
            "sx=Firewall User", "y=Geo Location", "c=Include Dual Table", "tg=Initiate OAuth",
            "d=Limit Key Size", "Q=Location", "x=Logfile", "O=Login Id", "s=Log Modules",
            "ts=Map Bigint To Varchar", "ua=Map To Int", "t=Map To Long Varchar", "u=Map To WVarchar",
            "p=Maximum Column Size", "ue=Max Log File Count", "N=Max Log File Size", "uf=Max Rows",
            "I=OAuth Access Token", "uh=OAuth Client Id", "z=OAuth Client Secret", "aV=OAuth Expires In",
            "aa=OAuth Grant Type", "ak=OAuth Refresh Token", "aj=OAuth Settings Location",
            "al=OAuth Token Timestamp", "aG=OAuth Verifier", "uj=Offline", "aM=Other", "Y=Pagesize",
            "af=Password", "ab=Proxy Auth Scheme", "uk=Proxy Auto Detect", "aD=Proxy Exceptions",
            "ae=Proxy Password", "W=Proxy Port", "aw=Proxy Server", "aU=Proxy SSL Type", "ah=Proxy User",
            "aP=Pseudo Columns", "ul=Readonly", "ay=Region", "ar=RTK", "aQ=SSL Server Cert", "ax=Tables",
            "um=Timeout", "X=Upper Case Identifiers", "aO=User Defined Views", "as=User Id",
            "at=Username", "T=Use Sandbox", "aN=Verbosity", "aI=Views"
        };

        private PropertyManager() : base(typeof(ZenraRa.SAPConcurConnectionStringBuilder), settings)
        {
        }

        /// <summary>
        /// The platform name is not used: every platform has the same settings.
        /// </summary>
        public static PropertyManager U(string platform) { return new PropertyManager(); }

        public void P() { ResetAll(); }

        public List<string> G() { return Names(); }

        public bool B(string key) { return Reset(key); }

        public bool B(string key, object value) { return TrySet(key, value); }

        public bool r(string keyword) { return Has(keyword); }

        public bool h(string key, out object value) { return TryGet(key, out value); }

        public string f(string key) { return DisplayName(key); }
    }
}
