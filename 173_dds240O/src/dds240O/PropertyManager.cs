using System;
using System.Collections.Generic;

namespace dds240O
{
    /// <summary>
    /// The settings behind AmazonDynamoDBConnectionStringBuilder, one field a setting, each
    /// starting at the default the builder declares.
    /// </summary>
    internal sealed class PropertyManager : EvdeFen.BuilderSettings
    {
        internal bool ph, m, J, uk, vj, i, vk, vt, vy, wk, zh, zo, zv, zx, u, aaa, aab, R;
        internal int sc, b, Y, vq, v, xn, xw, zi, e, n, zw;
        internal string U, I, C, H, V, k, pi, w, B, pk, pw, qx, E, r, p, j, a, f, Q, x, o, y, N, vc, d, z,
            IU, II, IC, IH, IV, Ik, IG, Iw, IB, IS, Im, IL, IE, Ir, Ip, Ij, Ia, If, IQ, Ix, Io,
            Iy, IN, It, Id, Iz, CU, CI, CC, CH, CV, Ck, CG, Cw, CB, CS, Cm;

        private static readonly string[] settings = {
            "U=Auth Scheme", "ph=Auto Cache", "m=Auto Detect Index", "I=AWS Access Key",
            "C=AWS Cognito Region", "H=AWS Credentials File", "V=AWS Credentials File Profile",
            "k=AWS External Id", "pi=AWS Identity Pool Id", "w=AWS Region", "B=AWS Role ARN",
            "pk=AWS Secret Key", "pw=AWS Session Token", "qx=AWS User Pool Client App Id",
            "E=AWS User Pool Client App Secret", "r=AWS User Pool Id", "p=AWS Web Identity Token",
            "sc=Batch Size", "j=Browsable Schemas", "a=Cache Connection", "f=Cache Driver",
            "Q=Cache Location", "J=Cache Metadata", "x=Cache Provider", "b=Cache Tolerance",
            "o=Credentials Location", "y=Default Domain", "N=Domain", "uk=Enable Foreign Key Detection",
            "vc=Firewall Password", "Y=Firewall Port", "d=Firewall Server", "z=Firewall Type",
            "IU=Firewall User", "II=Flatten Arrays", "vj=Flatten Objects", "i=Flexible Schema",
            "IC=Generate Schema Files", "IH=Ignore Types", "vk=Include Dual Table", "vq=Limit Key Size",
            "IV=Location", "Ik=Logfile", "IG=Log Modules", "vt=Map Bigint To Varchar", "vy=Map To Int",
            "Iw=Map To Long Varchar", "wk=Map To WVarchar", "v=Maximum Column Size",
            "IB=Maximum Request Retries", "xn=Max Log File Count", "IS=Max Log File Size", "xw=Max Rows",
            "Im=MFA Serial Number", "IL=MFA Token", "zh=Offline", "IE=Other", "zi=Pagesize",
            "Ir=Password", "Ip=Proxy Auth Scheme", "zo=Proxy Auto Detect", "Ij=Proxy Exceptions",
            "Ia=Proxy Password", "e=Proxy Port", "If=Proxy Server", "IQ=Proxy SSL Type", "Ix=Proxy User",
            "Io=Pseudo Columns", "Iy=Query Mode", "zv=Readonly", "IN=Retry Wait Time",
            "n=Row Scan Depth", "It=RTK", "Id=Separator Character", "Iz=SSL Server Cert",
            "CU=SSO Exchange Url", "CI=SSO Login URL", "CC=SSO Properties", "CH=Tables",
            "CV=Temporary Token Duration", "Ck=Thread Count", "zw=Timeout", "CG=Type Detection Scheme",
            "zx=Upper Case Identifiers", "u=Use Batch Write Item Operation", "aaa=Use Consistent Reads",
            "aab=Use Lake Formation", "Cw=User", "CB=User Defined Views", "R=Use Simple Names",
            "CS=Verbosity", "Cm=Views"
        };

        private PropertyManager() : base(typeof(ZenraRa.AmazonDynamoDBConnectionStringBuilder), settings)
        {
        }

        /// <summary>
        /// The platform name is not used: every platform has the same settings.
        /// </summary>
        public static PropertyManager G(string platform) { return new PropertyManager(); }

        public void S() { ResetAll(); }

        public List<string> c() { return Names(); }

        public bool X(string key) { return Reset(key); }

        public bool X(string key, object value) { return TrySet(key, value); }

        public bool O(string keyword) { return Has(keyword); }

        public bool t(string key, out object value) { return TryGet(key, out value); }

        public string L(string key) { return DisplayName(key); }
    }
}
