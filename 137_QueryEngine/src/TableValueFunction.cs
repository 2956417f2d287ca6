/*
 * Table source that runs a generated SELECT through a query executor and exposes its result as
 * rows. DescribeSchema reads the child arguments to build the SQL text. LoadColumns runs the query
 * once for column metadata, OpenCursor runs it again for data, and ReadValue wraps each field as a
 * value node. Every run reparses the SQL and replaces the routine arguments in its FROM clause
 * with the current parameter values.
 */
using System;
using System.Data;

namespace QueryEngine
{
	internal class TableValueFunction : TableFunctionSource
	{
		public TableValueFunction(string name, IExpression parent, IQueryContext queryContext) : base(name, parent)
		{
			session = queryContext.GetSession();

			context = queryContext;
			executor = new QueryExecutor(session, new TableValueHandler());
		}

		
		/// <summary>
		/// Throws an Exception with CrossApplyErrorMessage when the index is past the last child or
		/// the child is not a root expression.
		/// </summary>
		private IValueNode GetArgument(int index)
		{
			bool m = this.CountItems() <= index;
			if (m)
			{
				throw new Exception(CrossApplyErrorMessage);
			}

			IExpression argument = (IExpression)GetAt(index);

			m = !argument.IsRoot();
			if (m)
			{
				throw new Exception(CrossApplyErrorMessage);
			}

			IValueNode value = (IValueNode)argument;
			return value;
		}

		
		private IResultCursor ExecuteQuery()
		{
			IGroupKey row = ExecuteBase(null);

			IValueNode[] values = new IValueNode[parameterCount];

			for (int i = 0; i < parameterCount; ++i)
			{
				// Parameters follow the column count and the column texts, so with two columns the
				// first parameter is at index 4.
				int m = i + columnCount + 2;

				values[i] = row.GetNodeAt(m);
			}

			CommandParameter statement = CommandParameter.Parse(sql);

			if (values != null)
			{
				RoutineDef routine = statement.GetQuery().GetFromClause().GetRoutine();

				NodeList<Expr> arguments = routine.GetArguments().GetItems();
				arguments.Clear();

				for (int i = 0; i < values.Length; ++i)
				{
					IValueNode s = values[i];

					object t = s.GetValue();

					ColumnExpr v = new ColumnExpr(new BoolConstant(new MarkerStyle(s.GetSize(), t, null)));
					arguments.Add(v);
				}
			}

			string[] w = ColumnFilter2.AllColumns;

			ColumnFilter2 filter = ColumnFilter2.Create(w);

			CommandParameter.Prepare(statement, (IResultSource)session, new MetadataGateway(session.GetSelf()), filter);

			IResultCursor cursor = executor.Execute(new DbRequest(statement, 1));

			return cursor;
		}

		/// <summary>
		/// Argument layout: the column count, then that many column texts, then the parameter
		/// count, then that many parameters, then the query tail. With two columns and one
		/// parameter, the counts sit at 0 and 3, the parameter at 4 and the tail at 5.
		/// </summary>
		protected override void DescribeSchema(IQueryContext queryContext)
		{
			options = queryContext.GetOptions();

			int h = 0;

			IValueNode i = GetArgument(h);
			columnCount = (int)i.GetValue();
			h += columnCount + 1;

			IValueNode m = GetArgument(h);
			parameterCount = (int)m.GetValue();
			h += parameterCount + 1;

			IValueNode o = GetArgument(h);
			string q = (string)o.GetValue();

			SqlBuilder r = new SqlBuilder("SELECT ");
			for (int s = 0; s < columnCount; ++s)
			{
				if (s > 0)
				{
					r.Append(",");
				}

				IValueNode t = GetArgument(s + 1);

				string v = (string)t.GetValue();

				r.Append(v);
			}

			r.Append(" FROM ").Append("#DUMMY");
			// The tail is appended directly after the placeholder table name with no separator, so
			// it must bring its own leading space.
			r.Append(q);

			sql = r.ToString();
		}

		
		/// <summary>
		/// Runs the query only to read column metadata, labelling every column with the routine
		/// name as both table and base table. The reader is closed in finally, and a null reader or
		/// null column list yields an empty array.
		/// </summary>
		protected override IColumnInfo[] LoadColumns()
		{
			IResultCursor a = ExecuteQuery();

			RoutineDef h = a.GetTable().GetCommand().GetQuery().GetFromClause().GetRoutine();
			string i = h.GetName();

			DataReader m = executor.OpenReader(a, options, 2);

			if (m == null)
			{
				return new IColumnInfo[0];
			}

			try
			{
				IColumnInfo[] o = m.GetColumns();

				bool q = o == null;
				if (q)
				{
					return new IColumnInfo[0];
				}

				IColumnInfo[] r = new IColumnInfo[o.Length];

				for (int s = 0; s < o.Length; ++s)
				{
					IColumnInfo t = o[s];

					IColumnInfo v = ColumnDefinition3.FromColumn(t.GetOrdinal(), i, i, t.GetColumnName(), t.GetBaseColumnName(), t);
					r[s] = v;
				}

				return r;
			}
			finally
			{
				m.Close();
			}
		}

		
		protected override DataReader OpenCursor(IRow row)
		{
			IResultCursor h = ExecuteQuery();
			DataReader i = executor.OpenReader(h, options, 0);

			return i;
		}

		
		/// <summary>
		/// Reads the field using its column's data type and wraps it with the context's
		/// cancellation flag.
		/// </summary>
		protected override IValueNode ReadValue(DataReader reader, int index)
		{
			int i = reader.GetColumns()[index].GetDataType();

			object m = reader.GetMappedValue(index, i);

			IValueNode o = new IntegerConstant(m, i, context.IsCancelled());

			return o;
		}

		private int parameterCount;
		private int columnCount;
		private IQueryContext context;
		private IExecutionSource executor;
		private ISessionContext session;
		private ExecutionContext options;
		private string sql;

		public static string TableValueTypeName = "CA_TABLEVALUE";
		public static string CrossApplyErrorMessage = "Cross apply function error";
	}
}
