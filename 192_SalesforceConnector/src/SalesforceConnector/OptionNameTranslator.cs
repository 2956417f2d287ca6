using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text.RegularExpressions;

namespace SalesforceConnector {
  /// <summary>
  /// Holds the typed settings of the Salesforce connection-string builder. Each entry of the table
  /// is a setting: its keyword (the spaced name the connection string and Keys use), the field
  /// that holds its value and its default, which is the builder's DefaultValue.
  /// </summary>
  internal class OptionNameTranslator {
    private static readonly object[][] settings = {
      new object[] { "All Or None", "F", false },
      new object[] { "API Version", "S", @"62.0" },
      new object[] { "Archive Mode", "G", false },
      new object[] { "Auth Scheme", "X", @"OAuth" },
      new object[] { "Auto Cache", "U", false },
      new object[] { "Browsable Schemas", "Y", @"" },
      new object[] { "Bulk API Concurrency Mode", "ns", @"Serial" },
      new object[] { "Bulk API Version", "L", @"v1" },
      new object[] { "Bulk Polling Interval", "H", @"500" },
      new object[] { "Bulk Query Timeout", "I", @"25" },
      new object[] { "Bulk Upload Limit", "nu", 100 },
      new object[] { "Cache Connection", "A", @"" },
      new object[] { "Cache Driver", "c", @"" },
      new object[] { "Cache Location", "nv", @"%APPDATA%\CData\Salesforce Data Provider" },
      new object[] { "Cache Metadata", "nx", false },
      new object[] { "Cache Provider", "t", @"" },
      new object[] { "Cache Tolerance", "p", 600 },
      new object[] { "Callback URL", "ny", @"http://localhost:33333" },
      new object[] { "Continue On Alter Exception", "nz", false },
      new object[] { "Credentials Location", "oe", @"%APPDATA%\CData\Salesforce Data Provider\CredentialsFile.txt" },
      new object[] { "Default Domain", "v", @"" },
      new object[] { "Enable Foreign Key Detection", "e", false },
      new object[] { "Expose Conceptual Entities", "of", false },
      new object[] { "Filter Scope", "r", @"None" },
      new object[] { "Firewall Password", "d", @"" },
      new object[] { "Firewall Port", "oi", 0 },
      new object[] { "Firewall Server", "J", @"" },
      new object[] { "Firewall Type", "u", @"NONE" },
      new object[] { "Firewall User", "ok", @"" },
      new object[] { "Include Dual Table", "b", false },
      new object[] { "Include Metadata Description", "Q", @"NONE" },
      new object[] { "Include Reports", "os", false },
      new object[] { "Initiate OAuth", "pe", @"GETANDREFRESH" },
      new object[] { "Limit Key Size", "pi", 255 },
      new object[] { "Location", "pj", @"%APPDATA%\CData\Salesforce Data Provider\Schema" },
      new object[] { "Logfile", "B", @"" },
      new object[] { "Login URL", "o", @"" },
      new object[] { "Log Modules", "N", @"" },
      new object[] { "Map Bigint To Varchar", "pl", false },
      new object[] { "Map To Int", "pn", false },
      new object[] { "Map To Long Varchar", "z", @"-1" },
      new object[] { "Map To WVarchar", "m", true },
      new object[] { "Maximum Column Size", "pq", 16000 },
      new object[] { "Max Log File Count", "W", -1 },
      new object[] { "Max Log File Size", "XS", @"100MB" },
      new object[] { "Max Rows", "O", -1 },
      new object[] { "OAuth Access Token", "XX", @"" },
      new object[] { "OAuth Access Token URL", "XY", @"" },
      new object[] { "OAuth Authorization URL", "XF", @"" },
      new object[] { "OAuth Client Id", "XL", @"" },
      new object[] { "OAuth Client Secret", "XH", @"" },
      new object[] { "OAuth Expires In", "XI", @"" },
      new object[] { "OAuth Grant Type", "XA", @"CODE" },
      new object[] { "OAuth JWT Cert", "Xc", @"" },
      new object[] { "OAuth JWT Cert Password", "Xw", @"" },
      new object[] { "OAuth JWT Cert Subject", "Xt", @"*" },
      new object[] { "OAuth JWT Cert Type", "XK", @"PFXFILE" },
      new object[] { "OAuth JWT Issuer", "XM", @"" },
      new object[] { "OAuth JWT Subject", "Xv", @"" },
      new object[] { "OAuth Refresh Token", "Xr", @"" },
      new object[] { "OAuth Server URL", "Xd", @"" },
      new object[] { "OAuth Settings Location", "XJ", @"registry://%DSN%" },
      new object[] { "OAuth Token Timestamp", "Xu", @"" },
      new object[] { "OAuth Verifier", "XP", @"" },
      new object[] { "Offline", "ps", false },
      new object[] { "Other", "XQ", @"" },
      new object[] { "Password", "XE", @"" },
      new object[] { "PKCE Verifier", "XG", @"" },
      new object[] { "Proxy Auth Scheme", "XB", @"BASIC" },
      new object[] { "Proxy Auto Detect", "px", true },
      new object[] { "Proxy Exceptions", "Xo", @"" },
      new object[] { "Proxy Password", "XN", @"" },
      new object[] { "Proxy Port", "V", 80 },
      new object[] { "Proxy Server", "Xz", @"" },
      new object[] { "Proxy SSL Type", "YS", @"AUTO" },
      new object[] { "Proxy User", "YX", @"" },
      new object[] { "Pseudo Columns", "YY", @"" },
      new object[] { "Query Passthrough", "T", false },
      new object[] { "Readonly", "py", false },
      new object[] { "Remove BOM Character", "R", false },
      new object[] { "Remove Private Char", "y", false },
      new object[] { "Replace Invalid UTF8 Chars", "pz", false },
      new object[] { "Report Exact Picklist Length", "qb", false },
      new object[] { "RTK", "YF", @"" },
      new object[] { "Security Token", "YL", @"" },
      new object[] { "Server Side Aggregation", "qg", true },
      new object[] { "Session Timeout", "YH", @"10" },
      new object[] { "Skip Formula Fields", "qh", false },
      new object[] { "Skip Pick List Translation", "YI", @"" },
      new object[] { "Sort Columns", "n", false },
      new object[] { "SSL Server Cert", "YA", @"" },
      new object[] { "SSO Exchange Url", "Yc", @"" },
      new object[] { "SSO Login URL", "Yw", @"" },
      new object[] { "SSO Properties", "Yt", @"" },
      new object[] { "Tables", "YK", @"" },
      new object[] { "Timeout", "f", 60 },
      new object[] { "Translate Pick List Fields", "qo", false },
      new object[] { "Upper Case Identifiers", "qz", false },
      new object[] { "Use Bulk API", "ra", false },
      new object[] { "Use Display Names", "GF", false },
      new object[] { "User", "YM", @"" },
      new object[] { "User Defined Views", "Yv", @"" },
      new object[] { "Use Sandbox", "GG", false },
      new object[] { "Use Tooling API", "GU", false },
      new object[] { "Verbosity", "Yr", @"1" },
      new object[] { "Views", "Yd", @"" },
      new object[] { "Wait For Bulk Results", "GX", false }
    };

    /// <summary>
    /// Keys are compared without their whitespace: "Auth Scheme" and "authscheme" name one setting.
    /// </summary>
    private static readonly Regex whitespace = new Regex(@"\s+");

    internal bool F;

    internal string S;

    internal bool G;

    internal string X;

    internal bool U;

    internal string Y;

    internal string ns;

    internal string L;

    internal string H;

    internal string I;

    internal int nu;

    internal string A;

    internal string c;

    internal string nv;

    internal bool nx;

    internal string t;

    internal int p;

    internal string ny;

    internal bool nz;

    internal string oe;

    internal string v;

    internal bool e;

    internal bool of;

    internal string r;

    internal string d;

    internal int oi;

    internal string J;

    internal string u;

    internal string ok;

    internal bool b;

    internal string Q;

    internal bool os;

    internal string pe;

    internal int pi;

    internal string pj;

    internal string B;

    internal string o;

    internal string N;

    internal bool pl;

    internal bool pn;

    internal string z;

    internal bool m;

    internal int pq;

    internal int W;

    internal string XS;

    internal int O;

    internal string XX;

    internal string XY;

    internal string XF;

    internal string XL;

    internal string XH;

    internal string XI;

    internal string XA;

    internal string Xc;

    internal string Xw;

    internal string Xt;

    internal string XK;

    internal string XM;

    internal string Xv;

    internal string Xr;

    internal string Xd;

    internal string XJ;

    internal string Xu;

    internal string XP;

    internal bool ps;

    internal string XQ;

    internal string XE;

    internal string XG;

    internal string XB;

    internal bool px;

    internal string Xo;

    internal string XN;

    internal int V;

    internal string Xz;

    internal string YS;

    internal string YX;

    internal string YY;

    internal bool T;

    internal bool py;

    internal bool R;

    internal bool y;

    internal bool pz;

    internal bool qb;

    internal string YF;

    internal string YL;

    internal bool qg;

    internal string YH;

    internal bool qh;

    internal string YI;

    internal bool n;

    internal string YA;

    internal string Yc;

    internal string Yw;

    internal string Yt;

    internal string YK;

    internal int f;

    internal bool qo;

    internal bool qz;

    internal bool ra;

    internal bool GF;

    internal string YM;

    internal string Yv;

    internal bool GG;

    internal bool GU;

    internal string Yr;

    internal string Yd;

    internal bool GX;

    /// <summary>
    /// A manager holding every setting at its default. The platform named in the connection string
    /// does not change the settings: every platform has the same ones.
    /// </summary>
    public static OptionNameTranslator a(string platform) {
      OptionNameTranslator manager = new OptionNameTranslator();
      manager.h();
      return manager;
    }

    /// <summary>
    /// Puts every setting back to its default.
    /// </summary>
    public void h() {
      foreach (object[] setting in settings) {
        Field(setting).SetValue(this, setting[2]);
      }
    }

    /// <summary>
    /// The keywords in the table's order, which is the order the connection string is written in.
    /// </summary>
    public List<string> M() {
      List<string> keywords = new List<string>();
      foreach (object[] setting in settings) {
        keywords.Add((string)setting[0]);
      }
      return keywords;
    }

    /// <summary>
    /// Puts one setting back to its default; false for a key that names no setting.
    /// </summary>
    public bool E(string key) {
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

    public bool j(string key, out object value) {
      object[] setting = Find(key);
      value = setting == null ? null : Field(setting).GetValue(this);
      return setting != null;
    }

    /// <summary>
    /// Stores the value converted to the setting's type; a value that does not convert throws, as
    /// Convert does. False for a key that names no setting.
    /// </summary>
    public bool E(string key, object value) {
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
      return typeof(OptionNameTranslator).GetField((string)setting[1], BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
    }
  }
}
