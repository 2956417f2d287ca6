/*
 * Manages one database session over a socket. The constructor copies every connection property
 * into fields through setVal, and a() opens the connection: doConRes builds and connects the
 * socket, a startup exchange runs, the parameters the server returns go back through setVal, and
 * the main connection then loads the type-name and OID maps, which are static and shared by all
 * instances. Queries take the channel through C and hand it back through N. Both work around a
 * semaphore that admits one holder, the mBusyQuery field and a per-name validity cache. Metadata
 * and type lookups run SQL through Gl on this connection or hand off to a lazily opened secondary
 * Cbf. Closing through Gt flags the cached queries, optionally sends a terminate message, and
 * releases the channel.
 */
namespace frp220H
{
  using System;
  using System.Globalization;
  using System.Text;
  using System.Threading;

  /// <summary>
  /// Redshift connection class: reads the connection properties, opens the socket (SSL, SSH tunnel, firewall),
  /// negotiates the session parameters and serialises access to the communication channel.
  /// </summary>
  internal class Cbf : Gx, Cbj
  {
    /// <summary>
    /// Created lazily in doConRes and used by every open, cancel and close. dispose keeps the
    /// reference, so a later doConRes call returns early instead of building a new socket.
    /// </summary>
    private CSa mConnection;
    /// <summary>
    /// Created by EnsureChannel on the first query that gets through C and registered with
    /// mConnection. ReleaseChannel detaches it and sets it back to null.
    /// </summary>
    private CYk mChannel;
    /// <summary>
    /// Label used in log lines and passed to the socket. For a nonzero index the constructor
    /// appends the index, so label sales with index 2 becomes sales.2.
    /// </summary>
    private string mCon;
    /// <summary>
    /// Zero for the main connection. Cancel and secondary connections use a nonzero index, so they
    /// skip session parameters, the type-map load in Open and the yu registration in doConRes.
    /// </summary>
    private int mConnectionIndex;
    private string mUser;
    private string mCatalog;
    private string mCluster;
    private string mServerVersion;
    private string mServerTimeZone;
    private bool mConvertDateTimeToGMT;
    /// <summary>
    /// Set from server_version: the first part is parsed as an integer, with 7 as the fallback when
    /// it is not a number.
    /// </summary>
    private int mDbmsMajorVer;
    /// <summary>
    /// Filled from the startup reply in Open together with mCancelSecretKey. d(Cbw) passes both to
    /// the cancel request, which it sends on a separate connection.
    /// </summary>
    private int mCancelProcessId;
    private int mCancelSecretKey;
    private string mFirewallType;
    private string mFirewallHost;
    private int mFirewallPort;
    private string mFirewallUser;
    private string mFirewallPwd;
    private int mSslClientCertType;
    private string mSslClientCert;
    private string mSslClientCertPwd;
    private string mSslClientCertSubject;
    private string mSslServerCert;
    private bool mUseSsh;
    private string mSshAuthMode;
    private int mSshClientCertType;
    private string mSshClientCert;
    private string mSshClientCertPwd;
    private string mSshClientCertSubject;
    private string mSshServer;
    private int mSshPort;
    private string mSshUser;
    private string mSshPwd;
    private string mSshServerFingerPrint;
    private string[] mBrowsableSchemas;
    /// <summary>
    /// mLF is returned by N and used by x to write SQL literals. mLF_Local, returned by g, is the
    /// one that receives the user's date, time and datetime display formats in SetFormats.
    /// </summary>
    private UQ mLF;
    private UQ mLF_Local;
    /// <summary>
    /// True only while C runs a session initializer. Any C or N call made meanwhile returns at
    /// once, so it neither waits on nor releases the slot that the initializing query already
    /// holds.
    /// </summary>
    private bool mInitializingSession;

    /// <summary>
    /// Static maps filled once by j under SYNC_BLOCK, one from OID text to type name and mOIDMap
    /// from type name to OID. All instances share them, and ResolveTypeName adds entries to the
    /// first one.
    /// </summary>
    private static GMw<string, string> mTypeMap = null;
    private static GMw<string, int> mOIDMap = null;
    /// <summary>
    /// Lock object for j and Gy, so that only one instance at a time runs the type queries and
    /// changes the static maps.
    /// </summary>
    private static object SYNC_BLOCK = new object();

    public static TPi cxz = new TPi("\"{0}\"", "@{0}", true, false, true, false, false);

    public static TPi J = new TPi("\"{0}\"", "${0}", true, false, true, false, false);

    public static TPi cya = new TPi("{0}", "${0}", true, false, true, false, true);

    private Uj mService;
    /// <summary>
    /// Only one secondary connection is cached, whatever index is requested. The index passed by
    /// the first caller (czg, czj or b) is the one it keeps.
    /// </summary>
    private Cbf mSecondaryConn;
    /// <summary>
    /// Null while the connection is usable. Gt stores OK if nothing is set, P stores the
    /// forced-close text, and tv throws whenever the value is something other than null or OK.
    /// </summary>
    private string mStatusMessage;
    private CbO mMetadataResolver;
    private bool mExtendedMetadata;
    private bool mSecondaryFeature;
    private bool mNestedSchemas;
    /// <summary>
    /// Keys and values are the same, so the map works as the set of privilege names that the
    /// Visibility property may list. doRoa_NotBmx rejects any name not in it.
    /// </summary>
    private static GMw<string, string> PRIVILEGES = new GMw<string, string>();
    private YY mDriverInfo;
    private PH mProps;
    private int mMaxConnectionBuffers;
    private string mS3Bucket;
    private Cxj mS3Staging;
    private int mFetchSize;
    /// <summary>
    /// Chunk size for streamed binary values in x. It is also the base of the buffer pool tiers,
    /// which are 512, 4096 and 32768.
    /// </summary>
    private static int BUFFER_SIZE = 512;
    private static readonly char[] HEX_DIGITS = new char[] { '0', '1', '2', '3', '4', '5', '6', '7', '8', '9', 'A', 'B', 'C', 'D', 'E', 'F' };

    /// <summary>
    /// Connection index values. d(Cbw) opens its cancel connection with czh, and the metadata
    /// methods ask for czg, czj or b when they open the secondary connection.
    /// </summary>
    public static int czf = 0;
    public static int czg = 1;
    public static int czh = 2;
    public static int czi = 3;
    public static int czj = 4;
    public static int b = 5;
    public static int czk = 6;

    private string mClientEncoding = "UTF-8";
    private string mPwd = "";

    // Client time zone
    private string mClientTimeZone = null;
    /// <summary>
    /// Default 10. doValueCheck rejects negative values and replaces 0 with int.MaxValue before
    /// doConRes passes the value to the socket.
    /// </summary>
    private int mTimeout = 10;
    private string mHost = "localhost";
    /// <summary>
    /// Default port. setVal falls back to the same value when the port property is empty or not an
    /// integer.
    /// </summary>
    private int mPort = 5439;
    /// <summary>
    /// Stays 0 until server_version is read. It then becomes 1, unless the major version is 8 and
    /// the second part starts with 0.
    /// </summary>
    private int mDbmsVariant = 0;
    private Cbd mTransaction = Cbd.Implicit;
    private bool mAutoCommit = true;
    /// <summary>
    /// W increments the counter before returning it, so successive calls return 1, 2, 3 and so on.
    /// </summary>
    private int mQueryCounter = 0;
    private bool mUseSsl = CQx.c;

    /// <summary>
    /// One slot, so at most one query owns the channel at a time. C loops until it gets the slot,
    /// and N gives it back.
    /// </summary>
    private Semaphore mChannelSemaphore = new Semaphore(1, 1);

    // Cache of prepared statement validity by query name.
    private GMw<string, bool> mQueryCache = new GMw<string, bool>();

    /// <summary>
    /// The query that last passed through C. C reads it to decide how to wait, InvalidateQuery
    /// calls qX on it, and d(Cbw) sends a cancel only for this query.
    /// </summary>
    private Cbw mBusyQuery = null;
    private int mLogLevel = 0;
    private string mLogFile = null;
    /// <summary>
    /// True while j or Gy run their own queries. Meanwhile HH returns an empty name and ME returns
    /// true.
    /// </summary>
    private bool mLoadingTypes = false;
    /// <summary>
    /// Filled by Ys on its first call, so later calls return the cached names without running the
    /// catalog query again.
    /// </summary>
    private string[] mCatalogs = null;
    private CQM mCredentials = null;
    private string[] mVisibility = null;
    private string[] mIgnoredSchemas = null;
    private bool mFetchResultSetMetadata = !CQx.c;
    private bool mBypassSessionInitialization = false;
    private bool mReadOnly = false;
    private bool mStripOutNulls = false;
    private bool mCancelPendingStatement = false;
    private bool mFlushSessionBuffersPool = false;
    private string mS3BucketFolder = "";
    private bool mBrowsePartitions = false;
    private string mCrdbVersion = null;
    private bool mIncludeTableTypes = false;
    private bool mSupportUnboundedColumns = false;
    /// <summary>
    /// Serves tX. x borrows a BUFFER_SIZE buffer from this pool when it streams a GHf value.
    /// </summary>
    private Ckj mBufferPool = new Ckj(BUFFER_SIZE, 8 * BUFFER_SIZE, 64 * BUFFER_SIZE);

    static Cbf()
    {
      PRIVILEGES.wh("SELECT", "SELECT");
      PRIVILEGES.wh("INSERT", "INSERT");
      PRIVILEGES.wh("UPDATE", "UPDATE");
      PRIVILEGES.wh("DELETE", "DELETE");
      PRIVILEGES.wh("REFERENCES", "REFERENCES");
    }

    /// <summary>
    /// Logging is configured first so the encoding check can log. The read-only flag and the
    /// formats are read directly from prop before doValueCheck copies every key into fields. The
    /// index only changes the log label here; it takes effect later in Open, doConRes and
    /// BuildSessionParameters.
    /// </summary>
    public Cbf(Uj service, PH prop, int connIndex)
    {
      mProps = prop;
      mConnectionIndex = connIndex;
      mDriverInfo = ((OY)prop).wY();
      mCon = prop.eo("_userconnection");

      if (mConnectionIndex > 0)
        mCon = string.Format("{0}.{1}", mCon, connIndex);

      SetLogFile(prop);
      mReadOnly = H(prop, "readonly");
      SetFormats(prop);
      doValueCheck(prop);
      CheckClientEncoding();

      mService = service;
      mExtendedMetadata = Cbk.F.W(Cbk.yV.ExtendedMetadata) == Cbk.e;
      mSecondaryFeature = false;
      mNestedSchemas = Cbk.F.W(Cbk.yV.NestedSchemas) == Cbk.e;
    }

    /// <summary>
    /// Creates the value formats used by this connection.
    /// </summary>
    /// <param name="prop">Properties.</param>
    private void SetFormats(PH prop)
    {
      // The convertdatetimetogmt property is applied to both formatters further down. This is
      // independent of the mConvertDateTimeToGMT field that setVal fills.
      mLF = ((OY)prop).JR().j();
      mLF.O(false);
      mLF.FF("");
      mLF.p(true);
      mLF_Local = mLF.j();
      mLF_Local.FF("");

      bool convertToGmt = H(prop, "convertdatetimetogmt");
      mLF_Local.m(convertToGmt);
      mLF.m(convertToGmt);
      mLF_Local.O(convertToGmt);

      // The custom display formats go only to mLF_Local. mLF, which x uses for SQL literals, is
      // not given them here.
      string format = prop.eo("DateTimeStringFormat");
      if (!kN.YB(format)) mLF_Local.r(format);

      format = prop.eo("DateStringFormat");
      if (!kN.YB(format)) mLF_Local.Fa(format);

      format = prop.eo("TimeStringFormat");
      if (!kN.YB(format)) mLF_Local.FF(format);
    }

    /// <summary>
    /// Verifies that the client encoding is supported.
    /// </summary>
    private void CheckClientEncoding()
    {
      // Encoding.GetEncoding throws ArgumentException for an unknown name, and that is rethrown as
      // the unsupported-encoding error. Exceptions of any other type are caught and not rethrown.
      try
      {
        Encoding.GetEncoding(mClientEncoding);
        d("Test client encoding ok: " + mClientEncoding, 4);
      }
      catch (Exception ex)
      {
        if (ex is ArgumentException)
        {
          throw new Exception("Unsupported client encoding: " + mClientEncoding);
        }
      }
    }

    /// <summary>
    /// Reads the log level and log file settings.
    /// </summary>
    /// <param name="prop">Properties</param>
    private void SetLogFile(PH prop)
    {
      // Verbosity falls back to 0 when it is missing or not an integer. The log file is kept only
      // at verbosity 1 or above, so at verbosity 0 W returns false for every level.
      mLogLevel = ParseInt(prop.eo("verbosity"), 0);
      string _logFile = prop.eo("logfile");
      _logFile = string.IsNullOrEmpty(_logFile) ? null : _logFile;

      mLogFile = mLogLevel >= 1 ? _logFile : null;
    }

    /// <summary>
    /// Reads every connection property and validates the result.
    /// </summary>
    /// <param name="prop">Properties</param>
    private void doValueCheck(PH prop)
    {
      InitCredentials();
      string _name;

      // These two internal settings get default values written into prop only when the kN.YB test
      // on their current value holds.
      if (kN.YB(prop.eo("IntConfigMaxLineLength")))
      {
        prop.uM("IntConfigMaxLineLength", "65536");
      }

      if (kN.YB(prop.eo("IntConfigInBufferSize")))
      {
        prop.uM("IntConfigInBufferSize", "0x400000");
      }

      // Every key in prop goes through setVal in enumeration order. Keys that no branch handles
      // are ignored.
      GlZ<string> _allKeys = prop.Je().U();

      try
      {
        while (_allKeys.MoveNext())
        {
          _name = _allKeys.Current;
          setVal(_name, prop.eo(_name));
        }
      }
      finally
      {
        // The enumerator is disposed even when setVal throws, for example on an unsupported
        // Visibility privilege.
        if (_allKeys != null) ((IDisposable)_allKeys).Dispose();
      }

      // The checks run after all keys are read, so the position of Timeout among the keys does not
      // matter. A Timeout of 0 ends up as int.MaxValue.
      if (mTimeout < 0)
      {
        throw new Exception("Timeout value should be zero or positive integer number");
      }

      if (mTimeout == 0) mTimeout = int.MaxValue;

      // mS3Staging is set only in the InsertMode branch of setVal, so these checks apply only in
      // staging mode. mProps is the same object as prop here.
      if (mS3Staging != null)
      {
        if (kN.YB(mS3Bucket)) throw new Exception("Unknown AWS S3 bucket name to use for bulk staging.");
        if (kN.YB(mProps.eo("AWSAccessKey"))) throw new Exception("Unknown access key to connect to AWS S3.");
        if (kN.YB(mProps.eo("AWSSecretKey"))) throw new Exception("Unknown secret key to connect to AWS S3.");
      }
    }

    /// <summary>
    /// Returns the default both when the kN.YB test holds and on any parse failure, including
    /// overflow. For example, ParseInt("99999999999", 10) returns 10.
    /// </summary>
    private static int ParseInt(string value, int defaultValue)
    {
      try
      {
        return kN.YB(value) ? defaultValue : int.Parse(value);
      }
      catch (Exception)
      {
        return defaultValue;
      }
    }

    /// <summary>
    /// Appends the bytes as hexadecimal digits.
    /// </summary>
    public static void r(GiQ sb, byte[] data, int len)
    {
      // For each of the first len bytes, the high four bits pick a character from HEX_DIGITS and
      // then the low four bits pick another. Byte 0xAF gives A then F, so each byte becomes two
      // characters with no separator. len must not exceed data.Length.
      int i = 0;
      while (i < len)
      {
        sb.Yu(HEX_DIGITS[(data[i] & 0xf0) >> 4]);
        sb.Yu(HEX_DIGITS[data[i] & 0x0f]);

        i++;
      }
    }

    /// <summary>
    /// Reads a boolean property.
    /// </summary>
    /// <param name="prop">Property object.</param>
    /// <param name="key">Key value to check.</param>
    /// <returns>The property value, false if it cannot be read.</returns>
    public static bool H(PH prop, string key)
    {
      // A jH thrown while reading or converting the value becomes false. Exceptions of any other
      // type pass through to the caller.
      try
      {
        return kN.lX(prop.eo(key), false);
      }
      catch (jH)
      {
        return false;
      }
    }

    /// <summary>
    /// Checks whether the value is written as a quoted literal.
    /// </summary>
    public static bool y(object value)
    {
      // True for string, char, jE, Guid and byte values. Every other type, including the wider
      // integer types and null, gives false.
      bool _Result = value is string || value is char || value is jE || value is Guid || value is byte;

      return _Result;
    }

    /// <summary>
    /// Opens the socket, runs the startup handshake and reads the server parameters.
    /// </summary>
    private void Open()
    {
      // The socket must exist before the startup exchange. The parameters the server returns are
      // applied through setVal after the properties, so a returned key overwrites a property that
      // setVal handles under the same name.
      doConRes();

      COZ _startup = new COZ(this, mUseSsl);
      CSQ.x(_startup).qA();

      GlZ<string[]> _params = _startup.k().U();

      try
      {
        while (_params.MoveNext())
        {
          string[] _param = _params.Current;
          // Each entry is a name/value pair. A server_version entry sets the major version and the
          // variant here.
          setVal(_param[0], _param[1]);
        }
      }
      finally
      {
        if (_params != null) ((IDisposable)_params).Dispose();
      }

      // Kept so that d(Cbw) can later send a cancel request from a separate connection.
      mCancelProcessId = _startup.f();
      mCancelSecretKey = _startup.p();

      LogConnected();

      // Only the main connection loads the shared type map. Later instances find it already built
      // in j and return without querying.
      if (mConnectionIndex == 0)
      {
        j();
      }
    }

    public string l()
    {
      string _con = mCon;
      return _con;
    }

    public int W()
    {
      int _counter = mQueryCounter = mQueryCounter + 1;
      return _counter;
    }

    /// <summary>
    /// Cancels the query if it is the one running on this connection.
    /// </summary>
    public void d(Cbw query)
    {
      // Only the query that currently holds the channel can be cancelled; for any other query the
      // call does nothing. The request goes through a new Cbf with index czh, which reads the same
      // properties, connects its own socket, sends the stored id and key, and closes.
      if (query == mBusyQuery)
      {
        Cbf _cancelConn = new Cbf(mService, mProps, czh);
        _cancelConn.SendCancel(mCancelProcessId, mCancelSecretKey, mUseSsl);
      }
    }

    public void V(string statementName, CQl statement)
    {
      if (!kN.YB(statementName))
      {
        t(statementName, statement);
      }
    }

    /// <summary>
    /// Because this instance's index is czh, doConRes skips the yu registration. dispose(false)
    /// then closes it without sending the terminate message.
    /// </summary>
    private void SendCancel(int processId, int secretKey, bool useSsl)
    {
      doConRes();
      CSQ.j(2, this, "Request to cancel query.");
      CST _cancel = new CST(this, processId, secretKey, useSsl);
      CSQ.x(_cancel).qA();
      dispose(false);
    }

    internal void t(string statementName, CQl statement)
    {
      CSQ.j(2, this, "Request to close query statement.");
      CSf _close = new CSf(statementName, this, statement);
      CSQ.x(_close).qA();
    }

    private string Concat(string first, string second)
    {
      string _s = string.Format("{0}{1}", first, second);
      return _s;
    }

    /// <summary>
    /// Builds the session parameters sent to the server.
    /// </summary>
    /// <returns>Name/value pairs, or null if session customization is bypassed.</returns>
    private TQO<string[]> BuildSessionParameters()
    {
      // Returns null, not an empty list, for nonzero connection indexes and when
      // BypassSessionInitialization is set. Callers of YW must therefore handle null.
      if (mConnectionIndex > 0 || MT())
      {
        d("Session customization bypassed", 2);
        return null;
      }

      TQO<string[]> _params = new TQO<string[]>();

      // When CQx.h is set and no TimeZone was given, the local UTC offset is sent, written as a
      // sign followed by two-digit hours and minutes. For example, -3:30 gives -03:30 and +5:45
      // gives +05:45. The result is stored in mClientTimeZone, so later calls reuse it.
      if (CQx.h && kN.YB(mClientTimeZone))
      {
        TimeZone _zone = TimeZone.CurrentTimeZone;
        TimeSpan _offset = _zone.GetUtcOffset(DateTime.Now);
        string _sign = "+";
        int _minutes = _offset.Minutes;
        int _hours = _offset.Hours;

        if (_minutes < 0) _minutes = -_minutes;

        if (_hours < 0)
        {
          _hours = -_hours;
          _sign = "-";
        }

        mClientTimeZone = string.Format("{0}{1}:{2}", _sign, _hours.ToString("D2"), _minutes.ToString("D2"));
      }

      bool _sendTimeZone = !kN.YB(mClientTimeZone);

      if (W(1))
      {
        if (_sendTimeZone)
          d(Concat("Client time zone (including DST): ", mClientTimeZone), 1);
        else
          d("Sending client time zone suppressed", 1);
      }

      if (_sendTimeZone)
      {
        _params.Add(new string[] { "timezone", mClientTimeZone });
      }

      // Sent on every session that is not bypassed, after the time zone if there is one.
      _params.Add(new string[] { "extra_float_digits", "2" });
      _params.Add(new string[] { "datestyle", "iso, mdy" });

      // Each schema is put in double quotes, with inner double quotes doubled, and the entries are
      // joined with commas. Schemas a and my"s give "a","my""s".
      if (mBrowsableSchemas != null)
      {
        GiQ _path = new GiQ();
        // The flag becomes true after the first schema is written, so a comma goes before each
        // later schema and never before the first.
        bool _first = false;

        foreach (string _schema in mBrowsableSchemas)
        {
          if (_first) _path.Yu(",");
          _path.Yu("\"").Yu(_schema.Replace("\"", "\"\"")).Yu("\"");
          _first = true;
        }

        _params.Add(new string[] { "search_path", _path.ToString() });
      }

      return _params;
    }

    private void LogConnected()
    {
      // Logs only at level 1 or above. The message carries the server version and time zone that
      // setVal stored.
      if (!W(1)) return;

      string _version = Concat("server version '", mServerVersion + "'");
      string _zone = Concat("; server timezone '", mServerTimeZone + "'");
      string _msg = Concat("Successfully connected to server [", _version + _zone + "]");

      d(_msg, 1);
    }

    /// <summary>
    /// Processing of the privilege list that restricts the visible objects.
    /// </summary>
    /// <param name="m">Comma separated privilege list.</param>
    private void doRoa_NotBmx(string m)
    {
      // mVisibility is left unchanged when kN.Xl returns null. A name outside PRIVILEGES, such as
      // DROP, throws, and that exception ends the constructor.
      string[] _filters = kN.Xl(m, ",");
      GMw<string, string> _tmpFilters;

      if (_filters == null) return;

      _tmpFilters = new GMw<string, string>();

      foreach (string _s in _filters)
      {
        if (kN.YB(_s)) continue;

        // Duplicates are found by the uppercase form, so select and SELECT count once, and the
        // spelling seen first is the one kept as the map value.
        string _ss = _s.ToUpper();

        if (!PRIVILEGES.ContainsKey(_ss))
        {
          throw new Exception("Not supported privilege restriction: " + _ss);
        }
        if (!_tmpFilters.ContainsKey(_ss))
        {
          _tmpFilters.wh(_ss, _s);
        }
      }

      mVisibility = new string[_tmpFilters.V()];

      int idx = 0;

      foreach (string _obj in _tmpFilters.p())
      {
        mVisibility[idx++] = _obj;
      }
    }

    /// <summary>
    /// Splits a comma separated schema list.
    /// </summary>
    /// <param name="_schemaList">The schema list.</param>
    /// <returns>The schemas, or null if the list is empty.</returns>
    private string[] json_exist(string _schemaList)
    {
      // Returns null rather than an empty array, so callers such as Mf only need a null test.
      if (kN.YB(_schemaList))
      {
        return null;
      }

      string[] _schemas = kN.h(_schemaList, true, ",", false);

      return (_schemas == null || _schemas.Length == 0) ? null : _schemas;
    }

    /// <summary>
    /// Stores a single connection or server property.
    /// </summary>
    /// <param name="_key">Property name.</param>
    /// <param name="_val">Property value.</param>
    private void setVal(string _key, string _val)
    {
      // Branches are tested in order, and the first one whose Gif.f test passes stores the value
      // and returns. user is assigned unconditionally, but username is assigned only when the
      // kN.YB test on mUser holds. So a username that comes after user changes nothing unless that
      // test holds.
      if (Gif.f(_key, "user"))
      {
        mUser = _val;
        return;
      }

      if (Gif.f(_key, "username"))
      {
        if (kN.YB(mUser)) mUser = _val;
        return;
      }

      if (Gif.f(_key, "password"))
      {
        mPwd = _val;
        return;
      }

      if (Gif.f(_key, "database"))
      {
        mCatalog = _val;
        return;
      }

      if (Gif.f(_key, "cluster"))
      {
        mCluster = _val;
        return;
      }

      // server and host both set mHost. A null or zero-length value resets it to localhost instead
      // of leaving it blank.
      if (Gif.f(_key, "server") || Gif.f(_key, "host"))
      {
        mHost = (_val == null || _val.Length == 0) ? "localhost" : _val;
        return;
      }

      // A port that is empty or not a number, such as abc, gives 5439.
      if (Gif.f(_key, "port"))
      {
        mPort = ParseInt(_val, 5439);
        return;
      }

      if (Gif.f(_key, "UseSSL"))
      {
        mUseSsl = kN.lX(_val, false);
        return;
      }

      if (Gif.f(_key, "SSLClientCertType"))
      {
        mSslClientCertType = kN.xB(_val);
        return;
      }

      if (Gif.f(_key, "SSLClientCert"))
      {
        mSslClientCert = _val;
        return;
      }

      if (Gif.f(_key, "SSLClientCertPassword"))
      {
        mSslClientCertPwd = _val;
        return;
      }

      if (Gif.f(_key, "SSLClientCertSubject"))
      {
        mSslClientCertSubject = _val;
        return;
      }

      if (Gif.f(_key, "SSLServerCert"))
      {
        mSslServerCert = _val;
        return;
      }

      if (Gif.f(_key, "FirewallServer"))
      {
        mFirewallHost = _val;
        return;
      }

      if (Gif.f(_key, "FirewallUser"))
      {
        mFirewallUser = _val;
        return;
      }

      if (Gif.f(_key, "FirewallPassword"))
      {
        mFirewallPwd = _val;
        return;
      }

      // Firewall and SSH ports that are not numbers become 0.
      if (Gif.f(_key, "FirewallPort"))
      {
        mFirewallPort = ParseInt(_val, 0);
        return;
      }

      if (Gif.f(_key, "FirewallType"))
      {
        mFirewallType = _val;
        return;
      }

      // A Timeout that is not a number falls back to 10. Negative values pass here and are
      // rejected afterwards in doValueCheck.
      if (Gif.f(_key, "Timeout"))
      {
        mTimeout = ParseInt(_val, 10);
        return;
      }

      if (Gif.f(_key, "UseSSH"))
      {
        mUseSsh = kN.lX(_val, false);
        return;
      }

      if (Gif.f(_key, "SSHAuthMode"))
      {
        mSshAuthMode = _val;
        return;
      }

      if (Gif.f(_key, "SSHClientCertType"))
      {
        mSshClientCertType = kN.xB(_val);
        return;
      }

      if (Gif.f(_key, "SSHClientCert"))
      {
        mSshClientCert = _val;
        return;
      }

      if (Gif.f(_key, "SSHClientCertPassword"))
      {
        mSshClientCertPwd = _val;
        return;
      }

      if (Gif.f(_key, "SSHClientCertSubject"))
      {
        mSshClientCertSubject = _val;
        return;
      }

      if (Gif.f(_key, "SSHServer"))
      {
        mSshServer = _val;
        return;
      }

      if (Gif.f(_key, "SSHPort"))
      {
        mSshPort = ParseInt(_val, 0);
        return;
      }

      if (Gif.f(_key, "SSHUser"))
      {
        mSshUser = _val;
        return;
      }

      if (Gif.f(_key, "SSHPassword"))
      {
        mSshPwd = _val;
        return;
      }

      if (Gif.f(_key, "SSHServerFingerPrint"))
      {
        mSshServerFingerPrint = _val;
        return;
      }

      // If kN.Xl yields the parts [8, 0, 2], the major version is 8 and the variant 0. Parts [9,
      // 1] give 9 and 1. Parts [x, 1] give the fallback major 7 and variant 1.
      if (Gif.f(_key, "server_version"))
      {
        mServerVersion = _val;

        string[] _data = kN.Xl(_val, ".");

        if (_data != null)
        {
          if (_data.Length > 0)
          {
            mDbmsMajorVer = ParseInt(_data[0], 7);
          }
          mDbmsVariant = 1;
          if (mDbmsMajorVer == 8 && _data.Length > 1)
          {
            string _dbms = _data[1];

            if (!kN.YB(_dbms) && _dbms.StartsWith("0"))
            {
              mDbmsVariant = 0;
            }
          }
        }
        return;
      }

      if (Gif.f(_key, "BrowsAbleSchemas"))
      {
        mBrowsableSchemas = json_exist(_val);
        return;
      }

      if (Gif.f(_key, "TimeZone"))
      {
        mClientTimeZone = _val;
        return;
      }

      if (Gif.f(_key, "servertimezone"))
      {
        mServerTimeZone = _val;
        return;
      }

      if (Gif.f(_key, "convertdatetimetogmt"))
      {
        mConvertDateTimeToGMT = kN.lX(_val, false);
        return;
      }

      // An unsupported privilege throws here, which ends the constructor.
      if (Gif.f(_key, "Visibility"))
      {
        doRoa_NotBmx(_val);
        return;
      }

      if (Gif.f(_key, "IgnoredSchemas"))
      {
        mIgnoredSchemas = json_exist(_val);
        return;
      }

      if (Gif.f(_key, "FetchResultSetMetadata"))
      {
        mFetchResultSetMetadata = kN.lX(_val, CQx.c);
        return;
      }

      if (Gif.f(_key, "StripOutNulls"))
      {
        mStripOutNulls = kN.lX(_val, false);
        return;
      }

      if (Gif.f(_key, "BypassSessionInitialization"))
      {
        mBypassSessionInitialization = kN.lX(_val, false);
        return;
      }

      if (Gif.f(_key, "CancelPendingStatement"))
      {
        mCancelPendingStatement = kN.lX(_val, false);
        return;
      }

      if (Gif.f(_key, "FlushSessionBuffersPool"))
      {
        mFlushSessionBuffersPool = kN.lX(_val, false);
        return;
      }

      // Negative buffer counts are clamped to 0.
      if (Gif.f(_key, "MaxConnectionBuffers"))
      {
        mMaxConnectionBuffers = kN.YM(_val);
        if (mMaxConnectionBuffers < 0) mMaxConnectionBuffers = 0;
        return;
      }

      // When FormalizeBucket changed the name, according to the kN.lF test, the new name is also
      // written back into mProps under S3Bucket.
      if (Gif.f(_key, "S3Bucket"))
      {
        mS3Bucket = FormalizeBucket(_val);
        if (!kN.lF(mS3Bucket, _val))
        {
          mProps.uM("S3Bucket", mS3Bucket);
        }
        return;
      }

      if (Gif.f(_key, "S3BucketFolder"))
      {
        mS3BucketFolder = _val;
        return;
      }

      // Only the S3Staging value changes the mode. Any other InsertMode leaves mS3Staging
      // unchanged.
      if (Gif.f(_key, "InsertMode"))
      {
        if (kN.lF(_val, "S3Staging"))
        {
          mS3Staging = (Cxj)Cbk.F.W(Cbk.yV.S3Staging);
        }
        return;
      }

      if (Gif.f(_key, "BrowsePartitions"))
      {
        mBrowsePartitions = kN.lX(_val, true);
        return;
      }

      if (Gif.f(_key, "crdb_version"))
      {
        mCrdbVersion = _val;
        return;
      }

      if (Gif.f(_key, "IncludeTableTypes"))
      {
        mIncludeTableTypes = kN.lX(_val, true);
        return;
      }

      if (Gif.f(_key, "SupportUnboundedColumns"))
      {
        mSupportUnboundedColumns = kN.lX(_val, false);
        return;
      }

      // Passed to the Tva source only when the properties are a PE and that source is a Cwr.
      // Otherwise the value has no effect.
      if (Gif.f(_key, "SupportNativeDataType"))
      {
        bool nativeDataType = kN.lX(_val, false);

        if (mProps is PE)
        {
          Tva _source = (Tva)((PE)mProps).eD(typeof(Tva));

          if (_source is Cwr) ((Cwr)_source).hc(nativeDataType);
        }
        return;
      }

      // Negative values are clamped to 0, and Ms and Mo treat 0 as no fetch size.
      if (Gif.f(_key, "FetchSize"))
      {
        mFetchSize = kN.z(_val, 0);
        if (mFetchSize < 0) mFetchSize = 0;
        return;
      }
    }

    private string FormalizeBucket(string s3Bucket)
    {
      if (kN.YB(s3Bucket) || s3Bucket.Length <= "s3://".Length || !kN.lF(Gif.p(s3Bucket, 0, "s3://".Length), "s3://"))
      {
        return s3Bucket;
      }

      return Gif.m(s3Bucket, "s3://".Length);
    }

    public string f(object value, GiQ sb)
    {
      string s = x(value, sb, null);

      return s;
    }

    /// <summary>
    /// Writes the value as an SQL literal.
    /// </summary>
    /// <param name="value">The value.</param>
    /// <param name="x">Builder to append to; when null a string is returned.</param>
    /// <param name="s">Format of the value.</param>
    /// <returns>The literal, or null if it was appended to the given builder.</returns>
    public string x(object value, GiQ x, string s)
    {
      // Binary values are written as an escaped hex literal with a bytea cast; bytes 0x01 0xFF
      // give '\x01FF'::bytea. With no builder, one is created and its text returned. With a
      // caller's builder the literal is appended and null is returned.
      bool _ownBuilder = x == null;

      if (value is byte[])
      {
        x = _ownBuilder ? new GiQ() : x;
        x.Yu('\'').Yu("\\x");
        byte[] buf = (byte[])value;
        r(x, buf, buf.Length);
        x.Yu('\'').Yu("::bytea");
        return _ownBuilder ? x.ToString() : null;
      }

      // The stream is read into a pooled buffer in chunks of at most BUFFER_SIZE bytes, and each
      // chunk is hex-encoded as it arrives. The loop continues while _stream.j() is positive and
      // the last read length is not negative.
      if (value is GHf)
      {
        GHf _stream = (GHf)value;

        x = _ownBuilder ? new GiQ() : x;
        x.Yu('\'').Yu("\\x");
        Ckk _ob = tX(BUFFER_SIZE);

        try
        {
          byte[] _buffer = _ob.r();
          int _l = 0;

          while (_stream.j() > 0 && _l >= 0)
          {
            _l = _stream.k(_buffer, 0, Math.Min(_stream.j(), BUFFER_SIZE));
            r(x, _buffer, _l);
          }
        }
        finally
        {
          // The pooled buffer's d runs even when a read throws.
          _ob.d();
        }

        x.Yu('\'').Yu("::bytea");
        return _ownBuilder ? x.ToString() : null;
      }

      string result;

      // For all other values the builder is not used. The formatter's result is returned as a
      // string, and the text null is returned when the formatter returns null.
      if (s == null || (value is jE && ((jE)value).hC() == 2))
      {
        result = N().Fm(value);
      }
      else
      {
        result = N().r(value, s);
      }

      return result == null ? "null" : result;
    }

    public bool W(int loglevel)
    {
      // With verbosity 3 and a log file set, levels 0 to 3 are written and level 4 is not.
      bool b = mLogFile != null && loglevel <= mLogLevel;

      return b;
    }

    /// <summary>
    /// Writes a message to the log file.
    /// </summary>
    /// <param name="msg">Message.</param>
    /// <param name="loglevel">Log level.</param>
    /// <param name="args">List of formatting arguments.</param>
    public void d(string msg, int loglevel, params object[] args)
    {
      // The level is checked first so that formatting is skipped when nothing will be written. msg
      // is always passed to string.Format, so literal braces in it must be doubled even when args
      // is empty.
      if (!W(loglevel)) return;

      msg = string.Format(msg, args);

      string a_msg = string.Format("[Connection: {0}] {1}", mCon, msg);

      jP.B(mLogFile).r(loglevel, a_msg);
    }

    public UQ N()
    {
      UQ _lf = mLF;
      return _lf;
    }

    public UQ g()
    {
      UQ _lf = mLF_Local;
      return _lf;
    }

    /// <summary>
    /// Acquires the communication channel for the query.
    /// </summary>
    /// <param name="SQLquery">The query that wants to use the channel.</param>
    /// <returns>The communication channel.</returns>
    public CYk C(Cbw SQLquery)
    {
      // Call made while a session initializer runs. The slot is already held, so the channel is
      // returned as it is and mBusyQuery is left unchanged.
      if (mInitializingSession)
      {
        return mChannel;
      }

      // Queries whose qo() is true skip the wait, the socket check and session initialization.
      // They only become mBusyQuery.
      if (!SQLquery.qo())
      {
        int waitCounter = 0;
        int forceCounter = 0;
        int idleCounter = 0;

        // One pass of this loop runs for each failed attempt on the semaphore. Each pass ends with
        // a 10 ms sleep, plus 200 ms when no query is recorded as busy.
        while (!CSQ.W(mChannelSemaphore))
        {
          Cbw busyQuery = mBusyQuery;
          string _qn = busyQuery == null ? null : busyQuery.qR().qY();

          // If the busy query's name is cached with a true flag, set by InvalidateQuery or
          // InvalidateAllQueries, the entry is passed to x and CSx(false) is thrown, so the
          // waiting caller fails. A name not yet in the cache is added with false.
          if (!kN.YB(_qn))
          {
            lock (mQueryCache)
            {
              if (mQueryCache.ContainsKey(_qn))
              {
                if (mQueryCache.d(_qn))
                {
                  mQueryCache.x(_qn);
                  throw new CSx(false);
                }
              }
              else
              {
                mQueryCache.wh(_qn.ToLower(), false);
              }
            }
          }

          // While the busy query's qo() is true, TP(true) is called on it. Otherwise, when CSQ.dbb
          // is set, a waiting notice is printed every 20th pass.
          if (busyQuery != null)
          {
            idleCounter = 0;
            if (busyQuery.qo())
            {
              waitCounter = 0;
              if (++forceCounter % 1 == 0)
              {
                if (CSQ.dbb) Console.Out.WriteLine("Forced caching for the query: " + ((CSC)busyQuery.qR()).g());
                busyQuery.TP(true);
              }
            }
            else
            {
              forceCounter = 0;
              if (CSQ.dbb && ++waitCounter % 20 == 0)
              {
                string query1 = (SQLquery.qR() is CSC) ? ("Query: " + ((CSC)SQLquery.qR()).g()) : "";
                query1 = query1 + "\n .. is waiting for the busy query: " + ((CSC)busyQuery.qR()).g();
                Console.Out.WriteLine(query1);
              }
            }
          }
          else
          {
            // No query is recorded as busy, so the counters for the busy cases restart and the
            // loop sleeps longer before trying again.
            waitCounter = 0;
            forceCounter = 0;
            if (++idleCounter % 20 == 20)
            {
              CSQ.j(6, this, "Communication channel acquired forcibly");
              if (CSQ.dbb)
              {
                Console.Out.WriteLine("Communication channel acquired forcibly");
              }
              break;
            }
            Thread.Sleep(200);
          }
          Thread.Sleep(10);
        }

        // Checked after the slot is obtained. The exception here is CSx(true), unlike the
        // CSx(false) thrown for a flagged statement.
        if (!mConnection.t())
        {
          throw new CSx(true);
        }

        EnsureChannel();
        // A session initializer (qq) is run unless the previous busy query carried the same one,
        // compared by reference. A busy query without one is compared by its own qR() object, and
        // when no query was busy the initializer always runs.
        CbY qq = SQLquery.qR().qq();

        if (qq != null)
        {
          CbY _busyInit = null;
          if (mBusyQuery != null)
          {
            _busyInit = (mBusyQuery.qR().qq() != null) ? mBusyQuery.qR().qq() : mBusyQuery.qR();
          }
          if (!ReferenceEquals(_busyInit, qq))
          {
            // The flag makes nested C and N calls return at once while qq runs. finally clears it
            // even if the initializer throws.
            mInitializingSession = true;
            try
            {
              qq.qv();
              CSQ.x(qq).qA();
            }
            finally
            {
              mInitializingSession = false;
            }
          }
        }
      }

      // Set on every path, including the qo() path that skipped waiting. N does not clear it.
      mBusyQuery = SQLquery;
      return mChannel;
    }

    /// <summary>
    /// Releases the communication channel after the query.
    /// </summary>
    public void N(Cbw SQLquery, bool populateCache)
    {
      // Nothing is released during session initialization. qo() queries return early unless
      // populateCache is true.
      if (mInitializingSession) return;

      if (!populateCache && SQLquery.qo()) return;

      string _qName = SQLquery.qR().qY();
      if (!kN.YB(_qName))
      {
        lock (mQueryCache)
        {
          mQueryCache.x(_qName);
        }
      }
      CSQ.U(mChannelSemaphore);
    }

    /// <summary>
    /// Marks all cached queries as invalid.
    /// </summary>
    private void InvalidateAllQueries()
    {
      lock (mQueryCache)
      {
        // The keys are copied out before the flags are written, so the map is not changed while
        // its key sequence is being enumerated.
        string[] ks = new string[mQueryCache.V()];

        int i = 0;
        foreach (string val in mQueryCache.k())
        {
          ks[i++] = val;
        }

        for (i = 0; i < ks.Length; i++)
        {
          mQueryCache.wh(ks[i], true);
        }
      }
    }

    /// <summary>
    /// Invalidates one cached query, or all of them when the name is null.
    /// </summary>
    private void InvalidateQuery(string m)
    {
      // Locks on the semaphore object as a monitor. That lock is separate from the semaphore's
      // slot, so this can run while a query holds the channel. Nothing happens when the Yf().t()
      // check fails.
      lock (mChannelSemaphore)
      {
        if (!Yf().t())
        {
          return;
        }

        Cbw busyQuery = mBusyQuery;

        // A null name flags every cached query and calls qX on the busy query, if there is one.
        if (m == null)
        {
          InvalidateAllQueries();

          if (busyQuery != null)
          {
            busyQuery.qX();
          }
        }
        else
        {
          // If the name matches the busy query's name under kN.lF, qX is called on that query.
          // Otherwise the lowercased entry is flagged, but only if it already exists, so names not
          // seen before are not added.
          bool _isBusy = false;

          if (busyQuery != null)
          {
            string _busyName = busyQuery.qR().qY();
            _isBusy = kN.lF(m, _busyName);
          }

          if (_isBusy)
          {
            busyQuery.qX();
          }
          else
          {
            lock (mQueryCache)
            {
              if (mQueryCache.ContainsKey(m.ToLower()))
                mQueryCache.wh(m.ToLower(), true);
            }
          }
        }
      }
    }

    /// <summary>
    /// Opens the connection.
    /// </summary>
    public void a()
    {
      // Clearing the status after a successful open makes tv accept the connection again.
      Open();
      mStatusMessage = null;
    }

    /// <summary>
    /// Closes the connection.
    /// </summary>
    /// <param name="k">Send the terminate message to the server.</param>
    public void Gt(bool k)
    {
      // OK is stored only when no earlier message exists, so the forced-close text from P survives
      // the close.
      if (mStatusMessage == null)
      {
        mStatusMessage = "OK";
      }

      // A graceful close goes through Ga(null), which flags queries only when the Yf().t() check
      // passes. A non-graceful close flags all cached queries directly.
      if (k)
      {
        Ga(null);
      }
      else
      {
        InvalidateAllQueries();
      }

      dispose(k);
    }

    /// <summary>
    /// Invalidates a cached query after its prepared statement changed.
    /// </summary>
    /// <param name="m">Query name, or null to invalidate all queries.</param>
    public void Ga(string m)
    {
      InvalidateQuery(m);
    }

    /// <summary>
    /// Loads the type names and OIDs once and shares them across connections.
    /// </summary>
    public GMw<string, string> j()
    {
      // When CQx.p is set, that map is returned and nothing is queried or cached here.
      if (CQx.p != null) return CQx.p;

      lock (SYNC_BLOCK)
      {
        // Checked under SYNC_BLOCK, so only the first instance that gets here builds both static
        // maps and later instances return the existing one.
        if (mTypeMap != null) return mTypeMap;

        mTypeMap = new GMw<string, string>();
        mOIDMap = new GMw<string, int>();

        mLoadingTypes = true;

        try
        {
          // The IN list holds void, record and the first element of each CwC.czl entry. Entries
          // starting with int4 and text give typname IN ('void','record','int4','text').
          GiQ _sql = new GiQ("SELECT oid, typname from pg_type WHERE typname IN ('void','record'");

          foreach (object _o in CwC.czl)
          {
            _sql.Yu(",'").Yu(((object[])_o)[0]).Yu("'");
          }

          _sql.Yu(")");

          QN _rs = Gl(_sql.ToString());

          while (_rs.eq())
          {
            object oid = ((CQl)_rs).y(0);
            object typeName = ((CQl)_rs).y(1);
            // Column 0 is read twice: as text for the key of the OID-to-name map, and through uK
            // with 11 for the OID value of the name-to-OID map.
            int typeOid = (int)_rs.uK(0, 11);

            mTypeMap.wh(oid.ToString(), typeName.ToString());
            mOIDMap.wh(typeName.ToString(), typeOid);
          }

          _rs.ev();
        }
        finally
        {
          mLoadingTypes = false;
        }
      }

      return mTypeMap;
    }

    /// <summary>
    /// Returns the base type name of a domain type.
    /// </summary>
    /// <param name="m">OID of the type.</param>
    private string Gy(string m)
    {
      // Returns empty when CQx.p is set or the input is not a plain unsigned decimal.
      // NumberStyles.None rejects signs, spaces and hex, so only digits reach the SQL text.
      if (CQx.p != null) return "";

      string _ss = "";

      uint _oid;
      if (!uint.TryParse(m, NumberStyles.None, CultureInfo.InvariantCulture, out _oid)) return _ss;

      lock (SYNC_BLOCK)
      {
        mLoadingTypes = true;

        try
        {
          // The join on typbasetype means only a type that has a base type returns a row. For OID
          // text 16384 the query ends in WHERE t.oid=16384.
          GiQ _sql = new GiQ("SELECT tt.typname from pg_type t ");
          _sql.Yu("join pg_type tt ON t.typbasetype = tt.oid WHERE t.oid=");
          _sql.Yu(_oid.ToString(CultureInfo.InvariantCulture));

          QN _rs = Gl(_sql.ToString());

          if (_rs.eq())
          {
            object typeName = ((CQl)_rs).y(0);
            _ss = typeName.ToString();
          }

          _rs.ev();
        }
        finally
        {
          mLoadingTypes = false;
        }
      }

      return _ss;
    }

    /// <summary>
    /// Looks in the map from j first. With force, a miss queries Gy and stores the result, or an
    /// empty string when Gy finds nothing, so that OID is not queried again. The entries go into
    /// the map j returned, so every instance sees them.
    /// </summary>
    private string ResolveTypeName(string oid, bool force)
    {
      GMw<string, string> Typ_List = j();

      if (Typ_List != null && Typ_List.ContainsKey(oid))
      {
        return Typ_List.d(oid);
      }

      if (force)
      {
        string n = Gy(oid);

        if (!kN.YB(n))
        {
          Typ_List.wh(oid, n);

          return n;
        }

        Typ_List.wh(oid, "");
      }

      return "";
    }

    protected internal int B()
    {
      // A fixed value, independent of the Timeout property.
      int _socketTimeout = 16000000;

      return _socketTimeout;
    }

    private void InitCredentials()
    {
      if (mCredentials == null)
      {
        mCredentials = CQx.t(mProps);
      }
    }

    public string I()
    {
      string _user = mCredentials == null ? mUser : mCredentials.g();
      return _user;
    }

    public string z()
    {
      string _pwd = mCredentials == null ? mPwd : mCredentials.C();
      return _pwd;
    }

    public string Yk()
    {
      string _catalog = mCatalog;
      return _catalog;
    }

    public string Yr()
    {
      string _cluster = mCluster;
      return _cluster;
    }

    public string Yl()
    {
      string _encoding = mClientEncoding;
      return _encoding;
    }

    public TQO<string[]> YW()
    {
      // May return null; see BuildSessionParameters.
      TQO<string[]> _params = BuildSessionParameters();
      return _params;
    }

    public CSa Yf()
    {
      CSa _connection = mConnection;
      return _connection;
    }

    public int YU()
    {
      int _timeout = mTimeout;
      return _timeout;
    }

    /// <summary>
    /// Creates and connects the socket with the SSH, firewall and SSL settings.
    /// </summary>
    private void doConRes()
    {
      // Each instance builds its socket only once. Settings are applied in this order: properties,
      // SSH, registration, firewall, SSL, then label, service and timeout. The connect check is
      // the last step.
      if (mConnection != null) return;

      mConnection = new CSa(mHost, mPort);

      if (mProps != null)
      {
        mConnection.g(mProps);
      }

      mConnection.g(Mv());

      if (mUseSsh)
      {
        mConnection.y(true);
        mConnection.V(mSshServer);
        mConnection.s(mSshPort);
        mConnection.a(mSshUser);
        // The SSH password is passed when no mode is set or the mode is Password under kN.lF. The
        // client certificate is passed here when a certificate is given and the mode is
        // PUBLIC_KEY.
        if (kN.YB(mSshAuthMode) || kN.lF("Password", mSshAuthMode))
        {
          mConnection.B(mSshPwd);
        }
        mConnection.d(mSshServerFingerPrint);

        if (mLogLevel >= 5)
        {
          mConnection.j();
        }

        if (!kN.YB(mSshClientCert) && kN.lF("PUBLIC_KEY", mSshAuthMode))
        {
          mConnection.l(mSshClientCertType, mSshClientCert, mSshClientCertPwd, mSshClientCertSubject);
        }
        if (!kN.YB(mSshAuthMode))
        {
          mConnection.j(mSshAuthMode);
        }
      }
      else
      {
        mConnection.Q("ReduceMemoryAllocation=true");
      }

      // Only the main connection passes itself through yu. Cancel and secondary connections do
      // not.
      if (mConnectionIndex == 0)
      {
        mConnection.yu(this);
      }

      // Firewall settings apply only when the kN.YB test on the host fails. The types map as none
      // 0, tunnel 1, socks4 2, socks5 3. An unrecognised or missing type leaves yn uncalled.
      if (!kN.YB(mFirewallHost))
      {
        mConnection.yV(mFirewallHost);
        mConnection.yL(mFirewallPort);

        if (!kN.YB(mFirewallUser))
        {
          mConnection.ys(mFirewallUser);
          mConnection.ya(mFirewallPwd);
        }

        string k = mFirewallType;

        if (Gif.f(k, "none"))
        {
          mConnection.yn(0);
        }
        else if (Gif.f(k, "tunnel"))
        {
          mConnection.yn(1);
        }
        else if (Gif.f(k, "socks4"))
        {
          mConnection.yn(2);
        }
        else if (Gif.f(k, "socks5"))
        {
          mConnection.yn(3);
        }
      }

      // With UseSSL on, SSL is requested as EXPLICIT and the server certificate value is passed
      // even when it is null. Otherwise NONE is requested.
      if (mUseSsl)
      {
        if (!kN.YB(mSslClientCert))
        {
          mConnection.t(mSslClientCertType, mSslClientCert, mSslClientCertPwd, mSslClientCertSubject);
        }
        mConnection.x(mSslServerCert);

        mConnection.yy("EXPLICIT");
      }
      else
      {
        mConnection.yy("NONE");
      }

      if (mUseSsh && !kN.YB(mSshClientCert))
      {
        mConnection.l(mSshClientCertType, mSshClientCert, mSshClientCertPwd, mSshClientCertSubject);
      }

      mConnection.C(mCon);
      mConnection.f(mService);
      // The value was already checked in doValueCheck, where 0 became int.MaxValue.
      mConnection.r(mTimeout);

      mConnection.yi(true);

      // connect to the Redshift database
      if (!mConnection.t()) throw new dP("The connection fails.");

      // The SSH-specific W call runs only after the connect check has passed.
      if (mUseSsh) mConnection.W();
    }

    /// <summary>
    /// Closes the connection, optionally sending the 'Terminate' message first.
    /// </summary>
    /// <param name="_graceful">Send graceful shutdown request.</param>
    private void dispose(bool _graceful)
    {
      // The terminate message is sent only for a graceful close and while the mConnection.t()
      // check passes. The channel and socket are released after that whatever the outcome.
      if (_graceful && mConnection.t())
      {
        try
        {
          CSv _terminate = new CSv(this);
          CSQ.x(_terminate).qA();
        }
        catch (Exception)
        {
          // failures sending the terminate message are ignored
        }
      }

      // The channel is detached from the socket before the SSH close and yi(false).
      ReleaseChannel();

      if (mUseSsh) mConnection.x();

      mConnection.yi(false);
    }

    /// <summary>
    /// Runs an SQL statement on this connection.
    /// </summary>
    public QN Gl(string _sql)
    {
      // Used for this class's own queries, such as the type lookup, transaction commands and the
      // catalog check. This connection is both the query factory and the target.
      QN _qrs = r(this, CYj.E.qK(), _sql, null, 0, false);

      return _qrs;
    }

    public QN r(Cbj connProp, CbS _eParameter, string q, TUw statement, int to, bool a)
    {
      // The Cbj passed as connProp builds the query, so another implementation can supply a
      // different CbM. U is called with a before the query is returned.
      CbM _query = connProp.v(q, statement, to, this, _eParameter);
      _query.U(a);
      return _query;
    }

    // used for queries that deal with large objects
    public QN Gf(CbS _eParameter)
    {
      // The parameter value must be a Twj whose t() names a file that passes the m and Q checks.
      // Otherwise the cast or the file check throws, and the message includes the path.
      TYH _param = _eParameter.qP();
      Twj _ob = (Twj)_param.B();
      Glb _file = new Glb(_ob.t());

      if (!(_file.m() && _file.Q()))
        throw new Exception("File not found, path: " + _ob.t());

      Gib _reader = new Gib(_file);
      CQi io_g = new CYv(_ob.ToString(), _reader, this, _eParameter);

      try
      {
        io_g.U(false);
      }
      finally
      {
        // The reader is closed through YK even if U throws.
        if (_reader != null)
        {
          _reader.YK();
        }
      }

      return io_g;
    }

    public void GQ(string q)
    {
      // Sends BEGIN before a statement when autocommit is off and the mode is Implicit. Statements
      // starting with ROLLBACK, BEGIN or COMMIT, in any letter case, are left alone. For example,
      // update t set x=1 sends BEGIN first, but commit does not.
      if (mAutoCommit) return;

      if (q != null)
      {
        string qUPPER = q.ToUpper();
        if (qUPPER.StartsWith("ROLLBACK") || qUPPER.StartsWith("BEGIN") || qUPPER.StartsWith("COMMIT"))
        {
          return;
        }
      }

      if (YB() == Cbd.Implicit)
      {
        Gl("BEGIN");
      }
    }

    public void Yg()
    {
      Gl("BEGIN");
    }

    public void YE()
    {
      Gl("COMMIT");
    }

    public void Ya()
    {
      Gl("ROLLBACK");
    }

    public void GW(bool yn)
    {
      mAutoCommit = yn;
    }

    public bool Yj()
    {
      bool _autoCommit = mAutoCommit;
      return _autoCommit;
    }

    internal void GC(Cbd transaction)
    {
      mTransaction = transaction;
    }

    internal Cbd YB()
    {
      Cbd k = mTransaction;
      return k;
    }

    public TrY[] Ys()
    {
      // The names from YI are put into a map keyed by name, which drops duplicates. They are then
      // copied to an array and cached, so only the first call runs the catalog query.
      if (mCatalogs != null)
      {
        return TrY.W(mCatalogs);
      }

      TUO[] _catalogList = YI();
      GMw<string, string> _names = new GMw<string, string>();

      foreach (TUO _catalog in _catalogList)
      {
        string _name = _catalog.t();
        _names.wh(_name, _name);
      }

      string[] catalogs = new string[_names.V()];
      int i = 0;

      foreach (string val in _names.Values)
      {
        catalogs[i++] = val;
      }

      mCatalogs = catalogs;
      return TrY.W(catalogs);
    }

    public TUO[] YI()
    {
      Cwj _catalogs = new Cwj(this);
      TUO[] result = _catalogs.s();

      return result;
    }

    /// <summary>
    /// Return the list of the visible tables.
    /// </summary>
    public TUU[] O(string catalog, string schemaPattern, TQO<string> tableTypes)
    {
      Cwf iterator = new Cwf(catalog, schemaPattern, this, tableTypes);
      TUU[] _oTUU = iterator.g(mIncludeTableTypes);

      return _oTUU;
    }

    public TrO[] Hp(string catalog, string schema)
    {
      CwC subSchemasProcessor = new CwC(catalog, schema, null, this);

      TrO[] _oTrO = subSchemasProcessor.V();

      return _oTrO;
    }

    public bool l(string _sSchemaName, string _sTableName, GMw<string, TUd> _specAttTypesReference)
    {
      // Runs on the secondary connection, which is opened with index czj if none is open yet.
      bool _b = new CwN(_sSchemaName, GetSecondaryConnection(czj)).W(_sTableName, _specAttTypesReference);
      return _b;
    }

    /// <summary>
    /// Returns the type name for the OID, querying the server through the secondary connection if needed.
    /// </summary>
    public string HH(string oid, bool blank)
    {
      // Returns empty while types are loading or when the kN.YB test holds for the OID. Otherwise
      // the shared map is searched without a query. Only when blank is true is a forced lookup run
      // through the secondary connection, which queries the base type and caches the result.
      if (mLoadingTypes)
      {
        return "";
      }

      if (kN.YB(oid))
      {
        return "";
      }

      string _valueByOid = ResolveTypeName(oid, false);

      if (!kN.YB(_valueByOid))
      {
        return _valueByOid;
      }

      if (!blank)
      {
        return "";
      }

      Cbf _secondary = GetSecondaryConnection(czg);
      return _secondary.ResolveTypeName(oid, true);
    }

    public int ts(int types_CourseKey)
    {
      // Maps a type code to a type name, then looks up that name in mOIDMap. Codes not listed fall
      // back to text, and a name missing from the map gives 0. Code 11 gives the OID loaded for
      // int4, and code 2 gives 0 unless a type named byte was loaded.
      string _strType = "text";

      switch (types_CourseKey)
      {
        case 12:
          _strType = "int8";
          break;
        case 11:
          _strType = "int4";
          break;
        case 10:
          _strType = "int2";
          break;
        case 2:
          _strType = "byte";
          break;
        case 7:
        case 21:
          _strType = "numeric";
          break;
        case 15:
          _strType = "float4";
          break;
        case 8:
          _strType = "float8";
          break;
        case 6:
          _strType = "timestamp";
          break;
        case 17:
          _strType = "time";
          break;
        case 5:
          _strType = "date";
          break;
        case 1:
          _strType = "bytea";
          break;
      }

      if (mOIDMap.ContainsKey(_strType))
      {
        return mOIDMap.d(_strType);
      }

      return 0;
    }

    public TUP[] HJ(string catalog, string tablePat)
    {
      CwM column_pHelper = new CwM(catalog, tablePat, this);
      TUP[] column_pArr = column_pHelper.V();

      return column_pArr;
    }

    public Tri[] U(string catalog, string table, bool unique)
    {
      Cwk g_pHelper = new Cwk(catalog, table, unique, this);
      Tri[] _oTri = g_pHelper.W();

      return _oTri;
    }

    public TrO[] HY(string catalog, string table)
    {
      // Runs on the secondary connection, which is opened with index b if none is open yet.
      CwC subtable_pHelper = new CwC(catalog, null, table, GetSecondaryConnection(b));
      TrO[] _oTrO = subtable_pHelper.V();

      return _oTrO;
    }

    public TUH[] y(string catalog, string table, GMw<TUH, TUa[]> tableResultsMap)
    {
      Cwd _tables = new Cwd(catalog, table, this);
      TUH[] result = _tables.f(tableResultsMap);

      return result;
    }

    public TUa[] Hq(string catalog, string table)
    {
      // Collects the per-table arrays that y fills into tableResultsMap and flattens them into one
      // array.
      GMw<TUH, TUa[]> tableResultsMap = new GMw<TUH, TUa[]>();

      y(catalog, table, tableResultsMap);

      TQO<TUa> temp = new TQO<TUa>();

      foreach (TUa[] cn in tableResultsMap.x())
      {
        foreach (TUa _oArr in cn)
        {
          temp.Add(_oArr);
        }
      }

      TUa[] result = temp.O();

      return result;
    }

    public TUG[] HV(string table, string schema)
    {
      CwQ specPrivileges_pHelper = new CwQ(table, schema, this);
      TUG[] specAttList = specPrivileges_pHelper.f();

      return specAttList;
    }

    /// <summary>
    /// Checks whether the schema is a system schema.
    /// </summary>
    public static bool tG(string _schemaPattern)
    {
      // Only information_schema and pg_catalog, under the Gif.f test, count as system schemas.
      bool _isSystem = !kN.YB(_schemaPattern)
                       && (Gif.f(_schemaPattern, "information_schema") || Gif.f(_schemaPattern, "pg_catalog"));
      return _isSystem;
    }

    private void EnsureChannel()
    {
      // Registers the new channel with the socket through yg. ReleaseChannel reverses this with
      // yg(null).
      if (mChannel == null)
      {
        mChannel = new CYk(this);
        mConnection.yg(mChannel);
      }
    }

    private void ReleaseChannel()
    {
      // The socket is detached first, then g() runs on the old channel. The field is cleared so
      // the next C creates a fresh channel.
      mConnection.yg(null);

      if (mChannel != null)
      {
        mChannel.g();
      }

      mChannel = null;
    }

    /// <summary>
    /// Returns the secondary connection used for metadata lookups, opening it on first use.
    /// </summary>
    private Cbf GetSecondaryConnection(int connIndex)
    {
      // The secondary Cbf reads the same properties and service and has a nonzero index. It
      // therefore logs under a suffixed label, sends no session parameters and does not load types
      // in Open. It stays open until MY closes it.
      if (mSecondaryConn == null)
      {
        Cbf _conn = new Cbf(mService, mProps, connIndex);
        _conn.a();
        mSecondaryConn = _conn;
      }

      return mSecondaryConn;
    }

    public void MY()
    {
      // Closes the secondary connection gracefully and drops the reference, so the next metadata
      // call opens a new one.
      if (mSecondaryConn != null)
      {
        mSecondaryConn.Gt(true);
        mSecondaryConn = null;
      }
    }

    public bool tv(bool m)
    {
      // Throws the stored message unless it is null or OK under kN.lF, for example after P has
      // recorded a forced close. Otherwise returns m unchanged.
      if (!(mStatusMessage == null || kN.lF(mStatusMessage, "OK")))
      {
        throw new Exception(mStatusMessage);
      }

      return m;
    }

    public void MM()
    {
      // Acts only when FlushSessionBuffersPool is set and a channel exists.
      if (mFlushSessionBuffersPool && mChannel != null)
      {
        mChannel.W();
      }
    }

    public void q(int m, string ac)
    {
    }

    public void T(string m, int ac, string ae)
    {
    }

    public void v(byte[] m, bool ac)
    {
    }

    public void P(int m, string ac)
    {
      // Records a forced close unless a message is already set, so an OK stored by Gt is kept. It
      // then calls wh on the properties when they are an Oa. Any exception here is logged at level
      // 2 and not rethrown.
      try
      {
        if (mStatusMessage == null)
        {
          mStatusMessage = "Connection was forcibly closed";
        }

        if (mProps is Oa)
        {
          ((Oa)mProps).wh();
        }
      }
      catch (Exception)
      {
        d("Connection Disconnected : " + mStatusMessage, 2);
      }
    }

    public void D(int m, string ac)
    {
    }

    public void R()
    {
    }

    public void n(byte[] m, string ac, string ae, string ag, bool[] ah)
    {
    }

    public void Y(string m)
    {
    }

    public int Mr()
    {
      int _major = mDbmsMajorVer;
      return _major;
    }

    public int Ml()
    {
      int _variant = mDbmsVariant;
      return _variant;
    }

    public CbO Mh()
    {
      // Resolved once: the object returned by Cbk.F.W for MetadataResolver, or a new CwT when that
      // is null. The result is cached for this instance.
      if (mMetadataResolver == null)
      {
        mMetadataResolver = (CbO)Cbk.F.W(Cbk.yV.MetadataResolver);

        if (mMetadataResolver == null)
        {
          mMetadataResolver = new CwT();
        }
      }

      return mMetadataResolver;
    }

    public string[] MW()
    {
      string[] _visibility = mVisibility;
      return _visibility;
    }

    public string[] Mf()
    {
      // Browsable schemas take precedence. When BrowsAbleSchemas is set the ignored list is not
      // returned, so the two lists are not applied together.
      string[] _ignored = mBrowsableSchemas == null ? mIgnoredSchemas : null;
      return _ignored;
    }

    public string[] MU()
    {
      string[] _browsable = mBrowsableSchemas;
      return _browsable;
    }

    public bool MN()
    {
      bool _enabled = mSecondaryFeature;
      return _enabled;
    }

    public bool Mg()
    {
      bool _supported = true;
      return _supported;
    }

    /// <summary>
    /// Rejects data-changing statements when the connection is read-only.
    /// </summary>
    public void tR(TYH m)
    {
      // Does nothing unless the connection is read-only. Batch children that are not batches
      // themselves are checked recursively, and an insert, delete, update, execute or call among
      // them throws. Children that are batches are not searched.
      if (!mReadOnly) return;

      TOl _kind = m.C();

      if (_kind == TOl.Batch)
      {
        TYH[] _children = TYH.k(m.g());

        foreach (TYH _child in _children)
        {
          if (_child.C() != TOl.Batch)
          {
            tR(_child);
          }
        }
      }
      else if (_kind == TOl.Insert || _kind == TOl.Delete || _kind == TOl.Update || _kind == TOl.Execute || _kind == TOl.Call)
      {
        throw new Exception("INSERT, UPDATE, DELETE, and stored procedure queries not allowed in Readonly mode.");
      }
    }

    public CbM v(string q, TUw statement, int to, Cbf conn, CbS _eParameter)
    {
      CbM _query = new CbM(q, statement, to, this, _eParameter);
      return _query;
    }

    public bool ME()
    {
      // True while types are loading or when FetchResultSetMetadata is off.
      bool _skip = mLoadingTypes || !mFetchResultSetMetadata;
      return _skip;
    }

    public bool MT()
    {
      bool _bypass = mBypassSessionInitialization;
      return _bypass;
    }

    /// <summary>
    /// Returns the chain of parent schemas of the namespace, outermost first.
    /// </summary>
    public string[] tP(string oid)
    {
      // Requires the NestedSchemas feature and a plain unsigned decimal OID, so only digits enter
      // the SQL text. The query follows nspparent upward, starting at level 1 for the given
      // namespace. ORDER BY level DESC puts the outermost parent first: asking for leaf in the
      // chain root, child, leaf gives root, child, leaf. An empty result gives null.
      if (!mNestedSchemas) return null;

      if (kN.YB(oid)) return null;

      uint _oid;
      if (!uint.TryParse(oid, NumberStyles.None, CultureInfo.InvariantCulture, out _oid)) return null;

      string _sql = string.Format("WITH RECURSIVE parent AS ( SELECT oid, nspparent, nspname, 1 AS level from pg_catalog.pg_namespace WHERE oid={0} UNION ALL  SELECT t.oid, t.nspparent, t.nspname, level+1 FROM parent INNER JOIN pg_catalog.pg_namespace t ON t.oid=parent.nspparent) SELECT nspname FROM parent ORDER BY level DESC", _oid.ToString(CultureInfo.InvariantCulture));

      TQO<string> _names = new TQO<string>();
      QN _rs = Gl(_sql);

      while (_rs.eq())
      {
        _names.Add((string)_rs.uK(0, 16));
      }

      return _names.cv() == 0 ? null : _names.O();
    }

    public bool Ma()
    {
      bool _strip = mStripOutNulls;
      return _strip;
    }

    public bool Mq()
    {
      // True when CancelPendingStatement is set or the transaction mode is Explicit.
      bool _cancel = mCancelPendingStatement || YB() == Cbd.Explicit;
      return _cancel;
    }

    public Ckk tX(int capacity)
    {
      Ckk result = mBufferPool.V(capacity);
      return result;
    }

    public CHE MX()
    {
      CHE obj = new CHE(mProps);
      return obj;
    }

    public PH Mv()
    {
      PH property = mProps;
      return property;
    }

    public bool MD()
    {
      // Partition browsing is also on whenever setVal stored a crdb_version, whatever the value of
      // BrowsePartitions.
      bool _browse = mBrowsePartitions || mCrdbVersion != null;
      return _browse;
    }

    public bool MP()
    {
      bool _include = mIncludeTableTypes;
      return _include;
    }

    public bool Mj()
    {
      bool _unbounded = mSupportUnboundedColumns;
      return _unbounded;
    }

    public string MB()
    {
      string _bucket = mS3Bucket;
      return _bucket;
    }

    public string Mc()
    {
      string _folder = mS3BucketFolder;
      return _folder;
    }

    public bool Ms()
    {
      // The fetch size is used only inside an explicit transaction. Mo still returns the size, or
      // 0 when none is set.
      bool _useFetchSize = mFetchSize > 0 && YB() == Cbd.Explicit;
      return _useFetchSize;
    }

    public int Mo()
    {
      int fetchSizeInDb = mFetchSize > 0 ? mFetchSize : 0;
      return fetchSizeInDb;
    }

    public CQH te(CbS conProp)
    {
      // In S3 staging mode the Cxj object supplies the loader. Otherwise a CPv is built on the
      // given properties.
      CQH _loader = (mS3Staging != null)
        ? mS3Staging.TG(conProp)
        : new CPv(conProp);

      return _loader;
    }

    public bool MI()
    {
      // Read from mProps on each call rather than cached, so a later change to QueryPassthrough in
      // those properties takes effect.
      bool _passthrough = H(mProps, "QueryPassthrough");
      return _passthrough;
    }

    public int Mz()
    {
      int _buffers = mMaxConnectionBuffers;
      return _buffers;
    }

    public void ta(string catalogName)
    {
      // A null name and the current name are both accepted without a query. If the kN.YB test
      // holds for mCatalog, the call throws without querying. Otherwise current_database() is
      // asked, and a matching name is adopted. Any other result throws, and the advice about a new
      // connection is added only when the query itself succeeded.
      if (catalogName == null) return;

      if (catalogName.Equals(mCatalog))
      {
        return;
      }

      string msg = "Catalog cannot be changed.";

      if (!kN.YB(mCatalog))
      {
        QN rs = Gl("select current_database()");

        try
        {
          try
          {
            if (rs.eq())
            {
              string newCatalogName = (string)rs.uK(0, 16);
              if (catalogName.Equals(newCatalogName))
              {
                mCatalog = newCatalogName;
                return;
              }
            }

            msg += " New connection required to connect to a different database.";
          }
          catch (Exception)
          {
            d("Cannot get current database.", 2);
          }
        }
        finally
        {
          // ev runs on every path, including the early return when the names match.
          rs.ev();
        }
      }

      throw new Exception(msg);
    }

    public string rk()
    {
      // Falls back to SELECT * FROM VERSION() when Cbk.F.W returns no ValidationQuery.
      string _query = (string)Cbk.F.W(Cbk.yV.ValidationQuery);
      return _query == null ? "SELECT * FROM VERSION()" : _query;
    }
  }
}
