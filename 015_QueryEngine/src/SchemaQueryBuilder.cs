/*
 * Rewrites each recognised catalogue query, such as SELECT * FROM ASYS_TABLES, into SQL over the
 * sys_tables, sys_views, sys_tablecolumns, sys_procedures, sys_procedureparameters and
 * sys_keycolumns tables. Ids are built inside the SQL from name columns: ConcatBracketed joins
 * names into a bracketed path, and ConcatKey builds a 'pk' key name for primary keys. The same
 * helper calls with the same parts recur across branches, so a column's ParentId equals its
 * table's Id and a constraint column's ConstraintId equals its constraint's Id. BuildSchemaQuery
 * gathers the fragments in one TextBuilder and returns the incoming query text when builder.p()
 * returns 0.
 */
namespace QueryEngine {
    internal sealed class SchemaQueryBuilder : SchemaQueryBase {
        /// <summary>
        /// Branches are tested in order with StringHelper.mK, and only the first one whose test is
        /// true contributes SQL. Some branches test two literals with ||, so table and view
        /// columns, procedure and function parameters, and table and view constraint columns each
        /// share one query.
        /// </summary>
        protected internal override string BuildSchemaQuery(string query) {
            TextBuilder builder = new TextBuilder();
            string result;
            if (StringHelper.mK("SELECT * FROM ASYS_TABLES", query)) {
                builder.Ys("SELECT ");
                // Id is the bracketed catalog, schema and table path: catalog 'db', schema 'dbo'
                // and table 'Orders' give [db][dbo][Orders].
                builder.Ys(ConcatBracketed(new string[] { "CatalogName", "SchemaName", "TableName" }, "Id"));
                builder.Ys(", TableName, CatalogName, SchemaName");
                builder.Ys("  FROM sys_tables");
                builder.Ys(" WHERE TableType = 'TABLE'");
            } else {
                if (StringHelper.mK("SELECT * FROM ASYS_VIEWS", query)) {
                    builder.Ys("SELECT ");
                    builder.Ys(ConcatBracketed(new string[] { "CatalogName", "SchemaName", "TableName" }, "Id"));
                    builder.Ys(", TableName, CatalogName, SchemaName");
                    builder.Ys("  FROM sys_views");
                    builder.Ys(" WHERE TableType = 'VIEW'");
                } else {
                    if (StringHelper.mK("SELECT * FROM ASYS_TABLECOLUMNS", query) || StringHelper.mK("SELECT * FROM ASYS_VIEWCOLUMNS", query)) {
                        builder.Ys("SELECT ");
                        // Column Id adds ColumnName to the path, giving [db][dbo][Orders][Id],
                        // while ParentId on the next line uses the same three parts as the table
                        // Id, so the two line up.
                        builder.Ys(ConcatBracketed(new string[] { "CatalogName", "SchemaName", "TableName", "ColumnName" }, "Id")).Ys(",");
                        builder.Ys(ConcatBracketed(new string[] { "CatalogName", "SchemaName", "TableName" }, "ParentId")).Ys(",");
                        // Boolean flags become 1 or 0 through CASE; IsNullable is forced to 0 when
                        // IsOwnedByDB is set, and the same flag becomes IsIdentity. The NULL and
                        // empty-string columns keep the column list fixed.
                        builder.Ys("ColumnName, Ordinal,\n  CASE \n    WHEN IsOwnedByDB THEN 0\n    ELSE (CASE WHEN IsNullable THEN 1 ELSE 0 END)\n  END AS IsNullable,\n  _EF_DATA_TYPE_(DataType) as DataType,(CASE WHEN IsGeneratedColumn THEN 1 ELSE 0 END) AS IsDbGenerated, (CASE WHEN IsOwnedByDB THEN 1 ELSE 0 END) as IsIdentity,\n  NULL as [Default], NULL as MaxLength, NULL as DateTimePrecision,\n  NULL as Precision, _EF_GET_SCALE_(DataType) AS Scale, '' as CollationCatalog, \n  '' as CollationSchema, '' as CollationName, \n  '' as CharacterSetCatalog, '' as CharacterSetSchema, \n  '' as CharacterSetName, 0 as IsMultiSet\nFROM sys_tablecolumns");
                    } else {
                        if (StringHelper.mK("SELECT * FROM ASYS_PROCEDURES", query)) {
                            builder.Ys("SELECT ");
                            builder.Ys(ConcatBracketed(new string[] { "CatalogName", "SchemaName", "ProcedureName" }, "Id")).Ys(",");
                            builder.Ys("ProcedureName, CatalogName, SchemaName");
                            // Unlike the function branch below, no ProcedureType filter is
                            // applied, so functions are listed here as well.
                            builder.Ys(" FROM sys_procedures");
                        } else {
                            if (StringHelper.mK("SELECT * FROM ASYS_FUNCTIONS", query)) {
                                builder.Ys("SELECT ");
                                builder.Ys(ConcatBracketed(new string[] { "CatalogName", "SchemaName", "ProcedureName" }, "Id")).Ys(",");
                                // Catalog and schema are reported as empty strings even though the
                                // Id above is built from the real CatalogName and SchemaName.
                                builder.Ys("ProcedureName, '' as CatalogName, '' as SchemaName,\n");
                                builder.Ys("  'string' as ReturnTypeName, 0 as ReturnMaxLength, 0 as ReturnPrecision,\n");
                                builder.Ys("  0 as ReturnDateTimePrecision, 0 as ReturnScale, '' as ReturnCollationCatalog,\n");
                                builder.Ys("  '' as ReturnCollationSchema, '' as ReturnCollationName,\n");
                                builder.Ys("  '' as ReturnCharacterSetCatalog, '' as ReturnCharacterSetSchema,\n");
                                builder.Ys("  '' as ReturnCharacterSetName, 0 as ReturnIsMultiSet, 0 as IsAggregate, \n");
                                builder.Ys("  0 as IsBuiltIn, 0 as IsNiladic\n");
                                builder.Ys("FROM sys_procedures WHERE ProcedureType = 'FUNCTION'");
                            } else {
                                if (StringHelper.mK("SELECT * FROM ASYS_PROCEDUREPARAMETERS", query) || StringHelper.mK("SELECT * FROM ASYS_FUNCTIONPARAMETERS", query)) {
                                    builder.Ys("SELECT ");
                                    // Parameter names are read from ColumnName; Id extends the
                                    // procedure path by that name, and ParentId matches the Id
                                    // built in the procedure branches.
                                    builder.Ys(ConcatBracketed(new string[] { "CatalogName", "SchemaName", "ProcedureName", "ColumnName" }, "Id")).Ys(",");
                                    builder.Ys(ConcatBracketed(new string[] { "CatalogName", "SchemaName", "ProcedureName" }, "ParentId")).Ys(",");
                                    builder.Ys(" ColumnName as ParameterName, Ordinal, \n");
                                    // Direction 1 maps to 'IN'; any other value, NULL included,
                                    // fails the WHEN and maps to 'INOUT'. The same CASE is
                                    // repeated as Mode.
                                    builder.Ys("  CASE Direction WHEN 1 THEN 'IN' ELSE 'INOUT' END AS Direction, _EF_DATA_TYPE_(DataType) as DataType,\n");
                                    builder.Ys("  NULL as MaxLength, NULL as DateTimePrecision,\n");
                                    builder.Ys("  NULL as Precision, _EF_GET_SCALE_(DataType) AS Scale, ''as CollationCatalog, \n");
                                    builder.Ys("  '' as CollationSchema, '' as CollationName, \n");
                                    builder.Ys("  '' as CharacterSetCatalog, '' as CharacterSetSchema, \n");
                                    builder.Ys("  '' as CharacterSetName, 0 as IsMultiSet,\n");
                                    builder.Ys("  CASE Direction WHEN 1 THEN 'IN' ELSE 'INOUT' END AS Mode, NULL as [Default]\n");
                                    builder.Ys("FROM sys_procedureparameters ");
                                    // Only the function-parameter query is narrowed by
                                    // ProcedureType, and the filter is added before ORDER BY
                                    // because SQL requires WHERE to come first.
                                    if (StringHelper.mK("SELECT * FROM ASYS_FUNCTIONPARAMETERS", query)) {
                                        builder.Ys(" WHERE ProcedureType = 'FUNCTION' ");
                                    }

                                    builder.Ys(" ORDER BY Id");
                                } else {
                                    if (StringHelper.mK("SELECT * FROM ASYS_CONSTRAINTS", query)) {
                                        builder.Ys("SELECT ");
                                        // A primary-key row gets an Id such as pk_Orders_Id from
                                        // ConcatKey, a foreign-key row gets its ForeignKeyName,
                                        // and any other row gets an empty string; ConstraintName
                                        // repeats the same rule.
                                        builder.Ys("CASE WHEN IsKey THEN ").Ys(ConcatKey(new string[] { "'pk'", "TableName", "ColumnName" }, null)).Ys(" WHEN IsForeignkey THEN ForeignKeyName ELSE '' END AS Id,");
                                        // TableName here is the bracketed table path, not the
                                        // plain name, so it equals the Id returned by the
                                        // ASYS_TABLES branch.
                                        builder.Ys(ConcatBracketed(new string[] { "CatalogName", "SchemaName", "TableName" }, "TableName")).Ys(",");
                                        builder.Ys("CASE WHEN IsKey THEN ").Ys(ConcatKey(new string[] { "'pk'", "TableName", "ColumnName" }, null)).Ys(" WHEN IsForeignkey=True THEN ForeignKeyName ELSE '' END AS ConstraintName,");
                                        builder.Ys("0 as IsDeferrable,");
                                        builder.Ys("0 as IsInitiallyDeferred,");
                                        // The CASE has no ELSE, so a row that is neither key nor
                                        // foreign key gets a NULL ConstraintType.
                                        builder.Ys("CASE WHEN IsKey THEN 'PRIMARY KEY' WHEN IsForeignkey THEN 'FOREIGN KEY' END AS ConstraintType");
                                        builder.Ys(" FROM sys_keycolumns");
                                    } else {
                                        if (StringHelper.mK("SELECT * FROM ASYS_CHECKCONSTRAINTS", query)) {
                                            // WHERE 0 = 1 returns no rows while still giving the
                                            // two expected columns.
                                            builder.Ys("SELECT '' as id, '' as Expression FROM sys_keycolumns WHERE 0 = 1");
                                        } else {
                                            if (StringHelper.mK("SELECT * FROM ASYS_CONSTRAINTCOLUMNS", query) || StringHelper.mK("SELECT * FROM ASYS_VIEWCONSTRAINTCOLUMNS", query)) {
                                                builder.Ys("SELECT ");
                                                // ConstraintId and ColumnId reuse the constraint Id
                                                // and column Id expressions, so these rows join to
                                                // both.
                                                builder.Ys("CASE WHEN IsKey THEN ").Ys(ConcatKey(new string[] { "'pk'", "TableName", "ColumnName" }, null)).Ys(" WHEN IsForeignkey THEN ForeignKeyName ELSE '' END AS ConstraintId,");
                                                builder.Ys(ConcatBracketed(new string[] { "CatalogName", "SchemaName", "TableName", "ColumnName" }, "ColumnId"));
                                                builder.Ys(" FROM sys_keycolumns");
                                            } else {
                                                if (StringHelper.mK("SELECT * FROM ASYS_FOREIGNKEYCONSTRAINTS", query)) {
                                                    builder.Ys("SELECT ");
                                                    // Rows are limited to foreign keys, but the CASE
                                                    // still tests IsKey first, so a row that is also a
                                                    // key gets the pk-style Id.
                                                    builder.Ys("CASE WHEN IsKey THEN ").Ys(ConcatKey(new string[] { "'pk'", "TableName", "ColumnName" }, null)).Ys(" WHEN IsForeignkey THEN ForeignKeyName ELSE '' END AS Id,");
                                                    builder.Ys("'' as UpdateRule, '' as DeleteRule");
                                                    builder.Ys(" FROM sys_keycolumns WHERE IsForeignkey = TRUE ");
                                                } else {
                                                    if (StringHelper.mK("SELECT * FROM ASYS_FOREIGNKEYS", query)) {
                                                        builder.Ys("SELECT ");
                                                        builder.Ys("ForeignKeyName AS Id,");
                                                        builder.Ys("_ROW_NUMBER_() as Ordinal,");
                                                        // Id and ConstraintId are both ForeignKeyName;
                                                        // FromColumnId and ToColumnId use the column-path
                                                        // form, built from the referencing and the
                                                        // referenced name columns.
                                                        builder.Ys("ForeignKeyName AS ConstraintId,");
                                                        builder.Ys(ConcatBracketed(new string[] { "CatalogName", "SchemaName", "TableName", "ColumnName" }, "FromColumnId")).Ys(",");
                                                        builder.Ys(ConcatBracketed(new string[] { "ReferencedCatalogName", "ReferencedSchemaName", "ReferencedTableName", "ReferencedColumnName" }, "ToColumnId"));
                                                        builder.Ys(" FROM sys_keycolumns WHERE IsForeignKey=true");
                                                    } else {
                                                        if (StringHelper.mK("SELECT * FROM ASYS_VIEWCONSTRAINTS", query)) {
                                                            builder.Ys("SELECT ");
                                                            // The c. prefixes are needed because sys_tables,
                                                            // joined below, also has TableName, CatalogName and
                                                            // SchemaName columns.
                                                            builder.Ys("CASE WHEN c.IsKey THEN ").Ys(ConcatKey(new string[] { "'pk'", "c.TableName", "c.ColumnName" }, null)).Ys(" WHEN c.IsForeignkey THEN c.ForeignKeyName ELSE '' END AS Id,");
                                                            builder.Ys(ConcatBracketed(new string[] { "c.CatalogName", "c.SchemaName", "c.TableName" }, "TableName")).Ys(",");
                                                            builder.Ys("CASE WHEN c.IsKey THEN ").Ys(ConcatKey(new string[] { "'pk'", "c.TableName", "c.ColumnName" }, null)).Ys(" WHEN c.IsForeignkey=True THEN c.ForeignKeyName ELSE '' END AS ConstraintName,");
                                                            builder.Ys("0 as IsDeferrable,");
                                                            builder.Ys("0 as IsInitiallyDeferred,");
                                                            builder.Ys("CASE WHEN c.IsKey THEN 'PRIMARY KEY' WHEN c.IsForeignkey THEN 'FOREIGN KEY' END AS ConstraintType");
                                                            builder.Ys(" FROM sys_keycolumns c INNER JOIN sys_tables t\n");
                                                            // Joined on plain table names, and only keys on rows
                                                            // typed 'VIEW' in sys_tables are kept.
                                                            builder.Ys("   ON c.TableName = t.TableName AND t.TableType = 'VIEW'");
                                                        } else {
                                                            if (StringHelper.mK("SELECT * FROM ASYS_VIEWFOREIGNKEYS", query)) {
                                                                builder.Ys("SELECT ");
                                                                builder.Ys("ForeignKeyName AS Id,");
                                                                builder.Ys("_ROW_NUMBER_() AS Ordinal,");
                                                                builder.Ys("ForeignKeyName AS ConstraintId,");
                                                                // The From and To column ids follow the same order
                                                                // as ASYS_FOREIGNKEYS.
                                                                builder.Ys(ConcatBracketed(new string[] { "CatalogName", "SchemaName", "TableName", "ColumnName" }, "FromColumnId")).Ys(",");
                                                                builder.Ys(ConcatBracketed(new string[] { "ReferencedCatalogName", "ReferencedSchemaName", "ReferencedTableName", "ReferencedColumnName" }, "ToColumnId"));
                                                                // Adds a ConstraintType filter on the literal
                                                                // 'FOREIGN KEY_2' to the ASYS_FOREIGNKEYS query.
                                                                builder.Ys(" FROM sys_keycolumns WHERE IsForeignKey=true AND ConstraintType='FOREIGN KEY_2'");
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // With builder.p() at 0 the caller gets the incoming query back unchanged; otherwise
            // it gets the built SQL text.
            if (builder.p() == 0) {
                result = query;
            } else {
                result = builder.ToString();
            }
            return result;
        }

        /// <summary>
        /// Returns SQL text, not a value: the parts are SQL expressions joined by '_' inside
        /// CONCAT, and REPLACE then removes every '__'. For 'pk', TableName 'Orders' and ColumnName
        /// 'Id' the result is pk_Orders_Id; with an empty TableName CONCAT gives pk__Id, which
        /// REPLACE turns into pkId.
        /// </summary>
        private static string ConcatKey(string[] parts, string alias) {
            TextBuilder builder = new TextBuilder();
            builder.Ys("REPLACE(CONCAT(");
            for (var i = 0; i < parts.Length; i++) {
                if (i != 0) {
                    builder.Ys(", '_' ,");
                }

                builder.Ys(parts[i]);
            }
            
            builder.Ys("), '__', '')");
            // The AS clause is added only when StringHelper.Ev(alias) is false; every call in this
            // file passes null.
            if (!StringHelper.Ev(alias)) {
                builder.Ys(" AS ");
                builder.Ys(alias);
            }

            return builder.ToString();
        }

        /// <summary>
        /// Builds an SQL expression that wraps each part in brackets. Parts A, B, C give
        /// REPLACE(CONCAT('[',A, '][' ,B, '][' ,C,']'), '[]', ''); REPLACE drops empty segments, so
        /// an empty catalog turns [][dbo][Orders] into [dbo][Orders].
        /// </summary>
        private static string ConcatBracketed(string[] parts, string alias) {
            TextBuilder builder = new TextBuilder();
            builder.Ys("REPLACE(CONCAT('[',");
            for (var i = 0; i < parts.Length; i++) {
                if (i != 0) {
                    builder.Ys(", '][' ,");
                }

                builder.Ys(parts[i]);
            }

            builder.Ys(",']'), '[]', '')");
            // When StringHelper.Ev(alias) is false, the alias, such as Id or ParentId, names the
            // result column.
            if (!StringHelper.Ev(alias)) {
                builder.Ys(" AS ");
                builder.Ys(alias);
            }

            return builder.ToString();
        }
    }
}
