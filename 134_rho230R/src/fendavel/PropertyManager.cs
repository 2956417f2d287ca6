using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text.RegularExpressions;

namespace fendavel {
    /// <summary>
    /// The settings behind ZenraRa.ApacheHBaseConnectionStringBuilder: one field a setting, holding the
    /// default the builder declares until it is set. A setting is found by its name with or
    /// without spaces, in any case ("Auth Scheme", "authscheme"); the builder's typed properties
    /// read and write the fields themselves.
    /// </summary>
    internal sealed class PropertyManager {
        internal string B = "None";
        internal bool zm = false;
        internal int t = 0;
        internal string zn = "";
        internal string S = "";
        internal string G = "";
        internal string q = "%APPDATA%\\EvdeFen\\ApacheHBase Data Provider";
        internal bool E = false;
        internal string W = "";
        internal int J = 600;
        internal string d = "None";
        internal string n = "yyyy-MM-dd'T'HH:mm:ss.fffzzz";
        internal string k = "";
        internal bool O = false;
        internal bool T = false;
        internal string V = "";
        internal int zp = 0;
        internal string e = "";
        internal string U = "NONE";
        internal string c = "";
        internal bool zs = false;
        internal bool zu = false;
        internal string p = "";
        internal string F = "";
        internal string zy = "";
        internal string R = "";
        internal string aaa = "";
        internal string aab = "";
        internal string I = "";
        internal string aac = "";
        internal int w = 255;
        internal string h = "%APPDATA%\\EvdeFen\\ApacheHBase Data Provider\\Schema";
        internal string L = "";
        internal string a = "";
        internal bool l = false;
        internal bool aad = false;
        internal string x = "-1";
        internal bool aae = true;
        internal int aaf = 16000;
        internal int aag = -1;
        internal string Z = "100MB";
        internal int C = -1;
        internal bool aah = false;
        internal string MB = "";
        internal int aai = 10000;
        internal string MM = "";
        internal string MS = "8080";
        internal string MG = "BASIC";
        internal bool aaj = true;
        internal string Mq = "";
        internal string MW = "";
        internal int aak = 80;
        internal string Md = "";
        internal string Mn = "AUTO";
        internal string Mk = "";
        internal string MV = "";
        internal bool i = false;
        internal bool aal = false;
        internal bool u = false;
        internal int m = 100;
        internal string Me = "";
        internal string MU = "0";
        internal string Mc = "";
        internal string Mp = "";
        internal string MF = "";
        internal string My = "*";
        internal string MR = "USER";
        internal string MJ = "";
        internal string MO = "";
        internal int K = 60;
        internal string MI = "RowScan";
        internal bool b = false;
        internal string MT = "";
        internal string Mh = "";
        internal bool aam = false;
        internal string ML = "1";
        internal string Ma = "";

        /// <summary>
        /// Each setting's name, as the builder keeps it, and the field that holds it, in the order
        /// the builder lists its keywords.
        /// </summary>
        private static readonly string[,] Settings = {
            { "Auth Scheme", "B" }, { "Auto Cache", "zm" }, { "Batch Size", "t" },
            { "Browsable Schemas", "zn" }, { "Cache Connection", "S" },
            { "Cache Driver", "G" }, { "Cache Location", "q" }, { "Cache Metadata", "E" },
            { "Cache Provider", "W" }, { "Cache Tolerance", "J" }, { "Column Encoding", "d" },
            { "Datetime Format", "n" }, { "Default Domain", "k" },
            { "Enable Foreign Key Detection", "O" }, { "Expose Column Timestamp", "T" },
            { "Firewall Password", "V" }, { "Firewall Port", "zp" },
            { "Firewall Server", "e" }, { "Firewall Type", "U" }, { "Firewall User", "c" },
            { "Include Disabled Tables", "zs" }, { "Include Dual Table", "zu" },
            { "Kerberos KDC", "p" }, { "Kerberos Keytab File", "F" },
            { "Kerberos Realm", "zy" }, { "Kerberos Service KDC", "R" },
            { "Kerberos Service Realm", "aaa" }, { "Kerberos SPN", "aab" },
            { "Kerberos Ticket Cache", "I" }, { "Kerberos User", "aac" },
            { "Limit Key Size", "w" }, { "Location", "h" }, { "Logfile", "L" },
            { "Log Modules", "a" }, { "Map Bigint To Varchar", "l" }, { "Map To Int", "aad" },
            { "Map To Long Varchar", "x" }, { "Map To WVarchar", "aae" },
            { "Maximum Column Size", "aaf" }, { "Max Log File Count", "aag" },
            { "Max Log File Size", "Z" }, { "Max Rows", "C" }, { "Offline", "aah" },
            { "Other", "MB" }, { "Pagesize", "aai" }, { "Password", "MM" }, { "Port", "MS" },
            { "Proxy Auth Scheme", "MG" }, { "Proxy Auto Detect", "aaj" },
            { "Proxy Exceptions", "Mq" }, { "Proxy Password", "MW" }, { "Proxy Port", "aak" },
            { "Proxy Server", "Md" }, { "Proxy SSL Type", "Mn" }, { "Proxy User", "Mk" },
            { "Pseudo Columns", "MV" }, { "Readonly", "i" },
            { "Reset Table Metadata On Delete", "aal" },
            { "Retrieve Selected Columns Only", "u" }, { "Row Scan Depth", "m" },
            { "RTK", "Me" }, { "Scanner Caching", "MU" }, { "Server", "Mc" },
            { "SSL Client Cert", "Mp" }, { "SSL Client Cert Password", "MF" },
            { "SSL Client Cert Subject", "My" }, { "SSL Client Cert Type", "MR" },
            { "SSL Server Cert", "MJ" }, { "Tables", "MO" }, { "Timeout", "K" },
            { "Type Detection Scheme", "MI" }, { "Upper Case Identifiers", "b" },
            { "User", "MT" }, { "User Defined Views", "Mh" }, { "Use SQL Filtering", "aam" },
            { "Verbosity", "ML" }, { "Views", "Ma" }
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
