/*
 * Builds a configured S3-style client. The constructor calls vK with a code chosen by provider
 * kind, pushes fixed settings through aw, and forwards every non-reserved config key verbatim. It
 * then passes the AccessKey, SecretKey, BucketName and optional settings on before handing the
 * object to the IWh and Itj helpers. After y attaches an observer, certificate checks and log
 * lines go to that observer instead of being handled locally.
 */
using System;

namespace EvdeFen.CSV {
  internal class IoS : SXX, Itj.Jb, Itj.Js, Itj.JD, Itj.JE {
    private readonly String sslServerCert;
    private readonly String logFile;
    private readonly Iod config;
    private readonly eKe<String> logModules;
    private SXP transferObserver;

    public IoS(Iod config) {
      this.transferObserver = null;
      this.config = config;
      this.sslServerCert = ShP.yP(config.l("SSLServerCert"), config.l("SSLCert"));
      this.logFile = config.l("Logfile");
      this.logModules = Itj.n(config);
      // This runs before the pass-through loop. URL is reserved, so a URL chosen here cannot be
      // replaced by a config key of that name.
      this.ConfigureServiceProvider(config);
      // Encryption is turned on only when the ServerSideEncryption value matches "S3-Managed
      // Keys". The empty default leaves it off.
      bool serverSideEncryption = ShP.yW(config.e("ServerSideEncryption", ""), "S3-Managed Keys");
      aw("UserAgent=EvdeFen Data Provider Engine - www.evdefen.example - Accepts: gzip");
      aw("FollowRedirects=1");
      aw("KeepAlive=" + ShP.hj(ShP.yO(config.W("UseHTTPKeepAlive"), true)));
      aw("SimpleUploadLimit=-1");
      aw("UseServerSideEncryption=" + ShP.hj(serverSideEncryption));
      // Every key from config.D() that is not reserved is sent as key=value. The enumerator is
      // disposed in finally even if aw throws.
      ICM<String> keys = config.D().l();
      try {
        while (keys.MoveNext()) {
          String key = keys.get_Current();
          if (this.IsPassThroughSetting(key)) {
            aw(key + "=" + config.I(key, ""));
          }
        }
      }
      finally {
        if (keys != null) {
          ((IDisposable)keys).Dispose();
        }
      }
      // 60 is the fallback when no Timeout is set.
      this.vY(config.C("Timeout", 60));
      this.J(config.l("AccessKey"));
      this.vu(config.l("SecretKey"));
      this.K(config.m("BucketName"));
      // Only non-empty values are copied, and the second name is the setting key. So the
      // SecurityToken value is sent as SessionToken.
      this.CopySetting("Region", "Region");
      this.CopySetting("SecurityToken", "SessionToken");
      this.CopySetting("UseVirtualHosting", "UseVirtualHosting");
      // This is the same ShP.F() check that makes IoP refuse downloads; on that platform the
      // platform HTTP client is used.
      if (ShP.F()) {
        ShP.bP(config.F(), null);
        aw("UsePlatformHTTPClient=true");
      }
      if (!ShP.wL(config.l("EncryptionPassword"))) {
        this.W(config.l("EncryptionPassword"));
      }
      // These helpers run last, so they act on the object with every setting above already
      // applied.
      IWh.F(config.F(), this);
      Itj.D(this, config);
      Itj.b(this, config);
      Itj.A((Itj.Jb)this, config);
      Itj.o(this, config);
    }

    /// <summary>
    /// The observer must be an SXP or the cast throws. A null observer clears forwarding.
    /// </summary>
    public void y(object observer) {
      this.transferObserver = (SXP)observer;
      m(this.transferObserver);
    }

    /// <summary>
    /// With an observer attached, the decision is left wholly to it. Otherwise, if the certificate
    /// is not yet accepted, Sbg.D checks it against the configured server certificate. An SFC from
    /// that check leaves accept[0] false.
    /// </summary>
    public override void N(byte[] cert, String d, String i, String k, bool[] accept) {
      if (this.transferObserver != null) {
        this.transferObserver.iL(cert, d, i, k, accept);
      }
      else if (!accept[0]) {
        try {
          accept[0] = Sbg.D(this.sslServerCert, this.logFile, cert, false);
        }
        catch (SFC) {
        }
      }
    }

    /// <summary>
    /// Messages go to the observer when there is one. Otherwise they go to the log file through
    /// Itj.J, and they are dropped when no log file is set.
    /// </summary>
    public override void f(int level, String message, String logType) {
      if (this.transferObserver != null) {
        this.transferObserver.@is(level, message, logType);
      }
      else if (!ShP.wL(this.logFile)) {
        Itj.J(this.config, this.logModules, this.logFile, level, message, logType);
      }
    }

    private void ConfigureServiceProvider(Iod config) {
      String url = ShP.yP(config.l("StorageBaseURL"), config.l("CustomURL"));
      if (config.T() == IoF.S3) {
        this.vK(0);
        if (!ShP.wL(url)) {
          aw("URL=" + url);
        }
      }
      else if (config.T() == IoF.S3_COMP) {
        this.vK(255);
        aw("URL=" + url);
        this.vW(url.StartsWith("https://"));
      }
      else if (config.T() == IoF.WASABI) {
        this.vK(3);
      }
      else if (config.T() == IoF.ORACLE) {
        this.vK(8);
        aw("OracleNamespace=" + config.l("OracleNamespace"));
      }
      else if (config.T() == IoF.LINODE) {
        this.vK(7);
      }
    }

    private void CopySetting(String name, String setting) {
      String value = this.config.l(name);
      if (!ShP.wL(value)) {
        aw(setting + "=" + value);
      }
    }

    private bool IsPassThroughSetting(String key) {
      String[] reserved = new String[] {
        "AccessKey",
        "SecretKey",
        "RemotePath",
        "User",
        "Password",
        "URL",
        "BucketName",
        "StorageBaseURL",
        "RemoteFile"
      };
      // Returns true for any key that ShP.DD does not find in the reserved list.
      return !ShP.DD(reserved, key, true);
    }
  }
}
