using System;
using System.Data;

namespace QueryEngine {
    /// <summary>
    /// Resolves column metadata for queries from a list of row descriptions.
    /// </summary>
    internal class CacheSchemaBase : IVisitor {
        private ResultList<IRequestParameters> extraColumns;
        private string tableName;
        protected internal DescriptorCollection schema;

        /// <summary>
        /// Builds the column metadata from the schema rows in aBrd.</summary>
        /// <param name="aConn">the owning connection.</param>
        /// <param name="aTableName">the table name to use when the rows name none.</param>
        /// <param name="aBrd">the rows describing the columns.</param>
        public CacheSchemaBase(ConnectionBase aConn, string aTableName, ResultList<IRequestParameters> aBrd) {
            this.extraColumns = new ResultList<IRequestParameters>();
            // At least try to get the metadata from this result set.
            ResultList<IRequestParameters> auxColumns = new ResultList<IRequestParameters>();
            bool aux = true;
            string aSuggestedTable = null;
            if (aBrd != null) {
                Cursor<IRequestParameters> rows = aBrd.B();
                try {
                    while (rows.MoveNext()) {
                        IRequestParameters rsc = rows.Current;
                        // Leading rows marked @isschema describe the columns; once a non-schema
                        // row follows them, later schema rows are treated as ordinary rows.
                        if (aux && rsc.GetText("@isschema") != null) {
                            // The first schema row naming a table wins.
                            if (aSuggestedTable == null) aSuggestedTable = rsc.GetText("TableName");
                            auxColumns.Add(rsc);
                        } else {
                            if (auxColumns.h() > 0) aux = false;
                            extraColumns.Add(rsc);
                        }
                    }
                } finally {
                    if (rows != null) ((IDisposable)rows).Dispose();
                }
                // Pick up the table name.
                if (MetadataHelper.Hs(aSuggestedTable)) aSuggestedTable = aTableName;

                SysConnection basicSourceMgr = new SysConnection(null);
                basicSourceMgr.SetConnection(aConn);
                ColumnInfo[] ple = basicSourceMgr.BuildColumns(aSuggestedTable, auxColumns, false);
                ColumnInfo[] descriptors = new ColumnInfo[ple.Length];
	            for (int col = 0; col < ple.Length; col++) {
		            ColumnInfo column = ple[col];
		            // Relies on BuildColumns returning one column per schema row in the same
		            // order.
		            IRequestParameters description = auxColumns.Ru(col);
		            string alias = description.GetText("BaseColumnName");
		            if (alias == null) alias = column.x();
		            descriptors[col] = new ColumnInfo(col, column.k(), column.j(), alias, column.r(), column);
	            }
                this.schema = new DescriptorCollection(descriptors);
            }
            // Set even when aBrd is null, so it stays null in that case and schema is never built.
            this.tableName = aSuggestedTable;
        }

        /// <summary>
        /// Returns the column metadata.
        /// </summary>
        /// <returns> the column metadata.
        /// </returns>
        public DescriptorCollection GetSchema() {
            DescriptorCollection r = this.schema;
            return r;
        }

        /// <returns> the rows that did not describe the schema.
        /// </returns>
        public ResultList<IRequestParameters> GetExtraColumns() {
            ResultList<IRequestParameters> r = this.extraColumns;
            return r;
        }

        public virtual void OnTableVisit(TableReference2 parent) {
        }

        public virtual void OnMetadataVisit(ISqlExpression aSchemaManager) {
        }

        public virtual void ValidateColumn(NamedExpression aColumn) {
            BindColumn(aColumn, this.schema);

            if (aColumn.GetBinding() == null) {
                // Raised only if BindColumn left no binding; BindColumn always sets one, using a
                // default column when nothing matches.
                throw ErrorFactory.w("MetadataSchemaMgr", "Unrecognized column [{0}] in query for table [{1}].", new Object[] { aColumn.Name(), tableName });
            }
        }

        public virtual void OnProcedureVisit(Condition aRow) {
        }

        /// <summary>
        /// Binds the column to the matching metadata, or to a default column when none matches.
        /// </summary>
        /// <param name="aColumn"> This is the query column to look up metadata for.
        /// </param>
        /// <param name="aSchemaManager"> the metadata to search.</param>
        private void BindColumn(NamedExpression aColumn, DescriptorCollection aSchemaManager) {
            String logName = aColumn.Name();
            String alias = aColumn.Alias();
            // Matching is done on both the column name and its alias; a miss binds a default
            // column instead of failing here.
            if (aSchemaManager != null && aSchemaManager.HasMatch(logName, alias)) {
                // Type it according to the description in the source.
                aColumn.SetBinding(this.CreateBinding(logName, alias, aSchemaManager));
            } else {
                // Type it according to the system defaults.
                aColumn.SetBinding(new ColumnBinding(new ColumnInfo(logName, aColumn.Alias())));
            }
        }

        /// <summary>
        /// Creates the binding for a column from its name and alias.
        /// </summary>
        /// <param name="aLogName"> the column name.</param>
        /// <param name="anAlias"> the column alias.</param>
        /// <param name="aSchemaManager"> the metadata to search.</param>
        /// <returns> the binding of the column.
        /// </returns>
        private ColumnBinding CreateBinding(String aLogName, String anAlias, DescriptorCollection aSchemaManager) {
            ColumnInfo c = aSchemaManager.FindMatch(aLogName, anAlias);
            ColumnBinding col = new ColumnBinding(c);
            // The binding keeps the name of the matched metadata column, which can differ from the
            // name used in the query.
            col.columnName = c.r();
            return col;
        }
    }

    internal sealed class ReaderSchemaBuilder : CacheSchemaBase {
        private System.Data.IDataReader reader;
        private DatabaseConnection connection;
        private string tableName;

        /// <summary>
        /// Builds the column metadata from the schema of a reader.</summary>
        /// <param name="aConn">the owning connection.</param>
        /// <param name="aConn2">the connection to the cache database.</param>
        /// <param name="aBrd">the reader whose schema is read.</param>
        /// <param name="aTableName">the table name.</param>
        public ReaderSchemaBuilder(ConnectionBase aConn, DatabaseConnection aConn2, System.Data.IDataReader aBrd, string aTableName) : base(aConn, aTableName, null) {
            this.reader = aBrd;
            connection = aConn2;
            // Shadows the base field of the same name, which is set from the base constructor.
            tableName = aTableName;
            ResultList<ColumnInfo> fields;
            try {
                fields = ReadColumns(aBrd.GetSchemaTable());
            } catch (Exception e) {
                // If we can't get a schema.. throw an exception.
                throw new MetadataException("CacheSchemaMgr", ExceptionMapper.n(e));
            }
            // Replaces the empty schema left by the base constructor, which received no rows.
            this.schema = new DescriptorCollection(fields.M(typeof(ColumnInfo)));
        }

        public override void OnMetadataVisit(ISqlExpression aSchemaManager) {
            // Required so the columns read from the reader are kept.
        }

        private int ToInt(Object anObject, int aDefault) {
            int rvalue = (anObject == null || anObject == System.DBNull.Value) ? aDefault : Convert.ToInt32(anObject);
            return rvalue;
        }

        private bool ToBool(Object anObject, bool aDefault) {
            bool rvalue = (anObject == null || anObject == System.DBNull.Value) ? aDefault : Convert.ToBoolean(anObject);
            return rvalue;
        }

        private ResultList<ColumnInfo> ReadColumns(DataTable aTable) {
            ResultList<ColumnInfo> fields = new ResultList<ColumnInfo>();

            // Parse the column names
            for (int cols = 0; cols < aTable.Rows.Count; cols++) {
                int roww = cols;
                DataRow drow = aTable.Rows[roww];
                Type columnType = (Type)drow["DataType"];

                // Schema columns are looked up before reading because providers do not all return
                // the same set; missing ones take the defaults here.
                bool key = (aTable.Columns.IndexOf("IsKey") > -1) ? ToBool(drow["IsKey"], false) : false;
                // Without a nullability value a key column is taken as not nullable and any other
                // column as nullable.
                bool allowDbNull = (aTable.Columns.IndexOf("IsNullable") > -1) ? ToBool(drow["IsNullable"], ! key) : ! key;
                bool readOnly = (aTable.Columns.IndexOf("IsReadOnly") > -1) ? ToBool(drow["IsReadOnly"], false) : false;
                bool autoIncrement = (aTable.Columns.IndexOf("IsAutoIncrement") > -1) ? ToBool(drow["IsAutoIncrement"], false) : false;

                int precision = (aTable.Columns.IndexOf("NumericPrecision") > -1) ? ToInt(drow["NumericPrecision"], 0) : 0;
                int scale = (aTable.Columns.IndexOf("NumericScale") > -1) ? ToInt(drow["NumericScale"], 0) : 0;
                int length = (aTable.Columns.IndexOf("ColumnSize") > -1) ? ToInt(drow["ColumnSize"], 0) : 0;
                // A missing ordinal falls back to the row position in the schema table.
                int ordinal = (aTable.Columns.IndexOf("Ordinal") > -1) ? ToInt(drow["Ordinal"], roww) : roww;
                int type = (int)IntParser.G(columnType);
                String typeName = IntParser.w((System.Data.DbType)type);

                // Now the string values we need..
                string catalog = drow["BaseCatalogName"] as string;
                string schemaName = drow["BaseSchemaName"] as string;
                string fullTable = null;
                // TableName is tried before BaseTableName; missing columns throw and are skipped
                // by the empty catches.
                try { fullTable = (fullTable == null) ? drow["TableName"] as string : fullTable; } catch { }
                try { fullTable = (fullTable == null) ? drow["BaseTableName"] as string : fullTable; } catch { }

                string columnName = drow["ColumnName"] as string;

                // Example: table Orders and column Id give [Orders][Id].
                String fullColumnName = MetadataHelper.Hm("[{0}][{1}]", new string[] { fullTable, columnName });

                string defaultValue = null;
                string extra = null;

                fields.Add(new ColumnInfo(ordinal, fullColumnName, catalog, schemaName, fullTable, fullTable, columnName, columnName, type, length, precision, scale, typeName, false, false, false, allowDbNull, readOnly, key, autoIncrement, defaultValue, extra, (ColumnOptions)null));
            }
            ResultList<ColumnInfo> columns = fields;
            return columns;
        }

        public DescriptorCollection GetSchema2() {
            DescriptorCollection r = this.schema;
            return r;
        }
    }
}
