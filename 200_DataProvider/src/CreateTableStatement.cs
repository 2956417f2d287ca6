/*
 * Executes CREATE TABLE in one of two ways. Normally it runs as a command; when schema-file
 * generation is configured, it runs the CreateUserTable.rsb script with the table and column
 * definitions as input. ValidatePassThrough must run before BuildResult because it is what sets
 * generateSchemaFiles. BuildResult picks the path and then optionally resets the schema cache. The
 * script context is created on first use and reused afterwards.
 */
using System;

namespace DataProvider
{
    internal sealed class CreateTableStatement : DataStatement
    {
        /// <summary>
        /// Created by GetScriptContext on first use and reused by later calls.
        /// </summary>
        private ScriptContext scriptContext;
        /// <summary>
        /// Set only by ValidatePassThrough. If that method has not run, it stays false and
        /// BuildResult takes the plain command path.
        /// </summary>
        private bool generateSchemaFiles = false;

        protected internal override ResultSet BuildResult()
        {
            NamedItem item = new NamedItem(Query, Options, null, null);
            ResultSet result;
            IStatementBuilder builder;
            // Uses the script path when schema files are generated on create; otherwise the
            // statement goes to the data source as a prepared command.
            bool skip = !generateSchemaFiles;
            if (!skip)
            {
                result = RunCreateTableScript();
            }
            else
            {
                builder = this.GetCommandFactory();
                PreparedCommand = CreateCommand(builder, item);
                result = this.GetCommandFactory().CreateTable(PreparedCommand, Parameters2, ExecutionMode2);
            }
            // The cache reset applies after either path and is off unless ResetCacheOnDdl is set.
            // Reset failures are logged at level 3 and swallowed.
            skip = !Database.GetBoolOption(ConnectionOption.ResetCacheOnDdl, false);
            if (!skip)
            {
                try
                {
                    this.ResetSchemaCache();
                }
                catch (Exception ex)
                {
                    Database.Log(3, LogEntry.MetaCacheLog, "Resetting cache in CREATE TABLE statement is failed. Error: " + StringUtil.GetExceptionMessage(ex), new object[0]);
                }
            }

            return result;
        }

        protected internal override void ValidatePassThrough()
        {
            base.ValidatePassThrough();
            string setting;
            bool ignore;
            bool allowed = !this.AllowPassThrough || Database.IsAllowed(ScriptingOptions.DdlFlag);
            if (!allowed)
            {
                throw this.CreateReadOnlyError("CreateTableStatement", "CREATE");
            }
            // Generation is on only when StringUtil.SameText matches GenerateSchemaFiles against
            // "OnCreate" and _ignore_generateschemafiles is not true. For example, "OnCreate" with
            // the ignore property unset gives true.
            setting = Database.GetProperty("GenerateSchemaFiles");
            ignore = Database.GetBoolProperty("_ignore_generateschemafiles", false);
            generateSchemaFiles = StringUtil.SameText("OnCreate", setting) && !ignore;
            allowed = !generateSchemaFiles;
            if (!allowed)
            {
                // When schema files are generated and pass-through is on, the CREATE SCHEMA flag
                // is required in addition to the DDL flag.
                allowed = !this.AllowPassThrough || Database.IsAllowed(ScriptingOptions.CreateSchemaFlag);
                if (!allowed)
                {
                    string message = "The provider does not allow the \"{0}\" operation.";
                    object[] args = new object[1] { "CREATE SCHEMA" };
                    throw ErrorFactory5.Create("CreateTableStatement", message, args);
                }
            }
        }

        private ResultSet RunCreateTableScript()
        {
            // The parsed statement is read as an InsertBuilder to obtain the target table name and
            // the column definitions.
            InsertBuilder builder = Query.AsHaving();
            ItemList2<ColumnSpec3> columns = builder.GetColumnSpecs();
            ScriptContext context = GetScriptContext();
            ScriptLocation script = context.ResolveScript("CreateUserTable.rsb");
            // If no script is found, nothing is executed and the method still returns an update
            // count of 0.
            bool missing = script == null;
            if (!missing)
            {
                ChangeTracker tracker = new ChangeTracker();
                RequestContext request = context.BuildCommand(null, tracker);
                RowSource input = ((SchemaRowWrapper)(object)request.GetInput()).GetSource();
                QualifiedName table = builder.GetTable();
                // Boolean inputs are turned into text with string.Concat, so true is passed as
                // "True".
                input.SetValue("CreateNotExist", string.Concat((object)builder.IfNotExists()));
                // An empty catalog or schema in the table name falls back to the connection's
                // default catalog or schema.
                missing = !StringUtil.IsNullOrEmpty(table.GetCatalog());
                if (!missing)
                {
                    input.SetValue("CatalogName", Database.GetDefaultCatalog());
                }
                else
                {
                    input.SetValue("CatalogName", table.GetCatalog());
                }
                missing = !StringUtil.IsNullOrEmpty(table.GetSchema());
                if (!missing)
                {
                    input.SetValue("SchemaName", Database.GetDefaultSchema());
                }
                else
                {
                    input.SetValue("SchemaName", table.GetSchema());
                }
                input.SetValue("TableName", table.GetName());
                // Each column's properties are written into script inputs whose names end in #, at
                // that column's position. A null DefaultValue is sent as an empty string.
                for (int index = 0; index < columns.GetCount(); index++)
                {
                    ColumnSpec3 column = columns.GetAt(index);
                    input.SetIndexedValue("ColumnNames#", column.Label, index);
                    input.SetIndexedValue("ColumnDataTypes#", column.SqlType, index);
                    input.SetIndexedValue("ColumnSizes#", column.Alias, index);
                    input.SetIndexedValue("ColumnScales#", column.DefaultValue == null ? "" : column.DefaultValue, index);
                    input.SetIndexedValue("ColumnIsKeys#", string.Concat((object)column.Unsigned), index);
                    input.SetIndexedValue("ColumnIsNulls#", string.Concat((object)column.Nullable), index);
                    input.SetIndexedValue("ColumnDefaults#", column.Comment, index);
                    input.SetIndexedValue("ColumnAutoIncrements#", column.Collation, index);
                }
                input.SetValue("location", Database.GetLocation());
                context.RunScript(request, script);
                // The count is read from AffectedTables in the first output record. No records, or
                // a value that does not parse, counts as 0.
                RecordList2<AttributeCollection2> outputs = tracker.TakeChanges();
                int affected = 0;
                missing = outputs.Length() <= 0;
                if (!missing)
                {
                    affected = StringUtil.ParseInt(outputs.GetAt(0).GetValue("AffectedTables"), 0);
                }
                // Cached metadata for the table is invalidated only when the script reports at
                // least one affected table.
                missing = affected <= 0;
                if (!missing)
                {
                    Database.InvalidateTable(table.GetCatalog(), table.GetSchema(), table.GetName());
                }
            }
            // The result carries an update count of 0 in every case.
            return new QueryBuilder(Database, null).WithUpdateCount(0).Build();
        }

        private ScriptContext GetScriptContext()
        {
            ScriptContext context;
            bool created = !(scriptContext == null);
            if (!created)
            {
                scriptContext = new ScriptContext(Session, this.GetCommandFactory());
            }
            context = scriptContext;
            return context;
        }
    }
}
