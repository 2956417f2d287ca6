/*
 * Runs transaction control, metadata lookups and table DDL for a Btrieve connection by locating
 * named .rsd scripts and sending them a PropertyBag of parameters through H. Several methods fall
 * back to, or merge with, the matching call on y. Each script-backed method follows the same
 * order: resolve the script with GetScriptPath, fill a PropertyBag with a verb or filter values,
 * run it in a Ji mode such as REQUEST, VALUE_LIST, EXECUTE or NOTIFICATION, then turn the returned
 * DataRows into info objects. ExecuteStatement sends CREATE, DROP and ALTER TABLE to
 * sys_tables.rsd and other statements to sys_data.rsd or sys_call.rsd, passing the statement to y
 * when the chosen route yields no result. Depending on the GenerateSchemaFiles setting, GetColumns
 * and Open also write one schema file per table through CreateSchemaFile, and the
 * generatingSchemas flag keeps nested calls from starting that work again.
 */
using System;
using System.Collections.Generic;

namespace App.Networking
{
    /// <summary>Represents a Btrieve provider connection and provides functionality for database objects, such as metadata.</summary>
    internal class RsdConnection : aY
    {
        public RsdConnection(BtrieveConnection2 connection, IProcessor processor) : base(connection, processor)
        {
        }

        /// <summary>
        /// Shared by every instance and filled once by InitializeAttributeNames;
        /// BuildColumnDescriptors hands it to the AttributeCollector it creates.
        /// </summary>
        private static string[] attributeNames;
        /// <summary>
        /// Set while GetColumns or Open generates schema files, so a call on this instance that
        /// re-enters either method during that work skips generation instead of starting it again;
        /// both finally blocks always reset it to false.
        /// </summary>
        private bool generatingSchemas = false;

        /// <param name="name">The name of the virtual file.</param>
        /// <returns>Returns the path of the virtual file, or null if it does not exist.</returns>
        private string GetScriptPath(string name)
        {
            // Callers pass a bare script name, so "sys_transaction" becomes "sys_transaction.rsd";
            // when D().h finds nothing the result is null, and every caller runs the result
            // through ConnectionKeys.SJ before using it.
            string fileName = name + ".rsd";
            mp script = D().h(fileName);
            return script == null ? null : ConnectionKeys.YY(script.C, fileName);
        }

        /// <returns>Returns the auto commit status of the provider.</returns>
        public override bool GetAutoCommit()
        {
            // The sys_transaction script is preferred, and y is asked only when SJ is true for the
            // script path. When SJ is true and y is null, or the script returns no rows, the
            // result is true.
            string apath = GetScriptPath("sys_transaction");
            if (!ConnectionKeys.SJ(apath))
            {
                PropertyBag p = new PropertyBag();
                p.p("Verb", "GETAUTOCOMMIT");
                // GETAUTOCOMMIT is sent as a REQUEST. Only the first row's "autocommit" value is
                // read, and it is passed to Z with true as the second argument, which matches the
                // method's overall default.
                ObjectList<DataRow> rows = H(null, null, null, 0, apath, p, 0, Ji.REQUEST);
                if (!(rows == null || rows.Ij() <= 0))
                    return ConnectionKeys.Z(rows.OO(0).CE("autocommit"), true);
            }
            else if (!(y == null))
            {
                return y.GetAutoCommit();
            }
            return true;
        }

        /// <param name="v">The auto commit value.</param>
        public override void SetAutoCommit(bool v)
        {
            // Same script-first order as GetAutoCommit: the flag is sent as the text "true" or
            // "false" under AutoCommit, and y receives it only when SJ is true for the path; with
            // no script and no y the call does nothing.
            string apath = GetScriptPath("sys_transaction");
            if (!ConnectionKeys.SJ(apath))
            {
                PropertyBag p = new PropertyBag();
                p.p("Verb", "SETAUTOCOMMIT");
                p.p("AutoCommit", v ? "true" : "false");
                H(null, null, null, 0, apath, p, 0, Ji.REQUEST);
            }
            else if (!(y == null))
            {
                y.SetAutoCommit(v);
            }
        }

        public override void BeginTransaction()
        {
            // BeginTransaction, Commit and Rollback share one pattern: a single Verb value is sent
            // to sys_transaction.rsd as a REQUEST and its returned rows are not read; without the
            // script the call goes to y, and with neither it does nothing.
            string apath = GetScriptPath("sys_transaction");
            if (!ConnectionKeys.SJ(apath))
            {
                PropertyBag p = new PropertyBag();
                p.p("Verb", "BEGIN");
                H(null, null, null, 0, apath, p, 0, Ji.REQUEST);
            }
            else if (!(y == null))
            {
                y.BeginTransaction();
            }
        }

        public override void Commit()
        {
            // Same path as BeginTransaction, with COMMIT as the verb.
            string apath = GetScriptPath("sys_transaction");
            if (!ConnectionKeys.SJ(apath))
            {
                PropertyBag p = new PropertyBag();
                p.p("Verb", "COMMIT");
                H(null, null, null, 0, apath, p, 0, Ji.REQUEST);
            }
            else if (!(y == null))
            {
                y.Commit();
            }
        }

        public override void Rollback()
        {
            // Same path as BeginTransaction, with ROLLBACK as the verb.
            string apath = GetScriptPath("sys_transaction");
            if (!ConnectionKeys.SJ(apath))
            {
                PropertyBag p = new PropertyBag();
                p.p("Verb", "ROLLBACK");
                H(null, null, null, 0, apath, p, 0, Ji.REQUEST);
            }
            else if (!(y == null))
            {
                y.Rollback();
            }
        }

        /// <returns>Returns the transaction isolation level.</returns>
        public override int GetIsolationLevel()
        {
            // Unlike the setter, this never consults the sys_transaction script: the value comes
            // only from y, and -1 is returned when y is null.
            return y == null ? -1 : y.GetIsolationLevel();
        }

        public override void SetIsolationLevel(int level)
        {
            // The integer level is turned into a level name before the script is called, so an
            // unknown value throws before anything is sent.
            string apath = GetScriptPath("sys_transaction");
            if (!ConnectionKeys.SJ(apath))
            {
                PropertyBag p = new PropertyBag();
                p.p("Verb", "SETISOLATIONLEVEL");
                // Traced through the cases: 256 gives READ UNCOMMITTED, 4096 gives READ COMMITTED,
                // 1048576 gives SERIALIZABLE, and both -1 and 65536 give REPEATABLE READ; any
                // other value, 2 for example, reaches the default branch and throws a
                // ConnectionException.
                switch (level)
                {
                    case 256:
                        p.p("IsolationLevel", "READ UNCOMMITTED");
                        break;
                    case -1:
                    case 65536:
                        p.p("IsolationLevel", "REPEATABLE READ");
                        break;
                    case 4096:
                        p.p("IsolationLevel", "READ COMMITTED");
                        break;
                    case 1048576:
                        p.p("IsolationLevel", "SERIALIZABLE");
                        break;
                    default:
                        throw new BtrieveException("ConnectionException", ErrorMessages.b("Feature is not supported."));
                }
                H(null, null, null, 0, apath, p, 0, Ji.REQUEST);
            }
            else if (!(y == null))
            {
                // On this route the raw integer is forwarded unchanged, so y decides which values
                // it accepts; the mapping above applies only to the script route.
                y.SetIsolationLevel(level);
            }
        }

        public override void ResetState()
        {
        }

        /// <returns>Returns an array of the catalogs.</returns>
        public override CatalogInfo[] GetCatalogs()
        {
            // Entries from y come first in the result, followed by one entry for each row of
            // sys_catalogs.rsd.
            ObjectList<CatalogInfo> catalogs = new ObjectList<CatalogInfo>();

            if (y != null)
            {
                CatalogInfo[] parentC = y.GetCatalogs();
                if (parentC != null)
                    foreach (CatalogInfo c in parentC)
                        catalogs.Add(c);
            }

            // The script is required even when y supplied catalogs: if SJ is true for its path the
            // call throws, and the catalogs already gathered from y are not returned.
            string res = GetScriptPath("sys_catalogs");
            if (!ConnectionKeys.SJ(res))
            {
                // Run as a VALUE_LIST call with no parameters; a null row list leaves only y's
                // entries in the result.
                ObjectList<DataRow> array = H(null, null, null, 0, res, null, 0, Ji.VALUE_LIST);

                if (array != null)
                {
                    // One collector built with null is reused for every row, and its e result is
                    // stored in each CatalogInfo next to the BaseCatalogName value.
                    AttributeCollector collector = new AttributeCollector(null);

                    using (ItemEnumerator<DataRow> rows = array.N())
                    {
                        while (rows.MoveNext())
                        {
                            DataRow c = rows.Current;
                            string name = c.CE("BaseCatalogName");
                            ObjectList<string> colVals = collector.e(c);
                            catalogs.Add(new CatalogInfo(name, colVals));
                        }
                    }
                }
            }
            else
                throw ErrorMessages.p("ConnectionException", "Invalid object name '{0}'.", "sys_catalogs.rsd");

            return catalogs.p(typeof (CatalogInfo));
        }

        /// <param name="catalog">The catalog for which to retrieve the schemas.</param>
        /// <returns>Returns an array of schemas.</returns>
        public override ICatalogInfo[] GetSchemas(string catalog)
        {
            // Same merge order as GetCatalogs: y's schemas first, then the rows of
            // sys_schemas.rsd, and a missing script throws after y has already been queried.
            ObjectList<ICatalogInfo> schemas = new ObjectList<ICatalogInfo>();

            if (y != null)
            {
                ICatalogInfo[] parentC = y.GetSchemas(catalog);
                if (parentC != null)
                    foreach (ICatalogInfo c in parentC)
                        schemas.Add(c);
            }

            string res = GetScriptPath("sys_schemas");
            if (!ConnectionKeys.SJ(res))
            {
                // CatalogName is added only for a non-null catalog, so a null argument sends an
                // empty bag to the script.
                PropertyBag block = new PropertyBag();
                if (catalog != null)
                    block.p("CatalogName", catalog);

                ObjectList<DataRow> array = H(null, null, null, 0, res, block, 0, Ji.VALUE_LIST);

                if (array != null)
                {
                    using (ItemEnumerator<DataRow> rows = array.N())
                    {
                        while (rows.MoveNext())
                        {
                            DataRow c = rows.Current;
                            // Unlike the other metadata lookups, this uses GetAttributeValues,
                            // which keeps every attribute that has a value, instead of an
                            // AttributeCollector.
                            ObjectList<string> colVals = GetAttributeValues(c);
                            schemas.Add(new ICatalogInfo(c.CE("BaseCatalogName"), c.CE("BaseSchemaName"), colVals));
                        }
                    }
                }
            }
            else
                throw ErrorMessages.p("ConnectionException", "Invalid object name '{0}'.", "sys_schemas.rsd");

            return schemas.p(typeof (ICatalogInfo));
        }

        public override ITableInfo[] GetTables(string catalog, string schema, string tablePattern, string[] types)
        {
            // Script results take priority outright: any non-null array, even an empty one, is
            // returned without consulting y. y is asked only when GetScriptTables returns null,
            // which happens when sys_tables.rsd is not found.
            ITableInfo[] tables = GetScriptTables(catalog, schema, tablePattern, types);
            if (tables != null) return tables;
            if (y != null)
                return y.GetTables(catalog, schema, tablePattern, types);
            // With neither source available, the caller gets an empty array rather than null.
            return new ITableInfo[0];
        }

        public override ColumnInfo[] GetColumns(string catalog, string schema, string table)
        {
            // GetScriptColumns returns null only when sys_tablecolumns.rsd is not found, so y is
            // asked only then; an empty script result is kept.
            ColumnInfo[] array = GetScriptColumns(catalog, schema, table);
            if (null == array && y != null)
            {
                array = y.GetColumns(catalog, schema, table);
            }
            // Schema files are generated after the columns have been fetched, so the array
            // returned by this call is not affected by the files created below.
            if (!generatingSchemas)
            {
                bool flag = false;
                try
                {
                    generatingSchemas = true;
                    // Files are generated only when Yg holds for "OnUse" and the
                    // GenerateSchemaFiles value and the _ignore_generateschemafiles option is
                    // false; Open treats the "OnStart" value the same way.
                    string generate = o.ER("GenerateSchemaFiles");
                    bool ignore = o.Hu("_ignore_generateschemafiles", false);
                    if (ConnectionKeys.Yg("OnUse", generate) && !ignore)
                    {
                        // When v().K() is non-null, v().a() is called and flag records that, so
                        // the finally block calls v().e() once for each v().a().
                        if (v().K() != null)
                        {
                            v().a();
                            flag = true;
                        }
                        // A null table means columns for every table. A null array is read as
                        // empty.
                        if (table == null)
                        {
                            // The last* trio holds the catalog, schema and table of the previous
                            // column, so a file is requested once for each run of consecutive
                            // columns from the same table rather than once per column.
                            string lastCatalog = null;
                            string lastSchema = null;
                            string lastTable = null;
                            ColumnInfo[] array2 = array ?? new ColumnInfo[0];
                            for (int i = 0; i < array2.Length; i++)
                            {
                                ColumnInfo column = array2[i];
                                // Trace: columns of T1, T1, T2 in that order produce two
                                // CreateSchemaFile calls, one for T1 and one for T2. Only the
                                // previous column is compared, so the number of calls depends on
                                // the order of the array.
                                if (!(ConnectionKeys.Yk(lastTable, column.a()) && ConnectionKeys.Yk(lastSchema, column.i()) && ConnectionKeys.Yk(lastCatalog, column.m())))
                                {
                                    CreateSchemaFile(column.m(), column.i(), column.a());
                                    lastCatalog = column.m();
                                    lastSchema = column.i();
                                    lastTable = column.a();
                                }
                            }
                        }
                        else
                        {
                            // With a named table, one file is requested from the caller's
                            // arguments, whether or not any columns were found.
                            CreateSchemaFile(catalog, schema, table);
                        }
                    }
                }
                finally
                {
                    // This runs even when CreateSchemaFile throws, for example on its CREATE
                    // SCHEMA permission check, so the v() pairing and the guard reset still happen
                    // before the exception leaves GetColumns.
                    if (flag)
                    {
                        v().e();
                    }
                    generatingSchemas = false;
                }
            }
            // A null array, meaning neither the script nor y produced columns, reaches the caller
            // as an empty array.
            if (array != null)
            {
                return array;
            }
            return new ColumnInfo[0];
        }

        public override IConstraintInfo[] GetForeignKeys(string catalog, string schema, string table)
        {
            // Foreign keys have no script route; without y the result is null, not the empty array
            // that GetTables and GetColumns return.
            return y != null ? y.GetForeignKeys(catalog, schema, table) : null;
        }

        /// <param name="catalog">The catalog in which to retrieve the tables.</param>
        /// <param name="schema">The schema in which to retrieve the tables.</param>
        /// <param name="tableName">The table for which to retrieve the keys.</param>
        /// <param name="type">The type of keys to return.</param>
        /// <returns>Returns an array of bindings of the tables' keys.</returns>
        public override IParameterInfo[] GetBestRowIdentifier(string catalog, string schema, string tableName, int type)
        {
            // Answered only by y as well, with null when y is null.
            IParameterInfo[] bindings = null;

            if (y != null)
                bindings = y.GetBestRowIdentifier(catalog, schema, tableName, type);

            return bindings;
        }

        /// <param name="catalog">The catalog in which to retrieve the indexes.</param>
        /// <param name="schema">The schema in which to retrieve the indexes.</param>
        /// <param name="table">The table for which to retrieve the indexes.</param>
        /// <returns>An array of the indexes.</returns>
        public override IViewInfo[] GetIndexes(string catalog, string schema, string table)
        {
            // Indexes come only from sys_indexes.rsd; y is never consulted here, and a missing
            // script throws qES.
            ObjectList<IViewInfo> indexes = new ObjectList<IViewInfo>();

            string res = GetScriptPath("sys_indexes");
            if (!ConnectionKeys.SJ(res))
            {
                ObjectList<DataRow> cursor = null;
                // Each filter is added only when non-null, so a null argument leaves its key out
                // of the request entirely.
                PropertyBag block = new PropertyBag();
                if (catalog != null)
                    block.p("CatalogName", catalog);
                if (schema != null)
                    block.p("SchemaName", schema);
                if (table != null)
                    block.p("TableName", table);
                // A BtrieveException whose m() value compares as "404" is rethrown with a hint
                // about case-sensitive identifiers when ShowCaseSensitivityHint is on; any other
                // error, or the same error with the option off, is rethrown unchanged. The same
                // block appears before each script request further down.
                try {
                    cursor = H(null, null, null, 0, res, block, 0, Ji.REQUEST);
                } catch (BtrieveException e) {
                    bool showHint = o.HW(ConnectionOption.ShowCaseSensitivityHint, false);
                    if (showHint && ConnectionKeys.Yk("404", e.m())) {
                        throw ErrorMessages.kH(e.m(), e.e() + "\r\nHint: {0} identifiers are case-sensitive. Please make sure that the catalog, schema, table and procedure names are spelled in the correct case.", e, DriverInfo.DataSourceName);
                    }
                    throw;
                }

                // These options decide whether row values may replace the values from o.Wk() and
                // o.WH(); with both off, every index gets those values whatever the row says.
                bool useUserIfSchemaIsEmpty = o.ea(ConnectionOption.UseUserIfSchemaIsEmpty);
                bool useUserIfCatalogIsEmpty = o.ea(ConnectionOption.UseUserIfCatalogIsEmpty);

                // remember implicit index order for indexes with the same name
                Dictionary<string, int> implicitIndexOrder = new Dictionary<string, int>();

                // iio is the current column's position within its index; it is set anew on every
                // row from the dictionary, so the starting zero is never carried over.
                int iio = 0;
                using (ItemEnumerator<DataRow> rows = cursor.N())
                {
                    while (rows.MoveNext())
                    {
                        DataRow c = rows.Current;
                        // Catalog and schema restart from o.Wk() and o.WH() on each row; a row's
                        // BaseCatalogName is used when either option is on, but BaseSchemaName
                        // only when UseUserIfSchemaIsEmpty is on.
                        string catalog2 = o.Wk();
                        string schema2 = o.WH();
                        if (useUserIfSchemaIsEmpty || useUserIfCatalogIsEmpty)
                        {
                            if (c.CE("BaseCatalogName") != null)
                                catalog2 = c.CE("BaseCatalogName");

                            if (useUserIfSchemaIsEmpty && c.CE("BaseSchemaName") != null)
                                schema2 = c.CE("BaseSchemaName");
                        }
                        // This overwrites the table parameter itself, and the value carries into
                        // later rows that lack TableName, so such rows take the last table seen
                        // rather than the argument.
                        if (c.CE("TableName") != null)
                            table = c.CE("TableName");
                        string column = c.CE("ColumnName");
                        string index = c.CE("IndexName");
                        // IndexType is parsed with 3 as the fallback argument, and unique is
                        // forced true for key rows, so IsUnique matters only for rows that are not
                        // keys.
                        int type = ConnectionKeys.x(c.CE("IndexType"), 3);
                        bool primaryKey = ConnectionKeys.Z(c.CE("IsKey"), false);
                        bool unique = primaryKey || ConnectionKeys.Z(c.CE("IsUnique"), false);

                        // When SJ is true for the index name, ViewQueryBuilder.m builds one from
                        // catalog, schema and table plus either "PRIMARYKEY" for key rows or the
                        // column name, so all key rows of a table end up under one built name.
                        if (ConnectionKeys.SJ(index))
                            index = ViewQueryBuilder.m(catalog2, schema2, table, primaryKey ? "PRIMARYKEY" : column);

                        // Trace: rows for index IX with columns A then B, then a row for IY, give
                        // positions 0 and 1 for IX and 0 for IY; a later third IX row would get 2,
                        // because the dictionary keeps the last position per name.
                        if (implicitIndexOrder.ContainsKey(index))
                            iio = implicitIndexOrder[index] + 1;
                        else
                            iio = 0;

                        // A missing IndexSortOrder defaults to "A"; any other value is passed on
                        // as text without being checked.
                        string sortOrder = c.CE("IndexSortOrder");
                        if (sortOrder == null)
                            sortOrder = "A";

                        implicitIndexOrder[index] = iio;
                        // Catalog and schema go through this.m and this.i before they are stored,
                        // as in the other metadata lookups.
                        indexes.Add(new IViewInfo(this.m(catalog2), this.i(schema2), table, index, column, unique, primaryKey, type, sortOrder, iio, null));
                    }
                }

                return indexes.p(typeof(IViewInfo));
            }
            else throw new qES("Get_indexes is not supported.");
        }

        /// <param name="catalog">The catalog in which to retrieve the procedures.</param>
        /// <param name="schema">The schema in which to retrieve the procedures.</param>
        /// <param name="procedure">The procedure for which to retrieve the definition.</param>
        /// <returns>An array of procedures.</returns>
        public override IUserInfo[] GetProcedures(string catalog, string schema, string procedure)
        {
            // Script rows come first and y's procedures are appended after them; unlike
            // GetIndexes, a missing sys_sps.rsd does not throw and leaves only y's entries, or an
            // empty array.
            ObjectList<IUserInfo> procedures = new ObjectList<IUserInfo>();

            string res = GetScriptPath("sys_sps");
            if (!ConnectionKeys.SJ(res))
            {
                ObjectList<DataRow> cursor = null;
                PropertyBag block = new PropertyBag();
                if (catalog != null)
                    block.p("CatalogName", catalog);
                if (schema != null)
                    block.p("SchemaName", schema);
                if (procedure != null)
                    block.p("ProcedureName", procedure);
                try {
                    cursor = H(null, null, null, 0, res, block, 0, Ji.REQUEST);
                } catch (BtrieveException e) {
                    bool showHint = o.HW(ConnectionOption.ShowCaseSensitivityHint, false);
                    if (showHint && ConnectionKeys.Yk("404", e.m())) {
                        throw ErrorMessages.kH(e.m(), e.e() + "\r\nHint: {0} identifiers are case-sensitive. Please make sure that the catalog, schema, table and procedure names are spelled in the correct case.", e, DriverInfo.DataSourceName);
                    }
                    throw;
                }

                AttributeCollector collector = new AttributeCollector(null);

                using (ItemEnumerator<DataRow> rows = cursor.N())
                {
                    while (rows.MoveNext())
                    {
                        DataRow c = rows.Current;
                        string catalog2 = c.CE("BaseCatalogName");
                        string schema2 = c.CE("BaseSchemaName");
                        string procedure2 = c.CE("ProcedureName");
                        string type = c.CE("ProcedureType");
                        // A type for which SJ is true is reported as PROCEDURE.
                        if (ConnectionKeys.SJ(type))
                            type = "PROCEDURE";
                        string remark = c.CE("Description");
                        // Rows are also filtered here: a row passes when the caller gave no
                        // catalog (or schema), when the row has none, or when StringSlicer.w holds
                        // for the pair. For example, catalog "Main" with a row whose
                        // BaseCatalogName is null is kept.
                        bool isCatalogMatch = catalog == null || catalog2 == null || StringSlicer.w(catalog, catalog2);
                        bool isSchemaMatch = schema == null || schema2 == null || StringSlicer.w(schema, schema2);
                        if (isCatalogMatch && isSchemaMatch)
                        {
                            // The collector is called only for rows that pass both checks.
                            ObjectList<string> colVals = collector.e(c);
                            procedures.Add(new IUserInfo(this.m(catalog2), this.i(schema2), procedure2, type, remark, colVals));
                        }
                    }
                }
            }

            // y's entries are added as returned; the catalog and schema checks above are not
            // applied to them.
            if (y != null)
            {
                IUserInfo[] parentC = y.GetProcedures(catalog, schema, procedure);
                if (parentC != null)
                    foreach (IUserInfo c in parentC)
                        procedures.Add(c);
            }

            return procedures.p(typeof (IUserInfo));
        }

        /// <param name="catalog">The catalog in which to retrieve the stored procedures.</param>
        /// <param name="schema">The schema in which to retrieve the stored procedures.</param>
        /// <param name="procedure">The stored procedures for which to retrieve the parameters.</param>
        /// <returns>An array of stored procedure parameters.</returns>
        public override IDataTypeInfo[] GetProcedureColumns(string catalog, string schema, string procedure)
        {
            // Here the script and y are alternatives, not merged as in GetProcedures: y is asked
            // only when sys_spparams.rsd is not found.
            string res = GetScriptPath("sys_spparams");
            if (!ConnectionKeys.SJ(res))
            {
                PropertyBag block = new PropertyBag();

                DataRow header = qva.a();
                header.OW("description", "Stored procedure listing from sys script.");
                if (procedure != null)
                   block.p("ProcedureName", procedure);
                if (catalog != null)
                   block.p("CatalogName", catalog);
                if (schema != null)
                   block.p("SchemaName", schema);

                ObjectList<DataRow> cursor = null;
                try {
                    cursor = H(null, null, null, 0, res, block, 0, Ji.REQUEST);
                } catch (BtrieveException e) {
                    bool showHint = o.HW(ConnectionOption.ShowCaseSensitivityHint, false);
                    if (showHint && ConnectionKeys.Yk("404", e.m())) {
                        throw ErrorMessages.kH(e.m(), e.e() + "\r\nHint: {0} identifiers are case-sensitive. Please make sure that the catalog, schema, table and procedure names are spelled in the correct case.", e, DriverInfo.DataSourceName);
                    }
                    throw;
                }
                int ordinalPosition = 0;
                ObjectList<IDataTypeInfo> parameters = new ObjectList<IDataTypeInfo>();

                AttributeCollector collector = new AttributeCollector(null);

                using (ItemEnumerator<DataRow> rows = cursor.N())
                {
                    while (rows.MoveNext())
                    {
                        DataRow c = rows.Current;
                        string catalog2 = c.CE("BaseCatalogName");
                        string schema2 = c.CE("BaseSchemaName");
                        string procedure2 = c.CE("ProcedureName");
                        // Rows for which SJ is true on ProcedureName are skipped without using an
                        // ordinal, so positions count only kept parameters, 0, 1, 2 and so on
                        // across every procedure in the result.
                        if (!ConnectionKeys.SJ(procedure2))
                        {
                            string column = c.CE("ParameterName");
                            string direction = c.CE("Direction");

                            string type = c.CE("DataTypeName");
                            string length = c.CE("ColumnSize");

                            // A missing ColumnSize becomes the text "2000" before it reaches
                            // qna.s.
                            if (ConnectionKeys.SJ(length))
                               length = "2000";

                            string scale = c.CE("NumericScale");
                            string remark = c.CE("Description");
                            // IsNullable is read with true and IsRequired with false as the
                            // fallback argument to Z.
                            bool nullable = ConnectionKeys.Z(c.CE("IsNullable"), true);
                            bool required = ConnectionKeys.Z(c.CE("IsRequired"), false);
                            ObjectList<string> colVals = collector.e(c);
                            parameters.Add(qna.s(this.m(catalog2), this.i(schema2), procedure2, column, direction, nullable, required, type, length, scale, remark, ordinalPosition++, colVals));
                        }
                    }
                }
                return parameters.p(typeof(IDataTypeInfo));
            }
            else
                if (y != null)
                    return y.GetProcedureColumns(catalog, schema, procedure);
                else
                    return new IDataTypeInfo[0];
        }

        /// <param name="command">The command to execute.</param>
        /// <param name="parameters">The parameters of the command.</param>
        /// <param name="direction">The execution direction.</param>
        /// <returns>Returns the result of the query.</returns>
        public override IQueryResult ExecuteStatement(ICommand command, ExecutionOptions parameters, int direction)
        {
            IQueryResult result = null;
            CommandDescriptor descriptor = command.tM();
            QueryModel query = descriptor.g();
            // When pm.r is false for the direction, ViewQueryBuilder.U is applied to the query
            // with the parameters and o.WX() before any routing decision is made.
            bool directionIsExecute = pm.r(direction);
            if (!directionIsExecute)
                ViewQueryBuilder.U(query, parameters, o.WX());

            // DDL is checked in a fixed order, create, then drop, then alter. Each handler returns
            // null when sys_tables.rsd is unavailable, which lets the final check hand the
            // statement to y.
            if (query.a() != null) {
                result = ExecuteCreateTable(descriptor);
            } else if (query.y() != null) {
                result = ExecuteDropTable(descriptor);
            } else if (query.Sx() != null) {
                result = ExecuteAlterTable(descriptor);
            } else {
                // Other statements go through a script chosen by kind: kind 1 with query.p() false
                // reads through sys_data.rsd, and every other case, kind 4 included, goes to
                // sys_call.rsd.
                int kind = descriptor.w();
                string table = aY.i(query, kind);
                // A table name for which qrY.K holds is rewritten by qna.Q before it is stored in
                // the block.
                if (qrY.K(table))
                    table = qna.Q(table);
                bool requestData = (kind == 1) && !query.p();
                string virtualPath;
                if (requestData)
                    virtualPath = ConnectionKeys.g(o.ek(), "sys_data.rsd");
                else
                    virtualPath = ConnectionKeys.g(o.ek(), "sys_call.rsd");

                PropertyBag block;
                // When ViewQueryBuilder.L holds, an empty block is used and no parameter
                // processing takes place.
                if (ViewQueryBuilder.L(o, descriptor)) {
                    block = new PropertyBag();
                } else {
                    // Kind 4, or a query with query.p() true, builds the block through e, passing
                    // the command's context only for a BtrieveCommand2. Otherwise qqX builds it
                    // when RetrieveSchemaForQueries is on, and an empty block is used when it is
                    // off.
                    if (descriptor.w() == 4 || query.p()) {
                        qSC context = null;
                        if (command is BtrieveCommand2)
                            context = ((BtrieveCommand2)command).a();
                        block = e(descriptor, parameters, context);
                    } else if (o.HW(ConnectionOption.RetrieveSchemaForQueries, false)) {
                        block = new qqX(o).g(descriptor, parameters);
                    } else {
                        block = new PropertyBag();
                    }
                }
                // Only e or qqX can leave block null here; then no Table value is set and the null
                // block goes to ExecuteCommand as it is.
                if (block != null)
                    block.p("Table", table);

                result = ExecuteCommand(command, descriptor, parameters, direction, virtualPath, block);
            }

            // y is the fallback whenever a route produced no result, not only for DDL.
            if (result == null && y != null)
                result = y.ExecuteStatement(command, parameters, direction);
            return result;
        }

        /// <summary>Verifies that the connection to the database is open.</summary>
        public override void TestConnection()
        {
            // y is tested first, so its failure surfaces before this connection's own test runs.
            if (y != null)
                y.TestConnection();

            // A type set through ConnectionTesterType takes priority over the sys_connect script:
            // ConnectionKeys.wl creates the instance, which is passed to YG on the object returned
            // by D().U(null, null).
            Type testerType = (Type) o.EP(ConnectionOption.ConnectionTesterType);

            Bl tester = testerType == null ? null : (Bl) ConnectionKeys.wl(testerType);
            if (tester != null)
            {
                Tkm context = D().U(null, null);
                context.YG(tester);
            }
            else
            {
                // Without a tester, the test consists of running sys_connect.rsd as VALUE_LIST,
                // and any exception from it propagates; a missing script throws error 600.
                string apath = GetScriptPath("sys_connect");
                if (!ConnectionKeys.SJ(apath))
                    H(null, null, null, 0, apath, null, 0, Ji.VALUE_LIST);
                else
                    throw ErrorMessages.p("600", "This provider does not support testing connections.");
            }
        }

        /// <summary>Opens a connection to the database.</summary>
        public override void Open()
        {
            // y is opened before this connection runs its own connect script.
            if (y != null)
                y.Open();
            // With ConnectOnOpen set, sys_connect.rsd is run when T holds for its path under
            // o.ek() or g().k finds the name; if neither holds, Open goes on without running it
            // and without an error.
            if (o.ea(ConnectionOption.ConnectOnOpen))
            {
                const string c = "sys_connect.rsd";
                if (ConnectionKeys.T(ConnectionKeys.g(o.ek(), c)) || g().k(c))
                {
                    string res = ConnectionKeys.g(o.ek(), c);
                    H(null, null, null, 0, res, null, 0, Ji.VALUE_LIST);
                }
            }

            // Same guard and v() pairing as GetColumns, but triggered by "OnStart" and covering
            // every table and view at once through GenerateSchemaFiles.
            if (!generatingSchemas)
            {
                bool flag = false;
                try
                {
                    generatingSchemas = true;
                    string generate = o.ER("GenerateSchemaFiles");
                    bool ignore = o.Hu("_ignore_generateschemafiles", false);
                    if (ConnectionKeys.Yg("OnStart", generate) && !ignore)
                    {
                        if (v().K() != null)
                        {
                            v().a();
                            flag = true;
                        }
                        GenerateSchemaFiles(null, null);
                    }
                }
                finally
                {
                    if (flag)
                    {
                        v().e();
                    }
                    generatingSchemas = false;
                }
            }
        }

        /// <summary>Closes the connection to the database.</summary>
        public override void Close()
        {
            // y is closed outside the try, so an exception there propagates and the disconnect
            // script below is never attempted.
            if (y != null)
                y.Close();
            try
            {
                string f = GetScriptPath("sys_disconnect");
                if (!ConnectionKeys.SJ(f))
                {
                    PropertyBag h = new PropertyBag();
                    // sys_disconnect runs as a NOTIFICATION with an empty bag; any exception from
                    // the lookup or the call is logged at INFO level and not rethrown, so a failed
                    // disconnect does not stop Close.
                    H(null, null, null, 0, f, h, 0, Ji.NOTIFICATION);
                }
            }
            catch (Exception e)
            {
                o.l(ExceptionFormatter.w(e), 0, "INFO", "Connec");
            }
        }

        /// <summary>
        /// Passes everything to the base implementation; ExecuteStatement calls it for each
        /// statement routed to sys_data or sys_call.
        /// </summary>
        protected override IQueryResult ExecuteCommand(ICommand command, CommandDescriptor descriptor, ExecutionOptions parameters, int direction, string path, PropertyBag block)
        {
            IQueryResult result = base.ExecuteCommand(command, descriptor, parameters, direction, path, block);
            return result;
        }

        /// <param name="table">The table used when a row does not name one.</param>
        /// <param name="rows">The column rows returned by the script.</param>
        /// <param name="includeHidden">Indicates whether or not to return the pseudo columns.</param>
        /// <returns>An array of column descriptors.</returns>
        internal ColumnInfo[] BuildColumnDescriptors(string table, ObjectList<DataRow> rows, bool includeHidden)
        {
            // Visible and hidden columns are kept in separate lists so the hidden ones can be
            // renumbered and appended after all visible ones.
            ObjectList<ColumnInfo> columns = new ObjectList<ColumnInfo>();
            ObjectList<ColumnInfo> hiddenColumns = new ObjectList<ColumnInfo>();

            int position = 0;

            // catalog and schema are read once before the loop and only overwritten by rows, never
            // reset, so a row without BaseCatalogName keeps the value from the last row that had
            // one.
            bool useSchema = o.ea(ConnectionOption.UseUserIfSchemaIsEmpty);
            bool useCatalog = o.ea(ConnectionOption.UseUserIfCatalogIsEmpty);
            bool normalize = o.Hu("Normalizeschema", false);
            string catalog = o.Wk();
            string schema = o.WH();

            // When o.mm() is true, catalog, schema, table and column names are upper-cased further
            // down.
            bool upperCase = o.mm();
            InitializeAttributeNames();
            AttributeCollector collector = new AttributeCollector(attributeNames);
            DialectOptions dialect = o.tC();

            for (int i = 0; i < rows.Ij(); i++)
            {
                DataRow row = rows.OO(i);
                string datatype = row.CE("DataTypeName");
                // DataTypeName is preferred; SystemDataType is used only when SJ is true for
                // DataTypeName.
                string astype = ConnectionKeys.SJ(datatype) ? row.CE("SystemDataType") : datatype;
                string references = row.CE("References");
                bool hasReferences = !ConnectionKeys.SJ(references);
                bool primaryKey = ConnectionKeys.Z(row.CE("IsKey"), false);
                bool isReadOnly = ConnectionKeys.Z(row.CE("IsReadOnly"), false);
                bool dbgen = ConnectionKeys.Z(row.CE("IsDBGenerated"), false);
                bool autoinc = ConnectionKeys.Z(row.CE("IsAutoIncrement"), false);
                // Scale is looked up under NumericScale, then decimal_digits, then scale, and
                // precision under NumericPrecision, then precision; the first non-null text is
                // used.
                string scale = row.CE("NumericScale");
                if (null == scale)
                    scale = row.CE("NumericScale");
                if (null == scale)
                    scale = row.CE("decimal_digits");
                if (null == scale)
                    scale = row.CE("scale");
                string precision = row.CE("NumericPrecision");
                if (null == precision)
                    precision = row.CE("precision");
                // A null result from e sends the type through the first branch below; any other
                // result selects the second.
                string rsbtype = e(astype);
                string size = row.CE("ColumnSize");
                // When Yk holds for "longvarchar" and the type, bjh is used whatever ColumnSize
                // says; otherwise a null size gives -1 and any other size goes through x with -1
                // as the fallback. For example, a null ColumnSize on varchar gives -1.
                int sizenum = ConnectionKeys.Yk("longvarchar", astype) ? bjh : size == null ? -1 : ConnectionKeys.x(size, -1);

                int providerType;
                int length;
                int precisionValue;
                int scaleValue;
                TypeMapping mapping;
                // For this type, the dialect computes the length from qna.L of the raw type name,
                // but the column is then reported as string with provider type 16 and zero
                // precision and scale. In both branches the last argument to dialect.C is true for
                // key columns and for columns with a References value, and any exception it throws
                // is wrapped as a DataTypeDescriptor BtrieveException.
                if (null == rsbtype)
                {
                    providerType = qna.L(astype);
                    try
                    {
                        mapping = dialect.C(providerType, sizenum, precision, scale,
                                    primaryKey || hasReferences);
                    }
                    catch (Exception e1)
                    {
                        throw new BtrieveException("DataTypeDescriptor", ConnectionKeys.hC(e1), e1);
                    }

                    length = mapping.X;
                    precisionValue = 0;
                    scaleValue = 0;
                    rsbtype = "string";
                    providerType = 16;
                }
                else
                {
                    // For this type, length, precision and scale all come from the dialect's
                    // TypeMapping.
                    providerType = qna.L(rsbtype);
                    try
                    {
                        mapping = dialect.C(providerType, sizenum, precision, scale,
                                    primaryKey || hasReferences);
                    }
                    catch (Exception e2)
                    {
                        throw new BtrieveException("DataTypeDescriptor", ConnectionKeys.hC(e2), e2);
                    }

                    length = mapping.X;
                    precisionValue = mapping.t;
                    scaleValue = mapping.C;
                }

                // IsNullable falls back to is_nullable; when both are missing, a column is
                // nullable unless it is a key.
                string nullableText = row.CE("IsNullable");
                if (null == nullableText)
                    nullableText = row.CE("is_nullable");
                bool nullable = ConnectionKeys.Z(nullableText, !primaryKey);

                // When IsOwnedByDB is missing, the value is false for a non-key column and
                // IsReadOnly for a key column.
                bool ownedByDb = ConnectionKeys.Z(row.CE("IsOwnedByDB"), !primaryKey ? false : isReadOnly);
                bool hidden = ConnectionKeys.Z(row.CE("IsHidden"), false);
                // With Normalizeschema on, a visible column becomes hidden when SJ is false for
                // its Normalized value and Z(normalized, true) returns false.
                if (!hidden && normalize) {
                    string normalized = row.CE("Normalized");
                    if (!(ConnectionKeys.SJ(normalized) || ConnectionKeys.Z(normalized, true)))
                        hidden = true;
                }

                // GetScriptColumns passes true, so hidden columns are kept there; with false they
                // are dropped before any ordinal is taken.
                if (hidden && !includeHidden)
                    continue;

                // Row values replace catalog and schema only under the options, by the same rule
                // as GetIndexes.
                if ((useSchema || useCatalog))
                {
                    if (row.CE("BaseCatalogName") != null)
                        catalog = row.CE("BaseCatalogName");

                    if (useSchema && row.CE("BaseSchemaName") != null)
                        schema = row.CE("BaseSchemaName");
                }

                // A row without TableName takes the table argument, which is null when columns for
                // every table were requested.
                string tableName = row.CE("TableName");
                if (null == tableName)
                    tableName = table;
                string columnName = row.CE("ColumnName");
                if (upperCase)
                {
                    if (null != catalog)
                        catalog = catalog.ToUpper();

                    if (null != schema)
                        schema = schema.ToUpper();

                    if (null != tableName)
                        tableName = tableName.ToUpper();

                    if (null != columnName)
                        columnName = columnName.ToUpper();
                }

                // Visible columns are numbered 0, 1, 2 in row order; hidden columns get 0 here and
                // their final position when they are appended.
                int ordpos;
                if (!hidden)
                    ordpos = position++;
                else
                    ordpos = 0;

                int rsbtypenum = qna.v(rsbtype);
                string descrip = row.CE("Description");
                ObjectList<string> colVals = collector.e(row);

                if (hidden)
                {
                    ColumnInfo column = new ColumnInfo(0, catalog, schema, tableName, columnName, providerType, rsbtypenum, length, precisionValue, scaleValue,
                      dbgen, ownedByDb, hidden, nullable,
                      isReadOnly, primaryKey, autoinc, descrip, references, colVals);
                    hiddenColumns.Add(column);
                }
                else
                {
                    ColumnInfo column = new ColumnInfo(ordpos++, catalog, schema, tableName, columnName, providerType, rsbtypenum, length, precisionValue, scaleValue,
                      dbgen, ownedByDb, hidden, nullable,
                      isReadOnly, primaryKey, autoinc, descrip, references, colVals);
                    columns.Add(column);
                }
            }

            // Hidden columns are rebuilt through ColumnInfo.b, with position continuing after the
            // last visible ordinal. Trace: rows A visible, H hidden, B visible give A 0 and B 1,
            // then H 2, and the result lists A, B, H.
            using (ItemEnumerator<ColumnInfo> hiddenRows = hiddenColumns.N())
            {
                while (hiddenRows.MoveNext())
                {
                    ColumnInfo s3 = hiddenRows.Current;
                    columns.Add(ColumnInfo.b(s3, position++, s3.m(), s3.i(), s3.a(), s3.XP(), s3.w(), s3.XG(),
                                    s3.U(), s3.g(), s3.b(), s3.y(), s3.h(), s3.eC(),
                                     s3.ee(), s3.em(), s3.eF(), s3.eq(),
                                     s3.ei(), s3.eR(), s3.el(), s3.ea()));
                }
            }
            return columns.p(typeof (ColumnInfo));
        }

        /// <param name="catalog">The catalog in which to retrieve the tables.</param>
        /// <param name="schema">The schema in which to retrieve the tables.</param>
        /// <param name="table">The tables to retrieve the columns.</param>
        /// <returns>An array of column descriptors.</returns>
        private ColumnInfo[] GetScriptColumns(string catalog, string schema, string table)
        {
            // array starts empty, so the count test below holds whenever it is reached; the
            // request runs only when o.en() is false, and otherwise an empty list goes to
            // BuildColumnDescriptors and the method returns an empty array rather than null.
            ObjectList<DataRow> array = new ObjectList<DataRow>();

            string res = GetScriptPath("sys_tablecolumns");
            if (!ConnectionKeys.SJ(res))
            {
                PropertyBag block = new PropertyBag();
                if (table != null)
                    block.p("TableName", table);
                if (catalog != null)
                    block.p("CatalogName", catalog);
                if (schema != null)
                    block.p("SchemaName", schema);
                if (array.Ij() == 0 && !o.en())
                {
                    try
                    {
                        array = H(null, null, null, 0, res, block, 0, Ji.REQUEST);
                    }
                    catch (BtrieveException e) {
                        bool showHint = o.HW(ConnectionOption.ShowCaseSensitivityHint, false);
                        if (showHint && ConnectionKeys.Yk("404", e.m())) {
                            throw ErrorMessages.kH(e.m(), e.e() + "\r\nHint: {0} identifiers are case-sensitive. Please make sure that the catalog, schema, table and procedure names are spelled in the correct case.", e, DriverInfo.DataSourceName);
                        }
                        throw;
                    }
                }
                // Hidden columns are included, so GetColumns callers receive them after the
                // visible ones.
                return BuildColumnDescriptors(table, array, true);
            }

            // Null, not an empty array, means sys_tablecolumns.rsd was not found, which is what
            // lets GetColumns try y.
            return null;
        }

        private ITableInfo[] GetScriptTables(string catalog, string schema, string table, string[] types)
        {
            ITableInfo[] tables;
            // Returns null only when sys_tables.rsd is not found; otherwise it returns an array,
            // empty when nothing matches, which GetTables returns without asking y.
            string res = GetScriptPath("sys_tables");
            if (!ConnectionKeys.SJ(res))
            {
                PropertyBag block = new PropertyBag();
                if (catalog != null)
                    block.p("CatalogName", catalog);
                if (schema != null)
                    block.p("SchemaName", schema);
                if (table != null)
                    block.p("TableName", table);
                // The type filter is sent to the script as a list and then applied again to each
                // returned row.
                if (types != null)
                    block.p("TableType", new List<string>(types));

                ObjectList<DataRow> cursor = null;
                ObjectList<ITableInfo> list = new ObjectList<ITableInfo>();
                // cursor is still null at this point, so the script is always called once its path
                // has been found.
                if (cursor == null || cursor.Ij() < 1)
                {
                    try {
                        cursor = H(null, null, null, 0, res, block, 0, Ji.REQUEST);
                    } catch (BtrieveException e) {
                        bool showHint = o.HW(ConnectionOption.ShowCaseSensitivityHint, false);
                        if (showHint && ConnectionKeys.Yk("404", e.m())) {
                            throw ErrorMessages.kH(e.m(), e.e() + "\r\nHint: {0} identifiers are case-sensitive. Please make sure that the catalog, schema, table and procedure names are spelled in the correct case.", e, DriverInfo.DataSourceName);
                        }
                        throw;
                    }
                }
                // Names from TablesWithoutGetDeleted are stored lower-cased as keys, so each
                // returned table can be looked up against them.
                PropertyBag noDeletedTables = new PropertyBag();
                String[] names = o.el(ConnectionOption.TablesWithoutGetDeleted);

                foreach (String name in names) {
                    noDeletedTables.p(name.ToLower(), true);
                }

                AttributeCollector collector = new AttributeCollector(null);

                using (ItemEnumerator<DataRow> rows = cursor.N())
                {
                    while (rows.MoveNext())
                    {
                        DataRow c = rows.Current;
                        string type = c.CE("TableType");
                        // When types were given, rows are skipped if SJ is true for their
                        // TableType or Yr does not hold for it and the list; with types null every
                        // row passes.
                        if (types != null && (ConnectionKeys.SJ(type) || !ConnectionKeys.Yr(types, type)))
                            continue;
                        string catalog2 = c.CE("BaseCatalogName");
                        string schema2 = c.CE("BaseSchemaName");
                        string table2 = c.CE("TableName");
                        string remark = c.CE("Description");
                        bool hidden = ConnectionKeys.Z(c.CE("IsHidden"), false);
                        // Same matching rule as GetProcedures: a null on either side counts as a
                        // match.
                        bool isCatalogMatch = catalog == null || catalog2 == null || StringSlicer.w(catalog, catalog2);
                        bool isSchemaMatch = schema == null || schema2 == null || StringSlicer.w(schema, schema2);
                        if (isCatalogMatch && isSchemaMatch)
                        {
                            // SupportGetDeleted is read with true as the fallback, then forced
                            // false when the key ConnectionKeys.SG derives from the table name is
                            // among the option names. The result is written back into the row
                            // before collector.e reads it, so the stored attributes carry the
                            // adjusted value.
                            bool supportGetDeleted = ConnectionKeys.Z(c.CE("SupportGetDeleted"), true);
                            if (supportGetDeleted) {
                                String key = ConnectionKeys.SG(table2);
                                if (noDeletedTables.ContainsKey(key))
                                    supportGetDeleted = false;
                            }
                            c.OW("SupportGetDeleted", supportGetDeleted ? "true" : "false");

                            ObjectList<string> colVals = collector.e(c);
                            list.Add(new ITableInfo(this.m(catalog2), this.i(schema2), table2, type, null,
                                remark, hidden, colVals));
                        }
                    }
                }
                tables = list.p(typeof(ITableInfo));
            }
            else
                tables = null;
            return tables;
        }

        /// <summary>
        /// Returns null when sys_tables.rsd is not found, which makes ExecuteStatement hand the
        /// statement to y.
        /// </summary>
        private IQueryResult ExecuteCreateTable(CommandDescriptor descriptor)
        {
            QueryModel query = descriptor.g();
            string res = GetScriptPath("sys_tables");
            if (ConnectionKeys.SJ(res))
                return null;

            qio create = query.a();
            PropertyBag block = new PropertyBag();
            // The bag carries the table name, the query text from query.N() and the per-column
            // lists from AddColumnDefinitions.
            block.p("table", create.i());
            block.p("query", query.N());
            AddColumnDefinitions(block, create.r(), false);
            // When o.EG("create") is false, the script's own metadata is checked: the first row
            // from e(res, true) must contain "post" in info:methods, compared in lower case, or
            // the statement is rejected.
            bool handled = o.EG("create");
            if (!handled)
            {
                DataRow info = e(res, true).OO(0);
                string methods = info.CE("info:methods");
                if (!(methods != null && methods.ToLower().Contains("post")))
                    throw ErrorMessages.p("ExecuteException", "The query cannot be executed: [CREATE TABLE] is not supported.");
                // If g() on the existing-table result is above zero, the call returns an empty
                // result when create.e() is true and throws that the table already exists
                // otherwise.
                qSG existing = o.S((string)null, (string)null, create.i());
                if (existing.g() > 0)
                {
                    if (create.e())
                        return new qYm(o, null).x(new ColumnInfo[0], new TJv<TJY>()).D();
                    throw ErrorMessages.p("ExecuteException", "The table [{0}] already exists.", create.i());
                }
            }
            // A separate BtrieveCommand2 of kind 1 carries the query, and the finally block calls
            // tO on it even when H throws.
            ICommand command = new BtrieveCommand2(o, new CommandDescriptor(query, 1, (string)null, (string)null));
            try
            {
                // Run with action 1 and EXECUTE; after a successful call the result is built with
                // qYm.a(0).
                H(command, command.tM(), null, 0, res, block, 1, Ji.EXECUTE);
                return new qYm(o, null).a(0).D();
            }
            finally
            {
                command.tO();
            }
        }

        private IQueryResult ExecuteDropTable(CommandDescriptor descriptor)
        {
            QueryModel query = descriptor.g();
            // Follows ExecuteCreateTable with three differences: the required method is "delete",
            // the existence check fails when the table is absent, and the action passed to H is 3.
            string res = GetScriptPath("sys_tables");
            if (ConnectionKeys.SJ(res))
                return null;

            qin drop = query.y();
            PropertyBag block = new PropertyBag();
            block.p("table", drop.i());
            block.p("query", query.N());
            bool handled = o.EG("drop");
            if (!handled)
            {
                DataRow info = e(res, true).OO(0);
                string methods = info.CE("info:methods");
                if (!(methods != null && methods.ToLower().Contains("delete")))
                    throw ErrorMessages.p("ExecuteException", "The query cannot be executed: [DROP TABLE] is not supported.");
                ITableName name = drop.IV();
                qSG existing = o.S(name.K(), name.J(), name.p());
                // When the table is missing and drop.U() is true, the result is built with -1
                // instead of throwing.
                if (!(existing.g() > 0))
                {
                    if (drop.U())
                        return new qYm(o, null).a(-1).D();
                    throw ErrorMessages.p("ExecuteException", "The table [{0}] does not exist.", drop.i());
                }
            }
            ICommand command = new BtrieveCommand2(o, new CommandDescriptor(query, 1, (string)null, (string)null));
            try
            {
                H(command, command.tM(), null, 0, res, block, 3, Ji.EXECUTE);
                return new qYm(o, null).a(0).D();
            }
            finally
            {
                command.tO();
            }
        }

        /// <summary>
        /// Unlike create and drop, the script is found by testing o.ek() joined with sys_tables.rsd
        /// through DatabaseDirectory.v or g().k, and e and H receive the bare file name; returning
        /// null again lets y take the statement.
        /// </summary>
        private IQueryResult ExecuteAlterTable(CommandDescriptor descriptor)
        {
            QueryModel query = descriptor.g();
            string fileName = "sys_tables.rsd";
            string path = ConnectionKeys.g(o.ek(), fileName);
            if (!(new DatabaseDirectory(path).v() || g().k(fileName)))
                return null;

            qlo alter = query.Sx();
            PropertyBag block = new PropertyBag();
            block.p("table", alter.i());
            block.p("query", query.N());
            qXp action = alter.m();
            // Each of the three listed actions sets alteroption; any other action leaves it unset
            // and the statement still goes ahead.
            switch (action.T())
            {
                case qUf.ADD_COLUMN:
                    block.p("alteroption", "ADD COLUMN");
                    break;
                case qUf.ALTER_COLUMN:
                    block.p("alteroption", "ALTER COLUMN");
                    break;
                case qUf.DROP_COLUMN:
                    block.p("alteroption", "DROP COLUMN");
                    break;
            }
            // The last argument is true only for DROP COLUMN.
            AddColumnDefinitions(block, action.K(), action.T() == qUf.DROP_COLUMN);
            bool handled = o.EG("alter");
            if (!handled)
            {
                DataRow info = e(fileName, true).OO(0);
                string methods = info.CE("info:methods");
                // The script must list "merge" in info:methods, and a missing table yields an
                // empty result when alter.S() is true and an error otherwise.
                if (!(methods != null && methods.ToLower().Contains("merge")))
                    throw ErrorMessages.p("ExecuteException", "The query cannot be executed: [ALTER TABLE] is not supported.");
                ITableName name = alter.IV();
                qSG existing = o.S(name.K(), name.J(), name.p());
                if (!(existing.g() > 0))
                {
                    if (alter.S())
                        return new qYm(o, null).x(new ColumnInfo[0], new TJv<TJY>()).D();
                    throw ErrorMessages.p("ExecuteException", "The table [{0}] does not exist.", alter.i());
                }
            }
            ICommand command = new BtrieveCommand2(o, new CommandDescriptor(query, 1, (string)null, (string)null));
            try
            {
                // Action 2 tells alter apart from create (1) and drop (3) in the H call.
                H(command, command.tM(), null, 0, fileName, block, 2, Ji.EXECUTE);
                return new qYm(o, null).a(0).D();
            }
            finally
            {
                command.tO();
            }
        }

        /// <summary>
        /// Builds nine parallel lists with one entry per definition in cursor order, so the same
        /// index in every list describes one column. For example, two definitions where only the
        /// first has c set give iskey ["true", "false"], and columnname holds their two j values in
        /// the same order.
        /// </summary>
        private static void AddColumnDefinitions(PropertyBag block, qlY<qli> definitions, bool dropping)
        {
            // A null definition set adds no column keys at all, so the script then receives no
            // column lists rather than empty ones.
            if (definitions == null)
                return;

            ObjectList<string> names = new ObjectList<string>();
            ObjectList<string> dataTypes = new ObjectList<string>();
            ObjectList<string> rsbDataTypes = new ObjectList<string>();
            ObjectList<string> keys = new ObjectList<string>();
            ObjectList<string> sizes = new ObjectList<string>();
            ObjectList<string> scales = new ObjectList<string>();
            ObjectList<string> nullables = new ObjectList<string>();
            ObjectList<string> defaults = new ObjectList<string>();
            ObjectList<string> autoIncrements = new ObjectList<string>();
            using (IColumnCursor<qli> cursor = definitions.o())
            {
                while (cursor.MoveNext())
                {
                    qli definition = cursor.Current;
                    names.Add(definition.j);
                    dataTypes.Add(definition.C);
                    rsbDataTypes.Add(definition.R);
                    keys.Add(definition.c ? "true" : "false");
                    sizes.Add(definition.p);
                    scales.Add(definition.V);
                    nullables.Add(definition.D ? "true" : "false");
                    defaults.Add(definition.O);
                    autoIncrements.Add(definition.B);
                }
            }
            block.p("columnname", names);
            block.p("datatype", dataTypes);
            block.p("rsbdatatype", rsbDataTypes);
            block.p("iskey", keys);
            block.p("columnsize", sizes);
            block.p("scale", scales);
            block.p("isnullable", nullables);
            block.p("columndefault", defaults);
            block.p("autoincrement", autoIncrements);
        }

        /// <summary>
        /// Returns a flat list that alternates name and value for each attribute whose OE(name, 0)
        /// is non-null. Trace: A = "1", B without a value and C = "x" give [A, 1, C, x].
        /// </summary>
        private static ObjectList<string> GetAttributeValues(DataRow row)
        {
            string[] names = row.dE();
            ObjectList<string> values = new ObjectList<string>();
            foreach (string name in names)
            {
                if (row.OE(name, 0) != null)
                {
                    values.Add(name);
                    values.Add(row.OE(name, 0));
                }
            }
            return values;
        }

        /// <summary>
        /// Fills the shared static array once, and later calls find it non-null and return at once.
        /// The field is assigned only after all 18 names are set, and every name is one that
        /// BuildColumnDescriptors reads from its rows.
        /// </summary>
        private static void InitializeAttributeNames() {
            if (attributeNames == null) {
                string[] names = new string[18];
                names[0] = "IsKey";
                names[1] = "IsReadOnly";
                names[2] = "IsDBGenerated";
                names[3] = "IsAutoIncrement";
                names[4] = "NumericScale";
                names[5] = "ColumnSize";
                names[6] = "IsNullable";
                names[7] = "TableName";
                names[8] = "IsOwnedByDB";
                names[9] = "IsHidden";
                names[10] = "ColumnName";
                names[11] = "BaseCatalogName";
                names[12] = "BaseSchemaName";
                names[13] = "Description";
                names[14] = "References";
                names[15] = "DataTypeName";
                names[16] = "decimal_digits";
                names[17] = "scale";
                attributeNames = names;
            }
        }

        /// <summary>Creates a new virtual file for the specified table.</summary>
        /// <param name="newCatalog">The catalog that contains the table.</param>
        /// <param name="newSchema">The schema that contains the table.</param>
        /// <param name="newTable">The table to create the file.</param>
        private void CreateSchemaFile(string newCatalog, string newSchema, string newTable)
        {
            // The operation needs the mr.H bit in s.WV(); without it the call throws, and nothing
            // in this method catches that.
            if ((s.WV() & mr.H) == 0u)
                throw ErrorMessages.p("CreateSchema", "The provider does not allow the \"{0}\" operation.", "CREATE SCHEMA");

            string createSchemaCommand = "CreateSchema";
            string fileName = newTable + ".rsd";
            // If qna.h reports IS_TABLE for the name under o.ek(), no file is written; an
            // exception from this check is ignored and creation goes ahead.
            try {
                qnZ kind = qna.h(o.ek(), g(), newTable);
                if (kind == qnZ.IS_TABLE)
                    return;
            }
            catch (Exception)
            {
            }

            PropertyBag block = new PropertyBag();

            string PARAM_FILENAME = "FileName";
            string virtualPath = o.ek();
            // When T is false for the directory o.ek(), J is called on it before the file path is
            // built.
            if (!ConnectionKeys.T(virtualPath))
                ConnectionKeys.J(virtualPath);

            block.p("TableName", newTable);
            // FileName is the table name plus .rsd in that directory, so table Orders gives
            // Orders.rsd.
            block.p(PARAM_FILENAME, ConnectionKeys.g(virtualPath, fileName));

            // With UseUserIfSchemaIsEmpty on, a schema for which SJ is true is replaced by the
            // "schema" option, and SchemaName is sent only when SJ is false for the result; the
            // catalog follows the same rule under its option, and with an option off that name is
            // never sent.
            if (o.ea(ConnectionOption.UseUserIfSchemaIsEmpty))
            {
                if (ConnectionKeys.SJ(newSchema))
                    newSchema = o.ER("schema");
                if (!ConnectionKeys.SJ(newSchema))
                    block.p("SchemaName", newSchema);
            }
            if (o.ea(ConnectionOption.UseUserIfCatalogIsEmpty))
            {
                if (ConnectionKeys.SJ(newCatalog))
                    newCatalog = o.ER("catalog");
                if (!ConnectionKeys.SJ(newCatalog))
                    block.p("CatalogName", newCatalog);
            }
            try
            {
                // CreateSchema.rsb runs with action 1 and EXECUTE; any failure is logged at INFO
                // level and not rethrown, so GenerateSchemaFiles moves on to the next table.
                H(null, null, null, 0, createSchemaCommand + ".rsb", block, 1, Ji.EXECUTE);
            }
            catch (Exception exception) {
                o.l(ConnectionKeys.hC(exception), 0, "INFO", "Connec");
            }
        }

        /// <summary>
        /// Tables and views are listed in separate try blocks, so a failure listing one still lets
        /// files be created for the other; a failure goes to o.kz and leaves that array empty.
        /// </summary>
        private void GenerateSchemaFiles(string catalog, string schema)
        {
            ITableInfo[] tables = new ITableInfo[0];
            ITableInfo[] views = new ITableInfo[0];
            try
            {
                pZ options = new pZ();
                // Both listings set B from IncludeTableDetails, defaulting to true, and set C to
                // false.
                options.B = o.HW(ConnectionOption.IncludeTableDetails, true);
                options.C = false;
                tables = o.K(catalog, schema, null, options);
            }
            catch (Exception exception)
            {
                o.kz(exception, 0);
            }
            try
            {
                pZ options = new pZ();
                options.B = o.HW(ConnectionOption.IncludeTableDetails, true);
                options.C = false;
                views = o.r(catalog, schema, (string)null, options);
            }
            catch (Exception exception)
            {
                o.kz(exception, 0);
            }
            // Only entries for which Yg holds with "TABLE", or "VIEW" in the second loop, get a
            // file; each passes p, K and f as the catalog, schema and table arguments of
            // CreateSchemaFile.
            foreach (ITableInfo table in tables)
            {
                if (ConnectionKeys.Yg("TABLE", table.v()))
                    CreateSchemaFile(table.p(), table.K(), table.f());
            }
            foreach (ITableInfo view in views)
            {
                if (ConnectionKeys.Yg("VIEW", view.v()))
                    CreateSchemaFile(view.p(), view.K(), view.f());
            }
        }
    }
}
