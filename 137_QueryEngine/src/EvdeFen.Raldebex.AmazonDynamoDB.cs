/*
 * Holds a fixed-size grid of string cells that is filled row by row and then handed to an owner, a
 * binder that splices formatted parameter values into SQL text, and the auto-cache query commands.
 * ExecuteCore in AutoCacheQuery tries several execution paths in a fixed order and falls back to
 * CreateBaseCommand, which AutoCacheSelect provides. PrepareQuery must run before ExecuteCore,
 * because it resolves Mode from 0 to 1 or 2, and only Mode 2 reaches the branch that caches every
 * referenced table and re-queries the cached copy. RewriteQuery and PrepareQuery in
 * AutoCacheSelect both change CurrentQuery in place before execution.
 */
using System;

namespace QueryEngine {
  /// <summary>
  /// Cells are stored row-major in one flat array. A row is opened with AddRow and then filled
  /// through SetCell, which always writes to the most recently added row.
  /// </summary>
  internal sealed class PageBuffer : IBatchWriter, IBatchInfo
  {
    public PageBuffer(IPageBufferOwner owner, string[] columnNames, int capacity)
    {
      this.owner = owner;
      this.columnNames = columnNames;
      this.capacity = capacity;
      // The array is sized once from capacity and the column count, for example capacity 100 with
      // 3 columns gives 300 slots; neither value changes later.
      this.cells = new string[capacity * this.GetColumnCount()];
    }

    public void AddRow()
    {
      // The check runs before the increment, so rowCount can reach capacity but never exceed it;
      // with capacity 0 the first call throws.
      if (this.rowCount >= this.capacity)
        throw ErrorFactory2.g("QueryPageBuffer", "Too many rows added to the page.", new object[0]);
      checked { ++this.rowCount; }
    }

    public void SetCell(int column, string value)
    {
      if (column < 0 || column >= this.GetColumnCount())
        throw ErrorFactory2.g("QueryPageBuffer", "Invalid column index", new object[0]);
      if (this.rowCount <= 0)
        throw ErrorFactory2.g("QueryPageBuffer", "Invalid row.", new object[0]);
      // Only the last added row is writable, so earlier rows cannot be changed after the next
      // AddRow.
      int num = checked(this.rowCount - 1);
      // Row-major index: with 3 columns, rowCount 2 and column 1, the slot is 1*3+1 = 4.
      this.cells[checked(num * this.GetColumnCount() + column)] = value;
    }

    public bool IsFull()
    {
      // Equality is enough because AddRow never lets rowCount pass capacity.
      return this.rowCount == this.capacity;
    }

    public void Reset()
    {
      this.rowCount = 0;
      // Clearing sets every slot back to null, so values from the previous page cannot leak into
      // rows that are added but never set; capacity and column names are kept.
      Array.Clear((Array) this.cells, 0, this.cells.Length);
    }

    public string[] GetColumnNames()
    {
      return this.columnNames;
    }

    public int GetColumnCount()
    {
      return this.columnNames.Length;
    }

    public int GetRowCount()
    {
      return this.rowCount;
    }

    /// <summary>
    /// Bounds are checked against rowCount rather than capacity, so unfilled rows cannot be read; a
    /// cell that was added but never set returns null.
    /// </summary>
    public string GetCell(int row, int column)
    {
      if (row < 0 || row >= this.rowCount)
        throw ErrorFactory2.g("QueryPageBuffer", "Invalid row index", new object[0]);
      if (column < 0 || column >= this.GetColumnCount())
        throw ErrorFactory2.g("QueryPageBuffer", "Invalid column index", new object[0]);
      return this.cells[checked(row * this.GetColumnCount() + column)];
    }

    public void Submit()
    {
      // The buffer passes itself to the owner and is not reset here, so its rows stay readable
      // until Reset is called.
      this.owner.EnqueueReady(this);
    }

    private IPageBufferOwner owner;
    private string[] cells;
    private int rowCount;
    private int capacity;
    private string[] columnNames;
  }

  /// <summary>
  /// Rewrites SQL text by replacing each parameter token with a literal value, producing a new
  /// string instead of a bound command.
  /// </summary>
  internal class SqlParameterBinder
  {
    public virtual string BindParameters(string query, ExecutionContext parameters)
    {
      SqlText queryTokenizer = new SqlText(query);
      SqlBuilder resultBuilder = new SqlBuilder();
      // Only "?" tokens advance this counter, so the first "?" looks up the parameter for position
      // 1 and the second for position 2, while named tokens leave it unchanged.
      int positionParamNumber = 1;
      // With null or zero parameters the query is returned unchanged and the tokenizer is never
      // run.
      if (parameters != null && parameters.fv() > 0)
      {
        while (!queryTokenizer.Y())
        {
          try
          {
            ParameterToken currentToken = queryTokenizer.R();
            if (currentToken.M())
            {
              string str = currentToken.ese;
              IParameterItem paramData = SqlParameterBinder.FindParameter(positionParamNumber, str, parameters);
              if (StringUtil.Ay("?", str))
                positionParamNumber++;
              int length = currentToken.ese.Length;
              string charsNonEscName = queryTokenizer.d();
              // The string from d() is copied from start 0 with its length reduced by the token's
              // length, for example a 12-character string and a 3-character token pass length 9.
              resultBuilder.Py(LikeMatcher.R(charsNonEscName, 0, checked(charsNonEscName.Length - length)));
              resultBuilder.Py(this.FormatValue(paramData));
              // A single space is added only when the query character at index S() is whitespace;
              // the length check keeps the index inside the query.
              if (resultBuilder.C() > 0 && queryTokenizer.S() < query.Length && char.IsWhiteSpace(query[queryTokenizer.S()]))
                resultBuilder.Py(" ");
              queryTokenizer.C();
            }
          }
          catch (Exception e)
          {
            // Every failure inside the loop, including the not-found error from FindParameter, is
            // rewrapped as a "Resolver" CdcException that keeps the original as its inner
            // exception.
            throw new CdcException("Resolver", e.Message, e);
          }
        }
        // Appends whatever d() returns once the loop ends, after the last token.
        resultBuilder.Py(queryTokenizer.d());
        return resultBuilder.ToString();
      }
      return query;
    }

    /// <summary>
    /// A null value becomes the bare keyword NULL. Values of quoted types are wrapped in single
    /// quotes with embedded quotes doubled, so O'Brien becomes 'O''Brien'. Any other value is
    /// inserted verbatim.
    /// </summary>
    protected internal virtual string FormatValue(IParameterItem parameter)
    {
      string value = parameter.O();
      if (value == null)
        return "NULL";
      if (!this.NeedsQuotes(parameter.A()))
        return value;
      // The initial capacity allows for the two surrounding quotes only; doubled quotes make the
      // builder grow past it.
      SqlBuilder valueBuilder = new SqlBuilder(checked(value.Length + 2));
      valueBuilder.Py("'");
      valueBuilder.Py(value.Replace("'", "''"));
      valueBuilder.Py("'");
      return valueBuilder.ToString();
    }

    protected internal bool NeedsQuotes(int dataType)
    {
      // Only the type codes 5, 6, 16 and 17 are quoted.
      switch (dataType)
      {
        case 5:
        case 6:
        case 16:
        case 17:
          return true;
        default:
          return false;
      }
    }

    /// <summary>
    /// Searches in two passes: first by name when a name is given, then by matching each
    /// parameter's name to the position written as a decimal string, for example position 2 against
    /// a parameter named "2". If neither pass finds a match, it throws.
    /// </summary>
    public static IParameterItem FindParameter(int position, string name, ExecutionContext parameters)
    {
      if (name != null)
      {
        IExpressionEnumerator<IParameterItem> enumerator = parameters.fr();
        try
        {
          while (enumerator.MoveNext())
          {
            IParameterItem current = enumerator.Current;
            string currentName = current.Q();
            bool nameHasPrefix = name.StartsWith("@");
            bool currentHasPrefix = currentName.StartsWith("@");
            // The "@" flags for both names are passed to StringUtil.Eu together with the names
            // themselves.
            if (StringUtil.Eu(name, nameHasPrefix, currentName, currentHasPrefix))
              return current;
          }
        }
        finally
        {
          // Each enumerator is disposed in finally, even when a match returns early from inside
          // the loop.
          if (enumerator != null)
            ((IDisposable) enumerator).Dispose();
        }
      }
      IExpressionEnumerator<IParameterItem> enumerator1 = parameters.fr();
      try
      {
        while (enumerator1.MoveNext())
        {
          IParameterItem current = enumerator1.Current;
          string currentName = current.Q();
          bool currentHasPrefix = currentName.StartsWith("@");
          if (StringUtil.Eu(currentName, currentHasPrefix, position.ToString(), false))
            return current;
        }
      }
      finally
      {
        if (enumerator1 != null)
          ((IDisposable) enumerator1).Dispose();
      }
      // The error message reports the position, even when the lookup also tried a name.
      throw new CdcException("Resolver", ErrorFactory2.x("Parameter {0} was not found in the parameter collection.", (object) position));
    }
  }

  /// <summary>
  /// Abstract command whose ExecuteCore picks one of several result sources; subclasses supply
  /// CreateBaseCommand as the final fallback.
  /// </summary>
  internal abstract class AutoCacheQuery : QueryCommandBase
  {
    protected internal abstract DataReader CreateBaseCommand();

    public void SetMode(int mode)
    {
      // Setting a nonzero mode before PrepareQuery runs keeps it from being overwritten there.
      this.Mode = mode;
    }

    protected internal override void PrepareSession()
    {
      // Bit 2 of GetRetryLimit() gates the connection checks: a value of 3 gives 3 & 2 = 2, so the
      // checks run, while a value of 1 gives 0 and the method returns at once.
      if ((this.GetRetryLimit() & 2) <= 0)
        return;
      // The null check comes first so that the following call on Connection cannot fail with a
      // null reference.
      if (this.Connection == null)
        throw ErrorFactory.CreateException(240);
      if (!this.Connection.U())
        throw ErrorFactory.CreateException(201);
    }

    protected internal override void ValidateQuery()
    {
      if (!this.Connection.bF())
        this.ApplyCatalogFilter();
    }

    protected internal override void PrepareQuery()
    {
      // Mode 0 is resolved to 2 only when Bp() is null and the session's "autocache" option is
      // true; in every other case it becomes 1.
      if (this.Mode == 0)
      {
        if (this.CurrentQuery.Bp() == null && this.Session.iK("autocache", false))
          this.Mode = 2;
        else
          this.Mode = 1;
      }
      if (this.CurrentQuery.S() != null && this.CurrentQuery.S().fJ() != null)
        new mim().Dl(this.CurrentQuery);
      // When ProviderInfo.I() is true the base preparation is skipped entirely.
      if (!this.ProviderInfo.I())
        base.PrepareQuery();
    }

    /// <summary>
    /// Paths are tried in this order: the schema-only branches, table-function queries,
    /// TransactionFlag, the direct mQc route, the auto-cache route when Mode is 2, and finally
    /// CreateBaseCommand.
    /// </summary>
    protected internal override DataReader ExecuteCore()
    {
      bool schemaOnly = PageOps.M(this.ExecutionMode);
      if (schemaOnly)
      {
        // If ExecuteStoredProcedure returns null, or the table function is not "ExecSp", control
        // falls through to the later paths instead of returning.
        if (AutoCacheQuery.HasTableFunction(this.CurrentQuery.S()))
        {
          if (this.CurrentQuery.S() != null && this.CurrentQuery.S().fu() != null && StringUtil.Ay("ExecSp", this.CurrentQuery.S().fu().A()))
          {
            DataReader ss = this.ExecuteStoredProcedure();
            if (ss != null)
              return ss;
          }
        }
        else if (!this.Session.iX((ConnectionOption) 144, false))
        {
          // When S().A() equals the empty string, every column must pass IdentifierValidator.WC.
          // The result then has zero columns, with option 127 set to "Disable".
          if (this.CurrentQuery.S() != null && this.CurrentQuery.S().A().Equals(""))
          {
            NodeList<Expression> objColumns = this.CurrentQuery.S().fJ();
            IExpressionEnumerator<Expression> enumerator1 = objColumns.fr();
            try
            {
              while (enumerator1.MoveNext())
              {
                if (!IdentifierValidator.WC(enumerator1.Current))
                  throw ErrorFactory2.g("Core", ErrorFactory2.x("The table name is not specified.", new object[0]), new object[0]);
              }
            }
            finally
            {
              if (enumerator1 != null)
                ((IDisposable) enumerator1).Dispose();
            }
            DataReader emptyResult = new QueryBuilder(this.Session, (ColumnAnalyzer) null).T(new IColumnInfo[0], new JsonColumnList<JsonArray>()).R();
            ConversionState conversionState = new ConversionState(this.Session, (ColumnAnalyzer) null, new IColumnInfo[0]);
            conversionState.H((ConnectionOption) 127, (object) "Disable");
            ConvertingResultSet convertingResult = new ConvertingResultSet(this.Session, this.CurrentQuery.U(), emptyResult);
            convertingResult.SetColumnResolver(new ColumnFactory(emptyResult.GetColumns()));
            convertingResult.SetConversionState(conversionState);
            convertingResult.SetUseAliases(false);
            convertingResult.Initialize();
            return (DataReader) convertingResult;
          }
          CommandParameter unionQry = this.CurrentQuery;
          mNO columnVisitor = new mNO(this.Session.iX((ConnectionOption) 54, false));
          // The visitor collects column information as the analyzer walks each column.
          columnVisitor.B(unionQry.U().fK());
          columnVisitor.U(this.Session.Dq("PseudoColumns"));
          NodeList<Expression> objColumns1 = unionQry.U().fJ();
          ColumnAnalyzer columnAnalyzer = this.GetMetadataReader(this.Session, unionQry.U());
          int index1 = 0;
          while (index1 < objColumns1.fv())
          {
            columnAnalyzer.EmitColumn(objColumns1.A(index1), (IColumnVisitor) columnVisitor);
            // A non-null value from the visitor's U() is thrown after each column, so the first
            // failing column stops the loop.
            if (columnVisitor.U() != null)
              throw columnVisitor.U();
            checked { ++index1; }
          }
          // Without a QualifiedName the result is built from the Connection; with one,
          // QueryBuilder.F also receives the name.
          if (this.QualifiedName == null)
            return new QueryBuilder(this.Connection, (ColumnAnalyzer) null).T(columnVisitor.M().p(), new JsonColumnList<JsonArray>()).R();
          return new QueryBuilder(this.Session, (ColumnAnalyzer) null).F(this.CurrentQuery, columnVisitor.M(), (ItemList<IDocumentNode>) null, this.QualifiedName);
        }
      }
      if (!this.ProviderInfo.I() && AutoCacheQuery.IsTableFunctionQuery(this.CurrentQuery))
      {
        // A new DbQueryBuilder is created for each call, and the prepared Statement is stored on
        // the command before execution.
        IExecutionSource commandSource = new DbQueryBuilder(this.Connection, this.Session.Dr());
        this.Statement = commandSource.Prepare(new DbRequest(this.CurrentQuery, this.GetPosition(), (string) null, (string) null));
        return commandSource.ExecuteReader(this.Statement, this.Parameters, this.GetFlags());
      }
      if (this.TransactionFlag)
      {
        // GetTargetTable calls GetColumnDefinitions first, and RowListResultSet starts with an
        // empty item list and is initialized with ColumnDefinitions.
        CommandParameter targetQuery = this.GetTargetTable();
        RowListResultSet rowListResult = new RowListResultSet(this.Session, targetQuery.U(), new ItemList<IDocumentNode>());
        rowListResult.Initialize(this.ColumnDefinitions);
        return new QueryBuilder(this.Session, rowListResult).F(new ExpressionConverter(), targetQuery.U(), true).R();
      }
      string userViewsSchemaName = this.Connection.Dq("UserViewsSchemaName");
      // Falls back to "UserViews" when StringUtil.wF accepts the configured value.
      if (StringUtil.wF(userViewsSchemaName))
        userViewsSchemaName = "UserViews";
      AutoCacheQuery.UserViewSchemaFilter userViewFilter = new AutoCacheQuery.UserViewSchemaFilter(userViewsSchemaName);
      // The filter visits every table in the query and records whether any of them sits in that
      // schema; a match blocks the auto-cache branch below.
      userViewFilter.VisitNode(this.CurrentQuery);
      // If this condition holds but U() is an IAliasedSource, neither branch returns, and
      // execution ends in CreateBaseCommand.
      if (!this.ProviderInfo.I() && !this.Session.iX((ConnectionOption) 142, false) && this.CurrentQuery.S() != null && (this.CurrentQuery.S().fu() == null || IdentifierValidator.g(this.CurrentQuery.S().fu().A())))
      {
        if (!(this.CurrentQuery.U() is IAliasedSource))
          return new mQc(this.Session, (ColumnAnalyzer) null).W(this.CurrentQuery);
      }
      else if (!schemaOnly && !userViewFilter.IsMatched() && this.Mode == 2)
      {
        NodeList<TableInfo> objCachedUsedTables;
        try
        {
          // Every referenced table is cached before the query runs, and any failure is reported
          // with the AutoCache message and the original exception text.
          objCachedUsedTables = IdentifierValidator.x(this.CurrentQuery.U());
          int index = 0;
          while (index < objCachedUsedTables.fv())
          {
            this.CacheTable(objCachedUsedTables.A(index));
            checked { ++index; }
          }
        }
        catch (Exception ex)
        {
          throw ErrorFactory2.g("QueryStatement", "AutoCache execution failed. Please delete the cache data or disable AutoCache and try again. Error:{0}", ex, new object[1]
          {
            (object) StringUtil.jE(ex)
          });
        }
        SchemaQueryCommand objUnionQuery = new SchemaQueryCommand();
        // The cached query is run from the value returned by fq() rather than from CurrentQuery
        // itself.
        CommandParameter origQry = (CommandParameter) this.CurrentQuery.fq();
        ulA objDataconfshelper = ulA.M(this.Session.DP(), (Expression) null, (NodeList<IColumnInfo>) null);
        NodeList<TableInfo> objTablesToApply = objCachedUsedTables;
        int minLength = objTablesToApply.fv();
        SyncHashtable<string, string> objTabApplyBKETCombined = new SyncHashtable<string, string>();
        SyncHashtable<string, IColumnInfo> objSpFlgsOrigColsBKET = new SyncHashtable<string, IColumnInfo>();
        usO objCachedPersistCols = new usO();
        int index1 = 0;
        while (index1 < minLength)
        {
          TableInfo sourceTableAcObj = objTablesToApply.A(index1);
          ColumnMetadataCollection objDestTableAcBKSchema = DbUtilities.CreateTableInfo((IResultSource) this.Session, sourceTableAcObj.I(), sourceTableAcObj.V(), sourceTableAcObj.A());
          int objDestTableBKColCntDef = objDestTableAcBKSchema.g();
          int index2 = 0;
          while (index2 < objDestTableBKColCntDef)
          {
            IColumnInfo destTableBKSchemColumn = objDestTableAcBKSchema.S(index2);
            // Gzs.Q yields the combined column name for this table and column from the settings
            // read from ulA.
            string strCombinedTabBKETColumn = Gzs.Q(objTabApplyBKETCombined, sourceTableAcObj, destTableBKSchemColumn.mf(), objDataconfshelper.ewg, !objDataconfshelper.K);
            // The key joins the table's g() value with the column name in brackets, so "T" and
            // "Id" give "T[Id]" before StringUtil.mU is applied.
            string strMatchKey = StringUtil.mU(sourceTableAcObj.g() + "[" + destTableBKSchemColumn.mf() + "]");
            objTabApplyBKETCombined.Put(strMatchKey, strCombinedTabBKETColumn);
            // The second map lets each result column, keyed by its combined name, be traced back
            // to the schema column it came from.
            objSpFlgsOrigColsBKET.Put(strCombinedTabBKETColumn, destTableBKSchemColumn);
            objCachedPersistCols.O(sourceTableAcObj.I(), sourceTableAcObj.V(), sourceTableAcObj.A(), destTableBKSchemColumn.mf());
            objCachedPersistCols.M(sourceTableAcObj.I(), sourceTableAcObj.V(), sourceTableAcObj.A(), destTableBKSchemColumn.mf(), strCombinedTabBKETColumn);
            checked { ++index2; }
          }
          checked { ++index1; }
        }
        objCachedPersistCols.Dl(origQry);
        uGe caches = new uGe();
        caches.V(1);
        caches.Dl(origQry);
        ((QueryCommandBase) objUnionQuery).Initialize(this.Connection);
        objUnionQuery.SetQuery(origQry);
        objUnionQuery.SetPosition(1);
        objUnionQuery.RefreshResultName();
        objUnionQuery.SetCommandBuilder(this.Session.Dc(false));
        DataReader caps = objUnionQuery.Execute(this.Parameters);
        IColumnInfo[] destSchemaCols = caps.GetColumns();
        IColumnInfo[] arOrderCols = new IColumnInfo[destSchemaCols.Length];
        CommandParameter qryAfterOrderByMoved = this.CurrentQuery;
        if (this.CurrentQuery.S() != null && this.CurrentQuery.S().V())
          qryAfterOrderByMoved = QueryTreeRewriter2.ApplyRootFilter(this.CurrentQuery, this);
        NodeList<Expression> origQryCol = qryAfterOrderByMoved.U().fJ();
        int index3 = 0;
        // Result columns and query columns are paired by index, so the query must have at least as
        // many select columns as the result.
        while (index3 < destSchemaCols.Length)
        {
          Expression qryColumnOrig = origQryCol.A(index3);
          IColumnInfo destSchemaCol = destSchemaCols[index3];
          IColumnInfo sourceSchemElOrUnionBK = objSpFlgsOrigColsBKET.Get(destSchemaCol.mf());
          // A result column with no known source gets null table names and keeps the result's own
          // column info.
          if (sourceSchemElOrUnionBK == null)
          {
            string strOrigColNameQueried = qryColumnOrig.ma() ? qryColumnOrig.n() : qryColumnOrig.e();
            arOrderCols[index3] = ColumnDefinition3.G(index3, (string) null, (string) null, qryColumnOrig.e(), strOrigColNameQueried, destSchemaCol);
          }
          else
          {
            string strOrigColNameQueried = qryColumnOrig.ma() ? qryColumnOrig.n() : qryColumnOrig.e();
            // The table name is taken from the query column's fv() when present, and otherwise
            // from the source column's mc().
            string strOrigSourceTabNameQueried1 = qryColumnOrig.fv() == null ? sourceSchemElOrUnionBK.mc() : qryColumnOrig.fv().C();
            arOrderCols[index3] = ColumnDefinition3.G(index3, sourceSchemElOrUnionBK.mc(), strOrigSourceTabNameQueried1, qryColumnOrig.e(), strOrigColNameQueried, sourceSchemElOrUnionBK);
          }
          checked { ++index3; }
        }
        // Wraps the cached result so that its columns carry the names and tables the user's query
        // asked for.
        return (DataReader) new ColumnDefinedResultSet(this.Session, caps, arOrderCols);
      }
      return this.CreateBaseCommand();
    }

    public override void BuildSelectColumns(CommandParameter query)
    {
      base.BuildSelectColumns(query);
    }

    /// <summary>
    /// Builds a one-table plan for the given table and runs it through a ReplicateCommand on the
    /// same Connection.
    /// </summary>
    private void CacheTable(TableInfo table)
    {
      SqlDialect objUAParams = SqlDialect.U();
      QueryPlan infoUA = new QueryPlan((EmptyDialect) null);
      infoUA.KP(table);
      objUAParams.n(infoUA);
      ReplicateCommand objAutoCacheQUARY = new ReplicateCommand(false);
      objAutoCacheQUARY.Initialize(this.Connection);
      objAutoCacheQUARY.SetQuery(CommandParameter.A(objUAParams.C()));
      objAutoCacheQUARY.SetPosition(1);
      objAutoCacheQUARY.RefreshResultName();
      ColumnRef[] arrCacheMatches = this.Connection.W(table.I(), table.V(), table.A());
      // When the connection's W() returns no entries for the table, options.ewh is set to true.
      if (arrCacheMatches.Length == 0 && objAutoCacheQUARY.options != null)
        objAutoCacheQUARY.options.ewh = true;
      // Reads "CacheTolerance" from the session, defaulting to 600 when the option is absent.
      objAutoCacheQUARY.CacheTolerance = this.Session.ic("CacheTolerance", 600);
      // ewc and ewd are filled from the session only when StringUtil.wF accepts their current
      // value, so values already set are kept.
      if (objAutoCacheQUARY.options != null && StringUtil.wF(objAutoCacheQUARY.options.ewc))
        objAutoCacheQUARY.options.ewc = this.Session.Dv().I();
      if (objAutoCacheQUARY.options != null && StringUtil.wF(objAutoCacheQUARY.options.ewd))
        objAutoCacheQUARY.options.ewd = this.Session.Dv().H();
      objAutoCacheQUARY.Execute(new ExecutionContext());
    }

    protected internal CommandParameter GetTargetTable()
    {
      return this.ResolveTargetTable((string) null);
    }

    protected internal CommandParameter ResolveTargetTable(string tableName)
    {
      // Called for its effect on the command's column definitions before the query is chosen.
      this.GetColumnDefinitions();
      CommandParameter objNewQry = this.CurrentQuery;
      // The root filter is applied only when S().V() is true; otherwise the current query is
      // returned as is.
      if (this.CurrentQuery.S() != null && this.CurrentQuery.S().V())
        objNewQry = QueryTreeRewriter2.ApplyRootFilter(this.CurrentQuery, this);
      return objNewQry;
    }

    private DataReader ExecuteStoredProcedure()
    {
      if (this.CurrentQuery.S() != null)
      {
        ColumnSet columns = this.CurrentQuery.S();
        TableInfo table = columns.fu();
        if (table != null && table.IA())
        {
          if (StringUtil.Ay("ExecSp", table.A()))
          {
            // The first argument of the "ExecSp" table function becomes QualifiedName; a call with
            // no arguments throws.
            NodeList<Expr> parameters = table.B().M();
            if (parameters != null && parameters.fv() > 0)
              this.QualifiedName = mDW.Kq(parameters.A(0));
            else
              throw ErrorFactory2.g("ExecSP", "There are no parameters specified in the ExecSP TableValueFunction.", new object[0]);
          }
        }
      }
      // Runs with the existing QualifiedName when the query is not an "ExecSp" call.
      return mDW.F(this.Connection, this.CurrentQuery, this.QualifiedName);
    }

    private static bool HasTableFunction(ColumnSet columns)
    {
      if (columns != null)
      {
        TableInfo table = columns.fu();
        if (table != null)
        {
          // When table.IN() is true the answer comes from recursing into table.L(), and IA() is
          // not checked for that table.
          if (table.IN())
            return AutoCacheQuery.HasTableFunction(table.L());
          if (table.IA())
            return true;
        }
      }
      return false;
    }

    /// <summary>
    /// Unlike HasTableFunction, only the top-level table is examined, with no recursion through
    /// L().
    /// </summary>
    private static bool IsTableFunctionQuery(CommandParameter query)
    {
      if (query.S() != null)
      {
        ColumnSet columns = query.S();
        TableInfo table = columns.fu();
        if (table != null && table.IA())
          return true;
      }
      return false;
    }

    /// <summary>
    /// 0 means undecided until PrepareQuery sets it to 1 or 2; 2 enables the auto-cache branch of
    /// ExecuteCore.
    /// </summary>
    protected internal int Mode;

    /// <summary>
    /// Rewriter that changes nothing itself and only records whether any visited table's schema
    /// equals the given name.
    /// </summary>
    internal sealed class UserViewSchemaFilter : QueryTreeRewriter
    {
      public UserViewSchemaFilter(string schemaName)
      {
        this.schemaName = schemaName;
        this.matched = false;
      }

      public bool IsMatched()
      {
        return this.matched;
      }

      protected override TableInfo Rewrite(TableInfo table)
      {
        // Once set, matched stays true for the rest of the walk.
        if (StringUtil.Ay(table.V(), this.schemaName))
          this.matched = true;
        // Calling the base rewrite keeps the traversal going and leaves the table unchanged.
        return base.Rewrite(table);
      }

      private bool matched;
      private string schemaName;
    }
  }

  internal class AutoCacheSelect : AutoCacheQuery
  {
    protected internal override void PrepareQuery()
    {
      base.PrepareQuery();
      // Returns early when ProviderInfo.I() is true or when all six clauses are null.
      if (this.ProviderInfo.I() || this.CurrentQuery.S() == null && this.CurrentQuery.z() == null && this.CurrentQuery.BB() == null && this.CurrentQuery.Q() == null && this.CurrentQuery.BJ() == null && this.CurrentQuery.Bp() == null)
        return;
      new QueryRewriter(this.Session).VisitNode(this.CurrentQuery);
      SyncHashtable<string, ColumnMetadataCollection> usedTable2OrigColsMapper = new SyncHashtable<string, ColumnMetadataCollection>();
      IExecutionSource builder = this.GetCommandFactory();
      // Walks the chain of command factories through GetInnerLayer and stops at the first
      // ColumnResolver layer, but builds a new ColumnResolver instead of using that layer.
      while (builder != null)
      {
        if (builder is ColumnResolver)
        {
          try
          {
            ColumnResolver schemaInqrBldr = new ColumnResolver(this.Session, (ColumnAnalyzer) null);
            NodeList<TableInfo> objUsedTables = IdentifierValidator.x(this.CurrentQuery.U());
            if (objUsedTables != null)
            {
              IExpressionEnumerator<TableInfo> enumerator = objUsedTables.fr();
              try
              {
                while (enumerator.MoveNext())
                {
                  TableInfo tableSource = enumerator.Current;
                  // Column metadata is keyed by the table's A() value, so two tables with the same
                  // A() keep only the later entry.
                  IColumnInfo[] cols = schemaInqrBldr.GetProcedures(tableSource.I(), tableSource.V(), tableSource.A(), (string) null);
                  if (cols != null)
                    usedTable2OrigColsMapper.Put(tableSource.A(), new ColumnMetadataCollection(cols));
                }
              }
              finally
              {
                if (enumerator != null)
                  ((IDisposable) enumerator).Dispose();
              }
            }
          }
          catch (Exception)
          {
          }
          break;
        }
        builder = builder.GetInnerLayer();
      }
      new PseudoColumnMarker(this.Session, usedTable2OrigColsMapper).VisitNode(this.CurrentQuery);
    }

    protected internal override DataReader WrapResult(DataReader result)
    {
      result = base.WrapResult(result);
      IdentityLog objBuildInfo = this.Session.ql();
      // Records the result in the session's ql() log after the base wrapping has been applied.
      objBuildInfo.Q(this.QualifiedName, this.CurrentQuery, result);
      return result;
    }

    protected internal override DataReader CreateBaseCommand()
    {
      int flags = this.GetFlags();
      IExecutionSource commandSource = this.GetCommandFactory();
      // The existing Statement is reused only when a prepared handle exists and its query text
      // matches the current query text exactly, compared ordinally.
      if (this.Statement != null && this.PreparedHandle != null && String.Equals(this.Statement.qX().C().M(), this.CurrentQuery.M(), StringComparison.Ordinal))
        return commandSource.ExecuteReader(this.Statement, this.Parameters, flags);
      DbRequest request = new DbRequest(this.CurrentQuery, this.GetPosition(), (string) null, (string) null);
      // When option 49 is on, the binder is attached to the request under the key "DataMetadata".
      if (this.Connection.iX((ConnectionOption) 49, false))
      {
        SyncHashtable<string, object> metaDataMem = new SyncHashtable<string, object>();
        metaDataMem.Put("DataMetadata", (object) this.GetBinder());
        request.W(metaDataMem);
      }
      this.Statement = this.CreateStatement(commandSource, request);
      return commandSource.ExecuteReader(this.Statement, this.Parameters, flags);
    }

    /// <summary>
    /// Returns true when any step changed the query. The base RewriteQuery always runs at the end,
    /// because |= does not short-circuit.
    /// </summary>
    public override bool RewriteQuery()
    {
      bool rv = false;
      if (this.CurrentQuery.S() != null)
        IdentifierValidator.e(this.CurrentQuery.S());
      DbObject origU = this.CurrentQuery.U();
      this.BuildSelectColumns(this.CurrentQuery);
      // The root filter is applied only when QualifiedName is present and nonempty, its IA() is
      // false, option 50 is on and ProviderInfo.I() is false.
      if (this.QualifiedName != null && !StringUtil.wF(this.QualifiedName.A()) && (!this.QualifiedName.IA() && this.Session.iX((ConnectionOption) 50, false)) && !this.ProviderInfo.I())
      {
        CommandParameter updatedQry = QueryTreeRewriter2.ApplyRootFilter(this.CurrentQuery, this);
        if (!updatedQry.Equals((object) this.CurrentQuery))
        {
          rv = true;
          this.ReplaceQuery(updatedQry);
        }
      }
      if (this.UsesMarker())
      {
        MarkerStyle asoFields = this.CurrentQuery.S().fw().fr();
        // For the marker kind 3, B(true) decides the outcome: false switches to execution mode 2,
        // true clears the column set with Kr(null) and reports a change.
        if (asoFields.U() == (DataKind) 3)
        {
          bool updateStoreProcExe = asoFields.B(true);
          if (!updateStoreProcExe)
          {
            this.ExecutionMode = 2;
          }
          else
          {
            this.CurrentQuery.S().Kr((ColumnSet) null);
            this.ReplaceQuery(this.CurrentQuery);
            rv = true;
          }
        }
      }
      // A column set whose L() is 0 also forces execution mode 2.
      if (this.CurrentQuery.S() != null && this.CurrentQuery.S().L() == 0)
        this.ExecutionMode = 2;
      // A reference comparison detects whether U() was replaced by any step above, in which case
      // the bindings are reapplied.
      if ((object) origU != (object) this.CurrentQuery.U())
      {
        this.ApplyBindings();
        rv = true;
      }
      rv |= base.RewriteQuery();
      return rv;
    }

    public override bool SupportsNamedParameters()
    {
      // Mirrors the condition ExecuteCore uses for the mQc route: returns true when the provider,
      // option 142 or a missing column set applies, and otherwise only when the table exists and
      // IdentifierValidator.g rejects its name.
      if (this.ProviderInfo.I() || this.Session.iX((ConnectionOption) 142, false) || this.CurrentQuery.S() == null)
        return true;
      TableInfo tablename = this.CurrentQuery.S().fu();
      return tablename != null && !IdentifierValidator.g(tablename.A());
    }

    private bool UsesMarker()
    {
      // Option 9 defaults to true, so the marker is checked unless it is explicitly disabled.
      if (!this.Session.iX((ConnectionOption) 9, true))
        return false;
      ColumnSet asoQry = this.CurrentQuery.S();
      if (asoQry != null && asoQry.fw() != null)
      {
        // Returns false when the table's z() reports IA(), whatever fX() would return.
        if (asoQry.fu() != null && asoQry.fu().z() != null && asoQry.fu().z().IA())
          return false;
        return asoQry.fw().fX();
      }
      return false;
    }
  }
}
