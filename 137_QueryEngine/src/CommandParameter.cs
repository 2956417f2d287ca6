/*
 * Wraps one parsed SQL statement: its root node, its source text, its OperationType and the last
 * error. The static Parse methods build instances through SqlParser, trying SqlParser.d on the
 * whole string first and falling back to a SqlText-driven parse; the root-only constructor infers
 * the type from the root's runtime class instead. The As accessors give typed views of the same
 * root, and ApplyNormalization replaces that root in place, so a view taken earlier may point at a
 * node this object no longer holds.
 */
using System;

namespace QueryEngine
{
	/// <summary>SQL statement representation.</summary>
	/// <remarks>SQL statement representation.</remarks>
	internal sealed class CommandParameter : ValueBase
	{
		public CommandParameter(string stmt, DbObject root, OperationType type)
		{
			statementRoot = root;
			statementText = stmt;
			statementType = type;
		}

		/// <summary>
		/// Text stays null here. The type comes from the first class test that matches, in this
		/// order, so a root deriving from two listed classes gets the earlier branch's type, and a
		/// null root or an unlisted class falls through to stmtUNKNOWN.
		/// </summary>
		public CommandParameter(DbObject root)
		{
			statementRoot = root;
			statementText = null;
			// try to determine statement type
			if (root is SimpleSelect)
			{
				statementType = OperationType.stmtSELECT;
			}
			else if (root is ColumnSet)
			{
				statementType = OperationType.stmtCREATE_TABLE;
			}
			else if (root is DeleteSelect)
			{
				statementType = OperationType.stmtCREATE_DATABASE;
			}
			else if (root is InsertSelect)
			{
				statementType = OperationType.stmtCREATE_FILE_TABLE;
			}
			else if (root is UpsertSelect)
			{
				statementType = OperationType.stmtCREATE_INDEX;
			}
			else if (root is DeleteStatement2)
			{
				statementType = OperationType.stmtCREATE_FUNCTION;
			}
			else if (root is GroupClause)
			{
				statementType = OperationType.stmtCREATE_TRIGGER;
			}
			else if (root is JoinClause2)
			{
				statementType = OperationType.stmtALTER_TABLE;
			}
			else if (root is WhereClause)
			{
				statementType = OperationType.stmtALTER_DATABASE;
			}
			else if (root is QueryPlan)
			{
				statementType = OperationType.stmtALTER_FILE_TABLE;
			}
			else if (root is UnionClause)
			{
				statementType = OperationType.stmtALTER_SCHEMA;
			}
			else if (root is HavingClause)
			{
				statementType = OperationType.stmtALTER_VIEW;
			}
			else if (root is TopClause)
			{
				statementType = OperationType.stmtDROP_SCHEMA;
			}
			else if (root is ValuesClause)
			{
				statementType = OperationType.stmtDROP_VIEW;
			}
			else if (root is CacheOption)
			{
				statementType = OperationType.stmtDROP_DATABASE;
			}
			else if (root is ProcedureCallStatement)
			{
				statementType = OperationType.stmtDROP_TABLE;
			}
			else if (root is ProcedureCallNode)
			{
				statementType = OperationType.stmtDROP_FILE_TABLE;
			}
			else if (root is TableIdentifier)
			{
				statementType = OperationType.stmtEXEC;
			}
			else if (root is AliasNode)
			{
				statementType = OperationType.stmtCOMPILE;
			}
			else if (root is DropTableCommand)
			{
				statementType = OperationType.stmtBATCH;
			}
			else if (root is CommitStatement)
			{
				statementType = OperationType.stmtBACKUP;
			}
			else if (root is NamedTable)
			{
				statementType = OperationType.stmtCREATE_CONNECTION;
			}
			else if (root is ColumnAlteration)
			{
				statementType = OperationType.stmtALTER_CONNECTION;
			}
			else if (root is FunctionNode)
			{
				statementType = OperationType.stmtDROP_INDEX;
			}
			else if (root is CopyFromStatement)
			{
				statementType = OperationType.stmtDML;
			}
			else
			{
				statementType = OperationType.stmtUNKNOWN;
			}
		}

		/// <summary>Returns library options.</summary>
		/// <remarks>Returns library options.</remarks>
		public static EmptyDialect GetContext()
		{
			return defaultContext;
		}

		/// <summary> Gets the statement root node. </summary>
		/// <remarks> Use root node to iterate over SQL statement.</remarks>
		/// <remarks> Gets the statement root node. </remarks>
		public DbObject GetNode()
		{
			return statementRoot;
		}

		/// <summary> Gets the SQL statement string. </summary>
		/// <remarks> Gets the SQL statement string. </remarks>
		public string GetText()
		{
			return statementText;
		}

		/// <summary>Gets the SQL statement type.</summary>
		/// <remarks>Gets the SQL statement type.</remarks>
		public OperationType GetState()
		{
			return statementType;
		}

		/// <summary>Returns TRUE for statements generating result set.</summary>
		/// <remarks>Returns TRUE for statements generating result set.</remarks>
		public bool IsIncomplete()
		{
			// Only these three types count; for example a root inferred as ProcedureCallStatement
			// (stmtDROP_TABLE) returns true, while a SimpleSelect root returns false.
			return statementType == OperationType.stmtDROP_FILE_TABLE || statementType == OperationType.stmtDROP_TABLE || statementType == OperationType.stmtCALL;
		}

		/// <summary>Returns last execution error caused by the statement.</summary>
		/// <remarks>Returns last execution error caused by the statement.</remarks>
		public Exception GetError()
		{
			return Error;
		}

		/// <summary>
		/// A null result from any As accessor means the root is of another class; the stored
		/// statementType is not consulted.
		/// </summary>
		public ColumnSet AsQueryBlock()
		{
			return statementRoot as ColumnSet;
		}

		public TableIdentifier AsFromClause()
		{
			return statementRoot as TableIdentifier;
		}

		public AliasNode AsAliasNode()
		{
			return statementRoot as AliasNode;
		}

		public CommitStatement AsSubquery()
		{
			return statementRoot as CommitStatement;
		}

		public DropTableCommand AsTableNode()
		{
			return statementRoot as DropTableCommand;
		}

		public DeleteSelect AsInsertNode()
		{
			return statementRoot as DeleteSelect;
		}

		public InsertSelect AsUpdateNode()
		{
			return statementRoot as InsertSelect;
		}

		public UpsertSelect AsDeleteNode()
		{
			return statementRoot as UpsertSelect;
		}

		public DeleteStatement2 AsMergeNode()
		{
			return statementRoot as DeleteStatement2;
		}

		public GroupClause AsGroupClause()
		{
			return statementRoot as GroupClause;
		}

		public JoinClause2 AsJoinClause()
		{
			return statementRoot as JoinClause2;
		}

		public QueryPlan AsOrderClause()
		{
			return statementRoot as QueryPlan;
		}

		public UnionClause AsUnionClause()
		{
			return statementRoot as UnionClause;
		}

		public HavingClause AsHavingClause()
		{
			return statementRoot as HavingClause;
		}

		public CacheOption AsCacheOption()
		{
			return statementRoot as CacheOption;
		}

		public ProcedureCallStatement AsIndexNode()
		{
			return statementRoot as ProcedureCallStatement;
		}

		public ProcedureCallNode AsColumnNode()
		{
			return statementRoot as ProcedureCallNode;
		}

		public TopClause AsTopClause()
		{
			return statementRoot as TopClause;
		}

		public LiteralNode AsLiteralNode()
		{
			return statementRoot as LiteralNode;
		}

		public ValuesClause AsValuesClause()
		{
			return statementRoot as ValuesClause;
		}

		public NamedTable AsNameNode()
		{
			return statementRoot as NamedTable;
		}

		public ColumnAlteration AsExpressionNode()
		{
			return statementRoot as ColumnAlteration;
		}

		public ParameterNode AsParameterNode()
		{
			return statementRoot as ParameterNode;
		}

		public WhereClause AsWhereClause()
		{
			return statementRoot as WhereClause;
		}

		public FunctionNode AsFunctionNode()
		{
			return statementRoot as FunctionNode;
		}

		public object Clone()
		{
			// The root is cloned through its own Clone while the Error object is shared by
			// reference; the stored type is copied, not re-inferred.
			CommandParameter obj = new CommandParameter(statementText, (statementRoot == null) ? null : ((DbObject)statementRoot.Clone()), statementType);
			obj.Error = Error;
			return obj;
		}

		public CommandParameter CloneWithoutText()
		{
			CommandParameter obj = (CommandParameter)Clone();
			// Clearing the text after the clone leaves root, type and error as Clone set them.
			obj.statementText = null;
			return obj;
		}

		public static void NormalizeStatement(CommandParameter stmt, IResultSource ctx, IConnectionSource query, ColumnFilter2 reply)
		{
			// Normalization failures are reported as level-2 warnings through the context's logger
			// and do not propagate; the only rethrow is a CdcException for which StringUtil.Ay,
			// given the fatal-normalization text and the exception's x value, returns true.
			try
			{
				stmt.ApplyNormalization(reply, query);
			}
			catch (CdcException ex)
			{
				if (StringUtil.Ay("Fatal error on normalization", ex.x()))
				{
					throw;
				}
				// With no logger the warning is dropped.
				ILogSink2 logger = ctx.GetLogger();
				if (logger != null)
				{
					logger.WriteLine(2, "", ExceptionFactory3.H("Warning: {0}", new object[]
					{
						StringUtil.jE(ex)
					}));
				}
			}
			catch (Exception ex2)
			{
				ILogSink2 logger2 = ctx.GetLogger();
				if (logger2 != null)
				{
					// Non-CdcException failures go through WriteEntry with the EXEC and Normlz
					// tags, unlike the plain WriteLine used above.
					logger2.WriteEntry(2, "[ |Q-Id]\t[EXEC|Normlz] ", ExceptionFactory3.H("Warning: {0}", new object[]
					{
						StringUtil.jE(ex2)
					}), "EXEC", "Normlz");
				}
			}
		}

		public void ApplyNormalization(ColumnFilter2 details, IConnectionSource mod)
		{
			// A new Normalizer instance is built on each call and is not reused.
			Normalizer norm = new Normalizer();
			// The root is replaced before the check below, so when U returns a value to throw,
			// statementRoot already holds iJ's result; if iJ itself throws, the old root is kept.
			statementRoot = norm.iJ(details, statementRoot, mod);
			if (norm.U() != null)
			{
				throw norm.U();
			}
		}

		/// <summary>Parse statement from string.</summary>
		/// <remarks>Parse statement from string.</remarks>
		public static CommandParameter Parse(string str)
		{
			return CommandParameter.ParseWithContext(str, defaultContext);
		}

		/// <summary>Parse statement from string.</summary>
		/// <remarks>Parse statement from string.</remarks>
		public static CommandParameter ParseWithContext(string str, EmptyDialect options)
		{
			// A non-null result from SqlParser.d is returned as is, and the lexer is built only
			// when it returns null.
			CommandParameter stmt = SqlParser.d(str, options);
			if (stmt != null)
			{
				return stmt;
			}
			SqlText lexer = null;
			// Null options are allowed and select the SqlText constructor that takes no value from
			// V.
			if (options != null)
			{
				lexer = new SqlText(str, options.V());
			}
			else
			{
				lexer = new SqlText(str);
			}
			stmt = SqlParser.j(lexer, options);
			return stmt;
		}

		/// <summary>Parses list of statements from string.</summary>
		/// <remarks>Parses list of statements from string.</remarks>
		public static CommandParameter[] ParseAll(string str)
		{
			return CommandParameter.ParseAllWithContext(str, defaultContext);
		}

		/// <summary>Parses list of statements from string.</summary>
		/// <remarks>Parses list of statements from string.</remarks>
		public static CommandParameter[] ParseAllWithContext(string str, EmptyDialect options)
		{
			ItemList<CommandParameter> stmts = new ItemList<CommandParameter>();
			// As in ParseWithContext, a non-null result from SqlParser.d yields a single-element
			// array and the lexer loop is skipped.
			CommandParameter stmt = SqlParser.d(str, options);
			if (stmt != null)
			{
				stmts.Add(stmt);
			}
			else
			{
				SqlText lexer = null;
				if (options != null)
				{
					lexer = new SqlText(str, options.V());
				}
				else
				{
					lexer = new SqlText(str);
				}
				while (!lexer.Y())
				{
					ParameterToken tok = lexer.M();
					// Tokens for which A is true are stepped over between statements; when Y then
					// reports true, the loop stops instead of calling R.
					if (tok.A())
					{
						if (lexer.Y())
						{
							break;
						}
						lexer.R();
					}
					else
					{
						stmt = SqlParser.j(lexer, options);
						// A null parse result is not added to the list.
						if (stmt == null)
						{
							continue;
						}
						stmts.Add(stmt);
						// Parsing stops at the first statement carrying an error; that statement
						// is still included, as the last element of the result.
						if (stmt.GetError() != null)
						{
							break;
						}
					}
				}
				// Input that yields no statements, such as one whose every token is skipped above,
				// throws the Empty statement error through W.
				if (stmts.CountItems() == 0)
				{
					throw lexer.W(ExceptionFactory3.H("Empty statement.", new object[0]));
				}
			}
			return stmts.ToArrayOf(typeof(CommandParameter));
		}

		private static EmptyDialect defaultContext;

		private string statementText;

		private DbObject statementRoot;

		/// <summary>
		/// Public and mutable; Clone copies this reference, so a clone and its source share one
		/// exception object until either field is reassigned.
		/// </summary>
		public Exception Error = null;

		private OperationType statementType = OperationType.stmtNONE;
	}
}
