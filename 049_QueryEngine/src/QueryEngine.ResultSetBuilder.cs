/*
 * Builds a result set step by step. The constructor takes the settings and a starting set, and
 * each Apply method either wraps the current set in a new one or replaces it outright. It stores
 * the result and returns the same builder, so calls can be chained before GetResultSet hands back
 * the final set. The two Build methods instead create a standalone ObjectResultSet from row data
 * and leave the stored set untouched.
 */
using System;
namespace QueryEngine
{
    internal class ResultSetBuilder
    {
        private DbConnection2 resultSet = default;

        private IConnectionSettings settings = default;

        public ResultSetBuilder(IConnectionSettings settings, DbConnection2 resultSet)
        {
            this.settings = settings;
            this.resultSet = resultSet;
        }

        /// <summary>
        /// Paging needs the current set to be a ColumnResultSet. Any other type, or a null set,
        /// ends in the exception built by ErrorFactory.q, and the stored set stays as it was.
        /// </summary>
        public ResultSetBuilder ApplyPaging(ReaderBase reader, int pageSize)
        {
            if (this.resultSet == null)
            {
                throw ErrorFactory.q("Internal Error. ", "Result set is not ready.", new object[0]);
            }

            if (this.resultSet is ColumnResultSet)
            {
                // The paged set keeps a reference to the ColumnResultSet it wraps and takes its
                // place, so later steps and GetResultSet see the paged set.
                CachingResultSet paged = new CachingResultSet(this.settings, reader, (ColumnResultSet)this.resultSet);
                paged.IsIgnoredType(pageSize);
                this.resultSet = paged;
                return this;
            }
            else
            {
                throw ErrorFactory.q("Internal Error. ", "The paging is not supported for this type of ResultSet.", new object[0]);
            }
        }

        /// <summary>
        /// Unlike ApplyCustomSorting, this method builds the name resolver itself over the current
        /// set's columns. qualifyNames sets both that resolver's by-name preference and the
        /// wrapper's naming flag.
        /// </summary>
        public ResultSetBuilder ApplySorting(BindingCache cache, IQueryNode query, bool qualifyNames)
        {
            if (this.resultSet == null)
            {
                throw ErrorFactory.q("Internal Error. ", "Result set is not ready.", new object[0]);
            }

            TableRefResolver resolver = new TableRefResolver(this.resultSet.GetColumns());
            resolver.SetPreferByName(qualifyNames);
            ResultSetWrapper2 wrapper = new ResultSetWrapper2(this.settings, query, this.resultSet);
            wrapper.SetColumnResolver(cache);
            wrapper.SetNameResolver(resolver);
            wrapper.SetQualifyNames(qualifyNames);
            // Initialize runs only after both resolvers and the naming flag are set, and only then
            // does the wrapper become the stored set.
            wrapper.Initialize();
            this.resultSet = wrapper;
            return this;
        }

        public ResultSetBuilder ApplyCustomSorting(BindingCache cache, ColumnResolverBase resolver, IQueryNode query, bool qualifyNames)
        {
            if (this.resultSet == null)
            {
                throw ErrorFactory.q("Internal Error. ", "Result set is not ready.", new object[0]);
            }

            ResultSetWrapper2 wrapper = new ResultSetWrapper2(this.settings, query, this.resultSet);
            wrapper.SetColumnResolver(cache);
            wrapper.SetNameResolver(resolver);
            wrapper.SetQualifyNames(qualifyNames);
            wrapper.Initialize();
            this.resultSet = wrapper;
            return this;
        }

        /// <summary>
        /// Neither this method nor the two filter methods read the current set or check it for
        /// null. The set built so far is dropped and replaced with a fresh CachedResultSet, so
        /// earlier wrapping no longer reaches GetResultSet.
        /// </summary>
        public ResultSetBuilder ApplyLimit(int limit)
        {
            CachedResultSet cached = new CachedResultSet(this.settings, limit);
            cached.Reset();
            this.resultSet = cached;
            return this;
        }

        public ResultSetBuilder ApplyFilter(ColumnMetadata[] columns, ValueList<CellBatch> batches)
        {
            CachedResultSet cached = new CachedResultSet(this.settings, columns, batches);
            cached.Reset();
            this.resultSet = cached;
            return this;
        }

        public ResultSetBuilder ApplySingleFilter(ColumnMetadata[] columns, CellBatch batch)
        {
            // The single batch is put into a one-item list so it goes through the same
            // CachedResultSet constructor as ApplyFilter.
            ValueList<CellBatch> batches = new ValueList<CellBatch>();
            batches.Add(batch);
            CachedResultSet cached = new CachedResultSet(this.settings, columns, batches);
            cached.Reset();
            this.resultSet = cached;
            return this;
        }

        public DbConnection2 BuildTableResult(SqlText sql, ColumnCollection2 columns, TypedList<ColumnSpec2> rows, QueryField field)
        {
            IQueryNode query = sql.B();
            IQueryNode schema = TableRefResolver.BuildSchema(columns.GetAllColumns(), field, false, query);
            ObjectResultSet result = new ObjectResultSet(this.settings, schema, rows);
            result.SetResolver(new ColumnMapper(schema.GetTableSources(), columns.GetAllColumns()));
            // The table result is bound with no named column tables, whereas BuildKeyedResult
            // binds one entry.
            result.Bind((SynchronizedTable<string, ColumnCollection2>)null);
            DbConnection2 output = result;
            return output;
        }

        public DbConnection2 BuildKeyedResult(ColumnCollection2 columns, TypedList<ColumnSpec2> rows, QueryField field)
        {
            // One table is registered, keyed by the field's column name in lower case, and the
            // same table instance goes to both the resolver and Bind. For a field whose column
            // name is "Orders", the key is "orders".
            SynchronizedTable<string, ColumnCollection2> tables = new SynchronizedTable<string, ColumnCollection2>();
            tables.Swap(field.GetColumnName().ToLower(), columns);
            ColumnSource source = TableRefResolver.CreateSchema(columns, field.GetColumnName(), false).Z();
            ColumnResolverBase resolver = new ColumnResolver(this.settings, source, tables, false);
            ObjectResultSet result = new ObjectResultSet(this.settings, source, rows);
            result.SetResolver(resolver);
            result.Bind(tables);
            DbConnection2 output = result;
            return output;
        }

        public DbConnection2 GetResultSet()
        {
            DbConnection2 output = this.resultSet;
            return output;
        }
    }
}
