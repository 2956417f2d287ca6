/*
 * Defines the provider contract for user views and a file-backed implementation that stores view
 * definitions as name and query-text pairs. Definitions are read through LocalMetaDBParser and
 * written through LocalMetaDBWriter. CachedViewSchema instances are shared per connection id
 * through GetInstance. Each instance loads its arrays lazily in List, caches column metadata per
 * view by running the view query, and replaces any table reference that names a view with a nested
 * SELECT. Create, alter and drop check the loaded names, rewrite the whole file and then call
 * Flush, so the next call reloads from disk.
 */
using System.Collections.Generic;

namespace DataProviderSettings
{
    internal abstract class SchemaViewProvider
    {
        public static readonly string TablesKind = "TABLES";
        public static readonly string ViewsKind = "VIEWS";

        public abstract string[] GetNamesOfKind(string kind);

        public abstract ColumnInfo[] GetColumnsFor(string catalog, string schema, string tableNamePattern);

        /// <summary>
        /// UserViewSchema detects a substitution by reference inequality, so returning the given
        /// instance means no change.
        /// </summary>
        public abstract ClientInfo ApplyToQuery(ClientInfo tableName);

        public abstract bool IsUserDefined();

        public abstract void CreateView(string viewName, RestrictionBag subquery);

        public abstract void AlterView(string viewName, RestrictionBag subquery);

        public abstract void DropView(string viewName);
        
    }

    internal sealed class CachedViewSchema : SchemaViewProvider
    {
        /// <summary>
        /// Operation codes passed to ValidateViewDefinition.
        /// </summary>
        private static readonly int CREATE_VIEW = 0;
        private static readonly int ALTER_VIEW = 1;
        private static readonly int DROP_VIEW = 2;

        /// <summary>
        /// One instance per connection id for the life of the process; access to the dictionary
        /// is locked.
        /// </summary>
        private static Dictionary<string, CachedViewSchema> sViewDefinitions;
        /// <summary>
        /// Guards the creation of sViewDefinitions and every lookup in it.
        /// </summary>
        private static readonly object sViewDefinitionsLock = new object();

        /// <summary>
        /// R(mFilePath) decides both whether this file is read and whether IsUserDefined returns
        /// true.
        /// </summary>
        private string mFilePath;
        /// <summary>
        /// View names, parallel by index to mViewNames; null until List runs and again after Flush.
        /// </summary>
        private string[] mTableNames;
        /// <summary>
        /// Query text for each view, at the same index as its name in mTableNames.
        /// </summary>
        private string[] mViewNames;
        /// <summary>
        /// Lazy per-view column cache indexed like mTableNames; Flush clears it whenever the names
        /// are reloaded, which keeps the two sizes in step.
        /// </summary>
        private ColumnInfo[][] mColumns;
        private SageConnection mContext;
        private bool mLocal;

        /// <summary>
        /// Returns the instance registered for the connection id and creates it on the first
        /// request. viewPath is used only then, so a later call with another path gets the first
        /// instance.
        /// </summary>
        public static CachedViewSchema GetInstance(SageConnection properties, string viewPath)
        {
            lock (sViewDefinitionsLock)
            {
            if (sViewDefinitions == null)
            {
                sViewDefinitions = new Dictionary<string, CachedViewSchema>();
            }

            string key = properties.GetConnectionId();
            CachedViewSchema definition;
            if (sViewDefinitions.ContainsKey(key))
            {
                definition = sViewDefinitions[key];
            }
            else
            {
                definition = new CachedViewSchema(properties, viewPath);
                sViewDefinitions[key] = definition;
            }
            return definition;
            }
        }

        public CachedViewSchema(SageConnection context, string filePath)
        {
            mContext = context;
            mFilePath = filePath;
            // mLocal is fixed at construction from R(filePath).
            if (KeywordHelper.R(filePath))
            {
                mLocal = true;
            }
            else
            {
                mLocal = false;
            }
        }


        /// <summary>
        /// Loads the definitions if needed and returns the mTableNames array itself.
        /// </summary>
        public override string[] GetNamesOfKind(string kind)
        {
            List();
            string[] schemas = mTableNames;
            return schemas;
        }

        /// <summary>
        /// Returns null when Qk rejects the name or na cannot find it. Otherwise the view's columns
        /// are computed once by running its stored query and kept in mColumns. Later calls return
        /// that cached array even when they pass another catalog or schema, because the first
        /// call's values are already stored in the copies.
        /// </summary>
        public override ColumnInfo[] GetColumnsFor(string catalog, string schema, string tableNamePattern)
        {
            List();
            if (KeywordHelper.Qk(tableNamePattern))
            {
                return null;
            }

            int index = KeywordHelper.na(mTableNames, tableNamePattern);
            if (index < 0)
            {
                return null;
            }

            if (mColumns == null)
            {
                mColumns = new ColumnInfo[mTableNames.Length][];
            }

            ColumnInfo[] columnsDef = mColumns[index];
            if (columnsDef == null)
            {
                ColumnInfo[] columns = GetColumns(mViewNames[index]);
                columnsDef = new ColumnInfo[columns.Length];
                // When settings.R is true, the catalog, schema, view name and each column name
                // pass through Qj before the copies are built.
                bool upperCase = mContext.settings.R;
                if (upperCase)
                {
                    catalog = KeywordHelper.Qj(catalog);
                    schema = KeywordHelper.Qj(schema);
                    tableNamePattern = KeywordHelper.Qj(tableNamePattern);
                }
                for (int i = 0; i < columns.Length; i++)
                {
                    ColumnInfo column = columns[i];
                    string name = column.HD();
                    if (upperCase)
                    {
                        name = KeywordHelper.Qj(name);
                    }
                    columnsDef[i] = ColumnInfo.N(column, column.S(), catalog, schema, tableNamePattern, tableNamePattern, name, name, column.b(), column.v(), column.L(), column.n(), column.J(), column.R(), column.O(), column.Z(), column.QS(), column.QQ(), column.QM(), column.QY(), column.Qf(), column.Qd());
                }
                mColumns[index] = columnsDef;
            }
            return columnsDef;
        }

        /// <summary>
        /// Returns the given reference when its v() names no view. Otherwise it builds a new
        /// reference with "NESTED_QUERY" prepended to that v() value and carrying the view's parsed
        /// SELECT. GetQuery throws if the stored text is invalid.
        /// </summary>
        public override ClientInfo ApplyToQuery(ClientInfo tableName)
        {
            List();
            int index = KeywordHelper.na(mTableNames, tableName.v());
            if (index < 0)
            {
                return tableName;
            }

            string viewName = mViewNames[index];
            ParsedStatement query = GetQuery(viewName);
            ClientInfo tableRef = new ClientInfo(tableName.f(), tableName.R(), "NESTED_QUERY" + tableName.v(), tableName.b(), tableName.T(), tableName.M(), query.AsSelectModel(), tableName.n(), tableName.S());
            return tableRef;
        }

        public override bool IsUserDefined()
        {
            return mLocal;
        }

        public override void CreateView(string viewName, RestrictionBag subquery)
        {
            // Cteate view definition
            ValidateViewDefinition(CREATE_VIEW, viewName, subquery);
        }

        public override void AlterView(string viewName, RestrictionBag subquery)
        {
            // Alter view definition
            ValidateViewDefinition(ALTER_VIEW, viewName, subquery);
        }

        public override void DropView(string viewName)
        {
            // Drop view definition
            ValidateViewDefinition(DROP_VIEW, viewName, null);
        }

        /// <summary>
        /// The argument is the view's query text. It is parsed and run with an empty ColumnBinder,
        /// and the result's column metadata is returned. A ProviderException is rethrown wrapped;
        /// the cursor and builder are released in finally either way.
        /// </summary>
        private ColumnInfo[] GetColumns(string query)
        {
            IRowSet cursor = null;
            CachingQueryBuilder command = null;
            try
            {
                ParsedStatement userQuery = GetQuery(query);

                command = new CachingQueryBuilder();
                command.Attach(mContext);
                command.SetQuery(userQuery);
                command.SetParameterMode(1);
                command.ResolveSchemaInfo();
                command.SetOffset(2);
                cursor = command.Execute(new ColumnBinder());
                return cursor.GetColumns();
            }
            catch (ProviderException e)
            {
                throw ErrorFactory.d("CustomizedSchemaDataContext", "Retrieving view columns failed.", e, new object[0]);
            }
            finally
            {
                if (cursor != null)
                {
                    cursor.CloseSource();
                }
                if (command != null)
                {
                    command.Reset();
                }
            }
        }

        /// <summary>
        /// Reads the definitions only while mTableNames is null. The two values of each parser
        /// record are appended in step, so both arrays line up by index. Without a file path that
        /// passes R, both arrays become empty, which also stops later rereads.
        /// </summary>
        private void List()
        {
            if (mTableNames == null)
            {
                if (KeywordHelper.R(mFilePath))
                {
                    LocalMetaDBParser parser = new LocalMetaDBParser(mFilePath, mContext.GetLogger());
                    parser.W();

                    RowList<string> names = new RowList<string>();
                    RowList<string> texts = new RowList<string>();
                    while (parser.k())
                    {
                        names.Add(parser.R());
                        texts.Add(parser.v());
                    }
                    mTableNames = names.R(typeof(string));
                    mViewNames = texts.R(typeof(string));
                }
                else
                {
                    mTableNames = new string[0];
                    mViewNames = new string[0];
                }
            }
        }

        /// <summary>
        /// Rejects null text, parse errors, non-SELECT statements and any reference from
        /// ExpressionHelper.i whose v() passes nF against a view name. mTableNames is read
        /// directly, so List must already have run.
        /// </summary>
        private ParsedStatement GetQuery(string query)
        {
            if (query == null)
            {
                throw ErrorFactory.h("ViewDefinition", "The defined query is null.", new object[0]);
            }
            ParsedStatement startQuery = ParsedStatement.Parse(query);

            if (startQuery.Error != null)
            {
                throw ErrorFactory.h("ViewDefinition", "Invalid view query. Query:{0}, Error:{1}", new object[] { startQuery.GetSourceText(), KeywordHelper.WA(startQuery.Error) });
            }
            if (startQuery.AsSelectModel() == null)
            {
                throw ErrorFactory.h("ViewDefinition", "The view query must be a select query. Query:{0}.", new object[] { startQuery.GetSourceText() });
            }

            // Check query from table
            ColumnList<ClientInfo> fromRefs = ExpressionHelper.i(startQuery.GetStatement());
            int fromCount = fromRefs.W();
            for (int i = 0; i < fromCount; i++)
            {
                ClientInfo fromRef = fromRefs.u(i);
                for (int j = 0; j < mTableNames.Length; j++)
                {
                    string tableName = mTableNames[j];
                    if (KeywordHelper.nF(tableName, fromRef.v()))
                    {
                        throw ErrorFactory.h("ViewDefinition", "The defined view name is same with table name. View Name:{0}. ", new object[] { tableName });
                    }
                }
            }
            return startQuery;
        }

        /// <summary>
        /// Checks the loaded names: create needs the view to be absent, while alter and drop need
        /// it to be present. It then serialises the new query with RequestSender and rewrites the
        /// whole file. Other views are written unchanged, the target is replaced for alter or left
        /// out for drop, and a create is appended last. Example: names [A, B] and a drop of B leave
        /// a file holding only A.
        /// </summary>
        private void ValidateViewDefinition(int type, string viewName, RestrictionBag subquery)
        {
            List();

            int viewIndex = GetViewIndex(viewName);

            if (type == CREATE_VIEW)
            {
                if (viewIndex != -1)
                {
                    throw ErrorFactory.h("CustomizedSchemaDataContext", "CREATE LOCAL VIEW failed. The local view already exists. View: {0}", new object[] { viewName });
                }
            }
            else if (type == ALTER_VIEW)
            {
                if (viewIndex == -1)
                {
                    throw ErrorFactory.h("CustomizedSchemaDataContext", "ALTER LOCAL VIEW failed. The local view does not exist. View: {0}", new object[] { viewName });
                }
            }
            else if (type == DROP_VIEW)
            {
                if (viewIndex == -1)
                {
                    throw ErrorFactory.h("CustomizedSchemaDataContext", "DROP LOCAL VIEW failed. The local view does not exist. View: {0}", new object[] { viewName });
                }
            }
            // T() is called in finally even when writing throws, but Flush is reached only if
            // nothing was thrown.
            LocalMetaDBWriter parser = null;
            try
            {
                string appended = null;
                if (subquery != null)
                {
                    RequestSender version = RequestSender.M();
                    appended = version.df(subquery);
                }

                parser = new LocalMetaDBWriter(mFilePath, mContext.GetLogger());
                parser.G();
                for (int i = 0; i < mTableNames.Length; i++)
                {
                    if (viewIndex != i)
                    {
                        parser.y(mTableNames[i], mViewNames[i]);
                    }
                    else if (type == ALTER_VIEW)
                    {
                        parser.y(mTableNames[i], appended);
                    }
                    else if (type == DROP_VIEW)
                    {
                        continue;
                    }
                }
                if (type == CREATE_VIEW)
                {
                    parser.y(viewName, appended);
                }
            }
            finally
            {
                if (parser != null)
                {
                    parser.T();
                }
            }
            Flush();
        }

        /// <summary>
        /// Linear nF scan; -1 when the name is absent or the names are not loaded.
        /// </summary>
        private int GetViewIndex(string viewName)
        {
            if (mTableNames != null)
            {
                for (int i = 0; i < mTableNames.Length; i++)
                {
                    if (KeywordHelper.nF(viewName, mTableNames[i]))
                    {
                        return i;
                    }
                }
            }
            return -1;
        }

        /// <summary>
        /// Forces List and the column cache to rebuild on next use.
        /// </summary>
        private void Flush()
        {
            mTableNames = null;
            mViewNames = null;
            mColumns = null;
        }
    }
}
