/*
 * Runs an UPDATE statement by one of three strategies that ResolveBatchMode numbers 0, 1 and 2,
 * and ExecuteCore dispatches on batchMode. Mode 0 sends the statement as prepared. Any other mode
 * first runs a selection that returns the rows to change. Mode 1 then stages those rows in a bulk
 * table and issues a single statement built by BuildInsertSelectSql, while other modes issue one
 * statement per row with a WHERE built from that row's values. When a SET right-hand side is a
 * ColumnExpression or AggregateTerm, usesExpressionValues sends both strategies to variants that
 * also read those referenced values from the selection. In this class batchMode is assigned only
 * in PrepareQuery, through DetermineBatchMode, and usesExpressionValues is set only inside
 * ResolveBatchMode.
 */
using System;
using System.Data;

namespace QueryEngine {
  ///<summary>
  ///UpdateCommand provides the ability to execute UPDATE SQL statement against the 
  ///data store.
  ///</summary>
  internal class UpdateCommand : InsertCommand   
    {
    /// <summary>
    /// Becomes true in ResolveBatchMode when any SET item's fG() is a ColumnExpression or
    /// AggregateTerm, and nothing in this class sets it back to false. ExecuteCore reads it to
    /// choose between the referenced-column selection and the plain key selection.
    /// </summary>
    private bool usesExpressionValues;

    public UpdateCommand()
    	: base()
      {
      // ExecuteSingularUpdate reads the text of the option named here and compares it with "BULK"
      // when it decides whether a single staged row still goes through the bulk statement.
      BatchOption = ConnectionOption.UpdateBatchMode;
      }

    /// <summary>
    /// Mode 0 returns ExecuteStatement's reader directly. Otherwise a selection reader is produced
    /// first and handed to one of four executors: mode 1 goes to a bulk-table executor and any
    /// other value goes to a per-row executor. The executors consume the reader's rows before
    /// returning, and the finally closes it afterwards, including when an executor throws.
    /// </summary>
    protected internal override DataReader ExecuteCore() {
      bool matched = (batchMode == 0);
      if (matched)
        {
        return ExecuteStatement();
        }

      DataReader gxtResult = null;
      try {
        if (usesExpressionValues)
          {
          // The referenced-column selection puts the SET source values first and the Xy() columns
          // after them. Both executors below index row values by that order.
          gxtResult = ExecuteReferencedColumnSelection();
          matched = (batchMode == 1);
          if (matched)
            {
            return ExecuteIndividualizedUpdates(gxtResult);
            }
          // Null means there is no pre-read row, so every row comes from the reader.
          return ExecuteIndividualUpdates(gxtResult, null);
          }

        gxtResult = ExecuteKeySelection();
        matched = (batchMode == 1);
        if (matched)
          {
          return ExecuteSingularUpdate(gxtResult);
          }
        // Null firstRow: all rows are read from gxtResult inside the executor.
        return ExecuteUpdateForMultipleRows(gxtResult, null);

      } finally {
        if (gxtResult != null)
          {
          gxtResult.Close();
          }
        }
      }

    protected internal override void ValidateQuery()
    {
      // The inherited checks run first. The UPDATE-specific rejection below applies only when
      // caching is on, the provider lacks feature P and BB() is non-null.
      base.ValidateQuery();
      if (this.CacheEnabled && !this.Connection.HasProviderFlag(ProviderFeature.P) && this.CurrentQuery.BB() != null)
        {
        throw ErrorFactory2.g("UpdateStatement", "The provider does not allow the \"{0}\" operation.", new object[]{"UPDATE"});
        }
      }

    /// <summary>
    /// All checks and the batchMode choice happen only when GetAutoCommitSetting returns false.
    /// Otherwise the method does nothing, and batchMode keeps whatever value it already had.
    /// </summary>
    protected internal override void PrepareQuery()
    {
      if (!this.Connection.GetAutoCommitSetting())
        {
        base.ApplyBindings();

        // After a successful rewrite, QualifiedName is refreshed from GetResultName. Every builder
        // and executor below reads QualifiedName, so they see the post-rewrite name.
        if (this.RewriteQuery())
          {
          this.QualifiedName = GetResultName();
              
          }
        // Column metadata is fetched once for U() and cached in ColumnDefinitions. CheckSetColumns
        // and CheckIdentityColumns look tables up in it by lowercased name.
        if (null == base.ColumnDefinitions)
          {
          base.ColumnDefinitions = this.Connection.GetViewStores(CurrentQuery.U());
          }
   
        UpdateCommand.CheckSetColumns(this.Connection, CurrentQuery.BB(), base.ColumnDefinitions);
        if (this.AutoClose)
          {
          ValidateNotView();
          }
        // Type validation is opt-in: the StrictColumnTypes option defaults to false when it is
        // absent.
        if (this.Connection.GetOptionBool(ConnectionOption.StrictColumnTypes, false))
          {
          InsertCommand.ValidateColumnTypes(CurrentQuery.BB(), MapParameterValues(GetBinder()));
          }
        
        // The option defaults to true, and in that case batchMode is chosen here. When the option
        // is false, the WHERE goes through the Gvr validator instead, and this method leaves
        // batchMode unchanged.
        bool allowNonKeyColumnsInWhereClause = this.Connection.GetBoolOption("AllowNonKeyColumnInWhereClause", true);
        
        if (!allowNonKeyColumnsInWhereClause)
        {
          // Get the table for this update.
          if (base.ColumnDefinitions == null)
            {
            base.ColumnDefinitions = this.Connection.GetViewStores(CurrentQuery.U());
            }
          
          Gvr validator = new Gvr(base.ColumnDefinitions, this.GetResultName(), true);
          // When Dl returns true, the current query is passed to ReplaceQuery, so later steps see
          // the replaced query.
          if (validator.Dl(this.CurrentQuery))
            {
            ReplaceQuery(this.CurrentQuery);
            }
        }
        else
        {
          this.batchMode = this.DetermineBatchMode();
        }

        }

      }

    public override bool RewriteQuery()
    {
      bool returnValue;
      returnValue = base.RewriteQuery();
      return returnValue;
    }

    public override void BuildSelectColumns(CommandParameter argumentValue)
    {
      base.BuildSelectColumns(argumentValue);
    }

    /// <summary>
    /// True only when the whole chain CurrentQuery, BB() and V() is non-null. GetConnectionHandle
    /// tests the same chain, so the two methods agree on when a handle exists.
    /// </summary>
    protected internal override bool HasConnection()
    {
      bool returnValue = this.CurrentQuery != null && this.CurrentQuery.BB() != null && this.CurrentQuery.BB().V() != null;
      return returnValue;
    }

    /// <summary>
    /// Returns fu() of the V() node, or null as soon as any link in the CurrentQuery, BB() and V()
    /// chain is null.
    /// </summary>
    protected internal override TableInfo GetConnectionHandle()
    {
      TableInfo returnValue;
      if(this.CurrentQuery != null && this.CurrentQuery.BB() != null && this.CurrentQuery.BB().V() != null)
      {
        ColumnSet setStatement = this.CurrentQuery.BB().V();
        returnValue = setStatement.fu();
      }
      else
      {
        returnValue = null;
      }
      return returnValue;
    }

    protected internal override bool IsBulkInsert()
    {
      // True when ProcessingMode passes the Ay check against "General", or when the query options
      // for U() pass the AH check for "BULK_UPDATE". ResolveBatchMode has already handled the
      // "General" case before calling here, so there only the BULK_UPDATE side can make this true.
      bool retval = StringUtil.Ay("General", Connection.GetOptionText(ConnectionOption.ProcessingMode)) || StringUtil.AH(Connection.GetQueryOptions(this.CurrentQuery.U()), "BULK_UPDATE");
      return retval;
    }

    /// <summary>
    /// The column list is mm(setColumns) followed by one bracketed name per column, using mu() or,
    /// when wF says mu() is empty, mf(). The same list appears both as the target column list and
    /// as the SELECT list. For example, columns with mu() Id and Name give the list mm-output + ",
    /// [Id], [Name]", which is then used in "UPDATE t (list) (SELECT list FROM source)".
    /// </summary>
    protected internal override string BuildInsertSelectSql(NodeList<Expression> setColumns, IColumnInfo[] columns)
    {
      SqlDialect bdm = SqlDialect.U();
      string sqlTable = bdm.mm(setColumns);
      SqlBuilder yStringBuilder = new SqlBuilder(sqlTable);
      foreach(IColumnInfo column in columns)
      {
        yStringBuilder.Py(", [").Py(!StringUtil.wF(column.mu()) ? column.mu() : column.mf()).Py("]");
      }
      sqlTable = yStringBuilder.ToString();
      // The builder is reused for the full statement after W(0). sqlTable already holds the
      // finished column list, so that list is kept.
      yStringBuilder.W(0);
      string parent = bdm.mI(this.QualifiedName);
      // The FROM source is mI of IdentifierValidator.k(QualifiedName), not QualifiedName itself.
      yStringBuilder.Py("UPDATE ").Py(parent).Py(" (").Py(sqlTable).Py(") (SELECT ").Py(sqlTable).Py(" FROM ").Py(bdm.mI(IdentifierValidator.k(this.QualifiedName))).Py(")");
      string sql = yStringBuilder.ToString();
      return sql;
    }

    /// <summary>
    /// The result drives ExecuteCore. 0 runs the statement unchanged, 1 selects then stages the
    /// rows in a bulk table, and 2 selects then updates row by row. The checks run in order, and
    /// the first one that yields 0 ends the decision.
    /// </summary>
    protected internal override int ResolveBatchMode(IConnectionSource columns, DbObject restriction)
    {
    int returnValue;
      
    // Without a usable QualifiedName (null, or an A() that wF reports as empty), the selection
    // paths cannot name their table, so the statement runs directly.
    bool result = this.QualifiedName != null && !StringUtil.wF(this.QualifiedName.A());
    if(!result)
    {
    returnValue = 0;
    }
    else if(Connection.GetOptionBool(ConnectionOption.BindInClause, false)
        && (Connection.IsProviderFeature("in") || !this.IsBindableInCondition(restriction.fw())))
    {
      returnValue = 0;
    }
    else
    {
      ITransactionState queryConfiguration = Connection.CreateCommandBuilder().wE(new DbRequest(this.CurrentQuery, this.Position, null, null));
      // A None state from the command builder's evaluation of this query also means the statement
      // runs directly.
      if(EvaluationMode.None == queryConfiguration.GetState())
      {
        returnValue = 0;
      }
      else
      {
      DeleteStatement2 updateStatement = this.CurrentQuery.BB();
      if(updateStatement != null)
      {
        NodeList<Expression> setExpressions = updateStatement.fJ();
        
        if(setExpressions != null)
        {
          // The scan stops at the first SET item whose fG() is a ColumnExpression or
          // AggregateTerm. One such item is enough to route execution to the referenced-column
          // variants.
          for(int setColumnCount = 0; setColumnCount < setExpressions.fv(); setColumnCount++)
          {
            Expression setExpression = setExpressions.A(setColumnCount);
            Expr rightChild = setExpression.fG();
            if((rightChild is ColumnExpression) || (rightChild is AggregateTerm))
            {
              this.usesExpressionValues = true;
              break;
            }
          }
        }
      }
      // keyFields collects columns with Xy() true. nonKeyFields collects the other columns whose
      // ValidInWhereMarker metadata, read through Ax with false as the fallback, is true. All
      // remaining columns are ignored by MatchesKeyRestriction.
      NodeList<Expression> keyFields = new NodeList<Expression>();
      NodeList<Expression> nonKeyFields = new NodeList<Expression>();
      IColumnInfo[] columnsInfo = this.MapParameterValues(columns);
      foreach(IColumnInfo column in columnsInfo)
      {
        string columnName = column.mf();
        bool allowNullValues = StringUtil.Ax(column.cD(UpdateCommand.ValidInWhereMarker), false);
        if(column.Xy())
        {
          keyFields.Add(new ColumnExpression(columnName, columnName));
        }
        else if(allowNullValues)
        {
            nonKeyFields.Add(new ColumnExpression(columnName, columnName));
        }
      }
      CaptureFilter root = restriction.fw();
      // A statement without referenced values whose WHERE is exactly an equality restriction on
      // keys and allowed columns runs directly (mode 0), but only after CheckIdentityColumns
      // accepts it. That check throws instead of returning when it fails.
      if(!this.usesExpressionValues && this.MatchesKeyRestriction(root, keyFields, nonKeyFields))
      {
        if(this.ColumnDefinitions == null)
        {
          this.ColumnDefinitions = this.Connection.GetViewStores(this.CurrentQuery.U());
        }
        UpdateCommand.CheckIdentityColumns(CurrentQuery.BB(), this.ColumnDefinitions);
        returnValue = 0;
      }
      else
      {
        // Rows that need the selection paths go per-row (2) in General processing mode. Otherwise
        // they go to the bulk path (1) only when IsBulkInsert finds the BULK_UPDATE query option,
        // and per-row (2) when it does not.
        if(StringUtil.Ay("General", Connection.GetOptionText(ConnectionOption.ProcessingMode)))
        {
          returnValue = 2;
        }
        else
        {
          bool matched = this.IsBulkInsert();
          if(matched)
          {
            returnValue = 1;
          }
          else
          {
            returnValue = 2;
          }
        }
      }
    }
    }
      return returnValue;
    }

    /// <summary>
    /// The value from BatchLogger.U is fetched once and cached in SequenceValue. Because 0 marks it
    /// as not yet fetched, a fetched value of 0 is fetched again on the next call.
    /// </summary>
    protected internal override int GetSequenceValue()
    {
      int returnValue;
      if(this.SequenceValue == 0)
      {
        this.SequenceValue = BatchLogger.U(this.Connection, 2);
      }
      returnValue = this.SequenceValue;
      return returnValue;
    }

    /// <summary>
    /// ExecuteUpdateForMultipleRows appends " WHERE " and its per-row conditions directly to the
    /// text returned here. The setColumns list may be null when RemoveIdentityColumns removed every
    /// item.
    /// </summary>
    protected internal virtual string BuildKeyQuery(NodeList<Expression> setColumns)
    {
      DeleteStatement2 updateStatement = this.GetQuery().BB();

      SqlDialect queryBuilder = SqlDialect.U();
      queryBuilder.H(updateStatement);
      queryBuilder.p(setColumns);
      queryBuilder.U(null);
      string oldFashionedUpdate = queryBuilder.C();

      return oldFashionedUpdate;
    }

    /// <summary>
    /// Combines whereColumns (KX), a source (the x() table list when it has entries, otherwise
    /// QualifiedName) and, when present, the filter from U().fw() (Kr). The result is rendered
    /// through the dialect. Both selection builders run this text to find the rows to update.
    /// </summary>
    protected internal virtual string BuildPrimaryKeyQuery(NodeList<Expression> whereColumns)
    {
      // An empty column list is rejected before any SQL is built, because the per-row and bulk
      // paths need at least one value from each selected row.
      if(whereColumns.fv() == 0)
      {
        throw new Exception("This update, delete or upsert operation requires a primary key.");
      }
      CaptureFilter inputRoot = this.GetQuery().U().fw();

      JoinStatement queryBuilder = new JoinStatement(null);
      queryBuilder.KX(whereColumns);

      DeleteStatement2 upsertStatement = this.CurrentQuery.BB();
      if(upsertStatement != null && upsertStatement.x() != null && upsertStatement.x().fv() > 0)
        {
        queryBuilder.cy(upsertStatement.x());
        }
      else
        {
        queryBuilder.KP(this.QualifiedName);
        }

      if(inputRoot != null)
        {
        queryBuilder.Kr(inputRoot);
        }

      SqlDialect queryGenerator = SqlDialect.U();
      queryGenerator.n(queryBuilder);
      string query = queryGenerator.C();

      return query;
    }

    /// <summary>
    /// Recursively searches both children of each BinaryNode, C() first and then W(), and returns
    /// true at the first ComparisonNode whose operator is In. Any other node, including null, is
    /// false. For example, a = 1 AND b IN (...) gives false on the left, true on the right, and so
    /// true overall.
    /// </summary>
    private bool IsBindableInCondition(Expr rightChild)
    {
      bool validInNode;
      if(rightChild is BinaryNode)
      {
        BinaryNode condition = (BinaryNode)rightChild;
        if(this.IsBindableInCondition(condition.C()))
        {
          validInNode = true;
        }
        else if(this.IsBindableInCondition(condition.W()))
        {
          validInNode = true;
        }
        else
        {
          validInNode = false;
        }
      }
      else if(rightChild is ComparisonNode)
      {
        ComparisonNode simpleCondition = (ComparisonNode)rightChild;
        if(simpleCondition.Q() == CompareOp.In)
        {
          validInNode = true;
        }
        else
        {
          validInNode = false;
        }
      }
      else
      {
        validInNode = false;
      }
      return validInNode;
    }

    /// <summary>
    /// The reader returned here stays open. ExecuteCore closes it after the executor has consumed
    /// it.
    /// </summary>
    private DataReader ExecuteKeySelection()
    {
      CommandBinding binding = this.BuildKeySelection();

      DataReader returnValue = this.ExecuteSql(binding.GetCommand(), binding.GetParameters());

      return returnValue;
    }

    /// <summary>
    /// Builds the selection whose row layout both referenced-value executors rely on. It lists
    /// first the SET sources that are ColumnExpression or AggregateTerm, in SET order, then each
    /// Xy() column, qualified with its table. For example, SET a = b, c = 5 with key Id selects b,
    /// Id.
    /// </summary>
    private DataReader ExecuteReferencedColumnSelection()
    {
      NodeList<Expression> whereColumns = new NodeList<Expression>();
      NodeList<Expression> setColumns = this.CurrentQuery.U().fJ();
      for (int i = 0; i < setColumns.fv(); i++)
      {
        Expr setExpressionCandidate = setColumns.A(i).fG();
        if (setExpressionCandidate is ColumnExpression)
        {
          whereColumns.Add((ColumnExpression)setExpressionCandidate);
        }
        else if (setExpressionCandidate is AggregateTerm)
        {
          whereColumns.Add((AggregateTerm)setExpressionCandidate);
        }
      }
      
      IColumnInfo[] arrayColumns = MapParameterValues(this.GetBinder());
      foreach(IColumnInfo setColumn in arrayColumns)
      {
        string setColumnName = setColumn.mf();
        if(setColumn.Xy())
        {
          TableInfo node = this.FindTableForColumn(setColumn);
          if(node == null)
          {
            // A key column whose mc() matches no table in the statement stops the update here,
            // before any rows are read.
            throw ErrorFactory2.g("Update","The table [{0}] does not exist.",new object[]{setColumn.mc()});
          }
          whereColumns.Add(new ColumnExpression(node, setColumnName, setColumnName));
        }
      }

      string validInWhereColumns = this.BuildPrimaryKeyQuery(whereColumns);
      // The full parameter set is passed because the WHERE carried over from the query may
      // reference any of them.
      DataReader returnValue = this.ExecuteSql(CommandParameter.A(validInWhereColumns), this.Parameters);
      return returnValue;
    }

    /// <summary>
    /// Tables from x() are searched in order, and the first one containing a match wins. When x()
    /// is null or empty, the search starts from QualifiedName instead. The result is null when
    /// nothing matches.
    /// </summary>
    private TableInfo FindTableForColumn(IColumnInfo column)
    {
      NodeList<TableInfo> tables = this.CurrentQuery.BB().x();
      TableInfo node = null;
      if(tables != null && tables.fv() > 0)
      {
        for(int i = 0; i < tables.fv(); i++)
        {
          TableInfo tempNode = this.LocateColumnTable(tables.A(i), column);
          if(tempNode != null)
          {
            node = tempNode;
            break;
          }
        }
      }
      else
      {
        node = this.LocateColumnTable(this.QualifiedName, column);
      }
      return node;
    }

    /// <summary>
    /// Depth-first search. The root matches when Ay holds between its A() and the column's mc().
    /// Otherwise the search tries R().U() and then H(), so a match in the R() branch wins over one
    /// in the H() branch.
    /// </summary>
    private TableInfo LocateColumnTable(TableInfo root, IColumnInfo column)
    {
      TableInfo matchedTable, tempNode;
      if(root == null)
      {
        matchedTable = null;
      }
      else if(StringUtil.Ay(root.A(), column.mc()))
      {
        matchedTable = root;
      }
      else
      {
        ProjectionItem join = root.R();
        matchedTable = null;
        
        if(join != null && join.U() != null)
        {
          tempNode = this.LocateColumnTable(join.U(), column);
          if(tempNode != null)
          {
            matchedTable = tempNode;
          }
        }
        if(matchedTable == null && root.H() != null)
        {
          tempNode = this.LocateColumnTable(root.H(), column);
          if(tempNode != null)
          {
            matchedTable = tempNode;
          }
        }
      }
      return matchedTable;
    }

    /// <summary>
    /// The candidate columns come from the session's SchemaReaderBase. A shortcut applies when the
    /// WHERE is a single IN comparison on the one and only candidate column: the keys are then
    /// taken from the IN list or subquery itself. Every other shape uses BuildPrimaryKeyQuery,
    /// which throws when there are no candidates.
    /// </summary>
    private CommandBinding BuildKeySelection()
    {
      NodeList<Expression> candidatePrimaryKeyColumns = ((SchemaReaderBase)this.Session.GetProvider(typeof(SchemaReaderBase))).ReadColumns(this.GetBinder(), this);

      CaptureFilter whereConditions = this.CurrentQuery.U().fw();
      
      if(whereConditions != null 
          && whereConditions is ComparisonNode

          && ((ComparisonNode)whereConditions).H() is ColumnExpression

          && ((ComparisonNode)whereConditions).Q() == CompareOp.In)
        {
        ComparisonNode simpleCondition = (ComparisonNode)whereConditions;
        ColumnExpression whereColumn = (ColumnExpression)simpleCondition.H();
        
        // The column match uses string Equals on e(), so it is case-sensitive. For example, WHERE
        // Id IN (1, 2) with the single candidate Id takes the shortcut, but WHERE id IN (1, 2)
        // does not.
        if(candidatePrimaryKeyColumns.fv() == 1
            && whereColumn.e().Equals(candidatePrimaryKeyColumns.A(0).e()))
          {
          string qualifiedColumnName = candidatePrimaryKeyColumns.A(0).e();
          Expr candidatePrimaryKeySet = simpleCondition.I();
          if(candidatePrimaryKeySet is ExprList)
            {
            return BuildValuesSelection((ExprList)candidatePrimaryKeySet, qualifiedColumnName);
            }
          // An IN right side that is neither an ExprList nor a GroupingNode falls through to the
          // general key query below.
          if(candidatePrimaryKeySet is GroupingNode)
            {
            return BuildNestedSelection((GroupingNode)candidatePrimaryKeySet, qualifiedColumnName);
            }
          }
        }

      string validInWhereColumns = this.BuildPrimaryKeyQuery(candidatePrimaryKeyColumns);

      CommandBinding binding = new CommandBinding(CommandParameter.A(validInWhereColumns), this.Parameters);
      return binding;
    }

    /// <summary>
    /// Each IN list item becomes a row of a derived table aliased VALUES_DERIVED_TABLE with the
    /// single column sqlColumn, and only that column is selected. For example, IN (1, 2, 3) yields
    /// three rows. The whole parameter set is passed, so items that are parameters stay bound.
    /// </summary>
    private CommandBinding BuildValuesSelection(ExprList messyData, string sqlColumn)
    {
      JoinStatement queryBuilder = new JoinStatement(null);

      NodeList<Expr> columnValues = new NodeList<Expr>();
      foreach(Expr columnValue in messyData.S())
      {
        columnValues.Add(columnValue);
      }

      NodeList<Expr> columns = new NodeList<Expr>();
      columns.Add(new ColumnExpression(sqlColumn));

      ReferenceOptions derivedTable = new ReferenceOptions("VALUES_DERIVED_TABLE", this.QualifiedName.C(), columnValues, columns);

      TableInfo derivedTableWithAlias = new TableInfo(this.QualifiedName.I(), this.QualifiedName.V(), "VALUES_DERIVED_TABLE", this.QualifiedName.C(), null, null, null, derivedTable);
      
      NodeList<Expression> selectColumns = new NodeList<Expression>();
      selectColumns.Add(new ColumnExpression(derivedTableWithAlias, sqlColumn));
    
      queryBuilder.KP(derivedTableWithAlias);
      queryBuilder.KX(selectColumns);
      
      SqlDialect queryGenerator = SqlDialect.U();
      queryGenerator.n(queryBuilder);

      CommandBinding binding = new CommandBinding(CommandParameter.A(queryGenerator.C()), this.Parameters);
      return binding;
    }

    /// <summary>
    /// The derived table NESTED_QUERY wraps the subquery, and its first fJ() column is selected
    /// under currentColumnName. Only the parameters that the subquery references are bound. Each
    /// one is looked up by name in this.Parameters.
    /// </summary>
    private CommandBinding BuildNestedSelection(GroupingNode query, string currentColumnName)
    {
      ColumnSet selectStatement = query.M();

      NodeList<Expression> derrivedTableColumns = query.M().fJ();
      // The subquery must expose at least one column, because index 0 is read below.
      if(derrivedTableColumns == null || derrivedTableColumns.fv() == 0)
      {
        throw ErrorFactory2.g("Core","There should be at least one column for the IN criteria.");
      }

      JoinStatement queryBuilder = new JoinStatement(null);

      NodeList<Expression> queryColumns = new NodeList<Expression>();
      queryColumns.Add(new ColumnExpression(derrivedTableColumns.A(0).n(), currentColumnName));
      queryBuilder.KX(queryColumns);

      TableInfo derivedTable = new TableInfo(selectStatement, "NESTED_QUERY", this.QualifiedName.A());
      queryBuilder.KP(derivedTable);

      ExecutionContext parameterValues = new ExecutionContext();
      NodeList<BoolConstant> setParameters = selectStatement.Q();
      if(setParameters != null)
      {
        using(IExpressionEnumerator<BoolConstant> enumerator = setParameters.fr())
        {
        while(enumerator.MoveNext())
        {
          BoolConstant nextParameter = enumerator.Current;
          // Entries whose I() is false are skipped and never bound.
          if(!nextParameter.I())
          {
            continue;
          }
          IParameterItem bindParameter = DbUtilities.FindParameterByName(this.Parameters, nextParameter.S());
          if(bindParameter == null)
          {
            // An unknown parameter name is tolerated only when AllowUserVariables is on. In that
            // case it is left unbound and not added to parameterValues.
            bool supportsUserVariables = this.Session.GetBoolOption("AllowUserVariables", false);
            if(!supportsUserVariables)
            {
              throw new CdcException("EvdeFenStatement", ErrorFactory2.x("Unable to bind the parameter: {0}.", new object[]{nextParameter.S()}));
            }
          }
          else
          {
            parameterValues.Add(bindParameter);
          }
        }
        }
      }
      
      CommandBinding binding = new CommandBinding(CommandParameter.A(SqlDialect.U().mt(queryBuilder)), parameterValues);
      return binding;
    }

    /// <summary>
    /// Returns without checking when either argument is null, or when the node has a non-null V()
    /// (DeleteStatement2) or j() (DeleteSelect). For these two node types it then requires a fw()
    /// filter and at least one IsPrimaryKey column in the lowercased table's metadata. Each such
    /// column must also pass U(name). Any failure throws ErrorFactory.CreateException(405). Other
    /// node types pass untouched.
    /// </summary>
    private static void CheckIdentityColumns(DbObject rootNode, SyncHashtable<string, ColumnMetadataCollection> columns)
    {
      bool updateStatement, insertTriggerStatement;
      ColumnMetadataCollection identityColumns;

      if(rootNode != null && columns != null)
        {
        updateStatement = rootNode is DeleteStatement2 && ((DeleteStatement2)rootNode).V() != null;
        insertTriggerStatement = rootNode is DeleteSelect && ((DeleteSelect)rootNode).j() != null;
        if(updateStatement || insertTriggerStatement)
          {
          return;
          }
        if(rootNode is DeleteStatement2 || rootNode is DeleteSelect)
          {
          // Metadata is keyed by the lowercased A() name, the same key CheckSetColumns uses.
          identityColumns = columns.Get(rootNode.A().ToLower());
          if(rootNode.fw() != null)
            {
            int identityColumnCount = 0;

            bool isUpsert = true;
            for(int i = 0; i < identityColumns.g(); i++)
              {
              if(identityColumns.IsPrimaryKey(i))
                {
                identityColumnCount++;
                string columnName = identityColumns.GetColumnName(i);
                if(!identityColumns.U(columnName))
                  {
                  isUpsert = false;
                  break;
                  }
                }
              }
            if(identityColumnCount == 0 || !isUpsert)
              {
              throw ErrorFactory.CreateException(405);
              }
            }
          else
            {
            throw ErrorFactory.CreateException(405);
            }
          }
        }
      }

    /// <summary>
    /// Skips the check when V() is non-null or when no metadata exists for the lowercased table
    /// name. Otherwise every SET item goes through CheckReadOnlyColumn, and the first one that
    /// check rejects ends the update.
    /// </summary>
    private static void CheckSetColumns(DataConnection connection, DeleteStatement2 update, SyncHashtable<string, ColumnMetadataCollection> databaseMetaData)
    {
      ColumnMetadataCollection columnsInfo;
      if(update != null && databaseMetaData != null)
        {
        bool updateStatement = update.V() != null;
        if(updateStatement)
          {
          return;
          }
    
        columnsInfo = databaseMetaData.Get(update.A().ToLower());
        
        if(columnsInfo != null)
          {
          using(IExpressionEnumerator<Expression> enumerator = update.fJ().fr())
            {
            while(enumerator.MoveNext())
              {
              Expression setExpression = enumerator.Current;
              QueryCommandBase.CheckReadOnlyColumn(connection, setExpression, columnsInfo);
              }
            }
          }
        }
      }

    /// <summary>
    /// True when every BinaryNode in the tree has F() equal to logicalOperator. A leaf, or null,
    /// counts as true, so a single comparison passes. For example, (a = 1 AND b = 2) OR c = 3 fails
    /// at the OR root.
    /// </summary>
    private static bool UsesOnlyLogicalOperator(Expr condition, LogicalOperator logicalOperator)
    {
      if(condition is BinaryNode)
      {
        BinaryNode nonTerminalNode = (BinaryNode)condition;
        if(nonTerminalNode.F() != logicalOperator)
        {
          return false;
        }
        if(!UpdateCommand.UsesOnlyLogicalOperator(nonTerminalNode.C(), logicalOperator) || !UpdateCommand.UsesOnlyLogicalOperator(nonTerminalNode.W(), logicalOperator))
        {
          return false;
        }
      }
      return true;
    }

    /// <summary>
    /// Descends through BinaryNodes and requires each ComparisonNode's Q() to equal logOp. Other
    /// leaf types, including null, pass. For example, a = 1 AND b &gt; 2 fails at the second leaf.
    /// </summary>
    private static bool UsesOnlyComparison(Expr condition, CompareOp logOp)
    {
      if(condition is BinaryNode)
      {
        BinaryNode nonTerminalNode = (BinaryNode)condition;
        if(!UpdateCommand.UsesOnlyComparison(nonTerminalNode.C(), logOp) || !UpdateCommand.UsesOnlyComparison(nonTerminalNode.W(), logOp))
        {
          return false;
        }
      }
      else if(condition is ComparisonNode)
      {
        ComparisonNode simpleCondition = (ComparisonNode)condition;
        if(simpleCondition.Q() != logOp)
        {
          return false;
        }
      }
      return true;
    }

    private bool MatchesKeyRestriction(CaptureFilter whereTree, NodeList<Expression> keyFields, NodeList<Expression> nonKeyFields)
    {
      bool result;
      bool binary, andOnly;

      binary = UpdateCommand.UsesOnlyLogicalOperator(whereTree, LogicalOperator.And);
      if(!binary)
      {
        result = false;
      }
      else
        {
        andOnly = UpdateCommand.UsesOnlyComparison(whereTree, CompareOp.Equal);
        if(!andOnly)
          {
          result = false;
          }
        else
          {
          if(keyFields.fv() == 0)
          {
            result = true;
          }
          else
          {

          ItemList<Expression> whereProps = ParameterCollector.CollectParameters(whereTree);
          if(whereProps == null || whereProps.CountItems() == 0)
            {
            result = false;
            }
          else
            {

          // Names are lowercased into a table, so matching ignores case, and a field repeated in
          // the WHERE counts once: Id = 1 AND id = 2 gives one entry.
          SyncHashtable<string, Expression> whereFields = new SyncHashtable<string, Expression>();
          using(ColumnEnumerator<Expression> enumerator = whereProps.CreateEnumerator())
            {
            while(enumerator.MoveNext())
              {
              Expression column = enumerator.Current;
              string columnName = column.e();
              whereFields.Put(columnName.ToLower(), column);
              }
            }

          using(IExpressionEnumerator<Expression> keyEnumerator = keyFields.fr())
            {
            while(keyEnumerator.MoveNext())
              {
              Expression key = keyEnumerator.Current;
              // Any key field missing from the WHERE rules out the direct path at once.
              if(!whereFields.ContainsKey(key.e().ToLower()))
              {
                return false;
              }
              }
            }

          int nOfKeyFieldsInWhere = 0;
          using(IExpressionEnumerator<Expression> fieldEnumerator = nonKeyFields.fr())
          {
          while(fieldEnumerator.MoveNext())
          {
          Expression field = fieldEnumerator.Current;
          if(whereFields.ContainsKey(field.e().ToLower()))
          {
            nOfKeyFieldsInWhere += 1;
          }
          }
          }
          
          // The count check rejects a WHERE that mentions a field that is neither a key nor marked
          // as allowed, because such a field adds an entry that neither count covers.
          result = keyFields.fv() + nOfKeyFieldsInWhere == whereFields.GetCount();

        }
        }
        }
      }
      return result;
    }

    /// <summary>
    /// Returns first the non-Xy() columns whose mf() matches some name in identityColumnFields
    /// through LikeMatcher.M, in input order, followed by all Xy() columns. Non-Xy() columns that
    /// match nothing are dropped, and a null list keeps only the Xy() columns. For example, fields
    /// [Name] with columns [Id(Xy), Name, Age] give [Name, Id].
    /// </summary>
    private IColumnInfo[] OrderUniqueColumns(NodeList<Expression> identityColumnFields, IColumnInfo[] setColumns)
      {
      ItemList<IColumnInfo> excludedIdentityColumns = new ItemList<IColumnInfo>();
      ItemList<IColumnInfo> nonIdentityColumns = new ItemList<IColumnInfo>();

      foreach(IColumnInfo setColumn in setColumns)
        {
        if(setColumn.Xy())
          {
          nonIdentityColumns.Add(setColumn);
          }
        else if(identityColumnFields != null)
          {
          using(IExpressionEnumerator<Expression> enumerator = identityColumnFields.fr())
            {
            while(enumerator.MoveNext())
              {
              Expression node = enumerator.Current;
              string idField = node.e();
              if(LikeMatcher.M(idField, setColumn.mf()))
                {
                excludedIdentityColumns.Add(setColumn);
                break;
                }
              }
            }
            
          }
        }
      excludedIdentityColumns.AddAll(nonIdentityColumns);
      IColumnInfo[] returnValue = excludedIdentityColumns.ToArrayOf(typeof(IColumnInfo));
      return returnValue;
      }

    /// <summary>
    /// Builds the shared per-row template. Each SET item adds one rendered value and a column index
    /// under its lowercased e(). Each column then gets the next index, named by mu() or by mf()
    /// when mu() is empty. For example, SET a = 1, b = DEFAULT with column Id gives a:0, b:1, Id:2,
    /// with two template values. Row values are appended after them.
    /// </summary>
    private void WriteColumnsAndParams(NodeList<Expression> setExpressions, IColumnInfo[] columns, ConnectionContext3 columnIndexes, JsonArray parameters)
    {
      int parameterIndex = 0;
      if(setExpressions != null)
        {
        TypeMap typeMap = Connection.GetProfileLogFactory();
        using(IExpressionEnumerator<Expression> enumerator = setExpressions.fr())
        {
        while(enumerator.MoveNext())
        {
        Expression newKey = enumerator.Current;
        MarkerStyle newPredicate = newKey.Q();
        if(newPredicate != null)
          {
          // A DataKind.Default marker is rendered as BatchLogger.M with the cached sequence value,
          // and any other marker goes through typeMap.CG. An item without a marker contributes the
          // literal text "NULL".
          if(DataKind.Default == newPredicate.U())
            {
            parameters.Add(BatchLogger.M(null, this.GetSequenceValue()));
            }
          else
            {
            parameters.Add(typeMap.CG(newPredicate.Y()));
            }
          }
        else
          {
          parameters.Add("NULL");
          }

        columnIndexes.R(newKey.e().ToLower(), parameterIndex++);
        }
        }
        }
      if (columns != null)
      {
        for (int i = 0; i < columns.Length; i++)
        {
          IColumnInfo column = columns[i];
          columnIndexes.R(!StringUtil.wF(column.mu()) ? column.mu() : column.mf(), parameterIndex++);
        }
      }

     
      }

    /// <summary>
    /// Unlike WriteColumnsAndParams, every SET item gets an index, but the F call is made only for
    /// items whose source is not a ColumnExpression or AggregateTerm. ExecuteIndividualizedUpdates
    /// places each row value at the next index where Q returns null, so those skipped indexes
    /// receive the referenced values in order. Column indexes use mf() only.
    /// </summary>
    private void WriteColumnsAndParamsPrecise(NodeList<Expression> setExpressions, IColumnInfo[] columns, ConnectionContext3 columnIndexes, JsonArray parameters)
    {
      int parameterIndex = 0;
      if(setExpressions != null)
        {
        TypeMap typeMap = Connection.GetProfileLogFactory();
        for(int i = 0; i < setExpressions.fv(); i++)
        {
          Expression newKey = setExpressions.A(i);
          columnIndexes.R(newKey.e().ToLower(), parameterIndex++);
          if(!((newKey.fG() is ColumnExpression) || (newKey.fG() is AggregateTerm)))
          {
          MarkerStyle newPredicate = newKey.Q();
          if(newPredicate != null)
            {
            if(DataKind.Default == newPredicate.U())
              {
              parameters.F(i, BatchLogger.M(null, this.GetSequenceValue()));
              }
            else
              {
              parameters.F(i, typeMap.CG(newPredicate.Y()));
              }
            }
          else
            {
            parameters.F(i, "NULL");
            }
          }
        }
        }
      if(columns != null)
        {
        foreach(IColumnInfo column in columns)
        {
        columnIndexes.R(column.mf(), parameterIndex++);
        }
        }
      }

    /// <summary>
    /// Drops SET items whose e() matches, through LikeMatcher.M, the mu() of any Xy() column. It
    /// returns null rather than an empty list, and null for null input. WriteColumnsAndParams and
    /// OrderUniqueColumns accept null. Callers on the referenced-value paths replace it with an
    /// empty list.
    /// </summary>
    private NodeList<Expression> RemoveIdentityColumns(NodeList<Expression> setExpressions, IColumnInfo[] columns)
      {
      if(setExpressions == null)
        {
        return null;
        }

      NodeList<Expression> identityColumnFields = new NodeList<Expression>();

      using(IExpressionEnumerator<Expression> enumerator = setExpressions.fr())
        {
        while(enumerator.MoveNext())
          {
          Expression node = enumerator.Current;
          string nodeLabel = node.e();
          bool matched = false;
          foreach(IColumnInfo column in columns)
            {
            matched = column.Xy() && LikeMatcher.M(nodeLabel, column.mu());
            if(matched)
              {
              break; 
              }
            }
          if(matched)
            {
            continue;
            }
          identityColumnFields.Add(node);
          }
        }
      return identityColumnFields.fv() == 0 ? null : identityColumnFields;
      }

    /// <summary>
    /// Bulk path for the plain key selection. Each selected row is staged as the template values
    /// plus that row's values, and then one statement from BuildInsertSelectSql runs through
    /// ExecuteWithRowCount. The finally drops and releases the bulk table on every exit, including
    /// after the single-row drop below.
    /// </summary>
    private DataReader ExecuteSingularUpdate(DataReader reader)
    {
      BulkRowsTable bulkTable = this.Connection.GetTransactionHelper();
      try
      {
      IColumnInfo[] columns = reader.GetColumns();
      NodeList<Expression> uniqueIdentityColumnFields;
      // With UpdateIdentityColumns on, all SET items are kept. Otherwise, items matching an Xy()
      // reader column are removed first.
      if(this.Connection.GetOptionBool(ConnectionOption.UpdateIdentityColumns, false))
      {
        uniqueIdentityColumnFields = this.GetQuery().U().fJ();
      }
      else
      {
        uniqueIdentityColumnFields = this.RemoveIdentityColumns(this.GetQuery().U().fJ(), columns);
      }
      IColumnInfo[] uniqueColumns = this.OrderUniqueColumns(uniqueIdentityColumnFields, this.Connection.GetTableColumns(this.QualifiedName.I(), this.QualifiedName.V(), this.QualifiedName.A()));
      bulkTable.CreateTable(this.QualifiedName, uniqueColumns);
      TypeMap typeMap = Connection.GetProfileLogFactory();
      ConnectionContext3 columnIndexes = new ConnectionContext3();
      JsonArray parameters = new JsonArray();
      WriteColumnsAndParams(uniqueIdentityColumnFields, columns, columnIndexes, parameters);
      ItemList<object> lastRowValues = new ItemList<object>();
      int rowCount = 0;
      while (reader.HasRows())
        {
        lastRowValues.Clear();
        IDocumentNode statementParameters = ResultRowFactory.g();
        statementParameters.Gc(true);
        // The template is cloned per row, so the values appended for one row never leak into the
        // next.
        JsonArray parameterList = (JsonArray)parameters.Clone();
        for (int parameterIndex = 0; parameterIndex < reader.FieldCount(); ++parameterIndex)
          {
          object parameter = reader.GetValue(parameterIndex);
          lastRowValues.Add(parameter);
          string bindParameter = typeMap.CG(parameter);
          parameterList.Add(bindParameter);
          }
        statementParameters.Gf(columnIndexes);
        statementParameters.Gm(parameterList);
        bulkTable.InsertRows(this.QualifiedName, statementParameters);
        rowCount++;

        }
      // When no row was selected, a zero-count result is returned and no statement runs.
      if (rowCount == 0)
        {
        return new QueryBuilder(this.Connection, null).x(0).R();
        }
      bool bulkValue = StringUtil.Ay(Connection.GetOptionText(this.BatchOption), "BULK");
      // A single row is updated directly unless the batch option text is BULK. Its values were
      // already read by the loop, so they are passed on as lastRowValues; otherwise that row would
      // be missed.
      if(rowCount == 1 && !bulkValue)
        {
          bulkTable.DropTable(this.QualifiedName);
          return ExecuteUpdateForMultipleRows(reader, lastRowValues);
        }
      
           
      DataReader returnValue = base.ExecuteWithRowCount(CommandParameter.A(this.BuildInsertSelectSql(uniqueIdentityColumnFields, columns)), null);  
      return returnValue;
      }
      finally
      {
        bulkTable.DropTable(this.QualifiedName);
        bulkTable.Release();
      }
    }

    /// <summary>
    /// Bulk variant for SET items that reference columns. Slots for those items are left unwritten
    /// in the template and filled from each row, whose leading values are the referenced sources
    /// selected by ExecuteReferencedColumnSelection. The staged rows then feed one statement from
    /// BuildInsertSelectSql.
    /// </summary>
    private DataReader ExecuteIndividualizedUpdates(DataReader reader)
    {
      BulkRowsTable bulkTable = this.Connection.GetTransactionHelper();
      try
      {
      IColumnInfo[] everyColumn = this.Connection.GetTableColumns(this.QualifiedName.I(), this.QualifiedName.V(), this.QualifiedName.A());

      IColumnInfo[] nonIdentityColumns = this.ExtractKeyColumns(everyColumn);
      NodeList<Expression> uniqueIdentityColumnFields;
      if(this.Connection.GetOptionBool(ConnectionOption.UpdateIdentityColumns, false))
      {
        uniqueIdentityColumnFields = this.GetQuery().U().fJ();
      }
      else
      {
        uniqueIdentityColumnFields = this.RemoveIdentityColumns(this.GetQuery().U().fJ(), nonIdentityColumns) ?? new NodeList<Expression>();
      }
      IColumnInfo[] uniqueColumns = this.OrderUniqueColumns(uniqueIdentityColumnFields, everyColumn);
      bulkTable.CreateTable(this.QualifiedName, uniqueColumns);
      TypeMap typeMap = Connection.GetProfileLogFactory();

      ConnectionContext3 columnIndexes = new ConnectionContext3();

      JsonArray parameters = new JsonArray();
      // C is called with the SET item count plus the Xy() column count, the total number of
      // indexes that WriteColumnsAndParamsPrecise assigns and that the placement loop addresses.
      parameters.C(uniqueIdentityColumnFields.fv() + nonIdentityColumns.Length);
      WriteColumnsAndParamsPrecise(uniqueIdentityColumnFields, nonIdentityColumns, columnIndexes, parameters);

      ItemList<object> lastRowValues = new ItemList<object>();
      int total = 0;
      while (reader.HasRows())
        {
        lastRowValues.Clear();
        IDocumentNode statementParameters = ResultRowFactory.g();
        statementParameters.Gc(true);
        JsonArray parameterList = (JsonArray)parameters.Clone(); // The only thing that should change in parameter list are the column values.
        int parameterIndex = 0; // A counter for keeping track of where we are in retrieving columns.
        
        // For example, take SET a = b, c = 5 with key Id. The template has only index 1 written
        // (the 5). Row (bValue, 7) puts bValue at 0, then steps past 1 and puts 7 at 2. Each value
        // is wrapped by BatchLogger.M with the sequence value.
        for (int currentParameter = 0; currentParameter < reader.FieldCount(); currentParameter++, parameterIndex++)
          {
          object parameterObject = reader.GetValue(currentParameter);
          lastRowValues.Add(parameterObject);
          string bindParameterString = typeMap.CG(parameterObject);
          // Find the index to write the current parameter value to.
          while (parameterList.Q(parameterIndex) != null)
            {
            parameterIndex++;
            }
          parameterList.F(parameterIndex, BatchLogger.M(bindParameterString, this.GetSequenceValue()));
          }
        statementParameters.Gf(columnIndexes);
        statementParameters.Gm(parameterList);
        bulkTable.InsertRows(this.QualifiedName, statementParameters);
        total++;
        }
      if (total == 0)
        {
        return new QueryBuilder(Connection, null).x(0).R();
        }
      // Here a single row always falls back to per-row updates, with no BULK option check, and its
      // already-read values are passed along.
      if(total == 1)
        {
        bulkTable.DropTable(this.QualifiedName);
        return ExecuteIndividualUpdates(reader, lastRowValues);
        }
      DataReader returnValue = base.ExecuteWithRowCount(CommandParameter.A(BuildInsertSelectSql(uniqueIdentityColumnFields, nonIdentityColumns)), null); 
      return returnValue;
      }
      finally
      {
        bulkTable.DropTable(this.QualifiedName);
        bulkTable.Release();
      }
    }

    /// <summary>
    /// Keeps only the columns whose Xy() is true, in input order, through
    /// ColumnMetadataCollection's Q and GetAllColumns.
    /// </summary>
    private IColumnInfo[] ExtractKeyColumns(IColumnInfo[] columns)
      {
      ColumnMetadataCollection keyColumns = new ColumnMetadataCollection();
      for(int i = 0; i < columns.Length; i++)
        {
        IColumnInfo column = columns[i];
        bool matched = column.Xy();
        if(matched)
          {
          keyColumns.Q(column);
          }
        }
      IColumnInfo[] returnValue = keyColumns.GetAllColumns();
      return returnValue;
      }

    /// <summary>
    /// Per-row path for the plain key selection. All rows, with firstRow first when given, are
    /// buffered before any update runs. Then each row runs BuildKeyQuery's text plus a WHERE that
    /// ANDs one term per reader column. The result carries the sum of every RowCount.
    /// </summary>
    private DataReader ExecuteUpdateForMultipleRows(DataReader reader, ItemList<object> firstRow)
    {
      IColumnInfo[] readerColumns = reader.GetColumns();
      NodeList<Expression> uniqueIdentityColumnFields;
      if(this.Connection.GetOptionBool(ConnectionOption.UpdateIdentityColumns, false))
      {
        uniqueIdentityColumnFields = this.CurrentQuery.U().fJ();
      }
      else
      {
        uniqueIdentityColumnFields = this.RemoveIdentityColumns(this.GetQuery().U().fJ(), readerColumns);
      }
      string sql = this.BuildKeyQuery(uniqueIdentityColumnFields);

      int totalRowsAffected = 0;

      ExecutionContext baseParameters = this.Parameters;
      ItemList<object[]> parameterCaskets = new ItemList<object[]>();

      if(firstRow != null && firstRow.CountItems() > 0)
      {
        parameterCaskets.Add(firstRow.ToArray());
      }

      while(reader.HasRows())
      {
        object[] rowValues = new object[readerColumns.Length];
        for (int i = 0; i < readerColumns.Length; i++)
          {
          rowValues[i] = reader.GetValue(i);
          }
        parameterCaskets.Add(rowValues);
      }

      for(int rowIndex = 0; rowIndex < parameterCaskets.CountItems(); rowIndex++)
        {
        SqlBuilder whereBuilder = new SqlBuilder(sql).Py(" WHERE ");
        
        ExecutionContext rowParameters = new ExecutionContext();
        // Row parameters are numbered from one past the base parameter count, and numbering
        // restarts for each row. For example, with 2 base parameters the first row value binds as
        // "2"+1 = "3" and appears as @3.
        int parameterIndex = baseParameters.fv() + 1;
        using(IExpressionEnumerator<IParameterItem> parameterEnumerator = baseParameters.fr())
          {
          while (parameterEnumerator.MoveNext())
            {
            IParameterItem parameter = parameterEnumerator.Current;
            rowParameters.Add(parameter);
            }
          }

        object[] parameterDump = parameterCaskets.GetAt(rowIndex);
        for(int parameterCount = 0; parameterCount < reader.FieldCount(); parameterCount++)
          {
          object parameterValue = parameterDump[parameterCount];
          if(parameterCount > 0)
            {
            whereBuilder.Py(" AND ");
            }
          // The qualifier is mq() when set, else mc(), else none. Every name part passes through
          // TextHelper.x with "[" and "]" before bracketing.
          if(!StringUtil.wF(readerColumns[parameterCount].mq()))
            {
            whereBuilder.Py("[").Py(TextHelper.x(readerColumns[parameterCount].mq(), "[", "]")).Py("].");
            }
          else if(!StringUtil.wF(readerColumns[parameterCount].mc()))
            {
            whereBuilder.Py("[").Py(TextHelper.x(readerColumns[parameterCount].mc(), "[", "]")).Py("].");
            }
          whereBuilder.Py("[").Py(TextHelper.x(readerColumns[parameterCount].mu(), "[", "]")).Py("]");
          // A null value becomes IS NULL and uses no parameter number. For example, row (7, null)
          // over [T].[Id] and [Code] with no base parameters gives [T].[Id]=@1 AND [Code] IS NULL.
          if(parameterValue == null)
            {
            whereBuilder.Py(" IS NULL");
            }
          else
            {
            int tempParameterIndex = parameterIndex++;
            string parameterName = tempParameterIndex.ToString();
            IParameterItem nextSetParameter = new IParameterItem(parameterName, readerColumns[parameterCount].mm(), parameterValue);
            rowParameters.Add(nextSetParameter);
            whereBuilder.Py("=").Py("@" + parameterName);
            }
          }
        

        string queryStringWithWhere = whereBuilder.ToString();

        DataReader gxtResult = null;
        try {
          gxtResult = this.ExecuteSql(CommandParameter.A(queryStringWithWhere), rowParameters);
          totalRowsAffected += gxtResult.RowCount();
        } finally {
          if (gxtResult != null)
            {
            gxtResult.Close();
            }
          }
        }

      return new QueryBuilder(this.Connection, null).x(totalRowsAffected).R();
    }

    private DataReader ExecuteIndividualUpdates(DataReader reader, ItemList<object> firstRow)
    {
      IColumnInfo[] columns = this.Connection.GetTableColumns(this.QualifiedName.I(), this.QualifiedName.V(), this.QualifiedName.A());
      IColumnInfo[] nonIdentityColumns = this.ExtractKeyColumns(columns);
      NodeList<Expression> setPredicates;
      if (this.Connection.GetOptionBool(ConnectionOption.UpdateIdentityColumns, false))
      {
        setPredicates = this.CurrentQuery.U().fJ();
      }
      else
      {
        setPredicates = this.RemoveIdentityColumns(this.GetQuery().U().fJ(), nonIdentityColumns) ?? new NodeList<Expression>();
      }

      ColumnMetadataCollection bindColumns = new ColumnMetadataCollection(columns);
      ColumnMetadataCollection converter = new ColumnMetadataCollection();
      ExecutionContext baseParameters = this.Parameters;
      int totalRowsAffected = 0;
      int predicateIndex = baseParameters.fv() + 1;
      NodeList<Expression> newSetPredicates = new NodeList<Expression>();
      int keyIndex;
      for (keyIndex = 0; keyIndex < setPredicates.fv(); keyIndex++)
      {
        Expression node = setPredicates.A(keyIndex);
        if ((node.fG() is ColumnExpression) || (node.fG() is AggregateTerm))
        {
          // Parameter names start one past the base parameter count. The per-row loop restarts
          // numbering at the same point, so its first conversionParameterCount names match these.
          BoolConstant newParameter = new BoolConstant("@" + predicateIndex, null);
          predicateIndex += 1;
          Expression newKey = new ColumnExpression(node.fv(), node.e(), node.n(), newParameter, node.ma());
          newSetPredicates.Add(newKey);
          int updateColumnIndex = bindColumns.IndexOfColumnByName(node.e(), node.e());
          if(updateColumnIndex == -1)
            {
            // A referenced target that has no matching table column stops the update before any
            // row runs.
            throw ErrorFactory2.g("The column [{0}] does not exist.", node.e());
            }
          converter.Q(bindColumns.S(updateColumnIndex));
        }
        else
        {
          newSetPredicates.Add(node);
        }
      }

      SqlDialect queryGenerator = SqlDialect.U();
      DeleteStatement2 conversion = new DeleteStatement2(null);
      conversion.KP(this.QualifiedName);
      conversion.KX(newSetPredicates);

      string updateSql = queryGenerator.mt(conversion);
      for (keyIndex = 0; keyIndex < nonIdentityColumns.Length; keyIndex++)
      {
        converter.Q(nonIdentityColumns[keyIndex]);
      }

      ItemList<object[]> parameterCaskets = new ItemList<object[]>();
      if (firstRow != null && firstRow.CountItems() > 0)
      {
        parameterCaskets.Add(firstRow.ToArray());
      }

      while (reader.HasRows())
      {
        object[] binding = new object[reader.GetColumns().Length];
        for (int i = 0; i < reader.GetColumns().Length; i++)
          {
          binding[i] = reader.GetValue(i);
          }
        parameterCaskets.Add(binding);
      }

      for (int rowIndex = 0; rowIndex < parameterCaskets.CountItems(); rowIndex++)
      {
        SqlBuilder whereClause = new SqlBuilder(updateSql).Py(" WHERE ");
        ExecutionContext rowParameters = new ExecutionContext();
        int parameterValue = baseParameters.fv() + 1;

        // This equals the number of rewritten SET items. For example, with 1 base parameter and
        // two rewritten items, predicateIndex ends at 4, so 4 - 1 - 1 = 2.
        int conversionParameterCount = predicateIndex - baseParameters.fv() - 1;
        using (IExpressionEnumerator<IParameterItem> parameterEnumerator = baseParameters.fr())
          {
          while (parameterEnumerator.MoveNext())
            {
            IParameterItem parameter = parameterEnumerator.Current;
            rowParameters.Add(parameter);
            }
          }

        object[] parameterConduit = parameterCaskets.GetAt(rowIndex);
        // For example, for SET a = b with key Id and no base parameters, row (bValue, 7) binds @1
        // = bValue using a's mm(). The WHERE loop then adds [Id]=@2.
        for (keyIndex = 0; keyIndex < conversionParameterCount; keyIndex++)
          {
          object nextColumnValue = parameterConduit[keyIndex];
          int tempParameterIndex = parameterValue++;
          string parameterName = tempParameterIndex.ToString();
          IParameterItem parameter = new IParameterItem(parameterName, converter.S(keyIndex).mm(), nextColumnValue);
          rowParameters.Add(parameter);
          }
        
        for (; keyIndex < reader.FieldCount(); keyIndex++)
          {
          object nextColumnValue = parameterConduit[keyIndex];
          // AND is written only from the second WHERE term on, because keyIndex starts at
          // conversionParameterCount.
          if(keyIndex > conversionParameterCount)
            {
            whereClause.Py(" AND ");
            }
          if(!StringUtil.wF(converter.S(keyIndex).mc()))
            {
            whereClause.Py("[").Py(TextHelper.x(converter.S(keyIndex).mc(), "[", "]")).Py("].");
            }
          whereClause.Py("[").Py(TextHelper.x(converter.S(keyIndex).mf(), "[", "]")).Py("]");
          if(nextColumnValue == null)
            {
            whereClause.Py(" IS NULL");
            }
          else
            {
            int tempParameterIndex = parameterValue++;
            string parameterName = tempParameterIndex.ToString();
            IParameterItem parameter = new IParameterItem(parameterName, converter.S(keyIndex).mm(), nextColumnValue);
            rowParameters.Add(parameter);
            whereClause.Py("=").Py("@" + parameterName);
            }
          }

        string updateQueryString = whereClause.ToString();

        DataReader gxtResult = null;
        try {
          gxtResult = this.ExecuteSql(CommandParameter.A(updateQueryString), rowParameters);
          totalRowsAffected += gxtResult.RowCount();
        } finally {
          if (gxtResult != null)
            {
            gxtResult.Close();
            }
          }
        }
      return new QueryBuilder(this.Connection, null).x(totalRowsAffected).R();
    }

    /// <summary>
    /// Metadata key read through cD in ResolveBatchMode. A non-Xy() column whose value for it is
    /// true may appear in a WHERE that still qualifies for the direct path.
    /// </summary>
    public static string ValidInWhereMarker = "IsValidInWhere";

    /// <summary>
    /// Holds the command text and parameters produced by BuildKeySelection and its two shortcuts
    /// for ExecuteKeySelection to run. Both fields are set only in the constructor.
    /// </summary>
    internal sealed class CommandBinding {
      private CommandParameter command;
      private ExecutionContext parameters;

      public CommandBinding(CommandParameter command, ExecutionContext parameters)
       {
       this.command = command;
       this.parameters = parameters;
       }

      public CommandParameter GetCommand()
       {
       CommandParameter result = command;
       return result;
       }

      public ExecutionContext GetParameters()
       {
       ExecutionContext result = parameters;
       return result;
       }
     }

  }
}
