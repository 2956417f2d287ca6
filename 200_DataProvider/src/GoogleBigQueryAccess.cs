/*
 * Adapts the shared CData driver access layer to Google BigQuery by overriding a set of hooks:
 * capabilities applied after initialization, reserved internal column prefixes, a fixed type table
 * extended by the driver's reported types, and native SQL for temp tables and replication.
 * Synchronize and CreateTempTable adjust their inputs and then hand off to base or schema helpers.
 * ResetReplicationState chains BuildMergeSql and BuildInsertSql and executes the merge before the
 * insert. Native statements are wrapped in a ParsedStatement inside a NamedItem and passed to v.
 */
using System;
using System.Data;

namespace DataProvider {
    internal class GoogleBigQueryAccess : CDataDriverAccess {
        public GoogleBigQueryAccess(IDatabase itm) : base(itm) { }

        public override string GetProviderName() { return "GoogleBigQuery"; }
        /// <summary>
        /// base.Initialize runs first. ConfigureCapabilities then replaces ave with a fresh
        /// CreateCapabilities result, so Sorted and Validate are set on top of whatever the base
        /// step left.
        /// </summary>
        protected internal override void Initialize(bool torf) { base.Initialize(torf); ConfigureCapabilities(); }
        public override string GetDataAccessName() { return "CDATAGoogleBigQueryDataAccess"; }
        /// <summary>
        /// Returns false when StringUtil.vO holds for the input. Otherwise returns true when tN
        /// matches either the short name or the full namespace-style provider name.
        /// </summary>
        public static bool IsGoogleBigQueryName(string cis) {
            return !StringUtil.vO(cis) && (StringUtil.tN(cis, "googlebigquery") ||
                StringUtil.tN(cis, "System.Data.CData.GoogleBigQuery"));
        }
        private void ConfigureCapabilities() {
            ave = CreateCapabilities();
            ave.Sorted = true;
            ave.Validate = true;
        }

        /// <summary>
        /// A new ColumnPrefixFilter is built on every call, loaded with the five names below, and
        /// returned typed as IErrorReporter.
        /// </summary>
        public override IErrorReporter GetInternalColumnNames() {
            string[] reserved_words = new[] {
                "_PARTITION",
                "_TABLE_",
                "_ROW_TIMESTAMP",
                "__ROOT__",
                "_COLIDENTIFIER"
            };
            var filter = new ColumnPrefixFilter();
            filter.SetPrefixes(reserved_words);
            return filter;
        }

        /// <summary>
        /// The changes are made on the object returned by Clone. Persist is forced to false, and a
        /// Width of 0 becomes 2 while any other width passes through unchanged; for example, Width
        /// 0 becomes 2 and Width 5 stays 5. The adjusted options then go to base.Synchronize.
        /// </summary>
        public override ResultBuffer Synchronize(ResultSet aam, QualifiedName qqq, QueryOptions aaa) {
            QueryOptions trnVD = aaa.Clone() as QueryOptions;
            trnVD.Persist = false;
            bool rng1 = 0 == trnVD.Width;
            if (rng1) {
                trnVD.Width = 2;
            }
            var insertResult = base.Synchronize(aam, qqq, trnVD);
            return insertResult;
        }

        /// <summary>
        /// Builds the target name by passing each part of tempTable through m and optionally drops
        /// that table. It then creates the table by bulk insert, using the columns of sourceTable
        /// that pass the ForceEncryption check, and returns the target name.
        /// </summary>
        public override QualifiedName CreateTempTable(QualifiedName sourceTable, QualifiedName tempTable, bool dropExisting, QueryOptions options) {
            var sch = m(tempTable.GetName());
            var target = QualifiedName.BeginWithParts(m(tempTable.GetCatalog()), m(tempTable.GetSchema()), sch).U();
            bool rng1 = dropExisting;
            // A failed drop does not stop the method: the exception goes to H along with the table
            // name, and creation carries on. With dropExisting false, this block is skipped.
            if (rng1) {
                var tempName = target.GetQualifiedName();
                var sql = StringUtil.ro("DROP TABLE IF EXISTS {0}", bC(tempName));
                var cmd = new ParsedStatement(sql, null, CommandKind.Native);
                try {
                    v(new NamedItem(cmd, 1), null, 0);
                } catch (Exception ex) {
                    H(DataAccessBase.auw, "Unable to drop the temp table[{0}], error: {1}", tempName, StringUtil.xB(ex));
                }
            }
            try {
                // These checks sit inside the try, so their messages reach the caller wrapped by
                // ResourceMessages.CreateException rather than thrown bare.
                bool rng2 = sourceTable == null || StringUtil.vO(sourceTable.GetName()) || target == null || StringUtil.vO(target.GetName());
                if (rng2) {
                    throw new Exception("Lack of the original table name or temp table name.");
                }
                var tableColumns = GetColumns(sourceTable.GetCatalog(), sourceTable.GetSchema(), sourceTable.GetName(), null);
                // A null or empty column list from the source table is an error, since the bulk
                // insert below needs at least one column.
                rng2 = tableColumns == null || tableColumns.Length < 1;
                if (rng2) {
                    throw new Exception("Lack of the column information.");
                }
                var writableColumns = new RecordList2<ConnectionSettings5>();
                for (var i = 0; i < tableColumns.Length; i++) {
                    var temp = tableColumns[i];
                    // Columns whose ForceEncryption returns true are left out and reported to H by
                    // the name from GetPassword. For example, if one of five columns returns true,
                    // four reach ExecuteBulkInsert.
                    rng2 = !temp.ForceEncryption();
                    if (rng2) {
                        writableColumns.Add(temp);
                    } else {
                        H(DataAccessBase.aux, "Discard the readOnly column: " + temp.GetPassword());
                    }
                }
                tableColumns = writableColumns.ToTypedArray(typeof(ConnectionSettings5));
                SchemaUtilities.ExecuteBulkInsert(this, target, tableColumns, null, null, options);
            } catch (Exception ex) {
                throw ResourceMessages.CreateException(GetProviderName(),
                    "Failed to create the temp table '{0}'. Error message: [{1}].",
                    target == null ? "" : target.GetQualifiedName(), StringUtil.xB(ex));
            }
            return target;
        }

        /// <summary>
        /// Takes the key columns from options.Columns and runs two native statements in order. The
        /// merge from BuildMergeSql comes first, with source as its first table, then the insert
        /// from BuildInsertSql. If the merge throws, the insert is not attempted.
        /// </summary>
        public override void ResetReplicationState(QualifiedName destination, QualifiedName source, QueryOptions options) {
            var keyColumns = options.Columns;
            var sql = BuildMergeSql(source, destination, keyColumns);
            v(new NamedItem(new ParsedStatement(sql, null, CommandKind.Native), 1), null, 0);
            sql = BuildInsertSql(source, destination);
            v(new NamedItem(new ParsedStatement(sql, null, CommandKind.Native), 1), null, 0);
        }

        /// <summary>
        /// Composes a MERGE whose target is the first table aliased D and whose source is the
        /// second table aliased S, with each key and sync column passed through bC. For keys id and
        /// k it yields MERGE INTO T1 AS D USING T2 AS S ON (D.id=S.id AND D.k=S.k AND
        /// D.[_cdatasync_active] = true) WHEN MATCHED THEN UPDATE SET D._cdatasync_active=false,
        /// D._cdatasync_end=S._cdatasync_start.
        /// </summary>
        private string BuildMergeSql(QualifiedName qda1, QualifiedName qda2, string[] keyColumns) {
            var tbl1 = QuoteName(DataAccessBase.vu(qda1, avm));
            var tbl1A = "S";
            var tbl2 = QuoteName(DataAccessBase.vu(qda2, avm));
            var tbl2A = "D";
            var sb = new SqlBuilder();
            sb.NM("MERGE INTO ").NM(tbl1).NM(" AS ").NM(tbl2A).NM(" USING ").NM(tbl2).NM(" AS ").NM(tbl1A);
            var i = 0;
            // The first key opens the ON clause with a parenthesis, and each later key is joined
            // with AND. The closing parenthesis comes with the active-flag condition after the
            // loop.
            while (i < keyColumns.Length) {
                bool rng1 = 0 == i;
                if (rng1) {
                    sb.NM(" ON (");
                } else {
                    sb.NM(" AND ");
                }
                sb.NM(tbl2A).NM(".").NM(bC(keyColumns[i])).NM("=").NM(tbl1A).NM(".").NM(bC(keyColumns[i]));
                i++;
            }
            sb.NM(" AND ").NM(tbl2A).NM(".[_cdatasync_active] = true)")
                .NM(" WHEN MATCHED THEN")
                .NM(" UPDATE SET ").NM(tbl2A).NM(".").NM(bC("_cdatasync_active")).NM("=false, ")
                .NM(tbl2A).NM(".").NM(bC("_cdatasync_end")).NM("=").NM(tbl1A).NM(".").NM(bC("_cdatasync_start"));

            var sql = sb.ToString();
            return sql;
        }

        /// <summary>
        /// Reads the column list of the first table and selects the same names from the second,
        /// passing each name through bC. For example, columns a, b and c give INSERT INTO T1 SELECT
        /// a, b, c FROM T2, so the second table needs every one of these columns.
        /// </summary>
        private string BuildInsertSql(QualifiedName qda1, QualifiedName qda2) {
            var tableColumns = GetColumns(qda1.GetCatalog(), qda1.GetSchema(), qda1.GetName(), null);
            var sb = new SqlBuilder();
            sb.NM("INSERT INTO ").NM(QuoteName(DataAccessBase.vu(qda1, avm)));
            sb.NM(" SELECT ");
            for (var ii2 = 0; ii2 < tableColumns.Length; ii2++) {
                bool rng1 = 0 == ii2;
                if (!rng1) {
                    sb.NM(", ");
                }
                sb.NM(bC(tableColumns[ii2].GetPassword()));
            }
            sb.NM(" FROM ").NM(QuoteName(DataAccessBase.vu(qda2, avm)));

            var sql = sb.ToString();
            return sql;
        }

        /// <summary>
        /// The temp name is the prefix t_temp_delete_ plus x over the table's three name parts, and
        /// it keeps the table's catalog and schema. Any table under that name is dropped before
        /// CreateTempTable fills it from selectSql.
        /// </summary>
        public override QualifiedName CreateTempTableWithIndex(QualifiedName table, string selectSql, RecordList2<string> keys) {
            var tempName = "t_temp_delete_" + x(table.GetCatalog(), table.GetSchema(), table.GetName());
            var tempTable = QualifiedName.BeginWithParts(table.GetCatalog(), table.GetSchema(), tempName).U();
            DropTableIfExists(tempTable, true);
            CreateTempTable(tempTable, selectSql, null, false);
            return tempTable;
        }
        /// <summary>
        /// Key columns and flagColumn are written as given, without QuoteName or bC, and sourceSql
        /// is placed verbatim after USING. For keys id and region, the ON clause reads D.id = S.id
        /// AND D.region = S.region. Every matched row gets flagColumn set to the literal from
        /// ConvertValue(true, 3, 0).
        /// </summary>
        public override string BuildUpdateJoinSql(QualifiedName table, string flagColumn, string sourceSql, RecordList2<string> keyColumns) {
            var sb = new SqlBuilder();
            for (var i = 0; i < keyColumns.Length(); i++) {
                var keyColumn = keyColumns.GetAt(i);
                bool rng1 = i > 0;
                if (rng1) {
                    sb.NM(" AND ");
                }
                sb.NM("D.").NM(keyColumn).NM(" = S.").NM(keyColumn);
            }
            var sqlCmd = new SqlBuilder()
                .NM("MERGE INTO ").NM(QuoteName(table))
                .NM(" AS D")
                .NM(" USING ").NM(sourceSql)
                .NM(" AS S")
                .NM(" ON ").NM(sb)
                .NM(" WHEN MATCHED THEN")
                .NM(" UPDATE SET ").NM(flagColumn).NM(" = ").NM(ConvertValue(true, 3, 0));
            return sqlCmd.ToString();
        }

        /// <summary>
        /// Starts from fourteen fixed entries whose Alias holds {0} and {1} placeholders, with
        /// DefaultValue naming what fills them; for example, DECIMAL({0},{1}) is paired with
        /// precision, scale. UUID is added only when the driver's DATATYPES schema lists it.
        /// </summary>
        protected internal override TypeMappingList GetDataTypes() {
            var msd = new TypeMappingList();
            msd.Add(new ColumnSpec() {
                ColumnName = "VARCHAR",
                DefaultSize = 16,
                Scale = int.MaxValue,
                Alias = "VARCHAR({0})",
                DefaultValue = "length",
                TypeName = "VARCHAR",
                AllowNull = false,
                Searchable = true,
                Tag = null,
                Source = null
            });
            msd.Add(new ColumnSpec() {
                ColumnName = "CHAR",
                DefaultSize = 23,
                Scale = int.MaxValue,
                Alias = "CHAR({0})",
                DefaultValue = "length",
                TypeName = "CHAR",
                AllowNull = false,
                Searchable = true,
                Tag = null,
                Source = null
            });
            msd.Add(new ColumnSpec() {
                ColumnName = "BIT",
                DefaultSize = 3,
                Scale = 1,
                Alias = "BIT",
                DefaultValue = null,
                TypeName = "BIT",
                AllowNull = true,
                Searchable = true,
                Tag = null,
                Source = null
            });
            msd.Add(new ColumnSpec() {
                ColumnName = "BINARY",
                DefaultSize = 1,
                Scale = int.MaxValue,
                Alias = "BINARY({0})",
                DefaultValue = "length",
                TypeName = "BINARY",
                AllowNull = false,
                Searchable = true,
                Tag = null,
                Source = null
            });
            msd.Add(new ColumnSpec() {
                ColumnName = "VARBINARY",
                DefaultSize = 1,
                Scale = int.MaxValue,
                Alias = "VARBINARY({0})",
                DefaultValue = "length",
                TypeName = "VARBINARY",
                AllowNull = false,
                Searchable = true,
                Tag = null,
                Source = null
            });
            msd.Add(new ColumnSpec() {
                ColumnName = "BIGINT",
                DefaultSize = 12,
                Scale = 19,
                Alias = "BIGINT",
                DefaultValue = null,
                TypeName = "BIGINT",
                AllowNull = true,
                Searchable = true,
                Tag = null,
                Source = null
            });
            msd.Add(new ColumnSpec() {
                ColumnName = "INTEGER",
                DefaultSize = 11,
                Scale = 10,
                Alias = "INTEGER",
                DefaultValue = null,
                TypeName = "INTEGER",
                AllowNull = true,
                Searchable = true,
                Tag = null,
                Source = null
            });
            msd.Add(new ColumnSpec() {
                ColumnName = "SMALLINT",
                DefaultSize = 10,
                Scale = 5,
                Alias = "SMALLINT",
                DefaultValue = null,
                TypeName = "SMALLINT",
                AllowNull = true,
                Searchable = true,
                Tag = null,
                Source = null
            });
            msd.Add(new ColumnSpec() {
                ColumnName = "FLOAT",
                DefaultSize = 15,
                Scale = 24,
                Alias = "FLOAT",
                DefaultValue = null,
                TypeName = "FLOAT",
                AllowNull = true,
                Searchable = true,
                Tag = null,
                Source = null
            });
            msd.Add(new ColumnSpec() {
                ColumnName = "DOUBLE",
                DefaultSize = 8,
                Scale = 53,
                Alias = "DOUBLE",
                DefaultValue = null,
                TypeName = "DOUBLE",
                AllowNull = true,
                Searchable = true,
                Tag = null,
                Source = null
            });
            msd.Add(new ColumnSpec() {
                ColumnName = "DECIMAL",
                DefaultSize = 7,
                Scale = 38,
                Alias = "DECIMAL({0},{1})",
                DefaultValue = "precision, scale",
                TypeName = "DECIMAL",
                AllowNull = true,
                Searchable = false,
                Tag = "38",
                Source = "0"
            });
            msd.Add(new ColumnSpec() {
                ColumnName = "DATE",
                DefaultSize = 5,
                Scale = 3,
                Alias = "DATE",
                DefaultValue = null,
                TypeName = "DATE",
                AllowNull = true,
                Searchable = true,
                Tag = null,
                Source = null
            });
            msd.Add(new ColumnSpec() {
                ColumnName = "TIME",
                DefaultSize = 17,
                Scale = 5,
                Alias = "TIME",
                DefaultValue = null,
                TypeName = "TIME",
                AllowNull = true,
                Searchable = true,
                Tag = null,
                Source = null
            });
            msd.Add(new ColumnSpec() {
                ColumnName = "TIMESTAMP",
                DefaultSize = 6,
                Scale = 8,
                Alias = "TIMESTAMP",
                DefaultValue = null,
                TypeName = "TIMESTAMP",
                AllowNull = true,
                Searchable = true,
                Tag = null,
                Source = null
            });
            DataTable atlTable;
            // If fetching the DATATYPES schema throws, the fixed list is returned as is, without
            // UUID.
            try {
                atlTable = SchemaProvider.GetSchema("DATATYPES");
            } catch (Exception) {
                return msd;
            }
            var qtlTypes = new RecordList2<string>();
            // The first value of each row is upper-cased so the check below matches any casing;
            // for example, a row holding uuid becomes UUID. A null table leaves the set empty, so
            // UUID is not added.
            if (null != atlTable) {
                for (int ii2 = 0; ii2 < atlTable.Rows.Count; ii2++) {
                    qtlTypes.Add(((string)atlTable.Rows[ii2].ItemArray[0]).ToUpper());
                }
            }
            if (qtlTypes.Contains("UUID")) {
                msd.Add(new ColumnSpec() {
                    ColumnName = "UUID",
                    DefaultSize = 9,
                    Scale = 16,
                    Alias = "UUID",
                    DefaultValue = null,
                    TypeName = "UUID",
                    AllowNull = false,
                    Searchable = false,
                    Tag = null,
                    Source = null
                });
            }
            return msd;
        }
        /// <summary>
        /// Returns true for any input string.
        /// </summary>
        protected internal override bool IsDateTimeType(string str) {
            return true;
        }
    }
}
