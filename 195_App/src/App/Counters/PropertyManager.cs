using System;
using System.Collections.Generic;

namespace App.Counters
{
    /// <summary>
    /// The settings behind CouchbaseConnectionStringBuilder, one field a setting, each starting at
    /// the default the builder declares.
    /// </summary>
    internal sealed class PropertyManager : EvdeFen.BuilderSettings
    {
        internal bool K, W, v, abh, abi, a, abm, abn, abo, abp, r, p, abr, abt, abu, abv, abw, aby, abz, u,
            acc, M, E, H;
        internal int n, abe, abk, abq, V, abs, b, F, abx, aca, acb;
        internal string S, j, Y, abc, abd, A, g, T, abf, R, e, U, C, x, B, abg, abj, abl, f, q, O, m, l, N,
            I, Z, jS, jj, jY, jd, jK, jA, jg, jT, jP, jR, je, jU, jC, jx, jB, jv, jh, jW, jf, jq,
            jO, jm, jl, jN, jI, jZ, YS, Yj, YY, Yd, YK, YA, Yg, YT, YP, YR, Ye;

        private static readonly string[] settings = {
            "K=Allow JSON Parameters", "S=Analytics Port", "j=Auth Scheme", "W=Auto Cache",
            "n=Batch Size", "Y=Browsable Schemas", "abc=Cache Connection", "abd=Cache Driver",
            "A=Cache Location", "v=Cache Metadata", "g=Cache Provider", "abe=Cache Tolerance",
            "T=Child Separator", "abf=Connection Mode", "R=Couchbase Service",
            "e=Create Table Ram Quota", "U=Credentials File", "C=Dataverse", "x=Dataverse Separator",
            "B=Default Domain", "abg=DNS Server", "abh=Enable Foreign Key Detection", "abi=Expose TTL",
            "abj=Firewall Password", "abk=Firewall Port", "abl=Firewall Server", "f=Firewall Type",
            "q=Firewall User", "O=Flatten Arrays", "a=Flatten Objects", "m=Flavor Separator",
            "abm=Flexible Schemas", "l=Generate Schema Files", "abn=Ignore Child Aggregates",
            "abo=Include Dual Table", "N=Infer Num Sample Values", "I=Infer Sample Size",
            "Z=Infer Similarity Metric", "abp=Insert Null Values", "abq=Limit Key Size", "jS=Location",
            "jj=Logfile", "jY=Log Modules", "r=Map Bigint To Varchar", "p=Map To Int",
            "jd=Map To Long Varchar", "abr=Map To WVarchar", "V=Maximum Column Size",
            "abs=Max Log File Count", "jK=Max Log File Size", "b=Max Rows", "jA=N1QL Port",
            "abt=New Child Joins Mode", "abu=Numeric Strings", "abv=Offline", "jg=Other", "F=Pagesize",
            "jT=Password", "jP=Periods Separator", "jR=Proxy Auth Scheme", "abw=Proxy Auto Detect",
            "je=Proxy Exceptions", "jU=Proxy Password", "abx=Proxy Port", "jC=Proxy Server",
            "jx=Proxy SSL Type", "jB=Proxy User", "jv=Pseudo Columns", "jh=Query Execution Timeout",
            "aby=Query Passthrough", "abz=Readonly", "aca=Row Scan Depth", "jW=RTK", "jf=Search Port",
            "jq=Server", "jO=SSL Client Cert", "jm=SSL Client Cert Password",
            "jl=SSL Client Cert Subject", "jN=SSL Client Cert Type", "jI=SSL Server Cert",
            "jZ=Strict Comparison", "YS=Tables", "Yj=Table Support", "acb=Timeout",
            "YY=Transaction Durability", "Yd=Transaction Timeout", "YK=Type Detection Scheme",
            "u=Update Null Values", "acc=Upper Case Identifiers", "M=Use Collections For DDL", "YA=User",
            "Yg=User Defined Views", "E=Use SSL", "YT=Use Transactions", "H=Validate JSON Parameters",
            "YP=Verbosity", "YR=Views", "Ye=Web Console Port"
        };

        private PropertyManager() : base(typeof(ZenraRa.CouchbaseConnectionStringBuilder), settings)
        {
        }

        /// <summary>
        /// The platform name is not used: every platform has the same settings.
        /// </summary>
        public static PropertyManager y(string platform) { return new PropertyManager(); }

        public void c() { ResetAll(); }

        public List<string> Q() { return Names(); }

        public bool i(string key) { return Reset(key); }

        public bool i(string key, object value) { return TrySet(key, value); }

        public bool J(string keyword) { return Has(keyword); }

        public bool P(string key, out object value) { return TryGet(key, out value); }

        public string h(string key) { return DisplayName(key); }
    }
}
