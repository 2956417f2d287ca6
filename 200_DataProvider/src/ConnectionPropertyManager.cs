using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text.RegularExpressions;

namespace DataProvider {
  /// <summary>
  /// Holds the typed settings of the AmazonS3 connection-string builder. Each entry of the table
  /// is a setting: its keyword (the spaced name the connection string and Keys use), the field
  /// that holds its value and its default, which is the builder's DefaultValue.
  /// </summary>
  internal class ConnectionPropertyManager {
    private static readonly object[][] settings = {
      new object[] { "Auth Scheme", "jo", "AwsRootKeys" },
      new object[] { "Auto Cache", "jr", false },
      new object[] { "AWS Access Key", "q", "" },
      new object[] { "AWS Cognito Region", "l", "NORTHERNVIRGINIA" },
      new object[] { "AWS External Id", "f", "" },
      new object[] { "AWS Identity Pool Id", "kd", "" },
      new object[] { "AWS Principal ARN", "kj", "" },
      new object[] { "AWS Region", "i", "NORTHERNVIRGINIA" },
      new object[] { "AWS Role ARN", "g", "" },
      new object[] { "AWS Secret Key", "j", "" },
      new object[] { "AWS Session Token", "n", "" },
      new object[] { "AWS User Pool Client App Id", "m", "" },
      new object[] { "AWS User Pool Client App Secret", "h", "" },
      new object[] { "AWS User Pool Id", "y", "" },
      new object[] { "AWS Web Identity Token", "a", "" },
      new object[] { "Batch Size", "E", 0 },
      new object[] { "Browsable Schemas", "s", "" },
      new object[] { "Buckets", "d", "" },
      new object[] { "Cache Connection", "p", "" },
      new object[] { "Cache Driver", "ks", "" },
      new object[] { "Cache Location", "K", "%APPDATA%\\EvdeFen\\AmazonS3 Data Provider" },
      new object[] { "Cache Metadata", "b", false },
      new object[] { "Cache Provider", "u", "" },
      new object[] { "Cache Tolerance", "ma", 600 },
      new object[] { "Create Folders On Download", "mu", false },
      new object[] { "Credentials Location", "B", "%APPDATA%\\EvdeFen\\AmazonS3 Data Provider\\CredentialsFile.txt" },
      new object[] { "Custom URL", "o", "" },
      new object[] { "Default Domain", "nd", "" },
      new object[] { "Enable Foreign Key Detection", "S", false },
      new object[] { "Encode Filename", "ng", true },
      new object[] { "Firewall Password", "v", "" },
      new object[] { "Firewall Port", "P", 0 },
      new object[] { "Firewall Server", "x", "" },
      new object[] { "Firewall Type", "Z", "NONE" },
      new object[] { "Firewall User", "qc", "" },
      new object[] { "Include Dual Table", "C", false },
      new object[] { "Limit Key Size", "ni", 255 },
      new object[] { "Location", "qq", "%APPDATA%\\EvdeFen\\AmazonS3 Data Provider\\Schema" },
      new object[] { "Logfile", "ql", "" },
      new object[] { "Log Modules", "qf", "" },
      new object[] { "Map Bigint To Varchar", "U", false },
      new object[] { "Map To Int", "W", false },
      new object[] { "Map To Long Varchar", "qt", "-1" },
      new object[] { "Map To WVarchar", "nj", true },
      new object[] { "Maximum Column Size", "nl", 16000 },
      new object[] { "Max Log File Count", "M", -1 },
      new object[] { "Max Log File Size", "qw", "100MB" },
      new object[] { "Max Rows", "Q", -1 },
      new object[] { "Max Threads", "qi", "5" },
      new object[] { "MFA Serial Number", "qg", "" },
      new object[] { "MFA Token", "qj", "" },
      new object[] { "Offline", "J", false },
      new object[] { "Other", "qn", "" },
      new object[] { "Password", "qm", "" },
      new object[] { "Proxy Auth Scheme", "qh", "BASIC" },
      new object[] { "Proxy Auto Detect", "ns", true },
      new object[] { "Proxy Exceptions", "qy", "" },
      new object[] { "Proxy Password", "qa", "" },
      new object[] { "Proxy Port", "nz", 80 },
      new object[] { "Proxy Server", "qs", "" },
      new object[] { "Proxy SSL Type", "qd", "AUTO" },
      new object[] { "Proxy User", "qp", "" },
      new object[] { "Pseudo Columns", "qR", "" },
      new object[] { "RTK", "qK", "" },
      new object[] { "Server Side Encryption", "qu", "OFF" },
      new object[] { "Simple Upload Limit", "qB", "" },
      new object[] { "SSE Context", "qo", "" },
      new object[] { "SSE Enable S3 Bucket Keys", "I", false },
      new object[] { "SSE Key", "qe", "" },
      new object[] { "SSL Server Cert", "qv", "" },
      new object[] { "SSO Exchange Url", "qx", "" },
      new object[] { "SSO Login URL", "qZ", "" },
      new object[] { "SSO Properties", "lc", "" },
      new object[] { "STS Endpoint Override", "lq", "" },
      new object[] { "Tables", "ll", "" },
      new object[] { "Temporary Token Duration", "lf", "3600" },
      new object[] { "Timeout", "oa", 60 },
      new object[] { "Upper Case Identifiers", "A", false },
      new object[] { "Use Lake Formation", "r", false },
      new object[] { "User", "lt", "" },
      new object[] { "User Defined Views", "lw", "" },
      new object[] { "Use Virtual Hosting", "oc", true },
      new object[] { "Verbosity", "li", "1" },
      new object[] { "Views", "lg", "" }
    };

    /// <summary>
    /// Keys are compared without their whitespace: "Auth Scheme" and "authscheme" name one setting.
    /// </summary>
    private static readonly Regex whitespace = new Regex(@"\s+");

    internal string jo;

    internal bool jr;

    internal string q;

    internal string l;

    internal string f;

    internal string kd;

    internal string kj;

    internal string i;

    internal string g;

    internal string j;

    internal string n;

    internal string m;

    internal string h;

    internal string y;

    internal string a;

    internal int E;

    internal string s;

    internal string d;

    internal string p;

    internal string ks;

    internal string K;

    internal bool b;

    internal string u;

    internal int ma;

    internal bool mu;

    internal string B;

    internal string o;

    internal string nd;

    internal bool S;

    internal bool ng;

    internal string v;

    internal int P;

    internal string x;

    internal string Z;

    internal string qc;

    internal bool C;

    internal int ni;

    internal string qq;

    internal string ql;

    internal string qf;

    internal bool U;

    internal bool W;

    internal string qt;

    internal bool nj;

    internal int nl;

    internal int M;

    internal string qw;

    internal int Q;

    internal string qi;

    internal string qg;

    internal string qj;

    internal bool J;

    internal string qn;

    internal string qm;

    internal string qh;

    internal bool ns;

    internal string qy;

    internal string qa;

    internal int nz;

    internal string qs;

    internal string qd;

    internal string qp;

    internal string qR;

    internal string qK;

    internal string qu;

    internal string qB;

    internal string qo;

    internal bool I;

    internal string qe;

    internal string qv;

    internal string qx;

    internal string qZ;

    internal string lc;

    internal string lq;

    internal string ll;

    internal string lf;

    internal int oa;

    internal bool A;

    internal bool r;

    internal string lt;

    internal string lw;

    internal bool oc;

    internal string li;

    internal string lg;

    /// <summary>
    /// A manager holding every setting at its default. The platform named in the connection string
    /// does not change the settings: every platform has the same ones.
    /// </summary>
    public static ConnectionPropertyManager c(string platform) {
      ConnectionPropertyManager manager = new ConnectionPropertyManager();
      manager.G();
      return manager;
    }

    /// <summary>
    /// Puts every setting back to its default.
    /// </summary>
    public void G() {
      foreach (object[] setting in settings) {
        Field(setting).SetValue(this, setting[2]);
      }
    }

    /// <summary>
    /// The keywords in the table's order, which is the order the connection string is written in.
    /// </summary>
    public List<string> t() {
      List<string> keywords = new List<string>();
      foreach (object[] setting in settings) {
        keywords.Add((string)setting[0]);
      }
      return keywords;
    }

    /// <summary>
    /// Puts one setting back to its default; false for a key that names no setting.
    /// </summary>
    public bool D(string key) {
      object[] setting = Find(key);
      if (setting == null) {
        return false;
      }
      Field(setting).SetValue(this, setting[2]);
      return true;
    }

    public bool R(string keyword) {
      return Find(keyword) != null;
    }

    public bool e(string key, out object value) {
      object[] setting = Find(key);
      value = setting == null ? null : Field(setting).GetValue(this);
      return setting != null;
    }

    /// <summary>
    /// Stores the value converted to the setting's type; a value that does not convert throws, as
    /// Convert does. False for a key that names no setting.
    /// </summary>
    public bool D(string key, object value) {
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
    public string V(string key) {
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
      return typeof(ConnectionPropertyManager).GetField((string)setting[1], BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
    }
  }
}
