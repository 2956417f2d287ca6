/*
 * Serves catalog metadata and command execution by combining script files found through a
 * MetadataStore with whatever an optional parentSource reports. .rsd scripts become tables and
 * columns, and .rsb scripts become procedures and parameters. Most connection and transaction
 * calls simply forward to parentSource when one is set. The listing methods first gather entries
 * from the script kinds allowed by GetScriptTypes and turn script rows into records through
 * AddColumns, AddParameters and GetScriptTables, then append or merge the parent's results;
 * GetIndexes and GetScriptTables drop duplicates by lower-cased keys. CreateCommand finds the
 * script for a table through GetScriptInfo, which caches that lookup on the table, and then builds
 * a reader, defers to the parent, or raises an invalid-object error.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;

namespace Archiving
{
    /// <summary>
    /// IRoutineLookup is served only by forwarding to parentSource when that object also implements
    /// it. IColumnResolver answers pseudotable scripts here and otherwise asks the connection's
    /// resolver.
    /// </summary>
    internal class ScriptMetadataProvider : DataProviderBase, IRoutineLookup, IColumnResolver, IProviderHooks
    {
        /// <summary>
        /// Attribute names that AddColumns maps to dedicated ColumnDefinition fields, and so leaves
        /// out of its generic info:* copy. It is shared by all instances and stays null until
        /// InitHandledAttributes fills it.
        /// </summary>
        private static String[] handledAttributes;
        /// <summary>
        /// When true, GetScriptTables and GetStandardTables use the requested cat as the second
        /// choice for a table's catalog. It comes after the script's own catalog value and before
        /// the connection default from connection.gz().
        /// </summary>
        private bool useRequestedCatalog;
        /// <summary>
        /// When true, the requested schema is the second choice for a table's schema in
        /// GetScriptTables and GetStandardTables. It comes after the script's own schema value and
        /// before connection.hm().
        /// </summary>
        private bool useRequestedSchema;

        /// <summary>
        /// Both flags are read from connInfo once here, so the two fields do not follow any later
        /// change to catalog or schema support.
        /// </summary>
        public ScriptMetadataProvider(DbConnection2 connInfo, ConnectionCore dbProject)
            : base(connInfo, dbProject)

        {
            useRequestedCatalog = connInfo.iQ(ContextKey.SupportsCatalogs, false);
            useRequestedSchema = connInfo.iQ(ContextKey.SupportsSchemas, false);
        }

        /// <summary>
        /// With no parentSource the result is true, so a provider backed only by scripts always
        /// counts as connected.
        /// </summary>
        public override bool IsConnected()
        {
            return (parentSource == null) || parentSource.IsConnected();
        }


        /// <summary>
        /// This call forwards to parentSource when one is set and otherwise does nothing. Open,
        /// Close, Commit, SetIsolationLevel, BeginTransaction, Flush and Reset below work the same
        /// way.
        /// </summary>
        public override void SetAutoCommit(bool val)
        {
            if (parentSource != null) parentSource.SetAutoCommit(val);
        }

        public override void Open()
        {
            if (parentSource != null) parentSource.Open();
        }

        public override void Close()
        {
            if (parentSource != null) parentSource.Close();
        }

        public override void Commit()
        {
            if (parentSource != null) parentSource.Commit();
        }

        public override int GetTransactionLevel()
        {
            // This reports the underlying source's level, or -1 when there is none.
            return (parentSource != null) ? parentSource.GetTransactionLevel() : -1;
        }

        public override void SetIsolationLevel(int tran)
        {
            if (parentSource != null) parentSource.SetIsolationLevel(tran);
        }

        public override void Rollback()
        {
        }

        /// <summary>
        /// Only the parent can list these. Without a parent the call fails with an invalid-object
        /// error that names "Catalog".
        /// </summary>
        public override NamedValueSet[] GetProcedures()
        {
            if (parentSource != null)
            {
                return parentSource.GetProcedures();
            }
            else
            {
                throw ErrorFactory3.I(ErrorCode.InvalidObject, "Invalid object name '{0}'.", "Catalog");
            }
        }

        /// <summary>
        /// As with GetProcedures, there is no script-based answer. Without a parent the error names
        /// "Schema".
        /// </summary>
        public override RoutineInfo[] GetTables(String cat)
        {
            if (parentSource != null)
            {
                return parentSource.GetTables(cat);
            }
            else
            {
                throw ErrorFactory3.I(ErrorCode.InvalidObject, "Invalid object name '{0}'.", "Schema");
            }
        }

        /// <summary>
        /// Returns TableInfo records. The parent answers alone only when connection.nV().TT() holds
        /// and a parent exists. In every other case GetScriptTables builds the list and merges the
        /// parent's entries itself.
        /// </summary>
        public override TableInfo[] GetColumns(String cat, String schema, String tblPattern,
            String[] tblTypes)
        {
            if (connection.nV().TT() && parentSource != null)
                return parentSource.GetColumns(cat, schema, tblPattern, tblTypes);
            else
                return GetScriptTables(cat, schema, tblPattern, tblTypes);
        }

        /// <summary>
        /// Returns ColumnDefinition records built from .rsd scripts and merged with the parent's.
        /// With a tblPattern, only the one script named by the pattern is read, and its columns are
        /// returned without consulting the parent. With a null pattern, every .rsd script is
        /// walked, but only when StringUtil.Na finds "Columns" in the connection's MetadataObjects
        /// list (result above -1).
        /// </summary>
        public override ColumnDefinition[] GetIndexes(String cat, String schema, String tblPattern, String colPattern)
        {
            ColumnDefinition[] cols;
            if (connection.nV().TT() && parentSource != null)
                return parentSource.GetIndexes(cat, schema, tblPattern, colPattern);
            // When StringUtil.lS holds for the GenerateSchemaFiles value, or when
            // _ignore_generateschemafiles is set, the value becomes "Never", and the schema writer
            // step below is then skipped.
            String genSchemaFilesString = connection.lv("GenerateSchemaFiles");
            bool ignoregenerateSchemaFiles = connection.il("_ignore_generateschemafiles", false);
            if (StringUtil.lS(genSchemaFilesString) || ignoregenerateSchemaFiles)
                genSchemaFilesString = "Never";
            bool isOverrideDiscovery = false;
            // When the setting is not "Never" and the schema writer's Wi() is non-null, dz() is
            // called here. isOverrideDiscovery then makes the finally block call Wm(), so the two
            // calls stay paired even if the try block returns or throws.
            if (!StringUtil.NS("Never", genSchemaFilesString) && GetSchemaWriter().Wi() != null)
            {
                GetSchemaWriter().dz();
                isOverrideDiscovery = true;
            }
            String rsdCatalog = null;
            String rsdSchema = null;
            ItemList2<ColumnDefinition> rsdCols = null;
            KeyedStore<String, ColumnDefinition> colKeys = null;
            try
            {
                // The script types are computed once and limit every lookup in both branches.
                int tranTypes = GetScriptTypes();
                if (tblPattern == null)
                {
                    if (StringUtil.Na((String[])connection.Sm(ContextKey.MetadataObjects), "Columns") > -1)
                    {
                        MetadataStore c = GetQueryRunner();
                        rsdCols = new ItemList2<ColumnDefinition>();
                        ItemList2<IConfigSource> a = c.K();
                        foreach (IConfigSource s in a)
                        {
                            String rsName = s.pi("rsb:filename");
                            if (!StringUtil.dF(rsName, ".rsd", true))
                                continue;
                            RequestInfo2 si = c.X(rsName, tranTypes);
                            // A script is dropped if it does not resolve for the enabled types, or
                            // if IsInternal finds the internal marker in its category. Below, it
                            // is also dropped if it has no rows or if its first row's
                            // other:isinternal value passes StringUtil.NR.
                            if (si == null || IsInternal(si))
                                continue;

                            ItemList2<IConfigSource> svv = c.I(si);
                            if (svv == null || svv.GetLength() <= 0)
                                continue;
                            if (StringUtil.NR(svv.GetItem(0).pi("other:isinternal"), false))
                                continue;
                            // The first row supplies the script's catalog, schema and table name.
                            // The test below keeps the script only if, for both catalog and
                            // schema, StringUtil.lS holds for the requested value or the script's
                            // value, or StringUtil.Nu holds for the pair.
                            rsdCatalog = svv.GetItem(0).pi("other:catalog");
                            rsdSchema = svv.GetItem(0).pi("other:schema");
                            String opName = svv.GetItem(0).pi("info:name");
                            if (!(StringUtil.lS(cat) || StringUtil.lS(rsdCatalog) || StringUtil.Nu(cat, rsdCatalog))
                                || !(StringUtil.lS(schema) || StringUtil.lS(rsdSchema) || StringUtil.Nu(schema, rsdSchema)))
                                continue;
                            // AddColumns appends to the shared rsdCols list, so that list grows
                            // across scripts.
                            AddColumns(rsdCatalog, rsdSchema, opName, svv, rsdCols);

                            if (rsdCols.GetLength() <= 0)
                                continue;
                            // colKeys is rebuilt from the whole accumulated list after each script
                            // once any column exists. After the loop it therefore holds the key of
                            // every script column, and it stays null only when no column was
                            // collected.
                            colKeys = new KeyedStore<String, ColumnDefinition>();
                            foreach (ColumnDefinition col in rsdCols)
                                colKeys.e(GetColumnKey(col), col);
                        }
                    }
                }
                else
                {
                    // With a pattern, only one script is looked up: the one named by tblPattern,
                    // "." and "rsd", as in Orders.rsd for a pattern of Orders.
                    HtmlWriter path = new HtmlWriter();
                    path.pF(tblPattern).pF(".").pF("rsd");
                    MetadataStore c = GetQueryRunner();
                    RequestInfo2 a = c.X(path.ToString(), tranTypes);
                    if (a != null && !IsInternal(a))
                    {
                        ItemList2<IConfigSource> svv = c.I(a);
                        if (svv != null && svv.GetLength() > 0)
                        {
                            if (!StringUtil.NR(svv.GetItem(0).pi("other:isinternal"), false))
                            {
                                rsdCatalog = svv.GetItem(0).pi("other:catalog");
                                rsdSchema = svv.GetItem(0).pi("other:schema");
                                // Unlike the pattern-free branch, a script schema for which
                                // StringUtil.lS holds is replaced by the requested schema. That
                                // replacement is used both in the test and in the returned
                                // columns.
                                if (StringUtil.lS(rsdSchema))
                                    rsdSchema = schema;
                                if ((StringUtil.lS(cat) || StringUtil.lS(rsdCatalog) || StringUtil.Nu(cat, rsdCatalog))
                                    && (StringUtil.lS(schema) || StringUtil.lS(rsdSchema) || StringUtil.Nu(schema, rsdSchema)))
                                {
                                    ItemList2<ColumnDefinition> sv = new ItemList2<ColumnDefinition>();
                                    AddColumns(rsdCatalog, rsdSchema, tblPattern, svv, sv);
                                    // This early return skips the parent merge below. The finally
                                    // block still runs before the method exits.
                                    return sv.ToArray();
                                }
                            }
                        }
                    }
                }
            }
            finally
            {
                if (isOverrideDiscovery)
                    GetSchemaWriter().Wm();
            }

            // Reached when no pattern script returned early. The parent's columns are fetched
            // whenever a parent exists.
            cols = null;
            if (parentSource != null)
                cols = parentSource.GetIndexes(cat, schema, tblPattern, colPattern);
            if (rsdCols != null && rsdCols.GetLength() > 0)
            {
                // Script columns come first and take precedence: a parent column is appended only
                // when its GetColumnKey value is not already in colKeys. If colKeys is null, every
                // parent column is appended.
                if (cols != null && cols.Length > 0)
                {
                    foreach (ColumnDefinition col in cols)
                    {
                        if (colKeys != null)
                        {
                            if (!colKeys.ContainsKey(GetColumnKey(col)))
                                rsdCols.Add(col);
                        }
                        else
                        {
                            rsdCols.Add(col);
                        }
                    }
                }
                return rsdCols.ToArray();
            }
            else
            {
                // With no script columns, the parent's array is returned unchanged, or an empty
                // array when there is no parent.
                return cols == null ? new ColumnDefinition[0] : cols;
            }
        }


        /// <summary>
        /// Keys, views and privilege lists come only from the parent. The fallbacks differ:
        /// GetPrimaryKeys and GetForeignKeys return null, while GetViews, GetColumnPrivileges and
        /// GetSpecialColumns return empty arrays.
        /// </summary>
        public override KeyInfo[] GetPrimaryKeys(String cat, String schema, String unusedPattern)
        {
            return (parentSource != null) ? parentSource.GetPrimaryKeys(cat, schema, unusedPattern) : null;
        }

        public override ColumnMetadata2[] GetForeignKeys(String cat, String schema, String tblPattern, int ukOrFk)
        {
            return (parentSource != null) ? parentSource.GetForeignKeys(cat, schema, tblPattern, ukOrFk) : null;
        }

        public override TableSchema[] GetViews(String cat, String schema, String tblPattern)
        {
            return (parentSource != null) ? parentSource.GetViews(cat, schema, tblPattern) : new TableSchema[0];
        }

        /// <summary>
        /// Lists .rsb scripts as PROCEDURE entries, then appends the parent's entries without any
        /// duplicate check. The script part runs only when options.ha().A() is false.
        /// </summary>
        public override ProcedureInfo[] GetProcedureColumns(String cat, String schema, String procPattern)
        {
            ItemList2<ProcedureInfo> v;
            ProcedureCollection procs = new ProcedureCollection();
            RoutineInfo[] coln = null;
            if (!options.ha().A())
            {
                MetadataStore connInfo = GetQueryRunner();
                ItemList2<IConfigSource> dscripts = connInfo.K();
                int tranTypes = GetScriptTypes();
                // When fh is set and StringUtil.lS holds for neither cat nor schema, each script
                // yields one entry under the requested catalog and schema. Otherwise it yields one
                // entry for each pair returned by GetSchemas.
                bool fh = connection.iQ(ContextKey.ExpandProceduresBySchema, false);
                foreach (IConfigSource si in dscripts)
                {
                    String rsName = si.pi("rsb:filename");
                    if (!StringUtil.dF(rsName, ".rsb", true))
                        continue;

                    RequestInfo2 lastLocSi = connInfo.X(rsName, tranTypes);
                    if (lastLocSi == null)
                        continue;
                    ScriptDefinition mss = connInfo.t(lastLocSi).czj.I();
                    if (mss == null)
                        continue;
                    String procName;
                    // Scripts at rank MetadataStore.bxk are named by their definition's daf with
                    // spaces removed. Other scripts take the file name without extension, so
                    // Orders.rsb gives Orders.
                    if (MetadataStore.bxk == lastLocSi.Rank)
                    {
                        procName = mss.daf.Replace(" ", "");
                    }
                    else
                    {
                        procName = GetScriptName(rsName);
                    }
                    bool hi = IsHidden(mss);
                    ItemList2<String> col = new ItemList2<String>();
                    // Every script entry carries IsEvdeFenProvided=true. StoredProcedureType is
                    // added only when GetScriptAttribute finds that attribute on the definition.
                    DataProviderBase.AddKeyValue(col, "IsEvdeFenProvided", "true");
                    String spType = GetScriptAttribute(mss, "StoredProcedureType");
                    if (!StringUtil.lS(spType))
                    {
                        DataProviderBase.AddKeyValue(col, "StoredProcedureType", spType);
                    }
                    ItemList2<IConfigSource> msp = connInfo.I(lastLocSi);
                    // WildcardOutput is set by the first row whose type is null or fails
                    // StringHelper.w(tp, "summary") and whose info:name is "*"; that row also ends
                    // the scan.
                    foreach (IConfigSource p in msp)
                    {
                        String tp = p.pi("info:type");
                        if ((tp == null) || (!StringHelper.w(tp, "summary")))
                        {
                            if ("*".Equals(p.pi("info:name")))
                            {
                                DataProviderBase.AddKeyValue(col, "WildcardOutput", "true");
                                break;
                            }
                        }
                    }
                    // A procedure that fails the name pattern is dropped in both branches below.
                    bool hascode = true;
                    if (procPattern != null)
                    {
                        if (!StringUtil.Nu(procPattern, procName))
                        {
                            hascode = false;
                        }
                    }

                    // The definition's daq goes into each ProcedureInfo, or null when
                    // StringUtil.lS holds for it.
                    String ss = StringUtil.lS(mss.daq) ? null
                                    : mss.daq;
                    if (fh && !StringUtil.lS(cat) && !StringUtil.lS(schema))
                    {
                        if (hascode)
                            procs.e(new ProcedureInfo(cat, schema, procName,
                                    "PROCEDURE", hi, ss, col));
                    }
                    else
                    {
                        // GetSchemas runs only for the first script that needs it, and its pairs
                        // are reused for every later script in this call.
                        if (coln == null)
                        {
                            coln = GetSchemas(cat, schema);
                        }

                        foreach (RoutineInfo cc in coln)
                        {
                            String reqCat = cc.QN();
                            String reqSchema = cc.QQ();
                            if (hascode)
                            {
                                procs.e(new ProcedureInfo(reqCat, reqSchema,
                                procName, "PROCEDURE", hi, ss, col));
                            }
                        }
                    }
                }
                procs.e();
            }

            v = procs.w();
            // The parent is asked even when the script listing above was skipped.
            if (parentSource != null)
            {
                ProcedureInfo[] bfv = parentSource.GetProcedureColumns(cat, schema, procPattern);
                if (bfv != null)
                {
                    foreach (ProcedureInfo fvv in bfv)
                    {
                        v.Add(fvv);
                    }
                }
            }
            ProcedureInfo[] a = v.ToTypedArray(typeof(ProcedureInfo));
            return a;
        }

        /// <summary>
        /// Returns parameter records for .rsb scripts, built by AddParameters. A procPattern
        /// accepted by MetadataHelpers.IsReservedSystemTable is first looked up among
        /// MetadataStore.bxk scripts only, and a hit returns just that script's parameters.
        /// </summary>
        public override ParameterInfo2[] GetTablePrivileges(String cat, String schema, String procPattern)
        {
            ItemList2<IConfigSource> acq = null;
            ItemList2<ParameterInfo2> fvv = new ItemList2<ParameterInfo2>();

            MetadataStore connInfo = GetQueryRunner();

            if (MetadataHelpers.IsReservedSystemTable(procPattern))
            {
                HtmlWriter path = new HtmlWriter().pF(procPattern).pF(".").pF("rsb");
                RequestInfo2 si = connInfo.X(path.ToString(), MetadataStore.bxk);
                if (si != null)
                {
                    acq = connInfo.I(si);
                    if (acq != null)
                    {
                        AddParameters(cat, schema, procPattern, acq, fvv);
                        return fvv.ToTypedArray(typeof(ParameterInfo2));
                    }
                }
            }

            int tranTypes = GetScriptTypes();

            // With no pattern, each visible .rsb script is expanded once per catalog and schema
            // pair. GetSchemas is called again for every script here, unlike in
            // GetProcedureColumns.
            if (procPattern == null)
            {
                ItemList2<IConfigSource> lastLocScripts = connInfo.K();
                foreach (IConfigSource s in lastLocScripts)
                {
                    String rsName = s.pi("rsb:filename");
                    if (!StringUtil.dF(rsName, ".rsb", true))
                        continue;
                    RequestInfo2 si = connInfo.X(rsName, tranTypes);
                    if (si != null)
                    {
                        ScriptDefinition o = connInfo.t(si).czj.I();
                        // A script with no definition gets an empty name; the IsHidden check below
                        // is skipped for it, since that check reads the definition's attributes.
                        String procName = (o != null) ? o.daf : "";

                        // Naming follows GetProcedureColumns: rank bxk uses the definition name
                        // without spaces, and other ranks use the file name without extension. A
                        // script with no definition at rank bxk keeps the empty name.
                        if (MetadataStore.bxk == si.Rank)
                        {
                            procName = procName.Replace(" ", "");
                        }
                        else
                        {
                            procName = GetScriptName(rsName);
                        }
                        if (o != null && IsHidden(o))
                            continue;

                        acq = connInfo.I(si);
                        RoutineInfo[] lc = GetSchemas(cat, schema);
                        if (acq != null)
                        {
                            foreach (RoutineInfo cc in lc)
                            {
                                String reqCat = cc.QN();
                                String reqSchema = cc.QQ();
                                AddParameters(reqCat, reqSchema, procName, acq, fvv);
                            }
                        }
                    }
                }
            }
            else
            {
                // A named script returns only its own parameters, under the requested catalog and
                // schema; the parent is not consulted.
                HtmlWriter path = new HtmlWriter().pF(procPattern).pF(".").pF("rsb");
                RequestInfo2 si = connInfo.X(path.ToString(), tranTypes);
                if (si != null)
                {
                    acq = connInfo.I(si);
                    if (acq != null)
                    {
                        AddParameters(cat, schema, procPattern, acq, fvv);
                        return fvv.ToArray();
                    }
                }
            }

            // Local parameters come first, and parent parameters are appended without a duplicate
            // check. With no local parameters, the parent's array is returned, or an empty one
            // when there is no parent.
            ParameterInfo2[] v = null;
            if (parentSource != null)
                v = parentSource.GetTablePrivileges(cat, schema, procPattern);
            if (fvv != null && fvv.GetLength() > 0)
            {
                if (v != null && v.Length > 0)
                {
                    foreach (ParameterInfo2 fv in v)
                    {
                        fvv.Add(fv);
                    }
                }
                return fvv.ToTypedArray(typeof(ParameterInfo2));
            }
            else
            {
                return v == null ? new ParameterInfo2[0] : v;
            }
        }

        public override ProcedureInfo[] GetColumnPrivileges(String cat, String schema, String pkTable)
        {
            return (parentSource != null) ? parentSource.GetColumnPrivileges(cat, schema, pkTable) : new ProcedureInfo[0];
        }

        public override ParameterInfo2[] GetSpecialColumns(String cat, String schema, String pkTable)
        {
            return (parentSource != null) ? parentSource.GetSpecialColumns(cat, schema, pkTable) : new ParameterInfo2[0];
        }

        /// <summary>
        /// Runs a command against a script when GetScriptInfo finds one for the command's table.
        /// Otherwise the command goes to the parent, or an invalid-object error is raised.
        /// </summary>
        public override CacheReader CreateCommand(QueryRequest cmd, CommandParameterList pd, int cmdtype)
        {
            PlanOwner table = cmd.kk();
            SqlStatement props = table.O();

            // When ArgumentChecks.e(cmdtype) is false and AllowUserVariables is not enabled,
            // ConnectionFactory3.r is applied to the statement and parameters before any script
            // lookup.
            if (!ArgumentChecks.e(cmdtype))
            {
                if (!connection.il("AllowUserVariables", false))
                    ConnectionFactory3.r(props, pd, connection.hl());
            }

            IConfigSource acq = GetScriptInfo(table);
            if (acq != null)
            {
                // The flags from GetHttpMethodFlags are passed with the statement to ValidateDml
                // before the script type is considered.
                int rk = GetHttpMethodFlags(acq);
                ValidateDml(props, rk);
                String scriptType = acq.pi("info:scripttype");
                bool reg = true;
                // An .rsd script that carries rsb:methods, set by BuildScriptInfo, gets no reader
                // here. Its set: entries are copied into the table's store under the text after
                // the first colon, so "set:rows" is stored as "rows". Entries with several values
                // are stored as a string array.
                if (StringUtil.Nu("rsd", scriptType))
                {
                    if (!StringUtil.lS(acq.pi("rsb:methods")))
                    {
                        try
                        {
                            KeyedStore<String, Object> c = table.L();
                            foreach (String si in acq.ph("set:*"))
                            {
                                String rp = si;
                                int k = si.IndexOf(":");
                                if (k != -1)
                                {
                                    rp = si.Substring(k + 1);
                                }
                                Object v;
                                int sl = acq.pg(si);
                                if (sl > 1)
                                {
                                    String[] tz = new String[sl];
                                    for (int ii = 0; ii < sl; ii++)
                                    {
                                        tz[ii] = acq.ST(si, ii);
                                    }
                                    v = tz;
                                }
                                else
                                {
                                    v = acq.pi(si);
                                }
                                c.e(rp, v);
                            }
                        }
                        catch (Exception)
                        {
                            // do nothing - this is supplementary metadata
                        }
                        // With reg false the method moves on to the parent fallback. Because acq
                        // is non-null, the final invalid-table error cannot fire, and the result
                        // can be null.
                        reg = false;
                    }
                }

                if (reg)
                {
                    ConnectionSettings qpv;
                    // Parameter settings are chosen in this order. First, an empty
                    // ConnectionSettings when ConnectionFactory3.L holds and ConnectionFactory3.G
                    // does not. Next, when table.q() is 4 or the statement is a command,
                    // BuildParameters with the input parameters of an IProcedureAware command
                    // backed by a StoredProcedureStatement. Otherwise, a CommandParameterBuilder
                    // result.
                    if (ConnectionFactory3.L(connection, table) && !ConnectionFactory3.G(table, connection))
                    {
                        qpv = new ConnectionSettings();
                    }
                    else if (table.q() == 4 || props.IsCommand())
                    {
                        ParameterCollection2 col3 = null;
                        if (cmd is IProcedureAware)
                        {
                            IProcedureAware eq = (IProcedureAware)cmd;
                            CacheStatementBase qpb = eq.w();
                            if (qpb != null && qpb is StoredProcedureStatement)
                            {
                                col3 = ((StoredProcedureStatement)qpb).GetInputParameters();
                            }
                        }
                        qpv = BuildParameters(table, pd, col3);
                    }
                    else
                    {
                        CommandParameterBuilder lv1 = null;
                        // Both branches create the same builder. Only the default path calls
                        // SetSkipEmptyValues(true), so IncludeEmptyParameters is what keeps empty
                        // values in.
                        if (connection.iQ(ContextKey.IncludeEmptyParameters, false))
                            lv1 = new CommandParameterBuilder(connection);
                        else
                        {
                            lv1 = new CommandParameterBuilder(connection);
                            lv1.SetSkipEmptyValues(true);
                        }
                        qpv = lv1.BuildParameters(table, pd);
                    }

                    // The reader is given the script path stored by GetScriptInfo, such as
                    // Orders.rsb.
                    return CreateReader(cmd, table, pd, cmdtype,
                        acq.pi("info:scriptname"),
                        qpv);
                }
            }

            if (parentSource != null)
            {
                return parentSource.CreateCommand(cmd, pd, cmdtype);
            }
            // Without a parent, a table for which ConnectionFactory3.G holds raises a
            // stored-procedure error when connection.iQ returns true for
            // ValidateStoredProcedureParameters. That call receives the il setting of the same
            // name as its second argument.
            if (ConnectionFactory3.G(table, connection) && connection.iQ(ContextKey.ValidateStoredProcedureParameters, connection.il("ValidateStoredProcedureParameters", false)))
            {
                int tabtype = table.q();
                String ns = DataProviderBase.GetCallerName(table, tabtype);
                throw ErrorFactory3.I(ErrorCode.InvalidObject, "<{0}> is not a valid stored procedure.", ns);
            }
            // With no script and no parent the table is rejected. The message names the table
            // unless StringUtil.lS holds for the caller name.
            if (acq == null)
            {
                String ns = DataProviderBase.GetCallerName(table, table.q());
                if (StringUtil.lS(ns))
                    throw ErrorFactory3.I(ErrorCode.InvalidObject, "The table is invalid.");
                throw ErrorFactory3.I(ErrorCode.InvalidObject, "<{0}> is not a valid table.", ns);
            }
            return null;
        }


        public override void BeginTransaction()
        {
            if (parentSource != null) parentSource.BeginTransaction();
        }

        public override void Flush()
        {
            if (parentSource != null) parentSource.Flush();
        }

        public override void Reset()
        {
            if (parentSource != null) parentSource.Reset();
        }

        /// <summary>
        /// A script whose other:ispseudotable value passes StringUtil.NR gets a default plan
        /// without asking the connection's resolver.
        /// </summary>
        public IPlanTree ResolveTable(QueryRequest eq)
        {
            IConfigSource acq = GetScriptInfo(eq.kk());
            if (acq != null && StringUtil.NR(acq.pi("other:ispseudotable"), false))
            {
                return new ikW(PlanKind.Default);
            }
            IColumnResolver resolver = connection.hQ();
            // Like ResolveDefault, a missing resolver gives a default plan.
            return (resolver != null) ? resolver.ResolveTable(eq) : new ikW(PlanKind.Default);
        }

        public IPlanTree ResolveDefault(PlanOwner table)
        {
            IColumnResolver resolver = connection.hQ();
            return (resolver != null) ? resolver.ResolveDefault(table) : new ikW(PlanKind.Default);
        }

        /// <summary>
        /// These three lookups work only when parentSource also implements IRoutineLookup.
        /// Otherwise the two finders return null and RemoveRoutine does nothing.
        /// </summary>
        public CacheReader FindRoutine(String cmdText)
        {
            return (parentSource is IRoutineLookup) ? ((IRoutineLookup)parentSource).FindRoutine(cmdText) : null;
        }

        public CacheReader FindRoutineByName(String storedProc)
        {
            return (parentSource is IRoutineLookup) ? ((IRoutineLookup)parentSource).FindRoutineByName(storedProc) : null;
        }

        public void RemoveRoutine(String typedPreviewQuery)
        {
            if (parentSource is IRoutineLookup)
                ((IRoutineLookup)parentSource).RemoveRoutine(typedPreviewQuery);
        }

        public void OnTableLoaded(TableInfo s)
        { }

        public void OnColumnsLoaded(ObjectName d, ColumnDefinition[] cols)
        { }

        /// <summary>
        /// Runs the ClearCache.rsb script at rank MetadataStore.bxk, if one resolves, with a new
        /// ConnectionSettings and BatchCollector. When no such script exists, nothing happens.
        /// </summary>
        public void ClearCache()
        {
            MetadataStore connInfo = GetQueryRunner();
            RequestInfo2 sv = connInfo.X("ClearCache.rsb", MetadataStore.bxk);
            if (sv != null)
            {
                ConnectionSettings ctx = new ConnectionSettings();
                BatchCollector dbInfo = new BatchCollector();
                IConnectionContext pxn = connInfo.t(PlanBuilder.hz("ClearCache", ctx), dbInfo);
                connInfo.M(pxn, sv);
            }
        }

        public void Reload()
        {
        }
        public void OnScriptLoaded(ObjectName d)
        {  }

        /// <summary>
        /// This version returns null, which makes GetScriptInfo fall back to
        /// DataProviderBase.GetCallerName. A subclass can return another script name for a
        /// statement node.
        /// </summary>
        protected internal virtual String GetScriptText(ObjectName d)
        {
            String rk = null;
            return rk;
        }

        /// <summary>
        /// A plain substring test on Category: only the exact text other:isinternal="true" counts.
        /// A Category for which StringUtil.lS holds is never internal.
        /// </summary>
        private bool IsInternal(RequestInfo2 s)
        {
            if (StringUtil.lS(s.Category))
            {
                return false;
            }
            else
            {
                return s.Category.Contains(
                "other:isinternal=\"true\"");
            }
        }

        private IConfigSource GetScriptInfo(PlanOwner table)
        {
            IConfigSource a = null;
            // Read script, set into scriptinfo parameter
            KeyedStore<String, Object> c = table.L();
            if (c != null && c.ContainsKey("@scriptinfo"))
            {
                a = (IConfigSource)c.e("@scriptinfo");
            }
            else
            {
                SqlStatement props = table.O();
                int tabtype = table.q();
                String scriptData = null;
                if (props.GetNode() != null)
                {
                    scriptData = GetScriptText(props.GetNode().NN());
                }
                String name = scriptData == null ? DataProviderBase.GetCallerName(table, tabtype) : scriptData;
                // A table of type 1 that is not a command maps to an .rsd script, and anything
                // else maps to .rsb. For example, caller name Orders with type 1 gives Orders.rsd,
                // and with type 4 gives Orders.rsb.
                bool view = tabtype == 1 && !props.IsCommand();
                String path = name + "." + (view ? "rsd" : "rsb");
                MetadataStore connInfo = GetQueryRunner();
                RequestInfo2 sv = connInfo.X(path, GetScriptTypes());
                if (sv != null)
                {
                    if (view)
                    {
                        ScriptBlock iq = connInfo.t(sv);
                        if (iq != null)
                        {
                            // Only .rsd scripts have their definition and set: entries copied by
                            // BuildScriptInfo. For .rsb scripts, a new IConfigSource from
                            // ConnectionFactory2.CreateConnection is used instead, and only the
                            // two info: values below are added to it.
                            a = BuildScriptInfo(iq);
                        }
                    }
                    else
                    {
                        a = ConnectionFactory2.CreateConnection();
                    }
                }
                if (a != null)
                {
                    // info:scriptname and info:scripttype are what CreateCommand later reads to
                    // pick the reader's path and to test for the .rsd type.
                    a.Sl("info:scriptname", path);
                    a.Sl("info:scripttype", view ? "rsd" : "rsb");
                    if (c == null)
                    {
                        c = new KeyedStore<String, Object>();
                        table.w(c);
                    }
                    c.e("@scriptinfo", a);
                }
            }
            return a;
        }

        /// <summary>
        /// Turns a script's rows into ColumnDefinition entries appended to s. Entries are numbered
        /// from 0 in the order they are added, and skipped rows take no number.
        /// </summary>
        private void AddColumns(String cat, String schem, String tableName,
          ItemList2<IConfigSource> msv, ItemList2<ColumnDefinition> s)
        {
            int ii = 0;
            int version = -1;
            bool norm = connection.il("Normalizeschema", false);
            ITypeMapping connInfo = connection.ku();
            for (int i = 0; i < msv.GetLength(); i++)
            {
                String isArray = "false";
                IConfigSource row = msv.GetItem(i);
                bool pseudoWithRows = false;
                // Row types are handled as follows. SUMMARY records the version and is skipped.
                // OUTPUT and DATA become ordinary columns. INPUT becomes a column marked
                // IsPseudoColumn. Any other type is skipped.
                String rowType = row.pi("info:type").ToUpper();
                if (rowType.Equals("SUMMARY"))
                {
                    // The version is always read from the first row's other:version, whichever row
                    // is the summary, with -1 as the fallback passed to StringUtil.Nc. It only
                    // affects rows that come after the summary.
                    version = StringUtil.Nc(msv.GetItem(0).pi("other:version"), -1);
                    continue;
                }
                else if (rowType.Equals("OUTPUT") ||
                    rowType.Equals("DATA"))
                {
                }
                else if (rowType.Equals("INPUT"))
                {
                    pseudoWithRows = true;
                }
                else
                {
                    continue;
                }

                String orgName = row.pi("info:name");
                // A row passing StringHelper.w(orgName, "rows@next") is skipped. A name ending in
                // # marks an array column, and StringHelper.b is applied to drop that last
                // character.
                if (StringHelper.w(orgName, "rows@next"))
                {
                    continue;
                }
                else if (orgName.EndsWith("#"))
                {
                    orgName = StringHelper.b(orgName, 0, orgName.Length - 1);
                    isArray = "true";
                }

                String aryType = row.pi("info:datatype");
                if (StringUtil.lS(aryType))
                    aryType = "string";
                String rf = row.pi("info:references");
                bool isReferenced = !StringUtil.lS(rf);

                bool unknownKey = StringUtil.NR(row.pi("info:iskey"), false);

                bool readOnly = StringUtil.NR(row.pi("info:isreadonly"), false);
                // The fallback passed for info:isnullable is the opposite of iskey. As a result,
                // key columns and other columns start from different nullability when the
                // attribute is absent.
                bool nullable = StringUtil.NR(row.pi("info:isnullable"), !unknownKey);
                bool autoinc = StringUtil.NR(row.pi("info:isdbgenerated"), false);
                String remarks = row.pi("info:description");
                if (remarks == null || remarks.Length <= 0)
                {
                    remarks = orgName;
                }

                int p = 0; int sc = 0;

                String tns = base.FilterIgnoredTypes(aryType);
                String colSizeStr = row.pi("info:columnsize");
                // A longvarchar column takes base.defaultLongVarCharSize. Otherwise
                // info:columnsize is read with -1 as the fallback, and a null value gives -1
                // directly.
                int columnSize = StringUtil.Nu("longvarchar", aryType) ? base.defaultLongVarCharSize
                  : ((colSizeStr == null) ? -1 : StringUtil.Nc(colSizeStr, -1));
                int tyi, aty;
                ColumnMetadata cpv;
                // When FilterIgnoredTypes returns null, the size data is still computed from the
                // declared type. The column is then reported as a string: code 16, precision and
                // scale 0, and aty from connInfo.WJ.
                if (tns == null)
                {
                    tyi = MetadataHelpers.GetDataTypeCode(aryType);
                    try
                    {
                        // A summary version of 20 or more selects connInfo.c for the size data,
                        // and older versions use connInfo.e. Any failure is rethrown, wrapped with
                        // ErrorCode.InvalidObject.
                        if (version >= 20)
                        {
                            cpv = connInfo.c(tyi, columnSize,
                            row.pi("info:precision"), row.pi("info:scale"),
                            unknownKey || isReferenced);
                        }
                        else
                        {
                            cpv = connInfo.e(tyi, columnSize,
                            row.pi("info:precision"), row.pi("info:scale"),
                            unknownKey || isReferenced);
                        }
                    }
                    catch (System.Exception e)
                    {
                        throw ExceptionFactory.WrapWithOption(e, ErrorCode.InvalidObject);
                    }
                    aty = connInfo.WJ(tyi, cpv.d,
                            unknownKey || isReferenced);
                    p = 0;
                    sc = 0;
                    tns = "string";
                    tyi = 16;
                }
                else
                {
                    tyi = MetadataHelpers.GetDataTypeCode(tns);
                    try
                    {
                        if (version >= 20)
                        {
                            cpv = connInfo.c(tyi, columnSize,
                            row.pi("info:precision"), row.pi("info:scale"),
                            unknownKey || isReferenced);
                        }
                        else
                        {
                            cpv = connInfo.e(tyi, columnSize,
                                row.pi("info:precision"), row.pi("info:scale"),
                                unknownKey || isReferenced);
                        }
                    }
                    catch (System.Exception e)
                    {
                        throw ExceptionFactory.WrapWithOption(e, ErrorCode.InvalidObject);
                    }
                    aty = cpv.d;
                    p = cpv.W;
                    sc = cpv.i;
                }

                // With Normalizeschema on, a row is dropped unless StringUtil.lS or
                // StringUtil.NR(av, true) holds for its info:normalized value.
                if (norm)
                {
                    String av = row.pi("info:normalized");
                    if (!(StringUtil.lS(av) || StringUtil.NR(av, true)))
                        continue;
                }

                // When connection.dn() is true the name is upper-cased, after the array marker has
                // been handled.
                if (connection.dn())
                    orgName = orgName.ToUpper();

                ItemList2<String> col = new ItemList2<String>();
                DataProviderBase.AddKeyValue(col, "IsArray", isArray);
                DataProviderBase.AddKeyValue(col, "info:type", rowType);
                if (pseudoWithRows)
                {
                    DataProviderBase.AddKeyValue(col, "IsPseudoColumn", "true");
                }
                String colother = row.pi("info:other");
                if (colother != null)
                {
                    DataProviderBase.AddKeyValue(col, "other", colother);
                }
                String colalias = row.pi("info:alias");
                if (colalias != null)
                {
                    DataProviderBase.AddKeyValue(col, "alias", colalias);
                }
                String colreq = row.pi("info:required");
                if (colreq != null)
                {
                    DataProviderBase.AddKeyValue(col, "required", colreq);
                }

                // The handled list must be filled before IsHandledAttribute reads it. Every other
                // info: attribute is copied under its full name, with multiple values joined by
                // commas. info:alias, info:required and info:other are not in that list, so they
                // appear both under the short keys above and under their info: names.
                InitHandledAttributes();
                String[] infoKeys = row.ph("info:*");
                for (int ic = 0; ic < infoKeys.Length; ic++)
                {
                    if (IsHandledAttribute(infoKeys[ic]))
                    { // skip
                        continue;
                    }
                    int jp = row.pg(infoKeys[ic]);
                    String ms;
                    if (jp > 1)
                    {
                        HtmlWriter msb = new HtmlWriter();
                        for (int jj = 0; jj < jp; jj++)
                        {
                            if (msb.al() > 0)
                                msb.pF(",");
                            msb.pF(row.ST(infoKeys[ic], jj));
                        }
                        ms = msb.ToString();
                    }
                    else
                    {
                        ms = row.pi(infoKeys[ic]);
                    }
                    DataProviderBase.AddKeyValue(col, infoKeys[ic], ms);
                }
                String[] otherKeys = row.ph("other:*");
                for (int ic = 0; ic < otherKeys.Length; ic++)
                {
                    DataProviderBase.AddKeyValue(col, otherKeys[ic], row.pi(otherKeys[ic]));
                }

                // Filling cat and schem reassigns the parameters, so the defaults from
                // connection.gz() and connection.hm() carry over to every later row.
                if (StringUtil.lS(cat))
                {
                    cat = connection.gz();
                }
                if (StringUtil.lS(schem))
                {
                    schem = connection.hm();
                }
                int isid = MetadataHelpers.GetBinaryFormat(tns);
                // The flag built from ihk equals readOnly for key columns and is false for all
                // others.
                bool ihk = unknownKey ? readOnly : false;
                s.Add(new ColumnDefinition(ii++, cat, schem, tableName, orgName, tyi, isid, aty,
                p, sc, autoinc, ihk, false,
                nullable, readOnly, unknownKey, false,
                        remarks, rf, col));
            }
        }

        /// <summary>
        /// Path.GetFileNameWithoutExtension drops the directory and the last extension, so
        /// scripts/Orders.rsb gives Orders.
        /// </summary>
        private String GetScriptName(String path)
        {
            return System.IO.Path.GetFileNameWithoutExtension(path);
        }

        /// <summary>
        /// Scans every attribute, so if IsHidden matches more than once the last value wins. A
        /// definition without attributes counts as visible.
        /// </summary>
        private bool IsHidden(ScriptDefinition s)
        {
            bool hide = false;
            if (s.dbc != null && s.dbc.al() > 0)
            {
                ParamEnumerator katc = s.dbc.aS();
                while (katc.aT())
                {
                    String d = (String)katc.aR();
                    String v = (String)s.dbc.O(d);
                    if (StringUtil.Nu("IsHidden", d))
                    {
                        hide = StringUtil.NR(v, false);
                    }
                }
            }
            return hide;
        }
        /// <summary>
        /// Unlike IsHidden, this stops at the first attribute name that matches, and returns null
        /// when none does.
        /// </summary>
        private String GetScriptAttribute(ScriptDefinition s, String name)
        {
            String value = null;
            if (s.dbc != null && s.dbc.al() > 0)
            {
                ParamEnumerator katc = s.dbc.aS();
                while (katc.aT())
                {
                    String d = (String)katc.aR();
                    if (StringUtil.Nu(name, d))
                    {
                        value = (String)s.dbc.O(d);
                        break;
                    }
                }
            }
            return value;
        }

        /// <summary>
        /// Turns a script's rows into parameter records appended to cp, with index counting the
        /// records added. A summary row is not a parameter. Its info:title, passed through
        /// StringUtil.WE with a space and an empty string, becomes the procedure name for the rows
        /// after it, while rows before it use procName.
        /// </summary>
        private void AddParameters(String cat, String schem, String procName,
            ItemList2<IConfigSource> msv, ItemList2<ParameterInfo2> cp)
        {
            String realname = procName;
            int index = 0;
            for (int i = 0; i < msv.GetLength(); i++)
            {
                IConfigSource row = msv.GetItem(i);
                String rowType = row.pi("info:type");
                if (rowType != null && StringHelper.w(rowType, "summary"))
                {
                    realname = StringUtil.WE(row.pi("info:title"), " ", "");
                    continue;
                }
                String orgName = row.pi("info:name");
                String dataType = row.pi("info:datatype");
                String remarks = row.pi("info:description");

                String isArray = "false";
                bool nullable = StringUtil.NR(row.pi("info:isnullable"), true);
                bool reqd = StringUtil.NR(row.pi("info:required"), false);
                bool sensitive = StringUtil.NR(row.pi("info:issensitive"), false);
                if (orgName.EndsWith("#"))
                {
                    orgName = StringHelper.b(orgName, 0, orgName.Length - 1);
                    isArray = "true";
                }
                String columnSize = row.pi("info:columnsize");
                // A null or empty info:columnsize is reported as "2000".
                if (columnSize == null || columnSize.Length <= 0)
                    columnSize = "2000";

                String ct; // provide a param type
                // Input rows become IN parameters. Every other row uses its other:paramType, or
                // RESULT_COLUMN when StringUtil.lS holds for that value.
                if (StringUtil.NS(rowType, "input"))
                {
                    ct = "IN";
                }
                else
                {
                    String paramType = row.pi("other:paramType");
                    ct = StringUtil.lS(paramType) ? "RESULT_COLUMN" : paramType;
                }

                ItemList2<String> col = new ItemList2<String>();
                DataProviderBase.AddKeyValue(col, "IsArray", isArray);
                DataProviderBase.AddKeyValue(col, "IsEvdeFenProvided", "true");

                String streamIn = row.pi("info:streaminput");
                String streamOut = row.pi("info:streamoutput");
                String defval = null;
                if (StringUtil.lS(streamIn) == false)
                    DataProviderBase.AddKeyValue(col, "StreamInput", streamIn);
                if (StringUtil.lS(streamOut) == false)
                    DataProviderBase.AddKeyValue(col, "StreamOutput", streamOut);

                if (StringUtil.Nu("output", rowType))
                {
                    DataProviderBase.AddKeyValue(col, "IsResultOutput", "true");
                }
                if (orgName.Equals("*"))
                {
                    DataProviderBase.AddKeyValue(col, "IsHidden", "true");
                }
                // Allowed values are read as info:value#1 up to info:value#count and joined with
                // commas. For example, a count of 2 reads info:value#1 and info:value#2 with one
                // comma between them.
                int count = row.pg("info:value");
                if (count > 0)
                {
                    HtmlWriter vs = new HtmlWriter();
                    vs.pv(0);
                    for (int i1 = 1; i1 <= count; i1++)
                    {
                        if (i1 > 1)
                            vs.pF(",");
                        vs.pF(row.pi("info:value" + "#" + i1));
                    }
                    DataProviderBase.AddKeyValue(col, "values", vs.ToString());
                }

                defval = row.pi("info:default");
                if (defval != null)
                {
                    DataProviderBase.AddKeyValue(col, "default", defval);
                }

                String[] otherKeys = row.ph("other:*");
                for (int io = 0; io < otherKeys.Length; io++)
                {
                    DataProviderBase.AddKeyValue(col, otherKeys[io], row.pi(otherKeys[io]));
                }

                // Unlike AddColumns, this also replaces a supplied catalog or schema with the
                // connection default when the connection lacks catalog or schema support. The
                // replacement then carries over to later rows.
                if (StringUtil.lS(cat) || !connection.iQ(ContextKey.SupportsCatalogs, false))
                {
                    cat = connection.gz();
                }
                if (StringUtil.lS(schem) || !connection.iQ(ContextKey.SupportsSchemas, false))
                {
                    schem = connection.hm();
                }
                cp.Add(MetadataHelpers.BuildProcedureParameter(cat, schem, realname, orgName, ct, nullable,
                reqd, sensitive, dataType, columnSize, null, remarks, index++, col));
            }
        }

        /// <summary>
        /// Lists .rsd scripts as tables, then standard tables when MetadataStore.bxk is among the
        /// enabled types, then the parent's tables. Only the first entry for each GetTableKey value
        /// is kept, so script tables take precedence over standard ones and both take precedence
        /// over the parent's.
        /// </summary>
        private TableInfo[] GetScriptTables(String cat, String schema, String tblPattern,
            String[] tblTypes)
        {
            MetadataStore connInfo = GetQueryRunner();
            int ss = GetScriptTypes();
            // Scripts are listed and resolved with the bxk bit cleared from the enabled types. The
            // bxk part is covered by GetStandardTables below.
            int t3 = ss & ~MetadataStore.bxk;
            ItemList2<IConfigSource> result = connInfo.H(t3);

            KeyedStore<String, TableInfo> fntt = new KeyedStore<String, TableInfo>();

            ItemList2<TableInfo> fe;
            TableCollection tables = new TableCollection();
            foreach (IConfigSource row in result)
            {
                String fileName = row.pi("rsb:filename");
                if (!StringUtil.dF(fileName, ".rsd", true))
                    continue;
                RequestInfo2 an = connInfo.X(fileName, t3);
                if (an == null || IsInternal(an))
                    continue;

                ScriptDefinition def = connInfo.t(an).czj.I();
                if (def == null)
                    continue;

                String fiq;
                if (MetadataStore.bxk == an.Rank)
                {
                    fiq = def.daf.Replace(" ", "");
                }
                else
                {
                    fiq = GetScriptName(fileName);
                }

                bool hide = false;
                ItemList2<String> col = new ItemList2<String>();
                String catother = null;
                String tableConfig = null;
                String ttype = null;
                // A definition attribute named isinternal drops the script. IsHidden, catalog,
                // schema and tabletype feed the fields below, and any other attribute is kept as
                // other:<name>.
                if (def.dbc != null && def.dbc.al() > 0)
                {
                    if (def.dbc.ContainsKey("isinternal"))
                    {
                        // do not include internal rsds in metadata
                        continue;
                    }
                    ParamEnumerator katc = def.dbc.aS();
                    while (katc.aT())
                    {
                        String d = (String)katc.aR();
                        String v = (String)def.dbc.O(d);
                        if (StringUtil.Nu("IsHidden", d))
                        {
                            hide = StringUtil.NR(v, false);
                        }
                        else if (StringUtil.Nu("catalog", d))
                        {
                            catother = v;
                        }
                        else if (StringUtil.Nu("schema", d))
                        {
                            tableConfig = v;
                        }
                        else if (StringUtil.Nu("tabletype", d))
                        {
                            ttype = v;
                        }
                        else
                        {
                            DataProviderBase.AddKeyValue(col, "other:" + d, v);
                        }
                    }
                }
                // Only scripts at rank MetadataStore.O record their Location.
                if (an.Rank == MetadataStore.O)
                {
                    DataProviderBase.AddKeyValue(col, "Location", an.Location);
                }
                // Without a tabletype attribute, GetTableType derives TABLE or VIEW from the
                // definition's S. It throws for a method list it rejects, which aborts the whole
                // listing.
                if (StringUtil.lS(ttype))
                {
                    ttype = GetTableType(def.S);
                }
                // The type filter and the name filter below run only when tblTypes or tblPattern
                // is non-null.
                if (tblTypes != null)
                {
                    if (StringUtil.NQ(tblTypes, ttype) == false)
                    {
                        continue;
                    }
                }
                if (tblPattern != null
                    && StringUtil.Nu(tblPattern, fiq) == false)
                {
                    continue;
                }

                String tableCat = StringUtil.lS(def.W) ? null
                    : def.W;
                String tableSchema = StringUtil.lS(def.daq) ? ""
                    : def.daq;
                String tableType = ttype;
                String scriptType = null;
                String wid = null;
                String reqCat = connection.gz();
                String reqSchema = connection.hm();

                // Catalog precedence is the script's catalog attribute, then the requested cat
                // when useRequestedCatalog is set, then connection.gz(). The schema follows the
                // same order with the schema attribute, useRequestedSchema and connection.hm().
                // The tests below then drop the table unless the requested value passes
                // StringUtil.lS or matches by StringUtil.Nu.
                if (!StringUtil.lS(catother))
                    wid = catother;
                else if (useRequestedCatalog && !StringUtil.lS(cat))
                {
                    wid = cat;
                }
                else
                {
                    wid = reqCat;
                }

                if (!StringUtil.lS(tableConfig))
                    scriptType = tableConfig;
                else if (useRequestedSchema && !StringUtil.lS(schema))
                {
                    scriptType = schema;
                }
                else
                {
                    scriptType = reqSchema;
                }

                if (!(StringUtil.lS(cat) || StringUtil.Nu(wid, cat)))
                    continue;

                if (!(StringUtil.lS(schema) || StringUtil.Nu(scriptType, schema)))
                    continue;

                TableInfo table = new TableInfo(wid, scriptType,
                    fiq, tableType,
                    tableCat, tableSchema, hide, col);
                fntt.e(GetTableKey(table), table);
                tables.e(table);
            }

            // Standard tables are added after script tables, and only when their key is new. Their
            // keys are recorded too, so the parent cannot add them again.
            if ((ss & MetadataStore.bxk) != 0)
            {
                TableInfo[] svc = GetStandardTables(cat, schema, tblPattern, tblTypes);
                if (svc != null)
                {
                    foreach (TableInfo svf in svc)
                    {
                        if (!fntt.ContainsKey(GetTableKey(svf)))
                        {
                            tables.e(svf);
                            fntt.e(GetTableKey(svf), svf);
                        }
                    }
                }
            }
            ((IndexedList<TableInfo>)tables).e();
            fe = tables.w();
            // Parent tables are appended after the local list, again only for keys not yet seen.
            if (parentSource != null)
            {
                TableInfo[] bfv = parentSource.GetColumns(cat, schema, tblPattern, tblTypes);
                if (bfv != null)
                {
                    foreach (TableInfo fvv in bfv)
                    {
                        if (!fntt.ContainsKey(GetTableKey(fvv)))
                        {
                            fe.Add(fvv);
                            fntt.e(GetTableKey(fvv), fvv);
                        }
                    }
                }
            }
            TableInfo[] c = fe.ToTypedArray(typeof(TableInfo));

            return c;
        }

        /// <summary>
        /// Builds TableInfo entries from the rows of GetDatabaseKind().e(). Each row holds an entry
        /// in row[0] followed by name and value pairs. row[0] is passed where GetScriptTables
        /// passes the table type and is what tblTypes is matched against. The title pair supplies
        /// the name tested against tblPattern.
        /// </summary>
        private TableInfo[] GetStandardTables(String cat, String schema, String tblPattern,
            String[] tblTypes)
        {
            TableCollection td = new TableCollection();
            String wid = connection.gz();
            String scriptType = connection.hm();
            foreach (String[] row in GetDatabaseKind().e())
            {
                String name = row[0];
                String sn = null;
                String carr = null;
                String no = null;
                String remarks = "";
                String desc = "";
                bool hide = false;
                bool internaltable = false;
                ItemList2<String> attrs = new ItemList2<String>();
                attrs.Add("IsStandardTable");
                attrs.Add("true");
                // Pairs are read two at a time from index 1. Reaching other:isinternal ends the
                // scan whatever its value, so later pairs are never read, and a true value drops
                // the row. The other: test runs after the chain, so a pair handled above can also
                // be copied into attrs.
                for (int x = 1; x < row.Length; x = x + 2)
                {
                    String nr = row[x];
                    String hx = row[x + 1];
                    if (StringUtil.Nu(nr, "title"))
                    {
                        no = hx;
                    }
                    else if (StringUtil.Nu(nr, "prop"))
                    {
                        remarks = hx;
                    }
                    else if (StringUtil.Nu(nr, "desc"))
                    {
                        desc = hx;
                    }
                    else if (StringUtil.Nu(nr, "description"))
                    {
                        desc = hx;
                    }
                    else if (StringUtil.Nu(nr, "other:catalog"))
                    {
                        sn = hx;
                    }
                    else if (StringUtil.Nu(nr, "other:schema"))
                    {
                        carr = hx;
                    }
                    else if (StringUtil.Nu(nr, "other:ishidden"))
                    {
                        hide = StringUtil.NG(hx, false);
                    }
                    else if (StringUtil.Nu(nr, "other:isinternal"))
                    {
                        internaltable = StringUtil.NG(hx, false);
                        break;
                    }
                    if (StringUtil.da(nr, "other:", true))
                    {
                        attrs.Add(nr);
                        attrs.Add(hx);
                    }
                }
                if (internaltable)
                {
                    // do not include internal tables in metadata
                    continue;
                }
                // A catalog or schema left unset falls back to the requested value when the
                // constructor's flags allow it, and otherwise to the connection defaults read at
                // the top.
                if (StringUtil.lS(sn))
                {
                    if (useRequestedCatalog && !StringUtil.lS(cat))
                    {
                        sn = cat;
                    }
                    else
                    {
                        sn = wid;
                    }
                }
                if (StringUtil.lS(carr))
                {
                    if (useRequestedSchema && !StringUtil.lS(schema))
                    {
                        carr = schema;
                    }
                    else
                    {
                        carr = scriptType;
                    }
                }

                if (!(StringUtil.lS(cat) || StringUtil.Nu(sn, cat)))
                    continue;
                if (!(StringUtil.lS(schema) || StringUtil.Nu(carr, schema)))
                    continue;

                if (tblPattern != null
                    && StringUtil.Nu(no, tblPattern) == false)
                {
                    continue;
                }

                if (tblTypes != null)
                {
                    if (StringUtil.NQ(tblTypes, name) == false)
                    {
                        continue;
                    }
                }
                td.e(new TableInfo(sn, carr, no, name, remarks, desc, hide, attrs));
            }
            return td.GetAllTables();
        }

        /// <summary>
        /// GetIndexes uses this key to spot parent columns that a script already supplied. It is
        /// formed from name, type name, table name and alias in that order, then lower-cased, so
        /// parts that differ only in letter case collide.
        /// </summary>
        private static String GetColumnKey(ColumnDefinition c)
        {
            HtmlWriter pth = new HtmlWriter();
            if (!StringUtil.lS(c.Name()))
            {
                pth.pF(c.Name() + ".");
            }
            if (!StringUtil.lS(c.TypeName()))
            {
                pth.pF(c.TypeName() + ".");
            }
            if (!StringUtil.lS(c.TableName()))
            {
                pth.pF(c.TableName() + ".");
            }
            if (!StringUtil.lS(c.AliasName()))
            {
                pth.pF(c.AliasName());
            }
            return pth.ToString().ToLower();
        }

        /// <summary>
        /// Built from av.G(), av.r() and the InternalTableName attribute, or from av.M() when that
        /// attribute is null. The key is lower-cased, so tables differing only in letter case share
        /// one key.
        /// </summary>
        private static String GetTableKey(TableInfo av)
        {
            HtmlWriter pth = new HtmlWriter();
            if (!StringUtil.lS(av.G()))
            {
                pth.pF(av.G() + ".");
            }
            if (!StringUtil.lS(av.r()))
            {
                pth.pF(av.r() + ".");
            }
            String np = av.CT("InternalTableName");
            if (np == null)
            {
                np = av.M();
            }
            pth.pF(np);
            return pth.ToString().ToLower();
        }

        /// <summary>
        /// Maps a script's method list to a table type. The result is TABLE when StringUtil.lS
        /// holds. A single method must pass StringHelper.w against GET, giving VIEW, or the call
        /// throws. A comma list must contain a GET entry or the call throws; it gives TABLE when a
        /// POST, MERGE or DELETE entry is present and VIEW otherwise.
        /// </summary>
        private static String GetTableType(String s)
        {
            if (StringUtil.lS(s))
                return "TABLE";
            if (s.Contains(",") == false)
            {
                if (StringHelper.w(s, "GET"))
                {
                    return "VIEW";
                }
                else
                {
                    throw ErrorFactory3.I(ErrorCode.InvalidObject, "Invalid method {0} found in the script.", s);
                }
            }
            bool hasGet = false;
            bool hasGetDeleted = false;
            bool hasPost = false;
            bool hasMerge = false;
            bool hasDelete = false;
            String[] methods = StringUtil.Wh(s, true, ", ");
            for (int u = 0; u < methods.Length; u++)
            {
                String method = methods[u];
                if (StringHelper.w(method, "GET"))
                {
                    hasGet = true;
                }
                else if (StringHelper.w(method, "GETDELETED"))
                {
                    hasGetDeleted = true;
                }
                else if (StringHelper.w(method, "POST"))
                {
                    hasPost = true;
                }
                else if (StringHelper.w(method, "MERGE"))
                {
                    hasMerge = true;
                }
                else if (StringHelper.w(method, "DELETE"))
                {
                    hasDelete = true;
                }
            }
            if (hasGet == false)
            {
                throw ErrorFactory3.I(ErrorCode.InvalidObject, "Invalid method {0} found in the script.", s);
            }

            bool isWritable = hasPost || hasMerge || hasDelete;
            return isWritable ? "TABLE" : "VIEW";
        }

        /// <summary>
        /// Builds the bit mask of script kinds to consult. With no EnabledScriptTypes value,
        /// MetadataStore.O, bxk and J are all set. Otherwise the tokens FILE, BUILDIN and
        /// CUSTOMIZED add O, bxk and J respectively, so a list with none of them gives 0.
        /// </summary>
        private int GetScriptTypes()
        {
            String trt = connection.lv("EnabledScriptTypes");
            int rt;
            if (StringUtil.lS(trt))
            {
                rt = MetadataStore.O | MetadataStore.bxk | MetadataStore.J;
            }
            else
            {
                String[] lur = StringUtil.WI(trt, ",");
                rt = 0;
                if (StringUtil.NP(lur, "FILE") > -1)
                {
                    rt |= MetadataStore.O;
                }
                if (StringUtil.NP(lur, "BUILDIN") > -1)
                {
                    rt |= MetadataStore.bxk;
                }
                if (StringUtil.NP(lur, "CUSTOMIZED") > -1)
                {
                    rt |= MetadataStore.J;
                }
            }
            // A MetadataSources value of User replaces the mask above with O and J only. Because
            // bxk is dropped, GetScriptTables then skips the standard tables.
            String mdtSrc = connection.lv("MetadataSources");
            if (StringUtil.Nu(mdtSrc, "User"))
            {
                rt = MetadataStore.J | MetadataStore.O;
            }

            return rt;
        }

        /// <summary>
        /// Depends on InitHandledAttributes having run, since the array starts null; AddColumns
        /// calls it first.
        /// </summary>
        private static bool IsHandledAttribute(String s)
        {
            for (int i = 0; i < handledAttributes.Length; i++)
            {
                if (StringUtil.Nu(handledAttributes[i], s))
                {
                    return true;
                }
            }
            return false;
        }

        private static void InitHandledAttributes()
        {
            if (handledAttributes == null)
            {
                handledAttributes = new String[] { "info:type", "info:name",
                        "info:datatype", "info:iskey", "info:isreadonly", "info:isnullable",
                        "info:description", "info:columnsize", "info:scale", "info:references"
                };
            }
        }

        /// <summary>
        /// Copies a script block into a new IConfigSource. The definition's l, S, W and daq go to
        /// rsb:opname, rsb:methods, rsb:properties and rsb:description, its attributes go to
        /// other:&lt;name&gt;, and each attr and value pair found in the nested nodes goes to
        /// set:&lt;name&gt;. CreateCommand later copies these set: entries into the table's store.
        /// </summary>
        private static IConfigSource BuildScriptInfo(ScriptBlock az)
        {
            IConfigSource cr = ConnectionFactory2.CreateConnection();
            ScriptDefinition an = az.czj.I();
            if (an != null)
            {
                cr.Sl("rsb:opname", an.l);
                cr.Sl("rsb:methods", an.S);
                cr.Sl("rsb:properties", an.W);
                cr.Sl("rsb:description", an.daq);

                if (an.dbc != null && an.dbc.al() > 0)
                {
                    ParamEnumerator katc = an.dbc.aS();
                    while (katc.aT())
                    {
                        String s = (String)katc.aR();
                        cr.Sl("other:" + s, (String)an.dbc.O(s));
                    }
                }
            }

            if (az.d != null)
            {
                for (int jb = 0; jb < az.d.X(); jb++)
                {
                    WVx node = az.d.pk(jb);
                    if ((node != null) &&
                        (node.cxb is WEz))
                    {
                        for (int ro = 0; ro < node.X(); ro++)
                        {
                            WVx child = node.pk(ro);
                            if ((child != null) &&
                                (child.cxb is WdF))
                            {
                                String val = null;
                                String name = null;
                                System.Collections.IEnumerator items;
                                // Within one child, a later attr or value bit replaces an earlier
                                // one. The pair is stored only when StringUtil.lS fails for the
                                // name and a value was found.
                                for (items = child.p.GetEnumerator();
                                    items.MoveNext();)
                                {
                                    Object q = items.Current;
                                    if (q is WVM)
                                    {
                                        WVM bit = (WVM)q;
                                        if (StringUtil.Nu("attr", bit.V()))
                                        {
                                            name = bit.H();
                                        }
                                        else if (StringUtil.Nu("value", bit.V()))
                                        {
                                            val = bit.H();
                                        }
                                    }
                                }
                                if (!StringUtil.lS(name) && val != null)
                                {
                                    cr.Sl("set:" + name, val);
                                }
                            }
                        }
                    }
                }
            }
            return cr;
        }


        /// <summary>
        /// Lists the catalog and schema pairs that a script is expanded into; a null cat or sch
        /// means no filter. With both kinds of support, each catalog's schemas come from
        /// connection.lz, with the catalog filled in where missing. With catalogs only, each
        /// catalog is paired with the default schema. With schemas only, the default catalog's
        /// schemas are listed. With neither, the single default pair is returned when the filters
        /// allow it.
        /// </summary>
        private RoutineInfo[] GetSchemas(String cat, String sch)
        {
            ItemList2<RoutineInfo> a = new ItemList2<RoutineInfo>();
            String defCatalog = connection.gz();
            String defSchema = connection.hm();
            if (connection.Bz(ContextKey.SupportsCatalogs) && connection.Bz(ContextKey.SupportsSchemas))
            {
                NamedValueSet[] ti = connection.hW();
                // When connection.hW() returns null, the loop still runs once with a null catalog
                // name, so lz is called with null.
                int pm = ti == null ? 1 : ti.Length;
                for (int im = 0; im < pm; im++)
                {
                    String pw = null;
                    if (ti != null)
                    {
                        pw = ti[im].GetName();
                        if (cat != null)
                        {
                            if (!StringUtil.Nu(cat, pw))
                                continue;
                        }
                    }
                    RoutineInfo[] c = connection.lz(pw);
                    for (int j = 0; c != null && j < c.Length; j++)
                    {
                        RoutineInfo cn = c[j];
                        if (sch != null)
                        {
                            if (!StringUtil.Nu(sch, cn.QQ()))
                                continue;
                        }
                        if (cn.QN() == null)
                        {
                            cn = RoutineInfo.A(cn, pw, cn.QQ());
                        }
                        a.Add(cn);
                    }
                }
            }
            else if (connection.Bz(ContextKey.SupportsCatalogs))
            {
                NamedValueSet[] ti = connection.hW();
                if (ti != null && ti.Length > 0)
                {
                    foreach (NamedValueSet cat1 in ti)
                    {
                        if (cat != null)
                        {
                            if (!StringUtil.Nu(cat, cat1.GetName()))
                                continue;
                        }
                        if (sch != null)
                        {
                            if (!StringUtil.Nu(sch, defSchema))
                                continue;
                        }
                        a.Add(new RoutineInfo(cat1.GetName(), defSchema, null));
                    }
                }
            }
            else if (connection.Bz(ContextKey.SupportsSchemas))
            {
                RoutineInfo[] c = connection.lz(defCatalog);
                for (int j = 0; c != null && j < c.Length; j++)
                {
                    RoutineInfo cn = c[j];
                    if (cat != null)
                    {
                        if (!StringUtil.Nu(cat, defCatalog))
                            continue;
                    }
                    if (cn.QN() == null)
                    {
                        cn = RoutineInfo.A(cn, defCatalog, cn.QQ());
                    }
                    if (sch != null)
                    {
                        if (!StringUtil.Nu(sch, cn.QQ()))
                            continue;
                    }
                    a.Add(cn);
                }
            }
            else
            {
                if (((cat == null || StringUtil.Nu(cat, defCatalog)) &&
                   (sch == null || StringUtil.Nu(sch, defSchema))))
                {
                    a.Add(new RoutineInfo(defCatalog, defSchema, null));
                }
            }
            return a.ToArray();
        }
    }
}
