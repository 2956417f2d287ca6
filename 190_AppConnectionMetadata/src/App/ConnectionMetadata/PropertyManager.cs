using System;
using System.Collections.Generic;

namespace App.ConnectionMetadata
{
    /// <summary>
    /// The settings behind SAPGatewayConnectionStringBuilder, one field a setting, each starting at
    /// the default the builder declares.
    /// </summary>
    internal sealed class PropertyManager : EvdeFen.BuilderSettings
    {
        internal bool a, C, mn, e, mr, j, N, nm, nz, oa, oc, od, oh;
        internal int y, i, w, m, mu, na, ne, nr, r, s;
        internal string u, S, H, W, ly, L, lz, X, V, mg, R, mk, Q, P, o, Y, B, A, g, k, D, n, t, f, I, Z, Su,
            SS, SH, SW, SJ, SL, SC, SX, SV, SM, SR, SE, SQ, SP, So, SY, SB, SA, Sg, Sk, SD, Sn,
            St, Sf, SI, SZ, Hu;

        private static readonly string[] settings = {
            "u=API Key", "S=Auth Scheme", "a=Auto Cache", "y=Batch Size", "H=Browsable Schemas",
            "W=Cache Connection", "ly=Cache Driver", "L=Cache Location", "C=Cache Metadata",
            "lz=Cache Provider", "i=Cache Tolerance", "X=Callback URL", "V=Custom Url Params",
            "mg=Data Format", "R=Default Domain", "mk=Destination Name", "Q=Destination URL",
            "mn=Enable Foreign Key Detection", "P=Firewall Password", "w=Firewall Port",
            "o=Firewall Server", "Y=Firewall Type", "B=Firewall User", "e=Include Dual Table",
            "A=Initiate OAuth", "m=Limit Key Size", "g=Location", "k=Logfile", "D=Log Modules",
            "mr=Map Bigint To Varchar", "j=Map To Int", "n=Map To Long Varchar", "N=Map To WVarchar",
            "mu=Maximum Column Size", "na=Max Log File Count", "t=Max Log File Size", "ne=Max Rows",
            "f=Namespace", "I=OAuth Access Token", "Z=OAuth Access Token URL", "Su=OAuth Client Id",
            "SS=OAuth Client Secret", "SH=OAuth Expires In", "SW=OAuth Refresh Token",
            "SJ=OAuth Settings Location", "SL=OAuth Token Timestamp", "SC=OAuth Verifier", "nm=Offline",
            "SX=Other", "nr=Pagesize", "SV=Password", "SM=PKCE Verifier", "SR=Proxy Auth Scheme",
            "nz=Proxy Auto Detect", "SE=Proxy Exceptions", "SQ=Proxy Password", "r=Proxy Port",
            "SP=Proxy Server", "So=Proxy SSL Type", "SY=Proxy User", "SB=Pseudo Columns", "oa=Readonly",
            "SA=RTK", "Sg=Scope", "Sk=Service", "SD=SSL Server Cert", "Sn=Tables", "s=Timeout",
            "oc=Upper Case Identifiers", "St=URL", "od=Use Display Names",
            "oh=Use Dynamic Stored Procedures", "Sf=User", "SI=User Defined Views", "SZ=Verbosity",
            "Hu=Views"
        };

        private PropertyManager() : base(typeof(ZenraRa.SAPGatewayConnectionStringBuilder), settings)
        {
        }

        /// <summary>
        /// The platform name is not used: every platform has the same settings.
        /// </summary>
        public static PropertyManager J(string platform) { return new PropertyManager(); }

        public void K() { ResetAll(); }

        public List<string> b() { return Names(); }

        public bool p(string key) { return Reset(key); }

        public bool p(string key, object value) { return TrySet(key, value); }

        public bool U(string keyword) { return Has(keyword); }

        public bool M(string key, out object value) { return TryGet(key, out value); }

        public string E(string key) { return DisplayName(key); }
    }
}
