/*
 * Read-only storage adapter over HTTP. The constructor registers the JSON paths for the error
 * message and the exception name. Fr downloads a file with a GET built from baseUrl and the file
 * path, and Fv lists a folder through SIc. Copy, move and upload always throw pS, and Bk and yI
 * reach the listener only when one is set.
 */
using System;
namespace rxo220u {
internal sealed class SMV:SMQ,IX {
private readonly Seh connection;
private readonly SeV listener;
private readonly String baseUrl;
internal SMV(Seh conn,SeV eventListener) {
      connection = conn;
      cOA parser = connection.j();
      String[] paths = new String[1];
      paths[0] = "/json/RemoteException/message";
      string[] messagePaths = paths;
      paths = new String[1];
      paths[0] = "/json/RemoteException/exception";
      pO.fX(parser,messagePaths,paths);
      this.baseUrl = conn.w("baseUrl");
      listener = eventListener;
     }
public static Sec[] E() {
      Sec[] result;
      Sec[] types = new Sec[2];
      types[0] = (Sec)25;
      types[1] = (Sec)26;
      result = types;
      return result;
     }
public void Fr(SeS file) {
      SnO url = new SnO();
      url.d(connection.x(),(OperationNames.WebHdfsOperation)0);
      url.f(this.baseUrl);
      url.x(file.S());
      url.q(new String[0],new String[0]);
      SB request = new SB(connection.j());
      request.lx(url.n());
      request.dW(null);
      // The value 10,000,000 passed to ly matches the TransferredDataLimit that SMt sends.
      request.ly(10000000);
      ct client = new ct(request);
      client.d((cl)listener);
      try{
      client.G(
      "GET");
      }
finally{
      // client.j() runs whether or not the GET throws.
      client.j();
      }
     }
public SIl Fv(SeS folder) {
      SIc lister = new SIc();
      SIl items = lister.p(connection,folder.S(),this.baseUrl);
      return items;
     }
public void Bk() {
      bool noListener = listener == null;
      if ( !(noListener) ) {
      listener.w();
      }
     }
public bool Fu(SeS file) {
      throw new pS(
      "The 'MOVE' operation is not supported for this storage.");
     }
public void NP(SeS source,SeS target) {
      throw new pS(
      "The 'COPY' operation is not supported for this storage.");
     }
public void NQ(SeS source,SeS target) {
      throw new pS(
      "The 'MOVE' operation is not supported for this storage.");
     }
public void Ng(SeS file,cIZ data) {
      throw new pS(
      "The 'UPLOAD' operation is not supported for this storage.");
     }
public void yI() {
      bool noListener = listener == null;
      if ( !(noListener) ) {
      listener.O();
      }
     }
}
}
