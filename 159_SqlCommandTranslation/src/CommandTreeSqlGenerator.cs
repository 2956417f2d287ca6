/*
 * Turns Entity Framework command trees into SQL text for a SQL-building library.
 * GenerateCommandText is the entry point. When AsysTableVisitor reports a match, it wraps the
 * writer's store SQL in a meta-query statement. Otherwise it traces the tree's SQL Server text,
 * sends the tree to the query, insert/delete/update or function translator, and joins the returned
 * statements with semicolons. Query translation has a fallback for trees its visitor cannot
 * handle: a load-into-memory statement followed by a memory-query statement, or a single count
 * shortcut. The static column helpers build constant and property columns and merge column lists,
 * and the dialect and createTableCheckCache are passed by ref down to every translator.
 */
#define TRACE

using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Data.Entity.Core.Common.CommandTrees;
using System.Data.SqlClient;
using System.Diagnostics;
using System.Reflection;
using System.Xml.XPath;
using System.Data;
using System.Globalization;
using System.Windows.Forms;
using System.Net.NetworkInformation;
using System.Xml.Serialization;
using EvdeFen.Sql;
using System.Data.Entity.Core.Common;
using System.Data.Entity.Core.Metadata.Edm;


namespace SqlCommandTranslation
{
    /// <summary>
    /// Holds only static members; it is never instantiated here.
    /// </summary>
    internal sealed class CommandTreeSqlGenerator
    {
        internal static string GenerateCommandText(DbProviderManifest manifest, DbCommandTree tree, QueryParameterCollection inParameters, out CommandType commandType, string dialect,ref TypedHashtable<string, string> createTableCheckCache)
        {
         
            // Assigned before any branch so the out parameter is set on every path, including ones
            // that later throw.
            commandType = CommandType.Text;
            string[] Sql_dowith = null;
            // Trees matched by this visitor skip the translators entirely, and the parameter list
            // the writer produces is discarded.
            if (new AsysTableVisitor().ReferencesAsysTable(tree))
            {
                List<DbParameter> parameters = null;
                var sql = SqlCommandWriter.m(tree, out parameters, out commandType);


                SqlBuilder SqlTExt = SqlBuilder.CreateBuilder();
                SqlTExt.SetStatement(new SqlMetaQueryStatement(sql));
                String SQl = SqlTExt.Build();

                return SQl;

            }
            else
            {

                try
                {
                    // Runs before translation and catches its own errors, so a tracing failure
                    // cannot stop SQL generation.
                    LogGeneratedSql(tree);

                    // These are separate ifs, not else-ifs, so if several matched, the last
                    // assignment to Sql_dowith would win.
                    if (tree is DbQueryCommandTree)
                    {
                        Sql_dowith = TranslateQuery(manifest, tree, inParameters, out commandType, dialect, ref createTableCheckCache);
                    }
                    if (tree is DbInsertCommandTree)
                    {
                        Sql_dowith = new SqlCommandTranslator(manifest).TranslateInsert(tree as DbInsertCommandTree, dialect,ref createTableCheckCache);

                    }
                    if (tree is DbDeleteCommandTree)
                    {
                        Sql_dowith = new SqlCommandTranslator(manifest).TranslateDelete(tree as DbDeleteCommandTree, dialect,ref createTableCheckCache);

                    }
                    if (tree is DbUpdateCommandTree)
                    {
                        Sql_dowith = new SqlCommandTranslator(manifest).TranslateUpdate(tree as DbUpdateCommandTree, dialect,ref createTableCheckCache);

                    }
                    if (tree is DbFunctionCommandTree)
                    {
                        Sql_dowith = TranslateFunction(tree as DbFunctionCommandTree, out commandType);
                    }
                        
                    // Also catches tree kinds that matched none of the type checks above, since
                    // Sql_dowith then stays null.
                    if (Sql_dowith == null || Sql_dowith.Length == 0)
                    {
                        throw new NotSupportedException(MessageFormatter.m("SQL generation for {0} statements is not supported.", tree));
                    }
                    string Sql_text = string.Empty;
                    // Each statement gets a trailing semicolon, so {"A", "B"} becomes "A;B;", and
                    // a single statement still ends with ';'.
                    foreach (string Sid in Sql_dowith)
                    {
                        Sql_text += Sid + ";";
                    }
                    // Trace output only compiles in because TRACE is defined at the top of this
                    // file.
                    Trace.WriteLine(Sql_text);

                    return Sql_text;
                }
                catch (Exception ex)
                {
                    // The message includes the full exception text, and the bare throw rethrows
                    // the original exception with its stack trace intact.
                    string textCommand = MessageFormatter.m("Error generating SQL for command tree of type {0}\r\n. Exception was: {1}", tree, ex.ToString());
                    Trace.WriteLine(textCommand);
                    throw;
                }
            }
        }

      

        /// <summary>
        /// Uses the same writer as the AsysTableVisitor branch and also drops the generated
        /// parameters, returning only the text.
        /// </summary>
        private static string GenerateStoreSql(DbCommandTree parms, out CommandType commandType)
        {
          
            List<DbParameter> parameters = null;
            var sql = SqlCommandWriter.m(parms, out parameters, out commandType);
            return sql;
        }



        /// <summary>
        /// Method for processing a query command tree.
        /// </summary>
        /// <param name="sp">Data source provider manifest.</param>
        /// <param name="tree">Command tree that represents a query.</param>
        private static string[] TranslateQuery(DbProviderManifest sp, DbCommandTree tree, QueryParameterCollection inParameters, out CommandType commandType, string dialect, ref TypedHashtable<string, string> createTableCheckCache)
        {
          
            string[] result = null;
            commandType = CommandType.Text;

            // The visitor receives the cache by ref, so entries it adds are visible to the
            // caller's cache.
            var se = new SqlQueryVisitor(sp, ref createTableCheckCache);

            try
            {

                // Any exception from this primary translation is handled by the fallback below
                // rather than reaching the caller.
                result = se.Translate((tree as DbQueryCommandTree).Query, dialect);

            }
            catch (Exception  ex)
            {

                // Appended to the load statement's SQL so that statement carries a recognisable
                // marker comment.
                string comment = " /*EntityFramework Load MemoryQuery*/";

                SqlExpressionVisitor ssee = new SqlExpressionVisitor(sp, ref createTableCheckCache);
                // This walk fills tableName, condition and hasCountAggregate, which every fallback
                // step below reads.
                ssee.VisitExpression((tree as DbQueryCommandTree).Query);

                string SQL_TEXT = GenerateStoreSql(tree, out commandType);
                // Replaces the placeholder literals the store SQL uses for boolean constants with
                // 1 and 0.
                SQL_TEXT = SQL_TEXT.Replace("'__1_true__'", "1").Replace("'__0_false__'", "0");

                if (ssee.hasCountAggregate)
                {
                    TextBuilder countQuery = new TextBuilder();

                    // The text is cut just before the first "FROM", so only the select list is
                    // kept.
                    int fromIndex = SQL_TEXT.IndexOf("FROM");

                    SQL_TEXT = SQL_TEXT.Substring(0, fromIndex);


                    int groupByIndex = SQL_TEXT.IndexOf("[GroupBy1]");

                    // Example: "SELECT [GroupBy1].[A1] AS [C1] " has the token at index 7 and the
                    // next space at 22, giving "SELECT -1  AS [C1] FROM [sqlite_master] LIMIT 1".
                    if (groupByIndex > 0)
                    {

                        int nextSpace = SQL_TEXT.IndexOf(' ', groupByIndex + 1);

                        countQuery.N(SQL_TEXT.Substring(0, groupByIndex));
                        countQuery.N("-1 ").N(SQL_TEXT.Substring(nextSpace));

                        countQuery.N("FROM [sqlite_master] LIMIT 1");

                        SqlStatement selectStatement = new SqlMetaQueryStatement(countQuery.ToString());
                        var column = SqlBuilder.CreateBuilder();

                        // Returns a single statement, so the load and memory-query pair below is
                        // not produced for this case.
                        return new string[] { column.Build(selectStatement) };
                    }
                
               }

                // Builds "SELECT *" from the visitor's table with its collected condition, then
                // wraps that text as a load-into-memory statement.
                SqlBuilder SqlTExt = SqlBuilder.CreateBuilder(dialect);
                SqlTExt.SetStatement(new SqlSelectStatement());
                SqlTExt.SetTable(new SqlTable(ssee.tableName));
                SqlTExt.SetColumns(new SqlCollection<SqlColumn>() { new SqlWildcardColumn() });
                SqlTExt.SetCriteria(ssee.condition);


                SqlBuilder SqlTExt2 = SqlBuilder.CreateBuilder(dialect);
                SqlTExt2.SetStatement(new SqlLoadMemoryQueryStatement(SqlTExt.Build()+comment));



                SqlBuilder SqlTExt3 = SqlBuilder.CreateBuilder(dialect);
                // The memory-query statement pairs the table name with the adjusted store SQL.
                SqlTExt3.SetStatement(new SqlMemoryQueryStatement(ssee.tableName, SQL_TEXT));


                // Order matters: the load statement comes first and the memory query second, and
                // GenerateCommandText joins them in that order.
                result = new string[] { SqlTExt2.Build(), SqlTExt3.Build() };



            }


            return result;


        }
        /// <summary>
        /// An empty CommandTextAttribute means a stored procedure, named by
        /// StoreFunctionNameAttribute or, if that is empty, by the function's own name. Otherwise
        /// the attribute text runs as plain SQL.
        /// </summary>
        private static string[] TranslateFunction(DbFunctionCommandTree tree, out CommandType commandType)
        {
            var function = tree.EdmFunction;
            String ioCList = (string)function.MetadataProperties["CommandTextAttribute"].Value;
            String funcid = (string)function.MetadataProperties["StoreFunctionNameAttribute"].Value;

            String textCommandText = "";
            if (string.IsNullOrEmpty(ioCList))
            {
                commandType = CommandType.StoredProcedure;
                textCommandText = string.IsNullOrEmpty(funcid) ? function.Name : funcid;
            }
            else
            {
                commandType = CommandType.Text;
                textCommandText = ioCList;
            }

            string[] result = new string[] { textCommandText };
            return result;
        }

        /// <summary>
        /// Never returns normally; callers rely on it throwing so they do not continue with a null
        /// table.
        /// </summary>
        internal static void ThrowUnsupportedExpression(DbExpression expression)
        {
            throw new NotSupportedException(MessageFormatter.m("SQL generation for {0} expressions is not supported.", expression.ExpressionKind));
        }

      
        public static SqlValueExpression CreateConstantValue(DbConstantExpression constantExpr)
        {
            PrimitiveTypeKind o;
            // Kinds not handled by the switch keep the Text type and the value's default ToString
            // output.
            SqlValueType type = SqlValueType.Text;
            string text = constantExpr.Value.ToString();
            if (MetadataAnnotations.Y(constantExpr.ResultType, out o))
            {
                switch (o)
                {
                    case PrimitiveTypeKind.Boolean:
                        type = SqlValueType.Boolean;
                        // Lower-cases the default text, so True becomes "true".
                        text = text.ToLower();
                        break;

                    case PrimitiveTypeKind.Byte:
                    case PrimitiveTypeKind.SByte:
                    case PrimitiveTypeKind.Int16:
                    case PrimitiveTypeKind.Int32:
                    case PrimitiveTypeKind.Int64:
                        type = SqlValueType.Numeric;
                        break;

                    case PrimitiveTypeKind.DateTime:
                        // Uses a fixed invariant format without fractional seconds, so
                        // milliseconds are dropped from the literal.
                        text = ((DateTime)constantExpr.Value).ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
                        type = SqlValueType.Date;
                        break;

                    case PrimitiveTypeKind.Decimal:
                    case PrimitiveTypeKind.Double:
                        // Invariant culture keeps '.' as the decimal separator, so 1.5 stays "1.5"
                        // regardless of the thread culture.
                        text = Convert.ToString(constantExpr.Value, CultureInfo.InvariantCulture);
                        type = SqlValueType.Numeric;
                        break;
                }
            }

            SqlValueExpression result = new SqlValueExpression(type, text);
            return result;
        }



        public static SqlColumn CreateDefaultConstantColumn(DbConstantExpression expr)
        {
            // Every column made here gets the fixed alias "Constant".
            SqlColumn item = CreateConstantColumn("Constant", expr);
            return item;
        }

        public static SqlColumn CreateConstantColumn(string alias, DbConstantExpression constExpr)
        {
            SqlColumn item = new SqlConstantColumn(alias, CreateConstantValue(constExpr));
            return item;
        }



        /// <summary>
        /// A nested property instance names the table after the inner property; a variable
        /// reference is looked up in tables by its EDM type's full name and throws when absent. An
        /// expression without an instance yields an unqualified column.
        /// </summary>
        public static SqlColumn CreatePropertyColumn(DbPropertyExpression expr,  string alias, Dictionary<string, SqlTable> tables)
        {
            if (expr.Instance != null)
            {
                SqlTable table = null;
                if (expr.Instance is DbPropertyExpression)
                {
                    var inner = expr.Instance as DbPropertyExpression;
                    table = new SqlTable(inner.Property.Name);
                    
                }
                else if (expr.Instance is DbVariableReferenceExpression)
                {
                    var var_expr = expr.Instance as DbVariableReferenceExpression;
                    if (tables != null && tables.ContainsKey(var_expr.ResultType.EdmType.FullName))
                    {
                        table = tables[var_expr.ResultType.EdmType.FullName];
                    }

                    if (table == null)
                    {
                        ThrowUnsupportedExpression(expr);
                    }
                }

                if (alias == null)
                {
                    return new SqlGeneralColumn(table, expr.Property.Name);
                }
                return new SqlGeneralColumn(table, expr.Property.Name, alias);
            }
            if (alias == null)
            {
                return new SqlGeneralColumn(expr.Property.Name);
            }
            return new SqlGeneralColumn(expr.Property.Name, alias);
        }

        /// <summary>
        /// When either list is empty, the other list object itself is returned. Otherwise the
        /// result follows _select order, and each _select column is replaced by the first _columns
        /// entry that matches it by alias, by column name, or for constant and formula columns by
        /// StringUtilities.u on the aliases. Matched entries are removed from the caller's
        /// _columns, so each can be used only once. Example: select [A, B] with columns [x aliased
        /// A] yields [x, B].
        /// </summary>
        public static List<SqlColumn> MergeColumnLists(List<SqlColumn> _columns, List<SqlColumn> _select)
        {
            if (_columns.Count == 0)
            {
                return _select;
            }

            if (_select.Count == 0)
            {
                return _columns;
            }
            List<SqlColumn> result = new List<SqlColumn>();
            StringComparer comparer = StringComparer.InvariantCultureIgnoreCase;
            for (int i = 0; i < _select.Count; i++)
            {
                SqlColumn column = _select[i];
                bool has = false;
                for (int j = 0; j < _columns.Count; j++)
                {
                    SqlColumn MarbleColumn = _columns[j];
                    if (column.Equals(MarbleColumn.GetAlias()))
                    {
                        result.Add(MarbleColumn);
                        _columns.RemoveAt(j);
                        has = true;
                        break;
                    }
                    else if (column.Equals(MarbleColumn.GetColumnName()))
                    {
                        result.Add(MarbleColumn);
                        _columns.RemoveAt(j);
                        has = true;
                        break;
                    }
                    else if ((MarbleColumn is SqlConstantColumn || MarbleColumn is SqlFormulaColumn) && StringUtilities.u(MarbleColumn.GetAlias(), column.GetAlias()))
                    {
                        result.Add(MarbleColumn);
                        _columns.RemoveAt(j);
                        has = true;
                        break;
                    }
                }

                if (!has)
                {

                    // Unmatched select columns are kept as they are, and any _columns left over
                    // are not added to the result.
                    result.Add(column);
                }
            }
            return result;
        }

        /// <summary>
        /// Calls the non-public GenerateSql of the EntityFramework.SqlServer provider through
        /// reflection, only to trace SQL Server text for the tree. Every failure is caught and
        /// traced with the message alone.
        /// </summary>
        public static void LogGeneratedSql(DbCommandTree _cmdTree)
        {
            try
            {
                List<SqlParameter> _localParms = new List<SqlParameter>();
                CommandType _commandType = CommandType.Text;
                HashSet<string> _parametersToConvert = new HashSet<string>();

                Type SQLServerSQLGenerator = null;

                try
                {
                    SQLServerSQLGenerator = Assembly.GetAssembly(typeof(DbExpression)).GetType("System.Data.SqlClient.SqlGen.SqlGenerator");
                }
                catch
                {
                     
                   
                }

                SQLServerSQLGenerator = Assembly.Load("EntityFramework.SqlServer").GetType("System.Data.Entity.SqlServer.SqlGen.SqlGenerator");
              
                MethodInfo MTD = SQLServerSQLGenerator.GetMethod("GenerateSql", BindingFlags.Static | BindingFlags.NonPublic);
          
                // The argument array must match the private method's parameter list. A mismatch
                // throws, and the catch below turns it into a trace line.
                var SqlText = (string)MTD.Invoke(null, new object[] { _cmdTree, 100, _localParms, _commandType, _parametersToConvert });


                System.Diagnostics.Trace.WriteLine("SQL QUERY:" + SqlText);
            }
            catch (Exception x)
            {
         
                System.Diagnostics.Trace.WriteLine("SQL QUERY ERROR:" + x.Message);
            }
        }
 
    }
}
