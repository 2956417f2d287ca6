/*
 * Wraps one parsed SQL statement: its text, root node, statement kind and any parse error. The
 * static Parse methods try NodeParser's quick path first and fall back to a token reader, for one
 * statement or for a sequence. TryNormalize then runs a normalization pass that can replace the
 * node. The typed accessors cast the node without checking its kind, and GetValue produces a copy
 * with a copied node.
 */
using System;

namespace QueryEngine
{
	internal sealed class SqlText : IValueSource
	{
		#region statics

		/// <summary>
		/// Read by ParseOne and ParseAll; when it is null, parsing uses a token reader without a
		/// dialect escape character.
		/// </summary>
		private static SqlDialect2 defaultDialect;

		public static SqlDialect2 GetDefaultOptions()
		{
			return defaultDialect;
		}

		#endregion

		#region fields
		private string text;
		private IQueryNode	node;

		/// <summary>
		/// Public and settable; GetValue copies this reference into copies rather than cloning the
		/// exception.
		/// </summary>
		public System.Exception	Error = null;

		private NodeKind	kind = default(NodeKind);

		#endregion

		#region constructor

		public SqlText(string statementText, IQueryNode statementNode, NodeKind	statementKind)
		{
			node = statementNode;
			text = statementText;

			kind = statementKind;
		}

		/// <summary>
		/// Kind is chosen by the first type test the node passes, so a type tested earlier wins
		/// over any later test the same node also satisfies; a node that matches none, or a null
		/// node, gets EUNKNOWN. Text is left null here.
		/// </summary>
		public SqlText(IQueryNode statementNode)
		{
			node = statementNode;

			text = null;

			if(statementNode is NamedQueryBlock)
				kind = NodeKind.DDL_SELECT_STATEMENT;
			else if(statementNode is ColumnSource)
				kind = NodeKind.DML_SELECT_STATEMENT;
			else if(statementNode is DeleteStatement2)
				kind = NodeKind.DML_INSERT_STATEMENT;
			else if(statementNode is InsertStatement)
				kind = NodeKind.DML_DELETE_STATEMENT;
			else if(statementNode is UpsertStatement2)
				kind = NodeKind.DML_UPDATE_STATEMENT;
			else if(statementNode is UpdateStatement2)
				kind = NodeKind.DML_DECLARE_STATEMENT;
			else if(statementNode is MergeStatement2)
				kind = NodeKind.DML_SET_STATEMENT;
			else if(statementNode is FromClause)
				kind = NodeKind.DDL_CREATE_STATEMENT;
			else if(statementNode is CheckTableStatement)
				kind = NodeKind.DDL_ALTER_STATEMENT;
			else if(statementNode is GroupClause)
				kind = NodeKind.DDL_DROP_STATEMENT;
			else if(statementNode is QueryStatement)
				kind = NodeKind.DDL_CREATEVIEW_STATEMENT;
			else if(statementNode is SelectStatement2)
				kind = NodeKind.DML_DROPVIEW_STATEMENT;
			else if(statementNode is NameStatement)
				kind = NodeKind.DDL_COMMENT_STATEMENT;
			else if(statementNode is IdentifierStatement)
				kind = NodeKind.DDL_BASIC_SET_STATEMENT;
			else if(statementNode is ConnectionClause)
				kind = NodeKind.DML_GRANT_STATEMENT;
			else if(statementNode is ProcedureCall)
				kind = NodeKind.DML_REVOKE_STATEMENT;
			else if(statementNode is CallStatement)
				kind = NodeKind.DDL_TRUNCATE_STATEMENT;
			else if(statementNode is CreateTableStatement2)
				kind = NodeKind.DML_SHOW_STATEMENT;
			else if(statementNode is DropStatement)
				kind = NodeKind.DML_CREATE_DATABASE_FROMFILE_STATEMENT;
			else if(statementNode is SqlCommitStatement)
				kind = NodeKind.DML_CREATE_DATABASE_FROMODBC_STATEMENT;
			else if(statementNode is IdentifierNode)
				kind = NodeKind.DML_DISCONNECT_STATEMENT;
			else if(statementNode is AlterTableStatement2)
				kind = NodeKind.DML_EXECUTE_IMMEDIATE_STATEMENT;
			else if(statementNode is UseStatement)
				kind = NodeKind.DDL_CALL_STATEMENT;
			else if(statementNode is CopyStatement)
				kind = NodeKind.DML_TRANSACTION_STATEMENT;
			else
				kind = NodeKind.EUNKNOWN;
		}

		#endregion

		#region properties

		public IQueryNode	GetNode()
		{
			return node;
		}

		public string	GetText()
		{
			return text;
		}

		public NodeKind	GetKind()
		{
			return kind;
		}
		public bool	IsErrorKind()
		{
			// Only these three kinds count; every other kind, including EUNKNOWN, gives false.
			return	NodeKind.DDL_TRUNCATE_STATEMENT == kind ||
				NodeKind.DML_REVOKE_STATEMENT == kind ||
				NodeKind.DML_REPLACE_STATEMENT == kind;
		}
		#endregion

		public System.Exception	GetError()
		{
			return this.Error;
		}

		/// <summary>
		/// Each As accessor returns the node cast to its return type with the as operator, giving
		/// null when the node is null or of another type.
		/// </summary>
		public ColumnSource	AsQueryBlock()
		{
			return	node as ColumnSource;
		}
		public NamedQueryBlock	AsTableNode()
		{
			return	node as NamedQueryBlock;
		}
		public CreateTableStatement2	AsAliasNode()
		{
			return	node as CreateTableStatement2;
		}
		public CreateViewStatement	AsIndexRef()
		{
			return	node as CreateViewStatement;
		}
		public SqlCommitStatement	AsLikeExpr()
		{
			return	node as SqlCommitStatement;
		}
		public DropStatement	AsBetweenExpr()
		{
			return	node as DropStatement;
		}
		public DeleteStatement2	AsColumnRef()
		{
			return	node as DeleteStatement2;
		}
		public InsertStatement	AsLiteral()
		{
			return	node as InsertStatement;
		}
		public UpsertStatement2	AsUnaryExpr()
		{
			return	node as UpsertStatement2;
		}
		public UpdateStatement2	AsInClause()
		{
			return	node as UpdateStatement2;
		}
		public MergeStatement2	AsStarNode()
		{
			return	node as MergeStatement2;
		}
		public FromClause	AsFromClause()
		{
			return	node as FromClause;
		}
		public GroupClause	AsGroupClause()
		{
			return	node as GroupClause;
		}
		public QueryStatement	AsOrderClause()
		{
			return	node as QueryStatement;
		}
		public SelectStatement2	AsHavingClause()
		{
			return	node as SelectStatement2;
		}
		public ConnectionClause	AsUnionClause()
		{
			return	node as ConnectionClause;
		}
		public ProcedureCall	AsCaseExpr()
		{
			return	node as ProcedureCall;
		}
		public CallStatement	AsFunctionNode()
		{
			return	node as CallStatement;
		}
		public NameStatement	AsLimitClause()
		{
			return	node as NameStatement;
		}

		public AliasedStatement	AsCastExpr()
		{
			return node as AliasedStatement;
		}

		public IdentifierStatement	AsJoinClause()
		{
			return	node as IdentifierStatement;
		}
		public IdentifierNode	AsIsNullExpr()
		{
			return	node as IdentifierNode;
		}
		public AlterTableStatement2	AsExistsExpr()
		{
			return	node as AlterTableStatement2;
		}
		public ViewStatement	AsValueExpr()
		{
			return node as ViewStatement;
		}
		public CheckTableStatement	AsWhereClause()
		{
			return	node as CheckTableStatement;
		}
		public UseStatement	AsSubqueryExpr()
		{
			return	node as UseStatement;
		}
		public object	GetValue()
		{
			// The node is duplicated through its own GetValue, while text and kind are copied as
			// they are; a null node stays null.
			SqlText	copy = new SqlText(	this.text,
									(this.node == null ? null : (IQueryNode)this.node.GetValue()),
									this.kind
								 );

			copy.Error	=	this.Error;

			object	result = copy;

			return	result;
		}

		#region static methods

		public static void	TryNormalize(SqlText	statement, AdapterOptions	options, Context context, Configuration	configuration)
		{
			// Failures are split three ways. A SinkException whose code matches the fatal
			// normalization code is logged as a warning and swallowed, other SinkExceptions
			// propagate, and any other exception is logged in detail and swallowed.
			try
			{
				#region normalize the statement.

				statement.RunNormalizer(configuration, context);

				#endregion
			}
			catch(SinkException	ex)
			{
				// Only this code is downgraded to a warning; with no log sink, the warning is
				// dropped silently.
				if(!StringUtil.IsMatch("Fatal error on normalization", ex.GetCode()))
					throw;

				ILogSink	logSink = options.GetLogSink();
				if(null != logSink)
					logSink.LogText(2, "", ErrorFactory2.Format("Warning: {0}", StringUtil.GetMessage(ex)));
			}
			catch(Exception	ex)
			{
				ILogSink	logSink = options.GetLogSink();
				if(null != logSink)
					logSink.LogDetail(2, "[ |Q-Id]\t[EXEC|Normlz] ", ErrorFactory2.Format("Warning: {0}", StringUtil.GetMessage(ex)), "EXEC", "Normlz");
			}
		}

		public void	RunNormalizer(Configuration	configuration, Context context)
		{
			NormalizationPass2	pass = new NormalizationPass2();
			// The node is replaced before the error check, so when the pass reports an error the
			// statement already holds the pass's output.
			this.node = pass.Normalize(configuration, this.node, context);
			if(null != pass.GetError())
				throw	pass.GetError();
		}

		public static SqlText	ParseOne(string sql)
		{
			return	SqlText.ParseWithOptions(sql, defaultDialect);
		}
		public static SqlText	ParseWithOptions(string sql, SqlDialect2	dialect)
		{
			// A statement from the quick path is returned as it is, and the token reader is never
			// built.
			SqlText	statement = NodeParser.TryParseQuick(sql, dialect);
			if(null != statement)
				return statement;

			TokenReader	reader = null;

			if(null != dialect)
				reader = new TokenReader(sql, dialect.EscapeChar());
			else
				reader = new TokenReader(sql);

			statement = NodeParser.ParseStatement(reader, dialect);

			return	statement;
		}

		public static SqlText[]	ParseAll(string sql)
		{
			return	SqlText.ParseAllWithOptions(sql, defaultDialect);
		}
		public static SqlText[]	ParseAllWithOptions(string sql, SqlDialect2 dialect)
		{
			TypedList<SqlText> statements = new TypedList<SqlText>();

			// A quick-path hit yields a one-element array; the empty-statement check below applies
			// only to the reader path.
			SqlText	statement = NodeParser.TryParseQuick(sql, dialect);
			if(null != statement)
				statements.Add(statement);
			else
			{
				TokenReader	reader = null;

				if(null != dialect)
					reader = new TokenReader(sql, dialect.EscapeChar());
				else
					reader = new TokenReader(sql);

				while(!reader.HasMoreTokens())
				{
					SqlToken	token = reader.PeekToken();
					// An empty token either ends the loop or is consumed and skipped, so it never
					// starts a statement.
					if(token.IsEmpty())
					{
						if(reader.HasMoreTokens())
							break;

						reader.ReadToken();
						continue;
					}

					statement = NodeParser.ParseStatement(reader, dialect);
					// A null parse result adds nothing, and parsing continues.
					if(null == statement)
						continue;

					statements.Add(statement);

					// The first statement carrying an error is still added, but parsing stops
					// after it, so later statements are not returned.
					if(null != statement.GetError())
						break;
				}

				// Text that yields no statement at all raises an error from the reader rather than
				// returning an empty array.
				if(0 == statements.CountItems())
					throw	reader.CreateError(ErrorFactory2.Format("Empty statement."));
			}

			SqlText[]	result = statements.ToTypedArray(typeof(SqlText));

			return	result;
		}

		#endregion
	}
}
