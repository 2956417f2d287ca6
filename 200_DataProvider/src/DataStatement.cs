/*
 * Base for executable statements bound to a connection through Attach. Execute logs the query and,
 * unless already prepared, runs ValidatePassThrough, OnBeforeExecute and InitializeParameters,
 * which binds parameters and applies rewrites. It then runs TrackStatement, the subclass's
 * BuildResult and WrapResult, which adds row-count telemetry. Prepare runs the same validation
 * chain only when the AllowPreparedStatement connection option is true, and keeps the command and
 * its scope handle. Failures are logged and rethrown as DetailedException, and the nested
 * NameVerifier checks catalog and schema names in the query tree.
 */
using System;
using System.Diagnostics.CodeAnalysis;

using DataProvider;

namespace DataProvider {
  internal abstract class DataStatement {

    /// <summary>
    /// Database and Session are set to the same object by Attach, which must run before Execute or
    /// Prepare.
    /// </summary>
    protected internal ConnectionContext Database;

    protected internal IDatabaseEx Session;

    /// <summary>
    /// When non-null the statement counts as prepared: Execute skips validation, and fetch size and
    /// string parameters are forwarded to it.
    /// </summary>
    protected internal EvdeFenStatement PreparedCommand;

    /// <summary>
    /// Scope handle obtained from the builder when Prepare creates a command.
    /// </summary>
    protected internal DescriptorSet CommandHandle;

    /// <summary>
    /// Read from the session at each Execute; when present, the logged query text comes from
    /// ConnectionHelper.GetCommandText.
    /// </summary>
    protected internal Logger Scope;

    /// <summary>
    /// 0 lets ApplyRewrites add the MaxRows limit; it is also passed to the describe-only check in
    /// BindQueryParameters.
    /// </summary>
    protected internal int ExecutionMode2;

    /// <summary>
    /// Part or all of a SQL expression/command.
    /// </summary>
    protected internal ParsedStatement Query;

    /// <summary>
    /// Passed to GetSchemaInfo, where 1 resolves the root of the query's table.
    /// </summary>
    protected internal int Options;

    /// <summary>
    /// Replaced with the caller's list at each Execute.
    /// </summary>
    protected internal TypedValueList Parameters2 = new TypedValueList();

    protected internal int DefaultTimeout = 6;

  /// <summary>
  /// Maximum number of records to return.
  /// </summary>
    protected internal int FetchSize;

    protected internal bool IsReady;

    protected internal bool UseCache = true;

    /// <summary>
    /// Set by RefreshSchema, or by InitializeParameters when rewrites changed the query;
    /// GetColumnMap and GetColumnMetadata rely on it.
    /// </summary>
    protected internal QualifiedName SchemaInfo;

    protected internal bool TrackChanges = true;

    protected internal bool Enabled = true;

    /// <summary>
    /// Lazy cache filled by GetColumnMap.
    /// </summary>
    protected internal ConnectionProperties<string, ColumnInfoCollection> Columns;

    /// <summary>
    /// Set true by the constructor and checked by ValidatePassThrough.
    /// </summary>
    protected internal bool AllowPassThrough;

    /// <summary>
    /// True only while Prepare runs, so parameter values are not bound during preparation.
    /// </summary>
    protected internal bool IsPreparing;

  /// <summary>
  /// Batch settings of the connection, giving verbosity, telemetry and pass-through switches.
  /// </summary>
  protected internal ConnectionOptionsReader Features;

    protected internal ILookupProvider Provider;

    /// <summary>
    /// Template analyzer built once; GetWriter hands out clones.
    /// </summary>
    private ColumnAnalyzer schemaAnalyzer;

    private ConnectionProperties<string, object> cachedValues;

    private string cursorName;

    /// <summary>
    /// Applied to the prepared command when set, and to every command built later by CreateCommand.
    /// </summary>
    private ConnectionProperties<string, string> stringParameters;

    /// <summary>
    /// Whether to cancel the statement.
    /// </summary>
    internal volatile bool Cancelled;

    /// <summary>
    /// Time in ticks when the statement has started.
    /// </summary>
    public long StartTime;

    protected internal DataStatement()
    {
      ExecutionMode2 = 0;
      AllowPassThrough = true;
      FetchSize = 0;
    }

    /// <summary>
    /// Abstract execute method outline.
    /// </summary>
    protected internal abstract ResultSet BuildResult();

    /// <summary>
    /// Runs inside a telemetry logger scope that records the operation name and query text.
    /// </summary>
    public virtual ResultSet Execute(TypedValueList a)
    {
      using(var f = WorkerFactory.Instance.CreateLogger(S3Constants.S3ProviderName + ".statement"))
      {
          f.Record("db.operation.name", Query.GetKind().ToString());
          f.Record("db.query.text", Query.GetText());
            Scope = Session.GetEventLog();
            Parameters2 = a;
            Cancelled = false;
            long z = Clock.GetTicks();
            // At verbosity 2 and above the query start is logged, and so are the parameters. For
            // example, a date with kind 1 prints as yyyy-MM-dd, and an entry with no name prints
            // as its index, so a nameless 5 at position 0 gives "0 = 5".
            if (Features.GetVerbosity() >= 2)
            {
              string aa = Scope != null ? ConnectionHelper.GetCommandText(Query) : Query.GetText();
              f.Record("db.query.text", aa);
              ConnectionHelper.LogQueryStart(Session, aa, ExecutionMode2);
              if (Parameters2 != null && Parameters2.GetCount() > 0)
              {
                SqlBuilder ab = new SqlBuilder();
                for (int ac = 0; ac < Parameters2.GetCount(); ac++)
                {
                  TypedValue ae = Parameters2.GetAt(ac);
                  if (ae == null)
                  {
                    continue;
                  }
                  if (ac > 0)
                  {
                    ab.Append(", ");
                  }
                  ab.Append(ae.GetText() == null ? ac.ToString() : ae.GetText());
                  ab.Append(" = ");
                  object af = ae.GetValue();
                  if (af == null)
                  {
                    ab.Append("null");
                  }
                  else if (af is DateTimeParser)
                  {
                    DateTimeParser ag = (DateTimeParser)af;
                    ab.Append(ag.Format(ag.GetKind() == 1 ? "yyyy-MM-dd" : StringUtil.TimestampFormat));
                  }
                  else
                  {
                    ab.Append(af);
                  }
                }

                RedactionRules ah = new RedactionRules();
                // The parameter text is redacted before it reaches the log.
                string ai = ah.RedactWithKeys(ab.ToString(), "parameter", RedactionRules.ExtraSecretNames);
                Session.WriteLog(2, LogEntry.ExecParsedLog, LocalizedMessages2.Format("Parameter: {0}", new object[] { ai }), new object[0]);
              }
            }
            try
            {
              f.Open();
              OnStart();
              // A prepared statement already ran validation and binding in Prepare.
              if (PreparedCommand == null)
              {
                ValidatePassThrough();
                OnBeforeExecute();
                InitializeParameters();
              }
              // Runs before BuildResult, so StartTime marks the start of the actual build.
              TrackStatement();
              ResultSet aj = BuildResult();
              if (aj == null)
              {
                throw ErrorFactory5.Create("ExecuteException", "The query cannot be executed: {0} is not supported.", new object[]{ ConnectionHelper.StatementTypeName(Query.GetKind()) });
              }
              // If wrapping fails, the raw result is rewound and the original error is rethrown.
              try
              {
                aj = WrapResult(aj);
              }
              catch(Exception)
              {
                if (aj != null)
                {
                  try
                  {
                    aj.Rewind();
                  }
                  catch(Exception)
                  {
                  }
                }
                throw;
              }
              // The end of the query is logged only when the rows were not streamed to the client.
              if (!IsStreamedToClient(aj))
              {
                if (Features.GetVerbosity() >= 1)
                {
                  ConnectionHelper.LogQueryEnd(Session, Query, ExecutionMode2, -1L, z);
                }
              }
              return aj;
            }
            catch(Exception ak)
            {
              // Failures are logged with the query text and a six-frame call stack, and anything
              // that is not already a DetailedException is wrapped into one.
              f.RecordFailure(ak);
              string ar = Query == null ? "<NULL>" : Query.GetText();
              Session.WriteLog(1, LogEntry.SqlMessageLog, "Query Failed: [{0}]. Error: {1}", new object[]{ ar, ExceptionFormatter.Format(ak)});
              foreach(var al in StringUtil.GetCallStack(6))
                Session.WriteLog(5, LogEntry.SqlMessageLog, al, new object[0]);
              Database.GetEventLog()?.WriteLog(2, LogEntry.ExecLog, ak);
              if (ak is DetailedException)
              {
                throw;
              }
              throw new DetailedException("EvdeFenStatement", ExceptionFormatter.Format(ak), ak);
            }
      }
    }

    public virtual EvdeFenStatement Prepare()
    {
      // The flag stops BindQueryParameters from binding values while preparing and is cleared in
      // finally even on failure.
      IsPreparing = true;
      try
      {
        IStatementBuilder a = this.GetCommandFactory();
        // With the option false or missing, nothing is prepared and the current PreparedCommand,
        // possibly null, is returned.
        if (StringUtil.ParseBool(Session.GetConnectionOption("AllowPreparedStatement"), false))
        {
          //  Verify whether the expression tree provided contains any syntax that this generator does not support.
          ValidatePassThrough();
          OnBeforeExecute();
          InitializeParameters();
          NamedItem f = new NamedItem(Query, Options, null, null);
          PreparedCommand = CreateCommand(a, f);
          // The command receives the statement's current parameter list.
          PreparedCommand.SetParameters(GetParameters());
          CommandHandle = a.BeginScope(PreparedCommand);
        }
        return PreparedCommand;
      }
      finally
      {
        IsPreparing = false;
      }
    }

    public DescriptorSet GetHandle()
    {
      return CommandHandle;
    }

    public ConnectionContext GetDatabase()
    {
      return Database;
    }

    public void Attach(ConnectionContext a)
    {
      Database = a;
      Session = a;
      Features = a.GetBatchInfo();
    }

    public ParsedStatement GetQuery()
    {
      return Query;
    }

    public virtual void SetQuery(ParsedStatement a)
    {
      //  Set the Expression tree
      Query = a;
    }

    public int GetOptions()
    {
      return Options;
    }

    public void SetOptions(int a)
    {
      Options = a;
    }

    /// <summary>
    /// The value is kept for commands created later and is also forwarded to a command that is
    /// already prepared.
    /// </summary>
    public void SetFetchSize(int a)
    {
      FetchSize = a;
      if (PreparedCommand != null)
      {
        PreparedCommand.SetFetchSize(a);
      }
    }

    public int ExecutionMode()
    {
      return ExecutionMode2;
    }

    public void ExecutionMode(int a)
    {
      ExecutionMode2 = a;
    }

    public TypedValueList GetParameters()
    {
      return Parameters2;
    }

    /// <summary>
    /// Values sized 5 or 6 that hold a DateTime become strings; UTC values are first converted to
    /// local time. The list is then stored as the parameters even when null.
    /// </summary>
    public void FormatDateParameters(TypedValueList a)
    {
      if (a != null)
      {
        foreach(var f in a)
        {
          if((f.GetSize() == 6 || f.GetSize() == 5) && f.GetValue() is DateTime)
          {
            try
            {
              DateTime z = (DateTime)f.GetValue();
              string aa = "";
              if (z.Kind == System.DateTimeKind.Utc)
                aa = z.ToLocalTime().ToString();
              else
                aa = z.ToString();
              f.SetValue(aa);
            }
            catch(Exception ab)
            {
              throw new DetailedException("Error", ErrorFactory5.Format("Error parsing date value in parameter [{0]}]", new object[] { f.GetText() }), ab);
            }
          }
        }
      }
      Parameters2 = a;
    }

    public void SetUseCache(bool a)
    {
      UseCache = a;
    }

    public void SetTrackChanges(bool a)
    {
      TrackChanges = a;
    }

    public void SetEnabled(bool a)
    {
      Enabled = a;
    }

    public virtual void Cancel()
    {
      // The flag is set before the prepared command is passed to the session's builder.
      Cancelled = true;
      this.GetCommandFactory().Attach(PreparedCommand);
    }

    public virtual void Release()
    {
      // Closes and forgets the prepared command, so a later Execute goes through validation again.
      if (PreparedCommand != null)
      {
        PreparedCommand.Close();
        PreparedCommand = null;
      }
      if (cachedValues != null)
      {
        cachedValues = null;
      }
    }

    public virtual void RefreshSchema()
    {
      SchemaInfo = CreateSchema();
    }

    public virtual int GetDefaultTimeout()
    {
      return DefaultTimeout;
    }

    public virtual bool SupportsParameters()
    {
      return true;
    }

    public NamedItem GetCommandInfo()
    {
      return PreparedCommand != null ? PreparedCommand.GetCommandInfo() : null;
    }

    public void SetCursorName(string a)
    {
      cursorName = a;
    }

    public string GetCursorName()
    {
      return cursorName;
    }

    public bool IsCancelled()
    {
      return Cancelled;
    }

    /// <summary>
    /// Comes from the session rather than the subclass's builder.
    /// </summary>
    public IStatementBuilder GetCommandFactory()
    {
      return Session.GetConnectionInfo();
    }

    public void SetStringParameters(ConnectionProperties<string, string> a)
    {
      stringParameters = a;
      // Pairs are pushed to an existing prepared command at once; either way CreateCommand applies
      // them to later commands.
      if (PreparedCommand != null && a != null)
      {
        ConnectionStringEnumerator f = a.GetKeys();
        while (f.MoveNext())
        {
          string z = (string)f.GetKey();
          string aa = a.Get(z);
          PreparedCommand.SetStringParameter(z, aa);
        }
      }
    }

    internal ILookupProvider GetProvider()
    {
      // Created on first use and reused afterwards.
      if (Provider == null)
      {
        Provider = new CachingSchemaReader(Database);
      }
      return Provider;
    }

    /// <summary>
    /// Resolves the table a statement targets. A tree-less query or an unmatched kind gets the
    /// alias of an empty name. Pass-through returns the node's table, while Options 1 or a DROP
    /// return the root of the table, and ALTER returns the table itself.
    /// </summary>
    public static QualifiedName GetSchemaInfo(IDatabaseEx a, ParsedStatement f, int z)
    {
      if (f.GetNode() == null)
      {
        return QualifiedName.Begin("").GetAlias();
      }
      if (a.GetBatchInfo().IsQueryPassthrough())
      {
        if (f.GetNode() != null)
        {
          return f.GetNode().GetTable();
        }
        return QualifiedName.Begin("").GetAlias();
      }
      if (z == 1 || f.AsDrop() != null)
      {
        QualifiedName aa = f.GetNode().GetTable();
        if (aa != null)
        {
          aa = aa.GetRoot();
        }
        return aa;
      }
      if (f.AsAlter() != null)
      {
        return f.GetNode().GetTable();
      }
      return QualifiedName.Begin("").GetAlias();
    }

    /// <summary>
    /// Return the provider that must be used to translate the SQL expression tree.
    /// </summary>
    protected internal static IdentifierFormatter GetDialect()
    {
      // A missing dialect setting falls back to Sqlite, and any conversion failure is rethrown as
      // DetailedException.
      try
      {
        object a = OperationRegistry.FormatOptions.GetValue(ConnectionOption.Dialect);
        if (null == a)
        {
          return IdentifierFormatter.ForName(@"Sqlite");
        }
        if (a is SqlDialect)
        {
          return IdentifierFormatter.ForDialect((SqlDialect)a);
        }
        return IdentifierFormatter.ForName((string)a);
      }
      catch (Exception f)
      {
        throw new DetailedException("", ExceptionFormatter.Format(f), f);
      }
    }

    /// <summary>
    /// Start processing a statement execution
    /// </summary>
    protected internal virtual void TrackStatement()
    {
      //  Start processing a statement execution
      StartTime = Clock.GetTicks();
      // StartTime is set even when telemetry is off.
      if (Features.IsTelemetryDisabled())
        return;
      VersionCheckReporter a = DriverConfig.GetProductInfo();
      if (a != null)
      {
        if (Query != null)
        {
          CommandKind f = Query.GetKind();
          // Selects add to counter 1 and inserts, updates and deletes to counter 2; other kinds
          // record nothing.
          if (CommandKind.Select == f)
          {
            a.RecordCounter(Session, 1, 1);
            return;
          }
          if (CommandKind.Update == f || CommandKind.Delete == f || CommandKind.Insert == f)
          {
            a.RecordCounter(Session, 2, 1);
          }
        }
      }
    }

    /// <summary>
    /// Finish processing on a statement execution, and wrap the result to report the rows read.
    /// </summary>
    protected internal virtual ResultSet WrapResult(ResultSet a)
    {
      // Returns the result unchanged when telemetry is off or no reporter exists.
      if (Features.IsTelemetryDisabled())
        return a;
      VersionCheckReporter f = DriverConfig.GetProductInfo();
      if (f != null)
      {
        int z = 0;
        if (a != null)
        {
          try
          {
            // A failing GetCurrentIndex counts as 0 rows, and 0 rows are not recorded.
            z = a.GetCurrentIndex();
          }
          catch (Exception)
          {
          }
        }
        if (z > 0)
        {
          f.RecordCounter(Session, 4, z);
        }
        // The combined case is tested first so a result that is both kinds gets ForwardingSession;
        // a null result is returned as is.
        if (a is ResultCursor && a is ConnectionHandle)
        {
          return new ForwardingSession(Session, a, f);
        }
        if (a is ResultCursor)
        {
          return new NavigationResultSet(Session, a, f);
        }
        if (a is ConnectionHandle)
        {
          return new OutputParameterResultSet(Session, a, f);
        }
        if (a != null)
        {
          return new TelemetryResultSet(Session, a, f);
        }
      }
      return a;
    }

    /// <summary>
    /// Bind the parameters and apply the query rewrites.
    /// </summary>
    protected internal virtual void InitializeParameters()
    {
      // Values are bound before the rewrites so they can work with them, and the schema is
      // recomputed only when the query changed.
      BindQueryParameters();
      if (ApplyRewrites())
        SchemaInfo = CreateSchema();
    }

    protected internal virtual void OnBeforeExecute()
    {
    }

    /// <summary>
    /// Verify if the query expression tree can be executed.
    /// </summary>
    protected internal virtual void ValidatePassThrough()
    {
      // Pass-through is refused when enabled and allowed but the connection lacks the default
      // flags.
      if (Database.IsPassthroughEnabled() && AllowPassThrough && !Database.HasFlag(ConnectionContext.DefaultFlags))
      {
        throw CreateReadOnlyError("Statement", "PASSTHROUGH");
      }
    }

    protected internal virtual void OnStart()
    {
    }

    /// <summary>
    /// Apply the configured rewrites to the query and return whether it has changed.
    /// </summary>
    public virtual bool ApplyRewrites()
    {
      bool a = false;
      // Rewrites apply only to parsed queries when pass-through is off; each step ORs its change
      // flag into the result.
      if (!Features.IsQueryPassthrough() && Query.GetNode() != null)
      {
        // When the connection has no optimizer setting, a default optimizer is used.
        QueryOptimizer f = QueryOptimizer.Copy((QueryOptimizer)Session.GetRawSetting(ConnectionOption.QueryOptimizer));
        if (f == null)
        {
          f = new QueryOptimizer();
        }
        f.SetDatabase(Session);
        a = a | f.VisitNode(Query);
        if (Session.GetBoolSetting(ConnectionOption.RewriteViews, false))
        {
          ViewRewriter z = new ViewRewriter(Session);
          a = a | z.VisitNode(Query);
        }
        if (Session.GetBoolSetting(ConnectionOption.RegenerateSql, false))
        {
          string aa = GetDialect().Format(Query.GetNode());
          UpdateQuery(new ParsedStatement(aa, (ColumnSchemaRow)Query.GetNode().Clone2(), Query.GetKind()));
          a = true;
        }
        if (Query.GetNode() != null)
        {
          a = a | PreEvaluate();
        }
      }
      // A missing or unparsable MaxRows yields -1, which disables the limit. For example, with
      // MaxRows 500, mode 0 and a select without a positive limit whose filter check passes, the
      // select gets LIMIT 500; a MaxRows of 0 passes the check and sets a limit of 0.
      int ab = StringUtil.ParseInt(Session.GetConnectionOption("MaxRows"), -1);
      if (ExecutionMode2 == 0 && !Query.IsFatal() && !Features.IsQueryPassthrough() && Query.GetKind() == CommandKind.Select && !(ab < 0))
      {
        SelectStatement ac = Query.AsSelect();
        if (ac.GetLimit() <= 0)
        {
          //  Limit the query so we don't pull a lot of it into DataSource memory
          ColumnTypeFilter ae = new ColumnTypeFilter();
          ae.VisitNode(Query);
          if (ae.IsFullyFiltered())
          {
            SelectStatement af = Query.AsSelect();
            af.SetLimit(new ValueExpression(LiteralKind.Number, string.Concat(ab)));
            a = true;
          }
        }
      }
      return a;
    }

    public virtual void ApplyFields(ParsedStatement a)
    {
      // The attribute list comes from the session setting when parameters are supported, otherwise
      // from ColumnNames.Default.
      string[] f = SupportsParameters() ? (string[])Session.GetRawSetting(ConnectionOption.StatementAttributes) : ColumnNames.Default;
      ColumnNames z = ColumnNames.FromArray(f);
      ParsedStatement.NormalizeAndLog(a, Session, z);
    }

    /// <summary>
    /// Set the attributes to the expression tree.
    /// </summary>
    /// <param name="a">The expression tree</param>
    /// <param name="f">THe attributes of the expression tree</param>
    protected internal void ApplyColumns(ParsedStatement a, ColumnNames f)
    {
      ParsedStatement.NormalizeAndLog(a, Session, f);
    }

    /// <summary>
    /// This method bind the parameters and conditions defined in the given query expression tree with the given set of bindings.
    /// </summary>
    public void BindQueryParameters()
    {
      // Skipped while preparing and in describe-only execution modes.
      if (!IsPreparing && !SchemaFlags.IsDescribeOnly(ExecutionMode2))
      {
        BindParameterValues(Query, Parameters2, Session.GetTypeInfo());
      }
    }

    /// <summary>
    /// Resolve the table referenced by the query expression tree.
    /// </summary>
    protected internal QualifiedName CreateSchema()
    {
      return GetSchemaInfo(Session, Query, Options);
    }

    /// <summary>
    /// Get the metadata for the query expression tree.
    /// </summary>
    protected internal virtual ConnectionProperties<string, ColumnInfoCollection> GetColumnMap()
    {
      // Loaded only when SchemaInfo has been resolved, then cached; otherwise null is returned.
      if (Columns == null && SchemaInfo != null)
      {
        Columns = Session.GetColumnMappings(Query.GetNode());
      }
      return Columns;
    }

    protected internal void UpdateQuery(ParsedStatement a)
    {
      // Binding again keeps the new tree's parameters filled with the current values.
      Query = a;
      BindQueryParameters();
    }

    protected internal bool PreEvaluate()
    {
      ConstantEvaluator a = new ConstantEvaluator(GetDatabase());
      try
      {
        // Reports whether constant evaluation changed the tree; any failure becomes a
        // DetailedException.
        return a.VisitNode(Query);
      }
      catch(Exception f)
      {
        throw new DetailedException("preEvaluate", StringUtil.GetExceptionMessage(f), f);
      }
    }

    protected internal void VerifyCatalogSchema()
    {
      // Runs only for sources that are not real databases. For example, with the default list and
      // only SkipCatalogVerification set, just schema names are checked; with both skip flags set,
      // nothing is analyzed.
      string[] a = Session.GetStringArraySetting(ConnectionOption.VerifiedNames, new string[] { "catalog", "schema" });
      if (!Features.IsRealDatabase() && a.Length > 0)
      {
        bool f = Session.GetBoolSetting(ConnectionOption.SkipCatalogVerification, false);
        bool z = Session.GetBoolSetting(ConnectionOption.SkipSchemaVerification, false);
        if (!(Query == null || Query.GetNode() == null) && (!f || !z))
        {
          NameVerifier aa = new NameVerifier(Session);
          if (f || !StringUtil.ContainsIgnoreCase(a, "catalog"))
          {
            aa.SetVerifyCatalog(false);
          }
          if (z || !StringUtil.ContainsIgnoreCase(a, "schema"))
          {
            aa.SetVerifySchema(false);
          }
          new ColumnAnalyzer(Session, null).AnalyzeSource(Query.GetNode(), aa);
        }
      }
    }

    protected internal void BindParameterValues(ParsedStatement a, TypedValueList f, DateFormats z)
    {
      if (a != null && a.GetNode() != null)
      {
        ItemList2<ValueExpression> aa = a.GetNode().GetParameters();
        //  Assign each parameter defined in the expression tree, to a parameter given in the command
        if (aa != null)
        {
          // Only named parameters are bound, each to the first matching entry; an unmatched name
          // fails unless AllowUserVariables is true.
          foreach (var ab in aa)
          {
            if (ab.HasName())
            {
              TypedValue ac = FindParameter(f, ab.GetName());
              if (ac == null)
              {
                if (!Session.GetBoolValue("AllowUserVariables", false))
                {
                  throw new DetailedException("EvdeFenStatement", ErrorFactory5.Format("Unable to bind the parameter: {0}.", new object[] { ab.GetName() }));
                }
              }
              else
              {
                ab.SetValue(new SqlValue(ac.GetSize(), ac.GetValue(), z));
              }
            }
          }
        }
      }
    }

    protected internal virtual EvdeFenStatement CreateCommand(IStatementBuilder a, NamedItem f)
    {
      // Fetch size and string parameters are applied only when a command is returned, and that
      // command's schema name becomes the connection's current schema.
      EvdeFenStatement z = a.CreateTableHandle(f);
      if (z != null)
      {
        z.SetFetchSize(FetchSize);
                if (stringParameters != null) {
                    ConnectionStringEnumerator aa = stringParameters.GetKeys();
                    while (aa.MoveNext()) {
                        string ab = (string)aa.GetKey();
                        string ac = stringParameters.Get(ab);
                        z.SetStringParameter(ab, ac);
                    }
                }
      }
      // Skipped when CreateTableHandle returns null.
      if (z != null)
        Database.SetCurrentSchema(z.GetSchemaName());
      return z;
    }

    /// <summary>
    /// Cleanup the metadata cache based on any changes from a detected DDL statement.
    /// </summary>
    protected internal void ResetSchemaCache()
    {
      // Runs RESET SCHEMA CACHE through a separate statement on the same connection with option 1;
      // any result is rewound in finally, even when execution fails.
      ResultSet a = null;
      try
      {
        ResetCredentialsStatement f = new ResetCredentialsStatement();
        f.Attach(Database);
        f.SetQuery(ParsedStatement.ParseSingle("RESET SCHEMA CACHE"));
        f.SetOptions(1);
        a = f.Execute(new TypedValueList());
      }
      finally
      {
        if (a != null)
        {
          a.Rewind();
        }
      }
    }

    /// <summary>
    /// Create a new schema sourcing component.
    /// </summary>
    protected internal ColumnAnalyzer GetWriter(IDatabaseEx a, ColumnSchemaRow f)
    {
      // The template is built once, with the Normalize flag when ExcludeStructuralColumns is set,
      // so later calls ignore their session argument; each call returns a clone bound to the given
      // source.
      if (schemaAnalyzer == null)
      {
        schemaAnalyzer = new ColumnAnalyzer(a, null);
        bool z = Database.GetBoolSetting(ConnectionOption.ExcludeStructuralColumns, false);
        if (z)
        {
          //
          //  - Exclude collections with structural columns.
          //
          schemaAnalyzer.SetFlags(ColumnAnalyzer.ResolveFlags.Normalize);
        }
      }
      ColumnAnalyzer aa = schemaAnalyzer.CloneAnalyzer();
      aa.SetSource(f);
      return aa;
    }

    protected internal virtual ConnectionSettings5[] GetColumnMetadata(ILookupProvider a)
    {
      // Needs SchemaInfo to be resolved first.
      ConnectionSettings5[] f = a.GetPrimaryRows(SchemaInfo.GetCatalog(), SchemaInfo.GetSchema(), SchemaInfo.GetName());
      return f;
    }

    protected internal Exception CreateReadOnlyError(string a, string f)
    {
      // A read-only connection gets the SELECT-only message; otherwise the message names the
      // refused operation.
      if (Database.GetBoolValue("readonly", false))
      {
        return ErrorFactory5.Create(a, "The read-only data source supports only SELECT queries.", new object[0]);
      }
      return ErrorFactory5.Create(a, "The provider does not allow the \"{0}\" operation.", new object[] { f });
    }

    /// <summary>
    /// Verify whether data was streamed to the client proxy.
    /// </summary>
    private static bool IsStreamedToClient(ResultSet a)
    {
      ResultSet f;
      // Only one TelemetryResultSet layer is unwrapped; other wrappers are tested as they are.
      if (a is TelemetryResultSet)
      {
        f = ((TelemetryResultSet)a).GetInner();
      }
      else
      {
        f = a;
      }
      if (f is IDataReader2 && ((IDataReader2)f).IsStreamed())
      {
        return true;
      }
      return false;
    }

    private TypedValue FindParameter(TypedValueList a, string f)
    {
      for (int z = 0; z < a.GetCount(); z++)
      {
        TypedValue aa = a.GetAt(z);
        if (aa == null)
        {
          continue;
        }
        // One leading @ is ignored on each side and case is ignored, so a parameter named @Id
        // matches an entry named id; entries or names that are null are skipped.
        int ab = f.StartsWith("@") ? 1 : 0;
        string ac = aa.GetText();
        if (ac == null)
        {
          continue;
        }
        int ae = ac.StartsWith("@") ? 1 : 0;
        if (StringUtil.EqualsIgnoreCaseFrom(f, ab, ac, ae))
        {
          return aa;
        }
      }
      return null;
    }

    /// <summary>
    /// Checks a query's plain names: the catalog against the server name and the schema against the
    /// database name or the user views schema. Nothing in this class assigns caseSensitive, so
    /// comparisons ignore case.
    /// </summary>
    internal sealed class NameVerifier : IAuditSink
    {
      private IDatabaseEx database;

      private bool verifyCatalog;

      private bool verifySchema;

      private bool caseSensitive;

      private string catalogName;

      private string schemaName;

      private string userViewsSchema;

      public NameVerifier(IDatabaseEx f)
      {
        database = f;
        verifyCatalog = true;
        verifySchema = true;
      }

      public void SetVerifyCatalog(bool f)
      {
        verifyCatalog = f;
      }

      public void SetVerifySchema(bool f)
      {
        verifySchema = f;
      }

      public void VerifyNames(CommandColumnMapper f, QualifiedName z)
      {
        // Names that are not plain are not verified.
        if (!z.IsPlain())
        {
          return;
        }
        if (verifyCatalog)
        {
          if (z.GetCatalog() != null && !Matches(GetCatalogName(), z.GetCatalog()))
          {
            throw ErrorFactory5.Create("Verification", ErrorFactory5.Format("The catalog name '{0}' is invalid.", new object[] { z.GetCatalog() }), new object[0]);
          }
        }
        if (verifySchema)
        {
          if (z.GetSchema() != null && !(Matches(GetSchemaName(), z.GetSchema()) || Matches(GetUserViewsSchema(), z.GetSchema())))
          {
            throw ErrorFactory5.Create("Verification", ErrorFactory5.Format("The schema name '{0}' is invalid.", new object[] { z.GetSchema() }), new object[0]);
          }
        }
      }

      private bool Matches(string f, string z)
      {
        bool aa;
        // Two nulls match, while a single null never matches.
        if (!(f != null && z != null))
        {
          aa = f == null && z == null;
        }
        else
        {
          if (caseSensitive)
          {
            aa = f != null && f.Equals(z);
          }
          else
          {
            aa = StringUtil.EqualsIgnoreCase(f, z);
          }
        }
        return aa;
      }

      private string GetCatalogName()
      {
        // Each name is fetched from the database once and then cached.
        if (catalogName == null)
        {
          catalogName = database.GetServerName();
        }
        return catalogName;
      }

      private string GetSchemaName()
      {
        if (schemaName == null)
        {
          schemaName = database.GetDatabaseName();
        }
        return schemaName;
      }

      private string GetUserViewsSchema()
      {
        if (userViewsSchema == null)
        {
          userViewsSchema = database.GetConnectionOption("UserViewsSchemaName");
          // An empty or missing option falls back to UserViews.
          if (StringUtil.IsNullOrEmpty(userViewsSchema))
          {
            userViewsSchema = "UserViews";
          }
        }
        return userViewsSchema;
      }
    }
  }
}
