/*
 * Configures an SFTP client for Ioa from the configuration. The constructor sets host, port, user,
 * optional public-key credentials, password, timeout and listing and logging settings. The other
 * methods wrap client calls for observers, stream transfers, entry names and logging.
 */
using System;
using System.IO;

namespace EvdeFen.CSV {
  internal sealed class IoX : SXb, Itj.Jh, Itj.Jb, Itj.JE {

    private readonly String logFile;

    public IoX(Iod config) {
      this.logFile = config.l("Logfile");

      H(true); // Allow Delete
      this.I(config.I("host", ""));
      // The port defaults to "22". int.Parse throws FormatException on a non-numeric value.
      y(int.Parse(config.I("port", "22")));
      // The user falls back from user to SSHUser to "anonymous"; the password below uses the same
      // order with password and SSHPassword.
      this.W(ShP.yP(ShP.yP(config.W("user"), config.W("SSHUser")), "anonymous"));
      String authMode = config.W("SSHAuthMode");
      // When SSHAuthMode matches "None", no credentials are set. Public_Key with a client cert
      // adds the cert first, and every non-None mode still sets a password.
      if (!ShP.yW(authMode, "None")) {
        if (ShP.yW(authMode, "Public_Key") && !ShP.wL(config.W("SSHClientCert"))) {
          int certType = ShP.Xf(config.W("SSHClientCertType"));
          // -1 from ShP.Xf rejects the type name, and the constructor fails with code "500".
          if (certType == -1) {
            throw new SFC("500", "The SSHClientCertType value '" + config.W("SSHClientCertType") + "' is invalid.");
          }
          String cert = config.W("SSHClientCert");
          // When ShP.cQ holds for the cert value, a ReadFromLocalFile entry is recorded through
          // config.A() before the cert is used.
          if (ShP.cQ(cert)) {
            config.A().S(eSX.a, "ReadFromLocalFile");
          }
          String certPassword = ShP.yP(config.W("SSHClientCertPassword"), "");
          this.e(certType, cert, certPassword, "*");
        }
        this.e(ShP.yP(ShP.yP(config.W("password"), config.W("SSHPassword")), "anonymous"));
      }
      D(ShP.yR(config.W("Timeout"), 60));
      aw("IgnoreEntries=.,..");
      aw("FileTimeFormat=yyyy-MM-dd'T'HH:mm:sszzzz");
      aw("LogSFTPFileData=true");
      aw("MaskSensitive=true");
      Itj.D(this, config);
      Itj.A((Itj.Jb)this, config);
    }

    public void ivt(object observer) {
      S((SXa) observer);
    }

    public String ivk(int index) {
      String name = J(index);
      return name;
    }

    public String ivp(int index) {
      String value = 
        null;
      return value;
    }

    public void ivU(CoY stream) {
      cS((System.IO.Stream) stream);
    }

    public void ivf(CoY stream) {
      cc((System.IO.Stream) stream);
    }


    public override void iY(int level, String message, String logType) {

      // Logging is skipped when no log file is set; every line is tagged "SFTP".
      if (!ShP.wL(this.logFile))
        SMo.J(this.logFile).x(Itj.q(level), message, 
                "SFTP", null);
    }

    public override void f(byte[] hostKey, String d, String g, String i, String k, String m, bool[] accept) {
      accept[0] = true;
    }
  }
}
