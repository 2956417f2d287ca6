/*
 * Wraps one parsed command together with its source text, a statement kind and an optional error,
 * and provides the static entry points that turn text into such wrappers. ParseWithContext and
 * ParseAll first try SqlParser.TryParseKnown and fall back to a CommandParser only when that
 * returns null; the parser is built with the context's parser options when a context is given. The
 * constructor taking only a command derives the kind from the command's runtime type, while the As
 * methods give typed views of the same command. NormalizeStatement runs a QueryRewriter over the
 * command in place and turns most failures into logged warnings.
 */
namespace DataProviderSettings
{
    using System;
    public sealed class ParsedStatement : ICloneableNode
    {
        private static ServiceContext defaultContext = null;
        /// <summary>
        /// Stores the kind as given without checking it against the command's type; Clone uses this
        /// constructor so a copy keeps the original kind.
        /// </summary>
        public ParsedStatement(string sourceText, CommandBase statement, ParameterKind kind)
        {
            this.statement = statement;
            this.sourceText = sourceText;
            this.kind = kind;
        }
        private string sourceText;
        private CommandBase statement;
        /// <summary>
        /// Error is public and settable; ParseAll stops collecting statements after the first one
        /// that carries a non-null Error.
        /// </summary>
        public Exception Error = null;
        private ParameterKind kind = ParameterKind.None;
        /// <summary>
        /// Derives the kind by testing the command's runtime type in a fixed order where the first
        /// match wins, so a command that is an IUpdateStatement is classed Update even if it also
        /// matches a later type; a null command or one of an unlisted type gets Other.
        /// </summary>
        public ParsedStatement(CommandBase statement)
        {
            this.statement = statement;
            this.sourceText = null;
            if (statement is IUpdateStatement)
            {
                this.kind = ParameterKind.Update;
            }
            else
            {
                if (statement is RestrictionBag)
                {
                    this.kind = ParameterKind.Select;
                }
                else
                {
                    if (statement is DeleteCommand)
                    {
                        this.kind = ParameterKind.Delete;
                    }
                    else
                    {
                        if (statement is InsertCommand)
                        {
                            this.kind = ParameterKind.Insert;
                        }
                        else
                        {
                            if (statement is ExecuteModel)
                            {
                                this.kind = ParameterKind.Execute;
                            }
                            else
                            {
                                if (statement is UpdateCommand)
                                {
                                    this.kind = ParameterKind.Upsert;
                                }
                                else
                                {
                                    if (statement is MergeStatement)
                                    {
                                        this.kind = ParameterKind.Merge;
                                    }
                                    else
                                    {
                                        if (statement is CreateModel)
                                        {
                                            this.kind = ParameterKind.CreateTable;
                                        }
                                        else
                                        {
                                            if (statement is CommentModel)
                                            {
                                                this.kind = ParameterKind.Comment;
                                            }
                                            else
                                            {
                                                if (statement is UseModel)
                                                {
                                                    this.kind = ParameterKind.Cache;
                                                }
                                                else
                                                {
                                                    if (statement is QueryStatement)
                                                    {
                                                        this.kind = ParameterKind.Query;
                                                    }
                                                    else
                                                    {
                                                        if (statement is TableModel)
                                                        {
                                                            this.kind = ParameterKind.Table;
                                                        }
                                                        else
                                                        {
                                                            if (statement is DescribeStatement)
                                                            {
                                                                this.kind = ParameterKind.Describe;
                                                            }
                                                            else
                                                            {
                                                                if (statement is UseStatement)
                                                                {
                                                                    this.kind = ParameterKind.Use;
                                                                }
                                                                else
                                                                {
                                                                    if (statement is DescribeModel)
                                                                    {
                                                                        this.kind = ParameterKind.DescribeTable;
                                                                    }
                                                                    else
                                                                    {
                                                                        if (statement is DropModel)
                                                                        {
                                                                            this.kind = ParameterKind.Drop;
                                                                        }
                                                                        else
                                                                        {
                                                                            if (statement is AlterModel)
                                                                            {
                                                                                this.kind = ParameterKind.Alter;
                                                                            }
                                                                            else
                                                                            {
                                                                                if (statement is InsertStatement)
                                                                                {
                                                                                    this.kind = ParameterKind.BulkInsert;
                                                                                }
                                                                                else
                                                                                {
                                                                                    if (statement is ClearStatement)
                                                                                    {
                                                                                        this.kind = ParameterKind.Clear;
                                                                                    }
                                                                                    else
                                                                                    {
                                                                                        if (statement is TransactionModel)
                                                                                        {
                                                                                            this.kind = ParameterKind.Transaction;
                                                                                        }
                                                                                        else
                                                                                        {
                                                                                            if (statement is SetModel)
                                                                                            {
                                                                                                this.kind = ParameterKind.Set;
                                                                                            }
                                                                                            else
                                                                                            {
                                                                                                if (statement is AlterTableCommand)
                                                                                                {
                                                                                                    this.kind = ParameterKind.AlterTable;
                                                                                                }
                                                                                                else
                                                                                                {
                                                                                                    this.kind = ParameterKind.Other;
                                                                                                }
                                                                                            }
                                                                                        }
                                                                                    }
                                                                                }
                                                                            }
                                                                        }
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
        public static ServiceContext GetDefaultContext()
        {
            ServiceContext result = ParsedStatement.defaultContext;
            return result;
        }
        public CommandBase GetStatement()
        {
            CommandBase result = this.statement;
            return result;
        }
        public string GetSourceText()
        {
            string result = this.sourceText;
            return result;
        }
        public ParameterKind GetKind()
        {
            ParameterKind result = this.kind;
            return result;
        }
        /// <summary>
        /// Only the Alter, Drop and Truncate kinds count as retryable; the type-based constructor
        /// never produces Truncate, so that kind can only arrive through the three-argument
        /// constructor.
        /// </summary>
        public bool IsRetryable()
        {
            bool result = this.kind == ParameterKind.Alter || this.kind == ParameterKind.Drop || this.kind == ParameterKind.Truncate;
            return result;
        }
        public Exception GetError()
        {
            Exception result = this.Error;
            return result;
        }
        /// <summary>
        /// Each As method is an 'as' cast of the wrapped command to the method's return type,
        /// giving null for a null command or one of another type; callers should go by the return
        /// type, e.g. this one yields a RestrictionBag.
        /// </summary>
        public RestrictionBag AsSelectModel()
        {
            RestrictionBag result = this.statement as RestrictionBag;
            return result;
        }
        public IUpdateStatement AsDeleteModel()
        {
            IUpdateStatement result = this.statement as IUpdateStatement;
            return result;
        }
        public InsertStatement AsUpdateModel()
        {
            InsertStatement result = this.statement as InsertStatement;
            return result;
        }
        public RequestBuilder AsInsertModel()
        {
            RequestBuilder result = this.statement as RequestBuilder;
            return result;
        }
        public TransactionModel AsTransactionModel()
        {
            TransactionModel result = this.statement as TransactionModel;
            return result;
        }
        public ClearStatement AsMergeAction()
        {
            ClearStatement result = this.statement as ClearStatement;
            return result;
        }
        public DeleteCommand AsLoadStatement()
        {
            DeleteCommand result = this.statement as DeleteCommand;
            return result;
        }
        public InsertCommand AsQueryStatement()
        {
            InsertCommand result = this.statement as InsertCommand;
            return result;
        }
        public ExecuteModel AsExecuteModel()
        {
            ExecuteModel result = this.statement as ExecuteModel;
            return result;
        }
        public UpdateCommand AsProcedureModel()
        {
            UpdateCommand result = this.statement as UpdateCommand;
            return result;
        }
        public MergeStatement AsMergeStatement()
        {
            MergeStatement result = this.statement as MergeStatement;
            return result;
        }
        public CreateModel AsCreateModel()
        {
            CreateModel result = this.statement as CreateModel;
            return result;
        }
        public UseModel AsUseModel()
        {
            UseModel result = this.statement as UseModel;
            return result;
        }
        public QueryStatement AsQuery()
        {
            QueryStatement result = this.statement as QueryStatement;
            return result;
        }
        public TableModel AsTableModel()
        {
            TableModel result = this.statement as TableModel;
            return result;
        }
        public DescribeModel AsDescribeModel()
        {
            DescribeModel result = this.statement as DescribeModel;
            return result;
        }
        public DropModel AsDropModel()
        {
            DropModel result = this.statement as DropModel;
            return result;
        }
        public AlterModel AsAlterModel()
        {
            AlterModel result = this.statement as AlterModel;
            return result;
        }
        public DescribeStatement AsDescribeStatement()
        {
            DescribeStatement result = this.statement as DescribeStatement;
            return result;
        }
        public CreateStatement AsCreateStatement()
        {
            CreateStatement result = this.statement as CreateStatement;
            return result;
        }
        public UseStatement AsUseStatement()
        {
            UseStatement result = this.statement as UseStatement;
            return result;
        }
        public SetModel AsSetModel()
        {
            SetModel result = this.statement as SetModel;
            return result;
        }
        public AlterTableCommand AsResetModel()
        {
            AlterTableCommand result = this.statement as AlterTableCommand;
            return result;
        }
        public ShowModel AsShowModel()
        {
            ShowModel result = this.statement as ShowModel;
            return result;
        }
        public CommentModel AsCommentModel()
        {
            CommentModel result = this.statement as CommentModel;
            return result;
        }
        /// <summary>
        /// The command is copied through its own Clone and the stored kind is reused instead of
        /// being derived again; the Error exception object is shared with the copy, not cloned.
        /// </summary>
        public object Clone()
        {
            ParsedStatement copy = new ParsedStatement(this.sourceText, (this.statement == null) ? null : ((CommandBase)this.statement.Clone()), this.kind);
            copy.Error = this.Error;
            object result = copy;
            return result;
        }
        /// <summary>
        /// Runs ApplyNormalizer with the data source wrapped as parameters. A ProviderException
        /// whose message contains 'Fatal error on normalization', compared case-insensitively, is
        /// rethrown to the caller. Any other ProviderException or other exception is only logged as
        /// a warning when the data source supplies a logger, and otherwise dropped. If the failure
        /// came from the rewriter's reported error, the rewritten command has already replaced the
        /// original one.
        /// </summary>
        public static void NormalizeStatement(ParsedStatement statement, IDataSource dataSource, RewriteVisitor visitor)
        {
            ITraceSink logger = null;
            try
            {
                statement.ApplyNormalizer(visitor, new DataSourceParameters(dataSource));
            }
            catch (ProviderException ex)
            {
                if (KeywordHelper.ContainsIgnoreCase("Fatal error on normalization", ex.GetErrorMessage()))
                {
                    // A bare throw keeps the original stack trace of the exception.
                    throw;
                }
                // ProviderException warnings go through Log, while other exceptions use LogTagged
                // with the EXEC and Normlz tags; both log at level 2.
                logger = dataSource.GetLogger();
                if (logger != null)
                {
                    logger.Log(2, "", MessageFormatter.Format("Warning: {0}", new object[]
					{
						KeywordHelper.GetErrorText(ex)
					}));
                }
            }
            catch (Exception ex2)
            {
                logger = dataSource.GetLogger();
                if (logger != null)
                {
                    logger.LogTagged(2, "[ |Q-Id]\t[EXEC|Normlz] ", MessageFormatter.Format("Warning: {0}", new object[]
					{
						KeywordHelper.GetErrorText(ex2)
					}), new object[]
					{
						"EXEC",
						"Normlz"
					});
                }
            }
        }
        /// <summary>
        /// The rewritten command replaces the stored one before the rewriter's error is checked, so
        /// when an error is thrown this wrapper already holds the rewriter's output.
        /// </summary>
        public void ApplyNormalizer(RewriteVisitor visitor, IParameterSource parameters)
        {
            QueryRewriter rewriter = new QueryRewriter();
            this.statement = rewriter.Rewrite(visitor, this.statement, parameters);
            if (rewriter.GetError() != null)
            {
                throw rewriter.GetError();
            }
        }
        public static ParsedStatement Parse(string text)
        {
            // Passes the static default context, which may be null; with a null context the
            // fallback parser is built without parser options.
            ParsedStatement result = ParsedStatement.ParseWithContext(text, ParsedStatement.defaultContext);
            return result;
        }
        /// <summary>
        /// A result from TryParseKnown is returned as is; otherwise a single statement is parsed
        /// from the start of the text.
        /// </summary>
        public static ParsedStatement ParseWithContext(string text, ServiceContext context)
        {
            ParsedStatement result;
            ParsedStatement statement = SqlParser.TryParseKnown(text, context);
            if (statement != null)
            {
                result = statement;
            }
            else
            {
                CommandParser parser = null;
                // With a context the parser takes the context's parser options; with none the
                // plain constructor is used.
                if (context != null)
                {
                    parser = new CommandParser(text, context.GetParserOptions());
                }
                else
                {
                    parser = new CommandParser(text);
                }
                statement = SqlParser.ParseStatement(parser, context);
                result = statement;
            }
            return result;
        }
        /// <summary>
        /// Splits text into statements separated by terminator tokens. A result from TryParseKnown
        /// is returned alone as a one-element array without further parsing. Terminators between
        /// statements are skipped, a null result from ParseStatement is skipped, and collection
        /// stops after the first statement that carries an Error. Text with no statements at all,
        /// such as terminators only, raises an 'Empty statement.' error.
        /// </summary>
        public static ParsedStatement[] ParseAll(string text, ServiceContext context)
        {
            RowList<ParsedStatement> statements = new RowList<ParsedStatement>();
            ParsedStatement statement = SqlParser.TryParseKnown(text, context);
            if (statement != null)
            {
                statements.Add(statement);
            }
            else
            {
                CommandParser parser = null;
                if (context != null)
                {
                    parser = new CommandParser(text, context.GetParserOptions());
                }
                else
                {
                    parser = new CommandParser(text);
                }
                while (!parser.IsAtEnd())
                {
                    IFunctionNameSet token = parser.PeekToken();
                    if (token.IsTerminator())
                    {
                        if (parser.IsAtEnd())
                        {
                            break;
                        }
                        // A terminator between statements is consumed and skipped, so text such as
                        // 'a;;b' gives two statements.
                        parser.ReadToken();
                    }
                    else
                    {
                        statement = SqlParser.ParseStatement(parser, context);
                        if (statement == null)
                        {
                            continue;
                        }
                        statements.Add(statement);
                        if (statement.GetError() != null)
                        {
                            // The failed statement is kept as the last element, so callers can
                            // inspect its Error; text after it is not parsed.
                            break;
                        }
                    }
                }
                if (statements.GetCount() == 0)
                {
                    throw parser.CreateError(MessageFormatter.Format("Empty statement.", new object[0]));
                }
            }
            // The element type is passed so ToArray can build a ParsedStatement array from the
            // list.
            return statements.ToArray(typeof(ParsedStatement));
        }
    }
}
