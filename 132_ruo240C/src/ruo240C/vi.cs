using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text.RegularExpressions;

namespace ruo240C {
  /// <summary>
  /// Holds the typed settings of the SQL connection-string builder. Each entry of the table
  /// is a setting: its keyword (the spaced name the connection string and Keys use), the field
  /// that holds its value and its default, which is the builder's DefaultValue.
  /// </summary>
  internal class vi {
    private static readonly object[][] settings = {
      new object[] { "Application Intent", "zp", "ReadWrite" },
      new object[] { "Application Name", "v", "" },
      new object[] { "Auth Scheme", "G", "Password" },
      new object[] { "Auto Cache", "E", false },
      new object[] { "Azure Environment", "zr", "GLOBAL" },
      new object[] { "Azure Tenant", "R", "" },
      new object[] { "Batch Mode", "zu", "STANDARD" },
      new object[] { "Batch Size", "B", 0 },
      new object[] { "Browsable Schemas", "zw", "" },
      new object[] { "Cache Connection", "t", "" },
      new object[] { "Cache Driver", "O", "" },
      new object[] { "Cache Location", "a", "%APPDATA%\\EvdeFen\\SQL Data Provider" },
      new object[] { "Cache Metadata", "d", false },
      new object[] { "Cache Provider", "U", "" },
      new object[] { "Cache Tolerance", "zy", 600 },
      new object[] { "Callback URL", "m", "" },
      new object[] { "Database", "J", "" },
      new object[] { "Default Domain", "aaa", "" },
      new object[] { "Domain", "aab", "" },
      new object[] { "Enable Foreign Key Detection", "aac", false },
      new object[] { "Encrypt", "aad", "False" },
      new object[] { "Firewall Password", "i", "" },
      new object[] { "Firewall Port", "aae", 0 },
      new object[] { "Firewall Server", "Y", "" },
      new object[] { "Firewall Type", "W", "NONE" },
      new object[] { "Firewall User", "x", "" },
      new object[] { "Include Dual Table", "aaf", false },
      new object[] { "Include System Schemas", "aag", true },
      new object[] { "Include Table Types", "q", true },
      new object[] { "Initiate OAuth", "C", "GETANDREFRESH" },
      new object[] { "Integrated Security", "j", false },
      new object[] { "Kerberos KDC", "aah", "" },
      new object[] { "Kerberos Keytab File", "aai", "" },
      new object[] { "Kerberos Realm", "s", "" },
      new object[] { "Kerberos Service KDC", "aaj", "" },
      new object[] { "Kerberos Service Realm", "z", "" },
      new object[] { "Kerberos SPN", "vH", "" },
      new object[] { "Kerberos Ticket Cache", "vv", "" },
      new object[] { "Kerberos User", "vG", "" },
      new object[] { "Limit Key Size", "A", 255 },
      new object[] { "Location", "vK", "%APPDATA%\\EvdeFen\\SQL Data Provider\\Schema" },
      new object[] { "Logfile", "vR", "" },
      new object[] { "Log Modules", "vl", "" },
      new object[] { "Map Bigint To Varchar", "V", false },
      new object[] { "Map To Int", "T", false },
      new object[] { "Map To Long Varchar", "vN", "-1" },
      new object[] { "Map To WVarchar", "h", true },
      new object[] { "Maximum Column Size", "aak", 16000 },
      new object[] { "Max Log File Count", "aal", -1 },
      new object[] { "Max Log File Size", "vt", "100MB" },
      new object[] { "Max Rows", "aam", -1 },
      new object[] { "NTLM Version", "vO", "1" },
      new object[] { "OAuth Access Token", "va", "" },
      new object[] { "OAuth Client Id", "vU", "" },
      new object[] { "OAuth Client Secret", "vm", "" },
      new object[] { "OAuth Expires In", "vJ", "" },
      new object[] { "OAuth Grant Type", "vF", "CODE" },
      new object[] { "OAuth JWT Cert", "vE", "" },
      new object[] { "OAuth JWT Cert Password", "vP", "" },
      new object[] { "OAuth JWT Cert Subject", "aan", "*" },
      new object[] { "OAuth JWT Cert Type", "vY", "USER" },
      new object[] { "OAuth Refresh Token", "vW", "" },
      new object[] { "OAuth Settings Location", "vx", "registry://%DSN%" },
      new object[] { "OAuth Token Timestamp", "vC", "" },
      new object[] { "OAuth Verifier", "vB", "" },
      new object[] { "Offline", "aao", false },
      new object[] { "Other", "vd", "" },
      new object[] { "Password", "vs", "" },
      new object[] { "Port", "vq", "1433" },
      new object[] { "Proxy Auth Scheme", "vz", "BASIC" },
      new object[] { "Proxy Auto Detect", "aap", true },
      new object[] { "Proxy Exceptions", "GH", "" },
      new object[] { "Proxy Password", "Gv", "" },
      new object[] { "Proxy Port", "o", 80 },
      new object[] { "Proxy Server", "GG", "" },
      new object[] { "Proxy SSL Type", "GK", "AUTO" },
      new object[] { "Proxy User", "GR", "" },
      new object[] { "Query Passthrough", "u", true },
      new object[] { "Readonly", "aaq", false },
      new object[] { "RTK", "Gl", "" },
      new object[] { "Server", "GN", "" },
      new object[] { "SSH Auth Mode", "Gt", "Password" },
      new object[] { "SSH Client Cert", "GO", "" },
      new object[] { "SSH Client Cert Password", "Ga", "" },
      new object[] { "SSH Client Cert Subject", "GU", "*" },
      new object[] { "SSH Client Cert Type", "Gm", "PEMKEY_FILE" },
      new object[] { "SSH Password", "GJ", "" },
      new object[] { "SSH Port", "GF", "22" },
      new object[] { "SSH Server", "GE", "" },
      new object[] { "SSH Server Fingerprint", "GP", "" },
      new object[] { "SSH User", "Gi", "" },
      new object[] { "SSL Client Cert", "GY", "" },
      new object[] { "SSL Client Cert Password", "GW", "" },
      new object[] { "SSL Client Cert Subject", "Gx", "*" },
      new object[] { "SSL Client Cert Type", "GC", "USER" },
      new object[] { "SSL Server Cert", "GB", "" },
      new object[] { "Tables", "Gd", "" },
      new object[] { "Timeout", "S", 30 },
      new object[] { "Upper Case Identifiers", "L", false },
      new object[] { "User", "Gs", "" },
      new object[] { "Use SSH", "I", false },
      new object[] { "Verbosity", "Gq", "1" },
      new object[] { "Views", "Gz", "" }
    };

    /// <summary>
    /// Keys are compared without their whitespace: "Auth Scheme" and "authscheme" name one setting.
    /// </summary>
    private static readonly Regex whitespace = new Regex(@"\s+");

    internal string zp;

    internal string v;

    internal string G;

    internal bool E;

    internal string zr;

    internal string R;

    internal string zu;

    internal int B;

    internal string zw;

    internal string t;

    internal string O;

    internal string a;

    internal bool d;

    internal string U;

    internal int zy;

    internal string m;

    internal string J;

    internal string aaa;

    internal string aab;

    internal bool aac;

    internal string aad;

    internal string i;

    internal int aae;

    internal string Y;

    internal string W;

    internal string x;

    internal bool aaf;

    internal bool aag;

    internal bool q;

    internal string C;

    internal bool j;

    internal string aah;

    internal string aai;

    internal string s;

    internal string aaj;

    internal string z;

    internal string vH;

    internal string vv;

    internal string vG;

    internal int A;

    internal string vK;

    internal string vR;

    internal string vl;

    internal bool V;

    internal bool T;

    internal string vN;

    internal bool h;

    internal int aak;

    internal int aal;

    internal string vt;

    internal int aam;

    internal string vO;

    internal string va;

    internal string vU;

    internal string vm;

    internal string vJ;

    internal string vF;

    internal string vE;

    internal string vP;

    internal string aan;

    internal string vY;

    internal string vW;

    internal string vx;

    internal string vC;

    internal string vB;

    internal bool aao;

    internal string vd;

    internal string vs;

    internal string vq;

    internal string vz;

    internal bool aap;

    internal string GH;

    internal string Gv;

    internal int o;

    internal string GG;

    internal string GK;

    internal string GR;

    internal bool u;

    internal bool aaq;

    internal string Gl;

    internal string GN;

    internal string Gt;

    internal string GO;

    internal string Ga;

    internal string GU;

    internal string Gm;

    internal string GJ;

    internal string GF;

    internal string GE;

    internal string GP;

    internal string Gi;

    internal string GY;

    internal string GW;

    internal string Gx;

    internal string GC;

    internal string GB;

    internal string Gd;

    internal int S;

    internal bool L;

    internal string Gs;

    internal bool I;

    internal string Gq;

    internal string Gz;

    /// <summary>
    /// A manager holding every setting at its default. The platform named in the connection string
    /// does not change the settings: every platform has the same ones.
    /// </summary>
    public static vi H(string platform) {
      vi manager = new vi();
      manager.N();
      return manager;
    }

    /// <summary>
    /// Puts every setting back to its default.
    /// </summary>
    public void N() {
      foreach (object[] setting in settings) {
        Field(setting).SetValue(this, setting[2]);
      }
    }

    /// <summary>
    /// The keywords in the table's order, which is the order the connection string is written in.
    /// </summary>
    public List<string> F() {
      List<string> keywords = new List<string>();
      foreach (object[] setting in settings) {
        keywords.Add((string)setting[0]);
      }
      return keywords;
    }

    /// <summary>
    /// Puts one setting back to its default; false for a key that names no setting.
    /// </summary>
    public bool X(string key) {
      object[] setting = Find(key);
      if (setting == null) {
        return false;
      }
      Field(setting).SetValue(this, setting[2]);
      return true;
    }

    public bool K(string keyword) {
      return Find(keyword) != null;
    }

    public bool P(string key, out object value) {
      object[] setting = Find(key);
      value = setting == null ? null : Field(setting).GetValue(this);
      return setting != null;
    }

    /// <summary>
    /// Stores the value converted to the setting's type; a value that does not convert throws, as
    /// Convert does. False for a key that names no setting.
    /// </summary>
    public bool X(string key, object value) {
      object[] setting = Find(key);
      if (setting == null) {
        return false;
      }
      FieldInfo field = Field(setting);
      if (field.FieldType == typeof(int)) {
        field.SetValue(this, Convert.ToInt32(value));
      } else if (field.FieldType == typeof(bool)) {
        field.SetValue(this, Convert.ToBoolean(value));
      } else {
        field.SetValue(this, Convert.ToString(value));
      }
      return true;
    }

    /// <summary>
    /// The keyword of the setting that the key names, or null.
    /// </summary>
    public string w(string key) {
      object[] setting = Find(key);
      return setting == null ? null : (string)setting[0];
    }

    private object[] Find(string key) {
      string wanted = whitespace.Replace(key, string.Empty);
      foreach (object[] setting in settings) {
        if (StringComparer.OrdinalIgnoreCase.Equals(whitespace.Replace((string)setting[0], string.Empty), wanted)) {
          return setting;
        }
      }
      return null;
    }

    private static FieldInfo Field(object[] setting) {
      return typeof(vi).GetField((string)setting[1], BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
    }
  }
}
