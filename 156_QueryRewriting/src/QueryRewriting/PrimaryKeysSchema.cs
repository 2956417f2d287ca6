/*
 * Returns the primary-key columns of the requested tables as the sys_primarykeys rowset.
 * Initialize fills six column definitions at their index-constant slots. BuildRows resolves the
 * catalog, schema, table and column restrictions and reads the keys from the connection. It drops
 * keys whose column name fails the filter and builds one row per remaining key over the built-in
 * and customized columns. Unlike KeyColumnsSchema, it does not check the table name for wildcards
 * before the lookup.
 */
using System;
using System.Data.Odbc;
namespace QueryRewriting {
    /// <summary>
    /// Encapsulates the primary keys schema table.
    /// </summary>
    internal sealed class PrimaryKeysSchema : SchemaRowsetBase {
        /// <summary>
        /// Initializes a new instance of the PrimaryKeysSchema class.
        /// </summary>
        public PrimaryKeysSchema() : base("sys_primarykeys")
        {
        }

        /// <summary>
        /// Builds the collection of SchemaColumns supported by the primary keys schema rowset.
        /// </summary>
        public override void Initialize() {
            // Six slots for the index constants 0 through 5.
            this.Columns = new ColumnInfo2[6];

            this.Columns[PrimaryKeyCatalogIndex]  = CreateColumn(PrimaryKeyCatalogIndex,  "CatalogName", 255);
            this.Columns[PrimaryKeySchemaIndex]     = CreateColumn(PrimaryKeySchemaIndex,     "SchemaName", 255);
            this.Columns[PrimaryKeyTableIndex]    = CreateColumn(PrimaryKeyTableIndex,    "TableName", 512);
            this.Columns[PrimaryKeyColumnIndex]           = CreateColumn(PrimaryKeyColumnIndex,           "ColumnName", 512);
            this.Columns[KeySeqIndex]             = CreateErrorColumn(KeySeqIndex,             "KeySeq");
            this.Columns[PrimaryKeyNameIndex] = CreateColumn(PrimaryKeyNameIndex,           "KeyName", 255);

            base.Initialize();
        }


        #region  Internal Methods

        /// <summary>
        /// Gets the primary key columns of the requested tables.
        /// </summary>
        public override ResultList<ResultRow> BuildRows(IQuerySource source, ColumnSetNode node, BindParameterList parameters) {
            Connection connection = (Connection)((ConnectionAdapter)source).GetConnection();

            string catalog = ResolveName(node, "CatalogName", parameters);
            string schema = ResolveName(node, "SchemaName", parameters);
            string table = ResolveName(node, "TableName", parameters);
            SchemaRowsetBase.LikeFilter columnFilter = ResolveFilter(node, "ColumnName", parameters);
            
            ConnectionDescriptor2[] keys = null;
            try
            {
                // Only LogChanges and Verbose are set. The other flags keep the values a new
                // ProviderFeatureFlags starts with.
                ProviderFeatureFlags flags = new ProviderFeatureFlags();
                flags.LogChanges = true;
                flags.Verbose = true;
                keys = connection.ReadPrimaryKeys(catalog, schema, table, flags);
            }
            catch(Exception ex)
            {
                // Errors that IsIgnorableError does not flag are swallowed, which leaves keys null
                // and produces an empty list. Unlike the other rowsets, there is no separate
                // driver-failure check here.
                bool rethrow = IsIgnorableError(source, ex);
                if(rethrow)
                {
                    throw;
                }
            }
            bool empty = keys == null;
            if(empty)
            {
                return new ResultList<ResultRow>();
            }
            ResultList<ResultRow> block = new ResultList<ResultRow>();

            XmlNodeBase[] customColumns = GetCustomizedColumns(source);
            ColumnInfo2[] columns = MergeColumns(this.Columns, customColumns);
            RowLayout layout = BuildColumnIndex(columns);
            for(int i = 0; i < keys.Length; i++)
            {
                ConnectionDescriptor2 key = keys[i];
                // Pattern takes precedence over EscapedPattern. With neither set, all keys are
                // kept.
                if(columnFilter.Pattern != null)
                {
                    if(!StringUtil2.MatchesPattern(columnFilter.Pattern, key.GetScheme()))
                    {
                        continue;
                    }
                }
                else if(columnFilter.EscapedPattern != null)
                {
                    if(!StringUtil2.EqualsIgnoreCase(columnFilter.EscapedPattern, key.GetScheme()))
                    {
                        continue;
                    }
                }
                RowValues values = new RowValues(columns.Length);
                values.SetSize(columns.Length);
                values.SetValue(PrimaryKeyCatalogIndex,                 key.GetDatabase());
                values.SetValue(PrimaryKeySchemaIndex,                key.GetUserName());
                values.SetValue(PrimaryKeyTableIndex,          key.GetToken());
                values.SetValue(PrimaryKeyColumnIndex,                key.GetScheme());
                // KeySeq holds GetPort() converted to text by String.Concat.
                values.SetValue(KeySeqIndex,              String.Concat(key.GetPort()));
                values.SetValue(PrimaryKeyNameIndex,     key.GetHost());

                FillCustomValues(customColumns, values, key);
                ResultRow row = new RowResult(new ResultSource(String.Empty, new RowSource(false, layout, values, null)), true);
                block.Add(row);
            }
            return block;
        }
        #endregion
        #region  Constants
        public static readonly int PrimaryKeyCatalogIndex = 0;
        public static readonly int PrimaryKeySchemaIndex = 1;
        public static readonly int PrimaryKeyTableIndex = 2;
        public static readonly int PrimaryKeyColumnIndex = 3;
        public static readonly int KeySeqIndex = 4;
        public static readonly int PrimaryKeyNameIndex = 5;
        #endregion
    }
}
