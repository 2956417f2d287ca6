/*
 * Reads metadata lists from the statement builder returned by GetDialect: function rows, function
 * parameter rows, per-table key rows and catalog/schema groups. Each list is then narrowed with
 * LikePattern filters before it is converted to an array. When the FilterMetadataLocally setting
 * is true, the raw arguments go straight to the builder. Otherwise the code either fetches
 * everything, when the list is named in LocallyFilteredMetadata, or sends only literal values to
 * the server, iterating scopes when options ask, and collects the restrictions that ApplyFilters
 * enforces in memory. ReadFunctionParameters calls ReadFunctions to enumerate functions, and
 * ReadFunctions calls ReadRoutines to enumerate schemas. Builders come from a ComponentFactory
 * created lazily in the holder field, and the nested LoggedSchemaReader wraps a builder to log
 * timings and rewrite catalog, schema and column names by the settings cache.
 */
using System;
using System.Threading;

namespace DataProvider {
    internal partial class ConnectionContext : IDatabaseEx, IDatabase, IOptionWriter {

        /// <summary>
        /// Returns function rows for catalog f, schema i and function name w. The options decide
        /// whether names are patterns, whether each schema is queried separately, whether the extra
        /// Kind 1001 filter is skipped, and whether rows are sorted.
        /// </summary>
        internal SchemaEntry[] ReadFunctions(string f, string i, string w, FunctionOptions2 ab) {
            IStatementBuilder ac = this.GetDialect();
            // Each argument is parsed into a LikePattern tied to a field name. Its Kind decides
            // below whether it is sent to the server, kept as an in-memory filter, or both.
            LikePattern ad = LikePattern.Parse(f, "CatalogName", ab.UsePatterns);
            LikePattern ae = LikePattern.Parse(i, "SchemaName", ab.UsePatterns);
            LikePattern af = LikePattern.Parse(w, "FunctionName", ab.UsePatterns);
            ProcedureCollection ag = new ProcedureCollection();
            // Collects the patterns that ApplyFilters enforces after the rows are fetched. On the
            // direct path, only the IncludeAll step can add one.
            RecordList2<LikePattern> ah = new RecordList2<LikePattern>();
            // ai is reused as a scratch flag, and every if in this method enters its body when ai
            // is false. Here that means a true FilterMetadataLocally setting takes the direct
            // path.
            bool ai = !this.GetBoolSetting(ConnectionOption.FilterMetadataLocally, false);
            if (!ai) {
                // Direct path: the raw arguments, patterns or not, go to the builder and no
                // per-argument restriction is added, so matching rests on the server.
                ag.AddRange(ac.GetTriggers(f, i, w));
            } else {
                // Looks up the exact name "Functions" in the LocallyFilteredMetadata array. A null
                // array gives -1 from IndexOfName and so selects the else branch.
                ai = IndexOfName((string[])this.GetSettingValue(ConnectionOption.LocallyFilteredMetadata), "Functions") <= -1;
                if (!ai) {
                    // Fetches every function with null restrictions and leaves all narrowing to
                    // the patterns added below, one per argument whose Kind is not 0. For example,
                    // a Kind 1 catalog with Kind 0 schema and name adds only the catalog pattern.
                    ag.AddRange(ac.GetTriggers(null, null, null));
                    ai = ad.Kind == 0;
                    if (!ai) {
                        ah.Add(ad);
                    }
                    ai = ae.Kind == 0;
                    if (!ai) {
                        ah.Add(ae);
                    }
                    ai = af.Kind == 0;
                    if (!ai) {
                        ah.Add(af);
                    }
                } else {
                    // Only a Kind 1 pattern reaches the server, as its Pattern text; any other
                    // kind becomes null there. If IsRestrictionKind accepts it, it is checked in
                    // memory instead.
                    string aj = ad.Kind == 1 ? ad.Pattern : null;
                    string ak = ae.Kind == 1 ? ae.Pattern : null;
                    // On this path the function name is never sent to the server; af is always
                    // added to the filters at the end of the branch.
                    string al = null;
                    ai = !ab.IterateSchemas;
                    if (!ai) {
                        // With IterateSchemas set, ReadRoutines lists catalog/schema groups from
                        // the raw f and i. The builder is then queried once per group with its
                        // GetName and GetAlias values.
                        FieldGroup[] an = this.ReadRoutines(f, i);
                        foreach (FieldGroup ap in an) {
                            ag.AddRange(ac.GetTriggers(ap.GetName(), ap.GetAlias(), al));
                        }
                    } else {
                        // Otherwise one query is made with the literal catalog and schema, or null
                        // for either one that was not Kind 1.
                        ag.AddRange(ac.GetTriggers(aj, ak, al));
                    }
                    // Only kinds accepted by IsRestrictionKind become in-memory filters, so a Kind
                    // 0 or Kind 1 catalog adds nothing here.
                    ai = !IsRestrictionKind(ad);
                    if (!ai) {
                        ah.Add(ad);
                    }
                    ai = !IsRestrictionKind(ae);
                    if (!ai) {
                        ah.Add(ae);
                    }
                    // The function-name pattern is added whatever its Kind, because the server
                    // queries on this path never receive it.
                    ah.Add(af);
                }
            }
            ai = ab.IncludeAll;
            if (!ai) {
                // Unless IncludeAll is set, a Kind 1001 pattern on FunctionName is added on every
                // path, including the direct one. IsRestrictionKind does not accept this kind.
                ah.Add(new LikePattern(1001, null, null, "FunctionName"));
            }
            // Filters run before sorting, so SortRows orders only the rows that passed.
            ag.ApplyFilters(ah);
            ai = !ab.Sort;
            if (!ai) {
                ag.SortRows();
            }
            SchemaEntry[] aq = ag.ToArray();
            return aq;
        }

        /// <summary>
        /// Returns parameter rows for functions matching f, i and w. It follows ReadFunctions but
        /// uses the builder's GetUniqueKeys query and a ParameterCollection, and adds a fixed
        /// ColumnType filter at the end.
        /// </summary>
        internal ColumnInfo2[] ReadFunctionParameters(string f, string i, string w, FunctionOptions ab) {
            IStatementBuilder ac = this.GetDialect();
            LikePattern ad = LikePattern.Parse(f, "CatalogName", ab.UsePatterns);
            LikePattern ae = LikePattern.Parse(i, "SchemaName", ab.UsePatterns);
            LikePattern af = LikePattern.Parse(w, "FunctionName", ab.UsePatterns);
            ParameterCollection ag = new ParameterCollection();
            RecordList2<LikePattern> ah = new RecordList2<LikePattern>();
            // As in ReadFunctions, a true FilterMetadataLocally setting sends the raw arguments
            // straight to the builder.
            bool ai = !this.GetBoolSetting(ConnectionOption.FilterMetadataLocally, false);
            if (!ai) {
                ag.AddRange(ac.GetUniqueKeys(f, i, w));
            } else {
                // The same switch as in ReadFunctions, keyed on "FunctionParameters". When that
                // name is listed, everything is fetched and every pattern whose Kind is not 0 is
                // kept.
                ai = IndexOfName((string[])this.GetSettingValue(ConnectionOption.LocallyFilteredMetadata), "FunctionParameters") <= -1;
                if (!ai) {
                    ag.AddRange(ac.GetUniqueKeys(null, null, null));
                    ai = ad.Kind == 0;
                    if (!ai) {
                        ah.Add(ad);
                    }
                    ai = ae.Kind == 0;
                    if (!ai) {
                        ah.Add(ae);
                    }
                    ai = af.Kind == 0;
                    if (!ai) {
                        ah.Add(af);
                    }
                } else {
                    string aj = ad.Kind == 1 ? ad.Pattern : null;
                    string ak = ae.Kind == 1 ? ae.Pattern : null;
                    // Unlike ReadFunctions, a Kind 1 function name is sent to the server here, and
                    // its presence also turns off per-function iteration.
                    string al = af.Kind == 1 ? af.Pattern : null;
                    // Iteration runs only when no literal function name is known, IterateFunctions
                    // is set and EnumerateSchemas (default true) is on. If any of these fails, one
                    // query is made with the literal-or-null values.
                    ai = al != null || !ab.IterateFunctions || !this.GetBoolSetting(ConnectionOption.EnumerateSchemas, true);
                    if (!ai) {
                        // Options for the inner ReadFunctions call: schemas are iterated according
                        // to EnumerateSchemas, and IncludeAll is copied so the same Kind 1001 rule
                        // applies. Sorting is off, so SortRows is skipped.
                        FunctionOptions2 am = new FunctionOptions2();
                        am.IterateSchemas = this.GetBoolSetting(ConnectionOption.EnumerateSchemas, true);
                        am.IncludeAll = ab.IncludeAll;
                        am.Sort = false;
                        // The literal-or-null values are passed, so a pattern-kind catalog or
                        // schema reaches ReadFunctions as null and is filtered here afterwards. al
                        // is always null on this path, because a non-null al skips iteration.
                        SchemaEntry[] an = this.ReadFunctions(aj, ak, al, am);
                        ai = an == null;
                        if (!ai) {
                            foreach (SchemaEntry ap in an) {
                                // Each function row supplies GetKeyName, GetTableName and
                                // GetSchemaName, in that order, as the builder's three
                                // restrictions.
                                ag.AddRange(ac.GetUniqueKeys(ap.GetKeyName(), ap.GetTableName(), ap.GetSchemaName()));
                            }
                        }
                    } else {
                        ag.AddRange(ac.GetUniqueKeys(aj, ak, al));
                    }
                    // All three names follow the IsRestrictionKind rule, so a Kind 1 function name
                    // already sent to the server is not checked again.
                    ai = !IsRestrictionKind(ad);
                    if (!ai) {
                        ah.Add(ad);
                    }
                    ai = !IsRestrictionKind(ae);
                    if (!ai) {
                        ah.Add(ae);
                    }
                    ai = !IsRestrictionKind(af);
                    if (!ai) {
                        ah.Add(af);
                    }
                }
            }
            // A Kind 6 pattern with value "3" on ColumnType is added on every path, including the
            // direct one. IsRestrictionKind also accepts Kind 6.
            LikePattern aq = new LikePattern(6, "3", null, "ColumnType");
            ah.Add(aq);
            ag.ApplyFilters(ah);
            ColumnInfo2[] ar = ag.ToArray();
            return ar;
        }

        /// <summary>
        /// Returns ParameterDescriptor rows gathered through the builder's GetKeys for catalog f,
        /// schema i and table w. ConnectionHelper.ListIndexDefinitions is used whenever GetKeys
        /// returns null for a scope.
        /// </summary>
        internal ParameterDescriptor[] ReadTables(string f, string i, string w, TableOptions ab) {
            LikePattern ac = LikePattern.Parse(f, "CatalogName", ab.UsePatterns);
            LikePattern ad = LikePattern.Parse(i, "SchemaName", ab.UsePatterns);
            LikePattern ae = LikePattern.Parse(w, "TableName", ab.UsePatterns);
            // Literal values for the server: the Pattern text of a Kind 1 argument, or null for
            // any other kind.
            string af = ac.Kind == 1 ? ac.Pattern : null;
            string ag = ad.Kind == 1 ? ad.Pattern : null;
            string ah = ae.Kind == 1 ? ae.Pattern : null;
            ColumnIdentifierList ai = new ColumnIdentifierList();
            RecordList2<LikePattern> aj = new RecordList2<LikePattern>();
            IStatementBuilder ak = this.GetDialect();
            // A true FilterMetadataLocally setting queries once with the raw arguments and adds no
            // in-memory filters.
            bool al = !this.GetBoolSetting(ConnectionOption.FilterMetadataLocally, false);
            if (!al) {
                ParameterDescriptor[] am = ak.GetKeys(f, i, w);
                al = !(am == null);
                if (!al) {
                    // Only a null result triggers the fallback; an empty array from GetKeys is
                    // kept as it is.
                    am = ConnectionHelper.ListIndexDefinitions(this, f, i, w);
                }
                ai.AddRange(am);
            } else {
                // Per-table iteration runs only when no Kind 1 table name was given and
                // IterateTables is set.
                al = ah != null || !ab.IterateTables;
                if (!al) {
                    // UsePatterns is forced on for the table and view listings, whatever
                    // ab.UsePatterns is, and those listings receive the raw f, i and w.
                    TableQueryOptions ao = new TableQueryOptions();
                    ao.IterateSchemas = this.GetBoolSetting(ConnectionOption.EnumerateSchemas, true);
                    ao.IncludeAll = ab.IncludeAll;
                    ao.Sort = false;
                    ao.UsePatterns = true;
                    ColumnKey[] ap = this.GetCatalogTables(f, i, w, ao);
                    ColumnKey[] aq = this.GetViewRows(f, i, w, ao);
                    // Tables and views are walked as one index range. With 3 tables and 2 views,
                    // indexes 0 to 2 read ap and indexes 3 and 4 read aq[0] and aq[1]. A null
                    // array counts as length 0.
                    int ar = ap == null ? 0 : ap.Length;
                    int @as = aq == null ? 0 : aq.Length;
                    for (int at = 0; at < ar + @as; at++) {
                        ColumnKey ay = at < ar ? ap[at] : aq[at - ar];
                        // Each listed table or view gets its own GetKeys call with its catalog,
                        // schema and table names, and the same null fallback applies.
                        ParameterDescriptor[] am = ak.GetKeys(ay.GetCatalog(), ay.GetSchema(), ay.GetTable());
                        al = !(am == null);
                        if (!al) {
                            am = ConnectionHelper.ListIndexDefinitions(this, ay.GetCatalog(), ay.GetSchema(), ay.GetTable());
                        }
                        ai.AddRange(am);
                    }
                } else {
                    ParameterDescriptor[] am = ak.GetKeys(af, ag, ah);
                    al = !(am == null);
                    if (!al) {
                        am = ConnectionHelper.ListIndexDefinitions(this, af, ag, ah);
                    }
                    ai.AddRange(am);
                }
                // The IsRestrictionKind patterns are added whichever of the two fetch ways ran.
                al = !IsRestrictionKind(ac);
                if (!al) {
                    aj.Add(ac);
                }
                al = !IsRestrictionKind(ad);
                if (!al) {
                    aj.Add(ad);
                }
                al = !IsRestrictionKind(ae);
                if (!al) {
                    aj.Add(ae);
                }
            }
            // On the direct path aj is empty when it reaches this call.
            ai.ApplyFilters(aj);
            al = !ab.Sort;
            if (!al) {
                ai.SortRows();
            }
            ParameterDescriptor[] az = ai.ToArray();
            return az;
        }

        /// <summary>
        /// Builds the catalog/schema groups that ReadFunctions iterates, with patterns always
        /// enabled. Kind 1 values seed the catalog and schema, and missing ones are filled from
        /// connection options or from server and database names, depending on SupportsCatalogs and
        /// SupportsSchemas.
        /// </summary>
        private FieldGroup[] ReadRoutines(string f, string i) {
            LikePattern w = LikePattern.Parse(f, "CatalogName", true);
            LikePattern ab = LikePattern.Parse(i, "SchemaName", true);
            string ac = w.Kind == 1 ? w.Pattern : null;
            string ad = ab.Kind == 1 ? ab.Pattern : null;
            ProviderEntry[] ae = null;
            CatalogCollection af = new CatalogCollection();
            bool ag = this.GetBoolSetting(ConnectionOption.SupportsCatalogs, false);
            bool ah = this.GetBoolSetting(ConnectionOption.SupportsSchemas, false);
            // With catalogs supported, a missing catalog comes from the option named by
            // CatalogPropertyName, then from the "catalog" option, and stays null if both are
            // empty. Without catalog support it is set to GetServerName().
            if (ac == null) {
                if (ag) {
                    if (!StringUtil.IsNullOrEmpty(this.GetConnectionOption(GetStringSetting(ConnectionOption.CatalogPropertyName)))) {
                        ac = this.GetConnectionOption(GetStringSetting(ConnectionOption.CatalogPropertyName));
                    } else if (!StringUtil.IsNullOrEmpty(this.GetConnectionOption("catalog"))) {
                        ac = this.GetConnectionOption("catalog");
                    }
                } else {
                    ac = this.GetServerName();
                }
            }
            // The schema is filled the same way from SchemaPropertyName or "schema", or from
            // GetDatabaseName() when schemas are unsupported.
            if (ad == null) {
                if (ah) {
                    if (!StringUtil.IsNullOrEmpty(this.GetConnectionOption(GetStringSetting(ConnectionOption.SchemaPropertyName)))) {
                        ad = this.GetConnectionOption(GetStringSetting(ConnectionOption.SchemaPropertyName));
                    } else if (!StringUtil.IsNullOrEmpty(this.GetConnectionOption("schema"))) {
                        ad = this.GetConnectionOption("schema");
                    }
                } else {
                    ad = this.GetDatabaseName();
                }
            }
            try {
                // Four cases by support flags. The nested enumerations below run only when the
                // filled-in catalog or schema is still null.
                if (ag && ah) {
                    // A known catalog gives a single entry; otherwise GetColumnDescriptors
                    // supplies the catalog list.
                    ae = ac != null ? new ProviderEntry[1] { new ProviderEntry(ac, null) } : this.GetColumnDescriptors();
                    // When ReturnCatalog is false and the list is empty, one entry with a null
                    // name is used, so the schema step below still runs once.
                    if (!this.SchemaLoader.ReturnCatalog && ae != null && ae.Length == 0) {
                        ae = new ProviderEntry[1] { new ProviderEntry(null, null) };
                    }
                    if (ae != null && ae.Length > 0) {
                        // With no schema known, each catalog's groups come from GetTableColumns;
                        // otherwise each catalog is paired with the single schema ad.
                        if (ad == null) {
                            foreach (ProviderEntry ai in ae) {
                                FieldGroup[] aj = this.GetTableColumns(ai.GetName());
                                if (aj != null) {
                                    foreach (FieldGroup ak in aj) {
                                        af.AddEntry(ak);
                                    }
                                }
                            }
                        } else {
                            foreach (ProviderEntry ai in ae) {
                                af.AddEntry(new FieldGroup(ai.GetName(), ad, null));
                            }
                        }
                    }
                } else if (ag) {
                    // Catalogs only: ad here is the literal schema or GetDatabaseName's result,
                    // and it is paired with every listed catalog or with the one known catalog.
                    if (ac == null) {
                        ae = this.GetColumnDescriptors();
                        for (int ai = 0; ai < (ae == null ? 0 : ae.Length); ai++) {
                            af.AddEntry(new FieldGroup(ae[ai].GetName(), ad, null));
                        }
                    } else {
                        af.AddEntry(new FieldGroup(ac, ad, null));
                    }
                } else if (ah) {
                    // Schemas only: with no schema known, GetTableColumns(null) supplies the
                    // groups. Otherwise ac is the literal catalog or GetServerName's result.
                    if (ad == null) {
                        FieldGroup[] al = this.GetTableColumns((string)null);
                        if (al != null) {
                            foreach (FieldGroup am in al) {
                                af.AddEntry(am);
                            }
                        }
                    } else {
                        af.AddEntry(new FieldGroup(ac, ad, null));
                    }
                } else {
                    // Neither flag: one group from ac and ad, which hold the literal values or the
                    // server and database names.
                    af.AddEntry(new FieldGroup(ac, ad, null));
                }

                // When Policy.IsRealDb() is false and a user-defined views file is set, schemas
                // from a views context are merged in. A RemoteViewProvider is added first if
                // UserDefinedViewsStore resolves, then a JsonViewProvider for the file.
                if (!this.Policy.IsRealDb() && !StringUtil.IsNullOrEmpty(this.GetUserDefinedViewsFile())) {
                    UserViewsDataContext aq = new UserViewsDataContext(this, null);
                    if (this.ResolvePropertyValue("UserDefinedViewsStore") != null) {
                        object ar = this.ResolvePropertyValue("UserDefinedViewsStore");
                        aq.AddHandler(new RemoteViewProvider(this, ar));
                    }
                    aq.AddHandler(JsonViewProvider.GetOrCreate(this, this.GetUserDefinedViewsFile()));
                    if (aq.HasAnyHandler()) {
                        FieldGroup[] at = aq.GetSchemaList();
                        foreach (FieldGroup aj in at) {
                            // A view-provided group is added only if FindCatalogIndex finds no
                            // existing group with the same name and alias.
                            if (af.FindCatalogIndex(aj.GetName(), aj.GetAlias()) == -1) {
                                af.AddEntry(aj);
                            }
                        }
                    }
                }

                // The original patterns are applied only while the schema is still unresolved.
                // Kind 0 patterns are skipped, and an empty list skips the ApplyFilters call.
                if (ad == null) {
                    RecordList2<LikePattern> ay = new RecordList2<LikePattern>();
                    if (w.Kind != 0) {
                        ay.Add(w);
                    }
                    if (ab.Kind != 0) {
                        ay.Add(ab);
                    }
                    if (ay.Length() > 0) {
                        af.ApplyFilters(ay);
                    }
                }
            } catch (System.Exception az) {
                // Any failure while collecting is rethrown as a DetailedException with the
                // "ConnectionException" code and the formatted message, with the original kept as
                // the inner exception.
                throw new DetailedException("ConnectionException", ExceptionFormatter.Format(az), az);
            }
            FieldGroup[] ba = af.ToArray();
            return ba;
        }

        /// <summary>
        /// Creates the ComponentFactory for this connection on first use and returns the same
        /// instance afterwards.
        /// </summary>
        private ComponentFactory GetHolder() {
            if (this.holder == null) {
                this.holder = new ComponentFactory(this);
            }
            ComponentFactory f = this.holder;
            return f;
        }

        /// <summary>
        /// Always asks for the builder with the verbose bit left as it is in FullFlags.
        /// </summary>
        private IStatementBuilder GetDialect() {
            IStatementBuilder f = this.ResolveDialect(true);
            return f;
        }

        /// <summary>
        /// With f false, FlagVerbose is XOR-ed into FullFlags, which clears that bit if set and
        /// sets it if clear. For example, FullFlags 0b1011 with a FlagVerbose of 0b0010 gives
        /// 0b1001.
        /// </summary>
        private IStatementBuilder ResolveDialect(bool f) {
            ComponentFactory i = this.GetHolder();
            long w = i.FullFlags;
            if (!f) {
                w = w ^ ComponentFactory.FlagVerbose;
            }
            IStatementBuilder ab = i.GetOrCreate(w);
            return ab;
        }

        /// <summary>
        /// Same lazy factory creation as GetHolder, but the builder is keyed by BaseFlags rather
        /// than FullFlags.
        /// </summary>
        private IStatementBuilder GetDefaultDialect() {
            IStatementBuilder f;
            if (this.holder == null) {
                this.holder = new ComponentFactory(this);
            }
            f = this.holder.GetOrCreate(holder.BaseFlags);
            return f;
        }

        /// <summary>
        /// Reads column info with the last argument true and keeps, in order, only the rows whose
        /// AllowBatch() is true.
        /// </summary>
        private ConnectionSettings5[] ReadValidColumns(string f, string i, string w) {
            ColumnInfoCollection ab = this.ReadColumnInfo(f, i, w, true);
            ColumnInfoCollection ac = new ColumnInfoCollection();
            ConnectionSettings5[] ad = ab.ToArray();
            foreach (ConnectionSettings5 ae in ad) {
                if (ae.AllowBatch()) {
                    ac.AddColumn(ae);
                }
            }
            ConnectionSettings5[] af = ac.ToArray();
            return af;
        }

        /// <summary>
        /// Builds key descriptors from rows with a non-empty collation. A failed read is rethrown
        /// only when ShouldIgnoreException returns true; otherwise it has been logged and the empty
        /// collection is used.
        /// </summary>
        private ColumnDescriptor3[] ReadConstraints(string f, string i, string w) {
            ColumnInfoCollection ac = new ColumnInfoCollection();
            try {
                ac = this.ReadColumnInfo(f, i, w, true);
            } catch (System.Exception ab) {
                if (ShouldIgnoreException(this, ab)) {
                    throw;
                }
            }
            // The comparer is created on the first qualifying row, so when no row qualifies
            // DataTypeNames.EmptyDescriptors is returned.
            KeyComparer ae = null;
            // The same CookieJar instance is passed to every ParseColumnExpressions call in the
            // loop below.
            CookieJar af = new CookieJar();
            for (int ag = 0; ag < ac.GetCount(); ag++) {
                ConnectionSettings5 ah = ac.GetRow(ag);
                if (!StringUtil.IsNullOrEmpty(ah.GetCollation())) {
                    if (ae == null) ae = new KeyComparer();
                    ae.AddKeys(ConnectionHelper.ParseColumnExpressions(ah, af));
                }
            }
            ColumnDescriptor3[] ai = ae == null ? DataTypeNames.EmptyDescriptors : ae.GetKeys();
            return ai;
        }

        /// <summary>
        /// True when at least one of the listed operation flags is set.
        /// </summary>
        private static bool HasAnyFeature(FeatureFlags f) {
            bool i = f.Select || f.Insert || f.Update || f.Delete || f.Upsert || f.Execute || f.Replicate || f.Cache || f.Cache || f.Ddl || f.SelectInto;
            return i;
        }

        /// <summary>
        /// Creates the ScriptContext used for .rsd lookups on first use and reuses it afterwards.
        /// </summary>
        private ScriptContext GetFileStore() {
            if (this.fileStore == null) {
                this.fileStore = new ScriptContext(this, null);
            }
            ScriptContext f = this.fileStore;
            return f;
        }

        /// <summary>
        /// Builds ReplicationOptions from GetSqlState(). Any exception, including one from
        /// GetSqlState, yields a default-constructed instance instead of propagating.
        /// </summary>
        public ReplicationOptions GetServerVersion() {
            ReplicationOptions f;
            try {
                f = ReplicationOptions.CreateFromSection(this.GetSqlState(), null, null);
            } catch (System.Exception) {
                f = new ReplicationOptions();
            }
            ReplicationOptions i = f;
            return i;
        }

        /// <summary>
        /// Returns the .rsd script named after table w only when its first record agrees. A given
        /// catalog or schema must equal other:catalog or other:schema when both are present, and
        /// info:name must equal w. A null w, a missing script or a mismatch returns null.
        /// </summary>
        private ScriptLocation FindSchemaFile(string f, string i, string w) {
            if (w == null) {
                return null;
            }
            ScriptContext ab = this.GetFileStore();
            ScriptLocation ac = ab.ResolveScript(w + ".rsd");
            if (ac == null) {
                return null;
            }
            // The script is executed to read its attributes, and only the first record is
            // consulted.
            RecordList2<AttributeCollection2> ad = ab.ExecuteScript(ac);
            if (ad.Length() <= 0) {
                return null;
            }
            AttributeCollection2 ae = ad.GetAt(0);
            string af = ae.GetValue("other:catalog");
            // A null on either side skips the check, so an unnamed catalog matches any script.
            if (f != null && af != null && !StringUtil.AreEqual(f, af)) {
                return null;
            }
            string ah = ae.GetValue("other:schema");
            if (i != null && ah != null && !StringUtil.AreEqual(i, ah)) {
                return null;
            }
            string ai = ae.GetValue("info:name");
            // Unlike catalog and schema, the name check has no null escape.
            if (!StringUtil.AreEqual(w, ai)) {
                return null;
            }
            return ac;
        }

        /// <summary>
        /// Copies each column with its index as the new id, so three columns get ids 0, 1 and 2. In
        /// the slots where GetColumns passes GetTimeout(), the seven flags and GetCollation(), this
        /// passes 0, seven constants of which only the fourth is true, and null. A null input gives
        /// an empty collection.
        /// </summary>
        private static ColumnInfoCollection CloneColumns(ColumnInfoCollection f) {
            RecordList2<ConnectionSettings5> i = new RecordList2<ConnectionSettings5>();
            if (f != null) {
                for (int w = 0; w < f.GetCount(); w++) {
                    ConnectionSettings5 ab = f.GetItem(w);
                    ConnectionSettings5 ac = ConnectionSettings5.CopyWithFlags(
                        ab,
                        w,
                        ab.GetHost(),
                        ab.GetDatabase(),
                        ab.GetUsername(),
                        ab.GetDisplayName(),
                        ab.GetPassword(),
                        ab.GetUnitName(),
                        ab.GetPort(),
                        0,
                        ab.GetRetryCount(),
                        ab.GetRetryDelay(),
                        ab.GetPoolSize(),
                        false,
                        false,
                        false,
                        true,
                        false,
                        false,
                        false,
                        ab.GetCharset(),
                        null
                    );
                    i.Add(ac);
                }
            }
            ColumnInfoCollection ae = new ColumnInfoCollection(i.ToArray());
            return ae;
        }

        // supports register & unregister modes
        private static void UpdateNameMapping(CookieJar f, string i, string w) {
            // Keys are lower-cased, so "Name" and "NAME" share an entry and a null name throws
            // here. A null w removes the entry if present; any other value sets or replaces it.
            string ab = i.ToLower();
            if (w == null) {
                if (f.ContainsKey(ab)) {
                    f.Remove(ab);
                }
            } else {
                f.Set(ab, w);
            }
        }

        public static object SharedState = new object();

        /// <summary>
        /// Counter behind NextId, shared by all instances.
        /// </summary>
        private static long cacheTicks = 0L;

        /// <summary>
        /// Interlocked.Increment keeps the ids distinct across threads in the process; the first
        /// call returns "1".
        /// </summary>
        internal static string NextId() {
            string f = Interlocked.Increment(ref cacheTicks) + "";
            return f;
        }

        /// <summary>
        /// Bitwise OR of the listed ScriptingOptions flags. As a public static field rather than a
        /// const, it can be reassigned at runtime.
        /// </summary>
        public static uint DefaultFlags = ScriptingOptions.DdlFlag | ScriptingOptions.InsertFlag | ScriptingOptions.UpdateFlag | ScriptingOptions.UpsertFlag | ScriptingOptions.DeleteFlag | ScriptingOptions.ExecuteFlag | ScriptingOptions.ReplicateFlag | ScriptingOptions.CacheFlag | ScriptingOptions.SelectIntoFlag;

        /// <summary>
        /// Linear search with StringUtil.AreEqual. Returns the first matching index, or -1 for a
        /// null array or no match.
        /// </summary>
        private static int IndexOfName(string[] f, string i) {
            if (f != null) {
                for (int w = 0; w < f.Length; w++) {
                    if (StringUtil.AreEqual(f[w], i)) {
                        return w;
                    }
                }
            }


            return -1;
        }


        /// <summary>
        /// Kinds 2 through 6 count as in-memory restrictions. Kind 0, Kind 1 and any other value,
        /// including 1001, do not.
        /// </summary>
        private static bool IsRestrictionKind(LikePattern f) {
            bool i = f.Kind == 4 || f.Kind == 2 || f.Kind == 3 || f.Kind == 5 || f.Kind == 6;
            return i;
        }

        private static object syncLock = new object();

        private static object cacheLock = new object();

        private static bool cacheReady = false;

        /// <summary>
        /// Decides whether ReadConstraints rethrows. It returns true for any ScriptEngineException,
        /// and for any exception when ReportMetadataExceptions is true. Otherwise it writes the
        /// formatted error to the SQL transcript log at level 1 and returns false.
        /// </summary>
        private static bool ShouldIgnoreException(ConnectionContext f, System.Exception i) {
            bool w;
            if (i is ScriptEngineException) {
                w = true;
            } else if (f.GetBoolValue("ReportMetadataExceptions", false)) {
                w = true;
            } else {
                f.WriteLog(1, LogEntry.SqlTranscriptLog, ExceptionFormatter.Format(i), new object[0]);
                w = false;
            }

            return w;
        }

        internal sealed partial class LoggedSchemaReader : DelegatingConnection, IDictionaryStore {
            /// <summary>
            /// Connection whose log, settings and schema loader the overrides below use.
            /// </summary>
            private ConnectionContext owner;

            /// <summary>
            /// The base constructor takes the connection first and the builder second, the reverse
            /// of this constructor's order.
            /// </summary>
            public LoggedSchemaReader(IStatementBuilder f, ConnectionContext i) : base(i, f) {
                this.owner = i;
            }

            /// <summary>
            /// Logs a start line at level 2, then a success line with count and elapsed
            /// milliseconds from Clock.CurrentMillis. A failure is logged at level 1 and rethrown
            /// unchanged.
            /// </summary>
            public override ProviderEntry[] GetDatabases() {
                this.owner.WriteLog(2, LogEntry.MetaSchemaLog, LocalizedMessages2.Format("Executing catalog query", new object[0]), new object[0]);
                long f = Clock.CurrentMillis();
                try {
                    ProviderEntry[] i = this.GetInner().GetDatabases();
                    if (i != null) {
                        // A non-null result triggers SchemaLoader.Load before ReturnCatalog is
                        // read. When catalogs are hidden, an empty array replaces the result and
                        // the logged count is 0.
                        this.owner.SchemaLoader.Load(this.owner);
                        SchemaLoader2 w = this.owner.SchemaLoader;
                        if (!w.ReturnCatalog) {
                            i = new ProviderEntry[0];
                        }
                    }
                    long ab = Clock.CurrentMillis();
                    this.owner.WriteLog(2, LogEntry.MetaSchemaLog, StringUtil.Format("{0}{1}{2}", LocalizedMessages2.Format("Executed  catalog query", new object[0]), " ", LocalizedMessages2.Format("Success: {0} results ({1} ms)", i == null ? 0 : i.Length, ab - f)), new object[0]);
                    return i;
                } catch (System.Exception ac) {
                    this.owner.WriteLog(1, LogEntry.MetaSchemaLog, StringUtil.Format("{0}{1}{2}", LocalizedMessages2.Format("Executed  catalog query", new object[0]), " ", LocalizedMessages2.Format("Error: {0}", StringUtil.DescribeError(ac))), new object[0]);
                    throw;
                }
            }

            /// <summary>
            /// Rewrites schema groups only when UpperCaseIdentifiers is on or catalog or schema
            /// output is off. The rewritten result is a new array, so the inner reader's array is
            /// left as it was.
            /// </summary>
            public override FieldGroup[] GetSchemas(string f) {
                this.owner.WriteLog(2, LogEntry.MetaSchemaLog, LocalizedMessages2.Format("Executing schema query: [{0}]", f == null ? "<NULL>" : f), new object[0]);
                long i = Clock.CurrentMillis();
               
                try {
                    FieldGroup[] w = this.GetInner().GetSchemas(f);
                    if (w != null) {
                        SchemaLoader2 ab = this.owner.GetSettingsCache();
                        if (ab.UpperCaseIdentifiers || !ab.ReturnCatalog || !ab.ReturnSchema) {
                            FieldGroup[] ac = new FieldGroup[w.Length];
                            for (int ae = 0; ae < w.Length; ae++) {
                                FieldGroup af = w[ae];
                                string ah = af.GetName();
                                string ar = af.GetAlias();
                                // at marks whether this group changed, so unchanged groups are
                                // reused. With upper-casing on, every group is rebuilt. For
                                // example, with ReturnCatalog off, the group ("cat", "s1") becomes
                                // (null, "s1").
                                bool at = false;
                                if (!ab.ReturnCatalog && ah != null) {
                                    ah = null;
                                    at = true;
                                }
                                if (!ab.ReturnSchema && ar != null) {
                                    ar = null;
                                    at = true;
                                }
                                if (ab.UpperCaseIdentifiers) {
                                    ah = StringUtil.ToUpper(ah);
                                    ar = StringUtil.ToUpper(ar);
                                    at = true;
                                }
                                if (at) {
                                    ac[ae] = FieldGroup.WithNames(af, ah, ar);
                                } else {
                                    ac[ae] = af;
                                }

                            }
                            w = ac;
                        }
                    }
                    long ay = Clock.CurrentMillis();
                    this.owner.WriteLog(1, LogEntry.MetaSchemaLog, StringUtil.Format("{0}{1}{2}", LocalizedMessages2.Format("Executed  schema query: [{0}]", f == null ? "<NULL>" : f), " ", LocalizedMessages2.Format("Success: {0} results ({1} ms)", w == null ? 0 : w.Length, ay - i)), new object[0]);
                    return w;
                } catch (System.Exception bc) {
                    this.owner.WriteLog(1, LogEntry.MetaSchemaLog, StringUtil.Format("{0}{1}{2}", LocalizedMessages2.Format("Executed  schema query: [{0}]", f == null ? "<NULL>" : f), " ", LocalizedMessages2.Format("Error: {0}", StringUtil.DescribeError(bc))), new object[0]);
                    throw;
                }
            }

            /// <summary>
            /// Unlike the other overrides, this calls QueryTables rather than GetInner() and does
            /// no name rewriting; it only adds timed log lines keyed by the table name w.
            /// </summary>
            public override ColumnKey[] GetTables(string f, string i, string w, string[] ab) {
                this.owner.WriteLog(2, LogEntry.MetaSchemaLog, LocalizedMessages2.Format("Executing table schema query: [{0}]", w == null ? "<NULL>" : w), new object[0]);
                long ac = Clock.CurrentMillis();
                try {
                    ColumnKey[] ae = this.QueryTables(f, i, w, ab);
                    long af = Clock.CurrentMillis();
                    this.owner.WriteLog(1, LogEntry.MetaSchemaLog, StringUtil.Format("{0}{1}{2}", LocalizedMessages2.Format("Executed  table schema query: Table: [{0}]", w == null ? "<NULL>" : w), " ", LocalizedMessages2.Format("Success: {0} results ({1} ms)", ae == null ? 0 : ae.Length, af - ac)), new object[0]);
                    return ae;
                } catch (System.Exception ah) {
                    this.owner.WriteLog(1, LogEntry.MetaSchemaLog, StringUtil.Format("{0}{1}{2}", LocalizedMessages2.Format("Executed  table schema query: Table: [{0}]", w == null ? "<NULL>" : w), " ", LocalizedMessages2.Format("Error: {0}", StringUtil.DescribeError(ah))), new object[0]);
                    throw;
                }
            }

            /// <summary>
            /// Rewrites rows in place in the array from the inner reader when names must be hidden
            /// or upper-cased, or when "Columns" is listed in LocallyFilteredMetadata, which also
            /// renumbers ids within each table.
            /// </summary>
            public override ConnectionSettings5[] GetColumns(string f, string i, string w, string ab) {
                this.owner.WriteLog(2, LogEntry.MetaSchemaLog, LocalizedMessages2.Format("Executing column schema query: [{0}]", w == null ? "<NULL>" : w), new object[0]);
                long ac = Clock.CurrentMillis();
                try {
                    ConnectionSettings5[] ae = this.GetInner().GetColumns(f, i, w, ab);
                    SchemaLoader2 af = this.owner.GetSettingsCache();
                    bool ah = ConnectionContext.IndexOfName((string[])owner.GetSettingValue(ConnectionOption.LocallyFilteredMetadata), "Columns") > -1;
                    if (ae != null && (af.UpperCaseIdentifiers || !af.ReturnCatalog || !af.ReturnSchema || ah)) {
                        int ar = 0;
                        for (int at = 0; at < ae.Length; at++) {
                            ConnectionSettings5 ay = ae[at];
                            string bc = ay.GetHost();
                            string bg = ay.GetDatabase();
                            string bi = ay.GetUsername();
                            string bl = ay.GetPassword();
                            int bu = ay.GetId();
                            bool bv = false;
                            if (!af.ReturnCatalog && bc != null) {
                                bc = null;
                                bv = true;
                            }
                            if (!af.ReturnSchema && bg != null) {
                                bg = null;
                                bv = true;
                            }
                            if (af.UpperCaseIdentifiers) {
                                bc = StringUtil.ToUpper(bc);
                                bg = StringUtil.ToUpper(bg);
                                bi = StringUtil.ToUpper(bi);
                                bl = StringUtil.ToUpper(bl);
                                bv = true;
                            }
                            // need to verify & update the ordinal position too (because it may be non-sequential)
                            if (ah) {
                                // A new table starts when Username, Database or Host differs from
                                // the previous row. That row may already have been rewritten, so
                                // the comparison sees the same nulled or upper-cased values as bi,
                                // bg and bc. For example, ids 1, 2, 3 then 5, 6 across two tables
                                // become 0, 1, 2 then 0, 1.
                                if (at > 0) {
                                    ConnectionSettings5 bz = ae[at - 1];
                                    if (!StringUtil.AreEqual(bi, bz.GetUsername()) || !StringUtil.AreEqual(bg, bz.GetDatabase()) || !StringUtil.AreEqual(bc, bz.GetHost())) {
                                        ar = 0; // reset to beginning of new table
                                    }
                                }
                                // Only a changed id marks the row for rebuilding, so ids that are
                                // already sequential cause no copy.
                                if (bu != ar) {
                                    bu = ar;
                                    bv = true;
                                }
                                ar++;
                            }
                            if (bv) {
                                // The slots that CloneColumns fills from GetDisplayName and
                                // GetUnitName receive bi and bl here, so those fields take the
                                // possibly upper-cased Username and Password values. Every other
                                // field is copied from ay.
                                ae[at] = ConnectionSettings5.CopyWithFlags(ay, bu, bc, bg, bi, bi, bl, bl, ay.GetPort(), ay.GetTimeout(), ay.GetRetryCount(), ay.GetRetryDelay(), ay.GetPoolSize(), ay.AllowNulls(), ay.IsPooled(), ay.UseCache(), ay.TrackChanges(), ay.ForceEncryption(), ay.AllowBatch(), ay.LogQueries(), ay.GetCharset(), ay.GetCollation());
                            }
                        }
                    }
                    long ca = Clock.CurrentMillis();
                    this.owner.WriteLog(1, LogEntry.MetaSchemaLog, StringUtil.Format("{0}{1}{2}", LocalizedMessages2.Format("Executed  column schema query: [{0}]", w == null ? "<NULL>" : w), " ", LocalizedMessages2.Format("Success: {0} results ({1} ms)", ae == null ? 0 : ae.Length, ca - ac)), new object[0]);
                    return ae;
                } catch (System.Exception cb) {
                    this.owner.WriteLog(1, LogEntry.MetaSchemaLog, StringUtil.Format("{0}{1}{2}", LocalizedMessages2.Format("Executed  column schema query: [{0}]", w == null ? "<NULL>" : w), " ", LocalizedMessages2.Format("Error: {0}", StringUtil.DescribeError(cb))), new object[0]);
                    throw;
                }
            }
        }
    }
}
