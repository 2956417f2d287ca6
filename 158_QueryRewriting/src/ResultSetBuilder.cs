/*
 * Fluent builder that wraps or replaces a current reader step by step, each With call returning
 * the builder itself. The paging, transform, alias and projection steps wrap the existing reader
 * and throw "Result set is not ready" when there is none. The QwY steps ignore any current reader
 * and replace it with a fresh one. CreateRowSet and CreateNamedRowSet return a prepared
 * InMemoryCursor over cached rows and leave current untouched.
 */
using System;

namespace QueryRewriting {
	internal class ResultSetBuilder {

		private ConfigSource config = null;
		private DataReaderWrapper current = null;

		public ResultSetBuilder(ConfigSource configSource, DataReaderWrapper reader) {
			config = configSource;
			current = reader;
		}

		public ResultSetBuilder WithPaging(IPageSource pageSource, int pageSize) {
			ResultSetBuilder result;
			if (current == null) {
				throw CacheErrorFactory.W(ErrorCode.QueryError, "Result set is not ready.", new object[0]);
			}
			// Paging applies only to a CursorBase, and the PagedCursor then replaces it as
			// current.
			if (current is CursorBase) {
				PagedCursor queryRSPaging = new PagedCursor(config, pageSource, (CursorBase)current);
				queryRSPaging.EnablePaging(pageSize);
				current = queryRSPaging;
				result = this;
			} else {
				throw CacheErrorFactory.W(ErrorCode.QueryError, "The paging is not supported for this type of ResultSet.", new object[0]);
			}
			return result;
		}

		/// <summary>
		/// Differs from WithProjection only in the field resolver, which here is a Qje over the
		/// current reader's columns.
		/// </summary>
		public ResultSetBuilder WithTransform(ResultBuilder mapper, DbObject definition, bool useAliases) {
			if (current == null) {
				throw CacheErrorFactory.W(ErrorCode.QueryError, "Result set is not ready.", new object[0]);
			}
			Qje tableTag = new Qje(current.GetColumns());
			tableTag.r(useAliases);
			DirectResultSetReader querySortedResultSet = new DirectResultSetReader(config, definition, current);
			querySortedResultSet.SetColumnMapper(mapper);
			querySortedResultSet.SetFieldResolver(tableTag);
			querySortedResultSet.SetUseAliases(useAliases);
			querySortedResultSet.Initialize();
			current = querySortedResultSet;
			return this;
		}

		/// <summary>
		/// Uses ResultSetReader rather than DirectResultSetReader and applies the name map only
		/// when one is given.
		/// </summary>
		public ResultSetBuilder WithAliases(ResultBuilder mapper, DbObject definition, bool useAliases, LookupTable<string, string> nameMap) {
			if (current == null) {
				throw CacheErrorFactory.W(ErrorCode.QueryError, "Result set is not ready.", new object[0]);
			}
			Qje tableTag = new Qje(current.GetColumns());
			tableTag.r(useAliases);
			ResultSetReader queryExtSortRS = new ResultSetReader(config, definition, current);
			queryExtSortRS.SetColumnMapper(mapper);
			queryExtSortRS.SetFieldResolver(tableTag);
			queryExtSortRS.SetUseAliases(useAliases);
			if (nameMap != null) {
				queryExtSortRS.SetNameMap(nameMap);
			}
			queryExtSortRS.Initialize();
			current = queryExtSortRS;
			return this;
		}

		public ResultSetBuilder WithProjection(ResultBuilder mapper, ResolverBase resolver, DbObject definition, bool useAliases) {
			if (current == null) {
				throw CacheErrorFactory.W(ErrorCode.QueryError, "Result set is not ready.", new object[0]);
			}
			DirectResultSetReader querySortedResultSet = new DirectResultSetReader(config, definition, current);
			querySortedResultSet.SetColumnMapper(mapper);
			querySortedResultSet.SetFieldResolver(resolver);
			querySortedResultSet.SetUseAliases(useAliases);
			querySortedResultSet.Initialize();
			current = querySortedResultSet;
			return this;
		}

		public ResultSetBuilder WithAllRows() {
			// Passes -2 as the limit, whereas WithRowLimit passes the caller's value.
			QwY queryRSSchema = new QwY(config, -2);
			queryRSSchema.E();
			current = queryRSSchema;
			return this;
		}

		public ResultSetBuilder WithRowLimit(int limit) {
			QwY queryRSSchema = new QwY(config, limit);
			queryRSSchema.E();
			current = queryRSSchema;
			return this;
		}

		public ResultSetBuilder WithColumnList(ColumnDescriptor[] columns, ItemList<StringList2> indices) {
			QwY queryRSSchema = new QwY(config, columns, indices);
			queryRSSchema.E();
			current = queryRSSchema;
			return this;
		}

		public ResultSetBuilder WithColumn(ColumnDescriptor[] columns, StringList2 index) {
			// Single-index form of WithColumnList.
			ItemList<StringList2> indice = new ItemList<StringList2>();
			indice.Add(index);
			QwY queryRSSchema = new QwY(config, columns, indice);
			queryRSSchema.E();
			current = queryRSSchema;
			return this;
		}

		public DataReaderWrapper CreateRowSet(QueryDefinition query, ColumnMapping mapping, ValueList<IStringList> rows, MappingSpec table) {
			DbObject selTableDef = query.j();
			DbObject newTableDef = Qje.r(mapping.F(), table, false, selTableDef);
			InMemoryCursor queryRSTable = new InMemoryCursor(config, newTableDef, rows);
			// The context is set before Prepare, so Prepare keeps this IndexedResultResolver and
			// binds columns through it. No table map is passed.
			queryRSTable.SetContext(new IndexedResultResolver(newTableDef.GetDefinitionColumns(), mapping.F()));
			queryRSTable.Prepare(null);
			DataReaderWrapper result = queryRSTable;
			return result;
		}

		public DataReaderWrapper CreateNamedRowSet(ColumnMapping mapping, ValueList<IStringList> rows, MappingSpec table) {
			LookupTable<string, ColumnMapping> tables = new LookupTable<string, ColumnMapping>();
			// The table name is lowercased as the map key, and the same map goes to both the
			// resolver and Prepare.
			tables.j(table.M().ToLower(), mapping);
			SourceItem dtaDef = Qje.B(mapping, table.M(), false).B();
			ResolverBase resolver = new ResultResolver(config, dtaDef, tables, false);
			InMemoryCursor queryRSTable = new InMemoryCursor(config, dtaDef, rows);
			queryRSTable.SetContext(resolver);
			queryRSTable.Prepare(tables);
			DataReaderWrapper result = queryRSTable;
			return result;
		}

		public DataReaderWrapper GetCurrent() {
			DataReaderWrapper result = current;
			return result;
		}

	}
}
