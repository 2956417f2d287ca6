/*
 * Configures an SFTP connection from settings: host, port (default 22), user, and key or password
 * authentication. It then sets the timeout and fixed session options, after which SMM applies
 * further settings. Entries reported through IP are written to a log file when Logfile is set. The
 * small adapter methods expose host-key fingerprints, the callback and stream transfers in the
 * form the SMM interfaces expect.
 */
namespace rxo220u {
  internal sealed class SIO:SIf, SMM.Pz, SMM.eb, SMM.ei {
    private readonly string logFile;
    public SIO(Seh settings)
    : base(){
      this.logFile=settings.K("Logfile");
      this.V(true);
      E(settings.A("host",""));
      C(int.Parse(settings.A("port","22")));
      // The user falls back from "user" to "SSHUser" and then to "anonymous".
      b(pO.Qf(pO.Qf(settings.U("user"),settings.U("SSHUser")),"anonymous"));
      string authMode=settings.U("SSHAuthMode");
      int certType;
      string certPath,certPassword;
      // Mode "None" configures no credentials. "Public_Key" loads a client key, but only when
      // SSHClientCert is set. Any other mode sets a password taken from "password", then
      // "SSHPassword", then "anonymous".
      bool check=pO.QN(authMode,"None");
      if (!check) {
        check=!pO.QN(authMode,"Public_Key");
        if (!check) {
          check=pO.YF(settings.U("SSHClientCert"));
          if (!check) {
            certType=pO.jO(settings.U("SSHClientCertType"));
            // A certificate type that pO.jO maps to -1 makes construction fail with Af, quoting
            // the setting.
            check=!(certType==-1);
            if (!check) {
              throw new Af("500","The SSHClientCertType value '"+settings.U("SSHClientCertType")+"' is invalid.");
            }
            certPath=settings.U("SSHClientCert");
            // When pO.h(certPath) is false, On.s in the settings is set to "ReadFromLocalFile"
            // before the key is loaded.
            check=!pO.h(certPath);
            if (!check) {
              settings.K().A(On.s,"ReadFromLocalFile");
            }
            certPassword=pO.Qf(settings.U("SSHClientCertPassword"),"");
            q(certType,certPath,certPassword,"*");
          }
        }
        else {
          S(pO.Qf(pO.Qf(settings.U("password"),settings.U("SSHPassword")),"anonymous"));
        }
      }
      // Timeout defaults to 60 when pO.Qw cannot use the setting.
      this.h(pO.Qw(settings.U("Timeout"),60));
      this.cW("IgnoreEntries=.,..");
      this.cW("FileTimeFormat=yyyy-MM-dd'T'HH:mm:sszzzz");
      this.cW("LogSFTPFileData=true");
      this.cW("MaskSensitive=true");
      SMM.i((SMM.ei)this,settings);
      SMM.A((SMM.eb)this,settings);
    }
    public void cH(object callback) {
      this.q((SeW)(callback));
    }
    public string cN(int index) {
      string fingerprint=this.T(index);
      return fingerprint;
    }
    public string ce(int index) {
      // Returns null for every index.
      string value=null;
      return value;
    }
    public void cD(cIZ stream) {
      this.G((System.IO.Stream)(stream));
    }
    public void cI(cIZ stream) {
      this.f((System.IO.Stream)(stream));
    }
    public override void IP(int type,string name,string fifo) {
      // Nothing is logged when Logfile is unset. This override never hands the event to the base
      // callback.
      bool noLog=pO.YF(this.logFile);
      if (!noLog) {
        An.f(this.logFile).m(SMM.q(type),name,"SFTP",null);
      }
    }
    public override void y(byte[] pubKeyData,string algorithm,string blob,string data,string sig,string sigAlg,bool[] allow) {
      // Only forwards to the base class, which passes the values on to the callback if one is set.
      base.y(pubKeyData,algorithm,blob,data,sig,sigAlg,allow);
    }
  }
}
