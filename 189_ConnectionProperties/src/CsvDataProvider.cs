/*
 * Exposes a CSV data source through the common provider interface. It forwards catalog, schema,
 * table, column, key, view, procedure, function and table-usage lookups, plus session open and
 * close, to one CsvAccessor built in the constructor. Each delegating method relies on the
 * accessor having been configured from the connection properties first. The connection-string,
 * connection-type, query-rewriter and value-conversion hooks return null. Column alteration goes
 * to a handler created on first use.
 */
using System;
using System.Data;
using System.Data.Common;

namespace ConnectionProperties
{
    internal class CsvDataProvider : BaseDataProvider
    {
        /// <summary>
        /// Returns true only for a non-empty type name that matches, ignoring case, the same name
        /// GetDataAccessName reports. A null or empty name yields false without reaching the
        /// matcher.
        /// </summary>
        public static bool GlobalOptions(string typeName) => !StringHelper.IsNullOrEmpty(typeName) && StringHelper.MatchesIgnoreCase(typeName, "CSVRealDbDataAccess");

        /// <summary>
        /// Set once in the constructor and used by every delegating method below.
        /// </summary>
        private CsvAccessor accessor;

        /// <summary>
        /// Builds the accessor and wraps the connection properties as its host. SetFilePath is
        /// called only when the csv_filePath key is present, so without that key no path is set on
        /// the accessor here.
        /// </summary>
        public CsvDataProvider(ConnectionContext context, ConnectionProperties3 props) : base(context)
        {
            CsvAccessor o2 = new CsvAccessor(null);
            o2.SetHost((HostContext)new PropertySourceAdapter(props, null));
            if (props.ContainsKey("csv_filePath"))
            {
                o2.SetFilePath((String)props.GetValue("csv_filePath"));
            }
            accessor = o2;
        }

        protected internal override bool AllowsMultipleResults(string sql) => false;

        /// <summary>
        /// A new options object is built on every call, listing the statement kinds that are
        /// treated as native.
        /// </summary>
        public override ConnectionOptions GetOptions()
            => new ConnectionOptions { NativeStatements = new String[] { "CREATE", "DROP", "ALTER", "INSERT", "BULKINSERT" } };

        public override String GetDataAccessName() => "CSVRealDbDataAccess";

        public override CatalogInfo[] GetCatalogs()
        {
            return accessor.GetCatalogs();
        }

        public override CatalogInfo2[] GetSchemas(string catalog)
        {
            return accessor.GetSchemas(catalog);
        }

        public override TableInfo[] GetTables(string catalog, string schema, string table, string[] tableTypes)
        {
            return accessor.GetTables(catalog, schema, table, tableTypes);
        }

        public override ColumnInfo[] GetColumns(string catalog, string schema, string table, string column)
        {
            // The column filter is passed on to the accessor together with the table.
            return accessor.GetColumns(catalog, schema, table, column);
        }

        public override ForeignKeyInfo[] GetForeignKeys(string catalog, string schema, string table, int keyKind)
        {
            return accessor.GetForeignKeys(catalog, schema, table, keyKind);
        }

        public override KeyInfo[] GetPrimaryKeys(string catalog, string schema, string table)
        {
            return accessor.GetPrimaryKeys(catalog, schema, table);
        }

        public override ColumnInfo2[] GetViews(string catalog, string schema, string table)
        {
            return accessor.GetViews(catalog, schema, table);
        }

        public override ProcedureInfo[] GetProcedures(string catalog, string schema, string procedure)
        {
            return accessor.GetProcedures(catalog, schema, procedure);
        }

        public override ProcedureParameterInfo[] GetProcedureParameters(string catalog, string schema, string procedure)
        {
            return accessor.GetProcedureParameters(catalog, schema, procedure);
        }

        public override ProcedureInfo[] GetFunctions(string catalog, string schema, string function)
        {
            return accessor.GetFunctions(catalog, schema, function);
        }

        public override ProcedureParameterInfo[] GetFunctionParameters(string catalog, string schema, string function)
        {
            return accessor.GetFunctionParameters(catalog, schema, function);
        }

        public override RewriteResult GetTableUsage(CommandHandle command)
        {
            return accessor.GetTableUsage(command);
        }

        public override AlterContext GetTableAccess(CommandHandle command, ParameterCollection parameters, int scope)
        {
            return accessor.GetTableAccess(command, parameters, scope);
        }

        public override string GetProviderName() => "CSV";

        protected internal override string BuildConnectionString(ConfigMap<string, string> props) => null;

        protected internal override ProviderConnectionType GetConnectionType(string driver, string dataSource, ConfigMap<string, string> props) => null;

        protected internal override SqlRewriter CreateQueryRewriter() => null;

        public override object ToDbValue(object value, int typeCode, int ordinal) => null;

        public override void OpenSession() => accessor.OpenSession();
        public override void CloseSession() => accessor.CloseSession();

        private IQueryExecutor alterHandler = null;
        /// <summary>
        /// The handler is created on the first alteration and reused for later ones; it is given
        /// this provider.
        /// </summary>
        public override AlterResult AlterColumn(AlterContext context, QualifiedName table, CacheOptions options)
        {
            if (alterHandler == null)
                alterHandler = new CsvAlterHandler(this);

            return alterHandler.Execute(context, table, options);
        }
    }
}
