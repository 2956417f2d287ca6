using System;
using System.Collections.Generic;

namespace fpp240k
{
    /// <summary>
    /// The settings behind PostgreSQLConnectionStringBuilder, one field a setting, each starting at
    /// the default the builder declares.
    /// </summary>
    internal sealed class PropertyManager : EvdeFen.BuilderSettings
    {
        internal bool zx, zy, b, aab, a, aad, D, aaf, aaj, G, Y, aal, N, E, aan, aao, S;
        internal int X, I, O, aai, aak, q, B, aam;
        internal string t, A, g, zz, F, i, J, x, V, aaa, Q, n, aac, K, o, e, C, W, aae, r, aag, U, aah, d, y,
            Z, At, AA, Ag, Ah, AF, Ai, AJ, Ax, AV, As, AQ, An, Al, AK, Ao, Ae, AC, AW, AM, Ar,
            Ab, AU, AP, Ad, Ay, AZ, gt, gA, gg, gh, gF, gi, gJ, gx, gV, gs, gQ, gn, gl, gK, go,
            ge, gC, gW, gM, gr, gb;

        private static readonly string[] settings = {
            "zx=Allow Prepared Statement", "t=Auth Scheme", "zy=Auto Cache", "A=AWS Access Key",
            "g=AWS External Id", "zz=AWS Role ARN", "F=AWS Secret Key", "i=Azure Tenant", "X=Batch Size",
            "J=Browsable Schemas", "b=Browse Partitions", "x=Cache Connection", "V=Cache Driver",
            "aaa=Cache Location", "aab=Cache Metadata", "Q=Cache Provider", "I=Cache Tolerance",
            "n=Callback URL", "aac=Database", "K=Default Domain", "a=Enable Foreign Key Detection",
            "aad=Fetch Result Set Metadata", "o=Firewall Password", "O=Firewall Port",
            "e=Firewall Server", "C=Firewall Type", "W=Firewall User", "aae=Ignored Schemas",
            "D=Include Dual Table", "aaf=Include Table Types", "r=Initiate OAuth", "aag=Insert Mode",
            "U=Kerberos KDC", "aah=Kerberos Keytab File", "d=Kerberos Realm", "y=Kerberos Service KDC",
            "Z=Kerberos Service Realm", "At=Kerberos SPN", "AA=Kerberos Ticket Cache",
            "Ag=Kerberos User", "aai=Limit Key Size", "Ah=Location", "AF=Logfile", "Ai=Log Modules",
            "aaj=Map Bigint To Varchar", "G=Map To Int", "AJ=Map To Long Varchar", "Y=Map To WVarchar",
            "aak=Maximum Column Size", "q=Max Log File Count", "Ax=Max Log File Size", "B=Max Rows",
            "AV=OAuth Access Token", "As=OAuth Client Id", "AQ=OAuth Client Secret",
            "An=OAuth Expires In", "Al=OAuth Grant Type", "AK=OAuth JWT Cert",
            "Ao=OAuth JWT Cert Password", "Ae=OAuth JWT Cert Subject", "AC=OAuth JWT Cert Type",
            "AW=OAuth Refresh Token", "AM=OAuth Settings Location", "Ar=OAuth Token Timestamp",
            "Ab=OAuth Verifier", "aal=Offline", "AU=Other", "AP=Password", "Ad=Port",
            "N=Query Passthrough", "E=Readonly", "Ay=RTK", "AZ=Server", "gt=SSH Auth Mode",
            "gA=SSH Client Cert", "gg=SSH Client Cert Password", "gh=SSH Client Cert Subject",
            "gF=SSH Client Cert Type", "gi=SSH Password", "gJ=SSH Port", "gx=SSH Server",
            "gV=SSH Server Fingerprint", "gs=SSH User", "gQ=SSL Client Cert",
            "gn=SSL Client Cert Password", "gl=SSL Client Cert Subject", "gK=SSL Client Cert Type",
            "go=SSL Server Cert", "ge=Tables", "aam=Timeout", "gC=Time Zone",
            "aan=Upper Case Identifiers", "gW=User", "aao=Use SSH", "S=Use SSL", "gM=Verbosity",
            "gr=Views", "gb=Visibility"
        };

        private PropertyManager() : base(typeof(ZenraRa.PostgreSQLConnectionStringBuilder), settings)
        {
        }

        /// <summary>
        /// The platform name is not used: every platform has the same settings.
        /// </summary>
        public static PropertyManager P(string platform) { return new PropertyManager(); }

        public void k() { ResetAll(); }

        public List<string> w() { return Names(); }

        public bool l(string key) { return Reset(key); }

        public bool l(string key, object value) { return TrySet(key, value); }

        public bool v(string keyword) { return Has(keyword); }

        public bool s(string key, out object value) { return TryGet(key, out value); }

        public string M(string key) { return DisplayName(key); }
    }
}
