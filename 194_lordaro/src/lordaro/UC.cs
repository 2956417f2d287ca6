using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text.RegularExpressions;

namespace lordaro {
  /// <summary>
  /// Holds the typed settings of the ExcelOnline connection-string builder. Each entry of the table
  /// is a setting: its keyword (the spaced name the connection string and Keys use), the field
  /// that holds its value and its default, which is the builder's DefaultValue.
  /// </summary>
  internal class UC : UK {
    private static readonly object[][] settings = {
      new object[] { "Allow Formula", "A", true },
      new object[] { "Auth Scheme", "yt", "AzureAD" },
      new object[] { "Auto Cache", "g", false },
      new object[] { "Azure Environment", "W", "GLOBAL" },
      new object[] { "Azure Tenant", "G", "" },
      new object[] { "Batch Size", "M", 0 },
      new object[] { "Browsable Schemas", "yv", "" },
      new object[] { "Cache Connection", "r", "" },
      new object[] { "Cache Driver", "f", "" },
      new object[] { "Cache Location", "x", "%APPDATA%\\EvdeFen\\ExcelOnline Data Provider" },
      new object[] { "Cache Metadata", "J", false },
      new object[] { "Cache Provider", "L", "" },
      new object[] { "Cache Tolerance", "yx", 600 },
      new object[] { "Callback URL", "V", "" },
      new object[] { "Default Domain", "p", "" },
      new object[] { "Define Tables", "c", "" },
      new object[] { "Drive", "j", "" },
      new object[] { "Enable Foreign Key Detection", "yz", false },
      new object[] { "Firewall Password", "b", "" },
      new object[] { "Firewall Port", "l", 0 },
      new object[] { "Firewall Server", "a", "" },
      new object[] { "Firewall Type", "H", "NONE" },
      new object[] { "Firewall User", "T", "" },
      new object[] { "Header", "h", true },
      new object[] { "Include Dual Table", "q", false },
      new object[] { "Include Share Point Sites", "s", false },
      new object[] { "Initiate OAuth", "za", "GETANDREFRESH" },
      new object[] { "Limit Key Size", "zb", 255 },
      new object[] { "Location", "o", "%APPDATA%\\EvdeFen\\ExcelOnline Data Provider\\Schema" },
      new object[] { "Logfile", "i", "" },
      new object[] { "Log Modules", "u", "" },
      new object[] { "Map Bigint To Varchar", "Y", false },
      new object[] { "Map To Int", "N", false },
      new object[] { "Map To Long Varchar", "zc", "-1" },
      new object[] { "Map To WVarchar", "zh", true },
      new object[] { "Maximum Column Size", "e", 16000 },
      new object[] { "Max Log File Count", "k", -1 },
      new object[] { "Max Log File Size", "d", "100MB" },
      new object[] { "Max Rows", "F", -1 },
      new object[] { "OAuth Access Token", "zi", "" },
      new object[] { "OAuth Client Id", "Q", "" },
      new object[] { "OAuth Client Secret", "zj", "" },
      new object[] { "OAuth Expires In", "z", "" },
      new object[] { "OAuth Grant Type", "Wy", "CODE" },
      new object[] { "OAuth JWT Cert", "WW", "" },
      new object[] { "OAuth JWT Cert Password", "WG", "" },
      new object[] { "OAuth JWT Cert Subject", "WE", "*" },
      new object[] { "OAuth JWT Cert Type", "Wr", "USER" },
      new object[] { "OAuth JWT Issuer", "Wf", "" },
      new object[] { "OAuth JWT Subject", "Wx", "" },
      new object[] { "OAuth Refresh Token", "WL", "" },
      new object[] { "OAuth Settings Location", "WV", @"registry://%DSN%" },
      new object[] { "OAuth Token Timestamp", "Wp", "" },
      new object[] { "OAuth Verifier", "Wc", "" },
      new object[] { "Offline", "zk", false },
      new object[] { "Other", "Wj", "" },
      new object[] { "Pagesize", "zn", -1 },
      new object[] { "Proxy Auth Scheme", "Wb", "BASIC" },
      new object[] { "Proxy Auto Detect", "zo", true },
      new object[] { "Proxy Exceptions", "Wa", "" },
      new object[] { "Proxy Password", "WH", "" },
      new object[] { "Proxy Port", "v", 80 },
      new object[] { "Proxy Server", "WT", "" },
      new object[] { "Proxy SSL Type", "Wm", "AUTO" },
      new object[] { "Proxy User", "Wo", "" },
      new object[] { "Pseudo Columns", "Wi", "" },
      new object[] { "Readonly", "zq", false },
      new object[] { "Row Scan Depth", "zr", 50 },
      new object[] { "RTK", "Wu", "" },
      new object[] { "Sharepoint URL", "Wn", "" },
      new object[] { "Show Shared Documents", "zs", false },
      new object[] { "SSL Server Cert", "Wd", "" },
      new object[] { "State", "WS", "" },
      new object[] { "Tables", "WQ", "" },
      new object[] { "Timeout", "zt", 60 },
      new object[] { "Type Detection Scheme", "Wk", "RowScan" },
      new object[] { "Upper Case Identifiers", "zu", false },
      new object[] { "Use Pagination", "zv", false },
      new object[] { "User Defined Views", "Wz", "" },
      new object[] { "Use Sandbox", "w", false },
      new object[] { "Use Search API", "zw", true },
      new object[] { "Use Simple Names", "zx", false },
      new object[] { "Value Input Option", "Gy", "UserEntered" },
      new object[] { "Value Render Option", "GW", "FormattedValue" },
      new object[] { "Verbosity", "GG", "1" },
      new object[] { "Views", "GE", "" },
      new object[] { "Workbook", "Gr", "" }
    };

    /// <summary>
    /// Keys are compared without their whitespace: "Auth Scheme" and "authscheme" name one setting.
    /// </summary>
    private static readonly Regex whitespace = new Regex(@"\s+");

    /// <summary>
    /// The record of what the user typed in, handed over by X.
    /// </summary>
    private VgJ userInput;

    public override void X(VgJ p0) {
      userInput = p0;
    }


    /// <summary>
    /// Puts every setting back to its default.
    /// </summary>
    public override void S() {
      foreach (object[] setting in settings) {
        Field(setting).SetValue(this, setting[2]);
      }
    }

    /// <summary>
    /// The keywords in the table's order, which is the order the connection string is written in.
    /// </summary>
    public override List<string> E() {
      List<string> keywords = new List<string>();
      foreach (object[] setting in settings) {
        keywords.Add((string)setting[0]);
      }
      return keywords;
    }

    /// <summary>
    /// Puts one setting back to its default; false for a key that names no setting.
    /// </summary>
    public override bool R(string key) {
      object[] setting = Find(key);
      if (setting == null) {
        return false;
      }
      Field(setting).SetValue(this, setting[2]);
      return true;
    }

    public override bool m(string keyword) {
      return Find(keyword) != null;
    }

    public override bool n(string key, out object value) {
      object[] setting = Find(key);
      value = setting == null ? null : Field(setting).GetValue(this);
      return setting != null;
    }

    /// <summary>
    /// Stores the value converted to the setting's type; a value that does not convert throws, as
    /// Convert does. False for a key that names no setting.
    /// </summary>
    public override bool R(string key, object value) {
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
    public override string B(string key) {
      object[] setting = Find(key);
      return setting == null ? null : (string)setting[0];
    }

    private object[] Find(string key) {
      string wanted = whitespace.Replace(key, string.Empty);
      foreach (object[] setting in settings) {
        if (zy.Equals(whitespace.Replace((string)setting[0], string.Empty), wanted)) {
          return setting;
        }
      }
      return null;
    }

    private static FieldInfo Field(object[] setting) {
      return typeof(UC).GetField((string)setting[1], BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
    }
  }
}
