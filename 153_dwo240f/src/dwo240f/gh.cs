using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text.RegularExpressions;

namespace dwo240f {
    /// <summary>
    /// The settings behind ZenraRa.RESTConnectionStringBuilder: one field a setting, holding the
    /// default the builder declares until it is set. A setting is found by its name with or
    /// without spaces, in any case ("Auth Scheme", "authscheme"); the builder's typed properties
    /// read and write the fields themselves.
    /// </summary>
    internal sealed class gh {
        internal string U = "";
        internal string ra = "";
        internal string i = "";
        internal string v = "";
        internal string j = "";
        internal string H = "";
        internal bool rb = false;
        internal string X = "";
        internal string d = "";
        internal string R = "default";
        internal string a = "";
        internal string S = "";
        internal string t = "NORTHERNVIRGINIA";
        internal string P = "";
        internal string y = "";
        internal string w = "";
        internal string K = "";
        internal string Q = "";
        internal string l = "GLOBAL";
        internal string f = "";
        internal string G = "";
        internal string o = "";
        internal bool c = false;
        internal int re = 0;
        internal string N = "";
        internal string M = "";
        internal string rj = "";
        internal string E = "%APPDATA%\\EvdeFen\\REST Data Provider";
        internal bool rn = false;
        internal string Z = "";
        internal int rt = 600;
        internal string BU = "";
        internal string BB = "UTF-8";
        internal string Bi = "";
        internal string Bv = "%APPDATA%\\EvdeFen\\REST Data Provider\\CredentialsFile.txt";
        internal string Bj = "";
        internal string BH = "";
        internal string BX = "";
        internal string Bd = "Document";
        internal string BR = "";
        internal string Ba = "";
        internal string BS = "-1";
        internal bool rx = false;
        internal string Bt = "";
        internal string BP = "";
        internal int rz = 0;
        internal string By = "";
        internal string Bw = "NONE";
        internal string BK = "";
        internal string BQ = "";
        internal bool th = true;
        internal string Bl = "CsvDelimited";
        internal string Bf = "";
        internal string BG = "JSON";
        internal string Bo = "Never";
        internal string BN = "User";
        internal bool F = true;
        internal bool x = false;
        internal bool ti = false;
        internal string BM = "";
        internal bool tj = false;
        internal string Bc = "GETANDREFRESH";
        internal string BE = "JSON";
        internal string BZ = "";
        internal string iU = "";
        internal string iB = "";
        internal string ii = "";
        internal string iv = "";
        internal string ij = "";
        internal string iH = "";
        internal string iX = "";
        internal int Y = 255;
        internal string id = "%APPDATA%\\EvdeFen\\REST Data Provider\\Schema";
        internal string iR = "";
        internal string ia = "";
        internal bool n = false;
        internal bool ve = false;
        internal string iS = "-1";
        internal bool ws = true;
        internal int xa = 16000;
        internal int xb = -1;
        internal string it = "100MB";
        internal int e = -1;
        internal string iP = "";
        internal string iy = "";
        internal string iw = "";
        internal string iK = "";
        internal string iQ = "";
        internal string il = "";
        internal string @if = "";
        internal string iG = "";
        internal string io = "";
        internal string iN = "";
        internal string iM = "CODE";
        internal bool xd = true;
        internal string ic = "";
        internal string iE = "";
        internal string iZ = "";
        internal string vU = "*";
        internal string vB = "USER";
        internal string vi = "RS256";
        internal string vv = "";
        internal string vj = "";
        internal string vH = "";
        internal string vX = "";
        internal string vd = "";
        internal string vR = "enterprise";
        internal int xe = 3600;
        internal string va = "";
        internal string vS = "Post";
        internal string vt = "";
        internal string vP = "";
        internal string vy = "";
        internal string vw = "registry://%DSN%";
        internal string vK = "";
        internal string vQ = "";
        internal string vl = "2.0";
        internal bool xn = false;
        internal string vf = "";
        internal string vG = "";
        internal int xo = 1000;
        internal string vo = "";
        internal string vN = "";
        internal string vM = "";
        internal string vc = "BASIC";
        internal bool xv = true;
        internal string vE = "";
        internal string vZ = "";
        internal int xz = 80;
        internal string jU = "";
        internal string jB = "AUTO";
        internal string ji = "";
        internal string jv = "";
        internal string jj = "none";
        internal bool ya = false;
        internal string jH = "";
        internal string jX = "100";
        internal string jd = "";
        internal string jR = "";
        internal string ja = "";
        internal string jS = "OFF";
        internal string jt = "SharePointOnline";
        internal string jP = "";
        internal string jy = "";
        internal bool ye = false;
        internal string jw = "";
        internal string jK = "Password";
        internal string jQ = "";
        internal string jl = "";
        internal string jf = "*";
        internal string jG = "PEMKEY_FILE";
        internal string jo = "";
        internal string jN = "";
        internal string jM = "";
        internal string jc = "";
        internal string jE = "*";
        internal string jZ = "USER";
        internal string HU = "AUTOMATIC";
        internal string HB = "";
        internal string Hi = "";
        internal string Hv = "";
        internal string Hj = "";
        internal string HH = "";
        internal string HX = "";
        internal string Hd = "enterprise";
        internal string HR = "";
        internal string Ha = "3600";
        internal int A = 60;
        internal string HS = "RowScan";
        internal bool L = false;
        internal string Ht = "";
        internal string HP = ",";
        internal bool k = false;
        internal string Hy = "";
        internal string Hw = "";
        internal bool yk = true;
        internal string HK = "1";
        internal string HQ = "";
        internal string Hl = "XML";
        internal string Hf = "";

        /// <summary>
        /// Each setting's name, as the builder keeps it, and the field that holds it, in the order
        /// the builder lists its keywords.
        /// </summary>
        private static readonly string[,] Settings = {
            { "Access Key", "U" }, { "Api Key", "ra" }, { "Auth Key", "i" },
            { "Authorization Header Prefix", "v" }, { "Auth Scheme", "j" },
            { "Auth Token", "H" }, { "Auto Cache", "rb" }, { "AWS Access Key", "X" },
            { "AWS Credentials File", "d" }, { "AWS Credentials File Profile", "R" },
            { "AWS External Id", "a" }, { "AWS Principal ARN", "S" }, { "AWS Region", "t" },
            { "AWS Role ARN", "P" }, { "AWS Secret Key", "y" }, { "AWS Session Token", "w" },
            { "AWS Web Identity Token", "K" }, { "Azure Access Key", "Q" },
            { "Azure Environment", "l" }, { "Azure Shared Access Signature", "f" },
            { "Azure Storage Account", "G" }, { "Azure Tenant", "o" },
            { "Backwards Compatibility Mode", "c" }, { "Batch Size", "re" },
            { "Browsable Schemas", "N" }, { "Cache Connection", "M" },
            { "Cache Driver", "rj" }, { "Cache Location", "E" }, { "Cache Metadata", "rn" },
            { "Cache Provider", "Z" }, { "Cache Tolerance", "rt" }, { "Callback URL", "BU" },
            { "Charset", "BB" }, { "Client Culture", "Bi" }, { "Credentials Location", "Bv" },
            { "Culture", "Bj" }, { "Custom Headers", "BH" }, { "Custom Url Params", "BX" },
            { "Data Model", "Bd" }, { "Data Source", "BR" }, { "Default Domain", "Ba" },
            { "Directory Retrieval Depth", "BS" }, { "Enable Foreign Key Detection", "rx" },
            { "Exclude Files", "Bt" }, { "Firewall Password", "BP" },
            { "Firewall Port", "rz" }, { "Firewall Server", "By" }, { "Firewall Type", "Bw" },
            { "Firewall User", "BK" }, { "Flatten Arrays", "BQ" }, { "Flatten Objects", "th" },
            { "FMT", "Bl" }, { "Folder Id", "Bf" }, { "Format", "BG" },
            { "Generate Schema Files", "Bo" }, { "Impersonate User Mode", "BN" },
            { "Include Column Headers", "F" }, { "Include Dropbox Team Resources", "x" },
            { "Include Dual Table", "ti" }, { "Include Files", "BM" },
            { "Include Items From All Drives", "tj" }, { "Initiate OAuth", "Bc" },
            { "JSON Format", "BE" }, { "Kerberos KDC", "BZ" },
            { "Kerberos Keytab File", "iU" }, { "Kerberos Realm", "iB" },
            { "Kerberos Service KDC", "ii" }, { "Kerberos Service Realm", "iv" },
            { "Kerberos SPN", "ij" }, { "Kerberos Ticket Cache", "iH" },
            { "Kerberos User", "iX" }, { "Limit Key Size", "Y" }, { "Location", "id" },
            { "Logfile", "iR" }, { "Log Modules", "ia" }, { "Map Bigint To Varchar", "n" },
            { "Map To Int", "ve" }, { "Map To Long Varchar", "iS" },
            { "Map To WVarchar", "ws" }, { "Maximum Column Size", "xa" },
            { "Max Log File Count", "xb" }, { "Max Log File Size", "it" }, { "Max Rows", "e" },
            { "Metadata Discovery URI", "iP" }, { "MFA Serial Number", "iy" },
            { "MFA Token", "iw" }, { "OAuth Access Token", "iK" },
            { "OAuth Access Token Secret", "iQ" }, { "OAuth Access Token URL", "il" },
            { "OAuth Authorization URL", "if" }, { "OAuth Client Id", "iG" },
            { "OAuth Client Secret", "io" }, { "OAuth Expires In", "iN" },
            { "OAuth Grant Type", "iM" }, { "OAuth Include Callback URL", "xd" },
            { "OAuth JWT Audience", "ic" }, { "OAuth JWT Cert", "iE" },
            { "OAuth JWT Cert Password", "iZ" }, { "OAuth JWT Cert Subject", "vU" },
            { "OAuth JWT Cert Type", "vB" }, { "OAuth JWT Encryption", "vi" },
            { "OAuth JWT Encryption Key", "vv" }, { "OAuth JWT Headers", "vj" },
            { "OAuth JWT Issuer", "vH" }, { "OAuth JWT Public Key Id", "vX" },
            { "OAuth JWT Subject", "vd" }, { "OAuth JWT Subject Type", "vR" },
            { "OAuth JWT Validity Time", "xe" }, { "OAuth Params", "va" },
            { "OAuth Password Grant Mode", "vS" }, { "OAuth Refresh Token", "vt" },
            { "OAuth Refresh Token URL", "vP" }, { "OAuth Request Token URL", "vy" },
            { "OAuth Settings Location", "vw" }, { "OAuth Token Timestamp", "vK" },
            { "OAuth Verifier", "vQ" }, { "OAuth Version", "vl" }, { "Offline", "xn" },
            { "Oracle Namespace", "vf" }, { "Other", "vG" }, { "Pagesize", "xo" },
            { "Password", "vo" }, { "PKCE Verifier", "vN" }, { "Project Id", "vM" },
            { "Proxy Auth Scheme", "vc" }, { "Proxy Auto Detect", "xv" },
            { "Proxy Exceptions", "vE" }, { "Proxy Password", "vZ" }, { "Proxy Port", "xz" },
            { "Proxy Server", "jU" }, { "Proxy SSL Type", "jB" }, { "Proxy User", "ji" },
            { "Pseudo Columns", "jv" }, { "Qualify Columns", "jj" }, { "Readonly", "ya" },
            { "Region", "jH" }, { "Row Scan Depth", "jX" }, { "RTK", "jd" }, { "Scope", "jR" },
            { "Secret Key", "ja" }, { "Server Side Encryption", "jS" },
            { "Share Point Edition", "jt" }, { "Simple Upload Limit", "jP" },
            { "SSE Context", "jy" }, { "SSE Enable S3 Bucket Keys", "ye" },
            { "SSE Key", "jw" }, { "SSH Auth Mode", "jK" }, { "SSH Client Cert", "jQ" },
            { "SSH Client Cert Password", "jl" }, { "SSH Client Cert Subject", "jf" },
            { "SSH Client Cert Type", "jG" }, { "SSH Password", "jo" }, { "SSH User", "jN" },
            { "SSL Client Cert", "jM" }, { "SSL Client Cert Password", "jc" },
            { "SSL Client Cert Subject", "jE" }, { "SSL Client Cert Type", "jZ" },
            { "SSL Mode", "HU" }, { "SSL Server Cert", "HB" }, { "SSO Exchange Url", "Hi" },
            { "SSO Login URL", "Hv" }, { "SSO Properties", "Hj" },
            { "Storage Base URL", "HH" }, { "Subject Id", "HX" }, { "Subject Type", "Hd" },
            { "Tables", "HR" }, { "Temporary Token Duration", "Ha" }, { "Timeout", "A" },
            { "Type Detection Scheme", "HS" }, { "Upper Case Identifiers", "L" },
            { "URI", "Ht" }, { "URI Separator", "HP" }, { "Use Lake Formation", "k" },
            { "User", "Hy" }, { "User Defined Views", "Hw" }, { "Use Virtual Hosting", "yk" },
            { "Verbosity", "HK" }, { "Views", "HQ" }, { "XML Format", "Hl" },
            { "XPath", "Hf" }
        };

        private static readonly gh Defaults = new gh();
        private static readonly Regex Spaces = new Regex(@"\s+");

        /// <summary>
        /// The platform names the set of settings; this provider has one set, so every platform
        /// gets it.
        /// </summary>
        public static gh p(string platform) {
            return new gh();
        }

        private static int Find(string key) {
            if (key == null) return -1;
            string name = Spaces.Replace(key, string.Empty);
            for (int i = 0; i < Settings.GetLength(0); i++) {
                if (string.Equals(Spaces.Replace(Settings[i, 0], string.Empty), name, StringComparison.OrdinalIgnoreCase)) return i;
            }
            return -1;
        }

        private static FieldInfo Field(int i) {
            return typeof(gh).GetField(Settings[i, 1], BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
        }

        /// <summary>
        /// Puts every setting back to its default.
        /// </summary>
        public void u() {
            for (int i = 0; i < Settings.GetLength(0); i++) {
                Field(i).SetValue(this, Field(i).GetValue(Defaults));
            }
        }

        /// <summary>
        /// The names of all settings, in the builder's order.
        /// </summary>
        public List<string> B() {
            List<string> names = new List<string>();
            for (int i = 0; i < Settings.GetLength(0); i++) {
                names.Add(Settings[i, 0]);
            }
            return names;
        }

        /// <summary>
        /// Puts the setting back to its default; false when no setting has that name.
        /// </summary>
        public bool J(string key) {
            int i = Find(key);
            if (i < 0) return false;
            Field(i).SetValue(this, Field(i).GetValue(Defaults));
            return true;
        }

        public bool V(string key) {
            return Find(key) >= 0;
        }

        public bool D(string key, out object value) {
            int i = Find(key);
            value = i < 0 ? null : Field(i).GetValue(this);
            return i >= 0;
        }

        /// <summary>
        /// Stores the value in the setting's own type, read with the invariant culture: "True" or
        /// "false" for a flag, digits for a number. A null value gives "", false or 0. False when no
        /// setting has that name; a value that does not convert throws.
        /// </summary>
        public bool J(string key, object value) {
            int i = Find(key);
            if (i < 0) return false;
            FieldInfo field = Field(i);
            if (field.FieldType == typeof(bool)) field.SetValue(this, Convert.ToBoolean(value, CultureInfo.InvariantCulture));
            else if (field.FieldType == typeof(int)) field.SetValue(this, Convert.ToInt32(value, CultureInfo.InvariantCulture));
            else field.SetValue(this, Convert.ToString(value, CultureInfo.InvariantCulture));
            return true;
        }

        /// <summary>
        /// The name the builder keeps the setting under, such as "Auth Scheme" for "authscheme"; null
        /// when no setting has that name.
        /// </summary>
        public string W(string key) {
            int i = Find(key);
            return i < 0 ? null : Settings[i, 0];
        }
    }
}
