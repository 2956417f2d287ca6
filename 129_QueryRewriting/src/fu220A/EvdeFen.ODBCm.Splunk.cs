/*
 * Builds catalog metadata from script entries and hands everything else to an inner object held in
 * big. Most lifecycle, catalog and schema calls are forwarded to big when it is set. Tables,
 * columns, procedures and parameters are read from .rsd and .rsb entries returned by A(), loaded
 * with the type mask from GetEnabledScriptTypes, and then merged with what big reports. Fc decides
 * for each query whether a script handles it. GetScriptInfo caches each script's parsed header
 * under "@scriptinfo" in the query's dictionary, so later calls on the same query reuse it. The
 * lazily filled static reservedInfoKeys array is shared by every instance.
 */
namespace fu220A {
    #region Imports

    using System;

    #endregion

    /// <summary>
    /// The members fall into three groups: plain forwarding to big when it is non-null,
    /// script-backed listings merged with big's results, and Fc, which runs a script or defers to
    /// big.
    /// </summary>
    internal class Wbp : us, Oc, WIX {
        /// <summary>
        /// Info keys that AddColumns reads into column fields itself, so its generic copy loop
        /// skips them. InitReservedInfoKeys must run before IsReservedInfoKey reads this array.
        /// </summary>
        private static string[] reservedInfoKeys;
        #region Constructors

        /// <summary>
        /// The connection is cast to tE for the base constructor; a connection that is not a tE
        /// fails here with an InvalidCastException.
        /// </summary>
        public Wbp(tc connection, XW settings) : base((tE)connection, settings) {
        }

        #endregion

        #region Methods

        /// <summary>
        /// With no inner object this reports true rather than failing.
        /// </summary>
        public override bool Fi() {
            return big == null ? true : big.Fi();
        }

        public override void Fz(bool value) {
            if (big != null) {
                big.Fz(value);
            }
        }

        public override void FG() {
            if (big != null) {
                big.FG();
            }
        }

        public override void Fa() {
            if (big != null) {
                big.Fa();
            }
        }

        public override void FO() {
            if (big != null) {
                big.FO();
            }
        }

        /// <summary>
        /// With no inner object this returns -1.
        /// </summary>
        public override int Fl() {
            if (big != null) {
                return big.Fl();
            }
            return -1;
        }

        public override void rx(int value) {
            if (big != null) {
                big.rx(value);
            }
        }

        /// <summary>
        /// Unlike the neighbouring lifecycle methods, this is not forwarded to big.
        /// </summary>
        public override void FN() {
        }

        /// <summary>
        /// Catalogs come only from the inner object, so without one this throws instead of
        /// returning an empty list.
        /// </summary>
        public override WQz[] Fd() {
            if (big == null) {
                throw uk.f("ConnectionException", "Invalid object name '{0}'.", "Catalog");
            }
            return big.Fd();
        }

        /// <summary>
        /// Schemas likewise come only from the inner object; a missing one is reported through the
        /// same "Invalid object name" error, here naming "Schema".
        /// </summary>
        public override WJI[] Fa(string catalog) {
            if (big == null) {
                throw uk.f("ConnectionException", "Invalid object name '{0}'.", "Schema");
            }
            return big.Fa(catalog);
        }

        public override WJn[] Y(string catalog, string schema, string table, string[] tableTypes) {
            // When this.b.D().n() holds and an inner object exists, the listing comes wholly from
            // big. Otherwise GetTables builds it from the .rsd scripts and appends big's tables
            // whose keys are not already taken.
            return this.b.D().n() && big != null ? big.Y(catalog, schema, table, tableTypes) : this.GetTables(catalog, schema, table, tableTypes);
        }

        public override WuJ[] z(string catalog, string schema, string table) {
            return big == null ? null : big.z(catalog, schema, table);
        }

        /// <summary>
        /// Uses the same gate as Y for full delegation. Otherwise columns come from .rsd scripts. A
        /// lookup for one table returns the script's columns alone. A lookup with no table returns
        /// script columns first, then big's columns whose GetColumnKey is new.
        /// </summary>
        public override WuI[] U(string catalog, string schema, string table) {
            if (this.b.D().n() && big != null) {
                return big.U(catalog, schema, table);
            }
            // When the GenerateSchemaFiles value fails the pf.DY test, or the
            // _ignore_generateschemafiles flag is on, it is treated as "Never". That keeps the
            // L()/T() pairing below from happening.
            var generateSchemaFiles = this.b.cl("GenerateSchemaFiles");
            var ignoreSchemaFiles = this.b.rx("_ignore_generateschemafiles", false);
            if (pf.DY(generateSchemaFiles) || ignoreSchemaFiles) {
                generateSchemaFiles = "Never";
            }
            var suspended = false;
            // L() is called only when the mode is not "Never" and this.D().y() is non-null. The
            // suspended flag records that, so the finally block calls T() exactly when L() was
            // called.
            if (!pf.vs("Never", generateSchemaFiles)) {
                if (this.D().y() != null) {
                    this.D().L();
                    suspended = true;
                }
            }
            string scriptCatalog = null, scriptSchema = null;
            WhI<WuI> columns = null;
            cXs<string, WuI> columnKeys = null;
            // The finally block must cover the early return in the single-table branch and any
            // exception from loading scripts, so that T() still runs after L().
            try {
                var scriptTypes = GetEnabledScriptTypes();
                // A null table lists columns across every .rsd entry, but only when the
                // SchemaGenerationObjects array holds "Columns". Without it, columns stays null
                // and only big's columns are returned.
                if (table == null) {
                    if (pf.vF((string[])this.b.cd(Wup.SchemaGenerationObjects), "Columns") > -1) {
                        var scripts = A();
                        columns = new WhI<WuI>();
                        foreach (var entry in scripts.f().I()) {
                            var fileName = entry.id("rsb:filename");
                            // Entries are filtered by file extension; .rsb procedure scripts and
                            // any other files do not contribute columns.
                            if (!pf.Z(fileName, ".rsd", true)) {
                                continue;
                            }
                            var script = scripts.X(fileName, scriptTypes);
                            if (script != null) {
                                var items = scripts.X(script);
                                if (items != null && items.Vd() > 0) {
                                    // The first item of a script carries its header fields, so an
                                    // other:isinternal of true there hides the whole script from
                                    // column listings.
                                    if (pf.vQ(items.bG(0).id("other:isinternal"), false)) {
                                        continue;
                                    }
                                    scriptCatalog = items.bG(0).id("other:catalog");
                                    scriptSchema = items.bG(0).id("other:schema");
                                    var tableName = items.bG(0).id("info:name");
                                    // A script is skipped only when the requested and the script's
                                    // catalog both pass the pf.DY test and pf.vH rejects them, or
                                    // the same holds for schema. A script that passes neither test
                                    // for its own catalog and schema is kept for any request.
                                    if ((!pf.DY(catalog) && !pf.DY(scriptCatalog) && !pf.vH(catalog, scriptCatalog)) || (!pf.DY(schema) && !pf.DY(scriptSchema) && !pf.vH(schema, scriptSchema))) {
                                        continue;
                                    }
                                    // AddColumns fills in the script's catalog and schema from
                                    // this.b when those are empty, so every added column carries a
                                    // pair.
                                    this.AddColumns(scriptCatalog, scriptSchema, tableName, items, columns);
                                    if (columns.Vd() > 0) {
                                        // The key map is rebuilt from the whole accumulated list
                                        // after each script. After the last script it covers every
                                        // script column, which is what the merge with big's
                                        // columns needs.
                                        columnKeys = new cXs<string, WuI>();
                                        foreach (var column in columns) {
                                            columnKeys.em(GetColumnKey(column), column);
                                        }
                                    }
                                }
                            }
                        }
                    }
                } else {
                    // The script file name is the table name plus ".rsd"; for example, table
                    // Orders looks up Orders.rsd.
                    var scriptFile = new cvk();
                    scriptFile.db(table).db(".").db("rsd");
                    var scripts = A();
                    var script = scripts.X(scriptFile.ToString(), scriptTypes);
                    if (script != null) {
                        var items = scripts.X(script);
                        if (items != null && items.Vd() > 0) {
                            if (!pf.vQ(items.bG(0).id("other:isinternal"), false)) {
                                scriptCatalog = items.bG(0).id("other:catalog");
                                scriptSchema = items.bG(0).id("other:schema");
                                // A script without its own schema takes the requested one, so the
                                // filter below cannot reject it on schema.
                                if (pf.DY(scriptSchema)) {
                                    scriptSchema = schema;
                                }
                                // This is the negation of the list filter above. On a match, the
                                // script's columns are returned at once and big is not consulted;
                                // on a mismatch, control falls through to big.
                                if (!((!pf.DY(catalog) && !pf.DY(scriptCatalog) && !pf.vH(catalog, scriptCatalog)) || (!pf.DY(schema) && !pf.DY(scriptSchema) && !pf.vH(schema, scriptSchema)))) {
                                    var tableColumns = new WhI<WuI>();
                                    this.AddColumns(scriptCatalog, scriptSchema, table, items, tableColumns);
                                    return tableColumns.A();
                                }
                            }
                        }
                    }
                }
            } finally {
                if (suspended) {
                    this.D().T();
                }
            }
            // big is queried only after the finally block, so its column lookup runs after T() has
            // been called.
            WuI[] innerColumns = null;
            if (big != null) {
                innerColumns = big.U(catalog, schema, table);
            }
            // Script columns come first. Each of big's columns is appended unless its lower-cased
            // key already exists, so for a clash the script definition wins.
            if (columns != null && columns.Vd() > 0) {
                if (innerColumns != null && innerColumns.Length > 0) {
                    foreach (var column in innerColumns) {
                        if (columnKeys != null) {
                            if (!columnKeys.ContainsKey(GetColumnKey(column))) {
                                columns.Add(column);
                            }
                        } else {
                            columns.Add(column);
                        }
                    }
                }
                return columns.A();
            }
            // Callers get an empty array rather than null when neither source has columns.
            return innerColumns == null ? new WuI[0] : innerColumns;
        }

        /// <summary>
        /// Without an inner object this returns null, while Fx below returns an empty array.
        /// </summary>
        public override WuX[] j(string catalog, string schema, string table, int options) {
            return big == null ? null : big.j(catalog, schema, table, options);
        }

        public override Wut[] Fx(string catalog, string schema, string table) {
            return big == null ? new Wut[0] : big.Fx(catalog, schema, table);
        }

        /// <summary>
        /// Lists procedures from .rsb scripts, unless bih.QN().o() holds, and then appends every
        /// procedure big returns without any duplicate check.
        /// </summary>
        public override WJc[] FF(string catalog, string schema, string procedure) {
            WhI<WJc> procedures;
            WbM builder = new WbM();
            WJI[] catalogSchemas = null;
            if (!bih.QN().o()) {
                var scripts = A();
                var entries = scripts.f();
                var scriptTypes = GetEnabledScriptTypes();
                // With ProceduresUseRequestedSchema on and both catalog and schema given, each
                // procedure gets one row under the requested pair. Otherwise it gets one row for
                // each pair from GetCatalogSchemas, which is computed on first need and reused for
                // every later script.
                var useRequestedSchema = this.b.rQ(Wup.ProceduresUseRequestedSchema, false);
                foreach (var entry in entries.I()) {
                    var fileName = entry.id("rsb:filename");
                    if (!pf.Z(fileName, ".rsb", true)) {
                        continue;
                    }
                    var script = scripts.X(fileName, scriptTypes);
                    if (script != null) {
                        var document = scripts.o(script);
                        var header = document.D.A();
                        if (header != null) {
                            string name;
                            // Scripts of type uX.V take their name from the header's czm with
                            // spaces removed. Other scripts use the file name without its
                            // extension, for example MyProc.rsb becomes MyProc.
                            if (uX.V == script.r) {
                                name = header.czm.Replace(" ", "");
                            } else {
                                name = this.GetScriptName(fileName);
                            }
                            var hidden = this.IsHidden(header);
                            WhI<string> properties = new WhI<string>();
                            us.w(properties, "Properties", header.t);
                            var matches = true;
                            // A script whose name pf.vH rejects against the requested procedure is
                            // still parsed but adds no row.
                            if (procedure != null && !pf.vH(procedure, name)) {
                                matches = false;
                            }
                            var description = pf.DY(header.p) ? null : header.p;
                            if (useRequestedSchema && !pf.DY(catalog) && !pf.DY(schema)) {
                                if (matches) {
                                    builder.T(new WJc(catalog, schema, name, "PROCEDURE", hidden, description, null));
                                }
                            } else {
                                if (catalogSchemas == null) {
                                    catalogSchemas = this.GetCatalogSchemas(catalog, schema);
                                }
                                foreach (var catalogSchema in catalogSchemas) {
                                    var procedureCatalog = catalogSchema.I();
                                    var procedureSchema = catalogSchema.E();
                                    if (matches) {
                                        builder.T(new WJc(procedureCatalog, procedureSchema, name, "PROCEDURE", hidden, description, null));
                                    }
                                }
                            }
                        }
                    }
                }
                // builder.g() runs only after a scan; when the scan is skipped, builder.P() yields
                // the still-empty list that big's procedures are added to.
                builder.g();
            }
            procedures = builder.P();
            if (big != null) {
                var innerProcedures = big.FF(catalog, schema, procedure);
                if (innerProcedures != null) {
                    foreach (var innerProcedure in innerProcedures) {
                        procedures.Add(innerProcedure);
                    }
                }
            }
            return procedures.v(typeof (WJc));
        }

        /// <summary>
        /// Builds parameter rows from .rsb scripts and merges in big's. The first path serves
        /// procedures for which WEt.E holds, looking only among uX.V scripts and returning that
        /// script's parameters alone when found.
        /// </summary>
        public override WJY[] Fr(string catalog, string schema, string procedure) {
            WhI<cQJ> items = null;
            WhI<WJY> parameters = new WhI<WJY>();
            var scripts = A();
            if (WEt.E(procedure)) {
                var scriptFile = new cvk();
                scriptFile.db(procedure).db(".").db("rsb");
                var script = scripts.X(scriptFile.ToString(), uX.V);
                if (script != null) {
                    items = scripts.X(script);
                    if (items != null) {
                        this.AddProcedureParameters(catalog, schema, procedure, items, parameters);
                        return parameters.v(typeof (WJY));
                    }
                }
            }
            var scriptTypes = GetEnabledScriptTypes();
            // A null procedure collects parameters from every .rsb script that is not hidden. Each
            // script's items are repeated under every catalog and schema pair, and
            // GetCatalogSchemas is called again for each script.
            if (procedure == null) {
                WhI<cQJ> entries = scripts.f();
                foreach (var entry in entries.I()) {
                    var fileName = entry.id("rsb:filename");
                    if (!pf.Z(fileName, ".rsb", true)) {
                        continue;
                    }
                    var script = scripts.X(fileName, scriptTypes);
                    if (script != null) {
                        var document = scripts.o(script);
                        var header = document.D.A();
                        // A script without a header gets an empty name before the type check. For
                        // non-uX.V scripts the file name replaces it anyway.
                        var name = header != null ? header.czm : "";
                        if (uX.V == script.r) {
                            name = name.Replace(" ", "");
                        } else {
                            name = this.GetScriptName(fileName);
                        }
                        if (header != null && this.IsHidden(header)) {
                            continue;
                        }
                        items = scripts.X(script);
                        WJI[] catalogSchemas = this.GetCatalogSchemas(catalog, schema);
                        if (items != null) {
                            foreach (var catalogSchema in catalogSchemas) {
                                var procedureCatalog = catalogSchema.I();
                                var procedureSchema = catalogSchema.E();
                                this.AddProcedureParameters(procedureCatalog, procedureSchema, name, items, parameters);
                            }
                        }
                    }
                }
            } else {
                var scriptFile = new cvk();
                scriptFile.db(procedure).db(".").db("rsb");
                // For a named procedure, the search uses every enabled script type. A found script
                // with items returns its parameters alone, without big's.
                var script = scripts.X(scriptFile.ToString(), scriptTypes);
                if (script != null) {
                    items = scripts.X(script);
                    if (items != null) {
                        this.AddProcedureParameters(catalog, schema, procedure, items, parameters);
                        return parameters.A();
                    }
                }
            }
            // Here script parameters come first and big's are appended as they are, with no key
            // check, unlike the column merge.
            WJY[] innerParameters = null;
            if (big != null) {
                innerParameters = big.Fr(catalog, schema, procedure);
            }
            if (parameters != null && parameters.Vd() > 0) {
                if (innerParameters != null && innerParameters.Length > 0) {
                    foreach (var parameter in innerParameters) {
                        parameters.Add(parameter);
                    }
                }
                return parameters.v(typeof (WJY));
            }
            // Returns an empty array rather than null when neither source has parameters.
            return innerParameters == null ? new WJY[0] : innerParameters;
        }

        /// <summary>
        /// Decides how a statement is served. When a script exists and is run, its result goes
        /// through base.j. Otherwise the statement goes to big, and when there is no inner object
        /// the result is null.
        /// </summary>
        public override bf Fc(tr statement, Wus parameters, int mode) {
            WJE query = statement.eY();
            WLc table = query.n();
            // ME.I receives the table, the parameters and this.b.QW() unless ka.P(mode) holds or
            // AllowUserVariables is on.
            if (!ka.P(mode)) {
                if (!this.b.rx("AllowUserVariables", false)) {
                    ME.I(table, parameters, this.b.QW());
                }
            }
            cQJ scriptInfo = this.GetScriptInfo(query);
            if (scriptInfo != null) {
                // Throws before anything runs when the statement has any of the four table parts
                // checked in CheckUpdatable and the script's methods pass pf.vH against "get".
                this.CheckUpdatable(table, scriptInfo);
                var scriptType = scriptInfo.id("info:scripttype");
                var runScript = true;
                if (pf.vH("rsd", scriptType)) {
                    // An .rsd script with no rsb:methods is not run. Its set: entries, gathered by
                    // ReadScriptInfo, are copied into the query's dictionary and the statement is
                    // handed to big.
                    if (pf.DY(scriptInfo.id("rsb:methods"))) {
                        try {
                                var variables = query.A();
                                var setKeys = scriptInfo.im("set:*");
                                // Keys without a colon are used whole as the variable name; for
                                // other keys cvL.A gets the index just past the first colon.
                                for (var keyIndex = 0; keyIndex < setKeys.Length; keyIndex++) {
                                    var key = setKeys[keyIndex];
                                    var variableName = key;
                                    var separator = key.IndexOf(":");
                                    if (separator != -1) {
                                        variableName = cvL.A(key, separator + 1);
                                    }
                                    var count = scriptInfo.it(key);
                                    object value = null;
                                    // A key with several values is stored as a string array in
                                    // index order; a single value is stored as a plain string.
                                    if (count > 1) {
                                        var values = new string[count];
                                        for (var valueIndex = 0; valueIndex < count; valueIndex++) {
                                            values[valueIndex] = scriptInfo.be(key, valueIndex);
                                        }
                                        value = values;
                                    } else {
                                        value = scriptInfo.id(key);
                                    }
                                    variables.em(variableName, value);
                                }
                        } catch (System.Exception) {
                        }
                        runScript = false;
                    }
                }
                if (runScript) {
                    cvn result;
                    // There are three ways to get a result. An empty cvn is used when ME.VN holds
                    // and ME.Vu does not. this.k is used when query.h() is 4 or table.o() holds,
                    // passing the tk context when the statement is a tk. Any other case goes to a
                    // WWW executor.
                    if (ME.VN(this.b, query) && !ME.Vu(query, this.b)) {
                        result = new cvn();
                    } else if (query.h() == 4 || table.o()) {
                        Wbk context = null;
                        if (statement is tk) {
                            context = ((tk)statement).o();
                        }
                        result = this.k(query, parameters, context);
                    } else {
                        WWW executor = null;
                        // Both branches build the same executor. The only difference is that
                        // f(true) is called when NativeProcedureExecution is off.
                        if (this.b.rQ(Wup.NativeProcedureExecution, false)) {
                            executor = new WWW(this.b);
                        } else {
                            executor = new WWW(this.b);
                            executor.f(true);
                        }
                        result = executor.D(query, parameters);
                    }
                    // The script name recorded by GetScriptInfo is passed on together with the
                    // result.
                    return base.j(statement, query, parameters, mode, scriptInfo.id("info:scriptname"), result);
                }
            }
            return big == null ? null : big.Fc(statement, parameters, mode);
        }

        public override void Ft() {
            if (big != null) {
                big.Ft();
            }
        }

        public override void Fm() {
            if (big != null) {
                big.Fm();
            }
        }

        public override void FK() {
            if (big != null) {
                big.FK();
            }
        }

        /// <summary>
        /// Scripts marked other:ispseudotable are reported read-only. Everything else takes its
        /// capabilities from the provider returned by this.b.Ql().
        /// </summary>
        public WIa jr(WJE query) {
            cQJ scriptInfo = this.GetScriptInfo(query);
            if (scriptInfo != null) {
                if (pf.vQ(scriptInfo.id("other:ispseudotable"), false)) {
                    return new WIt(Wuz.ReadOnly);
                }
            }
            WIX provider = this.b.Ql();
            return provider.jr(query);
        }

        /// <summary>
        /// This gives read-only capabilities for every query, whatever the script.
        /// </summary>
        public WIa jc(WJE query) {
            WIa capabilities = new WIt(Wuz.ReadOnly);
            return capabilities;
        }

        /// <summary>
        /// These three members are forwarded only when big also implements Oc. Otherwise the two
        /// getters return null and er does nothing.
        /// </summary>
        public bf ex(string name) {
            return big is Oc ? ((Oc)big).ex(name) : null;
        }

        public bf eF(string name) {
            return big is Oc ? ((Oc)big).eF(name) : null;
        }

        public void er(string name) {
            if (big is Oc) {
                ((Oc)big).er(name);
            }
        }

        /// <summary>
        /// Returns null here, so GetScriptInfo falls back to us.E for the script name unless a
        /// subclass overrides this.
        /// </summary>
        protected virtual string L(WLL source) {
            string name = null;
            return name;
        }

        /// <summary>
        /// Finds the script behind a query and returns its info, or null. The info is cached in the
        /// query's dictionary only when found, so a missing script is searched for again on every
        /// call.
        /// </summary>
        private cQJ GetScriptInfo(WJE query) {
            cQJ info = null;
            var cache = query.A();
            if (cache != null && cache.ContainsKey("@scriptinfo")) {
                info = (cQJ)cache.f("@scriptinfo");
            } else {
                WLc table = query.n();
                var kind = query.h();
                string overrideName = null;
                if (table.v() != null) {
                    overrideName = this.L(table.v().VG());
                }
                var baseName = overrideName == null ? us.E(table, kind) : overrideName;
                // Only kind 1 on a table for which table.o() is false maps to an .rsd script;
                // every other case maps to .rsb. For example, base name Accounts with kind 1 gives
                // Accounts.rsd.
                var isTable = kind == 1 && !table.o();
                var scriptName = baseName + "." + (isTable ? "rsd" : "rsb");
                var scripts = A();
                var script = scripts.X(scriptName, this.GetEnabledScriptTypes());
                if (script != null) {
                    // Only .rsd scripts have their header and set: entries parsed; .rsb scripts
                    // get an info from Wbt.P() that carries only the two entries written below.
                    if (isTable) {
                        var document = scripts.o(script);
                        if (document != null) {
                            info = ReadScriptInfo(document);
                        }
                    } else {
                        info = Wbt.P();
                    }
                }
                if (info != null) {
                    info.bY("info:scriptname", scriptName);
                    info.bY("info:scripttype", isTable ? "rsd" : "rsb");
                    // A query without a dictionary gets a new one attached through query.T, so the
                    // cache entry and Fc's copied variables have a place to live.
                    if (cache == null) {
                        cache = new cXs<string, object>();
                        query.T(cache);
                    }
                    cache.em("@scriptinfo", info);
                }
            }
            return info;
        }

        private void CheckUpdatable(WLc table, cQJ scriptInfo) {
            // The check runs only when scriptInfo is non-null and at least one of table.EE(),
            // Em(), Ev() or El() is non-null. It throws "Views cannot be updated." when the
            // script's methods pass pf.vH against "get".
            if (!(scriptInfo == null || ((table.EE() == null && table.Em() == null) && table.Ev() == null && table.El() == null))) {
                var methods = scriptInfo.id("rsb:methods");
                if (pf.vH("get", methods)) {
                    throw uk.f("ExecutionException", "Views cannot be updated.");
                }
            }
        }

        /// <summary>
        /// Turns script items into column rows appended to columns, numbering only the rows
        /// actually added. Items whose type is SUMMARY only set the version. OUTPUT and DATA items
        /// become columns, INPUT items become pseudo columns, and every other type is skipped.
        /// </summary>
        private void AddColumns(string catalog, string schema, string table, WhI<cQJ> items, WhI<WuI> columns) {
            var ordinal = 0;
            var version = -1;
            var normalizeSchema = this.b.rx("Normalizeschema", false);
            var typeResolver = this.b.ei();
            for (var index = 0; index < items.Vd(); index++) {
                var isArray = "false";
                var item = items.bG(index);
                var isInput = false;
                var itemType = item.id("info:type").ToUpper();
                if (itemType.Equals("SUMMARY")) {
                    // The version is read from the first item's other:version, defaulting to -1.
                    // Version 20 or higher resolves types through typeResolver.A, and anything
                    // lower, including the default, uses typeResolver.O.
                    version = pf.vM(items.bG(0).id("other:version"), -1);
                } else {
                    if (itemType.Equals("OUTPUT") || itemType.Equals("DATA")) {
                    } else {
                        if (itemType.Equals("INPUT")) {
                            isInput = true;
                        } else {
                            continue;
                        }
                    }
                    var name = item.id("info:name");
                    // The "rows@next" item is skipped.
                    if (cvL.M(name, "rows@next")) {
                         continue;
                    }
                    // A trailing "#" marks an array column and is removed from the name; for
                    // example, Tags# becomes column Tags with IsArray "true".
                    if (name.EndsWith("#")) {
                        name = cvL.QW(name, 0, name.Length - 1);
                        isArray = "true";
                    }
                    var dataType = item.id("info:datatype");
                    if (pf.DY(dataType)) {
                        dataType = "string";
                    }
                    var references = item.id("info:references");
                    var hasReferences = !pf.DY(references);
                    var isKey = pf.vQ(item.id("info:iskey"), false);
                    var isReadOnly = pf.vQ(item.id("info:isreadonly"), false);
                    // Nullability defaults to the opposite of the key flag, so a key column with
                    // no info:isnullable is reported not nullable.
                    var isNullable = pf.vQ(item.id("info:isnullable"), !isKey);
                    var description = item.id("info:description");
                    if (description == null || description.Length == 0) {
                        description = name;
                    }
                    var mappedType = this.L(dataType);
                    var columnSizeText = item.id("info:columnsize");
                    // A longvarchar data type takes the size in bii and ignores info:columnsize. A
                    // missing size becomes -1, as does a value pf.vM cannot turn into a number.
                    var columnSize = pf.vH("longvarchar", dataType) ? bii : columnSizeText == null ? -1 : pf.vM(columnSizeText, -1);
                    int typeCode, length, precision, scale;
                    // When L returns no mapping, the descriptor is resolved from the raw data type
                    // only to get a length. The column is then reported as "string" with type code
                    // 16 and zero precision and scale.
                    if (mappedType == null) {
                        typeCode = WEt.f(dataType);
                        Wtt descriptor = null;
                        try {
                            if (version >= 20) {
                                // The last argument is true for key columns and for columns with
                                // references. Any resolver exception is wrapped in Dg with the
                                // message from pf.eF.
                                descriptor = typeResolver.A(typeCode, columnSize, item.id("info:precision"), item.id("info:scale"), isKey ? true : hasReferences);
                            } else {
                                descriptor = typeResolver.O(typeCode, columnSize, item.id("info:precision"), item.id("info:scale"), isKey ? true : hasReferences);
                            }
                        } catch (System.Exception ex) {
                            throw new Dg("DataTypeDescriptor", pf.eF(ex), ex);
                        }
                        length = descriptor.r;
                        precision = 0;
                        scale = 0;
                        mappedType = "string";
                        typeCode = 16;
                    } else {
                        typeCode = WEt.f(mappedType);
                        Wtt descriptor = null;
                        try {
                            if (version >= 20) {
                                descriptor = typeResolver.A(typeCode, columnSize, item.id("info:precision"), item.id("info:scale"), isKey ? true : hasReferences);
                            } else {
                                descriptor = typeResolver.O(typeCode, columnSize, item.id("info:precision"), item.id("info:scale"), isKey ? true : hasReferences);
                            }
                        } catch (System.Exception ex) {
                            throw new Dg("DataTypeDescriptor", pf.eF(ex), ex);
                        }
                        length = descriptor.r;
                        precision = descriptor.S;
                        scale = descriptor.y;
                    }
                    // With Normalizeschema on, a column is dropped only when its info:normalized
                    // passes neither the pf.DY test nor pf.vQ with a default of true. The drop
                    // happens before the ordinal increments, so it leaves no gap in numbering.
                    if (normalizeSchema) {
                        var normalized = item.id("info:normalized");
                        if (!(pf.DY(normalized) || pf.vQ(normalized, true))) {
                            continue;
                        }
                    }
                    // When this.b.xK() holds, column names are upper-cased after the "#" trim and
                    // the normalization check.
                    if (this.b.xK()) {
                        name = name.ToUpper();
                    }
                    WhI<string> properties = new WhI<string>();
                    us.w(properties, "IsArray", isArray);
                    us.w(properties, "info:type", itemType);
                    if (isInput) {
                        us.w(properties, "IsPseudoColumn", "true");
                    }
                    var other = item.id("info:other");
                    if (other != null) {
                        us.w(properties, "other", other);
                    }
                    var alias = item.id("info:alias");
                    if (alias != null) {
                        us.w(properties, "alias", alias);
                    }
                    var required = item.id("info:required");
                    if (required != null) {
                        us.w(properties, "required", required);
                    }
                    // This is called once per column; after the first call it only tests the
                    // field.
                    InitReservedInfoKeys();
                    var infoKeys = item.im("info:*");
                    // Every remaining info: key is copied into the properties. A key with several
                    // values is joined with commas, so values a and b give "a,b".
                    for (var keyIndex = 0; keyIndex < infoKeys.Length; keyIndex++) {
                        if (IsReservedInfoKey(infoKeys[keyIndex])) {
                            continue;
                        }
                        var count = item.it(infoKeys[keyIndex]);
                        string value;
                        if (count > 1) {
                            cvk values = new cvk();
                            for (var valueIndex = 0; valueIndex < count; valueIndex++) {
                                if (values.M() > 0) {
                                    values.db(",");
                                }
                                values.db(item.be(infoKeys[keyIndex], valueIndex));
                            }
                            value = values.ToString();
                        } else {
                            value = item.id(infoKeys[keyIndex]);
                        }
                        us.w(properties, infoKeys[keyIndex], value);
                    }
                    var otherKeys = item.im("other:*");
                    for (var keyIndex = 0; keyIndex < otherKeys.Length; keyIndex++) {
                        us.w(properties, otherKeys[keyIndex], item.id(otherKeys[keyIndex]));
                    }
                    // The catalog and schema parameters are overwritten in place. Once filled from
                    // this.b.QF() or this.b.Qr(), the same values serve every later item.
                    if (pf.DY(catalog)) {
                        catalog = this.b.QF();
                    }
                    if (pf.DY(schema)) {
                        schema = this.b.Qr();
                    }
                    var dataTypeId = WEt.u(mappedType);
                    // A column is flagged as a read-only key only when it is both a key and
                    // read-only.
                    var readOnlyKey = isKey && isReadOnly ? true : false;
                    columns.Add(new WuI(ordinal++, catalog, schema, table, name, typeCode, dataTypeId, length, precision, scale, false, readOnlyKey, false, isNullable, isReadOnly, isKey, false, description, references, properties));
                }
            }
        }

        /// <summary>
        /// Strips the directory and extension, for example scripts/Accounts.rsd gives Accounts.
        /// </summary>
        private string GetScriptName(string fileName) {
            var name = System.IO.Path.GetFileNameWithoutExtension(fileName);
            return name;
        }

        /// <summary>
        /// Walks every header.U key, so if several keys pass pf.vH against "IsHidden" the last one
        /// decides. With no such key the result is false.
        /// </summary>
        private bool IsHidden(cQf header) {
            var hidden = false;
            if (header.U != null && header.U.o() > 0) {
                for (var keys = header.U.T(); keys.tm();) {
                    var key = (string)keys.tt();
                    var value = (string)header.U.L(key);
                    if (pf.vH("IsHidden", key)) {
                        hidden = pf.vQ(value, false);
                    }
                }
            }
            var result = hidden;
            return result;
        }

        /// <summary>
        /// Turns .rsb items into parameter rows, numbering each row added. A summary item adds no
        /// row; it replaces procedureName with the value pf.Jd derives from info:title, and that
        /// name applies only to the items after it.
        /// </summary>
        private void AddProcedureParameters(string catalog, string schema, string procedure, WhI<cQJ> items, WhI<WJY> parameters) {
            var procedureName = procedure;
            var ordinal = 0;
            foreach (var item in items.I()) {
                var itemType = item.id("info:type");
                if (itemType != null && cvL.M(itemType, "summary")) {
                    procedureName = pf.Jd(item.id("info:title"), " ", "");
                    continue;
                }
                var name = item.id("info:name");
                var dataType = item.id("info:datatype");
                var description = item.id("info:description");
                var isArray = "false";
                bool isNullable = pf.vQ(item.id("info:isnullable"), true);
                bool isRequired = pf.vQ(item.id("info:required"), false);
                // The "*" item is not a parameter and is skipped.
                if (name.Equals("*")) {
                    continue;
                }
                if (name.EndsWith("#")) {
                    name = cvL.QW(name, 0, name.Length - 1);
                    isArray = "true";
                }
                var columnSize = item.id("info:columnsize");
                if (columnSize == null || columnSize.Length == 0) {
                    // A missing or empty info:columnsize defaults to "2000".
                    columnSize = "2000";
                }
                var direction = itemType == null ? null : itemType.ToUpper();
                // Input items become direction "IN". Every other item takes its other:paramType,
                // or "RESULT_COLUMN" when that fails the pf.DY test.
                if (cvL.M(direction, "input")) {
                    direction = "IN";
                } else {
                    var paramType = item.id("other:paramType");
                    direction = pf.DY(paramType) ? "RESULT_COLUMN" : paramType;
                }
                WhI<string> properties = new WhI<string>();
                us.w(properties, "IsArray", isArray);
                var streamInput = item.id("info:streaminput");
                if (!pf.DY(streamInput)) {
                    us.w(properties, "StreamInput", streamInput);
                }
                var streamOutput = item.id("info:streamoutput");
                if (!pf.DY(streamOutput)) {
                    us.w(properties, "StreamOutput", streamOutput);
                }
                if (pf.vH("output", itemType)) {
                    us.w(properties, "IsResultOutput", "true");
                }
                // When info:value holds n values, they are read from keys info:value#1 up to
                // info:value#n and joined with commas; for example, a count of 2 gives "x,y".
                var valueCount = item.it("info:value");
                if (valueCount > 0) {
                    var values = new cvk();
                    values.R(0);
                    for (var valueIndex = 1; valueIndex <= valueCount; valueIndex++) {
                        if (valueIndex > 1) {
                            values.db(",");
                        }
                        values.db(item.id("info:value#" + valueIndex));
                    }
                    us.w(properties, "values", values.ToString());
                }
                var defaultValue = item.id("info:default");
                if (defaultValue != null) {
                    us.w(properties, "default", defaultValue);
                }
                var otherKeys = item.im("other:*");
                for (var keyIndex = 0; keyIndex < otherKeys.Length; keyIndex++) {
                    us.w(properties, otherKeys[keyIndex], item.id(otherKeys[keyIndex]));
                }
                // Empty catalog and schema fall back to this.b's defaults only when
                // SupportsCatalogs or SupportsSchemas is on. The reassigned parameter carries over
                // to later items.
                if (pf.DY(catalog) && this.b.rQ(Wup.SupportsCatalogs, false)) {
                    catalog = this.b.QF();
                }
                if (pf.DY(schema) && this.b.rQ(Wup.SupportsSchemas, false)) {
                    schema = this.b.Qr();
                }
                parameters.Add(WEt.U(catalog, schema, procedureName, name, direction, isNullable, isRequired, dataType, columnSize, null, description, ordinal++, properties));
            }
        }

        /// <summary>
        /// Lists .rsd scripts as tables under every catalog and schema pair, then appends big's
        /// tables whose keys are not already used.
        /// </summary>
        private WJn[] GetTables(string catalog, string schema, string table, string[] tableTypes) {
            var scripts = A();
            var entries = scripts.f();
            WJI[] catalogSchemas = null;
            cXs<string, WJn> tableKeys = new cXs<string, WJn>();
            WhI<WJn> tables;
            WhD builder = new WhD();
            var scriptTypes = GetEnabledScriptTypes();
            foreach (var entry in entries.I()) {
                var fileName = entry.id("rsb:filename");
                if (!pf.Z(fileName, ".rsd", true)) {
                    continue;
                }
                var script = scripts.X(fileName, scriptTypes);
                if (script != null) {
                    var document = scripts.o(script);
                    var header = document.D.A();
                    if (header != null) {
                        string name;
                        if (uX.V == script.r) {
                            name = header.czm.Replace(" ", "");
                        } else {
                            name = this.GetScriptName(fileName);
                        }
                        var hidden = false;
                        WhI<string> properties = new WhI<string>();
                        string scriptCatalog = null, scriptSchema = null;
                        string tableType = null;
                        if (header.U != null && header.U.o() > 0) {
                            // A header carrying an isinternal key hides the script from table
                            // listings, whatever its value.
                            if (header.U.ContainsKey("isinternal")) {
                                continue;
                            }
                            for (var keys = header.U.T(); keys.tm();) {
                                var key = (string)keys.tt();
                                var value = (string)header.U.L(key);
                                if (pf.vH("IsHidden", key)) {
                                    hidden = pf.vQ(value, false);
                                } else {
                                    if (pf.vH("catalog", key)) {
                                        scriptCatalog = value;
                                    } else {
                                        if (pf.vH("schema", key)) {
                                            scriptSchema = value;
                                        } else {
                                            if (pf.vH("tabletype", key)) {
                                                tableType = value;
                                            } else {
                                                // Header keys other than IsHidden, catalog, schema
                                                // and tabletype are kept as properties prefixed with
                                                // "other:".
                                                us.w(properties, "other:" + key, value);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        // Scripts of type uX.Y also record their W value as the Location property.
                        if (script.r == uX.Y) {
                            us.w(properties, "Location", script.W);
                        }
                        // Without an explicit tabletype, the type is derived from the header's
                        // methods, and GetTableType may throw for a script whose methods do not
                        // include GET.
                        if (pf.DY(tableType)) {
                            tableType = GetTableType(header.a);
                        }
                        var included = true;
                        // The type and name filters set included but do not skip the script. An
                        // excluded table is still recorded in tableKeys, so big cannot supply a
                        // table under the same key.
                        if (tableTypes != null) {
                            included = pf.vG(tableTypes, tableType);
                        }
                        if (table != null && !pf.vH(table, name)) {
                            included = false;
                        }
                        var tableProperties = pf.DY(header.t) ? null : header.t;
                        var description = pf.DY(header.p) ? "" : header.p;
                        if (catalogSchemas == null) {
                            catalogSchemas = this.GetCatalogSchemas(catalog, schema);
                        }
                        foreach (var catalogSchema in catalogSchemas) {
                            var tableCatalog = catalogSchema.I();
                            var tableSchema = catalogSchema.E();
                            // A script naming its own catalog or schema appears only under the
                            // pairs that pf.vH accepts for it. A script naming neither appears
                            // under every pair.
                            if (!pf.DY(scriptCatalog) && !pf.vH(scriptCatalog, tableCatalog)) {
                                continue;
                            }
                            if (!pf.DY(scriptSchema) && !pf.vH(scriptSchema, tableSchema)) {
                                continue;
                            }
                            string type = tableType;
                            WJn tableInfo = new WJn(tableCatalog, tableSchema, name, type, tableProperties, description, hidden, properties);
                            tableKeys.em(GetTableKey(tableInfo), tableInfo);
                            if (included) {
                                builder.T(tableInfo);
                            }
                        }
                    }
                }
            }
            builder.g();
            tables = builder.P();
            if (big != null) {
                WJn[] innerTables = big.Y(catalog, schema, table, tableTypes);
                if (innerTables != null) {
                    foreach (var innerTable in innerTables) {
                        if (!tableKeys.ContainsKey(GetTableKey(innerTable))) {
                            tables.Add(innerTable);
                            tableKeys.em(GetTableKey(innerTable), innerTable);
                        }
                    }
                }
            }
            return tables.v(typeof (WJn));
        }

        /// <summary>
        /// Builds a case-insensitive key by lower-casing the four name parts joined with dots,
        /// leaving out any part that fails the pf.DY test; for example, parts Cat, S, Orders and Id
        /// give "cat.s.orders.id".
        /// </summary>
        private static string GetColumnKey(WuI column) {
            var key = new cvk();
            if (!pf.DY(column.o())) {
                key.db(column.o() + ".");
            }
            if (!pf.DY(column.T())) {
                key.db(column.T() + ".");
            }
            if (!pf.DY(column.B())) {
                key.db(column.B() + ".");
            }
            if (!pf.DY(column.C())) {
                key.db(column.C());
            }
            var result = key.ToString().ToLower();
            return result;
        }

        /// <summary>
        /// Uses the InternalTableName property when present in place of table.A(), so a table can
        /// be matched under its internal name.
        /// </summary>
        private static string GetTableKey(WJn table) {
            var key = new cvk();
            if (!pf.DY(table.f())) {
                key.db(table.f() + ".");
            }
            if (!pf.DY(table.y())) {
                key.db(table.y() + ".");
            }
            var name = table.SU("InternalTableName");
            if (name == null) {
                name = table.A();
            }
            key.db(name);
            var result = key.ToString().ToLower();
            return result;
        }

        /// <summary>
        /// A value that fails the pf.DY test gives "TABLE". A single method must be GET, giving
        /// "VIEW", and any other single method throws. A comma list must contain GET. It is a TABLE
        /// when POST, MERGE or DELETE is also present; for example, GET and POST give TABLE, while
        /// GET and GETDELETED give VIEW.
        /// </summary>
        private static string GetTableType(string methods) {
            if (pf.DY(methods)) {
                return "TABLE";
            }
            if (!methods.Contains(",")) {
                if (cvL.M(methods, "GET")) {
                    return "VIEW";
                }
                throw uk.f("ConnectionException", "Invalid method {0} found in the script.", methods);
            }
            var hasGet = false;
            var hasGetDeleted = false;
            var hasPost = false;
            var hasMerge = false;
            var hasDelete = false;
            var methodNames = pf.JS(methods, true, ", ");
            for (var index = 0; index < methodNames.Length; index++) {
                var method = methodNames[index];
                if (cvL.M(method, "GET")) {
                    hasGet = true;
                } else {
                    if (cvL.M(method, "GETDELETED")) {
                        hasGetDeleted = true;
                    } else {
                        if (cvL.M(method, "POST")) {
                            hasPost = true;
                        } else {
                            if (cvL.M(method, "MERGE")) {
                                hasMerge = true;
                            } else {
                                if (cvL.M(method, "DELETE")) {
                                    hasDelete = true;
                                }
                            }
                        }
                    }
                }
            }
            if (!hasGet) {
                throw uk.f("ConnectionException", "Invalid method {0} found in the script.", methods);
            }
            return hasPost || hasMerge || hasDelete ? "TABLE" : "VIEW";
        }

        /// <summary>
        /// Builds the bit mask that scripts.X uses. An unset EnabledScriptTypes gives all three
        /// bits. Otherwise FILE, BUILDIN and CUSTOMIZED each add their bit: "FILE,CUSTOMIZED" gives
        /// uX.Y | uX.C, and a list with none of the names gives 0.
        /// </summary>
        private int GetEnabledScriptTypes() {
            string setting = this.b.cl("EnabledScriptTypes");
            int types;
            if (pf.DY(setting)) {
                types = uX.Y | uX.V | uX.C;
            } else {
                var names = pf.dU(setting, ",");
                types = 0;
                if (pf.vw(names, "FILE") > -1) {
                    types |= uX.Y;
                }
                if (pf.vw(names, "BUILDIN") > -1) {
                    types |= uX.V;
                }
                if (pf.vw(names, "CUSTOMIZED") > -1) {
                    types |= uX.C;
                }
            }
            var result = types;
            return result;
        }

        /// <summary>
        /// Needs InitReservedInfoKeys to have run first, because a null array would throw here.
        /// </summary>
        private static bool IsReservedInfoKey(string key) {
            for (var index = 0; index < reservedInfoKeys.Length; index++) {
                if (pf.vH(reservedInfoKeys[index], key)) {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Creates the array on the first call; later calls keep the existing array.
        /// </summary>
        private static void InitReservedInfoKeys() {
            if (reservedInfoKeys == null) {
                reservedInfoKeys = new string[10]{"info:type", "info:name", "info:datatype", "info:iskey", "info:isreadonly", "info:isnullable", "info:description", "info:columnsize", "info:scale", "info:references"};
            }
        }

        #endregion

        /// <summary>
        /// Flattens a script document into one info. Header fields go under rsb: keys and header.U
        /// entries under other: keys. Each cJD element inside a cJc section contributes set:name =
        /// value from its attr and value attributes.
        /// </summary>
        private static cQJ ReadScriptInfo(ckz document) {
            var info = Wbt.P();
            var header = document.D.A();
            if (header != null) {
                info.bY("rsb:opname", header.czo);
                info.bY("rsb:methods", header.a);
                info.bY("rsb:properties", header.t);
                info.bY("rsb:description", header.p);
                if (header.U != null && header.U.o() > 0) {
                    for (var keys = header.U.T(); keys.tm();) {
                        var key = (string)keys.tt();
                        info.bY("other:" + key, (string)header.U.L(key));
                    }
                }
            }
            if (document.cys != null) {
                for (var sectionIndex = 0; sectionIndex < document.cys.J(); sectionIndex++) {
                    var section = document.cys.iK(sectionIndex);
                    if (section != null && section.I is cJc) {
                        for (var elementIndex = 0; elementIndex < section.J(); elementIndex++) {
                            var element = section.iK(elementIndex);
                            if (element != null && element.I is cJD) {
                                string attributeName = null, attributeValue = null;
                                foreach (var child in element.F) {
                                    if (child is crv) {
                                        var attribute = (crv)child;
                                        if (pf.vH("attr", attribute.y())) {
                                            attributeName = attribute.u();
                                        } else {
                                            if (pf.vH("value", attribute.y())) {
                                                attributeValue = attribute.u();
                                            }
                                        }
                                    }
                                }
                                // A pair is recorded only when the name passes the pf.DY test and
                                // the value is non-null, so an empty value string is still kept.
                                if (!(pf.DY(attributeName) || attributeValue == null)) {
                                    info.bY("set:" + attributeName, attributeValue);
                                }
                            }
                        }
                    }
                }
            }
            return info;
        }

        /// <summary>
        /// Lists the catalog and schema pairs that script objects are published under. A null
        /// filter matches everything. The branch depends on whether this.b.dX reports
        /// SupportsCatalogs, SupportsSchemas, both or neither.
        /// </summary>
        private WJI[] GetCatalogSchemas(string catalog, string schema) {
            var result = new WhI<WJI>();
            var defaultCatalog = this.b.QF();
            var defaultSchema = this.b.Qr();
            if (this.b.dX(Wup.SupportsCatalogs) && this.b.dX(Wup.SupportsSchemas)) {
                var catalogs = this.b.QQ();
                // When QQ returns null, the loop runs once with a null catalog name, so the schema
                // lookup still happens.
                var catalogCount = catalogs == null ? 1 : catalogs.Length;
                for (var catalogIndex = 0; catalogIndex < catalogCount; catalogIndex++) {
                    string catalogName = null;
                    if (catalogs != null) {
                        catalogName = catalogs[catalogIndex].h();
                        if (catalog != null && !pf.vH(catalog, catalogName)) {
                            continue;
                        }
                    }
                    var schemas = this.b.ci(catalogName);
                    for (var schemaIndex = 0; schemas != null && schemaIndex < schemas.Length; schemaIndex++) {
                        var entry = schemas[schemaIndex];
                        if (schema != null && !pf.vH(schema, entry.E())) {
                            continue;
                        }
                        // Schema entries lacking a catalog are rebuilt by WJI.A with the catalog
                        // they were listed under.
                        if (entry.I() == null) {
                            entry = WJI.A(entry, catalogName, entry.E());
                        }
                        result.Add(entry);
                    }
                }
            } else {
                if (this.b.dX(Wup.SupportsCatalogs)) {
                    var catalogs = this.b.QQ();
                    if (catalogs != null && catalogs.Length > 0) {
                        foreach (var catalogEntry in catalogs) {
                            if (catalog != null && !pf.vH(catalog, catalogEntry.h())) {
                                continue;
                            }
                            // With catalogs only, every pair uses the default schema, so a schema
                            // filter either keeps all catalogs or removes them all.
                            if (schema != null && !pf.vH(schema, defaultSchema)) {
                                continue;
                            }
                            result.Add(new WJI(catalogEntry.h(), defaultSchema, null));
                        }
                    }
                } else {
                    if (this.b.dX(Wup.SupportsSchemas)) {
                        var schemas = this.b.ci(defaultCatalog);
                        for (var schemaIndex = 0; schemas != null && schemaIndex < schemas.Length; schemaIndex++) {
                            var entry = schemas[schemaIndex];
                            // With schemas only, the catalog filter is compared against the
                            // default catalog and so keeps or removes every schema at once.
                            if (catalog != null && !pf.vH(catalog, defaultCatalog)) {
                                continue;
                            }
                            if (entry.I() == null) {
                                entry = WJI.A(entry, defaultCatalog, entry.E());
                            }
                            if (schema != null && !pf.vH(schema, entry.E())) {
                                continue;
                            }
                            result.Add(entry);
                        }
                    } else {
                        // With neither supported there is at most one pair, the defaults. A filter
                        // that pf.vH rejects leaves the list empty, so script listings add
                        // nothing.
                        if ((catalog == null || pf.vH(catalog, defaultCatalog)) && (schema == null || pf.vH(schema, defaultSchema))) {
                            result.Add(new WJI(defaultCatalog, defaultSchema, null));
                        }
                    }
                }
            }
            var entries = result.A();
            return entries;
        }
    }
}
