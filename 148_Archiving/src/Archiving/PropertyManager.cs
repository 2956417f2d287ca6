using System;
using System.Collections.Generic;

namespace Archiving
{
    /// <summary>
    /// The settings behind MySQLConnectionStringBuilder, one field a setting, each starting at
    /// the default the builder declares.
    /// </summary>
    internal sealed class PropertyManager : EvdeFen.BuilderSettings
    {
        internal bool V, n, acw, adb, adc, H, adk, adl, K, t, ado, adq, E, m, S, adr, P, ads;
        internal int f, acx, ade, adj, adm, adn, y, adp, J;
        internal string C, e, b, d, q, M, A, U, X, O, acy, acz, ada, R, l, j, adf, adg, F, adh,
            adi, s, T, w, Y, z, eC, ee, eb, ed, eq, eM, eA, eU, eX, eO, ek, eV, ei, eR, el, ej, eg,
            ep, eF, eH, eN, es, eT, ew, eY, ez, bC, be, bb, bd, bq, bM, bA, bU, bX, bO, bk, bV, bi,
            bR, bl;

        private static readonly string[] settings = {
            "V=Allow User Variables", "C=Auth Scheme", "n=Auto Cache", "e=AWS Access Key",
            "b=AWS Role ARN", "d=AWS Secret Key", "q=Azure Tenant", "f=Batch Size",
            "M=Browsable Schemas", "A=Cache Connection", "U=Cache Driver", "X=Cache Location",
            "acw=Cache Metadata", "O=Cache Provider", "acx=Cache Tolerance", "acy=Characterset",
            "acz=Database", "ada=Date Time Time Zone", "R=Default Domain", "l=Domain",
            "adb=Enable Foreign Key Detection", "adc=Ensure Keep Alive", "j=Firewall Password",
            "ade=Firewall Port", "adf=Firewall Server", "adg=Firewall Type", "F=Firewall User",
            "H=Include Dual Table", "adh=Initiate OAuth", "adi=Integrated User",
            "adj=Limit Key Size", "s=Location", "T=Logfile", "w=Log Modules",
            "adk=Map Bigint To Varchar", "adl=Map To Int", "Y=Map To Long Varchar",
            "K=Map To WVarchar", "adm=Maximum Column Size", "adn=Max Log File Count",
            "z=Max Log File Size", "y=Max Rows", "eC=NTLM Version", "ee=OAuth Access Token",
            "eb=OAuth Client Id", "ed=OAuth Client Secret", "eq=OAuth Expires In",
            "eM=OAuth Refresh Token", "eA=OAuth Settings Location", "eU=OAuth Token Timestamp",
            "eX=OAuth Verifier", "t=Offline", "eO=Other", "ek=Password", "eV=Port",
            "ei=Proxy Auth Scheme", "ado=Proxy Auto Detect", "eR=Proxy Exceptions",
            "el=Proxy Password", "adp=Proxy Port", "ej=Proxy Server", "eg=Proxy SSL Type",
            "ep=Proxy User", "adq=Query Passthrough", "E=Readonly", "m=Return Schema", "eF=RTK",
            "eH=Server", "eN=Server Time Zone", "es=SSH Auth Mode", "eT=SSH Client Cert",
            "ew=SSH Client Cert Password", "eY=SSH Client Cert Subject", "ez=SSH Client Cert Type",
            "bC=SSH Password", "be=SSH Port", "bb=SSH Server", "bd=SSH Server Fingerprint",
            "bq=SSH User", "bM=SSL Client Cert", "bA=SSL Client Cert Password",
            "bU=SSL Client Cert Subject", "bX=SSL Client Cert Type", "bO=SSL Server Cert",
            "bk=Tables", "J=Timeout", "bV=Tiny Int1 Type", "S=Upper Case Identifiers", "bi=User",
            "adr=Use SSH", "P=Use SSL", "bR=Verbosity", "bl=Views", "ads=Zero Dates To Null"
        };

        private PropertyManager() : base(typeof(ZenraRa.MySQLConnectionStringBuilder), settings)
        {
        }

        /// <summary>
        /// The platform name is not used: every platform has the same settings.
        /// </summary>
        public static PropertyManager p(string platform) { return new PropertyManager(); }

        public void N() { ResetAll(); }

        public List<string> Q() { return Names(); }

        public bool i(string key) { return Reset(key); }

        public bool i(string key, object value) { return TrySet(key, value); }

        public bool g(string keyword) { return Has(keyword); }

        public bool W(string key, out object value) { return TryGet(key, out value); }

        public string h(string key) { return DisplayName(key); }
    }
}
