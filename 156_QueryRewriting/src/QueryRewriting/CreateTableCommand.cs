/*
 * Runs a CREATE TABLE statement in one of two ways, chosen during ValidateQuery. It either
 * prepares the statement through the statement factory, or fills parameters for the
 * CreateUserTable.rsb script and applies that script. ValidateQuery must run before CreatePlan,
 * because it sets generateSchemaFiles. In both paths, data source option 132 triggers a schema
 * cache reset afterward, and reset failures are only logged.
 */
namespace QueryRewriting
{
    using System;
    using System.Data.Odbc;
    using System.Runtime.CompilerServices;
    
    internal sealed class CreateTableCommand : QueryExecutor2
    {
        /// <summary>
        /// Set only by ValidateQuery, and false until it runs.
        /// </summary>
        private bool generateSchemaFiles = false;
        /// <summary>
        /// Created on first use by GetScriptRepository and reused after that.
        /// </summary>
        private ScriptRepository scriptRepository;

        public override IItemCollection CreatePlan()
        {
            ConnectionSource request = new ConnectionSource(query, timeout, (string)null, (string)null);
            
            IItemCollection statement;
            if (this.generateSchemaFiles)
            {
                statement = GenerateSchemaFile();
            }
            else
            {
                IQuerySource executor = this.GetStatementFactory();
                
                base.preparedStatement = CreatePreparedStatement(executor, request);
                statement =
                    this.GetStatementFactory().GetItemOptions(base.preparedStatement, boundParameters, executionFlags);
            }

            if (dataSource.GetBoolOptionOr((OptionKey)132, false))
            {
                try
                {
                    ResetSchemaCache();
                }
                catch (System.Exception ex)
                {
                    dataSource.LogMessage(3, LogCategory.MetaCache, "Resetting cache in CREATE TABLE statement is failed. Error: " + StringUtil2.xq(ex), new Object[0]);
                }
            }
            
            return statement;
        }
        
        public override void ValidateQuery()
        {
            base.ValidateQuery();

            if (isPassThrough)
            {
                CheckReadOnly(TraceFlags.Ddl, "CREATE");
            }
            
            String sourceGenerateSchemaFiles =
                dataSource.GetSettingString("GenerateSchemaFiles");
            bool ignoreGenerateSchemaFilesFlag =
                dataSource.GetSettingBool("_ignore_generateschemafiles", false);
            
            // True only when the GenerateSchemaFiles setting matches OnCreate under StringUtil2.um
            // and the _ignore_generateschemafiles setting is false. For example, OnCreate combined
            // with the ignore setting true leaves the script path off.
            this.generateSchemaFiles = StringUtil2.um("OnCreate", sourceGenerateSchemaFiles) && false == ignoreGenerateSchemaFilesFlag;

            // Pass-through queries that take the script path also report a CREATE SCHEMA event.
            if (generateSchemaFiles && isPassThrough)
            {
                dataSource.ReportEvent(TraceFlags.CreateSchema, "CREATE SCHEMA");
            }
        }

        /// <summary>
        /// Builds the script inputs from the parsed statement. Catalog and schema fall back to the
        /// data source defaults when empty, and each column adds one indexed entry to eight
        /// parallel lists. When the script file cannot be resolved, nothing runs, and an empty
        /// result with a count of zero is still returned.
        /// </summary>
        private IItemCollection GenerateSchemaFile()
        {
            AliasDeclaration createTableStatement = query.R();
            ExpressionList<ColumnDefinition> columns = createTableStatement.Y();

            ScriptRepository generator = this.GetScriptRepository();
            ObjectInfo r = generator.ResolveFile("CreateUserTable.rsb");

            if (r != null)
            {
                RequestResult p = new RequestResult();

                // The parameter list comes from the Execute result and is read when ApplyFile runs
                // below. Every value must therefore be set before that call.
                RequestContext q = generator.Execute(null, p);
                ResultSource parameterList = ((RowResult) q.eh()).U();

                SelectQuery table = createTableStatement.Tv();
                parameterList.sK("CreateNotExist", "" + createTableStatement.S());

                if (StringUtil2.CZ(table.GetCatalog()))
                {
                    parameterList.sK("CatalogName", dataSource.GetDefaultCatalog());
                }
                else
                {
                    parameterList.sK("CatalogName", table.GetCatalog());
                }

                if (StringUtil2.CZ(table.GetSchema()))
                {
                    parameterList.sK("SchemaName", dataSource.GetDefaultSchema());
                }
                else
                {
                    parameterList.sK("SchemaName", table.GetSchema());
                }

                parameterList.sK("TableName", table.GetName());

                for (int ord = 0; ord < columns.l(); ord++)
                {
                    ColumnDefinition column = columns.t(ord);

                    // Index ord keeps the eight lists aligned: column 0's name, type, size and
                    // other values all go to position 0. A null scale is stored as an empty
                    // string.
                    parameterList.yn("ColumnNames#", column.D, ord);
                    parameterList.yn("ColumnDataTypes#", column.g, ord);
                    parameterList.yn("ColumnSizes#", column.M, ord);
                    parameterList.yn("ColumnScales#", column.I == null ? "" : column.I, ord);
                    parameterList.yn("ColumnIsKeys#", "" + column.cef, ord);
                    parameterList.yn("ColumnIsNulls#", "" + column.cee, ord);
                    parameterList.yn("ColumnDefaults#", column.A, ord);
                    parameterList.yn("ColumnAutoIncrements#", column.b, ord);
                }

                parameterList.sK("location", dataSource.GetLocation());

                generator.ApplyFile(q, r);

                ResultList<ResultRow> results = p.p();
                int nAffectedTables = 0;

                // The AffectedTables value in the first result row decides whether a log message
                // is written. With no result rows the count stays 0 and nothing is logged.
                if (results.ra() > 0)
                {
                    nAffectedTables =
                        StringUtil2.uB(results.LB(0).Br("AffectedTables"), 0);
                }

                if (nAffectedTables > 0)
                {
                    dataSource.LogMessage(table.GetCatalog(), table.GetSchema(), table.GetName());
                }
            }

            IItemCollection statement = new ResultSetBuilder(dataSource, null).CreateSizedResult(0).GetResult();
            return statement;
        }

        private ScriptRepository GetScriptRepository()
        {
            if (this.scriptRepository == null)
            {
                this.scriptRepository = new ScriptRepository(session, this.GetStatementFactory());
            }

            return this.scriptRepository;
        }
    }
}
