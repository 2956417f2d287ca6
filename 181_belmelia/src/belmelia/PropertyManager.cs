using System;
using System.Collections.Generic;

namespace belmelia
{
    /// <summary>
    /// The settings behind ExchangeConnectionStringBuilder, one field a setting, each starting at
    /// the default the builder declares.
    /// </summary>
    internal sealed class PropertyManager : EvdeFen.BuilderSettings
    {
        internal bool t, L, aar, aau, aav, aay, aaz, abc, abd, abe, abg, abh, abj, abk, abl;
        internal int j, A, aaw, abb, abf, g, l, M, abi, h;
        internal string aao, aap, aaq, W, R, e, O, n, b, aas, aat, m, Q, c, D, F, aax, K, H, s, X, aba, Y, G,
            u, Z, Lt, LL, LP, LW, LR, Le, LO, Ln, Lb, LJ, LI, Lm, LQ, Lc, LD, LF, Lv, LK, LH, Ls,
            LX, LA, LY, LG, Lu, LZ, Pt, PL, PP, PW, PR, Pe, PO, Pn, Pb, PJ, PI, Pm, PQ, Pc, PD;

        private static readonly string[] settings = {
            "t=Always Request Table Dependencies", "aao=Auth Scheme", "L=Auto Cache", "aap=Azure Tenant",
            "j=Batch Size", "aaq=Body Type", "W=Browsable Schemas", "R=Cache Connection",
            "e=Cache Driver", "O=Cache Location", "aar=Cache Metadata", "n=Cache Provider",
            "A=Cache Tolerance", "b=Callback URL", "aas=Custom Headers", "aat=Default Domain",
            "m=Directory Retrieval Depth", "aau=Disable Server Side Filtering",
            "aav=Enable Foreign Key Detection", "Q=Firewall Password", "aaw=Firewall Port",
            "c=Firewall Server", "D=Firewall Type", "F=Firewall User", "aax=Group Id",
            "K=Impersonation Type", "H=Impersonation User", "aay=Include Content",
            "aaz=Include Dual Table", "s=Initiate OAuth", "X=Kerberos KDC", "aba=Kerberos Keytab File",
            "Y=Kerberos Realm", "G=Kerberos Service KDC", "u=Kerberos Service Realm", "Z=Kerberos SPN",
            "Lt=Kerberos Ticket Cache", "LL=Kerberos User", "abb=Limit Key Size", "LP=Location",
            "LW=Logfile", "LR=Log Modules", "abc=Map Bigint To Varchar", "abd=Map To Int",
            "Le=Map To Long Varchar", "abe=Map To WVarchar", "abf=Maximum Column Size",
            "g=Max Log File Count", "LO=Max Log File Size", "l=Max Rows", "Ln=OAuth Access Token",
            "Lb=OAuth Client Id", "LJ=OAuth Client Secret", "LI=OAuth Expires In", "Lm=OAuth Grant Type",
            "LQ=OAuth JWT Cert", "Lc=OAuth JWT Cert Password", "LD=OAuth JWT Cert Subject",
            "LF=OAuth JWT Cert Type", "Lv=OAuth Refresh Token", "LK=OAuth Settings Location",
            "LH=OAuth Token Timestamp", "Ls=OAuth Verifier", "LX=Office365 Environment", "abg=Offline",
            "LA=Other", "M=Pagesize", "LY=Password", "LG=Platform", "Lu=Proxy Auth Scheme",
            "abh=Proxy Auto Detect", "LZ=Proxy Exceptions", "Pt=Proxy Password", "abi=Proxy Port",
            "PL=Proxy Server", "PP=Proxy SSL Type", "PW=Proxy User", "PR=Pseudo Columns", "abj=Readonly",
            "Pe=RTK", "PO=Schema", "Pn=Server", "Pb=SSL Server Cert", "PJ=Tables", "h=Timeout",
            "abk=Upper Case Identifiers", "abl=Use Inplace Archive", "PI=User", "Pm=User Defined Views",
            "PQ=User Id", "Pc=Verbosity", "PD=Views"
        };

        private PropertyManager() : base(typeof(ZenraRa.ExchangeConnectionStringBuilder), settings)
        {
        }

        /// <summary>
        /// The platform name is not used: every platform has the same settings.
        /// </summary>
        public static PropertyManager w(string platform) { return new PropertyManager(); }

        public void P() { ResetAll(); }

        public List<string> v() { return Names(); }

        public bool T(string key) { return Reset(key); }

        public bool T(string key, object value) { return TrySet(key, value); }

        public bool I(string keyword) { return Has(keyword); }

        public bool J(string key, out object value) { return TryGet(key, out value); }

        public string a(string key) { return DisplayName(key); }
    }
}
