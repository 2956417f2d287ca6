using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text.RegularExpressions;

namespace Compression {
    /// <summary>
    /// The settings behind ZenraRa.AzureADConnectionStringBuilder: one field a setting, holding the
    /// default the builder declares until it is set. A setting is found by its name with or
    /// without spaces, in any case ("Auth Scheme", "authscheme"); the builder's typed properties
    /// read and write the fields themselves.
    /// </summary>
    internal sealed class ConnectionPropertyStore {
        internal string W = "AzureAD";
        internal bool vw = false;
        internal string t = "GLOBAL";
        internal string m = "";
        internal int xa = 0;
        internal string xk = "";
        internal string xr = "";
        internal string e = "";
        internal string G = "%APPDATA%\\EvdeFen\\AzureAD Data Provider";
        internal bool a = false;
        internal string h = "";
        internal int yd = 600;
        internal string v = "";
        internal string S = "";
        internal bool B = false;
        internal string x = "";
        internal int yz = 0;
        internal string U = "";
        internal string d = "NONE";
        internal string O = "";
        internal bool y = false;
        internal string P = "GETANDREFRESH";
        internal int za = 255;
        internal string l = "%APPDATA%\\EvdeFen\\AzureAD Data Provider\\Schema";
        internal string zb = "";
        internal string r = "";
        internal bool zc = false;
        internal bool p = false;
        internal string c = "-1";
        internal bool L = true;
        internal int zd = 16000;
        internal int ze = -1;
        internal string k = "100MB";
        internal int zf = -1;
        internal string Q = "";
        internal string i = "";
        internal string Y = "";
        internal string A = "";
        internal string zg = "CODE";
        internal string z = "";
        internal string tW = "";
        internal string tt = "*";
        internal string tm = "USER";
        internal string tJ = "";
        internal string tn = "registry://%DSN%";
        internal string te = "";
        internal string tG = "";
        internal bool s = false;
        internal string th = "";
        internal string tv = "BASIC";
        internal bool zh = true;
        internal string tS = "";
        internal string tx = "";
        internal int zi = 80;
        internal string tU = "";
        internal string td = "AUTO";
        internal string tO = "";
        internal string tP = "";
        internal bool zj = false;
        internal string tl = "";
        internal string tB = "";
        internal string tr = "";
        internal int zk = 60;
        internal bool zl = false;
        internal string tc = "";
        internal string tk = "1";
        internal string tQ = "";

        /// <summary>
        /// Each setting's name, as the builder keeps it, and the field that holds it, in the order
        /// the builder lists its keywords.
        /// </summary>
        private static readonly string[,] Settings = {
            { "Auth Scheme", "W" }, { "Auto Cache", "vw" }, { "Azure Environment", "t" },
            { "Azure Tenant", "m" }, { "Batch Size", "xa" }, { "Browsable Schemas", "xk" },
            { "Cache Connection", "xr" }, { "Cache Driver", "e" }, { "Cache Location", "G" },
            { "Cache Metadata", "a" }, { "Cache Provider", "h" }, { "Cache Tolerance", "yd" },
            { "Callback URL", "v" }, { "Default Domain", "S" },
            { "Enable Foreign Key Detection", "B" }, { "Firewall Password", "x" },
            { "Firewall Port", "yz" }, { "Firewall Server", "U" }, { "Firewall Type", "d" },
            { "Firewall User", "O" }, { "Include Dual Table", "y" }, { "Initiate OAuth", "P" },
            { "Limit Key Size", "za" }, { "Location", "l" }, { "Logfile", "zb" },
            { "Log Modules", "r" }, { "Map Bigint To Varchar", "zc" }, { "Map To Int", "p" },
            { "Map To Long Varchar", "c" }, { "Map To WVarchar", "L" },
            { "Maximum Column Size", "zd" }, { "Max Log File Count", "ze" },
            { "Max Log File Size", "k" }, { "Max Rows", "zf" }, { "OAuth Access Token", "Q" },
            { "OAuth Client Id", "i" }, { "OAuth Client Secret", "Y" },
            { "OAuth Expires In", "A" }, { "OAuth Grant Type", "zg" },
            { "OAuth JWT Cert", "z" }, { "OAuth JWT Cert Password", "tW" },
            { "OAuth JWT Cert Subject", "tt" }, { "OAuth JWT Cert Type", "tm" },
            { "OAuth Refresh Token", "tJ" }, { "OAuth Settings Location", "tn" },
            { "OAuth Token Timestamp", "te" }, { "OAuth Verifier", "tG" }, { "Offline", "s" },
            { "Other", "th" }, { "Proxy Auth Scheme", "tv" }, { "Proxy Auto Detect", "zh" },
            { "Proxy Exceptions", "tS" }, { "Proxy Password", "tx" }, { "Proxy Port", "zi" },
            { "Proxy Server", "tU" }, { "Proxy SSL Type", "td" }, { "Proxy User", "tO" },
            { "Pseudo Columns", "tP" }, { "Readonly", "zj" }, { "RTK", "tl" },
            { "SSL Server Cert", "tB" }, { "Tables", "tr" }, { "Timeout", "zk" },
            { "Upper Case Identifiers", "zl" }, { "User Defined Views", "tc" },
            { "Verbosity", "tk" }, { "Views", "tQ" }
        };

        private static readonly ConnectionPropertyStore Defaults = new ConnectionPropertyStore();
        private static readonly Regex Spaces = new Regex(@"\s+");

        /// <summary>
        /// The platform names the set of settings; this provider has one set, so every platform
        /// gets it.
        /// </summary>
        public static ConnectionPropertyStore f(string platform) {
            return new ConnectionPropertyStore();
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
            return typeof(ConnectionPropertyStore).GetField(Settings[i, 1], BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
        }

        /// <summary>
        /// Puts every setting back to its default.
        /// </summary>
        public void n() {
            for (int i = 0; i < Settings.GetLength(0); i++) {
                Field(i).SetValue(this, Field(i).GetValue(Defaults));
            }
        }

        /// <summary>
        /// The names of all settings, in the builder's order.
        /// </summary>
        public List<string> J() {
            List<string> names = new List<string>();
            for (int i = 0; i < Settings.GetLength(0); i++) {
                names.Add(Settings[i, 0]);
            }
            return names;
        }

        /// <summary>
        /// Puts the setting back to its default; false when no setting has that name.
        /// </summary>
        public bool V(string key) {
            int i = Find(key);
            if (i < 0) return false;
            Field(i).SetValue(this, Field(i).GetValue(Defaults));
            return true;
        }

        public bool I(string key) {
            return Find(key) >= 0;
        }

        public bool K(string key, out object value) {
            int i = Find(key);
            value = i < 0 ? null : Field(i).GetValue(this);
            return i >= 0;
        }

        /// <summary>
        /// Stores the value in the setting's own type, read with the invariant culture: "True" or
        /// "false" for a flag, digits for a number. A null value gives "", false or 0. False when no
        /// setting has that name; a value that does not convert throws.
        /// </summary>
        public bool V(string key, object value) {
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
        public string F(string key) {
            int i = Find(key);
            return i < 0 ? null : Settings[i, 0];
        }
    }
}
