using System;

namespace DataProvider
{
	/// <summary>
	///  This class encapsulates how to execute the queries/schema rowsets
	///  against the Database.
	/// </summary>
	internal abstract class PlanBuilderBase
	{
		protected internal readonly IDataSource Config;
		protected internal readonly MongoConnection2 Context;
		protected internal readonly CacheScope Query;
		protected internal readonly QueryParameters Options;
		protected internal readonly ConnectionSettings Settings;
		protected internal readonly string TargetName;
		protected internal readonly TableRef Namespace;
		protected internal SchemaReader Translator;
		protected internal ConnectionInfo Descriptor;
		protected internal QueryTranslatorBase Builder;
		protected internal ResponseBuilderBase ResultShape;

		/// <summary>
		///  This member function executes the given query/rowset against the
		///  MongoDB server.
		/// </summary>
		/// 
		/// <returns>
		///  results of executing the given query/rowset.
		/// </returns>
		protected internal abstract IRecordCursor BuildPlan();

		/// <summary>
		///  Constructor
		/// </summary>
		/// 
		/// <param name="position">
		///  IRowset object being populated (if any)
		/// </param>
		/// 
		/// <param name="context">
		///  IQueryContext for this command
		/// </param>
		/// 
		/// <param name="mongoSchema">
		///  MongoDB schema representation object
		/// </param>
		protected internal PlanBuilderBase(IDataSource context, MongoConnection2 position, CacheScope mongoSchema, QueryParameters columns)
		{
			Config = context;
			Context = position;
			Query = mongoSchema;
			Options = columns;
			Settings = Context.GetSettings();
			// A plan built without a query, as the projection and grouped builders are, targets
			// the configured database name instead of a resolved collection name.
			Namespace = Query != null ? Query.ic() : null;
			if (Namespace != null)
			{
				TargetName = SearchHelpers.ResolveCollectionName(Namespace, Settings);
			}
			else
			{
				TargetName = Settings.Database;
			}
		}
	}

	/// <summary>
	///  This class is responsible for executing the given query/rowset against the
	///  MongoDB server.
	/// </summary>
	internal sealed class SelectPlanBuilder : PlanBuilderBase
	{
		private readonly bool isDiscovery;

		/// <summary>
		///  Constructor
		/// </summary>
		/// 
		/// <param name="position">
		///  IRowset object being populated (if any)
		/// </param>
		/// 
		/// <param name="context">
		///  IQueryContext for this command
		/// </param>
		/// 
		/// <param name="schema">
		///  MongoDB schema representation object
		/// </param>
		protected internal SelectPlanBuilder(IDataSource context, MongoConnection2 position, CacheScope schema, QueryParameters columns) : this(context, position, schema, columns, false)
		{
		}

		/// <summary>
		///  Constructor
		/// </summary>
		/// 
		/// <param name="position">
		///  IRowset object being populated (if any)
		/// </param>
		/// 
		/// <param name="context">
		///  IQueryContext for this command
		/// </param>
		/// 
		/// <param name="schema">
		///  MongoDB schema representation object
		/// </param>
		/// 	
		/// <param name="discover">
		///  flag indicating whether the query is to be conducted for
		///  discovery.
		/// </param>
		protected internal SelectPlanBuilder(IDataSource context, MongoConnection2 position, CacheScope schema, QueryParameters columns, bool discover) : base(context, position, schema, columns)
		{
			isDiscovery = discover;
		}

		/// <summary>
		///  This member function executes the given query/rowset against the
		///  MongoDB data source.
		/// </summary>
		/// 
		/// <returns>
		///  results of executing the given query/rowset.
		/// </returns>
		protected internal override IRecordCursor BuildPlan()
		{
			SourceNode2 statement = (SourceNode2)Query;
			Builder = new FindRequest(Config, Settings);
			Descriptor = new ConnectionInfo(TargetName, Namespace.A(), Settings.SlaveOk);
			// -1 means the statement gives no value, so the descriptor's own count is left
			// unchanged.
			if (statement.N() != -1)
			{
				this.Descriptor.receivedCount = statement.N();
			}
			if (statement.M() != -1)
			{
				this.Descriptor.sentCount = statement.M();
			}
			Translator = new QuerySchemaReader(Config, Context, Config.GetDataSourceName());
			ColumnInfo[] fields = new ColumnInfo[statement.it().B()];
			// A statement that names a content kind, or that has a column-prefix conflict, is read
			// as whole rows (HasPrefixConflict returns true when there is no conflict). When exactly
			// one column is selected, the count builder is used instead. Otherwise each column path
			// is read as a single row.
			if (SearchHelpers.MatchesAnyName(statement, SearchHelpers.ContentKinds)
				|| !SearchHelpers.HasPrefixConflict(statement, Settings.PeriodsSeparator[0]))
			{
				RowSet index = RowSet.Create(statement, Settings);
				if (1 == fields.Length)
				{
					fields[0] = new ColumnInfo(statement.it().X(0).A(), statement.it().X(0).W());
					ResultShape = new CountBuilder(Settings);
				}
				else
				{
					fields = Translator.ReadRowsWithFilter(TargetName, Query);
					ResultShape = new ArrayRowBuilder(Settings, index.rows);
				}
			}
			else
			{
				// The first character of PeriodsSeparator splits column names into paths, so with
				// "." the column "a.b" becomes the path a → b.
				ResultShape = new SingleRowBuilder(Settings, PathNode.FromColumns(statement.it(), Settings.PeriodsSeparator[0]));
				fields = Translator.ReadRowsWithFilter(TargetName, Query);
			}
			Builder.Initialize(Query);
			// The request's opening and closing bytes must be taken only after Initialize has run,
			// because they come from the initialized builder.
			Descriptor.pendingBytes = Builder.GetOpeningBytes();
			Descriptor.bufferedBytes = Builder.GetClosingBytes();
			FilteredColumnReader reader = new FilteredColumnReader(fields, new CommandExchange(Context, Descriptor, ResultShape, isDiscovery), Config);
			return reader;
		}
	}

	/// <summary>
	///  This class is responsible for executing the given select statement 
	///  against the MongoDB server.
	/// </summary>
	internal sealed class ProjectionPlanBuilder : PlanBuilderBase
	{
		private readonly QueryBase selectStatement;

		/// <summary>
		///  Constructor
		/// </summary>
		/// 
		/// <param name="context">
		///  IQueryContext for this command
		/// </param>
		/// 
		/// <param name="position">
		///  IRowset object being populated (if any)
		/// </param>
		/// 
		/// <param name="select">
		///  The select statement handle
		/// </param>
		protected internal ProjectionPlanBuilder(IDataSource context, MongoConnection2 position, QueryBase select) : base(context, position, null, null)
		{
			this.selectStatement = select;
		}

		/// <summary>
		///  This member function executes the given query against the
		///  MongoDB data source.
		/// </summary>
		/// 
		/// <returns>
		///  results of executing the given selectStmt statement
		/// </returns>
		protected internal override IRecordCursor BuildPlan()
		{
			Builder = new JsonQueryRequest(Config, Settings, Context, selectStatement);
			SchemaReader reader = new FindCommandBuilder(Context, Config.GetDataSourceName(), selectStatement);
			ColumnInfo[] fields = reader.ReadRowsWithFilter(TargetName, selectStatement);
			ConnectionInfo descriptor;
			// The projected collection is the statement's first field, and here the paths are
			// split on a fixed '.' rather than on the configured separator.
			TableRef mongoTableName = new TableRef(selectStatement.GetFields().iJ(0));
			descriptor = new ConnectionInfo(TargetName, mongoTableName.A(), Settings.SlaveOk);
			CacheScope mongoSchema = ExpressionHelper.CreateQuery(fields, mongoTableName);
			ResultShape = new SingleRowBuilder(Settings, PathNode.FromColumns(mongoSchema.it(), '.'));
			descriptor.pendingBytes = Builder.GetOpeningBytes();
			descriptor.bufferedBytes = Builder.GetClosingBytes();
			IRecordCursor xPVar = new ColumnReader(fields, new CommandExchange(Context, descriptor, ResultShape), Config);
			return xPVar;
		}
	}

	/// <summary>
	///  This class is a helper class providing some utility functions
	///  used by other classes.
	/// </summary>
	internal sealed class ExpressionHelper
	{
		public static CacheScope CreateQuery(ColumnInfo[] fields, TableRef tableName)
		{
			SelectStatement select = new SelectStatement((DialectOptions)null);
			Collection<ColumnDefinition> columnList = new Collection<ColumnDefinition>();
			for (int i = 0; i < fields.Length; i++)
			{
				ColumnInfo field = fields[i];
				columnList.Add(new SourceMapping(field.X()));
			}
			select.RP(columnList);
			select.RJ(tableName);
			return select;
		}
		/// <summary>
		/// Joins the names with the separator while skipping a leading one; for example,
		/// ["a","b","c"] with "." gives "a.b.c". An empty list gives an empty table name.
		/// </summary>
		public static TableRef JoinWithSeparator(ItemList<string> names, string separator)
		{
			TextBuilder sb = new TextBuilder();
			Cursor<string> enumerator = names.u();
			try
			{
				while (enumerator.MoveNext())
				{
					string str = enumerator.Current;
					if (sb.f() > 0)
					{
						sb.tx(separator);
					}
					sb.tx(str);
				}
			}
			finally
			{
				if (enumerator != null)
				{
					enumerator.Dispose();
				}
			}
			TableRef result = new TableRef(sb.ToString());
			return result;
		}
	}

	/// <summary>
	///  This class is responsible for executing the given show statement 
	///  against the MongoDB server.
	/// </summary>
	internal sealed class GroupedPlanBuilder : PlanBuilderBase
	{
		private readonly QueryBase showStatement;
		/// <summary>
		///  Constructor
		/// </summary>
		/// 
		/// <param name="context">
		///  IQueryContext for this command
		/// </param>
		/// 
		/// <param name="position">
		///  IRowset object being populated (if any)
		/// </param>
		/// 
		/// <param name="show">
		///  The show statement handle
		/// </param>
		/// 
		protected internal GroupedPlanBuilder(IDataSource context, MongoConnection2 position, QueryBase show) : base(context, position, null, null)
		{
			this.showStatement = show;
		}

		/// <summary>
		///  This member function executes the given query against the
		///  MongoDB data source.
		/// </summary>
		/// 
		/// <returns>
		///  results of executing the given showStmt statement
		/// </returns>
		protected internal override IRecordCursor BuildPlan()
		{
			Builder = new JsonQueryRequest(Config, Settings, Context, showStatement);
			SchemaReader reader = new FindCommandBuilder(Context, Config.GetDataSourceName(), showStatement);
			ColumnInfo[] fields = reader.ReadRowsWithFilter(TargetName, showStatement);
			ConnectionInfo descriptor;
			// The statement's fields are rejoined with the configured separator to form one dotted
			// table reference, which is then split into a collection name and a table part.
			TableRef tableRef = ExpressionHelper.JoinWithSeparator(showStatement.GetFields(), Settings.PeriodsSeparator);
			CollectionInfo tableName = CollectionInfo.Create(tableRef);
			descriptor = new ConnectionInfo(TargetName, tableName.Name, Settings.SlaveOk);
			ColumnMap2 index = ColumnMap2.Build(ExpressionHelper.CreateQuery(fields, tableRef));
			ResultShape = new MultiPathBuilder(Settings, tableName.Table, index.DataColumns, index.IdColumns);
			descriptor.pendingBytes = Builder.GetOpeningBytes();
			descriptor.bufferedBytes = Builder.GetClosingBytes();
			IRecordCursor xPVar = new ColumnReader(fields, new CommandExchange(Context, descriptor, ResultShape), Config);
			return xPVar;
		}
	}

	/// <summary>
	///  This class is responsible for executing the given INSERT statement 
	///  for a single document against the MongoDB server.
	/// </summary>
	internal sealed class InsertCommandPlan : PlanBuilderBase
	{
		private readonly QueryResult result = new QueryResult(new ColumnInfo[]{new ColumnInfo(0, new ColumnInfo("_id", 16, 2000))});
		private static ColumnInfo IdColumn = new ColumnInfo(0, "_id", null, null, null, null, "_id", "_id", 16, 2000, 0, 0, "bson:ObjectId", false, false, false, false, false, false, false, null, null, null);
		private static ColumnRef IdColumnRef = new ColumnRef(IdColumn);

		/// <summary>
		///  Constructor
		/// </summary>
		/// 
		/// <param name="position">
		///  IRowset object being populated (if any)
		/// </param>
		/// 
		/// <param name="context">
		///  IQueryContext for this command
		/// </param>
		/// 
		/// <param name="schema">
		///  MongoDB schema representation object
		/// </param>
		protected internal InsertCommandPlan(IDataSource context, MongoConnection2 position, CacheScope schema, QueryParameters columns) : base(context, position, schema, columns)
		{
		}

		/// <summary>
		///  Executes a SQL INSERT statement against the database.
		/// </summary>
		/// <returns>
		///  the _id of the inserted document, or no rows if the server reported a write error
		/// </returns>
		protected internal override IRecordCursor BuildPlan()
		{
			bool hasId = false;
			ColumnDefinition sortCol = null;
			Enumerator2<ColumnDefinition> enumerator = Query.it().K();
			try
			{
				while (enumerator.MoveNext())
				{
					ColumnDefinition col = enumerator.Current;
					// Looks for a column the statement supplies as _id, compared through
					// NameUtil.TF, and stops at the first match.
					if (NameUtil.TF("_id", col.A()))
					{
						hasId = true;
						sortCol = col;
						break;
					}
				}
			}
			finally
			{
				if (enumerator != null)
				{
					enumerator.Dispose();
				}
			}
			// A generated ObjectId is appended as an _id column only when the statement supplies
			// none and GenerateId is on, so a user-supplied _id is never replaced.
			if (!hasId && Settings.GenerateId)
			{
				string objectId = SearchHelpers.GenerateObjectId();
				sortCol = new SourceMapping("_id", new BindingExpression(new SqlValue(ValueKind.String, objectId)));
				sortCol.D(IdColumnRef);
				Query.it().Add(sortCol);
			}
			Builder = new InsertCommand(Config, Settings, new IPropertyBag[0]);
			Builder.Initialize(Query);
			ConnectionInfo query = new ConnectionInfo(TargetName, MessageFactory.CommandCollection, Settings.SlaveOk);
			query.receivedCount = -1;
			query.pendingBytes = Builder.GetOpeningBytes();
			query.bufferedBytes = Builder.GetClosingBytes();
			IPropertyBag indexDoc = RowFactory.C();
			if (sortCol != null)
			{
				// The returned row carries the _id text only when one was supplied or generated;
				// otherwise the row is added without it.
				indexDoc.ac("_id", sortCol.@in().im().K(""));
			}
			result.Pending.Add(indexDoc);
			// The read positions below rely on this path order: 2 is writeErrors.0.index, 3 is
			// code and 4 is errmsg.
			ResponseBuilderBase index = new SingleRowBuilder(Settings, PathNode.ParseDotted("ok, n, writeErrors.0.index, writeErrors.0.code, writeErrors.0.errmsg", "ok, n, writeErrors.0.index, writeErrors.0.code, writeErrors.0.errmsg"));
			CommandExchange ahfVar = new CommandExchange(Context, query, index);
			ahfVar.xO();
			string writeErrorIndex = (string)ahfVar.PJ(2);
			string writeErrorCode = (string)ahfVar.PJ(3);
			string writeErrorMsg = (string)ahfVar.PJ(4);
			ahfVar.xV();
			// A non-empty write-error index means the first document failed, so the message is
			// logged and the _id row is withdrawn. The caller then sees no rows instead of an _id
			// that was never written.
			if (!NameUtil.qp(writeErrorIndex))
			{
				Context.Log(Messages.Format("Error Message: index:{0}, code:{1}, errmsg: \"{2}\".", new object[] { writeErrorIndex, writeErrorCode, writeErrorMsg }), 0);
				result.Pending.Clear();
			}
			IRecordCursor xPVar = new IndexedColumnReader(result);
			return xPVar;
		}
	}

	/// <summary>
	///  This class is responsible for executing the given UPSERT statement 
	///  against the MongoDB server.
	/// </summary>
	internal sealed class DocumentBatchPlan : PlanBuilderBase
	{
		private readonly QueryResult result = new QueryResult(new ColumnInfo[0]);

		/// <summary>
		///  Constructor
		/// </summary>
		/// 
		/// <param name="position">
		///  IRowset object being populated (if any)
		/// </param>
		/// 
		/// <param name="context">
		///  IQueryContext for this command
		/// </param>
		/// 
		/// <param name="schema">
		///  MongoDB schema representation object
		/// </param>		
		protected internal DocumentBatchPlan(IDataSource context, MongoConnection2 position, CacheScope schema, QueryParameters columns) : base(context, position, schema, columns)
		{
		}

		/// <summary>
		///  Updates the value of the document field(s) in the current document.
		/// </summary>
		/// <returns>
		///  empty result.
		/// </returns>
		protected internal override IRecordCursor BuildPlan()
		{
			IPropertyBag setValues = RowFactory.C();
			Enumerator2<ColumnDefinition> enumerator = Query.it().K();
			try
			{
				while (enumerator.MoveNext())
				{
					ColumnDefinition column = enumerator.Current;
					string name = NameUtil.qk(column.A());
					SqlValue item = column.C();
					// Each column's value is sent as text under the name produced by NameUtil.qk;
					// an empty string is used as the fallback text.
					setValues.ac(name, item.GetText(""));
				}
			}
			finally
			{
				if (enumerator != null)
				{
					enumerator.Dispose();
				}
			}
			Builder = new UpsertCommand(Config, Settings, new IPropertyBag[1] { setValues });
			Builder.Initialize(Query);
			ConnectionInfo query = new ConnectionInfo(TargetName, MessageFactory.CommandCollection, Settings.SlaveOk);
			query.receivedCount = -1;
			query.pendingBytes = Builder.GetOpeningBytes();
			query.bufferedBytes = Builder.GetClosingBytes();
			ResponseBuilderBase index = new SingleRowBuilder(Settings, PathNode.ParseDotted("ok, n", "ok, n"));
			CommandExchange ahfVar = new CommandExchange(Context, query, index);
			ahfVar.xO();
			ahfVar.xV();
			IRecordCursor xPVar = new IndexedColumnReader(result);
			return xPVar;
		}
	}

	/// <summary>
	///  This class is responsible for executing the given INSERT statement 
	///  against the MongoDB server.
	/// </summary>
	internal sealed class UpdateCommandPlan : PlanBuilderBase
	{
		private readonly BulkRowsTable resultsTable;
		private readonly QueryResult result = new QueryResult(new ColumnInfo[0]);

		/// <summary>
		///  Constructor
		/// </summary>
		/// 
		/// <param name="position">
		///  IRowset object being populated (if any)
		/// </param>
		/// 
		/// <param name="context">
		///  IQueryContext for this command
		/// </param>
		/// 
		/// <param name="schema">
		///  MongoDB schema representation object
		/// </param>		
		protected internal UpdateCommandPlan(IDataSource context, MongoConnection2 position, CacheScope schema) : base(context, position, schema, new QueryParameters())
		{
			this.resultsTable = ((MongoConnection)Config).r();
		}

		/// <summary>
		///  This member function executes insert query against the
		///  Database.
		/// </summary>
		/// 
		/// <returns>
		///  empty result.
		/// </returns>
		protected internal override IRecordCursor BuildPlan()
		{
			// The previous LastResultInfo table is dropped first, so a failed run cannot leave
			// stale results from an earlier statement.
			this.resultsTable.DropTable("LastResultInfo");
			ExpressionNode insert = (ExpressionNode)Query;
			string inTable = insert.j().I();
			IPropertyBag[] insertData = this.resultsTable.SelectRows(inTable);
			// With GenerateId on and no _id column in the statement, each source row gets its own
			// new ObjectId and the column list gains _id, so every inserted document has an
			// identifier.
			if (Settings.GenerateId)
			{
				bool idGenerated = false;
				Enumerator2<ColumnDefinition> enumerator = Query.it().K();
				try
				{
					while (enumerator.MoveNext())
					{
						ColumnDefinition column = enumerator.Current;
						if (NameUtil.TF("_id", column.A()))
						{
							idGenerated = true;
							break;
						}
					}
				}
				finally
				{
					if (enumerator != null)
					{
						enumerator.Dispose();
					}
				}
				if (!idGenerated)
				{
					for (int i = 0; i < insertData.Length; i++)
					{
						IPropertyBag row = insertData[i];
						row.ac("_id", SearchHelpers.GenerateObjectId());
					}
					ColumnDefinition idColumn = new SourceMapping("_id");
					Query.it().Add(idColumn);
				}
			}
			Builder = new InsertCommand(Config, Settings, insertData);
			Builder.Initialize(Query);
			ConnectionInfo query = new ConnectionInfo(TargetName, MessageFactory.CommandCollection, Settings.SlaveOk);
			query.receivedCount = -1;
			query.pendingBytes = Builder.GetOpeningBytes();
			query.bufferedBytes = Builder.GetClosingBytes();
			// The server's writeErrors array is read as a table of index, code and errmsg rows.
			// Each error is logged and collected, then merged with the input rows into
			// LastResultInfo.
			string sqlString = "SELECT index, code, errmsg FROM [$cmd.writeErrors]";
			ColumnMap2 whereIndex = ColumnMap2.Build(CommandText.r(sqlString).K());
			CollectionInfo tableName = CollectionInfo.Create(new TableRef("$cmd.writeErrors"));
			ResponseBuilderBase index = new MultiPathBuilder(Settings, tableName.Table, whereIndex.DataColumns, whereIndex.IdColumns);
			CommandExchange ahfVar = new CommandExchange(Context, query, index);
			ItemList<IPropertyBag> writeErrors = new ItemList<IPropertyBag>();
			ResultInfoWriter.LogErrors(Context, ahfVar, writeErrors);
			ahfVar.xV();
			ResultInfoWriter.BuildLastResultInfo(this.resultsTable, insertData, writeErrors);
			IRecordCursor xPVar = new IndexedColumnReader(result);
			return xPVar;
		}
	}

	/// <summary>
	///  This class is responsible for executing the given UPSERT statement 
	///  against the MongoDB server.
	/// </summary>
	internal sealed class DeleteCommandPlan : PlanBuilderBase
	{
		private readonly BulkRowsTable resultsTable;
		private readonly QueryResult result = new QueryResult(new ColumnInfo[0]);

		/// <summary>
		///  Constructor
		/// </summary>
		/// 
		/// <param name="position">
		///  IRowset object being populated (if any)
		/// </param>
		/// 
		/// <param name="context">
		///  IQueryContext for this command
		/// </param>
		/// 
		/// <param name="schema">
		///  MongoDB schema representation object
		/// </param>
		protected internal DeleteCommandPlan(IDataSource context, MongoConnection2 position, CacheScope schema) : base(context, position, schema, new QueryParameters())
		{
			this.resultsTable = ((MongoConnection)Config).r();
		}

		/// <summary>
		///  This member function executes upsert query against the
		///  Database.
		/// </summary>
		/// 
		/// <returns>
		///  empty result.
		/// </returns>
		protected internal override IRecordCursor BuildPlan()
		{
			this.resultsTable.DropTable("LastResultInfo");
			ExpressionNode upsert = (ExpressionNode)Query;
			IPropertyBag[] upsertData = this.resultsTable.SelectRows(upsert.j().I());
			Builder = new UpsertCommand(Config, Settings, upsertData);
			Builder.Initialize(Query);
			ConnectionInfo query = new ConnectionInfo(TargetName, MessageFactory.CommandCollection, Settings.SlaveOk);
			query.receivedCount = -1;
			query.pendingBytes = Builder.GetOpeningBytes();
			query.bufferedBytes = Builder.GetClosingBytes();
			string sqlString = "SELECT index, code, errmsg FROM [$cmd.writeErrors]";
			ColumnMap2 whereIndex = ColumnMap2.Build(CommandText.r(sqlString).K());
			CollectionInfo tableName = CollectionInfo.Create(new TableRef("$cmd.writeErrors"));
			ResponseBuilderBase index = new MultiPathBuilder(Settings, tableName.Table, whereIndex.DataColumns, whereIndex.IdColumns);
			CommandExchange ahfVar2 = new CommandExchange(Context, query, index);
			ItemList<IPropertyBag> wherePropDict = new ItemList<IPropertyBag>();
			ResultInfoWriter.LogErrors(Context, ahfVar2, wherePropDict);
			ahfVar2.xV();
			ResultInfoWriter.BuildLastResultInfo(this.resultsTable, upsertData, wherePropDict);
			IRecordCursor ahqVar = new IndexedColumnReader(this.result);
			return ahqVar;
		}
	}

	/// <summary>
	///  This class is responsible for executing the given DELETE statement 
	///  without a result table against the Database.
	/// </summary>
	internal sealed class SimpleCommandPlan : PlanBuilderBase
	{
		private readonly QueryResult result = new QueryResult(new ColumnInfo[0]);

		/// <summary>
		///  Constructor
		/// </summary>
		/// 
		/// <param name="position">
		///  IRowset object being populated (if any)
		/// </param>
		/// 
		/// <param name="context">
		///  IQueryContext for this command
		/// </param>
		/// 
		/// <param name="schema">
		///  MongoDB schema representation object
		/// </param>
		protected internal SimpleCommandPlan(IDataSource context, MongoConnection2 position, CacheScope schema, QueryParameters columns) : base(context, position, schema, columns)
		{
		}

		/// <summary>
		///  This member function executes the delete statement against 
		///  the Database. Empty result is passed on to the consumer.
		/// </summary>
		/// 
		/// <returns>
		///  empty result.
		/// </returns>
		protected internal override IRecordCursor BuildPlan()
		{
			Builder = new DeleteCommand(Config, Settings, new IPropertyBag[0]);
			Builder.Initialize(Query);
			ConnectionInfo query = new ConnectionInfo(TargetName, MessageFactory.CommandCollection, Settings.SlaveOk);
			query.receivedCount = -1;
			query.pendingBytes = Builder.GetOpeningBytes();
			query.bufferedBytes = Builder.GetClosingBytes();
			ResponseBuilderBase ahdVar = new SingleRowBuilder(Settings, PathNode.ParseDotted("ok, n", "ok, n"));
			CommandExchange ahfVar = new CommandExchange(Context, query, ahdVar);
			ahfVar.xO();
			ahfVar.xV();
			IRecordCursor xPVar = new IndexedColumnReader(result);
			return xPVar;
		}
	}

	/// <summary>
	///  This class is responsible for executing the given DELETE statement 
	///  against the MongoDB server.
	/// </summary>
	internal sealed class ShowCommandPlan : PlanBuilderBase
	{
		private readonly BulkRowsTable resultsTable;
		private readonly QueryResult result = new QueryResult(new ColumnInfo[0]);

		/// <summary>
		///  Constructor
		/// </summary>
		/// 
		/// <param name="position">
		///  IRowset object being populated (if any)
		/// </param>
		/// 
		/// <param name="context">
		///  IQueryContext for this command
		/// </param>
		/// 
		/// <param name="schema">
		///  MongoDB schema representation object
		/// </param>
		protected internal ShowCommandPlan(IDataSource context, MongoConnection2 position, CacheScope schema) : base(context, position, schema, new QueryParameters())
		{
			resultsTable = ((MongoConnection)Config).r();
		}

		/// <summary>
		///  This member function execute delete query against the
		///  Database.
		/// </summary>
		/// 
		/// <returns>
		///  empty result.
		/// </returns>
		protected internal override IRecordCursor BuildPlan()
		{
			resultsTable.DropTable("LastResultInfo");
			CountQuery delete = (CountQuery)Query;
			// The rows to delete come from the temporary table named by the statement. No write
			// errors are collected here, so LastResultInfo reflects only the input rows.
			IPropertyBag[] deleteData = resultsTable.SelectRows(delete.ih().I());
			Builder = new DeleteCommand(Config, Settings, deleteData);
			Builder.Initialize(Query);
			ConnectionInfo query = new ConnectionInfo(TargetName, MessageFactory.CommandCollection, Settings.SlaveOk);
			query.receivedCount = -1;
			query.pendingBytes = Builder.GetOpeningBytes();
			query.bufferedBytes = Builder.GetClosingBytes();
			ResponseBuilderBase index = new SingleRowBuilder(Settings, PathNode.ParseDotted("ok, n", "ok, n"));
			CommandExchange ahfVar = new CommandExchange(Context, query, index);
			ahfVar.xO();
			ahfVar.xV();
            ResultInfoWriter.BuildLastResultInfo(resultsTable, deleteData, new ItemList<IPropertyBag>());
			IRecordCursor xPVar = new IndexedColumnReader(result);
			return xPVar;
		}
	}

	/// <summary>
	///  This class is responsible for executing the given UPDATE statement 
	///  without a result table against the MongoDB server.
	/// </summary>
	internal sealed class BulkInsertPlan : PlanBuilderBase
	{
		private readonly QueryResult result = new QueryResult(new ColumnInfo[0]);

		/// <summary>
		///  Constructor
		/// </summary>
		/// 
		/// <param name="position">
		///  IRowset object being populated (if any)
		/// </param>
		/// 
		/// <param name="context">
		///  IQueryContext for this command
		/// </param>
		/// 
		/// <param name="schema">
		///  MongoDB schema representation object
		/// </param>
		protected internal BulkInsertPlan(IDataSource context, MongoConnection2 position, CacheScope schema, QueryParameters columns) : base(context, position, schema, columns)
		{
		}

		/// <summary>
		///  Executes a SQL UPDATE statement against the Database
		/// </summary>
		/// <returns>
		///   one empty row per affected document
		/// </returns>
		protected internal override IRecordCursor BuildPlan()
		{
			Builder = new UpdateCommand(Config, Settings, new IPropertyBag[0]);
			Builder.Initialize(Query);
			ConnectionInfo query = new ConnectionInfo(TargetName, MessageFactory.CommandCollection, Settings.SlaveOk);
			query.receivedCount = -1;
			query.pendingBytes = Builder.GetOpeningBytes();
			query.bufferedBytes = Builder.GetClosingBytes();
			ResponseBuilderBase index = new SingleRowBuilder(Settings, PathNode.ParseDotted("ok, n", "ok, n"));
			CommandExchange ahfVar = new CommandExchange(Context, query, index);
			ahfVar.xO();
			// The ok and n fields arrive as text and are converted before use. Only ok == 1 counts
			// as success, and in that case one empty row is produced per affected document, so n =
			// 3 gives three rows.
			int isSuccessful = (int)ValueConverter.avf.C((string)ahfVar.PJ(0), 11, 255);
			int affected = (int)ValueConverter.avf.C((string)ahfVar.PJ(1), 11, 255);
			if (1 == isSuccessful)
			{
				for (int i = 0; i < affected; i++)
				{
					this.result.Pending.Add(RowFactory.C());
				}
			}
			ahfVar.xV();
			IRecordCursor xPVar = new IndexedColumnReader(this.result);
			return xPVar;
		}
	}

	/// <summary>
	///  This class is responsible for executing the given UPDATE statement 
	///  against the MongoDB server.
	/// </summary>
	internal sealed class ExplainCommandPlan : PlanBuilderBase
	{
		private readonly BulkRowsTable resultsTable;
		private readonly QueryResult result = new QueryResult(new ColumnInfo[0]);

		/// <summary>
		///  Constructor
		/// </summary>
		/// 
		/// <param name="position">
		///  IRowset object being populated (if any)
		/// </param>
		/// 
		/// <param name="context">
		///  IQueryContext for this command
		/// </param>
		/// 
		/// <param name="schema">
		///  MongoDB schema representation object
		/// </param>
		protected internal ExplainCommandPlan(IDataSource context, MongoConnection2 position, CacheScope schema) : base(context, position, schema, new QueryParameters())
		{
			this.resultsTable = ((MongoConnection)Config).r();
		}

		/// <summary>
		///  This member function execute update query against the
		///  Database.
		/// </summary>
		/// 
		/// <returns>
		///  empty result.
		/// </returns>
		protected internal override IRecordCursor BuildPlan()
		{
			resultsTable.DropTable("LastResultInfo");
			QueryNode2 update = (QueryNode2)Query;
			// The update's source rows come from the temporary table named by the statement. The
			// write errors are not read here, so an empty error list is passed on.
			IPropertyBag[] updateData = resultsTable.SelectRows(update.r().I());
			Builder = new UpdateCommand(Config, Settings, updateData);
			Builder.Initialize(Query);
			ConnectionInfo query = new ConnectionInfo(TargetName, MessageFactory.CommandCollection, Settings.SlaveOk);
			query.receivedCount = -1;
			query.pendingBytes = Builder.GetOpeningBytes();
			query.bufferedBytes = Builder.GetClosingBytes();
			ResponseBuilderBase index = new SingleRowBuilder(Settings, PathNode.ParseDotted("ok, n", "ok, n"));
			CommandExchange ahfVar = new CommandExchange(Context, query, index);
			ahfVar.xO();
			ahfVar.xV();
			ResultInfoWriter.BuildLastResultInfo(this.resultsTable, updateData, new ItemList<IPropertyBag>());
			IRecordCursor xPVar = new IndexedColumnReader(result);
			return xPVar;
		}
	}

	/// <summary>
	///  This class is responsible for executing the given command
	///  against the Database.
	/// </summary>
	internal sealed class DropCommandPlan : PlanBuilderBase
	{
		private readonly QueryResult result = new QueryResult(new ColumnInfo[0]);

		/// <summary>
		///  Constructor
		/// </summary>
		/// 
		/// <param name="position">
		///  IRowset object being populated (if any)
		/// </param>
		/// 
		/// <param name="context">
		///  IQueryContext for this command
		/// </param>
		/// 
		/// <param name="schema">
		///  MongoDB schema representation object
		/// </param>
		protected internal DropCommandPlan(IDataSource context, MongoConnection2 position, CacheScope schema) : base(context, position, schema, new QueryParameters())
		{
		}

		/// <summary>
		///  This member function executes the command against the
		///  Database. Empty result is passed on to the consumer.
		/// </summary>
		/// 
		/// <returns>
		///  empty result.
		/// </returns>
		protected internal override IRecordCursor BuildPlan()
		{
			// The reply is read only to complete the exchange; its ok and n values are never
			// examined.
			Builder = new aRW(Config, Settings);
			Builder.Initialize(Query);
			ConnectionInfo query = new ConnectionInfo(TargetName, MessageFactory.CommandCollection, Settings.SlaveOk);
			query.receivedCount = -1;
			query.pendingBytes = Builder.GetOpeningBytes();
			query.bufferedBytes = Builder.GetClosingBytes();
			ResponseBuilderBase index = new SingleRowBuilder(Settings, PathNode.ParseDotted("ok, n", "ok, n"));
			CommandExchange ahfVar = new CommandExchange(Context, query, index);
			ahfVar.xO();
			ahfVar.xV();
			IRecordCursor xPVar = new IndexedColumnReader(result);
			return xPVar;
		}
	}
}
