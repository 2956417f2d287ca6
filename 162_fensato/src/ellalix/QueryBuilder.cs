/*
 * Turns statements into query text through SqlWriterFactory writers and prepares statements for
 * that step: Rewrite optionally strips aliases, then applies CqlQueryRewriter and a final select
 * simplification. Helpers also build a select-all variant and detect a JSON(*) column list.
 */
namespace ellalix
{
    internal class QueryBuilder
    {
        public static string BuildQuery(SqlStatement statement, string defaultQuery, bool enhanced, bool allowFiltering)
        {
            string query = BuildQuery(statement, defaultQuery, enhanced, allowFiltering, false);
            return query;
        }

        public static string BuildQuery(SqlStatement statement, string defaultQuery, bool enhanced, bool allowFiltering, bool preserveAliases)
        {
            // A null statement returns defaultQuery as given, without the ALLOW FILTERING suffix.
            string query = defaultQuery;
            if (statement != null)
            {
                SqlWriter writer = SqlWriterFactory.Create(enhanced, preserveAliases);
                query = writer.Write(statement);
                if (allowFiltering)
                {
                    query = query + " ALLOW FILTERING";
                }
            }        
            return query;
        }
        
        public static string BuildQueryWithoutAliases(SqlStatement statement, bool enhanced)
        {
          // The writer is created with alias preservation on, but aliases are then switched off in
          // its options before writing.
          SqlWriter writer = SqlWriterFactory.Create(enhanced, true);
          writer.GetOptions().SetUseAliases(false);
          var text = writer.Write(statement);
          return text;    
        }
        public static SqlStatement Rewrite(SqlStatement statement, IDataSource dataSource, ColumnMap columnMap) 
        {
        	SqlStatement result = statement;
            // KeepAliases defaults to true; only an explicit false value runs the alias remover
            // first.
            bool keepAliases = Utils.ParseBool(dataSource.GetProperty(ConnectionProps.KeepAliases), true);
            if (!keepAliases)
            {
              SqlVisitor remover = new AliasRemover();
              // Each pass wraps the current statement in its own holder with no name and Query
              // mode; the rewriter's result is taken from holder1 afterwards.
              StatementHolder holder0 = new StatementHolder((string)null, result, StatementMode.Query);
              remover.Visit(holder0);
            }
    
            CqlQueryRewriter rewriter = new CqlQueryRewriter(dataSource, columnMap);
            StatementHolder holder1 = new StatementHolder((string)null, result, StatementMode.Query);
            rewriter.Process(holder1);
            result = holder1.GetStatement();

            if (result is QueryStatement)
            {
              result = Simplify((QueryStatement) result);
            }
            return result;
        }


        /// <summary>
        /// Rewrites the held statement without a column map and wraps it in a new holder that keeps
        /// the original name and mode.
        /// </summary>
        public static StatementHolder Rewrite(StatementHolder holder, IDataSource dataSource) 
        {
            SqlStatement statement = Rewrite(holder.GetStatement(), dataSource, null);
            StatementHolder rewritten = new StatementHolder(holder.GetName(), statement, holder.GetMode());
            return rewritten;
        }

        /// <summary>
        /// The writer is prepared with the full statement first; for a SelectStatement its column
        /// list is then replaced by a single star, so the text keeps the rest of the statement but
        /// selects every column.
        /// </summary>
        public static string BuildSelectAllQuery(SqlStatement statement, bool enhanced)
        {
            SqlWriter writer = SqlWriterFactory.Create(enhanced, false);
            writer.Prepare(statement);
            if (statement is SelectStatement)
            {
              NodeList<SqlColumn> columns = new NodeList<SqlColumn>();
              columns.Add(new SqlStar());
              writer.SetColumns(columns);
            }
            var text = writer.GetText();
            return text;
        }


        /// <summary>
        /// True only for a list of exactly one column that is a function named JSON, in any case,
        /// whose first argument is a star; JSON with no arguments gives false.
        /// </summary>
        public static bool IsJsonStarQuery(NodeList<SqlColumn> columns)
        {
            bool result = false;
            if (1 == columns.Size())
            {
              var column = columns.Get(0);
              var name = column.GetName();

              if ((column is SqlFunction) && Strings.EqualsIgnoreCase(name, "JSON"))
              {
                var function = (SqlFunction) column;
                NodeList<SqlExpression> arguments = function.GetArguments();
                if (arguments.Size() > 0) {
                  SqlExpression argument = arguments.Get(0);
                  if (argument is SqlStar) {
                    result = true;
                  }
                }
              }
            }
            return result;
        }

        /// <summary>
        /// A SelectStatement with an ORDER BY but no columns has its ORDER BY cleared in place; the
        /// same object is returned in every case.
        /// </summary>
        private static QueryStatement Simplify(QueryStatement statement) 
        {
              QueryStatement result = statement;
              if (statement is SelectStatement) {
              var select = (SelectStatement) statement;
              if (select.GetOrderBy() != null && select.GetColumnCount() == 0) {
              ((QueryStatement)select).SetOrderBy(null);
                result = select;
                } else {
                  result = statement;
                }
                } else {
                  result = statement;
                }
                return result;
            }

    }
}
