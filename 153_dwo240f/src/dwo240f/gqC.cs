/*
 * Serves connection-level requests for a provider whose behaviour is driven by named .rsd scripts.
 * Transaction control, metadata listing, connect and disconnect mostly look up a script by name
 * through FindScript and pass a JAC of named inputs to y; they fall back to, or merge with,
 * results from blb when it is set. Script rows are turned into descriptor arrays, and F does the
 * column-to-type mapping that GetTableColumns needs. Column discovery and start-up can write
 * per-table schema files through CreateSchemaFile, guarded by the generatingSchemas flag. gB sends
 * CREATE, DROP and ALTER TABLE to sys_tables after a methods check, and other statements to
 * sys_data.rsd or sys_call.rsd.
 */
using System;
using System.Collections.Generic;
using MelmeTro;

namespace dwo240f
{
    internal class gqC : hf
    {
        /// <summary>
        /// Static, so it is shared by every instance. InitColumnAttributeNames fills it lazily on
        /// the first F call. F then hands it to the gqT constructor, while every other gqT built
        /// here gets null.
        /// </summary>
        private static string[] columnAttributeNames = null;

        /// <summary>
        /// Guard set while u or Dk is generating schema files. Any nested u or Dk call made during
        /// generation sees it set and skips its own generation pass. Each finally block resets it,
        /// so an exception does not leave generation switched off.
        /// </summary>
        bool generatingSchemas = false;
        /// <summary>
        /// -1 means not yet computed. gB fills it once from the script it is routing through and
        /// then reuses it for every later table statement on this instance, whatever table that
        /// statement names. If the script info or its TW().j() is null, the field stays -1 and a()
        /// is not called for that statement.
        /// </summary>
        int cachedMethods = -1;

        /// <summary>
        /// Passes both arguments straight to hf; the only state of this class comes from the field
        /// initialisers above.
        /// </summary>
        public gqC(kE connectionString, MD driverConfig)
            : base(connectionString, driverConfig)
        {
        }

        /// <summary>
        /// Appends .rsd to the name and asks H().AO for a schema file. If AO returns null, the
        /// result is null; otherwise LA.LU combines the file's H with the file name. For example,
        /// sys_tables becomes sys_tables.rsd. Callers choose between the script path and the
        /// fallback by testing LA.Gh on this result.
        /// </summary>
        private string FindScript(string name)
        {
            string fileName = name + ".rsd";
            SchemaFile script = H().AO(fileName);
            return script == null ? null : LA.LU(script.H, fileName);
        }

        #region SQLGateway Methods

        /// <summary>
        /// Reads the auto-commit state from the sys_transaction script if it exists, otherwise asks the underlying connector.
        /// </summary>
        public override bool DB()
        {
            // The script path is resolved again on every call rather than cached in a field.
            string script = FindScript("sys_transaction");

            if (!LA.Gh(script))
            {
                JAC input = new JAC();
                // GETAUTOCOMMIT is the only input. The command, statement and parameter arguments
                // of y are null or zero because no SQL statement is involved.
                input.j("Verb", "GETAUTOCOMMIT");

                gEA<MelmeTro.RSBItem> items = y((kY)null, (DJC)null, (DJu)null, 0, script, input, 0, gsg.r);

                // Only the first returned item is read. If the script returns null or no items,
                // control drops to the final return true.
                if (items != null && items.Lq() > 0)
                {
                    // LA.LS receives the autocommit attribute of the first item, with true as its
                    // second argument.
                    return LA.LS(items.EN(0).GetAttr("autocommit"), true);
                }
            }
            else if (blb != null)
            {
                // blb is used only when there is no script. With a script, blb is never asked,
                // even if the script returns nothing.
                return blb.DB();
            }

            // Reached when the script yields no items, or when there is neither a script nor a
            // blb. In both cases auto-commit is reported as on.
            return true;
        }

        /// <summary>
        /// Sets auto-commit through the sys_transaction script if it exists, otherwise through the underlying connector.
        /// </summary>
        public override void JM(bool autoCommit)
        {
            string script = FindScript("sys_transaction");

            if (!LA.Gh(script))
            {
                JAC input = new JAC();
                input.j("Verb", "SETAUTOCOMMIT");
                // The flag is sent as the text "true" or "false", not as a boolean value.
                input.j("AutoCommit", autoCommit ? "true" : "false");

                // Any items the script returns are ignored here.
                y((kY)null, (DJC)null, (DJu)null, 0, script, input, 0, gsg.r);
            }
            else if (blb != null)
            {
                // With neither a script nor a blb, the call does nothing and raises no error.
                blb.JM(autoCommit);
            }
        }

        /// <summary>
        /// Begins a transaction through the sys_transaction script if it exists, otherwise through the underlying connector.
        /// </summary>
        public override void DT()
        {
            string script = FindScript("sys_transaction");

            if (!LA.Gh(script))
            {
                JAC input = new JAC();
                // The verb BEGIN selects the action. This is the same script that DB, JM, Df, DI
                // and Ju drive, each with its own Verb value.
                input.j("Verb", "BEGIN");

                y((kY)null, (DJC)null, (DJu)null, 0, script, input, 0, gsg.r);
            }
            else if (blb != null)
            {
                // With neither a script nor a blb, beginning a transaction is silently skipped.
                blb.DT();
            }
        }

        /// <summary>
        /// Commits through the sys_transaction script if it exists, otherwise through the underlying connector.
        /// </summary>
        public override void Df()
        {
            string script = FindScript("sys_transaction");

            if (!LA.Gh(script))
            {
                JAC input = new JAC();
                // COMMIT is sent with no other inputs, and any result from y is discarded.
                input.j("Verb", "COMMIT");

                y((kY)null, (DJC)null, (DJu)null, 0, script, input, 0, gsg.r);
            }
            else if (blb != null)
            {
                // With neither a script nor a blb, the commit is silently skipped.
                blb.Df();
            }
        }

        /// <summary>
        /// Rolls back through the sys_transaction script if it exists, otherwise through the underlying connector.
        /// </summary>
        public override void DI()
        {
            string script = FindScript("sys_transaction");

            if (!LA.Gh(script))
            {
                JAC input = new JAC();
                // ROLLBACK is sent with no other inputs, and any result from y is discarded.
                input.j("Verb", "ROLLBACK");

                y((kY)null, (DJC)null, (DJu)null, 0, script, input, 0, gsg.r);
            }
            else if (blb != null)
            {
                // With neither a script nor a blb, the rollback is silently skipped.
                blb.DI();
            }
        }

        /// <summary>
        /// Returns the isolation level of the underlying connector, or -1 if there is none.
        /// </summary>
        public override int Du()
        {
            // Unlike the other transaction methods, this one never consults a sys_transaction
            // script. The level comes only from blb, and -1 is returned when blb is null.
            if (null != blb)
            {
                return blb.Du();
            }

            return -1;
        }

        /// <summary>
        /// Sets the isolation level through the sys_transaction script if it exists, otherwise through the underlying connector.
        /// </summary>
        public override void Ju(int level)
        {
            string script = FindScript("sys_transaction");

            if (!LA.Gh(script))
            {
                JAC input = new JAC();
                input.j("Verb", "SETISOLATIONLEVEL");

                // Maps numeric level codes to the names sent to the script: 256 to READ
                // UNCOMMITTED, 4096 to READ COMMITTED, both -1 and 65536 to REPEATABLE READ, and
                // 1048576 to SERIALIZABLE. For example, Ju(4096) sends IsolationLevel "READ
                // COMMITTED".
                switch (level)
                {
                    case 256:
                        input.j("IsolationLevel", "READ UNCOMMITTED");
                        break;
                    case -1:
                        input.j("IsolationLevel", "REPEATABLE READ");
                        break;
                    case 4096:
                        input.j("IsolationLevel", "READ COMMITTED");
                        break;
                    case 65536:
                        input.j("IsolationLevel", "REPEATABLE READ");
                        break;
                    case 1048576:
                        input.j("IsolationLevel", "SERIALIZABLE");
                        break;
                    default:
                        // Any other code throws before y runs. This check exists only on the
                        // script path; blb.Ju receives the level unchanged.
                        throw new RSBException("ConnectionException", hN.j("Feature is not supported."));
                }

                y((kY)null, (DJC)null, (DJu)null, 0, script, input, 0, gsg.r);
            }
            else if (blb != null)
            {
                blb.Ju(level);
            }
        }

        /// <summary>
        /// Empty override: it neither calls blb nor runs a script.
        /// </summary>
        public override void DC()
        {
        }

        /// <summary>
        /// Returns an array of DDV items.
        /// </summary>
        public override DDV[] DN()
        {
            // Entries from blb are added first, then script rows are appended. The same catalog
            // can therefore appear twice if both sources report it.
            gEA<DDV> catalogs = new gEA<DDV>();

            if (blb != null)
            {
                var inner = blb.DN();

                if (inner != null)
                {
                    foreach (var item in inner)
                    {
                        catalogs.Add(item);
                    }
                }
            }

            string script = FindScript("sys_catalogs");

            if (!LA.Gh(script))
            {
                // y is called with no input JAC and with gsg.K, unlike the transaction calls,
                // which use gsg.r.
                gEA<MelmeTro.RSBItem> items = y((kY)null, (DJC)null, (DJu)null, 0, script, (JAC)null, 0, gsg.K);

                if (items != null)
                {
                    // Built with no name list. Its p result for each row is cast to the property
                    // list stored on the DDV.
                    gqT extraProperties = new gqT(null);

                    foreach (MelmeTro.RSBItem item in items)
                    {
                        string catalog = item.GetAttr("BaseCatalogName");
                        gEA<string> properties = (gEA<string>)extraProperties.p(item);

                        catalogs.Add(new DDV(catalog, properties));
                    }
                }
            }
            else
            {
                // Throws when there is no sys_catalogs script even if blb has already supplied
                // catalogs, so the blb entries are lost.
                throw hN.w("ConnectionException", "Invalid object name '{0}'.", "sys_catalogs.rsd");
            }

            return catalogs.t(typeof(DDV));
        }

        /// <summary>
        /// Returns an array of DJN items. Filtered by BaseCatalogName if it is present.
        /// </summary>
        public override DJN[] Jq(string catalog)
        {
            // As in DN, blb's schemas come first and the script rows are appended after them.
            gEA<DJN> schemas = new gEA<DJN>();

            if (blb != null)
            {
                var inner = blb.Jq(catalog);

                if (inner != null)
                {
                    foreach (var item in inner)
                    {
                        schemas.Add(item);
                    }
                }
            }

            string script = FindScript("sys_schemas");

            if (!LA.Gh(script))
            {
                JAC input = new JAC();
                // CatalogName is set only when a catalog was requested, so a null catalog sends no
                // catalog filter to the script.
                if (catalog != null)
                {
                    input.j("CatalogName", catalog);
                }

                gEA<MelmeTro.RSBItem> items = y((kY)null, (DJC)null, (DJu)null, 0, script, input, 0, gsg.K);

                if (items != null)
                {
                    foreach (MelmeTro.RSBItem item in items)
                    {
                        // Uses ListAttributes instead of gqT, so the properties are every
                        // attribute that has a first value, stored as alternating name and value.
                        gEA<string> properties = ListAttributes(item);

                        schemas.Add(new DJN(item.GetAttr("BaseCatalogName"), item.GetAttr("BaseSchemaName"), properties));
                    }
                }
            }
            else
            {
                // A missing sys_schemas script fails the whole call, including any schemas blb
                // returned.
                throw hN.w("ConnectionException", "Invalid object name '{0}'.", "sys_schemas.rsd");
            }

            return schemas.t(typeof(DJN));
        }

        /// <summary>
        /// Returns an array of DJf items. Filtered by table, catalog, schema, and type if populated.
        /// </summary>
        public override DJf[] M(string catalog, string schema, string table, string[] tableTypes)
        {
            // With MetadataSources compared by LA.NL as User, the script is bypassed and blb
            // answers. Otherwise GetTables runs, and blb is asked only when GetTables returns
            // null, which happens when there is no sys_tables script.
            string sources = blc.Wu("MetadataSources");
            DJf[] tables = LA.NL(sources, "User") ? null : this.GetTables(catalog, schema, table, tableTypes);

            if (null != tables)
            {
                // An empty array from the script is non-null and is returned as is; it does not
                // fall through to blb.
                return tables;
            }
            else if (blb != null)
            {
                return blb.M(catalog, schema, table, tableTypes);
            }

            // With neither a script result nor a blb, an empty array is returned, never null.
            return new DJf[0];
        }

        /// <summary>
        /// Used to discover columns.
        /// </summary>
        public override DDW[] u(string catalog, string schema, string table, string column)
        {
            string sources = blc.Wu("MetadataSources");
            // The column argument is not passed to GetTableColumns; the script is filtered only by
            // catalog, schema and table.
            DDW[] columns = LA.NL(sources, "User") ? null : this.GetTableColumns(catalog, schema, table);

            // blb is asked only when the script path gave null, meaning MetadataSources is User or
            // no sys_tablecolumns script exists.
            if (null == columns)
            {
                if (blb != null)
                {
                    columns = blb.u(catalog, schema, table, column);
                }
            }

            // Schema file generation runs after discovery and does not change the columns
            // returned. Nested calls made while generating skip this block because of the flag.
            if (!generatingSchemas)
            {
                bool suspended = false;

                try
                {
                    generatingSchemas = true;

                    string generate = blc.Wu("GenerateSchemaFiles");
                    bool ignoreGenerate = blc.Jg("_ignore_generateschemafiles", false);

                    // Generation needs LA.NE to hold for OnUse against the GenerateSchemaFiles
                    // setting, and the _ignore_generateschemafiles flag to read false.
                    if (LA.NE("OnUse", generate) && !ignoreGenerate)
                    {
                        // When j().G() is non-null, j().H() is called before generating. suspended
                        // records this so that j().e() in the finally block is called only if H
                        // was.
                        if (j().G() != null)
                        {
                            j().H();
                            suspended = true;
                        }

                        // Rows are expected to be grouped by table. CreateSchemaFile runs only
                        // when catalog, schema or table differs from the previous row (compared by
                        // LA.NL). For example, columns ordered A.x, A.y, B.z, A.w produce calls
                        // for A, B, then A again.
                        string lastCatalog = null, lastSchema = null, lastTable = null;
                        // A null column list is read as empty, so no schema file is written for it.
                        foreach (DDW item in columns ?? new DDW[0])
                        {
                            if (!(LA.NL(lastTable, item.w()) && LA.NL(lastSchema, item.R()) && LA.NL(lastCatalog, item.G())))
                            {
                                this.CreateSchemaFile(item.G(), item.R(), item.w());

                                lastCatalog = item.G();
                                lastSchema = item.R();
                                lastTable = item.w();
                            }
                        }
                    }
                }
                finally
                {
                    // Runs even if CreateSchemaFile throws, so j().e() and the flag reset are not
                    // skipped.
                    if (suspended)
                    {
                        j().e();
                    }

                    generatingSchemas = false;
                }
            }

            // Returns whatever discovery found. Generation only writes files and does not alter
            // this array.
            if (columns != null)
            {
                return columns;
            }

            return new DDW[0];
        }

        /// <summary>
        /// Used to discover parameters for a specific stored procedure, including name, whether input/output, and type.
        /// </summary>
        public override DJL[] gA(string catalog, string schema, string procedure)
        {
            // Forwards to blb with no script path. With no blb the result is null, whereas most
            // listing methods here return an empty array.
            if (blb != null)
            {
                return blb.gA(catalog, schema, procedure);
            }

            return null;
        }

        /// <summary>
        /// Used to return column privileges for a specific table in the data store. The item returned represents a single grant of a single privilege.
        /// </summary>
        public override DDY[] B(string catalog, string schema, string table, int kind)
        {
            // Privileges come only from blb. The result stays null when blb is null or returns
            // null.
            DDY[] privileges = null;

            if (blb != null)
            {
                privileges = blb.B(catalog, schema, table, kind);
            }

            return privileges;
        }

        /// <summary>
        /// Used to discover indexes in a data store
        /// </summary>
        public override DJs[] gq(string catalog, string schema, string table)
        {
            gEA<DJs> indexes = new gEA<DJs>();

            string sources = blc.Wu("MetadataSources");
            // When MetadataSources is User, script is null and the method throws gOD below. Index
            // listing has no blb fallback.
            string script = LA.NL(sources, "User") ? null : this.FindScript("sys_indexes");

            if (!LA.Gh(script))
            {
                gEA<MelmeTro.RSBItem> items = null;

                JAC input = new JAC();
                // Each filter input is added only when its argument is non-null, so a null table
                // asks for indexes across tables.
                if (catalog != null)
                {
                    input.j("CatalogName", catalog);
                }

                if (schema != null)
                {
                    input.j("SchemaName", schema);
                }

                if (table != null)
                {
                    input.j("TableName", table);
                }

                try
                {
                    items = y((kY)null, (DJC)null, (DJu)null, 0, script, input, 0, gsg.r);
                }
                catch (RSBException ex)
                {
                    // Only a code of 404, and only when the DDP.vf setting is on, is rewrapped
                    // with a case-sensitivity hint. Every other RSBException is rethrown unchanged
                    // with its original stack.
                    bool caseSensitive = blc.JW(DDP.vf, false);
                    if (caseSensitive && LA.NL("404", ex.GetCode()))
                    {
                        throw hN.n(ex.GetCode(), ex.GetMessage() +
                            "\r\nHint: {0} identifiers are case-sensitive. Please make sure that the catalog, schema, table and procedure names are spelled in the correct case.", ex, gg.I);
                    }
                    else
                    {
                        throw;
                    }
                }

                // These two options decide whether row-level BaseCatalogName and BaseSchemaName
                // override the connection defaults below.
                bool includeSchema = blc.js(DDP._f);
                bool includeCatalog = blc.js(DDP._e);

                DPL<string, int> positions = new DPL<string, int>();
                int position = 0;
                foreach (MelmeTro.RSBItem item in items)
                {
                    // Catalog and schema are reset to the connection defaults on every row.
                    // BaseCatalogName is taken when either option is on, but BaseSchemaName only
                    // when includeSchema is on.
                    string itemCatalog = blc.WD();
                    string itemSchema = blc.WJ();

                    if (includeSchema || includeCatalog)
                    {
                        if (item.GetAttr("BaseCatalogName") != null)
                        {
                            itemCatalog = item.GetAttr("BaseCatalogName");
                        }
                        if (includeSchema && item.GetAttr("BaseSchemaName") != null)
                        {
                            itemSchema = item.GetAttr("BaseSchemaName");
                        }
                    }

                    // table is the method parameter, so a row's TableName overwrites it and
                    // carries over to later rows that have no TableName.
                    if (item.GetAttr("TableName") != null)
                    {
                        table = item.GetAttr("TableName");
                    }

                    string column = item.GetAttr("ColumnName");
                    string indexName = item.GetAttr("IndexName");
                    // LA.LQ is given the IndexType attribute with 3 as its second argument.
                    int indexType = LA.LQ(item.GetAttr("IndexType"), 3);
                    bool key = LA.LS(item.GetAttr("IsKey"), false);
                    // A key row is always treated as unique, whatever its IsUnique attribute says.
                    bool isUnique = key || LA.LS(item.GetAttr("IsUnique"), false);

                    // Unnamed indexes get a name built by IO.sj from catalog, schema, table and
                    // either PRIMARYKEY or the column. All key columns of a table therefore share
                    // one index name, while each non-key column gets its own.
                    if (LA.Gh(indexName))
                    {
                        indexName = IO.sj(itemCatalog, itemSchema, table, key ? "PRIMARYKEY" : column);
                    }

                    // positions keeps the last ordinal used per index name. The first row of an
                    // index gets 0 and each later row with the same name gets one more. For
                    // example, key rows id then code under one generated name get positions 0 and
                    // 1.
                    if (positions.ContainsKey(indexName))
                    {
                        position = positions.S(indexName) + 1;
                    }
                    else
                    {
                        position = 0;
                    }

                    string sortOrder = item.GetAttr("IndexSortOrder");
                    if (sortOrder == null)
                    {
                        // A missing sort order is reported as A.
                        sortOrder = "A";
                    }

                    // Stored after computing, so the next row with the same index name continues
                    // from this position.
                    positions.e(indexName, position);

                    // Catalog and schema go through this.o and this.l before being stored; table,
                    // column and index name are passed as computed.
                    indexes.Add(new DJs(this.o(itemCatalog), this.l(itemSchema), table, indexName, column, isUnique, key, indexType, sortOrder, position, null));
                }

                return indexes.t(typeof(DJs));
            }
            else
            {
                throw new gOD("Get_indexes is not supported.");
            }
        }

        /// <summary>
        /// Used to discover stored procedures and functions.
        /// </summary>
        public override DJk[] gE(string catalog, string schema, string procedure)
        {
            gEA<DJk> procedures = new gEA<DJk>();

            string sources = blc.Wu("MetadataSources");
            // With MetadataSources set to User, the script is skipped and only blb's procedures
            // are returned.
            string script = LA.NL(sources, "User") ? null : this.FindScript("sys_sps");

            if (!LA.Gh(script))
            {
                gEA<MelmeTro.RSBItem> items = null;

                JAC input = new JAC();
                if (catalog != null)
                {
                    input.j("CatalogName", catalog);
                }

                if (schema != null)
                {
                    input.j("SchemaName", schema);
                }

                if (procedure != null)
                {
                    input.j("ProcedureName", procedure);
                }

                try
                {
                    items = y((kY)null, (DJC)null, (DJu)null, 0, script, input, 0, gsg.r);
                }
                catch (RSBException ex)
                {
                    bool caseSensitive = blc.JW(DDP.vf, false);
                    if (caseSensitive && LA.NL("404", ex.GetCode()))
                    {
                        throw hN.n(ex.GetCode(), ex.GetMessage() +
                            "\r\nHint: {0} identifiers are case-sensitive. Please make sure that the catalog, schema, table and procedure names are spelled in the correct case.", ex, gg.I);
                    }
                    else
                    {
                        throw;
                    }
                }

                gqT extraProperties = new gqT(null);

                foreach (MelmeTro.RSBItem item in items)
                {
                    string itemCatalog = item.GetAttr("BaseCatalogName"); // Exposed catalog
                    string itemSchema = item.GetAttr("BaseSchemaName"); // Exposed schema
                    string name = item.GetAttr("ProcedureName");
                    string type = item.GetAttr("ProcedureType");
                    // LA.Gh is applied to the type, and when it holds, the type is reported as
                    // PROCEDURE.
                    if (LA.Gh(type))
                    {
                        type = "PROCEDURE";
                    }
                    string desc = item.GetAttr("Description");

                    // A row passes when either side's catalog is null, or when JqD.t matches the
                    // requested and returned values. Rows with no BaseCatalogName are therefore
                    // kept for any requested catalog; the schema test below works the same way.
                    bool catalogMatches = catalog == null || itemCatalog == null || JqD.t(catalog, itemCatalog);
                    bool schemaMatches = schema == null || itemSchema == null || JqD.t(schema, itemSchema);

                    if (catalogMatches && schemaMatches)
                    {
                        // Properties are taken only for rows that pass the filter, using a gqT
                        // built with no name list.
                        gEA<string> properties = (gEA<string>)extraProperties.p(item);

                        procedures.Add(new DJk(this.o(itemCatalog), this.l(itemSchema), name, type, desc, properties));
                    }
                }
            }

            // Unlike gL, script rows and blb rows are combined, with script rows first, so one
            // procedure can be listed twice.
            if (blb != null)
            {
                var inner = blb.gE(catalog, schema, procedure);
                if (inner != null)
                {
                    foreach (var item in inner)
                    {
                        procedures.Add(item);
                    }
                }
            }

            return procedures.t(typeof(DJk));
        }

        /// <summary>
        /// Used to gather information about arguments for stored procedure(s) in a data store.
        /// </summary>
        public override DJP[] gL(string catalog, string schema, string procedure)
        {
            string sources = blc.Wu("MetadataSources");
            // A User MetadataSources value skips the script and goes straight to blb, or returns
            // an empty array when there is none.
            string script = LA.NL(sources, "User") ? null : this.FindScript("sys_spparams");

            if (!LA.Gh(script))
            {
                JAC input = new JAC();

                if (procedure != null)
                {
                    input.j("ProcedureName", procedure);
                }
                if (catalog != null)
                {
                    input.j("CatalogName", catalog);
                }
                if (schema != null)
                {
                    input.j("SchemaName", schema);
                }

                gEA<MelmeTro.RSBItem> items = null;

                try
                {
                    items = y((kY)null, (DJC)null, (DJu)null, 0, script, input, 0, gsg.r);
                }
                catch (RSBException ex)
                {
                    bool caseSensitive = blc.JW(DDP.vf, false);
                    if (caseSensitive && LA.NL("404", ex.GetCode()))
                    {
                        throw hN.n(ex.GetCode(), ex.GetMessage() +
                            "\r\nHint: {0} identifiers are case-sensitive. Please make sure that the catalog, schema, table and procedure names are spelled in the correct case.", ex, gg.I);
                    }
                    else
                    {
                        throw;
                    }
                }

                // ordinal counts only rows that carry a ProcedureName, across the whole result.
                // Parameters of a second procedure therefore continue numbering from where the
                // first stopped, e.g. 0, 1 for the first and 2, 3 for the next.
                int ordinal = 0;

                gEA<DJP> parameters = new gEA<DJP>();

                gqT extraProperties = new gqT(null);

                foreach (MelmeTro.RSBItem item in items)
                {
                    string itemCatalog = item.GetAttr("BaseCatalogName"); // Exposed catalog
                    string itemSchema = item.GetAttr("BaseSchemaName"); // Exposed schema
                    string name = item.GetAttr("ProcedureName");
                    // Rows for which LA.Gh holds on ProcedureName are skipped and take no ordinal.
                    if (!LA.Gh(name))
                    {
                        string param = item.GetAttr("ParameterName");
                        string dir = item.GetAttr("Direction");
                        string type = item.GetAttr("DataTypeName");

                        string len = item.GetAttr("ColumnSize");
                        if (LA.Gh(len))
                        {
                            // A missing ColumnSize is passed to gWf.s as the text 2000.
                            len = "2000";
                        }

                        string scale = item.GetAttr("NumericScale");
                        string desc = item.GetAttr("Description");
                        // LA.LS gets true as its second argument for IsNullable and false for
                        // IsRequired.
                        bool nullable = LA.LS(item.GetAttr("IsNullable"), true);
                        bool required = LA.LS(item.GetAttr("IsRequired"), false);
                        gEA<string> properties = (gEA<string>)extraProperties.p(item);

                        parameters.Add(gWf.s(this.o(itemCatalog), this.l(itemSchema), name, param, dir, nullable, required, type, len, scale, desc, ordinal++, properties));
                    }
                }

                // A script result is returned here without consulting blb. blb is used only when
                // there is no script.
                return parameters.t(typeof(DJP));
            }

            if (blb != null)
            {
                return blb.gL(catalog, schema, procedure);
            }

            return new DJP[0];
        }

        /// <summary>
        /// Used to discover stored procedure listings.
        /// </summary>
        public override DJk[] gM(string catalog, string schema, string procedure)
        {
            // Pure pass-through to blb, with an empty array instead of null when blb is absent.
            if (blb != null)
            {
                return blb.gM(catalog, schema, procedure);
            }

            return new DJk[0];
        }

        /// <summary>
        /// Used to discover stored procedure listings.
        /// </summary>
        public override DJP[] gu(string catalog, string schema, string procedure)
        {
            // Pure pass-through to blb, with an empty array instead of null when blb is absent.
            if (blb != null)
            {
                return blb.gu(catalog, schema, procedure);
            }

            return new DJP[0];
        }

        /// <summary>
        /// Executes the specified command through the table, call or schema scripts and returns the result.
        /// </summary>
        public override Bs gB(kY command, DJu parameters, int options)
        {
            Bs result = null;

            DJC sqlCommand = command.OE();
            gZr statement = sqlCommand.BM();

            // Unless Yq.e accepts the options, IO.U is applied to the statement with the
            // parameters and blc.Wu() before any routing decision.
            if (!Yq.e(options))
            {
                IO.U(statement, parameters, blc.Wu());
            }

            // DDL is detected by which of v, t or oG is non-null, checked in that order. Each
            // helper returns null when sys_tables is missing, and the null result then reaches the
            // blb fallback at the end.
            if (statement.v() != null)
            {
                result = this.CreateTable(sqlCommand); // CreateTable
            }
            else if (statement.t() != null)
            {
                result = this.DropTable(sqlCommand); // DropTable
            }
            else if (statement.oG() != null)
            {
                result = this.AlterTable(sqlCommand); // AlterTable
            }
            else
            {
                int kind = sqlCommand.Bu();
                // hf.U derives the target name from the command and its kind. When DsM.p accepts
                // the name, gWf.EN rewrites it before it is used in errors and in the Table input.
                string tableName = hf.U(sqlCommand, kind);
                if (DsM.p(tableName))
                {
                    tableName = gWf.EN(tableName);
                }

                // Kind 1 whose statement is not K() counts as a query and uses sys_data.rsd. Every
                // other case, including kind 4 and any K() statement, uses sys_call.rsd.
                bool isQuery = kind == 1 && !statement.K();

                string script = null;

                if (isQuery)
                {
                    script = LA.LL(blc.Bg(), "sys_data.rsd");
                }
                else
                {
                    script = LA.LL(blc.Bg(), "sys_call.rsd");
                }

                // Stays null only if K below returns null. Every other branch assigns a JAC.
                JAC input = null;

                // When IO.aj accepts blc and the command, an empty input is used and both the
                // stored-procedure and the table checks are skipped.
                if (IO.aj(blc, sqlCommand))
                {
                    input = new JAC();
                }
                else
                {
                    // Kind 4, or a statement for which K() holds, is handled as a call. Everything
                    // else goes through the table branch.
                    if (sqlCommand.Bu() == 4 || statement.K())
                    {
                        gEg storedProcedure = null;
                        // A stored-procedure descriptor exists only when the command is a kX whose
                        // a() result is a gIL. Otherwise null is passed on to K.
                        if (command is kX)
                        {
                            kX executable = (kX)command;
                            gCI mappedStatement = executable.a();
                            if (mappedStatement != null && mappedStatement is gIL)
                            {
                                storedProcedure = ((gIL)mappedStatement).v();
                            }
                        }

                        // Combines three hV flags into the mask that R uses when checking the
                        // script.
                        int methods = hV.M | hV.l | hV.w;

                        // Throws only when R finds nothing for the script with that mask and
                        // validation is on. DDP.Lx falls back to the
                        // ValidateStoredProcedureParameters setting, which itself falls back to
                        // false.
                        if ((R(script, methods) == null) && (blc.JW(DDP.Lx, blc.Jg("ValidateStoredProcedureParameters", false))))
                        {
                            throw new RSBException("CoreException", LA.EY("<{0}> is not a valid stored procedure.", tableName));
                        }
                        else
                        {
                            input = this.K(sqlCommand, parameters, storedProcedure);
                        }
                    }
                    else
                    {
                        hV metadata = H();
                        SchemaFile tableScript = metadata.AO(script);

                        // The schema file for the chosen script must exist; otherwise the
                        // statement is rejected as an invalid table.
                        if (tableScript == null)
                        {
                            throw new RSBException("CoreException", LA.EY("<{0}> is not a valid table.", tableName));
                        }

                        // With DDP.pd on, gDC builds the input from the command and its
                        // parameters. Otherwise an empty JAC is used and the table name is the
                        // only input added below.
                        if (blc.JW(DDP.pd, false))
                        {
                            input = new gDC(blc).U(sqlCommand, parameters);
                        }
                        else
                        {
                            input = new JAC();
                        }

                        // The methods mask is computed only once per instance. The script's
                        // methods text is put on a fresh item as rsb:methods, and w's result for
                        // that item is cached.
                        if (-1 == cachedMethods)
                        {
                            SchemaFile definition = metadata.AO(script);
                            JVB scriptInfo = metadata.AE(definition);
                            if (null != scriptInfo && null != scriptInfo.TW().j())
                            {
                                MelmeTro.RSBItem methodsItem = gqf.Q();
                                methodsItem.SetAttr("rsb:methods", scriptInfo.TW().j().cxk);

                                cachedMethods = w(methodsItem);
                                this.a(sqlCommand.BM(), cachedMethods);
                            }
                        }
                        else
                        {
                            this.a(sqlCommand.BM(), cachedMethods);
                        }
                    }
                }

                if (input != null)
                {
                    // The target name always travels as the Table input; the script file itself is
                    // one of the two fixed names chosen above.
                    input.j("Table", tableName);
                }

                result = this.q(command, sqlCommand, parameters, options, script, input);
            }

            // Any null result, including from a DDL helper that found no sys_tables script, is
            // handed to blb. With no blb the method returns null.
            if (result == null)
            {
                if (blb != null)
                {
                    result = blb.gB(command, parameters, options);
                }
            }

            return result;
        }

        /// <summary>
        /// Tests the connection with the configured operation if there is one, otherwise with the sys_connect script.
        /// </summary>
        public override void Dr()
        {
            // blb is tested first, and its exceptions propagate before this class runs any
            // operation or script.
            if (blb != null)
            {
                blb.Dr();
            }

            // DDP.Km holds a Type. When it is set, LA.Wi's result is cast to RSBOperation and run
            // through a context from H().Vs, and sys_connect is not used.
            Type operationType = (Type)blc.WC(DDP.Km);
            RSBOperation operation = (operationType == null) ? null : (RSBOperation)LA.Wi(operationType);

            if (operation != null)
            {
                RSBContext context = H().Vs(null, null);
                context.Call(operation);
                return;
            }

            string script = this.FindScript("sys_connect");

            if (!LA.Gh(script))
            {
                y((kY)null, (DJC)null, (DJu)null, 0, script, (JAC)null, 0, gsg.K);
            }
            else
            {
                // With no operation and no sys_connect script, testing fails with code 600 even if
                // blb.Dr has already succeeded.
                throw hN.w("600", "This provider does not support testing connections.");
            }
        }

        /// <summary>
        /// Runs the sys_connect script on start if configured and generates schema files when they are requested on start.
        /// </summary>
        public override void Dk()
        {
            if (blb != null)
            {
                blb.Dk();
            }

            // Runs sys_connect.rsd on start only when DDP._8 is set and the file is accepted
            // either by LA.Q on the joined path or by base.n().c on the bare name.
            if (blc.js(DDP._8))
            {
                string connectScript = "sys_connect.rsd";

                if (LA.Q(LA.LL(blc.Bg(), connectScript)) || base.n().c(connectScript))
                {
                    string script = LA.LL(blc.Bg(), connectScript);
                    y((kY)null, (DJC)null, (DJu)null, 0, script, (JAC)null, 0, gsg.K);
                }
            }

            // Mirrors the generation block in u, but triggered by OnStart, and it generates files
            // for every table and view instead of only the discovered columns.
            if (!generatingSchemas)
            {
                bool suspended = false;

                try
                {
                    generatingSchemas = true;

                    string generate = blc.Wu("GenerateSchemaFiles");
                    bool ignoreGenerate = blc.Jg("_ignore_generateschemafiles", false);

                    if (LA.NE("OnStart", generate) && !ignoreGenerate)
                    {
                        if (j().G() != null)
                        {
                            j().H();
                            suspended = true;
                        }

                        // Null catalog and schema ask GenerateSchemaFiles to list every table and
                        // view the connection reports.
                        GenerateSchemaFiles(null, null);
                    }
                }
                finally
                {
                    if (suspended)
                    {
                        j().e();
                    }

                    generatingSchemas = false;
                }
            }
        }

        /// <summary>
        /// Runs the sys_disconnect script if it exists; failures are logged.
        /// </summary>
        public override void DP()
        {
            // A failure in blb.DP is outside the try, so it propagates and skips the
            // sys_disconnect script.
            if (blb != null)
            {
                blb.DP();
            }

            try
            {
                string script = this.FindScript("sys_disconnect");

                if (!LA.Gh(script))
                {
                    JAC input = new JAC();
                    y((kY)null, (DJC)null, (DJu)null, 0, script, input, 0, gsg.s);
                }
            }
            catch (System.Exception e)
            {
                // Script failures are logged through blc.gW and not rethrown, so the script step
                // of a disconnect raises no error.
                blc.gW(0, qC.X, JED.d(e));
            }
        }

        /// <summary>
        /// Executes either a service or a stored procedure
        /// </summary>
        protected override Bs q(kY command, DJC sqlCommand, DJu parameters, int options, string script, JAC input)
        {
            // Only forwards to base.q and returns its result unchanged.
            Bs result = base.q(command, sqlCommand, parameters, options, script, input);
            return result;
        }

        #endregion

        #region Auxiliary Methods

        /// <summary>
        /// Builds column descriptions from the rows returned by a column script. Hidden columns are placed after the visible ones.
        /// </summary>
        public DDW[] F(string table, gEA<MelmeTro.RSBItem> rows, bool includeHidden)
        {
            // Visible columns get ordinals 0, 1, 2 in row order. Hidden columns are collected
            // separately and appended afterwards, with ordinals continuing from the visible count.
            // For example, rows a, hidden h, then b give a=0, b=1, h=2.
            gEA<DDW> columns = new gEA<DDW>();
            gEA<DDW> hiddenColumns = new gEA<DDW>();

            int ordinalCounter = 0;
            bool includeSchema = blc.js(DDP._f);
            bool includeCatalog = blc.js(DDP._e);
            bool normalizeSchema = blc.Jg("Normalizeschema", false);
            // Seeded once from the connection defaults and, unlike in gq, not reset per row. A
            // BaseCatalogName or BaseSchemaName from one row therefore carries into later rows
            // that lack one.
            string catalog = blc.WD();
            string schema = blc.WJ();

            // When blc.WQ() is true, catalog, schema, table and column names are all uppercased
            // further down.
            bool quoteIdentifiers = blc.WQ();

            InitColumnAttributeNames();

            gqT extraProperties = new gqT(columnAttributeNames);

            TP typeMapper = blc.OT();

            for (int index = 0; index < rows.Lq(); index++)
            {
                MelmeTro.RSBItem row = rows.EN(index);

                string declaredType = row.GetAttr("DataTypeName");
                // SystemDataType is read only when LA.Gh holds for DataTypeName.
                string dataType = LA.Gh(declaredType) ? row.GetAttr("SystemDataType") : declaredType;

                string references = row.GetAttr("References");
                // A column counts as a foreign key when LA.Gh does not hold for its References
                // attribute. Keys and foreign keys both set the last argument of the type mapper.
                bool isForeignKey = !LA.Gh(references);

                bool isKey = LA.LS(row.GetAttr("IsKey"), false);

                bool isReadOnly = LA.LS(row.GetAttr("IsReadOnly"), false);
                bool isGenerated = LA.LS(row.GetAttr("IsDBGenerated"), false);

                bool isIdentity = LA.LS(row.GetAttr("IsAutoIncrement"), false);

                // Scale takes the first non-null value among NumericScale, decimal_digits and
                // scale, in that order.
                string scaleText = row.GetAttr("NumericScale");
                if (scaleText == null)
                {
                    scaleText = row.GetAttr("NumericScale");
                }
                if (scaleText == null)
                {
                    scaleText = row.GetAttr("decimal_digits");
                }
                if (scaleText == null)
                {
                    scaleText = row.GetAttr("scale");
                }

                // Precision falls back from NumericPrecision to precision.
                string precisionText = row.GetAttr("NumericPrecision");
                if (precisionText == null)
                {
                    precisionText = row.GetAttr("precision");
                }

                string typeName = y(dataType);

                string columnSize = row.GetAttr("ColumnSize");
                // For a longvarchar type the length is bld. Otherwise an absent ColumnSize gives
                // -1, and a present one goes through LA.LQ with -1 as its second argument.
                int length = LA.NL("longvarchar", dataType) ? bld : (columnSize == null ? -1 : LA.LQ(columnSize, -1));

                gYf descriptor;

                int type, precision, size, numericScale;

                // When y returns no name, gWf.Eq(dataType) is used only to obtain a descriptor and
                // precision. The column is then reported as type 16 named string, with size and
                // scale 0.
                if (typeName == null)
                {
                    type = gWf.Eq(dataType);
                    try
                    {
                        descriptor = typeMapper.j(type, length, precisionText, scaleText, isKey || isForeignKey);
                    }
                    catch (System.Exception ex)
                    {
                        // Any mapper failure is rewrapped as a DataTypeDescriptor RSBException,
                        // with the original kept as the inner exception.
                        throw new RSBException("DataTypeDescriptor", LA.hx(ex), ex);
                    }
                    precision = typeMapper.Dk(type, descriptor.M, isKey || isForeignKey);
                    size = 0;
                    numericScale = 0;
                    typeName = "string";
                    type = 16;
                }
                else
                {
                    type = gWf.Eq(typeName);
                    try
                    {
                        descriptor = typeMapper.j(type, length, precisionText, scaleText, isKey || isForeignKey);
                    }
                    catch (System.Exception ex)
                    {
                        throw new RSBException("DataTypeDescriptor", LA.hx(ex), ex);
                    }
                    // On this branch precision, size and scale all come from the descriptor,
                    // unlike the fallback branch, which asks typeMapper.Dk for precision.
                    precision = descriptor.M;
                    size = descriptor.X;
                    numericScale = descriptor.cay;
                }

                string nullable = row.GetAttr("IsNullable");
                if (nullable == null)
                {
                    nullable = row.GetAttr("is_nullable");
                }

                // LA.LS gets !isKey as its second argument. For IsOwnedByDB the second argument is
                // false for non-keys and isReadOnly for keys.
                bool isNullable = LA.LS(nullable, !isKey);
                bool isAutoUpdate = LA.LS(row.GetAttr("IsOwnedByDB"), !isKey ? false : isReadOnly);

                bool hidden = LA.LS(row.GetAttr("IsHidden"), false);
                // With Normalizeschema on, a visible row can be turned hidden according to its
                // Normalized attribute, as judged by LA.Gh and LA.LS with true.
                if (!hidden && normalizeSchema)
                {
                    string normalized = row.GetAttr("Normalized");
                    if (!(LA.Gh(normalized) || LA.LS(normalized, true)))
                    {
                        hidden = true;
                    }
                }

                // Hidden rows are dropped entirely when includeHidden is false. GetTableColumns
                // passes true, so they are kept there.
                if (!includeHidden && hidden)
                {
                    continue;
                }

                if (includeSchema || includeCatalog)
                {
                    if (row.GetAttr("BaseCatalogName") != null)
                    {
                        catalog = row.GetAttr("BaseCatalogName");
                    }
                    if (includeSchema && row.GetAttr("BaseSchemaName") != null)
                    {
                        schema = row.GetAttr("BaseSchemaName");
                    }
                }

                string tableName = row.GetAttr("TableName");
                if (tableName == null)
                {
                    tableName = table;
                }

                string columnName = row.GetAttr("ColumnName");

                // The uppercased catalog and schema are written back to the shared variables, so
                // later rows that do not override them inherit the uppercased values.
                if (quoteIdentifiers)
                {
                    if (catalog != null)
                    {
                        catalog = catalog.ToUpper();
                    }
                    if (schema != null)
                    {
                        schema = schema.ToUpper();
                    }
                    if (tableName != null)
                    {
                        tableName = tableName.ToUpper();
                    }
                    if (columnName != null)
                    {
                        columnName = columnName.ToUpper();
                    }
                }

                int ordinalPosition;

                if (!hidden)
                {
                    // Only visible columns advance the counter. Hidden ones get a placeholder 0
                    // that is replaced when they are appended at the end.
                    ordinalPosition = ordinalCounter++;
                }
                else
                {
                    ordinalPosition = 0;
                }

                int typeCode = gWf.EA(typeName);

                string description = row.GetAttr("Description");

                gEA<string> properties = (gEA<string>)extraProperties.p(row);

                if (!hidden)
                {
                    // Post-increment on the local passes the current ordinal; ordinalCounter was
                    // already advanced above.
                    DDW column = new DDW(ordinalPosition++, catalog, schema, tableName, columnName,
                        type, typeCode, precision, size, numericScale, isGenerated,
                        isAutoUpdate, hidden, isNullable, isReadOnly, isKey, isIdentity, description, references, properties);

                    columns.Add(column);
                }
                else
                {
                    DDW column = new DDW(0, catalog, schema, tableName, columnName, type, typeCode, precision,
                        size, numericScale, isGenerated, isAutoUpdate, hidden, isNullable, isReadOnly, isKey, isIdentity, description, references, properties);

                    hiddenColumns.Add(column);
                }
            }

            // Each hidden column is rebuilt through DDW.D with all its fields copied and only the
            // ordinal replaced, continuing after the last visible ordinal.
            foreach (DDW hiddenColumn in hiddenColumns)
            {
                DDW column = DDW.D(hiddenColumn, ordinalCounter++, hiddenColumn.G(), hiddenColumn.R(), hiddenColumn.w(), hiddenColumn.Bq(), hiddenColumn.U(),
                    hiddenColumn.BE(), hiddenColumn.b(), hiddenColumn.c(), hiddenColumn.j(), hiddenColumn.p(), hiddenColumn.t(), hiddenColumn.ss(), hiddenColumn.sI(),
                    hiddenColumn.sG(), hiddenColumn.sk(), hiddenColumn.sO(), hiddenColumn.sq(), hiddenColumn.sA(), hiddenColumn.sR(), hiddenColumn.sw());
                columns.Add(column);
            }

            return columns.t(typeof(DDW));
        }

        //----------------------------------[Helper Methods]----------------------------------

        /// <summary>
        /// Call the sys_tablecolumns script if it exists and return DDW[] items for the table.
        /// </summary>
        private DDW[] GetTableColumns(string catalog, string schema, string table)
        {
            // Starts empty, so the Lq() test below depends only on blc.Bk().
            gEA<MelmeTro.RSBItem> rows = new gEA<MelmeTro.RSBItem>();

            string script = this.FindScript("sys_tablecolumns");

            if (!LA.Gh(script))
            {
                JAC input = new JAC();
                if (table != null)
                {
                    input.j("TableName", table);
                }
                if (catalog != null)
                {
                    input.j("CatalogName", catalog);
                }
                if (schema != null)
                {
                    input.j("SchemaName", schema);
                }

                // When blc.Bk() is true, the script is skipped and F gets no rows. The result is
                // then an empty array, not null, so u does not fall back to blb.
                if (rows.Lq() == 0 && !blc.Bk())
                {
                    try
                    {
                        rows = y((kY)null, (DJC)null, (DJu)null, 0, script, input, 0, gsg.r);
                    }
                    catch (RSBException ex)
                    {
                        bool caseSensitive = blc.JW(DDP.vf, false);
                        if (caseSensitive && LA.NL("404", ex.GetCode()))
                        {
                            throw hN.n(ex.GetCode(), ex.GetMessage() +
                                "\r\nHint: {0} identifiers are case-sensitive. Please make sure that the catalog, schema, table and procedure names are spelled in the correct case.", ex, gg.I);
                        }
                        else
                        {
                            throw;
                        }
                    }
                }

                // includeHidden is true here, so hidden columns are returned after the visible
                // ones.
                return this.F(table, rows, true);
            }
            else
            {
                // Null tells u that there is no script, which lets blb answer instead.
                return null;
            }
        }

        /// <summary>
        /// Lists the tables returned by the sys_tables script, filtered on catalog, schema and table type.
        /// </summary>
        private DJf[] GetTables(string catalog, string schema, string table, string[] tableTypes)
        {
            string script = this.FindScript("sys_tables");
            if (!LA.Gh(script))
            {
                JAC input = new JAC();
                if (catalog != null)
                {
                    input.j("CatalogName", catalog);
                }
                if (schema != null)
                {
                    input.j("SchemaName", schema);
                }
                if (table != null)
                {
                    input.j("TableName", table);
                }
                if (tableTypes != null)
                {
                    // The requested table types are sent as a List<string>, while the other
                    // filters are single strings.
                    input.j("TableType", new List<string>(tableTypes));
                }

                gEA<MelmeTro.RSBItem> items = null;

                gEA<DJf> tables = new gEA<DJf>();

                // items was just set to null, so the script always runs at this point.
                if (items == null || items.Lq() < 1)
                {
                    try
                    {
                        items = y((kY)null, (DJC)null, (DJu)null, 0, script, input, 0, gsg.r);
                    }
                    catch (RSBException ex)
                    {
                        bool caseSensitive = blc.JW(DDP.vf, false);
                        if (caseSensitive && LA.NL("404", ex.GetCode()))
                        {
                            throw hN.n(ex.GetCode(), ex.GetMessage() +
                                "\r\nHint: {0} identifiers are case-sensitive. Please make sure that the catalog, schema, table and procedure names are spelled in the correct case.", ex, gg.I);
                        }
                        else
                        {
                            throw;
                        }
                    }
                }

                JAC excludedTables = new JAC();

                // Names from the DDP.z list are keyed through LA.jo, so the lookup below compares
                // names in the same LA.jo form.
                foreach (string excluded in blc.jG(DDP.z))
                {
                    excludedTables.j(LA.jo(excluded), true);
                }

                gqT extraProperties = new gqT(null);

                foreach (MelmeTro.RSBItem item in items)
                {
                    string type = item.GetAttr("TableType");

                    // When table types were requested, rows with no TableType or with a type LA.Nj
                    // does not find are skipped. A null tableTypes keeps every row.
                    if (tableTypes != null && (LA.Gh(type) || !LA.Nj(tableTypes, type)))
                    {
                        continue;
                    }

                    string itemCatalog = item.GetAttr("BaseCatalogName"); // Exposed catalog
                    string itemSchema = item.GetAttr("BaseSchemaName"); // Exposed schema
                    string name = item.GetAttr("TableName");
                    string desc = item.GetAttr("Description");

                    bool hidden = LA.LS(item.GetAttr("IsHidden"), false);

                    // Null on either side counts as a match, so rows with no BaseCatalogName or
                    // BaseSchemaName pass any filter.
                    bool catalogMatches = catalog == null || itemCatalog == null || JqD.t(catalog, itemCatalog);
                    bool schemaMatches = schema == null || itemSchema == null || JqD.t(schema, itemSchema);

                    if (catalogMatches && schemaMatches)
                    {
                        // Defaults to true through LA.LS. A table on the excluded list is forced
                        // to false, and a row's own false is kept.
                        bool supportGetDeleted = LA.LS(item.GetAttr("SupportGetDeleted"), true);

                        if (supportGetDeleted)
                        {
                            string key = LA.jo(name);
                            if (excludedTables.ContainsKey(key))
                            {
                                supportGetDeleted = false;
                            }
                        }

                        // Written back to the item before the item is passed to extraProperties.p
                        // below.
                        item.SetAttr("SupportGetDeleted", supportGetDeleted ? "true" : "false");

                        gEA<string> properties = (gEA<string>)extraProperties.p(item);

                        tables.Add(new DJf(this.o(itemCatalog), this.l(itemSchema), name, type, null, desc, hidden, properties));
                    }
                }

                return tables.t(typeof(DJf));
            }

            // Null only when there is no sys_tables script; M uses it as the signal to fall back
            // to blb.
            return null;
        }

        /// <summary>
        /// Runs a CREATE TABLE statement through the sys_tables script.
        /// </summary>
        private Bs CreateTable(DJC sqlCommand)
        {
            gZr statement = sqlCommand.BM();
            string script = this.FindScript("sys_tables");

            if (LA.Gh(script))
            {
                // Returning null sends the whole command to blb in gB.
                return null;
            }
            else
            {
                ghD create = statement.v();
                JAC input = new JAC();
                // The table name and the full statement text are both sent, along with the column
                // lists from AddColumnDefinitions.
                input.j("table", create.uY());
                input.j("query", statement.w());

                AddColumnDefinitions(input, create.x(), false);

                bool skipChecks = false;

                // When blc.WT accepts create, both the methods check and the existence check are
                // skipped.
                if (blc.WT("create"))
                {
                    skipChecks = true;
                }

                if (!skipChecks)
                {
                    // The first item n returns for the script must list post in info:methods,
                    // compared case-insensitively, for CREATE TABLE to proceed.
                    MelmeTro.RSBItem tableInfo = this.n(script, true).EN(0);
                    string methods = tableInfo.GetAttr("info:methods");

                    if (!(methods != null && methods.ToLower().Contains("post")))
                    {
                        throw hN.w("ExecuteException", "The query cannot be executed: [CREATE TABLE] is not supported.");
                    }

                    // Existence is looked up by table name only, with null catalog and schema. A
                    // count above zero means the table exists.
                    gEB existing = blc.R((string)null, (string)null, create.uY());
                    if (existing.c() > 0)
                    {
                        if (create.w())
                        {
                            // When create.w() holds, an existing table yields an empty result set
                            // instead of an error.
                            return new gAT(blc, null).R(new DDW[0], new JAM<JAL>()).Q();
                        }
                        else
                        {
                            throw hN.w("ExecuteException", "The table [{0}] already exists.", create.uY());
                        }
                    }
                }

                // A temporary kX wraps the statement with kind 1. It is run with action code 1 and
                // gsg.J, and the finally block calls run.OM() even if y throws.
                kX run = new kX(blc, new DJC(statement, 1, null, null));
                try
                {
                    this.y(run, run.OE(), null, 0, script, input, 1, gsg.J);

                    return new gAT(blc, null).a(0).Q();
                }
                finally
                {
                    run.OM();
                }
            }
        }

        /// <summary>
        /// Runs a DROP TABLE statement through the sys_tables script.
        /// </summary>
        private Bs DropTable(DJC sqlCommand)
        {
            gZr statement = sqlCommand.BM();
            string script = this.FindScript("sys_tables");

            if (LA.Gh(script))
            {
                // As in CreateTable, null lets gB hand the command to blb.
                return null;
            }
            else
            {
                ghA drop = statement.t();
                JAC input = new JAC();
                input.j("table", drop.uY());
                input.j("query", statement.w());

                bool skipChecks = false;

                // When blc.WT accepts drop, the methods and existence checks are skipped.
                if (blc.WT("drop"))
                {
                    skipChecks = true;
                }

                if (!skipChecks)
                {
                    MelmeTro.RSBItem tableInfo = this.n(script, true).EN(0);
                    string methods = tableInfo.GetAttr("info:methods");

                    // DROP needs delete among the script's info:methods, checked
                    // case-insensitively.
                    if (!(methods != null && methods.ToLower().Contains("delete")))
                    {
                        throw hN.w("ExecuteException", "The query cannot be executed: [DROP TABLE] is not supported.");
                    }

                    DsJ nameParts = drop.uM();
                    // Unlike CreateTable, existence is checked with all three name parts taken
                    // from drop.uM().
                    gEB existing = blc.R(nameParts.S(), nameParts.l(), nameParts.e());
                    if (existing.c() <= 0)
                    {
                        if (drop.i())
                        {
                            // When drop.i() holds, a missing table returns a result built with
                            // a(-1) instead of throwing.
                            return new gAT(blc, null).a(-1).Q();
                        }
                        else
                        {
                            throw hN.w("ExecuteException", "The table [{0}] does not exist.", drop.uY());
                        }
                    }
                }

                kX run = new kX(blc, new DJC(statement, 1, null, null));
                try
                {
                    // Action code 3 is passed to y for the drop; CreateTable uses 1 and AlterTable
                    // uses 2.
                    this.y(run, run.OE(), null, 0, script, input, 3, gsg.J);
                    return new gAT(blc, null).a(0).Q();
                }
                finally
                {
                    run.OM();
                }
            }
        }

        /// <summary>
        /// Runs an ALTER TABLE statement through the sys_tables script.
        /// </summary>
        private Bs AlterTable(DJC sqlCommand)
        {
            gZr statement = sqlCommand.BM();
            string scriptName = "sys_tables.rsd";
            string scriptPath = LA.LL(blc.Bg(), scriptName);

            // Unlike CreateTable and DropTable, the script is located directly: either
            // JAE(path).H() or base.n().c on the name must accept it. The bare name, not a
            // FindScript result, is then passed to n and y.
            if (!new JAE(scriptPath).H() && !base.n().c(scriptName))
            {
                return null;
            }
            else
            {
                gYh alter = statement.oG();
                JAC input = new JAC();
                input.j("table", alter.uY());
                input.j("query", statement.w());

                gIC change = alter.w();
                // Only the three handled change kinds set alteroption. Any other kind sends no
                // alteroption input.
                switch (change.F())
                {
                    case gYY.A:
                        input.j("alteroption", "ADD COLUMN");
                        break;
                    case gYY.B:
                        input.j("alteroption", "ALTER COLUMN");
                        break;
                    case gYY.Z:
                        input.j("alteroption", "DROP COLUMN");
                        break;
                }

                // The third argument is true only for a DROP COLUMN change.
                AddColumnDefinitions(input, change.K(), change.F() == gYY.Z);

                bool skipChecks = false;

                // When blc.WT accepts alter, the methods and existence checks are skipped.
                if (blc.WT("alter"))
                {
                    skipChecks = true;
                }

                if (!skipChecks)
                {
                    MelmeTro.RSBItem tableInfo = this.n(scriptName, true).EN(0);
                    string methods = tableInfo.GetAttr("info:methods");

                    // ALTER needs merge among the script's info:methods, checked
                    // case-insensitively.
                    if (!(methods != null && methods.ToLower().Contains("merge")))
                    {
                        throw hN.w("ExecuteException", "The query cannot be executed: [ALTER TABLE] is not supported.");
                    }

                    DsJ nameParts = alter.uM();
                    gEB existing = blc.R(nameParts.S(), nameParts.l(), nameParts.e());
                    if (existing.c() <= 0)
                    {
                        // When alter.n() holds, a missing table yields an empty result set instead
                        // of an error.
                        if (alter.n())
                        {
                            return new gAT(blc, null).R(new DDW[0], new JAM<JAL>()).Q();
                        }
                        else
                        {
                            throw hN.w("ExecuteException", "The table [{0}] does not exist.", alter.uY());
                        }
                    }
                }

                kX run = new kX(blc, new DJC(statement, 1, null, null));
                try
                {
                    // Action code 2 with gsg.J. The bare script name is passed here, not the
                    // joined path.
                    this.y(run, run.OE(), null, 0, scriptName, input, 2, gsg.J);
                    return new gAT(blc, null).a(0).Q();
                }
                finally
                {
                    run.OM();
                }
            }
        }

        /// <summary>
        /// Writes nine parallel lists with one entry per definition in the same order, so index i
        /// of every list describes the i-th column. Booleans go in as the text true or false. A
        /// null definitions list adds none of these keys.
        /// </summary>
        private static void AddColumnDefinitions(JAC input, gXL<gXN> definitions, bool isDrop)
        {
            if (definitions != null)
            {
                gEA<string> names = new gEA<string>();
                gEA<string> dataTypes = new gEA<string>();
                gEA<string> rsbDataTypes = new gEA<string>();
                gEA<string> isKeyValues = new gEA<string>();
                gEA<string> sizes = new gEA<string>();
                gEA<string> scales = new gEA<string>();
                gEA<string> isNullableValues = new gEA<string>();
                gEA<string> defaults = new gEA<string>();
                gEA<string> autoIncrements = new gEA<string>();

                foreach (gXN definition in definitions)
                {
                    names.Add(definition.s);
                    dataTypes.Add(definition.J);
                    rsbDataTypes.Add(definition.O);
                    isKeyValues.Add(definition.p ? "true" : "false");
                    sizes.Add(definition.g);
                    scales.Add(definition.D);
                    isNullableValues.Add(definition.cbp ? "true" : "false");
                    defaults.Add(definition.V);
                    autoIncrements.Add(definition.cbq);
                }

                input.j("columnname", names);
                input.j("datatype", dataTypes);
                input.j("rsbdatatype", rsbDataTypes);
                input.j("iskey", isKeyValues);
                input.j("columnsize", sizes);
                input.j("scale", scales);
                input.j("isnullable", isNullableValues);
                input.j("columndefault", defaults);
                input.j("autoincrement", autoIncrements);
            }
        }

        /// <summary>
        /// Returns a flat list that alternates name and value, e.g. [Owner, dbo, Kind, view] for
        /// two attributes. An attribute is included only when GetAttr(attr, 0) is non-null.
        /// </summary>
        private static gEA<string> ListAttributes(MelmeTro.RSBItem item)
        {
            string[] names = item.ListAttrs();
            gEA<string> attributes = new gEA<string>();
            foreach (string attr in names)
            {
                if (item.GetAttr(attr, 0) != null)
                {
                    attributes.Add(attr);
                    attributes.Add(item.GetAttr(attr, 0));
                }
            }
            return attributes;
        }

        /// <summary>
        /// Lazy one-time fill of the static list that F hands to gqT. Later calls find it set and
        /// return at once.
        /// </summary>
        private static void InitColumnAttributeNames()
        {
            if (columnAttributeNames == null)
            {
                columnAttributeNames = new string[] { "IsKey", "IsReadOnly", "IsDBGenerated", "IsAutoIncrement", "NumericScale", "ColumnSize", "IsNullable"
                    , "TableName", "IsOwnedByDB", "IsHidden", "ColumnName", "BaseCatalogName", "BaseSchemaName", "Description", "References"
                    , "DataTypeName", "decimal_digits", "scale" };
            }
        }

        private void CreateSchemaFile(string catalog, string schema, string table)
        {
            // The flags from s.Wh() must include hD.I; otherwise the call throws. This throw is
            // outside the try blocks, so it reaches the caller.
            bool supported = (s.Wh() & hD.I) != 0;

            if (!supported)
            {
                throw hN.w("CreateSchema", "The provider does not allow the \"{0}\" operation.", "CREATE SCHEMA");
            }

            string serviceName = "CreateSchema";
            string fileName = table + ".rsd";

            try
            {
                // When gWf.JL reports gWY.cbg for the table, nothing is written. Any exception
                // from this check is ignored and the file is written anyway.
                gWY state = gWf.JL(blc.Bg(), base.n(), table);

                if (state == gWY.cbg)
                {
                    return;
                }
            }
            catch (System.Exception)
            {
            }

            JAC input = new JAC();
            string fileNameKey = "FileName";
            string location = blc.Bg();

            // LA.v is called on the location when LA.Q returns false for it, before the file path
            // is built.
            if (!LA.Q(location))
            {
                LA.v(location);
            }

            input.j("TableName", table);
            // The output path is the location joined with the table name plus .rsd, so two tables
            // with the same name in different schemas target the same file.
            input.j(fileNameKey, LA.LL(location, fileName));

            // The schema is sent only when DDP._f is on, falling back to the schema setting when
            // none was given. The catalog below follows the same rule with DDP._e.
            if (blc.js(DDP._f))
            {
                if (LA.Gh(schema))
                {
                    schema = blc.Wu("schema");
                }
                if (!LA.Gh(schema))
                {
                    input.j("SchemaName", schema);
                }
            }
            if (blc.js(DDP._e))
            {
                if (LA.Gh(catalog))
                {
                    catalog = blc.Wu("catalog");
                }
                if (!LA.Gh(catalog))
                {
                    input.j("CatalogName", catalog);
                }
            }

            try
            {
                // Runs the CreateSchema.rsb service with action code 1 and gsg.J. A failure is
                // logged and not rethrown, so loops that call this method keep going to the next
                // table.
                this.y(null, null, null, 0, serviceName + ".rsb", input, 1, gsg.J);
            }
            catch (System.Exception ex)
            {
                blc.gW(0, qC.X, LA.hx(ex));
            }
        }

        /// <summary>
        /// Writes schema files for all tables and views.
        /// </summary>
        private void GenerateSchemaFiles(string catalog, string schema)
        {
            // Both start as empty arrays, so a failed listing below leaves its loop with nothing
            // to do.
            DJf[] tables = new DJf[0];
            DJf[] views = new DJf[0];

            // Tables and views are listed in separate try blocks. A failure logs through
            // blc.WO().gW and does not stop the other listing.
            try
            {
                Yu options = new Yu();
                // options.m comes from DDP.Wb, defaulting to true, and options.I is false for both
                // listings.
                options.m = blc.JW(DDP.Wb, true);
                options.I = false;
                tables = blc.R(catalog, schema, null, options);
            }
            catch (System.Exception ex)
            {
                blc.WO().gW(0, qC.Q, ex);
            }

            try
            {
                Yu options = new Yu();
                options.m = blc.JW(DDP.Wb, true);
                options.I = false;
                views = blc.j(catalog, schema, null, options);
            }
            catch (System.Exception ex)
            {
                blc.WO().gW(0, qC.Q, ex);
            }

            for (int index = 0; index < tables.Length; index++)
            {
                DJf currentTable = tables[index];

                // Only entries whose v() is accepted by LA.NE against TABLE get a file; the view
                // loop applies the same test with VIEW.
                if (LA.NE("TABLE", currentTable.v()))
                {
                    this.CreateSchemaFile(currentTable.H(), currentTable.b(), currentTable.S());
                }
            }

            for (int index = 0; index < views.Length; index++)
            {
                DJf currentView = views[index];

                if (LA.NE("VIEW", currentView.v()))
                {
                    this.CreateSchemaFile(currentView.H(), currentView.b(), currentView.S());
                }
            }
        }

        #endregion
    }
}
