/*
 * Runs SQL trees for a data provider. ExecutionModel takes command requests and either runs SELECT
 * and binary set trees locally through an ExecCursor or forwards them to a wrapped Database. It
 * also rewrites updates that have source tables into one UPDATE statement per selected row.
 * QueryExecutor is the join operator that opens one record cursor per table reference, either
 * through ExecutionModel.ExecuteQuery or by running a table command directly, and then copies rows
 * into child lists. DistinctOperator drops repeated values within each group, and the aggregate
 * classes report result types and are registered by ExecutionModel.RegisterFunctions. ExecuteQuery
 * hands a query cache to Execute on the same thread through a thread-static field.
 */
using System;
using System.Data;

namespace DataProvider
{
    /// <summary>
    /// Join operator whose per-table state is an IRecordCursor. The base JoinOperator drives the
    /// protected overrides, and the fetching flag decides whether FetchRow may advance the cursor.
    /// </summary>
    internal class QueryExecutor : JoinOperator<IRecordCursor>
	{
		/// <summary>
		/// The requested column list is ignored; the columns always come from the opened cursor
		/// itself.
		/// </summary>
		protected override ColumnInfo[] ResolveColumns(IRecordCursor cursor, ColumnList columnList)
		{
			ColumnInfo[] columns = cursor.GetColumns();
			return columns;
		}

		/// <summary>
		/// dataSource is used for table metadata and direct table commands; execModel supplies the
		/// model root and runs built statements.
		/// </summary>
		internal QueryExecutor(Database dataSource, ExecModelBase execModel, TableRef table, JoinKind joinKind)
			: base(table, joinKind)
		{
			this.dataSource = dataSource;
			this.execModel = execModel;
		}

		/// <summary>
		/// A null cursor is allowed here, so a state that was never opened can be released without
		/// error.
		/// </summary>
		protected override void ReleaseState(IRecordCursor cursor)
		{
			if (cursor != null)
				cursor.Close();
		}

		/// <summary>
		/// A table with its own query is turned into a select statement built against the model;
		/// otherwise the table's own source node is used. Select and binary nodes go through
		/// ExecutionModel.ExecuteQuery, and anything else is opened as a plain table.
		/// </summary>
		protected override IRecordCursor CreateState(ITreeContext context, TableRef table, ColumnInfo[] columns, bool buffered)
		{
			SourceNode2 statement;
			if (table.GetQuery() != null)
			{
				CommandText command = context.BuildSelect(table, true, execModel.GetModel());
				statement = command.GetStatement();
			}
			else
				statement = table.GetSourceNode();

			// Buffered states pass option flag 16 down to the executing source; unbuffered ones
			// pass 0.
			int options = buffered ? 16 : 0;

			if (statement is SelectStatement || statement is BinaryExpression)
				return ExecuteStatement(statement, options, context);
			else
				return OpenTable(table, context, options);
		}

		/// <summary>
		/// When the context can use an index, no command is run: the result is an empty row set
		/// that only carries the table's columns as read from dataSource metadata. Otherwise the
		/// command runs against the model's System source when a model exists and RelationChecker
		/// marks the name as a system table, and against dataSource in every other case.
		/// </summary>
		private IRecordCursor OpenTable(TableRef table, ITreeContext context, int options)
		{
			ModelRoot model = execModel.GetModel();
			CommandText command = context.BuildSelect(table, false, model);
			IRecordCursor cursor;

			if (context.CanUseIndex(table))
			{
				ColumnInfo[] columns = dataSource.GetColumns(table.GetCatalog(), table.GetSchema(), table.GetName());
				cursor = CreateSchemaRowSet(columns);
			}
			else
			{
				CommandRequest request = new CommandRequest(command, 1);
				Database source = model != null && RelationChecker.IsSystemTable(table.GetName()) ? model.GetSource(SourceKind.System) : dataSource;
				// Parameters for the table command come from the context's index lookup for this
				// table.
				QueryParameters parameters = context.GetIndexFor(table);
				cursor = source.Execute(request, parameters, options);
			}

			return cursor;
		}

		#region Supporting classes

		/// <summary>
		/// Row set with columns but no rows. Every move returns false, every value read returns
		/// null, and Close and SetOptions do nothing. OpenTable uses it to expose only a column
		/// schema.
		/// </summary>
		private sealed class ArrayRowSet : IRecordCursor
		{
		
			private ColumnInfo[] columns;

			public ArrayRowSet(ColumnInfo[] columns)
			{
				this.columns = columns;
			}

			public bool MovePrevious()
			{
				bool moved = false;
				return moved;
			}

			public bool MoveNext()
			{
				bool moved = false;
				return moved;
			}

			public bool MoveAbsolute(int position)
			{
				bool moved = false;
				return moved;
			}

			public void Close()
			{
			}

			public ColumnInfo[] GetColumns()
			{
				ColumnInfo[] result = this.columns;
				return result;
			}

			public object GetValue(int index)
			{
				object value = null;
				return value;
			}

			public object GetTypedValue(int index, int typeCode)
			{
				object value = null;
				return value;
			}

			public int GetColumnCount()
			{
				int count = this.columns.Length;
				return count;
			}

			/// <summary>
			/// Always reports 0.
			/// </summary>
			public int GetResultIndex()
			{
				int index = 0;
				return index;
			}

			public void SetOptions(FilterSpec filter)
			{
			}
		}

		#endregion

		/// <summary>
		/// Wraps the column list in an ArrayRowSet, so callers get a cursor that describes columns
		/// but yields no rows.
		/// </summary>
		private IRecordCursor CreateSchemaRowSet(ColumnInfo[] columns)
		{
			IRecordCursor rowSet = new QueryExecutor.ArrayRowSet(columns);
			return rowSet;
		}

		/// <summary>
		/// Copies each binding in the statement into a QueryParameters entry by name, type and
		/// value, in enumeration order. The enumerator is disposed even if a copy fails. The
		/// statement then runs through execModel with the clause groups from the context's schema
		/// accessor and the context's cache.
		/// </summary>
		protected IRecordCursor ExecuteStatement(SourceNode2 statement, int options, ITreeContext context)
		{
			ExpressionGroups groups = context.GetSchemaAccessor().GetClauses();
			QueryParameters parameters = new QueryParameters();
			Enumerator2<BindingExpression> items = statement.GetParameters().Iterate();
			try
			{
				while (items.MoveNext())
				{
					BindingExpression item = items.Current;
					QueryParameter parameter = new QueryParameter(item.GetParameterName(), item.GetParameterType(), item.GetParameterValue());
					parameters.Add(parameter);
				}
			}
			finally
			{
				if (items != null)
					((IDisposable)items).Dispose();
			}

			IRecordCursor cursor = execModel.ExecuteQuery(statement, parameters, options, groups, context.GetContext());
			return cursor;
		}

		/// <summary>
		/// Rewinds the cursor to ExecCursor.UnsetPosition and re-arms fetching, so the next
		/// FetchRow starts again from the first row.
		/// </summary>
		protected override void CloseState(IRecordCursor cursor)
		{
			cursor.MoveAbsolute(ExecCursor.UnsetPosition);
			fetching = true;
		}

		/// <summary>
		/// Returns null and clears fetching when the cursor is null, fetching is off, or MoveNext
		/// finds no row. After that, no rows are read until CloseState or GetTotalRows sets
		/// fetching again. fetching starts false, so one of those must run before the first row is
		/// returned.
		/// </summary>
		protected override IChildList FetchRow(IRecordCursor cursor, IChildList row)
		{
			if (cursor == null || !fetching || !cursor.MoveNext())
			{
				fetching = false;
				return null;
			}

			ColumnInfo[] columns = cursor.GetColumns();
			for (int i = 0; i < columns.Length; i++)
			{
				// Each value is wrapped with its column's data type, so a null value still carries
				// a type. Values are appended to the caller's row in column order.
				row.AddItem(new NullValue(cursor.GetValue(i), columns[i].GetDataType()));
			}
			return row;
		}

		/// <summary>
		/// Assumes the cursor implements IBufferedState. FetchTo(-1) is asked to fetch everything;
		/// when it succeeds the buffered row count is returned, otherwise -1.
		/// </summary>
		protected override int GetBufferedRows(IRecordCursor cursor)
		{
			int count = ((IBufferedState)cursor).FetchTo(-1) ? ((IBufferedState)cursor).GetRowCount() : -1;
			return count;
		}

		/// <summary>
		/// The total is reported only when fetching is already complete and FetchTo(-1) succeeds,
		/// and in that case fetching is re-armed; -1 means the total is not known yet.
		/// </summary>
		protected override int GetTotalRows(IRecordCursor cursor)
		{
			int count;
			if (((IBufferedState)cursor).IsFetchComplete() && ((IBufferedState)cursor).FetchTo(-1))
			{
				fetching = true;
				count = ((IBufferedState)cursor).GetRowCount();
			}
			else
				count = -1;
			return count;
		}

		/// <summary>
		/// The filter is handed to the cursor; for an ArrayRowSet this has no effect.
		/// </summary>
		protected override void ApplyFilter(IRecordCursor cursor, FilterSpec filter)
		{
			cursor.SetOptions(filter);
		}

		/// <summary>
		/// Source for table metadata, direct table commands and system-table routing in OpenTable.
		/// </summary>
		private Database dataSource;
		private ExecModelBase execModel;
		/// <summary>
		/// Gate for FetchRow, set by CloseState and GetTotalRows and cleared once the cursor runs
		/// out of rows.
		/// </summary>
		private bool fetching = false;
	}

	/// <summary>
	/// Operator that passes each non-null value the first time it appears within a group and
	/// replaces repeats with the shared skip marker.
	/// </summary>
	internal class DistinctOperator : OperatorNode
    {
		static private IListItem SkipItem = RowMarkers.Skip;
		/// <summary>
		/// Group used when the parent is absent or not descending, so all rows share one value set
		/// keyed by this writer's group index.
		/// </summary>
		static private IChildList NoGroup = new RowWriter(0);
        
        /// <summary>
        /// Maps a group index to the set of raw values already passed in that group; only the keys
        /// of the inner tables matter.
        /// </summary>
        private TypedHashtable<int, TypedHashtable<object, object>> seenValues = new TypedHashtable<int, TypedHashtable<object, object>>();

        #region ChildNode
        public DistinctOperator(ColumnExpression2 column, INode parent)
            : base("DISTINCT", parent)
        {
            AddChild(column);        
        }

        /// <summary>
        /// Rejects a '*' column under DISTINCT before normal syntax checks, using the full label in
        /// the message.
        /// </summary>
        public override void ValidateSyntax(ChildNode node, ChildNode child)
        {   
            if (child != null && child is IColumnPredicate && NameUtil.NamesEqual(((IColumnPredicate)child).GetLabel(), "*"))
                throw new System.Exception("Incorrect syntax near '*': " + GetFullLabel());
            base.ValidateSyntax(node, child);
        }
        #endregion

        #region Node
        /// <summary>
        /// Empties each group's value set but keeps the group entries, so the same group indexes
        /// are reused on the next pass.
        /// </summary>
        public override void ClearGroups(ITreeContext context)
        {
            base.ClearGroups(context);
            foreach (TypedHashtable<object,object> values in this.seenValues.Values)
            {
                values.Clear();
            }
        }

        /// <summary>
        /// The depth is not stored here; it only sets the parent's rank, and nothing happens when
        /// there is no parent.
        /// </summary>
        public override void SetDepth(int depth)
        {
            if (GetParent() != null)
                GetParent().SetRank(depth);
        }
        #endregion

        #region OperatorNode
        /// <summary>
        /// Null items are skipped outright. The group comes from the parent's current group when
        /// the parent is descending, which requires the parent to be an AggregateInfo. A value set
        /// is created the first time a group index is seen. Example: raw values 5, 5, 7 in one
        /// group give 5, skip, 7, while the same 5 in another group still passes.
        /// </summary>
        protected override IListItem ApplyDistinct(IListItem item)
        {
            if (item == null || item.IsNull())
                return SkipItem;

            IChildList group = this.GetParent() != null && this.GetParent().IsDescending() ? ((AggregateInfo)this.GetParent()).GetCurrentGroup() : NoGroup;
            if (!this.seenValues.ContainsKey(group.GetGroupIndex()))
                this.seenValues.Replace(group.GetGroupIndex(), new TypedHashtable<object, object>());

            TypedHashtable<object, object> values = this.seenValues.Lookup(group.GetGroupIndex());

            if (values.ContainsKey(item.GetRawValue()))
                return SkipItem;

            // Recording the raw value before returning is what makes later equal values in the
            // same group return SkipItem.
            values.Replace(item.GetRawValue(), SkipItem);                    
            return item;
        }

        protected override IListItem Identity(IListItem item)
        {
            IListItem result = item;
            return result;
        }

        /// <summary>
        /// Column metadata is taken from the first child, which is the column passed to the
        /// constructor.
        /// </summary>
        protected override ColumnInfo GetColumnRef()
        {
            ColumnInfo column = GetChildren().ItemAt(0).CreateMetadata(-1);
            return column;
        }
        #endregion
    }

    /// <summary>
    /// Base for aggregate functions. Each instance is built with one argument count on both sides
    /// and reports itself as aggregate and row dependent. Evaluate returns null, and each subclass
    /// mainly differs in name, default type code and result-type rules.
    /// </summary>
    internal class AggregateFunction : FunctionBase
	{
		public static string AvgName = "AVG";
		public static string StdevName = "STDEV";
		public static string StdevpName = "STDEVP";
		public static string VarName = "VAR";
		public static string VarpName = "VARP";
		public static string SumName = "SUM";
		public static string MaxName = "MAX";
		public static string MinName = "MIN";
		public static string CountName = "COUNT";
		public static string CountBigName = "COUNT_BIG";

		/// <summary>
		/// Passes -99 as the type code, which GetResultType treats as "no type from the column".
		/// </summary>
		protected AggregateFunction(string name) : base(name, -99, 1, 1)
		{
		}

		protected AggregateFunction(string name, int typeCode) : base(name, typeCode, 1, 1)
		{
		}

		#region Function

		public override bool IsAggregate()
		{
			bool aggregate = true;
			return aggregate;
		}

		public override object Evaluate(object[] args)
		{
			object result = null;
			return result;
		}

		#endregion

		public override bool IsRowDependent()
		{
			bool rowDependent = true;
			return rowDependent;
		}

		#region FunctionBase

		/// <summary>
		/// Resolution order: the column's own data type unless it is -99, then a bound value's type
		/// code, then a source mapping's column type taken as is, and finally the function's own
		/// GetTypeCode(). Example: a column typed -99 over a SourceMapping whose column is typed 4
		/// yields 4.
		/// </summary>
		public virtual int GetResultType(ColumnExpression2 column, TableSource source)
		{
			SqlValue value = null;
			// Assumes the column argument is a ColumnDefinition; any other expression type fails
			// this cast.
			ColumnRef columnRef = ((ColumnDefinition)column).GetColumnRef();
			if (columnRef != null && columnRef.GetColumnInfo() != null)
			{
				int typeCode = columnRef.GetColumnInfo().GetDataType();
				if (typeCode != -99)
					return typeCode;
			}

			if (source is BindingExpression)
			{
				value = ((BindingExpression)source).GetValue();
				return value.GetTypeCode();
			}
			else if (source is SourceMapping)
			{
				columnRef = ((SourceMapping)source).GetColumnRef();
				if (columnRef != null && columnRef.GetColumnInfo() != null)
				{
					int typeCode = columnRef.GetColumnInfo().GetDataType();				
					return typeCode;
				}				
			}           

            return GetTypeCode();
		}
		#endregion
	}

	/// <summary>
	/// COUNT with fixed default type code 11, used when no column or source type is found.
	/// </summary>
	internal sealed class CountFunction2 : AggregateFunction
    {
        public CountFunction2() : base(AggregateFunction.CountName, 11)
        { }
    }

	/// <summary>
	/// COUNT_BIG with fixed default type code 12.
	/// </summary>
	internal sealed class CountBigFunction2 : AggregateFunction
    {
        public CountBigFunction2() : base(AggregateFunction.CountBigName, 12)
        { }
    }

	internal sealed class SumFunction2 : AggregateFunction
    {
        public SumFunction2() : base(AggregateFunction.SumName)
        { }

        /// <summary>
        /// Differs from the base by also accepting a ColumnExpression2 source and by widening the
        /// source column type: 2 becomes 11, 10 and 11 become 12, and other codes are kept.
        /// Example: a -99 column over a SourceMapping typed 10 yields 12. The column's own type,
        /// when not -99, still wins without widening.
        /// </summary>
        public override int GetResultType(ColumnExpression2 column, TableSource source)
        {
            ColumnRef columnRef = ((ColumnDefinition)column).GetColumnRef();
            if (columnRef != null && columnRef.GetColumnInfo() != null)
            {
                int typeCode = columnRef.GetColumnInfo().GetDataType();
                if (typeCode != -99)
                    return typeCode;
            }

            if (source is BindingExpression)
                return ((BindingExpression)source).GetValue().GetTypeCode();
            else if (source is SourceMapping || source is ColumnExpression2)
            {
                // Both SourceMapping and ColumnExpression2 sources are read through a
                // ColumnDefinition cast here.
                columnRef = ((ColumnDefinition)source).GetColumnRef();
                if (columnRef != null && columnRef.GetColumnInfo() != null)
                {
                    int typeCode = columnRef.GetColumnInfo().GetDataType();
                    switch (typeCode)
                    {
                        case 2:
                            return 11;
                        case 10:
                        case 11:
                            return 12;
                        default:
                            return typeCode;
                    }
                }
            }

            return GetTypeCode();
        }
    }
    
    internal class AverageFunction2 : AggregateFunction
    {
        public AverageFunction2() : base(AggregateFunction.AvgName)
        { }

        protected AverageFunction2(string name) : base(name)
        { }

        /// <summary>
        /// Keeps type code 7 and turns every other resolved type into 8. STDEV, STDEVP, VAR and
        /// VARP inherit this rule.
        /// </summary>
        public override int GetResultType(ColumnExpression2 column, TableSource source)
        {
            int typeCode = base.GetResultType(column, source);
            if (typeCode != 7)
                typeCode = 8;
            return typeCode;
        }
    }

	internal sealed class StdevFunction : AverageFunction2
    {
        public StdevFunction() : base(AggregateFunction.StdevName)
        { }        
    }    

	internal sealed class StdevPopulationFunction : AverageFunction2
    {
        public StdevPopulationFunction() : base(AggregateFunction.StdevpName)
        { }        
    }

	internal sealed class VarFunction : AverageFunction2
    {
        public VarFunction() : base(AggregateFunction.VarName)
        { }        
    }

	internal sealed class VarPopulationFunction : AverageFunction2
    {
        public VarPopulationFunction() : base(AggregateFunction.VarpName)
        { }        
    }

    internal sealed class MinFunction2 : AggregateFunction
    {
        public MinFunction2() : base(AggregateFunction.MinName)
        { }        
    }

    internal sealed class MaxFunction2 : AggregateFunction
    {
        public MaxFunction2() : base(AggregateFunction.MaxName)
        { }        
    }

    /// <summary>
    /// Wraps an inner node. Visit hands non-null visitors to the subclass's Accept, and a null
    /// visitor is silently ignored.
    /// </summary>
    internal abstract class ExpressionVisitor<T> : INode2<T>
	{
		protected abstract void Accept<TResult>(IVisitor2<TResult, T> visitor);

		public ExpressionVisitor(INode2<T> inner)
		{
			this.inner = inner;
		}

		public void Visit<TResult>(IVisitor2<TResult, T> visitor)
		{
			try
			{
				if (visitor != null)
				{
					Accept<TResult>(visitor);
				}
			}
			catch (System.Exception ex)
			{
				throw ex;
			}
		}

		public INode2<T> GetInner()
		{
			INode2<T> result = inner;
			return result;
		}
        private INode2<T> inner;
    }

	/// <summary>
	/// Database that runs queries on top of a wrapped data source. The metadata, option and
	/// transaction calls go through virtual hooks that forward to dataSource by default, so a
	/// subclass built with the protected constructor must override the hooks it uses.
	/// </summary>
	internal class ExecutionModel : ExecModelBase, Database, IMetaDataListener
    {
        #region Supporting types

        /// <summary>
        /// Static tests for what kind of command or node a request carries.
        /// </summary>
        private sealed class QueryPredicates
        {
            public static bool IsSelectQuery(CommandRequest request)
            {
                // The command kind is compared through Enum.CompareTo, so it must be the same enum
                // type as SqlTypeCode.Select or the comparison throws.
                bool isSelect = ((Enum)request.GetCommand().GetKind()).CompareTo(SqlTypeCode.Select) == 0;
                return isSelect;
            }

            public static bool IsSourceQuery(CacheScope node)
            {
                bool isSource = node is SelectStatement || node is BinaryExpression;
                return isSource;
            }
        }

        #endregion

        /// <summary>
        /// Wrapped source for forwarded commands, metadata and transactions; null only when built
        /// through the protected constructor.
        /// </summary>
        private Database dataSource;
        /// <summary>
        /// Function registry stored by RegisterFunctions and used for new ExecCursors and
        /// QueryContext setup.
        /// </summary>
        private IDataSource functions;
        /// <summary>
        /// True when the wrapped source is itself an ExecModelBase, which enables delegation in
        /// ShouldDelegate.
        /// </summary>
        private bool delegatesToModel;
        private IMetaDataListener parent;
        /// <summary>
        /// Root model cached by GetModel once it is found.
        /// </summary>
        private ModelRoot model;

        /// <summary>
        /// Walks parent links up to the topmost listener and caches it only if it is a ModelRoot.
        /// Otherwise null is returned and the walk is repeated on the next call, so a model
        /// attached later is still found.
        /// </summary>
        public ModelRoot GetModel()
        {
            if (this.model != null)
                return this.model;

            IMetaDataListener node = this;

            while (node.GetParent() != null)
                node = node.GetParent();

            if (node is ModelRoot)
                this.model = (ModelRoot)node;
		    return this.model;
        }

		/// <summary>
		/// Delegates executor creation to a wrapped ExecModelBase for every node except binary
		/// expressions, which are always handled locally.
		/// </summary>
		public virtual IJoinOperator CreateExecutor(CacheScope node, TableRef table, JoinKind joinKind)
		{
			return ShouldDelegate(node) ? ((ExecModelBase)this.dataSource).CreateExecutor(node, table, joinKind) : CreateLocalExecutor(node, table, joinKind);
		}

		/// <summary>
		/// Binary set nodes get a BinaryQueryExecutor, and all other nodes get a table-based
		/// QueryExecutor. Both share this model and dataSource.
		/// </summary>
		private IJoinOperator CreateLocalExecutor(CacheScope node, TableRef table, JoinKind joinKind)
		{
			BinaryExpression binary = node as BinaryExpression;

			return binary != null ? 
                (IJoinOperator)new BinaryQueryExecutor(this.dataSource, this, binary, joinKind) :
                (IJoinOperator)new QueryExecutor(this.dataSource, this, table, joinKind);
		}		

        /// <summary>
        /// Opens a local ExecCursor that evaluates the statement with the registered functions,
        /// this model and the given parameters, clause groups and optional cache.
        /// </summary>
        private IRecordCursor OpenCursor(SourceNode2 statement, QueryParameters parameters, ExpressionGroups groups, LockedQueryCache cache)
        {
            ExecCursor cursor = new ExecCursor(this.functions, this, parameters);
            cursor.Open(statement, groups, cache);
            IRecordCursor result = cursor;
            return result;
        }

        /// <summary>
        /// Rewrites an update that has source tables. A select is built whose first columns are
        /// each assignment's expression wrapped in FunctionClause.Value, followed by every column
        /// of the target, and it runs locally under the update's condition, filter and hints. Each
        /// selected row then becomes one UPDATE on the Update source, and the returned CacheResult
        /// holds the sum of the result indexes reported by those statements.
        /// </summary>
        private IRecordCursor ExecuteUpdate(QueryNode2 update, QueryParameters parameters, int options)
        {
            TableRef target = update.GetTarget();
            Collection<TableRef> sources = update.GetSources();
            Collection<ColumnDefinition> assignments = update.GetAssignments();            
            Collection<ColumnDefinition> columns = new Collection<ColumnDefinition>();

            Enumerator2<ColumnDefinition> items = assignments.Iterate();
            try
            {
                while (items.MoveNext())
                {
                    Collection<TableSource> arguments = new Collection<TableSource>();
                    arguments.Add(items.Current.GetExpression());
                    columns.Add(new ColumnExpression2(FunctionClause.Value, arguments));
                }
            }
            finally
            {
                if (items != null)
                    ((IDisposable)items).Dispose();
            }
            
            // The target's own columns come after the assignment values, so result columns at or
            // beyond the assignment count identify the target row in the WHERE clause.
            columns.Add(new WildcardColumn(target));

            SelectStatement select = 
                new SelectStatement(columns, null, update.GetCondition(), null, null, false, sources, update.GetFilter(), false, null, null, true, update.GetHints());

            IRecordCursor rows = OpenCursor(select, parameters, new ExpressionGroups(update), null);

            TextBuilder setClause = new TextBuilder("UPDATE ");
            SqlDialect2 dialect = SqlDialect2.CreateDefault();
            setClause.Append(dialect.BuildTableName(target)).Append(" SET ");

            // One parameter is created per result column and named by position starting at "1", so
            // the SET values and the WHERE values share one numbered list.
            QueryParameters updateParameters = new QueryParameters();
            ColumnInfo[] resultColumns = rows.GetColumns();
            for (int i = 0; i < resultColumns.Length; i++)
            {
                string name = (i+1).ToString();
                QueryParameter parameter = new QueryParameter(name, resultColumns[i].GetDataType(), null);
                updateParameters.Add(parameter);
                // Only the first assignment-count columns go into SET. Example: two assignments
                // over five result columns give "UPDATE t SET [a]=@1, [b]=@2", and columns 3 to 5
                // are left for the WHERE clause.
                if (i < assignments.GetCount())
                {
                    if (i > 0)
                        setClause.Append(", ");
                    setClause.Append("[").Append(assignments.GetAt(i).GetName()).Append("]");
                    setClause.Append("=@").Append(name);
                }
            }

            int updated = 0;
            TextBuilder statement;
            Database updateSource = this.GetModel().GetSource(SourceKind.Update);
            while (rows.MoveNext())
            {
                // The WHERE clause is rebuilt for each row, because a null value needs IS NULL
                // instead of a parameter and so changes the text from row to row.
                statement = new TextBuilder().Append(setClause).Append(" WHERE ");
                for (int i = 0; i < resultColumns.Length; i++)
                {
                    QueryParameter parameter = updateParameters.GetAt(i);
                    object value = rows.GetValue(i);
                    // Every parameter gets this row's value, including the SET ones, before the
                    // statement text for the row is finished.
                    parameter.SetValue(value);
                    if (i < assignments.GetCount())
                        continue;
                    // " AND " goes before every key column except the first one. Example: with two
                    // assignments, index 2 gets no separator and indexes 3 and 4 do.
                    if (i > assignments.GetCount())
                        statement.Append(" AND ");
                    statement.Append("[").Append(resultColumns[i].GetName()).Append("]");
                    if (value == null)
                        statement.Append(" IS NULL");
                    else
                        statement.Append("=@").Append(parameter.GetName());
                }

                IRecordCursor result = updateSource.Execute(new CommandRequest(CommandText.FromText(statement.ToString()), 1), updateParameters, options);
                updated += result.GetResultIndex();
            }

            IRecordCursor count = new CacheResult(updated);

            return count;
        }

        /// <summary>
        /// Only select or binary statements are accepted; anything else throws with the statement
        /// rendered by the default dialect. The cache is placed in the thread-static field for the
        /// length of the Query source's Execute call and is cleared in finally even if execution
        /// throws.
        /// </summary>
        public IRecordCursor ExecuteQuery(SourceNode2 statement, QueryParameters parameters, int options, ExpressionGroups groups, LockedQueryCache cache)
        {
            if (!QueryPredicates.IsSourceQuery(statement))
                throw new System.Exception("Provider doesn't support query: " + SqlDialect2.CreateDefault().BuildTableReference(statement));
            Database source = this.GetModel().GetSource(SourceKind.Query);
            ExecutionModel.pendingCache = cache;
            IRecordCursor cursor;
            try
            {
                CommandText command = new CommandText(statement);
                cursor = source.Execute(new CommandRequest(command, 1), parameters, options);
            }
            finally
            {
                ExecutionModel.pendingCache = null;
            }
            return cursor;
        }

        /// <summary>
        /// Parent link used by GetModel to find the root model.
        /// </summary>
        public void SetParent(IMetaDataListener parent)
        {
            this.parent = parent;
        }

        public IMetaDataListener GetParent()
        {
            IMetaDataListener result = this.parent;
            return result;
        }

        /// <summary>
        /// Makes this model the wrapped source's parent, so a wrapped model's GetModel also reaches
        /// the shared root. The assertions require a source that is not this instance.
        /// </summary>
        public ExecutionModel(Database dataSource)
        {
            this.dataSource = dataSource;
            this.dataSource.SetParent(this);
            Assertions.AssertMessage(this.dataSource != null, "You should pass data source instance to ExecModel c-tor");
            Assertions.AssertMessage(this.dataSource != this, "When class is inherited, you cannot use 'this' instance as argument value in c-tor. You should override ExecModel methods instead.");

			delegatesToModel = dataSource is ExecModelBase;
		}

        /// <summary>
        /// For subclasses that answer queries and metadata themselves; with no dataSource, Execute
        /// throws for forwarded commands and the default hooks assert.
        /// </summary>
        protected ExecutionModel()
        {
            this.dataSource = null;
        }

		/// <summary>
		/// One slot per thread, so a cache placed by ExecuteQuery is seen only by an Execute call
		/// on the same thread.
		/// </summary>
		[ThreadStatic]
		static private LockedQueryCache pendingCache = null;

		/// <summary>
		/// Lets the wrapped source register its functions first, then stores the registry and adds
		/// the COUNT, COUNT_BIG, AVG, STDEV, STDEVP, VAR, VARP, SUM, MIN and MAX implementations.
		/// </summary>
		public virtual void RegisterFunctions(IDataSource functions)
        {
            if (this.dataSource != null)
                this.dataSource.RegisterFunctions(functions);

            this.functions = functions;
            this.functions.RegisterFunction(new CountFunction2());
            this.functions.RegisterFunction(new CountBigFunction2());

            this.functions.RegisterFunction(new AverageFunction2());
            this.functions.RegisterFunction(new StdevFunction());
            this.functions.RegisterFunction(new StdevPopulationFunction());
            this.functions.RegisterFunction(new VarFunction());
            this.functions.RegisterFunction(new VarPopulationFunction());
            
            this.functions.RegisterFunction(new SumFunction2());
            this.functions.RegisterFunction(new MinFunction2());
            this.functions.RegisterFunction(new MaxFunction2());
        }

        /// <summary>
        /// Uses the stored function registry, so RegisterFunctions needs to have run first; the
        /// wrapped source is initialized before query context setup.
        /// </summary>
        public virtual void Initialize()
        {
            this.dataSource.Initialize();
            QueryContext.Initialize(this.functions);
            QueryContext.LoadLogSettings(this.functions);
        }

        public virtual void Shutdown()
        {
            this.dataSource.Shutdown();
        }

        public virtual Database GetDataSource()
        {
            Database result = this.dataSource;
            return result;
        }

        /// <summary>
        /// The pending cache is taken and cleared at once, so it applies to this call only.
        /// Non-select commands, and select commands that should be delegated, are forwarded, except
        /// updates with source tables, which ExecuteUpdate rewrites. Other selects run locally in
        /// an ExecCursor after an optional pushdown analysis.
        /// </summary>
        public IRecordCursor Execute(CommandRequest request, QueryParameters parameters, int options)
        {
            LockedQueryCache cache = pendingCache;
            pendingCache = null;

            if (!QueryPredicates.IsSelectQuery(request) || ShouldDelegate(request.GetCommand().GetNode()))
            {
                if (this.dataSource == null)
                    throw new System.Exception("Provider doesn't support query: " + request.GetCommand().GetText());

                CacheScope node = request.GetCommand().GetNode();
                QueryNode2 update;
                if (node is QueryNode2 && (update = (QueryNode2)node).GetSources() != null && update.GetSources().GetCount() > 0)
                    return ExecuteUpdate(update, parameters, options);

                return this.dataSource.Execute(request, parameters, options);
            }
            else
            {
                SourceNode2 statement = request.GetCommand().GetStatement();
                ExpressionGroups groups = new ExpressionGroups(request.GetCommand().GetNode());
                // Pushdown analysis runs only without a pending cache and only when the wrapped
                // source is an IQueryRunner. Full pushdown forwards the whole request, Partial
                // loads the analysed plan into the clause groups, and any other mode leaves the
                // query entirely local.
                if (cache == null && this.dataSource != null && this.dataSource is IQueryRunner)
                {
                    IMetadataSource analysis = ((IQueryRunner)this.dataSource).Analyze(request);
                    PushdownMode mode = analysis.GetMode();
                    switch (mode)
                    {
                        case PushdownMode.Full:
                            return this.dataSource.Execute(request, parameters, options);
                        case PushdownMode.Partial:
                            groups.Load(analysis.GetPlan(), analysis.GetRequest(), mode);
                            break;
                    }                        
                }

                IRecordCursor cursor = this.OpenCursor(statement, parameters, groups, cache);
                return cursor;
            }
        }

        /// <summary>
        /// Delegation needs a wrapped ExecModelBase, and binary expressions are never delegated.
        /// </summary>
        private bool ShouldDelegate(CacheScope node)
        {
            bool delegates = delegatesToModel && !(node is BinaryExpression);
            return delegates;
        }

        /// <summary>
        /// Always returns null.
        /// </summary>
        public IRecordCursor ExecuteEmpty(CommandRequest request)
        {
            IRecordCursor cursor = null;
            return cursor;
        }

        /// <summary>
        /// The public metadata and transaction members below route through the protected or virtual
        /// hooks, so a subclass changes behaviour by overriding the hook, not the interface member.
        /// </summary>
        public ProviderOptions2 GetDbOption()
        {
            ProviderOptions2 options = this.ReadDbOption();
            return options;
        }

        public TableInfo[] FetchViews(string catalog, string schema, string name)
        {
            TableInfo[] views = this.ReadViews(catalog, schema, name);
            return views;
        }

        public string[] GetTableTypes()
        {
            string[] types = this.GetTableTypeNames();
            return types;
        }

        public SchemaInfo[] GetCatalogs(string catalog)
        {
            SchemaInfo[] catalogs = this.ReadCatalogs(catalog);
            return catalogs;
        }

        public void FlushChanges()
        {
            this.Flush();
        }

        public bool GetAutoCommit()
        {
            bool autoCommit = this.ReadAutoCommit();
            return autoCommit;
        }

        public void SetAutoCommit(bool autoCommit)
        {
            this.WriteAutoCommit(autoCommit);
        }

        public void BeginTransaction()
        {
            this.OpenTransaction();
        }

        public void CommitTransaction()
        {
            this.CommitChanges();
        }

        public void RollbackTransaction()
        {
            this.RollbackChanges();
        }

        public int GetIsolationLevel()
        {
            int level = this.ReadIsolationLevel();
            return level;
        }

        public void SetIsolationLevel(int level)
        {
            this.WriteIsolationLevel(level);
        }

        /// <summary>
        /// Does nothing; this model keeps no per-connection state to reset.
        /// </summary>
        public void ResetState()
        {
        }

        public TableInfo[] GetTables(string catalog, string schema, string name)
        {
            TableInfo[] tables = this.ReadTables(catalog, schema, name);
            return tables;
        }

        public ColumnInfo[] GetColumns(string catalog, string schema, string name)
        {
            ColumnInfo[] columns = this.ReadColumnsCore(catalog, schema, name);
            return columns;
        }

        public IndexInfo[] GetIndexes(string catalog, string schema, string name)
        {
            IndexInfo[] indexes = this.ReadIndexes(catalog, schema, name);
            return indexes;
        }

        public ProcedureInfo[] GetProcedures(string catalog, string schema, string name)
        {
            ProcedureInfo[] procedures = this.ReadProcedures(catalog, schema, name);
            return procedures;
        }

        public ParameterInfo2[] GetProcedureParameters(string catalog, string schema, string name)
        {
            ParameterInfo2[] parameters = this.ReadProcedureParameters(catalog, schema, name);
            return parameters;
        }

        /// <summary>
        /// Default hooks forward to dataSource and assert that it exists; the message names the
        /// method a subclass should override.
        /// </summary>
        protected virtual ProviderOptions2 ReadDbOption()
        {
            Assertions.AssertMessage(this.dataSource != null, "You should override the method: onGetDbOption");
            ProviderOptions2 options = this.dataSource.GetDbOption();
            return options;
        }

        protected virtual bool ReadAutoCommit()
        {
            Assertions.AssertMessage(this.dataSource != null, "You should override the method: onGetAutoCommit");
            bool autoCommit = this.dataSource.GetAutoCommit();
            return autoCommit;
        }

        protected virtual void WriteAutoCommit(bool autoCommit)
        {
            Assertions.AssertMessage(this.dataSource != null, "You should override the method: onSetAutoCommit");
            this.dataSource.SetAutoCommit(autoCommit);
        }

        protected virtual void OpenTransaction()
        {
            Assertions.AssertMessage(this.dataSource != null, "You should override the method: onBeginTransaction");
            this.dataSource.BeginTransaction();
        }

        protected virtual void CommitChanges()
        {
            Assertions.AssertMessage(this.dataSource != null, "You should override the method: onCommitTransaction");
            this.dataSource.CommitTransaction();
        }

        protected virtual void RollbackChanges()
        {
            Assertions.AssertMessage(this.dataSource != null, "You should override the method: onRollbackTransaction");
            this.dataSource.RollbackTransaction();
        }

        protected virtual int ReadIsolationLevel()
        {
            Assertions.AssertMessage(this.dataSource != null, "You should override the method: onGetIsolationLevel");
            int level = this.dataSource.GetIsolationLevel();
            return level;
        }

        protected virtual void WriteIsolationLevel(int level)
        {
            Assertions.AssertMessage(this.dataSource != null, "You should override the method: onSetIsolationLevel");
            this.dataSource.SetIsolationLevel(level);
        }

        protected virtual TableInfo[] ReadTables(string catalog, string schema, string name)
        {
            Assertions.AssertMessage(this.dataSource != null, "You should override the method: onGetTables");
            TableInfo[] tables = this.dataSource.GetTables(catalog, schema, name);
            return tables;
        }

        protected virtual ColumnInfo[] ReadColumnsCore(string catalog, string schema, string name)
        {
            Assertions.AssertMessage(this.dataSource != null, "You should override the method: onGetColumns");
            ColumnInfo[] columns = this.dataSource.GetColumns(catalog, schema, name);
            return columns;
        }

        protected IndexInfo[] ReadIndexes(string catalog, string schema, string name)
        {
            Assertions.AssertMessage(this.dataSource != null, "You should override the method: onGetIndexes");
            IndexInfo[] indexes = this.dataSource.GetIndexes(catalog, schema, name);
            return indexes;
        }

        protected virtual ProcedureInfo[] ReadProcedures(string catalog, string schema, string name)
        {
            Assertions.AssertMessage(this.dataSource != null, "You should override the method: onGetProcedures");
            ProcedureInfo[] procedures = this.dataSource.GetProcedures(catalog, schema, name);
            return procedures;
        }

        protected virtual ParameterInfo2[] ReadProcedureParameters(string catalog, string schema, string name)
        {
            Assertions.AssertMessage(this.dataSource != null, "You should override the method: onGetProcedureParameters");
            ParameterInfo2[] parameters = this.dataSource.GetProcedureParameters(catalog, schema, name);
            return parameters;
        }

        public virtual TableInfo[] ReadViews(string catalog, string schema, string name)
        {
            Assertions.AssertMessage(this.dataSource != null, "You should override the method: onGetViews");
            TableInfo[] views = this.dataSource.FetchViews(catalog, schema, name);
            return views;
        }

        /// <summary>
        /// Unlike most hooks, this one and the two after it have no assertion, so they call
        /// dataSource directly.
        /// </summary>
        public virtual string[] GetTableTypeNames()
        {
            string[] types = this.dataSource.GetTableTypes();
            return types;
        }

        public virtual SchemaInfo[] ReadCatalogs(string catalog)
        {
            SchemaInfo[] catalogs = this.dataSource.GetCatalogs(catalog);
            return catalogs;
        }

        public virtual void Flush()
        {
            this.dataSource.FlushChanges();
        }
    }
}
