/*
 * Holds the page-caching machinery behind native and paged queries. NativeExecuteFactory runs a
 * native statement's text directly. PagedCache hands RecordList2 pages from a producer to a
 * consumer through a fixed array of PageSlot objects, using AtomicCounter for the read and write
 * positions and Monitor wait/pulse on each slot. PageProviderBase is the base for paged result
 * providers: ReadPage pulls batches from the subclass's FetchBatch, waits through empty batches
 * with WaitForNextRows, splits off leading "@isschema" rows, trims the rows according to Mode, and
 * for native queries builds a column schema from procedure metadata and the returned row fields.
 */
using System;

namespace DataProvider
{
  internal class NativeExecuteFactory : DelegatingConnection
  {
    public NativeExecuteFactory(IDatabase a, IStatementBuilder b) : base(a, b)
    {
    }

    /// <summary>
    /// Only a statement whose target node is a NativeExecuteStatement is accepted. Its command text
    /// is parsed as a single statement and run through a new DirectExecuteStatement attached to
    /// this connection's Source; values and options are not read here.
    /// </summary>
    public override ResultSet CreateTable(EvdeFenStatement command, TypedValueList values, int options)
    {
      NamedItem b = command.ww();
      ColumnSchemaRow node = b.GetTarget().GetNode();
      if (!(node is NativeExecuteStatement))
      {
        throw new DetailedException("NativeExecuteDataContext",
          "Expect a SqlNativeExecuteStatement.");
      }

      // The cast goes through object because the compile-time type is ColumnSchemaRow; the type
      // check above makes it succeed.
      NativeExecuteStatement nativeStatement = (NativeExecuteStatement)(object)node;
      ParsedStatement s = ParsedStatement.ParseSingle(nativeStatement.GetCommandText());
      DirectExecuteStatement statement = new DirectExecuteStatement();
      statement.Attach((ConnectionContext)this.Source);
      statement.SetQuery(s);
      statement.SetOptions(1);
      statement.RefreshSchema();
      ResultSet rrs = statement.BuildResult();
      return rrs;
    }
  }

  // \brief An exception raised while running a native statement.
  //
  internal class NativeExecuteException : DetailedException
  {
    public NativeExecuteException(string state) : base("", state)
    {
    }
  }

  internal class S3Constants
  {
    /// <summary>
    /// 'amazons3' lowercased name of the provider.
    /// </summary>
    public static string S3ProviderName = "AmazonS3".ToLower();
  }

  // Fixed ring of pages shared between a writer and a reader.
  internal class PagedCache<T> : IResettable, IBatchWriter<T>
  {
    /// <summary>
    /// Only the value 2 changes behaviour: EnqueuePage then ignores the caller's index and numbers
    /// pages itself.
    /// </summary>
    private int readMode;
    /// <summary>
    /// Counts pages consumed so far. Its value modulo slotCount picks the slot, and divided by
    /// slotCount gives the generation that slot must hold.
    /// </summary>
    private AtomicCounter readCounter;
    /// <summary>
    /// Advanced only when readMode is 2, so those pages are numbered 0, 1, 2, ... in arrival order.
    /// </summary>
    private AtomicCounter writeCounter;
    /// <summary>
    /// Must be positive, since every index is divided by it and taken modulo it.
    /// </summary>
    private int slotCount;
    private PageSlot<T>[] slots;
    private ConnectionContext log;

    public PagedCache(int size, int read, ConnectionContext log)
    {
      this.readMode = read;
      this.slotCount = size;
      this.log = log;
      readCounter = new AtomicCounter(0);
      writeCounter = new AtomicCounter(0);
      // Every slot starts at generation 0 and state 0, so the first lap of indexes can be written
      // at once.
      slots = new PageSlot<T>[this.slotCount];
      int i = 0;
      for (; i < this.slotCount ; i++)
      {
        slots[i] = new PageSlot<T>(0);
      }

    }

    // Push a whole data block to cache.
    public void EnqueuePage(int index, RecordList2<T> page)
    {
      if (readMode == 2)
      {
        index = writeCounter.GetAndIncrement();
      }

      this.PushPage(index, page);
    }

    // Read a whole data block from cache.
    public RecordList2<T> FetchPage(long requestStart)
    {
      // Does not block; it returns null when the next page has not been pushed yet. requestStart
      // is used only for the elapsed value in the log line.
      RecordList2<T> rows = this.ReadPageAt(requestStart);
      return rows;
    }

    // To clean the all data in cache pool.
    public void ClearValue()
    {
      slots = null;
    }

    // The read count.
    public int CurrentPageIndex()
    {
      // The number of pages read so far, which is also the absolute index of the next page to
      // read.
      int count = readCounter.GetValue();
      return count;
    }

    // Read a whole data block by index.
    private RecordList2<T> ReadPageAt(long start)
    {
      RecordList2<T> data = null;
      int index = readCounter.GetValue();
      // Example: with slotCount 4 and readCounter 6, the page comes from slot 2 and must carry
      // generation 1.
      int dataIndex = index % this.slotCount;
      int pageIndex = index / this.slotCount;
      PageSlot<T> pageObj = slots[dataIndex];
      lock (pageObj)
      {
        // State 1 marks a filled slot. The generation check stops the reader from taking a page
        // written for a later lap.
        if (pageObj.State.GetValue() == 1 && (pageObj.Generation == pageIndex))
        {
          data = pageObj.Data;
          // The generation moves to the next lap before the state is cleared. With slotCount 4,
          // slot 2 then waits for index 10 (10 % 4 = 2, 10 / 4 = 2).
          pageObj.Generation = (pageIndex + 1);
          readCounter.GetAndIncrement();
          pageObj.State.SetValue(0);
          // Wakes writers blocked in PushPage on this slot so they recheck its generation and
          // state.
          NotifyAll(pageObj);
        }

      }

      if (data != null)
      {
        long requestTime = Clock.r();
        if (log != null)
        {
          log.WriteLog(2, LogEntry.ExecPageLog,
            "[Read] page [{0} {1}/{2}], rows[{3}], time [{4}].",
            index, dataIndex, pageIndex, pageObj.Data.Length(), (requestTime - start)
          );
        }

      }

      return data;
    }

    // Push a whole data block to cache by index.
    private void PushPage(int index, RecordList2<T> page)
    {
      int dataIndex = index % this.slotCount;
      int pageIndex = index / this.slotCount;
      PageSlot<T> pageObj;
      if (log != null)
      {
        log.WriteLog(2, LogEntry.ExecPageLog,
          "[Download ] prepare push page [{0}, {1}/{2}], rows [{3}].",
          index, dataIndex, pageIndex, page.Length()
        );
      }

      pageObj = slots[dataIndex];
      long requestTime = Clock.r();
      lock (pageObj)
      {
        // The writer waits until the slot is empty and expects this writer's lap. Each wait times
        // out after 20 ms, so the condition is rechecked even without a pulse.
        while ((pageIndex != pageObj.Generation) || (pageObj.State.GetValue() != 0))
        {
          WaitOn(pageObj, 20);
        }

        // Data is stored before State becomes 1, and both happen under the slot lock, so a reader
        // that sees state 1 also sees the page.
        pageObj.Data = page;
        pageObj.State.SetValue(1);
      }

      long pushedTime = Clock.r();
      if (log != null)
      {
        log.WriteLog(2, LogEntry.ExecPageLog,
          "[Download ] push page [{0}, {1}/{2}] rows [{3}] time [{4}].",
          index, dataIndex, pageIndex, page.Length(), (pushedTime - requestTime)
        );
      }

    }

    /// <summary>
    /// Monitor.Wait releases the lock on target while waiting and takes it back before returning,
    /// so the caller must already hold that lock. An interrupt is swallowed and the caller's loop
    /// keeps waiting.
    /// </summary>
    private void WaitOn(object target, int timeout)
    {
      try
      {
        System.Threading.Monitor.Wait(target, timeout);
      }
      catch (System.Threading.ThreadInterruptedException)
      {
      }

    }

    /// <summary>
    /// Monitor.PulseAll must also be called while holding target's lock; ReadPageAt calls it inside
    /// its lock block.
    /// </summary>
    private void NotifyAll(object target)
    {
      System.Threading.Monitor.PulseAll(target);
    }
  }

  // one data page.
  internal sealed class PageSlot<T>
  {
    /// <summary>
    /// The lap number whose page this slot accepts next.
    /// </summary>
    public int Generation;
    /// <summary>
    /// In PagedCache, 0 means empty and 1 means filled. The constructor argument sets this state,
    /// not Generation.
    /// </summary>
    public AtomicCounter State;
    public RecordList2<T> Data;

    public PageSlot(int index)
    {
      Generation = 0;
      State = new AtomicCounter(index);
    }
  }

  internal sealed class AtomicCounter
  {
    private int value;

    public AtomicCounter(int n)
    {
      value = n;
    }

    public AtomicCounter() : this(0)
    {
    }

    public int GetValue()
    {
      int current = this.value;
      return current;
    }

    public int GetAndIncrement()
    {
      // Interlocked.Increment returns the new value, so subtracting 1 gives the value before the
      // increment. For example, 5 becomes 6 and 5 is returned.
      int current = System.Threading.Interlocked.Increment(ref this.value) - 1;
      return current;
    }

    public void SetValue(int n)
    {
      // Interlocked.Exchange stores n atomically; the old value it returns is discarded.
      System.Threading.Interlocked.Exchange(ref value, n);
    }
  }

  // \brief Abstract base class for cached page structure result sets.
  //
  internal abstract class PageProviderBase : IQueryState, IRowSource, IIdentifierSink
  {
    // \brief The data context that owns this provider.
    //
    protected internal RsbContextBase Connection;
    // \brief The connection used for settings and logging.
    //
    protected internal ConnectionContext Logger;
    // \brief The parameters passed in to the constructor.
    //
    protected internal CookieJar Parameters;
    // \brief The request context holding shared state.
    //
    protected internal RequestContext StateStore;
    // \brief The native object passed in to the constructor.
    //
    protected internal object Owner;
    // \brief Holds the statement pushed in to execute this operation
    //
    protected internal EvdeFenStatement Command;
    // \brief The original statement item.
    //
    protected internal NamedItem Statement;
    // \brief The result mode of the pager.
    //
    protected internal int Mode;
    protected internal int MaxRows;

    protected internal long Timestamp;
    // \brief The execute time tag.
    //
    protected internal long CreatedTicks;
    // \brief The exception from page provider.
    //
    protected internal System.Exception LastError;
    // \brief To indicate the cache had loaded all data.
    //
    protected internal bool IsDone;
    /// <summary>
    /// Once this is non-null, ReadPage returns it immediately without fetching again.
    /// </summary>
    protected internal RecordList2<AttributeCollection2> CachedRows;
    protected internal RecordList2<AttributeCollection2> SchemaRows;
    // \brief Rowset schema if applicable
    //
    protected internal ColumnInfoCollection OutputTable;
    // \brief Queue of pending names.
    //
    protected internal System.Collections.Generic.Queue<string> PendingNames;
    // \brief Pagination info taken from the fetch options.
    //
    protected internal PaginationInfo Metadata;

    /// <summary>
    /// ReadPage calls this whenever a batch comes back empty and fetches again only while it
    /// returns true.
    /// </summary>
    public abstract bool WaitForNextRows();

    public abstract string GetToken();

    protected internal abstract RecordList2<AttributeCollection2> FetchBatch();

    public abstract void SetCommandText(string text);

    protected internal bool IsActive = true;

    // \brief Defines the active query execute and table buffer mechnism.
    //
    protected internal PageProviderBase(RsbContextBase connection, ConnectionContext logger, RequestContext stateStore, CookieJar parameters, EvdeFenStatement command, NamedItem statement, object owner, int mode) : base()
    {
      // The provider passes itself to StateStore.XD under "pageprovider". Metadata stays null when
      // no FetchOptions setting is present.
      Connection = connection;
      Logger = logger;
      Parameters = parameters;
      Command = command;
      Statement = statement;
      Mode = mode;
      StateStore = stateStore;
      Owner = owner;
      IsDone = false;
      CreatedTicks = Clock.r();
      PendingNames = new System.Collections.Generic.Queue<string>();
      StateStore.XD("pageprovider", this);
      FetchOptions fetchOptions = (FetchOptions)Logger.GetSettingValue(ConnectionOption.FetchOptions);
      if (fetchOptions != null)
      {
        Metadata = fetchOptions.CreatePaginationInfo();
      }

    }

    // \brief Get source page rows.
    //
    // Schema rows split off the fetched rows.
    //
    // \return Page rows.
    //
    public RecordList2<AttributeCollection2> PeekRows()
    {
      RecordList2<AttributeCollection2> rows = SchemaRows;
      return rows;
    }

    // \brief Get table schem.
    //
    // \return Table schem rowsets.
    //
    public ColumnInfoCollection GetStatus()
    {
      ColumnInfoCollection table = OutputTable;
      return table;
    }

    // \brief Get rowsets.
    //
    // Refresh more rows into rowsets and merge
    // it into rowsets.
    //
    // \return Read rowsets.
    //
    public RecordList2<AttributeCollection2> ReadPage()
    {
      if (CachedRows != null)
      {
        return CachedRows;
      }

      RecordList2<AttributeCollection2> querydata = null;
      try
      {
        // A DetailedException that StringUtil.CU matches against HttpStatusException is recorded
        // in LastError and replaced by an empty batch, unless ThrowsKeyNotFound is true. Any other
        // DetailedException is rethrown.
        querydata = FetchBatch();
      }
      catch (DetailedException ve)
      {
        if (StringUtil.CU(ve, typeof(HttpStatusException)) && !Logger.GetBoolValue("ThrowsKeyNotFound", false))
        {
          querydata = new RecordList2<AttributeCollection2>();
          LastError = ve;
        }
        else
        {
          throw;
        }

      }

      // The first pass runs the schema and mode processing. Once IsDone is set, later calls only
      // fetch until a non-empty batch arrives or WaitForNextRows returns false.
      if (!IsDone)
      {
        do
        {
          if (ConnectionHelper.ShouldUseNativeQuery(Statement, Logger))
          {
            QualifiedName spname = null;
            if (Statement.GetTarget().GetNode() == null)
            {
              // With no target node, the procedure name is read from the statement properties
              // under "SpName". A "DUMMY" name is used when neither source gives one.
              spname = (QualifiedName)Statement.GetProperties().j("SpName");
            }
            else
            {
              spname = Statement.GetTarget().GetNode().GX();
            }

            if (spname == null)
            {
              spname = QualifiedName.Begin("DUMMY").U();
            }

            // When any row is a schema row, no OutputTable is built. Otherwise the columns come
            // from BuildSchema.
            if (this.ContainsSchemaRow(querydata))
            {
              OutputTable = null;
            }
            else
            {
              OutputTable = BuildSchema(spname.GetCatalog(), spname.GetSchema(), spname.GetName(), querydata);
            }

            // When SchemaFlags.U(Mode) holds, no rows are kept. When SchemaFlags.r(Mode) holds,
            // only the first row is kept. Otherwise the whole batch is kept.
            if (SchemaFlags.U(Mode))
            {
              CachedRows = new RecordList2<AttributeCollection2>();
            }
            else if (SchemaFlags.r(Mode))
            {
              if ((querydata != null) && (querydata.Length() > 0))
              {
                RecordList2<AttributeCollection2> firstRow = new RecordList2<AttributeCollection2>();
                firstRow.Add(querydata.GetAt(0));
                CachedRows = firstRow;
              }
            }
            else
            {
              CachedRows = querydata;
            }

          }
          else
          {
            if (this.ContainsSchemaRow(querydata))
            {
              // Schema rows are collected until a data row follows at least one of them. Example:
              // [D1, S1, S2, D2, S3] gives SchemaRows [S1, S2] and data [D1, D2, S3].
              bool leadingSchema = true;
              SchemaRows = new RecordList2<AttributeCollection2>();
              RecordList2<AttributeCollection2> dataRows = new RecordList2<AttributeCollection2>();
              int index = 0;
              while (index < querydata.Length())
              {
                AttributeCollection2 row = querydata.GetAt(index);
                if (((leadingSchema) && (row.Lf("@isschema") != null)))
                {
                  SchemaRows.Add((row));
                }
                else
                {
                  if (SchemaRows.Length() > 0)
                  {
                    leadingSchema = false;
                  }

                  dataRows.Add((row));
                }

                index += 1;
              }


              if (SchemaFlags.U(Mode))
              {
                CachedRows = new RecordList2<AttributeCollection2>();
              }
              else if (SchemaFlags.r(Mode))
              {
                if ((dataRows != null) && (dataRows.Length() > 0))
                {
                  RecordList2<AttributeCollection2> firstRow = new RecordList2<AttributeCollection2>();
                  firstRow.Add(dataRows.GetAt(0));
                  CachedRows = firstRow;
                }
              }
              else
              {
                CachedRows = dataRows;
              }

            }
            else
            {
              if (SchemaFlags.U(Mode))
              {
                CachedRows = new RecordList2<AttributeCollection2>();
              }
              else if (SchemaFlags.r(Mode))
              {
                if ((querydata != null) && (querydata.Length() > 0))
                {
                  RecordList2<AttributeCollection2> firstRow = new RecordList2<AttributeCollection2>();
                  firstRow.Add(querydata.GetAt(0));
                  CachedRows = firstRow;
                }
              }
              else
              {
                CachedRows = querydata;
              }

            }

          }

          // A non-empty batch ends the loop. An empty one is refetched and reprocessed while
          // WaitForNextRows returns true; otherwise the loop ends with whatever CachedRows holds.
          if ((querydata != null) && (querydata.Length() > 0))
          {
            IsDone = true;
          }
          else if (this.WaitForNextRows())
          {
            querydata = FetchBatch();
          }
          else
          {
            IsDone = true;
          }

        } while (!(IsDone));
      }
      else
      {
        while (querydata == null || querydata.Length() == 0)
        {
          if (this.WaitForNextRows())
          {
            querydata = FetchBatch();
          }
          else
          {
            break;
          }

        }

        // The last batch is stored even when it is empty or null, because the loop above also
        // exits on a false WaitForNextRows.
        CachedRows = querydata;
      }

      return CachedRows;
    }

    // \brief Execute sys query.
    // 
    // The query does not need any rowset produced,
    // we only need status change.
    // 
    // \param context The scanner context.
    //
    protected internal static void ValidateResults(ConnectionContext connection, IEntryLoader context)
    {
      // Only errors matter here: the executor runs with retry, and the first collected error is
      // thrown while any rows are ignored.
      RetryingExecutor istment = new RetryingExecutor(connection, context);
      istment.ExecuteWithRetry();
      RecordList2<ParseErrorDetails> errors = istment.GetErrors();
      if (errors.Length() > 0)
      {
        throw errors.GetAt(0);
      }

    }

    // \brief Execute sys query.
    // 
    // Table query statement execute and produce
    // rowset.
    // 
    // \param provider The executor.
    //
    protected internal RecordList2<AttributeCollection2> CollectRows(RetryingExecutor provider)
    {
      // Rows are returned only if the executor collected no errors; otherwise the first error is
      // thrown.
      RecordList2<AttributeCollection2> rows = provider.ExecuteQueryWithRetry();
      RecordList2<ParseErrorDetails> errors = provider.GetErrors();
      if (errors.Length() > 0)
      {
        throw errors.GetAt(0);
      }

      return rows;
    }

    // \brief Try copy to readable value.
    //
    // \param region The origial value region.
    //
    // \return Copied dynamic value region.
    //
    protected internal static CookieJar CopyParameters(CookieJar region)
    {
      // A null source gives an empty jar. Otherwise each key found by the source's enumerator is
      // set in a new jar with the value the source holds for it.
      if (region == null)
      {
        return new CookieJar();
      }

      CookieJar newRegion = new CookieJar();
      ConnectionStringEnumerator ens = region.W();
      while (ens.ie())
      {
        object key = ens.ib();
        newRegion.U(key, region.Y(key));
      }

      return newRegion;
    }

    public virtual void Close()
    {
      if (CachedRows != null)
      {
        CachedRows = null;
      }

      // The object StateStore.Lk returns for "statestore" is cast to ICacheEntry. A stored object
      // of another type would raise InvalidCastException.
      ICacheEntry entry = (ICacheEntry)(StateStore.Lk("statestore"));
      if (entry != null)
      {
        entry.Clear();
      }

    }

    public virtual void MarkInactive()
    {
      IsActive = false;
    }

    public System.Exception GetLastError()
    {
      return LastError;
    }

    // \brief Validate rowsets is schema.
    //
    protected internal bool ContainsSchemaRow(RecordList2<AttributeCollection2> rows)
    {
      // Every row is scanned, not only the first. A DetailedException from a row's "@isschema"
      // lookup is ignored and scanning continues. Null or empty input gives false.
      if (rows != null && rows.Length() > 0)
      {
        int j = 0;
        for (; j < rows.Length() ; j++)
        {
          AttributeCollection2 row = rows.GetAt(j);
          try
          {
            if (row.Lf("@isschema") != null)
            {
              return true;
            }
          }
          catch (DetailedException)
          {
          }

        }

        return false;
      }

      return false;
    }

    // \brief Build a rowset schema.
    //
    private ColumnInfoCollection BuildSchema(string catalog, string schema, string table, RecordList2<AttributeCollection2> rows)
    {
      // The first columns come from procedure metadata: only entries whose GetParameterOrdinal
      // value is 6 are kept, each with its own reported position.
      ParameterCollection proceduresRowSet = Logger.GetRowsWithValues(catalog, schema, table);
      RecordList2<ConnectionSettings5> cdsList = new RecordList2<ConnectionSettings5>();
      RecordList2<string> names = new RecordList2<string>();
      if (proceduresRowSet.U() > 0)
      {
        int i = 0;
        for (; i < proceduresRowSet.U() ; i++)
        {
          if ((proceduresRowSet.GetParameterOrdinal(i) == 6))
          {
            string catalogName = proceduresRowSet.GetParameterType(i);
            string schemaName = proceduresRowSet.GetParameterSize(i);
            string tableName = proceduresRowSet.GetParameterDbType(i);
            string columnName = proceduresRowSet.GetParameterScale(i);
            int dataType = proceduresRowSet.GetParameterDirection(i);
            int length = proceduresRowSet.GetParameterFlags(i);
            int position = proceduresRowSet.GetParameterLength(i);
            string dataTypeName = DataTypeNames.g(proceduresRowSet.GetParameterPrecision(i));
            cdsList.Add(DataTypeNames.V(catalogName, schemaName, tableName, columnName, ("" + (dataType)), position, dataTypeName, false, true, null, "", "", ("" + (length)), false, null, false));
            names.Add(columnName);
          }

        }

      }

      // UseProcedureSchema suppresses columns derived from the data. If the table fails
      // DataTypeNames.F and foreign key entries exist, StringUtil.tX on the first entry's
      // "WildcardOutput" value can switch them back on.
      bool skipDynamicColumns = Logger.GetBoolSetting(ConnectionOption.UseProcedureSchema, false);
      if (skipDynamicColumns && !DataTypeNames.F(table))
      {
        SchemaEntry[] entries = Logger.GetForeignKeys(catalog, schema, table);
        if (entries.Length > 0)
        {
          skipDynamicColumns = !StringUtil.tX(entries[0].ResolveName("WildcardOutput"), false);
        }

      }

      // Null catalog and schema fall back to the server and database names, but only for the
      // columns added below.
      string resolvedCatalog = catalog;
      if (resolvedCatalog == null)
      {
        resolvedCatalog = Logger.GetServerName();
      }

      string resolvedSchema = schema;
      if (resolvedSchema == null)
      {
        resolvedSchema = Logger.GetDatabaseName();
      }

      int ordinal = 0;
      System.Collections.Hashtable hash = null;
      if (!skipDynamicColumns)
      {
        // The first row is cast to SchemaRowWrapper, which throws InvalidCastException for any
        // other row type. Its OM table is used only when OJ returns true.
        if (((((rows != null) && (rows.Length() > 0))) && (((SchemaRowWrapper)(object)rows.GetAt(0)).OJ())))
        {
          hash = ((SchemaRowWrapper)(object)rows.GetAt(0)).OM();
        }

        if (hash != null)
        {
          // The names come in the order PriorityComparer gives after A(). Each new name becomes a
          // string column with type code "2000", and ordinals count up from 0.
          PriorityComparer ply = new PriorityComparer(hash);
          ply.A();
          int i = 0;
          for (; i < ply.U() ; i++)
          {
            string required = ply.I(i);
            if (!ContainsName(names, required))
            {
              cdsList.Add(DataTypeNames.V(resolvedCatalog, resolvedSchema, table, ply.I(i), "2000"
                , ordinal++, "string", false, true, null, "", "", "", false, null, false));
              names.Add(required);
            }

          }

        }
        else if (rows != null)
        {
          ItemEnumerator<AttributeCollection2> ens = rows.CreateEnumerator();
          try
          {
            while (ens.MoveNext())
            {
              AttributeCollection2 row = ens.Current;
              string[] fields = row.Ot();
              int i = 0;
              for (; i < fields.Length ; i++)
              {
                string column = fields[i];
                // expandCount comes from row.LS(column). With GetForceRefresh it is cut to 0 or 1.
                int expandCount = hash == null ? row.LS(column) : 1;
                if (Logger.GetForceRefresh())
                {
                  expandCount = expandCount > 0 ? 1 : 0;
                }

                // Example: column "tag" with count 3 adds "tag#" and then "tag#" followed by
                // StringUtil.vx of 1, 2 and 3. Count 1 adds "tag", and count 0 adds nothing.
                if (expandCount > 1)
                {
                  string expandedName = ("" + (column) + "#");
                  if (!ContainsName(names, expandedName))
                  {
                    cdsList.Add(DataTypeNames.V(resolvedCatalog, resolvedSchema, table, expandedName
                      , "2000", ordinal++, "string", false, true, null, "", "", "", false
                      , null, false));
                    names.Add(expandedName);
                  }

                }

                for (int j = 0; j < expandCount ; j++)
                {
                  string name = expandCount > 1 ? ("" + column + ("#") + (StringUtil.vx(j + 1))) : column;
                  // Names that StringUtil.tA matches to "rows@next" never become columns.
                  if (StringUtil.tA((name), "rows@next"))
                  {
                    continue;
                  }

                  // Names already added from an earlier row or from procedure metadata are
                  // skipped, so each column name appears once.
                  if (!ContainsName(names, name))
                  {
                    cdsList.Add(DataTypeNames.V(resolvedCatalog, resolvedSchema, table, name
                      , "2000", ordinal++, "string", false, true, null, "", "", ""
                      , false, null, false));
                    names.Add(name);
                  }

                }

              }

            }

          }
          finally
          {
            if (ens != null)
            {
              ((System.IDisposable)ens).Dispose();
            }

          }

        }

      }

      ColumnInfoCollection rowSet = new ColumnInfoCollection(cdsList.ToTypedArray(typeof(ConnectionSettings5)));
      return rowSet;
    }

    /// <summary>
    /// Linear scan using StringUtil.tA for comparison. Because each added name is checked against
    /// all earlier ones, building the schema grows quadratically with the number of columns.
    /// </summary>
    private bool ContainsName(RecordList2<string> list, string col)
    {
      ItemEnumerator<string> itr = list.CreateEnumerator();
      try
      {
        while (itr.MoveNext())
        {
          string l = itr.Current;
          if (StringUtil.tA((l), col))
          {
            return true;
          }

        }

      }
      finally
      {
        if (itr != null)
        {
          ((System.IDisposable)itr).Dispose();
        }

      }

      return false;
    }
  }
}
