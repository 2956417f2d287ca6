using System;
using System.Collections.Generic;

namespace rcp240Y
{
    /// <summary>
    /// The settings behind CassandraConnectionStringBuilder, one field a setting, each starting at
    /// the default the builder declares.
    /// </summary>
    internal sealed class PropertyManager : EvdeFen.BuilderSettings
    {
        internal bool aao, a, C, aar, T, aaw, aax, n, V, abc, abd, abg, abh, abi, abj, L, y, abm, abn, u;
        internal int t, aat, j, q, abe, m, abf, I, abk, abl;
        internal string O, X, aap, aaq, A, aas, K, aau, aav, U, Y, S, c, J, f, aay, G, E, aaz, i, aba, v, d,
            abb, M, z, XO, XX, Xl, XB, XA, Xr, XK, XH, XQ, XU, XY, XS, Xc, XJ, Xf, Xn, XG, XE,
            Xw, Xi, Xp, Xv, Xd, XT, XM, Xz, lO, lX, ll, lB, lA, lr, lK;

        private static readonly string[] settings = {
            "aao=Aggregations Supported", "a=Allow Filtering", "O=Auth Scheme", "C=Auto Cache",
            "t=Batch Size", "X=Browsable Schemas", "aap=Cache Connection", "aaq=Cache Driver",
            "A=Cache Location", "aar=Cache Metadata", "aas=Cache Provider", "aat=Cache Tolerance",
            "T=Case Sensitivity", "K=Consistency Level", "aau=Database", "aav=Default Domain",
            "U=Default LDAP User", "aaw=Enable Foreign Key Detection", "Y=Firewall Password",
            "j=Firewall Port", "S=Firewall Server", "c=Firewall Type", "J=Firewall User",
            "f=Flatten Arrays", "aax=Flatten Objects", "n=Include Dual Table", "aay=Kerberos KDC",
            "G=Kerberos Keytab File", "E=Kerberos Realm", "aaz=Kerberos Service KDC",
            "i=Kerberos Service Realm", "aba=Kerberos SPN", "v=Kerberos Ticket Cache", "d=Kerberos User",
            "abb=LDAP Password", "M=LDAP Port", "z=LDAP Server", "q=Limit Key Size", "XO=Location",
            "XX=Logfile", "Xl=Log Modules", "V=Map Bigint To Varchar", "abc=Map To Int",
            "XB=Map To Long Varchar", "abd=Map To WVarchar", "abe=Maximum Column Size",
            "m=Max Log File Count", "XA=Max Log File Size", "abf=Max Rows", "abg=Null To Unset",
            "abh=Offline", "Xr=Other", "I=Pagesize", "XK=Password", "XH=Port", "XQ=Pseudo Columns",
            "abi=Query Passthrough", "abj=Readonly", "abk=Row Scan Depth", "XU=RTK", "XY=Search Base",
            "XS=Search Filter", "Xc=Server", "XJ=SSH Auth Mode", "Xf=SSH Client Cert",
            "Xn=SSH Client Cert Password", "XG=SSH Client Cert Subject", "XE=SSH Client Cert Type",
            "Xw=SSH Password", "Xi=SSH Port", "Xp=SSH Server", "Xv=SSH Server Fingerprint",
            "Xd=SSH User", "XT=SSL Client Cert", "XM=SSL Client Cert Password",
            "Xz=SSL Client Cert Subject", "lO=SSL Client Cert Type", "lX=SSL Server Cert", "ll=Tables",
            "abl=Timeout", "L=Upper Case Identifiers", "y=Use Json Format", "lB=User",
            "lA=User Defined Views", "abm=Use SSH", "abn=Use SSL", "u=Varint To String", "lr=Verbosity",
            "lK=Views"
        };

        private PropertyManager() : base(typeof(ZenraRa.CassandraConnectionStringBuilder), settings)
        {
        }

        /// <summary>
        /// The platform name is not used: every platform has the same settings.
        /// </summary>
        public static PropertyManager g(string platform) { return new PropertyManager(); }

        public void Q() { ResetAll(); }

        public List<string> H() { return Names(); }

        public bool r(string key) { return Reset(key); }

        public bool r(string key, object value) { return TrySet(key, value); }

        public bool l(string keyword) { return Has(keyword); }

        public bool p(string key, out object value) { return TryGet(key, out value); }

        public string w(string key) { return DisplayName(key); }
    }
}
