using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text.RegularExpressions;

namespace fi240Q {
    /// <summary>
    /// The settings behind ZenraRa.ApacheHiveConnectionStringBuilder: one field a setting, holding the
    /// default the builder declares until it is set. A setting is found by its name with or
    /// without spaces, in any case ("Auth Scheme", "authscheme"); the builder's typed properties
    /// read and write the fields themselves.
    /// </summary>
    internal sealed class PropertyManager {
        internal int K = 300;
        internal string l = "Anonymous";
        internal bool C = false;
        internal int qh = 0;
        internal string e = "";
        internal string R = "";
        internal string j = "";
        internal string u = "%APPDATA%\\EvdeFen\\ApacheHive Data Provider";
        internal bool qj = false;
        internal string i = "";
        internal int qm = 600;
        internal string D = "";
        internal string G = "";
        internal bool N = false;
        internal bool P = false;
        internal string s = "";
        internal string qn = "";
        internal int U = 0;
        internal string qs = "";
        internal string a = "NONE";
        internal string x = "";
        internal string n = "cliservice";
        internal string B = "";
        internal bool L = false;
        internal bool qu = true;
        internal string h = "";
        internal string m = "";
        internal string Q = "";
        internal string qx = "";
        internal string V = "";
        internal string qz = "";
        internal string Y = "";
        internal string w = "";
        internal int M = 255;
        internal string T = "%APPDATA%\\EvdeFen\\ApacheHive Data Provider\\Schema";
        internal string o = "";
        internal string z = "";
        internal bool rf = false;
        internal bool A = false;
        internal string el = "-1";
        internal bool rq = true;
        internal int rs = 16000;
        internal int sk = -1;
        internal string ee = "100MB";
        internal int sz = -1;
        internal bool vc = false;
        internal string eR = "";
        internal int vs = 10000;
        internal string ej = "";
        internal string eu = "10000";
        internal string ei = "1";
        internal string eD = "BASIC";
        internal bool vx = true;
        internal string eG = "";
        internal string es = "";
        internal int wi = 80;
        internal string eK = "";
        internal string eP = "AUTO";
        internal string ea = "";
        internal string ex = "";
        internal bool f = false;
        internal bool xa = false;
        internal string en = "";
        internal string eB = "auth";
        internal string eh = "";
        internal string em = "";
        internal string eQ = "Password";
        internal string eC = "";
        internal string eV = "";
        internal string eF = "*";
        internal string eY = "PEMKEY_FILE";
        internal string ew = "";
        internal string eT = "22";
        internal string eo = "";
        internal string ez = "";
        internal string Rl = "";
        internal string Re = "";
        internal string RR = "";
        internal string Rj = "*";
        internal string Ru = "USER";
        internal string Ri = "";
        internal string RD = "";
        internal int xb = 60;
        internal string RG = "BINARY";
        internal bool k = false;
        internal bool xc = false;
        internal bool xf = false;
        internal string Rs = "";
        internal string RK = "";
        internal bool xg = false;
        internal bool xi = false;
        internal bool X = false;
        internal bool xk = false;
        internal bool xl = false;
        internal string RP = "1";
        internal string Ra = "";
        internal string Rx = "";

        /// <summary>
        /// Each setting's name, as the builder keeps it, and the field that holds it, in the order
        /// the builder lists its keywords.
        /// </summary>
        private static readonly string[,] Settings = {
            { "Async Query Timeout", "K" }, { "Auth Scheme", "l" }, { "Auto Cache", "C" },
            { "Batch Size", "qh" }, { "Browsable Schemas", "e" }, { "Cache Connection", "R" },
            { "Cache Driver", "j" }, { "Cache Location", "u" }, { "Cache Metadata", "qj" },
            { "Cache Provider", "i" }, { "Cache Tolerance", "qm" }, { "Database", "D" },
            { "Default Domain", "G" }, { "Enable Foreign Key Detection", "N" },
            { "Enable XSRF", "P" }, { "Failover Hosts", "s" }, { "Firewall Password", "qn" },
            { "Firewall Port", "U" }, { "Firewall Server", "qs" }, { "Firewall Type", "a" },
            { "Firewall User", "x" }, { "HTTP Path", "n" },
            { "Impersonation Proxy User", "B" }, { "Include Dual Table", "L" },
            { "JGSS Principal As DB User", "qu" }, { "Kerberos KDC", "h" },
            { "Kerberos Keytab File", "m" }, { "Kerberos Realm", "Q" },
            { "Kerberos Service KDC", "qx" }, { "Kerberos Service Realm", "V" },
            { "Kerberos SPN", "qz" }, { "Kerberos Ticket Cache", "Y" },
            { "Kerberos User", "w" }, { "Limit Key Size", "M" }, { "Location", "T" },
            { "Logfile", "o" }, { "Log Modules", "z" }, { "Map Bigint To Varchar", "rf" },
            { "Map To Int", "A" }, { "Map To Long Varchar", "el" },
            { "Map To WVarchar", "rq" }, { "Maximum Column Size", "rs" },
            { "Max Log File Count", "sk" }, { "Max Log File Size", "ee" },
            { "Max Rows", "sz" }, { "Offline", "vc" }, { "Other", "eR" }, { "Pagesize", "vs" },
            { "Password", "ej" }, { "Port", "eu" }, { "Protocol Version", "ei" },
            { "Proxy Auth Scheme", "eD" }, { "Proxy Auto Detect", "vx" },
            { "Proxy Exceptions", "eG" }, { "Proxy Password", "es" }, { "Proxy Port", "wi" },
            { "Proxy Server", "eK" }, { "Proxy SSL Type", "eP" }, { "Proxy User", "ea" },
            { "Pseudo Columns", "ex" }, { "Query Passthrough", "f" }, { "Readonly", "xa" },
            { "RTK", "en" }, { "Sasl Qop", "eB" }, { "Server", "eh" },
            { "Server Configurations", "em" }, { "SSH Auth Mode", "eQ" },
            { "SSH Client Cert", "eC" }, { "SSH Client Cert Password", "eV" },
            { "SSH Client Cert Subject", "eF" }, { "SSH Client Cert Type", "eY" },
            { "SSH Password", "ew" }, { "SSH Port", "eT" }, { "SSH Server", "eo" },
            { "SSH Server Fingerprint", "ez" }, { "SSH User", "Rl" },
            { "SSL Client Cert", "Re" }, { "SSL Client Cert Password", "RR" },
            { "SSL Client Cert Subject", "Rj" }, { "SSL Client Cert Type", "Ru" },
            { "SSL Server Cert", "Ri" }, { "Tables", "RD" }, { "Timeout", "xb" },
            { "Transport Mode", "RG" }, { "Upper Case Identifiers", "k" },
            { "Use Desc Table Query", "xc" }, { "Use JGSS", "xf" }, { "User", "Rs" },
            { "User Defined Views", "RK" }, { "Use Show Databases Query", "xg" },
            { "Use Show Tables Query", "xi" }, { "Use SSH", "X" }, { "Use SSL", "xk" },
            { "Use Zookeeper Discovery", "xl" }, { "Verbosity", "RP" }, { "Views", "Ra" },
            { "Zookeeper Namespace", "Rx" }
        };

        private static readonly PropertyManager Defaults = new PropertyManager();
        private static readonly Regex Spaces = new Regex(@"\s+");

        /// <summary>
        /// The platform names the set of settings; this provider has one set, so every platform
        /// gets it.
        /// </summary>
        public static PropertyManager Create(string platform) {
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
        public void Clear() {
            for (int i = 0; i < Settings.GetLength(0); i++) {
                Field(i).SetValue(this, Field(i).GetValue(Defaults));
            }
        }

        /// <summary>
        /// The names of all settings, in the builder's order.
        /// </summary>
        public List<string> GetSettableKeywords() {
            List<string> names = new List<string>();
            for (int i = 0; i < Settings.GetLength(0); i++) {
                names.Add(Settings[i, 0]);
            }
            return names;
        }

        /// <summary>
        /// Puts the setting back to its default; false when no setting has that name.
        /// </summary>
        public bool RemoveValue(string key) {
            int i = Find(key);
            if (i < 0) return false;
            Field(i).SetValue(this, Field(i).GetValue(Defaults));
            return true;
        }

        public bool IsValidKeyword(string key) {
            return Find(key) >= 0;
        }

        public bool TryGetValue(string key, out object value) {
            int i = Find(key);
            value = i < 0 ? null : Field(i).GetValue(this);
            return i >= 0;
        }

        /// <summary>
        /// Stores the value in the setting's own type, read with the invariant culture: "True" or
        /// "false" for a flag, digits for a number. A null value gives "", false or 0. False when no
        /// setting has that name; a value that does not convert throws.
        /// </summary>
        public bool SetValue(string key, object value) {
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
        public string GetProperKeyword(string key) {
            int i = Find(key);
            return i < 0 ? null : Settings[i, 0];
        }
    }
}
