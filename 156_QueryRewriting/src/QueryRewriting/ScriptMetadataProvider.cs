/*
 * Presents script files as database metadata and runs commands against them, layered over an
 * optional inner provider. Scripts are found through the ScriptRepository from GetBuilder: .rsd
 * scripts are listed as tables whose columns come from AddColumns, and .rsb scripts as procedures
 * whose parameters come from AddParameters. The catalog and schema of each entry come from the
 * script, from the request when the connection supports them, or from the connection defaults.
 * Inner-provider results are merged in afterwards, and table and full column listings drop
 * duplicates by lowercased dotted keys. GetItemOptions finds the script behind a command through
 * GetScriptInfo, which caches what it finds in the source's "@scriptinfo" property, checks EXEC
 * arguments, and falls back to the inner provider when no script applies.
 */
namespace QueryRewriting
{
    using System;
    using System.Data;
    using System.IO;
    using System.Collections;
    using System.Collections.Generic;
    using System.Threading;

    /// <summary>
    /// Wraps the provider given to the base constructor, reached here as InnerProvider, which may
    /// be null. Most members forward to it when it is present. Without it they do nothing, return
    /// -1, null or an empty array, or throw, as each method shows. The metadata listings combine
    /// script entries with the inner provider's entries instead of forwarding outright.
    /// </summary>
    internal class ScriptMetadataProvider : ProviderBase2, IResolver, IQueryContext, IBatchRunner
    {
        /// <summary>
        /// Holds the info:* keys that AddColumns maps to dedicated column fields, so they are not
        /// copied again as additional properties. It is static and shared by all instances, and
        /// InitKnownInfoKeys fills it lazily on first use, which must happen before IsKnownInfoKey
        /// reads it.
        /// </summary>
        private static string[] knownInfoKeys;
        /// <summary>
        /// Captured once in the constructor. GetScriptTables and GetStandardTables use these flags
        /// to decide whether a requested catalog or schema may replace the connection default.
        /// AddParameters does not use them and reads the option from the connection again on each
        /// row.
        /// </summary>
        private bool supportsCatalogs;
        private bool supportsSchemas;

        /// <summary>
        /// The host is cast to ConnectionBase both for the base call and to read SupportsCatalogs
        /// and SupportsSchemas through PQ, with false as the fallback. A host of any other type
        /// fails the cast with InvalidCastException before the provider exists.
        /// </summary>
        public ScriptMetadataProvider(IConnectionHost host, IQuerySource provider) : base((ConnectionBase) host, provider)
        {
            this.supportsCatalogs = ((ConnectionBase) host).PQ(OptionKey.SupportsCatalogs, false);
            this.supportsSchemas = ((ConnectionBase) host).PQ(OptionKey.SupportsSchemas, false);
        }

        public override bool IsOpen()
        {
            // With no inner provider, the provider reports itself open, because script metadata
            // needs no separate connection state here.
            if (this.InnerProvider != null)
            {
                return this.InnerProvider.IsOpen();
            }
            return true;
        }

        public override void SetReadOnly(bool bIsOpen)
        {
            if (this.InnerProvider != null)
            {
                this.InnerProvider.SetReadOnly(bIsOpen);
            }
        }

        public override void Rollback()
        {
            if (this.InnerProvider != null)
            {
                this.InnerProvider.Rollback();
            }
        }

        public override void Lock()
        {
            if (this.InnerProvider != null)
            {
                this.InnerProvider.Lock();
            }
        }

        public override void Unlock()
        {
            if (this.InnerProvider != null)
            {
                this.InnerProvider.Unlock();
            }
        }

        /// <summary>
        /// Starts at -1 and keeps that value when no inner provider exists to report a version.
        /// </summary>
        public override int GetVersion()
        {
            int num = -1;
            if (this.InnerProvider != null)
            {
                num = this.InnerProvider.GetVersion();
            }
            return num;
        }

        public override void SetLevel(int xidHandle)
        {
            if (this.InnerProvider != null)
            {
                this.InnerProvider.SetLevel(xidHandle);
            }
        }

        public override void Commit()
        {
        }

        /// <summary>
        /// Catalogs come only from the inner provider. Without one, the call throws InvalidArgument
        /// naming "Catalog" instead of returning an empty array. GetTables behaves the same way and
        /// names "Schema".
        /// </summary>
        public override CatalogInfo[] GetSchemas()
        {
            if (this.InnerProvider != null)
            {
                return this.InnerProvider.GetSchemas();
            }
            throw SqlExceptionFactory.CreateExceptionForInstance(ErrorCode.InvalidArgument, "Invalid object name '{0}'.", new object[] { "Catalog" });
        }

        public override SessionInfo[] GetTables(string strCatalog)
        {
            if (this.InnerProvider != null)
            {
                return this.InnerProvider.GetTables(strCatalog);
            }
            throw SqlExceptionFactory.CreateExceptionForInstance(ErrorCode.InvalidArgument, "Invalid object name '{0}'.", new object[] { "Schema" });
        }

        /// <summary>
        /// When Connection.br().J() holds and an inner provider exists, that provider's list is
        /// returned unchanged. In every other case GetScriptTables builds the list from scripts and
        /// merges the inner provider's tables itself.
        /// </summary>
        public override TableInfo[] GetViews(string strCatalog, string strSchema, string strTable, string[] tableTypes)
        {
            if (Connection.br().J())
            {
                if (this.InnerProvider != null)
                {
                    return this.InnerProvider.GetViews(strCatalog, strSchema, strTable, tableTypes);
                }
            }
            return this.GetScriptTables(strCatalog, strSchema, strTable, tableTypes);
        }

        /// <summary>
        /// Returns column metadata for .rsd scripts: for all scripts when strTable is null, or for
        /// the single script strTable plus ".rsd" otherwise, merged with the inner provider's
        /// columns. strColumn is not used to filter script columns and is only passed on to the
        /// inner provider.
        /// </summary>
        public override ColumnInfo2[] GetProcedures(string strCatalog, string strSchema, string strTable, string strColumn)
        {
            if (Connection.br().J())
            {
                if (this.InnerProvider != null)
                {
                    return this.InnerProvider.GetProcedures(strCatalog, strSchema, strTable, strColumn);
                }
            }
            // GenerateSchemaFiles becomes Never when it is unset or when
            // _ignore_generateschemafiles is true. With any other value and a non-null
            // GetSchemaFile().X(), Y is called now and flag is set. The finally block then calls D
            // exactly once, even when reading scripts throws.
            string str = Connection.rx("GenerateSchemaFiles");
            bool flag2 = Connection.Po("_ignore_generateschemafiles", false);
            if (StringUtil2.CZ(str) || flag2)
            {
                str = "Never";
            }
            bool flag = false;
            if (!StringUtil2.um("Never", str) && (this.GetSchemaFile().X() != null))
            {
                this.GetSchemaFile().Y();
                flag = true;
            }
            string str2 = null;
            string str3 = null;
            // qfx collects columns from every matching script, and se indexes them by
            // GetColumnKey. Both stay null in the single-table branch and when the listing branch
            // is skipped, which leads to the inner-provider-only result after the finally block.
            ResultList<ColumnInfo2> qfx = null;
            PropertyDictionary<string, ColumnInfo2> se = null;
            try
            {
                int xsoTypeIndicator = this.GetEnabledScriptTypes();
                if (strTable == null)
                {
                    // The script listing runs only when uh finds "Columns" in the ScriptMetadata
                    // option array (index above -1). Otherwise qfx stays null and only the inner
                    // provider contributes.
                    if (StringUtil2.uh((string[]) Connection.ra(OptionKey.ScriptMetadata), "Columns") > -1)
                    {
                        ScriptRepository qso = this.GetBuilder();
                        qfx = new ResultList<ColumnInfo2>();
                        RowEnumerator<ResultRow> enumerator = qso.ListAll().c();
                        try
                        {
                            while (enumerator.MoveNext())
                            {
                                ResultRow current = enumerator.get_Current();
                                // Only file names ending in .rsd describe tables, and other
                                // entries are skipped. Internal scripts are screened twice: first
                                // by the marker in the script text through IsInternalScript, then
                                // by other:isinternal on the first result row.
                                string str4 = current.Br("rsb:filename");
                                if (!StringUtil2.UB(str4, ".rsd", true))
                                {
                                    continue;
                                }
                                ObjectInfo qd2 = qso.ResolvePath(str4, xsoTypeIndicator);
                                if ((qd2 == null) || this.IsInternalScript(qd2))
                                {
                                    continue;
                                }
                                ResultList<ResultRow> qsx2 = qso.FetchResults(qd2);
                                if ((qsx2 != null) && (qsx2.ra() > 0))
                                {
                                    if (StringUtil2.uD(qsx2.LB(0).Br("other:isinternal"), false))
                                    {
                                        continue;
                                    }
                                    // The first result row carries the script's own catalog,
                                    // schema and name. A script matches when, for catalog and for
                                    // schema separately, the request side or the script side is
                                    // empty, or uQ holds for the pair. For example, a request for
                                    // catalog A matches a script with no catalog without calling
                                    // uQ at all.
                                    str2 = qsx2.LB(0).Br("other:catalog");
                                    str3 = qsx2.LB(0).Br("other:schema");
                                    string str5 = qsx2.LB(0).Br("info:name");
                                    if (((StringUtil2.CZ(strCatalog) || StringUtil2.CZ(str2)) || StringUtil2.uQ(strCatalog, str2)) && ((StringUtil2.CZ(strSchema) || StringUtil2.CZ(str3)) || StringUtil2.uQ(strSchema, str3)))
                                    {
                                        this.AddColumns(str2, str3, str5, qsx2, qfx);
                                        if (qfx.ra() > 0)
                                        {
                                            // se is rebuilt from the whole of qfx each time a
                                            // matching script has been added. After the loop it
                                            // therefore keys every collected column, ready for the
                                            // merge with the inner provider below.
                                            se = new PropertyDictionary<string, ColumnInfo2>();
                                            RowEnumerator<ColumnInfo2> enumerator2 = qfx.c();
                                            try
                                            {
                                                while (enumerator2.MoveNext())
                                                {
                                                    ColumnInfo2 current2 = enumerator2.get_Current();
                                                    se.W(GetColumnKey(current2), current2);
                                                }
                                            }
                                            finally
                                            {
                                                if (enumerator2 != null)
                                                {
                                                    ((IDisposable) enumerator2).Dispose();
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        finally
                        {
                            if (enumerator != null)
                            {
                                ((IDisposable) enumerator).Dispose();
                            }
                        }
                    }
                }
                else
                {
                    // The single-table path resolves the name strTable plus ".rsd". For example,
                    // strTable Orders gives Orders.rsd, looked up with the enabled script types.
                    TextBuilder qd3 = new TextBuilder();
                    qd3.Md(strTable).Md(".").Md("rsd");
                    ScriptRepository qso2 = this.GetBuilder();
                    ObjectInfo qd4 = qso2.ResolvePath(qd3.ToString(), xsoTypeIndicator);
                    if (!((qd4 == null) || this.IsInternalScript(qd4)))
                    {
                        ResultList<ResultRow> qsx3 = qso2.FetchResults(qd4);
                        if ((qsx3 != null) && (qsx3.ra() > 0))
                        {
                            if (!StringUtil2.uD(qsx3.LB(0).Br("other:isinternal"), false))
                            {
                                str2 = qsx3.LB(0).Br("other:catalog");
                                str3 = qsx3.LB(0).Br("other:schema");
                                // An empty script schema takes the requested schema here, unlike
                                // in the listing branch, so it also reaches AddColumns as the
                                // schema of every column.
                                if (StringUtil2.CZ(str3))
                                {
                                    str3 = strSchema;
                                }
                                if (((StringUtil2.CZ(strCatalog) || StringUtil2.CZ(str2)) || StringUtil2.uQ(strCatalog, str2)) && ((StringUtil2.CZ(strSchema) || StringUtil2.CZ(str3)) || StringUtil2.uQ(strSchema, str3)))
                                {
                                    ResultList<ColumnInfo2> qfx2 = new ResultList<ColumnInfo2>();
                                    this.AddColumns(str2, str3, strTable, qsx3, qfx2);
                                    // A match returns only this script's columns, and the inner
                                    // provider is not consulted. A miss at any step falls through
                                    // to the inner-provider path after the finally block.
                                    return qfx2.J();
                                }
                            }
                        }
                    }
                }
            }
            finally
            {
                if (flag)
                {
                    this.GetSchemaFile().D();
                }
            }
            // Inner columns are added to the script columns only when their GetColumnKey is not
            // already in se. A script column therefore shadows an inner column with the same
            // catalog.schema.table.column key. With no script columns, the inner result is
            // returned as is, or an empty array when there is none.
            ColumnInfo2[] c = null;
            if (InnerProvider != null)
            {
                c = InnerProvider.GetProcedures(strCatalog, strSchema, strTable, strColumn);
            }
            if ((qfx != null) && (qfx.ra() > 0))
            {
                if ((c != null) && (c.Length > 0))
                {
                    foreach (ColumnInfo2 fn2 in c)
                    {
                        if (se != null)
                        {
                            if (!se.ContainsKey(GetColumnKey(fn2)))
                            {
                                qfx.Add(fn2);
                            }
                        }
                        else
                        {
                            qfx.Add(fn2);
                        }
                    }
                }
                return qfx.J();
            }
            if (c != null)
                return c;
            return new ColumnInfo2[0];
        }

        /// <summary>
        /// Without an inner provider this returns null, not an empty array. GetRestrictions does
        /// the same, while GetForeignKeys, GetKeys and GetParameters return empty arrays.
        /// </summary>
        public override ConnectionDescriptor2[] GetTriggers(string strCatalog, string strSchema, string strProcedureName)
        {
            if (this.InnerProvider != null)
            {
                return this.InnerProvider.GetTriggers(strCatalog, strSchema, strProcedureName);
            }
            return null;
        }

        public override ConnectionOptions2[] GetRestrictions(string strCatalog, string strSchema, string strTable, int sCBScope)
        {
            if (this.InnerProvider != null)
            {
                return this.InnerProvider.GetRestrictions(strCatalog, strSchema, strTable, sCBScope);
            }
            return null;
        }

        public override ExtendedConnectionOptions[] GetForeignKeys(string strCatalog, string strSchema, string strTable)
        {
            if (this.InnerProvider != null)
            {
                return this.InnerProvider.GetForeignKeys(strCatalog, strSchema, strTable);
            }
            return new ExtendedConnectionOptions[0];
        }

        /// <summary>
        /// Lists .rsb scripts as PROCEDURE entries, sorted, and then appends the inner provider's
        /// entries. The whole script scan is skipped when EnvironmentProvider.yh().F() holds,
        /// leaving only inner-provider results.
        /// </summary>
        public override ProcedureInfo[] GetIndexes(string strCatalog, string strSchema, string strProcName)
        {
            ProcedureList qfx = new ProcedureList();
            // qzArray is filled the first time it is needed and reused for every later script,
            // because GetCatalogSchemas depends only on the request arguments.
            SessionInfo[] qzArray = null;
            if (!EnvironmentProvider.yh().F())
            {
                ScriptRepository qso = this.GetBuilder();
                ResultList<ResultRow> qsx = qso.ListAll();
                int xsoTypeIndicator = this.GetEnabledScriptTypes();
                // UseRequestedCatalogSchema, default false, is read once per call and used with
                // the requested names in the branch below.
                bool flag2 = Connection.PQ(OptionKey.UseRequestedCatalogSchema, false);
                RowEnumerator<ResultRow> enumerator = qsx.c();
                try
                {
                    while (enumerator.MoveNext())
                    {
                        ResultRow current = enumerator.get_Current();
                        string fileName = current.Br("rsb:filename");
                        if (!StringUtil2.UB(fileName, ".rsb", true))
                        {
                            continue;
                        }
                        ObjectInfo qd = qso.ResolvePath(fileName, xsoTypeIndicator);
                        if (qd == null)
                        {
                            continue;
                        }
                        ScriptRecord fmp = qso.CreateLoader(qd);
                        ScriptDetails qvz = fmp.E.c();
                        if (qvz == null)
                        {
                            continue;
                        }
                        string strScriptName;
                        // Embedded scripts take their name from qvz.w with spaces removed, so "Get
                        // Orders" becomes GetOrders. Other scripts use the file name without its
                        // extension, so a path ending in Sales.rsb gives Sales.
                        if (ScriptRepository.FlagEmbedded == qd.g)
                        {
                            strScriptName = qvz.w.Replace(" ", "");
                        }
                        else
                        {
                            strScriptName = this.GetFileBaseName(fileName);
                        }
                        bool flag3 = this.IsHidden(qvz);
                        ResultList<string> additionalProperties = new ResultList<string>();
                        // Every script procedure carries IsEvdeFenProvided=true.
                        // StoredProcedureType is added only when the script definition sets a
                        // non-empty value for it.
                        ProviderBase2.AddOrUpdatePair(additionalProperties, "IsEvdeFenProvided", "true");
                        string s_storedProcedureType = this.GetMethodProperty(qvz, "StoredProcedureType");
                        if (!StringUtil2.CZ(s_storedProcedureType))
                        {
                            ProviderBase2.AddOrUpdatePair(additionalProperties, "StoredProcedureType", s_storedProcedureType);
                        }

                        // The result rows are scanned for an output row whose info:name is exactly
                        // "*". The first such row adds WildcardOutput=true and ends the scan. Rows
                        // matched as summary by StringHelper.F are not tested.
                        ResultList<ResultRow> qsx2 = qso.FetchResults(qd);
                        RowEnumerator<ResultRow> enumerator2 = qsx2.c();
                        try
                        {
                            while (enumerator2.MoveNext())
                            {
                                ResultRow flm2 = enumerator2.get_Current();
                                string objectType = flm2.Br("info:type");
                                if (objectType == null || !StringHelper.F(objectType, "summary"))
                                {
                                    if (StringUtil2.uQ(objectType, "output") && "*".Equals(flm2.Br("info:name")))
                                    {
                                        ProviderBase2.AddOrUpdatePair(additionalProperties, "WildcardOutput", "true");
                                        break;
                                    }
                                }
                            }
                        }
                        finally
                        {
                            if (enumerator2 != null)
                            {
                                ((IDisposable)enumerator2).Dispose();
                            }
                        }

                        // flag4 applies the name filter. With strProcName null every script
                        // passes; otherwise only a script whose name satisfies uQ against
                        // strProcName is added. Scripts that fail the filter still go through the
                        // catalog and schema steps, but they add nothing.
                        bool flag4 = true;
                        if ((strProcName != null) && !StringUtil2.uQ(strProcName, strScriptName))
                        {
                            flag4 = false;
                        }
                        // An empty dmc text becomes null remarks, whereas GetScriptTables uses an
                        // empty string for the same case.
                        string remarks = StringUtil2.CZ(qvz.dmc) ? null : qvz.dmc;
                        // With UseRequestedCatalogSchema on and both names given, each matching
                        // procedure is listed once under those names.
                        if (flag2 && !StringUtil2.CZ(strCatalog) && !StringUtil2.CZ(strSchema))
                        {
                            if (flag4)
                                qfx.AddItem(new ProcedureInfo(strCatalog, strSchema, strScriptName, "PROCEDURE", flag3, remarks, additionalProperties));
                            continue;
                        }
                        if (null == qzArray)
                        {
                            qzArray = GetCatalogSchemas(strCatalog, strSchema);
                        }
                        // Without the requested-names shortcut, one entry is added for each pair
                        // from GetCatalogSchemas. Two catalogs with one schema each therefore give
                        // two entries per script, and an empty pair list gives none.
                        foreach (SessionInfo qz2 in qzArray)
                        {
                            string strCatalogName = qz2.GetName();
                            string strSchemaName = qz2.GetValue();
                            if (flag4)
                            {
                                qfx.AddItem(new ProcedureInfo(strCatalogName, strSchemaName, strScriptName, "PROCEDURE", flag3, remarks, additionalProperties));
                            }
                        }
                    }
                }
                finally
                {
                    if (enumerator != null)
                    {
                        ((IDisposable)enumerator).Dispose();
                    }
                }
                // Only the script entries are sorted. The inner provider's entries are appended
                // after the sort, in the order that provider returns them.
                qfx.Sort();
            }
            ResultList<ProcedureInfo> rdqArray3 = qfx.GetItems();
            if (InnerProvider != null)
            {
                ProcedureInfo[] rdqArray2 = InnerProvider.GetIndexes(strCatalog, strSchema, strProcName);
                if (rdqArray2 != null)
                {
                    foreach (ProcedureInfo item in rdqArray2)
                    {
                        rdqArray3.Add(item);
                    }
                }
            }
            return rdqArray3.Y(typeof(ProcedureInfo));
        }

        /// <summary>
        /// Returns parameter metadata for .rsb scripts, built by AddParameters, merged with the
        /// inner provider's parameters.
        /// </summary>
        public override ProcedureParameterInfo[] GetColumns(string strCatalog, string strSchema, string strTable)
        {
            ResultList<ResultRow> qsx = null;
            ResultList<ProcedureParameterInfo> qfx = new ResultList<ProcedureParameterInfo>();
            ScriptRepository qso = this.GetBuilder();
            int xsoTypeIndicator;
            // When TypeMapper.Y accepts strTable, the embedded script strTable plus ".rsb" is
            // tried first, whatever EnabledScriptTypes says. If it resolves and has results, its
            // parameters are returned alone.
            if (TypeMapper.Y(strTable))
            {
                TextBuilder qd2 = new TextBuilder();
                qd2.Md(strTable).Md(".").Md("rsb");
                ObjectInfo qd = qso.ResolvePath(qd2.ToString(), ScriptRepository.FlagEmbedded);
                if (((qd != null) && ((qsx = qso.FetchResults(qd)) != null)))
                {
                    this.AddParameters(strCatalog, strSchema, strTable, qsx, qfx);
                    return qfx.Y(typeof(ProcedureParameterInfo));
                }
            }
            xsoTypeIndicator = this.GetEnabledScriptTypes();
            // A null strTable lists the parameters of every .rsb script not marked hidden,
            // repeated under each catalog and schema pair that GetCatalogSchemas returns for the
            // request.
            if (strTable == null)
            {
                qsx = qso.ListAll();
                RowEnumerator<ResultRow> enumerator = qsx.c();
                try
                {
                    while (enumerator.MoveNext())
                    {
                        ResultRow current = enumerator.get_Current();
                        string filename = current.Br("rsb:filename");
                        if (!StringUtil2.UB(filename, ".rsb", true))
                        {
                            continue;
                        }
                        ObjectInfo qd = qso.ResolvePath(filename, xsoTypeIndicator);
                        if (qd == null)
                        {
                            continue;
                        }
                        ScriptRecord fmp = qso.CreateLoader(qd);
                        ScriptDetails qvz = fmp.E.c();
                        // A script without a definition gets an empty name on the embedded path.
                        // Non-embedded scripts always use the file base name, whether or not a
                        // definition exists.
                        string strScriptName = qvz != null ? qvz.w : "";
                        if (ScriptRepository.FlagEmbedded == qd.g)
                        {
                            strScriptName = strScriptName.Replace(" ", "");
                        }
                        else
                        {
                            strScriptName = this.GetFileBaseName(filename);
                        }
                        // Hidden scripts are left out of the full listing, and each visible one is
                        // repeated for every matching catalog and schema pair. A script without a
                        // definition is not checked, since IsHidden reads the definition.
                        if (qvz == null || !this.IsHidden(qvz))
                        {
                            qsx = qso.FetchResults(qd);
                            // Each pair adds a full copy of the script's parameters, with the
                            // procedure name taken from strScriptName unless a summary row's title
                            // replaces it inside AddParameters.
                            SessionInfo[] qzArray = this.GetCatalogSchemas(strCatalog, strSchema);
                            if ((qsx != null))
                            {
                                foreach (SessionInfo qz in qzArray)
                                {
                                    this.AddParameters(qz.GetName(), qz.GetValue(), strScriptName, qsx, qfx);
                                }
                            }
                        }
                    }
                }
                finally
                {
                    if (enumerator != null)
                    {
                        ((IDisposable)enumerator).Dispose();
                    }
                }
            }
            else
            {
                // A named table resolves strTable plus ".rsb" with the enabled script types. On a
                // hit only the script's parameters are returned, under the requested catalog and
                // schema.
                TextBuilder qd4 = new TextBuilder();
                qd4.Md(strTable).Md(".").Md("rsb");
                ObjectInfo qd3 = qso.ResolvePath(qd4.ToString(), xsoTypeIndicator);
                if (((qd3 != null) && ((qsx = qso.FetchResults(qd3)) != null)))
                {
                    this.AddParameters(strCatalog, strSchema, strTable, qsx, qfx);
                    return qfx.J();
                }
            }
            // Unlike GetProcedures, inner-provider parameters are appended after the script
            // parameters without any key check.
            ProcedureParameterInfo[] rdwArray2 = null;
            if (InnerProvider != null)
            {
                rdwArray2 = InnerProvider.GetColumns(strCatalog, strSchema, strTable);
            }
            if ((qfx != null) && (qfx.ra() > 0))
            {
                if ((rdwArray2 != null) && (rdwArray2.Length > 0))
                {
                    foreach (ProcedureParameterInfo item in rdwArray2)
                    {
                        qfx.Add(item);
                    }
                }
                return qfx.Y(typeof(ProcedureParameterInfo));
            }
            if (rdwArray2 != null)
                return rdwArray2;
            return new ProcedureParameterInfo[0];
        }

        public override ProcedureInfo[] GetKeys(string strCatalog, string strSchema, string strRoutine)
        {
            if (InnerProvider != null)
            {
                return this.InnerProvider.GetKeys(strCatalog, strSchema, strRoutine);
            }
            return new ProcedureInfo[0];
        }

        public override ProcedureParameterInfo[] GetParameters(string strCatalog, string strSchema, string reservedWord)
        {
            if (InnerProvider != null)
            {
                return this.InnerProvider.GetParameters(strCatalog, strSchema, reservedWord);
            }
            return new ProcedureParameterInfo[0];
        }

        /// <summary>
        /// Prepares a command for execution. It finds the script behind the target through
        /// GetScriptInfo, builds the statement parameters, and returns the reader from
        /// CreateCommandReader. When no script applies it delegates to the inner provider, and
        /// without one it throws or returns null as described below.
        /// </summary>
        public override IItemCollection GetItemOptions(CacheRequest execute, BindParameterList parameters, int options)
        {
            ConnectionSource qcf = execute.us();
            ICommandText qul = qcf.q();
            ResultRow sFor;
            int num;
            string v;
            bool flag;
            // The command text and parameters go through ColumnMapRewriter.F unless
            // CacheFlagTests.HasBitTwo(options) holds, Connection.bg() holds, or the
            // AllowUserVariables option (default false) is on. This runs before the script lookup.
            if ((!CacheFlagTests.HasBitTwo(options) && !Connection.bg()) && !Connection.Po("AllowUserVariables", false))
            {
                ColumnMapRewriter.F(qul, parameters, Connection.yg());
            }
            if ((sFor = this.GetScriptInfo(qcf)) != null)
            {
                // The script's rsb:methods value is turned into a bit set by ParseHttpVerbs and
                // passed with the command text to CheckUpdatability before any parameters are
                // built.
                num = this.ParseHttpVerbs(sFor.Br("rsb:methods"));
                this.CheckUpdatability(qul, num);
                v = sFor.Br("info:scripttype");
                flag = true;
                // An .rsd script with no rsb:methods is not executed. Its set:* values, which
                // CreateScriptInfo took from the script's parameter nodes, are copied into the
                // source's property dictionary, and flag becomes false. Control then goes on to
                // the inner provider or to the checks below.
                if (StringUtil2.uQ("rsd", v) && StringUtil2.CZ(sFor.Br("rsb:methods")))
                {
                    // An exception while copying ends the copy without propagating, and flag is
                    // cleared in either case.
                    try
                    {
                        PropertyDictionary<string, object> qse = qcf.E();
                        foreach (string sEx in sFor.BK("set:*"))
                        {
                            string key = sEx;
                            int index = sEx.IndexOf(":");
                            if (index != -1)
                            {
                                key = StringHelper.N(sEx, index + 1);
                            }
                            int num3 = sFor.Bs(sEx);
                            object val;
                            if (num3 > 1)
                            {
                                string[] values = new string[num3];
                                for (int i = 0; i < num3; i++)
                                {
                                    values[i] = sFor.sh(sEx, i);
                                }
                                val = values;
                            }
                            else
                            {
                                val = sFor.Br(sEx);
                            }
                            qse.W(key, val);
                        }
                    }
                    catch (Exception)
                    {
                    }
                    flag = false;
                }
                if (flag)
                {
                    FPS statementPreparer;
                    // Statement parameters are built in one of three ways. An empty FPS is used
                    // when ColumnMapRewriter.ML holds and MM does not. BuildParameters with any
                    // procedure parameters is used when qcf.W() is 4 or qul.J() holds. Otherwise a
                    // StatementParameterBuilder is used.
                    if (ColumnMapRewriter.ML(this.Connection, qcf) && !ColumnMapRewriter.MM(qcf, this.Connection))
                    {
                        statementPreparer = new FPS();
                    }
                    else if ((qcf.W() == 4) || qul.J())
                    {
                        ParameterList tvpParams = null;
                        // Procedure parameters exist only when execute is a ConnectedCacheRequest
                        // whose D() is a ProcedureParameterCollection. Then, unless
                        // ValidateStoredProcedureParameters is false (default true), the supplied
                        // arguments are checked against them before building, and a mismatch
                        // throws.
                        if (execute is ConnectedCacheRequest)
                        {
                            ConnectedCacheRequest request = (ConnectedCacheRequest) execute;
                            QueryExecutor2 qz = request.D();
                            if ((qz is ProcedureParameterCollection))
                            {
                                tvpParams = ((ProcedureParameterCollection) qz).c();
                                if (Connection.Po("ValidateStoredProcedureParameters", true))
                                {
                                    ProcedureParameterCollection qtn2 = (ProcedureParameterCollection) ((ConnectedCacheRequest)execute).D();
                                    ValidateProcedureParameters(tvpParams, qtn2, parameters);
                                }
                            }
                        }
                        statementPreparer = this.BuildParameters(qcf, parameters, tvpParams);
                    }
                    else
                    {
                        StatementParameterBuilder builder;
                        // Both branches create the same builder. Only when ExcludeInfoValues is
                        // off are info values switched on.
                        if (Connection.PQ(OptionKey.ExcludeInfoValues, false))
                        {
                            builder = new StatementParameterBuilder(Connection);
                        }
                        else
                        {
                            builder = new StatementParameterBuilder(Connection);
                            builder.SetIncludeInfoValues(true);
                        }
                        statementPreparer = builder.BuildParameters(qcf, parameters);
                    }
                    // The script file name cached as info:scriptname, such as Orders.rsd, is what
                    // identifies the script to CreateCommandReader.
                    return base.CreateCommandReader(execute, qcf, parameters, options, sFor.Br("info:scriptname"), statementPreparer);
                }
            }
            // Reached when no script applies, or for an .rsd script without methods. An inner
            // provider handles the command in either case.
            if (InnerProvider != null)
            {
                return this.InnerProvider.GetItemOptions(execute, parameters, options);
            }
            // Without an inner provider there are three outcomes. When ColumnMapRewriter.MM holds
            // and validation is on, the target is reported as an invalid stored procedure. An .rsd
            // script without methods returns null. Anything else is an invalid table, with a
            // generic message when GetProcedureName gives an empty name.
            if (ColumnMapRewriter.MM(qcf, this.Connection) && Connection.Po("ValidateStoredProcedureParameters", true))
            {
                int num2 = qcf.W();
                string tableName = ProviderBase2.GetProcedureName(qcf, num2);
                throw SqlExceptionFactory.CreateExceptionForInstance(ErrorCode.InvalidArgument, "<{0}> is not a valid stored procedure.", new object[] { tableName });
            }
            if (sFor != null)
            {
                return null;
            }
            string fullName = ProviderBase2.GetProcedureName(qcf, qcf.W());
            if (StringUtil2.CZ(fullName))
            {
                throw SqlExceptionFactory.CreateExceptionForInstance(ErrorCode.InvalidArgument, "The table is invalid.", new object[0]);
            }
            throw SqlExceptionFactory.CreateExceptionForInstance(ErrorCode.InvalidArgument, "<{0}> is not a valid table.", new object[] { fullName });
        }

        public override void Open()
        {
            if (InnerProvider != null)
            {
                InnerProvider.Open();
            }
        }

        public override void Close()
        {
            if (InnerProvider != null)
            {
                InnerProvider.Close();
            }
        }

        public override void Begin()
        {
            if (InnerProvider != null)
            {
                InnerProvider.Begin();
            }
        }

        #region IQueryContext, IResolver, IBatchRunner

        /// <summary>
        /// Wraps the source in a ConnectedCacheRequest on this connection and takes the same path
        /// as GetItemByRef.
        /// </summary>
        public IKeyStoreSource GetItem2(ConnectionSource qcf)
        {
            return GetItemByRef(new ConnectedCacheRequest(Connection, qcf));
        }

        /// <summary>
        /// A script whose info marks other:ispseudotable true gets an empty descriptor. Every other
        /// target goes to the IQueryContext returned by Connection.yd(), or gets an empty
        /// descriptor when that is null.
        /// </summary>
        public IKeyStoreSource GetItemByRef(CacheRequest execute)
        {
            ConnectionSource qcf = execute.us();
            ResultRow sForScriptInfo = GetScriptInfo(qcf);
            if (sForScriptInfo != null && StringUtil2.uD(sForScriptInfo.Br("other:ispseudotable"), false))
            {
                return new StateContext(ResultKind.Empty);
            }
            else
            {
                IQueryContext pseudoTableDescriber = Connection.yd();
                // Like FindItem, a missing describer gives an empty descriptor.
                return pseudoTableDescriber != null ? pseudoTableDescriber.GetItemByRef(execute) : new StateContext(ResultKind.Empty);
            }
        }

        /// <summary>
        /// No script lookup happens here. Only the IQueryContext from Connection.yd() is consulted,
        /// with the same empty fallback as GetItemByRef.
        /// </summary>
        public IKeyStoreSource FindItem(ConnectionSource qcf)
        {
            IQueryContext pseudoTableDescriber = Connection.yd();
            return pseudoTableDescriber != null ? pseudoTableDescriber.FindItem(qcf) : new StateContext(ResultKind.Empty);
        }

        /// <summary>
        /// These resolver calls forward only when the inner provider itself implements IResolver.
        /// Otherwise the two lookups return null and ResolveDispose does nothing.
        /// </summary>
        public IItemCollection ResolveFirst(string strProcName)
        {
            if (InnerProvider is IResolver)
            {
                return ((IResolver) InnerProvider).ResolveFirst(strProcName);
            }
            return null;
        }

        public IItemCollection ResolveSecond(string strProcName)
        {
            if (InnerProvider is IResolver)
            {
                return ((IResolver) InnerProvider).ResolveSecond(strProcName);
            }
            return null;
        }

        public void ResolveDispose(string strProcName)
        {
            if (InnerProvider is IResolver)
            {
                ((IResolver) InnerProvider).ResolveDispose(strProcName);
            }
        }

        public void RunBatchItem(TableInfo descriptor)
        {
        }

        public void RunBatchWithArgs(SelectQuery provider, ColumnInfo2[] ColumnsDesc)
        {
        }

        /// <summary>
        /// Starting a batch resolves ClearCache.rsb among the embedded scripts only. When it
        /// exists, a ClearCache request with an empty FPS and a fresh RequestResult is passed to
        /// Execute, and the returned context goes to ApplyFile with the resolved file. When the
        /// file is absent, nothing happens.
        /// </summary>
        public void StartBatch()
        {
            ScriptRepository qso = this.GetBuilder();
            ObjectInfo qd2 = qso.ResolvePath("ClearCache.rsb", ScriptRepository.FlagEmbedded);
            if (qd2 != null)
            {
                FPS fps = new FPS();
                RequestResult qff = new RequestResult();
                RequestContext thc = qso.Execute(ScriptRequest.Create("ClearCache", fps), qff);
                qso.ApplyFile(thc, qd2);
            }
        }

        public void StopBatch()
        {
        }

        public void RunBatchTarget(SelectQuery provider)
        {
        }

        #endregion

        /// <summary>
        /// Returns null, so GetScriptInfo falls back to ProviderBase2.GetProcedureName. A subclass
        /// may override this to choose another script name for a query.
        /// </summary>
        protected internal virtual string GetScriptName(SelectQuery qpo)
        {
            string input = null;
            return input;
        }

        #region Private methods

        /// <summary>
        /// Searches qdd.y for the exact text other:isinternal="true", so other spacing, quoting or
        /// casing is not recognized. An empty or null text is never treated as internal.
        /// </summary>
        private bool IsInternalScript(ObjectInfo qdd)
        {
            if (StringUtil2.CZ(qdd.y))
            {
                return false;
            }
            return qdd.y.Contains("other:isinternal=\"true\"");
        }

        private ResultRow GetScriptInfo(ConnectionSource execute)
        {
            ResultRow sFor = null;
            PropertyDictionary<string, object> props = execute.E();
            if (props != null && props.ContainsKey("@scriptinfo"))
            {
                sFor = (ResultRow) props.Y("@scriptinfo");
            }
            else
            {
                ICommandText qul = execute.q();
                int num = execute.W();
                string name = null;
                if (qul.c() != null)
                {
                    name = GetScriptName(qul.c().Tv());
                }
                string text = name == null ? ProviderBase2.GetProcedureName(execute, num) : name;
                bool flag = num == 1 && !qul.J();
                string text2 = text + "." + (flag ? "rsd" : "rsb");
                ScriptRepository qso = this.GetBuilder();
                ObjectInfo qd = qso.ResolvePath(text2, this.GetEnabledScriptTypes());
                if (qd != null)
                {
                    // .rsd scripts get full info from CreateScriptInfo. .rsb scripts get an empty
                    // row, so the catalog and schema checks below keep them.
                    if (flag)
                    {
                        ScriptRecord fmp = qso.CreateLoader(qd);
                        if (fmp != null)
                        {
                            sFor = CreateScriptInfo(fmp);
                        }
                    }
                    else
                    {
                        sFor = RowFactory.CreateRow();
                    }
                    // A script that names a catalog, or a schema, different under uQ from the one
                    // given in the query is rejected. An empty value on either side means no
                    // conflict.
                    if (!StringUtil2.CZ(sFor.Br("other:catalog")) && !StringUtil2.CZ(qul.c().Tv().GetCatalog()) && !StringUtil2.uQ(sFor.Br("other:catalog"), qul.c().Tv().GetCatalog()))
                    {
                        sFor = null;
                    }
                    else
                    {
                        if (!StringUtil2.CZ(sFor.Br("other:schema")) && !StringUtil2.CZ(qul.c().Tv().GetSchema()) && !StringUtil2.uQ(sFor.Br("other:schema"), qul.c().Tv().GetSchema()))
                        {
                            sFor = null;
                        }
                    }
                }
                // Only hits are cached, together with the file name and the rsd or rsb type, so a
                // miss is looked up again on the next call. A missing property dictionary is
                // created and attached with R so that later calls, and the set:* copy in
                // GetItemOptions, use the same dictionary.
                if (sFor != null)
                {
                    sFor.sf("info:scriptname", text2);
                    sFor.sf("info:scripttype", flag ? "rsd" : "rsb");
                    if (props == null)
                    {
                        props = new PropertyDictionary<string, object>();
                        execute.R(props);
                    }
                    props.W("@scriptinfo", sFor);
                }
            }
            return sFor;
        }

        /// <summary>
        /// Turns a script's result rows into ColumnInfo2 entries appended to ColumnsDesc, numbered
        /// from 0. SUMMARY rows set the version and the view flag. OUTPUT and DATA rows become
        /// columns, INPUT rows become pseudo columns, and rows of any other type are skipped.
        /// </summary>
        private void AddColumns(string strCatalog, string strSchema, string strTableName, ResultList<ResultRow> columns, ResultList<ColumnInfo2> ColumnsDesc)
        {
            int num = 0;
            int num2 = -1;
            // When Normalizeschema is on, columns whose info:normalized is set to a value that uD
            // does not read as true are dropped.
            bool flag = Connection.Po("Normalizeschema", false);
            MetadataReaderBase reader = Connection.bs();
            bool flag2 = false;
            for (int i = 0; i < columns.ra(); i++)
            {
                string strTypeName = null;
                ResultRow sFor = columns.LB(i);
                bool flag3 = false;
                string text = sFor.Br("info:type").ToUpper();
                if (text.Equals("SUMMARY"))
                {
                    // The version is read from row 0's other:version, with -1 as the default,
                    // whichever row is the summary. From 20 upward types go through
                    // QueryRowsFlagged, and below 20 through QueryRowsOrdered. A summary whose
                    // methods map to VIEW makes every later column read-only.
                    num2 = StringUtil2.uB(columns.LB(0).Br("other:version"), -1);
                    if (StringUtil2.uQ("VIEW", TableMethodsListToType(sFor.Br("info:methods"))))
                    {
                        flag2 = true;
                    }
                    continue;
                }
                if (!text.Equals("OUTPUT") && !text.Equals("DATA"))
                {
                    if (!text.Equals("INPUT"))
                    {
                        continue;
                    }
                    flag3 = true;
                }
                string name = sFor.Br("info:name");
                // Rows named rows@next under StringHelper.F are skipped. A trailing # marks an
                // array column, so Tags# becomes a column named Tags with IsArray=true.
                if (StringHelper.F(name, "rows@next"))
                {
                    continue;
                }
                if (name.EndsWith("#"))
                {
                    name = StringHelper.Y(name, 0, name.Length - 1);
                    strTypeName = "true";
                }
                string text2 = sFor.Br("info:datatype");
                // Defaults: the datatype is string, nullable is the inverse of iskey, and an empty
                // description takes the column name.
                if (StringUtil2.CZ(text2))
                {
                    text2 = "string";
                }
                string text3 = sFor.Br("info:references");
                bool flag4 = !StringUtil2.CZ(text3);
                bool flag5 = StringUtil2.uD(sFor.Br("info:iskey"), false);
                bool flag6 = flag2 || StringUtil2.uD(sFor.Br("info:isreadonly"), false);
                bool isNullable = StringUtil2.uD(sFor.Br("info:isnullable"), !flag5);
                bool isDbGenerated = StringUtil2.uD(sFor.Br("info:isdbgenerated"), false);
                string text4 = sFor.Br("info:description");
                if (text4 == null || text4.Length <= 0)
                {
                    text4 = name;
                }
                string s_getGenericDataTypeFromEvdeFenType = this.FilterIgnoredTypes(text2);
                string text5 = sFor.Br("info:columnsize");
                // longvarchar always uses DefaultLongVarCharColumnSize. Other types use
                // info:columnsize, giving -1 when it is absent and -1 as uB's fallback otherwise.
                int precision = StringUtil2.uQ("longvarchar", text2) ? this.DefaultLongVarCharColumnSize : (text5 == null ? -1 : StringUtil2.uB(text5, -1));
                int xsoType;
                int nativeColumnType;
                int sqlColumnType;
                int scale;
                TypeDescriptor rsvcsm;
                if (s_getGenericDataTypeFromEvdeFenType == null)
                {
                    xsoType = TypeMapper.W(text2);
                    try
                    {
                        rsvcsm = num2 >= 20 ? reader.QueryRowsFlagged(xsoType, precision, sFor.Br("info:precision"), sFor.Br("info:scale"), flag5 || flag4) : reader.QueryRowsOrdered(xsoType, precision, sFor.Br("info:precision"), sFor.Br("info:scale"), flag5 || flag4);
                    }
                    catch (Exception ex)
                    {
                        // Errors from the metadata reader are rethrown as InvalidArgument through
                        // ExceptionConverter, ending the whole column listing.
                        throw ExceptionConverter.ConvertWithContext(ex, ErrorCode.InvalidArgument);
                    }
                    nativeColumnType = 0;
                    scale = 0;
                    s_getGenericDataTypeFromEvdeFenType = "string";
                    sqlColumnType = reader.ResolveColumnIndex(xsoType, rsvcsm.S, rsvcsm.e, s_getGenericDataTypeFromEvdeFenType, flag5 || flag4);
                    xsoType = 16;
                }
                else
                {
                    xsoType = TypeMapper.W(s_getGenericDataTypeFromEvdeFenType);
                    try
                    {
                        rsvcsm = num2 >= 20 ? reader.QueryRowsFlagged(xsoType, precision, sFor.Br("info:precision"), sFor.Br("info:scale"), flag5 || flag4) : reader.QueryRowsOrdered(xsoType, precision, sFor.Br("info:precision"), sFor.Br("info:scale"), flag5 || flag4);
                    }
                    catch (Exception ex2)
                    {
                        throw ExceptionConverter.ConvertWithContext(ex2, ErrorCode.InvalidArgument);
                    }
                    sqlColumnType = rsvcsm.S;
                    nativeColumnType = rsvcsm.I;
                    scale = rsvcsm.e;
                }
                if (flag)
                {
                    string text7 = sFor.Br("info:normalized");
                    if (!StringUtil2.CZ(text7) && !StringUtil2.uD(text7, true))
                    {
                        continue;
                    }
                }
                // When Connection.Qu() holds, the column name is uppercased after the type work
                // and the normalize check, so additional properties keep their original keys.
                if (Connection.Qu())
                {
                    name = name.ToUpper();
                }
                // Every column carries IsStandardColumn=true and its upper-cased info:type. It
                // also carries IsArray, IsPseudoColumn, other, alias and required when they apply.
                ResultList<string> additionalProperties = new ResultList<string>();
                ProviderBase2.AddOrUpdatePair(additionalProperties, "IsStandardColumn", "true");
                if (!StringUtil2.CZ(strTypeName))
                {
                    ProviderBase2.AddOrUpdatePair(additionalProperties, "IsArray", strTypeName);
                }
                ProviderBase2.AddOrUpdatePair(additionalProperties, "info:type", text);
                if (flag3)
                {
                    ProviderBase2.AddOrUpdatePair(additionalProperties, "IsPseudoColumn", "true");
                }
                string text8 = sFor.Br("info:other");
                if (text8 != null)
                {
                    ProviderBase2.AddOrUpdatePair(additionalProperties, "other", text8);
                }
                string text9 = sFor.Br("info:alias");
                if (text9 != null)
                {
                    ProviderBase2.AddOrUpdatePair(additionalProperties, "alias", text9);
                }
                string text10 = sFor.Br("info:required");
                if (text10 != null)
                {
                    ProviderBase2.AddOrUpdatePair(additionalProperties, "required", text10);
                }
                // Other info:* keys are copied into additional properties, while keys in
                // knownInfoKeys are skipped. This is why InitKnownInfoKeys runs first. A key with
                // more than one value is joined with commas, so values a and b give "a,b".
                InitKnownInfoKeys();
                string[] array = sFor.BK("info:*");
                for (int j = 0; j < array.Length; j++)
                {
                    if (IsKnownInfoKey(array[j]))
                    {
                        continue;
                    }
                    if (sFor.Bs(array[j]) > 1)
                    {
                        TextBuilder qd = new TextBuilder();
                        for (int k = 0; k < sFor.Bs(array[j]); k++)
                        {
                            if (qd.D() > 0)
                            {
                                qd.Md(",");
                            }
                            qd.Md(sFor.sh(array[j], k));
                        }
                        ProviderBase2.AddOrUpdatePair(additionalProperties, array[j], qd.ToString());
                    }
                    else
                    {
                        ProviderBase2.AddOrUpdatePair(additionalProperties, array[j], sFor.Br(array[j]));
                    }
                }
                string[] array2 = sFor.BK("other:*");
                for (int l = 0; l < array2.Length; l++)
                {
                    ProviderBase2.AddOrUpdatePair(additionalProperties, array2[l], sFor.Br(array2[l]));
                }
                // An empty catalog or schema takes the connection defaults from oa and oB. Because
                // the parameters themselves are reassigned, the replacement also applies to every
                // later row.
                if (StringUtil2.CZ(strCatalog))
                {
                    strCatalog = Connection.oa();
                }
                if (StringUtil2.CZ(strSchema))
                {
                    strSchema = Connection.oB();
                }
                int m = TypeMapper.p(s_getGenericDataTypeFromEvdeFenType);
                // flag7 is true only for key columns that are also read-only, whether through
                // isreadonly or through a VIEW summary.
                bool flag7 = flag5 && flag6;
                ColumnsDesc.Add(new ColumnInfo2(num++, strCatalog, strSchema, strTableName, name, xsoType, m, sqlColumnType, nativeColumnType, scale, isDbGenerated, flag7, false, isNullable, flag6, flag5, false, text4, text3, additionalProperties));
            }
        }

        private string GetFileBaseName(string strSource)
        {
            string fileNameWithoutExtension = Path.GetFileNameWithoutExtension(strSource);
            return fileNameWithoutExtension;
        }

        /// <summary>
        /// Scans every dml entry, and the last key satisfying uQ against IsHidden decides the
        /// result. A missing or empty dml, or no such key, gives false, as does a value that uD
        /// does not read as true.
        /// </summary>
        private bool IsHidden(ScriptDetails sMethod)
        {
            bool result = false;
            if (sMethod.dml != null && sMethod.dml.D() > 0)
            {
                Cursor enumerator = sMethod.dml.I();
                while (enumerator.xi())
                {
                    string key = (string)enumerator.xC();
                    string text2 = (string)sMethod.dml.S(key);
                    if (StringUtil2.uQ("IsHidden", key))
                    {
                        result = StringUtil2.uD(text2, false);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Unlike IsHidden, returns the value of the first key satisfying uQ against
        /// collectionName. It returns null when dml is missing, empty, or lacks that key.
        /// </summary>
        private string GetMethodProperty(ScriptDetails sMethod, string collectionName)
        {
            if ((sMethod.dml != null) && (sMethod.dml.D() > 0))
            {
                Cursor enumerator = sMethod.dml.I();
                while (enumerator.xi())
                {
                    string key = (string)enumerator.xC();
                    if (StringUtil2.uQ(collectionName, key))
                    {
                        return (string) sMethod.dml.S(key);
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Turns a .rsb script's result rows into ProcedureParameterInfo entries numbered from 0,
        /// all under one procedure name. A summary row replaces that name with its info:title
        /// passed through Uf with " " and "", which affects only the rows after it.
        /// </summary>
        protected internal void AddParameters(string strCatalog, string strSchema, string strTableName, ResultList<ResultRow> columns, ResultList<ProcedureParameterInfo> ColumnsDesc)
        {
            string name = strTableName;
            int num = 0;
            RowEnumerator<ResultRow> enumerator = columns.c();
            try
            {
                while (enumerator.MoveNext())
                {
                    ResultRow current = enumerator.get_Current();
                    string text = current.Br("info:type");
                    if ((text != null) && StringHelper.F(text, "summary"))
                    {
                        name = StringUtil2.Uf(current.Br("info:title"), " ", "");
                        continue;
                    }
                    string text2 = current.Br("info:name");
                    string text3 = current.Br("info:datatype");
                    string remarks = current.Br("info:description");
                    string strTypeName = null;
                    // Defaults: nullable true, required false, sensitive false, and a missing or
                    // empty columnsize becomes "2000". A trailing # is cut from the name and marks
                    // IsArray, as in AddColumns.
                    bool isNullable = StringUtil2.uD(current.Br("info:isnullable"), true);
                    bool isRequired = StringUtil2.uD(current.Br("info:required"), false);
                    bool isSensitive = StringUtil2.uD(current.Br("info:issensitive"), false);
                    if (text2.EndsWith("#"))
                    {
                        text2 = StringHelper.Y(text2, 0, text2.Length - 1);
                        strTypeName = "true";
                    }
                    string text5 = current.Br("info:columnsize");
                    if ((text5 == null) || (text5.Length <= 0))
                    {
                        text5 = "2000";
                    }
                    string strDirection;
                    // Rows whose type is input under um are IN parameters. All others use
                    // other:paramType, or RESULT_COLUMN when that is empty.
                    if (StringUtil2.um(text, "input"))
                    {
                        strDirection = "IN";
                    }
                    else
                    {
                        string text7 = current.Br("other:paramType");
                        strDirection = StringUtil2.CZ(text7) ? "RESULT_COLUMN" : text7;
                    }
                    ResultList<string> additionalProperties = new ResultList<string>();
                    if (!StringUtil2.CZ(strTypeName))
                    {
                        ProviderBase2.AddOrUpdatePair(additionalProperties, "IsArray", strTypeName);
                    }
                    ProviderBase2.AddOrUpdatePair(additionalProperties, "IsEvdeFenProvided", "true");
                    string text8 = current.Br("info:streaminput");
                    if (!StringUtil2.CZ(text8))
                    {
                        ProviderBase2.AddOrUpdatePair(additionalProperties, "StreamInput", text8);
                    }
                    string text9 = current.Br("info:streamoutput");
                    if (!StringUtil2.CZ(text9))
                    {
                        ProviderBase2.AddOrUpdatePair(additionalProperties, "StreamOutput", text9);
                    }
                    if (StringUtil2.uQ("output", text))
                    {
                        ProviderBase2.AddOrUpdatePair(additionalProperties, "IsResultOutput", "true");
                    }
                    // A parameter named exactly "*" is marked IsHidden=true, in addition to
                    // IsResultOutput when its type is output.
                    if (text2.Equals("*"))
                    {
                        ProviderBase2.AddOrUpdatePair(additionalProperties, "IsHidden", "true");
                    }
                    // Bs("info:value") gives the count, and the entries are read as info:value#1
                    // through info:value#n and joined with commas. For example, a count of 2 with
                    // A and B gives "A,B". qd.k(0) is called on the new builder before the loop.
                    int num3 = current.Bs("info:value");
                    if (num3 > 0)
                    {
                        TextBuilder qd = new TextBuilder();
                        qd.k(0);
                        for (int i = 1; i <= num3; i++)
                        {
                            if (i > 1)
                            {
                                qd.Md(",");
                            }
                            qd.Md(current.Br("info:value#" + i));
                        }
                        ProviderBase2.AddOrUpdatePair(additionalProperties, "values", qd.ToString());
                    }
                    string text10 = current.Br("info:default");
                    if (text10 != null)
                    {
                        ProviderBase2.AddOrUpdatePair(additionalProperties, "default", text10);
                    }
                    string[] array = current.BK("other:*");
                    for (int j = 0; j < array.Length; j++)
                    {
                        ProviderBase2.AddOrUpdatePair(additionalProperties, array[j], current.Br(array[j]));
                    }
                    // The catalog and schema fall back to the connection defaults when empty, or
                    // when the connection's SupportsCatalogs or SupportsSchemas option is off. The
                    // option is checked again for each row.
                    if (StringUtil2.CZ(strCatalog) || !Connection.PQ(OptionKey.SupportsCatalogs, false))
                    {
                        strCatalog = Connection.oa();
                    }
                    if (StringUtil2.CZ(strSchema) || !Connection.PQ(OptionKey.SupportsSchemas, false))
                    {
                        strSchema = Connection.oB();
                    }
                    ColumnsDesc.Add(TypeMapper.t(strCatalog, strSchema, name, text2, strDirection, isNullable, isRequired, isSensitive, text3, text5, null, remarks, num++, additionalProperties));
                }
            }
            finally
            {
                if (enumerator != null)
                {
                    ((IDisposable)enumerator).Dispose();
                }
            }
        }

        /// <summary>
        /// Builds tables from .rsd scripts in every enabled source except embedded ones, then adds
        /// the standard tables when embedded scripts are enabled, sorts, and appends inner-provider
        /// tables. se keys each added table by GetTableKey, so a later source never repeats a table
        /// that an earlier one gave.
        /// </summary>
        private TableInfo[] GetScriptTables(string strCatalog, string strSchema, string strTableName, string[] tableTypes)
        {
            ScriptRepository qso = this.GetBuilder();
            int xsoTypeIndicator = this.GetEnabledScriptTypes();
            int showTypesFilter = xsoTypeIndicator & ~ScriptRepository.FlagEmbedded;
            ResultList<ResultRow> qsx = qso.ListObjects(showTypesFilter);
            PropertyDictionary<string, TableInfo> se = new PropertyDictionary<string, TableInfo>();
            TableList tables = new TableList();
            RowEnumerator<ResultRow> enumerator = qsx.c();
            try
            {
                while (enumerator.MoveNext())
                {
                    ResultRow current = enumerator.get_Current();
                    string text = current.Br("rsb:filename");
                    if (!StringUtil2.UB(text, ".rsd", true))
                    {
                        continue;
                    }
                    ObjectInfo qd = qso.ResolvePath(text, showTypesFilter);
                    if ((qd == null) || this.IsInternalScript(qd))
                    {
                        continue;
                    }
                    ScriptRecord qzp2 = qso.CreateLoader(qd);
                    ScriptDetails qvz2 = qzp2.E.c();
                    if (qvz2 == null)
                    {
                        continue;
                    }
                    string strTable;
                    if (ScriptRepository.FlagEmbedded == qd.g)
                    {
                        strTable = qvz2.w.Replace(" ", "");
                    }
                    else
                    {
                        strTable = this.GetFileBaseName(text);
                    }
                    bool isHidden = false;
                    ResultList<string> additionalProperties = new ResultList<string>();
                    string internalCatalog = null;
                    string internalSchema = null;
                    string tableType = null;

                    // In the definition properties, an isinternal key drops the script whatever
                    // its value. IsHidden, catalog, schema and tabletype fill their own variables,
                    // and every other key is kept as other: plus the key.
                    if (qvz2.dml != null && qvz2.dml.D() > 0)
                    {
                        if (qvz2.dml.ContainsKey("isinternal"))
                        {
                            continue;
                        }

                        Cursor enumerator2 = qvz2.dml.I();
                        while(enumerator2.xi())
                        {
                            string strKey = (string)enumerator2.xC();
                            string text7 = (string)qvz2.dml.S(strKey);
                            if (StringUtil2.uQ("IsHidden", strKey))
                            {
                                isHidden = StringUtil2.uD(text7, false);
                            }
                            else if (StringUtil2.uQ("catalog", strKey))
                            {
                                internalCatalog = text7;
                            }
                            else if (StringUtil2.uQ("schema", strKey))
                            {
                                internalSchema = text7;
                            }
                            else if (StringUtil2.uQ("tabletype", strKey))
                            {
                                tableType = text7;
                            }
                            else
                            {
                                ProviderBase2.AddOrUpdatePair(additionalProperties, "other:" + strKey, text7);
                            }
                        }
                    }
                    // Add physical location info
                    if (qd.g == ScriptRepository.FlagFileSystem)
                    {
                        ProviderBase2.AddOrUpdatePair(additionalProperties, "Location", qd.L);
                    }
                    // Without an explicit tabletype, the type comes from the script's methods
                    // through TableMethodsListToType, which throws for a methods list without GET
                    // and so ends the whole listing.
                    if (StringUtil2.CZ(tableType))
                    {
                        tableType = TableMethodsListToType(qvz2.P);
                    }
                    // The tableTypes and strTableName filters run after the definition has been
                    // read, so only matching scripts reach the verb and catalog steps.
                    if ((tableTypes != null) && !StringUtil2.uo(tableTypes, tableType))
                    {
                        continue;
                    }
                    if ((strTableName != null) && !StringUtil2.uQ(strTableName, strTable))
                    {
                        continue;
                    }
                    // The verbs from ParseHttpVerbs set three pairs. Bit 2 sets IsInsertable, bit
                    // 4 sets IsUpdateable, and bit 8 sets IsDeletable, each as "true" or "false".
                    int flag2 = this.ParseHttpVerbs(qvz2.P);
                    additionalProperties.Add("IsInsertable");
                    additionalProperties.Add((flag2 & 2) != 0 ? "true" : "false");
                    additionalProperties.Add("IsUpdateable");
                    additionalProperties.Add((flag2 & 4) != 0 ? "true" : "false");
                    additionalProperties.Add("IsDeletable");
                    additionalProperties.Add((flag2 & 8) != 0 ? "true" : "false");
                    string properties = StringUtil2.CZ(qvz2.A) ? null : qvz2.A;
                    string remarks = StringUtil2.CZ(qvz2.dmc) ? "" : qvz2.dmc;
                    string tableTypeString = tableType;
                    string catalogName = null;
                    string schemaName = null;
                    string s_defaultCatalogName = Connection.oa();
                    string s_defaultSchemaName = Connection.oB();
                    // The catalog is the script's own, else the requested one when
                    // supportsCatalogs is on, else the default. For example, with no script
                    // catalog, a request for Sales and supportsCatalogs off, the name becomes the
                    // default, and the check below then skips the table unless the default also
                    // equals Sales. Schemas follow the same rule.
                    if (!StringUtil2.CZ(internalCatalog))
                    {
                        catalogName = internalCatalog;
                    }
                    else if (supportsCatalogs && !StringUtil2.CZ(strCatalog))
                    {
                        catalogName = strCatalog;
                    }
                    else
                    {
                        catalogName = s_defaultCatalogName;
                    }
                    if (!StringUtil2.CZ(internalSchema))
                    {
                        schemaName = internalSchema;
                    }
                    else if (supportsSchemas && !StringUtil2.CZ(strSchema))
                    {
                        schemaName = strSchema;
                    }
                    else
                    {
                        schemaName = s_defaultSchemaName;
                    }
                    if (!StringUtil2.CZ(strCatalog) && !StringUtil2.uQ(catalogName, strCatalog))
                    {
                        continue;
                    }
                    if (!StringUtil2.CZ(strSchema) && !StringUtil2.uQ(schemaName, strSchema))
                    {
                        continue;
                    }
                    TableInfo item = new TableInfo(catalogName, schemaName, strTable, tableTypeString, properties, remarks, isHidden, additionalProperties);
                    se.W(GetTableKey(item), item);
                    tables.AddItem(item);
                }
            }
            finally
            {
                if (enumerator != null)
                {
                    ((IDisposable)enumerator).Dispose();
                }
            }
            // Standard tables are added only when embedded scripts are enabled, and only when
            // their keys are not yet in se.
            if ((xsoTypeIndicator & ScriptRepository.FlagEmbedded) != 0)
            {
                TableInfo[] qddArray = this.GetStandardTables(strCatalog, strSchema, strTableName, tableTypes);
                if (qddArray != null)
                {
                    foreach (TableInfo rdd7 in qddArray)
                    {
                        if (!se.ContainsKey(GetTableKey(rdd7)))
                        {
                            tables.AddItem(rdd7);
                            se.W(GetTableKey(rdd7), rdd7);
                        }
                    }
                }
            }
            // Only script and standard tables are sorted. Inner-provider tables are appended
            // afterwards in their own order.
            tables.Sort();
            ResultList<TableInfo> rddArray4 = tables.GetItems();
            if (InnerProvider != null)
            {
                TableInfo[] qddArray2 = InnerProvider.GetViews(strCatalog, strSchema, strTableName, tableTypes);
                if (qddArray2 != null)
                {
                    foreach (TableInfo rdd8 in qddArray2)
                    {
                        if (!se.ContainsKey(GetTableKey(rdd8)))
                        {
                            rddArray4.Add(rdd8);
                            se.W(GetTableKey(rdd8), rdd8);
                        }
                    }
                }
            }
            TableInfo[] rddArray3 = rddArray4.Y(typeof(TableInfo));
            return rddArray3;
        }

        /// <summary>
        /// Builds tables from the list returned by GetFlavor().I(). Element 0 of each array is the
        /// table type, and the remaining elements are read as key and value pairs. For example, an
        /// array of VIEW, title, Items, desc and All items gives a table named Items of type VIEW.
        /// Every entry carries IsStandardTable=true.
        /// </summary>
        private TableInfo[] GetStandardTables(string strCatalog, string strSchema, string strTableName, string[] tableTypes)
        {
            TableList tables = new TableList();
            string catalog = Connection.oa();
            string schema = Connection.oB();
            using (List<string[]>.Enumerator enumerator = GetFlavor().I().GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    string[] chArray = enumerator.Current;
                    string name = chArray[0];
                    string internalCatalog = null;
                    string internalSchema = null;
                    string title = null;
                    string prop = "";
                    string description = "";
                    bool isHidden = false;
                    bool isInternal = false;
                    ResultList<string> additionalProperties = new ResultList<string>();
                    additionalProperties.Add("IsStandardTable");
                    additionalProperties.Add("true");
                    for (int i = 1; i < chArray.Length; i += 2)
                    {
                        string key = chArray[i];
                        string val = chArray[i + 1];
                        if (StringUtil2.uQ(key, "title"))
                        {
                            title = val;
                        }
                        else if (StringUtil2.uQ(key, "prop"))
                        {
                            prop = val;
                        }
                        else if (StringUtil2.uQ(key, "desc"))
                        {
                            description = val;
                        }
                        else if (StringUtil2.uQ(key, "description"))
                        {
                            description = val;
                        }
                        else if (StringUtil2.uQ(key, "other:catalog"))
                        {
                            internalCatalog = val;
                        }
                        else if (StringUtil2.uQ(key, "other:schema"))
                        {
                            internalSchema = val;
                        }
                        else if (StringUtil2.uQ(key, "other:ishidden"))
                        {
                            isHidden = StringUtil2.uN(val, false);
                        }
                        else if (StringUtil2.uQ(key, "other:isinternal"))
                        {
                            // other:isinternal stops reading the remaining pairs, whether it is
                            // true or false, and when true the entry is dropped. Any pair whose
                            // key starts with other:, including catalog, schema and ishidden, is
                            // also copied into additional properties.
                            isInternal = StringUtil2.uN(val, false);
                            break;
                        }
                        if (StringUtil2.UU(key, "other:", true))
                        {
                            additionalProperties.Add(key);
                            additionalProperties.Add(val);
                        }
                    }
                    if (isInternal)
                    {
                        continue;
                    }
                    // An unset catalog or schema uses the requested one when the matching support
                    // flag is on, and the connection default otherwise. The request filters then
                    // apply to the name that results.
                    if (StringUtil2.CZ(internalCatalog))
                    {
                        internalCatalog = supportsCatalogs && !StringUtil2.CZ(strCatalog) ? strCatalog : catalog;
                    }
                    if (StringUtil2.CZ(internalSchema))
                    {
                        internalSchema = supportsSchemas && !StringUtil2.CZ(strSchema) ? strSchema : schema;
                    }
                    // An entry is skipped when its catalog or schema differs from a given request
                    // value, when its title differs from strTableName, or when its type is not in
                    // tableTypes.
                    if ((!StringUtil2.CZ(strCatalog) && !StringUtil2.uQ(internalCatalog, strCatalog)) || (!StringUtil2.CZ(strSchema) && !StringUtil2.uQ(internalSchema, strSchema)) || (strTableName != null && !StringUtil2.uQ(title, strTableName)) || (tableTypes != null && !StringUtil2.uo(tableTypes, name)))
                    {
                        continue;
                    }
                    tables.AddItem(new TableInfo(internalCatalog, internalSchema, title, name, prop, description, isHidden, additionalProperties));
                }
            }
            TableInfo[] rddArray = tables.ToArray();
            return rddArray;
        }

        /// <summary>
        /// Joins the non-empty values of c(), k() and Y() each with a trailing dot, then J(), and
        /// lowercases the result. For example, parts Main, dbo, Orders and Id give
        /// "main.dbo.orders.id", and an empty second part gives "main.orders.id".
        /// </summary>
        private static string GetColumnKey(ColumnInfo2 fcd)
        {
            TextBuilder qd = new TextBuilder();
            if (!StringUtil2.CZ(fcd.c()))
            {
                qd.Md(fcd.c() + ".");
            }
            if (!StringUtil2.CZ(fcd.k()))
            {
                qd.Md(fcd.k() + ".");
            }
            if (!StringUtil2.CZ(fcd.Y()))
            {
                qd.Md(fcd.Y() + ".");
            }
            if (!StringUtil2.CZ(fcd.J()))
            {
                qd.Md(fcd.J());
            }
            return qd.ToString().ToLower();
        }

        /// <summary>
        /// Joins W() and b() with dots, skipping empty ones, then appends the InternalTableName
        /// property when present and E() otherwise, and lowercases the result. For example, Main,
        /// dbo and Orders give "main.dbo.orders".
        /// </summary>
        private static string GetTableKey(TableInfo tda)
        {
            TextBuilder qd = new TextBuilder();
            if (!StringUtil2.CZ(tda.W()))
            {
                qd.Md(tda.W() + ".");
            }
            if (!StringUtil2.CZ(tda.b()))
            {
                qd.Md(tda.b() + ".");
            }
            string text = tda.vs("InternalTableName");
            if (text == null)
            {
                text = tda.E();
            }
            qd.Md(text);
            return qd.ToString().ToLower();
        }

        /// <summary>
        /// An empty list gives TABLE. A single entry gives VIEW when it matches GET and throws
        /// otherwise. A comma list must contain GET or it throws, and it gives TABLE when POST,
        /// MERGE or DELETE also appears, else VIEW. For example, GET with GETDELETED gives VIEW,
        /// while GET with POST gives TABLE.
        /// </summary>
        private static string TableMethodsListToType(string methodsList)
        {
            if (StringUtil2.CZ(methodsList))
            {
                return "TABLE";
            }
            if (!methodsList.Contains(","))
            {
                if (StringHelper.F(methodsList, "GET"))
                {
                    return "VIEW";
                }
                throw SqlExceptionFactory.CreateExceptionForInstance(ErrorCode.InvalidArgument, "Invalid method {0} found in the script.", new object[] { methodsList });
            }
            bool flag = false;
            bool flag2 = false;
            bool flag3 = false;
            bool flag4 = false;
            bool flag5 = false;
            string[] strArray = StringUtil2.Ue(methodsList, true, ", ");
            foreach (string strA in strArray)
            {
                if (StringHelper.F(strA, "GET"))
                {
                    flag = true;
                }
                else if (StringHelper.F(strA, "GETDELETED"))
                {
                    flag2 = true;
                }
                else if (StringHelper.F(strA, "POST"))
                {
                    flag3 = true;
                }
                else if (StringHelper.F(strA, "MERGE"))
                {
                    flag4 = true;
                }
                else if (StringHelper.F(strA, "DELETE"))
                {
                    flag5 = true;
                }
            }
            if (!flag)
            {
                throw SqlExceptionFactory.CreateExceptionForInstance(ErrorCode.InvalidArgument, "Invalid method {0} found in the script.", new object[] { methodsList });
            }
            bool flag6 = (flag3 || flag4) || flag5;
            return flag6 ? "TABLE" : "VIEW";
        }

        /// <summary>
        /// An unset EnabledScriptTypes enables file system, embedded and repository scripts.
        /// Otherwise each of FILE, BUILDIN and CUSTOMIZED that uz finds in the list adds its flag,
        /// so a list with only FILE gives FlagFileSystem. A MetadataSources value of User overrides
        /// all of this with FlagRepository | FlagFileSystem.
        /// </summary>
        private int GetEnabledScriptTypes()
        {
            int num;
            string str2;
            string rx = Connection.rx("EnabledScriptTypes");
            if (StringUtil2.CZ(rx))
            {
                num = (ScriptRepository.FlagFileSystem | ScriptRepository.FlagEmbedded) | ScriptRepository.FlagRepository;
            }
            else
            {
                string[] array = StringUtil2.ky(rx, ",");
                num = 0;
                if (StringUtil2.uz(array, "FILE") > -1)
                {
                    num |= ScriptRepository.FlagFileSystem;
                }
                if (StringUtil2.uz(array, "BUILDIN") > -1)
                {
                    num |= ScriptRepository.FlagEmbedded;
                }
                if (StringUtil2.uz(array, "CUSTOMIZED") > -1)
                {
                    num |= ScriptRepository.FlagRepository;
                }
            }
            return (str2 = Connection.rx("MetadataSources")) != null && StringUtil2.uQ(str2, "User") ? ScriptRepository.FlagRepository | ScriptRepository.FlagFileSystem : num;
        }

        /// <summary>
        /// A linear search using uQ. It relies on InitKnownInfoKeys having filled the array, which
        /// AddColumns does before each use.
        /// </summary>
        private static bool IsKnownInfoKey(string strKey)
        {
            for (int i = 0; i < knownInfoKeys.Length; i++)
            {
                if (StringUtil2.uQ(knownInfoKeys[i], strKey))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Fills the array on the first call, and later calls leave it unchanged.
        /// </summary>
        private static void InitKnownInfoKeys()
        {
            if (knownInfoKeys == null)
            {
                string[] g = new string[] { "info:type", "info:name", "info:datatype",
                    "info:iskey", "info:isreadonly", "info:isnullable", "info:description",
                    "info:columnsize", "info:scale", "info:references" };
                knownInfoKeys = g;
            }
        }

        /// <summary>
        /// Builds the info row for an .rsd script. The definition's dmk, P, A and dmc become the
        /// rsb:opname, rsb:methods, rsb:properties and rsb:description values, and each dml key
        /// becomes other: plus the key. Parameter nodes under group nodes in dlf with a non-empty
        /// attr and a non-null value add set: plus attr, which GetItemOptions later copies out.
        /// </summary>
        private static ResultRow CreateScriptInfo(ScriptRecord sProc)
        {
            ResultRow sFor = RowFactory.CreateRow();
            ScriptDetails methodInfo = sProc.E.c();
            if (methodInfo != null)
            {
                sFor.sf("rsb:opname", methodInfo.dmk);
                sFor.sf("rsb:methods", methodInfo.P);
                sFor.sf("rsb:properties", methodInfo.A);
                sFor.sf("rsb:description", methodInfo.dmc);

                if (methodInfo.dml != null && methodInfo.dml.D() > 0)
                {
                    Cursor enumerator = methodInfo.dml.I();
                    while (enumerator.xi())
                    {
                        string key = (string)enumerator.xC();
                        sFor.sf("other:" + key, (string) methodInfo.dml.S(key));
                    }
                }
            }
            if (sProc.dlf != null)
            {
                for (int m = 0; m < sProc.dlf.X(); m++)
                {
                    ScriptNode node = sProc.dlf.E(m);
                    if (node != null && node.i is ScriptGroupNode)
                    {
                        for (int n = 0; n < node.X(); n++)
                        {
                            ScriptNode child = node.E(n);
                            if (child != null && child.i is ScriptParameterNode)
                            {
                                string ex = null;
                                string value = null;
                                System.Collections.IEnumerator enumerator2 = child.dfq.GetEnumerator();
                                try
                                {
                                    while (enumerator2.MoveNext())
                                    {
                                        object current = enumerator2.Current;
                                        if (current is ScriptAttribute)
                                        {
                                            ScriptAttribute entries = (ScriptAttribute)current;
                                            if (StringUtil2.uQ("attr", entries.k()))
                                            {
                                                ex = entries.S();
                                            }
                                            else
                                            {
                                                if (StringUtil2.uQ("value", entries.k()))
                                                {
                                                    value = entries.S();
                                                }
                                            }
                                        }
                                    }
                                }
                                finally
                                {
                                    System.IDisposable disposable = enumerator2 as System.IDisposable;
                                    if (disposable != null)
                                    {
                                        disposable.Dispose();
                                    }
                                }
                                if (!StringUtil2.CZ(ex) && (value != null))
                                {
                                    sFor.sf("set:" + ex, value);
                                }
                            }
                        }
                    }
                }
            }
            return sFor;
        }

        /// <summary>
        /// Returns the catalog and schema pairs allowed by the request. With both supported, it
        /// walks the catalogs from oz, or a single null catalog when oz is null, and their schemas
        /// from rw. With only catalogs supported, it pairs each catalog with the default schema.
        /// With only schemas supported, it uses the schemas of the default catalog. With neither,
        /// it returns the single default pair when it matches. A null argument matches anything.
        /// </summary>
        private SessionInfo[] GetCatalogSchemas(string strCatalog, string strSchema)
        {
            ResultList<SessionInfo> qfx = new ResultList<SessionInfo>();
            string str = Connection.oa();
            string str2 = Connection.oB();
            if (Connection.cN(OptionKey.SupportsCatalogs) && Connection.cN(OptionKey.SupportsSchemas))
            {
                CatalogInfo[] ke = Connection.oz();
                // When oz returns null, the loop runs once with a null catalog, and rw is asked
                // for the schemas of that null catalog.
                int num = (ke == null) ? 1 : ke.Length;
                for (int i = 0; i < num; i++)
                {
                    string str3 = null;
                    if (ke != null)
                    {
                        str3 = ke[i].E();
                        if ((strCatalog != null) && !StringUtil2.uQ(strCatalog, str3))
                        {
                            continue;
                        }
                    }
                    SessionInfo[] qzArray = Connection.rw(str3);
                    if (qzArray != null)
                    {
                        foreach (SessionInfo item in qzArray)
                        {
                            SessionInfo qz = item;
                            if ((strSchema == null) || StringUtil2.uQ(strSchema, qz.GetValue()))
                            {
                                // A schema entry with no name is renamed to the catalog it was
                                // listed under, so every returned pair carries a catalog.
                                if (qz.GetName() == null)
                                {
                                    qz = SessionInfo.WithNameValue(qz, str3, qz.GetValue());
                                }
                                qfx.Add(qz);
                            }
                        }
                    }
                }
            }
            else if (Connection.cN(OptionKey.SupportsCatalogs))
            {
                CatalogInfo[] qeArray2 = Connection.oz();
                if ((qeArray2 != null) && (qeArray2.Length > 0))
                {
                    foreach (CatalogInfo qe in qeArray2)
                    {
                        if ((strCatalog == null) || StringUtil2.uQ(strCatalog, qe.E()))
                        {
                            if (((strSchema == null) || StringUtil2.uQ(strSchema, str2)))
                            {
                                qfx.Add(new SessionInfo(qe.E(), str2, null));
                            }
                        }
                    }
                }
            }
            else if (Connection.cN(OptionKey.SupportsSchemas))
            {
                SessionInfo[] qzArray3 = Connection.rw(str);
                if (qzArray3 != null)
                {
                    foreach (SessionInfo item2 in qzArray3)
                    {
                        SessionInfo qz2 = item2;
                        if (strCatalog == null || StringUtil2.uQ(strCatalog, str))
                        {
                            if (qz2.GetName() == null)
                            {
                                qz2 = SessionInfo.WithNameValue(qz2, str, qz2.GetValue());
                            }
                            if ((strSchema == null) || StringUtil2.uQ(strSchema, qz2.GetValue()))
                            {
                                qfx.Add(qz2);
                            }
                        }
                    }
                }
            }
            else if ((strCatalog == null || StringUtil2.uQ(strCatalog, str)) && (strSchema == null || StringUtil2.uQ(strSchema, str2)))
            {
                qfx.Add(new SessionInfo(str, str2, null));
            }
            return qfx.J();
        }

        /// <summary>
        /// Returns the index of the first entry whose W() is 1 or 2 and whose X() satisfies uQ
        /// against the name normalized by NameNormalizer.Nm, or -1 when none does.
        /// </summary>
        private static int FindParameterByName(ResultList<ProcedureParameterInfo> colz, string strName)
        {
            strName = NameNormalizer.Nm(strName);
            for (int i = 0; i < colz.ra(); i++)
            {
                ProcedureParameterInfo qdw = colz.LB(i);
                if (((qdw.W() == 1) || (qdw.W() == 2)) && StringUtil2.uQ(qdw.X(), strName))
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Returns the index of the first entry at or after start whose W() is 1 or 2, or -1 when
        /// none follows.
        /// </summary>
        private static int FindNextInputParameter(ResultList<ProcedureParameterInfo> colz, int start)
        {
            for (int i = start; i < colz.ra(); i++)
            {
                ProcedureParameterInfo qdw = colz.LB(i);
                if ((qdw.W() == 1) || (qdw.W() == 2))
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Throws for the first remaining entry whose W() is 1 or 2, that is not marked IsArray,
        /// for which ul() holds, and that has no default property. This runs on the parameters no
        /// argument has taken.
        /// </summary>
        private static void CheckRequiredParameters(string strProcName, ResultList<ProcedureParameterInfo> colz)
        {
            for (int i = 0; i < colz.ra(); i++)
            {
                ProcedureParameterInfo qdw = colz.LB(i);
                if (((qdw.W() == 1) || (qdw.W() == 2)) && !StringUtil2.uD(qdw.vs("IsArray"), false))
                {
                    if ((qdw.ul() && (qdw.vs("default") == null)))
                    {
                        throw SqlExceptionFactory.CreateExceptionForInstance(ErrorCode.InvalidArgument, "The parameter [{0}] is required to have a value in order to execute [{1}].", new object[] { qdw.X(), strProcName });
                    }
                }
            }
        }

        /// <summary>
        /// Matches named arguments to procedure parameters. Each matched non-array parameter moves
        /// from source to colz, while array parameters stay in source. An argument without a name
        /// throws the mixing error. An unknown name throws only when isNameRequired holds and no
        /// earlier argument took that name. Whatever stays in source then goes to
        /// CheckRequiredParameters.
        /// </summary>
        private static void ValidateNamedParameters<A>(string strProcName, ParameterList procedureParams, IList<A> parameterz, bool isNameRequired) where A : class
        {
            ResultList<ProcedureParameterInfo> source = new ResultList<ProcedureParameterInfo>((IEnumerable<ProcedureParameterInfo>) procedureParams.GetItems());
            ResultList<ProcedureParameterInfo> colz = new ResultList<ProcedureParameterInfo>();
            if (parameterz == null)
            {
                parameterz = new ResultList<A>();
            }
            for (int i = 0; i < parameterz.Count; i++)
            {
                bool flag;
                int num3;
                string parameterName = null;
                A item = parameterz[i];
                if (item is Expression2)
                {
                    parameterName = (item as Expression2).F();
                }
                else if (item is BindParameter)
                {
                    parameterName = (item as BindParameter).GetName();
                }
                if (!StringUtil2.CZ(parameterName))
                {
                    flag = false;
                }
                else
                {
                    flag = true;
                }
                if (flag)
                {
                    throw SqlExceptionFactory.CreateExceptionForInstance(ErrorCode.InvalidArgument, "Cannot mix named and positional EXEC parameters", new object[0]);
                }
                if ((num3 = FindParameterByName(source, parameterName)) >= 0)
                {
                    if (StringUtil2.uD(source.LB(num3).vs("IsArray"), false))
                    {
                        continue;
                    }
                    colz.Add(source.LB(num3));
                    source.U(num3);
                    continue;
                }
                if (isNameRequired && (FindParameterByName(colz, parameterName) < 0))
                {
                    throw SqlExceptionFactory.CreateExceptionForInstance(ErrorCode.InvalidArgument, "The parameter '{0}' does not exist.", new object[] { parameterName });
                }
            }
            CheckRequiredParameters(strProcName, source);
        }

        /// <summary>
        /// Each argument takes the next input parameter at or after num3. A non-array parameter is
        /// removed and num3 stays on its index. An array parameter is kept and num3 moves past it.
        /// For example, with inputs a, b (array) and c and three arguments, a and c are removed and
        /// b remains. With arePositionalParametersAllowed true, a named argument throws.
        /// </summary>
        private static void ValidatePositionalParameters<ParameterType>(string strProcName, ParameterList procedureParams, IList<ParameterType> parameterz, bool isNameRequired, bool arePositionalParametersAllowed) where ParameterType : class
        {
            string parameterName;
            ResultList<ProcedureParameterInfo> source = new ResultList<ProcedureParameterInfo>((IEnumerable<ProcedureParameterInfo>) procedureParams.GetItems());
            int num3 = 0;
            int start = 0;
            if (parameterz == null)
            {
                parameterz = new ResultList<ParameterType>();
            }
            for (; start < parameterz.Count; start++)
            {
                int num2;
                ParameterType item = parameterz[start];
                parameterName = null;
                if (item is Expression2)
                {
                    parameterName = (item as Expression2).F();
                }
                else if (item is VariableExpression)
                {
                    parameterName = (item as VariableExpression).GetName();
                }
                else if (item is BindParameter)
                {
                    parameterName = (item as BindParameter).GetName();
                }
                if (arePositionalParametersAllowed && !StringUtil2.CZ(parameterName))
                {
                    throw SqlExceptionFactory.CreateExceptionForInstance(ErrorCode.InvalidArgument, "Cannot mix named and positional EXEC parameters", new object[0]);
                }
                if ((num2 = FindNextInputParameter(source, num3)) >= 0)
                {
                    if (StringUtil2.uD(source.LB(num2).vs("IsArray"), false))
                    {
                        num3 = num2 + 1;
                    }
                    else
                    {
                        source.U(num2);
                        num3 = num2;
                    }
                    continue;
                }
                if (isNameRequired)
                {
                    // When no input parameter is left for an argument, the error names the
                    // argument, or its position when it has no name.
                    throw SqlExceptionFactory.CreateExceptionForInstance(ErrorCode.InvalidArgument, "The parameter '{0}' does not exist.", new object[] { parameterName == null ? start.ToString() : parameterName });
                }
            }
            CheckRequiredParameters(strProcName, source);
        }

        /// <summary>
        /// Checks EXEC arguments against the procedure's parameters. All parameters must share the
        /// first one's l() value, otherwise the ambiguous-schema error is thrown. The arguments
        /// then come from a ProcedureBase node, from a TableBase node (positional only, with no
        /// mixing check), or from the native bind parameters. isNameRequired is !tvp.J() in each
        /// case.
        /// </summary>
        private static void ValidateProcedureParameters(ParameterList stdParams, ProcedureParameterCollection tvp, BindParameterList nativeProperties)
        {
            QueryNode qargs = ((QueryExecutor2) tvp).GetQuery().c();
            string name = (stdParams.Count() > 0) ? ((NamedItemList<ProcedureParameterInfo>) stdParams).GetItemAt(0).l() : null;
            ExpressionList<Expression2> qhw = null;
            foreach (ProcedureParameterInfo current in stdParams.GetItems())
            {
                if (!StringUtil2.uQ(name, current.l()))
                {
                    throw SqlExceptionFactory.CreateExceptionForInstance(ErrorCode.InvalidArgument, "Ambiguous stored procedure reference found in multiple schemas, please specify schema name for procedure [{0}].", new object[] { qargs == null ? ((QueryExecutor2) tvp).GetQuery().k() : qargs.W() });
                }
            }
            if (qargs is ProcedureBase)
            {
                qhw = ((ProcedureBase) qargs).Th();
                // The first argument decides the style: named when it has a name, or when there
                // are no arguments, and positional otherwise. The native branch below applies the
                // same rule to the bind parameters.
                bool flag = true;
                if (qhw.l() > 0)
                {
                    flag = !StringUtil2.CZ(qhw.t(0).F());
                }
                if (flag)
                {
                    ValidateNamedParameters<Expression2>(qargs.W(), stdParams, qhw, !tvp.J());
                }
                else
                {
                    ValidatePositionalParameters<Expression2>(qargs.W(), stdParams, qhw, !tvp.J(), true);
                }
            }
            else if (qargs is TableBase)
            {
                ValidatePositionalParameters<VariableExpression>(qargs.W(), stdParams, qargs.D(), !tvp.J(), false);
            }
            else
            {
                bool list = true;
                if ((nativeProperties != null) && (nativeProperties.l() > 0))
                {
                    list = !StringUtil2.CZ(nativeProperties.t(0).GetName());
                }
                if (list)
                {
                    ValidateNamedParameters<BindParameter>(((QueryExecutor2) tvp).GetQuery().k(), stdParams, nativeProperties, !tvp.J());
                }
                else
                {
                    ValidatePositionalParameters<BindParameter>(((QueryExecutor2) tvp).GetQuery().k(), stdParams, nativeProperties, !tvp.J(), true);
                }
            }
        }
        #endregion
    }
}
