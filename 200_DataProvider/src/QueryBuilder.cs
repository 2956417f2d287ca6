/*
 * Builds a result set by wrapping or replacing the one it holds. Each With method returns this, so
 * calls can be chained and GetResultSet read at the end. WithPaging and the two column methods
 * wrap the current result set and fail if there is none. WithCachedRows, WithRows and WithRow
 * replace it with a CachedResultSet. The two Create methods build a SchemaResultSet from rows
 * passed in and return it without storing it.
 */
using System;

namespace DataProvider
{
	internal class QueryBuilder
	{
		private IDatabaseEx database;

		private ResultSet resultSet;

		public QueryBuilder(IDatabaseEx database, ResultSet resultSet)
		{
			this.database = database;
			this.resultSet = resultSet;
		}

		public QueryBuilder WithPaging(IQueryState state, int bufferSize)
		{
			// Paging wraps only a ResultSetBase; a null result set or any other kind fails with an
			// internal error.
			if (resultSet == null)
			{
				throw ErrorFactory5.d("Internal Error. ", "Result set is not ready.", new object[0]);
			}
			QueryBuilder result;
			if (!(resultSet is ResultSetBase))
			{
				throw ErrorFactory5.d("Internal Error. ", "The paging is not supported for this type of ResultSet.", new object[0]);
			}
			BufferedResultSet buffered = new BufferedResultSet(database, state, (ResultSetBase)resultSet);
			buffered.SetBufferSize(bufferSize);
			// The buffered wrapper replaces the held result set, so any later With call wraps the
			// buffered one.
			resultSet = buffered;
			result = this;
			return result;
		}

		public QueryBuilder WithColumns(FormulaBuilder resolver, ColumnSchemaRow schema, bool ready)
		{
			if (resultSet == null)
			{
				throw ErrorFactory5.d("Internal Error. ", "Result set is not ready.", new object[0]);
			}
			// The column namer is built from the current result set's columns, and the same ready
			// flag goes to both builder.T and the wrapper.
			ColumnBuilder builder = new ColumnBuilder(resultSet.GetColumns());
			builder.T(ready);
			WrapperResultSet wrapper = new WrapperResultSet(database, schema, resultSet);
			wrapper.SetTypeResolver(resolver);
			wrapper.SetColumnNamer(builder);
			wrapper.SetReady(ready);
			wrapper.Initialize();
			resultSet = wrapper;
			QueryBuilder result = this;
			return result;
		}

		public QueryBuilder WithColumnNamer(FormulaBuilder resolver, ColumnNamer namer, ColumnSchemaRow schema, bool ready)
		{
			if (resultSet == null)
			{
				throw ErrorFactory5.d("Internal Error. ", "Result set is not ready.", new object[0]);
			}
			// Works like WithColumns, but uses the namer passed in instead of one built from the
			// current columns.
			WrapperResultSet wrapper = new WrapperResultSet(database, schema, resultSet);
			wrapper.SetTypeResolver(resolver);
			wrapper.SetColumnNamer(namer);
			wrapper.SetReady(ready);
			wrapper.Initialize();
			resultSet = wrapper;
			QueryBuilder result = this;
			return result;
		}

		public QueryBuilder WithCachedRows(int rowCount)
		{
			// The earlier result set is dropped, not wrapped, so none of its rows carry over.
			CachedResultSet cached = new CachedResultSet(database, rowCount);
			cached.Reset();
			resultSet = cached;
			return this;
		}

		public QueryBuilder WithRows(ConnectionSettings5[] columns, ResultList<TypeMappingList> rows)
		{
			CachedResultSet cached = new CachedResultSet(database, columns, rows);
			cached.Reset();
			resultSet = cached;
			return this;
		}

		public QueryBuilder WithRow(ConnectionSettings5[] columns, TypeMappingList row)
		{
			// The single row goes into a one-item list so it takes the same path as WithRows.
			ResultList<TypeMappingList> rows = new ResultList<TypeMappingList>();
			rows.Add(row);
			CachedResultSet cached = new CachedResultSet(database, columns, rows);
			cached.Reset();
			resultSet = cached;
			return this;
		}

		public ResultSet CreateSchemaResultSet(ParsedStatement statement, ColumnInfoCollection columns, RecordList2<AttributeCollection2> rows, QualifiedName table)
		{
			ColumnSchemaRow node = statement.GetNode();
			ColumnSchemaRow schema = ColumnBuilder.I(columns.ToArray(), table, false, node);
			SchemaResultSet schemaResultSet = new SchemaResultSet(database, schema, rows);
			schemaResultSet.SetColumnNamer((ColumnNamer)new bpy(schema.Ga(), columns.ToArray()));
			schemaResultSet.Initialize(null);
			ResultSet result = schemaResultSet;
			return result;
		}

		public ResultSet CreateTableResultSet(ColumnInfoCollection columns, RecordList2<AttributeCollection2> rows, QualifiedName table)
		{
			ConnectionProperties<string, ColumnInfoCollection> tables = new ConnectionProperties<string, ColumnInfoCollection>();
			// The table's columns are keyed by its lower-cased name.
			tables.I(table.GetName().ToLower(), columns);
			SelectStatement select = ColumnBuilder.W(columns, table.GetName(), false).d();
			ColumnNamer namer = new bpZ(database, select, tables, false);
			SchemaResultSet schemaResultSet = new SchemaResultSet(database, select, rows);
			schemaResultSet.SetColumnNamer(namer);
			// Unlike CreateSchemaResultSet, which passes null, this passes the table map to
			// Initialize.
			schemaResultSet.Initialize(tables);
			ResultSet result = schemaResultSet;
			return result;
		}

		public ResultSet GetResultSet()
		{
			return resultSet;
		}
	}
}
