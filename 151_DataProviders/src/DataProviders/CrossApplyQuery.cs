/*
 * Runs a cross-apply table function over a flat argument list. Initialize must run first: it reads
 * a column count, the column names, a value count and a table name, and builds a SELECT text.
 * BuildOperation reparses that text on each call, replaces the primary table source's row values
 * with the passed values, binds the command and passes it to the metadata's Query. GetRows
 * executes the operation only for its column layout and closes the reader; CreateReader returns an
 * open reader whose cells ReadColumn wraps.
 */
using System;
namespace DataProviders {
	internal class CrossApplyQuery : TableFunction {
		public static string TableValueMarker = "CA_TABLEVALUE";
		public static string CrossApplyError = "Cross apply function error";
		private string sql;
		private IDatabricksMetadata metadata;
		private CommandSink sink;
		/// <summary>
		/// Argument layout, e.g. with columnCount 2 and valueCount 3: arg 0 = 2, args 1-2 are
		/// column names, arg 3 = 3, args 4-6 are values, arg 7 is the table name.
		/// </summary>
		private int valueCount;
		private int columnCount;
		private DataContext context;
		private ISession session;

		/* Methods */
		public CrossApplyQuery(string name, ITreeNode parent, ISession session) : base(name, parent)
		{
			this.context = session.GetContext();
			this.session = session;
			this.metadata = new MetadataProvider(this.context, new NullCatalog());
		}
		/// <summary>
		/// Throws CrossApplyError when the index is past the argument count or the argument is not
		/// a value node.
		/// </summary>
		private IObjectNode GetArgumentNode(int index)
		{
			if (this.GetArgumentCount() <= index)
				throw new Exception(CrossApplyQuery.CrossApplyError);
			ITreeNode node = (ITreeNode) this.GetArgument(index);
			if (!node.IsValue())
				throw new Exception(CrossApplyQuery.CrossApplyError);
			IObjectNode result = (IObjectNode) node;
			return result;
		}
		private IOperation BuildOperation()
		{
			IIndexedList arguments = this.GetArgumentList(null);
			IObjectNode[] values = new IObjectNode[this.valueCount];
			for (int i = 0; i < this.valueCount; i = i + 1) {
				// Values start after the count, the columnCount names and the value count; with
				// columnCount 2, i = 0 reads position 4.
				int position = i + this.columnCount + 2;
				values[i] = arguments.GetItem(position);
			}
			ExecuteCommand command = ExecuteCommand.Parse(this.sql);
			if (null != values) {
				TableSource source = command.GetQuery().GetPrimaryItem().GetTableSource();
				ExprList<SqlExpr> items = source.GetRowValues().GetItems();
				items.Clear();
				for (int i = 0; i < values.Length; i = i + 1) {
					IObjectNode value = values[i];
					object key = value.GetKey();
					// Each value becomes a literal built from its key and default rank, in place
					// of the parsed row values.
					LiteralFactory factory = new LiteralFactory(value.DefaultRank(), key, null);
					VariableRef term = new VariableRef(new Literal(factory));
					items.Add(term);
				}
			}
			ExecuteCommand.Bind(command, (ConnectionProperties) this.context, OptionSet.Create(OptionSet.Defaults));
			IOperation operation = this.metadata.Query(new CommandExecution(command, 1));
			return operation;
		}
		protected override void Initialize(ISession session)
		{
			this.sink = session.GetCommandSink();
			int position = 0;
			IObjectNode columnCountNode = this.GetArgumentNode(position);
			this.columnCount = (int) columnCountNode.GetKey();
			position = position + this.columnCount + 1;
			IObjectNode valueCountNode = this.GetArgumentNode(position);
			this.valueCount = (int) valueCountNode.GetKey();
			position = position + this.valueCount + 1;
			IObjectNode tableNode = this.GetArgumentNode(position);
			string table = (string) tableNode.GetKey();
			SqlStringBuilder builder = new SqlStringBuilder("SELECT ");
			for (int i = 0; i < this.columnCount; i = i + 1) {
				if (i > 0)
					builder.Append(",");
				IObjectNode columnNode = this.GetArgumentNode(i + 1);
				string column = (string) columnNode.GetKey();
				builder.Append(column);
			}
			builder.Append(" FROM ").Append("#dummy");
			// The table name is appended straight after "#dummy" with no separator.
			builder.Append(table);
			this.sql = builder.ToString();
		}
		protected override ColumnInfo[] GetRows()
		{
			IOperation operation = this.BuildOperation();
			TableSource source = operation.GetStatement().GetCommand().GetQuery().GetPrimaryItem().GetTableSource();
			string tableName = source.GetName();
			// A null reader or null columns gives an empty array; once a reader exists, the
			// finally block closes it on every path.
			IBlockReader reader = this.metadata.Execute(operation, this.sink, 2);
			if (null == reader) {
				ColumnInfo[] empty = new ColumnInfo[0];
				return empty;
			}
			try {
				ColumnInfo[] columns = reader.GetColumns();
				if (null == columns) {
					ColumnInfo[] none = new ColumnInfo[0];
					return none;
				}
				ColumnInfo[] result = new ColumnInfo[columns.Length];
				for (int i = 0; i < columns.Length; i = i + 1) {
					ColumnInfo column = columns[i];
					// Both table arguments take the table source's name.
					ColumnInfo definition = ColumnDefinition.Create(column.GetColumnName(), tableName, tableName, column.GetDataType(), column.GetLength(), column);
					result[i] = definition;
				}
				return result;
			} finally {
				reader.Close();
			}
		}
		protected override IBlockReader CreateReader(INodeList nodes)
		{
			IOperation operation = this.BuildOperation();
			// Unlike GetRows, this leaves the reader open and does not close it.
			IBlockReader reader = this.metadata.Execute(operation, this.sink, 0);
			return reader;
		}
		protected override IObjectNode ReadColumn(IBlockReader reader, int column)
		{
			// Reads the column's SQL type on every call and uses it both to fetch the value and to
			// wrap it.
			int type = (reader.GetColumns())[column].GetSqlType();
			object value = reader.GetValue(column, type);
			EntryValue entry = new EntryValue(value, type, this.session.GetOptions());
			return entry;
		}
	} /* class DataProviders.CrossApplyQuery */
} /* Package DataProviders */
