/*
 * Static helpers that turn connection settings, parsed SQL filter trees and table metadata into
 * the item attributes, HTTP options, log lines, query strings and generated schema scripts used by
 * the rest of the provider. Connection settings read through Wu are copied onto an RSBItem by a()
 * or into a VJ options object by ao(), and both apply the same cookie, custom-header and intconfig
 * parsing rules. Filter trees of gXY binary predicates and gXf composites are searched by e, v,
 * FindValue and the IN-value collectors, while Q, S, z and n bind predicate sides into hY row
 * buffers. The schema writer X measures every column into a shared width table before writing any
 * line, so attributes line up. The only static state is the bid dictionary, filled once by the
 * static constructor.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Security.Permissions;
using System.Threading;
using System.Transactions;
using System.IO;
using System.IO.Compression;
using System.Security.Cryptography;
using System.Web;

using MelmeTro;

// Main class for utilities.
namespace dwo240f {
  partial class IO {
    /// <summary>
    /// Lookup from type designator text, in plain and xs:-prefixed spellings, to a CLR type; filled
    /// once by the static constructor and not written anywhere else in this class.
    /// </summary>
    static Dictionary<string, Type> bid;
    /// <summary>
    /// Runs once before IO is first used. The Dictionary uses its default case-sensitive comparer
    /// and every key is lower case, so a lookup in another casing misses unless the caller
    /// lower-cases first. Several spellings share one type: int, integer, xs:int and int32 all give
    /// Int32, and date and datetime both give DateTime.
    /// </summary>
    static IO() {
      bid = new Dictionary<string, Type>();
      bid["string"] = typeof(string);
      bid["int"] = typeof(int);
      bid["int16"] = typeof(int);
      bid["xs:int"] = typeof(int);
      bid["integer"] = typeof(int);
      bid["xs:integer"] = typeof(int);
      bid["int32"] = typeof(int);
      bid["long"] = typeof(long);
      bid["xs:long"] = typeof(long);
      bid["int64"] = typeof(long);
      bid["bool"] = typeof(bool);
      bid["xs:bool"] = typeof(bool);
      bid["boolean"] = typeof(bool);
      bid["xs:boolean"] = typeof(bool);
      bid["datetime"] = typeof(DateTime);
      bid["xs:datetime"] = typeof(DateTime);
      bid["date"] = typeof(DateTime);
      bid["xs:date"] = typeof(DateTime);
      bid["decimal"] = typeof(decimal);
      bid["xs:decimal"] = typeof(decimal);
      bid["numeric"] = typeof(decimal);
      bid["xs:numeric"] = typeof(decimal);
      bid["time"] = typeof(TimeSpan);
      bid["xs:time"] = typeof(TimeSpan);
      bid["double"] = typeof(double);
      bid["xs:double"] = typeof(double);
      bid["object"] = typeof(object);
      bid["type"] = typeof(Type);
    }

    #region Parameter functions.

    // Convert a type into a DbType.
    public static DbType Q(Type type) {
      // TimeSpan is tested before the switch because Type.GetTypeCode reports TypeCode.Object for
      // it, which would otherwise return DbType.Object instead of DbType.Time.
      if (type == typeof(TimeSpan))
        return DbType.Time;
      // Enums report their underlying type's code, so an int-based enum maps to DbType.Int32. A
      // null type gives TypeCode.Empty, and Char has no case here; both reach the default branch
      // and throw.
      switch (Type.GetTypeCode(type)) {
        case TypeCode.SByte:
          return DbType.SByte;
        case TypeCode.UInt16:
          return DbType.UInt16;
        case TypeCode.UInt32:
          return DbType.UInt32;
        case TypeCode.UInt64:
          return DbType.UInt64;
        case TypeCode.Object:
          return DbType.Object;
        case TypeCode.DBNull:
          return DbType.Object;
        case TypeCode.Boolean:
          return DbType.Boolean;
        case TypeCode.Byte:
          return DbType.Byte;
        case TypeCode.Int16:
          return DbType.Int16;
        case TypeCode.Int32:
          return DbType.Int32;
        case TypeCode.Int64:
          return DbType.Int64;
        case TypeCode.Single:
          return DbType.Single;
        case TypeCode.Double:
          return DbType.Double;
        case TypeCode.Decimal:
          return DbType.Decimal;
        case TypeCode.DateTime:
          return DbType.DateTime;
        case TypeCode.String:
          return DbType.String;
        default:
          throw new SystemException(hN.j("Invalid data type"));
      }
    }

    // Convert a DbType into a type designator.
    public static string c(DbType type) {
      // The mapping loses detail and is not the inverse of Q: SByte, Int16 and Int32 all become
      // "int", Byte and the two smaller unsigned types become "uint", and every DbType without a
      // case, such as Guid, Binary or Date, falls to "string".
      switch (type) {
        case DbType.SByte:
          return "int";
        case DbType.UInt16:
          return "uint";
        case DbType.UInt32:
          return "uint";
        case DbType.UInt64:
          return "ulong";
        case DbType.Boolean:
          return "boolean";
        case DbType.Byte:
          return "uint";
        case DbType.Int16:
          return "int";
        case DbType.Int32:
          return "int";
        case DbType.Int64:
          return "long";
        case DbType.Single:
          return "float";
        case DbType.Double:
          return "double";
        case DbType.Decimal:
          return "decimal";
        case DbType.DateTime:
          return "datetime";
        case DbType.Time:
          return "time";
        default:
          return "string";
      }
    }

    // Convert CommandBehavior to int.
    public static int l(CommandBehavior behavior) {
      // Returns the raw flag bits, so combined values keep all their bits; SchemaOnly | KeyInfo
      // gives 2 | 4 = 6.
      return (int)behavior;
    }

    #endregion

    #region Other functions.

    // Split a string up on unescaped separator.
    public static JAC w(string value) {
      // Single-level parse: an entry named other is kept as an ordinary key rather than expanded.
      return K(value, false);
    }

    /// <summary>
    /// Parses value as a connection-string style list into a JAC of name to value. The first
    /// occurrence of a name wins and later duplicates are skipped, a name with no value is stored
    /// as an empty string, and entries with a null name are dropped.
    /// </summary>
    public static JAC K(string value, bool store_nested_values) {
      JAC ht = new JAC();
      ConnectionStringReader st = new ConnectionStringReader(value);

      for (XT item = st.a(); item != null; item = st.a()) {
        // With store_nested_values set, a non-empty entry whose name LA.NL matches against other
        // is parsed again with w and its pairs are merged in directly, without the duplicate check
        // used for top-level names, and the other entry itself is not stored. Because the inner
        // parse uses w, only one level is expanded. Merged pairs enter ht at that point, so a
        // top-level name appearing later that the nested block already supplied is skipped.
        if (store_nested_values && LA.NL("other", item.B) && !LA.Gh(item.S)) {
          JAC inner = w(item.S);
          for (JAN at = inner.H(); at.Tq(); ) {
            string key = (string)at.TA();
            ht.j(key, inner.S(key));
          }
        }
        else if (item.B != null && !ht.ContainsKey(item.B))
          ht.j(item.B, item.S == null ? "" : item.S);
      }

      return ht;
    }

    // Copy the connection properties onto an item.
    public static void a(RSBItem o, kE @base) {
      // Keep-alive is set to true first so that an explicit UseHTTPKeepAlive value copied further
      // down overwrites it; in this method the later write to an attribute is the one kept.
      o.SetAttr("usehttpkeepalive", "true");
      o.SetAttr("connectionid", @base.Wu("_userconnection"));

      // Pool key and user query id are copied only for kL connections; other kE connections leave
      // these attributes unset.
      if (@base is kL) {
        o.SetAttr("connectionpoolkey", ((kL)@base).WZ().BQ());
        o.SetAttr("userqueryid", ((kL)@base).WI());
      }

      // The null test guards the unboxing cast, which would throw on a missing value; the buffer
      // size is written as decimal text.
      if (@base.WN((DDP)191) != null)
        o.SetAttr("HttpInBufferSize", ((int)@base.WN((DDP)191)) + "");

      if (!LA.Gh(@base.Wu("UsePlatformSSLValidator")))
        o.SetAttr("UsePlatformSSLValidator", @base.Wu("UsePlatformSSLValidator"));
      if (!LA.Gh(@base.Wu("JavaTrustStorePath")))
        o.SetAttr("JavaTrustStorePath", @base.Wu("JavaTrustStorePath"));
      if (!LA.Gh(@base.Wu("JavaTrustStoreType")))
        o.SetAttr("JavaTrustStoreType", @base.Wu("JavaTrustStoreType"));
      if (!LA.Gh(@base.Wu("JavaTrustStoreProvider")))
        o.SetAttr("JavaTrustStoreProvider", @base.Wu("JavaTrustStoreProvider"));
      if (!LA.Gh(@base.Wu("JavaTrustStorePassword")))
        o.SetAttr("JavaTrustStorePassword", @base.Wu("JavaTrustStorePassword"));

      // PageSize is copied only when the item does not already carry one, so a page size the
      // caller put on the item is kept.
      if (LA.Gh(o.GetAttr("PageSize")) && !LA.Gh(@base.Wu("PageSize")))
        o.SetAttr("PageSize", @base.Wu("PageSize"));

      if (!LA.Gh(@base.Wu("SSLCert")))
        o.SetAttr("SSLCert", @base.Wu("SSLCert"));
      // SSLServerCert is written into the same SSLCert attribute after SSLCert, so when both
      // settings are present the server certificate value is the one kept.
      if (!LA.Gh(@base.Wu("SSLServerCert")))
        o.SetAttr("SSLCert", @base.Wu("SSLServerCert"));
      if (!LA.Gh(@base.Wu("Logfile")))
        o.SetAttr("Logfile", @base.Wu("Logfile"));
      if (!LA.Gh(@base.Wu("Verbosity")))
        o.SetAttr("Verbosity", @base.Wu("Verbosity"));
      if (!LA.Gh(@base.Wu("charset")))
        o.SetAttr("charset", @base.Wu("charset"));
      if (!LA.Gh(@base.Wu("FirewallServer")))
        o.SetAttr("firewall_server", @base.Wu("FirewallServer"));

      // A firewall type that LA.NL matches to NONE is not passed on; any other value is
      // upper-cased, so socks5 becomes SOCKS5.
      string firewall_type = @base.Wu("FirewallType");
      if (!LA.Gh(firewall_type) && !LA.NL(firewall_type, "NONE"))
        o.SetAttr("firewall_type", firewall_type.ToUpper());

      if (!LA.Gh(@base.Wu("FirewallUser")))
        o.SetAttr("firewall_user", @base.Wu("FirewallUser"));
      if (!LA.Gh(@base.Wu("FirewallPassword")))
        o.SetAttr("firewall_password", @base.Wu("FirewallPassword"));
      if (!LA.Gh(@base.Wu("FirewallPort")))
        o.SetAttr("firewall_port", @base.Wu("FirewallPort"));
      if (!LA.Gh(@base.Wu("ProxyAutoDetect")))
        o.SetAttr("proxy_auto", @base.Wu("ProxyAutoDetect").ToUpper());
      if (!LA.Gh(@base.Wu("ProxyAuthScheme")))
        o.SetAttr("proxy_authscheme", @base.Wu("ProxyAuthScheme").ToUpper());
      if (!LA.Gh(@base.Wu("ProxySSLType")))
        o.SetAttr("proxy_ssltype", @base.Wu("ProxySSLType"));
      if (!LA.Gh(@base.Wu("ProxyServer")))
        o.SetAttr("proxy_server", @base.Wu("ProxyServer"));
      if (!LA.Gh(@base.Wu("ProxyUser")))
        o.SetAttr("proxy_user", @base.Wu("ProxyUser"));
      if (!LA.Gh(@base.Wu("ProxyPassword")))
        o.SetAttr("proxy_password", @base.Wu("ProxyPassword"));
      if (!LA.Gh(@base.Wu("ProxyPort")))
        o.SetAttr("proxy_port", @base.Wu("ProxyPort"));
      if (!LA.Gh(@base.Wu("ProxyExceptions")))
        o.SetAttr("proxy_exceptions", @base.Wu("ProxyExceptions"));
      if (!LA.Gh(@base.Wu("Timeout")))
        o.SetAttr("timeout", @base.Wu("Timeout"));
      if (!LA.Gh(@base.Wu("HTTPTestFile")))
        o.SetAttr("__httptestfile", @base.Wu("HTTPTestFile"));
      // Turning on test-file generation also passes the stream folder from GetFileStreamFolder;
      // when that returns null the folder attribute stays unset.
      if (!LA.Gh(@base.Wu("GenerateHTTPTestFile"))) {
        o.SetAttr("__genhttptestfile", @base.Wu("GenerateHTTPTestFile"));
        string file_stream_full_path = GetFileStreamFolder(@base);
        if (!LA.Gh(file_stream_full_path))
          o.SetAttr("__genhttptestfilestreamdir", file_stream_full_path);
      }
      if (!LA.Gh(@base.Wu("GenerateHTTPTestFileParams")))
        o.SetAttr("__genhttptestfileparams", @base.Wu("GenerateHTTPTestFileParams"));
      if (!LA.Gh(@base.Wu("UseHTTPLight")))
        o.SetAttr("UsePlatformHTTP", @base.Wu("UseHTTPLight"));
      if (!LA.Gh(@base.Wu("UseManagedSecurityAPI")))
        o.SetAttr("usemanagedsecurityapi", @base.Wu("UseManagedSecurityAPI"));
      if (!LA.Gh(@base.Wu("UseInternalSecurityAPI")))
        o.SetAttr("useinternalsecurityapi", @base.Wu("UseInternalSecurityAPI"));
      if (!LA.Gh(@base.Wu("UseNTLMv1")))
        o.SetAttr("usentlmv1", @base.Wu("UseNTLMv1"));
      if (!LA.Gh(@base.Wu("UseHTTPKeepAlive")))
        o.SetAttr("usehttpkeepalive", @base.Wu("UseHTTPKeepAlive"));
      if (!LA.Gh(@base.Wu("RecordToFile")))
        o.SetAttr("recordtofile", @base.Wu("RecordToFile"));
      if (!LA.Gh(@base.Wu("kerberosspn")))
        o.SetAttr("kerberosspn", @base.Wu("kerberosspn"));
      if (!LA.Gh(@base.Wu("kerberostoken")))
        o.SetAttr("kerberostoken", @base.Wu("kerberostoken"));
      if (!LA.Gh(@base.Wu("kerberoskeytabfile")))
        o.SetAttr("kerberoskeytabfile", @base.Wu("kerberoskeytabfile"));
      // An explicit ticket cache wins; otherwise the KRB5CCNAME environment variable is read
      // through vY and used only when it is non-empty and passes LA.Q, the same check EnsureFolder
      // makes before creating a folder.
      if (!LA.Gh(@base.Wu("KerberosTicketCache")))
        o.SetAttr("KerberosTicketCache", @base.Wu("KerberosTicketCache"));
      else {
        string file = vY("KRB5CCNAME", null, @base.WO());
        if (!LA.Gh(file) && LA.Q(file))
          o.SetAttr("KerberosTicketCache", file);
      }
      if (!LA.Gh(@base.Wu("KerberosKDC")))
        o.SetAttr("KerberosKDC", @base.Wu("KerberosKDC"));
      if (!LA.Gh(@base.Wu("KerberosKDCPort")))
        o.SetAttr("KerberosKDCPort", @base.Wu("KerberosKDCPort"));
      if (!LA.Gh(@base.Wu("KerberosRealm")))
        o.SetAttr("KerberosRealm", @base.Wu("KerberosRealm"));
      if (!LA.Gh(@base.Wu("KerberosServiceKDC")))
        o.SetAttr("KerberosServiceKDC", @base.Wu("KerberosServiceKDC"));
      if (!LA.Gh(@base.Wu("KerberosServiceKDCPort")))
        o.SetAttr("KerberosServiceKDCPort", @base.Wu("KerberosServiceKDCPort"));
      if (!LA.Gh(@base.Wu("KerberosServiceRealm")))
        o.SetAttr("KerberosServiceRealm", @base.Wu("KerberosServiceRealm"));
      if (!LA.Gh(@base.Wu("KerberosEncryptionTypes")))
        o.SetAttr("KerberosEncryptionTypes", @base.Wu("KerberosEncryptionTypes"));
      if (!LA.Gh(@base.Wu("KerberosIntermediateRealms")))
        o.SetAttr("KerberosIntermediateRealms", @base.Wu("KerberosIntermediateRealms"));
      if (!LA.Gh(@base.Wu("KerberosIntermediateKDCHosts")))
        o.SetAttr("KerberosIntermediateKDCHosts", @base.Wu("KerberosIntermediateKDCHosts"));
      if (!LA.Gh(@base.Wu("KerberosIntermediateKDCPorts")))
        o.SetAttr("KerberosIntermediateKDCPorts", @base.Wu("KerberosIntermediateKDCPorts"));
      if (!LA.Gh(@base.Wu("KerberosUseTCP")))
        o.SetAttr("KerberosUseTCP", @base.Wu("KerberosUseTCP"));
      if (!LA.Gh(@base.Wu("OAuthTokenLeaseTime")))
        o.SetAttr("OAuthTokenLeaseTime", @base.Wu("OAuthTokenLeaseTime"));
      if (!LA.Gh(@base.Wu("webservertimeout")))
        o.SetAttr("webservertimeout", @base.Wu("webservertimeout"));
      if (!LA.Gh(@base.Wu("SSLClientCertType")))
        o.SetAttr("SSLClientCertType", @base.Wu("SSLClientCertType"));
      if (!LA.Gh(@base.Wu("SSLClientCert")))
        o.SetAttr("SSLClientCert", @base.Wu("SSLClientCert"));
      if (!LA.Gh(@base.Wu("SSLClientCertPassword")))
        o.SetAttr("SSLClientCertPassword", @base.Wu("SSLClientCertPassword"));
      if (!LA.Gh(@base.Wu("SSLClientCertSubject")))
        o.SetAttr("SSLClientCertSubject", @base.Wu("SSLClientCertSubject"));
      if (!LA.Gh(@base.Wu("SupportEnhancedSQL")))
        o.SetAttr("SupportEnhancedSQL", @base.Wu("SupportEnhancedSQL"));
      if (!LA.Gh(@base.Wu("ReturnCatalog")))
        o.SetAttr("ReturnCatalog", @base.Wu("ReturnCatalog"));
      if (!LA.Gh(@base.Wu("ReturnSchema")))
        o.SetAttr("ReturnSchema", @base.Wu("ReturnSchema"));
      // Cookies are split into indexed cookiename and cookievalue attributes by H.
      if (!LA.Gh(@base.Wu("cookies")))
        H(@base.Wu("cookies"), o);

      // Any non-empty grant mode other than Basic selects sending the credentials in the post
      // data; either choice is written to other_options, replacing what that attribute held.
      if (!LA.Gh(@base.Wu("oauthpasswordgrantmode"))) {
        String grantmode = @base.Wu("oauthpasswordgrantmode");
        if (LA.NL(grantmode, "Basic"))
          o.SetAttr("other_options", "useBasicAuthToGetToken");
        else 
          o.SetAttr("other_options", "sendAuthViaPostData");
      }

      if (!LA.Gh(@base.Wu("OEMOAuthSuccess")))
        o.SetAttr("OEMOAuthSuccess", @base.Wu("OEMOAuthSuccess"));
      if (!LA.Gh(@base.Wu("OEMOAuthFailure")))
        o.SetAttr("OEMOAuthFailure", @base.Wu("OEMOAuthFailure"));

      if (!LA.Gh(@base.Wu("UserAgent")))
        o.SetAttr("UserAgent", @base.Wu("UserAgent"));

      // Every setting whose name starts with the lower-case prefix intconfig (StartsWith is
      // case-sensitive here) becomes one internalconfig# entry name=value, where name is the text
      // after the first nine characters, the length of IntConfig. For example intconfigRetryCount
      // with value 3 yields RetryCount=3. A setting named exactly intconfig, or one with an empty
      // value, throws; the finally block still disposes the enumerator when that exception leaves
      // the loop.
      JAf<string> configKeys = @base.WV().H();
      try {
        while (configKeys.MoveNext()) {
          string key = configKeys.Current;
          if (key != null && key.StartsWith("intconfig")) {
            string ikey = JqD.H(key, "IntConfig".Length);
            string ival = @base.Wu(key);
            if (!LA.Gh(ikey) && !LA.Gh(ival))
              o.SetAttr("internalconfig#", ikey + "=" + ival);
            else 
              throw new RSBException("Connection Exception", "Internal config name and value cannot be empty.");
          }
        }
      }
      finally {
        ((IDisposable)configKeys).Dispose();
      }

      if (!LA.Gh(@base.Wu("RetryStatusCodes")))
        o.SetAttr("RetryStatusCodes", @base.Wu("RetryStatusCodes"));

      if (!LA.Gh(@base.Wu("KeyNotFoundStatusCodes")))
        o.SetAttr("KeyNotFoundStatusCodes", @base.Wu("KeyNotFoundStatusCodes"));

      if (!LA.Gh(@base.Wu("PlatformErrors")))
        o.SetAttr("PlatformErrors", @base.Wu("PlatformErrors"));

      if (!LA.Gh(@base.Wu("XPathHashingAlgorithm")))
        o.SetAttr("XPathHashingAlgorithm", @base.Wu("XPathHashingAlgorithm"));

      if (!LA.Gh(@base.Wu("customheaders"))) {
        // Headers may be separated by real line breaks or by the literal four-character text \r\n;
        // the literal form becomes a newline first, then lines are split on newline and stray
        // carriage returns are removed.
        string[] parr = LA.Nr(LA.ot(@base.Wu("customheaders"), "\\r\\n", "\n"), '\n');

        for (int i = 0; i < parr.Length; i++) {
          parr[i] = parr[i].Replace("\r", "");
          // A line is used only when its colon is past the first character and something follows
          // it. One space after the colon is dropped, so "Accept: text/xml" gives name Accept and
          // value text/xml, while ":x" and "Accept:" are skipped. Name and value are written as a
          // consecutive pair.
          int j = parr[i].IndexOf(':');
          if (j > 0 && (parr[i].Length > j + 1)) {
            o.SetAttr("header:name#", parr[i].Substring(0, j));
            if (parr[i][j + 1] == ' ')
              j++;
            o.SetAttr("header:value#", parr[i].Substring(j + 1));
          }
        }
      }

      if (!LA.Gh(@base.Wu("customurlparams")))
        o.SetAttr("customurlparams", @base.Wu("customurlparams"));

      // Sensitive url params, separated by comma.
      JqO sensitiveURLparams = new JqO();
      // The sensitive list joins the names from gg.t() and then gg.b() with commas, adding a comma
      // only once something is already present, so three names give a,b,c.
      foreach (string propName in gg.t()) {
        if (sensitiveURLparams.i() > 0)
          sensitiveURLparams.Pu(",");
        sensitiveURLparams.Pu(propName);
      }
      foreach (string propName in gg.b()) {
        if (sensitiveURLparams.i() > 0)
          sensitiveURLparams.Pu(",");
        sensitiveURLparams.Pu(propName);
      }
      // For fk connections with a non-null BY(), the profile's SensitiveProfileProps value is
      // appended too; any exception while reading it is swallowed so the list built so far is
      // still written.
      if (@base is fk && ((fk)@base).BY() != null) {
        try {
          String sensitivePP = ((fk)@base).Wx().S("SensitiveProfileProps");
          if (sensitiveURLparams.i() > 0)
            sensitiveURLparams.Pu(",");
          sensitiveURLparams.Pu(sensitivePP);
        }
        catch (Exception) {
        }
      }

      o.SetAttr("sensitiveurlparams", sensitiveURLparams.ToString());

      // IsEvdeFenApp is set only for the four named application types, matched with LA.NL; any
      // other value, including none, leaves both attributes unset.
      string appType = @base.Wu("EvdeFenApp");
      if (LA.NL(appType, "CloudHub") || LA.NL(appType, "DataSync") || LA.NL(appType, "ArcESB") || LA.NL(appType, "APIServer")) {
        o.SetAttr("IsEvdeFenApp", "true");
        o.SetAttr("EvdeFenApp", appType);
      }
    }

    // Creates full path of a folder.
    private static string GetFileStreamFolder(kE conn) {
      // Returns null when no test file is being generated, or when the stream directory setting is
      // ignore. An explicit stream directory is returned unchanged, without being checked or
      // combined with any other path.
      string file_stream_folder_name = conn.Wu("GenerateHTTPTestFile");

      if (LA.Gh(file_stream_folder_name))
        return null;

      string file_stream_relative_dir = conn.Wu("GenerateHTTPTestFileStreamDir");
      if (LA.NL(file_stream_relative_dir, "ignore"))
        return null;

      if (!LA.Gh(file_stream_relative_dir))
        return file_stream_relative_dir;

      // Calculate top host folder.
      string fragment = Qu("");
      // Otherwise the folder is derived from the test files root given by Qu(""). The text of
      // LA.LX's result before its first backslash is taken as the host folder; if that result is
      // hostA\case1.txt, the answer is the root joined with hostA and then file-stream. A result
      // with no backslash, a first part of "..", or an RSBException all give null.
      try {
        string x = LA.LX(file_stream_folder_name, fragment);
        int o = x.IndexOf("\\");
        if (o != -1) {
          string host_folder_name = JqD.Q(x, 0, o);
          if (!host_folder_name.Equals("..")) {
            // Attach the path fragment + host folder to the tests file path.
            return LA.LL(LA.LL(fragment, host_folder_name), "file-stream");
          }
        }
      }
      catch (RSBException) {
      }
      return null;
    }

    // Whether HTTP test files are in use.
    public static bool i(kE conn) {
      // True when replaying from or generating an HTTP test file is configured; unlike QE this
      // reads only the connection and only these two settings.
      return !LA.Gh(conn.Wu("HTTPTestFile")) || !LA.Gh(conn.Wu("GenerateHTTPTestFile"));
    }

    // Set cookie by value string.
    public static void H(string cookies, RSBItem o) {
      // Each ;-separated piece is trimmed and used only when it holds an equals sign; the name is
      // the text before the first = and the value everything after it, so a=b=c gives name a and
      // value b=c. The index passed on is the piece's position in the split array, so skipped
      // pieces leave gaps: "a=1; b; c=" writes a with 1 at slot 0 and c with an empty value at
      // slot 2.
      string[] arr = LA.Nr(cookies, ';');
      for (int i = 0; i < arr.Length; i++) {
        string cookie = arr[i].Trim();
        if (cookie.IndexOf('=') > -1) {
          string cookiename = JqD.Q(cookie, 0, cookie.IndexOf('='));
          string cookievalue = "";
          if (cookie.IndexOf('=') < (cookie.Length - 1))
            cookievalue = JqD.H(cookie, cookie.IndexOf('=') + 1);
          SetCookie(o, cookiename, cookievalue, i);
        }
      }
    }

    /// <summary>
    /// A non-negative index writes into that slot of the cookiename and cookievalue attributes; a
    /// negative one uses the # attribute form instead. Both attributes are always written together
    /// so names and values stay paired.
    /// </summary>
    private static void SetCookie(RSBItem rsbitem, string cookiename, string cookievalue, int i) {
      if (i > -1) {
        rsbitem.SetAttr("cookiename", cookiename, i);
        rsbitem.SetAttr("cookievalue", cookievalue, i);
      }
      else {
        rsbitem.SetAttr("cookiename#", cookiename);
        rsbitem.SetAttr("cookievalue#", cookievalue);
      }
    }

    // Quotes a cookie that holds ; or =.
    public static string H(string cookie) {
      // Only values containing = or ; are quoted: the value is wrapped in double quotes with each
      // inner double quote doubled, so a="b" becomes "a=""b""". Null, empty and plain values come
      // back unchanged.
      if (cookie != null && cookie.Length > 0) {
        Boolean hasChars = cookie.IndexOf('=') > -1 || cookie.IndexOf(';') > -1;
        if (hasChars) {
          JqO sb = new JqO();
          sb.Pu('"');
          sb.Pu(cookie.Replace("\"", "\"\""));
          sb.Pu('"');
          return sb.ToString();
        }
      }
      return cookie;
    }

    // Collects the values compared with the given name.
    internal static gXs[] e(gXT filter, string name) {
      // Returns null for a null filter. Otherwise walks the tree without recursion: composites
      // (gXf) add both children to the pending list, and binary predicates whose left side is a
      // ghM equal to name contribute their right side.
      if (filter == null)
        return null;

      JAM<gXs> stack = new JAM<gXs>();
      stack.Add(filter);
      gEA<gXs> result = new gEA<gXs>();

      // Each pass takes the entry at position 0; the loop depends on PT removing it, so the list
      // shrinks until every node added has been visited.
      for (; stack.TA() > 0; ) {
        gXs curr = stack.PT(0);

        if (curr is gXY) {
          gXY bin = (gXY)curr;
          if (bin.H() is ghM && ((gXg)bin.H()).Equals(name)) {
            // For operator 12, which QX names IN, the right side is a ghE list and each element is
            // added separately, so x IN (1, 2) contributes two values; any other operator
            // contributes the single right-hand side.
            if (bin.i() == (gYs)12) {
              gXs[] parr = ((ghE)bin.b()).x();
              for (int j = 0; j < parr.Length; j++) {
                result.Add(parr[j]);
              }
            }
            else {
              result.Add(bin.b());
            }
          }
        }
        else if (curr is gXf) {
          gXf coll = (gXf)curr;
          stack.Add(coll.a());
          stack.Add(coll.l());
        }
      }

      return result.i();
    }

    // retrieves value for first binary predicate with filter name
    public static gXs d(gXT filter, string name, Boolean is_strict_comp) {
      // Strict comparison limits the search to operator 11, which QX names LIKE; otherwise the
      // null operator array makes v accept a predicate with any operator.
      gYs[] operators = null;
      if (is_strict_comp)
        operators = new gYs[] { (gYs)11 };
      return v(filter, name, operators);
    }

    // retrieves value for first binary predicate with filter name and one of the operators
    public static gXs v(gXT filter, string name, gYs[] operators) {
      // Walks the filter the same way as e but stops at the first binary predicate on name whose
      // operator is in operators, returning its right side. Nodes are visited in the order they
      // were added, so the first one reached wins. Predicates with the column on the right side
      // are not matched. Returns null for a null filter or when nothing matches.
      if (filter == null)
        return null;

      JAM<gXs> stack = new JAM<gXs>();
      stack.Add(filter);

      for (; stack.TA() > 0; ) {
        gXs curr = stack.PT(0);

        if (curr is gXY) {
          gXY bin = (gXY)curr;
          if (bin.H() is ghM && ((gXg)bin.H()).Equals(name)) {
            if (operators == null)
              return bin.b();
            foreach (gYs op in operators) {
              if (bin.i() == op)
                return bin.b();
            }
          }
        }
        else if (curr is gXf) {
          gXf coll = (gXf)curr;
          stack.Add(coll.a());
          stack.Add(coll.l());
        }
      }

      return null;
    }

    // Finds the parameter that matches a named value.
    public static DJM F(DJu parameters, Dsk item) {
      // A null collection counts as empty and gives null. A leading @ on the item's name is
      // skipped only when the name has more than one character, so @id matches a parameter named
      // id; the parameter's own name is always compared from offset 0 by LA.c, whereas m skips a
      // leading @ on both sides.
      int count = parameters == null ? 0 : parameters.v();
      for (int i = 0; i < count; i++) {
        DJM parameter = parameters.e(i);
        string name = item.j();
        if (name.Length > 1 && '@' == name[0]) {
          if (LA.c(name, 1, parameter.o(), 0))
            return parameter;
        }
        else if (LA.c(name, 0, parameter.o(), 0)) {
          return parameter;
        }
      }
      return null;
    }

    // Binds the parameters to the statement values.
    public static void U(gZr statement, DJu parameters, DJr context) {
      // Does nothing when the statement or its b() part is null, or when b().uf() yields no list.
      // Each item reporting y() is looked up by name with m and given a new Dsr built from the
      // parameter's w() and F() and the context. The first item with no matching parameter throws,
      // leaving items before it already bound.
      if (statement == null || statement.b() == null)
        return;

      gXL<Dsk> items = statement.b().uf();
      if (items == null)
        return;

      gXu<Dsk> it = items.Q();
      try {
        while (it.MoveNext()) {
          Dsk item = it.Current;
          if (item.y()) {
            DJM parameter = m(parameters, item.j());
            if (parameter == null)
              throw new RSBException("EvdeFenStatement", hN.j("Unable to bind the parameter: {0}.", item.j()));
            item.c(new Dsr(parameter.w(), parameter.F(), context));
          }
        }
      }
      finally {
        ((IDisposable)it).Dispose();
      }
    }

    // Logs a finished page.
    public static void n(fk conn, string nextPage, long count, long start) {
      // start must be a reading of JAA.t(), since the elapsed milliseconds are JAA.t() - start: a
      // start of 1000 and a current reading of 1250 logs 250 ms. The next-page token is formatted
      // by EI in key_value form and appended only when non-null.
      JqO sb = new JqO();
      sb.Pu(hB.Q("Page successful: {0} results ({1} ms)", count, JAA.t() - start));
      if (nextPage != null) {
        EI formatter = new EI();
        string page = formatter.K(nextPage, "key_value", EI.T);
        sb.Pu(" ").Pu(hB.Q("NextPage: [{0}]", page));
      }
      conn.gW(2, qC.c, sb.ToString());
    }

    // Logs a query about to be executed.
    public static void G(kL conn, string query, int behavior) {
      // Nothing is logged when the connection has no logger. At most one mode is appended, tested
      // in the order schema only, key info, single row, so a behavior carrying both schema-only
      // and key-info bits reports only Schema Only.
      if (conn.WO() == null)
        return;

      JqO sb = new JqO();
      sb.Pu(hB.Q("Executing query: [{0}]", query));
      if (Yq.e(behavior))
        sb.Pu(" ").Pu(hB.Q("Mode: [Schema Only]"));
      else if (Yq.t(behavior))
        sb.Pu(" ").Pu(hB.Q("Mode: [Key Info]"));
      else if (Yq.o(behavior))
        sb.Pu(" ").Pu(hB.Q("Mode: [Single Row]"));
      conn.gW(2, qC.R, sb.ToString());
    }

    // Logs an executed query.
    public static void Q(kL conn, gZr statement, int behavior, long count, long start) {
      if (conn.WO() == null)
        return;

      JqO sb = new JqO();
      sb.Pu(hB.Q("Executed query: [{0}]", t(statement)));
      if (Yq.e(behavior))
        sb.Pu(" ").Pu(hB.Q("Mode: [Schema Only]"));
      else if (Yq.t(behavior))
        sb.Pu(" ").Pu(hB.Q("Mode: [Key Info]"));
      else if (Yq.o(behavior))
        sb.Pu(" ").Pu(hB.Q("Mode: [Single Row]"));

      // Result counts are shown only when the statement has an x() part and count is non-negative;
      // a count of -1, or a statement without x(), logs just the elapsed time, such as Success:
      // (250 ms).
      bool hasResults = statement.x() != null;
      if (hasResults && count >= 0)
        sb.Pu(" ").Pu(hB.Q("Success: {0} results ({1} ms)", count, JAA.t() - start));
      else
        sb.Pu(" ").Pu(hB.Q("Success: ({0} ms)", JAA.t() - start));
      conn.gW(2, qC.S, sb.ToString());
    }

    // Gets the text of a statement.
    public static string t(gZr statement) {
      // Falls back to the string form of the b() part only when the statement's own text is null
      // or empty; if b() is also missing, that empty text is returned.
      string text = statement.w();
      if (LA.Gh(text) && statement.b() != null)
        text = statement.b().ToString();
      return text;
    }

    // Finds a parameter by name, with or without the leading @.
    public static DJM m(DJu parameters, string name) {
      // parameters and name must be non-null here. Both names lose one leading @ before
      // comparison, so @Id, Id and a parameter named @Id all line up. Null parameters and
      // parameters without a name are skipped, and the first match in index order is returned, or
      // null.
      for (int i = 0; i < parameters.v(); i++) {
        DJM parameter = parameters.e(i);
        if (parameter != null && parameter.o() != null) {
          int nameStart = name.StartsWith("@") ? 1 : 0;
          string parameterName = parameter.o();
          int parameterStart = parameterName.StartsWith("@") ? 1 : 0;
          if (LA.c(name, nameStart, parameterName, parameterStart))
            return parameter;
        }
      }
      return null;
    }

    // Whether the value is a number.
    public static bool z(object value) {
      // Checks only the boxed runtime type: null, char, bool and numeric text such as "12" all
      // give false.
      return value is sbyte || value is byte || value is short || value is ushort || value is int || value is uint || value is long || value is ulong || value is float || value is double || value is decimal;
    }

    public static int Qs(string value) {
      try {
        // int.Parse uses the current culture and rejects null, empty, decimal and out-of-range
        // text such as 2147483648; every such failure is rethrown as an rsb:parseint RSBException
        // that keeps the original as its inner exception.
        return int.Parse(value);
      }
      catch (Exception error) {
        throw new RSBException("rsb:parseint", hN.j("The value {0} is not a valid integer.", value), error);
      }
    }

    // Gets the path of a temporary file.
    public static string QQ(string name) {
      // Always uses the default temporary folder.
      return R(null, name);
    }

    /// <summary>
    /// A caller-supplied folder is used as given, so it must already end with a separator: folder
    /// C:\tmp\ and name orders give C:\tmp\EVDEFEN_Temp_orders.csv.
    /// </summary>
    public static string R(string folder, string name) {
      string separator = JAE.Q();
      if (folder != null)
        return folder + "EVDEFEN_Temp_" + name + ".csv";

      // Without a folder, the path is built under Eh.Q() with EvdeFen and then REST Data Provider
      // subfolders, each created when missing, so name orders ends in EvdeFen, REST Data Provider
      // and EVDEFEN_Temp_orders.csv joined by JAE.Q() separators.
      folder = Eh.Q() + separator;
      if (!folder.EndsWith(separator))
        folder += separator;
      folder = EnsureFolder("EvdeFen", folder, separator);
      folder = EnsureFolder("REST Data Provider", folder, separator);
      return folder + "EVDEFEN_Temp_" + name + ".csv";
    }

    /// <summary>
    /// Returns parent + name + separator, creating the folder through LA.v only when LA.Q does not
    /// find it; the result always ends with the separator so further names can be appended
    /// directly.
    /// </summary>
    private static string EnsureFolder(string name, string parent, string separator) {
      string folder = parent + name + separator;
      if (!LA.Q(folder))
        LA.v(folder);
      return folder;
    }

    // Locate a value type from a dataman type enum.
    public static DsP Qc(int dataman_type) {
      // Groups the codes the way Qg names them: 3 (Boolean in Qg) gives 3, the numeric codes 7, 8,
      // 10, 11, 12, 14 and 15 give 4, the date and time codes 5, 6 and 17 give 5, and 1, 13, 16 or
      // any other code give 2.
      switch (dataman_type) {
        case 3:
          return (DsP)3;
        case 7:
        case 8:
        case 10:
        case 11:
        case 12:
        case 14:
        case 15:
          return (DsP)4;
        case 5:
        case 6:
        case 17:
          return (DsP)5;
        case 1:
        case 13:
        case 16:
          return (DsP)2;
        default:
          return (DsP)2;
      }
    }

    // Removes the predicates on columns that the data holds.
    public static DJC j(DJC command, XM data) {
      // Drops from the statement's x() predicate list each predicate whose R() name matches, by
      // LA.NL, the U() name of some column in data. The command comes back unchanged when data is
      // null, when x() is missing or its m() is true, when it has no predicate list, or when no
      // predicate matched.
      if (data != null) {
        gZr statement = command.BM();
        if (statement.x() != null && !statement.x().m() && statement.x().uu() != null) {
          gXL<gXg> predicates = statement.x().uu();
          gXL<gXg> kept = new gXL<gXg>();
          gXu<gXg> it = predicates.Q();
          try {
            while (it.MoveNext()) {
              gXg predicate = it.Current;
              bool found = false;
              for (int i = 0; i < data.c(); i++) {
                if (LA.NL(data.Q(i).U(), predicate.R())) {
                  found = true;
                  break;
                }
              }
              if (!found)
                kept.Add(predicate);
            }
          }
          finally {
            ((IDisposable)it).Dispose();
          }

          // Only when at least one predicate was dropped is a new command built: the statement's
          // uL() result receives the kept list, and the command's Bu, BN, Br and BB values are
          // carried over.
          if (predicates.v() != kept.v()) {
            gZr copy = (gZr)statement.uL();
            copy.x().LZ(kept);
            DJC result = new DJC(copy, command.Bu(), command.BN(), command.Br());
            result.Mu(command.BB());
            return result;
          }
        }
      }
      return command;
    }

    // Locate a DbType from a dataman type enum.
    public static DbType Qg(int dataman_type) {
      // Unlisted codes, including 16, become String; 5 and 6 split into Date and DateTime where Qc
      // groups them together.
      switch (dataman_type) {
        case 3:
          return DbType.Boolean;
        case 7:
          return DbType.Decimal;
        case 8:
        case 15:
          return DbType.Double;
        case 10:
        case 14:
          return DbType.Int16;
        case 11:
          return DbType.Int32;
        case 12:
          return DbType.Int64;
        case 5:
          return DbType.Date;
        case 6:
          return DbType.DateTime;
        case 17:
          return DbType.Time;
        case 1:
          return DbType.Binary;
        case 13:
          return DbType.Object;
        default:
          return DbType.String;
      }
    }

    // Gets the managed data types.
    public static DDW[] U(RSBContext context, string tableName) {
      return H(context, null, null, tableName);
    }

    /// <summary>
    /// The RSBContext overloads read the context's connection object, which must be an fk; the
    /// catalog and schema are passed on as null by the shorter forms.
    /// </summary>
    public static DDW[] H(RSBContext context, string tableCat, string tableSchema, string tableName) {
      return t((kE)(fk)context.GetObject("connection"), tableCat, tableSchema, tableName);
    }

    public static DDW[] o(kE @base, string tableName) {
      return t(@base, null, null, tableName);
    }

    public static DDW[] t(kE @base, string tableCat, string tableSchema, string tableName) {
      DDW[] columns = null;
      try {
        // Any exception from Du is rethrown as a ListColumns RSBException with LA.hx's message.
        // The not-found check sits outside the try, so its own exception reaches the caller
        // without being wrapped again.
        columns = @base.Du(tableCat, tableSchema, tableName);
      }
      catch (Exception error) {
        throw new RSBException("ListColumns", LA.hx(error), error);
      }

      // A null or empty column array is treated as a missing table, so callers never receive an
      // empty result.
      if (columns == null || columns.Length == 0)
        throw hN.w("ListColumns", "A table could not be found that matches {0}.", tableName);

      return columns;
    }

    public static XM G(RSBContext context, string tableName) {
      return v(context, null, null, tableName);
    }

    public static XM v(RSBContext context, string tableCat, string tableSchema, string tableName) {
      return y((fk)(object)context.GetObject("connection"), tableCat, tableSchema, tableName);
    }

    public static XM i(kE @base, string tableName) {
      return y(@base, null, null, tableName);
    }

    public static XM y(kE @base, string tableCat, string tableSchema, string tableName) {
      // The XM is built only from columns that t has already required to be non-empty; errors from
      // t propagate unchanged.
      XM dataman = new XM(t(@base, tableCat, tableSchema, tableName));
      return dataman;
    }

    // Gets table info
    public static DJf S(RSBContext context, string search_table, bool full) {
      // Both shortcuts search by table name alone and pass keepAll as false.
      return X((kE)(object)context.GetObject("connection"), null, null, search_table, full, false);
    }

    public static DJf Q(kE @base, string search_table, bool full) {
      return X(@base, null, null, search_table, full, false);
    }

    public static DJf X(kE @base, string search_catalog, string search_schema, string search_table, bool full, bool keepAll) {
      gEB tables = new gEB();
      gEB primaryKeys = new gEB();

      // fk connections answer through e when full and through R otherwise, applying c(1001, "") to
      // the result unless keepAll is set; primaryKeys stays empty on this path. Other kE
      // connections read DL and, when full, DM, wrapping any failure as a ListTables RSBException.
      if (@base is fk) {
        fk connection = (fk)@base;
        if (full) {
          tables = connection.e(search_catalog, search_schema, search_table, true);
          if (!keepAll) {
            tables.c(1001, "");
          }
        }
        else {
          tables = connection.R(search_catalog, search_schema, search_table);
          if (!keepAll) {
            tables.c(1001, "");
          }
        }
      }
      else {
        try {
          tables = new gEB(@base.DL(search_catalog, search_schema, search_table));
          primaryKeys = full ? new gEB(@base.DM(search_catalog, search_schema, search_table)) : new gEB();
        }
        catch (Exception error) {
          throw new RSBException("ListTables", LA.hx(error), error);
        }
      }

      // The table must appear in tables, or, when full, in primaryKeys. If it appears in both the
      // call fails rather than choosing one; otherwise the tables entry is preferred and
      // primaryKeys is only the fallback.
      if (!(tables.o(search_table) || (full && primaryKeys.o(search_table))))
        throw hN.w("ListTables", "A table could not be found that matches {0}.", search_table);

      if (tables.o(search_table) && primaryKeys.o(search_table))
        throw hN.w("ListTables", "Only one table was requested, yet information for multiple tables was returned when searching for {0}", search_table);

      if (tables.o(search_table))
        return tables.a(search_table);

      return primaryKeys.a(search_table);
    }


    #endregion

    #region Query functions

    // Gets name for the stored procedure.
    public static string QB(gZr name) {
      // The not-found exception raised inside the try is caught by the same handler and rewrapped
      // as a GetProcedureName RSBException with LA.hx's text, so every failure, including a null
      // statement, reaches callers in that single form.
      try {
        DsJ obj = name.i();

        if (obj == null)
          throw hN.w("GetProcedureName", "The \"{0}\" Stored Procedure is not found.", name.w());
        return obj.e();
      }
      catch (Exception error) {
        throw new RSBException("GetProcedureName", LA.hx(error), error);
      }
    }

    // Resolve a column in an iDataManager.
    public static DDW t(string columnName, XM data) {
      return F(null, columnName, data);
    }

    public static DDW F(string tableName, string columnName, XM data) {
      DDW column = null;
      // Returns null when data is null or data.F() is true. The table-aware index lookup is tried
      // first and S by name is the fallback; an exception from either becomes an SQLParser error
      // naming the column and the table, with data.y(0) used when LA.LU finds no table name.
      if (data != null && !(data.F())) {
        try {
          int o = data.v(tableName, null, columnName, null);
          if (o > -1) {
            // Handle when the column name is not the same..
            column = data.Q(o);
          }
          if (column == null) {
            column = data.S(columnName);
          }
        }
        catch (Exception) {
          throw hN.w("SQLParser", "Unrecognized column [{0}] in query for table [{1}].", columnName, LA.LU(tableName, data.y(0)));
        }
      }

      return column;
    }

    // Binds an expression (unary) to a column.
    public static hY Q(ghM cn, hY pb, XM data, string rowIdentifier) {
      // The buffer kind is set to 5 before resolution, so an unresolved column still leaves kind 5
      // but binds no column or name.
      pb.AB((IO.AS)5);
      // Process the operand.

      {
        DDW column;
        DsJ modifier = cn.uC();
        // A table qualifier on the column reference is passed to F so the lookup can use it; an
        // unqualified reference searches by column name alone.
        if (modifier != null) {
          column = F(modifier.e(), cn.R(), data);
        }
        else {
          column = t(cn.R(), data);
        }
        // Bind the name into the buffer.


        if (column != null) {
          pb.AN(column);
          // Check the column addition attributes.
          string name = null;
          {
            // With a row identifier, the column attribute it names supplies the bound name; when
            // there is no identifier, or that attribute is empty, the column's own U() name is
            // used, so identifier xpath on a column without an xpath attribute binds the plain
            // column name.
            name = !LA.Gh(rowIdentifier) ? column.ML(rowIdentifier) : "";
            if (LA.Gh(name))
              name = column.U();
            pb.Au(name);
          }
        }
      }

      return pb;
    }

    // Binds a literal value to an entity.
    public static hY S(Dsk sl, hY pb) {
      // Sets the buffer kind from the literal's DsP type, 2 to 0, 5 to 1, 4 to 2 and 3 to 3, then
      // stores the literal's text. For DsP 1 the kind becomes 8 and the stored value is replaced
      // with null, overwriting the text just set. Other types leave the buffer's previous kind.
      Dsr v = sl.uP();
      if (v.o() == (DsP)2)
        pb.AB((IO.AS)0);

      if (v.o() == (DsP)5)
        pb.AB((IO.AS)1);
      else if (v.o() == (DsP)4)
        pb.AB((IO.AS)2);
      else if (v.o() == (DsP)3)
        pb.AB((IO.AS)3);

      pb.Au(v.e(null));
      if (v.o() == (DsP)1) {
        pb.AB((IO.AS)8);
        pb.Au(null);
      }

      return pb;
    }

    // Binds a list of values to an entity.
    public static hY z(ghE list, hY pb) {
      // Each element's text is read with an empty default; elements whose conversion throws are
      // skipped silently, so the bound list can be shorter than the IN list. The kind is set to 7
      // after the values.
      gEA<string> values = new gEA<string>();
      foreach (gXs item in list.x()) {
        try {
          values.Add(item.uP().e(""));
        }
        catch (Exception) {
        }
      }
      pb.Ar(values);
      pb.AB((IO.AS)7);
      return pb;
    }

    // Whether the statement may run without a connection.
    public static bool QY(RSBContext context) {
      // Requires the context's connection to be an fk and its statement, when present, a kY.
      return aK((fk)context.GetObject("connection"), (kY)context.GetObject("statement"));
    }

    /// <summary>
    /// A connection reporting Bv() allows it on its own; otherwise a non-null statement must report
    /// Oq(). A null statement leaves the decision to the connection alone.
    /// </summary>
    public static bool aK(fk conn, kY statement) {
      if (statement != null)
        return conn.Bv() || statement.Oq();
      return conn.Bv();
    }

    // Builds a query string from the pairs.
    public static string QV(gEA<LV> pairs) {
      // Default form: values encoded with LA.Gx and a leading ? when there are pairs.
      return aa(pairs, true);
    }

    public static string aa(gEA<LV> pairs, bool encode) {
      return l(pairs, encode, true);
    }

    public static string l(gEA<LV> pairs, bool encode, bool prefix) {
      return b(pairs, encode, prefix, false);
    }

    /// <summary>
    /// Pairs are written as k=v joined by &amp;, with ? in front only when prefix is set and there
    /// is at least one pair, so no pairs give an empty string. Keys are never encoded; values are
    /// encoded only when encode is set, by LA.GM with altEncoding and LA.Gx otherwise. Pairs (a, 1)
    /// and (b, 2) with prefix and no encoding give ?a=1&amp;b=2.
    /// </summary>
    public static string b(gEA<LV> pairs, bool encode, bool prefix, bool altEncoding) {
      JqO sb = new JqO("");
      int count = pairs.Lq();
      if (count > 0 && prefix)
        sb.Pu("?");

      for (int i = 0; i < count; i++) {
        sb.Pu(pairs.EN(i).k + "=");
        if (encode)
          sb.Pu(altEncoding ? LA.GM(pairs.EN(i).v) : LA.Gx(pairs.EN(i).v));
        else
          sb.Pu(pairs.EN(i).v);
        if (i != count - 1)
          sb.Pu("&");
      }

      return sb.ToString();
    }

    // Binds a condition expression (composite) to an IRowBuffer which can be bound to an SQLStatement.
    // Clauses such as WHERE and HAVING use binary predicate objects.
    public static bool n(gXY cj, hY p, hY ap, XM data, gYs pN, string rowIdentifier) {
      // Three shapes are bound: column op literal, column op list, and literal op column; in every
      // case the column side goes to p and the value side to ap, and the reversed shape also calls
      // Ql with pN. Any other shape, such as column op column, binds nothing.
      if ((cj.H() is ghM) && (cj.b() is Dsk)) {
        Q((ghM)cj.H(), p, data, rowIdentifier);
        S((Dsk)cj.b(), ap);
      }
      else if ((cj.H() is ghM) && (cj.b() is ghE)) {
        Q((ghM)cj.H(), p, data, rowIdentifier);
        z((ghE)cj.b(), ap);
      }
      else if ((cj.b() is ghM) && (cj.H() is Dsk)) {
        Q((ghM)cj.b(), p, data, rowIdentifier);
        S((Dsk)cj.H(), ap);
        Ql(pN);
      }

      // Reports success unless either buffer's kind is 9 after binding.
      return p.AY() != (IO.AS)9 && ap.AY() != (IO.AS)9;
    }

    // Gets the query type name.
    public static string QD(Dsf type) {
      // Values without a case, such as 15, 20 or 25, give an empty string.
      switch (type) {
        case (Dsf)0:
          return "UNPARSED";
        case (Dsf)1:
          return "SELECT";
        case (Dsf)2:
          return "SELECTINTO";
        case (Dsf)3:
          return "DELETE";
        case (Dsf)4:
          return "INSERT";
        case (Dsf)5:
          return "UPSERT";
        case (Dsf)6:
          return "UPDATE";
        case (Dsf)7:
          return "CACHE";
        case (Dsf)8:
          return "CHECKCACHE";
        case (Dsf)9:
          return "REPLICATE";
        case (Dsf)10:
          return "KILL";
        case (Dsf)11:
          return "GETDELETED";
        case (Dsf)12:
          return "METAQUERY";
        case (Dsf)13:
          return "MEMORYQUERY";
        case (Dsf)14:
          return "LOADMEMORYQUERY";
        case (Dsf)16:
          return "QUERYCACHE";
        case (Dsf)17:
          return "RESET";
        case (Dsf)18:
          return "EXEC";
        case (Dsf)19:
          return "CALL";
        case (Dsf)21:
          return "CREATE";
        case (Dsf)24:
          return "DROP";
        case (Dsf)26:
          return "COMMIT";
        case (Dsf)27:
          return "ROLLBACK";
        case (Dsf)28:
          return "XML";
        case (Dsf)29:
          return "ALTERTABLE";
        case (Dsf)35:
          return "UNKNOWN";
        case (Dsf)31:
          return "SP";
        default:
          return "";
      }
    }

    public static void Ql(gYs op2) {
      if ((op2) == ((gYs)3)) {
        op2 = ((gYs)5);
      }

      if ((op2) == ((gYs)5)) {
        op2 = ((gYs)3);
      }

      if ((op2) == ((gYs)2)) {
        op2 = ((gYs)4);
      }

      if ((op2) == ((gYs)4)) {
        op2 = ((gYs)2);
      }
    }

    #endregion

    #region String Functions

    // Stips quotes from embedded strings.
    private static string StripQuotes(bool want, string name) {
      // Null or empty names are returned untouched; with want set LA.GY is applied, otherwise
      // LA.oK(name, false, true), the same pair GetLineAttributes uses for column names.
      if (LA.Gh(name))
        return name;
      return want ? LA.GY(name) : LA.oK(name, false, true);
    }

    /// <summary>
    /// Writes one api:script document: an api:info header with title, catalog, schema, description
    /// and any other: attributes of lines, one attr line per ordinary column and one input line per
    /// pseudo column, an api:set line per option, then the operation blocks. normalize selects how
    /// quotes are handled in table and column names.
    /// </summary>
    public static string X(DJf lines, DDW[] cd, RSBItem options, string select, string insert, string update, string delete, string query, bool normalize) {
      string tableCat = StripQuotes(normalize, lines.H());
      string tableSchema = StripQuotes(normalize, lines.b());
      string comment = StripQuotes(normalize, lines.S());

      JqO info = new JqO();

      AppendOtherAttributes(lines, info);
      if (info.i() > 0)
        info.Pu(" ");
      // The fixed version attribute is always written after any other: attributes gathered above.
      info.Pu(" other:version=\"").Pu("20").Pu("\"");

      // Capacity is estimated at 200 characters per column; this only sizes the initial buffer.
      JqO sb = new JqO(cd.Length * 200);
      sb.Pu("<api:script xmlns:api=\"http://apiscript.com/ns?v1\" xmlns:xs=\"http://www.evdefen.com/ns/rsbscript/2\" xmlns:other=\"http://apiscript.com/ns?v1\">\r\n");
      sb.Pu("  <api:info title=\"" + comment + "\" ");

      if (!LA.Gh(tableCat))
        sb.Pu("other:catalog=\"" + tableCat + "\" ");
      if (!LA.Gh(tableSchema))
        sb.Pu("other:schema=\"" + tableSchema + "\" ");

      sb.Pu("description=\"" + LA.Gv(LA.Gv(LA.LU(lines.x(), "Generated schema file."))) + "\"");

      sb.Pu(info.ToString() + ">\r\n");

      DPL<string, int> widths = new DPL<string, int>();
      gEA<DPL<string, string>> attrs = new gEA<DPL<string, string>>();
      gEA<DPL<string, string>> inputs = new gEA<DPL<string, string>>();

      // Columns whose IsPseudoColumn attribute reads as true go to inputs and all others to attrs;
      // an attribute that cannot be read counts as false. Both groups update the same widths
      // table, so attr and input lines share one alignment.
      foreach (DDW col in cd) {
        bool psuedoColumn = false;
        try {
          psuedoColumn = LA.LS(col.ML("IsPseudoColumn"), false);
        }
        catch (Exception) {
        }

        if (psuedoColumn) {
          inputs.Add(GetLineAttributes(widths, col, lines.v(), normalize));
        }
        else {
          attrs.Add(GetLineAttributes(widths, col, lines.v(), normalize));
        }
      }

      // Figure out the attribute order.
      gEA<string> attrOrder = new gEA<string>();
      // Fixed attributes come first in this order; other: attributes found on any column follow in
      // the order LA.z returns the width keys, skipping names already listed.
      attrOrder.Add("name");
      attrOrder.Add("xs:type");
      attrOrder.Add("key");
      attrOrder.Add("isrequired");
      attrOrder.Add("columnsize");
      attrOrder.Add("precision");
      attrOrder.Add("scale");
      attrOrder.Add("readonly");
      attrOrder.Add("references");
      attrOrder.Add("description");
      attrOrder.Add("isnullable");

      // Now add in any others.
      string[] names = LA.z<int>(widths);
      foreach (string n in names) {
        if (!attrOrder.Contains(n))
          attrOrder.Add(n);
      }

      // Spacing between the attributes of a line.
      int indent = 3;

      // Now, write the columns.
      for (int i = 0; i < attrs.Lq(); i++) {
        // Lines are written only after every column has been measured. With indent 3, if the
        // longest name attribute is name="orderdate" (16 characters), a line holding name="id" (9)
        // is followed by 16 + 3 - 9 = 10 spaces.
        sb.Pu(WriteLine(indent, widths, attrOrder, attrs.EN(i), false));
      }

      // Now, write the pseudo columns.
      if (inputs.Lq() > 0) {
        // A blank line separates the inputs from the columns and appears only when there is at
        // least one input.
        sb.Pu("\r\n");
        for (int i = 0; i < inputs.Lq(); i++) {
          sb.Pu(WriteLine(indent, widths, attrOrder, inputs.EN(i), true));
        }
      }

      sb.Pu("  </api:info>\r\n\r\n");

      // Each option becomes an api:set line; when reading its value throws RSBException the text
      // NULL is written instead. Backslashes in values are doubled, and names pass through LA.oK.
      if (options != null) {
        string[] attr_names = options.ListAttrs();
        foreach (String attr_name in attr_names) {
          String attr_value = "NULL";
          try {
            attr_value = options.GetAttr(attr_name);
          }
          catch (RSBException) {
          }
          attr_value = EscapeBackslashes(attr_value);

          sb.Pu("  <api:set attr=\"").Pu(LA.oK(attr_name, false, true)).Pu("\" value=\"").Pu(attr_value).Pu("\" />\r\n");
        }
      }

      // The GET block is written for every table type, while the write, merge, delete and
      // deleted-row blocks are left out for views; a block whose operation name is empty produces
      // nothing.
      sb.Pu(GetScriptBlock("GET", select));

      // Based upon the table, write constraints.
      if (!LA.NL(lines.v(), "VIEW")) {
        sb.Pu(GetScriptBlock("POST", insert));
        sb.Pu(GetScriptBlock("MERGE", update));
        sb.Pu(GetScriptBlock("DELETE", delete));
        sb.Pu(GetScriptBlock("GETDELETED", query));
      }

      sb.Pu("</api:script>");

      return sb.ToString();
    }

    // Produce the dictionary of values for a line.
    private static DPL<string, string> GetLineAttributes(DPL<string, int> widths, DDW c, string tableType, bool normalize) {
      // Name, type and description are always added, even when empty, so every line carries them;
      // key, isrequired, the size figures, readonly, references and isnullable appear only when
      // non-empty. A false key or nullable flag therefore yields no attribute rather than false.
      DPL<string, string> dict = new DPL<string, string>();
      // The column name.
      string key = "name";
      string value = normalize ? LA.GY(c.U()) : LA.oK(c.U(), false, true);
      AddAttribute(widths, dict, key, value, true);

      // The type.
      key = "xs:type";
      // gWf.EM turns the column's numeric type code into its type designator.
      value = gWf.EM(c.b());
      AddAttribute(widths, dict, key, value, true);

      // Is this a key?
      key = "key";
      value = c.sq() ? "true" : "";
      AddAttribute(widths, dict, key, value, false);

      // Is this a required?
      key = "isrequired";
      value = LA.LU(c.ML("IsRequired"), "");
      AddAttribute(widths, dict, key, value, false);

      // Display the size, precision, and scale if applicable.
      string[] bsp = Qw(c);
      // Qw leaves "" for the parts that do not apply to the column type, so AddAttribute omits
      // them.
      key = "columnsize";
      value = bsp[0];
      AddAttribute(widths, dict, key, value, false);
      key = "precision";
      value = bsp[1];
      AddAttribute(widths, dict, key, value, false);
      key = "scale";
      value = bsp[2];
      AddAttribute(widths, dict, key, value, false);

      // Determine if this is a readonly.
      key = "readonly";
      // Views give an empty value, so readonly is omitted; other tables always get true or false.
      value = GetReadOnly(c, tableType);
      AddAttribute(widths, dict, key, value, false);

      key = "references";
      value = LA.LU(c.sw(), "");
      AddAttribute(widths, dict, key, value, false);

      key = "description";
      value = LA.Gv(LA.LU(c.sR(), ""));
      AddAttribute(widths, dict, key, value, true);

      // Is this a nullable attribute?
      key = "isnullable";
      value = c.sk() ? "true" : "";
      AddAttribute(widths, dict, key, value, false);

      // Examine other attributes and add them to the list.
      string[] keys = c.BA();
      // Column attributes starting with other:, in any case, are added under their lower-cased
      // name, so other:XPath and other:xpath share one width entry.
      foreach (string attrName in keys) {
        string lowerCased = attrName.ToLower();
        if (lowerCased.StartsWith("other:")) {
          value = c.ML(attrName);
          AddAttribute(widths, dict, lowerCased, LA.Gv(LA.Gv(value)), true);
        }
      }

      return dict;
    }

    // Pack the width into the dictionary.
    private static void AddAttribute(DPL<string, int> widths, DPL<string, string> dict, string key, string value, bool mustAdd) {
      // Backslashes are doubled before measuring, so a value a\b counts as name="a\\b" in the
      // widths; the stored width is the length of the whole key="value" text.
      string param;
      if (value.Length > 0 || mustAdd) {
        value = EscapeBackslashes(value);
        param = key + "=\"" + value + "\"";
        UpdateWidth(widths, key, param);
        dict.e(key, param);
      }
    }

    // Passes along the max
    private static void UpdateWidth(DPL<string, int> widths, string key, string param) {
      // Keeps the longest rendered text per key across every line; a key seen for the first time
      // gets its own length.
      int size = 0;
      if (widths.ContainsKey(key))
        size = widths.S(key);
      widths.e(key, Math.Max(param.Length, size));
    }

    // Writes the next column in.
    private static string WriteLine(int preindent, DPL<string, int> widths, gEA<string> attrOrder, DPL<string, string> dictionary, bool input) {
      // Both openings are eight characters after the four-space indent, so input and attr lines
      // start their attributes in the same column.
      JqO xml = new JqO(input ? "    <input  " : "    <attr   ");

      JAf<string> keys = attrOrder.H();
      try {
        while (keys.MoveNext()) {
          string key = keys.Current;
          // A present attribute is padded out to its key's width plus the indent. An absent one is
          // replaced by width + indent spaces when another line has it, keeping later attributes
          // aligned; keys measured at zero add nothing.
          if (dictionary.ContainsKey(key)) {
            string keyval = dictionary.S(key);
            xml.Pu(keyval).Pu(Spaces(widths.S(key) + preindent - keyval.Length));
          }
          else if (widths.ContainsKey(key) && (widths.S(key) > 0))
            xml.Pu(Spaces(widths.S(key) + preindent));
        }
      }
      finally {
        ((IDisposable)keys).Dispose();
      }

      xml.Pu("/>\r\n");

      return xml.ToString();
    }

    // Determine the size,precision,scale attributes for a column.
    public static string[] Qw(DDW column) {
      // For type 7 or 21 all three parts are filled, so size 10, precision 18 and scale 2 give
      // {"10", "18", "2"}; codes 8, 10, 11, 12, 14 and 15 drop scale, 1, 3, 5 and 16 keep only
      // size, 6 and 17 keep size and scale, and any other code keeps all three.
      int typeNum = column.b();
      string[] bsp = new string[3] { "", "", "" };
      switch (typeNum) {
        case 8:
        case 10:
        case 11:
        case 12:
        case 14:
        case 15:
          bsp[0] = "" + column.j();
          bsp[1] = "" + column.p();
          break;
        case 1:
        case 3:
        case 5:
        case 16:
          bsp[0] = "" + column.j();
          break;
        case 7:
        case 21:
          bsp[0] = "" + column.j();
          bsp[1] = "" + column.p();
          bsp[2] = "" + column.t();
          break;
        case 6:
        case 17:
          bsp[0] = "" + column.j();
          bsp[2] = "" + column.t();
          break;
        default:
          bsp[0] = "" + column.j();
          bsp[1] = "" + column.p();
          bsp[2] = "" + column.t();
          break;
      }
      return bsp;
    }

    private static string GetReadOnly(DDW c, string tableType) {
      string value = "";
      if (!LA.NL(tableType, "VIEW"))
        value = c.sO() ? "true" : "false";
      return value;
    }

    // Returns a string with f " " characters.
    private static string Spaces(int f) {
      // A new char array is zero-filled, so replacing every \0 gives f spaces and f of 0 gives an
      // empty string. WriteLine passes at least the indent, since each width is the maximum of the
      // lengths it covers.
      string retVal = new string(new char[f]).Replace('\0', ' ');
      return retVal;
    }

    private static void AppendOtherAttributes(DJf atrib, JqO pairs) {
      // Calls pairs.Q(0) before appending each other:-prefixed attribute of the table, in LA.so
      // order, as a lower-cased name with its value escaped by LA.Gv.
      pairs.Q(0);
      string[] keys = LA.so(atrib.BA());
      foreach (string key in keys) {
        if (key.ToLower().StartsWith("other:")) {
          string value = atrib.ML(key);
          pairs.Pu(" " + key.ToLower() + "=\"" + LA.Gv(value) + "\"");
        }
      }
    }

    private static string GetScriptBlock(string method, string operation) {
      string retVal = "";
      // An empty method or operation gives an empty string, so the caller's unconditional appends
      // leave no trace for a missing operation; otherwise the op name is placed in an api:call
      // that pushes its result.
      if (!(LA.Gh(method) || LA.Gh(operation))) {
        retVal = "\r\n  <api:script method=\"{0}\">\r\n    <api:call op=\"{1}\">\r\n      <api:push/>\r\n    </api:call>\r\n  </api:script>\r\n";
        retVal = String.Format(retVal, method, operation);
      }
      return retVal;
    }

    // Collects the values of an IN predicate on a column.
    public static void c(gXs cond, gEA<string> keys_in_filter, string columnName) {
      // Recurses into both children of composites. At a binary predicate on columnName, matched by
      // LA.NL, with operator 12 (IN per QX) and a list on the right, each literal's text is added
      // with single quotes doubled by QK; non-literal entries and null values are skipped, and a
      // value equal to an existing entry is not added again.
      if (cond is gXf) {
        gXf gc = (gXf)cond;
        c(gc.a(), keys_in_filter, columnName);
        c(gc.l(), keys_in_filter, columnName);
      }
      else if (cond is gXY) {
        gXY bin = (gXY)cond;
        if (bin.H() is ghM && LA.NL(((ghM)bin.H()).R(), columnName) && bin.b() is ghE && bin.i() == (gYs)12) {
          gXs[] konstants = ((ghE)bin.b()).x();
          foreach (gXs kon in konstants) {
            if (kon is Dsk) {
              string filterValue = ((Dsk)kon).uP().e(null);
              if (filterValue != null && !keys_in_filter.Contains(filterValue))
                keys_in_filter.Add(QK(filterValue));
            }
          }
        }
      }
    }

    // Collects the values of an IN predicate on a column, in packs of at most maxInPredicateValues quoted values.
    public static void i(gXs cond, gEA<string> keys_in_filter, string columnName, Int32 maxInPredicateValues) {
      // Same search as c, but values are quoted and grouped: each pack of up to
      // maxInPredicateValues quoted values becomes one comma-joined entry. With a limit of 2,
      // values a, O'Brien and c give 'a','O''Brien' and then 'c'; the last partial pack is flushed
      // after the loop.
      if (cond is gXf) {
        gXf gc = (gXf)cond;
        i(gc.a(), keys_in_filter, columnName, maxInPredicateValues);
        i(gc.l(), keys_in_filter, columnName, maxInPredicateValues);
      }
      else if (cond is gXY) {
        gXY bin = (gXY)cond;
        if (bin.H() is ghM && LA.NL(((ghM)bin.H()).R(), columnName) && bin.b() is ghE && bin.i() == (gYs)12) {
          gXs[] konstants = ((ghE)bin.b()).x();
          gEA<string> tmp = new gEA<string>();
          foreach (gXs kon in konstants) {
            if (kon is Dsk) {
              String filterValue = ((Dsk)kon).uP().e(null);
              if (filterValue != null && !keys_in_filter.Contains(filterValue))
                tmp.Add("'" + QK(filterValue) + "'");
              if (tmp.Lq() == maxInPredicateValues) {
                keys_in_filter.Add(LA.NZ(",", LA.su(tmp)));
                tmp.Clear();
              }
            }
          }
          if (tmp.Lq() > 0)
            keys_in_filter.Add(LA.NZ(",", LA.su(tmp)));
        }
      }
    }

    // double up quotations around a value to be used in SQL
    public static string QK(string value) {
      // Null passes through; every single quote is doubled, so O'Brien becomes O''Brien for use
      // inside a SQL string literal.
      if (value == null)
        return null;
      return LA.ot(value, "'", "''");
    }

    // Gets the operator as a string.
    public static string QX(gYs op) {
      // Operator 10 and any value outside the listed ones give an empty string.
      if (op == (gYs)0)
        return "NONE";
      if (op == (gYs)1)
        return "EQUAL";
      if (op == (gYs)2)
        return "BIGGER_EQUAL";
      if (op == (gYs)3)
        return "BIGGER";
      if (op == (gYs)4)
        return "SMALLER_EQUAL";
      if (op == (gYs)5)
        return "SMALLER";
      if (op == (gYs)6)
        return "NOT_EQUAL";
      if (op == (gYs)7)
        return "IS_NOT";
      if (op == (gYs)8)
        return "IS";
      if (op == (gYs)9)
        return "FALSE";
      if (op == (gYs)11)
        return "LIKE";
      if (op == (gYs)12)
        return "IN";
      if (op == (gYs)13)
        return "NOT_IN";
      if (op == (gYs)14)
        return "CONTAINS";
      if (op == (gYs)15)
        return "CUSTOM";
      return "";
    }

    #endregion

    #region Matching functions

    // Get the value for a given name in a predicate single-node search expression.
    public static string ae(gXs cond, string name) {
      // Searches without column metadata, so name is compared directly with each predicate's
      // column name.
      return FindValue(cond, null, name, null);
    }

    // Gets the value compared for equality with a column, or with the column whose internal name is packKey.
    private static string FindValue(gXs cond, XM data, string columnName, string packKey) {
      // Returns the text of the first literal compared with operator 1, EQUAL per QX, against the
      // column, in either orientation, so both Name = 'x' and 'x' = Name give x. Other operators
      // and non-literal sides are ignored, and a null condition gives null.
      string retVal = null;
      if (cond == null)
        return retVal;

      // Look for a path.
      if (cond is gXf) {
        gXf composite = (gXf)cond;
        // Only composites whose K() is (ghX)1 are searched, left side before right; any other
        // composite gives null even when a matching predicate lies inside it.
        if (composite.K() == (ghX)1) {
          retVal = FindValue(composite.a(), data, columnName, packKey);
          if (retVal == null)
            retVal = FindValue(composite.l(), data, columnName, packKey);
        }
      }
      else if (cond is gXY) {
        gXY a = (gXY)cond;
        if (a.i() == (gYs)1) {
          Boolean hasName = (a.H() is ghM) && (a.b() is Dsk);
          Boolean hasNameReversed = (a.b() is ghM) && (a.H() is Dsk);
          if (hasName || hasNameReversed) {
            string n;
            string v;
            if (hasName) {
              n = ((ghM)a.H()).R();
              v = ((Dsk)a.b()).uP().e(null);
            }
            else {
              n = ((ghM)a.b()).R();
              v = ((Dsk)a.H()).uP().e(null);
            }

            Boolean nMatches = LA.NL(n, columnName);
            // With column metadata and a packKey, the match is decided by the other:internalname
            // attribute of the column named in the predicate rather than by its name; if that
            // column cannot be looked up, the predicate does not match.
            if (data != null && packKey != null) {
              try {
                DDW modifier = data.S(n);
                nMatches = LA.NL(modifier.ML("other:internalname"), packKey);
              }
              catch (RSBException) {
                nMatches = false;
              }
            }

            if (nMatches)
              retVal = v;
          }
        }
      }

      return retVal;
    }

    // Used for zipping searches.
    public static string aF(gXL<gXg> predicates, string name) {
      // Takes the first ghM predicate named name with a non-null uT() and returns that value's
      // text formatted with the invariant culture, so numbers render the same whatever the thread
      // culture; later matches are ignored and no match gives null.
      string grd = null;
      gXu<gXg> it = predicates.Q();
      try {
        while (it.MoveNext()) {
          gXg p = it.Current;
          if (p is ghM && LA.NL(name, p.R()) && p.uT() != null) {
            grd = p.uT().uP().K("", System.Globalization.CultureInfo.InvariantCulture);
            break;
          }
        }
      }
      finally {
        ((IDisposable)it).Dispose();
      }
      return grd;
    }

    // Determine the type override for some types.
    public static int am(int type, int largeType) {
      // Type 3 maps to Wr<WP>.V, the numeric codes 7, 8, 10, 11, 12, 14 and 15 to Wr<WP>.o, the
      // date and time codes 5, 6 and 17 pass through largeType, and anything else gives Wr<WP>.c.
      int rvt = Wr<WP>.c;
      switch (type) {
        case 3:
          rvt = Wr<WP>.V;
          break;
        case 7:
        case 8:
        case 10:
        case 11:
        case 12:
        case 14:
        case 15:
          rvt = Wr<WP>.o;
          break;
        case 5:
        case 6:
        case 17:
          rvt = largeType;
          break;
        default:
          rvt = Wr<WP>.c;
          break;
      }
      return rvt;
    }

    public static void m(JAC keys, JAL foreq, JAC data) {
      // Pads foreq with nulls until its m() count reaches the key count, but only when data has
      // entries; with three keys, an empty foreq and data holding index 1, foreq becomes three
      // nulls before slot 1 is filled.
      for (; keys.Q() > foreq.m() && data.Q() > 0;) {
        foreq.Add(null);
      }

      // Each integer key of data is written at that index, through o when the index is within
      // foreq's current size and through w when it is at or beyond it.
      for (JAN it = data.H(); it.Tq(); ) {
        int index = (int)it.TA();
        if ((foreq.m()) >= index + 1) {
          foreq.o(index, data.S(index));
        }
        else {
          foreq.w(index, data.S(index));
        }
      }
    }
    #endregion

    #region VList support functions.

    // Determines the key for accessing the connection.
    public static string aR(RSBContext context, RSBItem o) {
      // Read the connection id.
      kE conn = (kE)(object)context.GetObject("connection");
      // Both ids default to 0 when missing, so connection id 5 and query id 12 give 5:12, and a
      // context with neither gives 0:0.
      string queryId = LA.LU((string)(object)context.GetObject("queryid"), "0");

      // iterator@key is set to the query id only when the item already holds a non-empty value
      // there, replacing it.
      if (!LA.Gh(o.GetAttr("iterator@key")))
        o.SetAttr("iterator@key", queryId);

      string iteratorId = LA.LU(conn.Wu("_userconnection"), "0") + ":" + queryId;
      return iteratorId;
    }

    #endregion

    #region Record and Bulk Operation Support.

    // Builds up a map of Name.ToLower() -> Index.
    public static void i(JAC row, XM dataman, string key) {
      // Lower-cases the key attribute values before matching them against row keys.
      su(row, dataman, key, true);
    }

    /// <summary>
    /// row maps names to integer indexes. For each column with a non-empty key attribute, that
    /// value with / turned into _ is looked up in row; attribute order/id finds entry order_id,
    /// which is renamed to the column's lower-cased name orderid while keeping its index.
    /// </summary>
    public static void su(JAC row, XM dataman, string key, bool convert_to_lower) {
      // Based upon the filter, extract the primary key columns.
      DPL<string, int> multilines = new DPL<string, int>();
      gEA<int> indexes = new gEA<int>();
      foreach (DDW dm_col in dataman.x()) {
        string name = dm_col.U().ToLower();
        string unlinedKey = LA.ot(dm_col.ML(key), "/", "_");
        if (!LA.Gh(unlinedKey)) {
          if (convert_to_lower)
            unlinedKey = unlinedKey.ToLower();
          if (row.ContainsKey(unlinedKey)) {
            int dict_index = (int)row.S(unlinedKey);
            // The rename happens only when the column name is not already a row key and its index
            // has not been claimed by another column; otherwise name and index are held back and
            // added after all columns, leaving the original entry in place.
            if (!row.ContainsKey(name) && !(indexes.Contains(dict_index))) {
              // This is the entry. Move it out
              row.Remove(unlinedKey);
              row.j(name, dict_index);
              indexes.Add(dict_index);
            }
            else {
              multilines.e(name, dict_index);
            }
          }
        }
      }

      // Everything out of the multilines stack goes back in now.
      for (JAN it = multilines.w(); it.Tq(); ) {
        string name = (string)it.TA();
        int index = multilines.S(name);
        row.j(name, index);
      }
    }

    // Collect the key values of the filter.
    public static void l(JAC row, XM data, gYX filter, JAC smallRow, string key) {
      // ghN filters are handled by w from their search predicates. Other filters are searched per
      // column for an equality value with ae, and a column is added only when its key attribute
      // reads true and a value was found.
      if (filter is ghN) {
        w(row, data, filter, smallRow, key);
      }
      else {
        // New indexes start at row's current count so existing entries keep theirs; with two
        // entries already present the first added key gets 2, and smallRow maps each new index to
        // its filter value.
        int newKey = row.Q();
        foreach (DDW dm_col in data.x()) {
          string name = dm_col.U();
          string value = ae(filter.uB(), name);
          if (LA.LS(dm_col.ML(key), false) && !LA.Gh(value)) {
            row.j(name.ToLower(), newKey);
            smallRow.j(newKey, value);
            newKey++;
          }
        }
      }
    }

    // Collect the key values of the filter's search predicates.
    public static void w(JAC row, XM dataman, gYX filter, JAC smallRow, string key) {
      // Predicates are skipped unless they are a ghM, uI() is false and uT() reports uk(); a null
      // value is skipped too. The column is looked up by the predicate's name, and only when its
      // key attribute reads true through LA.LH are its lower-cased name and the value added under
      // the next index, which starts at row's current count.
      gXL<gXg> bs = filter.uu();
      int kval = row.Q();
      gXu<gXg> it = bs.Q();
      try {
        while (it.MoveNext()) {
          gXg search = it.Current;
          if (!(search is ghM) || search.uI() || !search.uT().uk())
            continue;
          string value = search.uT().uP().e(null);
          if (value == null)
            continue;
          DDW column = dataman.S(search.R());
          bool found_a_key = LA.LH(column.ML(key), false);

          if (found_a_key) {
            row.j(column.U().ToLower(), kval);
            smallRow.j(kval, value);
            kval++;
          }
        }
      }
      finally {
        ((IDisposable)it).Dispose();
      }
    }

    /// <summary>
    /// Appends queryCols to buffer.n(), gives the combined columns to the result set, then builds
    /// one row per item from its attributes in that column order. Without query columns a single id
    /// column (16, 32) is used.
    /// </summary>
    public static void z(DDW[] queryCols, IX buffer, JAM<RSBItem> result) {
      // Use a default column when no columns are given.
      if (queryCols == null || queryCols.Length == 0)
        queryCols = new DDW[1] { new DDW("id", 16, 32) };

      gEA<DDW> c_cols = buffer.n();

      foreach (DDW col in queryCols) {
        c_cols.Add(col);
      }

      gJY resultset = buffer.m();

      resultset.U(c_cols.t(typeof(DDW)));

      int ncols = c_cols.Lq();
      foreach (RSBItem o in result) {
        JAL e = new JAL(ncols);
        JAf<DDW> cols = c_cols.H();
        try {
          while (cols.MoveNext()) {
            DDW rsb_col = cols.Current;
            string cn = rsb_col.U();
            string val = o.GetAttr(cn);
            // AffectedRows is rewritten: an item whose Success reads true (the default when
            // missing) and has no error message, status code or description reports 0. Otherwise
            // an empty count, or one LA.LQ reads as above 1, becomes 1, so Success=false with
            // AffectedRows 3 reports 1, while a failed item's 0 or 1 is kept.
            if (cn.Equals("AffectedRows")) {
              bool noMessage = LA.LS(o.GetAttr("Success"), true) && LA.Gh(o.GetAttr("ErrorMessage")) &&
                               LA.Gh(o.GetAttr("ErrorStatusCode")) && LA.Gh(o.GetAttr("ErrorDescription"));
              if (noMessage) {
                val = "0";
              }
              else if (LA.Gh(val) || LA.LQ(val, 0) > 1) {
                val = "1";
              }
            }
            e.Add(val);
          }
        }
        finally {
          ((IDisposable)cols).Dispose();
        }

        try {
          resultset.R(e);
        }
        catch (Exception error) {
          throw new RSBException("", JED.d(error), error);
        }
      }
    }
    #endregion

    #region Bulk Operation Support Methods.

    // Find out if the given filter is one which lets us be "bulk" or not.
    public static bool Qi(gYX filter) {
      // True when the filter is one of four shapes and carries its nested part; QP reads uY() from
      // the same parts to name the operation.
      if (filter is ghN && ((ghN)filter).G() != null)
        return true;

      if (filter is Dsq && ((Dsq)filter).Bq() != null)
        return true;

      if (filter is ghW && ((ghW)filter).Q() != null)
        return true;

      if (filter is DsE && ((DsE)filter).G() != null)
        return true;

      return false;
    }

    // Determines if we should use a bulk syntax or not.
    public static bool aL(DJC comm, fk @base) {
      // A statement already marked by K() uses bulk syntax. Otherwise bulk syntax is chosen only
      // when aj does not find the command connectionless and the statement has no b() part.
      bool doingConnId = aj(@base, comm);
      bool bulkSyntax = comm.BM().K();
      if (!bulkSyntax)
        bulkSyntax = !doingConnId && comm.BM().b() == null;
      return bulkSyntax;
    }

    // Determines if the query is ok to be connectionless.
    public static bool aj(fk conn, DJC comm) {
      // Requires Bu() to be 1, and then either a connection reporting Bv() or a statement whose
      // b() part is a gZk.
      return (comm.Bu() == 1 && (conn.Bv() || comm.BM().b() is gZk));
    }

    // Gets the replication check columns of a table.
    public static string[] vd(kE conn, DsJ table, Ak context) {
      // Determine the columns to fetch.
      string columnNames = LA.LU(conn.Wu("ReplicateTimeCheckColumns"), "");
      // Required columns come from ReplicateTimeCheckColumns; the optional list is the (DDP)118
      // string array joined with commas, read from the connection for fk and from VLO.dsz
      // otherwise. Both lists go to K.
      string line = ",";
      string allColumnPP;

      if (conn is fk) {
        fk c = (fk)conn;
        allColumnPP = LA.NZ(line, c.JV((DDP)118, new string[] { "" }));
      }
      else {
        allColumnPP = LA.NZ(line, VLO.dsz.i((DDP)118, new string[] { "" }));
      }

      string[] results = K(conn, table, context, columnNames, allColumnPP);
      return results;
    }

    // Does the heavy lifting for a query for replication columns from a bunch of tables, expecting one or two columns.
    public static string[] K(kE conn, DsJ queryTable, Ak context, string firstColumns, string optionalColumns) {
      // Determine default values if null.
      string catalog = queryTable.S();
      // Missing catalog and schema on the table fall back to the connection's WD() and WJ();
      // columns from firstColumns come before those from optionalColumns.
      if (catalog == null)
        catalog = conn.WD();

      string schema = queryTable.l();
      if (schema == null)
        schema = conn.WJ();

      string tableName = queryTable.e();

      // Build up a list of columns to fetch.
      gEA<string> columns = new gEA<string>();
      // If resolving either list throws, the failure is logged as a warning when a logger is given
      // and nothing from either list is kept, so the result can be an empty array.
      try {
        gEA<string> regularColumns = X(firstColumns, catalog, schema, tableName, ',');
        gEA<string> optionalCols = X(optionalColumns, catalog, schema, tableName, ',');

        columns.l(regularColumns);
        columns.l(optionalCols);
      }
      catch (Exception error) {
        if (context != null)
          context.L(2, qC.XS, hB.Q("Warning: {0}", LA.hx(error)));
      }

      // We may have nothing.
      return columns.t(typeof(string));
    }

    // conversion to a usable replication list based upon the rules above
    public static gEA<string> X(string columnNames, string catalog, string schema, string tableName, char separator) {
      // Determines a set of column names for the top level table.
      ConnectionStringReader tl = new ConnectionStringReader(columnNames);
      // Reads columnNames as a separator-delimited list. An entry without a value is a plain
      // column name for any table; an entry with a value names a table, possibly qualified, and
      // its value lists that table's columns.
      tl.w(true);
      tl.H(separator);

      XT uect = tl.a();
      gEA<string> colnames = new gEA<string>();

      JAC hmap = new JAC();
      gXV ru = gXV.c();

      for (; uect != null; uect = tl.a()) {
        // Raw name.
        if (uect.S == null) {
          colnames.Add(uect.h);
        }
        else {
          // Build up a qualified name fragment.
          DsJ temp = DgP.R(new DsO(uect.h));
          // The table part is parsed as a qualified name and turned into an identifier with gXV
          // and LA.jo, the same form built below for the requested table so the two can be
          // compared as keys.
          string rt = temp.e();
          string identifier = LA.jo(ru.cP(DsJ.n(temp.S(), temp.l(), rt).v()));
          hmap.j(identifier, uect.S);
        }
      }

      // Apply the configured values to the columns.
      {
        // See if we have anything.
        // Catalog, Schema, Table...
        {
          // The most specific entry is looked for first: catalog, schema and table, then schema
          // and table, then table alone. A match returns only that entry's columns, split on ;,
          // and ignores the plain names. With a plain entry ModifiedDate and an Orders entry whose
          // value is Updated;Created, table Orders gets Updated and Created while any other table
          // gets ModifiedDate.
          String propKey = LA.jo(ru.cP(DsJ.n(catalog, schema, tableName).v()));
          Boolean keyWasFound = false;
          if (hmap.ContainsKey(propKey)) {
            keyWasFound = true;
          }
          if (!keyWasFound) {
            // Schema, Table.
            propKey = LA.jo(ru.cP(DsJ.n(null, schema, tableName).v()));
            if (hmap.ContainsKey(propKey)) {
              keyWasFound = true;
            }
          }
          if (!keyWasFound) {
            // Table.
            propKey = LA.jo(ru.cP(DsJ.i(tableName).v()));
            if (hmap.ContainsKey(propKey)) {
              keyWasFound = true;
            }
          }

          // Got one.
          if (keyWasFound) {
            gEA<string> names = new gEA<string>();
            string v = (string)hmap.S(propKey);
            if (v.Contains(";")) {
              string[] pieces = LA.oj(v, true, ";");
              if (pieces != null) {
                foreach (string pc in pieces) {
                  names.Add(pc);
                }
              }
            }
            else {
              names.Add(v);
            }
            return names;
          }
        }
      }

      // No table-specific entry matched, so the plain names apply, possibly none.
      return colnames;
    }

    // Determines if the node set came from select, put, post or delete.
    public static string QP(gYX filter) {
      // Reads the same parts as Qi, in a different order; a filter with none of them gives an
      // empty string.
      if (filter is ghW && ((ghW)filter).Q() != null) {
        return ((ghW)filter).Q().uY();
      }
      else if (filter is Dsq && ((Dsq)filter).Bq() != null) {
        return ((Dsq)filter).Bq().uY();
      }
      else if (filter is ghN && ((ghN)filter).G() != null) {
        return ((ghN)filter).G().uY();
      }
      else if (filter is DsE && ((DsE)filter).G() != null) {
        return ((DsE)filter).G().uY();
      }
      return "";
    }
    #endregion

    #region HTTP functions

    // Convert an operation name to its flag.
    public static uint aB(string name, uint def) {
      uint rv;

      // Each known hD operation name maps to its paired flag; an empty or unmatched name returns
      // def.
      if (LA.Gh(name))
        rv = def;
      else if (hD.Q.Equals(name))
        rv = hD.A;
      else if (hD.m.Equals(name))
        rv = hD.h;
      else if (hD.P.Equals(name))
        rv = hD.Y;
      else if (hD.bkb.Equals(name))
        rv = hD.n;
      else if (hD.bkc.Equals(name))
        rv = hD.U;
      else if (hD.E.Equals(name))
        rv = hD.O;
      else if (hD.u.Equals(name))
        rv = hD.M;
      else if (hD.F.Equals(name))
        rv = hD.x;
      else if (hD.r.Equals(name))
        rv = hD.T;
      else if (hD.bkd.Equals(name))
        rv = hD.q;
      else if (hD.bke.Equals(name))
        rv = hD.J;
      else if (hD.S.Equals(name))
        rv = hD.g;
      else if (hD.V.Equals(name))
        rv = hD.I;
      else if (hD.c.Equals(name))
        rv = hD.d;
      else if (hD.W.Equals(name))
        rv = hD.e;
      else
        rv = def;

      return rv;
    }
    #endregion

    // Whether tables are requested.
    public static bool Qr(RSBContext input) {
      bool iid = aU(input, "TABLE");
      return iid;
    }

    // Whether views are requested.
    public static bool QH(RSBContext input) {
      bool @staticaccess = aU(input, "VIEW");
      return @staticaccess;
    }

    // Whether the table type is requested; true when no table type is given.
    public static bool aU(RSBContext input, string tableTypeCompare) {
      // With no TableType inputs every type counts as requested; otherwise true only when some
      // input matches tableTypeCompare by LA.NL. Qr and QH use this for TABLE and VIEW.
      bool rv = false;

      int count = input.GetInputCount("TableType");
      if (count > 0) {
        for (int i = 0; i < count; i++) {
          string tableType = input.GetInput("TableType", i);
          if (LA.NL(tableTypeCompare, tableType)) {
            rv = true;
            break;
          }
        }
      }
      else {
        rv = true;
      }

      return rv;
    }

    #region Filestore

    // Gets an array of file listing objects.
    public static DJs[] ss(fk @base, string table_catalog, string table_schema, string table_name) {
      // Lists columns with R set and t and C cleared on the YB, and builds file listings for key
      // columns only.
      YB pbf = new YB();
      pbf.R = true;
      pbf.t = false;
      pbf.C = false;

      DDW[] all_columns = @base.U(table_catalog, table_schema, table_name, pbf);
      gDP tempy = new gDP();

      // Track duplicate file names.
      DPL<string, int> filenames = new DPL<string, int>();
      foreach (DDW col in all_columns) {
        if (col.sq()) {
          string relativefilepath = QN(col);
          // Key columns share the PRIMARYKEY name from QN, so a counter tells them apart: the
          // first column with a given path gets 0, the next 1 and so on; a table with keys Id and
          // Region yields 0 and 1 under the same ..._PRIMARYKEY_INDEX name.
          int duplicateskeycount = filenames.ContainsKey(relativefilepath) ? filenames.S(relativefilepath) + 1 : 0;
          filenames.e(relativefilepath, duplicateskeycount);

          tempy.n(new DJs(col.G(), col.R(), col.w(), relativefilepath, col.U(), true, true, 3, "A", duplicateskeycount, null));
        }
      }

      return tempy.Q();
    }

    #endregion

    #region HTTP File.

    // Gets the options for a given connection.
    public static VJ QM(fk @base) {
      // Full options, including custom headers.
      return ao(@base, true);
    }

    /// <summary>
    /// Builds a VJ from the connection settings. Unlike a(), which writes item attributes, this
    /// sets typed values with defaults: keep-alive on, timeout from options.QW(), ports 0, proxy
    /// SSL type auto and client certificate subject *.
    /// </summary>
    public static VJ ao(fk @base, bool full) {
      VJ options = new VJ();
      options.xi(LA.LS(@base.Wu("UseHTTPKeepAlive"), true));
      String rawurl = @base.Wu("url");
      if (!LA.Gh(rawurl)) {
        if (!rawurl.ToLower().StartsWith("http://") && !rawurl.ToLower().StartsWith("https://"))
          throw JB.v("HttpException", JB.Y);
        options.jQ(rawurl);
      }
      options.WR(@base.BU());
      options.WA(@base.BQ());
      options.@is(VP.G((kE)@base));
      options.je(LA.LQ(@base.Wu("Timeout"), options.QW()));
      options.jR(@base.Wu("ProxyServer"));
      options.jO(@base.Wu("ProxyAutoDetect"));
      options.jx(LA.LQ(@base.Wu("ProxyPort"), 0));
      options.jA(@base.Wu("ProxyUser"));
      options.jj(@base.Wu("ProxyPassword"));
      options.jm(LA.LU(@base.Wu("ProxySSLType"), "auto"));
      options.jW(@base.Wu("ProxyAuthScheme"));
      options.ji(@base.Wu("ProxyExceptions"));
      options.Wk(@base.Wu("FirewallServer"));
      options.Wt(LA.LQ(@base.Wu("FirewallPort"), 0));
      options.WP(@base.Wu("FirewallUser"));
      options.WN(@base.Wu("FirewallPassword"));
      options.WG(LA.LU(@base.Wu("FirewallType"), ""));
      // SSLServerCert is preferred; SSLCert is used only when no server certificate is set.
      String cert = @base.Wu("SSLServerCert");
      if (LA.Gh(cert))
        cert = @base.Wu("SSLCert");
      options.jH(cert);
      options.jB(@base.Wu("SSLClientCert"));
      options.jC(@base.Wu("SSLClientCertPassword"));
      options.jN(LA.Gh(@base.Wu("SSLClientCertSubject")) ? "*" : @base.Wu("SSLClientCertSubject"));
      options.jt(@base.Wu("SSLClientCertType"));
      options.ii(@base.Wu(""));
      if (@base.WN((DDP)191) != null)
        options.js(((int)@base.WN((DDP)191)));
      options.iG(@base.Wu("localhost"));
      options.xW(@base.Wu("UserAgent"));

      // Status-code lists are comma-separated and each entry is converted by LA.ja, so
      // RetryStatusCodes 429,503 gives {429, 503}.
      if (!LA.Gh(@base.Wu("RetryStatusCodes"))) {
        String[] statusCodes = LA.NS(@base.Wu("RetryStatusCodes"), ",");
        int[] statusCodesInt = new int[statusCodes.Length];
        for (int i = 0; i < statusCodes.Length; i++)
          statusCodesInt[i] = LA.ja(statusCodes[i]);
        options.jL(statusCodesInt);
      }

      if (!LA.Gh(@base.Wu("KeyNotFoundStatusCodes"))) {
        String[] statusCodes = LA.NS(@base.Wu("KeyNotFoundStatusCodes"), ",");
        int[] statusCodesInt = new int[statusCodes.Length];
        for (int i = 0; i < statusCodes.Length; i++)
          statusCodesInt[i] = LA.ja(statusCodes[i]);
        options.iN(statusCodesInt);
      }

      if (!LA.Gh(@base.Wu("PlatformErrors")))
        options.jD(LA.NS(@base.Wu("PlatformErrors"), ","));

      // Headers are parsed with the same rules as in a(), but only when full is set; QM passes
      // true.
      if (!LA.Gh(@base.Wu("customheaders")) && full) {
        String[] hdrs = LA.Nr(LA.ot(@base.Wu("customheaders"), "\\r\\n", "\n"), '\n');

        for (int i = 0; i < hdrs.Length; i++) {
          hdrs[i] = hdrs[i].Replace("\r", "");
          int j = hdrs[i].IndexOf(':');
          if (j > 0 && (hdrs[i].Length > j + 1)) {
            String name = hdrs[i].Substring(0, j);
            if (hdrs[i][j + 1] == ' ')
              j++;
            String value = hdrs[i].Substring(j + 1);

            options.G(name, value);
          }
        }
      }

      if (!LA.Gh(@base.Wu("charset")))
        options.WO(@base.Wu("charset"));

      if (!LA.Gh(@base.Wu("retryoncommonerror")))
        options.jv(LA.LS(@base.Wu("retryoncommonerror"), true));

      if (!LA.Gh(@base.Wu("platformerrors"))) {
        String[] errs = LA.NU(@base.Wu("platformerrors"), true);
        options.jD(errs);
      }

      if (!LA.Gh(@base.Wu("encodingsensitiveattributes")))
        options.WL(LA.LS(@base.Wu("encodingsensitiveattributes"), false));

      if (!LA.Gh(@base.Wu("encodingsensitivepostdata")))
        options.WD(LA.LS(@base.Wu("encodingsensitivepostdata"), false));

      options.iO(@base.Wu("HTTPTestFile"));
      options.iW(LA.LS(@base.Wu("HttpTestFileIsByteData"), options.Rn()));

      String __file = @base.Wu("GenerateHTTPTestFile");
      String __params = @base.Wu("GenerateHTTPTestFileParams");
      // When generating test files, VO.w receives the file, the folder from GetFileStreamFolder,
      // which may be null, and the parameter text.
      if (!LA.Gh(__file)) {
        String __fpath = GetFileStreamFolder((kE)@base);
        options.iQ(VO.w(__file, __fpath, __params));
      }
      options.xO(@base.Wu("user"));
      options.iZ(@base.Wu("password"));
      options.ix(@base.Jg("UseNTLMv1", false));
      options.e(@base.Wu(""));
      options.im(@base.Wu("kerberosspn"));
      options.iA(@base.Wu("KerberosRealm"));
      options.iu(@base.Wu("KerberosKDC"));
      options.iv(@base.Wu("KerberosServiceRealm"));
      options.iD(@base.Wu("KerberosServiceKDC"));
      options.iL(@base.Wu("kerberostoken"));

      // Same ticket-cache fallback to KRB5CCNAME as in a().
      if (!LA.Gh(@base.Wu("KerberosTicketCache")))
        options.iF(@base.Wu("KerberosTicketCache"));
      else {
        String ticketfile = vY("KRB5CCNAME", null, @base.WO());
        if (!LA.Gh(ticketfile) && LA.Q(ticketfile))
          options.iF(ticketfile);
      }

      options.iy(@base.Wu("kerberoskeytabfile"));
      options.iH(LA.oi(@base.Wu("KerberosEncryptionTypes"), "\\s", ""));
      options.iB(LA.LH(@base.Wu("KerberosUseTCP"), true));

      // Set cookies.
      if (!LA.Gh(@base.Wu("cookies"))) {
        // Cookies are split by the same rules as H(string, RSBItem) but added to the options by
        // name.
        string[] arr = LA.Nr(@base.Wu("cookies"), ';');
        for (int i = 0; i < arr.Length; i++) {
          string cookie = arr[i].Trim();
          if (cookie.IndexOf('=') > -1) {
            string name = JqD.Q(cookie, 0, cookie.IndexOf('='));
            string value = "";
            if (cookie.IndexOf('=') < (cookie.Length - 1))
              value = JqD.H(cookie, cookie.IndexOf('=') + 1);
            options.j(name, value);
          }
        }
      }

      // Logging.
      if (!LA.Gh(@base.Wu("Verbosity"))) {
        // Logging settings are copied only when a verbosity is set. The sensitive-name list is
        // built as in a(), and when v() is basic the Authorization header is added to the QR()
        // list as well.
        options.iP(@base.WO());
        options.ie(@base.Wu("Logfile"));
        options.xj(@base.Wu("Verbosity"));
        options.WQ(LA.LS(@base.Wu("hidingrequest"), false));
        options.WZ(LA.LS(@base.Wu("hidingresponse"), false));

        JqO sb = new JqO();
        foreach (string att in gg.t()) {
          if (sb.i() > 0)
            sb.Pu(",");
          sb.Pu(att);
        }
        foreach (string att in gg.b()) {
          if (sb.i() > 0)
            sb.Pu(",");
          sb.Pu(att);
        }

        if (!LA.Gh(sb.ToString())) {
          options.jF(sb.ToString());
          if (options.v() != null && LA.NL(options.v(), "basic"))
            options.QR().Add("Authorization");
        }
      }

      // Extra behaviors go through Wj as name=value strings. The internal security API takes
      // precedence when both it and the managed one are enabled, and AlwaysFireStartTransfer is
      // always sent, defaulting to true.
      String recordTo = @base.Wu("recordtofile");
      if (!LA.Gh(recordTo))
        options.Wj("RecordToFile=\"" + recordTo + "\"");

      if (LA.LS(@base.Wu("UseInternalSecurityAPI"), false))
        options.Wj("UseInternalSecurityAPI=true");
      else if (LA.LS(@base.Wu("UseManagedSecurityAPI"), false))
        options.Wj("UseManagedSecurityAPI=true");
      if (LA.LS(@base.Wu("UsePlatformHTTP"), false))
        options.Wj("UsePlatformHTTPClient=true");
      if (!LA.Gh(@base.Wu("SSLEnabledProtocols")))
        options.Wj("SSLEnabledProtocols=" + @base.Wu("SSLEnabledProtocols"));
      if (LA.LS(@base.Wu("PreAuthenticate"), false))
        options.Wj("PreAuthenticate=true");
      if (!LA.Gh(@base.Wu("PostDataAfterNegotiate")))
        options.Wj("PostDataAfterNegotiate=" + LA.LS(@base.Wu("PostDataAfterNegotiate"), true));
      options.Wj("AlwaysFireStartTransfer=" + LA.LS(@base.Wu("AlwaysFireStartTransfer"), true));

      // intconfig settings follow the same naming and empty-value rule as in a(), but go to Wj as
      // name=value strings.
      JAf<string> config = @base.WV().H();
      try {
        while (config.MoveNext()) {
          String partial = config.Current;
          if (partial != null && partial.StartsWith("intconfig")) {
            String key = JqD.H(partial, "IntConfig".Length);
            String value = @base.Wu(partial);
            if (!LA.Gh(key) && !LA.Gh(value))
              options.Wj(key + "=" + value);
            else 
              throw new RSBException("Connection Exception", "Internal config name and value cannot be empty.");
          }
        }
      }
      finally {
        ((IDisposable)config).Dispose();
      }
      return options;
    }

    #endregion

    #region Connection Pool functions.

    // Ensures that the operations are allowed.
    public static void vv(kL conn, string op, string name) {
      // Each comma-separated operation in op must have its flag bit set in conn.Wh(); names aB
      // does not know map to hD.A. The first disallowed one throws, with a message naming name
      // rather than the operation, and a null op skips the check.
      uint check = conn.Wh();
      if (op != null) {
        string[] allowed = LA.NS(op, ",");
        foreach (string op_name in allowed) {
          uint operation_id = aB(op_name, hD.A);
          if ((check & operation_id) == 0) {
            throw hN.w("CheckConstraint", "The provider does not allow the \"{0}\" operation.", name);
          }
        }
      }
    }

    // Only returns that the operation is in the allowed operations.
    public static bool aN(kL ci, String action) {
      // A missing or empty allowed list gives false; otherwise the action must be found by LA.NB.
      String[] ary = ci.JV((DDP)104, null);
      if (ary != null && ary.Length > 0)
        return LA.NB(ary, action) > -1;

      return false;
    }
    #endregion

    #region Miscellany

    // Constructs a file name for a column; primary keys use a common name.
    public static string QN(DDW c) {
      // Every key column of a table gets the shared PRIMARYKEY name; other columns use their own
      // name.
      string idtallINDEX = sj(c.G(), c.R(), c.w(), c.sq() ? "PRIMARYKEY" : c.U());

      return idtallINDEX;
    }

    // Constructs a name for use in replication scripts
    public static string sj(string cat, string sch, String tb, String col) {
      // Empty catalog or schema parts are left out, the result is upper-cased and dots become
      // underscores: db, dbo, Orders and Id give DB_DBO_ORDERS_ID_INDEX, and an empty catalog with
      // schema sales.v1 gives SALES_V1_ORDERS_ID_INDEX.
      JqO sb = new JqO();
      if (!LA.Gh(cat))
        sb.Pu(cat).Pu("_");
      if (!LA.Gh(sch))
        sb.Pu(sch).Pu("_");
      sb.Pu(tb).Pu("_").Pu(col).Pu("_INDEX");

      string name = sb.ToString().ToUpper();
      if (LA.ob(name, ".", false)) 
        name = LA.ot(name, ".", "_");
      return name;
    }

    // Hash a value using MD5.
    public static byte[] Qf(byte[] value) {
      // Same as aY with MD5.
      return aY("MD5", value);
    }

    // Hash a value using a specified algorithm.
    public static byte[] aY(string name, byte[] value) {
      AsZ dataman;
      try {
        dataman = new AsZ();
        // Hyphenated SHA spellings are rewritten without hyphens, SHA-256 to SHA256 and SHA3-256
        // to SHA3_256; any other name, including MD5, is passed as given. Every failure is
        // rethrown wrapped in EM.
        if (LA.NL(name, "SHA-1"))
          name = "SHA1";
        else if (LA.NL(name, "SHA-256"))
          name = "SHA256";
        else if (LA.NL(name, "SHA-384"))
          name = "SHA384";
        else if (LA.NL(name, "SHA-512"))
          name = "SHA512";
        else if (LA.NL(name, "SHA3-224"))
          name = "SHA3_224";
        else if (LA.NL(name, "SHA3-256"))
          name = "SHA3_256";
        else if (LA.NL(name, "SHA3-384"))
          name = "SHA3_384";
        else if (LA.NL(name, "SHA3-512"))
          name = "SHA3_512";

        dataman.G(false);
        dataman.j(name);
        dataman.x(value);
        dataman.H();
        return dataman.c();
      }
      catch (Exception error) {
        throw new EM(error);
      }
    }

    /// <summary>
    /// Keyed variant: value goes through R and key through x before running, and any failure is
    /// wrapped in EM as in aY. The name is passed unchanged, so the hyphenated spellings aY
    /// rewrites are not rewritten here.
    /// </summary>
    public static byte[] vU(string name, byte[] value, byte[] key) {
      try {
        AsZ ai = new AsZ();
        ai.G(false);
        ai.j(name);
        ai.R(value);
        ai.x(key);
        ai.H();
        return ai.c();
      }
      catch (Exception error) {
        throw new EM(error);
      }
    }

    /// <summary>
    /// Configures an AsB with the requested length and R(3), runs it and returns its output bytes.
    /// </summary>
    public static byte[] Qt(int length) {
      AsB ai = new AsB();
      ai.K(length);
      ai.R(3);
      ai.H();
      byte[] v = ai.v();
      return v;
    }

    // Parses the references of a column.
    public static DDY[] aW(DDW c, JAC alnu) {
      // A column without references gives gWf.S; otherwise the text is tokenized and each
      // comma-separated reference becomes one DDY.
      string refs = c.sw();
      if (LA.Gh(refs))
        return gWf.S;

      gsr tights = new gsr();

      DsO tightManager = new DsO(refs);
      for (; ; ) {
        string forid = null;
        gXL<string> sect = new gXL<string>(4);
        DsW token = tightManager.w();
        DsW after = tightManager.n();
        // When the token after the first is =, the first token is taken as the reference's id and
        // parsing resumes after the =, so fk1 = Orders.Id has id fk1.
        if (after.s == (DsZ)7 && after.D.Equals("=")) {
          forid = token.D;
          tightManager.d();
          token = tightManager.w();
        }
        // Parts keep accumulating while the following token equals DsW.l. They are read right to
        // left into column, table, entity and qualifier, so db.dbo.Orders.Id fills all four and
        // Orders.Id only column and table.
        do {
          sect.Add(token.D);
          token = tightManager.n();
          if (!(token.Equals(DsW.l)))
            break;
          tightManager.d();
          token = tightManager.w();
        } while (token != null && !token.U());
        string qualif = null;
        string entity = null;
        string tbl = null;
        string atrin = null;
        int count = sect.v();
        if (count > 0)
          atrin = sect.e(count - 1);
        if (count > 1)
          tbl = sect.e(count - 2);
        if (count > 2)
          entity = sect.e(count - 3);
        if (count > 3)
          qualif = sect.e(count - 4);

        string rlup = gWf.gr(qualif, entity, tbl, atrin);

        // Without an explicit id, one is built by gWf.P from the column and the parts.
        if (LA.Gh(forid))
          forid = gWf.P(c, qualif, entity, tbl, atrin);

        // alnu counts references per id: the first gets 1 and a later one with the same id gets 1
        // plus the stored value, 2 after a stored 1; the new value is stored back, so reusing alnu
        // across columns keeps the count growing.
        short id = 1;
        if (alnu.ContainsKey(forid))
          id += (short)alnu.S(forid);
        alnu.j(forid, id);

        tights.n(new DDY(id, qualif, entity, tbl, atrin, c.G(), c.R(), c.w(), c.U(), rlup, forid, 7, null));

        // The loop ends unless the token after the reference is a comma.
        if (token == null || !(token.D.Equals(",")))
          break;
        tightManager.d();
      }

      return tights.F();
    }
    #endregion

    #region Wrappers for mock context

    /// <summary>
    /// True when any of six test-file names, in connection and internal item spellings, is
    /// non-empty on the connection or on the context's input item; each name is checked on both
    /// before the next.
    /// </summary>
    public static bool QE(RSBContext context) {
      kE conn = (kE)(object)context.GetObject("connection");
      RSBItem item = context.GetInputItem();

      string[] valueNames = new string[] {
        "HTTPTestFile",
        "GenerateHTTPTestFile",
        "GenerateHTTPTestFileParams",
        "__httptestfile",
        "__genhttptestfile",
        "__genhttptestfileparams"
      };

      foreach (string valueName in valueNames) {
        if (!LA.Gh(conn.Wu(valueName)))
          return true;
        if (!LA.Gh(item.GetAttr(valueName)))
          return true;
      }

      return false;
    }

    public static string Qu(string fileName) {
      // vY returns null rather than its default when the variable is simply unset, so LA.LU
      // supplies the default too. A trailing backslash is ensured before the U() folder and the
      // file name are added: the default root with a.txt gives C:\dev\tests\v24\a.txt.
      String path = LA.LU(vY("testfilespath", "C:\\dev\\tests", null), "C:\\dev\\tests");
      if (!path.EndsWith("\\"))
        path += "\\";
      path = path + U() + "\\" + fileName;
      return path;
    }

    public static string U() {
      // Takes the text before the first dot of the version string and prefixes v, giving v24.
      string version = "24.0.9175.0";
      string tempName1 = "v" + JqD.Q(version, 0, version.IndexOf('.'));
      return tempName1;
    }

    // Gets the IOStore.
    public static belmeVan QJ(RSBContext context) {
      // Reads the fileutil entry from the connection's BL() state store; the connection must be an
      // fk and the entry a belmeVan or the cast throws.
      belmeVan iostore = (belmeVan)((fk)(object)context.GetObject("connection")).BL().qY("fileutil");
      return iostore;
    }

    public static belmeVan QA(fk @base) {
      belmeVan iostore = (belmeVan)@base.BL().qY("fileutil");
      return iostore;
    }

    public static gJE Qz(RSBContext context)    {
      // The connection's own store, unlike cs, which reads a separate statestore object from the
      // context.
      gJE statestore = ((fk)(object)context.GetObject("connection")).BL();
      return statestore;
    }

    public static gJE cs(RSBContext context)    {
      gJE statestore = (gJE)context.GetObject("statestore");
      return statestore;
    }

    public static object aX(gJE state, string name) {
      // Entries must be StoredValue wrappers; a missing entry gives null, the same as a stored
      // null.
      StoredValue key_value = (StoredValue)state.qY(name);
      if (key_value != null) {
        return key_value.Value;
      }
      else {
        return null;
      }
    }

    public static void vG(gJE state, string name, object value) {
      // An existing wrapper is updated in place and stored again under the same name; a new one is
      // created only when the name is absent.
      StoredValue key_value = (StoredValue)state.qY(name);
      if (key_value == null) {
        key_value = new StoredValue();
      }
      key_value.Value = value;
      state.VT(name, key_value);
    }

    // Gets the logger of the connection.
    public static Ak cQ(RSBContext context) {
      kE @base = (kE)(object)context.GetObject("connection");
      // Null when the context has no connection.
      return @base == null ? null : @base.WO();
    }

    // Read an environment variable (can be null). 
    public static string vY(string name, string def, Ak write_stream) {
      // def is used only when reading the variable throws, for example without permission, and the
      // failure is logged as a warning when a logger is given; an unset variable returns null.
      string rs;
      try {
        rs = Environment.GetEnvironmentVariable(name);
      }
      catch (Exception error) {
        rs = def;
        if (write_stream != null)
          write_stream.L(2, qC.T, hB.Q("Warning: {0}", LA.hx(error)));
      }
      return rs;
    }

    // Doubles the backslashes of a value.
    private static string EscapeBackslashes(string value) {
      // Doubles every backslash, so a\b becomes a\\b; null and empty values come back unchanged.
      if (!LA.Gh(value)) {
        JqO sb = new JqO();
        for (int i = 0; i < value.Length; i++) {
          char c = value[i];
          if (c == '\\')
            sb.Pu('\\');
          sb.Pu(c);
        }
        return sb.ToString();
      }
      return value;
    }

    /// <summary>
    /// Holder that lets any object be kept in a gJE store; Ag clears the held value.
    /// </summary>
    private sealed class StoredValue : IA {
      public object Value;

      public void Ag() {
        Value = null;
      }
    }

    #endregion
  }
}
