/*
 * Holds connection settings as public fields and builds them in d. It reads each named setting
 * from an FQ through Jy, parsing integers with Sc.Z and booleans with Sc.Ck against the default
 * given at each call. Fields that d does not assign keep their initializer values, and since d
 * starts from a new instance, its assignments overwrite the initializers. rX, rM and rz return
 * constants, rc returns the instance itself, and yM and yz ignore their arguments.
 */
namespace ruo220N {
  using System;
  using System.Data.Common;

  internal class UHn : Ult {
    public string f;
    public string J;
    public string i;
    public Ugi m;
    public string dau;
    public string L;
    public string O;
    public string dav;
    public int daw;
    public string Q;
    public string t;
    public int dax;
    public string D;
    public string Y;
    public int b;
    public string a;
    public string e;
    public string P;
    public string s;
    public bool day;
    public string X;
    public string daz;
    public int E;
    public string dba;
    public string v;
    public string R;
    public int j;
    public string W;
    public string Z;
    public string Jf;
    public int dbb;
    public int dbc;
    public string JJ;
    public bool C;
    public string Ji;
    public int dbd;
    public string JB;
    public bool dbe;
    public bool dbf;
    public string JO;
    public string JN;
    internal static UHn d(FQ n) {
      UHn config = new UHn();
      config.i = n.Jy("server");
      // A comma in the server setting splits it into host and port, so "db1,1500" gives i = "db1"
      // and M = 1500, and the separate port setting is then not read. int.Parse throws on a
      // non-numeric port, and if the split yields fewer than two parts, M keeps its initializer
      // 1433.
      bool _g = config.i != null && config.i.IndexOf(",") != -1;
      if (_g) {
        string[] srv_port = Sc.kC(config.i, ",");
        _g = srv_port.Length > 1;
        if (_g) {
          config.i = srv_port[0];
          config.M = int.Parse(srv_port[1]);
        }
      } else {
        config.M = Sc.Z(n.Jy("port"), 1433);
      }
      config.w = Sc.Z(n.Jy("Timeout"), 30);
      // Encryption is on when either Encrypt or UseSSL is true.
      config.h = Sc.Ck(n.Jy("Encrypt"), false) || Sc.Ck(n.Jy("UseSSL"), false);
      bool useIntegratedSecurity = Sc.Ck(n.Jy("IntegratedSecurity"), false);
      _g = useIntegratedSecurity;
      // Integrated security fixes the scheme and skips reading the scheme setting.
      if (_g) {
        config.JB = "NTLM";
      } else {
        string authScheme = Sc.CR(n.Jy(IM(new byte[] { 30, 240, 150, 157, 218, 176, 236, 147, 186, 217, 169, 239, 169, 245, 151 }, new byte[] { 114, 153, 229, 254, 188, 217, 192, 252, 221, 187, 192, 135, 230, 130, 181, 97, 248, 232 })), "Password");
        // AUTO maps to Password; any other value, including the Password default, is stored as
        // read.
        _g = Sc.Cf("AUTO", authScheme);
        if (_g) {
          config.JB = "Password";
        } else {
          config.JB = authScheme;
        }
      }
      config.c = Sc.Z(n.Jy("NTLMVersion"), 1);
      config.B = n.Jy("Domain");
      config.b = Sc.jI(n.Jy("SSLClientCertType"));
      config.a = n.Jy("SSLClientCert");
      config.e = n.Jy("SSLClientCertPassword");
      config.P = n.Jy("SSLClientCertSubject");
      config.s = n.Jy("SSLServerCert");
      config.t = n.Jy("FirewallServer");
      config.dax = Sc.Z(n.Jy("FirewallPort"), -1);
      config.D = n.Jy("FirewallUser");
      config.Y = n.Jy("FirewallPassword");
      config.g = n.Jy("FirewallType");
      config.f = n.Jy("user");
      config.J = n.Jy("password");
      config.L = n.Jy("database");
      string m_g = n.Jy("ApplicationName");
      string evdefenAppName = n.Jy("EvdeFenApp");
      // When Sc.Cu is false for the app setting, it replaces ApplicationName with a prefixed name.
      // Otherwise, if Sc.Cu is true for ApplicationName, the same prefix is joined to the Edition
      // value from Y.M.
      _g = !Sc.Cu(evdefenAppName);
      if (_g) {
        m_g = "EvdeFen_" + evdefenAppName;
      } else {
        _g = Sc.Cu(m_g);
        if (_g) {
          string edition = ruo220N.Y.M("Edition");
          m_g = "EvdeFen_" + edition;
        }
      }
      config.O = m_g;
      config.dav = n.Jy("Logfile");
      config.daw = Sc.Z(n.Jy("Verbosity"), 0);
      config.Q = n.Jy("maxlogfilesize");
      config.dbb = Sc.Z(n.Jy("MaxPacketsToBuffer"), 500);
      config.dbc = Sc.Z(n.Jy("BatchSize"), 0);
      config.m = Ugi.m(n);
      config.JJ = n.Jy("applicationIntent");
      config.C = Sc.Ck(n.Jy("ignoreGroupNumber"), true);
      config.Ji = n.Jy("charset");
      config.dbd = Sc.Z(n.Jy("MaxTDSPacketSize"), 4096);
      config.V = Sc.Ck(n.Jy("metadata_cache"), true);
      config.dbe = Sc.Ck(n.Jy("IncludeSystemObjects"), false);
      config.dbf = Sc.Ck(n.Jy("IncludeTableTypes"), true);
      // dbk is filled only when n is an Fl; otherwise it keeps its null initializer.
      bool _hasDynamicQueryModeForSqlComponents_g = n is Fl;
      if (_hasDynamicQueryModeForSqlComponents_g) {
        config.dbk = gl.Ac((Fl)n);
      }
      config.day = Sc.Ck(n.Jy("UseSSH"), false);
      config.X = n.Jy("SSHAuthMode");
      config.dba = n.Jy("SSHUser");
      config.v = n.Jy("SSHPassword");
      config.daz = n.Jy("SSHServer");
      config.E = Sc.Z(n.Jy("SSHPort"), 22);
      config.R = n.Jy("SSHServerFingerPrint");
      config.W = n.Jy("SSHClientCert");
      config.j = Sc.jI(n.Jy("SSHClientCertType"));
      config.Jf = n.Jy("SSHClientCertSubject");
      config.Z = n.Jy("SSHClientCertPassword");
      config.Jh = n.Jy("TableExtendedProperty");
      config.JL = n.Jy("ColumnExtendedProperty");
      config.dbg = Sc.Ck(n.Jy("EncryptPassword"), false);
      config.dbh = Sc.Ck(n.Jy("EnableAlwaysEncrypted"), false);
      config.JO = n.Jy("DateTimeStringFormat");
      config.JN = n.Jy("TimeStringFormat");
      config.JU = Sc.CR(n.Jy("ParameterizedTypeScheme"), "IMPLICIT");
      config.Jk = Sc.CR(n.Jy("DateTimeOffsetTypeScheme"), "DEFAULT");
      // The three-argument Sc.Z test of the server name against a fixed string can only turn dbi
      // off; it never sets dbi back to true.
      _g = Sc.Z(config.i, "dynamics.com", true);
      if (_g) {
        config.dbi = false;
      }
      return config;
    }
    public override UHn rc() {
      UHn val = this;
      return val;
    }
    /// <summary>
    /// Because rX always yields 0 and yM discards its argument, a stored value never round-trips;
    /// rM and yz behave the same way with true.
    /// </summary>
    public override long rX() {
      long val = 0;
      return val;
    }
    public override void yM(long val) {}
    public override bool rM() {
      bool val = true;
      return val;
    }
    public override void yz(bool val) {}
    internal override UHc rz() { UHc val = null; return val; }
    /// <summary>
    /// These defaults match those d passes to Sc.Z (1433, 30, 1), so the values agree whether or
    /// not d assigns them.
    /// </summary>
    public int M = 1433;
    public bool h = false;
    public int c = 1;
    /// <summary>
    /// d always overwrites B with the Domain setting, so this initial value holds only for
    /// instances built by the bare constructor.
    /// </summary>
    public string B = IM(new byte[] {  }, new byte[] { 55, 2, 167, 98, 147, 248, 74, 234, 176, 119, 212, 153, 37, 50, 57, 73, 34, 190, 196, 16, 119, 105, 228, 172, 91, 246, 223, 70, 38, 125, 252, 207, 109, 61, 95, 191, 158, 56, 134, 101, 86, 5, 105, 172, 149, 105, 102, 89, 38, 7, 249, 100, 187 });
    public int w = 30;
    public string N = "us_english";
    public string U = "Application";
    public long k = UYa.O;
    public long G = 38735446068L;
    public string g = Sc.m;
    public bool V = true;
    public string Jh = null;
    public string JL = null;
    public bool dbg = false;
    public bool dbh = false;
    public int F = -1;
    public bool dbi = true;
    public string JU = "IMPLICIT";
    public string Jk = "DEFAULT";
    public bool dbj = false;
    public RMS<string> dbk = null;
    public UHn() {
    }
  }
}
