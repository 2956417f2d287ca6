/*
 * Translates a parsed SQL statement into a Couchbase query, stores it in Settings and runs it.
 * Reads come back as pages from a row iterator. Modifications run to completion and report
 * affected documents. Execute first builds an OperationOptions from connection settings.
 * Passthrough statements skip translation. For all other statements, LoadSchemas gathers table
 * schemas, may open a temp-table source, and hands off to TranslateAnalyticsQuery or
 * TranslateN1qlQuery, both of which end in TranslateQuery. The keys, childRowCount and errors
 * fields are filled as side effects of translation and read later by WriteInsertResults and
 * ExecuteParallel, so a translation pass must run before either of them.
 */
namespace App.Counters {
  using System;
  using System.Collections;
  using System.Collections.Generic;
  
  internal class AnalyticsQueryCommand:CouchbaseContext, IProcedure {
    /// <summary>
    /// Set at the start of Execute; the translation methods and WriteInsertResults read it
    /// afterwards.
    /// </summary>
    private ParsedQuery query;
    /// <summary>
    /// Document keys reported by the DML translator. They are only replaced when the source cursor
    /// has at least one row, so otherwise the value from an earlier pass stays.
    /// </summary>
    private ItemList<string> keys;
    /// <summary>
    /// Set together with keys by the DML translator and passed along with them to ProcessInsertRows
    /// and ParallelQueryCommand.
    /// </summary>
    private int childRowCount;
    /// <summary>
    /// Replaced in the finally block of every TranslateQuery call, so it reflects the most recent
    /// translation even when that translation threw.
    /// </summary>
    private ItemList<object> errors;
    private ILogger logger;
    /// <summary>
    /// Exposes the errors collected by the last translation pass as the command's result rows.
    /// </summary>
    public ItemList<object> GetResultRows() {
      ItemList<object> result = errors;
      return result;
    }
    public string GetCommandText() {
      string text = "";
      return text;
    }
    /// <summary>
    /// Used for passthrough statements: the raw query text goes into Settings untranslated, with
    /// the same mode value a translated query gets, and transaction options are appended last.
    /// </summary>
    private void PrepareStatementQuery(bool typeDetection) {
      Settings.Set("query", query.GetText());
      Settings.Set("mode", "data,schema");
      Settings.Set("typedetection", typeDetection?"true":"false");
      TransactionManager.AddTransactionOptions(Settings);
    }
    /// <summary>
    /// Shared tail of both translation paths: loads the source into the expression, captures the
    /// emitted text, and only on the primary pass writes the query and its column metadata into
    /// Settings. Non-primary passes turn on error collection and swallow every failure, so all they
    /// contribute is the collected error list.
    /// </summary>
    private void TranslateQuery(OperationOptions options, QueryExpression expression, N1qlTranslatorBase translator) {
      SchemaSource source = options.schemaSource;
      // Only the primary pass rewrites a FromClause source; other passes translate the source as
      // given.
      if (source is FromClause && options.isPrimary)
        source = QueryRewriter.Rewrite((FromClause) source);
      translator.SetAllowMetaFallback(options.isDefault);
      // The primary pass throws on errors instead of collecting them.
      translator.SetCollectErrors(!options.isPrimary);
      translator.SetUseNestedJoins(options.isCached);
      string output = null;
      try {
        try {
          expression.Load(source);
          output = expression.GetText();
        }
        catch(ComparisonException) {
          if (options.isPrimary)
            throw;
        }
        catch(System.Exception ex) {
          if (options.isPrimary)
            throw new ComparisonException("Couchbase", "Could not build input query: " + KeywordValidator.GetMessage(ex), ex);
        }
      }
      finally {
        // Runs on success and failure alike, so errors is never left holding a previous pass's
        // list.
        errors = translator.GetCollectedErrors();
      }
      if (options.isPrimary) {
        if (logger != null) {
          logger.Log(2, LogCategory.Query, "Finished translating input query into Couchbase syntax.");
          logger.Log(2, LogCategory.Query, KeywordValidator.Format("Normalized input query: [{0}].", new string [] {
          source.ToString()}));
          // The output of data-changing statements is logged at level 3, while every other
          // statement's output is logged at level 2.
          if (source is DmlStatement || source is UpdateStatement)
            logger.Log(3, LogCategory.Query, KeywordValidator.Format("Output query: [{0}].", new string [] {
            output}));
          else
            logger.Log(2, LogCategory.Query, KeywordValidator.Format("Output query: [{0}].", new string [] {
            output}));
        }
        Settings.Set("query", output);
        Settings.Set("mode", "data,schema");
        // options.ifNotExists comes from Execute and is true unless TypeDetectionScheme is "none".
        Settings.Set("typedetection", options.ifNotExists?"true":"false");
        // string.Concat turns the int into text, so the -1 fallback from Execute is passed on as
        // "-1".
        Settings.Set("truncatecolumnnames", string.Concat(options.maxRows));
        Settings.Set("schemaonly", options.isRequired?"true":"false");
        if (source.UsesJoinIndexes())
          Settings.Set("usejoinindexes", "true");
        // Each projected column's position becomes its index. For example, column a with schema s
        // followed by column b with no schema gives tableorder s at 0, columnorder a at 0 and b at
        // 1, and no tableorder entry at 1.
        ItemList<QualifiedIdentifier> projected = translator.GetProjectedColumns();
        for(int index = 0; index < projected.GetCount(); index++) {
          QualifiedIdentifier column = projected.ItemAt(index);
          if (column.Schema != null)
            Settings.SetIndexed("tableorder", column.Schema, index);
          Settings.SetIndexed("columnorder", column.Name, index);
          Settings.SetIndexed("typeoverride", string.Concat(column.Length), index);
        }
        // documentattribute is only set when the translator reports a non-empty last select name.
        string documentAttribute = translator.GetLastSelectName();
        if (!KeywordValidator.IsNullOrEmpty(documentAttribute))
          Settings.Set("documentattribute", documentAttribute);
      }
    }
    /// <summary>
    /// Analytics service path: a DefaultSqlContext expression is paired with CouchbaseSqlDialect,
    /// configured from the same option flags the N1QL builder uses, then passed to TranslateQuery.
    /// </summary>
    private void TranslateAnalyticsQuery(OperationOptions options, KeyIndex<string, ColumnInfo2> schemas, SchemaRegistry registry) {
      QueryExpression expression = new DefaultSqlContext();
      CouchbaseSqlDialect dialect = new CouchbaseSqlDialect(expression, schemas, registry);
      expression.SetTranslator(dialect);
      dialect.SetPathSeparator(options.scope);
      dialect.SetAliasSeparator(options.collection);
      dialect.SetEnhancedSqlMarker(options.name);
      dialect.SetConvertNumericCompare(options.isAsync);
      dialect.SetSupportsDateCompare(options.isStrict);
      dialect.SetSupportsArrayFunctions(options.isCompressed);
      dialect.SetSupportsTypeCoercion(options.isSet);
      TranslateQuery(options, expression, (N1qlTranslatorBase) dialect);
      // Only the primary pass appends transaction options. Unlike the N1QL path, it never consults
      // an active transaction.
      if (options.isPrimary)
        TransactionManager.AddTransactionOptions(Settings);
    }
    /// <summary>
    /// Query service path. DML statements get a DmlQueryTranslator, which can also be given a row
    /// source and a table mapping; all other statements get an N1qlQueryBuilder. workerCount and
    /// workerIndex are only passed on, together with the row source.
    /// </summary>
    private void TranslateN1qlQuery(OperationOptions options, KeyIndex<string, ColumnInfo2> schemas, SchemaRegistry registry, RowCursor sourceRows, int workerCount, int workerIndex) {
      QueryExpression expression = new N1qlStatement();
      bool isDml = false;
      // A null query leaves isDml false, so translation falls to the builder.
      if (query != null)
        isDml = query.GetInsert() != null || query.GetUpsert() != null || query.GetUpdate() != null || query.GetDelete() != null;
      N1qlQueryBuilder builder = null;
      DmlQueryTranslator translator = null;
      if (isDml) {
        translator = new DmlQueryTranslator(expression, schemas, registry);
        expression.SetTranslator(translator);
      }
      else {
        builder = new N1qlQueryBuilder(expression, schemas, registry);
        expression.SetTranslator(builder);
      }
      DmlStatement insert = null;
      DeleteStatement delete = null;
      // Insert takes precedence over upsert. The DML parts are only read on the primary pass, so a
      // non-primary pass never builds a mapping.
      if (options.isPrimary && isDml) {
        if (query.GetInsert() != null)
          insert = query.GetInsert();
        else
          insert = query.GetUpsert();
        delete = query.GetDelete();
      }
      // A table mapping is built only when a cursor of source rows exists; without one, the DML is
      // translated from its text alone.
      if (isDml && sourceRows != null && (insert != null || delete != null)) {
        TableDefinition mapping = null;
        if (insert != null) {
          TableReference table = insert.GetTable();
          mapping = new TableDefinition(sourceRows, insert.GetSelect().GetColumns(), insert.GetColumns(), (TableReference) null, (ConnectionSettings2) null, true);
          bool allColumns = false;
          // The schema map is keyed by lowercased table name.
          ColumnInfo2 schema = schemas.Get(table.GetName().ToLower());
          ColumnCollection<ColumnRef> columns = insert.GetColumns();
          // An INSERT without a column list gets one built from every column of the target schema
          // in schema order, and those columns are then mapped by position.
          if (columns.GetCount() == 0) {
            allColumns = true;
            for (int index = 0; index < schema.GetCount(); index++)
              columns.Add(new ColumnBinding(table, schema.GetColumnName(index)));
          }
          for (int index = 0; index < columns.GetCount(); index++)
            if (allColumns)
              mapping.Columns[index] = schema.GetColumn(index);
            else
              try {
                // When looking up a named column throws, the mapping falls back to a meta column
                // built with the scope separator.
                mapping.Columns[index] = schema.GetColumn(columns.ItemAt(index).GetName());
              }
              catch(System.Exception) {
                mapping.Columns[index] = N1qlTranslatorBase.CreateMetaColumn(table, columns.ItemAt(index).GetName(), options.scope);
              }
        }
        else if (delete != null)
          mapping = new TableDefinition(sourceRows, delete.GetSource().GetColumns(), delete.GetSource().GetColumns(), delete.GetTable(), Connection, true);
        translator.SetRowSource(sourceRows, workerCount, workerIndex);
        translator.SetTableMapping(mapping);
      }
      if (isDml) {
        // These flags apply only to the DML translator; the builder below gets the same flags
        // except the two null-value settings.
        translator.SetCollectErrors(options.isHidden);
        translator.SetKeepNullValues(options.isSystem);
        translator.SetPathSeparator(options.scope);
        translator.SetAliasSeparator(options.collection);
        translator.SetEnhancedSqlMarker(options.name);
        translator.SetConvertNumericCompare(options.isAsync);
        translator.SetSupportsDateCompare(options.isStrict);
        translator.SetSupportsArrayFunctions(options.isCompressed);
        translator.SetSupportsTypeCoercion(options.isSet);
        translator.SetRequireKeyspaces(options.isEnabled);
        TranslateQuery(options, expression, (N1qlTranslatorBase) translator);
      }
      else {
        builder.SetPathSeparator(options.scope);
        builder.SetAliasSeparator(options.collection);
        builder.SetEnhancedSqlMarker(options.name);
        builder.SetConvertNumericCompare(options.isAsync);
        builder.SetSupportsDateCompare(options.isStrict);
        builder.SetSupportsArrayFunctions(options.isCompressed);
        builder.SetSupportsTypeCoercion(options.isSet);
        builder.SetRequireKeyspaces(options.isEnabled);
        TranslateQuery(options, expression, (N1qlTranslatorBase) builder);
      }
      // keys and childRowCount are captured only when the source cursor had rows; otherwise the
      // fields keep their earlier values.
      if (isDml && sourceRows != null && sourceRows.GetRowCount() > 0) {
        this.keys = translator.GetKeys();
        childRowCount = translator.GetChildRowCount();
      }
      // On the primary pass, an active transaction adds its own settings through
      // EnsureTransaction; without one, plain transaction options are added instead.
      if (options.isPrimary) {
        TransactionManager transaction = this.GetTransaction();
        if (transaction != null)
          transaction.EnsureTransaction(base.Host, Settings);
        else
          TransactionManager.AddTransactionOptions(Settings);
      }
    }
    /// <summary>
    /// Looks up a table by name. It first asks the source's own FindTable. For a FromTableQuery it
    /// then recurses into subqueries among the FROM tables and their chained next references, then
    /// into those among the joins. Returns null when nothing matches or when the source is not a
    /// FromTableQuery.
    /// </summary>
    private TableReference FindTableReference(string name, SchemaSource source) {
      TableReference found = source.FindTable(name);
      if (found != null)
        return found;
      if (source is FromTableQuery) {
        FromTableQuery fromQuery = (FromTableQuery) source;
        ExpressionCursor<TableReference> tables = fromQuery.GetTables().GetCursor();
        try {
          while (tables.MoveNext()) {
            TableReference table = tables.Current;
            if (table.IsSubquery()) {
              found = FindTableReference(name, (SchemaSource) table.GetSubquery());
              if (found != null)
                return found;
            }
            // Walks the chain of next references; the walk stops at the first subquery in the
            // chain, whether or not that subquery matched.
            TableReference current = table;
            while (current.HasNext()) {
              TableReference next = current.GetNext();
              if (next.IsSubquery()) {
                found = FindTableReference(name, (SchemaSource) next.GetSubquery());
                if (found != null)
                  return found;
                break;
              }
              current = next;
            }
          }
        }
        finally {
          // The cursor is disposed even when a match returns from inside the loop.
          if (tables != null)
            ((System.IDisposable)tables).Dispose();
        }
        ExpressionCursor<JoinClause> joins = fromQuery.GetJoins().GetCursor();
        try {
          while (joins.MoveNext()) {
            JoinClause join = joins.Current;
            TableReference table = join.GetTable();
            if (table.IsSubquery()) {
              found = FindTableReference(name, (SchemaSource) table.GetSubquery());
              if (found != null)
                return found;
              break;
            }
            TableReference current = table;
            while (current.HasNext()) {
              TableReference next = current.GetNext();
              if (next.IsSubquery()) {
                found = FindTableReference(name, (SchemaSource) next.GetSubquery());
                if (found != null)
                  return found;
                break;
              }
              current = next;
            }
          }
        }
        finally {
          if (joins != null)
            ((System.IDisposable)joins).Dispose();
        }
      }
      return null;
    }
    /// <summary>
    /// Collects the schema map and registry for the statement, opens temp-table source rows when
    /// needed, then translates using the service chosen by options.keyspace. Returns true when the
    /// primary statement has an INSERT select or a DELETE source; Execute uses this to choose
    /// per-row insert results. Every failure while gathering schemas surfaces as
    /// ComparisonException.
    /// </summary>
    internal bool LoadSchemas(OperationOptions options, int workerCount, int workerIndex) {
      KeyIndex<string, ColumnInfo2> schemas = null;
      SchemaRegistry registry = null;
      RowCursor sourceRows = null;
      DmlStatement insert = null;
      DeleteStatement delete = null;
      bool hasInsertSelect = false;
      bool hasDeleteSource = false;
      FromClause insertSource = null;
      FromClause deleteSource = null;
      if (options.isPrimary) {
        if (query.GetInsert() != null)
          insert = query.GetInsert();
        else
          insert = query.GetUpsert();
        hasInsertSelect = insert != null && insert.GetSelect() != null;
        insertSource = hasInsertSelect ? insert.GetSelect() : null;
        delete = query.GetDelete();
        hasDeleteSource = delete != null && delete.GetSource() != null;
        deleteSource = hasDeleteSource ? delete.GetSource() : null;
      }
      try {
        schemas = options.environment.GetSchemas(options.schemaSource);
        // Schemas of a non-temp INSERT select source are merged into the main map under their own
        // keys, so the translator can resolve both sides.
        if (insertSource != null && insertSource.GetTable() != null && !TempTableRules.IsTempTable(insertSource.GetTable().GetName())) {
          KeyIndex<string, ColumnInfo2> sourceSchemas = options.environment.GetSchemas((SchemaSource) insertSource);
          KeyEnumerator sourceKeys;
          
          for (sourceKeys=sourceSchemas.GetKeys(); sourceKeys.MoveNext(); ) {
            string key = (string) sourceKeys.GetCurrent();
            schemas.Put(key, sourceSchemas.Get(key));
          }
        }
        // The first argument is true when keyspace equals "Analytics", ignoring case.
        registry = new SchemaRegistry(KeywordValidator.EqualsIgnoreCase(options.keyspace, "Analytics"), logger);
        registry.SetPeriodsSeparator(options.bucket);
        registry.SetNameSeparator(options.collection);
        registry.SetDataverseSeparator(options.name);
        // The dataverse is included only when a dataverse name was parsed.
        registry.SetIncludeDataverse(options.columns != null);
        registry.SetPathParts(options.columns);
        KeyEnumerator schemaKeys;
        for (schemaKeys=schemas.GetKeys(); schemaKeys.MoveNext(); ) {
          string tableName = (string) schemaKeys.GetCurrent();
          // Temp and system tables never get registry tables.
          if (TempTableRules.IsTempTable(tableName) || TempTableRules.IsSystemTable(tableName))
            continue;
          TableReference table = FindTableReference(tableName, options.schemaSource);
          if (table != null) {
            // Tables with a parent, and derived tables named NESTED_QUERY, NESTED_JOIN or
            // VALUES_DERIVED_TABLE, are skipped. Names not found in the source at all still get
            // registry tables.
            if (table.GetParent() != null)
              continue;
            string upperName = table.GetName().ToUpper();
            if (upperName.StartsWith("NESTED_QUERY") || upperName.StartsWith("NESTED_JOIN") || upperName.StartsWith("VALUES_DERIVED_TABLE"))
              continue;
          }
          registry.CreateTablesForPath((ConnectionSettings2) options.environment, tableName);
        }
      }
      catch(System.Exception ex) {
        throw new ComparisonException("Couchbase", "Could not retrieve schemas from query: " + KeywordValidator.GetMessage(ex), ex);
      }
      if (options.isPrimary && (insertSource != null || deleteSource != null)) {
        DatastoreScanner scanner = options.environment.GetScanner();
        // If both sources exist, the insert source wins.
        TableReference sourceTable = null;
        if (insertSource != null)
          sourceTable = insertSource.GetTable();
        else if (deleteSource != null)
          sourceTable = deleteSource.GetTable();
        // Only a temp-table source is read into rows. A failure to open it is reported as a
        // ComparisonException.
        if (sourceTable != null && TempTableRules.IsTempTable(sourceTable.GetName()))
          try {
            sourceRows = scanner.OpenTable(sourceTable);
          }
          catch(System.Exception ex) {
            throw new ComparisonException("Couchbase",
              "Could not open source table: " + KeywordValidator.GetMessage(ex), ex);
          }
      }
      // Compared ignoring case, the same test used for the registry flag above.
      if (KeywordValidator.EqualsIgnoreCase(options.keyspace, "analytics"))
        TranslateAnalyticsQuery(options, schemas, registry);
      else
        TranslateN1qlQuery(options, schemas, registry, sourceRows, workerCount, workerIndex);
      bool hasSource = hasInsertSelect || hasDeleteSource;
      return hasSource;
    }
    /// <summary>
    /// Entry point. A read resumes a stored iterator if one exists; otherwise it opens a new one
    /// and fetches from row 1. A modification runs ExecuteN1qlCommand to completion and reports
    /// either per-row insert results or an affected count followed by the returned schema
    /// documents. An INSERT or UPSERT that selects from a large enough temp table is sent to
    /// ExecuteParallel instead.
    /// </summary>
    public void Execute(ProcedureSession session) {
      Initialize(session);
      bool passthrough = ((QueryRequest) session.GetObject("statement")).IsPassthrough();
      query = (ParsedQuery) session.GetObject("query");
      int behavior = (int) session.GetObject("behavior");
      OperationOptions options = new OperationOptions();
      options.isPrimary = true;
      options.ifNotExists = !KeywordValidator.EqualsIgnoreCase(Settings.Get("TypeDetectionScheme"), "none");
      options.environment = (ConnectionInfo) session.GetObject("connection");
      options.schemaSource = query.GetSource();
      options.keyspace = Settings.Get("CouchbaseService");
      options.columns = CouchbaseContext.ParseDataverseName(Settings.Get("Dataverse"));
      options.scope = Settings.Get("PeriodsSeparator");
      options.collection = Settings.Get("ChildSeparator");
      options.bucket = Settings.Get("FlavorSeparator");
      options.name = Settings.Get("DataverseSeparator");
      // These four use case-sensitive Equals, so only lowercase "true" turns them on.
      options.isAsync = Settings.Get(CouchbaseContext.StrictBooleanKey).Equals("true");
      options.isStrict = Settings.Get(CouchbaseContext.StrictDateKey).Equals("true");
      options.isCompressed = Settings.Get(CouchbaseContext.StrictNumberKey).Equals("true");
      options.isSet = Settings.Get(CouchbaseContext.StrictStringKey).Equals("true");
      options.isHidden = KeywordValidator.ToBool(Settings.Get(CouchbaseContext.InsertNullValuesKey), true);
      options.isSystem = KeywordValidator.ToBool(Settings.Get(CouchbaseContext.UpdateNullValuesKey), true);
      options.isEnabled = KeywordValidator.ToBool(Settings.Get("ExposeTTL"), false);
      options.isDefault = KeywordValidator.ToBool(Settings.Get("FlexibleSchemas"), false);
      options.isRequired = CommandBehaviorHelper.IsSchemaOnly(behavior);
      // The -1 fallback is passed through to truncatecolumnnames.
      options.maxRows = KeywordValidator.ToInt(Settings.Get("MaxColumnNameSize"), -1);
      options.isCached = KeywordValidator.ToBool(Settings.Get("NewChildJoinsMode"), false);
      options.supportsCollections = SupportsCollections;
      logger = options.environment.GetLogger();
      bool hasSource = false;
      QueryFlags kind = query.GetKind();
      // Passthrough statements never count as modifications, so they always take the iterator
      // path.
      bool isModification = !passthrough && (kind == QueryFlags.Update || kind == QueryFlags.Delete || kind == QueryFlags.Upsert || kind == QueryFlags.Insert);
      if (!isModification) {
        // A stored iterator means this call continues a paged read. It fetches from rows@next,
        // which is 0 when absent, or closes an exhausted iterator, and returns without translating
        // again.
        this.LoadIteratorState();
        if (Iterator != null) {
          int nextRow = KeywordValidator.ToInt(base.Host.GetParameter("rows@next"), 0);
          if (Iterator.HasMore())
            this.FetchNextPage(nextRow);
          else
            this.CloseIterator();
          return;
        }
      }
      if (passthrough)
        this.PrepareStatementQuery(options.ifNotExists);
      else {
        // Only an INSERT or UPSERT whose select reads a temp table is a candidate; GetParallelism
        // returns -1 when parallel execution is not used.
        TableReference tempTable = ParallelQueryCommand.GetFirstSchema(query);
        int threads = -1;
        if (tempTable != null)
          threads = ParallelQueryCommand.GetParallelism((ConnectionInfo) Connection, tempTable);
        if (threads != -1) {
          this.ExecuteParallel(options, threads);
          return;
        }
        // The non-parallel case is one worker, index 0.
        hasSource = this.LoadSchemas(options, 1, 0);
      }
      ExecuteN1qlCommand command = new ExecuteN1qlCommand();
      if (isModification) {
        ArgumentMap[] results = null;
        ComparisonException failure = null;
        try {
          // A ComparisonException is held back so insert results can still carry its message; any
          // other exception propagates.
          results = session.ExecuteAll((IProcedure) command, this.Settings);
        }
        catch(ComparisonException ex) {
          failure = ex;
        }
        // Each returned schema document counts toward affected, while ids holds each id once. For
        // example, two documents with id k give affected 2 and a single entry in ids.
        string idField = CouchbaseContext.DocumentIdField(options.scope);
        KeyIndex<string, string> ids = new KeyIndex<string, string>();
        bool hasResults = results != null;
        int affected = 0;
        if (hasResults)
          foreach(ArgumentMap row in results) {
            if (!IsSchemaDocument(row))
              continue;
            string id = row.Get(idField);
            ids.Put(id, id);
            affected++;
          }
        if (hasSource)
          WriteInsertResults(session, options, ids, failure);
        else {
          // Without a source, a held failure is rethrown before any output is written.
          if (failure != null)
            throw failure;
          // The affected count is committed first as a row of its own, followed by one row per
          // returned schema document.
          session.SetOutput("@affectedrows", string.Concat(affected));
          session.CommitRow();
          foreach(ArgumentMap row in results) {
            if (!IsSchemaDocument(row))
              continue;
            session.GetCurrentRow().SetActive(true);
            session.GetCurrentRow().CopyFrom(row);
            session.CommitRow();
          }
        }
      }
      else {
        // Row buffering is switched on before the iterator opens, and the first page starts at row
        // 1.
        this.Settings.Set("userowbuffer", "true");
        this.OpenIterator((IProcedure) command);
        this.FetchNextPage(1);
      }
    }
    /// <summary>
    /// Opens one ParallelQueryCommand per worker, each with its own copy of the settings and its
    /// own translation pass. It then drains all iterators in rounds into memory and appends the
    /// rows to the scanner's results table. Every opened iterator is closed in the finally block,
    /// even on failure.
    /// </summary>
    private void ExecuteParallel(OperationOptions options, int threads) {
      string idField = CouchbaseContext.DocumentIdField(options.scope);
      ItemList<ColumnDefinition> columns = options.environment.GetScanner().GetColumns();
      RowIterator[] iterators = new RowIterator[threads];
      int timeout = KeywordValidator.ToInt(this.Settings.Get("Timeout"), 60);
      int batchSize = 1000;
      try {
        ArgumentMap baseSettings = this.Settings;
        for (int index = 0; index < iterators.Length; index++) {
          // Settings is swapped per worker so LoadSchemas writes into that worker's copy. After
          // the loop, this.Settings holds the last worker's copy.
          this.Settings = base.Host.CreateSettings();
          KeywordValidator.CopySettings(baseSettings, this.Settings, false);
          this.LoadSchemas(options, threads, index);
          // keys and childRowCount are read right after LoadSchemas refreshed them for this
          // worker.
          ParallelQueryCommand command = new ParallelQueryCommand(idField, this.keys, childRowCount, columns);
          iterators[index] = base.Host.OpenRowIterator((IProcedure) command, this.Settings);
          iterators[index].SetMode(1);
          iterators[index].SetBatchSize(batchSize);
          iterators[index].SetTimeout(timeout);
          iterators[index].Poll(0);
        }
        ItemList<System.Collections.ArrayList> rows = new ItemList<System.Collections.ArrayList>();
        int remaining = iterators.Length;
        while (remaining > 0) {
          bool received = false;
          for (int index = 0; index < iterators.Length; index++) {
            RowIterator iterator = iterators[index];
            if (iterator == null)
              continue;
            // A finished iterator is set to null and counted off, so later rounds skip it.
            if (iterator.IsFinished()) {
              iterators[index] = null;
              remaining--;
              continue;
            }
            // Takes at most batchSize rows, here 1000, from each iterator per round before moving
            // on to the next one.
            for (int count = 0; iterator.Poll(0) && count < batchSize; count++) {
              ArgumentMap row = iterator.TakeRow();
              rows.Add(row.ToArrayList());
              received = true;
            }
          }
          // Pauses only after a round in which no iterator produced a row.
          if (remaining > 0 && !received)
            KeywordValidator.Sleep(this, 250);
        }
        DatastoreScanner scanner = options.environment.GetScanner();
        {
          StringEnumerator<System.Collections.ArrayList> rowIterator = rows.GetIterator();
          try {
            while (rowIterator.MoveNext()) {
              System.Collections.ArrayList row = rowIterator.Current;
              try {
                // Rows reach the results table only after every worker has finished, and any row
                // that fails to be added aborts the whole run.
                scanner.AddRow(DatastoreScanner.ResultsTable, new ResultRow((ICollection) row));
              }
              catch(System.Exception ex) {
                throw new ComparisonException("Couchbase", string.Concat("Failed to create results row: ", ExceptionFormatter.Format(ex)), ex);
              }
            }
          }
          finally {
            if (rowIterator != null)
              ((System.IDisposable)rowIterator).Dispose();
          }
        }
      }
      finally {
        RowIterator[] all = iterators;
        for (int index = 0; index < all.Length; index++) {
          RowIterator iterator = all[index];
          if (iterator != null)
            iterator.Close();
        }
      }
    }
    /// <summary>
    /// Builds result rows from keys, childRowCount, the ids actually returned and the failure
    /// message (null when there was none), then appends them to the results table. isInsert is
    /// false for UPSERT and DELETE.
    /// </summary>
    private void WriteInsertResults(ProcedureSession session, OperationOptions options, KeyIndex<string, string> ids, ComparisonException failure) {
      DatastoreScanner scanner = options.environment.GetScanner();
      bool isInsert = query.GetInsert() != null;
      string error = failure == null?null : KeywordValidator.GetMessage(failure);
      ItemList<ResultRow> rows = ProcessInsertRows(isInsert, this.keys, this.childRowCount, ids, error);
      ResultRow row;
      {
        StringEnumerator<ResultRow> rowIterator = rows.GetIterator();
        try {
          while (rowIterator.MoveNext()) {
            row = rowIterator.Current;
            try {
              scanner.AddRow(DatastoreScanner.ResultsTable, row);
            }
            catch(System.Exception ex) {
              throw new ComparisonException("Couchbase", string.Concat("Failed to create results row: ", ExceptionFormatter.Format(ex)), ex);
            }
          }
        }
        finally {
          if (rowIterator != null)
            ((System.IDisposable)rowIterator).Dispose();
        }
      }
    }
  }
}
