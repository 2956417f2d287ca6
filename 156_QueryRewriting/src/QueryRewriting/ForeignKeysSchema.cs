/*
 * Lists foreign keys as a schema rowset in one of two directions, chosen by the ForeignKeyType
 * restriction. BuildRows turns the catalog, schema and table restrictions into like-filters and
 * passes their escaped patterns, together with a direction code of 1 or 2, to the connection's
 * GetProcedureColumns. It then checks each returned key against the same patterns before mapping
 * the key to a row. Initialize fixes fourteen columns at the static indexes, and the caller's
 * customized columns are merged in and filled from each key through FillCustomValues.
 */
using System;

namespace QueryRewriting
{
    /// <summary>
    /// ForeignKeys rowset.
    /// </summary>
    internal sealed class ForeignKeysSchema : SchemaRowsetBase
    {
        /// <summary>
        /// Create the ForeignKeysSchema instance.
        /// </summary>
        public ForeignKeysSchema() : base("sys_foreignkeys")
        {
        }
        /// <summary>
        /// Column indexes, used from the getter functions.
        /// </summary>
        public static readonly int CatalogNameOrdinal = 0;
        public static readonly int SchemaNameOrdinal = 1;
        public static readonly int TableNameOrdinal = 2;
        public static readonly int ColumnNameOrdinal = 3;
        public static readonly int PrimaryKeyNameOrdinal = 4;
        public static readonly int ForeignKeyNameOrdinal = 5;
        public static readonly int ReferencedCatalogNameOrdinal = 6;
        public static readonly int ReferencedSchemaNameOrdinal = 7;
        public static readonly int ReferencedTableNameOrdinal = 8;
        public static readonly int ReferencedColumnNameOrdinal = 9;
        public static readonly int ForeignKeyTypeOrdinal = 10;
        public static readonly int KeySeqOrdinal = 11;
        public static readonly int UpdateRuleOrdinal = 12;
        public static readonly int DeleteRuleOrdinal = 13;
        /// <summary>
        /// Initialize the column definitions.
        /// </summary>
        public override void Initialize()
        {
            // The array length is the last index plus one, so the assignments below fill all
            // fourteen slots. A column added past DeleteRuleOrdinal needs this bound moved as
            // well.
            base.Columns = new ColumnInfo2[QueryRewriting.ForeignKeysSchema.DeleteRuleOrdinal + 1];
            base.Columns[QueryRewriting.ForeignKeysSchema.CatalogNameOrdinal] = base.CreateColumn(QueryRewriting.ForeignKeysSchema.CatalogNameOrdinal, "CatalogName", 255);
            base.Columns[QueryRewriting.ForeignKeysSchema.SchemaNameOrdinal] = base.CreateColumn(QueryRewriting.ForeignKeysSchema.SchemaNameOrdinal, "SchemaName", 255);
            base.Columns[QueryRewriting.ForeignKeysSchema.TableNameOrdinal] = base.CreateColumn(
                QueryRewriting.ForeignKeysSchema.TableNameOrdinal,
                "TableName",
                512);
            base.Columns[QueryRewriting.ForeignKeysSchema.ColumnNameOrdinal] = base.CreateColumn(
                QueryRewriting.ForeignKeysSchema.ColumnNameOrdinal,
                "ColumnName",
                512);
            base.Columns[QueryRewriting.ForeignKeysSchema.PrimaryKeyNameOrdinal] = base.CreateColumn(
                QueryRewriting.ForeignKeysSchema.PrimaryKeyNameOrdinal,
                "PrimaryKeyName",
                255);
            base.Columns[QueryRewriting.ForeignKeysSchema.ForeignKeyNameOrdinal] = base.CreateColumn(
                QueryRewriting.ForeignKeysSchema.ForeignKeyNameOrdinal,
                "ForeignKeyName",
                255);
            base.Columns[QueryRewriting.ForeignKeysSchema.ReferencedCatalogNameOrdinal] = base.CreateColumn(
                QueryRewriting.ForeignKeysSchema.ReferencedCatalogNameOrdinal,
                "ReferencedCatalogName",
                512);
            base.Columns[QueryRewriting.ForeignKeysSchema.ReferencedSchemaNameOrdinal] = base.CreateColumn(
                QueryRewriting.ForeignKeysSchema.ReferencedSchemaNameOrdinal,
                "ReferencedSchemaName",
                512);
            base.Columns[QueryRewriting.ForeignKeysSchema.ReferencedTableNameOrdinal] = base.CreateColumn(
                QueryRewriting.ForeignKeysSchema.ReferencedTableNameOrdinal,
                "ReferencedTableName",
                512);
            base.Columns[QueryRewriting.ForeignKeysSchema.ReferencedColumnNameOrdinal] = base.CreateColumn(
                QueryRewriting.ForeignKeysSchema.ReferencedColumnNameOrdinal,
                "ReferencedColumnName",
                512);
            base.Columns[QueryRewriting.ForeignKeysSchema.ForeignKeyTypeOrdinal] = base.CreateColumn(
                QueryRewriting.ForeignKeysSchema.ForeignKeyTypeOrdinal,
                "ForeignKeyType",
                20);
            // KeySeq, UpdateRule and DeleteRule are created with the error-column factory rather
            // than as sized text columns like those above.
            base.Columns[QueryRewriting.ForeignKeysSchema.KeySeqOrdinal] = base.CreateErrorColumn(QueryRewriting.ForeignKeysSchema.KeySeqOrdinal, "KeySeq");
            base.Columns[QueryRewriting.ForeignKeysSchema.UpdateRuleOrdinal] = base.CreateErrorColumn(QueryRewriting.ForeignKeysSchema.UpdateRuleOrdinal, "UpdateRule");
            base.Columns[QueryRewriting.ForeignKeysSchema.DeleteRuleOrdinal] = base.CreateErrorColumn(
                QueryRewriting.ForeignKeysSchema.DeleteRuleOrdinal,
                "DeleteRule");
            base.Initialize();
            return;
        }
        /// <summary>
        /// Fetch the contents of the rowset.
        /// </summary>
        public override ResultList<ResultRow> BuildRows(
            IQuerySource wgc,
            ColumnSetNode coK,
            BindParameterList pi)
        {
            Connection godb = (Connection)((ConnectionAdapter)wgc).GetConnection();
            // The requested direction comes from the ForeignKeyType restriction and is normalized
            // with AppendNormalized before it is compared.
            string fkType = base.ResolveName(coK, "ForeignKeyType", pi);
            // which keys to show
            TextBuilder normalized = new TextBuilder();
            StringUtil2.AppendNormalized(fkType, normalized);
            fkType = normalized.ToString();
            SchemaRowsetBase.LikeFilter masterCatalog;
            SchemaRowsetBase.LikeFilter masterSchema;
            SchemaRowsetBase.LikeFilter masterTable;
            // The direction code is passed to the connection and reused in the loop: 2 for
            // exported keys, 1 for imported keys.
            int findPulseType;
            // the type wanted
            if(StringUtil2.EqualsIgnoreCase("FOREIGNKEY_TYPE_EXPORT", fkType) == true)
            {
                // exported keys
                findPulseType = 2;
                // Exported keys are selected by the referenced side, so these filters read the
                // Referenced restrictions. For example, ForeignKeyType set to
                // FOREIGNKEY_TYPE_EXPORT with a ReferencedTableName restriction filters on the
                // referenced table name.
                masterCatalog = base.ResolveFilter(
                    coK,
                    "ReferencedCatalogName",
                    pi);
                // the catalog argument

                masterSchema = base.ResolveFilter(coK, "ReferencedSchemaName", pi);
                // the schema argument

                masterTable = base.ResolveFilter(
                    coK,
                    "ReferencedTableName",
                    pi);
                // the table argument
            }
            else
            {
                // imported keys
                findPulseType = 1;
                // Any other direction value, including an absent one, selects imported keys,
                // filtered by the key's own catalog, schema and table restrictions.
                masterCatalog = base.ResolveFilter(coK, "CatalogName", pi);
                // the catalog argument
                masterSchema = base.ResolveFilter(coK, "SchemaName", pi);
                // the schema argument
                masterTable = base.ResolveFilter(coK, "TableName", pi);
                // the table argument
            }
            ConnectionOptions2[] list =
                null;
            try
            {
                // The escaped patterns go to the connection, and the final true argument requests
                // the foreign-key listing, as the inline note says.
                list =
                    godb.GetProcedureColumns
                    (
                       masterCatalog.EscapedPattern,
                       masterSchema.EscapedPattern,
                       masterTable.EscapedPattern,
                       findPulseType,
                       // foreign-keys list
                       true
                    );
            }
            catch(Exception ancv)
            {
                // The exception is rethrown when IsIgnorableError returns true for it. Otherwise
                // it is swallowed, list stays null, and an empty result is returned below.
                if(this.IsIgnorableError(
                       wgc, ancv))
                    throw;
            }
            if(list == null)
                return new ResultList<ResultRow>();
            ResultList<ResultRow> output =
                new ResultList<ResultRow>();
            // Customized columns for this caller are appended through MergeColumns, so each row
            // array is sized to include them.
            XmlNodeBase[] colzUser =
                base.GetCustomizedColumns(wgc);
            ColumnInfo2[] colzOdbc =
                MergeColumns(base.Columns, colzUser);
            ColumnIndex
                columns =
                    BuildColumnIndex(colzOdbc);
            // Catalog, schema and table patterns are checked again here against each returned key.
            for(int i = 0; i < list.Length; i++)
            {
                ConnectionOptions2
                    key =
                        list[i];
                /*
                    ** Check the catalog
                   */
                if(masterCatalog.Pattern != null)
                {
                    // For exported keys the catalog check uses the key's GetHost value, and
                    // otherwise its GetRole value, which matches the side the filter was built
                    // from. A null name is never filtered out.
                    string
                        catName =
                            (findPulseType == 2) ? key.GetHost() : key.GetRole();
                    if(catName != null && StringUtil2.MatchesPattern(masterCatalog.Pattern, catName) == false)
                        continue;
                }
                /* check the schema */
                if(masterSchema.Pattern != null)
                {
                    // Schema and table are checked the same way: a key is skipped only when its
                    // name is non-null and fails the pattern.
                    string
                        schName =
                            (findPulseType == 2) ? key.GetDatabase() : key.GetSchema();
                    if(schName != null && StringUtil2.MatchesPattern(masterSchema.Pattern, schName) == false)
                        continue;
                }
                /* check the table */
                if(masterTable.Pattern != null)
                {
                    string
                        tblName =
                            (findPulseType == 2) ? key.GetUserName() : key.GetCharset();
                    if(tblName != null && StringUtil2.MatchesPattern(masterTable.Pattern, tblName) == false)
                        continue;
                }
                /*
                    ** Add the entry.
                   */
                RowValues
                    row =
                        new RowValues(colzOdbc.Length);
                row.EnsureSize(colzOdbc.Length);
                // CatalogName, SchemaName and TableName always come from GetRole, GetSchema and
                // GetCharset, whatever the direction; only the filters switch sides.
                row.SetValue(QueryRewriting.ForeignKeysSchema.CatalogNameOrdinal, key.GetRole());
                row.SetValue(QueryRewriting.ForeignKeysSchema.SchemaNameOrdinal, key.GetSchema());
                row.SetValue(QueryRewriting.ForeignKeysSchema.TableNameOrdinal, key.GetCharset());
                row.SetValue(QueryRewriting.ForeignKeysSchema.ColumnNameOrdinal, key.GetApplicationName());
                row.SetValue(QueryRewriting.ForeignKeysSchema.PrimaryKeyNameOrdinal, key.GetLocale());
                row.SetValue(QueryRewriting.ForeignKeysSchema.ForeignKeyNameOrdinal, key.GetTimeZone());
                string pkCat =
                        key.GetHost();
                // A missing referenced catalog falls back to the connection's default catalog, and
                // the referenced schema below falls back to the default schema in the same way.
                row.SetValue(
                    QueryRewriting.ForeignKeysSchema.ReferencedCatalogNameOrdinal,
                    (pkCat != null) ? pkCat : godb.GetDefaultCatalog());
                string pkSch =
                        key.GetDatabase();
                row.SetValue(
                    QueryRewriting.ForeignKeysSchema.ReferencedSchemaNameOrdinal,
                    (pkSch != null) ? pkSch : godb.GetDefaultSchema());
                row.SetValue(
                    QueryRewriting.ForeignKeysSchema.ReferencedTableNameOrdinal,
                    key.GetUserName());
                row.SetValue(
                    QueryRewriting.ForeignKeysSchema.ReferencedColumnNameOrdinal,
                    key.GetPassword());
                // The type column reports the direction actually used, so an unrecognized
                // restriction value still shows FOREIGNKEY_TYPE_IMPORT.
                row.SetValue(QueryRewriting.ForeignKeysSchema.ForeignKeyTypeOrdinal, (findPulseType == 2) ? "FOREIGNKEY_TYPE_EXPORT" : "FOREIGNKEY_TYPE_IMPORT");
                // KeySeq is the GetPort number, turned into text by concatenation with an empty
                // string.
                row.SetValue(
                    QueryRewriting.ForeignKeysSchema.KeySeqOrdinal,
                    "" + key.GetPort());
                string uRule =
                        key.ResolveText("UpdateRule");
                // UpdateRule and DeleteRule default to the text 3 when the key does not resolve
                // them.
                row.SetValue(
                    QueryRewriting.ForeignKeysSchema.UpdateRuleOrdinal,
                    (uRule != null) ? uRule : "3");
                string dRule =
                        key.ResolveText("DeleteRule");
                row.SetValue(
                    QueryRewriting.ForeignKeysSchema.DeleteRuleOrdinal,
                    (dRule != null) ? dRule : "3");
                // Customized column values are resolved from the key itself; the cast throws if
                // the key does not implement ITextResolver.
                base.FillCustomValues(colzUser, row, (ITextResolver)key);
                RowValues
                    extra =
                        null;
                ResultRow out_row =
                    new RowResult(new ResultSource("", new RowSource(false, columns, row, extra)), true);
                output.Add(out_row);
            }
            // Rows follow the order of the list returned by GetProcedureColumns, minus the keys
            // skipped by the pattern checks.
            return output;
        }
    }
}
