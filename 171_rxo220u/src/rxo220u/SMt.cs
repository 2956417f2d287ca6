/*
 * Blob client configured from connection settings. The constructor applies fixed options and
 * passes through every setting not on an exclusion list. It then sets timeout, endpoint,
 * authentication, security API, proxy, firewall and SSL, in that order. Logging goes to the event
 * sink or the log file, and certificate checks go to the sink or to Sl.m.
 */
using System;
namespace rxo220u {
internal sealed class SMt:SMn,SMM.eb,SMM.eH,SMM.eA,SMM.ei {
private readonly String sslServerCert;
private readonly String logFile;
private readonly Seh connection;
private readonly JQl<String>sensitiveParams;
private Sed eventSink;
public SMt(Seh settings) {
      connection = settings;
      this.sslServerCert = pO.Qf(settings.K(
      "SSLServerCert"),settings.K(
      "SSLCert"));
      this.logFile = settings.K(
      "Logfile");
      sensitiveParams = SMM.O(settings);
      this.cW(
      ((string)"FollowRedirects=1"));
      this.cW(
      ((string)"KeepAlive=") + pO.Wk(pO.QH(settings.U(
      "UseHTTPKeepAlive"),true)));
      this.cW(
      ((string)"SimpleUploadLimit=-1"));
      String key;
      cue<String>keys = settings.G().U();
      bool check;
      try{
      // Keys for which IsPassThrough holds are forwarded verbatim as "key=value". The finally
      // block disposes the enumerator even if a setting throws.
      while ( keys.MoveNext() ){
      key = keys.get_Current();
      check = !IsPassThrough(key);
      if ( !(check) ) {
      this.cW(key + ((string)"=") + settings.A(key,((string)"")));
      }}
      } finally{
      check = keys == null;
      if ( !(check) ) {
      ((IDisposable)keys).Dispose();
      }}
      this.cJ(settings.h(
      "Timeout",60));
      this.cW(
      ((string)"TransferredDataLimit=10000000"));
      ConfigureEndpoint(
      this,settings);
      ConfigureAuthentication(
      this,settings);
      SMM.i(
      (SMM.ei)this,settings);
      SMM.m(
      this,settings);
      SMM.A(
      (SMM.eb)this,settings);
      SMM.h(
      this,settings);
     }
/// <summary>
/// The sink must be a Sed; it is kept here and also installed as the base listener.
/// </summary>
public void q(Object sink) {
      eventSink = (Sed)sink;
      cD(eventSink);
     }
/// <summary>
/// The sink comes first; without one, entries go to Logfile through SMM.n when it is set and are
/// dropped otherwise.
/// </summary>
public override void IJ(int logLevel,String message,String logType) {
      bool hasSink = eventSink != null;
      if ( !(hasSink) ) {
      hasSink = pO.YF(this.logFile);
      if ( !(hasSink) ) {
      SMM.n(
      connection,sensitiveParams,this.logFile,logLevel,message,logType);
      }
      } else {
      eventSink.o(logLevel,message,logType);
      }
     }
/// <summary>
/// When no sink is set, an already accepted certificate stays accepted. Otherwise Sl.m checks it
/// against the configured server certificate, and an Af failure leaves accept[0] false.
/// </summary>
public override void L(byte[] certEncoded,String certSubject,String certIssuer,String status,
bool[] accept) {
      bool hasSink = eventSink != null;
      if ( !(hasSink) ) {
      hasSink = accept[0];
      if ( !(hasSink) ) {
      try{
      accept[0] = Sl.m(this.sslServerCert,
      this.logFile,certEncoded,false);
      } catch ( Af ) {
      }
      }
      } else {
      eventSink.s(certEncoded,certSubject,certIssuer,status,accept);
      }
     }
/// <summary>
/// The account defaults to user and is required. Credentials are tried in this order: access key,
/// then AzureSharedAccessSignature, then token sent as "Bearer &lt;token&gt;". The first non-blank
/// one wins, and none raises pS. The access key is test-decoded with pO.FI first, so a malformed
/// key fails here with a clear message.
/// </summary>
private static void ConfigureAuthentication(SMt client,Seh settings) {
      String user = settings.K(
      "user");
      String account = settings.Y(
      "account",user);
      String accessKey = settings.K(
      "accesskey");
      String sharedAccessSignature = settings.K(
      "AzureSharedAccessSignature");
      String token = settings.K(
      "token");
      bool check = pO.YF(account);
      if ( check ) {
      throw new pS(
      "AzureStorageAccount is required to connect to Azure Blob Storage.");
      }
      client.cH(account);
      check = pO.YF(accessKey);
      if ( !(check) ) {
      try{
      pO.FI(accessKey);
      } catch ( Exception ) {
      throw new pS(
      "The provided AzureAccessKey is not a valid Base-64 string.");
      }
      client.cI(accessKey);
      } else{
      check = pO.YF(sharedAccessSignature);
      if ( !(check) ) {
      client.cW(
      "SharedAccessSignature=" + sharedAccessSignature);
      } else{
      check = pO.YF(token);
      if ( !(check) ) {
      client.cy(
      "Bearer " + token);
      } else {
      throw new pS(
      ((string)"One of the following properties is required to authenticate with Azure Blob Storage: \r\nAzureAccessKey\r\nAzureSharedAccessSignature\r\nOAuthAccessToken"));
      }
      }
      }
     }
/// <summary>
/// AzureEnvironment defaults to GLOBAL. USGOVT, USGOVTDOD, GERMANY and CHINA, matched by pO.QN,
/// select their own suffixes, and any other value keeps the global one.
/// </summary>
private static void ConfigureEndpoint(SMt client,Seh settings) {
      String environment = pO.Qf(settings.K(
      "AzureEnvironment"),"GLOBAL");
      String suffix = ((string)".core.windows.net");
      bool check = !pO.QN(environment,
      "USGOVT") && !pO.QN(environment,
      "USGOVTDOD");
      if ( !(check) ) {
      suffix = ((string)".core.usgovcloudapi.net");
      } else{
      check = !pO.QN(environment,
      "GERMANY");
      if ( !(check) ) {
      suffix = ((string)".core.cloudapi.de");
      } else{
      check = !pO.QN(environment,
      "CHINA");
      if ( !(check) ) {
      suffix = ((string)".core.chinacloudapi.cn");
      }}
      }
      client.cW(
      ((string)"Endpoint=") + suffix);
     }
/// <summary>
/// True when pO.ff finds key outside the eight listed names, so keys, credentials, URLs and paths
/// are not copied as raw settings.
/// </summary>
private bool IsPassThrough(String key) {
      String[] names = new String[8];
      names[0] = "AccessKey";
      names[1] = "SecretKey";
      names[2] = "RemotePath";
      names[3] = "User";
      names[4] = "Password";
      names[5] = "URL";
      names[6] = "StorageBaseURL";
      names[7] = "RemoteFile"
      ;
      string[] excluded = names;
      bool result;
      result = !pO.ff(excluded,key,true);
      return result;
     }
}
}
