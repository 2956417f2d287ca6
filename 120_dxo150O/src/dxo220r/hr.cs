/*
 * Six metadata collections are built here: table columns, key columns, primary keys, foreign keys,
 * procedure parameters and indexes. Each class derives from DSW and follows the same two-step
 * contract. Hr sets bht to the number of fixed result columns, sets bhu to the extra definitions,
 * sizes x to hold both, fills the fixed slots and then calls base.Hr. uq gets an LX connection
 * from the session, reads restriction values, fetches raw metadata through that connection,
 * filters it, and turns each surviving item into an XvO of values wrapped in an XAS row. uq sizes
 * every XvO from x.Length, so it depends on Hr having filled x first.
 */
namespace dxo220r
{
    using System;

    /// <summary>
    /// Builds one row per table column from what connection.J returns. The IsPseudoColumn, IsKey
    /// and ColumnName restrictions filter those rows, and settings on the connection choose how
    /// ordinals and exceptions are handled.
    /// </summary>
    internal sealed class DSE : DSW           // "columns"
    {
        // Static readonly members define the static order of the columns.
        public static readonly int ColCatalogName = 0;
        public static readonly int ColSchemaName = 1;
        public static readonly int ColTableName = 2;
        public static readonly int ColColumnName = 3;
        public static readonly int ColDataType = 4;
        public static readonly int ColDataTypeName = 5;
        public static readonly int ColLength = 6;
        public static readonly int ColDisplaySize = 7;
        public static readonly int ColNumericScale = 8;
        public static readonly int ColIsNullable = 9;
        public static readonly int ColDescription = 10;
        public static readonly int ColOrdinal = 11;
        public static readonly int ColIsAutoIncrement = 12;
        public static readonly int ColIsGeneratedColumn = 13;
        public static readonly int ColIsReadOnly = 14;
        public static readonly int ColIsKey = 15;
        public static readonly int ColNumericPrecision = 16;
        public static readonly int ColIsHidden = 17;
        public static readonly int ColIsArray = 18;
        public static readonly int ColIsPseudoColumn = 19;
        public static readonly int ColIsOdbcType = 20;

        public DSE()
            : base("sys_tablecolumns")
        {
        }

        public override void Hr()
        {
            // 21 is ColIsOdbcType + 1, the count of fixed slots 0..20.
            bht = 21;

            // The extra definitions come from SI(DAu.vA). They occupy x after the fixed slots,
            // starting at index 21.
            bhu = SI(DAu.vA);

            // x holds the 21 fixed slots plus one slot per bhu entry. The assignments below fill
            // only indexes 0..20.
            x = new DAO[bht + bhu.Length];

            // CatalogName
            x[ColCatalogName] = U(ColCatalogName, "CatalogName", 255);
            // SchemaName
            x[ColSchemaName] = U(ColSchemaName, "SchemaName", 255);
            // TableName
            x[ColTableName] = U(ColTableName, "TableName", 512);
            // ColumnName
            x[ColColumnName] = U(ColColumnName, "ColumnName", 512);
            // DataType
            x[ColDataType] = Dx(ColDataType, "DataType");
            // DataTypeName
            x[ColDataTypeName] = U(ColDataTypeName, "DataTypeName", 32);
            // Length
            x[ColLength] = Dx(ColLength, "Length");
            // DisplaySize
            x[ColDisplaySize] = Dx(ColDisplaySize, "DisplaySize");
            // Scale
            x[ColNumericScale] = Dx(ColNumericScale, "NumericScale");
            // IsNullable
            x[ColIsNullable] = DP(ColIsNullable, "IsNullable");
            // Description
            x[ColDescription] = U(ColDescription, "Description", 1024);
            // Ordinal
            x[ColOrdinal] = Dx(ColOrdinal, "Ordinal");
            // IsAutoIncrement
            x[ColIsAutoIncrement] = DP(ColIsAutoIncrement, "IsAutoIncrement");
            // IsGeneratedColumn
            x[ColIsGeneratedColumn] = DP(ColIsGeneratedColumn, "IsGeneratedColumn");
            // IsReadOnly
            x[ColIsReadOnly] = DP(ColIsReadOnly, "IsReadOnly");
            // IsKey
            x[ColIsKey] = DP(ColIsKey, "IsKey");
            // PrecisionNumeric
            x[ColNumericPrecision] = Dx(ColNumericPrecision, "NumericPrecision");
            // IsHidden
            x[ColIsHidden] = DP(ColIsHidden, "IsHidden");
            // IsArray
            x[ColIsArray] = DP(ColIsArray, "IsArray");
            // IsPseudoColumn
            x[ColIsPseudoColumn] = d(ColIsPseudoColumn, "IsPseudoColumn", true);
            // IsOdbcType
            x[ColIsOdbcType] = d(ColIsOdbcType, "IsOdbcTypeCode", true);

            // base.Hr runs last, so it sees a fully populated x.
            base.Hr();
        }

        /// <summary>
        /// Reads the restrictions, fetches the columns once, and walks them in source order. Each
        /// column passes three filters (pseudo, key, name) before its row is built. A column
        /// rejected by any filter consumes no ordinal when ordinals are counted.
        /// </summary>
        public override DCO<XAX> uq(iO session, DPY restrictions, DqS context)        // MakeRows()
        {
            LX connection = (LX)((DSP)session).SS();
            string catalog = o(restrictions, "CatalogName", context);
            string schema = o(restrictions, "SchemaName", context);
            string table = o(restrictions, "TableName", context);
            DSW.fE columnFilter = s(restrictions, "ColumnName", context);
            // These three flags come from restrictions whose names match the IsPseudoColumn, IsKey
            // and IsOdbcTypeCode result columns. Each is parsed through nG.Fd with false as the
            // fallback argument.
            bool pseudoOnly = nG.Fd(o(restrictions, "IsPseudoColumn", context), false);
            bool keysOnly = nG.Fd(o(restrictions, "IsKey", context), false);
            bool odbcTypeCodes = nG.Fd(o(restrictions, "IsOdbcTypeCode", context), false);
            ff options = new ff();
            options.h = true;
            options.D = false;
            options.X = true;
            options.O = true;
            // Only the ShowAPICallColumn setting changes options.S; the other four option fields
            // are fixed.
            bool flag = connection.uf("ShowAPICallColumn", false);
            if (flag)
            {
                options.S = true;
            }

            // When true, the Ordinal value comes from the column itself. When false, ordinals are
            // counted per table by this method.
            bool naturalOrdinal = connection.uf("NaturalColumnOrdinal", true);

            DAO[] columns = null;
            try
            {
                columns = connection.J(catalog, schema, table, options);
            }
            catch (AM)
            {
                // AM is rethrown unconditionally, ahead of the general handler, so the
                // ReportMetadataExceptions setting never suppresses it.
                throw;
            }
            catch (System.Exception ex)
            {
                // Any other exception propagates only when ReportMetadataExceptions is on.
                flag = connection.uf("ReportMetadataExceptions", false);
                if (flag)
                {
                    throw;
                }
                // When the exception is not rethrown, it goes to connection.q and is not
                // propagated. columns stays null, so the check below returns an empty result.
                connection.q(XEJ.L(ex), 1, "SQL ", "Transc");
            }

            // A null fetch yields an empty collection rather than an error.
            flag = (columns == null);
            if (flag)
            {
                return new DCO<XAX>();
            }

            // pseudoColumns is the PseudoColumns connection setting, combined with the table
            // restriction to build the list consulted by DOL.i below.
            string pseudoColumns = connection.Pk("PseudoColumns");
            DCO<DOG> allowedPseudoColumns = DOL.h(pseudoColumns, table);

            // This hashtable is used to number the columns of each table.
            XTO<string, int> tableCounts = null;
            // tableCounts exists only in counting mode; the ordinal branch below dereferences it
            // only when naturalOrdinal is false.
            flag = naturalOrdinal;
            if (!flag)
            {
                tableCounts = new XTO<string, int>();
            }

            DCO<XAX> rows = new DCO<XAX>();

            // typeSizer is obtained once and reused for every DisplaySize value in the loop.
            PX typeSizer = connection.ln();
            int i;
            for (i = 0; i < columns.Length; i++)
            {
                DAO column = columns[i];

                // Skip the column if it is not what the caller asked for.
                bool isPseudo = nG.Fd(column.Hn("IsPseudoColumn"), false);
                // With pseudoOnly set, only pseudo columns pass. Without it, regular columns pass,
                // and a pseudo column passes only when DOL.i finds its name in
                // allowedPseudoColumns.
                flag = pseudoOnly;
                if (flag)
                {
                    flag = isPseudo;
                    if (!flag)
                    {
                        continue;
                    }
                }
                else
                {
                    flag = !isPseudo || DOL.i(allowedPseudoColumns, column.tI());
                    if (!flag)
                    {
                        continue;
                    }
                }

                // Skip the column if it is not a key and we must return keys.
                bool isKey = column.eC() || !nG.FR(column.eO());
                // With keysOnly off, every column passes. With it on, a column passes when eC() is
                // true or when nG.FR rejects eO(). This combined isKey is wider than the IsKey
                // value written to the row.
                flag = !keysOnly ? true : isKey;
                if (!flag)
                {
                    continue;
                }

                // Skip the column if it is constrained by an input parameter.
                flag = columnFilter.q == null;
                // The name filter has two fields. When q is set, F is never consulted. When both
                // are null, no column is dropped by name.
                if (!flag)
                {
                    // Column is a pattern.
                    flag = nG.BM(columnFilter.q, column.tI());
                    if (!flag)
                    {
                        continue;
                    }
                }
                else
                {
                    flag = columnFilter.F == null;
                    if (!flag)
                    {
                        // Must be an exact match.
                        flag = nG.FI(columnFilter.F, column.tI());
                        if (!flag)
                        {
                            continue;
                        }
                    }
                }

                // length and scale can be -1; the guards below treat -1 as "no value" and leave
                // those slots unset.
                int dataType = column.tZ();
                string dataTypeName = PT.M(column, connection.eK());
                int length = column.ef();
                int scale = column.eP();
                bool isArray = nG.Fd(column.Hn("IsArray"), false);

                // Add the column as a new row with its metadata.
                XvO values = new XvO(x.Length);
                values.nZ(x.Length);
                values.Gm(ColCatalogName, column.tB());
                values.Gm(ColSchemaName, column.tj());
                values.Gm(ColTableName, column.tq());
                values.Gm(ColColumnName, column.tI());
                // The raw dataType is passed through Gx only when the IsOdbcTypeCode restriction
                // is on. DisplaySize below still uses the raw value.
                values.Gm(ColDataType, (odbcTypeCodes ? Gx(dataType) : dataType) + "");
                values.Gm(ColDataTypeName, dataTypeName);
                // Length and DisplaySize are written together. A length of -1 leaves both unset,
                // while a length of 0 still writes both.
                if (length > -1)
                {
                    values.Gm(ColLength, length + "");
                    // DisplaySize receives the combined isKey from the key filter, not eC() alone.
                    values.Gm(ColDisplaySize, typeSizer.uD(dataType, length, isKey) + "");
                }

                if (scale > -1)
                {
                    values.Gm(ColNumericScale, scale + "");
                }

                values.Gm(ColIsNullable, column.eG() + "");
                values.Gm(ColDescription, column.ee());
                int ordinal = 0;
                // Counting mode example: columns A.c1, A.c2, A.c3, B.c1 arriving in that order get
                // ordinals 0, 1, 2, 0. The key is built from catalog, schema and table, so the
                // same table name in two schemas counts separately.
                flag = !naturalOrdinal;
                if (!flag)
                {
                    ordinal = column.tA();
                }
                else
                {
                    // Ordinals are counted per catalog, schema, and table.
                    string tableKey = DXv.Q(column.tB(), column.tj(), column.tq());
                    flag = !tableCounts.ContainsKey(tableKey);
                    if (!flag)
                    {
                        // Later columns are numbered starting at 1.
                        ordinal = tableCounts.T(tableKey) + 1;
                    }
                    else
                    {
                        ordinal = 0;
                    }

                    // The ordinal just assigned is stored, so the next column of the same table
                    // gets that value plus one.
                    tableCounts.T(tableKey, ordinal);
                }

                values.Gm(ColOrdinal, ordinal + "");
                values.Gm(ColIsAutoIncrement, column.et() + "");
                values.Gm(ColIsGeneratedColumn, column.el() + "");
                values.Gm(ColIsReadOnly, column.eH() + "");
                // IsKey reports eC() only. A column kept by keysOnly through its eO() value can
                // therefore show a false IsKey here.
                values.Gm(ColIsKey, column.eC() + "");
                // NumericPrecision follows the same -1 convention as Length and Scale.
                flag = (column.eu() > -1);
                if (flag)
                {
                    values.Gm(ColNumericPrecision, column.eu() + "");
                }

                values.Gm(ColIsHidden, column.eS() + "");
                // IsArray and IsPseudoColumn are written as literal "true"/"false". The other
                // flags are converted with + "".
                values.Gm(ColIsArray, isArray ? "true" : "false");
                values.Gm(ColIsPseudoColumn, isPseudo ? "true" : "false");

                // PZ runs after every fixed slot is set and receives the source column alongside
                // the values.
                PZ(values, column);

                // Add the row to the results.
                XAX row = new XAS(new XfM("", new XAh(false, bhv, values, null)),
                    true);
                // Rows are appended in the order connection.J returned the columns, minus those
                // filtered out.
                rows.Add(row);
            }

            return rows;
        }
    }

    /// <summary>
    /// Returns key columns and foreign-key columns of a table as one result. Key rows come first,
    /// built from the column list, followed by foreign-key rows built from connection.U.
    /// </summary>
    internal sealed class DSz : DSW    // "keycolumns"
    {
        // Static readonly members define the order of the result columns.
        public static readonly int ColCatalogName = 0;
        public static readonly int ColSchemaName = 1;
        public static readonly int ColTableName = 2;
        public static readonly int ColColumnName = 3;
        public static readonly int ColIsKey = 4;
        public static readonly int ColIsForeignKey = 5;
        public static readonly int ColPrimaryKeyName = 6;
        public static readonly int ColForeignKeyName = 7;
        public static readonly int ColReferencedCatalogName = 8;
        public static readonly int ColReferencedSchemaName = 9;
        public static readonly int ColReferencedTableName = 10;
        public static readonly int ColReferencedColumnName = 11;

        public DSz()
            : base("sys_keycolumns")
        {
        }

        public override void Hr()
        {
            // 12 matches ColReferencedColumnName + 1. bhu is empty here, so x has exactly 12
            // slots.
            bht = 12;

            DOM[] extraColumns = new DOM[0];

            bhu = extraColumns;

            x = new DAO[bht + bhu.Length];

            x[ColCatalogName] = U(ColCatalogName, "CatalogName", 255);
            x[ColSchemaName] = U(ColSchemaName, "SchemaName", 255);
            x[ColTableName] = U(ColTableName, "TableName", 512);
            x[ColColumnName] = U(ColColumnName, "ColumnName", 512);
            x[ColIsKey] = DP(ColIsKey, "IsKey");
            x[ColIsForeignKey] = DP(ColIsForeignKey, "IsForeignKey");
            x[ColPrimaryKeyName] = U(ColPrimaryKeyName, "PrimaryKeyName", 255);
            x[ColForeignKeyName] = U(ColForeignKeyName, "ForeignKeyName", 255);
            x[ColReferencedCatalogName] = U(ColReferencedCatalogName, "ReferencedCatalogName", 512);
            x[ColReferencedSchemaName] = U(ColReferencedSchemaName, "ReferencedSchemaName", 512);
            x[ColReferencedTableName] = U(ColReferencedTableName, "ReferencedTableName", 512);
            x[ColReferencedColumnName] = U(ColReferencedColumnName, "ReferencedColumnName", 512);

            base.Hr();
        }

        /// <summary>
        /// Each of the two fetch sections has its own catch, which swallows every exception. A
        /// failure in the key section still lets the foreign-key section run, and neither failure
        /// is controlled by ReportMetadataExceptions.
        /// </summary>
        public override DCO<XAX> uq(iO session, DPY restrictions, DqS context)
        {
            LX connection = (LX)((DSP)session).SS();
            string catalog = o(restrictions, "CatalogName", context);
            string schema = o(restrictions, "SchemaName", context);
            string table = o(restrictions, "TableName", context);
            DCO<XAX> results = new DCO<XAX>();
            // A table restriction that nG.FR does not accept, and that DLX.y accepts, ends the
            // call with an empty result before any fetch.
            bool flag = nG.FR(table);
            if (!flag && DLX.y(table))
            {
                return results;
            }

            DSW.fE columnFilter = s(restrictions, "ColumnName", context);
            string foreignKeyText = o(restrictions, "IsForeignKey", context);
            string keyText = o(restrictions, "IsKey", context);

            bool includeForeignKeys, includeKeys;
            // The two flags resolve in four cases. Both restrictions present: each is parsed. Only
            // IsForeignKey present: keys are off. Only IsKey present: foreign keys are off and
            // IsKey falls back to true when parsed. Neither present: both sections run.
            flag = foreignKeyText != null && keyText != null;
            if (flag)
            {
                includeForeignKeys = nG.Fd(foreignKeyText, false);
                includeKeys = nG.Fd(keyText, false);
            }
            else
            {
                flag = foreignKeyText != null && keyText == null;
                if (flag)
                {
                    includeForeignKeys = nG.Fd(foreignKeyText, false);
                    includeKeys = false;
                }
                else
                {
                    flag = foreignKeyText == null && keyText != null;
                    if (flag)
                    {
                        includeForeignKeys = false;
                        includeKeys = nG.Fd(keyText, true);
                    }
                    else
                    {
                        includeForeignKeys = true;
                        includeKeys = true;
                    }
                }
            }

            XAX row;
            flag = includeKeys;
            // The same four option settings used for the column collection are used here, except
            // options.S, which is never set.
            if (flag)
            {
                // Declare a var to store the remote schema collection, if any.
                DAO[] columns;
                ff options = new ff();
                options.h = true;
                options.D = false;
                options.X = true;
                options.O = true;

                try
                {
                    // columns can be null; the loop condition then ends the section without rows.
                    columns = connection.J(catalog, schema, table, options);

                    int i;
                    for (i = 0; columns != null && i < columns.Length; i++)
                    {
                        DAO column = columns[i];
                        // Only columns whose eC() is true qualify. Unlike the column collection,
                        // eO() is not considered.
                        flag = column.eC();
                        if (!flag)
                        {
                            continue;
                        }
   
                        // Skip the column if it is constrained by an input parameter.
                        flag = columnFilter.q == null;
                        if (!flag)
                        {
                            // Column is a pattern.
                            flag = nG.BM(columnFilter.q, column.tI());
                            if (!flag)
                            {
                                continue;
                            }
                        }
                        else
                        {
                            flag = columnFilter.F == null;
                            if (!flag)
                            {
                                // Must be an exact match.
                                flag = nG.FI(columnFilter.F, column.tI());
                                if (!flag)
                                {
                                    continue;
                                }
                            }
                        }

                        XvO values = new XvO(x.Length);
                        values.nZ(x.Length);
                        values.Gm(ColCatalogName, column.tB());
                        values.Gm(ColSchemaName, column.tj());
                        values.Gm(ColTableName, column.tq());
                        values.Gm(ColColumnName, column.tI());
                        // Rows from this section always carry IsKey "true" and IsForeignKey
                        // "false".
                        values.Gm(ColIsKey, "true");
                        values.Gm(ColIsForeignKey, "false");
                        string primaryKeyName = column.Hn("PrimaryKeyName");
                        // PrimaryKeyName is written only when nG.FR rejects the column's
                        // PrimaryKeyName property; otherwise the slot is left as nZ prepared it.
                        flag = nG.FR(primaryKeyName);
                        if (!flag)
                        {
                            values.Gm(ColPrimaryKeyName, primaryKeyName);
                        }
    
                        // A key row has no referenced side, so the five foreign-key columns are
                        // explicitly null.
                        values.Gm(ColForeignKeyName, null);
                        values.Gm(ColReferencedCatalogName, null);
                        values.Gm(ColReferencedSchemaName, null);
                        values.Gm(ColReferencedTableName, null);
                        values.Gm(ColReferencedColumnName, null);
    
                        PZ(values, column);
    
                        // Add the row to the results.
                        row = new XAS(new XfM("", new XAh(false, bhv, values, null)), true);
                        results.Add(row);
                    }
                }
                catch (System.Exception ex)
                {
                    connection.q(XEJ.L(ex), 1, "SQL ", "Transc");
                }
            }

            flag = includeForeignKeys;
            if (flag)
            {
                // Declare a var to store the remote schema collection, if any.
                DAk[] foreignKeys;
                try
                {
                    // Key type 1 is always requested here, and the catalog, schema and table
                    // restrictions are passed through unchanged.
                    foreignKeys = connection.U(catalog, schema, table, 1);

                    int i;
                    for (i = 0; foreignKeys != null && i < foreignKeys.Length; i++)
                    {
                        DAk foreignKey = foreignKeys[i];
                        // The ColumnName restriction is matched against eu(), the value written to
                        // ColColumnName, with the same q-before-F precedence as the key section.
                        flag = columnFilter.q == null;
                        if (!flag)
                        {
                            flag = nG.BM(columnFilter.q, foreignKey.eu());
                            if (!flag)
                            {
                                continue;
                            }
                        }
                        else
                        {
                            flag = columnFilter.F == null;
                            if (!flag)
                            {
                                flag = nG.FI(columnFilter.F, foreignKey.eu());
                                if (!flag)
                                {
                                    continue;
                                }
                            }
                        }
    
                        XvO values = new XvO(x.Length);
                        values.nZ(x.Length);
                        values.Gm(ColCatalogName, foreignKey.tZ());
                        values.Gm(ColSchemaName, foreignKey.ex());
                        values.Gm(ColTableName, foreignKey.ef());
                        values.Gm(ColColumnName, foreignKey.eu());
                        values.Gm(ColIsKey, "false");
                        values.Gm(ColIsForeignKey, "true");
                        values.Gm(ColPrimaryKeyName, foreignKey.eP());
                        values.Gm(ColForeignKeyName, foreignKey.eD());
                        string referencedCatalog = foreignKey.tB();
                        // When the referenced catalog or schema is null, the connection's Df() or
                        // Du() value is written instead, so these columns are filled even when the
                        // key omits them.
                        values.Gm(ColReferencedCatalogName, referencedCatalog != null ? referencedCatalog : connection.Df());
                        string referencedSchema = foreignKey.tj();
                        values.Gm(ColReferencedSchemaName, referencedSchema != null ? referencedSchema : connection.Du());
                        values.Gm(ColReferencedTableName, foreignKey.tq());
                        values.Gm(ColReferencedColumnName, foreignKey.tI());
    
                        PZ(values, foreignKey);
    
                        // Add the row to the results.
                        row = new XAS(new XfM("", new XAh(false, bhv, values, null)), true);
                        results.Add(row);
                    }
                }
                catch (System.Exception ex)
                {
                    connection.q(XEJ.L(ex), 1, "SQL ", "Transc");
                }
            }

            // results holds key rows, then foreign-key rows. Either section may contribute
            // nothing.
            return results;
        }
    }

    /// <summary>
    /// Lists primary-key columns from connection.s, one row per DqD, filtered by the ColumnName
    /// restriction.
    /// </summary>
    internal sealed class DOh : DSW   // "primarykeys"
    {
        public static readonly int ColCatalogName = 0;
        public static readonly int ColSchemaName = 1;
        public static readonly int ColTableName = 2;
        public static readonly int ColColumnName = 3;
        public static readonly int ColKeySeq = 4;
        public static readonly int ColKeyName = 5;

        public DOh()
            : base("sys_primarykeys")
        {
        }

        public override void Hr()
        {
            // 6 matches ColKeyName + 1, with no extra columns.
            bht = 6;

            DOM[] extraColumns = new DOM[0];

            bhu = extraColumns;

            base.x = new DAO[bht + bhu.Length];

            // CatalogName
            base.x[ColCatalogName] = U(ColCatalogName, "CatalogName", 255);
            // SchemaName
            base.x[ColSchemaName] = U(ColSchemaName, "SchemaName", 255);
            // TableName
            base.x[ColTableName] = U(ColTableName, "TableName", 512);
            // ColumnName
            base.x[ColColumnName] = U(ColColumnName, "ColumnName", 512);
            // KeySeq
            base.x[ColKeySeq] = this.Df(ColKeySeq, "KeySeq");
            // KeyName
            base.x[ColKeyName] = U(ColKeyName, "KeyName", 255);

            base.Hr();
        }

        /// <summary>
        /// Failure handling matches the column collection: AM always propagates, other exceptions
        /// propagate only under ReportMetadataExceptions, and otherwise a null keys array produces
        /// an empty result.
        /// </summary>
        public override DCO<XAX> uq(iO session, DPY restrictions, DqS context) // MakeRows()
        {
            LX connection = (LX)((DSP)session).SS();
            string catalog = o(restrictions, "CatalogName", context);
            string schema = o(restrictions, "SchemaName", context);
            string table = o(restrictions, "TableName", context);
            DSW.fE columnFilter = s(restrictions, "ColumnName", context);

            // The primary key columns of the table.
            DqD[] keys = null;

            // Retrieve the primary key metadata.
            fJ options;
            bool flag;
            try
            {
                // options.I is the only option field set.
                options = new fJ();
                options.I = true;
                keys = connection.s(catalog, schema, table, options);
            }
            catch (AM)
            {
                throw;
            }
            catch (System.Exception ex)
            {
                flag = connection.uf("ReportMetadataExceptions", false);
                if (flag)
                {
                    throw;
                }
                // The second and third arguments differ from the other collections' exception
                // calls ("META", "Schema").
                connection.q(XEJ.L(ex), 1, "META", "Schema");
            }

            flag = (keys == null);
            if (flag)
            {
                return new DCO<XAX>();
            }

            DCO<XAX> rows = new DCO<XAX>();
            int i;
            for (i = 0; i < keys.Length; i++)
            {
                DqD key = keys[i];

                // Skip the key if it is constrained by an input parameter.
                flag = (columnFilter.q == null);
                // The name filter applies to key.L(), the value written as ColumnName.
                if (!flag)
                {
                    // Key is a pattern.
                    flag = nG.BM(columnFilter.q, key.L());
                    if (!flag)
                    {
                        continue;
                    }
                }
                else
                {
                    flag = columnFilter.F == null;
                    if (!flag)
                    {
                        // Must be an exact match.
                        flag = nG.FI(columnFilter.F, key.L());
                        if (!flag)
                        {
                            continue;
                        }
                    }
                }

                XvO values = new XvO(base.x.Length);
                values.nZ(base.x.Length);
                values.Gm(ColCatalogName, key.i());
                values.Gm(ColSchemaName, key.T());
                values.Gm(ColTableName, key.M());
                values.Gm(ColColumnName, key.L()); 
                // KeySeq is key.h() converted with + "", written for every key without a sentinel
                // check.
                values.Gm(ColKeySeq, key.h() + "");
                values.Gm(ColKeyName, key.X());

                // PZ receives the key object, as the other collections pass their source item.
                PZ(values, key);
                XAX row = new XAS(new XfM("", new XAh(false, bhv, values, null)), true);
                rows.Add(row);
            }

            return rows;
        }
    }

    /// <summary>
    /// Returns imported or exported foreign keys from connection.U. The ForeignKeyType restriction
    /// selects the direction, which then decides both the key type requested and which side's
    /// restrictions are used to filter.
    /// </summary>
    internal sealed class DOD : DSW  // "foreignkeys"
    {
        public static readonly int ColCatalogName = 0;
        public static readonly int ColSchemaName = 1;
        public static readonly int ColTableName = 2;
        public static readonly int ColColumnName = 3;
        public static readonly int ColPrimaryKeyName = 4;
        public static readonly int ColForeignKeyName = 5;
        public static readonly int ColReferencedCatalogName = 6;
        public static readonly int ColReferencedSchemaName = 7;
        public static readonly int ColReferencedTableName = 8;
        public static readonly int ColReferencedColumnName = 9;
        public static readonly int ColForeignKeyType = 10;
        public static readonly int ColKeySeq = 11;

        public DOD()
            : base("sys_foreignkeys")
        {
        }

        public override void Hr()
        {
            // 12 matches ColKeySeq + 1, with no extra columns.
            bht = 12;

            DOM[] extraColumns = new DOM[0];

            bhu = extraColumns;

            x = new DAO[bht + bhu.Length];

            x[ColCatalogName] = U(ColCatalogName, "CatalogName", 255);
            x[ColSchemaName] = U(ColSchemaName, "SchemaName", 255);
            x[ColTableName] = U(ColTableName, "TableName", 512);
            x[ColColumnName] = U(ColColumnName, "ColumnName", 512);
            x[ColPrimaryKeyName] = U(ColPrimaryKeyName, "PrimaryKeyName", 255);
            x[ColForeignKeyName] = U(ColForeignKeyName, "ForeignKeyName", 255);
            x[ColReferencedCatalogName] = U(ColReferencedCatalogName, "ReferencedCatalogName", 512);
            x[ColReferencedSchemaName] = U(ColReferencedSchemaName, "ReferencedSchemaName", 512);
            x[ColReferencedTableName] = U(ColReferencedTableName, "ReferencedTableName", 512);
            x[ColReferencedColumnName] = U(ColReferencedColumnName, "ReferencedColumnName", 512);
            x[ColForeignKeyType] = U(ColForeignKeyType, "ForeignKeyType", 20);
            x[ColKeySeq] = this.Df(ColKeySeq, "KeySeq");

            base.Hr();
        }

        /// <summary>
        /// Exact filter values (F) go to connection.U, and patterns (q) are applied per row
        /// afterwards. Both kinds can take effect in the same call.
        /// </summary>
        public override DCO<XAX> uq(iO session, DPY restrictions, DqS context)
        {
            LX connection = (LX)((DSP)session).SS();
            DSW.fE catalogFilter, schemaFilter, tableFilter;
            int keyType;

            string foreignKeyType = o(restrictions, "ForeignKeyType", context);
            Xvz normalized = new Xvz();
            // The restriction passes through nG.BE into an Xvz before the comparison, and the
            // normalized string replaces the original.
            nG.BE(foreignKeyType, normalized);
            foreignKeyType = normalized.ToString();
            // Only a value matching FOREIGNKEY_TYPE_EXPORT selects export (key type 2). Any other
            // value, including an absent restriction, selects import (key type 1).
            bool flag = nG.FI("FOREIGNKEY_TYPE_EXPORT", foreignKeyType);
            if (flag)
            {
                keyType = 2;
                // In export mode, the filters read the Referenced* restrictions instead of
                // CatalogName, SchemaName and TableName.
                catalogFilter = s(restrictions, "ReferencedCatalogName", context);
                schemaFilter = s(restrictions, "ReferencedSchemaName", context);
                tableFilter = s(restrictions, "ReferencedTableName", context);
            }
            else
            {
                keyType = 1;
                catalogFilter = s(restrictions, "CatalogName", context);
                schemaFilter = s(restrictions, "SchemaName", context);
                tableFilter = s(restrictions, "TableName", context);
            }

            // Declare a var to store the remote schema collection, if any.
            DAk[] foreignKeys = null;
            try
            {
                // Only the F part of each filter is sent to the fetch; any pattern is checked in
                // the loop below.
                foreignKeys = connection.U(catalogFilter.F, schemaFilter.F, tableFilter.F, keyType);
            }
            catch (System.Exception ex)
            {
                // This collection has no separate AM handler, so every exception type is governed
                // by ReportMetadataExceptions.
                flag = connection.uf("ReportMetadataExceptions", false);
                if (flag)
                {
                    throw;
                }
                connection.q(XEJ.L(ex), 1, "SQL ", "Transc");
            }

            flag = (foreignKeys == null);
            if (flag)
            {
                return new DCO<XAX>();
            }

            DCO<XAX> rows = new DCO<XAX>();
            int i;
            for (i = 0; i < foreignKeys.Length; i++)
            {
                DAk foreignKey = foreignKeys[i];
                // The filtered side follows the mode: export compares the referenced catalog (tB),
                // import compares the foreign catalog (tZ). The schema and table checks below
                // follow the same split.
                string catalog = keyType == 2 ? foreignKey.tB() : foreignKey.tZ();
                // A null value skips the pattern check, so a key with no catalog passes any
                // catalog pattern; the schema and table checks behave the same way.
                flag = catalog != null && catalogFilter.q != null;
                if (flag)
                {
                    flag = nG.BM(catalogFilter.q, catalog);
                    if (!flag)
                    {
                        continue;
                    }
                }

                string schema = keyType == 2 ? foreignKey.tj() : foreignKey.ex();
                flag = schema != null && schemaFilter.q != null;
                if (flag)
                {
                    flag = nG.BM(schemaFilter.q, schema);
                    if (!flag)
                    {
                        continue;
                    }
                }

                string table = keyType == 2 ? foreignKey.tq() : foreignKey.ef();
                flag = table != null && tableFilter.q != null;
                if (flag)
                {
                    flag = nG.BM(tableFilter.q, table);
                    if (!flag)
                    {
                        continue;
                    }
                }

                XvO values = new XvO(x.Length);
                values.nZ(x.Length);
                // The written columns do not depend on the mode: the first four always come from
                // the foreign side (tZ, ex, ef, eu), and the referenced columns from tB, tj, tq,
                // tI.
                values.Gm(ColCatalogName, foreignKey.tZ());
                values.Gm(ColSchemaName, foreignKey.ex());
                values.Gm(ColTableName, foreignKey.ef());
                values.Gm(ColColumnName, foreignKey.eu());
                values.Gm(ColPrimaryKeyName, foreignKey.eP());
                values.Gm(ColForeignKeyName, foreignKey.eD());
                string referencedCatalog = foreignKey.tB();
                // Null referenced catalog and schema values fall back to connection.Df() and
                // connection.Du(), as in the key-columns collection.
                values.Gm(ColReferencedCatalogName, referencedCatalog != null ? referencedCatalog : connection.Df());
                string referencedSchema = foreignKey.tj();
                values.Gm(ColReferencedSchemaName, referencedSchema != null ? referencedSchema : connection.Du());
                values.Gm(ColReferencedTableName, foreignKey.tq());
                values.Gm(ColReferencedColumnName, foreignKey.tI());
                // The type column echoes the mode as its canonical string, whatever spelling the
                // restriction used.
                values.Gm(ColForeignKeyType, keyType == 2 ? "FOREIGNKEY_TYPE_EXPORT" : "FOREIGNKEY_TYPE_IMPORT");
                values.Gm(ColKeySeq, foreignKey.tA() + "");

                PZ(values, foreignKey);
                XAX row = new XAS(new XfM("", new XAh(false, bhv, values, null)), true);
                rows.Add(row);
            }

            return rows;
        }
    }

    /// <summary>
    /// Lists the parameters of procedures from connection.Z. Only the ColumnName restriction
    /// filters rows, and unlike the table collections every fetch failure is rethrown.
    /// </summary>
    internal sealed class DOX : DSW  // "procedureparameters"
    {
        public static readonly int ColCatalogName = 0;
        public static readonly int ColSchemaName = 1;
        public static readonly int ColProcedureName = 2;
        public static readonly int ColColumnName = 3;
        public static readonly int ColDirection = 4;
        public static readonly int ColDataType = 5;
        public static readonly int ColDataTypeName = 6;
        public static readonly int ColNumericPrecision = 7;
        public static readonly int ColLength = 8;
        public static readonly int ColNumericScale = 9;
        public static readonly int ColIsNullable = 10;
        public static readonly int ColIsRequired = 11;
        public static readonly int ColIsArray = 12;
        public static readonly int ColDescription = 13;
        public static readonly int ColOrdinal = 14;
        public static readonly int ColValues = 15;   // allowed values
        public static readonly int ColIsOdbcTypeCode = 16;
        public static readonly int ColIsStream = 17;
        public static readonly int ColIsPath = 18;

        public DOX()
            : base("sys_procedureparameters")
        {
        }

        public override void Hr()
        {
            // 19 matches ColIsPath + 1. Extra definitions come from SI(DAu.vu) and follow index
            // 18.
            bht = 19;

            bhu = SI(DAu.vu);

            x = new DAO[bht + bhu.Length];

            // CatalogName
            x[ColCatalogName] = U(ColCatalogName, "CatalogName", 255);
            // SchemaName
            x[ColSchemaName] = U(ColSchemaName, "SchemaName", 255);
            // ProcedureName
            x[ColProcedureName] = U(ColProcedureName, "ProcedureName", 512);
            // ColumnName
            x[ColColumnName] = U(ColColumnName, "ColumnName", 512);
            // ColumnDirection
            x[ColDirection] = Dx(ColDirection, "Direction");
            // DataType
            x[ColDataType] = Dx(ColDataType, "DataType");
            // DataTypeName
            x[ColDataTypeName] = U(ColDataTypeName, "DataTypeName", 32);
            // PrecisionNumeric
            x[ColNumericPrecision] = Dx(ColNumericPrecision, "NumericPrecision");
            // Length
            x[ColLength] = Dx(ColLength, "Length");
            // Scale
            x[ColNumericScale] = Dx(ColNumericScale, "NumericScale");
            // IsNullable
            x[ColIsNullable] = DP(ColIsNullable, "IsNullable");
            // IsRequired
            x[ColIsRequired] = DP(ColIsRequired, "IsRequired");
            // IsArray
            x[ColIsArray] = DP(ColIsArray, "IsArray");
            // Description
            x[ColDescription] = U(ColDescription, "Description", 512);
            // Ordinal
            x[ColOrdinal] = Dx(ColOrdinal, "Ordinal");
            x[ColValues] = U(ColValues, "Values", 2000);
            x[ColIsOdbcTypeCode] = d(ColIsOdbcTypeCode, "IsOdbcTypeCode", true);
            x[ColIsStream] = DP(ColIsStream, "SupportsStreams");
            x[ColIsPath] = DP(ColIsPath, "IsPath");

            base.Hr();
        }

        /// <summary>
        /// catalog, schema and procedure are passed straight to the fetch. IsOdbcTypeCode only
        /// changes how DataType is written.
        /// </summary>
        public override DCO<XAX> uq(iO session, DPY restrictions, DqS context)        // MakeRows()
        {
            LX connection = (LX)((DSP)session).SS();
            string catalog = o(restrictions, "CatalogName", context);
            string schema = o(restrictions, "SchemaName", context);
            string procedure = o(restrictions, "ProcedureName", context);
            DSW.fE columnFilter = s(restrictions, "ColumnName", context);
            bool odbcTypeCodes = nG.Fd(o(restrictions, "IsOdbcTypeCode", context), false);
            // options.X is false here, unlike the column-based collections, and options.S is set
            // unconditionally.
            fq options = new fq();
            options.h = true;
            options.D = false;
            options.X = false;
            options.S = true;

            Dqi[] parameters;
            try
            {
                parameters = connection.Z(catalog, schema, procedure, options);
            }
            catch (System.Exception ex)
            {
                // Every exception is wrapped in a BL with nG.BE(ex) as its message and the
                // original as inner exception, so none is swallowed and no setting is consulted.
                throw new BL("", nG.BE(ex), ex);
            }

            // Now build the result set.
            DCO<XAX> rows = new DCO<XAX>();
            int i;
            // A null parameters array yields an empty result without an explicit check.
            for (i = 0; parameters != null && i < parameters.Length; i++)
            {
                Dqi parameter = parameters[i];
                // values is allocated before the name filter, so a filtered-out parameter discards
                // its XvO.
                XvO values = new XvO(x.Length);
                values.nZ(x.Length);

                // Skip the value if it is not what the caller asked for.
                bool flag = (columnFilter.q == null);
                // The ColumnName restriction matches parameter.Q(), the parameter's own name, with
                // q taking precedence over F.
                if (!flag)
                {
                    // Value is a pattern.
                    flag = nG.BM(columnFilter.q, parameter.Q());
                    if (!flag)
                    {
                        continue;
                    }
                }
                else
                {
                    flag = columnFilter.F == null;
                    if (!flag)
                    {
                        // Must be an exact match.
                        flag = nG.FI(columnFilter.F, parameter.Q());
                        if (!flag)
                        {
                            continue;
                        }
                    }
                }

                values.Gm(ColCatalogName, parameter.W());
                values.Gm(ColSchemaName, parameter.y());
                values.Gm(ColProcedureName, parameter.p());
                values.Gm(ColColumnName, parameter.Q());
                values.Gm(ColDirection, parameter.a() + "");
                values.Gm(ColDataType, (odbcTypeCodes ? Gx(parameter.g()) : parameter.g()) + "");
                values.Gm(ColDataTypeName, parameter.dH());
                // Precision, Length and Scale are written unconditionally here. Unlike the column
                // collection, there is no -1 guard.
                values.Gm(ColNumericPrecision, parameter.E() + "");
                values.Gm(ColLength, parameter.M() + "");
                values.Gm(ColNumericScale, parameter.X() + "");
                values.Gm(ColIsNullable, parameter.dr() + "");
                values.Gm(ColIsRequired, parameter.dd() + "");
                bool isArray = nG.Fd(parameter.Hn("IsArray"), false);
                // IsArray
                values.Gm(ColIsArray, isArray ? "true" : "false");

                values.Gm(ColDescription, parameter.@do());
                values.Gm(ColOrdinal, parameter.d() + "");
                // The Values column reads the parameter's "values" property directly, without
                // parsing.
                values.Gm(ColValues, parameter.Hn("values"));
                // SupportsStreams is true when either StreamInput or StreamOutput parses true. For
                // example, StreamOutput "true" alone gives "true".
                bool isStream = nG.Fd(parameter.Hn("StreamInput"), false) || nG.Fd(parameter.Hn("StreamOutput"), false);
                values.Gm(ColIsStream, isStream ? "true" : "false");
                bool isPath = nG.Fd(parameter.Hn("IsPath"), false);
                values.Gm(ColIsPath, isPath ? "true" : "false");

                // PZ receives the parameter, matching the other collections.
                PZ(values, parameter);
                XAX row = new XAS(new XfM("", new XAh(false, bhv, values, null)), true);
                rows.Add(row);
            }

            return rows;
        }
    }

    /// <summary>
    /// Lists index entries from connection.qH, one row per DAG. Filtering comes only from the
    /// catalog, schema and table restrictions passed to the fetch.
    /// </summary>
    internal sealed class DOS : DSW     // "indexes"
    {
        public static readonly int ColCatalogName = 0;
        public static readonly int ColSchemaName = 1;
        public static readonly int ColTableName = 2;
        public static readonly int ColIndexName = 3;
        public static readonly int ColColumnName = 4;
        public static readonly int ColIsUnique = 5;
        public static readonly int ColIsPrimary = 6;
        public static readonly int ColType = 7;
        public static readonly int ColSortOrder = 8;
        public static readonly int ColOrdinalPosition = 9;

        public DOS()
            : base("sys_indexes")
        {
        }

        public override void Hr()
        {
            // 10 matches ColOrdinalPosition + 1, with no extra columns.
            bht = 10;

            DOM[] extraColumns = new DOM[0];

            bhu = extraColumns;

            x = new DAO[bht + bhu.Length];

            // CatalogName
            x[ColCatalogName] = U(ColCatalogName, "CatalogName", 255);
            // SchemaName
            x[ColSchemaName] = U(ColSchemaName, "SchemaName", 255);
            // TableName
            x[ColTableName] = U(ColTableName, "TableName", 512);
            // IndexName
            x[ColIndexName] = U(ColIndexName, "IndexName", 255);
            // ColumnName
            x[ColColumnName] = U(ColColumnName, "ColumnName", 255);
            // IsUnique
            x[ColIsUnique] = DP(ColIsUnique, "IsUnique");
            // IsPrimary
            x[ColIsPrimary] = DP(ColIsPrimary, "IsPrimary");
            // Type
            x[ColType] = this.Df(ColType, "Type");
            // SortOrder
            x[ColSortOrder] = U(ColSortOrder, "SortOrder", 255);
            // OrdinalPosition
            x[ColOrdinalPosition] = this.Df(ColOrdinalPosition, "Ordinal_Position");

            base.Hr();
        }

        /// <summary>
        /// There is no ColumnName filter and no per-row skip, so every entry returned by qH becomes
        /// a row.
        /// </summary>
        public override DCO<XAX> uq(iO session, DPY restrictions, DqS context)    // MakeRows()
        {
            LX connection = (LX)((DSP)session).SS();
            string catalog = o(restrictions, "CatalogName", context);
            string schema = o(restrictions, "SchemaName", context);
            string table = o(restrictions, "TableName", context);

            fv options = new fv();
            options.v = false;
            options.M = false;
            options.H = true;
            options.C = true;

            DAG[] indexes;
            try
            {
                indexes = connection.qH(catalog, schema, table, options);
            }
            catch (System.Exception ex)
            {
                // Fetch failures are wrapped in BL with the original as inner exception, the same
                // as the procedure-parameter collection.
                throw new BL("", nG.BE(ex), ex);
            }

            // Now build the result set.
            DCO<XAX> rows = new DCO<XAX>();
            int i;
            // A null indexes array simply produces no rows.
            for (i = 0; indexes != null && i < indexes.Length; i++)
            {
                DAG index = indexes[i];
                XvO values = new XvO(x.Length);
                values.nZ(x.Length);
                // The accessors map differently here: tA is the catalog, tB the schema, tj the
                // table, tq the index name and tI the column.
                values.Gm(ColCatalogName, index.tA());
                values.Gm(ColSchemaName, index.tB());
                values.Gm(ColTableName, index.tj());
                values.Gm(ColIndexName, index.tq());
                values.Gm(ColColumnName, index.tI());
                values.Gm(ColIsUnique, index.ef() + "");
                values.Gm(ColIsPrimary, index.eu() + "");
                values.Gm(ColType, index.tZ() + "");
                values.Gm(ColSortOrder, index.ex()); 
                values.Gm(ColOrdinalPosition, index.eP() + "");
                // No PZ call is made before the row is built, unlike the other five collections.
                XAX row = new XAS(new XfM("", new XAh(false, bhv, values, null)), true);
                rows.Add(row);
            }

            return rows;
        }
    }
}
