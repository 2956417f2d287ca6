/*
 * Provides shared plumbing for HTTP calls driven by the settings in a ProcedureSession, plus small
 * string and list helpers. A subclass calls SetRequestContext first, because BuildUrl, SendRequest
 * and ExecuteQuery all read settings through Context. SendRequest sends name=value form parameters
 * with the given method and hands the response to a ResponseBodyCollector. ExecuteQuery posts a
 * statement to the query or analytics endpoint and passes the reply to an IResponseSink. Both
 * clear PendingError before sending and raise it afterwards as a ComparisonException.
 */
using System;
using System.Text;

namespace App.Counters {
/// <summary>
/// Immutable record of one child path found by ChildTableParser: the derived field name, the
/// bracket path of its parent, and whether it came from an array rather than from an object inside
/// one.
/// </summary>
internal class ChildPathInfo : System.Object {
   public readonly string FieldPath;
   public readonly string ParentPath;
   public readonly bool IsArray;
   public ChildPathInfo(string fieldPath, string parentPath, bool isArray) {
      this.FieldPath = fieldPath;
      this.ParentPath = parentPath;
      this.IsArray = isArray;
   }
}

internal class RestRequestBase : System.Object {
   protected internal ProcedureSession Context;
   /// <summary>
   /// Cleared at the start of each request and checked in the finally block. A ComparisonException
   /// here is rethrown as it is; anything else is wrapped with an "Error when contacting server"
   /// message.
   /// </summary>
   protected internal System.Exception PendingError;
   protected internal void SetRequestContext(ProcedureSession pl) {
      this.Context = pl;
   }
   protected internal string BuildUrl(string servicePort, string servicePortSSL, string path, string propsKey) {
      string server = this.Context.YG("Server");
      bool useSsl = KeywordValidator.tG(this.Context.YG("UseSSL"), false);
      string port = useSsl ? servicePortSSL : servicePort;
      string serverSpecificPort = this.Context.YG(propsKey);
      string protocol = useSsl ? "https://" : "http://";
      return KeywordValidator.ji(serverSpecificPort) ? protocol + server + ":" + port + path : KeywordValidator.iu(serverSpecificPort) ? protocol + server + ":" + serverSpecificPort + path : serverSpecificPort.EndsWith("/") ? serverSpecificPort.Substring(0, serverSpecificPort.Length - 1) + path : serverSpecificPort + path;
   }
   protected internal void SendRequest(string meth, string path, ItemList<string> paramNames, ItemList<string> paramValues, ResponseBodyCollector cons) {
      bool isGET = KeywordValidator.tw(meth, "get");
      StringBuilder sb = new StringBuilder();
      // Builds name=value pairs joined by "&", with each value passed through jd. paramValues must
      // hold at least as many items as paramNames, and a null paramNames leaves the string empty.
      if (paramNames != null) {
         for(int i = 0; i < paramNames.GetCount(); i++) {
            if (sb.Length > 0) {
               sb.Append("&");
            }
            sb.Append(paramNames.ItemAt(i));
            sb.Append("=");
            sb.Append(KeywordValidator.jd(paramValues.ItemAt(i)));
         }
      }
      HttpConnection conx = new HttpConnection(this.Context.TR(), EntityResolver.KA(this.Context));
      if (!isGET) {
         conx.ht("application/x-www-form-urlencoded");
      }
      string wcp = BuildUrl("8091", "18091", path, "WebConsolePort");
      conx.WI(wcp);
      conx.WW(false);
      string user = this.Context.YG("user");
      string cfg = this.Context.YG("CredentialsFile");
      // Credentials are read from the file only when ji reports the user setting but not
      // CredentialsFile. The text from B is parsed at path "/" into a CredentialsCapture, and the
      // pair is applied only when ji reports neither part.
      if (KeywordValidator.ji(user) && !KeywordValidator.ji(cfg)) {
         string path1 = KeywordValidator.B(cfg);
         CredentialsCapture h2 = new CredentialsCapture();
         PathSplitter p = new PathSplitter(this.Context);
         p.D(h2);
         p.L(true);
         p.j("/");
         p.v(path1);
         p.F();
         this.Context.Tc().fs("*");
         if (!KeywordValidator.ji(h2.User) && !KeywordValidator.ji(h2.Password)) {
            conx.WL(h2.User);
            conx.AQ(h2.Password);
         }
      }
      // Below verbosity 3, the connection is given DebugBufferSize through WO.
      int verbosity = KeywordValidator.ty(this.Context.YG("verbosity"), 0);
      if (verbosity < 3) {
         conx.WO(DebugBufferSize);
      }
      HttpExecutor ri = new HttpExecutor(conx);
      ri.C((RequestOptions) cons);
      ri.L(sb.ToString());
      PendingError = null;
      try {
         // A method other than get, post, put or delete sends nothing but still runs the finally
         // block.
         if (isGET) {
            ri.y();
         }
         else if (KeywordValidator.tw(meth, "post")) {
            ri.S();
         }
         else if (KeywordValidator.tw(meth, "put")) {
            ri.I();
         }
         else if (KeywordValidator.tw(meth, "delete")) {
            ri.A();
         }
      }
      finally {
         // The collector's own error is raised first, so it takes precedence over PendingError.
         cons.ThrowIfError();
         ri.F();
         if (PendingError != null) {
            if (PendingError is ComparisonException) {
               throw (ComparisonException) PendingError;
            }
            else {
               throw new ComparisonException("Couchbase", "Error when contacting server: " + KeywordValidator.Mq(PendingError), PendingError);
            }
         }
      }
   }
   protected internal void ExecuteQuery(string mst, IResponseSink cons) {
      // Any CouchbaseService value other than "n1ql" selects the analytics endpoint below.
      bool useN1QL = KeywordValidator.tw(this.Context.YG("CouchbaseService"), "n1ql");
      bool supportsPretty = KeywordValidator.tG(this.Context.YG("ServerSupportsPretty"), true);
      // Parameters are written in a fixed order, each followed by "&", with statement last so the
      // body never ends in "&". For example, with pretty support and no optional settings the body
      // is "pretty=false&signature=false&metrics=false&statement=" followed by the encoded
      // statement.
      StringBuilder requestBody = new StringBuilder();
      if (supportsPretty) {
         requestBody.Append("pretty=false&");
      }
      requestBody.Append("signature=false&metrics=false&");
      string credentialsFile = this.Context.YG("CredentialsFile");
      if (!KeywordValidator.ji(credentialsFile)) {
         string pp = KeywordValidator.jd(Sji.u(this.Context, credentialsFile, 2));
         requestBody.Append("creds=").Append(pp).Append("&");
      }
      string queryTimeout = this.Context.YG("QueryExecutionTimeout");
      // A QueryExecutionTimeout of "-1" is handled like an unset value, and no timeout parameter
      // is sent.
      if (! (KeywordValidator.ji(queryTimeout) || queryTimeout.Equals("-1"))) {
         requestBody.Append("timeout=").Append(KeywordValidator.jd(queryTimeout)).Append("&");
      }
      string transactionTimeout = this.Context.YG("TransactionTimeout");
      if (!KeywordValidator.ji(transactionTimeout)) {
         requestBody.Append("txtimeout=").Append(KeywordValidator.jd(transactionTimeout)).Append("&");
      }
      string transactionDurability = this.Context.YG("TransactionDurability");
      if (!KeywordValidator.ji(transactionDurability)) {
         requestBody.Append("durability_level=").Append(KeywordValidator.jd(transactionDurability)).Append("&");
      }
      string transactionId = this.Context.YG("transactionid");
      if (!KeywordValidator.ji(transactionId)) {
         requestBody.Append("txid=").Append(KeywordValidator.jd(transactionId)).Append("&");
      }
      string transactionSeq = this.Context.YG("transactionseq");
      if (!KeywordValidator.ji(transactionSeq)) {
         requestBody.Append("").Append(KeywordValidator.jd(transactionSeq)).Append("&");
      }
      string transactionImplicit = this.Context.YG("transactionimplicit");
      if (!KeywordValidator.ji(transactionImplicit)) {
         requestBody.Append("tximplicit=").Append(KeywordValidator.jd(transactionImplicit)).Append("&");
      }
      requestBody.Append("statement=").Append(KeywordValidator.jd(mst));
      HttpConnection conn = new HttpConnection(this.Context.TR(), EntityResolver.KA(this.Context));
      conn.ht("application/x-www-form-urlencoded");
      string path;
      if (useN1QL) {
         path = BuildUrl("8093", "18093", "/query/service", "N1QLPort");
      }
      else {
         path = BuildUrl("8095", "18095", "/analytics/service", "AnalyticsPort");
      }
      conn.WI(path);
      int verbosity = KeywordValidator.ty(this.Context.YG("verbosity"), 0);
      if (verbosity < 3) {
         conn.WO(DebugBufferSize);
      }
      conn.WW(false);
      HttpExecutor req = new HttpExecutor(conn);
      req.N(cons);
      req.L(requestBody.ToString());
      PendingError = null;
      // Unlike SendRequest, this does not check the sink's own errors; only PendingError is raised
      // here.
      try {
         req.S();
      }
      finally {
         req.F();
         if (PendingError != null) {
            if (PendingError is ComparisonException) {
               throw (ComparisonException) PendingError;
            }
            else {
               throw new ComparisonException("Couchbase", "Error when contacting server: " + KeywordValidator.Mq(PendingError), PendingError);
            }
         }
      }
   }
   /// <summary>
   /// Throws when ji reports the setting. For example, RequireSetting("CreateBucket", "name") fails
   /// with "CreateBucket requires a name".
   /// </summary>
   protected internal void RequireSetting(string errorMessage, string propName) {
      bool required = KeywordValidator.ji(this.Context.YG(propName));
      if (required) {
         throw new ComparisonException("Couchbase", errorMessage + " requires a " + propName);
      }
   }
   public static string EncodeValue(string s) {
      string quoted = KeywordValidator.jd(s);
      return quoted;
   }
   /// <summary>
   /// Returns the input unchanged when jM throws a ComparisonException; other exceptions pass
   /// through.
   /// </summary>
   public static string TryUnescape(string s) {
      try {
         return KeywordValidator.jM(s);
      }
      catch (ComparisonException) {
         return s;
      }
   }
   /// <summary>
   /// An empty list is left as it is instead of removing at index -1.
   /// </summary>
   public static void RemoveLast<T>(ItemList<T> a) {
      if (a.GetCount() == 0) {
         return;
      }
      a.RemoveAt(a.GetCount() - 1);
   }
   /// <summary>
   /// Puts delim only between items, so a, b, c with ", " gives "a, b, c" and an empty list gives
   /// "". A null item appends nothing but still gets its delimiter.
   /// </summary>
   public static string JoinWithSeparator(ItemList<object> names, string delim) {
      StringBuilder sb = new StringBuilder();
      using (StringEnumerator<object> it = names.GetIterator()) {
         while (it.MoveNext()) {
            object name = it.Current;
            if (sb.Length > 0) {
               sb.Append(delim);
            }
            sb.Append(name);
         }
      }
      string nameGuts = sb.ToString();
      return nameGuts;
   }
   public static bool IsQuoted(string v) {
      // Needs at least two characters, so a lone '"' is not quoted while two quote characters are.
      bool isQuoted = v.Length >= 2 && v[0] == '"' && v[ v.Length - 1 ] == '"';
      return isQuoted;
   }
   /// <summary>
   /// isQuoted may be null. Otherwise its first slot receives whether val was quoted, and only
   /// quoted values go through xm.
   /// </summary>
   public static string UnquoteValue(string val, bool[] isQuoted) {
      bool ackQuoted = IsQuoted(val);
      if (isQuoted != null) {
         isQuoted[0] = ackQuoted;
      }
      string result = ackQuoted ? KeywordValidator.xm(val, true) : val;
      return result;
   }
   /// <summary>
   /// Retypes the numeric column types integer, long and double to string and leaves other types
   /// untouched. op.g must return non-null for name, or Equals throws.
   /// </summary>
   public static void EnsureStringType(string name, ColumnRegistry op) {
      string type = op.g(name);
      bool isNumeric = type.Equals("integer") || type.Equals("long") || type.Equals("double");
      if (isNumeric) {
         op.L(name, "string");
      }
   }
   /// <summary>
   /// Fixed tag keys; IsChildTableTag is the only one without the "other:" prefix.
   /// </summary>
   public static readonly string FlavorExprTag = "other:FlavorExpr";
   public static readonly string FlavorValueTag = "other:FlavorValue";
   public static readonly string FieldTag = "other:Field";
   public static readonly string PathSpecTag = "other:PathSpec";
   public static readonly string IsChildTableTag = "@ischildtable";
   public static readonly string ChildPathTag = "other:ChildPath";
   public static readonly string IsArrayTag = "other:IsArray";
   /// <summary>
   /// Size passed to WO by both SendRequest and ExecuteQuery when verbosity is below 3.
   /// </summary>
   private static readonly int DebugBufferSize = 2048;
}
}
