/*
 * Base class for user-defined view providers. A subclass fills the parallel ViewNames and
 * ViewQueries arrays in LoadViews and leaves ViewNames null until they are loaded; GetObjectNames,
 * GetViewColumns and Resolve call LoadViews first. GetViewColumns derives a view's columns by
 * running its query once and caches them by view index. Resolve turns a view reference into a name
 * carrying the parsed view query. CreateView, AlterView and DropView route to ExecuteViewCommand
 * with an operation code.
 */
using System;
using System.Collections.Generic;
namespace DataProvider
{
    internal abstract class ViewProviderBase : UserViewHandler
    {
        /// <summary>
        /// ViewNames and ViewQueries are parallel, so entry k of each belongs to the same view.
        /// </summary>
        protected internal string[] ViewNames;
        protected internal string[] ViewQueries;
        /// <summary>
        /// Holds per-view column lists indexed like ViewNames. It is created on first use with
        /// ViewNames.Length slots, so it must be dropped whenever ViewNames is replaced.
        /// </summary>
        protected internal ConnectionSettings5[][] CachedColumns;
        protected internal ConnectionContext Context;
        /// <summary>
        /// Set through SetSchema. GetViewColumns matches only names in this schema, and so does
        /// Resolve unless it is asked for any schema.
        /// </summary>
        protected internal string SchemaName;
        protected internal bool HasSource;
        protected internal static readonly int OpCreate = 0;
        protected internal static readonly int OpAlter = 1;
        protected internal static readonly int OpDrop = 2;
        protected internal abstract void LoadViews();
        public ViewProviderBase(ConnectionContext context)
        : base()
        {
            Context = context;
        }

        public override void SetSchema(string schema)
        {
            SchemaName = schema;
        }

        public override string[] GetObjectNames(string catalog)
        {
            LoadViews();
            string[] names;
            names = ViewNames;
            return names;
        }

        public override ConnectionSettings5[] GetViewColumns(string catalog, string schema, string table)
        {
            LoadViews();
            ConnectionSettings5[] actFields;
            // Null comes back when StringUtil.vO(table) holds, when the schema fails StringUtil.tA
            // against SchemaName, or when no view has this name; callers never get an empty array
            // for these cases.
            if (StringUtil.vO(table))
            {
                actFields = null;
            }
            else
            {
                if (!StringUtil.tA(schema, SchemaName))
                {
                    actFields = null;
                }
                else
                {
                    int i;
                    // StringUtil.tJ gives the view's index, which is negative when there is none.
                    i = StringUtil.tJ(ViewNames, table);
                    if (i < 0)
                    {
                        actFields = null;
                    }
                    else
                    {
                        if (CachedColumns == null)
                        {
                            CachedColumns = new ConnectionSettings5[ViewNames.Length][];
                        }
                        ConnectionSettings5[] fList;
                        fList = CachedColumns[i];
                        // Columns are computed once per view. The cached copies carry the catalog,
                        // schema and table passed on that first call and are returned as they are
                        // afterwards.
                        if (fList == null)
                        {
                            ConnectionSettings5[] definedFields;
                            definedFields = LoadViewColumns(ViewQueries[i]);
                            fList = new ConnectionSettings5[definedFields.Length];
                            bool useInvariant;
                            // When Context.SchemaLoader.f is true, the three names and each field
                            // name pass through StringUtil.vM before being stored. The parameters
                            // are reassigned once, before the loop.
                            useInvariant = Context.SchemaLoader.f;
                            if (useInvariant)
                            {
                                catalog = StringUtil.vM(catalog);
                                schema = StringUtil.vM(schema);
                                table = StringUtil.vM(table);
                            }
                            int j;
                            for (j = 0; j < definedFields.Length; j++)
                            {
                                ConnectionSettings5 definedField;
                                definedField = definedFields[j];
                                string fieldName;
                                fieldName = definedField.GetUnitName();
                                if (useInvariant)
                                {
                                    fieldName = StringUtil.vM(fieldName);
                                }
                                // Each copy keeps the field's id, port, timeout and other settings
                                // from the executed query. It takes the view's catalog, schema and
                                // table, and the possibly transformed field name in both name
                                // positions.
                                fList[j] = ConnectionSettings5.CopyWithFlags(definedField, definedField.GetId(), catalog, schema, table, table, fieldName, fieldName, definedField.GetPort(), definedField.GetTimeout(), definedField.GetRetryCount(), definedField.GetRetryDelay(), definedField.GetPoolSize(), definedField.AllowNulls(), definedField.IsPooled(), definedField.UseCache(), definedField.TrackChanges(), definedField.ForceEncryption(), definedField.AllowBatch(), definedField.LogQueries(), definedField.GetCharset(), definedField.GetCollation());
                            }
                            CachedColumns[i] = fList;
                        }
                        actFields = fList;
                    }
                }
            }

            return actFields;
        }

        public override QualifiedName Resolve(QualifiedName name, bool anySchema)
        {
            LoadViews();
            QualifiedName retValue;
            // Names in another schema are left alone unless anySchema is true. The same instance
            // comes back for any name that is not a view, which NestedViewChecker detects by
            // reference.
            if (!(anySchema || StringUtil.tA(name.GetSchema(), SchemaName)))
            {
                retValue = name;
            }
            else
            {
                int i;
                i = StringUtil.tJ(ViewNames, name.GetName());
                if (i < 0)
                {
                    retValue = name;
                }
                else
                {
                    string definition;
                    definition = ViewQueries[i];
                    ParsedStatement parsedQuery;
                    // The view query is parsed again on every matching Resolve; the result is not
                    // cached.
                    parsedQuery = ParseViewQuery(definition);
                    // Keeps catalog, schema, alias, condition, parent, options, ordering and hint,
                    // and passes the parsed select through H. The name gets a NESTED_QUERY prefix,
                    // so a view named Orders becomes NESTED_QUERYOrders.
                    retValue = QualifiedName.BeginWithParts(name.GetCatalog(), name.GetSchema(), "NESTED_QUERY" + name.GetName()).U(name.GetAlias()).o(name.GetCondition()).E(name.GetParent()).H(parsedQuery.AsSelect()).r(name.GetOptions()).F(name.GetOrdering()).l(name.GetHint()).U();
                }
            }

            return retValue;
        }

        public override bool IsEnabled()
        {
            bool isEditable;
            // A provider is editable only when a source was supplied; JsonViewProvider overrides
            // this with its own flag.
            isEditable = HasSource;
            return isEditable;
        }

        public override bool CreateView(string viewName, SelectStatement query)
        {
            bool updated;
            updated = ExecuteViewCommand(OpCreate, viewName, query);
            return updated;
        }

        public override bool AlterView(string viewName, SelectStatement query)
        {
            bool updated;
            updated = ExecuteViewCommand(OpAlter, viewName, query);
            return updated;
        }

        public override bool DropView(string viewName)
        {
            bool deleted;
            deleted = ExecuteViewCommand(OpDrop, viewName, null);
            return deleted;
        }

        protected internal abstract bool ExecuteViewCommand(int operation, string viewName, SelectStatement query);

        protected internal void ValidateViewNames()
        {
            if (ViewNames != null)
            {
                OrderedMap<string, string> existedView;
                // Names are compared ignoring case under the current culture, so Sales and SALES
                // count as duplicates and the whole configuration is rejected. Null names are
                // skipped.
                existedView = new OrderedMap<string, string>((IComparer<string>)StringComparer.CurrentCultureIgnoreCase);
                int i;
                for (i = 0; i < ViewNames.Length; i++)
                {
                    string v;
                    v = ViewNames[i];
                    if (v != null)
                    {
                        if (existedView.ContainsKey(v))
                        {
                            Exception ee;
                            ee = ErrorFactory5.d("SchemaProxy", "Invalid User Defined View configuration. There are multiple views with the name: {0}", v);
                            string message;
                            message = ee.InnerException.Message;
                            throw new ScriptEngineException("SchemaProxy", message, ee);
                        }

                        existedView.wZ(v, v);
                    }
                }
            }
        }

        public void ClearValue()
        {
        }

        private ConnectionSettings5[] LoadViewColumns(string query)
        {
            ResultSet lReader;
            lReader = null;
            DefaultCacheStatement exec;
            exec = null;
            ParsedStatement parsedQuery;
            // Parsing comes first, so a null, unparsable or non-select definition fails before
            // anything runs.
            parsedQuery = ParseViewQuery(query);
            RecordList2<UserViewHandler> tables;
            tables = new RecordList2<UserViewHandler>();
            tables.Add(this);
            NestedViewChecker udvResovler;
            // The check covers only this provider, in check-only mode with resolveAllSchemas
            // false. A reference to one of its own views within SchemaName therefore makes the
            // query invalid.
            udvResovler = new NestedViewChecker(true, false);
            udvResovler.CheckQuery(tables, parsedQuery);
            if (udvResovler.HasUserViews())
            {
                throw ErrorFactory5.d("CustomizedSchemaDataContext", "The query \"{0}\" is an invalid user defined view\'s query. The query contains other user defined views.", query);
            }

            ConnectionSettings5[] retValue;
            try
            {
                exec = new DefaultCacheStatement();
                exec.Attach(Context);
                exec.SetQuery(parsedQuery);
                exec.SetOptions(1);
                exec.RefreshSchema();
                exec.ExecutionMode(2);
                lReader = exec.Execute(new TypedValueList());
                retValue = lReader.Rc();
            }
            catch (DetailedException we)
            {
                // Execution errors are rethrown wrapped in the view-column message, with the
                // original exception passed along.
                throw ErrorFactory5.q("CustomizedSchemaDataContext", "Retrieving view columns failed.", we);
            }
            finally
            {
                // The reader and the statement are released in finally, whether execution
                // succeeded or threw.
                if (lReader != null)
                {
                    lReader.RP();
                }

                if (exec != null)
                {
                    exec.Release();
                }
            }

            return retValue;
        }

        private ParsedStatement ParseViewQuery(string query)
        {
            if (query == null)
            {
                throw ErrorFactory5.d("ViewDefinition", "The defined query is null.");
            }

            ParsedStatement retValue;
            retValue = ParsedStatement.ParseSingle(query);
            if (retValue.Error != null)
            {
                throw ErrorFactory5.d("ViewDefinition", "Invalid view query. Query:{0}, Error:{1}", retValue.GetText(), StringUtil.xB(retValue.Error));
            }

            // Only select statements are accepted, because Resolve and LoadViewColumns use the
            // parsed statement through AsSelect.
            if (retValue.AsSelect() == null)
            {
                throw ErrorFactory5.d("ViewDefinition", "The view query must be a select query. Query:{0}.", retValue.GetText());
            }

            return retValue;
        }
    }
}
