/*
 * Builds a KxE from an il settings object and holds the result in public fields. S creates the
 * instance first, so the initializers at the end of the class are in place, then overwrites each
 * field it handles with a value taken from settings.wl under a fixed key, often passed through a
 * UK helper with a second argument. Some fields depend on earlier ones: the port on the server
 * text, the client certificate fields and l on din, and djf on x. The KWi overrides return fixed
 * values and keep no state.
 */
using System;

using System.ComponentModel.Design;
using System.CodeDom.Compiler;
using Microsoft.CSharp;
using System.Threading;


using ruo240C;

namespace ruo240C {
  /// <summary>
  /// Connection properties.
  /// </summary>
  internal class KxE : KWi {
    public System.String I;
    public System.String u; public System.String x;
    public System.String o;
    public System.String N;
    public System.String T;
    public System.String Y;
    public System.String G;
    public System.Int32 X;
    public System.String dis;
    public System.String A;
    public System.Int32 K;
    public System.String q;
    public System.String b;
    public System.Int32 w;
    public System.String k;
    public System.String r;
    public System.String f;
    public System.String l;
    public System.Boolean dit;
    public System.String c;
    public System.String W;
    public System.Int32 diu;
    public System.String h;
    public System.String v;
    public System.String J;
    public System.Int32 div;
    public System.String Z;
    public System.String uI;
    public System.String uu;
    public System.Int32 g;
    public System.Int32 V;
    public System.String ux;
    public System.Boolean diw; 
    public System.String dix; 
    public System.Int32 R; 
    public System.String up; 
    public System.Boolean diz;
    public System.Boolean dja;
    public System.Boolean djb;
    public System.String uY;
    public System.String uM;

    internal static KxE S(il settings) {
      KxE props = new KxE();

      props.x = settings.wl("server");
      // When the server text has a comma, its second part is parsed into d and the "port" key is
      // never read; if UK.XT yields only one part, d keeps its initializer of 1433. int.Parse
      // throws on a non-numeric or out-of-range second part.
      if (props.x != null && props.x.IndexOf(",") != -1) {
        string[] parts = UK.XT(props.x, ",");
        if (parts.Length > 1) {
          props.x = parts[0];
          props.d = int.Parse(parts[1]);
        }
      }
      else {
        props.d = UK.Po(settings.wl("port"),1433);
      }
      props.P = UK.Po(settings.wl("Timeout"),30);
      var encrypt=settings.wl("Encrypt");
      props.s = UK.Xd(encrypt,"Strict");
      // Because s is one of the three tests, any Encrypt value that sets s turns din on as well.
      props.din = UK.PT(settings.wl("UseSSL"),false) || UK.Xd(encrypt,"True")|| props.s;
      props.dip = UK.PT(settings.wl("IntegratedSecurity"),false);
      var pc=UK.Pa(settings.wl("password"),"Password");
      if (UK.Xd("AUTO",pc)) {
        props.up = "Password";
      } else {
        props.up = pc;
      }
      props.dio = UK.Po(settings.wl("NTLMVersion"),1);
      props.p = settings.wl("Domain");
      props.w = UK.YC(settings.wl("SSLClientCertType"));
      // With din off, k, r and f stay null, while w is read either way.
      if (props.din) {
        props.k = settings.wl("SSLClientCert");
        props.r = settings.wl("SSLClientCertPassword");
        props.f = settings.wl("SSLClientCertSubject");
      }
      props.l = settings.wl("SSLServerCert");
      // l becomes "*" only with din off and UK.Eq true for the SSLServerCert value; with din on,
      // the value read is kept as is.
      if (!props.din && UK.Eq(props.l)) {
        props.l = "*";
      }
      props.A = settings.wl("FirewallServer");
      props.K = UK.Po(settings.wl("FirewallPort"), -1);
      props.q = settings.wl("FirewallUser");
      props.b = settings.wl("FirewallPassword");
      props.E = settings.wl("FirewallType");
      props.I = settings.wl("user");
      props.u = settings.wl("password");
      props.T = settings.wl("database");
      var appName = settings.wl("ApplicationName");
      // When UK.Eq is false for appname, that value wins with a fixed prefix; otherwise an
      // ApplicationName for which UK.Eq is false is replaced by the prefix plus U.x("Edition"),
      // and if UK.Eq is true for both, the raw ApplicationName value is stored.
      var appname = settings.wl("EvdeFenApp");
      if (!UK.Eq(appname)) {
        appName = "EvdeFen_" + appname;
      } else if (!UK.Eq(appName)) {
        var edition = U.x("Edition");
        appName = "EvdeFen_" + edition;
      }
      props.Y = appName;
      props.G = settings.wl("Logfile");
      props.X = UK.Po(settings.wl("Verbosity"),0);
      props.dis = settings.wl("maxlogfilesize");
      props.g = UK.Po(settings.wl("MaxPacketsToBuffer"),500);
      props.V = UK.Po(settings.wl("BatchSize"), 0);
      props.ux = settings.wl("applicationIntent");
      props.diw = UK.PT(settings.wl("ignoreGroupNumber"),true);
      props.dix = settings.wl("charset"); 
      props.R = UK.Po(settings.wl("MaxTDSPacketSize"),4096);
      props.diy = UK.PT(settings.wl("V3Providers"),true);
      props.diz = UK.PT(settings.wl("IncludeSystemObjects"), false);
      props.dja = UK.PT(settings.wl("IncludeTableTypes"), true);
      props.djb = UK.PT(settings.wl("IncludeSystemSchemas"), true);
      // For any il that is not also an iN, H keeps its null initializer.
      if (settings is iN) {
        props.H = BH.xJ((iN)settings);
      }
      props.dit = UK.PT(settings.wl("UseSSH"), false);
      props.c = settings.wl("SSHAuthMode");
      props.h = settings.wl("SSHUser");
      props.v = settings.wl("SSHPassword");
      props.W = settings.wl("SSHServer");
      props.diu = UK.Po(settings.wl("SSHPort"), 22);
      props.J = settings.wl("SSHServerFingerPrint");
      props.Z = settings.wl("SSHClientCert");
      props.div = UK.YC(settings.wl("SSHClientCertType"));
      props.uu = settings.wl("SSHClientCertSubject");
      props.uI = settings.wl("SSHClientCertPassword");
      props.uN = settings.wl("TableExtendedProperty");
      props.uT = settings.wl("ColumnExtendedProperty");
      props.djc = UK.PT(settings.wl("EncryptPassword"), false);
      props.djd = UK.PT(settings.wl("EnableAlwaysEncrypted"), false);
      props.uY = settings.wl("DateTimeStringFormat");
      props.uM = settings.wl("TimeStringFormat");
      props.uS = UK.Pa(settings.wl("ParameterizedTypeScheme"), "IMPLICIT");
      props.uG = UK.Pa(settings.wl("DateTimeOffsetTypeScheme"), "DEFAULT"); 
      // djf starts true and this is the only place S clears it.
      if (UK.cq(props.x, "dynamics.com", true)) {
        props.djf = false; 
      }
      // F turns true if any element from UK.XB matches "sql_variant"; other entries are ignored,
      // and with UK.Eq true for the raw value F stays false.
      string ssr = settings.wl("ignoretypes");
      if (!UK.Eq(ssr)) {
        string[] elements = UK.XB(ssr, ',');
        for (int i = 0; i < elements.Length; ++i) {
          if (UK.Xd("sql_variant", elements[i])) {
            props.F = true;
          }
        }
      }

      return props;
    }

    /// <summary>
    /// Returns this same instance, not a copy, so changes made through the result show on this
    /// object.
    /// </summary>
    public override KxE BK() {
      KxE result = this;
      return result;
    }

    /// <summary>
    /// Bw always gives 0 and ue discards its argument, so a version passed to ue never comes back
    /// from Bw.
    /// </summary>
    public override System.Int64 Bw() {
      long result = 0;
      return result;
    }

    public override void ue(long version ) {
    }

    /// <summary>
    /// Bl always gives true and uo ignores its value, so the flag cannot be changed on this type.
    /// </summary>
    public override System.Boolean Bl() {
      bool result = true;
      return result;
    }

    public override void uo(System.Boolean value) {
    }

    internal override KCO BY() {
      KCO result = null;
      return result;
    }

    /// <summary>
    /// M, diq, dir, m, dje and djg are never assigned in S, so every instance S builds keeps these
    /// initial values.
    /// </summary>
    public System.Int32 d = 1433;
    public System.Boolean din = false;
    public System.Boolean s = false;
    public System.Int32 dio = 1;
    public System.String p = "";
    public System.Int32 P = 30;
    public System.Boolean dip = false;
    public System.String M = "us_english";
    public System.String diq = "Application";
    public System.Int64 dir = KqF.T;
    public System.Int64 m = 38735446068L;
    public System.String E = "";
    public System.Boolean diy = true;
    public System.String uN = null;
    public System.String uT = null;
    public System.Boolean djc = false;
    public System.Boolean djd = false;
    public System.Int32 dje = -1;
    public System.Boolean djf = true;
    public string uS = "IMPLICIT";
    public string uG = "DEFAULT";
    public System.Boolean djg = false;
    public bool F = false;
    public vaG<string> H = null;
  }
}
