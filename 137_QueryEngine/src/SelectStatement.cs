/*
 * Runs a select through the command factory, unless PageOps.M(ExecutionMode) holds and
 * ConnectionOption.ag is not set. In that case it returns an empty RowListResultSet without
 * querying the data source. The connection's column metadata for the result table picks the
 * columns with Xy() set. When there are any, the query is rebuilt to select just those from
 * QualifiedName, and the metadata is stored under the lowercased table name.
 */
using System;

namespace QueryEngine
{
	internal sealed class SelectStatement : AutoCacheQuery
	{
		protected internal override void PrepareQuery() {
			ApplyBindings();
		}

		protected internal override DataReader ExecuteCore()
		{
			if (PageOps.M(ExecutionMode) && !Connection.iX(ConnectionOption.ag, false))
			{
				CommandParameter query;
				TableInfo table;
				SyncHashtable<string, ColumnMetadataCollection> metadata;
				ColumnOptions options;
				IColumnInfo[] columns;
				NodeList<Expression> selectedColumns;
				JoinStatement select;
				RowListResultSet resultSet;
				DataReader result;

				query = CurrentQuery;
				table = GetResultName();
				metadata = new SyncHashtable<string, ColumnMetadataCollection>();

				if (table != null && table.A() != null)
				{
					options = new ColumnOptions();
					options.e = false;
					options.q = false;
					options.c = false;
					options.s = false;
					columns = Connection.x(table.I(), table.V(), table.A(), options);
					selectedColumns = new NodeList<Expression>();

					for (int i = 0; i < columns.Length; i++)
					{
						if (columns[i].Xy())
						{
							selectedColumns.Add(new ColumnExpression(columns[i].mf()));
						}
					}

					// With no Xy() columns, the original query and an empty metadata table are
					// used.
					if (selectedColumns.fv() > 0)
					{
						select = new JoinStatement(null);
						select.KX(selectedColumns);
						select.KP(QualifiedName);
						query = new CommandParameter(select);
						metadata.Put(table.A().ToLower(), new ColumnMetadataCollection(columns));
					}
				}

				resultSet = new RowListResultSet(Connection, query.U(), new ItemList<IDocumentNode>());
				resultSet.Initialize(metadata);
				result = resultSet;
				return result;
			}

			return CreateBaseCommand();
		}

		/// <summary>
		/// Overridden as a no-op, so the base class adds no select columns.
		/// </summary>
		public override void BuildSelectColumns(CommandParameter query)
		{
		}

		protected internal override DataReader CreateBaseCommand()
		{
			IExecutionSource source;
			DbRequest request;
			int flags;
			DataReader result;
			source = GetCommandFactory();
			request = new DbRequest(CurrentQuery, GetPosition(), null, null);
			// Runs with GetFlags() rather than ExecutionMode and the position from GetPosition().
			flags = GetFlags();
			base.Statement = source.oG(request);
			result = source.lu(base.Statement, Parameters, flags);
			return result;
		}
	}
}
