using System;
using System.Collections.Generic;

namespace App.Interop
{
    /// <summary>
    /// The settings behind D365BusinessCentralConnectionStringBuilder, one field a setting, each
    /// starting at the default the builder declares.
    /// </summary>
    internal sealed class PropertyManager : EvdeFen.BuilderSettings
    {
        internal bool w, C, Y, g, qw, S, wq, F, T, i, zn, E, aab, l, a;
        internal int om, J, oy, wj, wx, xl, xq, yj, yo, N, aaa;
        internal string v, k, d, c, s, t, h, oq, I, n, U, ox, q, y, px, qe, O, R, B, L, j, qx, wc, f, wd, Z,
            kv, kk, kd, kc, ks, kt, kh, kX, kI, kn, kU, kA, kq, ky, km, kw, kO, kR, kB, kL, kj,
            kg, ke, kf, kp, kZ, dv, dk, dd, dc, ds, dt, dh, dX;

        private static readonly string[] settings = {
            "v=Access Key", "k=Auth Scheme", "w=Auto Cache", "d=Azure Environment", "c=Azure Tenant",
            "om=Batch Size", "s=Browsable Schemas", "t=Cache Connection", "h=Cache Driver",
            "oq=Cache Location", "C=Cache Metadata", "I=Cache Provider", "J=Cache Tolerance",
            "n=Callback URL", "U=Company", "ox=Default Domain", "Y=Enable Atomic Batch Operations",
            "g=Enable Foreign Key Detection", "q=Endpoint Type", "y=Firewall Password",
            "oy=Firewall Port", "px=Firewall Server", "qe=Firewall Type", "O=Firewall User",
            "qw=Include Dual Table", "S=Include Navigation Properties", "R=Initiate OAuth",
            "B=Kerberos KDC", "L=Kerberos Keytab File", "j=Kerberos Realm", "qx=Kerberos Service KDC",
            "wc=Kerberos Service Realm", "f=Kerberos SPN", "wd=Kerberos Ticket Cache", "Z=Kerberos User",
            "wj=Limit Key Size", "kv=Location", "kk=Logfile", "kd=Log Modules",
            "wq=Map Bigint To Varchar", "F=Map To Int", "kc=Map To Long Varchar", "T=Map To WVarchar",
            "wx=Maximum Column Size", "xl=Max Log File Count", "ks=Max Log File Size", "xq=Max Rows",
            "yj=Minimum Column Size", "kt=OAuth Access Token", "kh=OAuth Client Id",
            "kX=OAuth Client Secret", "kI=OAuth Expires In", "kn=OAuth JWT Cert",
            "kU=OAuth JWT Cert Password", "kA=OAuth JWT Cert Subject", "kq=OAuth JWT Cert Type",
            "ky=OAuth Refresh Token", "km=OAuth Settings Location", "kw=OAuth Token Timestamp",
            "kO=OAuth Verifier", "i=Offline", "kR=Organization URL", "kB=Other", "yo=Pagesize",
            "kL=Password", "kj=Proxy Auth Scheme", "zn=Proxy Auto Detect", "kg=Proxy Exceptions",
            "ke=Proxy Password", "N=Proxy Port", "kf=Proxy Server", "kp=Proxy SSL Type", "kZ=Proxy User",
            "dv=Pseudo Columns", "E=Readonly", "dk=RTK", "dd=SSL Server Cert", "dc=Tables",
            "aaa=Timeout", "aab=Upper Case Identifiers", "ds=User", "dt=User Defined Views",
            "l=Use Sandbox", "a=Use Simple Names", "dh=Verbosity", "dX=Views"
        };

        private PropertyManager() : base(typeof(ZenraRa.D365BusinessCentralConnectionStringBuilder), settings)
        {
        }

        /// <summary>
        /// The platform name is not used: every platform has the same settings.
        /// </summary>
        public static PropertyManager m(string platform) { return new PropertyManager(); }

        public void A() { ResetAll(); }

        public List<string> o() { return Names(); }

        public bool u(string key) { return Reset(key); }

        public bool u(string key, object value) { return TrySet(key, value); }

        public bool r(string keyword) { return Has(keyword); }

        public bool X(string key, out object value) { return TryGet(key, out value); }

        public string p(string key) { return DisplayName(key); }
    }
}
