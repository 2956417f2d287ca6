using System;
using System.Collections.Generic;

namespace ApiScript.Translation
{
    /// <summary>
    /// The settings behind MongoDBConnectionStringBuilder, one field a setting, each starting at
    /// the default the builder declares.
    /// </summary>
    internal sealed class PropertyManager : EvdeFen.BuilderSettings
    {
        internal bool aae, aaj, aam, aap, aas, aau, aav, abd, abi, abj, abm, abn, abp, abs, abt, abu, abv,
            acd;
        internal int aag, aal, aan, aat, abe, abg, abh, abl, abo, abr;
        internal string aad, n, E, aah, H, G, aai, r, M, j, b, X, u, f, P, aao, y, A, aar, t, d, q, W, l, v,
            z, nK, nn, nE, nI, nH, nG, nO, nr, nM, nj, nb, nX, nu, nf, nP, nC, ny, nA, nS, nt,
            nd, nq, nW, nl, nv, nz, EK, En, EE, EI, EH, EG, EO, Er, EM, Ej, Eb, EX, Eu, Ef, EP;

        private static readonly string[] settings = {
            "aad=Auth Database", "n=Auth Scheme", "aae=Auto Cache", "aag=Batch Size",
            "E=Browsable Schemas", "aah=Built In Column Mapping", "H=Cache Connection", "G=Cache Driver",
            "aai=Cache Location", "aaj=Cache Metadata", "r=Cache Provider", "aal=Cache Tolerance",
            "M=Compression", "j=Database", "b=Data Model", "X=Default Domain", "u=DNS Server",
            "aam=Enable Foreign Key Detection", "f=Firewall Password", "aan=Firewall Port",
            "P=Firewall Server", "aao=Firewall Type", "y=Firewall User", "A=Flatten Arrays",
            "aap=Flatten Objects", "aar=Generate Schema Files", "aas=Include Dual Table",
            "t=Kerberos KDC", "d=Kerberos Keytab File", "q=Kerberos Realm", "W=Kerberos Service KDC",
            "l=Kerberos Service Realm", "v=Kerberos SPN", "z=Kerberos Ticket Cache", "nK=Kerberos User",
            "aat=Limit Key Size", "nn=Location", "nE=Logfile", "nI=Log Modules",
            "aau=Map Bigint To Varchar", "aav=Map To Int", "nH=Map To Long Varchar",
            "abd=Map To WVarchar", "abe=Maximum Column Size", "abg=Max Log File Count",
            "nG=Max Log File Size", "abh=Max Rows", "abi=No Cursor Timeout", "abj=Offline", "nO=Other",
            "abl=Pagesize", "nr=Password", "nM=Port", "nj=Pseudo Columns", "abm=Query Passthrough",
            "abn=Readonly", "nb=Read Preference", "nX=Read Preference Tags", "nu=Replica Set",
            "abo=Row Scan Depth", "nf=RTK", "nP=Server", "nC=Service Kind", "abp=Slave OK",
            "ny=SSH Auth Mode", "nA=SSH Client Cert", "nS=SSH Client Cert Password",
            "nt=SSH Client Cert Subject", "nd=SSH Client Cert Type", "nq=SSH Password", "nW=SSH Port",
            "nl=SSH Server", "nv=SSH Server Fingerprint", "nz=SSH User", "EK=SSL Client Cert",
            "En=SSL Client Cert Password", "EE=SSL Client Cert Subject", "EI=SSL Client Cert Type",
            "EH=SSL Server Cert", "EG=Tables", "abr=Timeout", "EO=Type Detection Scheme",
            "Er=Update Scheme", "abs=Upper Case Identifiers", "abt=Use Find API", "EM=User",
            "Ej=User Defined Views", "abu=Use SSH", "abv=Use SSL", "Eb=Verbosity", "EX=Views",
            "Eu=Write Concern", "acd=Write Concern Journaled", "Ef=Write Concern Timeout",
            "EP=Write Scheme"
        };

        private PropertyManager() : base(typeof(ZenraRa.MongoDBConnectionStringBuilder), settings)
        {
        }

        /// <summary>
        /// The platform name is not used: every platform has the same settings.
        /// </summary>
        public static PropertyManager K(string platform) { return new PropertyManager(); }

        public void R() { ResetAll(); }

        public List<string> p() { return Names(); }

        public bool k(string key) { return Reset(key); }

        public bool k(string key, object value) { return TrySet(key, value); }

        public bool C(string keyword) { return Has(keyword); }

        public bool S(string key, out object value) { return TryGet(key, out value); }

        public string I(string key) { return DisplayName(key); }
    }
}
