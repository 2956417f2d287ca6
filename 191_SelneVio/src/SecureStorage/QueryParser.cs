/*
 * Turns SQL text into a statement object and resolves the table and column names inside it. Parse
 * first checks for raw text that starts with '<'. Otherwise it tokenizes the text, and Build reads
 * the leading keyword, passes the tokenizer to the matching statement constructor, and runs
 * Resolve unless resolution is skipped. Resolve gathers the table names the query may refer to,
 * then rewrites join tables, select items, ORDER BY tokens, table references and WHERE conditions,
 * stripping schema prefixes and checking each qualifier against that list. Build does not throw
 * parse errors; it keeps them on a returned parser whose statement is null.
 */
using System;
using System.Data.SqlTypes;
using System.IO;
using SecureStorage;

namespace SecureStorage {
    internal partial class QueryParser
    {

        private string sql;

        /// <summary>
        /// Holds the same object as Statement; the As* accessors cast from this field.
        /// </summary>
        private QueryBuilder parsedStatement;

        public QueryBuilder Statement;

        /// <summary>
        /// Returns null when the parsed statement is not a QueryBuilder2, and also when parsing
        /// failed.
        /// </summary>
        public QueryBuilder2 AsSelect()
        {
            QueryBuilder2 statement = this.parsedStatement as QueryBuilder2;
            return statement;
        }

        public DeleteStatement AsDelete()
        {
            DeleteStatement statement = this.parsedStatement as DeleteStatement;
            return statement;
        }

        public InsertStatement AsInsert()
        {
            InsertStatement statement = this.parsedStatement as InsertStatement;
            return statement;
        }

        public UpdateStatement AsUpdate()
        {
            UpdateStatement statement = this.parsedStatement as UpdateStatement;
            return statement;
        }

        private CommandKind kind = CommandKind.Unknown;

        /// <summary>
        /// Holds the exception from a failed or empty parse; the statement is null in that case.
        /// </summary>
        private Exception error = null;

        protected internal QueryParser(string sql, QueryBuilder statement, CommandKind kind)
        {
            this.parsedStatement = statement;
            this.sql = sql;
            this.Statement = statement;
            this.kind = kind;
        }

        /// <summary>
        /// Raw text is returned without tokenizing or resolving, so skipResolve only affects the
        /// tokenizer path.
        /// </summary>
        public static QueryParser Parse(string sql, bool skipResolve)
        {
            QueryParser parser = TryParseRaw(sql);
            if (parser == null)
            {
                // skipResolution is static and shared by every parser. Build reads it, and it is
                // set back to false once Build returns.
                skipResolution = skipResolve;
                SqlTokenizer tokenizer = new SqlTokenizer(sql);
                parser = Build(tokenizer);
                skipResolution = false;
            }
            QueryParser result = parser;
            return result;
        }

        public static QueryParser ParseStatement(string sql)
        {
            QueryParser parser = Parse(sql, false);
            return parser;
        }

        private static QueryParser Build(SqlTokenizer tokenizer)
        {
            CommandKind commandKind = CommandKind.Unknown;
            QueryBuilder statement = null;
            try
            {
                tokenizer.MarkPosition();
                Token token = tokenizer.ReadIdentifier();
                // An empty or whitespace-only statement produces a parser with kind Unknown and an
                // "Empty statement." error instead of throwing.
                if (token.IsEmpty())
                {
                    QueryParser empty = new QueryParser(tokenizer.GetInput(), null, commandKind);
                    empty.error = tokenizer.CreateError(ErrorFactory.Format("Empty statement."));
                    return empty;
                }

                // Each constructor continues reading from the tokenizer right after the keyword.
                // Keywords are matched through Token.Equals, and EXEC and EXECUTE map to the same
                // kind.
                if (token.Equals("SELECT"))
                {
                    commandKind = CommandKind.Select;
                    statement = new QueryBuilder2(tokenizer);
                }
                else if (token.Equals("DELETE"))
                {
                    commandKind = CommandKind.Delete;
                    statement = new DeleteStatement(tokenizer);
                }
                else if (token.Equals("INSERT"))
                {
                    commandKind = CommandKind.Insert;
                    statement = new InsertStatement(tokenizer);
                }
                else if (token.Equals("UPSERT"))
                {
                    commandKind = CommandKind.Upsert;
                    statement = new UpsertStatement(tokenizer);
                }
                else if (token.Equals("UPDATE"))
                {
                    commandKind = CommandKind.Update;
                    statement = new UpdateStatement(tokenizer);
                }
                else if (token.Equals("CACHE"))
                {
                    commandKind = CommandKind.Cache;
                    statement = new CacheStatement(tokenizer);
                }
                else if (token.Equals("REPLICATE"))
                {
                    commandKind = CommandKind.Replicate;
                    statement = new ReplicateStatement(tokenizer);
                }
                else if (token.Equals("GETDELETED"))
                {
                    commandKind = CommandKind.GetDeleted;
                    statement = new GetDeletedStatement(tokenizer);
                }
                else if (token.Equals("METAQUERY"))
                {
                    commandKind = CommandKind.MetaQuery;
                    statement = new MetaQueryStatement(tokenizer);
                }
                else if (token.Equals("MEMORYQUERY"))
                {
                    commandKind = CommandKind.MemoryQuery;
                    statement = new MemoryQueryStatement(tokenizer);
                }
                else if (token.Equals("LOADMEMORYQUERY"))
                {
                    commandKind = CommandKind.LoadMemoryQuery;
                    statement = new LoadMemoryQueryStatement(tokenizer);
                }
                else if (token.Equals("RESET"))
                {
                    commandKind = CommandKind.Reset;
                    statement = new ResetStatement(tokenizer);
                }
                else if (token.Equals("EXEC") || token.Equals("EXECUTE"))
                {
                    commandKind = CommandKind.Execute;
                    statement = new StoredProcedureStatement(tokenizer);
                }
                else if (token.Equals("CALL"))
                {
                    commandKind = CommandKind.Call;
                    statement = new CallStatement(tokenizer);
                }
                else if (token.Equals("CREATE"))
                {
                    commandKind = CommandKind.Create;
                    statement = new CreateStatement(tokenizer);
                }
                else if (token.Equals("DROP"))
                {
                    commandKind = CommandKind.Drop;
                    statement = new DropStatement(tokenizer);
                }
                else if (token.Equals("COMMIT"))
                {
                    commandKind = CommandKind.Commit;
                    statement = new CommitStatement(tokenizer);
                }
                else
                {
                    // The kind is set before the throw, so the failed parser reports Invalid
                    // rather than Unknown.
                    commandKind = CommandKind.Invalid;
                    throw tokenizer.CreateError(ErrorFactory.Format("Unrecognized keyword: {0}", token.Text));
                }

                // Only select, keyword (INSERT-style), UPDATE and DELETE statements are resolved
                // as a whole. Other statement types keep their names as parsed.
                if (!skipResolution && (statement is QueryBuilder2 || statement is SqlKeywordStatement || statement is UpdateStatement || statement is DeleteStatement))
                {
                    QueryParser.Resolve(statement);
                }
                else
                {
                    // A CACHE statement is resolved only through its inner query, and only when
                    // that query is a SELECT.
                    bool resolveCached = !skipResolution && statement is CacheStatement && ((CacheStatement)statement).Query is QueryBuilder2;
                    if (resolveCached)
                    {
                        QueryParser.Resolve(((CacheStatement)statement).Query);
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception from parsing or resolving is caught here. The result has a null
                // statement and whatever kind had been reached; for example, a SELECT syntax error
                // still reports Select.
                QueryParser failed = new QueryParser(tokenizer.GetInput(), null, commandKind);
                failed.error = ex;
                return failed;
            }

            QueryParser parser = new QueryParser(tokenizer.GetInput(), statement, commandKind);
            return parser;
        }

        /// <summary>
        /// Resolution proceeds in a fixed order. First the main table name is stripped of its
        /// schema unless its token was quoted. That name then seeds the list of known tables. Next,
        /// each clause's names are rewritten against that list. Finally, the alias maps are rebuilt
        /// with stripped names.
        /// </summary>
        public static void Resolve(QueryBuilder query)
        {
            if (query.defaultKind == null || !query.defaultKind.Quoted)
            {
                query.keyword = StripSchema(query.keyword);
            }

            // The names in this list are compared in lower case by ResolveToken and ResolveColumn.
            // It is built from the alias maps before those maps are rewritten at the end of this
            // method.
            TokenList<string> tables = new TokenList<string>();
            tables.Add(query.keyword.ToLower());
            KeyCursor keys = query.tableAliases.Keys();
            while (keys.MoveNext())
            {
                string alias = (string)keys.GetCurrent();
                string target = query.tableAliases.Get(alias);
                // An entry with no target adds its own key, stripped of its schema unless
                // aliasExpressions marks it quoted. An entry with a target instead adds every
                // columnAliases key whose value equals this entry's key.
                if (target == null || !(target.Length > 0))
                {
                    Token expression = query.aliasExpressions.Get(alias);
                    if (expression == null || !expression.Quoted)
                    {
                        tables.Add(StripSchema(alias).ToLower());
                    }
                    else
                    {
                        tables.Add(alias.ToLower());
                    }
                }
                else
                {
                    KeyCursor columnKeys = query.columnAliases.Keys();
                    while (columnKeys.MoveNext())
                    {
                        string column = (string)columnKeys.GetCurrent();
                        string mapped = query.columnAliases.Get(column);
                        if (mapped != null && mapped.Equals(alias))
                        {
                            tables.Add(column.ToLower());
                        }
                    }
                }
            }

            if (query.joinClauses != null)
            {
                Cursor<ColumnSpec> joins = query.joinClauses.GetCursor();
                while (joins.MoveNext())
                {
                    ColumnSpec join = joins.Current;
                    // The join table keeps a schema prefix only when its name token is quoted; the
                    // default Token.Null counts as unquoted here.
                    if (join.NameToken == null || !join.NameToken.Quoted)
                    {
                        join.TableName = StripSchema(join.TableName);
                    }

                    if (join.Condition != null)
                    {
                        ResolveCondition(join.Condition, query, tables);
                    }
                }
            }

            Cursor<ColumnAssignment> items = query.selectItems.GetCursor();
            while (items.MoveNext())
            {
                ColumnAssignment item = items.Current;
                ResolveItem(item, query, tables);
            }

            if (query.orderByItems != null)
            {
                Cursor<Token> orderTokens = query.orderByItems.GetCursor();
                while (orderTokens.MoveNext())
                {
                    Token orderToken = orderTokens.Current;
                    // ORDER BY tokens are rewritten in place, so the statement later renders the
                    // resolved names.
                    orderToken.Text = ResolveToken(orderToken, query, tables);
                }
            }

            if (query.tableReferences != null)
            {
                Cursor<NameBinding> references = query.tableReferences.GetCursor();
                while (references.MoveNext())
                {
                    NameBinding reference = references.Current;
                    if (reference.Token != null)
                    {
                        // A keyword-kind reference only has its schema stripped. Any other
                        // reference goes through ResolveToken, which can throw for an unknown
                        // table qualifier.
                        if (reference.Token.Kind == TokenKind.Keyword)
                        {
                            reference.Name = StripSchema(reference.Name);
                        }
                        else
                        {
                            reference.Name = ResolveToken(reference.Token, query, tables);
                        }
                    }
                }
            }

            if (query.whereCondition != null)
            {
                ResolveCondition(query.whereCondition, query, tables);
            }

            // The alias maps are rebuilt rather than edited in place because their keys change.
            // aliasExpressions is still looked up with the original, unstripped key.
            NameMap<string, string> resolvedTables = new NameMap<string, string>();
            keys = query.tableAliases.Keys();
            while (keys.MoveNext())
            {
                string alias = (string)keys.GetCurrent();
                string resolved = alias;
                Token expression = query.aliasExpressions.Get(alias);
                if (expression == null || !expression.Quoted)
                {
                    resolved = StripSchema(alias);
                }

                resolvedTables.Put(resolved, query.tableAliases.Get(alias));
            }

            query.tableAliases = resolvedTables;
            // Here the stripping applies to the values, not the keys, and the quoted check looks
            // up aliasExpressions by the value.
            NameMap<string, string> resolvedColumns = new NameMap<string, string>();
            keys = query.columnAliases.Keys();
            while (keys.MoveNext())
            {
                string column = (string)keys.GetCurrent();
                string table = query.columnAliases.Get(column);
                string resolved = table;
                Token expression = query.aliasExpressions.Get(table);
                if (expression == null || !expression.Quoted)
                {
                    resolved = StripSchema(table);
                }

                resolvedColumns.Put(column, resolved);
            }

            query.columnAliases = resolvedColumns;
        }

        /// <summary>
        /// Walks compound conditions down to the comparisons. Anything that is not a
        /// CompoundCondition is cast to ComparisonCondition.
        /// </summary>
        public static void ResolveCondition(Predicate condition, QueryBuilder query, TokenList<string> tables)
        {
            if (condition is CompoundCondition)
            {
                CompoundCondition compound = (CompoundCondition)condition;
                ResolveCondition(compound.Left, query, tables);
                ResolveCondition(compound.Right, query, tables);
            }
            else
            {
                ComparisonCondition comparison = (ComparisonCondition)condition;
                comparison.Left.Text = ResolveToken(comparison.Left, query, tables);
                // Only an identifier on the right is resolved, so literals such as 'abc' or 5 are
                // left as written.
                if (comparison.Right.Kind == TokenKind.Identifier)
                {
                    comparison.Right.Text = ResolveToken(comparison.Right, query, tables);
                }

                if (comparison.Column != null)
                {
                    ResolveItem(comparison.Column, query, tables);
                }
            }
        }

        /// <summary>
        /// For a function call, resolution recurses through its column arguments, which can
        /// themselves be calls, so only plain columns reach ResolveColumn.
        /// </summary>
        private static void ResolveItem(ColumnAssignment item, QueryBuilder query, TokenList<string> tables)
        {
            if (item is FunctionCall)
            {
                Cursor<ColumnAssignment> arguments = ((FunctionCall)item).GetExpressionArguments().GetCursor();
                while (arguments.MoveNext())
                {
                    ColumnAssignment argument = arguments.Current;
                    ResolveItem(argument, query, tables);
                }
            }
            else
            {
                ResolveColumn(item, query, tables);
            }
        }

        /// <summary>
        /// Keeps only the text after the last dot; for example, "db.dbo.Orders" becomes "Orders",
        /// and a name with no dot is returned unchanged.
        /// </summary>
        public static string StripSchema(string name)
        {
            int index = name.LastIndexOf('.');
            if (index != -1)
            {
                name = StringHelper.Substring(name, index + 1);
            }

            string result = name;
            return result;
        }

        /// <summary>
        /// A quoted token is returned as is. Otherwise the text is split on dots, and the
        /// second-to-last part is treated as the table qualifier. For example, with no joins,
        /// "dbo.Orders.Id" gives "Id". With joins, when FindTable recognises "Orders", it gives
        /// "Orders.Id".
        /// </summary>
        private static string ResolveToken(Token token, QueryBuilder query, TokenList<string> tables)
        {
            string resolved;
            if (token.Quoted)
            {
                resolved = token.Text;
            }
            else
            {
                string[] parts = token.Text.Split('.');
                string name = "";
                if (parts.Length > 0)
                {
                    if (parts.Length > 1)
                    {
                        string table = parts[parts.Length - 2];
                        // A non-empty qualifier that is missing from the known-table list throws
                        // "No such table", which Build turns into a failed parse.
                        if (table != null && table.Length > 0 && !tables.Contains(table.ToLower()))
                        {
                            throw ErrorFactory.Create("Parser", "No such table [{0}].", new object[]{table});
                        }

                        // The qualifier is kept only when the query has joins and FindTable finds
                        // it. Otherwise it is dropped, because with a single table it adds
                        // nothing.
                        if (query.joinClauses.Count() > 0 && QueryParser.FindTable(parts[parts.Length - 2], query) != null)
                        {
                            name = parts[parts.Length - 2] + ".";
                        }
                    }

                    name += parts[parts.Length - 1];
                }
                else
                {
                    name = token.Text;
                }

                resolved = name;
            }

            string result = resolved;
            return result;
        }

        /// <summary>
        /// Works like ResolveToken, but rewrites the item's Name and Table directly and leaves
        /// quoted names untouched.
        /// </summary>
        private static void ResolveColumn(ColumnAssignment item, QueryBuilder query, TokenList<string> tables)
        {
            if (item.NameToken.Quoted)
            {
                return;
            }

            string[] parts = item.Name.Split('.');
            // Name is cleared and rebuilt from the split parts below.
            item.Name = "";
            if (parts.Length <= 0)
            {
                return;
            }

            if (parts.Length > 1)
            {
                string table = parts[parts.Length - 2];
                if (table != null && table.Length > 0 && !tables.Contains(table.ToLower()))
                {
                    throw ErrorFactory.Create("Parser", "No such table [{0}].", new object[]{table});
                }

                // With joins, the qualifier is always kept in Name, and Table is set to
                // FindTable's result, which can be null.
                if (query.joinClauses.Count() > 0)
                {
                    string resolvedTable = FindTable(parts[parts.Length - 2], query);
                    item.Name = parts[parts.Length - 2] + ".";
                    item.Table = resolvedTable;
                }
            }

            item.Name += parts[parts.Length - 1];
        }

        /// <summary>
        /// Looks the name up case-insensitively, first against the main table and then against the
        /// join table names, returning the name as given. Failing that, it looks for a matching
        /// columnAliases key and returns the last dot part of that key's value. For example, a key
        /// "o" mapped to "sales.Orders" gives "Orders". When nothing matches, it returns null.
        /// </summary>
        private static string FindTable(string name, QueryBuilder query)
        {
            string table = null;
            if (name.ToLower().Equals(query.keyword.ToLower()))
            {
                table = name;
            }
            else
            {
                Cursor<ColumnSpec> joins = query.joinClauses.GetCursor();
                while (joins.MoveNext())
                {
                    ColumnSpec join = joins.Current;
                    if (name.ToLower().Equals(join.TableName.ToLower()))
                    {
                        table = name;
                    }
                }
            }

            if (table == null)
            {
                KeyCursor keys = query.columnAliases.Keys();
                while (keys.MoveNext())
                {
                    string alias = (string)keys.GetCurrent();
                    if (StringHelper.EqualsIgnoreCase(name, alias))
                    {
                        string target = query.columnAliases.Get(alias);
                        table = target;
                        // Only the last part of a dotted target is returned, so a schema prefix on
                        // the value is dropped.
                        string[] parts = target.Split('.');
                        if (parts.Length > 0)
                        {
                            table = parts[parts.Length - 1];
                        }

                        break;
                    }
                }
            }

            string result = table;
            return result;
        }

        /// <summary>
        /// Leading whitespace is skipped. If the first remaining character is '&lt;', the text is
        /// wrapped as RawSql with kind Raw. Otherwise, including for empty input, the method
        /// returns null so Parse falls back to tokenizing.
        /// </summary>
        private static QueryParser TryParseRaw(string sql)
        {
            int index = 0;
            while (index < sql.Length && char.IsWhiteSpace(sql[index]))
            {
                index++;
            }

            if (index < sql.Length && sql[index] == '<')
            {
                RawSql raw = new RawSql(sql);
                QueryParser parser = new QueryParser(sql, raw, CommandKind.Raw);
                return parser;
            }

            return null;
        }

        private static bool skipResolution = false;
    }
}
