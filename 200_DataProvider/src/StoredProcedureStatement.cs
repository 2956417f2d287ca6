/*
 * Prepares and runs a stored-procedure call. It resolves the procedure name from the query, loads
 * the procedure's parameter metadata from the provider, narrows it to the parameters to execute
 * and to the ones paired with the query's arguments, binds values and executes. LoadParameters
 * fills MetadataParameters, ExecParameters, FinalParameters and ParameterValues together, and each
 * lazy getter calls it when its field is null. BuildResult either runs a bundled ".rsb" script for
 * names listed in InternalProcedures or hands the prepared command to the command factory. Static
 * helpers rewrite procedure-name and EXEC queries into CALL nodes, filling unmatched input slots
 * with SQL NULL.
 */
namespace DataProvider {
using System;

internal class StoredProcedureStatement : DataStatement {
    /// <summary>
    /// All parameters the provider reports for the procedure, narrowed to one overload. Null means
    /// not yet loaded, and LoadParameters does nothing once it is set.
    /// </summary>
    protected internal ParameterCollection MetadataParameters;

    /// <summary>
    /// Metadata entries whose GetLength() is 1, 2 or 4, in metadata order.
    /// </summary>
    protected internal ParameterCollection ExecParameters;

    /// <summary>
    /// Parameters paired with query arguments. In the CALL branches of LoadParameters, entry i
    /// belongs with entry i of ParameterValues.
    /// </summary>
    protected internal ParameterCollection FinalParameters;

    /// <summary>
    /// Query argument expressions, index-aligned with FinalParameters. FindValueParameter and
    /// InitializeParameters depend on that alignment.
    /// </summary>
    protected internal RecordList2<ValueExpression> ParameterValues;

    private QualifiedName procedureName;

    /// <summary>
    /// Set in GetCursorName's finally block, so the existence check runs at most once per instance,
    /// even when it throws.
    /// </summary>
    private bool procedureChecked;

    /// <summary>
    /// Holds -1 until computed, then 0 for a name in InternalProcedures and 1 for any other name.
    /// </summary>
    private int internalState = -1;

    public StoredProcedureStatement() {
        this.procedureChecked = false;
    }

    /// <summary>
    /// Despite sharing the base class's method name, this returns the procedure's parameter
    /// metadata. Code that needs the base member calls base.GetProvider() instead.
    /// </summary>
    public ParameterCollection GetProvider() {
        ParameterCollection a;
        if (this.MetadataParameters == null) {
            this.LoadParameters();
        }
        a = this.MetadataParameters;
        return a;
    }

    public ParameterCollection GetExecParameters() {
        ParameterCollection a;
        if (this.ExecParameters == null) {
            this.LoadParameters();
        }
        a = this.ExecParameters;
        return a;
    }

    /// <summary>
    /// Reloading happens only while MetadataParameters is null. If metadata is already loaded, the
    /// field is returned as it stands, even when it is null.
    /// </summary>
    public ParameterCollection GetFinalParameters() {
        ParameterCollection a;
        if (this.FinalParameters == null) {
            this.LoadParameters();
        }
        a = this.FinalParameters;
        return a;
    }

    public RecordList2<ValueExpression> CreateSchema() {
        RecordList2<ValueExpression> a;
        if (this.ParameterValues == null) {
            this.LoadParameters();
        }
        a = this.ParameterValues;
        return a;
    }

    /// <summary>
    /// Values are bound first so that parameter names are resolved before either execution path
    /// uses them.
    /// </summary>
    protected internal override ResultSet BuildResult() {
        this.BindParameterValues();
        ResultSet f;
        if (0 == this.GetInternalState()) {
            f = this.ExecuteInternalProcedure();
        }
        else {
            IStatementBuilder D = base.GetCommandFactory();
            // The prepared command is reused across executions and is built only when it or its
            // handle is missing.
            if (base.PreparedCommand == null || this.CommandHandle == null) {
                var g = new NamedItem(this.Query, this.GetOptions(), (string) null, (string) null);
                base.PreparedCommand = this.CreateCommand(D, g);
                if (base.PreparedCommand is QueryHandleBase) ((QueryHandleBase) base.PreparedCommand).SetOwner(this);
            }
            var k = base.PreparedCommand.GetOptions().GetProperties();
            // A properties map is created when none exists, so the Put calls below have a map to
            // write into.
            base.PreparedCommand.GetOptions().SetProperties(k == null ? new ConnectionProperties<string, object>() : k);
            base.PreparedCommand.GetOptions().GetProperties().Put("SpName", this.GetProcedureName());
            // base.GetProvider() here is the base class's member, not this class's metadata
            // getter.
            base.PreparedCommand.GetOptions().GetProperties().Put("DataMetadata", base.GetProvider());
            f = D.CreateTable(base.PreparedCommand, this.Parameters2, this.ExecutionMode());
            // A null result from the factory is reported as the procedure not being found, using
            // the query text in the message.
            if (f == null) throw ErrorFactory5.Create("ExecuteException", "The \"{0}\" Stored Procedure is not found.", this.Query.GetText());
        }
        // A failed cache reset is logged at level 3 and swallowed, so the procedure's result is
        // still returned.
        if (this.ShouldResetSchemaCache()) {
            try {
                this.ResetSchemaCache();
            } catch (Exception e) {
                base.Database.Log(3, LogEntry.MetaCacheLog, "Resetting cache in CREATE SCHEMA procedure is failed. Error: " + StringUtil.DescribeException(e), new object[0]);
            }
        }
        ResultSet result = f;
        return result;
    }

    protected internal override void ValidatePassThrough() {
        base.ValidatePassThrough();
        // A pass-through statement may run only when the database allows the execute operation.
        // Otherwise a read-only error is raised.
        if (this.AllowPassThrough && !base.Database.IsOperationAllowed(ScriptingOptions.ExecuteFlag)) throw this.CreateReadOnlyError("SpStatement", "EXECUTE");
    }

    protected internal override void InitializeParameters() {
        if (this.IsQueryPassthrough()) return;
        CallNode a = null;
        // The rewrite to CALL happens only when the option matches the query kind. Procedure-name
        // queries take their values from the bound parameters, and EXEC queries take them from the
        // EXEC node's own arguments.
        if (base.Database.GetBoolOption(ConnectionOption.ConvertProcedureNameToCall, false) && this.Query.GetKind() == CommandKind.ProcedureName) {
            a = StoredProcedureStatement.CreateStatement(base.Database.GetSqlDialect(), this.GetProcedureName(), this.GetProvider(), this.Parameters2);
        }
        else if (base.Database.GetBoolOption(ConnectionOption.ConvertExecToCall, false) && this.Query.GetKind() == CommandKind.Exec) {
            a = StoredProcedureStatement.CreateStatementFromExec(base.Database.GetSqlDialect(), this.GetProcedureName(), this.GetProvider(), this.Query.AsDrop());
        }
        if (a != null) {
            this.Query = new ParsedStatement(this.Query.GetText(), a, CommandKind.Call);
            if (base.PreparedCommand != null) {
                // Points the already-prepared command at the rewritten query, so BuildResult
                // executes the CALL form.
                base.PreparedCommand.GetOptions().SetTarget(this.Query);
            }
        }
        this.GetCursorName();
        ColumnSchemaRow a0 = this.Query.GetNode();
        if (a0 is CallNode) {
            ParameterCollection c = this.GetFinalParameters();
            RecordList2<ValueExpression> d = this.CreateSchema();
            ItemList2<ValueExpression> c0 = this.Query.GetNode().GetArguments();
            for (int i = 0; i < c0.GetCount(); i++) {
                ValueExpression a1 = c0.GetAt(i);
                // The argument's position in ParameterValues picks its FinalParameters entry.
                // Arguments not found there keep their names.
                int k = d.IndexOf(a1);
                if (k > -1) {
                    // Uses the value GetParameterScale returns, which BuildCallFromNamed also uses
                    // as the parameter's name key. A single leading "@" is ensured: "id" becomes
                    // "@id", and "@id" stays as it is.
                    string a2 = c.GetParameterScale(k);
                    if (a2.StartsWith("@")) {
                        c0.SetAt(i, a1.WithName(a2));
                    }
                    else {
                        c0.SetAt(i, a1.WithName("@" + a2));
                    }
                }
            }
        }
    }

    public override int GetDefaultTimeout() {
        int a;
        if (0 == this.GetInternalState()) {
            // Statements that run an internal procedure report a default timeout of 0 instead of
            // the base value.
            a = 0;
        }
        else {
            a = base.GetDefaultTimeout();
        }
        return a;
    }

    /// <summary>
    /// Checks once that the procedure exists, and only when parameter validation is on. The
    /// option's fallback is the connection property of the same name.
    /// </summary>
    protected internal void GetCursorName() {
        if (this.procedureChecked) return;
        try {
            if (this.IsQueryPassthrough()) return;
            if (base.Database.GetBoolOption(ConnectionOption.ValidateStoredProcedureParameters, base.Database.GetBoolProperty("ValidateStoredProcedureParameters", false))) {
                // Metadata that is already loaded with at least one parameter counts as proof of
                // existence.
                if (MetadataParameters != null && MetadataParameters.GetCount() > 0) {
                    return;
                }
                QualifiedName a = this.GetProcedureName();
                bool b = false;
                try {
                    // A resolvable ".rsb" script with that name counts as the procedure. Otherwise
                    // the database's procedure list must return at least one entry.
                    if (DataTypeNames.IsValidName(a.GetName()) && new ScriptContext(this.Database, null).ResolveScript(a.GetName() + ".rsb") != null) {
                        b = true;
                    }
                    else {
                        ProcedureCollection i = this.Database.GetProcedures(a.GetCatalog(), a.GetSchema(), a.GetName(), true);
                        b = i != null && ((DescriptorList<SchemaEntry>) i).GetCount() > 0;
                    }
                }
                catch (Exception e) {
                }
                // Lookup exceptions are swallowed above, so a failed lookup is reported as a
                // missing procedure.
                if (!b) throw ErrorFactory5.Create("ExecuteException", "The procedure '{0}' does not exist.", a.GetName());
            }
        }
        finally {
            this.procedureChecked = true;
        }
    }

    /// <summary>
    /// Tries, in order, the cached name, the target of an AsAlter node, and then a parse of the
    /// query text. When parsing fails, the whole text becomes a single-part name.
    /// </summary>
    protected internal virtual QualifiedName GetProcedureName() {
        QualifiedName a;
        if (this.procedureName != null) {
            a = this.procedureName;
        }
        else if (this.Query.AsAlter() != null) {
            a = this.Query.GetNode().GetTarget();
        }
        else {
            string c = this.Query.GetText();
            try {
                if (this.Database.IsOptionSet(ConnectionOption.ParseQualifiedProcedureNames)) {
                    RecordList2<string> f = NameRules.ParseNameParts(new TokenStream(c));
                    a = NameRules.FromParts(f);
                }
                else {
                    QualifiedName h = NameRules.ParseName(new TokenStream(c));
                    a = QualifiedName.BeginWithParts(h.GetCatalog(), h.GetSchema(), h.GetName()).Build();
                }
            }
            catch (Exception d) {
                a = QualifiedName.Begin(c).Build();
            }
        }
        // Every branch's result is cached, so later calls skip parsing.
        this.procedureName = a;
        return this.procedureName;
    }

    /// <summary>
    /// For each bound value, this resolves the parameter's name against the loaded parameters and
    /// optionally verifies that it exists. It then binds all values into the parsed query.
    /// </summary>
    protected internal virtual void BindParameterValues() {
        if (this.IsQueryPassthrough()) return;
        ColumnSchemaRow a = this.Query.GetNode();
        if (this.Parameters2 != null) {
            bool g = this.Database.GetBoolProperty("ValidateStoredProcedureParameters", false);
            for (int i = 0; i < this.Parameters2.GetCount(); i++) {
                TypedValue a0 = this.Parameters2.GetAt(i);
                if (a0 == null) {
                    throw ErrorFactory5.Create("ExecuteException", "Unable to bind the parameter: {0}.", i);
                }
                ColumnInfo2 j;
                string a1 = a0.GetText();
                // Names starting with "?" are looked up in FinalParameters from offset 1. Other
                // names are matched against the argument names in ParameterValues, but only when
                // the query has a parsed node.
                if (a1 != null && a1.StartsWith("?")) {
                    j = this.FindFinalParameter(a1, 1);
                } else if (a != null) {
                    j = this.FindValueParameter(a1, 0);
                } else {
                    j = null;
                }
                if (j != null) {
                    // A matched parameter's text is replaced by the matched entry's
                    // GetDataTypeName() value, the same field the lookups compare against.
                    a0.SetText(j.GetDataTypeName());
                }
                // Validation here reads only the connection property, not the option that
                // GetCursorName consults first.
                if (g) {
                    a1 = a0.GetText();
                    if (a1 != null) {
                        // Text from the first "#" onward is dropped, and a leading "@" sets the
                        // offset given to the metadata search. Example: "@id#2" becomes "@id" with
                        // offset 1.
                        int m = a1.IndexOf("#");
                        if (m > -1) {
                            a1 = a1.Substring(0, m);
                        }
                        int e = 0;
                        if (a1.StartsWith("@")) {
                            e = 1;
                        }
                        if (this.FindMetadataParameter(a1, e) == null) {
                            throw ErrorFactory5.Create("ExecuteException", "The parameter '{0}' does not exist.", a1);
                        }
                    }
                }
            }
            if (this.Query.GetNode() != null) {
                this.BindParameterValues(this.Query, this.Parameters2, this.Database.GetValueFormat());
            }
        }
    }

    /// <summary>
    /// Returns the first metadata entry that matches, or null. Going through GetProvider can
    /// trigger LoadParameters.
    /// </summary>
    protected internal ColumnInfo2 FindMetadataParameter(string b, int c) {
        ParameterCollection a = this.GetProvider();
        for (int i = 0; i < a.GetCount(); i++) {
            ColumnInfo2 d = ((DescriptorList<ColumnInfo2>) a).GetItem(i);
            if (StringUtil.MatchesFrom(d.GetDataTypeName(), 0, b, c)) {
                return d;
            }
        }
        return null;
    }

    /// <summary>
    /// Finds the argument named b in ParameterValues and returns the FinalParameters entry at the
    /// same index. A match past the end of FinalParameters is skipped and the search continues.
    /// </summary>
    protected internal ColumnInfo2 FindValueParameter(string b, int c) {
        RecordList2<ValueExpression> a = this.CreateSchema();
        for (int i = 0; i < a.Length(); i++) {
            ValueExpression d = a.GetAt(i);
            if (StringUtil.MatchesFrom(d.GetName(), 1, b, c)) {
                ParameterCollection e = this.GetFinalParameters();
                if (i < e.GetCount()) {
                    ColumnInfo2 f = ((DescriptorList<ColumnInfo2>) e).GetItem(i);
                    return f;
                }
            }
        }
        return null;
    }

    protected internal ColumnInfo2 FindFinalParameter(string b, int c) {
        ParameterCollection a = this.GetFinalParameters();
        for (int i = 0; i < a.GetCount(); i++) {
            ColumnInfo2 d = ((DescriptorList<ColumnInfo2>) a).GetItem(i);
            if (StringUtil.MatchesFrom(d.GetDataTypeName(), 0, b, c)) {
                return d;
            }
        }
        return null;
    }

    /// <summary>
    /// The setting lists procedure names, each optionally ending in ".rsb", and compares them with
    /// the procedure name ignoring case. Example: the entry "CreateSchema.rsb" matches a procedure
    /// named "createschema". A null setting gives false.
    /// </summary>
    private bool ShouldResetSchemaCache() {
        string[] a = (string[]) ((IDatabase) base.Session).GetSettingValue(ConnectionOption.SchemaResetProcedures);
        if (a != null) {
            QualifiedName d = this.GetProcedureName();
            if (d != null && d.GetName() != null) {
                for (int i = 0; i < a.Length; i++) {
                    string c = a[i];
                    if (StringUtil.EqualsIgnoreCase(d.GetName(), StoredProcedureStatement.StripScriptExtension(c))) {
                        return true;
                    }
                }
            }
        }
        return false;
    }

    private int GetInternalState() {
        // Computed once. The state starts at 1 and drops to 0 only on a case-insensitive match in
        // InternalProcedures.
        if (-1 == this.internalState) {
            this.internalState = 1;
            QualifiedName a = this.GetProcedureName();
            if (a != null) {
                foreach (string c in StoredProcedureStatement.InternalProcedures) {
                    if (StringUtil.EqualsIgnoreCase(c, a.GetName())) {
                        this.internalState = 0;
                    }
                }
            }
        }
        return this.internalState;
    }

    private ResultSet ExecuteInternalProcedure() {
        QualifiedName a = this.GetProcedureName();
        ScriptContext g = new ScriptContext(this.Database, null);
        // The script is looked up by procedure name plus ".rsb" among embedded scripts, and a
        // missing script raises the same error as a missing procedure.
        ScriptLocation i = g.ResolveScriptPath(a.GetName() + ".rsb", ScriptContext.SearchEmbedded);
        if (i == null) throw ErrorFactory5.Create("ExecuteException", "The procedure '{0}' does not exist.", a.GetName());
        CookieJar f = new CookieJar();
        if (this.Parameters2 != null) {
            int c = this.Parameters2.GetCount();
            for (int j = 0; j < c; j++) {
                TypedValue b = this.Parameters2.GetAt(j);
                // Script inputs are keyed by each parameter's text in lower case, with the value
                // taken from ToText().
                f.Add(b.GetText().ToLower(), b.ToText());
            }
        }
        ChangeTracker d = new ChangeTracker();
        RequestContext e = g.BuildCommand(ExecutionRequest.Create(a.GetName(), f), d);
        g.RunScript(e, i);
        // The caller receives a result set built from empty column metadata and an empty row list.
        ResultSet h = new QueryBuilder(this.Database, null).Build(new ConnectionSettings5[0], new ResultList<TypeMappingList>()).ToResultSet();
        return h;
    }

    protected internal virtual void LoadParameters() {
        this.GetCursorName();
        if (this.MetadataParameters == null) {
            // In pass-through mode, FinalParameters mirrors the handle's parsed parameters,
            // numbered from 1, and the other three collections are left empty.
            if (this.IsQueryPassthrough()) {
                this.FinalParameters = new ParameterCollection();
                int i = 1;
                ParseOptions[] h = this.GetHandle().GetParameters();
                for (int j = 0; j < h.Length; j++) {
                    ParseOptions e = h[j];
                    ColumnInfo2 g = new ColumnInfo2(i++, e.Label, "", "", "", e.Label, e.Offset, e.Length, e.Line, e.Column, e.Depth, e.IsOptional, false, null, null, null);
                    this.FinalParameters.Add(g);
                }
                this.MetadataParameters = new ParameterCollection();
                this.ExecParameters = new ParameterCollection();
                this.ParameterValues = new RecordList2<ValueExpression>();
            } else {
                try {
                    QualifiedName a = this.GetProcedureName();
                    string b = a.GetCatalog();
                    string g = a.GetSchema();
                    string c = a.GetName();
                    this.MetadataParameters = new ParameterCollection(base.GetProvider().GetProcedureParameters(b, g, c));
                    // Picks one overload before ExecParameters is filtered, so every later step
                    // works on that overload's parameters alone.
                    this.MetadataParameters = this.SelectMatchingOverload(this.MetadataParameters);
                    this.ExecParameters = new ParameterCollection();
                    if (this.MetadataParameters != null) {
                        ColumnInfo2[] e = this.MetadataParameters.ToArray();
                        for (int f = 0; f < e.Length; f++) {
                            ColumnInfo2 h = e[f];
                            if (h.GetLength() == 1 || h.GetLength() == 4 || h.GetLength() == 2) {
                                this.ExecParameters.Add(h);
                            }
                        }
                    }
                }
                catch (Exception ex) {
                    // Provider and overload failures are rethrown as DetailedException with the
                    // original exception kept as the inner exception.
                    throw new DetailedException("StoredProcedureStatement", ExceptionFormatter.Format(ex), ex);
                }
                // Queries of kind Exec, and queries without a parsed node, skip argument pairing
                // and use ExecParameters as the final list.
                if (this.Query != null && this.Query.GetNode() != null && this.Query.GetKind() != CommandKind.Exec) {
                    int h = this.ExecParameters.GetCount();
                    ItemList2<ValueExpression> e = this.Query.GetNode().GetArguments();
                    this.FinalParameters = new ParameterCollection();
                    this.ParameterValues = new RecordList2<ValueExpression>(h);
                    bool d = false;
                    // Positional pairing is used when there are no arguments or any argument
                    // reports IsQualified(). Otherwise every named argument is looked up by name.
                    if (e.Count == 0) {
                        d = true;
                    }
                    else {
                        for (int f = 0; f < e.Count; f++) {
                            ValueExpression g = e.GetAt(f);
                            if (g.IsQualified()) {
                                d = true;
                                break;
                            }
                        }
                    }
                    if (d) {
                        // Pairs argument f with exec parameter f, keeping only named arguments.
                        // Arguments beyond the count of exec parameters are not examined.
                        for (int f = 0; f < h; f++) {
                            if (f < e.GetCount()) {
                                ValueExpression g = e.GetAt(f);
                                if (g != null && g.HasName()) {
                                    ColumnInfo2 a0 = ((DescriptorList<ColumnInfo2>) this.ExecParameters).GetItem(f);
                                    this.FinalParameters.Add(a0);
                                    this.ParameterValues.Add(g);
                                }
                            }
                            else {
                                ColumnInfo2 a0 = ((DescriptorList<ColumnInfo2>) this.ExecParameters).GetItem(f);
                                // A missing trailing argument is allowed only when its parameter
                                // is not read-only or has a "default". Example: with three exec
                                // parameters and two arguments, only the third parameter is
                                // checked.
                                if (a0.IsReadOnly() && a0.ResolveName("default") == null) {
                                    throw ErrorFactory5.Create("ExecuteException", "The number of parameters specified does not match the number of required parameters to execute this procedure.");
                                }
                            }
                        }
                    }
                    else {
                        for (int f = 0; f < e.Count; f++) {
                            ValueExpression g = e.GetAt(f);
                            if (g != null && g.HasName()) {
                                // A named argument that matches no metadata entry fails the load.
                                // A match whose length code is not 1, 2 or 4 is dropped silently.
                                ColumnInfo2 a0 = this.FindMetadataParameter(g.GetName(), 1);
                                if (a0 == null) {
                                    throw ErrorFactory5.Create("ExecuteException", "Unable to bind the parameter: {0}.", g.GetName());
                                }
                                switch (a0.GetLength()) {
                                    case 1:
                                    case 2:
                                    case 4:
                                        this.FinalParameters.Add(a0);
                                        this.ParameterValues.Add(g);
                                        break;
                                }
                            }
                        }
                    }
                }
                else {
                    // Both fields refer to the same collection object here.
                    this.FinalParameters = this.ExecParameters;
                    this.ParameterValues = new RecordList2<ValueExpression>();
                }
            }
        }
    }

    private bool IsQueryPassthrough() {
        // Pass-through needs both the connection option and the "QueryPassthrough" property to be
        // true.
        return base.Database.GetBoolOption(ConnectionOption.SupportsQueryPassthrough, false) && base.Database.GetBoolProperty("QueryPassthrough", false);
    }

    /// <summary>
    /// Groups consecutive metadata entries that share a GetColumnName(), ignoring case, and treats
    /// each run as one overload. Entries with length code 0, 5 or 6 still start a group but are
    /// left out of it.
    /// </summary>
    private ParameterCollection SelectMatchingOverload(ParameterCollection a) {
        RecordList2<ColumnInfo2> b = a.GetItems();
        RecordList2<RecordList2<ColumnInfo2>> c = new RecordList2<RecordList2<ColumnInfo2>>();
        RecordList2<ColumnInfo2> d = null;
        string e = null;
        for (int i = 0; i < b.Length(); i++) {
            ColumnInfo2 f = b.GetAt(i);
            bool g = f.GetLength() == 0 || f.GetLength() == 5 || f.GetLength() == 6;
            // The i > 0 test makes the first entry always open a group, so d is never null when
            // Add is called.
            if (i > 0 && StringUtil.EqualsIgnoreCase(e, f.GetColumnName())) {
                if (!g) {
                    d.Add(f);
                }
            }
            else {
                e = f.GetColumnName();
                d = new RecordList2<ColumnInfo2>(b.Length());
                if (!g) {
                    d.Add(f);
                }
                c.Add(d);
            }
        }
        // With zero or one group, the input is returned unchanged, including any entries excluded
        // above.
        if (c.Length() <= 1) {
            return a;
        }
        else {
            ItemList2<ValueExpression> b0 = this.Query.GetNode().GetArguments();
            for (int i = 0; i < c.Length(); i++) {
                RecordList2<ColumnInfo2> e0 = c.GetAt(i);
                // The first group whose size equals the argument count wins. Example: entries
                // named A, A, B, all with length 1, and one argument select group B.
                if (b0.GetCount() == e0.Length()) {
                    return new ParameterCollection(e0.ToArray());
                }
            }
            throw ErrorFactory5.Create("StoredProcedureStatement", "The number of parameters specified does not match the number of required parameters to execute this procedure.");
        }
    }

    private static string StripScriptExtension(string a) {
        if (StringUtil.EndsWith(a, ".rsb", true)) {
            // Drops the last four characters when EndsWith reports the ".rsb" suffix: "report.rsb"
            // becomes "report". Any other string is returned unchanged.
            return StringSlicer.Slice(a, 0, a.Length - 4);
        }
        else {
            return a;
        }
    }

    /// <summary>
    /// Maps each bound parameter's lower-cased text to a ValueExpression built from that same text,
    /// skipping null entries and null texts, then builds the CALL from those names.
    /// </summary>
    public static CallNode CreateStatement(SqlDialect a, QualifiedName c, ParameterCollection b, TypedValueList e) {
        ConnectionProperties<string, ValueExpression> d = new ConnectionProperties<string, ValueExpression>();
        ItemListEnumerator<TypedValue> f = e.GetEnumerator();
        try {
            while (f.MoveNext()) {
                TypedValue h = f.Current;
                if (h == null) continue;
                string i = h.GetText();
                if (i == null) continue;
                d.Put(i.ToLower(), new ValueExpression(i));
            }
        }
        finally {
            if (f != null) ((System.IDisposable) f).Dispose();
        }
        CallNode g = StoredProcedureStatement.BuildCallFromNamed(a, c, b, d);
        return g;
    }

    public static CallNode CreateStatementFromExec(SqlDialect g, QualifiedName e, ParameterCollection f, ExecNode r) {
        ItemList2<SqlNode> a = r.GetArguments();
        bool b = false;
        // Only the first argument decides the style: no arguments, or an unnamed first argument,
        // means positional.
        if (a.GetCount() == 0) {
            b = true;
        }
        else {
            ColumnExpression s = (ColumnExpression) a.GetAt(0);
            b = StringUtil.IsNullOrEmpty(s.GetName());
        }
        if (b) {
            return StoredProcedureStatement.BuildCallFromPositional(g, e, f, a);
        }
        else {
            ConnectionProperties<string, ValueExpression> d = new ConnectionProperties<string, ValueExpression>();
            ItemListEnumerator<SqlNode> c = a.GetEnumerator();
            try {
                while (c.MoveNext()) {
                    SqlNode h = c.Current;
                    // Named style requires every argument to carry a name. Names are lower-cased
                    // and one leading "@" is removed, so "@CustId" becomes "custid".
                    if (StringUtil.IsNullOrEmpty(h.GetName())) throw ErrorFactory5.Create("", "Error converting EXEC query to CALL syntax: {0}", "Cannot mix named and positional EXEC parameters");
                    string j = h.GetName().ToLower();
                    if (j.StartsWith("@")) {
                        j = StringSlicer.SliceFrom(j, 1);
                    }
                    ValueExpression i = (ValueExpression) h.GetValue();
                    d.Put(j, i);
                }
            }
            finally {
                if (c != null) ((System.IDisposable) c).Dispose();
            }
            return StoredProcedureStatement.BuildCallFromNamed(g, e, f, d);
        }
    }

    /// <summary>
    /// Emits one argument per input parameter, in metadata order. Parameters whose lower-cased name
    /// is absent from the map get SQL NULL, and map entries that match no parameter are ignored.
    /// </summary>
    private static CallNode BuildCallFromNamed(SqlDialect g, QualifiedName k, ParameterCollection c, ConnectionProperties<string, ValueExpression> a) {
        CallNode h = new CallNode(g);
        h.SetProcedure(k);
        h.SetName(k.GetName());
        ItemList2<ValueExpression> e = new ItemList2<ValueExpression>();
        for (int i = 0; i < c.GetCount(); i++) {
            if (!StoredProcedureStatement.IsInputParameter(c.GetParameter(i))) continue;
            string b = c.GetParameterScale(i);
            string d = b.ToLower();
            if (a.ContainsKey(d)) {
                e.Add(a.Get(d));
            }
            else {
                e.Add(new ValueExpression(SqlValue.GetNullValue()));
            }
        }
        h.SetArguments(e);
        return h;
    }

    /// <summary>
    /// Takes the first N EXEC arguments, where N is the number of input parameters, skips any extra
    /// arguments without checking them, and pads with SQL NULL. Example: with three inputs and one
    /// argument the result is [arg, NULL, NULL]. With one input and three arguments it is [arg1].
    /// </summary>
    private static CallNode BuildCallFromPositional(SqlDialect g, QualifiedName l, ParameterCollection d, ItemList2<SqlNode> c) {
        CallNode h = new CallNode(g);
        h.SetProcedure(l);
        h.SetName(l.GetName());
        int a = 0;
        for (int i = 0; i < d.GetCount(); i++) {
            if (!StoredProcedureStatement.IsInputParameter(d.GetParameter(i))) continue;
            a++;
        }
        ItemList2<ValueExpression> e = new ItemList2<ValueExpression>();
        ItemListEnumerator<SqlNode> b = c.GetEnumerator();
        try {
            while (b.MoveNext()) {
                SqlNode i = b.Current;
                if (a == 0) continue;
                a--;
                // A named argument among the first N cannot be mixed into the positional list.
                if (!StringUtil.IsNullOrEmpty(i.GetName())) {
                    throw ErrorFactory5.Create("", "Error converting EXEC query to CALL syntax: {0}", "Cannot mix named and positional EXEC parameters");
                }
                ValueExpression f = (ValueExpression) i.GetValue();
                e.Add(f);
            }
        }
        finally {
            if (b != null) ((System.IDisposable) b).Dispose();
        }
        while (a > 0) {
            e.Add(new ValueExpression(SqlValue.GetNullValue()));
            a--;
        }
        h.SetArguments(e);
        return h;
    }

    private static bool IsInputParameter(ColumnInfo2 a) {
        // Uses the same length codes that fill ExecParameters.
        return a.GetLength() == 1 || a.GetLength() == 4 || a.GetLength() == 2;
    }

    /// <summary>
    /// Compared case-insensitively in GetInternalState. Matching procedures run through an embedded
    /// script instead of the command factory.
    /// </summary>
    private static string[] InternalProcedures = new string[] { "sys_installtriallicense", "sys_activatelicense" };
}

}
