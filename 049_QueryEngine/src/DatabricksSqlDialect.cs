/*
 * Adapts a generic SQL sync schema driver to one target dialect by overriding hooks on the base
 * class. GetConnectionOptions stores the parser options in the parserOptions field, and
 * OpenConnection later marks that same object sealed. GetQueryString rewrites some statement nodes
 * before the base renders them. Upserts run a MERGE that closes active history rows by key,
 * usually followed by an INSERT of the source rows; the SQL text for both comes from
 * BuildSyncStatement or BuildBulkSyncSql. TransferRows strips two alteration flags before
 * delegating, and CreateDataTypeTable supplies the fixed list of column types offered for this
 * dialect.
 */
using System;

namespace QueryEngine
{
    internal class DatabricksSqlDialect : SqlSyncSchemaDriver
    {
        public DatabricksSqlDialect(AdapterOptions options) : base(options)
        {
        }


        /// <summary>
        /// Runs the base open first and then dereferences this.parserOptions, so the field must
        /// already hold an object by then, such as the one GetConnectionOptions assigns.
        /// </summary>
        protected internal override void OpenConnection(bool value)
        {
            base.OpenConnection(value);
            this.parserOptions.Sealed = true;
        }

        /// <summary>
        /// Takes the base options, enables Logged on them and keeps the same object in
        /// parserOptions, so that OpenConnection's later Sealed change applies to the instance
        /// returned here.
        /// </summary>
        public override QueryOptions GetConnectionOptions()
        {
            parserOptions = base.GetConnectionOptions();
            parserOptions.Logged = true;
            QueryOptions options = parserOptions;
            return options;
        }

        /// <summary>
        /// CREATE and ALTER nodes are checked before rendering; every other node type goes straight
        /// to the base renderer.
        /// </summary>
        public override string GetQueryString(IQueryNode node)
        {
            string result;
            if (node is CreateTableStatement2)
            {
                CreateTableStatement2 createStatement = (CreateTableStatement2)node;
                string modifiers = createStatement.GetModifiers();
                // A TEMP or TEMPORARY modifier, compared case-insensitively, is cleared so the
                // table is created as an ordinary table; other modifiers are kept as they are.
                if (StringUtil.EqualsIgnoreCase(modifiers, "TEMP") || StringUtil.EqualsIgnoreCase(modifiers, "TEMPORARY"))
                {
                    createStatement.SetModifiers("");
                }
            }
            else if (node is AlterTableStatement2)
            {
                AlterTableStatement2 alterStatement = (AlterTableStatement2)node;
                if (alterStatement.GetAction().GetKind() == ActionKind.AddColumn)
                {
                    // The ADD COLUMN form is produced by editing rendered text rather than the
                    // node, using an upper-cased copy only to find the position so the original
                    // casing is kept in the output.
                    string text = alterStatement.ToString();
                    string upperText = text.ToUpper();
                    if (upperText.IndexOf(" ADD ") > 0)
                    {
                        int index = upperText.IndexOf(" ADD ");
                        // Adding 5 skips the length of " ADD ". For example "ALTER TABLE t ADD c
                        // INT" has the match at 13, so the result is "ALTER TABLE t ADD COLUMN (c
                        // INT)". Only the first match is used, and this string is returned without
                        // calling the base renderer.
                        result = StringUtil2.Substring(text, 0, index + 5) + "COLUMN (" + StringUtil2.SubstringFrom(text, index + 5) + ")";
                        return result;
                    }
                }
            }
            result = base.GetQueryString(node);
            return result;
        }

        /// <summary>
        /// Prepares a work table for deletions and returns it in place of the given table. It keeps
        /// the schema and table name parts and replaces the third part with "t_temp_delete_" plus a
        /// hash of all three parts, so the same input always maps to the same name. Any previous
        /// table with that name is dropped before CreateTempTable builds it with columnName.
        /// </summary>
        public override QueryField FindTargetTable(QueryField table, string columnName, TypedList<string> keyColumns)
        {
            string text = "t_temp_delete_" + this.GetTempTableHash(table.GetSchemaName(), table.GetTableName(), table.GetColumnName());
            QueryField tempTable = new QueryField(table.GetSchemaName(), table.GetTableName(), text);
            this.DropTable(tempTable, true);
            this.CreateTempTable(tempTable, columnName, null, false);
            QueryField result = tempTable;
            return result;
        }

        /// <summary>
        /// Builds a soft delete: rows are not removed but have deletedColumn set to the value from
        /// ConvertValue. The target alias is D and the source alias is S.
        /// </summary>
        public override string BuildDeleteStatement(QueryField table, string deletedColumn, string sourceTable, TypedList<string> keyColumns)
        {
            TextBuilder keyList = new TextBuilder();
            TextBuilder joinCondition = new TextBuilder();
            // Both lists are built in one pass with separators only between entries. Keys [id,
            // region] give "id, region" and "D.id = S.id AND D.region = S.region".
            for (int i = 0; i < keyColumns.CountItems(); i++)
            {
                string key = keyColumns.GetAt(i);
                if (i > 0)
                {
                    keyList.Append(", ");
                    joinCondition.Append(" AND ");
                }
                keyList.Append(key);
                joinCondition.Append("D.").Append(key).Append(" = S.").Append(key);
            }
            TextBuilder statement = new TextBuilder();
            // The WHERE EXISTS subquery matches a target row when a source row has equal values in
            // every key column, so only target rows with a counterpart in sourceTable are marked.
            statement.Append("UPDATE ").Append(table.GetQualifiedName()).Append(" AS D SET ").Append(deletedColumn).Append(" = ").Append(this.ConvertValue(true, 3, 0)).Append(" WHERE EXISTS (SELECT ").Append(keyList.ToString()).Append(" FROM ").Append(sourceTable).Append(" AS S WHERE ").Append(joinCondition).Append(")");
            string result = statement.ToString();
            return result;
        }

        /// <summary>
        /// Returns false for null or empty input; otherwise matches either of two provider-name
        /// prefixes, ignoring case.
        /// </summary>
        public static bool IsDatabricksProvider(string provider)
        {
            bool result = !StringUtil.IsNullOrEmpty(provider) && (StringUtil.StartsWithIgnoreCase(provider, "databricks") || StringUtil.StartsWithIgnoreCase(provider, "System.Data.CData.Databricks"));
            return result;
        }

        public override void ExecuteUpsert(QueryField source, QueryField target, AlterOptions options)
        {
            // All name parts of both tables pass through ChangeIdentifierCase before any SQL is
            // built, so the generated statements use the dialect's identifier casing.
            QueryField targetField = new QueryField(ChangeIdentifierCase(target.GetSchemaName()), ChangeIdentifierCase(target.GetTableName()), ChangeIdentifierCase(target.GetColumnName()));
            QueryField sourceField = new QueryField(ChangeIdentifierCase(source.GetSchemaName()), ChangeIdentifierCase(source.GetTableName()), ChangeIdentifierCase(source.GetColumnName()));
            string keyColumn = options.KeyColumn;
            string sql = "";
            // When history and bulk are both enabled, the column-listing bulk statements are used.
            // The MERGE always runs before the INSERT, so only rows that were already in the
            // target can be matched and closed, and the newly inserted rows are added afterwards.
            if (options.HistoryEnabled && options.BulkEnabled)
            {
                sql = this.BuildBulkSyncSql(targetField, sourceField, keyColumn, false);
                this.ExecuteAndRelease(new SessionContext(new SqlText(sql, null, CommandKind.DropColumnOperation), 1), null, 0);
                sql = this.BuildBulkSyncSql(targetField, sourceField, keyColumn, true);
                this.ExecuteAndRelease(new SessionContext(new SqlText(sql, null, CommandKind.DropColumnOperation), 1), null, 0);
            }
            else
            {
                // In mode 4 only the MERGE runs: matching active rows are closed and no source
                // rows are inserted.
                if (options.IsMode(4))
                {
                    sql = this.BuildSyncStatement(targetField, sourceField, keyColumn, false);
                    this.ExecuteAndRelease(new SessionContext(new SqlText(sql, null, CommandKind.DropColumnOperation), 1), null, 0);
                }
                else
                {
                    // In all other modes the MERGE runs first and is followed by a plain INSERT of
                    // the whole source table.
                    sql = this.BuildSyncStatement(targetField, sourceField, keyColumn, false);
                    this.ExecuteAndRelease(new SessionContext(new SqlText(sql, null, CommandKind.DropColumnOperation), 1), null, 0);
                    sql = this.BuildSyncStatement(targetField, sourceField, keyColumn, true);
                    this.ExecuteAndRelease(new SessionContext(new SqlText(sql, null, CommandKind.DropColumnOperation), 1), null, 0);
                }
            }
        }

        /// <summary>
        /// Builds the fixed list of twelve column types for this dialect, in a set order. Each
        /// entry's DefaultValue is the type text to emit; BINARY and DECIMAL carry {0} and {1}
        /// placeholders, and Caption names the values that fill them, such as "precision, scale"
        /// for DECIMAL. The Length, Scale, Format and Category numbers are stored as given and are
        /// read elsewhere.
        /// </summary>
        protected internal override CellBatch CreateDataTypeTable()
        {
            CellBatch types = new CellBatch();
            ConnectionOptions varcharType = new ConnectionOptions();
            varcharType.Name = "VARCHAR";
            varcharType.Length = 16;
            varcharType.Scale = int.MaxValue;
            varcharType.DefaultValue = "VARCHAR";
            varcharType.Caption = "length";
            varcharType.Description = "VARCHAR";
            varcharType.IsEnabled = false;
            varcharType.IsVisible = true;
            varcharType.Format = null;
            varcharType.Category = null;
            types.Add(varcharType);
            ConnectionOptions bitType = new ConnectionOptions();
            bitType.Name = "BIT";
            bitType.Length = 3;
            bitType.Scale = 1;
            bitType.DefaultValue = "BIT";
            bitType.Caption = null;
            bitType.Description = "BIT";
            bitType.IsEnabled = true;
            bitType.IsVisible = true;
            bitType.Format = null;
            bitType.Category = null;
            types.Add(bitType);
            ConnectionOptions binaryType = new ConnectionOptions();
            binaryType.Name = "BINARY";
            binaryType.Length = 1;
            binaryType.Scale = int.MaxValue;
            binaryType.DefaultValue = "BINARY({0})";
            binaryType.Caption = "length";
            binaryType.Description = "BINARY";
            binaryType.IsEnabled = false;
            binaryType.IsVisible = true;
            binaryType.Format = null;
            binaryType.Category = null;
            types.Add(binaryType);
            ConnectionOptions bigintType = new ConnectionOptions();
            bigintType.Name = "BIGINT";
            bigintType.Length = 12;
            bigintType.Scale = 19;
            bigintType.DefaultValue = "BIGINT";
            bigintType.Caption = null;
            bigintType.Description = "BIGINT";
            bigintType.IsEnabled = true;
            bigintType.IsVisible = true;
            bigintType.Format = null;
            bigintType.Category = null;
            types.Add(bigintType);
            ConnectionOptions integerType = new ConnectionOptions();
            integerType.Name = "INTEGER";
            integerType.Length = 11;
            integerType.Scale = 10;
            integerType.DefaultValue = "INTEGER";
            integerType.Caption = null;
            integerType.Description = "INTEGER";
            integerType.IsEnabled = true;
            integerType.IsVisible = true;
            integerType.Format = null;
            integerType.Category = null;
            types.Add(integerType);
            ConnectionOptions smallintType = new ConnectionOptions();
            smallintType.Name = "SMALLINT";
            smallintType.Length = 10;
            smallintType.Scale = 5;
            smallintType.DefaultValue = "SMALLINT";
            smallintType.Caption = null;
            smallintType.Description = "SMALLINT";
            smallintType.IsEnabled = true;
            smallintType.IsVisible = true;
            smallintType.Format = null;
            smallintType.Category = null;
            types.Add(smallintType);
            ConnectionOptions floatType = new ConnectionOptions();
            floatType.Name = "FLOAT";
            floatType.Length = 15;
            floatType.Scale = 24;
            floatType.DefaultValue = "FLOAT";
            floatType.Caption = null;
            floatType.Description = "FLOAT";
            floatType.IsEnabled = true;
            floatType.IsVisible = true;
            floatType.Format = null;
            floatType.Category = null;
            types.Add(floatType);
            ConnectionOptions doubleType = new ConnectionOptions();
            doubleType.Name = "DOUBLE";
            doubleType.Length = 8;
            doubleType.Scale = 53;
            doubleType.DefaultValue = "DOUBLE";
            doubleType.Caption = null;
            doubleType.Description = "DOUBLE";
            doubleType.IsEnabled = true;
            doubleType.IsVisible = true;
            doubleType.Format = null;
            doubleType.Category = null;
            types.Add(doubleType);
            ConnectionOptions decimalType = new ConnectionOptions();
            decimalType.Name = "DECIMAL";
            decimalType.Length = 7;
            decimalType.Scale = 38;
            decimalType.DefaultValue = "DECIMAL({0},{1})";
            decimalType.Caption = "precision, scale";
            decimalType.Description = "DECIMAL";
            decimalType.IsEnabled = true;
            decimalType.IsVisible = false;
            decimalType.Format = "38";
            decimalType.Category = "0";
            types.Add(decimalType);
            ConnectionOptions dateType = new ConnectionOptions();
            dateType.Name = "DATE";
            dateType.Length = 5;
            dateType.Scale = 3;
            dateType.DefaultValue = "DATE";
            dateType.Caption = null;
            dateType.Description = "DATE";
            dateType.IsEnabled = true;
            dateType.IsVisible = true;
            dateType.Format = null;
            dateType.Category = null;
            types.Add(dateType);
            ConnectionOptions timeType = new ConnectionOptions();
            timeType.Name = "TIME";
            timeType.Length = 17;
            timeType.Scale = 5;
            timeType.DefaultValue = "TIME";
            timeType.Caption = null;
            timeType.Description = "TIME";
            timeType.IsEnabled = true;
            timeType.IsVisible = true;
            timeType.Format = null;
            timeType.Category = null;
            types.Add(timeType);
            ConnectionOptions timestampType = new ConnectionOptions();
            timestampType.Name = "TIMESTAMP";
            timestampType.Length = 6;
            timestampType.Scale = 8;
            timestampType.DefaultValue = "TIMESTAMP";
            timestampType.Caption = null;
            timestampType.Description = "TIMESTAMP";
            timestampType.IsEnabled = true;
            timestampType.IsVisible = true;
            timestampType.Format = null;
            timestampType.Category = null;
            types.Add(timestampType);
            return types;
        }

        /// <summary>
        /// Works on the object returned by Clone, so the flag changes below are made there rather
        /// than on the options argument.
        /// </summary>
        public override AlterResult TransferRows(DbConnection2 connection, QueryField table, AlterOptions options)
        {
            AlterOptions alterOptions = options.Clone();
            AlterResult result;
            // In mode 1, data type and size alterations are turned off with a warning in the log
            // before the base transfer runs; other modes pass the flags through unchanged.
            if (alterOptions.IsMode(1))
            {
                if (alterOptions.HasFlag(32))
                {
                    // -33 is the bitwise complement of 32, so this clears only flag 32 and leaves
                    // every other flag set as it was. In the same way, -17 below clears only flag
                    // 16.
                    alterOptions.Flags &= -33;
                    base.WriteLog(RealDbConnectionBase.WarningLogLevel, "[" + this.GetUserConnectionId() + "|Q-Id]\t[SQL |Cache ] ", "The column data type alteration is disabled.", null);
                }
                if (alterOptions.HasFlag(16))
                {
                    alterOptions.Flags &= -17;
                    base.WriteLog(RealDbConnectionBase.WarningLogLevel, "[" + this.GetUserConnectionId() + "|Q-Id]\t[SQL |Cache ] ", "The column size alteration is disabled.", null);
                }
            }
            result = base.TransferRows(connection, table, alterOptions);
            return result;
        }

        /// <summary>
        /// Names are shortened to maxStringLength before they are qualified, so they agree with the
        /// shortened names of the tables used elsewhere.
        /// </summary>
        protected internal string BuildSyncStatement(QueryField target, QueryField source, string keyColumn, bool insert)
        {
            string targetName = this.GetTableQualifiedName(RealDbConnectionBase.ShortenTableNameOf(target, this.maxStringLength));
            string sourceName = this.GetTableQualifiedName(RealDbConnectionBase.ShortenTableNameOf(source, this.maxStringLength));
            string result;
            if (insert)
            {
                // SELECT * relies on the source table having the same columns in the same order as
                // the target.
                result = "INSERT INTO " + targetName + " SELECT * FROM " + sourceName;
            }
            else
            {
                // Matches a target row only while its _cdatasync_active is true and its key equals
                // the source key. It then sets active to false and copies the source's
                // _cdatasync_start into _cdatasync_end, so the closed row ends where the new
                // version begins.
                result = "MERGE INTO " + targetName + " AS A USING " + sourceName + " AS B ON (A." + this.QuoteIdentifier(keyColumn) + " = B." + this.QuoteIdentifier(keyColumn) + " AND A." + this.QuoteIdentifier("_cdatasync_active") + " = true) WHEN MATCHED THEN UPDATE SET A." + this.QuoteIdentifier("_cdatasync_active") + " = False, A." + this.QuoteIdentifier("_cdatasync_end") + " = B." + this.QuoteIdentifier("_cdatasync_start") + ";";
            }
            return result;
        }

        protected internal string BuildBulkSyncSql(QueryField target, QueryField source, string keyColumn, bool insert)
        {
            // The target's columns give the list for the INSERT; they are fetched even when only
            // the MERGE is built.
            ColumnMetadata[] columns = this.GetColumns(target.GetSchemaName(), target.GetTableName(), target.GetColumnName());
            string targetName = this.GetTableQualifiedName(RealDbConnectionBase.ShortenTableNameOf(target, this.maxStringLength));
            string sourceName = this.GetTableQualifiedName(RealDbConnectionBase.ShortenTableNameOf(source, this.maxStringLength));
            TextBuilder builder = new TextBuilder();
            string result;
            if (insert)
            {
                builder.Append("INSERT INTO " + targetName + " (");
                // On the last column a closing parenthesis is added instead of a comma. For
                // columns [id, name] this gives "INSERT INTO T (id, name", with each name passed
                // through QuoteIdentifier.
                for (int i = 0; i < columns.Length; i++)
                {
                    builder.Append(this.QuoteIdentifier(columns[i].GetDisplayName()));
                    if (i != columns.Length - 1)
                    {
                        builder.Append(", ");
                    }
                    else
                    {
                        builder.Append(")");
                    }
                }
                builder.Append(" SELECT ");
                // The SELECT list repeats the target's column names, so the source must have
                // columns with the same names. Unlike the plain INSERT, order in the source does
                // not matter here.
                for (int i = 0; i < columns.Length; i++)
                {
                    builder.Append(this.QuoteIdentifier(columns[i].GetDisplayName()));
                    if (i != columns.Length - 1)
                    {
                        builder.Append(", ");
                    }
                }
                // Only source rows whose _cdatasync_active equals 1 are copied; the condition
                // names the column through the full source table name, because no alias is given.
                builder.Append(" FROM " + sourceName + " WHERE " + sourceName + "." + this.QuoteIdentifier("_cdatasync_active") + " = 1;");
                result = builder.ToString();
            }
            else
            {
                // Produces the same MERGE text as BuildSyncStatement, so the bulk path closes rows
                // in the same way as the plain path.
                builder.Append("MERGE INTO " + targetName + " AS A USING " + sourceName + " AS B ON (A." + this.QuoteIdentifier(keyColumn) + " = B." + this.QuoteIdentifier(keyColumn) + " AND A." + this.QuoteIdentifier("_cdatasync_active") + " = true) WHEN MATCHED THEN UPDATE SET A." + this.QuoteIdentifier("_cdatasync_active") + " = False, A." + this.QuoteIdentifier("_cdatasync_end") + " = B." + this.QuoteIdentifier("_cdatasync_start") + ";");
                result = builder.ToString();
            }
            return result;
        }
    }
}
