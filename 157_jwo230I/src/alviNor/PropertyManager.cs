using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text.RegularExpressions;

namespace alviNor {
    /// <summary>
    /// The settings behind ZenraRa.WorkdayConnectionStringBuilder: one field a setting, holding the
    /// default the builder declares until it is set. A setting is found by its name with or
    /// without spaces, in any case ("Auth Scheme", "authscheme"); the builder's typed properties
    /// read and write the fields themselves.
    /// </summary>
    internal sealed class PropertyManager {
        internal string i = "OAuth";
        internal bool E = false;
        internal string N = "";
        internal int aam = 0;
        internal string s = "";
        internal string a = "";
        internal string X = "";
        internal string aan = "%APPDATA%\\EvdeFen\\Workday Data Provider";
        internal bool L = false;
        internal string h = "";
        internal int w = 600;
        internal string R = "";
        internal string V = "WQL";
        internal string F = "";
        internal string P = "";
        internal bool p = false;
        internal bool aao = true;
        internal bool Q = false;
        internal int K = 500;
        internal bool B = false;
        internal string o = "";
        internal int u = 0;
        internal string q = "";
        internal string aap = "NONE";
        internal string aaq = "";
        internal bool I = true;
        internal bool aar = false;
        internal bool m = true;
        internal bool aas = false;
        internal string j = "GETANDREFRESH";
        internal int aat = 255;
        internal string l = "%APPDATA%\\EvdeFen\\Workday Data Provider\\Schema";
        internal string W = "";
        internal string e = "";
        internal bool aau = false;
        internal bool Y = false;
        internal string aav = "-1";
        internal bool G = true;
        internal int aaw = 16000;
        internal int aax = -1;
        internal string M = "100MB";
        internal int aay = -1;
        internal string k = "";
        internal string aaz = "";
        internal string D = "";
        internal string aba = "";
        internal string Z = "";
        internal string Ni = "";
        internal string NN = "";
        internal string Ns = "";
        internal string Na = "*";
        internal string NX = "USER";
        internal string Nc = "";
        internal string Nh = "";
        internal string NR = "";
        internal string NV = "registry://%DSN%";
        internal string NF = "";
        internal string NP = "";
        internal bool abb = false;
        internal string No = "";
        internal int d = 500;
        internal string Nq = "";
        internal string Ng = "BASIC";
        internal bool abc = true;
        internal string Nu = "";
        internal string Nj = "";
        internal int v = 80;
        internal string Nl = "";
        internal string NW = "AUTO";
        internal string Ne = "";
        internal string NT = "";
        internal string NM = "";
        internal string Nk = "";
        internal string Ny = "Payments";
        internal string ND = "FutureEffectiveAndEntry";
        internal bool abd = false;
        internal string Nb = "";
        internal string NZ = "";
        internal string si = "";
        internal string sN = "";
        internal string ss = "";
        internal int abe = 60;
        internal bool abf = false;
        internal string sa = "";
        internal string sX = "";
        internal bool abg = false;
        internal string sc = "1";
        internal string sh = "";
        internal string sR = "";
        internal string sV = "";
        internal string sF = "v42.2";

        /// <summary>
        /// Each setting's name, as the builder keeps it, and the field that holds it, in the order
        /// the builder lists its keywords.
        /// </summary>
        private static readonly string[,] Settings = {
            { "Auth Scheme", "i" }, { "Auto Cache", "E" }, { "Base URL", "N" },
            { "Batch Size", "aam" }, { "Browsable Schemas", "s" }, { "Cache Connection", "a" },
            { "Cache Driver", "X" }, { "Cache Location", "aan" }, { "Cache Metadata", "L" },
            { "Cache Provider", "h" }, { "Cache Tolerance", "w" }, { "Callback URL", "R" },
            { "Connection Type", "V" }, { "Custom Report URL", "F" },
            { "Default Domain", "P" }, { "Enable Foreign Key Detection", "p" },
            { "Enforce WQL Row Limit", "aao" }, { "Expand ID Types", "Q" },
            { "Expand Multi Value Limit", "K" }, { "Expand Multi Values", "B" },
            { "Firewall Password", "o" }, { "Firewall Port", "u" }, { "Firewall Server", "q" },
            { "Firewall Type", "aap" }, { "Firewall User", "aaq" },
            { "Include Child Table Aggregates", "I" }, { "Include Dual Table", "aar" },
            { "Include ID In Descriptor", "m" }, { "Include REST Tenant Fields", "aas" },
            { "Initiate OAuth", "j" }, { "Limit Key Size", "aat" }, { "Location", "l" },
            { "Logfile", "W" }, { "Log Modules", "e" }, { "Map Bigint To Varchar", "aau" },
            { "Map To Int", "Y" }, { "Map To Long Varchar", "aav" },
            { "Map To WVarchar", "G" }, { "Maximum Column Size", "aaw" },
            { "Max Log File Count", "aax" }, { "Max Log File Size", "M" },
            { "Max Rows", "aay" }, { "Metadata Filters", "k" },
            { "OAuth Access Token", "aaz" }, { "OAuth Authorization URL", "D" },
            { "OAuth Client Id", "aba" }, { "OAuth Client Secret", "Z" },
            { "OAuth Expires In", "Ni" }, { "OAuth JWT Cert", "NN" },
            { "OAuth JWT Cert Password", "Ns" }, { "OAuth JWT Cert Subject", "Na" },
            { "OAuth JWT Cert Type", "NX" }, { "OAuth JWT Issuer", "Nc" },
            { "OAuth JWT Subject", "Nh" }, { "OAuth Refresh Token", "NR" },
            { "OAuth Settings Location", "NV" }, { "OAuth Token Timestamp", "NF" },
            { "OAuth Verifier", "NP" }, { "Offline", "abb" }, { "Other", "No" },
            { "Pagesize", "d" }, { "Password", "Nq" }, { "Proxy Auth Scheme", "Ng" },
            { "Proxy Auto Detect", "abc" }, { "Proxy Exceptions", "Nu" },
            { "Proxy Password", "Nj" }, { "Proxy Port", "v" }, { "Proxy Server", "Nl" },
            { "Proxy SSL Type", "NW" }, { "Proxy User", "Ne" }, { "Pseudo Columns", "NT" },
            { "RTK", "NM" }, { "Service", "Nk" }, { "Single Entry Tables", "Ny" },
            { "SOAP Request Dates", "ND" }, { "Split Single Value Prompts", "abd" },
            { "SSL Server Cert", "Nb" }, { "SSO Properties", "NZ" },
            { "Table Page Sizes", "si" }, { "Tables", "sN" }, { "Tenant", "ss" },
            { "Timeout", "abe" }, { "Upper Case Identifiers", "abf" }, { "User", "sa" },
            { "User Defined Views", "sX" }, { "Use Split Tables", "abg" },
            { "Verbosity", "sc" }, { "Views", "sh" }, { "WQL Data Source Filters", "sR" },
            { "WSDLURL", "sV" }, { "WSDL Version", "sF" }
        };

        private static readonly PropertyManager Defaults = new PropertyManager();
        private static readonly Regex Spaces = new Regex(@"\s+");

        /// <summary>
        /// The platform names the set of settings; this provider has one set, so every platform
        /// gets it.
        /// </summary>
        public static PropertyManager T(string platform) {
            return new PropertyManager();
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
            return typeof(PropertyManager).GetField(Settings[i, 1], BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
        }

        /// <summary>
        /// Puts every setting back to its default.
        /// </summary>
        public void c() {
            for (int i = 0; i < Settings.GetLength(0); i++) {
                Field(i).SetValue(this, Field(i).GetValue(Defaults));
            }
        }

        /// <summary>
        /// The names of all settings, in the builder's order.
        /// </summary>
        public List<string> r() {
            List<string> names = new List<string>();
            for (int i = 0; i < Settings.GetLength(0); i++) {
                names.Add(Settings[i, 0]);
            }
            return names;
        }

        /// <summary>
        /// Puts the setting back to its default; false when no setting has that name.
        /// </summary>
        public bool A(string key) {
            int i = Find(key);
            if (i < 0) return false;
            Field(i).SetValue(this, Field(i).GetValue(Defaults));
            return true;
        }

        public bool y(string key) {
            return Find(key) >= 0;
        }

        public bool g(string key, out object value) {
            int i = Find(key);
            value = i < 0 ? null : Field(i).GetValue(this);
            return i >= 0;
        }

        /// <summary>
        /// Stores the value in the setting's own type, read with the invariant culture: "True" or
        /// "false" for a flag, digits for a number. A null value gives "", false or 0. False when no
        /// setting has that name; a value that does not convert throws.
        /// </summary>
        public bool A(string key, object value) {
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
        public string J(string key) {
            int i = Find(key);
            return i < 0 ? null : Settings[i, 0];
        }
    }
}
