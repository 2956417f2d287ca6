/*
 * Reads row changes for one PostgreSQL table from a logical replication slot whose output plugin
 * is test_decoding or wal2json. PgCdcSourceBase looks up the slot's plugin and caches begin and
 * end transaction ids per table. It then finds the LSN of the requested transaction and opens a
 * peek query whose text a subclass builds, and the rows come back through a DecodedRecordReader.
 * FilteredCdcSource also asks for commit timestamps and wraps that reader in CdcReader, which
 * releases changes only once their commit is seen and adds synchronization columns. Invalidating a
 * table's cache first consumes slot changes older than the retention window.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
namespace DataProvider
{
/// <summary>
/// Shared state is the session, the slot name, the resolved plugin and a per-table cache of
/// TableCdcInfo; subclasses supply only the text of the change query. SQL is built as text, with
/// string values passed through EscapeLiteral and the xid passed through long.Parse.
/// </summary>
internal abstract class PgCdcSourceBase : ChangeSyncStrategy
{
  protected internal PostgreSqlDataAccess Session;
  protected internal string SlotName;
  /// <summary>
  /// The number of days, as text, that is spliced into the SQL interval setting the cutoff used by
  /// ConsumeExpiredChanges.
  /// </summary>
  protected internal string RetentionDays;
  private IDatabase database;
  /// <summary>
  /// Null until GetTableCdcInfo first reads it from pg_replication_slots; once it is set, that
  /// lookup is skipped for the life of the object.
  /// </summary>
  protected internal string DecodingPlugin;
  /// <summary>
  /// Keyed by BuildCacheKey; an entry stays until InvalidateTableCache removes it.
  /// </summary>
  private CookieJar cdcInfoCache = new CookieJar();
  
  /// <summary>
  /// Returns the SQL that peeks the slot for this table's changes, bounded below by lsn when one is
  /// given; in both subclasses the query's first two columns are xid and data.
  /// </summary>
  protected internal abstract string BuildChangesQuery(string slotName, QualifiedName table, string plugin, string lsn);
  
  public PgCdcSourceBase (PostgreSqlDataAccess session, string slotName, string retentionDays, IDatabase database)
  {
    Session = session; SlotName = slotName; RetentionDays = retentionDays; this.database = database;
  }
  
  /// <summary>
  /// Doubles single quotes so the value can sit inside a SQL string literal, e.g. a'b becomes a''b;
  /// null stays null.
  /// </summary>
  protected static string EscapeLiteral(string value)
  {
    return value == null ? null : value.Replace("'", "''");
  }
  
  /// <summary>
  /// Resolves and validates the plugin, then on a cache miss peeks the slot twice: once for the xid
  /// of the first row the peek returns and once for the xid of the row with the highest LSN.
  /// Peeking leaves the slot's position unchanged, so these calls consume nothing. A slot with no
  /// pending changes yields the sentinel "-1" for both ids, which CheckChangeOrder tests for.
  /// </summary>
  public TableCdcInfo GetTableCdcInfo(string catalog, string schema, string table)
  {
    ResultSet reader = null;
    EvdeFenStatement statement = null;
    if(StringUtil.vO(SlotName)) {
      throw new DetailedException("[PGSQL CDC]", "The \'LogicalReplicationSlot\' property cannot be empty");
    }
    if(DecodingPlugin == null) {
      try {
        // The plugin is read once per object and then reused by every later query builder and
        // parser choice.
        statement = Session.CreateTableHandle(new NamedItem(ParsedStatement.ParseSingle("select plugin from pg_replication_slots where slot_name = \'" + EscapeLiteral(SlotName) + "\'"), 1));
        reader = Session.CreateTable(statement, null, 8);
        if(reader.ReadNext()) {
          DecodingPlugin = (string)reader.GetValue(0);
        }
      } catch(System.Exception ex) {
        throw new DetailedException("[PGSQL CDC]", "Failed to get the plugin, error: " + StringUtil.xB(ex), ex);
      } finally {
        if(reader != null) {
          try {
            reader.Close();
          } catch(System.Exception) {
          }
        }
        if(statement != null) {
          try {
            statement.wh();
          } catch(System.Exception) {
          }
        }
      }
    }
    if(StringUtil.vO(DecodingPlugin)) {
      throw new DetailedException("[PGSQL CDC]", "The decoding plugin of slot cannot be empty");
    }
    // Only these two plugins have branches in the query builders and in the parser choice, so any
    // other plugin is rejected before the cache is touched.
    if(!(StringUtil.tA(DecodingPlugin, "test_decoding") || StringUtil.tA(DecodingPlugin, "wal2json"))) {
      throw new DetailedException("[PGSQL CDC]", "Unsupported decoding plugin: " + DecodingPlugin);
    }
    string key = BuildCacheKey(catalog, schema, table);
    if(!cdcInfoCache.ContainsKey((object)key)) {
      var info = new TableCdcInfo();
      info.Schema = schema; info.Table = table;
      try {
        statement = Session.CreateTableHandle(new NamedItem(ParsedStatement.ParseSingle("select xid from pg_logical_slot_peek_changes(\'" + EscapeLiteral(SlotName) + "\', NULL, NULL) limit 1"), 1));
        reader = Session.CreateTable(statement, null, 8);
        if(reader.ReadNext()) {
          info.BeginXid = (string)reader.GetValue(0);
        }
      } catch(System.Exception ex) {
        throw new DetailedException("[PGSQL CDC]", "Failed to get the CDC info, error: " + StringUtil.xB(ex), ex);
      } finally {
        if(reader != null) {
          try {
            reader.Close();
          } catch(System.Exception) {
          }
        }
        if(statement != null) {
          try {
            statement.wh();
          } catch(System.Exception) {
          }
        }
      }
      try {
        if(!StringUtil.vO(info.BeginXid)) {
          // Ordering by lsn descending picks the latest pending change, which gives the upper end
          // of the current backlog.
          statement = Session.CreateTableHandle(new NamedItem(ParsedStatement.ParseSingle("select xid from pg_logical_slot_peek_changes(\'" + EscapeLiteral(SlotName) + "\', NULL, NULL) order by lsn desc limit 1"), 1));
          reader = Session.CreateTable(statement, null, 8);
          if(reader.ReadNext()) {
            info.EndXid = (string)reader.GetValue(0);
          }
        } else {
          info.BeginXid = "-1"; info.EndXid = info.BeginXid;
        }
      } catch(System.Exception ex) {
        throw new DetailedException("[PGSQL CDC]", "Failed to get the CDC info, error: " + StringUtil.xB(ex), ex);
      } finally {
        if(reader != null) {
          try {
            reader.Close();
          } catch(System.Exception) {
          }
        }
        if(statement != null) {
          try {
            statement.wh();
          } catch(System.Exception) {
          }
        }
      }
      Log("Query CDC information completed. Begin xid: " + info.BeginXid + ", End xid: " + info.EndXid, DataAccessBase.aux);
      cdcInfoCache.U(key, info);
    }
    TableCdcInfo result = (TableCdcInfo)cdcInfoCache.Y(key);
    return result;
  }
  
  public void AttachObserver(RecordList2<object> observers, object state)
  {
  }
  
  public string GetBeginXid(string catalog, string schema, string table)
  {
    string xid = GetTableCdcInfo(catalog, schema, table).BeginXid;
    return xid;
  }
  
  public string GetEndXid(string catalog, string schema, string table)
  {
    string xid = GetTableCdcInfo(catalog, schema, table).EndXid;
    return xid;
  }
  
  /// <summary>
  /// The change queries select a column named xid first, so this name is fixed for every table.
  /// </summary>
  public string GetXidColumnName(string catalog, string schema, string table)
  {
    string name = "xid";
    return name;
  }
  
  /// <summary>
  /// Resolves the table's columns, matches the statement's select list against them, picks the
  /// starting transaction and returns a DecodedRecordReader over the matching peek query. On
  /// success the returned reader holds the query handle and result set; on failure both are closed
  /// here before the wrapped exception is thrown.
  /// </summary>
  public virtual ResultSet OpenChangeReader(EvdeFenStatement statement, TypedValueList parameters)
  {
    QualifiedName tableName = statement.ww().r().d().GX();
    ConnectionSettings5[] columns = Session.GetColumns(tableName.GetCatalog(), tableName.GetSchema(), tableName.GetName(), null);
    // Without columns there is nothing to map decoded values onto, so the read stops here.
    if(columns == null || columns.Length == 0) {
      throw new DetailedException("[PGSQL CDC]", "All columns can not be found in source." + tableName.GetQualifiedName());
    }
    // The table name is rebuilt from the first column's GetHost, GetDatabase and GetUsername
    // values, and every later step uses that rebuilt name.
    string table = columns[0].GetUsername(); tableName = QualifiedName.BeginWithParts(columns[0].GetHost(), columns[0].GetDatabase(), table).U();
    TableCdcInfo info = GetTableCdcInfo(tableName.GetCatalog(), tableName.GetSchema(), tableName.GetName());
    ConnectionSettings5[] selected = null;
    ItemList2<SqlNode> selectColumns = statement.ww().r().d().Ga();
    // With no select list, selected stays null, and a lone wildcard selects every column.
    // Otherwise each listed name is matched against the columns' GetPassword value, and a name
    // with no match leaves a null slot at its position.
    if(selectColumns != null && selectColumns.GetCount() > 0) {
      if(selectColumns.GetCount() == 1 && selectColumns.GetAt(0) is WildcardSource) {
        selected = columns;
      } else {
        selected = new ConnectionSettings5[selectColumns.GetCount()];
        for(int index = 0; index < selected.Length; index++) {
          SqlNode node = selectColumns.GetAt(index);
          if(node is WildcardSource) {
            throw new DetailedException("[PGSQL CDC]", "Cannot support replicating both wildcard column and general columns, table: " + tableName.GetQualifiedName());
          }
          string columnName = node.q();
          foreach(ConnectionSettings5 column in columns) {
            if(StringUtil.tA(column.GetPassword(), columnName)) {
              selected[index] = column;
              break;
            }
          }
        }
      }
    }
    string xid = null;
    // The first parameter, when present and non-empty, names the transaction to resume from;
    // otherwise reading starts at the cached BeginXid.
    if(parameters == null || parameters.E() == 0 || parameters.p(0) == null || StringUtil.vO((string)parameters.p(0).tt())) {
      xid = info.BeginXid;
    } else {
      xid = (string)parameters.p(0).tt();
    }
    // A reader with no query or result set is returned when there is no BeginXid or when any link
    // of statement.ww().r().d() is null.
    if(!(info.BeginXid != null && statement != null && statement.ww() != null && statement.ww().r() != null && statement.ww().r().d() != null)) {
      var emptyReader = new DecodedRecordReader(selected, columns, null, null, null);
      return emptyReader;
    }
    string lsn = null;
    ResultSet reader = null;
    EvdeFenStatement query = null;
    try {
      // long.Parse limits the xid to a plain integer literal before it enters the SQL; a
      // non-numeric value throws inside this try and is wrapped below. The sentinel "-1" parses,
      // matches no row and leaves lsn null, so the change query then reads from the start of the
      // slot. Taking the highest LSN for the xid marks where that transaction's changes end.
      string lsnSql = "select lsn from pg_logical_slot_peek_changes(\'" + EscapeLiteral(SlotName) + "\', NULL, NULL) where xid=" + long.Parse(xid, NumberStyles.Integer, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture) + " order by lsn desc limit 1";
      query = Session.CreateTableHandle(new NamedItem(ParsedStatement.ParseSingle(lsnSql), 1));
      reader = Session.CreateTable(query, null, 8);
      if(reader.ReadNext()) {
        lsn = (string)reader.GetValue(0);
      }
    } catch(System.Exception ex) {
      throw new DetailedException("[PGSQL CDC]", "Failed to get the log lsn, error: " + StringUtil.xB(ex), ex);
    } finally {
      if(reader != null) {
        try {
          reader.Close();
        } catch(System.Exception) {
        }
      }
      if(query != null) {
        try {
          query.wh();
        } catch(System.Exception) {
        }
      }
    }
    string changesSql = null;
    DecodedChangeParser parser = null;
    if(StringUtil.tA(DecodingPlugin, "test_decoding")) {
      // test_decoding prefixes each row with "table <quoted name>: ", so the parser gets the
      // length of that prefix in order to skip it; the subclasses build the same text for their
      // like filter.
      changesSql = BuildChangesQuery(SlotName, tableName, DecodingPlugin, lsn);
      string prefix = "table " + this.GetQualifiedTableName(tableName) + ": ";
      parser = new TestDecodingParser(prefix.Length);
    } else if(StringUtil.tA(DecodingPlugin, "wal2json")) {
      changesSql = BuildChangesQuery(SlotName, tableName, DecodingPlugin, lsn);
      parser = new JsonChangeParser();
    }
    Log("Use plugin: " + DecodingPlugin, DataAccessBase.auw);
    try {
      query = Session.CreateTableHandle(new NamedItem(ParsedStatement.ParseSingle(changesSql), 1));
      reader = Session.CreateTable(query, null, 0);
      var changeReader = new DecodedRecordReader(selected, columns, query, reader, parser);
      return changeReader;
    } catch(System.Exception ex) {
      if(reader != null) {
        try {
          reader.Close();
        } catch(System.Exception) {
        }
      }
      if(query != null) {
        try {
          query.wh();
        } catch(System.Exception) {
        }
      }
      throw new DetailedException("[PGSQL CDC]", "Failed to execute CDC replication, error: " + StringUtil.xB(ex), ex);
    }
  }
  
  /// <summary>
  /// Trims slot changes older than the retention window before dropping this table's cached ids, so
  /// the next GetTableCdcInfo call peeks the slot again and picks up the new begin xid.
  /// </summary>
  public void InvalidateTableCache(string catalog, string schema, string table, object state)
  {
    this.ConsumeExpiredChanges();
    string key = BuildCacheKey(catalog, schema, table);
    if(cdcInfoCache.ContainsKey((object)key)) {
      cdcInfoCache.Remove(key);
    }
  }
  
  /// <summary>
  /// These three answer fixed capability questions: changes arrive ordered and with commit markers,
  /// and the slot never needs to be recreated.
  /// </summary>
  public bool HasOrderedChanges()
  {
    bool result = true;
    return result;
  }
  
  public bool HasCommitMarkers()
  {
    bool result = true;
    return result;
  }
  
  public bool RequiresSlotRecreate()
  {
    bool result = false;
    return result;
  }
  
  /// <summary>
  /// Compares the last xid a caller processed with the slot's current begin xid. A null lastXid
  /// gives avc, and an empty slot ("-1") gives avd. Otherwise the result is avc only when lastXid
  /// is not "-1" and the StringUtil.tk value of beginXid exceeds that of lastXid by more than 1.
  /// For example, values 105 and 100 differ by 5 and give avc, while 101 and 100 give avb.
  /// </summary>
  public int CheckChangeOrder(string catalog, string schema, string table, object lastXid)
  {
    if(lastXid == null) {
      int status = DataAccessBase.avc;
      return status;
    }
    string beginXid = GetBeginXid(catalog, schema, table);
    if(beginXid.Equals("-1")) {
      int status = DataAccessBase.avd;
      return status;
    }
    if(!(!lastXid.Equals((object)"-1") && StringUtil.tk(beginXid, 0) - StringUtil.tk((string)lastXid, 0) > 1)) {
      int status = DataAccessBase.avb;
      return status;
    }
    int result = DataAccessBase.avc;
    return result;
  }
  
  /// <summary>
  /// Drops the catalog and lets the session quote schema and table. The result is used both in the
  /// like filter and in the length of the parser's prefix, and both must agree with what
  /// test_decoding prints.
  /// </summary>
  protected internal string GetQualifiedTableName(QualifiedName table)
  {
    string name = table.GetName();
    QualifiedName unqualified = QualifiedName.BeginWithParts((string)null, table.GetSchema(), name).U();
    string quoted = Session.QuoteName(unqualified);
    return quoted;
  }
  
  /// <summary>
  /// Lowercases each part so that differently cased spellings share one cache entry; for example,
  /// Db, Public, Orders gives db.public.orders. The catalog and the schema, each followed by a dot,
  /// are added only when they pass the StringUtil check, and the table is always added.
  /// </summary>
  private string BuildCacheKey(string catalog, string schema, string table)
  {
    SqlBuilder builder = new SqlBuilder();
    if(!StringUtil.vO(catalog)) {
      builder.NM(catalog.ToLower()).NM(".");
    }
    if(!StringUtil.vO(schema)) {
      builder.NM(schema.ToLower()).NM(".");
    }
    builder.NM(table.ToLower());
    string key = builder.ToString();
    return key;
  }
  
  /// <summary>
  /// Runs in three steps: compute the cutoff timestamp in the database, peek the slot for the last
  /// LSN at or before that cutoff, then call pg_logical_slot_get_changes up to that LSN, which
  /// advances the slot past those changes. A failure in the first or last step is only logged,
  /// while a failure during the scan is thrown. When no LSN qualifies, nothing is consumed.
  /// </summary>
  private void ConsumeExpiredChanges()
  {
    // The regular expression keeps only the date and the time to whole seconds, so the cutoff can
    // be compared as text with the timestamps that FindRetentionLsn cuts out of change rows.
    string sql = "SELECT substring((CURRENT_TIMESTAMP + INTERVAL \'-" + EscapeLiteral(RetentionDays) + " day \')::varchar, \'\\d{4}-\\d{2}-\\d{2} \\d{2}:\\d{2}:\\d{2}\') as RETENTION_TIMESTAMP";
    EvdeFenStatement statement = null;
    ResultSet reader = null;
    string retentionTimestamp = null;
    try {
      statement = Session.CreateTableHandle(new NamedItem(ParsedStatement.ParseSingle(sql), 1));
      reader = Session.CreateTable(statement, null, 8);
      reader.ReadNext();
      retentionTimestamp = (string)reader.GetValue(0);
    } catch(System.Exception ex) {
      Log("Failed to consume slot changes, error: " + StringUtil.xB(ex), DataAccessBase.auw);
    }
    finally {
      if(reader != null) {
        reader.Close();
      }
      if(statement != null) {
        statement.wh();
      }
    }
    sql = null;
    string lsn = null;
    try
    {
      if(StringUtil.tA(DecodingPlugin, "test_decoding"))
      {
        // For test_decoding only COMMIT rows carry the timestamp that include-timestamp requests,
        // so only those rows are scanned; for wal2json every row is scanned and its timestamp
        // field is cut out.
        sql = "SET quote_all_identifiers TO ON; SELECT lsn, data FROM pg_logical_slot_peek_changes (\'" + EscapeLiteral(SlotName) + "\', NULL, NULL, \'include-timestamp\', \'true\') WHERE data Like \'COMMIT%\' ORDER BY lsn";
      }
      else if(StringUtil.tA(DecodingPlugin, "wal2json"))
      {
        sql = "SELECT lsn, data FROM pg_logical_slot_peek_changes(\'" + EscapeLiteral(SlotName) + "\', NULL, NULL, \'include-timestamp\', \'true\') ORDER BY lsn";
      }
      statement = Session.CreateTableHandle(new NamedItem(ParsedStatement.ParseSingle(sql), 1));
      reader = Session.CreateTable(statement, null, 0);
      lsn = FindRetentionLsn(reader, retentionTimestamp);
    }
    catch(System.Exception ex)
    {
      throw new DetailedException("[PGSQL CDC]", "Failed to query changes older than 5 days, error: " + StringUtil.xB(ex), ex);
    }
    finally {
      if(reader != null) {
        try {
          reader.Close();
        } catch(System.Exception) {
        }
      }
      if(statement != null) {
        try {
          statement.wh();
        } catch(System.Exception) {
        }
      }
    }
    if(lsn != null) {
      try {
        // The LSN is passed as the upper bound, so changes up to that point are consumed while
        // later ones stay in the slot; only the side effect is needed, so the row that is read is
        // discarded.
        string consumeSql = "select lsn from pg_logical_slot_get_changes(\'" + EscapeLiteral(SlotName) + "\', \'" + EscapeLiteral(lsn) + "\', NULL) order by lsn desc limit 1";
        statement = Session.CreateTableHandle(new NamedItem(ParsedStatement.ParseSingle(consumeSql), 1));
        reader = Session.CreateTable(statement, null, 8);
        reader.ReadNext();
      } catch(System.Exception ex) {
        Log("Failed to consume slot changes, error: " + StringUtil.xB(ex), DataAccessBase.auw);
      }
      finally {
        if(reader != null) {
          try {
            reader.Close();
          } catch(System.Exception) {
          }
        }
        if(statement != null) {
          try {
            statement.wh();
          } catch(System.Exception) {
          }
        }
      }
    }
  }
  
  /// <summary>
  /// Walks the rows in LSN order and stops at the first one whose timestamp text sorts after the
  /// cutoff, returning the largest LSN seen before it. The result is null when there are no rows or
  /// when the first row is already newer. The comparison is on text, so it relies on both sides
  /// starting with the same date-then-time layout.
  /// </summary>
  private string FindRetentionLsn(ResultSet reader, string retentionTimestamp)
  {
    string lastLsn = null;
    string timestamp = "";
    while(reader.ReadNext()) {
      string lsn = (string)reader.GetValue(0);
      string data = (string)reader.GetValue(1);
      if(StringUtil.tA(DecodingPlugin, "test_decoding"))
      {
        // test_decoding commit rows end with "(at <timestamp>)"; the slice bounds run from just
        // past "at " to the index of the last character.
        int position = data.IndexOf("at ");
        timestamp = StringSlicer.g(data, position + 3, data.Length - 1);
      }
      else if(StringUtil.tA(DecodingPlugin, "wal2json"))
      {
        // In wal2json rows the value follows "timestamp":" and ends at the next double quote.
        string marker = "\"timestamp\":\"";
        int start = data.IndexOf(marker);
        start += marker.Length;
        int end = data.IndexOf("\"", start);
        timestamp = StringSlicer.g(data, start, end);
      }
      if(timestamp.CompareTo(retentionTimestamp) > 0) {
        break;
      }
      // IsLsnLess returns true while lastLsn is still unset, so the first row that passes the
      // cutoff seeds it.
      if(this.IsLsnLess(lastLsn, lsn)) {
        lastLsn = lsn;
      }
    }
    string result = lastLsn;
    return result;
  }
  
  /// <summary>
  /// An unset first value counts as smaller and an unset second value as not larger, so an empty
  /// LSN never replaces a real one.
  /// </summary>
  private bool IsLsnLess(string first, string second)
  {
    if(StringUtil.vO(first)) {
      bool result = true;
      return result;
    }
    if(StringUtil.vO(second)) {
      bool result = false;
      return result;
    }
    long firstValue = ParseLsn(first); long secondValue = ParseLsn(second);
    bool less = firstValue < secondValue;
    return less;
  }
  
  /// <summary>
  /// Converts PostgreSQL's high/low hexadecimal LSN text to one 64-bit number so that LSNs compare
  /// numerically; for example, 1/A gives (1 &lt;&lt; 32) | 10 = 4294967306. Text without a slash is
  /// read as a single hexadecimal number.
  /// </summary>
  private static long ParseLsn(string lsn)
  {
    int slash = lsn.IndexOf('/');
    if(slash < 0) {
      return System.Convert.ToInt64(lsn, 16);
    }
    return (System.Convert.ToInt64(lsn.Substring(0, slash), 16) << 32) | System.Convert.ToInt64(lsn.Substring(slash + 1), 16);
  }
  
  /// <summary>
  /// Writes under the PGSQL CDC tag only when a database with an event log was supplied; otherwise
  /// the message is dropped.
  /// </summary>
  public void Log(string message, int level)
  {
    if(database != null && database.GetEventLog() != null) {
      database.GetEventLog().a(level, LogEntry.CoreLog.WithMessage("[PGSQL CDC]"), message, new object[0]);
    }
  }
}
/// <summary>
/// Plain variant: its queries return the table's data rows without COMMIT rows or timestamps, and
/// the result is read directly through DecodedRecordReader.
/// </summary>
internal class TestDecodingSource : PgCdcSourceBase
{
  
  public TestDecodingSource (PostgreSqlDataAccess session, string slotName, string retentionDays, IDatabase database) : base(session, slotName, retentionDays, database)
  {
  }
  
  /// <summary>
  /// For test_decoding, the like filter keeps rows that start with the table prefix, and the lower
  /// bound is inclusive (lsn &gt;=). For wal2json, the add-tables option limits output to
  /// schema.table, and the bound is exclusive (lsn &gt;). Quoting every identifier lets
  /// test_decoding's table names match the prefix built through QuoteName.
  /// </summary>
  protected internal override string BuildChangesQuery(string slotName, QualifiedName table, string plugin, string lsn)
  {
    string query;
    if(StringUtil.tA(plugin, "test_decoding"))
    {
      string prefix = "table " + this.GetQualifiedTableName(table) + ": ";
      if(!StringUtil.vO(lsn))
      {
        query = StringUtil.rb("SET quote_all_identifiers TO ON; select xid, data from pg_logical_slot_peek_changes(\'{0}\', NULL, NULL) where lsn >= \'{1}\' and data like \'{2}%\'", new string[] { EscapeLiteral(slotName), EscapeLiteral(lsn), EscapeLiteral(prefix) });
      }
      else
      {
        query = StringUtil.rb("SET quote_all_identifiers TO ON; select xid, data from pg_logical_slot_peek_changes(\'{0}\', NULL, NULL) where data like \'{1}%\'", new string[] { EscapeLiteral(slotName), EscapeLiteral(prefix) });
      }
    }
    else if(StringUtil.tA(plugin, "wal2json"))
    {
      if(!StringUtil.vO(lsn))
      {
        query = StringUtil.rb("select xid, data from pg_logical_slot_peek_changes(\'{0}\', NULL, NULL, \'add-tables\', \'{1}\') where lsn > \'{2}\'", new string[] { EscapeLiteral(slotName), EscapeLiteral(table.GetSchema() + "." + table.GetName()), EscapeLiteral(lsn) });
      }
      else
      {
        query = StringUtil.rb("select xid, data from pg_logical_slot_peek_changes(\'{0}\', NULL, NULL, \'add-tables\', \'{1}\')", new string[] { EscapeLiteral(slotName), EscapeLiteral(table.GetSchema() + "." + table.GetName()) });
      }
    }
    else
    {
      throw new DetailedException("[PGSQL CDC]", "Unsupported decoding plugin: " + plugin);
    }
    return query;
  }
}
/// <summary>
/// Variant that asks both plugins for commit timestamps and, for test_decoding, also returns COMMIT
/// rows, so that CdcReader can stamp buffered changes with their commit time.
/// </summary>
internal class FilteredCdcSource : PgCdcSourceBase
{
  
  /// <summary>
  /// Together these choose CdcReader's extra column layout; eventMode takes precedence when both
  /// are set.
  /// </summary>
  private bool trackOperations;
  private bool eventMode;
  
  public FilteredCdcSource (PostgreSqlDataAccess session, string slotName, string retentionDays, IDatabase database, bool trackOperations, bool eventMode) : base(session, slotName, retentionDays, database)
  {
    this.trackOperations = trackOperations; this.eventMode = eventMode;
  }
  
  public override ResultSet OpenChangeReader(EvdeFenStatement statement, TypedValueList parameters)
  {
    // The base always returns a DecodedRecordReader, whether empty or backed by a query, so the
    // cast holds and the wrapper takes over closing it.
    DecodedRecordReader changes = (DecodedRecordReader)base.OpenChangeReader(statement, parameters);
    var reader = new CdcReader(changes, trackOperations, eventMode);
    return reader;
  }
  
  protected internal override string BuildChangesQuery(string slotName, QualifiedName table, string plugin, string lsn)
  {
    string query;
    if(StringUtil.tA(plugin, "test_decoding"))
    {
      string prefix = "table " + this.GetQualifiedTableName(table) + ": ";
      if(!StringUtil.vO(lsn))
      {
        // COMMIT rows are included alongside the table's rows, and the lower bound is exclusive,
        // unlike the plain variant's inclusive one.
        query = StringUtil.rb("SET quote_all_identifiers TO ON;select xid, data from pg_logical_slot_peek_changes(\'{0}\', NULL, NULL, \'include-timestamp\', \'on\') where lsn > \'{1}\' and (data like \'{2}%\' or data like \'{3}%\')", new string[] { EscapeLiteral(slotName), EscapeLiteral(lsn), EscapeLiteral(prefix), "COMMIT " });
      }
      else
      {
        query = StringUtil.rb("SET quote_all_identifiers TO ON;select xid, data from pg_logical_slot_peek_changes(\'{0}\', NULL, NULL, \'include-timestamp\', \'on\') where data like \'{1}%\' or data like \'{2}%\'", new string[] { EscapeLiteral(slotName), EscapeLiteral(prefix), "COMMIT " });
      }
    }
    else if(StringUtil.tA(plugin, "wal2json"))
    {
      if(!StringUtil.vO(lsn))
      {
        query = StringUtil.rb("select xid, data from pg_logical_slot_peek_changes(\'{0}\', NULL, NULL, \'add-tables\', \'{1}\', \'include-timestamp\', \'on\') where lsn > \'{2}\'", new string[] { EscapeLiteral(slotName), EscapeLiteral(table.GetSchema() + "." + table.GetName()), EscapeLiteral(lsn) });
      }
      else
      {
        query = StringUtil.rb("select xid, data from pg_logical_slot_peek_changes(\'{0}\', NULL, NULL, \'add-tables\', \'{1}\', \'include-timestamp\', \'on\')", new string[] { EscapeLiteral(slotName), EscapeLiteral(table.GetSchema() + "." + table.GetName()) });
      }
    }
    else
    {
      throw new DetailedException("[PGSQL CDC]", "Unsupported decoding plugin: " + plugin);
    }
    return query;
  }
}
/// <summary>
/// Wraps a DecodedRecordReader and presents each change with extra synchronization columns. For
/// test_decoding it holds data changes in a queue until their COMMIT row supplies the commit time,
/// then releases them one per ReadNext call.
/// </summary>
internal sealed class CdcReader : ResultSet
{
  
  private ExtendedSettings[] columns;
  
  private DecodedRecordReader inner;
  
  private bool trackOperations;
  
  private bool eventMode;
  
  /// <summary>
  /// The record currently exposed; its TableName field carries the commit time read for it.
  /// </summary>
  private ChangeRecord current;
  
  /// <summary>
  /// Maps an output column index to a position in the record's Values array; filled by
  /// BuildColumnDefinitions.
  /// </summary>
  private int[] columnMap;
  
  private string commitTime;
  
  /// <summary>
  /// The extra column indexes stay -1 until BuildColumnDefinitions sets the ones its mode uses, so
  /// unused indexes never match a real index in GetTypedValue.
  /// </summary>
  internal int ActiveColumnIndex;
  
  internal int StartColumnIndex;
  
  internal int EndColumnIndex;
  
  internal int OperationColumnIndex;
  
  internal int VersionColumnIndex;
  
  private Queue<ChangeRecord> pending = new Queue<ChangeRecord>();
  
  public CdcReader (DecodedRecordReader inner, bool trackOperations, bool eventMode)
  {
    this.inner = inner; ActiveColumnIndex = -1; StartColumnIndex = -1; EndColumnIndex = -1; OperationColumnIndex = -1; VersionColumnIndex = -1; commitTime = null; this.trackOperations = trackOperations; this.eventMode = eventMode;
  }
  
  public bool IsEndOfData()
  {
    bool atEnd = this.inner.AtEnd();
    return atEnd;
  }
  
  /// <summary>
  /// Drains the queue first. For wal2json, each row is returned at once with the parser's
  /// timestamp. For test_decoding, Kind 0, 1 and 2 rows are queued, a Kind 4 row reads the commit
  /// time and releases the queue, and other rows are skipped. Example: with rows insert, update,
  /// commit, the first call queues two records, reaches the commit and returns the insert; the
  /// second call returns the update from the queue without reading further.
  /// </summary>
  public bool ReadNext()
  {
    if(!(pending == null || pending.Count == 0)) {
      // Each released record gets the commit time of the COMMIT row that released it.
      current = pending.Dequeue(); current.TableName = commitTime;
      return true;
    }
    while(this.inner.ReadNext())
    {
      if(this.inner.Parser is JsonChangeParser)
      {
        current = this.inner.CurrentRecord; commitTime = ((JsonChangeParser)this.inner.Parser).Timestamp; current.TableName = commitTime;
        return true;
      }
      if(this.inner.Parser is TestDecodingParser)
      {
        if(this.inner.CurrentRecord.Kind == 4)
        {
          commitTime = ReadCommitTime();
          if(!(pending == null || pending.Count == 0))
          {
            current = pending.Dequeue(); current.TableName = commitTime;
            return true;
          }
        }
        else if(this.inner.CurrentRecord.Kind == 0 || this.inner.CurrentRecord.Kind == 1 || this.inner.CurrentRecord.Kind == 2)
        {
          pending.Enqueue(this.inner.CurrentRecord);
        }
      }
    }
    return false;
  }
  
  /// <summary>
  /// Reads the raw xid of the current inner row into inner.Tag. Only when it matches the current
  /// record's xid value is the commit time parsed from the raw data column; any other case gives
  /// null.
  /// </summary>
  public string ReadCommitTime()
  {
    if(this.inner.Parser is TestDecodingParser)
    {
      this.inner.Tag = (string)this.inner.InnerReader.GetValue(this.inner.xidIndex);
      if(StringUtil.tA(this.inner.Tag, (string)this.inner.CurrentRecord.Values[this.inner.xidColumn]))
      {
        string data = (string)this.inner.InnerReader.GetValue(this.inner.dataIndex);
        string time = ParseCommitTime(data);
        return time;
      }
    }
    return null;
  }
  
  /// <summary>
  /// Takes the text between "at " and the closing parenthesis, scanning from just past "COMMIT ".
  /// For "COMMIT 5 (at X Y)": the "(" opens the group, the space after "at" starts collecting, X,
  /// the space and Y are appended, ")" stops collecting and marks the group closed, and the next
  /// space yields "X Y".
  /// </summary>
  private string ParseCommitTime(string data)
  {
    string marker = "COMMIT ";
    string result = null;
    bool inParentheses = false;
    bool collecting = false;
    bool closed = false;
    SqlBuilder builder = new SqlBuilder();
    try
    {
      int position = marker.Length;
      while(position < data.Length + 1)
      {
        // One virtual space past the end lets a closing parenthesis at the very end still produce
        // a result.
        char ch = position < data.Length ? data[position] : ' ';
        if(ch == '(')
        {
          if(!(inParentheses || collecting)) {
            inParentheses = !inParentheses;
          }
        }
        else if(ch == ')')
        {
          collecting = !collecting; inParentheses = !inParentheses; closed = !closed;
        }
        else if(ch == ' ' && closed)
        {
          result = builder.ToString();
        }
        else if(inParentheses)
        {
          if(collecting)
          {
            builder.NM(ch);
          }
          if(ch == ' ' && !collecting)
          {
            collecting = !collecting;
          }
        }
        position++;
      }
      string time = result;
      return time;
    }
    catch(System.Exception ex)
    {
      throw new DetailedException("[TestDecoding]", "Failed to parse change time, raw value: " + data, ex);
    }
  }
  
  public bool IsNullColumn(int index)
  {
    bool result = this.inner.TrySkipTo(index);
    return result;
  }
  
  /// <summary>
  /// Closing the inner reader releases the query handle and result set that OpenChangeReader handed
  /// to it.
  /// </summary>
  public void Close()
  {
    this.inner.Close();
  }
  
  /// <summary>
  /// Built once and then cached. Copies the source column definitions and appends the extra columns
  /// for the mode: eventMode adds start, operation and version; trackOperations adds active, start,
  /// end, operation and version; otherwise active, start and end are added. For four source columns
  /// with IDs 0 to 3 in the default mode, entries 0 to 2 are copied, lastId ends at 2, and active,
  /// start and end take indexes 3, 4 and 5 of a six-slot array.
  /// </summary>
  public ConnectionSettings5[] BuildColumnDefinitions()
  {
    if(this.columns != null) {
      ConnectionSettings5[] existing = this.columns;
      return existing;
    }
    ConnectionSettings5[] source = this.inner.GetColumns();
    string catalog = source[0].GetHost();
    string schema = source[0].GetDatabase();
    string table = source[0].GetUsername();
    int columnCount, mapSize;
    if(eventMode)
    {
      columnCount = source.Length + 2; mapSize = source.Length + 2;
    }
    else if(trackOperations)
    {
      columnCount = source.Length + 4; mapSize = source.Length + 4;
    }
    else
    {
      columnCount = source.Length + 2; mapSize = source.Length + 2;
    }
    var definitions = new ExtendedSettings[columnCount];
    this.columnMap = new int[mapSize];
    // lastId tracks the highest source ID copied, and the extra columns are numbered right after
    // it, which keeps them inside the arrays only when IDs run contiguously from zero.
    int lastId = source[0].GetId();
    if(eventMode)
    {
      this.VersionColumnIndex = columnCount - 1;
      for(int n = 0; n < source.Length - 1; n++)
      {
        definitions[n] = new ExtendedSettings(source[n].GetId(), source[n].GetHost(), source[n].GetDatabase(), source[n].GetUsername(), source[n].GetUsername(), source[n].GetPassword(), source[n].GetPassword(), source[n].GetPort(), source[n].GetTimeout(), source[n].GetRetryCount(), source[n].GetRetryDelay(), source[n].GetPoolSize(), false, false, false, true, false, false, false, source[n].GetCharset(), source[n].GetCollation(), OptionListHelpers.GetOptionsOf(source[n]));
        lastId = source[n].GetId() > lastId ? source[n].GetId() : lastId;
        this.columnMap[n] = lastId;
        // The version column takes its value from the column whose GetPassword value matches xid.
        if(StringUtil.tA(definitions[n].GetPassword(), "xid"))
        {
          this.columnMap[this.VersionColumnIndex] = n;
        }
      }
      this.StartColumnIndex = lastId + 1;
      this.columnMap[this.StartColumnIndex] = lastId + 1;
      this.OperationColumnIndex = lastId + 2;
      this.columnMap[this.OperationColumnIndex] = lastId + 2;
      definitions[this.StartColumnIndex] = new ExtendedSettings(this.columnMap[this.StartColumnIndex], catalog, schema, table, table, "_cdatasync_start", "_cdatasync_start", 6, 0, 2, 0, 0, false, false, false, true, false, false, false, null, null, null);
      definitions[this.OperationColumnIndex] = new ExtendedSettings(this.columnMap[this.OperationColumnIndex], catalog, schema, table, table, "_cdatasync_operation", "_cdatasync_operation", 16, 0, 100, 0, 0, false, false, false, true, false, false, false, null, null, null);
      definitions[this.VersionColumnIndex] = new ExtendedSettings(this.columnMap[this.VersionColumnIndex], catalog, schema, table, table, "_cdatasync_version", "_cdatasync_version", 16, 0, 100, 0, 0, false, false, false, true, false, false, false, null, null, null);
      this.columns = definitions;
    }
    else
    {
      if(trackOperations)
      {
        // Version takes the final slot; with four source columns that is index 7, after active 3,
        // start 4, end 5 and operation 6.
        this.VersionColumnIndex = columnCount - 1;
        for(int n = 0; n < source.Length - 1; n++)
        {
          definitions[n] = new ExtendedSettings(source[n].GetId(), source[n].GetHost(), source[n].GetDatabase(), source[n].GetUsername(), source[n].GetUsername(), source[n].GetPassword(), source[n].GetPassword(), source[n].GetPort(), source[n].GetTimeout(), source[n].GetRetryCount(), source[n].GetRetryDelay(), source[n].GetPoolSize(), false, false, false, true, false, false, false, source[n].GetCharset(), source[n].GetCollation(), OptionListHelpers.GetOptionsOf(source[n]));
          lastId = source[n].GetId() > lastId ? source[n].GetId() : lastId;
          this.columnMap[n] = lastId;
          if(StringUtil.tA(definitions[n].GetPassword(), "xid"))
          {
            this.columnMap[this.VersionColumnIndex] = n;
          }
        }
        this.ActiveColumnIndex = lastId + 1;
        this.columnMap[this.ActiveColumnIndex] = lastId + 1;
        this.StartColumnIndex = lastId + 2;
        this.columnMap[this.StartColumnIndex] = lastId + 2;
        this.EndColumnIndex = lastId + 3;
        this.columnMap[this.EndColumnIndex] = lastId + 3;
        this.OperationColumnIndex = lastId + 4;
        this.columnMap[this.OperationColumnIndex] = lastId + 4;
        definitions[this.ActiveColumnIndex] = new ExtendedSettings(this.columnMap[this.ActiveColumnIndex], catalog, schema, table, table, "_cdatasync_active", "_cdatasync_active", 3, 0, 5, 0, 0, false, false, false, true, false, false, false, "", null, null);
        definitions[this.StartColumnIndex] = new ExtendedSettings(this.columnMap[this.StartColumnIndex], catalog, schema, table, table, "_cdatasync_start", "_cdatasync_start", 6, 0, 2, 0, 0, false, false, false, true, false, false, false, null, null, null);
        definitions[this.EndColumnIndex] = new ExtendedSettings(this.columnMap[this.EndColumnIndex], catalog, schema, table, table, "_cdatasync_end", "_cdatasync_end", 6, 0, 2, 0, 0, false, false, false, true, false, false, false, null, null, null);
        definitions[this.OperationColumnIndex] = new ExtendedSettings(this.columnMap[this.OperationColumnIndex], catalog, schema, table, table, "_cdatasync_operation", "_cdatasync_operation", 16, 0, 100, 0, 0, false, false, false, true, false, false, false, null, null, null);
        definitions[this.VersionColumnIndex] = new ExtendedSettings(this.columnMap[this.VersionColumnIndex], catalog, schema, table, table, "_cdatasync_version", "_cdatasync_version", 16, 0, 100, 0, 0, false, false, false, true, false, false, false, null, null, null);
        this.columns = definitions;
      }
      else
      {
        for(int n = 0; n < source.Length - 1; n++)
        {
          definitions[n] = new ExtendedSettings(source[n].GetId(), source[n].GetHost(), source[n].GetDatabase(), source[n].GetUsername(), source[n].GetUsername(), source[n].GetPassword(), source[n].GetPassword(), source[n].GetPort(), source[n].GetTimeout(), source[n].GetRetryCount(), source[n].GetRetryDelay(), source[n].GetPoolSize(), false, false, false, true, false, false, false, source[n].GetCharset(), source[n].GetCollation(), OptionListHelpers.GetOptionsOf(source[n]));
          lastId = source[n].GetId() > lastId ? source[n].GetId() : lastId;
          this.columnMap[n] = lastId;
        }
        this.ActiveColumnIndex = lastId + 1;
        this.columnMap[this.ActiveColumnIndex] = lastId + 1;
        this.StartColumnIndex = lastId + 2;
        this.columnMap[this.StartColumnIndex] = lastId + 2;
        this.EndColumnIndex = lastId + 3;
        this.columnMap[this.EndColumnIndex] = lastId + 3;
        definitions[this.ActiveColumnIndex] = new ExtendedSettings(this.columnMap[this.ActiveColumnIndex], catalog, schema, table, table, "_cdatasync_active", "_cdatasync_active", 3, 0, 5, 0, 0, false, false, false, true, false, false, false, "", null, null);
        definitions[this.StartColumnIndex] = new ExtendedSettings(this.columnMap[this.StartColumnIndex], catalog, schema, table, table, "_cdatasync_start", "_cdatasync_start", 6, 0, 2, 0, 0, false, false, false, true, false, false, false, null, null, null);
        definitions[this.EndColumnIndex] = new ExtendedSettings(this.columnMap[this.EndColumnIndex], catalog, schema, table, table, "_cdatasync_end", "_cdatasync_end", 6, 0, 2, 0, 0, false, false, false, true, false, false, false, null, null, null);
        this.columns = definitions;
      }
    }
    ConnectionSettings5[] result = this.columns;
    return result;
  }
  
  /// <summary>
  /// The definition's GetPort value serves as the type code, so BuildColumnDefinitions must have
  /// run before any value is read.
  /// </summary>
  public object GetValue(int index)
  {
    object value = GetTypedValue(index, this.columns[index].GetPort());
    return value;
  }
  
  /// <summary>
  /// Extra columns are checked before mapped ones. A source value then goes through the inner
  /// converter call chosen by its type code, and a code not listed returns the raw value. With no
  /// current record, every column reads as null.
  /// </summary>
  public object GetTypedValue(int index, int type)
  {
    if(current == null) {
      return null;
    }
    if(index == ActiveColumnIndex) {
      // Active is the negation of the boolean the inner reader keeps at evdefenSyncColumn.
      return !(bool)current.Values[this.inner.evdefenSyncColumn];
    }
    if(index == StartColumnIndex) {
      // Start holds the commit time carried in TableName, passed through the inner converter; End
      // is always null.
      return this.inner.converter.wb(current.TableName, null);
    }
    if(index == EndColumnIndex) {
      return null;
    }
    // The version column and the source xid column both read the record's xid value.
    if(index == VersionColumnIndex || index == this.inner.xidColumn) {
      return current.Values[this.inner.xidColumn];
    }
    if(index == OperationColumnIndex) {
      // Operation maps record kinds 0, 1 and 2 to I, U and D; any other kind gives null.
      switch(current.Kind) {
        case 0:
          return "I";
        case 2:
          return "D";
        case 1:
          return "U";
      }
      return null;
    }
    object value = current.Values[columnMap[index]];
    if(value == null) {
      return null;
    }
    switch(type) {
      case 10:
        return (short)this.inner.converter.Vi(value, 0);
      case 11:
        return this.inner.converter.Vi(value, 0);
      case 12:
        return this.inner.converter.VO(value, 0L);
      case 7:
      case 21:
        if(value is string) {
          // String values for codes 7 and 21 pass through ExtractNumeric before conversion.
          value = DecodedRecordReader.ExtractNumeric((string)value);
        }
        return this.inner.converter.wu(value, 0m);
      case 15:
        return this.inner.converter.VZ(value, 0f);
      case 8:
        return this.inner.converter.VS(value, 0d);
      case 16:
        return this.inner.converter.VN(value, null);
      case 17:
        return this.inner.converter.U(value, null);
      case 5:
      case 6:
        return this.inner.converter.wb(value, null);
      case 3:
        return this.inner.converter.Vf(value, false);
    }
    return value;
  }
  
  /// <summary>
  /// Zero until BuildColumnDefinitions has run.
  /// </summary>
  public int GetColumnCount()
  {
    if(this.columns != null) {
      int count = this.columns.Length;
      return count;
    } else {
      int count = 0;
      return count;
    }
  }
  
  public int GetRowIndex()
  {
    int index = this.inner.GetRecordCount();
    return index;
  }
  
  public void SetReadOptions(IConnectionHandler options)
  {
    this.inner.ApplyOptions(options);
  }
}
/// <summary>
/// Holder for one table's cached slot range; BeginXid and EndXid are "-1" when the slot had no
/// pending changes at lookup time.
/// </summary>
internal class TableCdcInfo
{
  
  public string Schema;
  
  public string Table;
  
  public string BeginXid;
  
  public string EndXid;
  
  public TableCdcInfo ()
  {
  }
}
}
