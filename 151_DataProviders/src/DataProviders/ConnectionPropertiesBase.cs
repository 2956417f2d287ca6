using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text.RegularExpressions;

namespace DataProviders {
    /// <summary>
    /// The settings behind ZenraRa.DatabricksConnectionStringBuilder: one field a setting, holding the
    /// default the builder declares until it is set. A setting is found by its name with or
    /// without spaces, in any case ("Auth Scheme", "authscheme"); the builder's typed properties
    /// read and write the fields themselves.
    /// </summary>
    internal sealed class ConnectionPropertiesBase {
        internal bool a = true;
        internal String sf = "";
        internal int x = 300;
        internal string sm = "PersonalAccessToken";
        internal bool Y = false;
        internal String r = "";
        internal string P = "NORTHERNVIRGINIA";
        internal string sn = "";
        internal String v = "";
        internal string B = "";
        internal string sr = "";
        internal String C = "";
        internal String k = "";
        internal string S = "";
        internal String h = "";
        internal String t = "";
        internal int sy = 0;
        internal string G = "";
        internal string E = "";
        internal string sz = "";
        internal string tl = "%APPDATA%\\EvdeFen\\Databricks Data Provider";
        internal bool g = false;
        internal string U = "";
        internal int c = 600;
        internal String tm = "";
        internal string w = "hive_metastore";
        internal bool K = true;
        internal string tr = "DBFS";
        internal string Q = "-1";
        internal string F = "";
        internal String vj = "";
        internal String j = "1048576";
        internal string Z = "";
        internal string oM = "DESCRIBE";
        internal bool O = true;
        internal bool X = false;
        internal string oo = "";
        internal int s = 0;
        internal string or = "";
        internal string oP = "NONE";
        internal string oL = "";
        internal string ov = "";
        internal bool vk = false;
        internal string oB = "GETANDREFRESH";
        internal int wv = 255;
        internal string on = "%APPDATA%\\EvdeFen\\Databricks Data Provider\\Schema";
        internal string oC = "";
        internal string ok = "";
        internal bool xm = false;
        internal bool xv = false;
        internal string oS = "-1";
        internal bool yh = true;
        internal int ym = 16000;
        internal int D = -1;
        internal string oh = "100MB";
        internal int yr = -1;
        internal String ot = "";
        internal String oG = "";
        internal String oE = "";
        internal String od = "";
        internal string oa = "WorkspaceLevel";
        internal string oU = "";
        internal string oy = "registry://%DSN%";
        internal String ow = "";
        internal String oi = "";
        internal bool b = false;
        internal string oQ = "";
        internal string oF = "";
        internal string ox = "8";
        internal string oj = "BASIC";
        internal bool N = true;
        internal string oZ = "";
        internal string rM = "";
        internal int ze = 80;
        internal string ro = "";
        internal string rr = "AUTO";
        internal string rP = "";
        internal string rL = "";
        internal bool zl = true;
        internal bool e = false;
        internal bool H = false;
        internal bool zr = false;
        internal string rv = "";
        internal String rB = "";
        internal string rn = "";
        internal string rC = "UTC";
        internal string rk = "";
        internal string rS = "";
        internal string rh = "*";
        internal string rt = "USER";
        internal string rG = "";
        internal bool zs = false;
        internal string rE = "";
        internal int zv = 60;
        internal string rd = "";
        internal bool aaa = false;
        internal bool aab = false;
        internal bool aac = true;
        internal bool p = false;
        internal bool aad = true;
        internal String ra = "";
        internal string rU = "";
        internal bool aae = false;
        internal string ry = "1";
        internal string rw = "";

        /// <summary>
        /// Each setting's name, as the builder keeps it, and the field that holds it, in the order
        /// the builder lists its keywords.
        /// </summary>
        private static readonly string[,] Settings = {
            { "Allow Prepared Statement", "a" }, { "Application Name", "sf" },
            { "Async Query Timeout", "x" }, { "Auth Scheme", "sm" }, { "Auto Cache", "Y" },
            { "AWS Access Key", "r" }, { "AWS Region", "P" }, { "AWSS3 Bucket", "sn" },
            { "AWS Secret Key", "v" }, { "Azure Access Key", "B" },
            { "Azure Blob Container", "sr" }, { "Azure Client Id", "C" },
            { "Azure Client Secret", "k" }, { "Azure Storage Account", "S" },
            { "Azure Tenant", "h" }, { "Azure Tenant Id", "t" }, { "Batch Size", "sy" },
            { "Browsable Schemas", "G" }, { "Cache Connection", "E" },
            { "Cache Driver", "sz" }, { "Cache Location", "tl" }, { "Cache Metadata", "g" },
            { "Cache Provider", "U" }, { "Cache Tolerance", "c" }, { "Callback URL", "tm" },
            { "Catalog", "w" }, { "Check SQL Warehouse Availability", "K" },
            { "Cloud Storage Type", "tr" }, { "Connect Retry Wait Time", "Q" },
            { "Database", "F" }, { "Databricks Account Id", "vj" },
            { "Default Column Size", "j" }, { "Default Domain", "Z" },
            { "Describe Command", "oM" }, { "Detect View", "O" },
            { "Enable Foreign Key Detection", "X" }, { "Firewall Password", "oo" },
            { "Firewall Port", "s" }, { "Firewall Server", "or" }, { "Firewall Type", "oP" },
            { "Firewall User", "oL" }, { "HTTP Path", "ov" }, { "Include Dual Table", "vk" },
            { "Initiate OAuth", "oB" }, { "Limit Key Size", "wv" }, { "Location", "on" },
            { "Logfile", "oC" }, { "Log Modules", "ok" }, { "Map Bigint To Varchar", "xm" },
            { "Map To Int", "xv" }, { "Map To Long Varchar", "oS" },
            { "Map To WVarchar", "yh" }, { "Maximum Column Size", "ym" },
            { "Max Log File Count", "D" }, { "Max Log File Size", "oh" }, { "Max Rows", "yr" },
            { "OAuth Access Token", "ot" }, { "OAuth Client Id", "oG" },
            { "OAuth Client Secret", "oE" }, { "OAuth Expires In", "od" },
            { "OAuth Level", "oa" }, { "OAuth Refresh Token", "oU" },
            { "OAuth Settings Location", "oy" }, { "OAuth Token Timestamp", "ow" },
            { "OAuth Verifier", "oi" }, { "Offline", "b" }, { "Other", "oQ" },
            { "Primary Key Identifiers", "oF" }, { "Protocol Version", "ox" },
            { "Proxy Auth Scheme", "oj" }, { "Proxy Auto Detect", "N" },
            { "Proxy Exceptions", "oZ" }, { "Proxy Password", "rM" }, { "Proxy Port", "ze" },
            { "Proxy Server", "ro" }, { "Proxy SSL Type", "rr" }, { "Proxy User", "rP" },
            { "Pseudo Columns", "rL" }, { "Query All Metadata", "zl" },
            { "Query Passthrough", "e" }, { "Query Table Details", "H" }, { "Readonly", "zr" },
            { "RTK", "rv" }, { "Server", "rB" }, { "Server Configurations", "rn" },
            { "Server Time Zone", "rC" }, { "SSL Client Cert", "rk" },
            { "SSL Client Cert Password", "rS" }, { "SSL Client Cert Subject", "rh" },
            { "SSL Client Cert Type", "rt" }, { "SSL Server Cert", "rG" },
            { "Store Table In Cloud", "zs" }, { "Tables", "rE" }, { "Timeout", "zv" },
            { "Token", "rd" }, { "Upper Case Identifiers", "aaa" },
            { "Use Cloud Fetch", "aab" }, { "Use Desc Table Query", "aac" },
            { "Use Insert Select Syntax", "p" }, { "Use Legacy Data Model", "aad" },
            { "User", "ra" }, { "User Defined Views", "rU" }, { "Use Upload Api", "aae" },
            { "Verbosity", "ry" }, { "Views", "rw" }
        };

        private static readonly ConnectionPropertiesBase Defaults = new ConnectionPropertiesBase();
        private static readonly Regex Spaces = new Regex(@"\s+");

        /// <summary>
        /// The platform names the set of settings; this provider has one set, so every platform
        /// gets it.
        /// </summary>
        public static ConnectionPropertiesBase i(string platform) {
            return new ConnectionPropertiesBase();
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
            return typeof(ConnectionPropertiesBase).GetField(Settings[i, 1], BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
        }

        /// <summary>
        /// Puts every setting back to its default.
        /// </summary>
        public void M() {
            for (int i = 0; i < Settings.GetLength(0); i++) {
                Field(i).SetValue(this, Field(i).GetValue(Defaults));
            }
        }

        /// <summary>
        /// The names of all settings, in the builder's order.
        /// </summary>
        public List<string> V() {
            List<string> names = new List<string>();
            for (int i = 0; i < Settings.GetLength(0); i++) {
                names.Add(Settings[i, 0]);
            }
            return names;
        }

        /// <summary>
        /// Puts the setting back to its default; false when no setting has that name.
        /// </summary>
        public bool o(string key) {
            int i = Find(key);
            if (i < 0) return false;
            Field(i).SetValue(this, Field(i).GetValue(Defaults));
            return true;
        }

        public bool y(string key) {
            return Find(key) >= 0;
        }

        public bool n(string key, out object value) {
            int i = Find(key);
            value = i < 0 ? null : Field(i).GetValue(this);
            return i >= 0;
        }

        /// <summary>
        /// Stores the value in the setting's own type, read with the invariant culture: "True" or
        /// "false" for a flag, digits for a number. A null value gives "", false or 0. False when no
        /// setting has that name; a value that does not convert throws.
        /// </summary>
        public bool o(string key, object value) {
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
        public string L(string key) {
            int i = Find(key);
            return i < 0 ? null : Settings[i, 0];
        }
    }
}
