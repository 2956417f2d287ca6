/*
 * Holds pieces of a database client built around a packet protocol. PacketBuffer slices raw bytes
 * into packets and passes the leading byte of each to a ConnectionBase2 listener.
 * SessionStateTracker, the listener shown here, uses that signal to stop a KillQueryTimer, whose
 * TriggerKill sends "KILL QUERY" on a separate connection and marks the tracker Killed.
 * CharsetRegistry maps charset and collation names to encodings through a static table that every
 * instance shares. SqlFunctionRewriter turns SEARCH, DATEDIFF, DATEADD and
 * TIMESTAMPDIFF/TIMESTAMPADD calls into server syntax. DateTimeHelper formats time values, and
 * PacketQueue hands queued packets to readers.
 */
namespace Archiving {
  using System;
  using System.Collections.Generic;
  using System.Text;
  using System.Threading;

  /// <summary>
  /// A QueryResult that also carries the position of the statement that produced it, passed in at
  /// construction and read back through GetIndex.
  /// </summary>
  internal sealed class BoundStatement
    : QueryResult
  {
    /// <summary>
    /// Starts at -1, but the only constructor shown always overwrites it with statementIndex.
    /// </summary>
    private int index = -1;
    public BoundStatement(ColumnMetadata[] columns, ColumnDefinition2[] definitions, int statementIndex) : base (columns, definitions) 
    {
      index = statementIndex;
    }

    public int GetIndex()
    {
      int result = index;

      return result;
    }
  }

  /// <summary>
  /// A CommandParameter whose base constructor receives the same string twice, once as a string and
  /// once boxed as object.
  /// </summary>
  internal sealed class TextValue
    : CommandParameter
  {
    public TextValue(string text) : base(text, (object) text)
    {
    }
  }

  internal sealed class DateTimeHelper
  {
    /// <summary>
    /// Chooses the output by the value of wt(). When it is 0 the value is first passed through
    /// converter.ConvertValue(true, ...) and then rendered with Rk(""). When it is 1 it is rendered
    /// with the "yyyy-MM-dd" pattern. Any other value produces an hours:part:part string built by
    /// hand.
    /// </summary>
    public static string FormatTimeValue(DateTimeValue value, TimeZoneConverter converter)
    {
      string text;
      int hours;
      string result;
      bool flag = !(value.wt() == 0);

      if (!flag)
      {
        text = converter.ConvertValue(true, value).Rk("");
      }
      else
      {
        flag = !(value.wt() == 1);

        if (!flag)
        {
          text = value.Rk("yyyy-MM-dd");
        }
        else
        {
          // Folds wq() into the hour count. Each unit of wq() above 1 adds 24 hours, so wq()=2 and
          // wj()=5 gives (2-1)*24+5 = 29.
          hours = (value.wq() - 1) * 24 + value.wj();
          // The parts are joined with ":" as they are, and no padding is added here. So 29, 7 and
          // 3 become "29:7:3".
          result = hours + ":" + value.wE() + ":" + value.wR();

          text = result;
        }
      }

      result = text;

      return result;
    }

    /// <summary>
    /// Uses the same wt()==0 test as FormatTimeValue. Only those values go through
    /// converter.ConvertValue(true, ...), and every other value is returned unchanged.
    /// </summary>
    public static DateTimeValue NormalizeTime(DateTimeValue value, TimeZoneConverter converter)
    {
      DateTimeValue result;
      bool flag = !(value.wt() == 0);

      if (!flag)
      {
        result = converter.ConvertValue(true, value);
      }
      else
      {
        result = value;
      }

      return result;
    }
  }

  internal sealed partial class SessionStateTracker
		: ConnectionBase2
  {
    /// <summary>
    /// Toggles as EOF status packets arrive. The first one seen in ReadingColumns moves the tracker
    /// to ReadingRows, and a later one either returns it to ReadingColumns or ends the query.
    /// </summary>
    private SessionStateTracker.SessionPhase phase = SessionStateTracker.SessionPhase.ReadingColumns;
    /// <summary>
    /// Stays null until SetQueryKiller is called. While it is null, IsInactive reports true and
    /// every packet callback does nothing.
    /// </summary>
    private KillQueryTimer queryKiller;

    public void SetQueryKiller(KillQueryTimer killer)
    {
      queryKiller = killer;
    }

    /// <summary>
    /// Called by PacketBuffer.Enqueue for each packet whose leading payload byte is 254. It does
    /// nothing once the tracker is inactive.
    /// </summary>
    public void ProcessPacket(StatusPacket packet)
    {
      bool moreResults;
      bool flag = !IsInactive();

      if (!flag)
      {
      }
      else
      {
        // An EOF seen while reading columns only advances the phase. The timer keeps running
        // because rows are still to come.
        flag = !(phase == SessionStateTracker.SessionPhase.ReadingColumns);

        if (!flag)
        {
          phase = SessionStateTracker.SessionPhase.ReadingRows;
        }
        else
        {
          // When the bit tested by HasFlag(8) is set, another result set follows, so the phase
          // goes back to ReadingColumns. Otherwise the query is over and the kill timer is
          // stopped.
          moreResults = packet.HasFlag(8);
          flag = !moreResults;

          if (!flag)
          {
            phase = SessionStateTracker.SessionPhase.ReadingColumns;
          }
          else
          {
            queryKiller.StopTimer();
          }
        }
      }
    }

    /// <summary>
    /// Called by PacketBuffer for packets whose leading payload byte is 0. While the tracker is
    /// active and has a killer, it stops the timer at once.
    /// </summary>
    public void ReleaseWhenIdle()
    {
      bool flag = !IsInactive();

      if (!flag)
      {
      }
      else
      {
        queryKiller.StopTimer();
      }
    }

    /// <summary>
    /// Called by PacketBuffer for packets whose leading payload byte is 255. It behaves exactly
    /// like ReleaseWhenIdle.
    /// </summary>
    public void ReleaseWhenClosed()
    {
      bool flag = !IsInactive();

      if (!flag)
      {
      }
      else
      {
        queryKiller.StopTimer();
      }
    }

    /// <summary>
    /// True when no killer is attached or when the status is anything but Active. For example,
    /// after TriggerKill sets Killed, later packet callbacks leave the timer alone.
    /// </summary>
    private bool IsInactive()
    {
      bool inactive = queryKiller == null || !(status == ConnectionStatus.Active);

      return inactive;
    }

    /// <summary>
    /// Writes the status without taking the monitor that GetStatus and SetStatus use.
    /// </summary>
    public void MarkReady()
    {
      status = ConnectionStatus.Ready;      
    }

    /// <summary>
    /// Locks on this instance. KillQueryTimer also locks on the same object, so status changes stay
    /// serialized with timer stop and kill.
    /// </summary>
    public ConnectionStatus GetStatus()
    {
      bool lockTaken = false;
      ConnectionStatus result;
      try
      {
        Monitor.Enter(this, ref lockTaken);
        result = status;
      }
      finally
      {
        bool flag = !lockTaken;

        if (!flag)
        {
          Monitor.Exit(this);
        }
      }

      return result;
    }

    public void SetStatus(ConnectionStatus value)
    {
      bool lockTaken = false;
      try
      {
        Monitor.Enter(this, ref lockTaken);
        status = value;
      }
      finally
      {
        bool flag = !lockTaken;

        if (!flag)
        {
          Monitor.Exit(this);
        }
      }
    }

    /// <summary>
    /// Starts as Active, so a newly attached killer is honored until the status changes.
    /// </summary>
    private ConnectionStatus status = ConnectionStatus.Active;
  }

  /// <summary>
  /// Pairs a Timer with the connection options and server connection id needed to abort a running
  /// query. StopTimer and TriggerKill both run under the tracker's monitor, and a shared stopped
  /// flag ensures the kill happens at most once and never after a stop.
  /// </summary>
  internal sealed class KillQueryTimer
  {
    private DbConnection2 connection;
    private int connectionId;
    private readonly ConnectionBase2 tracker;
    private Timer timer;
    /// <summary>
    /// Set by both StopTimer and TriggerKill. Once it is true, TriggerKill returns without acting.
    /// </summary>
    private bool stopped = false;

    public KillQueryTimer(DbConnection2 options, int id, ConnectionBase2 stateTracker)
    {
      connection = options;
      connectionId = id;
      tracker = stateTracker;
    }

    public void SetTimer(Timer value)
    {
      this.timer = value;
    }

    /// <summary>
    /// Can be called any number of times. A second call finds timer null and skips disposal, but it
    /// still calls ReleaseKeepAlive again.
    /// </summary>
    public void StopTimer()
    {
      bool lockTaken = false;
      ConnectionBase2 syncObject = default(ConnectionBase2);
      bool flag;
      try
      {
        // Uses the tracker as the lock, the same object SessionStateTracker locks in GetStatus and
        // SetStatus.
        Monitor.Enter(syncObject = tracker, ref lockTaken);
        stopped = true;

        flag = this.timer == null;

        if (!flag)
        {
          this.timer.Dispose();
          this.timer = null;
        }

        // Runs even when no timer was set, so the keep-alive for connectionId is released on every
        // stop.
        DatabaseConnection.ReleaseKeepAlive(connectionId);
      }
      finally
      {
        flag = !lockTaken;

        if (!flag)
        {
          Monitor.Exit(syncObject);
        }
      }
    }

    /// <summary>
    /// Sends the kill at most once. After StopTimer or an earlier TriggerKill has set stopped, it
    /// returns at once, and the finally block still releases the monitor.
    /// </summary>
    public void TriggerKill()
    {
      bool lockTaken = false;
      ConnectionBase2 syncObject = default(ConnectionBase2);
      bool flag;
      try
      {
        Monitor.Enter(syncObject = tracker, ref lockTaken);
        flag = !stopped;

        if (!flag)
        {
          return;
        }

        KillQuery(connection, connectionId);
        // SetStatus re-enters the tracker's monitor, which this thread already holds. Monitor
        // allows that reentry, so the call does not block.
        tracker.SetStatus(ConnectionStatus.Killed);
        DatabaseConnection.ReleaseKeepAlive(connectionId);
        stopped = true;
      }
      finally
      {
        flag = !lockTaken;

        if (!flag)
        {
          Monitor.Exit(syncObject);
        }
      }      
    }

    /// <summary>
    /// Opens a fresh connection from the same options and sends "KILL QUERY &lt;id&gt;" on it.
    /// Every failure, including one during close, is logged when a logger exists and never
    /// rethrown, so a failed kill does not reach the caller.
    /// </summary>
    private static void KillQuery(DbConnection2 options, int id)
    {
      ConnectionHandler handler = null;
      BinlogSession session;
      bool flag;
      try
      {
				// The query being killed keeps the original connection busy, so the command needs
				// a separate connection.
				handler = DatabaseConnection.CreateConnection(options, true);
        handler.OpenConnection();
        session = new BinlogSession("KILL QUERY " + id, 1, handler);
        session.GetAffectedRows();
      }
      catch (Exception ex)
      {
        // If CreateConnection itself failed, handler is still null, and the exception is dropped
        // without logging.
        flag = handler == null || handler.GetLogger() == null;

        if (!flag)
        {
          handler.GetLogger().G(0, "", StringUtil.Bl(ex));
        }
      }
      finally
      {
        // The connection is closed whether or not the kill succeeded. Errors from closing get
        // their own catch so they cannot hide the first outcome.
        flag = handler == null;

        if (!flag)
        {
          try
          {
            handler.CloseConnection();
          }
          catch (Exception closeError)
          {
            flag = handler.GetLogger() == null;

            if (!flag)
            {
              handler.GetLogger().G(0, "", StringUtil.Bl(closeError));
            }
          }
        }        
      }
    }
  }

  /// <summary>
  /// Holds per-session charset settings. It keeps the client and server charsets, two pairs of
  /// parallel name lists, a converter and some flags, on top of one static charset table that every
  /// instance shares and that is guarded by CharsetLock.
  /// </summary>
  internal class CharsetRegistry
  {
    /// <summary>
    /// Filled once, on the first Initialize that finds it empty. Later instances and Reset calls
    /// reuse the same entries.
    /// </summary>
    private static ValueList<CharsetInfo> Charsets = new ValueList<CharsetInfo>();
    private static object CharsetLock = new object();
    
    private ProtocolSession2 connection;
    private int flags;
    private int lastErrorCode;
    private PacketBuilder nameBuffer = new PacketBuilder();
    private PacketBuilder messageBuffer = new PacketBuilder();
    private CharsetInfo clientCharset;
    private CharsetInfo serverCharset;
    private bool readOnly;
    private bool prepared;
    private NameIndex registeredKeys = new NameIndex();
    private NameIndex registeredNames = new NameIndex();
    private NameIndex collationIds = new NameIndex();
    private NameIndex collationNames = new NameIndex();
    private TimeZoneConverter converter;

    public CharsetRegistry()
    {
      Initialize();
    }

    /// <summary>
    /// Clears per-session fields and then makes sure the shared table exists. It then picks
    /// "latin1" as the client charset and "utf8" as the server charset, and finally calls H() on
    /// the four name indexes. It calls O() on nameBuffer only; messageBuffer is not touched here.
    /// </summary>
    internal void Initialize()
    {
      connection = null;
      flags = 0;
      lastErrorCode = 0;
      nameBuffer.O();

      bool lockTaken = false;

      object syncObject = default(object);
      bool flag;
      try
      {
				Monitor.Enter(syncObject = CharsetLock, ref lockTaken);
        // The emptiness test and the fill run under the same lock. Two instances starting at once
        // therefore cannot both add the entries.
        flag = !(Charsets.n() == 0);

        if (!flag)
        {
					AddCharset("latin1", "latin1", 1252, 1);
					AddCharset("ascii", "us-ascii", 20127, 1);
					AddCharset("big5", "big5", 950, 2);
					AddCharset("binary", "iso-8859-1", 20127, 1);
					AddCharset("cp1250", "windows-1250", 1250, 1);
					AddCharset("cp1251", "windows-1251", 1251, 1);
					AddCharset("cp1251cias", "windows-1251", 1251, 1);
					AddCharset("cp1251csas", "windows-1251", 1251, 1);
					AddCharset("cp1256", "cp1256", 1256, 1);
					AddCharset("cp1257", "windows-1257", 1257, 1);
					AddCharset("cp850", "ibm850", 850, 1);
					AddCharset("cp852", "ibm852", 852, 1);
					AddCharset("cp866", "cp866", 866, 1);
					AddCharset("cp932", "sjis", 932, 2);
					AddCharset("croat", "iso-8859-2", 28592, 1);
					AddCharset("czech", "iso-8859-2", 28592, 1);
					AddCharset("danish", "iso-8859-1", 1252, 1);
					AddCharset("dec8", "latin1", 1252, 1);
					AddCharset("dos", "ibm437", 437, 1);
					AddCharset("estonia", "iso-8859-13", 28603, 1);
					AddCharset("euc_kr", "euc-kr", 51949, 1);
					AddCharset("eucjpms", "EUC-JP", 51932, 3);
					AddCharset("euckr", "euc-kr", 51949, 2);
					AddCharset("gb2312", "gb2312", 936, 2);
					AddCharset("gbk", "gb2312", 936, 2);
					AddCharset("german1", "iso-8859-1", 1252, 1);
					AddCharset("greek", "greek", 28597, 1);
					AddCharset("hebrew", "hebrew", 28598, 1);
					AddCharset("hp8", "latin1", 1252, 1);
					AddCharset("hungarian", "iso-8859-2", 28592, 1);
					AddCharset("keybcs2", "latin1", 1252, 1);
					AddCharset("koi8_ru", "koi8-u", 21866, 1);
					AddCharset("koi8r", "koi8-u", 21866, 1);
					AddCharset("koi8u", "koi8-u", 21866, 1);
					AddCharset("latin1_de", "iso-8859-1", 1252, 1);
					AddCharset("latin2", "latin2", 28592, 1);
					AddCharset("latin3", "latin3", 28593, 1);
					AddCharset("latin4", "latin4", 28594, 1);
					AddCharset("latin5", "latin5", 28599, 1);
					AddCharset("latin7", "iso-8859-7", 28597, 1);
					AddCharset("latvian", "iso-8859-13", 28603, 1);
					AddCharset("latvian1", "iso-8859-13", 28603, 1);
					AddCharset("sjis", "sjis", 932, 2);
					AddCharset("swe7", "latin1", 1252, 1);
					AddCharset("tis620", "windows-874", 874, 1);
					AddCharset("ucs2", "UTF-16BE", 1201, 2);
					AddCharset("ujis", "EUC-JP", 51932, 3);
					AddCharset("usa7", "us-ascii", 20127, 1);
					AddCharset("utf16", "utf-16BE", 1201, 4);
					AddCharset("utf32", "utf-32BE", 12001, 4);
					AddCharset("utf8", "utf-8", 65001, 3);
					AddCharset("utf8mb3", "utf-8", 65001, 3);
					AddCharset("utf8mb4", "utf-8", 65001, 4);
					AddCharset("win1250", "windows-1250", 1250, 1);
					AddCharset("win1251", "windows-1251", 1251, 1);
					AddCharset("win1251ukr", "windows-1251", 1251, 1);
        }
      }
      finally
      {
        flag = !lockTaken;

        if (!flag)
        {
					Monitor.Exit(syncObject);
        }
      }
			
      // The lookups happen after the table lock is released, and FindCharset takes that lock again
      // on its own.
      clientCharset = this.FindCharset("latin1");
      serverCharset = this.FindCharset("utf8");
      registeredKeys.H();
      registeredNames.H();
			this.collationIds.H();
			collationNames.H();
    }

    internal void SetConnection(ProtocolSession2 session)
    {
      connection = session;
    }

    internal ProtocolSession2 GetConnection()
    {
      ProtocolSession2 result = connection;

      return result;
    }

    internal void AppendCharsetName(string name)
    {
      nameBuffer.q(name);
    }

    internal void AppendMessage(string message)
    {
      messageBuffer.q(message);
    }

    internal string ReadMessage()
    {
      string result = messageBuffer.j();

      return result;
    }

    internal void SetLastErrorCode(int code)
    {
      lastErrorCode = code;
    }

    internal int GetLastErrorCode()
    {
      int result = lastErrorCode;

      return result;
    }

    internal void SetFlags(int value)
    {
      flags = value;
    }

    internal int GetFlags()
    {
      int result = flags;

      return result;
    }

		/// <summary>
		/// Adds to two parallel indexes so that position i in registeredKeys pairs with position i
		/// in registeredNames. A null key adds nothing, but a null charsetName is still stored.
		/// </summary>
		internal void RegisterCharset(string javaEncodingName, string charsetName)
    {
			if (javaEncodingName != null) {
				registeredKeys.X(javaEncodingName);
				registeredNames.X(charsetName);
			}
    }

    /// <summary>
    /// Resolves a collation id in three steps. It scans collationIds and returns the name at the
    /// same position in collationNames, falls back to CharsetInfo2.FindById, and finally returns
    /// "latin1".
    /// </summary>
    public string GetCharsetNameByCollation(int collationId)
    {
			int i = 0;
			while (i < collationIds.X()) {
				int id = collationIds.M(i);
				if (id == collationId) {
					return collationNames.t(i);
				}
				i++;
			}
			CharsetInfo2 info = CharsetInfo2.FindById(collationId);
			if (info != null) {
				return info.GetCharsetName();
			}
			// Unknown ids never produce null here. They map to "latin1", which the shared table
			// always contains.
			return "latin1";
    }

    public CharsetInfo GetCharsetByCollation(int collationId)
    {
      string name = GetCharsetNameByCollation(collationId);
      CharsetInfo result = this.FindCharset(name);

      return result;
    }

    /// <summary>
    /// Field type 245 always uses the "utf8" entry, whatever the collation. Every other type
    /// resolves through the collation id.
    /// </summary>
    public CharsetInfo GetCharsetForCollation(int collationId, int fieldType)
    {
      string name;
      CharsetInfo result;
      bool flag = !(fieldType == 245);

      if (!flag)
      {
        result = this.FindCharset("utf8");
      }
      else
      {
        name = GetCharsetNameByCollation(collationId);
        result = this.FindCharset(name);
      }

      return result;
    }

    public void SetServerCharset(string name)
    {
      serverCharset = this.FindCharset(name);
    }

    public void SetReadOnly(bool value)
    {
      readOnly = value;
    }

    public bool IsReadOnly()
    {
      bool result = readOnly;

      return result;
    }

    public void SetPrepared(bool value)
    {
      prepared = value;
    }

    public bool IsPrepared()
    {
      bool result = prepared;

      return result;
    }

    public void SetClientCharset(string name)
    {
      clientCharset = this.FindCharset(name);
    }

    /// <summary>
    /// Returns null for a null name or for a key never passed to RegisterCharset. Otherwise it
    /// returns the charsetName registered at the same position.
    /// </summary>
    public string GetCharsetIndexName(string name)
    {
      int index;
      string result = null;
      bool flag = name == null;

      if (!flag)
      {
        index = registeredKeys.r(name);
        flag = index <= -1;

        if (!flag)
        {
          result = registeredNames.t(index);
        }
      }

      return result;
    }

    public TimeZoneConverter GetConverter()
    {
      TimeZoneConverter result = converter;

      return result;
    }

    public void SetConverter(TimeZoneConverter value)
    {
      converter = value;
    }

    public CharsetInfo GetClientCharset()
    {
      CharsetInfo result = clientCharset;

      return result;
    }

    /// <summary>
    /// Falls back to ISO-8859-1 when no client charset was found. FindCharset returns null for a
    /// name missing from the table.
    /// </summary>
    public System.Text.Encoding GetClientEncoding()
    {
      System.Text.Encoding result = clientCharset == null ? System.Text.Encoding.GetEncoding("ISO-8859-1") : clientCharset.GetEncoding();

      return result;
    }

    /// <summary>
    /// Falls back to UTF-8 when SetServerCharset was given a name missing from the table.
    /// </summary>
    public System.Text.Encoding GetServerEncoding()
    {
      System.Text.Encoding result = serverCharset == null ? System.Text.Encoding.UTF8 : serverCharset.GetEncoding();

      return result;
    }

    public void Reset()
    {
      Initialize();
    }

    /// <summary>
    /// Called only from Initialize while CharsetLock is held, which is why it adds to the shared
    /// list without locking.
    /// </summary>
    private void AddCharset(string name, string encodingName, int codePage, int maxBytes)
    {
      CharsetInfo info = new CharsetInfo();
      info.Initialize(name, encodingName, codePage, maxBytes);
      Charsets.Add(info);
    }

    /// <summary>
    /// Walks the shared table under CharsetLock and returns the first entry whose MatchesCharset
    /// accepts the name, or null. Entry order matters wherever several entries could match the same
    /// name.
    /// </summary>
    private CharsetInfo FindCharset(string name)
    {
      object syncObject = default(object);
      int i;
      CharsetInfo candidate;
      bool lockTaken = false;
      CharsetInfo result = null;
      bool flag;
      try
      {
				Monitor.Enter(syncObject = CharsetLock, ref lockTaken);
        
        for (i = 0; i < Charsets.n(); i++)
        {
          candidate = Charsets.w(i);

          flag = !candidate.MatchesCharset(name);

          if (!flag)
          {
						result = candidate;
						break;
          }
        }
      }
      finally
      {
        flag = !lockTaken;

        if (!flag)
        {
					Monitor.Exit(syncObject);
        }
      }

      return result;
    }
  }

  /// <summary>
  /// Builds and recognizes exceptions tagged with the "[RETRY]" category.
  /// </summary>
  internal class RetryErrorHelper
    : ExceptionFactory
  {
    public static LogException CreateDefaultError(ErrorReport report)
    {
      string message = ExceptionFactory.GetErrorMessage(report, null);
      LogException result = new DetailedException("[RETRY]", message);

      return result;      
    }

    /// <summary>
    /// Uses FindException to look up a LogException related to error. If the result is a
    /// DetailedException, the answer comes from comparing its category with "[RETRY]" through
    /// StringUtil.Nu. Any other result, including null, makes the method return true.
    /// </summary>
    public static bool IsRetryException(System.Exception error)
    {
      LogException found = ExceptionFactory.FindException(error, typeof(EmptyResultReader), typeof(DetailedException), false);
      bool result;
      bool flag = !(found is DetailedException);

      if (!flag)
      {
        result = StringUtil.Nu(found.GetCategory(), "[RETRY]");
      }
      else
      {
        result = true;
      }

      return result;
    }
  }

  /// <summary>
  /// Rewrites parsed SQL function calls into forms the target server accepts. These are full-text
  /// SEARCH into MATCH, DATEDIFF and DATEADD with minute, millisecond or day units, and
  /// TIMESTAMPDIFF and TIMESTAMPADD unit names.
  /// </summary>
  internal sealed class SqlFunctionRewriter
    : FunctionRewriterBase
  {    
    /// <summary>
    /// Rewrites only comparisons whose left side, Qi(), is a call named "SEARCH" with at least two
    /// arguments. Everything else goes to the base implementation unchanged.
    /// </summary>
    protected internal override Condition RewriteFunction(Comparison comparison)
    {    
      FunctionCall call;
      BufferList<Expression> arguments, matchArguments;
      string mode;
      FunctionCall match;
      Condition result;
      bool skip = !(comparison.Qi() is FunctionCall);

      if (!skip)
      {
        call = (FunctionCall) comparison.Qi();
        skip = !StringUtil.Nu("SEARCH", ((Clause) call).D());

        if (!skip)
        {
          arguments = call.b();
          skip = arguments.L() < 2;

          if (!skip)
          {            
            // The mode text comes from the "FullTextSearchMode" setting, and GetSearchModeClause
            // throws for a value it does not accept.
            mode = GetSearchModeClause(R.lv("FullTextSearchMode"));
            matchArguments = new BufferList<Expression>();
            matchArguments.A(arguments);
            // The arguments are copied into a new list, and the mode clause is appended as a
            // keyword after them, so SEARCH(col, 'x') becomes MATCH(col, 'x', IN NATURAL LANGUAGE
            // MODE).
            matchArguments.Add(new ParameterExpression(new AggregateCall(ValueKind.Keyword, mode)));
            match = new FunctionCall("MATCH", matchArguments);
            // Keeps the comparison's Ql() and Qg() parts, swaps in the MATCH call and passes
            // "PREDICT TRUE".
            result = new Comparison(match, comparison.Ql(), "PREDICT TRUE", comparison.Qg());
            return result;
          }
        }
      }

      result = base.RewriteFunction(comparison);

			return result;
    }

		/// <summary>
		/// Accepts "NATURAL" and "BOOLEAN" as compared by StringUtil.Nu. A value for which
		/// StringUtil.lS is true also gives the natural-language clause, and any other value raises
		/// an InvalidValue error that names the value.
		/// </summary>
		private static string GetSearchModeClause(string mode) {
			string natural = "IN NATURAL LANGUAGE MODE";
			string boolean = "IN BOOLEAN MODE";

			bool flag = !StringUtil.Nu("NATURAL", mode);
			if (!flag)
			{
				return natural;
			}

			flag = !StringUtil.Nu("BOOLEAN", mode);
			if (!flag)
			{
				return boolean;
			}

			flag = !StringUtil.lS(mode);
			if (!flag)
			{
				return natural;
			}

			ErrorReport.ErrorReportBuilder builder = new ErrorReport.ErrorReportBuilder();
			string message = "Unrecognized full text search mode was found: [{0}]";
			object[] args = new object[1];
			args[0] = mode;

			throw ExceptionFactory.CreateDefaultError(builder.SetFormattedMessage(message, args).SetCategory(ErrorCode.InvalidValue).SetCode(0).GetReport());
		}

    /// <summary>
    /// Tries the rewrites in a fixed order and stops at the first non-null result. DATEDIFF and
    /// DATEADD results are passed on to base.RewriteNode, while TIMESTAMPDIFF and TIMESTAMPADD
    /// results are returned without that step.
    /// </summary>
    protected override Clause RewriteNode(Clause node)
    {
      Clause rewritten = null;
      Clause candidate;
      Clause result;
      bool flag = !(rewritten == null);

      if (!flag)
      {
        candidate = RewriteDateDiff(node);
        flag = candidate == null;

        if (!flag)
        {
          // RewriteDateDiff returns the node itself for any DATEDIFF call, even one it did not
          // change. Such a node therefore still ends here, and the later rewrites are skipped.
          rewritten = base.RewriteNode(candidate);
        }
      }

      flag = !(rewritten == null);

      if (!flag)
      {
        candidate = RewriteDateAdd(node);
        flag = candidate == null;

        if (!flag)
        {
          rewritten = base.RewriteNode(candidate);
        }
      }

      flag = !(rewritten == null);

      if (!flag)
      {
        // Reached only when the node is not named DATEDIFF or DATEADD.
        rewritten = RewriteTimestampDiff(node);
      }

      flag = !(rewritten == null);

      if (!flag)
      {
        rewritten = RewriteTimestampAdd(node);
      }

      flag = rewritten == null;

      if (!flag)
      {
        result = rewritten;
      }
      else
      {
        // Reached when no rewrite matched, so unrelated nodes still get the base treatment.
        result = base.RewriteNode(node);
      }

      return result;
    }

    /// <summary>
    /// Handles DATEDIFF(unit, start, end) with exactly three arguments and a UnitSymbol first.
    /// Other argument shapes and other units return the node unchanged. Only a non-DATEDIFF node
    /// gives null, which tells RewriteNode to try the next rewrite.
    /// </summary>
    private static Clause RewriteDateDiff(Clause node)
    {      
      FunctionCall call;
      Expression unitArgument;
      string unit;
      Clause result;
      bool flag = !(node is FunctionCall) || !StringUtil.Nu("DATEDIFF", node.D());

      if (!flag)
      {
        call = (FunctionCall) node;
        flag = !(call.b().L() == 3);

        if (!flag)
        {
          unitArgument = call.b().w(0);
          flag = !(unitArgument is UnitSymbol);

          if (!flag)
          {
            unit = ((UnitSymbol) unitArgument).V();
            flag = !"minute".Equals(unit);

            if (!flag)
            {
              // Minutes are the day difference times 1440 (24*60). For example, DATEDIFF(minute,
              // a, b) becomes 1440 * DATEDIFF(b, a).
              node = ScaleDayDiff(MinutesPerDay, CreateDayDiff(call), call);
            }
            else
            {
              flag = !"millisecond".Equals(unit);

              if (!flag)
              {
                // Milliseconds use 86400000, which is 24*60*60*1000.
                node = ScaleDayDiff(MillisecondsPerDay, CreateDayDiff(call), call);
              }
              else
              {
                flag = !"day".Equals(unit);

                if (!flag)
                {
                  // A null factor makes ScaleDayDiff return the bare two-argument DATEDIFF, with
                  // no multiplication.
                  node = ScaleDayDiff(null, CreateDayDiff(call), call);
                }
              }
            }
          }
        }

        result = node;
      }
      else
      {
        result = null;
      }

      return result;
    }

    /// <summary>
    /// Turns DATEADD(unit, amount, date) into DATE_ADD(date, INTERVAL amount unit) for the minute,
    /// millisecond and day units. A DATEADD call with any other shape or unit comes back unchanged,
    /// and only a non-DATEADD node gives null.
    /// </summary>
    private static Clause RewriteDateAdd(Clause node)
    {      
      FunctionCall call;
      Expression unitArgument, amount;
      string unit;
      IntervalExpression interval;
      Clause result;
      bool flag = !(node is FunctionCall) || !StringUtil.Nu("DATEADD", node.D());

      if (!flag)
      {
        call = (FunctionCall) node;
        flag = !(call.b().L() == 3);

        if (!flag)
        {
          unitArgument = call.b().w(0);
          amount = call.b().w(1);
          flag = !(unitArgument is UnitSymbol);

          if (!flag)
          {
            unit = ((UnitSymbol) unitArgument).V();
            interval = null;
            flag = !"minute".Equals(unit);

            if (!flag)
            {
              interval = new IntervalExpression(true, amount, new IntervalKind(TimeUnit.Minute, new AggregateCall[0]), null);
            }
            else
            {
              flag = !"millisecond".Equals(unit);

              if (!flag)
              {
                interval = new IntervalExpression(true, amount, new IntervalKind(TimeUnit.Millisecond, new AggregateCall[0]), null);
              }
              else
              {
                flag = !"day".Equals(unit);

                if (!flag)
                {
                  interval = new IntervalExpression(true, amount, new IntervalKind(TimeUnit.Day, new AggregateCall[0]), null);
                }
              }
            }

            flag = interval == null;

            if (!flag)
            {
              // Runs only when one of the three units matched. Otherwise interval stays null and
              // the call is left as written.
              node = CreateDateAdd(call, interval);
            }
          }
        }

        result = node;
      }
      else
      {
        result = null;
      }

      return result;
    }

		/// <summary>
		/// Matches TIMESTAMPDIFF once the name has been passed through StringHelper.b, when P() is
		/// true. It then rebuilds the call with its unit argument mapped by MapIntervalUnits.
		/// Non-matching nodes give null so that RewriteNode moves on.
		/// </summary>
		private static Clause RewriteTimestampDiff(Clause node) {
			if (node is FunctionCall) {
				string name = node.D();
				if (((FunctionCall) node).P()) {
					name = StringHelper.b (name, "fn ".Length, name.Length);
				}
				
				if (StringUtil.Nu("TIMESTAMPDIFF", name)) {
					BufferList<Expression> nArgs = MapIntervalUnits (((FunctionCall) node).b());
					// The rebuilt call uses the adjusted name and keeps the original node's U()
					// and D().
					return new FunctionCall(name, node.U(), nArgs, ((FunctionCall) node).D());
				}
			}
			return null;
		}

		/// <summary>
		/// Same steps as RewriteTimestampDiff, applied to TIMESTAMPADD.
		/// </summary>
		private static Clause RewriteTimestampAdd(Clause node) {
			if (node is FunctionCall) {
				string name = node.D();
				if (((FunctionCall) node).P()) {
					name = StringHelper.b (name, "fn ".Length, name.Length);
				}
				
				if (StringUtil.Nu("TIMESTAMPADD", name)) {
					BufferList<Expression> nArgs = MapIntervalUnits (((FunctionCall) node).b());
					return new FunctionCall(name, node.U(), nArgs, ((FunctionCall) node).D());
				}
			}
			return null;
		}

    /// <summary>
    /// Builds the two-argument DATEDIFF used by the rewrite, reading the source arguments in
    /// reverse. It carries U() over when call.H() is true.
    /// </summary>
    private static FunctionCall CreateDayDiff(FunctionCall call)
    {
      BufferList<Expression> arguments = new BufferList<Expression>();
      // Argument 2 goes first and argument 1 second. For the source DATEDIFF(unit, a, b) that
      // gives DATEDIFF(b, a), and the unit argument is dropped.
      arguments.Add(call.b().w(2));
      arguments.Add(call.b().w(1));
      FunctionCall result;
      bool flag = !call.H();

      if (!flag)
      {
        result = new FunctionCall("DATEDIFF", call.U(), arguments);
      }
      else
      {
        result = new FunctionCall("DATEDIFF", arguments);
      }

      return result;
    }

    /// <summary>
    /// Returns dayDiff itself when factor is null. Otherwise it wraps factor * dayDiff in a
    /// ViewNode, which carries U() from the source call when H() is true.
    /// </summary>
    private static Clause ScaleDayDiff(Expression factor, FunctionCall dayDiff, FunctionCall original)
    {
      ViewInfo product = null;
      Clause result;
      bool flag = factor == null;

      if (!flag)
      {
        product = new ViewInfo(ArithmeticOperator.Multiply, factor, dayDiff);
      }

      flag = !(product == null);

      if (!flag)
      {
        result = dayDiff;
      }
      else
      {
        flag = !original.H();

        if (!flag)
        {
          result = new ViewNode(original.U(), product);
        }
        else
        {
          result = new ViewNode(product);
        }
      }

      return result;
    }

    /// <summary>
    /// Builds DATE_ADD from the source's third argument and the interval, with U() carried over
    /// when call.H() is true.
    /// </summary>
    private static FunctionCall CreateDateAdd(FunctionCall call, IntervalExpression interval)
    {      
      BufferList<Expression> arguments = new BufferList<Expression>();
      arguments.Add(call.b().w(2));
      arguments.Add(interval);
      FunctionCall result;
      bool flag = !call.H();

      if (!flag)
      {
        result = new FunctionCall("DATE_ADD", call.U(), arguments);
      }
      else
      {
        result = new FunctionCall("DATE_ADD", arguments);
      }

      return result;
    }

    /// <summary>
    /// Replaces a leading UnitSymbol named SQL_TSI_* with the bare unit name as an identifier, so
    /// SQL_TSI_FRAC_SECOND becomes MILLISECOND and SQL_TSI_DAY becomes DAY. Null lists, empty lists
    /// and lists without a leading UnitSymbol are returned as given.
    /// </summary>
    private static BufferList<Expression> MapIntervalUnits(BufferList<Expression> arguments)
    {
      string unit, mapped;
      BufferList<Expression> result;
      bool flag = arguments == null || arguments.L() <= 0 || !(arguments.w(0) is UnitSymbol);

      if (!flag)
      {
        // Element 0 is changed on the list returned by NB(), and that list is what the method
        // returns.
        arguments = (BufferList<Expression>) arguments.NB();
        unit = ((UnitSymbol) arguments.w(0)).V();
        mapped = "";
        flag = !StringUtil.Nu(unit, "SQL_TSI_FRAC_SECOND");

        if (!flag)
        {
          mapped = "MILLISECOND";
        }
        else
        {
          flag = !StringUtil.Nu(unit, "SQL_TSI_SECOND");

          if (!flag)
          {
            mapped = "SECOND";
          }
          else
          {
            flag = !StringUtil.Nu(unit, "SQL_TSI_MINUTE");

            if (!flag)
            {
              mapped = "MINUTE";
            }
            else
            {
              flag = !StringUtil.Nu(unit, "SQL_TSI_HOUR");

              if (!flag)
              {
                mapped = "HOUR";
              }
              else
              {
                flag = !StringUtil.Nu(unit, "SQL_TSI_DAY");

                if (!flag)
                {
                  mapped = "DAY";
                }
                else
                {
                  flag = !StringUtil.Nu(unit, "SQL_TSI_WEEK");

                  if (!flag)
                  {
                    mapped = "WEEK";
                  }
                  else
                  {
                    flag = !StringUtil.Nu(unit, "SQL_TSI_MONTH");

                    if (!flag)
                    {
                      mapped = "MONTH";
                    }
                    else
                    {
                      flag = !StringUtil.Nu(unit, "SQL_TSI_QUARTER");

                      if (!flag)
                      {
                        mapped = "QUARTER";
                      }
                      else
                      {
                        flag = !StringUtil.Nu(unit, "SQL_TSI_YEAR");

                        if (!flag)
                        {
                          mapped = "YEAR";
                        }
                      }
                    }
                  }
                }
              }
            }
          }
        }

        // An unrecognized unit leaves mapped at "", and this check then skips the replacement, so
        // the unit stays as written.
        flag = StringUtil.lS(mapped);

        if (!flag)
        {
          arguments.M(0, new ParameterExpression(ValueKind.Identifier, mapped));
        }
      }

      result = arguments;

      return result;
    }

    /// <summary>
    /// Day-to-minute and day-to-millisecond factors used by RewriteDateDiff: 1440 = 24*60 and
    /// 86400000 = 24*60*60*1000.
    /// </summary>
    private static readonly ParameterExpression MinutesPerDay = new ParameterExpression(ValueKind.Number, "1440");
    private static readonly ParameterExpression MillisecondsPerDay = new ParameterExpression(ValueKind.Number, "86400000");
  }

  /// <summary>
  /// Collects raw received bytes, cuts them into complete packets, notifies the listener about
  /// specific leading payload bytes and queues the packets for DrainTo. Every member that touches
  /// the packet list or the counters runs under syncRoot. The throttled flag gives back-pressure:
  /// Enqueue waits while it is set, and ReleaseBytes clears it.
  /// </summary>
  internal class PacketBuffer
  {
    private ItemList2<byte[]> packets;
    private byte[] buffer;
    private int length;
    private int pendingLength;
    private readonly object syncRoot = new object();
    /// <summary>
    /// 67108864 is 64*1024*1024, so by default about 64 MiB of queued packets switches on
    /// throttling.
    /// </summary>
    public static int DefaultMaxQueueBytes = 67108864;
    private bool throttled = false;
    private int queuedBytes = 0;
    private ConnectionBase2 listener;
    private int commandTimeout = 0;
    private long maxPacketSize = PacketCodec.MaxPacketSize;
    private int maxQueueBytes = DefaultMaxQueueBytes;
    /// <summary>
    /// Throttling ends once queued bytes fall below one eighth of the limit, 8388608 by default.
    /// The gap between the two thresholds keeps the flag from flipping on every packet.
    /// </summary>
    private int resumeThreshold = DefaultMaxQueueBytes / 8;

    public PacketBuffer()
    {
      this.packets = null;
      buffer = null;
      length = 0;
      pendingLength = -1;
    }

    public void SetListener(ConnectionBase2 value)
    {
      listener = value;
    }

    public ConnectionBase2 GetListener()
    {
      ConnectionBase2 result = listener;

      return result;
    }

    /// <summary>
    /// A negative value sets both limits to -1. Enqueue sets throttled only when maxQueueBytes &gt;
    /// 0, so zero or a negative value turns throttling off.
    /// </summary>
    public void SetMaxQueueBytes(int value)
    {
      maxQueueBytes = value < 0 ? -1 : value;
      resumeThreshold = value < 0 ? -1 : value / 8;
    }

    public void SetCommandTimeout(int value)
    {
      commandTimeout = value;
    }

    public bool HasPackets()
    {
      bool lockTaken = false;
      bool result;

      object syncObject = default(object);
      try
      {
				Monitor.Enter(syncObject = this.syncRoot, ref lockTaken);
        result = this.packets != null && this.packets.GetLength() > 0;
      }
      finally
      {
        bool flag = !lockTaken;

        if (!flag)
        {
					Monitor.Exit(syncObject);
        }
      }

      return result;
    }

    /// <summary>
    /// Clears the throttle flag. When no packets are queued, it also calls StringUtil.lB on
    /// syncRoot with 50 while still holding the lock.
    /// </summary>
    public void ResetAndWait()
    {
      bool lockTaken = false;

      object syncObject = default(object);
      bool flag;
      try
      {
				Monitor.Enter(syncObject = this.syncRoot, ref lockTaken);
        flag = !this.throttled;

        if (!flag)
        {
          this.throttled = false;
        }

        flag = this.packets != null && this.packets.GetLength() != 0;

        if (!flag)
        {
          StringUtil.lB(this.syncRoot, 50);
        }
      }
      finally
      {
        flag = !lockTaken;

        if (!flag)
        {
					Monitor.Exit(syncObject);
        }
      }
    }

    /// <summary>
    /// Reports the throttled flag, and Enqueue polls it before taking the lock.
    /// </summary>
    public bool IsComplete()
    {
      bool lockTaken = false;
      bool result;

      object syncObject = default(object);
      try
      {
				Monitor.Enter(syncObject = this.syncRoot, ref lockTaken);
        result = this.throttled;
      }
      finally
      {
        bool flag = !lockTaken;

        if (!flag)
        {
					Monitor.Exit(syncObject);
        }
      }

      return result;
    }

    /// <summary>
    /// Waits in 50 ms sleeps while throttled, then appends the bytes and extracts every complete
    /// packet from the front of the buffer. A trailing partial packet stays in the buffer and its
    /// expected length is kept in pendingLength for the next call.
    /// </summary>
    public void Enqueue(byte[] data, int offset, int count)
    {
      object syncObject = default(object);
      // The wait happens outside the lock so that ReleaseBytes can take it and clear the flag.
      while (IsComplete())
      {
        try
        {
          Thread.Sleep(50);
        }
        catch (Exception)
        {
        }
      }

			bool lockTaken = false;
      try
      {
        Monitor.Enter(syncObject = this.syncRoot, ref lockTaken);

        if (this.packets == null)
        {
          this.packets = new ItemList2<byte[]>();
        }

        Append(data, offset, count);

        bool added = false;

        int position;
        // Every pass begins at position 0, because each extracted packet is followed by compacting
        // the remainder to the start of the buffer.
        for (position = 0; position < length; )
        {
          int available = length - position;

          int packetLength = pendingLength;

          // A header needs three bytes. With fewer available and no stored length, the loop stops
          // and waits for more data.
          if (packetLength == -1 && available >= 3)
          {
            int low = 255 & (int) buffer[position];
            int middle = 255 & (int) buffer[position + 1];
            int high = 255 & (int) buffer[position + 2];

            // The three bytes form a little-endian length, and four header bytes are added on top
            // of it. For example, 05 00 00 gives 5 + 3 + 1 = 9 bytes for the whole packet.
            packetLength = ((high << 16 | middle << 8 | low) + 3 + 1);
          }

          if (packetLength == -1)
          {
						break;
          }

          if (packetLength <= available)
          {
            // The size limit is checked only after the whole packet has arrived, and exceeding it
            // throws a NotSupported error.
            if (packetLength > maxPacketSize)
            {
							string message = "Packet larger than {0} bytes are not supported.";
							object[] args = {
							  maxPacketSize
							};
							throw ExceptionFactory.CreateDefaultError(MessageTranslator.CreateException(message, args).SetCategory(ErrorCode.NotSupported).Build());
            }

            byte[] packet = this.CopyRange(buffer, position, packetLength);

            if (listener != null)
            {
              // Byte 4, the first byte after the header, picks the listener callback: 0 calls
              // ReleaseWhenIdle, 255 calls ReleaseWhenClosed and 254 has ReadEofPacket parse a
              // StatusPacket for ProcessPacket. Packets of four bytes or fewer get -1 and trigger
              // nothing.
              int packetType = (packet.Length > 4) ? (255 & (int) packet[4]) : -1;

              if (packetType == 0)
              {
                listener.ReleaseWhenIdle();
              }
              else if (packetType == 255)
              {
                listener.ReleaseWhenClosed();
              }
              else if (packetType == 254)
              {
                StatusPacket status = new StatusPacket();
								PacketProtocol.ReadEofPacket(packet, packetLength, status);
                listener.ProcessPacket(status);
              }
            }

            this.packets.Add(packet);
            added = true;
            position += packetLength;
            queuedBytes += packetLength;

            // Throttling switches on only after this packet has been queued. One Enqueue call can
            // therefore push the total past the limit by several packets.
            if (maxQueueBytes > 0 && queuedBytes > maxQueueBytes)
            {
              this.throttled = true;
            }

            pendingLength = -1;

            // Since position was 0 before this packet, available - position equals length -
            // packetLength, which is the number of bytes left behind it.
            Compact(position, available - position);

            position = 0;
          }
          else
          {
            pendingLength = packetLength;
            break;
          }
        }

        // StringUtil.BN is called on syncRoot only when at least one packet was added in this
        // call.
        if (added)
        {
          StringUtil.BN(this.syncRoot);
        }
      }
      finally
      {
        if (lockTaken)
			  {
					Monitor.Exit(syncObject);
				}
      }
    }

    /// <summary>
    /// Subtracts a packet's length once the consumer is done with it. When the total drops below
    /// resumeThreshold, throttled is cleared so that a waiting Enqueue can continue.
    /// </summary>
    public void ReleaseBytes(byte[] packet)
    {
      bool lockTaken = false;

      object syncObject = default(object);
      bool flag;
      try
      {
				Monitor.Enter(syncObject = this.syncRoot, ref lockTaken);
        queuedBytes -= packet.Length;
        flag = queuedBytes >= resumeThreshold;

        if (!flag)
        {
          this.throttled = false;
        }
      }
      finally
      {
        flag = !lockTaken;

        if (!flag)
        {
					Monitor.Exit(syncObject);
        }
      }
    }

    /// <summary>
    /// Moves the unread tail to index 0 with Clock.n. Only length is updated; the buffer array
    /// itself keeps its size.
    /// </summary>
    private void Compact(int start, int remaining)
    {
      Clock.n(buffer, start, buffer, 0, remaining);
      length = remaining;
    }

    private byte[] CopyRange(byte[] source, int start, int count)
    {
      byte[] copy = new byte[count];
      Clock.n(source, start, copy, 0, count);
      byte[] result = copy;

      return result;
    }

    /// <summary>
    /// Copies bytes into buffer in three ways. The first call allocates data.Length bytes, a batch
    /// that fits is copied in place, and a batch that does not fit makes the buffer grow to exactly
    /// length + count.
    /// </summary>
    private void Append(byte[] data, int offset, int count)
    {
      bool flag = !(buffer == null);
			if (!flag) {
				buffer = new byte[data.Length];
				Clock.n(data, offset, buffer, 0, count);
				length = count;
				return;
			}

			// Uses >=, so a batch that would fill the buffer exactly also takes the growth path.
			flag = length + count >= buffer.Length;
			if (!flag) {
				Clock.n(data, offset, buffer, length, count);
				length += count;
				return;
			}

			byte[] grown = new byte[length + count];
			Clock.n(buffer, 0, grown, 0, length);
			Clock.n(data, offset, grown, length, count);
			buffer = grown;
			length = grown.Length;
    }

    /// <summary>
    /// Passes queued packets to queue in arrival order and empties the list. queuedBytes is left
    /// alone, because it drops only through ReleaseBytes.
    /// </summary>
    public void DrainTo(PacketQueue queue)
    {      
      object syncObject = default(object);
      int i;
      bool lockTaken = false;
			bool flag;
      try
      {
				Monitor.Enter(syncObject = this.syncRoot, ref lockTaken);
        flag = this.packets == null;

        if (!flag)
        {
          for (i = 0; i < this.packets.GetLength(); i++)
          {
            queue.AddChunk(this.packets.GetItem(i));
          }

          this.packets.Clear();
        }
      }
      finally
      {
        flag = !lockTaken;

        if (!flag)
        {
					Monitor.Exit(syncObject);
        }
      }
    }

    /// <summary>
    /// Drops all queued and partial data and resets the counters and the throttle flag. Returns
    /// whether any complete packets were still waiting.
    /// </summary>
    public bool Clear()
    {
      bool hadPackets;
      lock (this.syncRoot)
      {
        hadPackets = this.packets != null && this.packets.GetLength() > 0;
        this.packets = null;
        length = 0;
        pendingLength = -1;
        queuedBytes = 0;
        this.throttled = false;
      }
      bool result = hadPackets;

      return result;
    }
  }

  /// <summary>
  /// A FIFO of packet chunks for a ProtocolSession2. When the queue runs dry, it can pull the next
  /// result's chunks from the session.
  /// </summary>
  internal class PacketQueue
  {    
    private ProtocolSession2 session;
    private System.Collections.Generic.LinkedList<byte[]> chunks;

    public PacketQueue()
    {
      chunks = new System.Collections.Generic.LinkedList<byte[]>();
    }

    internal PacketQueue(ProtocolSession2 owner)
    {
      this.session = owner;
      chunks = new System.Collections.Generic.LinkedList<byte[]>();
    }

    public void AddChunk(byte[] chunk)
    {
      chunks.AddLast(chunk);
    }

    public byte[] ReadChunk(bool waitForMore)
    {      
      byte[] result = TakeChunk(waitForMore, false);

      return result;
    }

    /// <summary>
    /// Any error stored on the session is thrown first. Otherwise it returns the oldest chunk,
    /// removed from the queue unless peek is true. An empty queue returns null unless waitForMore
    /// is true.
    /// </summary>
    public byte[] TakeChunk(bool waitForMore, bool peek)
    {
			byte[] first;
      PacketQueue next;
      byte[] result;

      bool flag = this.session.GetLastError() == null;

      if (!flag)
      {
        throw this.session.GetLastError();
      }

      flag = chunks.Count <= 0;

      if (!flag)
      {
				first = chunks.First.Value;
				flag = peek;
				if (!flag) {
					chunks.RemoveFirst();
				}

				result = first;
      }
      else
      {
        flag = !waitForMore;

        if (!flag)
        {
          // Takes over the chunk list of the next result from the session and tries again. The
          // recursion repeats for as long as the results it reads are empty.
          next = this.session.ReadResult();
					chunks = next.chunks;
          result = TakeChunk(waitForMore, peek);
        }
        else
        {
          result = null;
        }
      }

      return result;
    }

    /// <summary>
    /// Hands the chunk to the session's BufferBytes and does not touch this queue.
    /// </summary>
    public void WriteChunk(byte[] chunk)
    {
      this.session.BufferBytes(chunk);
    }

    public System.Collections.Generic.LinkedList<byte[]> GetChunks()
    {
      System.Collections.Generic.LinkedList<byte[]> result = chunks;

      return result;
    }
  }
}
