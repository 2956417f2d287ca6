using System;
using System.Collections.Generic;

namespace QueryRewriting
{
    /// <summary>
    /// The settings behind SAPERPConnectionStringBuilder, one field a setting, each starting at
    /// the default the builder declares.
    /// </summary>
    internal sealed class ConnectionPropertyManager : EvdeFen.BuilderSettings
    {
        internal bool i, S, acb, acd, Y, aci, J, acj, w, ack, acl, aco, acp, acr, acs, acu, H, acv,
            acw, R;
        internal int U, C, v, x, acm, K, acn, acq, act;
        internal string t, aca, k, g, a, r, c, acc, B, s, l, N, D, ace, X, acf, W, j, acg, ach, E,
            Q, f, m, h, z, ut, uu, uk, ug, ua, ur, uc, ui, uB, us, ul, uN, uD, uy, uX, uP, uW, uj,
            uv, uo, uE, uQ, uf, um, uh, uz, kt, ku, kk, kg, ka, kr, kc, ki, kB, ks, kl, kN, kD, ky,
            kX, kP;

        private static readonly string[] settings = {
            "i=Auto Cache", "t=BAPI Name Separator", "U=Batch Size", "aca=Browsable Schemas",
            "k=Cache Connection", "g=Cache Driver", "a=Cache Location", "S=Cache Metadata",
            "r=Cache Provider", "C=Cache Tolerance", "c=Charset", "acb=Check Decimal Notation",
            "acc=Client", "B=Connection Scheme", "s=Connection Type", "acd=Connect On Open",
            "l=Custom Table Filter", "N=Default Domain", "D=Destination",
            "Y=Enable Foreign Key Detection", "ace=Endian Type", "X=Firewall Password",
            "v=Firewall Port", "acf=Firewall Server", "W=Firewall Type", "j=Firewall User",
            "acg=Gateway Host", "ach=Gateway Service", "E=Generate Schema Files", "Q=Group",
            "f=Host", "aci=Include Dual Table", "m=Include Metadata Description",
            "h=Initial Value Mode", "z=Language", "x=Limit Key Size", "ut=Location", "uu=Logfile",
            "uk=Log Modules", "J=Map Bigint To Varchar", "acj=Map NUMC To Varchar",
            "w=Map RAW To Varchar", "ack=Map To Int", "ug=Map To Long Varchar",
            "acl=Map To WVarchar", "acm=Maximum Column Size", "K=Max Log File Count",
            "ua=Max Log File Size", "acn=Max Rows", "ur=Message Server",
            "uc=Message Server Service", "aco=Offline", "ui=Other", "uB=Pagesize",
            "us=Pagination Scheme", "ul=Password", "uN=Proxy Auth Scheme", "acp=Proxy Auto Detect",
            "uD=Proxy Exceptions", "uy=Proxy Password", "acq=Proxy Port", "uX=Proxy Server",
            "uP=Proxy SSL Type", "uW=Proxy User", "uj=Pseudo Columns", "uv=Query Mode",
            "uo=Read Table Delimiter", "uE=Read Table Function", "uQ=RFCURL", "uf=RTK",
            "um=SAP Edition", "uh=SNC Lib Path", "acr=SNC Mode", "uz=SNC Name",
            "kt=SNC Partner Name", "ku=SNC Qop", "kk=SNCSSO", "kg=SSL Server Cert",
            "ka=Stored Procedure Filter", "acs=Support Server Side Count", "kr=System Id",
            "kc=System Number", "ki=Table Mode", "kB=Tables", "act=Timeout", "ks=Trim Strings",
            "acu=Upper Case Identifiers", "H=Use Internal Names", "kl=Use Labels", "kN=User",
            "kD=User Defined Views", "acv=Use Simple Names", "acw=Use Unicode RFC", "ky=Verbosity",
            "kX=Views", "R=Whitespace To Null", "kP=X509Certificate"
        };

        private ConnectionPropertyManager() : base(typeof(ZenraRa.SAPERPConnectionStringBuilder), settings)
        {
        }

        /// <summary>
        /// The platform name is not used: every platform has the same settings.
        /// </summary>
        public static ConnectionPropertyManager M(string platform) { return new ConnectionPropertyManager(); }

        public void T() { ResetAll(); }

        public List<string> L() { return Names(); }

        public bool P(string key) { return Reset(key); }

        public bool P(string key, object value) { return TrySet(key, value); }

        public bool o(string keyword) { return Has(keyword); }

        public bool n(string key, out object value) { return TryGet(key, out value); }

        public string y(string key) { return DisplayName(key); }
    }
}
