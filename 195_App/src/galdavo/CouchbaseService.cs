/*
 * Holds the shared code for talking to the server over HTTP. dEK is a small read-only record. dEF
 * keeps the current connection in dfw, set through w, and builds every request from settings read
 * with yU. u turns Server, UseSSL and a port or base-URL setting into a URL. P sends form-encoded
 * admin requests through a dEy handler, and R posts query statements through a dc handler; both
 * throw any failure left in f once the request is done. w must be called before u, P or R, because
 * all three read dfw. The static helpers check quoting, join lists, drop a list's last item and
 * retype numeric columns.
 */
using System;

namespace galdavo
{
  internal class dEK {
    ////////////
    // Fields //
    ////////////
    public readonly
    string K;
    public readonly
    string E;
    public readonly
    bool F;

    ////////////////
    // Contructor //
    ////////////////
    public dEK (string name, string expression, bool flag) {
      K = name;
      this.E = expression;
      F = flag;
    }
  }

  ///////////
  // Class //
  ///////////
  internal class dEF {
    // FLAVOR PATHSPECS
    public static readonly
    string b = "other:FlavorExpr";
    public static readonly
    string H = "other:FlavorValue";
    public static readonly
    string dfu = "other:Field";
    public static readonly
    string r = "other:PathSpec";
    public static readonly
    string T = "@ischildtable";
    public static readonly
    string W = "other:ChildPath";
    public static readonly
    string x = "other:IsArray";

    /// <summary>
    /// 2 * 1024 = 2048; P and R pass it to request.@is only when verbosity is below 3.
    /// </summary>
    private static readonly
    int BufferSize = 2 * 1024;

    /// <summary>
    /// Connection whose settings u, P and R read through yU; it stays null until w is called.
    /// </summary>
    protected internal
    ISW dfw;
    /// <summary>
    /// Failure slot that P and R clear to null before sending. If it is non-null afterwards, it is
    /// thrown as is when it is an Fm and wrapped in a new Fm otherwise.
    /// </summary>
    protected internal 
    System.Exception f;

    protected internal
    void w (ISW connection) {
      dfw = connection;
    }

    //gets the protocol, server, port and postfix and builds the url
    protected internal
    string u (
      string httpPort,
      string httpsPort,
      string path,
      string portProperty
    ) {
      string server = dfw.yU("Server");
      bool useSsl = xF.NV(dfw.yU("UseSSL"), false);
      // The default port follows useSsl: httpPort such as "8091" when it is false, httpsPort such
      // as "18091" when it is true.
      string port = useSsl ? httpsPort : httpPort;
      string configured = dfw.yU(portProperty);
      string scheme = useSsl ? "https://" : "http://";

      string url;
      bool hasSetting = !xF.xu(configured);
      if (!hasSetting) {
        url = scheme + server + ":" + port + path;
      }
      else {
        // When xF.xj accepts the configured value, it replaces only the port; otherwise the value
        // is taken as a whole base URL and path is appended to it.
        bool isPort = xF.xj(configured);
        if (isPort) {
          url = scheme + server + ":" + configured + path;
        }
        else {
          bool endsWithSlash = configured.EndsWith("/");
          // A value ending in "/" is passed through dIV.Q with length Length-1 before path is
          // appended; any other value is used whole.
          if (endsWithSlash) url = (dIV.Q (configured,0,configured.Length-1) + path);
          else url = configured + path;
        }
      }
      
      return url;
    }

    // method: GET, POST, PUT or DELETE
    protected internal
    void P (string method, string path, bOy<string> names, bOy<string> values, dEy handler) {
      bool useSsl = xF.NV(dfw.yU("UseSSL"), false);
      bool isGet = xF.No(method, "get");
      ddI body = new ddI();

      int index;
      // names and values are read pairwise by the same index, so values needs at least names.ty()
      // items; a null names list leaves the body empty.
      if (names != null) {
        for (index = 0; index < names.ty(); ++index) {
          // The "&" goes only before pairs after the first, so names [a, b] give "a=...&b=...",
          // with each value run through xF.sx.
          if (body.Q() > 0) {
            body.sF ("&");
          }
          body.sF (names.lG(index));
          body.sF ("=");
          body.sF(xF.sx(values.lG(index)));
        }
      }

      dq request = new dq(dfw.sh(), WP.yH(dfw));
      // Only non-GET requests declare the form-encoded content type, although the body string is
      // handed to client.L for every method.
      if (!isGet) {
        request.yh ("application/x-www-form-urlencoded");
      }

      // Admin calls use the WebConsolePort setting, otherwise port 8091 or 18091.
      string url = u("8091", "18091", path, "WebConsolePort");
      request.iB (url);
      request.iU (false);

      string user, credentialsFile, credentialsPath;
      user = dfw.yU("user");
      credentialsFile = dfw.yU("CredentialsFile");
      // The credentials file is read only when xF.xu holds for user and fails for CredentialsFile;
      // in every other case no credentials are set here.
      bool flag = !xF.xu(user) || xF.xu(credentialsFile);
      if (!flag) {
        credentialsPath = xF.L(credentialsFile);
        dEx credentials = new dEx();
        uF reader = new uF(dfw);
        reader.I((mW) credentials);
        reader.A(true);
        reader.j("/");
        reader.k(credentialsPath);
        reader.c();
        dfw.sq().Wp("*");
        // The parsed credentials are applied only when neither credentials.k nor credentials.F is
        // caught by xF.xu.
        flag = xF.xu(credentials.k) || xF.xu(credentials.F);
        if (!flag) {
          request.@in(credentials.k);
          request.Jp(credentials.F);
        }
      }

      // At verbosity 3 or above, the 2048 buffer size is not set.
      int verbosity = xF.NG(dfw.yU("verbosity"), 0);
      flag = (verbosity < 3);
      if (flag) {
        request.@is(BufferSize);
      }

      db client = new db(request);
      client.M((Iq)handler);

      client.L (body.ToString());
      f = null;
      
      try {
        // The method is matched with xF.No against get, post, put and delete in that order; a
        // method matching none sends nothing.
        if (isGet) {
          client.c();
        }
        else {
          flag = xF.No (method, "post");
          if (flag) {
            client.T();
          }
          else {
            flag = xF.No (method, "put");
            if (flag) {
              client.P();
            }
            else {
              flag = xF.No (method, "delete");
              if (flag) {
                client.o();
              }
            }
          }
        }
      }
      finally {
        // handler.k() runs first in the finally block and can throw the handler's stored error;
        // only after it returns do client.B() and the f check run.
        handler.k();
        client.B();
        flag = (f != null);
        if (flag) {
          flag = (f is Fm);
          if (flag) throw (Fm)f;
          else throw new Fm("Couchbase","Error when contacting server: "+xF.Pi(f),f);
        }
      }

    } //InternalSend

    protected internal
    void R (string statement, dc handler){
      bool isN1ql = xF.No(dfw.yU("CouchbaseService"), "n1ql");
      bool supportsPretty = xF.NV(dfw.yU("ServerSupportsPretty"), true);
      ddI body = new ddI();
      // pretty=false is sent unless ServerSupportsPretty turns it off;
      // signature=false&metrics=false is always sent.
      if (supportsPretty){
        body.sF ("pretty=false&");
      }

      body.sF ("signature=false&metrics=false&");
      string credentialsFile = dfw.yU("CredentialsFile");
      bool flag = !xF.xu (credentialsFile);
      string credentials;
      if (flag){
        // The CredentialsFile content is obtained through bbx.N with argument 2 and escaped by
        // xF.sx before being sent as creds.
        credentials = xF.sx(bbx.N(dfw, credentialsFile, 2));
        body.sF ("creds=").sF(credentials).sF ("&");
      }
      string timeout = dfw.yU("QueryExecutionTimeout");
      // A QueryExecutionTimeout of "-1" is handled like an empty one, so no timeout field is sent.
      flag = xF.xu (timeout) || timeout.Equals ("-1");
      if (! flag){
        body.sF ("timeout=").sF (xF.sx (timeout)).sF ("&");
      }

      // Each transaction setting below adds its own field only when xF.xu does not hold for it.
      // Every field ends in "&", so statement can always come last.
      string transactionTimeout = dfw.yU("TransactionTimeout");
      flag = xF.xu (transactionTimeout);
      if (! flag){
        body.sF ("txtimeout=").sF (xF.sx (transactionTimeout)).sF ("&");
      }

      string durability = dfw.yU("TransactionDurability");
      flag = xF.xu (durability);
      if (! flag){
        body.sF ("durability_level=").sF (xF.sx (durability)).sF ("&");
      }

      string transactionId = dfw.yU("transactionid");
      flag = xF.xu (transactionId);
      if (! flag){
        body.sF ("txid=").sF (xF.sx (transactionId)).sF ("&");
      }

      string transactionSeq = dfw.yU("transactionseq");
      flag = xF.xu (transactionSeq);
      if (! flag){
        body.sF ("").sF (xF.sx (transactionSeq)).sF ("&");
      }

      string transactionImplicit = dfw.yU("transactionimplicit");
      flag = xF.xu (transactionImplicit);
      if (! flag){
        body.sF ("tximplicit=").sF (xF.sx (transactionImplicit)).sF ("&");
      }

      // statement is appended last and with no trailing "&", so it closes the form body.
      body.sF ("statement=").sF (xF.sx (statement));

      dq request = new dq(dfw.sh(), WP.yH(dfw));
      request.yh ("application/x-www-form-urlencoded");

      string url;
      // The "n1ql" service posts to port 8093 or 18093 at /query/service, using the N1QLPort
      // setting; any other service posts to port 8095 or 18095 at /analytics/service, using
      // AnalyticsPort.
      if (isN1ql) {
        url = u("8093", "18093", "/query/service", "N1QLPort");
      } else {
        url = u("8095", "18095", "/analytics/service", "AnalyticsPort");
      }
      request.iB (url);

      int verbosity = xF.NG(dfw.yU("verbosity"), 0);
      flag = (verbosity < 3);
      if (flag){
        request.@is(BufferSize);
      }

      request.iU (false);

      db client = new db(request);
      client.S (handler);
      client.L (body.ToString());
      f = null;
      try {
        // Queries are always sent with client.T, the same call that P uses for "post".
        client.T();
      }
      finally {
        // There is no handler check here, unlike in P: client.B() runs first, and then f is thrown
        // if it is set.
        client.B();
        flag = (f != null);
        if (flag){
          flag = (f is Fm);
          if (flag) throw (Fm)f;
          else throw new Fm("Couchbase", "Error when contacting server: "+xF.Pi(f), f);
        }
      }
    }

    /// <summary>
    /// Guard for required settings. For example, o("Delete", "Bucket") throws "Delete requires a
    /// Bucket" when xF.xu holds for the Bucket setting.
    /// </summary>
    protected internal void o (string operation, string property){
      bool isSet = ! xF.xu(dfw.yU(property));
      if (!isSet){
        throw new Fm("Couchbase",operation+" requires a "+property);
      }
    }

    // escapes string for Query
    public static string L (string value){
      string escaped = xF.sx(value);
      return escaped;
    }

    public static string M(string value){
      // An Fm from xF.sM is swallowed, and the input is returned unchanged.
      try {
        string result = xF.sM(value);
        return result;
      }
      catch (Fm){
        return value;
      }
    }

    public static void V<R> (bOy<R> list){
      // Drops the last element; an empty list is left as it is, so RemoveAt is never called with
      // -1.
      bool isEmpty = (list.ty() == 0);
      if (isEmpty){
        return ;
      }
      list.RemoveAt(list.ty()-1);
    }

    public static string M (bOy<object> items, string separator){
      ddI builder = new ddI();
      dIq<object> iterator = items.w();
      try {
        while (iterator.MoveNext()){
          object item = iterator.get_Current();

          // The separator is written before an item only when builder.Q() is above zero.
          bool hasContent = builder.Q() > 0;
          if (hasContent){
            builder.sF (separator);
          }
          builder.sF(item);
        }
      }
      finally {
        // The iterator is disposed in the finally block when it implements IDisposable, even if
        // appending throws.
        System.IDisposable disposable = iterator as System.IDisposable;
        if (disposable != null){
          disposable.Dispose();
        }
      }
      string result = builder.ToString();
      return result;
    }

    public static bool X (string value){
      // At least two characters are needed. "\"a\"" and "\"\"" count as quoted, but a lone "\""
      // does not, because its first and last quote would be the same character.
      bool quoted = (value.Length >= 2 && value[0] == '\"' && value[value.Length-1] == '\"');
      return quoted;
    }

    public static string g (string value, bool[] wasQuoted){
      bool quoted = X(value);
      string result;
      // wasQuoted may be null; when it is given, its first slot receives the X result. Only quoted
      // values go through xF.xx.
      bool hasOutput = (wasQuoted != null);
      if (hasOutput){
        wasQuoted[0] = quoted;
      }
      if (quoted){
        result = xF.xx(value, true);
      }
      else {
        result = value;
      }
      return result;
    }

    public static void S (string column, PF types){
      string type = types.j(column);
      // The integer, long and double types are rewritten to string, and other types are left
      // alone. types.j must not return null, since Equals is called on its result.
      bool isNumeric = type.Equals("integer") || type.Equals("long") || type.Equals("double");
      if (isNumeric){
        types.X (column,"string");
      }
    }
  } // CouchbaseServiceUtilities

}
