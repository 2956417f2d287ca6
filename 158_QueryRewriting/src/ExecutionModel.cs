/*
 * Routes SQL statements for one connection either straight to an inner data source or through
 * local evaluation and decomposition, and forwards metadata and transaction calls to the same
 * inner model. ExecuteQuery is the entry point: for a new statement it stores the current tracer
 * key in the statement's config, then chooses between pass-through push-down, a traced projection
 * path, a joined UPDATE rewrite, or plain push-down. The projection path calls ExecuteWithRetries,
 * which runs ExecuteAttempt at most twice and rewrites the query after a
 * QueryModificationException. ExecuteAttempt evaluates the query, then pushes it down, reuses a
 * shared result, or decomposes it through a DatabaseSession. Tracers sit in a static table keyed
 * by ExplainMode's thread key, so any method can reach one through GetStatementState.
 */
using System;

namespace QueryRewriting {
  /// <summary>
  /// Acts both as the connection factory that builds join operators and as the data source that
  /// executes statements, so a caller can hand this object to parts that need either role.
  /// </summary>
  class ExecutionModel : IConnectionFactory, IDataSource {
    private InnerModel innerModel;
    private ConfigSource config;
    /// <summary>
    /// Optional source used by CreateExecutor in place of the connection's lazy metadata store; set
    /// only by the three-argument constructor that takes a procedure source.
    /// </summary>
    private IDataSource procedureSource;
    private PlannerOptions options;
    /// <summary>
    /// Shared across all instances; each constructed instance takes the current value and then
    /// increments it, so the first instance is numbered 0 and the next 1.
    /// </summary>
    private static int instanceCounter;
    /// <summary>
    /// The one flag handed to every join operator this instance creates. ExecuteAttempt resets it
    /// before each attempt, and CommitStatement cancels it when the inner model does not take the
    /// commit.
    /// </summary>
    private CancellationFlag cancellation = new CancellationFlag();
    private int instanceNumber = instanceCounter++;

    /// <summary>
    /// Hands over the trace collected on the current thread. When the thread's key is registered,
    /// it reads the text, clears the tracer in a finally block so it is emptied even if
    /// GetTraceText throws, passes the key to tracerStates.v, and wraps the text in a MessageText.
    /// When no tracer is registered it returns null.
    /// </summary>
    public static ITextSource TakeTracedResult() {
      string key = GetTracerId();
      if (tracerStates.ContainsKey(key)) {
        ErrorSink tracer = tracerStates.t(key);
        string result;
        try {
          result = tracer.GetTraceText();
        } finally {
          tracer.Clear();
        }
        tracerStates.v(key);
        return new MessageText(result);
      }
      else {
        return null;
      }
    }

    public static string GetTracerId() {
      // Tracers are keyed by this thread key, so statements running on the same thread share one
      // tracer slot in tracerStates.
      string result = ExplainMode.GetThreadKey();
      return result;
    }

    /// <summary>
    /// Registers a tracer for the current thread only when the statement has none yet.
    /// GetStatementState returns a NullTracer when nothing is registered, and only in that case is
    /// an exporter from mode handed to tracerStates.j under GetTracerId(). The method returns true.
    /// If a real tracer is already attached, nothing changes and it returns false.
    /// </summary>
    internal static bool TryRecordStatement(ISqlContext statement, ExplainMode mode) {
      ErrorSink tracer = GetStatementState(statement);
      bool result;
      if (!(tracer is NullTracer)) {
        result = false;
      }
      else {
        tracerStates.j(GetTracerId(), mode.CreateExporter());
        result = true;
      }
      return result;
    }

    /// <summary>
    /// Calls TakeTracedResult, so reading the current result also clears it; a second call right
    /// after returns null.
    /// </summary>
    internal static ITextSource GetCurrentTraceResult() {
      ITextSource result = TakeTracedResult();
      return result;
    }

    /// <summary>
    /// Uses PlannerOptions.Default and leaves procedureSource null, so GetQuerySource falls back to
    /// the connection's lazy metadata store.
    /// </summary>
    public ExecutionModel(
      ConfigReader connection,
      IDataSource throughQueries) :
      this(connection, throughQueries, PlannerOptions.Default) {
      // NOP
    }

    /// <summary>
    /// The chained constructor runs first, which registers processors and sizes the cache, and only
    /// then is procedureSource set. Nothing in that setup reads procedureSource, so the order is
    /// harmless.
    /// </summary>
    public ExecutionModel(
      ConfigReader connection,
      IDataSource throughQueries,
      IDataSource throughProcedures
      ) :
      this(connection, throughQueries, PlannerOptions.Default) {
      this.procedureSource = throughProcedures;
    }

    public ExecutionModel(
      ConfigReader connection,
      IDataSource throughQueries,
      PlannerOptions plannerOptions
      ) {
      // A plain cast: connection must really be a ConfigSource, otherwise the cast throws
      // InvalidCastException before any other setup runs.
      config = (ConfigSource)connection;

      // sjY.r is given the condition and a message for a missing data source; throughQueries is
      // then wrapped by InnerModel, which most forwarding methods here rely on.
      sjY.r(
        throughQueries != null,
        "You should pass data source instance to ExecModel c-tor");
      // Passing this instance as its own data source would make InnerModel forward calls back into
      // this object, so sjY.r is given a check against that reference.
      sjY.r(
        object.ReferenceEquals(throughQueries, this) == false,
        "When class is inherited, you cannot use 'this' instance " +
        "as argument value in c-tor. You should override ExecModel methods instead.");
      innerModel = new InnerModel(config, throughQueries);

      // Runs before options is assigned, because registration uses only config.
      RegisterProcessors();

      options = plannerOptions;

      // Must come after options is assigned, since InitializeCacheSize ends by calling
      // options.SetParallelThreshold.
      InitializeCacheSize();
    }

    /// <summary>
    /// Interface method; see interface method documentation.
    /// </summary>
    public ConfigSource GetConnection() {
      ConfigSource result = this.config;
      return result;
    }

    /// <summary>
    /// Interface method; see interface method documentation.
    /// </summary>
    public EvaluationContext EvaluateQuery(ISqlContext statement) {
      // Takes the dispatcher from innerModel.j() when that object implements IDispatcher;
      // otherwise it falls back to the connection's encryption handler.
      IDispatcher dispatcher = innerModel.j() as IDispatcher ??
             GetConnection().GetEncryptionHandler();
      // Start mark for the elapsed-time trace written after a successful dispatch; the difference
      // of two ArrayUtil.h() readings is printed with the milliseconds suffix.
      long started = ArrayUtil.h();
      ErrorSink tracer = GetStatementState(statement);
      EvaluationContext result;
      // In explain mode, when the query needs emulation, a ResolutionPass on the connection's
      // GetSelf() produces the evaluation instead of the dispatcher, and no timing line is traced.
      if (ExplainMode.IsActive(statement) && ExplainMode.RequiresEmulation(statement.GetSelectSpec().k())) {
        ResolutionPass pass = new ResolutionPass(GetConnection().GetSelf());
        result = pass.Transform(statement);
      }
      else {
        try {
          // QR receives the whole select spec when the query's dB() is non-null; otherwise Qe
          // receives the statement.
          result = statement.GetSelectSpec().k().dB() != null ? dispatcher.QR(statement.GetSelectSpec()) : dispatcher.Qe(statement);
        } catch (System.Exception ee) {
          // Only in non-verbose explain mode is a failure swallowed: the error is traced and a
          // TranslationResult with LOCAL_TABLES is returned, so later code treats the query as
          // local. In every other mode the exception is rethrown unchanged.
          if (ExplainMode.IsActive(statement) && !ExplainMode.IsVerbose(statement)) {
            tracer.WriteTraceMessage(TraceMessage.CreatePlain("Query evaluation failed: " + StringUtil.hR(ee)),
              TraceSeverity.Error);
            return new TranslationResult(ResultCode.LOCAL_TABLES);
          } else {
            throw;
          }
        }

        tracer.WriteTraceMessage(
          TraceMessage.QueryEvaluatedIn.Append(
            (ArrayUtil.h() - started) + TraceMessage.MillisecondsSuffix.GetText()),
          TraceSeverity.Normal);
      }

      return result;
    }

    /// <summary>
    /// Interface method; see interface method documentation.
    /// </summary>
    public PlannerOptions GetOptions() {
      PlannerOptions result = this.options;
      return result;
    }

    public ChainAwareExecutor CreateExecutor() {
      // Builds a fresh executor on each call from the connection and GetQuerySource, so
      // procedureSource, when set, takes precedence over the metadata store.
      ChainAwareExecutor result = new ChainAwareExecutor(GetConnection(), GetQuerySource());
      return result;
    }

    /// <summary>
    /// Returns valid reference to the data provider class
    /// responsible for execution of all data provider involved
    /// processes when execution of the query is pushed down.
    /// </summary>
    private IDataSource GetQuerySource() {
      IDataSource throughQueries;
      if (procedureSource == null)
        throughQueries = GetConnection().GetMetadataStoreLazy();
      else
        throughQueries = procedureSource;
      return throughQueries;
    }

    /// <summary>
    /// Interface method; see interface method documentation.
    /// </summary>
    public ISessionChannel CreateExecutableStatement(ISqlContext parent, QueryDefinition query, CommandParameters parameters, SubQueryHolder holder) {
      // Wraps the query in a new IOptions that carries the parent's D() value, so the child
      // statement keeps the parent's setting for it.
      StatementContext result = new StatementContext(
        parent,
        new IOptions(query, parent.GetSelectSpec().D()),
        parameters,
        holder,
        options);

      // Merge optimizations can be enabled only where
      // primary data requests are issued; merging data requests
      // within primary data requests (for example within comma join graphs)
      // does not make sense...
      if (!(parent is ISessionChannel) && 
        !(
          options.IsGroupByAllowed() ||
          config.GetBoolSetting("DisableMergeOptimization", false)
        )
      ) {
        result.PrepareMergeJoin((DbObject)query.B(), this);
      }
      return result;
    }

    public virtual IJoinContext ExecuteStatement(DbObject source, IExecutionContext context, MappingSpec target, JoinKind kind) {
      // When CanDelegate holds, the inner model's IConnectionFactory builds the operator.
      // Otherwise CreateJoinOperator builds one locally, which is always the case for
      // BinaryOperatorNode sources.
      IJoinContext result = (CanDelegate(source) ? (IConnectionFactory)innerModel.j() : null) != null ?
          ((IConnectionFactory)innerModel.j()).ExecuteStatement(source, context, target, kind) : CreateJoinOperator(source, context, target, kind);
      return result;
    }

    public virtual bool IsNotExecutable(ISqlContext statement) {
      // A statement already wrapped as an ISessionChannel is nested work from this engine;
      // anything else is treated as a new statement, and ExecuteQuery uses this to decide whether
      // to register the tracer key and reset the tracer.
      bool result = !(statement is ISessionChannel);
      return result;
    }

    /// <summary>
    /// Returns string in the form of "instance #5"; the
    /// actual value could vary depending on sub-class implementation.
    /// </summary>
    public virtual string DescribeInstance(int number) {
      // Used in the "Entering ExecModel" trace entries with this instance's instanceNumber; for
      // instance number 5 the base version yields "instance #5".
      string result = "instance #" + Convert.ToString(number);
      return result;
    }

    /// <summary>
    /// Writes statement execution information to the entity performing
    /// statement analysis.
    /// </summary>
    public void ApplyUserConnection(ISqlContext statement) {
      ConfigSource source = GetConnection();
      // Logs only when the connection's UO() returns a non-null CommandContext; otherwise the call
      // does nothing.
      CommandContext proc = source.UO();
      if (proc != null) {
        proc.VK(
          3,
          LogCategory.ExecNormalize.WithSource(source.GetLocalProperty("_userconnection")).WithIndex(statement.GetDefaultSchema()),
          delegate {
            string text = statement.GetSelectSpec().k().F();
            if (text == null) {
              text = statement.GetSelectSpec().k().j().ToString();
            }

            return StringFormatter.j(
              "Executing query: [{0}]",
              new object[] { text });
          });
      }
    }

    /// <summary>
    /// Returns the shared result information referred in
    /// the provided query or NULL, when there is none.
    /// </summary>
    internal static snH FindBypassResult(ISqlContext statement, ErrorSink tracer) {
      string rid = null;
      string alias = null;
      // Every link of the chain is checked before use, and a missing link returns null instead of
      // throwing.
      if (statement.GetSelectSpec() != null &&
          statement.GetSelectSpec().k() != null &&
          statement.GetSelectSpec().k().B() != null &&
          statement.GetSelectSpec().k().B().Rn() != null) {
        MappingSpec rowId = statement.GetSelectSpec().k().B().Rn();
        // A row-id spec whose wL() is false means no shared result applies, so the method returns
        // without walking the parents.
        if (!rowId.wL()) {
          return null;
        }

        alias = rowId.M();
        rid = rowId.v();
      }
      else {
        return null;
      }

      // Walks from the statement up through its parent contexts while each is an ISessionChannel,
      // asking each level for an index plan under the alias; the nearest level with a plan wins.
      // When the walk reaches a context that is not an ISessionChannel, the result is null.
      while (statement is ISessionChannel) {
        ICommandParameters plan = ((ISessionChannel)statement).GetIndexPlan(alias);
        if (plan != null) {
          snH shared = new snH((ISessionChannel)statement, alias, rid, plan);
          // The verbose trace records whether the shared result is consumed (shared.B() true) or
          // newly instantiated for the alias, followed by the rid.
          tracer.WriteTraceMessage(
            TraceMessage.SharedResultSetForSource.Append(alias + TraceMessage.ListSeparator.GetText() +
              (shared.B() ? TraceMessage.ConsumedByAlias.GetText() : TraceMessage.InstantiatedForAlias.GetText()) + rid),
            TraceSeverity.Verbose);
          return shared;
        }

        statement = ((ISessionChannel)statement).GetParentContext();
      }

      return null;
    }

    /// <summary>
    /// Evaluates size of the SQL engine cache and sets it.
    /// </summary>
    private void InitializeCacheSize() {
      // Starts from "Other", so a connection without an AuthenticationMethod property takes the
      // last branch, which never throws.
      string mode = "Other";

      mode = config.GetStringProperty(ConnectionFlag.AuthenticationMethod, mode);

      int undefined = -1;
      int pageSize, sqlEngineCacheSize = undefined;
      bool trialMode = true;

      // In Fixed mode the integer under ConnectionFlag.RelativePath is multiplied by 5. A missing
      // value stays -1 and yields -5, which the check below rejects.
      if (IdentifierUtils.C(mode, "Fixed")) {
        pageSize = config.GetIntProperty(ConnectionFlag.RelativePath, undefined);
        sqlEngineCacheSize = 5 * pageSize;
      }
      else if (IdentifierUtils.C(mode, "ConnectionString")) {
        string pageSizeText = null;

        pageSize = undefined;
        pageSizeText = config.GetLocalProperty("PageSize");
        if (pageSizeText != null) {
          try {
            // A PageSize of "200" gives a cache size of 1000. A value that does not parse is
            // logged and leaves pageSize at -1, so the size becomes -5 and the check below throws.
            pageSize = int.Parse(pageSizeText);
          } catch (System.Exception ee) {
            QueryContext.LogEvent(
              2,
              delegate { return "Wrong connection property 'PageSize' value: " + pageSizeText + "[" + ee.Message + "]"; },
              config.UO());
          }
        }
        else {
          // A missing PageSize is logged through GetMissingPageSizeText; pageSize stays -1, so
          // this path also ends in the exception below.
          QueryContext.LogEvent(
            2,
            delegate { return GetMissingPageSizeText(); },
            config.UO());
        }

        sqlEngineCacheSize = 5 * pageSize;
      }
      else {
        // Other authentication mode
        sqlEngineCacheSize = -1;
        // In the remaining mode the size is read directly from SQLEngineCacheSize. A missing or
        // unparsable value leaves -1, which is passed on without error because trialMode is set to
        // false.
        string cacheSizeText = config.GetLocalProperty("SQLEngineCacheSize");
        if (cacheSizeText != null) {
          try {
            sqlEngineCacheSize = int.Parse(cacheSizeText);
          } catch (System.Exception ee) {
            QueryContext.LogEvent(
              2,
              delegate { return
                "Wrong connection property 'SQLEngineCacheSize' " +
                "(default value will be used): " + cacheSizeText + "[" + ee.Message + "]";
              },
              config.UO());
          }
        }

        trialMode = false;
      }

      // Only the Fixed and ConnectionString modes keep trialMode true, so a zero or negative size
      // is fatal only for them; for example, PageSize "0" gives 0 and throws.
      if (sqlEngineCacheSize <= 0 && trialMode) {
        // Invalid connection property.
        throw new System.Exception(
          "Page size is either wrong or not assigned.");
      }

      options.SetParallelThreshold(sqlEngineCacheSize);
    }

    private IJoinContext CreateJoinOperator(DbObject source, IExecutionContext context, MappingSpec target, JoinKind kind) {
      // Marks a DML query whose source is a SourceItem with M() true; the flag is passed unchanged
      // to whichever executor is built.
      bool isDMLReturn =
        kind == JoinKind.DML_QUERY &&
        source is SourceItem &&
        ((SourceItem)source).M();
      IJoinContext result;
      if (source is BinaryOperatorNode) {
        BinaryOperatorNode node = (BinaryOperatorNode)source;
        // Chooses the executor from the node's W() value: UPDATE gives NewRowsUnionExecutor,
        // DELETE gives DistinctUnionExecutor, and any other value gives UnionQueryExecutor. All of
        // them share innerModel, this instance, and the cancellation flag.
        switch (node.W()) {
          case jsa.UPDATE:
            result = new NewRowsUnionExecutor(
              innerModel,
              this,
              node,
              kind,
              cancellation,
              isDMLReturn,
              context);
            break;

          case jsa.DELETE:
            result = new DistinctUnionExecutor(
              innerModel,
              this,
              node,
              kind,
              cancellation,
              isDMLReturn,
              context);
            break;

          default:
            result = new UnionQueryExecutor(
              innerModel,
              this,
              node,
              kind,
              cancellation,
              isDMLReturn,
              context);
            break;
        }
      }
      else {
        // Non-binary sources are composed against the target mapping instead of the source node.
        result = new QueryComposer(
          innerModel,
          this,
          target,
          kind,
          cancellation,
          isDMLReturn,
          context);
      }
      return result;
    }

    /// <summary>
    /// Returns the tracer object associated with the provided
    /// statement.
    /// </summary>
    public static ErrorSink GetStatementState(ISqlContext statement) {
      ErrorSink tracer;
      // A null statement gets the NullTracer, so callers can write trace messages without checking
      // for null.
      if (statement == null) {
        tracer = NullTracer.GetInstance();
      }
      else {
        // Reads the key that ExecuteQuery stored in the root of the statement's config. A missing
        // key, or a key no longer in tracerStates (for example after TakeTracedResult), falls back
        // to the NullTracer.
        string key = (string)statement.GetConfig().GetRoot().h(
          "TracerIdStatementStateStoreKey");
        tracer = key != null && tracerStates.ContainsKey(key) ?
          tracerStates.t(key) :
          NullTracer.GetInstance();
      }

      return tracer;
    }

    /// <summary>
    /// Checks whether given data provider has execution model in stack of something
    /// downstream.
    /// </summary>
    public static bool IsRootSource(IDataSource source) {
      IDataSource data = source;
      // Follows GetSourceChain links and returns true at the first ExecutionModel, including
      // source itself; a null source or a chain with no ExecutionModel returns false.
      while (data != null) {

        if (data is ExecutionModel) {
          return true;
        }

        data = data.GetSourceChain();
      }

      return false;
    }

    /// <summary>
    /// Returns TU instance.
    /// </summary>
    private DataReaderWrapper ExecuteDecomposedStatement(ISessionChannel statement, int depth, DatabaseSession session, string description, bool enabled) {
      // The snQ collector is both the work target and the returned value; it is also handed to
      // TraceInvoker.InvokeWithFallback and to tracer.Close.
      snQ collector = new snQ(this);

      ErrorSink tracer = GetStatementState(statement);

      DataReaderWrapper result = 
        TraceInvoker.InvokeWithFallback(
          tracer, collector,
          delegate {
            // Both flags test the same chain with null guards. The first adds the " ++ distinct
            // projection ++ " prefix to the trace header; the second opens a join-query trace
            // level that the finally block closes.
            bool hasParentQuery = statement.GetSelectSpec() != null && statement.GetSelectSpec().k() != null &&
                                  statement.GetSelectSpec().k().B() != null && statement.GetSelectSpec().k().B().M();
            bool hasRowId = statement.GetSelectSpec() != null && statement.GetSelectSpec().k() != null &&
                            statement.GetSelectSpec().k().B() != null && statement.GetSelectSpec().k().B().Rl();
            tracer.WriteCategory(statement, TraceCategory.EmptyLevelThree.WithDescription((hasParentQuery ? " ++ distinct projection ++ " : "") + description).WithEnabled(enabled));
            if (hasRowId) {
              tracer.WriteCategory(statement, TraceCategory.ExecutingJoinQuery);
            }
            System.Exception exception = null;
            try {
              collector.j(statement, depth, session);
            }
            catch (System.Exception ex) {
              // The exception is captured and rethrown so that the finally block can pass it to
              // tracer.Close; Close is called only when hasRowId opened the extra level.
              exception = ex;
              throw;
            }
            finally {
              if (hasRowId) {
                tracer.Close(exception, collector);
              }
            }
            return collector;
          });
      return result;
    }

    /// <summary>
    /// Returns TU instance.
    /// </summary>
    private DataReaderWrapper ExecuteDirect(ISqlContext statement, CommandParameters parameters, int depth) {
      ErrorSink tracer = GetStatementState(statement);

      return TraceInvoker.Invoke(
        tracer,
        delegate {
          // Logs the query text through the connection first, then executes it through a new
          // executor built by CreateExecutor, so procedureSource applies when set.
          ApplyUserConnection(statement);
          tracer.WriteCategory(statement, TraceCategory.UpdateToTopAccess);

          return this.CreateExecutor().ExecuteQuery(statement, parameters, depth);
        });
    }

    private DataReaderWrapper ExecuteJoinedUpdate(ISqlContext statement, QueryBlock update, CommandParameters parameters, int depth) {
      MappingSpec target = update.GetIdentifier();
      ColumnCollection<MappingSpec> sources = update.GetDependencies();
      ColumnCollection<NamedReference> assignments = update.GetDefinitionColumns();

      ColumnCollection<NamedReference> values = new ColumnCollection<NamedReference>();
      // One slot per SET assignment; a slot stays null unless that assignment is a scalar
      // sub-query, which ResolveScalarSubQueries then replaces with a constant.
      SelectStatement2[] subQueries = new SelectStatement2[assignments.j()];

      for (int index = 0; index < assignments.j(); index++) {
        NamedReference assignment = assignments.N(index);

        SchemaNode value = assignment.GetReferencedNode();
        // Each assignment value is sorted by node type. A NamedReference is kept, a RowMatch
        // becomes a ConstNode, and a SelectStatement2 that is not a derived table is queued as a
        // sub-query with a null placeholder in values. Any other type throws error 393220.
        if (value is NamedReference) {
          subQueries[index] = null;
          values.Add((NamedReference)assignment.GetReferencedNode());
        }
        else if (value is RowMatch) {
          values.Add(new ConstNode((RowMatch)value));
        }
        else if (value is ColumnReference &&
          ((ColumnReference)value).i() is SelectStatement2 &&
          !(((ColumnReference)value).i() is DerivedTableNode)
        ) {
          subQueries[index] = (SelectStatement2)((ColumnReference)value).i();
          values.Add(null);
        }
        else {
          throw ExceptionFactory.r(new EvdeFen.Sql.ErrorRecord(
            393220, "Expression cannot be assigned in UPDATE statement"));
        }
      }

      // Sub-queries run before the UPDATE itself, so every SET value is a plain expression or
      // constant from here on.
      values = ResolveScalarSubQueries(values, subQueries, parameters);

      if (sources == null || sources.j() == 0)  // No FROM clause.
      {
        // With no FROM clause the update is cloned and the resolved values replace only the
        // columns whose reference changed, so the caller's update object is left untouched.
        update = (QueryBlock)update.Clone();
        ColumnCollection<NamedReference> columns = update.GetDefinitionColumns();
        for (int index = 0; index < assignments.j(); index++) {
          NamedReference
            resolved = values.N(index),
            original = assignments.N(index);

          if (resolved != original) {
            columns.N(index, new NamedExpression(original.GetOwner(), original.GetName(), original.GetAlias(), resolved.GetParentNode()));
          }
        }
        update.ApplyColumns(columns);

        return
          ExecuteDirect(CreateExecutableStatement(statement, new QueryDefinition(update), parameters, null), parameters, depth);
      }
      else {
        // With a FROM clause, a SELECT is built that returns the SET values followed by the
        // target's computed column, so each row carries both the new values and the keys used in
        // the WHERE clause below.
        values.Add(new ComputedColumn(target));

        SelectStatement2
          select = new SelectStatement2(((DbObject)update).GetContext());

        select.ApplyColumns(values);
        select.AddRelation(update.GetRelation());
        select.bg(sources);
        select.SetExpressions(update.GetExpressions());

        QueryDefinition query = new QueryDefinition(select);
        QueryDefinition.i(query, config, config.GetSettingsList());

        ISqlContext data = CreateExecutableStatement(statement, query, parameters, null);
        // Runs the helper SELECT at depth 0, independent of the caller's depth.
        DataReaderWrapper result = CreateExecutor().ExecuteQuery(data, parameters, 0);

        // Massively clone this query for each row in result set.
        // Perhaps, this is very bad idea, but I don't know other
        // execution form.
        TextBuilder command = new TextBuilder("UPDATE ");
        CodeContext formatter = CodeContext.N();

        command.ZT(formatter.bf(target)).ZT(" SET ");

        CommandParameters resultStructure = new CommandParameters();

        ColumnDescriptor[] rs = result.GetItems();
        for (int index = 0;
          index < rs.Length;
          index++) {

          // Parameters are named by 1-based position: the first result column is bound as @1, the
          // second as @2, and so on.
          string name = (index + 1).ToString();

          DbParameter2 column = new DbParameter2(name, rs[index].GetColumnSize(), null);
          resultStructure.Add(column);

          // Only the first assignments.j() columns form the SET list. For example, two assignments
          // give "UPDATE target SET [a]=@1, [b]=@2"; the remaining columns are used only in the
          // WHERE clause.
          if (index < assignments.j()) {
            if (index > 0) {
              command.
                ZT(", ");
            }

            command
              .ZT("[")
              .ZT(assignments.N(index).GetName())
              .ZT("]")
            .ZT("=@")
            .ZT(name);
          }
        }

        TextBuilder temp;

        int affected = 0;

        // Builds and runs one UPDATE per row of the helper result, rebinding every parameter with
        // that row's values before each statement.
        while (result.TryMoveNext()) {
          temp =
            new TextBuilder().ZT(command)
            .ZT(" WHERE ");

          for (int index = 0;
            index < rs.Length;
            index++) {

            DbParameter2 parameter = ((ColumnCollection<DbParameter2>)resultStructure).N(index);
            object value = result.ReadValue(
              index);

            parameter.P(value);
            // Columns from assignments.j() onward become WHERE conditions, and " AND " goes before
            // each one after the first. With two assignments and four columns, column 2 starts the
            // clause and column 3 follows after " AND ".
            if (index >= assignments.j()) {
              // Skip columns specified in SET  ...

              // If not the first condition, then write AND keyword.
              if (index > assignments.j()) {
                temp.
                  ZT(" AND ");
              }

              temp
                .ZT("[")
                .ZT(
                  rs[index].GetNativeTypeName()
                  )
                .ZT("]");

              // A null value is written as IS NULL instead of =@name, since an equality test
              // against NULL would match no rows.
              if (value == null) {
                temp
                  .ZT(" IS NULL");
              }
              else {
                temp
                  .ZT("=@")
                  .ZT(parameter.N());
              }
            }
          }

          ISqlContext rowStatement = CreateExecutableStatement(statement, QueryDefinition.i(temp.ToString()), parameters, null);
          DataReaderWrapper updated = ExecuteDirect(rowStatement, resultStructure, depth);
          // The counts from the per-row updates are summed, and the total is returned as a single
          // FixedRowSource.
          affected += updated.GetCount();
        }

        DataReaderWrapper count = new FixedRowSource(affected);
        return count;
      }
    }

    private ColumnCollection<NamedReference> ResolveScalarSubQueries(ColumnCollection<NamedReference> values, SelectStatement2[] subQueries, CommandParameters parameters) {
      for (int j = 0; j < subQueries.Length; j++) {
        SelectStatement2 subQuery = subQueries[j];
        // Only slots that ExecuteJoinedUpdate filled with a sub-query are processed; the other
        // values pass through unchanged.
        if (subQuery == null) {
          continue;
        }

        // A SET sub-query must select exactly one column, otherwise error 393217 is thrown before
        // the sub-query runs.
        if (subQuery.GetDefinitionColumns().j() != 1) {
          throw ExceptionFactory.r(new EvdeFen.Sql.ErrorRecord(393217,
            "Multiple values cannot be assigned in the SET clause"));
        }

        IDataSource source = CreateExecutor();

        DataReaderWrapper rows =
          source.ExecuteQuery(
            CreateStatementFor(
              new IOptions(new QueryDefinition(subQuery), 1)
            ),
            parameters,
            0);

        // The result is repositioned before the first row so that the TryMoveNext below reads row
        // one.
        rows.TrySeek(-1);

        // Zero rows throw. Exactly one row becomes a literal built from the first column's
        // GetColumnSize() and value. A second row throws as well, so only a single-row,
        // single-column result is accepted; for example, a sub-query returning one row with 42
        // turns values[j] into the constant 42.
        if (!rows.TryMoveNext()) {
          throw ExceptionFactory.r(
            new EvdeFen.Sql.ErrorRecord("Result of the SELECT query in the SET clause is empty.")
            );
        }

        NamedReference
          scalar = new ConstNode(
            (new RowMatch(
              new LiteralValue(rows.GetItems()[0].GetColumnSize(), rows.ReadValue(0), null)))
          );

        if (rows.TryMoveNext()) {
          throw ExceptionFactory.r(
            new EvdeFen.Sql.ErrorRecord(
              "Result of the SELECT query is not scalar value in the SET clause.")
            );
        }

        values.N(j, scalar);
      }

      return values;
    }

    public DataReaderWrapper ExecuteRecursive(
      ISessionChannel statement,
      int depth,
      bool direct
      ) {
      ErrorSink tracer = GetStatementState(statement);

      // Direct recursion evaluates the statement locally in a new session, unless its B() is an
      // snl whose C() returns false, and then decomposes it. The trace description notes when
      // re-evaluation was bypassed.
      if (direct) {
        IOptions info = statement.GetSelectSpec();
        DatabaseSession session =
          new DatabaseSession(
            info.k(),
            GetConnection(),
            options,
            tracer);

        bool evaluate = true;
        if (info.k().B() is snl) {
          evaluate = ((snl)info.k().B()).C();
        }

        if (evaluate) {
          EvaluationContext evaluation;
          session.j(
            evaluation = EvaluateQuery(statement),
            true);

          tracer.WriteEvaluation(evaluation, session.h());
        }

        return ExecuteDecomposedStatement(
          statement,
          depth,
          session,
          "Direct recursion" + (evaluate ? "" : " (re-evaluation bypassed)"),
          true);
      }
      else {
        // Non-direct recursion is pushed to a new executor only when IsPassThroughQuery accepts
        // the spec. The statement's own table refs are passed as the parameters, and any other
        // query throws error 393220.
        bool supported = ProviderSupportChecker.IsPassThroughQuery(statement.GetSelectSpec());

        if (supported) {
          tracer.WriteTraceMessage(TraceMessage.PushingToTopAccess, TraceSeverity.Highlight);
          ApplyUserConnection(statement);
          IDataSource source = CreateExecutor();
          tracer.WriteParameters(statement);
          return source.ExecuteQuery(statement, statement.GetTableRefs(), depth);
        }
        else {
          throw ExceptionFactory.r(
            new EvdeFen.Sql.ErrorRecord(
              393220, "Provider doesn't support query: " +
              CodeContext.N().bH(statement.GetSelectSpec().k().j())));
        }
      }
    }

    /// <summary>
    /// Interface method: see interface method documentation.
    /// </summary>
    public virtual void CommitPending() {
      innerModel.CommitPending();
    }

    /// <summary>
    /// Interface method: see interface method documentation.
    /// </summary>
    public virtual void RollbackPending() {
      innerModel.RollbackPending();
    }

    /// <summary>
    /// Interface method: see interface method documentation.
    /// </summary>
    public virtual IDataSource GetSourceChain() {
      IDataSource result = innerModel.j();
      return result;
    }

    private DataReaderWrapper ExecuteMetaDataLocally(ISqlContext statement, CommandParameters parameters, int depth, ResolutionPass pass) {
      QueryDefinition query = statement.GetSelectSpec().k();
      // Returns null, meaning "not handled locally", when the query's identifier is null or
      // DefaultValues2.F rejects its parts.
      MappingSpec target = query.j().GetIdentifier();
      if (target == null ||
          !DefaultValues2.F(target.j(), target.L(), target.M())) {
        return null;
      }

      // Clone the query object
      query = PlanRewriter.D(query, config.GetSelf());

      ISqlContext cloned = CreateExecutableStatement(statement, query, parameters, null);

      return pass.VQ(cloned, parameters, depth);
    }

    public DataReaderWrapper ExecuteWithoutSource(ISqlContext statement, CommandParameters parameters, int depth) {
      // Null is the signal to PushDown that this path does not apply. It is returned when the
      // inner source is a DirectMetadataSource or when the statement is read-only.
      if (this.innerModel.j() is DirectMetadataSource) {

        return null;
      }
      else {
        if (statement.IsReadOnly()) {

          return null;
        }

        ErrorSink tracer = GetStatementState(statement);
        return
          TraceInvoker.Invoke(
            tracer,
            delegate {
              tracer.WriteCategory(statement, TraceCategory.CheckMetaQueryContext);

              ConfigReader data = statement.GetDatabase();
              // The resolution pass runs on the statement's own database, using GetSelf() when
              // that database is a ConfigSource.
              ResolutionPass pass = new ResolutionPass((data is ConfigSource) ? ((ConfigSource)data).GetSelf() : data);

              EvaluationContext evaluation = pass.Transform(statement);

              ResultCode state = evaluation.GetState();

              tracer.WriteTraceMessage(TraceMessage.MetaQueryContextLookup, TraceSeverity.Normal);

              // EMPTY runs the query as local metadata. MIXED decomposes it in a fresh session
              // over a new executable statement. LOCAL_TABLES and any other state return null, so
              // the caller pushes the query down to the inner model.
              switch (state) {
                case ResultCode.EMPTY:
                  return ExecuteMetaDataLocally(statement, parameters, depth, pass);

                case ResultCode.MIXED:
                  DatabaseSession session =
                    new DatabaseSession(
                      statement.GetSelectSpec().k(),
                      GetConnection(),
                      options,
                      tracer);

                  session.j(evaluation, false);
                  tracer.WriteEvaluation(evaluation, session.h());

                  ISessionChannel channel = CreateExecutableStatement(statement, statement.GetSelectSpec().k(), parameters, null);
                  return ExecuteDecomposedStatement(
                    channel,
                    depth,
                    session,
                    "Execution of complex meta-data or mixed meta-data/data query.",
                    false);

                case ResultCode.LOCAL_TABLES:
                default:
                  return null;
              }
            }
          );
      }
    }

    /// <summary>
    /// Provides result set for PassThrough statement execution.
    /// </summary>
    private DataReaderWrapper PushDown(ISqlContext statement, CommandParameters parameters, int depth, bool tryDirect, string description, bool enabled) {
      // Only when tryDirect is true is ExecuteWithoutSource tried first, and a non-null result
      // from it is returned as it stands, without WrapCursor.
      if (tryDirect) {
        DataReaderWrapper direct = this.ExecuteWithoutSource(statement, parameters, depth);
        if (direct != null)
          return direct;
      }

      ErrorSink tracer = GetStatementState(statement);
      return
        TraceInvoker.Invoke(
          tracer,
          delegate {
            tracer.WriteCategory(statement,
              TraceCategory.EmptyVerboseLevelOne.
                WithDescription(description).
                WithEnabled(enabled));

            DataReaderWrapper rows = this.innerModel.ExecuteQuery(statement, parameters, depth);
            // Rows from the inner model are wrapped by WrapCursor only on the tryDirect path;
            // pass-through callers get the rows unchanged.
            return tryDirect ? this.WrapCursor(statement, rows) : rows;
          });
    }

    private DataReaderWrapper ExecuteWithProjection(ISqlContext statement, CommandParameters parameters, int depth) {
      System.Exception exc;

      QueryDefinition query = statement.GetSelectSpec().k();
      // A query without a source throws the exception stored in query.cke, or a generic "Wrong
      // query object" when none is stored.
      if (query.B() == null) {
        exc = query.cke;
        if (exc == null) {
          exc = new Exception("Wrong query object");
        }

        throw exc;
      }
      // Cloned before execution because RemoveAliases may swap the statement's query for a
      // rewritten copy; the clone keeps the original shape used to build the projection.
      QueryDefinition copy = (QueryDefinition)query.Clone();

      bool fromTop;
      {
        ScopedTable state = statement.GetConfig();
        // A stored ExecutedFromTopOfChain value wins; otherwise IsNotExecutable decides, which in
        // the base class means the statement is not an ISessionChannel.
        if (state.ContainsKey("ExecutedFromTopOfChain")) {
          fromTop = (bool)state.h("ExecutedFromTopOfChain");
        }
        else {
          fromTop = IsNotExecutable(statement);
        }
      }

      bool keepNames = config.GetBoolProperty(ConnectionFlag.OS, false);
      // Aliases are removed only when ConnectionFlag.OS is false, the call comes from the top of
      // the chain, and this instance is the topmost ExecutionModel.
      bool removeAliases = !keepNames && fromTop && IsTopExecutionModel();

      LookupTable<string, string> remapping = new LookupTable<string, string>();

      DataReaderWrapper result = ExecuteWithRetries(statement, parameters, depth, removeAliases, remapping);

      // The rebuilt projection is skipped for nested calls, identity queries, and options that
      // disallow outer joins; in those cases the raw result is returned.
      if (!fromTop) {
        return result;
      }

      if (SqlHelpers.IsIdentityQuery(copy)) {
        return result;
      }

      if (!GetOptions().IsOuterJoinAllowed()) {
        return result;
      }

      SourceItem source = copy.B();
      bool hasAliases = keepNames;
      if (source != null) {
        LookupTable<string, string> aliases = null;

        DbObject projection;

        // For a binary-operator source the projection is rebuilt from the result's column
        // descriptors, each carrying its ColumnMetadata2, and it is named after a clone of the
        // source's Rn() or "DUMMY" when that is null.
        if (source is BinaryOperatorNode) {
          hasAliases = true;

          ColumnCollection<NamedReference> columns = new ColumnCollection<NamedReference>();

          ColumnDescriptor[] descriptors = result.GetItems();
          foreach (ColumnDescriptor column in descriptors) {
            NamedReference expression = StringUtil.uu(column.GetBaseSchemaName()) ?
              new NamedExpression(column.GetNativeTypeName(), column.GetBaseColumnName()) :
              new NamedExpression(
                MappingSpec.j(column.GetColumnName(), column.GetTableName(), column.GetBaseSchemaName()).v(),
                column.GetNativeTypeName(),
                column.GetBaseColumnName());

            expression.SetMetadata(new ColumnMetadata2(column));

            columns.Add(
              expression
            );
          }

          projection = new SelectStatement2((SqlDialect)null);
          projection.ApplyColumns(columns);

          MappingSpec target = source.Rn();
          MappingSpec alias = null;
          if (target == null) {
            alias = MappingSpec.P("DUMMY").v();
          }
          else {
            alias = (MappingSpec)target.Clone();
          }

          projection.SetIdentifier(alias);
        }
        else {
          // For other sources, a source whose B() is true has the copy rewritten against the
          // result through PlanRewriter.j. Otherwise the alias remapping is applied, but only when
          // aliases were removed and remapping.JO() is above zero.
          if (source.B()) {
            copy = PlanRewriter.j(copy, result);
          }
          else {
            if (removeAliases) {
              aliases = remapping.JO() > 0 ? remapping : null;
            }
          }

          projection = copy.j();
        }

        // hasAliases starts from ConnectionFlag.OS and is forced true for binary-operator sources;
        // the builder applies the projection and optional remapping to the result set.
        return
          new ResultSetBuilder(
            config,
            result).
            WithAliases(
            new ResultBuilder(), projection, hasAliases, aliases).
              GetCurrent();
      }

      return result;
    }

    private DataReaderWrapper ExecuteWithRetries(
      ISqlContext statement,
      CommandParameters parameters,
      int depth,
      bool removeAliases,
      LookupTable<string, string> remapping
    ) {
      ErrorSink tracer = GetStatementState(statement);

      DataReaderWrapper result = null;
      QueryModificationException failure = null;

      string description;

      bool tryRemoveAliases = removeAliases;

      // The do-while runs at most two attempts. A failure in the first attempt moves retries from
      // 1 to 0 and repeats once; a failure in the second ends the loop with result still null,
      // which throws below.
      int retries = 1;

      do {
        try {
          description = null;
          // On the retry pass the failure code picks a rewriter, which edits the statement's query
          // in place before the second attempt.
          if (failure != null) {
            QueryDefinition query = statement.GetSelectSpec().k();
            BaseRewriter rewriter;

            switch (failure.GetCode()) {
              case QueryModificationException.PushdownErrorCode.InvertJoin:
                rewriter = new JoinInverter(
                  query.j(),
                  failure,
                  tracer);
                description = "Re-execution with inverted join";
                break;
              case QueryModificationException.PushdownErrorCode.ExpandSubQuery:
                // For ExpandSubQuery the sub-query source is executed right away and its rows
                // become an expression list that replaces the node; see BuildExpressionList.
                ErrorDetail2 detail = (ErrorDetail2)failure.GetPayload();

                JoinSource source = detail.x();

                ComparisonExpression replacement = this.BuildExpressionList(
                  statement,
                  source,
                  parameters,
                  detail.j());

                rewriter = new NodeReplacer(
                  source,
                  replacement);
                description = "Re-execution with sub-query node converted to expression list";
                break;

              case QueryModificationException.PushdownErrorCode.DisableMergeJoin:
                rewriter = new AlwaysTrueRule();
                // DisableMergeJoin changes no query text; it sets disable_merge_join to "Yes" in
                // the statement config and uses a rule that always succeeds.
                statement.GetConfig().i("disable_merge_join", "Yes");

                break;

              case QueryModificationException.PushdownErrorCode.PromoteOuterJoins:
                object payload = failure.GetPayload();
                rewriter = payload is ExcludedNames ?
                  new ExpressionRewriter((ExcludedNames)payload) :
                  new ExpressionRewriter();

                description = "Re-execution with outer joins promoted to inner joins";
                break;

              default:
                rewriter = null;
                break;
            }

            // An unknown failure code, or a rewriter whose Visit returns false, throws instead of
            // retrying the same query.
            if (rewriter == null || !rewriter.Visit(query)) {
              throw ExceptionFactory.r(
                new EvdeFen.Sql.ErrorRecord("Internal query modification error."));
            }
          }

          // The first attempt traces "Execute input query" with the trace level disabled; a retry
          // traces its rewrite description with the level enabled.
          result = ExecuteAttempt(
            statement, parameters, depth, tryRemoveAliases, remapping,
            TraceCategory.EmptyVerbose.WithDescription(
              description == null ? 
              "Execute input query" :
              description).WithEnabled(description != null));
        }
        catch (QueryModificationException ex) {
          failure = ex;
          // After any rewrite failure, aliases are no longer removed, so the retry works on the
          // query the rewriter edited.
          tryRemoveAliases = false;
          continue;
        }
        break;
      } while (retries-- > 0);

      if (result == null) {
        throw ExceptionFactory.r(
                new EvdeFen.Sql.ErrorRecord("Internal query modification error."));
      }

      return result;
    }

    private DataReaderWrapper ExecuteAttempt(
      ISqlContext statement,
      CommandParameters parameters,
      int depth,
      bool removeAliases,
      LookupTable<string, string> remapping, // Names remapped
      TraceCategory category // Call tracer kind
    ) {
      ErrorSink tracer = GetStatementState(statement);
      return
        TraceInvoker.Invoke(
          tracer,
          delegate {
            tracer.WriteCategory(statement, category);

            // Aliases are removed only for sources that are not binary-operator nodes, matching
            // the separate projection handling in ExecuteWithProjection.
            if (removeAliases &&
              !(statement.GetSelectSpec().k().B() is BinaryOperatorNode)) {
              RemoveAliases(statement, tracer, remapping);
            }

            QueryDefinition query = statement.GetSelectSpec().k();

            // Clears any cancellation left by an earlier attempt before new join operators start
            // sharing the flag.
            GetTransactionLock().Reset();

            DatabaseSession session = new DatabaseSession(
              query,
              GetConnection(),
              options,
              tracer);

            ISessionChannel channel;

            bool hasSubQueries = (statement is ISessionChannel) &&
              ((ISessionChannel)statement).HasSubQueries();
            // Local evaluation runs only when the statement has no sub-queries and innerModel.x()
            // is true; otherwise the query goes straight to decomposition.
            if (!hasSubQueries && innerModel.x()) {
              EvaluationContext evaluation = EvaluateQuery(statement);

              ResultCode state = evaluation.GetState();
              switch (state) {
                case ResultCode.EMPTY:
                  // An EMPTY state means the source can run the whole query. A shared result whose
                  // B() is true is returned directly. Otherwise the query is pushed down, and the
                  // push-down result is offered to the shared result through bypass.B(pushed),
                  // which is preferred when non-null.
                  snH bypass = FindBypassResult(statement, tracer);
                  if (bypass != null && bypass.B()) {
                    return bypass.A();
                  }

                  DataReaderWrapper pushed = PushDown(
                    statement,
                    parameters,
                    depth,
                    true,
                    "ExecModel is bypassed because the source is able to process the query entirely.",
                    true);

                  if (bypass == null) {
                    return pushed;
                  }

                  DataReaderWrapper shared = bypass.B(pushed);
                  if (shared != null) {
                    return shared;
                  }

                  return pushed;

                case ResultCode.MIXED:
                  // MIXED and the local states load the evaluation into the session; the second
                  // argument is false for MIXED and true otherwise.
                  session.j(evaluation, false);
                  break;

                case ResultCode.LOCAL_TABLES:
                default:
                  session.j(evaluation, true);
                  break;
              }

              tracer.WriteEvaluation(evaluation, session.h());

              channel = (statement is ISessionChannel) ?
                (ISessionChannel)statement :
                CreateExecutableStatement(statement, query, parameters, null);

              // The session may produce the result itself; only when session.k returns null does
              // the query fall through to decomposed execution.
              DataReaderWrapper local = session.k(channel, depth, this, config);
              if (local != null) {
                return local;
              }
            }
            else {
              channel = (statement is ISessionChannel) ?
                (ISessionChannel)statement :
                CreateExecutableStatement(statement, query, parameters, null);
            }

            return ExecuteDecomposedStatement(
              channel,
              depth,
              session,
              "Decompose and execute evaluated query",
              true);
          });
    }

    private void RemoveAliases(ISqlContext statement, ErrorSink tracer, LookupTable<string, string> remapping) {
      QeK settings;
      IOptions info = statement.GetSelectSpec();
      // Works on a clone so the statement keeps its original query unless the remover reports a
      // change.
      QueryDefinition original = info.k(), copy = (QueryDefinition)original.Clone();

      QiT remover = new QiT(copy, false);

      // When yV returns false nothing is traced or replaced. When it returns true, the rewrite
      // settings are applied to the copy, alias changes are recorded, and the copy is installed
      // into the statement's select spec.
      if (remover.yV(copy)) {
        tracer.WriteTraceMessage(
          TraceMessage.AliasesRemoved,
          TraceSeverity.Verbose);

        settings = new QeK();
        settings.B(RewriteKind.DM_DEFAULT_SP_RESULT_SHAPE_PARAMETER, true);

        copy.i(settings.D(), config);

        tracer.WriteTraceMessage(
          TraceMessage.FixUniqueAliasApplied,
          TraceSeverity.Verbose);

        CollectAliasRemapping(original, copy, remapping);

        info.j(copy);
      }
    }

    private void CollectAliasRemapping(QueryDefinition original, QueryDefinition changed, LookupTable<string, string> remapping) {
      ColumnCollection<NamedReference>
        originalColumns = original.j().GetDefinitionColumns(),
        changedColumns = changed.j().GetDefinitionColumns();
      // Columns are paired by position, so the remapping is collected only when both lists exist
      // and have the same count.
      if (originalColumns != null &&
        changedColumns != null &&
        originalColumns.j() == changedColumns.j()) {
        for (int index = 0; index < originalColumns.j(); index++) {
          string
            originalName = originalColumns.N(index).GetAlias(),
            changedName = changedColumns.N(index).GetAlias();

          // Assume that if the column kept the same name,
          // the developer know what he does...
          if (!IdentifierUtils.j(originalName) &&
            !IdentifierUtils.j(changedName) &&
            !IdentifierUtils.C(originalName, changedName)) {
            // Entries map the original alias to the new one; ExecuteWithProjection uses them to
            // restore the names callers expect.
            remapping.j(
              originalName,
              changedName);
          }
        }
      }
    }

    public DataReaderWrapper ExecuteQuery(ISqlContext statement, CommandParameters parameters, int depth) {
      bool newQuery = IsNotExecutable(statement);

      // Only a new statement gets the current thread's tracer key in its config, so nested
      // statements reach the same tracer through their configs.
      if (newQuery) {
        statement.GetConfig().i(
          "TracerIdStatementStateStoreKey",
          GetTracerId());
      }

      ErrorSink tracer = GetStatementState(statement);
      // Resetting only for new statements lets nested calls add to the trace of the statement that
      // started them.
      if (newQuery) {
        tracer.Reset();
      }

      IOptions info = statement.GetSelectSpec();

      bool passThrough = config is DataConnection ? 
        ((DataConnection)config).IsQueryPassthrough() : 
        StringUtil.nw(
          config.GetLocalProperty(""),
          false);
      // Pass-through connections and read-only statements skip local processing entirely and are
      // not wrapped by WrapCursor.
      if (passThrough || statement.IsReadOnly()) {
        return
          PushDown(
            statement,
            parameters,
            depth,
            false,
            "Pass through statement. Bypassing SQL engine.",
            false);
      }

      QueryDefinition query = info.k();

      // This path runs only for queries that IsPassThroughQuery accepts and that cannot be handed
      // to an inner connection factory.
      if (ProviderSupportChecker.IsPassThroughQuery(info) && !CanDelegate(query.j())) {
        return
          TraceInvoker.Invoke(
            tracer,
            delegate {
              if (newQuery) {
                tracer.WriteEntry(statement, "Entering ExecModel (" +
                                      DescribeInstance(instanceNumber) +
                                      "). New Query.", true, instanceNumber);
                tracer.WriteTraceMessage(TraceMessage.ExecModelExecutesQuery, TraceSeverity.Verbose);
              }
              else {
                tracer.WriteEntry(statement, "Entering ExecModel (" +
                                      DescribeInstance(instanceNumber) +
                                      ").", false, instanceNumber);
              }

              // Parameter resolution through DataTypeConverter.Kl is skipped when
              // FlagTests.HasFlagTwo(depth) is true; a successful resolution is traced.
              if (!FlagTests.HasFlagTwo(depth)) {
                bool resolved = DataTypeConverter.Kl(
                  query,
                  parameters,
                  config.UQ());

                if (resolved) {
                  tracer.WriteTraceMessage(TraceMessage.SqlParametersResolved, TraceSeverity.Verbose);
                }
              }

              return ExecuteWithProjection(statement, parameters, depth);
            }
          );
      }
      else {
        // A true innerModel.F() ends the call with error 393220 and the query's F() text, before
        // any UPDATE rewrite is tried.
        bool unsupported = innerModel.F();

        if (unsupported) {
          throw ExceptionFactory.r(
            new EvdeFen.Sql.ErrorRecord(
              393220, "Provider doesn't support query: " +
              query.F()));
        }
        else if (RequiresUpdateRewrite(statement)) {
          return
            TraceInvoker.Invoke(
              tracer,
              delegate {
                QueryBlock update = query.dB();
                tracer.WriteCategoryQuery(update, TraceCategory.JoinedUpdateInSet);

                return ExecuteJoinedUpdate(statement, update, parameters, depth);
              }
            );
        }
        else {
          return
            PushDown(
              statement,
              parameters,
              depth,
              false,
              "Query is not executed by ExecModel; pushing it down.",
              true);
        }
      }
    }

    private DataReaderWrapper WrapCursor(ISqlContext statement, DataReaderWrapper rows) {
      SourceItem source = statement.GetSelectSpec().k().B();
      // A missing source, or a negative value from source.P(), leaves the rows unwrapped.
      // Otherwise rows that implement IBitSet get a ScrollableCursor and all others a
      // BoundedCursor with that value.
      if (source == null) {
        return rows;
      }

      int limit = source.P();
      if (limit < 0) {
        return rows;
      }

      return rows is IBitSet ?
        (DataReaderWrapper)new ScrollableCursor((IBitSet)rows, limit) :
        new BoundedCursor(
          rows,
          limit
          );
    }

    private bool RequiresUpdateRewrite(ISqlContext statement) {
      // Only QueryBlock statements are candidates. Checking them calls EvaluateQuery, so this test
      // may trace an evaluation-time message too.
      if (!(statement.GetSelectSpec().k().j() is QueryBlock)) {
        return false;
      }

      EvaluationContext evaluation = EvaluateQuery(statement);
      ResultCode state = evaluation.GetState();
      // EMPTY and LOCAL_TABLES need no rewrite; any other state, MIXED included, sends the UPDATE
      // through ExecuteJoinedUpdate.
      switch (state) {
        case ResultCode.EMPTY:
        case ResultCode.LOCAL_TABLES:
          return false;
        default:
          return true;
      }
    }

    private bool CanDelegate(DbObject source) {
      // Binary-operator sources are never delegated, because CreateJoinOperator has dedicated
      // executors for them.
      return innerModel.j() is IConnectionFactory &&
        !(source is BinaryOperatorNode);
    }

    /// <summary>
    /// Initialize query command processors.
    /// </summary>
    private void RegisterProcessors() {
      // Without a config nothing can be registered, so the method returns quietly.
      if (config == null) {
        return;
      }

      // Passes 18 processor instances to config.yX, one call each, in the order written.
      config.yX(new ssO());
      config.yX(new ssi());
      config.yX(new ssa());
      config.yX(new ssf());
      config.yX(new ssT());
      config.yX(new ssK());
      config.yX(new ssY());
      config.yX(new ssH());
      config.yX(new ssX());
      config.yX(new ssB());
      config.yX(new ssD());
      config.yX(new ssl());
      config.yX(new ssv());
      config.yX(new ssw());
      config.yX(new sse());
      config.yX(new ssz());
      config.yX(new sMp());
      config.yX(new sMQ());
    }

    private ComparisonExpression BuildExpressionList(ISqlContext statement, JoinSource source, CommandParameters parameters, ValueParser2 parser) {
      // The sub-query becomes an executable child statement of the caller, so it inherits the
      // caller's tracer key through the config.
      ISqlContext subStatement =
        CreateExecutableStatement(
          statement,
          new QueryDefinition(source.q()),
          parameters,
          null
          );

      ValueList<SchemaNode> values = new ValueList<SchemaNode>();

      DataReaderWrapper rows = null;
      {
        ErrorSink tracer = GetStatementState(subStatement);

        System.Exception error = null;
        try {
          tracer.WriteCategory(statement, TraceCategory.SubqueryExecution);
          tracer.WriteTraceMessage(TraceMessage.ResolvingInSubQuery, TraceSeverity.Highlight);
          tracer.WriteTraceMessage(TraceMessage.ResolvingSubQuery.Append(source.q().ToString()), TraceSeverity.Normal);

          // Runs at depth 0 through the projection path. The first column of each row is formatted
          // by the parser and stored as a string literal.
          rows = this.ExecuteWithProjection(subStatement, parameters, 0);
          while (rows.TryMoveNext()) {
            string text = parser.FormatDateValue(rows.ReadValue(0));

            values.Add(
              new RowMatch(
                new LiteralValue(LiteralKind.STRING, text)));
          }
        }
        catch (System.Exception ex) {
          error = ex;
          throw;
        } finally {
          // The cursor is reset and the trace level closed even when execution throws, and the
          // captured error is passed to Close.
          if (rows != null) {
            rows.Reset();
          }

          tracer.Close(error, null);
        }
      }

      NamedReference list =
          new ArrayExpression(
            values.D(typeof (SchemaNode)));

      // The collected literals form an array expression paired with source.D() under
      // PROC_CALL_EXEC; ExecuteWithRetries uses this node to replace the sub-query.
      return new ComparisonExpression(source.D(), ComparisonOp.PROC_CALL_EXEC, list);
    }

    public ISqlContext CreateStatementFor(IOptions info) {
      // The inner model is asked first only when innerModel.x() is true. A null from it, or a
      // skipped call, falls back to a BoundRequest on this connection.
      ISqlContext result = innerModel.x() ? innerModel.CreateStatementFor(info) : null;
      if (result == null) {
        result = new BoundRequest(GetConnection(), info);
      }
      return result;
    }

    public ResultSet GetSourceCallback(ISqlContext statement) {
      ResultSet result = (innerModel.x() ? innerModel.GetSourceCallback(statement) : null);
      return result;
    }

    public NamedValues[] GetRegisteredFunctions() {
      NamedValues[] result = GetRegisteredFunctionsOverride();
      return result;
    }

    public SchemaInfo[] GetCursorMetaData(string name) {
      SchemaInfo[] result = GetCursorMetaDataOverride(name);
      return result;
    }

    public void FlushCache() {
      FlushCacheOverride();
    }

    public bool GetAutoCommit() {
      bool result = GetAutoCommitOverride();
      return result;
    }

    public void SetAutoCommit(bool value) {
      SetAutoCommitOverride(value);
    }

    public void BeginTransaction() {
      BeginTransactionOverride();
    }

    public void CommitTransaction() {
      CommitTransactionOverride();
    }

    public void RollbackTransaction() {
      RollbackTransactionOverride();
    }

    public int GetIsolationLevel() {
      int result = GetIsolationLevelOverride();
      return result;
    }

    public void SetIsolationLevel(int level) {
      SetIsolationLevelOverride(level);
    }

    public void KH() {
    }

    public TableInfo[] GetTables(
      string catalog,
      string schema,
      string table,
      string[] types
      ) {
      TableInfo[] result;
      // A dummy table name is answered locally with one table, without calling the overridable
      // lookup.
      if (DummyTableCursor.IsDummyName(table)) {
        TableInfo[] results = new TableInfo[1];
        results[0] = DummyTableCursor.GetDummyTable();
        result = results;
      }
      else {
        result = GetTablesOverride(catalog, schema, table, types);
      }
      return result;
    }

    public ColumnDescriptor[] GetColumns(
      string catalog,
      string schema,
      string table,
      string column
      ) {
      ColumnDescriptor[] result;
      // The dummy table's columns come from a fresh DummyTableCursor and not from the inner model.
      if (DummyTableCursor.IsDummyName(table)) {
        result = DummyTableCursor.CreateCursor().GetItems();
      }
      else {
        result = GetColumnsOverride(catalog, schema, table, column);
      }
      return result;
    }

    public FieldDescriptor[] GetPrimaryKeys(
      string catalog,
      string schema,
      string table
      ) {
      FieldDescriptor[] result = GetPrimaryKeysOverride(catalog, schema, table);
      return result;
    }

    public ServerDetails[] GetForeignKeys(
      string catalog,
      string schema,
      string table,
      int kind
      ) {
      ServerDetails[] result = GetForeignKeysOverride(catalog, schema, table, kind);
      return result;
    }

    public ConnectionSettings[] GetIndexes(
      string catalog,
      string schema,
      string table
      ) {
      ConnectionSettings[] result = GetIndexesOverride(catalog, schema, table);
      return result;
    }

    public ProcedureInfo[] GetProcedures(
      string catalog,
      string schema,
      string procedure
      ) {
      ProcedureInfo[] result = GetProceduresOverride(catalog, schema, procedure);
      return result;
    }

    public ParameterInfo2[] GetProcedureParameters(
      string catalog,
      string schema,
      string procedure
      ) {
      ParameterInfo2[] result = this.GetProcedureParametersOverride(catalog, schema, procedure);
      return result;
    }

    public ProcedureInfo[] GetFunctions(
      string catalog,
      string schema,
      string function
      ) {
      ProcedureInfo[] result = GetFunctionsOverride(catalog, schema, function);
      return result;
    }

    public ParameterInfo2[] GetFunctionParameters(
      string catalog,
      string schema,
      string function
      ) {
      ParameterInfo2[] result = GetFunctionParametersOverride(catalog, schema, function);
      return result;
    }

    public void CommitStatement(ISqlContext statement) {
      // The commit goes to the inner model only when innerModel.x() is true and flattening is
      // allowed. Otherwise the shared cancellation flag is cancelled, which also affects the join
      // operators this instance created.
      if (innerModel.x() && options.IsFlattenAllowed()) {
        innerModel.CommitStatement(statement);
      }
      else {
        GetTransactionLock().Cancel();
      }
    }

    protected CancellationFlag GetTransactionLock() {
      return cancellation;
    }
    protected virtual bool GetAutoCommitOverride() {
      // Each override below passes innerModel.x() and a message to sjY.r before forwarding; a
      // subclass that cannot rely on the inner model replaces these methods.
      sjY.r(innerModel.x(), "You should override the method: onGetAutoCommit");
      return innerModel.GetAutoCommit();
    }

    protected virtual void SetAutoCommitOverride(bool value) {
      sjY.r(innerModel.x(), "You should override the method: onSetAutoCommit");

      innerModel.SetAutoCommit(value);
    }

    protected virtual void BeginTransactionOverride() {
      sjY.r(innerModel.x(), "You should override the method: onBeginTransaction");
      innerModel.BeginTransaction();
    }

    protected virtual void CommitTransactionOverride() {
      sjY.r(innerModel.x(), "You should override the method: onCommitTransaction");

      innerModel.CommitTransaction();
    }

    protected virtual void RollbackTransactionOverride() {
      sjY.r(innerModel.x(), "You should override the method: onRollbackTransaction");

      innerModel.RollbackTransaction();
    }

    protected virtual int GetIsolationLevelOverride() {
      sjY.r(innerModel.x(), "You should override the method: onGetIsolationLevel");
      return innerModel.GetIsolationLevel();
    }

    protected virtual void SetIsolationLevelOverride(int level) {
      sjY.r(innerModel.x(), "You should override the method: onSetIsolationLevel");

      innerModel.SetIsolationLevel(level);
    }

    protected virtual TableInfo[] GetTablesOverride(
      string catalog,
      string schema,
      string table,
      string[] types) {
      sjY.r(innerModel.x(), "You should override the method: onGetTables");
      return innerModel.GetTables(catalog, schema, table, types);
    }

    protected virtual ColumnDescriptor[] GetColumnsOverride(
      string catalog,
      string schema,
      string table,
      string column) {
      sjY.r(innerModel.x(), "You should override the method: onGetColumns");
      return innerModel.GetColumns(catalog, schema, table, column);
    }

    protected virtual FieldDescriptor[] GetPrimaryKeysOverride(string catalog, string schema, string table) {
      sjY.r(innerModel.x(), "You should override the method: getPrimaryKeys");
      return innerModel.GetPrimaryKeys(catalog, schema, table);
    }

    protected ServerDetails[] GetForeignKeysOverride(string catalog, string schema, string table, int kind) {
      sjY.r(innerModel.x(), "You should override the method: getForeignKeys");
      return innerModel.GetForeignKeys(catalog, schema, table, kind);
    }

    protected ConnectionSettings[] GetIndexesOverride(
      string catalog,
      string schema,
      string table) {
      sjY.r(innerModel.x(), "You should override the method: onGetIndexes");
      return innerModel.GetIndexes(catalog, schema, table);
    }

    protected virtual ProcedureInfo[] GetProceduresOverride(
      string catalog,
      string schema,
      string procedure) {
      sjY.r(innerModel.x(), "You should override the method: onGetProcedures");
      return innerModel.GetProcedures(catalog, schema, procedure);
    }

    protected virtual ParameterInfo2[] GetProcedureParametersOverride(
      string catalog,
      string schema,
      string procedure) {
      sjY.r(innerModel.x(), "You should override the method: onGetProcedureParameters");
      return innerModel.GetProcedureParameters(catalog, schema, procedure);
    }

    protected virtual ProcedureInfo[] GetFunctionsOverride(
      string catalog,
      string schema,
      string function) {
      sjY.r(innerModel.x(), "You should override the method: onGetFunctions");
      return innerModel.GetFunctions(catalog, schema, function);
    }

    protected virtual ParameterInfo2[] GetFunctionParametersOverride(
      string catalog,
      string schema,
      string function) {
      sjY.r(innerModel.x(), "You should override the method: onGetFunctionParameters");
      return innerModel.GetFunctionParameters(catalog, schema, function);
    }

    public virtual NamedValues[] GetRegisteredFunctionsOverride() {
      NamedValues[] result = innerModel.GetRegisteredFunctions();
      return result;
    }

    public virtual SchemaInfo[] GetCursorMetaDataOverride(string name) {
      SchemaInfo[] result = innerModel.GetCursorMetaData(name);
      return result;
    }

    public virtual void FlushCacheOverride() {
      innerModel.FlushCache();
    }

    private bool IsTopExecutionModel() {
      // Starts at a fresh executor and walks GetSourceChain. The first ExecutionModel found
      // decides the result, true only when it is this instance, and a chain with no ExecutionModel
      // also counts as top.
      IDataSource source = CreateExecutor();

      while (source != null) {

        if (source is ExecutionModel) {
          return source == this;
        }

        source = source.GetSourceChain();
      }

      return true;
    }

    private static string GetMissingPageSizeText() {
      return "Connection property 'PageSize' is not initialized";
    }

    public static bool tracingEnabled = false;
    public static int generation = 0;

    /// <summary>
    /// Store of tracers by tracer id statement state key,
    /// so that the tracer can be referenced even if it is not
    /// passed in the call.
    /// </summary>
    private static LookupTable<string, ErrorSink> tracerStates = new LookupTable<string, ErrorSink>();

    public static bool skipMerging = false;
    public static bool legacyMode = false;

    sealed class ProviderSupportChecker {
      /// <summary>
      /// Compares the query's Y() value with OperationType.GENERATED_TEXT through Enum.CompareTo,
      /// so only an exact match counts.
      /// </summary>
      public static bool IsPassThroughQuery(IOptions info) {
        return ((System.Enum) info.k().Y()).CompareTo(OperationType.GENERATED_TEXT) == 0;
      }
    }

  }
}
