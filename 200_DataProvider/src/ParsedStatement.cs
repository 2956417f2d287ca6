/*
 * Wraps one parsed statement: its node, optional source text, a CommandKind and an error slot. The
 * static parse methods try NameRules.TryParseSpecial on the raw text first and fall back to
 * tokenizing, using the dialect's default null ordering when a dialect is given. The overloads
 * without a dialect use the static defaultEnvironment. Normalize replaces the node with the result
 * of a QueryNormalizer and rethrows its error.
 */
using System;

namespace DataProvider
{
    public sealed class ParsedStatement : IProvider
    {
        /// <summary>
        /// ParseSingle and ParseAll pass this static value as their dialect.
        /// </summary>
        private static SqlDialect defaultEnvironment;
        private string text;
        private ColumnSchemaRow node;

        /// <summary>
        /// ParseAllWithEnvironment stops after the first statement whose Error is set, and Clone2
        /// passes the same exception object on to the copy.
        /// </summary>
        public System.Exception Error = null;
        private CommandKind kind = CommandKind.None;

        public ParsedStatement(string text, ColumnSchemaRow node, CommandKind kind)
        {
            this.node = node;
            this.text = text;
            this.kind = kind;
        }

        /// <summary>
        /// Derives the kind from the node's runtime type. The first matching test wins, so a node
        /// that passes several tests gets the kind of the earliest one, and a null or unlisted node
        /// gets Other. Text stays null for statements built this way.
        /// </summary>
        public ParsedStatement(ColumnSchemaRow node)
        {
            this.node = node;
            text = null;
            if (node is IDefaultNode)
            {
                kind = CommandKind.Default;
            }
            else if (node is SelectStatement)
            {
                kind = CommandKind.Select;
            }
            else if (node is ParameterNode)
            {
                kind = CommandKind.Delete;
            }
            else if (node is SqlLiteralValue)
            {
                kind = CommandKind.Insert;
            }
            else if (node is UpsertStatement2)
            {
                kind = CommandKind.Upsert;
            }
            else if (node is UpdateStatement2)
            {
                kind = CommandKind.Update;
            }
            else if (node is MergeStatement)
            {
                kind = CommandKind.Merge;
            }
            else if (node is QueryStatement)
            {
                kind = CommandKind.Query;
            }
            else if (node is CheckTableStatement)
            {
                kind = CommandKind.CheckTable;
            }
            else if (node is DeleteCommand)
            {
                kind = CommandKind.DeleteCommand;
            }
            else if (node is UpdateCommand)
            {
                kind = CommandKind.UpdateCommand;
            }
            else if (node is SubqueryStatement)
            {
                kind = CommandKind.Subquery;
            }
            else if (node is IdentifierNode)
            {
                kind = CommandKind.Identifier;
            }
            else if (node is ParameterStatement)
            {
                kind = CommandKind.Parameter;
            }
            else if (node is CreateStatement)
            {
                kind = CommandKind.Create;
            }
            else if (node is DropStatement)
            {
                kind = CommandKind.Drop;
            }
            else if (node is AlterStatement)
            {
                kind = CommandKind.Alter;
            }
            else if (node is InsertBuilder)
            {
                kind = CommandKind.CreateTable;
            }
            else if (node is AlterDefinition)
            {
                kind = CommandKind.AlterDefinition;
            }
            else if (node is TableRequest)
            {
                kind = CommandKind.DropView;
            }
            else if (node is CommitStatement)
            {
                kind = CommandKind.Commit;
            }
            else if (node is UnionStatement)
            {
                kind = CommandKind.Union;
            }
            else if (node is NamedSelect)
            {
                kind = CommandKind.NamedSelect;
            }
            else if (node is RenameSource)
            {
                kind = CommandKind.AlterTable;
            }
            else if (node is UseStatement)
            {
                kind = CommandKind.Use;
            }
            else if (node is ExtendedStatement)
            {
                kind = CommandKind.Extended;
            }
            else
            {
                kind = CommandKind.Other;
            }
        }

        public static SqlDialect GetDefaultEnvironment()
        {
            return defaultEnvironment;
        }

        public ColumnSchemaRow GetNode()
        {
            return node;
        }

        public string GetText()
        {
            return text;
        }

        public CommandKind GetKind()
        {
            return kind;
        }

        /// <summary>
        /// The fatal check covers the Alter, Drop and Rename kinds.
        /// </summary>
        public bool IsFatal()
        {
            return kind == CommandKind.Alter || kind == CommandKind.Drop || kind == CommandKind.Rename;
        }

        public System.Exception GetError()
        {
            return Error;
        }

        /// <summary>
        /// Each of these accessors is a plain 'as' cast, returning null when the node is null or of
        /// another type.
        /// </summary>
        public SelectStatement AsSelect()
        {
            return node as SelectStatement;
        }

        public JoinStatement AsJoin()
        {
            return node as JoinStatement;
        }

        public GroupByStatement AsGroupBy()
        {
            return node as GroupByStatement;
        }

        public InsertBuilder AsHaving()
        {
            return node as InsertBuilder;
        }

        public AlterDefinition AsOrderBy()
        {
            return node as AlterDefinition;
        }

        public CommitStatement AsLimit()
        {
            return node as CommitStatement;
        }

        public UnionStatement AsUnion()
        {
            return node as UnionStatement;
        }

        public TableRequest AsWindow()
        {
            return node as TableRequest;
        }

        public ParameterNode AsFrom()
        {
            return node as ParameterNode;
        }

        public SqlLiteralValue AsWhere()
        {
            return node as SqlLiteralValue;
        }

        public UpsertStatement2 AsTableRef()
        {
            return node as UpsertStatement2;
        }

        public UpdateStatement2 AsCase()
        {
            return node as UpdateStatement2;
        }

        public MergeStatement AsMerge()
        {
            return node as MergeStatement;
        }

        public QueryStatement AsInsert()
        {
            return node as QueryStatement;
        }

        public DeleteCommand AsDelete()
        {
            return node as DeleteCommand;
        }

        public UpdateCommand AsUpdate()
        {
            return node as UpdateCommand;
        }

        public SubqueryStatement AsSubquery()
        {
            return node as SubqueryStatement;
        }

        public CreateStatement AsCreate()
        {
            return node as CreateStatement;
        }

        public DropStatement AsDrop()
        {
            return node as DropStatement;
        }

        public AlterStatement AsAlter()
        {
            return node as AlterStatement;
        }

        public IdentifierNode AsIdentifier()
        {
            return node as IdentifierNode;
        }

        public LiteralStatement AsLiteral()
        {
            return node as LiteralStatement;
        }

        public ParameterStatement AsParameter()
        {
            return node as ParameterStatement;
        }

        public NamedSelect AsCall()
        {
            return node as NamedSelect;
        }

        public RenameSource AsAssignment()
        {
            return node as RenameSource;
        }

        public AlterViewSpec AsFunction()
        {
            return node as AlterViewSpec;
        }

        public CheckTableStatement AsAlias()
        {
            return node as CheckTableStatement;
        }

        public UseStatement AsExpressionList()
        {
            return node as UseStatement;
        }

        public NativeExecuteStatement AsNativeExecute()
        {
            return node as NativeExecuteStatement;
        }

        public object Clone2()
        {
            // The node is cloned, while text, kind and the Error reference are carried over
            // unchanged.
            ParsedStatement copy = new ParsedStatement(text, node == null ? null : (ColumnSchemaRow)node.Clone(), kind);
            copy.Error = Error;
            return copy;
        }

        public ParsedStatement CloneWithoutText()
        {
            ParsedStatement copy = (ParsedStatement)Clone2();
            copy.text = null;
            return copy;
        }

        /// <summary>
        /// Normalization failures are downgraded to logged warnings, except a DetailedException
        /// whose code is 'Fatal error on normalization' (compared case-insensitively), which is
        /// rethrown. A successful run logs the normalized node's text at level 2 when the database
        /// has an event log.
        /// </summary>
        public static void NormalizeAndLog(ParsedStatement statement, IDatabase database, ColumnNames columns)
        {
            try
            {
                statement.Normalize(columns, database);
                Logger logger = database.GetEventLog();
                if (logger != null)
                {
                    logger.Log(2, LogEntry.ExecNormalizeLog, ErrorFormatter.Format("Normalized query: [{0}]", new object[] { statement.GetNode().ToString() }), new object[0]);
                }
            }
            catch (DetailedException ex)
            {
                if (StringUtil.EqualsIgnoreCase("Fatal error on normalization", ex.GetCode()))
                {
                    throw;
                }
                if (database != null)
                {
                    Logger logger = database.GetEventLog();
                    if (logger != null)
                    {
                        logger.Log(2, LogEntry.ExecNormalizeLog, ErrorFormatter.Format("Warning: {0}", new object[] { StringUtil.GetErrorMessage(ex) }), new object[0]);
                    }
                }
            }
            catch (Exception ex)
            {
                if (database != null)
                {
                    Logger logger = database.GetEventLog();
                    if (logger != null)
                    {
                        logger.Log(2, LogEntry.ExecNormalizeLog, ErrorFormatter.Format("Warning: {0}", new object[] { StringUtil.GetErrorMessage(ex) }), new object[0]);
                    }
                }
            }
        }

        public void Normalize(ColumnNames columns, IDatabase database)
        {
            QueryNormalizer normalizer = new QueryNormalizer();
            // The node is overwritten before the error check, so even a failing run leaves the
            // normalizer's result in place.
            node = normalizer.Normalize(columns, node, database);
            if (normalizer.GetError() != null)
            {
                throw normalizer.GetError();
            }
        }

        /// <summary>
        /// Parses one statement using the static defaultEnvironment as dialect.
        /// </summary>
        public static ParsedStatement ParseSingle(string text)
        {
            return ParseSingleWithEnvironment(text, defaultEnvironment);
        }

        public static ParsedStatement ParseSingleWithEnvironment(string text, SqlDialect environment)
        {
            // A non-null result from TryParseSpecial is returned as is, skipping tokenization.
            ParsedStatement statement = NameRules.TryParseSpecial(text, environment);
            if (statement != null)
            {
                return statement;
            }
            TokenStream tokens;
            if (environment != null)
            {
                // With a dialect, the token stream is built with that dialect's default null
                // ordering.
                tokens = new TokenStream(text, environment.GetDefaultNullOrdering());
            }
            else
            {
                tokens = new TokenStream(text);
            }
            statement = NameRules.ParseStatement(tokens, environment);
            return statement;
        }

        public static ParsedStatement[] ParseAll(string text)
        {
            return ParseAllWithEnvironment(text, defaultEnvironment);
        }

        /// <summary>
        /// Collects every statement in the text. A special-form result becomes the only entry.
        /// Otherwise the loop parses statements until one carries an Error, so later statements are
        /// not parsed. An input that yields nothing throws 'Empty statement.'.
        /// </summary>
        public static ParsedStatement[] ParseAllWithEnvironment(string text, SqlDialect environment)
        {
            RecordList2<ParsedStatement> statements = new RecordList2<ParsedStatement>();
            ParsedStatement statement = NameRules.TryParseSpecial(text, environment);
            if (statement != null)
            {
                statements.Add(statement);
            }
            else
            {
                TokenStream tokens;
                if (environment != null)
                {
                    tokens = new TokenStream(text, environment.GetDefaultNullOrdering());
                }
                else
                {
                    tokens = new TokenStream(text);
                }
                // The loop runs while HasMoreTokens reports false, the same stop test used by the
                // other parsers here.
                while (!tokens.HasMoreTokens())
                {
                    Token token = tokens.PeekToken();
                    if (token.IsEmpty())
                    {
                        if (tokens.HasMoreTokens())
                        {
                            break;
                        }
                        // Empty tokens between statements are consumed one at a time.
                        tokens.NextToken();
                    }
                    else
                    {
                        statement = NameRules.ParseStatement(tokens, environment);
                        if (statement == null)
                        {
                            // A null result adds nothing, and the loop tries again from the
                            // stream's current position.
                            continue;
                        }
                        statements.Add(statement);
                        if (statement.GetError() != null)
                        {
                            break;
                        }
                    }
                }
                if (statements.Length() == 0)
                {
                    throw tokens.CreateError(ErrorFormatter.Format("Empty statement.", new object[0]));
                }
            }
            return statements.ToTypedArray(typeof(ParsedStatement));
        }
    }
}
