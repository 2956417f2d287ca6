/*
 * Base class for in-memory catalog result tables. A subclass's DefineColumns registers column
 * descriptors through AddColumn. Rows of cells are collected with AddRow or InsertRow, and
 * BuildResult turns columns and rows into a reader-style result set. Rows hold cells by position,
 * so each row needs one cell per column in ordinal order. The row list is created lazily, so
 * adding a row before the list exists still works.
 */
using System;

namespace QueryEngine
{
    internal abstract class SchemaTableBase {
        public abstract void DefineColumns();
        public void SetContext(IConnectionSettings settings) {
            context = settings;
        }
        protected void EnsureRows() {
            if (rows == null) {
                rows = new ValueList<CellBatch>();
            }
        }
        /// <summary>
        /// Maps the column kind to an internal data-type code and byte size: integer 4, small
        /// integer 2, text 512, and 0 for date and any other kind. It stores a descriptor with a
        /// zero-based ordinal, so ordinal 1 becomes 0.
        /// </summary>
        protected void AddColumn(int ordinal, string name, SchemaColumnType type, string sourceName) {
            int dataType;
            int size = 0;
            ExtendedDescriptor descriptor;
            switch (type) {
            case SchemaColumnType.Integer:
                dataType = 11;
                size = 4;
                break;
            case SchemaColumnType.SmallInt:
                dataType = 10;
                size = 2;
                break;
            case SchemaColumnType.Text:
                dataType = 16;
                size = 512;
                break;
            case SchemaColumnType.Date:
                dataType = 5;
                break;
            default:
                dataType = 16;
                break;
            }
            descriptor = new ExtendedDescriptor(ordinal - 1, string.Empty, string.Empty, this.TableName, this.TableName, name, name, dataType, 0, size, size, 0, false, false, false, true, true, false, false, string.Empty, string.Empty, new TypedList<string>());
            columns.Add((ColumnMetadata)descriptor);
        }
        public void AddRow(CellBatch row) {
            if (rows == null) {
                this.EnsureRows();
            }
            rows.Add((object)row);
        }
        public void InsertRow(CellBatch row, int index) {
            if (rows == null) {
                this.EnsureRows();
            }
            rows.Insert(row, index);
        }
        /// <summary>
        /// Builds one result column per descriptor, using its display name. These are wrapped in a
        /// query block with a placeholder primary field. All rows are then filtered against all
        /// columns, and sorting is applied through a SchemaColumnResolver over the same column
        /// collection.
        /// </summary>
        public DbConnection2 BuildResult(IConnectionSettings settings) {
            ColumnList<ColumnBase> fields = new ColumnList<ColumnBase>();
            ColumnMetadata column;
            QueryBlock block;
            ResultSetBuilder builder;
            DbConnection2 result;
            Cursor2<ColumnMetadata> cursor = columns.GetColumns().CreateEnumerator();
            try {
                while (cursor.MoveNext()) {
                    column = cursor.Current;
                    fields.Add(new ResultColumn(column.GetDisplayName()));
                }
            } finally {
                if (cursor != null) {
                    ((System.IDisposable)cursor).Dispose();
                }
            }
            block = new QueryBlock((SqlDialect2)null);
            block.SetTableSources(fields);
            block.SetPrimaryField(new QueryField("__DUMMY_TABLE__"));
            builder = new ResultSetBuilder(settings, null).ApplyFilter(columns.GetAllColumns(), rows).ApplyCustomSorting((BindingCache)null, (ColumnResolverBase)new SchemaColumnResolver(columns), (IQueryNode)block, false);
            result = builder.GetResultSet();
            return result;
        }
        public abstract string TableName { get; }
        private ColumnCollection2 columns = new ColumnCollection2();
        private ValueList<CellBatch> rows = null;
        private IConnectionSettings context = null;
        protected SchemaTableBase() {
        }
    }
}
