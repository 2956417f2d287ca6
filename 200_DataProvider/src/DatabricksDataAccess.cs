/*
 * Adapts CDataDriverAccess for Databricks connections. It turns on sorted capabilities, reports no
 * date-time types, supplies a fixed type mapping list and rewrites some statements before
 * rendering. Synchronize clears two column alteration write flags when style flag 1 is set, then
 * defers to the base class. ResetReplicationState builds MERGE statements that close active rows
 * through _cdatasync_active and _cdatasync_end, and INSERT statements that copy rows, and runs
 * each through v in a fixed order. Temporary delete tables are dropped and recreated under a
 * derived t_temp_delete_ name.
 */
using System;
using System.Data.SqlClient;

namespace DataProvider {
    internal class DatabricksDataAccess : CDataDriverAccess {
        // Constructors, destructor
        public DatabricksDataAccess(IDatabase database) : base(database) {
        }
        // Operations - Public, Internal, Protected
        protected internal override void Initialize(bool flag) {
            base.Initialize(flag);
        }
        public override ExportSettings CreateCapabilities() {
            // Stores the base capabilities in ave and returns that same object, so setting Sorted
            // here is seen both by the caller and by later uses of the field.
            ave = base.CreateCapabilities();
            ave.Sorted = true;
            ExportSettings settings = ave;
            return settings;
        }
        /// <summary>
        /// Reports false for every type name.
        /// </summary>
        protected internal override bool IsDateTimeType(string typeName) {
            bool result = false;
            return result;
        }
        public override string RenderQuery(ColumnSchemaRow node) {
            var replacementSource = node as InsertBuilder;
            if (replacementSource != null) {
                var createSourceDef = replacementSource;
                string tType = createSourceDef.I();
                // When tA matches TEMP or TEMPORARY, the value from I() is blanked before the
                // statement is wrapped and rendered below.
                if (StringUtil.tA(tType, "TEMP") || StringUtil.tA(tType, "TEMPORARY")) {
                    createSourceDef.I("");
                }
                var sb = new ParsedStatement(node);
                // The optional visitor avj sees the wrapped statement before formatting; when avj
                // is null this step is skipped.
                if (avj != null) {
                    avj.VisitNode(sb);
                }
                // Rendering goes through a ConstraintSqlBuilder bound to the node's GX() table, so
                // any primary key clause gets a name derived from that table.
                ConstraintSqlBuilder ds = new ConstraintSqlBuilder(awf);
                ds.SetTargetTable(node.GX());
                IdentifierFormatter dp = IdentifierFormatter.l(ds);
                dp.z(awf);
                string sQ = dp.Ak(node);
                return sQ;
            }
            else {
                var addColumnDef = node as RenameSource;
                // Only RenameSource nodes whose p().o() is DataTypeCode.V get the ADD rewrite;
                // every other node falls through to the base renderer.
                if (addColumnDef != null && (addColumnDef.p().o() == DataTypeCode.V)) {
                    string command = addColumnDef.ToString();
                    string upperCommand = command.ToUpper();
                    // Positions found in the upper-cased copy are applied to the original text.
                    // Example: "ALTER TABLE t ADD c INT" has " ADD " at 13, so the cut falls at 18
                    // and the result is "ALTER TABLE t ADD COLUMN (c INT)". A match at position 0
                    // is not rewritten.
                    if (upperCommand.IndexOf(" ADD ") > 0) {
                        int nPos = upperCommand.IndexOf(" ADD ");
                        string sQ = command.Substring(0, (nPos + 5)) + "COLUMN (" + command.Substring(nPos + 5) + ")";
                        return sQ;
                    }
                }
                string result = base.RenderQuery(node);
                return result;
            }
        }
        public override QualifiedName CreateTempTableWithIndex(QualifiedName table, string columns, RecordList2<string> keyColumns) {
            // The temp name is "t_temp_delete_" plus the x result for the table's three name
            // parts, and it stays in the table's own catalog and schema.
            string name = "t_temp_delete_" + x(table.GetCatalog(), table.GetSchema(), table.GetName());
            QualifiedName stab = QualifiedName.BeginWithParts(table.GetCatalog(), table.GetSchema(), name).U();
            // Dropping first lets the create succeed when a table of the same name remains from an
            // earlier call.
            DropTableIfExists(stab, true);
            CreateTempTable(stab, columns, null, false);
            QualifiedName result = stab;
            return result;
        }
        /// <summary>
        /// Sets flagColumn to the converted value of true on each row of table that has a row with
        /// equal keys in sourceTable.
        /// </summary>
        public override string BuildUpdateJoinSql(QualifiedName table, string flagColumn, string sourceTable, RecordList2<string> keyColumns) {
            SqlBuilder cols = new SqlBuilder();
            SqlBuilder filters = new SqlBuilder();
            int j = 0;
            // Example keys id and region give the select list "id, region" and the filter "D.id =
            // S.id AND D.region = S.region". Key names are written unquoted here, while table is
            // quoted through QuoteName.
            while (j < keyColumns.Length()) {
                string name = keyColumns.GetAt(j);
                if (j > 0) {
                    cols.NM(", ");
                    filters.NM(" AND ");
                }
                cols.NM(name);
                filters.NM("D.").NM(name).NM(" = S.").NM(name);
                j++;
            }
            SqlBuilder sql = new SqlBuilder().NM("UPDATE ").NM(QuoteName(table)).NM(" AS D SET ").NM(flagColumn).NM(" = ").NM(ConvertValue(true, 3, 0)).NM(" WHERE EXISTS (SELECT ").NM(cols.ToString()).NM(" FROM ").NM(sourceTable).NM(" AS S WHERE ").NM(filters).NM(")");
            string result = sql.ToString();
            return result;
        }
        public static bool IsDatabricksConnection(string name) {
            // True only when vO is false for the name and tN matches either "databricks" or
            // "System.Data.CData.Databricks".
            bool result = !StringUtil.vO(name) && (StringUtil.tN(name, "databricks") || StringUtil.tN(name, "System.Data.CData.Databricks"));
            return result;
        }
        public override void ResetReplicationState(QualifiedName table, QualifiedName sourceTable, QueryOptions options) {
            // Every name part of both tables passes through m before the qualified names are
            // built.
            string sS = m(sourceTable.GetName());
            QualifiedName source = QualifiedName.BeginWithParts(m(sourceTable.GetCatalog()), m(sourceTable.GetSchema()), sS).U();
            string sD = m(table.GetName());
            QualifiedName dest = QualifiedName.BeginWithParts(m(table.GetCatalog()), m(table.GetSchema()), sD).U();
            string[] keyColumns = options.Columns;
            string sQ = "";
            // There are three modes. ReadOnly with Hidden uses the latest-row select form for both
            // MERGE and INSERT. Style flag 4 runs only the MERGE. Otherwise the plain MERGE runs
            // and then the plain INSERT. In every mode that runs both, the MERGE comes first.
            if (options.ReadOnly && options.Hidden) {
                sQ = BuildSyncSelectSql(source, dest, keyColumns, false);
                // Each statement is wrapped as a CommandKind.M ParsedStatement and run through v
                // before the next one is built.
                v(new NamedItem(new ParsedStatement(sQ, null, CommandKind.M), 1), null, 0);
                sQ = BuildSyncSelectSql(source, dest, keyColumns, true);
                v(new NamedItem(new ParsedStatement(sQ, null, CommandKind.M), 1), null, 0);
            }
            else if (options.HasStyleFlag(4)) {
                sQ = BuildSyncSql(source, dest, keyColumns, false);
                v(new NamedItem(new ParsedStatement(sQ, null, CommandKind.M), 1), null, 0);
            }
            else {
                sQ = BuildSyncSql(source, dest, keyColumns, false);
                v(new NamedItem(new ParsedStatement(sQ, null, CommandKind.M), 1), null, 0);
                sQ = BuildSyncSql(source, dest, keyColumns, true);
                v(new NamedItem(new ParsedStatement(sQ, null, CommandKind.M), 1), null, 0);
            }
        }
        // Operations - Private, Internal
        public override string GetDataAccessName() {
            string result = "CDATADatabricksDataAccess";
            return result;
        }

        protected internal override TypeMappingList GetDataTypes() {
            TypeMappingList result = new TypeMappingList();

            // Each entry pairs a type name with its size, scale, alias and nullability settings;
            // entries keep the order in which they are added.
            result.Add(new ColumnSpec() {
                ColumnName = "VARCHAR",
                DefaultSize = 16,
                Scale = Int32.MaxValue,
                Alias = "VARCHAR",
                DefaultValue = "length",
                TypeName = "VARCHAR",
                AllowNull = false,
                Searchable = true,
                Source = null,
                Tag = null
            });

            // STRING is the only entry with a SizeOverride, and it is listed under the CHAR alias
            // and type name.
            result.Add(new ColumnSpec() {
                ColumnName = "STRING",
                SizeOverride = 16,
                DefaultSize = 23,
                Scale = Int32.MaxValue,
                Alias = "CHAR",
                DefaultValue = "length",
                TypeName = "CHAR",
                AllowNull = false,
                Searchable = true,
                Source = null,
                Tag = null
            });

            result.Add(new ColumnSpec() {
                ColumnName = "BIT",
                DefaultSize = 3,
                Scale = 1,
                Alias = "BIT",
                DefaultValue = null,
                TypeName = "BIT",
                AllowNull = true,
                Searchable = true,
                Source = null,
                Tag = null
            });

            result.Add(new ColumnSpec() {
                ColumnName = "BINARY",
                DefaultSize = 1,
                Scale = Int32.MaxValue,
                Alias = "BINARY",
                DefaultValue = null,
                TypeName = "BINARY",
                AllowNull = true,
                Searchable = true,
                Source = null,
                Tag = null
            });
            
            // This second BINARY entry differs from the first only in its TypeName, VARBINARY, so
            // two mappings share the column name BINARY.
            result.Add(new ColumnSpec() {
                ColumnName = "BINARY",
                DefaultSize = 1,
                Scale = Int32.MaxValue,
                Alias = "BINARY",
                DefaultValue = null,
                TypeName = "VARBINARY",
                AllowNull = true,
                Searchable = true,
                Source = null,
                Tag = null
            });

            result.Add(new ColumnSpec() {
                ColumnName = "BIGINT",
                DefaultSize = 12,
                Scale = 19,
                Alias = "BIGINT",
                DefaultValue = null,
                TypeName = "BIGINT",
                AllowNull = true,
                Searchable = true,
                Source = null,
                Tag = null
            });

            result.Add(new ColumnSpec() {
                ColumnName = "INTEGER",
                DefaultSize = 11,
                Scale = 10,
                Alias = "INTEGER",
                DefaultValue = null,
                TypeName = "INTEGER",
                AllowNull = true,
                Searchable = true,
                Source = null,
                Tag = null
            });

            result.Add(new ColumnSpec() {
                ColumnName = "SMALLINT",
                DefaultSize = 10,
                Scale = 5,
                Alias = "SMALLINT",
                DefaultValue = null,
                TypeName = "SMALLINT",
                AllowNull = true,
                Searchable = true,
                Source = null,
                Tag = null
            });

            result.Add(new ColumnSpec() {
                ColumnName = "FLOAT",
                DefaultSize = 15,
                Scale = 24,
                Alias = "FLOAT",
                DefaultValue = null,
                TypeName = "FLOAT",
                AllowNull = true,
                Searchable = true,
                Source = null,
                Tag = null
            });

            result.Add(new ColumnSpec() {
                ColumnName = "DOUBLE",
                DefaultSize = 8,
                Scale = 53,
                Alias = "DOUBLE",
                DefaultValue = null,
                TypeName = "DOUBLE",
                AllowNull = true,
                Searchable = true,
                Source = null,
                Tag = null
            });

            // The alias is a composite format string with two placeholders, and DefaultValue names
            // them "precision, scale". DECIMAL is the only entry that sets Tag and Source.
            result.Add(new ColumnSpec() {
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

            result.Add(new ColumnSpec() {
                ColumnName = "DATE",
                DefaultSize = 5,
                Scale = 3,
                Alias = "DATE",
                DefaultValue = null,
                TypeName = "DATE",
                AllowNull = true,
                Searchable = true,
                Source = null,
                Tag = null
            });

            result.Add(new ColumnSpec() {
                ColumnName = "TIME",
                DefaultSize = 17,
                Scale = 5,
                Alias = "TIME",
                DefaultValue = null,
                TypeName = "TIME",
                AllowNull = true,
                Searchable = true,
                Source = null,
                Tag = null
            });

            result.Add(new ColumnSpec() {
                ColumnName = "TIMESTAMP",
                DefaultSize = 6,
                Scale = 8,
                Alias = "TIMESTAMP",
                DefaultValue = null,
                TypeName = "TIMESTAMP",
                AllowNull = true,
                Searchable = true,
                Source = null,
                Tag = null
            });

            // UUID disallows null and, like DECIMAL, is not searchable.
            result.Add(new ColumnSpec() {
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

            return result;
        }
        public override ResultBuffer Synchronize(ResultSet results, QualifiedName table, QueryOptions options) {
            // Flags are changed on a clone, so the caller's options keep their write flags.
            // Example: WriteFlags 48 with style flag 1 becomes 48 & ~32 = 16, then 16 & ~16 = 0,
            // logging one message for each cleared flag.
            QueryOptions dv = options.Clone();
            if (dv.HasStyleFlag(1)) {
                if (dv.HasWriteFlag(32)) {
                    dv.WriteFlags &= ~32;
                    x(DataAccessBase.auw, LogEntry.SqlCacheLog.WithPrefix(eP()), "The column data type alteration is disabled.", new object[0]);
                }
                if (dv.HasWriteFlag(16)) {
                    dv.WriteFlags &= ~16;
                    x(DataAccessBase.auw, LogEntry.SqlCacheLog.WithPrefix(eP()), "The column size alteration is disabled.", new object[0]);
                }
            }
            if ((0 == options.Width) && (options.Columns != null) && (options.Columns.Length > 0)) {
                options.Width = 1;
            }
            // The base class receives the clone dv with any cleared flags.
            ResultBuffer result = base.Synchronize(results, table, dv);
            return result;
        }

        /// <summary>
        /// With insert true, it copies all columns by position with SELECT *, so both tables need
        /// the same column order. Otherwise it builds a MERGE that matches rows on every key column
        /// plus _cdatasync_active = true. Matched rows get _cdatasync_active set to False and
        /// _cdatasync_end set to the other row's _cdatasync_start.
        /// </summary>
        protected internal string BuildSyncSql(QualifiedName destination, QualifiedName source, string[] keyColumns, bool insert) {
            string sD = QuoteName(DataAccessBase.vu(destination, avm));
            string sS = QuoteName(DataAccessBase.vu(source, avm));
            if (insert) {
                return ("INSERT INTO " + sD + " SELECT * FROM " + sS);
            }
            else {
                SqlBuilder sql = new SqlBuilder();
                sql.NM("MERGE INTO ").NM(sD).NM(" AS A USING ").NM(sS).NM(" AS B ON (");
                // Example keys id and region give ON (A.id = B.id AND A.region = B.region AND
                // A._cdatasync_active = true), with each name passed through bC.
                for (int k = 0; k < keyColumns.Length; k++) {
                    if (0 != k) {
                        sql.NM(" AND ");
                    }
                    sql.NM("A.").NM(bC(keyColumns[k])).NM(" = ").NM("B.").NM(bC(keyColumns[k]));
                }
                sql.NM(" AND A.").NM(bC("_cdatasync_active")).NM(" = true) WHEN MATCHED THEN UPDATE SET A.").NM(bC("_cdatasync_active")).NM(" = False, A.").NM(bC("_cdatasync_end")).NM(" = B.").NM(bC("_cdatasync_start")).NM(";");
                return sql.ToString();
            }
        }

        /// <summary>
        /// Column names come from the destination's GetColumns result, taken from each entry's
        /// GetPassword value. Both forms join the source against a grouped subquery that takes
        /// max(_cdatasync_start) per key combination as T.
        /// </summary>
        protected internal string BuildSyncSelectSql(QualifiedName destination, QualifiedName source, string[] keyColumns, bool insert) {
            ConnectionSettings5[] columns = GetColumns(destination.GetCatalog(), destination.GetSchema(), destination.GetName(), null);
            string sD = QuoteName(DataAccessBase.vu(destination, avm));
            string sS = QuoteName(DataAccessBase.vu(source, avm));
            SqlBuilder sql = new SqlBuilder();
            if (insert)
            {
                // The INSERT lists every destination column and selects the same columns, in the
                // same order, from source alias A.
                sql.NM("INSERT INTO " + sD + " (");
                for (int i = 0; i < columns.Length; i++)
                {
                    sql.NM(bC(columns[i].GetPassword()));
                    if (i != columns.Length - 1) { sql.NM(", "); } else { sql.NM(")"); }
                }

                sql.NM(" SELECT ");
                for (int i = 0; i < columns.Length; i++)
                {
                    sql.NM("`A`.");
                    sql.NM(bC(columns[i].GetPassword()));
                    if (i != columns.Length - 1) { sql.NM(", "); }
                }

                sql.NM(" FROM " + sS + " AS `A` ");
                sql.NM("INNER JOIN (SELECT ");
                foreach (string i in keyColumns) { sql.NM(bC(i) + ", "); }
                sql.NM("max(" + bC("_cdatasync_start") + ") AS `T` FROM " + sS + " GROUP BY ");
                for (int i = 0; i < keyColumns.Length; i++)
                {
                    if (i != 0) { sql.NM(", "); }
                    sql.NM(bC(keyColumns[i]));
                }
                sql.NM(") AS `B` ");
                sql.NM("ON ");
                for (int i = 0; i < keyColumns.Length; i++)
                {
                    if (i != 0) { sql.NM(", "); }
                    sql.NM("`A`.").NM(bC(keyColumns[i])).NM(" = ").NM("`B`.").NM(bC(keyColumns[i]));
                }

                sql.NM("" + bC("_cdatasync_start") + "");
                return sql.ToString();
            }
            else
            {
                // The MERGE source is the source rows limited to A._cdatasync_start = B.T and
                // aliased C. Matched destination rows that are still active are set inactive, and
                // an end value is written from _cdatasync_start.
                sql.NM("MERGE INTO ").NM(sD).NM(" AS A USING (SELECT ");
                for (int i = 0; i < columns.Length; i++)
                {
                    sql.NM("`A`.");
                    sql.NM(bC(columns[i].GetPassword()));
                    if (i != columns.Length - 1) { sql.NM(", "); }
                }
                sql.NM(" FROM ").NM(sS).NM(" AS `A` INNER JOIN (SELECT ");
                foreach (string i in keyColumns) { sql.NM(bC(i) + ", "); }
                sql.NM(" MAX(`_cdatasync_start`) AS `T` FROM ");
                sql.NM(sS).NM(" GROUP BY ");
                for (int i = 0; i < keyColumns.Length; i++)
                {
                    if (i != 0) { sql.NM(", "); }
                    sql.NM(bC(keyColumns[i]));
                }
                sql.NM(") AS `B` ON ");
                for (int i = 0; i < keyColumns.Length; i++)
                {
                    if (i != 0) { sql.NM(", "); }
                    sql.NM("`A`.").NM(bC(keyColumns[i])).NM("").NM(bC(keyColumns[i]));
                }
                sql.NM(" WHERE `A`.`_cdatasync_start` = `B`.`T`)");
                sql.NM(" AS `C` ON (");
                foreach (string i in keyColumns) { sql.NM("`A`.").NM(bC(i)).NM("").NM(bC(i)).NM(" AND "); }
                sql.NM("`A`.").NM(bC("_cdatasync_active")).NM(" = true) WHEN MATCHED THEN UPDATE SET `A`.").NM(bC("_cdatasync_active")).NM(" = False, `A`.").NM(bC("_cdatasync_end")).NM("").NM(bC("_cdatasync_start")).NM(";");
                return sql.ToString();
            }
        }

    }
}
