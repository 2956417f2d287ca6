/*
 * Shared helpers that push connection settings onto client objects through small interfaces:
 * firewall, proxy, SSL certificate, security API and log level. They also write HTTP and FTP log
 * lines, with masking of sensitive parameters. The same class lists a remote folder into SeS items
 * and deletes a remote file through Pz, where G must set the lister's folder and name before the
 * operation runs. Blank settings leave the related option untouched.
 */
using System;
namespace rxo220u {
internal sealed class SMM {
/// <summary>
/// The listener is detached while listing so listing callbacks do not reach it, and the finally
/// block reattaches it even when listing throws.
/// </summary>
public static SIl i(SMM.Pz lister,Seh connection,SeV listener,String folder) {
      lister.cH(null);
      SIl items;
      int count;
      String name;String path;
      int index;
      bool isFolder;
      long size;long modified;
      SIl result;
      try{
      // The folder gets a trailing slash for joining names and a leading one for the lister; e.g.
      // "data" becomes "data/" here and "/data/" on the lister.
      folder = folder.EndsWith(
      "/") ? folder:(folder + "/");
      lister.co(folder.StartsWith(
      "/") ? folder:("/" + folder));
      lister.Bc();
      count = lister.BB();
      // When the listing holds exactly one entry and pO.z matches that entry's name plus a slash
      // against the folder itself, the result is an empty list.
      bool check = count != 1 || !pO.z(folder,
      lister.ca(0) + "/",true);
      if ( check ) {
      items = Sen.K(connection);
      index = 0;
      while ( index < count ){
      name = lister.ca(index);
      isFolder = lister.cy(index);
      // Folder entries get a trailing slash so their path can be listed again; files keep the
      // plain joined path.
      path = folder + name;
      check = !isFolder;
      if ( !(check) ) {
      path += ((string)"/");
      }
      // A blank size or modified value becomes -1 to mark it as unknown.
      size = !pO.YF(lister.cN(index)) ? AG.w(lister.cN(index)).nb():-1;
      modified = !pO.YF(lister.ce(index)) ? AG.w(lister.ce(index)).nb():-1;
      items.Add(new SeS(connection.Y(),path,name,!(isFolder),size,modified));
      index++;
      }
      } else {
      items = Sen.K(connection);
      }
      } finally{
      lister.cH(listener);
      }
      result = items;
      return result;
     }
/// <summary>
/// Deletes a file: G sets folder and name from the path with one trailing slash removed, and the
/// listener is attached before BJ runs.
/// </summary>
public static void i(SMM.Pz lister,SeV listener,SeS file) {
      try{
      SMM.G(lister,SMM.p(file.S()));
      lister.cH(listener);
      lister.BJ();
      } catch ( Exception ex ) {
      // An error whose lowercased text contains "please specify a remote file" is reported as a
      // missing remote file; any other error is rethrown with only its message.
      bool notFound = !pO.Fh(ex).ToLower().Contains(
      "please specify a remote file");
      if ( !(notFound) ) {
      throw new Af("","Remote file was not found.");
      }
      throw new Af("",pO.Fh(ex));
      }
     }
/// <summary>
/// Splits a path at its last slash; e.g. "a/b/c.txt" gives folder "/a/b" and name "c.txt", "dir/"
/// gives folder "/dir" and an empty name, and "c.txt" gives folder "/".
/// </summary>
public static void G(SMM.Pz lister,String path) {
      String folder = "/";
      String name = path;
      int slash;
      bool check = !path.Contains(
      "/");
      if ( !(check) ) {
      slash = path.LastIndexOf(
      "/");
      folder = cuZ.m(path,0,slash);
      name = slash + 1 == path.Length ? "":cuZ.l(path,slash + 1);
      }
      check = folder.StartsWith(
      "/");
      if ( !(check) ) {
      folder = ((string)"/") + folder;
      }
      lister.co(folder);
      lister.cr(name);
     }
/// <summary>
/// Configures the firewall only when firewall_server is set. BM runs before host and port are
/// applied, and the password is set only together with a non-blank user.
/// </summary>
public static void A(SMM.eb target,Seh connection) {
      String server = connection.K(
      "firewall_server");
      int port;
      String user;String password;String type;
      bool check = pO.YF(server);
      if ( !(check) ) {
      port = connection.h(
      "firewall_port",0);
      user = connection.K(
      "firewall_user");
      password = connection.K(
      "firewall_password");
      type = connection.Y(
      "firewall_type","");
      target.BM();
      target.Fc(server);
      target.Ft(port);
      check = pO.YF(user);
      if ( !(check) ) {
      target.FP(user);
      target.FB(password);
      }
      // firewall_type none, tunnel, socks4 and socks5 map to 0 to 3 as matched by cuZ.U; any other
      // value, including the empty default, leaves the type unset.
      check = !cuZ.U(type,
      "none");
      if ( !(check) ) {
      target.FF(
      (int)0);
      } else {
      check = !cuZ.U(type,
      "tunnel");
      if ( !(check) ) {
      target.FF(
      (int)1);
      } else {
      check = !cuZ.U(type,
      "socks4");
      if ( !(check) ) {
      target.FF(
      (int)2);
      } else {
      check = !cuZ.U(type,
      "socks5");
      if ( !(check) ) {
      target.FF(
      (int)3);
      }}}}
      }
     }
/// <summary>
/// UseInternalSecurityAPI wins over UseManagedSecurityAPI, so at most one is sent. Verbosity is
/// forwarded as LogLevel through G only when it is 0 or higher.
/// </summary>
public static void i(SMM.ei target,Seh connection) {
      int level;
      bool check = !pO.QH(connection.K(
      "UseInternalSecurityAPI"),false);
      if ( !(check) ) {
      target.cW(
      "UseInternalSecurityAPI=true");
      } else {
      check = !pO.QH(connection.K(
      "UseManagedSecurityAPI"),false);
      if ( !(check) ) {
      target.cW(
      "UseManagedSecurityAPI=true");
      }}
      level = pO.Qw(connection.K(
      "Verbosity"),-1);
      check = level <= -1;
      if ( !(check) ) {
      target.cW(((string)"LogLevel=") + G(level));
      }
     }
/// <summary>
/// The server certificate comes from SSLServerCert, falling back to SSLCert; "*" accepts any server
/// certificate instead of loading one.
/// </summary>
public static void h(SMM.eA target,Seh connection) {
      String serverCert = pO.Qf(connection.K(
      "SSLServerCert"),connection.K(
      "SSLCert"));
      bool loaded;
      Exception error;
      int certType;
      String clientCert;String certPassword;String certSubject;
      bool check = pO.YF(serverCert);
      if ( !(check) ) {
      check = !serverCert.Equals(
      "*");
      if ( !(check) ) {
      target.cW(
      "AcceptAnyServerCert=true");
      } else {
      loaded = true;
      // When pO.h holds, the value is first loaded with cs; if that fails, it is retried as an
      // encoded store of type 9. In either case it is also sent as SSLServerCACerts. Each failure
      // is logged at level 4 when a logger exists and is then ignored, so configuration continues.
      check = !pO.h(serverCert);
      if ( !(check) ) {
      try{
      target.cs(serverCert);
      } catch ( Exception ex ) {
      error = ex;
      loaded = false;
      check = connection.R() == null;
      if ( !(check) ) {
      connection.R().N(
      (int)4,"[FTP]","[SSL |Certif] SSLServerCert File: " + pO.Fh(error),"SSL ","Certif");
      }
      }
      }
      check = loaded;
      if ( !(check) ) {
      try{
      target.WD(
      (int)9,pO.QG(serverCert,false),"","*");
      } catch ( Exception ex ) {
      error = ex;
      check = connection.R() == null;
      if ( !(check) ) {
      connection.R().N(
      (int)4,"[FTP]","[SSL |Certif] SSLServerCert Encoded: " + pO.Fh(error),"SSL ","Certif");
      }
      }
      }
      try{
      target.cW(
      "SSLServerCACerts=" + pO.QG(serverCert,false));
      } catch ( Exception ex ) {
      error = ex;
      check = connection.R() == null;
      if ( !(check) ) {
      connection.R().N(
      (int)4,"[FTP]","[SSL |Certif] SSLServerCACert: " + pO.Fh(error),"SSL ","Certif");
      }
      }
      }
      }
      // A client certificate is applied only when SSLClientCert is set. A type that pO.jO maps to
      // -1 aborts with an error, and the password and subject default to empty and "*".
      check = pO.YF(connection.K(
      "SSLClientCert"));
      if ( !(check) ) {
      certType = pO.jO(connection.K(
      "SSLClientCertType"));
      clientCert = connection.K(
      "SSLClientCert");
      certPassword = connection.Y(
      "SSLClientCertPassword","");
      certSubject = connection.Y(
      "SSLClientCertSubject","*");
      check = !(certType == -1);
      if ( !(check) ) {
      throw new Af("","The SSLClientCertType value \'" + connection.K(
      "SSLClientCertType") + "\' is invalid.");
      }
      target.WI(certType,clientCert,certPassword,certSubject);
      }
     }
/// <summary>
/// Explicit proxy values apply only when proxy_server is set and proxy_auto is not "true", compared
/// after lowercasing. Auto mode instead enables Fg and turns off RaiseProxyReadErrors.
/// </summary>
public static void m(SMM.eH target,Seh connection) {
      String sslType = "auto";
      String server = connection.K(
      "proxy_server");
      String auto = connection.Y(
      "proxy_auto","false").ToLower();
      String user;String password;String authToken;String authScheme;String proxySslType;
      bool check = pO.YF(server) || auto.Equals(
      "true");
      if ( !(check) ) {
      user = connection.K(
      "proxy_user");
      password = connection.K(
      "proxy_password");
      authToken = connection.K(
      "proxy_authtoken");
      authScheme = connection.K(
      "proxy_authscheme");
      proxySslType = connection.K(
      "proxy_ssltype");
      check = proxySslType == null;
      if ( !(check) ) {
      sslType = proxySslType;
      }
      target.eL(server,connection.h(
      "proxy_port",0));
      check = pO.YF(authScheme);
      if ( !(check) ) {
      target.FQ(authScheme.ToUpper());
      }
      check = pO.YF(user);
      if ( !(check) ) {
      target.cL(user);
      }
      check = pO.YF(password);
      if ( !(check) ) {
      target.FX(password);
      }
      check = pO.YF(authToken);
      if ( !(check) ) {
      target.cW(
      "ProxyAuthorization=" + authToken);
      }
      target.FZ(l(sslType));
      }
      check = !auto.Equals(
      "true");
      if ( !(check) ) {
      target.cW(
      "RaiseProxyReadErrors=false");
      target.Fg(
      (bool)true);
      }
     }
/// <summary>
/// Verbosity 1 or less gives 0, 2 gives 1, and 3 or more gives 3.
/// </summary>
public static int G(int verbosity) {
      int level;
      bool check = verbosity > 1;
      if ( !(check) ) {
      level = 0;
      } else {
      check = !(verbosity == 2);
      if ( !(check) ) {
      level = 1;
      } else {
      level = 3;
      }}
      return level;
     }
/// <summary>
/// Log level 0 or less gives 1, 1 gives 2, and anything higher gives 3.
/// </summary>
public static int q(int logLevel) {
      int level;
      bool check = logLevel > 0;
      if ( !(check) ) {
      level = 1;
      } else {
      check = !(logLevel == 1);
      if ( !(check) ) {
      level = 2;
      } else {
      level = 3;
      }}
      return level;
     }
/// <summary>
/// Writes an FTP line at level 3, labelled Client for direction 0, Server for 1 and Info otherwise;
/// e.g. direction 1 with "OK" logs "Server: OK".
/// </summary>
public static void A(String logFile,int direction,String message) {
      String kind = ((string)"Info");
      bool check = !(direction == 0);
      if ( !(check) ) {
      kind = ((string)"Client");
      } else {
      check = !(direction == 1);
      if ( !(check) ) {
      kind = ((string)"Server");
      }}
      An.f(logFile).m(
      (int)3,kind + ((string)": ") + message,((string)"FTP"),null);
     }
/// <summary>
/// Drops request bodies when hidingrequest is on and response bodies when hidingreponse is on. Info
/// and header entries always go through pO.o with the sensitive list, request bodies only with
/// encodingsensitivepostdata, and response bodies only with encodingsensitiveattributes. Af errors
/// are swallowed so logging cannot fail the caller.
/// </summary>
public static void n(Seh connection,JQl<String>sensitiveParams,String logFile,int logLevel,
String message,String logType) {
      try{
      bool hideRequest = pO.QH(connection.U(
      "hidingrequest"),false);
      bool hideResponse = pO.QH(connection.U(
      "hidingreponse"),false);
      bool encodeAttributes;bool encodePostData;bool mask;
      bool check = (!hideRequest || !pO.QN(logType,
      "RequestBody")) && (!hideResponse || !pO.QN(logType,
      "ResponseBody"))
      ;
      if ( !(check) ) {
      return;
      }
      encodeAttributes = pO.QH(connection.U(
      "encodingsensitiveattributes"),false);
      encodePostData = pO.QH(connection.U(
      "encodingsensitivepostdata"),false);
      check = pO.QN(logType,
      "Info") || pO.QN(logType,
      "RequestHeaders") || pO.QN(logType,
      "ResponseHeaders") || (pO.QN(logType,
      "RequestBody") && encodePostData) || (pO.QN(logType,
      "ResponseBody") && encodeAttributes);
      mask = check;
      check = !mask;
      if ( !(check) ) {
      message = pO.o(sensitiveParams,message,null,false);
      }
      An.f(logFile).m(q(logLevel),message,((string)"HTTP"),null);
      } catch ( Af) {
      }
     }
/// <summary>
/// A blank sensitiveurlparams yields an empty list rather than null.
/// </summary>
public static JQl<String>O(Seh connection) {
      JQl<String>result;
      bool check = pO.YF(connection.K(
      "sensitiveurlparams"));
      if ( !(check) ) {
      result = pO.FU(pO.bE(connection.K(
      "sensitiveurlparams"),((string)",")));
      } else {
      result = new JQl<String>();
      }
      return result;
     }
/// <summary>
/// Case-insensitive: auto 0, always 1, never 2, tunnel 3; any other value falls back to 0.
/// </summary>
private static int l(String sslType) {
      sslType = sslType.ToLower();
      int result;
      bool check = !sslType.Equals(
      "auto");
      if ( !(check) ) {
      result = 0;
      } else {
      check = !sslType.Equals(
      "always");
      if ( !(check) ) {
      result = 1;
      } else {
      check = !sslType.Equals(
      "never");
      if ( !(check) ) {
      result = 2;
      } else {
      check = !sslType.Equals(
      "tunnel");
      if ( !(check) ) {
      result = 3;
      } else {
      result = 0;
      }}}}
      return result;
     }
/// <summary>
/// Removes a single trailing slash, e.g. "a/b/" becomes "a/b".
/// </summary>
public static String p(String path) {
      String result = path.EndsWith(
      "/") ? cuZ.m(path,0,path.Length - 1):path;
      return result;
     }
public SMM() { }
/// <summary>
/// co and cr set the working folder and file name, Bc fills a listing whose entries are read by
/// index from 0 to BB() - 1, and cH swaps the event listener.
/// </summary>
internal interface Pz {
void BJ();
void BF();
void cD(cIZ output);
void cI(cIZ input);
void cH(Object listener);
void Bc();
int BB();
bool cy(int index);
String ca(int index);
String cN(int index);
String ce(int index);
void co(String folder);
void cr(String name);
void Bt();
void Dispose();
}
/// <summary>
/// cs and WD set the server certificate, and WI sets the client certificate.
/// </summary>
internal interface eA:SMM.ei {
void WI(int storeType,String store,String password,String subject);
void cs(byte[] certificate);
void cs(String certificate);
void WD(int storeType,String store,String password,String subject);
}
internal interface eH:SMM.ei {
void eL(String host,int port);
void FQ(String scheme);
void cL(String user);
void FX(String password);
void FZ(int sslType);
void Fg(bool autoDetect);
}
internal interface eb {
void BM();
void Fc(String host);
void Ft(int port);
void FP(String user);
void FB(String password);
void FF(int firewallType);
}
/// <summary>
/// Takes a raw "Name=value" setting for options without a dedicated setter.
/// </summary>
internal interface ei {
String cW(String setting);
}
}
}
