/*
 * Adapts the MySQL data access layer to SingleStore and supplies a small SQL dialect used when
 * rendering insert statements. SingleStoreProvider inherits MySqlDataAccess and overrides the
 * capabilities, the connection factory name, the type mapping table and the column metadata. Its
 * GetColumns runs SHOW KEYS after the base lookup and rebuilds each matching column with one flag
 * set to true. Upserts and merges are both written as MySQL INSERT ... SELECT ... ON DUPLICATE KEY
 * UPDATE statements rather than MERGE. RenderQuery hands InsertBuilder nodes to an
 * IdentifierFormatter over a SqlTextBuilder, which keeps its own NameCaseOptions for rendering
 * select statements.
 */
using System;
using System.Text;
using System.Data;
using System.Data.Common;
using DataProvider;

namespace DataProvider
{
    /// <summary>
    /// Members not overridden here keep the MySqlDataAccess behavior.
    /// </summary>
    internal class SingleStoreProvider : MySqlDataAccess
    {
        public SingleStoreProvider(IDatabase database)
            : base(database)
        {
        }

        /// <summary>
        /// Starts from the MySQL capability settings and switches on only Validate, so every other
        /// setting follows the base class.
        /// </summary>
        public override ExportSettings CreateCapabilities()
        {
            ExportSettings settings = base.CreateCapabilities();
            settings.Validate = true;
            return settings;
        }

        public override void Initialize()
        {
            base.Initialize();
        }

        /// <summary>
        /// Returns the base column metadata with key columns rebuilt. SHOW KEYS yields one row per
        /// indexed column, so a column that sits in several keys is matched once per row and
        /// rebuilt each time with the same result. Columns not named by any row keep their base
        /// values.
        /// </summary>
        public override ConnectionSettings5[] GetColumns(string catalog, string schema, string table, string column)
        {
            ConnectionSettings5[] columns = base.GetColumns(catalog, schema, table, column);
            // The catalog, schema and table are joined and passed through QuoteName, so the table
            // reaches the SHOW KEYS text in quoted form. COLUMN_NAME, read below, is one of the
            // result columns of MySQL's SHOW KEYS output.
            string sql = "SHOW KEYS FROM " + this.QuoteName(QualifiedName.BeginWithParts(catalog, schema, table).U());
            // The ResultSetReader cursor starts before the first row, so each Read call moves
            // forward one row and returns false once the rows run out.
            ResultSetReader reader = this.W(sql, null);
            while (reader.Read())
            {
                // GetString resolves the name against the reader's column list, tries a second
                // match through StringUtil.tN, and yields null when no column resolves.
                String keyColumn = reader.GetString("COLUMN_NAME");
                for (int i = 0; i < columns.Length; i++)
                {
                    ConnectionSettings5 item = columns[i];
                    // A column is rebuilt whenever StringUtil.tA holds for the key name and the
                    // column's GetPassword value. The array slot is overwritten in place, so the
                    // caller gets back the same array the base returned.
                    if (StringUtil.tA(keyColumn, item.GetPassword()))
                        columns[i] = ConnectionSettings5.CopyWithFlags(item, item.GetId(), item.GetHost(), item.GetDatabase(), item.GetUsername(), item.GetDisplayName(),
                            item.GetPassword(), item.GetUnitName(), item.GetPort(), item.GetTimeout(), item.GetRetryCount(), item.GetRetryDelay(), item.GetPoolSize(), item.AllowNulls(), item.IsPooled(), item.UseCache(),
                            item.TrackChanges(), item.ForceEncryption(), true, item.LogQueries(), item.GetCharset(), item.GetCollation());
                }
            }
            return columns;
        }

        public override string GetProviderName()
        {
            return "SingleStore";
        }

        public override string GetDataAccessName()
        {
            return "SingleStoreDataAccess";
        }

        /// <summary>
        /// Answers true for every type name without inspecting it.
        /// </summary>
        protected internal override bool IsDateTimeType(string typeName)
        {
            return true;
        }

        /// <summary>
        /// Ignores all three arguments and always passes the fixed SingleStore name to
        /// ConnectionFactory.j. IsSingleStoreProvider tests for this same string.
        /// </summary>
        protected internal override ConnectionFactory CreateIdentifier(string providerName, string option, ConnectionProperties<string, string> properties)
        {
            return ConnectionFactory.j("System.Data.CData.SingleStore");
        }

        /// <summary>
        /// Only InsertBuilder nodes take the custom path; every other node is rendered by
        /// MySqlDataAccess.
        /// </summary>
        public override string RenderQuery(ColumnSchemaRow node)
        {
            if (node is InsertBuilder)
            {
                ParsedStatement statement = new ParsedStatement(node);
                // The parsed statement is handed to avj only when that field is set. The text
                // returned below is built from node, not from statement.
                if (this.avj != null)
                    this.avj.Ra(statement);
                // awf is passed both to the new SqlTextBuilder and to the formatter's z call
                // before the node is rendered.
                SqlTextBuilder builder = new SqlTextBuilder(this.awf);
                IdentifierFormatter formatter = IdentifierFormatter.l(builder);
                formatter.z(this.awf);
                return formatter.Ak(node);
            }
            return base.RenderQuery(node);
        }

        /// <summary>
        /// Always throws DetailedException, so any caller asking this provider for a default
        /// setting must be ready for the exception.
        /// </summary>
        protected internal override string GetDefaultSetting(ConnectionProperties<string, string> properties)
        {
            throw new DetailedException("SingleStore", "The SingleStore could not invoked this method.");
        }

        /// <summary>
        /// Builds a fresh TypeMappingList on every call, so changes a caller makes to the result do
        /// not reach later calls. Several entries share a ColumnName and are told apart by
        /// TypeName: LONGTEXT serves both VARCHAR and CHAR, and LONGBLOB serves both BINARY and
        /// VARBINARY.
        /// </summary>
        protected internal override TypeMappingList GetDataTypes()
        {
            TypeMappingList types = new TypeMappingList();
            #region string, system.string, varchar
            // Parameterized entries pair an Alias holding a {0} placeholder with a DefaultValue
            // naming the argument, here length. Every entry whose Alias has no placeholder leaves
            // DefaultValue null.
            types.Add(new ColumnSpec
            {
                ColumnName = "VARCHAR",
                DefaultSize = 16,
                Scale = 255,
                Alias = "VARCHAR({0})",
                DefaultValue = "length",
                AllowNull = false,
                TypeName = "VARCHAR",
                Searchable = true,
                Tag = null,
                Source = null
            });
            types.Add(new ColumnSpec
            {
                ColumnName = "LONGTEXT",
                DefaultSize = 16,
                Scale = Int32.MaxValue,
                Alias = "LONGTEXT",
                DefaultValue = null,
                AllowNull = true,
                TypeName = "VARCHAR",
                Searchable = true,
                Tag = null,
                Source = null
            });
            #endregion

            #region char, varchar
            types.Add(new ColumnSpec
            {
                ColumnName = "CHAR",
                DefaultSize = 23,
                Scale = 255,
                Alias = "CHAR({0})",
                DefaultValue = "length",
                AllowNull = false,
                TypeName = "CHAR",
                Searchable = true,
                Tag = null,
                Source = null
            });
            // Unlike the LONGTEXT entry for VARCHAR, this one also sets SizeOverride.
            types.Add(new ColumnSpec
            {
                ColumnName = "LONGTEXT",
                SizeOverride = 16,
                DefaultSize = 23,
                Scale = Int32.MaxValue,
                Alias = "LONGTEXT",
                DefaultValue = null,
                AllowNull = true,
                TypeName = "CHAR",
                Searchable = true,
                Tag = null,
                Source = null
            });
            #endregion
            #region boolean, bit
            types.Add(new ColumnSpec
            {
                ColumnName = "BIT",
                DefaultSize = 3,
                Scale = 5,
                Alias = "BIT",
                DefaultValue = null,
                AllowNull = true,
                TypeName = "BIT",
                Searchable = true,
                Tag = null,
                Source = null
            });
            #endregion

            #region byte[], binary
            types.Add(new ColumnSpec
            {
                ColumnName = "LONGBLOB",
                DefaultSize = 1,
                Scale = Int32.MaxValue,
                Alias = "LONGBLOB",
                DefaultValue = null,
                AllowNull = true,
                TypeName = "BINARY",
                Searchable = true,
                Tag = null,
                Source = null
            });
            #endregion

            #region byte[], varbinary
            types.Add(new ColumnSpec
            {
                ColumnName = "LONGBLOB",
                DefaultSize = 1,
                Scale = Int32.MaxValue,
                Alias = "LONGBLOB",
                DefaultValue = null,
                AllowNull = true,
                TypeName = "VARBINARY",
                Searchable = true,
                Tag = null,
                Source = null
            });
            #endregion

            #region int64, bigint
            types.Add(new ColumnSpec
            {
                ColumnName = "BIGINT",
                DefaultSize = 12,
                Scale = 19,
                Alias = "BIGINT",
                DefaultValue = null,
                AllowNull = true,
                TypeName = "BIGINT",
                Searchable = true,
                Tag = null,
                Source = null
            });
            #endregion

            #region int32, int
            types.Add(new ColumnSpec
            {
                ColumnName = "INT",
                DefaultSize = 11,
                Scale = 10,
                Alias = "INT",
                DefaultValue = null,
                AllowNull = true,
                TypeName = "INTEGER",
                Searchable = true,
                Tag = null,
                Source = null
            });
            #endregion

            #region int16, smallint
            types.Add(new ColumnSpec
            {
                ColumnName = "SMALLINT",
                DefaultSize = 10,
                Scale = 5,
                Alias = "SMALLINT",
                DefaultValue = null,
                AllowNull = true,
                TypeName = "SMALLINT",
                Searchable = true,
                Tag = null,
                Source = null
            });
            #endregion

            #region single, float
            types.Add(new ColumnSpec
            {
                ColumnName = "FLOAT",
                DefaultSize = 15,
                Scale = 24,
                Alias = "FLOAT",
                DefaultValue = null,
                AllowNull = true,
                TypeName = "FLOAT",
                Searchable = true,
                Tag = null,
                Source = null
            });
            #endregion

            #region double, double
            types.Add(new ColumnSpec
            {
                ColumnName = "DOUBLE",
                DefaultSize = 8,
                Scale = 53,
                Alias = "DOUBLE",
                DefaultValue = null,
                AllowNull = true,
                TypeName = "DOUBLE",
                Searchable = true,
                Tag = null,
                Source = null
            });
            #endregion

            #region decimal, decimal
            // DECIMAL is the only entry with two placeholders, and its DefaultValue names them in
            // the same order, precision then scale. It is also the only entry with Tag and Source
            // set.
            types.Add(new ColumnSpec
            {
                ColumnName = "DECIMAL",
                DefaultSize = 7,
                Scale = 65,
                Alias = "DECIMAL({0}, {1})",
                DefaultValue = "precision, scale",
                AllowNull = true,
                TypeName = "DECIMAL",
                Searchable = false,
                Tag = "30",
                Source = "0"
            });
            #endregion

            #region datetime, date
            types.Add(new ColumnSpec
            {
                ColumnName = "DATE",
                DefaultSize = 5,
                Scale = 3,
                Alias = "DATE",
                DefaultValue = null,
                AllowNull = true,
                TypeName = "DATE",
                Searchable = true,
                Tag = null,
                Source = null
            });
            #endregion

            #region time
            types.Add(new ColumnSpec
            {
                ColumnName = "TIME",
                DefaultSize = 17,
                Scale = 5,
                Alias = "TIME",
                DefaultValue = null,
                AllowNull = true,
                TypeName = "TIME",
                Searchable = true,
                Tag = null,
                Source = null
            });
            #endregion

            #region datetime, timestamp
            // This entry maps TypeName TIMESTAMP onto DATETIME with one precision placeholder. It
            // is the only entry with an Aliases list, which here names plain DATETIME.
            types.Add(new ColumnSpec
            {
                ColumnName = "DATETIME",
                DefaultSize = 6,
                Scale = 6,
                Alias = "DATETIME({0})",
                DefaultValue = "precision",
                AllowNull = false,
                TypeName = "TIMESTAMP",
                Searchable = false,
                Tag = null,
                Source = null,
                Aliases = new string[]
                {
                    "DATETIME"
                }
            });
            #endregion

            #region unsigned
            // Each unsigned entry sets both DefaultSize and SizeOverride and carries the UNSIGNED
            // prefix in ColumnName, Alias and TypeName. The INT entry differs by using UNSIGNED
            // INTEGER as its TypeName.
            types.Add(new ColumnSpec
            {
                ColumnName = "UNSIGNED TINYINT",
                DefaultSize = 1014,
                SizeOverride = 14,
                Scale = 3,
                Alias = "UNSIGNED TINYINT",
                DefaultValue = null,
                AllowNull = true,
                TypeName = "UNSIGNED TINYINT",
                Searchable = true,
                Tag = null,
                Source = null
            });
            types.Add(new ColumnSpec
            {
                ColumnName = "UNSIGNED SMALLINT",
                DefaultSize = 1010,
                SizeOverride = 10,
                Scale = 5,
                Alias = "UNSIGNED SMALLINT",
                DefaultValue = null,
                AllowNull = true,
                TypeName = "UNSIGNED SMALLINT",
                Searchable = true,
                Tag = null,
                Source = null
            });
            types.Add(new ColumnSpec
            {
                ColumnName = "UNSIGNED INT",
                DefaultSize = 1011,
                SizeOverride = 11,
                Scale = 10,
                Alias = "UNSIGNED INT",
                DefaultValue = null,
                AllowNull = true,
                TypeName = "UNSIGNED INTEGER",
                Searchable = true,
                Tag = null,
                Source = null
            });

            types.Add(new ColumnSpec
            {
                ColumnName = "UNSIGNED BIGINT",
                DefaultSize = 1012,
                SizeOverride = 12,
                Scale = 19,
                Alias = "UNSIGNED BIGINT",
                DefaultValue = null,
                AllowNull = true,
                TypeName = "UNSIGNED BIGINT",
                Searchable = true,
                Tag = null,
                Source = null
            });
            #endregion

            // UUID is mapped onto a fixed VARCHAR(36) column, with a Scale of 36 matching that
            // length and with both AllowNull and Searchable false.
            types.Add(new ColumnSpec
            {
                ColumnName = "VARCHAR(36)",
                DefaultSize = 9,
                Scale = 36,
                Alias = "VARCHAR({0})",
                DefaultValue = null,
                AllowNull = false,
                TypeName = "UUID",
                Searchable = false,
                Tag = null,
                Source = null
            });
            return types;
        }

        /// <summary>
        /// Builds the merge mysql SQL script.
        /// </summary>
        protected internal override string BuildUpsertSql(string targetTable, string sourceTable, RecordList2<string> columns, int[] keyIndexes)
        {
            // columnList collects the quoted column names and is used twice, as the INSERT target
            // list and as the SELECT list. updateList collects one name=VALUES(name) assignment
            // per column.
            SqlBuilder columnList = new SqlBuilder();
            SqlBuilder updateList = new SqlBuilder();

            // Example with columns a and b, where bC(x) stands for what bC returns for x: INSERT
            // INTO target(bC(a),bC(b)) SELECT bC(a),bC(b) FROM source AS B ON DUPLICATE KEY UPDATE
            // bC(a)=VALUES(bC(a)),bC(b)=VALUES(bC(b)).
            for (int i = 0; i < columns.Length(); i++)
            {
                String columnName = columns.GetAt(i);
                // The separator test looks only at updateList, and commas go into both builders
                // together. This keeps the two lists with the same entries in the same order.
                if (updateList.I() > 0)
                {
                    columnList.NM(",");
                    updateList.NM(",");
                }

                columnList.NM(this.bC(columnName));
                updateList.NM(this.bC(columnName)).NM("=").NM("VALUES(")
                    .NM(this.bC(columnName)).NM(")");
            }

            // targetTable and sourceTable are concatenated as given, so the caller must pass them
            // already in the form the SQL needs. In MySQL, ON DUPLICATE KEY UPDATE applies the
            // assignments to an existing row whose primary or unique key collides, and VALUES(col)
            // refers to the value the new row would have inserted.
            return "INSERT INTO " + targetTable + "(" + columnList + ") SELECT " + columnList.ToString() + 
                " FROM " + sourceTable + " AS B ON DUPLICATE KEY UPDATE " + updateList.ToString();
        }

        /// <summary>
        /// mysql does not support the 'MERGE' SQL clause.
        /// </summary>
        public override void MergeIntoTable(QualifiedName source, QualifiedName target, ConnectionSettings5[] sourceColumns, ConnectionSettings5[] targetColumns, QueryOptions options)
        {
            // Unlike BuildUpsertSql, this method quotes both table names itself, after passing
            // each one through DataAccessBase.vu with avm.
            string sourceName = this.QuoteName(DataAccessBase.vu(source, this.avm));
            string targetName = this.QuoteName(DataAccessBase.vu(target, this.avm));
            SqlBuilder columnList = new SqlBuilder();
            SqlBuilder updateList = new SqlBuilder();

            for (int i = 0; i < sourceColumns.Length; i++)
            {
                // Column names come from each source column's GetPassword value, the same getter
                // GetColumns matches against key names. The two lists are built exactly as in
                // BuildUpsertSql.
                String columnName = sourceColumns[i].GetPassword();
                if (updateList.I() > 0)
                {
                    columnList.NM(",");
                    updateList.NM(",");
                }

                columnList.NM(this.bC(columnName));
                updateList.NM(this.bC(columnName)).NM("=").NM("VALUES(")
                    .NM(this.bC(columnName)).NM(")");
            }

            String cmd = "INSERT INTO " + targetName + "(" + columnList +
                ") SELECT " + columnList.ToString() +
                " FROM " + sourceName +
                " AS B ON DUPLICATE KEY UPDATE " + updateList.ToString();

            // Unlike BuildUpsertSql, the SQL is not returned. It is wrapped in a ParsedStatement
            // with no node and passed to v.
            this.v(new NamedItem(new ParsedStatement(cmd,
                (ColumnSchemaRow)null, (CommandKind)35), 1), null, 0);
        }

        /// <summary>
        /// Returns false when StringUtil.vO holds for the name. Otherwise the result comes from
        /// StringUtil.tN against the fixed name that CreateIdentifier uses.
        /// </summary>
        public static bool IsSingleStoreProvider(string providerName)
        {
            return !StringUtil.vO(providerName) && StringUtil.tN(providerName, "System.Data.CData.SingleStore");
        }
    }

    /// <summary>
    /// RenderQuery uses this dialect for InsertBuilder nodes; it keeps its own NameCaseOptions for
    /// formatting select statements.
    /// </summary>
    internal sealed class SqlTextBuilder : SqlDialect
    {
        /// <summary>
        /// Set once in the constructor and never replaced afterwards.
        /// </summary>
        private NameCaseOptions nameOptions;

        /// <summary>
        /// A null argument falls back to NameCaseOptions.cjf, so nameOptions is filled from T() on
        /// either the given options or that fallback.
        /// </summary>
        public SqlTextBuilder(NameCaseOptions options)
        {
            if (options == null)
                this.nameOptions = NameCaseOptions.cjf.T();
            else
                this.nameOptions = options.T();
        }

        /// <summary>
        /// nameOptions is applied through z before q receives the statement, and the returned text
        /// comes from j afterwards.
        /// </summary>
        public override string FormatDefaultValue(SelectStatement statement)
        {
            IdentifierFormatter formatter = IdentifierFormatter.l(this);
            formatter.z(this.nameOptions);
            formatter.q(statement); return formatter.j();
        }
    }
}
