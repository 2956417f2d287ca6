using System;
using System.Collections.Generic;

namespace DataProvider.Metadata
{
    /// <summary>
    /// The settings behind Dynamics365ConnectionStringBuilder, one field a setting, each starting
    /// at the default the builder declares.
    /// </summary>
    internal sealed class ConnectionPropertyManager : EvdeFen.BuilderSettings
    {
        internal bool mk, b, og, l, N, re, V, rs, sh, R, sm, so, tc, te, T, tm, ts, tw, x, q, tz, ud;
        internal int K, qi, w, sr, tf, tg, tj, G, tp, tv, tx;
        internal string A, U, ms, mt, C, my, W, S, X, J, qy, Q, m, g, p, t, rg, rq, r, sx, h, o, k, th, tl,
            z, UA, UU, Uf, Uv, UC, Ub, UW, US, UX, UJ, UL, UQ, Um, Ug, Up, Ut, Ue, UI, Ur, Ud,
            Uh, Uo, Uk, UN, UY, Uz, fA, fU;

        private static readonly string[] settings = {
            "A=ADFS Server", "mk=Allow Duplicate Records", "U=Api Version", "ms=Auth Scheme",
            "b=Auto Cache", "mt=Azure Environment", "C=Azure Tenant", "K=Batch Size",
            "my=Browsable Schemas", "W=Cache Connection", "S=Cache Driver", "X=Cache Location",
            "og=Cache Metadata", "J=Cache Provider", "qi=Cache Tolerance", "qy=Callback URL",
            "l=Continue On Error", "N=Cross Company", "Q=Custom Url Params", "m=Default Domain",
            "g=Edition", "re=Enable Atomic Batch Operations", "V=Enable Foreign Key Detection",
            "p=Firewall Password", "w=Firewall Port", "t=Firewall Server", "rg=Firewall Type",
            "rq=Firewall User", "rs=Include Dual Table", "sh=Include Formatted Values",
            "R=Include Look Up Logical Name", "sm=Include Navigation Keys",
            "so=Include Navigation Properties", "r=Initiate OAuth", "sr=Limit Key Size", "sx=Location",
            "h=Logfile", "o=Log Modules", "tc=Map Bigint To Varchar", "te=Map To Int",
            "k=Map To Long Varchar", "T=Map To WVarchar", "tf=Maximum Column Size",
            "tg=Max Log File Count", "th=Max Log File Size", "tj=Max Rows", "G=Minimum Column Size",
            "tl=OAuth Access Token", "z=OAuth Client Id", "UA=OAuth Client Secret",
            "UU=OAuth Expires In", "Uf=OAuth Grant Type", "Uv=OAuth JWT Cert",
            "UC=OAuth JWT Cert Password", "Ub=OAuth JWT Cert Subject", "UW=OAuth JWT Cert Type",
            "US=OAuth JWT Issuer", "UX=OAuth JWT Subject", "UJ=OAuth Refresh Token",
            "UL=OAuth Settings Location", "UQ=OAuth Token Timestamp", "Um=OAuth Verifier", "tm=Offline",
            "Ug=Organization URL", "Up=Other", "tp=Pagesize", "Ut=Proxy Auth Scheme",
            "ts=Proxy Auto Detect", "Ue=Proxy Exceptions", "UI=Proxy Password", "tv=Proxy Port",
            "Ur=Proxy Server", "Ud=Proxy SSL Type", "Uh=Proxy User", "Uo=Pseudo Columns", "tw=Readonly",
            "Uk=RTK", "UN=SSL Server Cert", "UY=Tables", "tx=Timeout", "x=Upper Case Identifiers",
            "q=Use Client Side Paging", "tz=Use Dynamic Stored Procedures", "ud=Use Entity Definitions",
            "Uz=User Defined Views", "fA=Verbosity", "fU=Views"
        };

        private ConnectionPropertyManager() : base(typeof(ZenraRa.Dynamics365ConnectionStringBuilder), settings)
        {
        }

        /// <summary>
        /// The platform name is not used: every platform has the same settings.
        /// </summary>
        public static ConnectionPropertyManager I(string platform) { return new ConnectionPropertyManager(); }

        public void L() { ResetAll(); }

        public List<string> I() { return Names(); }

        public bool d(string key) { return Reset(key); }

        public bool d(string key, object value) { return TrySet(key, value); }

        public bool e(string keyword) { return Has(keyword); }

        public bool v(string key, out object value) { return TryGet(key, out value); }

        public string Y(string key) { return DisplayName(key); }
    }
}
