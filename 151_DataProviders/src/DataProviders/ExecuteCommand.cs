/*
 * Wraps one parsed statement together with its source text, a CommandType tag and an error slot,
 * and provides the static entry points that turn SQL text into these wrappers. ParseOne and
 * ParseAll first try QueryParser.ParseSpecial. Otherwise they tokenize the text with the dialect's
 * SQL mode and call QueryParser.ParseStatement. The single-argument constructor derives the tag
 * from the statement's runtime type. Callers then read the statement through the As* accessors, or
 * call Normalize or NormalizeAndLog, which replace the held statement with the normalized one.
 */
using System;
using System.Data;
using System.Data.Common;
        
namespace DataProviders {
public sealed class ExecuteCommand: IObjectHolder {
	
	/// <summary>
	/// Used by ParseOne and ParseAll in place of an explicit dialect, and returned by
	/// GetDefaultContext.
	/// </summary>
	private static SqlDialect defaultDialect;
	
	private string source;
	
	private CommandParameters statement;
	
	/// <summary>
	/// Public and writable. GetObject copies this reference into the copy, and ParseAllWithContext
	/// stops at the first command where it is non-null.
	/// </summary>
	public Exception Error = null;
	
	/// <summary>
	/// Starts as the enum's zero value. The single-argument constructor always overwrites it.
	/// </summary>
	private CommandType kind = 0;
	
	/// <summary>
	/// Takes the kind as given, with no check that it agrees with the statement's type. In the code
	/// here this is the only way a command gets CommandType.Block.
	/// </summary>
	public ExecuteCommand(string source, CommandParameters  statement, CommandType kind): base() {
		this.statement = statement;
		this.source = source;
		this.kind = kind;
	}
	
	/// <summary>
	/// source stays null here, so GetSource returns null for wrappers built from a statement alone.
	/// </summary>
	public ExecuteCommand(CommandParameters  statement): base() {
		this.statement = statement;
		this.source = null;
		// The type tests run in order and the first match wins, so moving a test changes the
		// result for any statement that passes more than one check. A null statement passes none
		// and is tagged Other.
		if (statement is AliasedScope) 
		{
			this.kind = CommandType.Scope;
		} else {
			if (statement is QueryNode) 
			{
				this.kind = CommandType.Query;
			} else {
				if (statement is DropNode) 
				{
					this.kind = CommandType.Drop;
				} else {
					if (statement is AlterNode) 
					{
						this.kind = CommandType.Alter;
					} else {
						if (statement is TruncateNode) 
						{
							this.kind = CommandType.Truncate;
						} else {
							if (statement is ExecuteNode) 
							{
								this.kind = CommandType.Execute;
							} else {
								if (statement is MergeNode) 
								{
									this.kind = CommandType.Merge;
								} else {
									if (statement is GrantNode) 
									{
										this.kind = CommandType.Grant;
									} else {
										if (statement is RevokeNode) 
										{
											this.kind = CommandType.Revoke;
										} else {
											if (statement is UpdateNode) 
											{
												this.kind = CommandType.Update;
											} else {
												if (statement is ReturnNode) 
												{
													this.kind = CommandType.Return;
												} else {
													if (statement is ThrowNode) 
													{
														this.kind = CommandType.Throw;
													} else {
														if (statement is CommitNode) 
														{
															this.kind = CommandType.Commit;
														} else {
															if (statement is SavepointNode) 
															{
																this.kind = CommandType.Savepoint;
															} else {
																if (statement is CacheStatement) 
																{
																	this.kind = CommandType.Cache;
																} else {
																	if (statement is DeclareNode) 
																	{
																		this.kind = CommandType.Declare;
																	} else {
																		if (statement is SetNode) 
																		{
																			this.kind = CommandType.Set;
																		} else {
																			if (statement is RowSet) 
																			{
																				this.kind = CommandType.RowSet;
																			} else {
																				if (statement is DbObjectBase) 
																				{
																					this.kind = CommandType.DbObject;
																				} else {
																					if (statement is OpenNode) 
																					{
																						this.kind = CommandType.Open;
																					} else {
																						if (statement is CloseNode) 
																						{
																							this.kind = CommandType.Close;
																						} else {
																							if (statement is RollbackStatement) 
																							{
																								this.kind = CommandType.Rollback;
																							} else {
																								if (statement is ExplainNode) 
																								{
																									this.kind = CommandType.Explain;
																								} else {
																									if (statement is CommandWrapper) 
																									{
																										this.kind = CommandType.Wrapper;
																									} else {
																										if (statement is PrepareNode) 
																										{
																											this.kind = CommandType.Prepare;
																										} else {
																											if (statement is WithNode) 
																											{
																												this.kind = CommandType.With;
																											} else {
																												// Reached for null and for every type not tested
																												// above.
																												kind = CommandType.Other;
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
				}
			}
		}
	}
	
	/// <summary>
	/// May return null. The parse methods then build a reader without a SQL mode.
	/// </summary>
	public static SqlDialect GetDefaultContext() {
		SqlDialect  result = defaultDialect;
		return result;
	}
	
	public CommandParameters GetStatement() {
		CommandParameters  result = statement;
		return result;
	}
	
	public string GetSource() {
		string  result = source;
		return result as string;
	}
	
	public CommandType GetKind() {
		CommandType  result = kind;
		return result;
	}
	
	/// <summary>
	/// True only for the Set, Declare and Block kinds.
	/// </summary>
	public bool RequiresTerminator() {
		bool  result = kind == CommandType.Set || kind == CommandType.Declare || kind == CommandType.Block;
		return result;
	}
	
	public Exception GetError() {
		Exception  result = Error;
		return result as Exception;
	}
	
	/// <summary>
	/// Each As* method from here on is a plain "as" cast of the held statement. It returns null
	/// when the statement has a different type or is null, and never returns a converted copy.
	/// </summary>
	public QueryNode AsSelectBlock() {
		QueryNode  result = statement as QueryNode;
		return result;
	}
	
	public InsertNode AsUpdate() {
		InsertNode  result = statement as InsertNode;
		return result;
	}
	
	public DeleteNode AsDelete() {
		DeleteNode  result = statement as DeleteNode;
		return result;
	}
	
	public RowSet AsCallNode() {
		RowSet  result = statement as RowSet;
		return result;
	}
	
	public DbObjectBase AsFetch() {
		DbObjectBase  result = statement as DbObjectBase;
		return result;
	}
	
	public CloseNode AsClose() {
		CloseNode  result = statement as CloseNode;
		return result;
	}
	
	public RollbackStatement AsMerge() {
		RollbackStatement  result = statement as RollbackStatement;
		return result;
	}
	
	public OpenNode AsOpen() {
		OpenNode  result = statement as OpenNode;
		return result;
	}
	
	public DropNode AsDrop() {
		DropNode  result = statement as DropNode;
		return result;
	}
	
	public AlterNode AsAlter() {
		AlterNode  result = statement as AlterNode;
		return result;
	}
	
	public TruncateNode AsTruncate() {
		TruncateNode  result = statement as TruncateNode;
		return result;
	}
	
	public ExecuteNode AsExecute() {
		ExecuteNode  result = statement as ExecuteNode;
		return result;
	}
	
	public MergeNode AsGrant() {
		MergeNode  result = statement as MergeNode;
		return result;
	}
	
	public GrantNode AsRevoke() {
		GrantNode  result = statement as GrantNode;
		return result;
	}
	
	public UpdateNode AsCommit() {
		UpdateNode  result = statement as UpdateNode;
		return result;
	}
	
	public ReturnNode AsReturn() {
		ReturnNode  result = statement as ReturnNode;
		return result;
	}
	
	public ThrowNode AsThrow() {
		ThrowNode  result = statement as ThrowNode;
		return result;
	}
	
	public CacheStatement AsSavepoint() {
		CacheStatement  result = statement as CacheStatement;
		return result;
	}
	
	public DeclareNode AsDeclare() {
		DeclareNode  result = statement as DeclareNode;
		return result;
	}
	
	public SetNode AsSet() {
		SetNode  result = statement as SetNode;
		return result;
	}
	
	public CommitNode AsCase() {
		CommitNode  result = statement as CommitNode;
		return result;
	}
	
	public ExpressionStatement AsExpression() {
		ExpressionStatement  result = statement as ExpressionStatement;
		return result;
	}
	
	public SavepointNode AsWith() {
		SavepointNode  result = statement as SavepointNode;
		return result;
	}
	
	public ExplainNode AsExplain() {
		ExplainNode  result = statement as ExplainNode;
		return result;
	}
	
	public CommandWrapper AsShow() {
		CommandWrapper  result = statement as CommandWrapper;
		return result;
	}
	
	public IntoNode AsInto() {
		IntoNode  result = statement as IntoNode;
		return result;
	}
	
	public RevokeNode AsRevokeList() {
		RevokeNode  result = statement as RevokeNode;
		return result;
	}
	
	public PrepareNode AsPrepare() {
		PrepareNode  result = statement as PrepareNode;
		return result;
	}
	
	public ValuesNode AsValues() {
		ValuesNode  result = statement as ValuesNode;
		return result;
	}
	
	public object GetObject() {
		// The statement is cloned through its Clone override, so the copy can be normalized
		// without touching this command's statement. The source string is immutable and is shared.
		ExecuteCommand  copy = new ExecuteCommand(source as string, statement == null ? null : (CommandParameters)statement.Clone(), kind);
		// The exception object itself is shared, not copied.
		copy.Error = Error;
		object  result = copy;
		return result as object;
	}
	
	/// <summary>
	/// Normalization failures become info-level warnings instead of propagating. The one exception
	/// is a NotSupportedException2 whose message matches "Fatal error on normalization", which is
	/// rethrown.
	/// </summary>
	public static void NormalizeAndLog(ExecuteCommand command, ConnectionProperties  properties, NormalizeOptions  options) {
		try {
			command.Normalize(options, properties);
			// Reached only when Normalize succeeded, so the log shows the text of the replaced
			// statement.
			IErrorHandler  handler = properties.GetErrorHandler();
			if (handler !=  null) {
				handler.ReportError(2, LogLevel.Info, MessageFormatter.Format("Normalized query: [{0}]", new object[] { command.GetStatement().ToString() }), new object[0]);
			}
		} catch (NotSupportedException2 error) {
			if (KeywordValidator.AreEqual("Fatal error on normalization", error.GetErrorMessage())) {
				// The bare throw keeps the original stack trace.
				throw ;
			}
			if (properties !=  null) {
				IErrorHandler  handler = properties.GetErrorHandler();
				if (handler !=  null) {
					handler.ReportError(2, LogLevel.Info, MessageFormatter.Format("Warning: {0}", new object[] { KeywordValidator.GetMessage(error) }), new object[0]);
				}
			}
		} catch (Exception error) {
			// If properties is null, the GetErrorHandler call after Normalize throws
			// NullReferenceException. This handler catches it, finds properties null and drops it
			// without logging.
			if (properties !=  null) {
				IErrorHandler  handler = properties.GetErrorHandler();
				if (handler !=  null) {
					handler.ReportError(2, LogLevel.Info, MessageFormatter.Format("Warning: {0}", new object[] { KeywordValidator.GetMessage(error) }), new object[0]);
				}
			}
		}
	}
	
	public void Normalize(NormalizeOptions  options, ConnectionProperties  properties) {
		// A fresh visitor is created for each call, so no error state carries over between calls.
		NormalizeVisitor  visitor = new NormalizeVisitor();
		// The statement is replaced before the error check. When the visitor reports an error, the
		// command already holds whatever the visitor returned, and the error is thrown afterwards.
		statement = visitor.Normalize(options, this.statement, properties);
		if (visitor.GetError() !=  null) {
			throw visitor.GetError();
		}
	}
	
	public static ExecuteCommand ParseOne(string text) {
		// The static defaultDialect is used as the dialect.
		ExecuteCommand  result = ExecuteCommand.ParseOneWithContext(text, ExecuteCommand.defaultDialect);
		return result;
	}
	
	public static ExecuteCommand ParseOneWithContext(string text, SqlDialect  dialect) {
		// ParseSpecial gets the first chance, and any non-null result is returned without
		// tokenizing.
		ExecuteCommand  command = QueryParser.ParseSpecial(text, dialect);
		if (command !=  null) {
			return command;
		} else {
			TokenReader  reader = null;
			if (dialect !=  null) {
				// With a dialect the reader uses that dialect's SQL mode. Without one, the
				// reader's own default applies.
				reader = new TokenReader(text, dialect.GetSqlMode());
			} else {
				reader = new TokenReader(text);
			}
			// Only one statement is parsed, and any text after it is not examined here.
			command = QueryParser.ParseStatement(reader, dialect);
			return command;
		}
	}
	
	public static ExecuteCommand[] ParseAll(string text) {
		// Same as ParseOne: the static defaultDialect stands in for the dialect.
		ExecuteCommand[] result = ExecuteCommand.ParseAllWithContext(text, ExecuteCommand.defaultDialect);
		return result;
	}
	
	public static ExecuteCommand[] ParseAllWithContext(string text, SqlDialect  dialect) {
		ItemList<ExecuteCommand> commands = new ItemList<ExecuteCommand>();
		// A match here yields exactly one command and skips both the tokenizing loop and the
		// empty-input check.
		ExecuteCommand  command = QueryParser.ParseSpecial(text, dialect);
		TokenReader  reader;
		if (command !=  null) {
			commands.Add(command);
		} else {
			reader = null;
			if (dialect !=  null) {
				reader = new TokenReader(text, dialect.GetSqlMode());
			} else {
				reader = new TokenReader(text);
			}
			// The loop keeps running as long as HasNext() returns false.
			while (!reader.HasNext()) {
				Token  token = reader.PeekToken();
				// A non-empty token starts a new statement. Empty tokens are handled in the else
				// branch.
				if (!token.IsEmpty()) {
					command = QueryParser.ParseStatement(reader, dialect);
					// A null result adds nothing and goes straight back to the loop test.
					if (command ==  null) {
						continue;
					}
					commands.Add(command);
					// Parsing stops at the first command carrying an Error. That command becomes
					// the last element of the result, and the text after it is not parsed.
					if (command.GetError() !=  null) {
						break;
					}
				} else {
					// An empty token ends the loop once HasNext() is true. Otherwise it is
					// consumed so the loop moves forward.
					if (reader.HasNext()) {
						break;
					}
					reader.ReadToken();
				}
			}
			// Text that yields no command, such as text producing only empty tokens, raises "Empty
			// statement." through the reader.
			if (commands.CountItems() == 0) {
				throw reader.CreateError(MessageFormatter.Format("Empty statement.", new object[0]));
			}
		}
		// Commands appear in the array in the order their statements were parsed from the text.
		ExecuteCommand[] result = commands.ToTypedArray(typeof(ExecuteCommand));
		return result;
	}
}

}
