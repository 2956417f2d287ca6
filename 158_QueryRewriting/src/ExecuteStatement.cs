namespace QueryRewriting
{
	/// 
	/// The base class for all statements that must execute a stored procedure.
	/// 
	public class ExecuteStatement : DbObject
	{
		/// 
		/// The calling arguments list.
		/// 
		private ColumnCollection<NamedReference> arguments;

		/// 
		/// Parses a procedure call.
		/// 
		/// @param parser the parser to use for retrieving the stored procedure
		/// @param dialect the dialect
		/// 
		public ExecuteStatement(CommandTextSource parser, SqlDialect dialect) : base(dialect)
		{
			// Consumes the EXEC keyword the caller has already peeked at.
			parser.t();
			ParseProcedureName(parser);
			// Retrieve any calling parameters...
			ParseArguments(parser);
		}

		/// 
		/// Creates an exec statement for a known procedure and its parameters.
		/// 
		/// @param procedure the procedure to execute
		/// @param parameters the parameters of the procedure
		/// @param dialect the dialect
		/// 
		public ExecuteStatement(MappingSpec procedure, ColumnCollection<NamedReference> parameters, SqlDialect dialect) : base(dialect)
		{
			arguments = parameters;
			objectIdentifier = procedure;
			objectName = procedure.M();
		}

		/// 
		/// Instantiates a new procedure caller.
		/// 
		/// @param dialect The dialect to use
		/// 
		public ExecuteStatement(SqlDialect dialect) : base(dialect)
		{
		}


		public override void Accept(ISchemaVisitor visitor)
		{
			objectIdentifier.Accept(visitor);
		}

		/// <summary>
		/// Parsed arguments stand in for definition columns; with none, the base columns are used.
		/// </summary>
		public override ColumnCollection<NamedReference> GetDefinitionColumns()
		{
			if (arguments != null)
			{
				return arguments;
			}
			return base.GetDefinitionColumns();
		}

		/// 
		/// @return deep clone of this object
		/// 
		public override object Clone()
		{
			ExecuteStatement l = new ExecuteStatement(null);
			l.CopyFrom(this);
			return l;
		}

		/// 
		/// @param original the original object
		/// 
		protected override void CopyFrom(DbObject original)
		{
			base.CopyFrom(original);
			ExecuteStatement orig = (ExecuteStatement) original;
			arguments = (orig.arguments == null) ? null : ((ColumnCollection<NamedReference>) orig.arguments.Clone());
		}

		/// 
		/// Parses the name of the procedure to be executed.
		/// 
		protected void ParseProcedureName(CommandTextSource parser)
		{
			MappingSpec resolver;
			resolver = QueryParser.Kj(parser, context);

			// Must have found something
			if (StringUtil.uu(resolver.M()))
			{
				throw parser.v(ErrorFactory2.j("Expected stored procedure name but statement ended prematurely."));
			}
			// Otherwise, pick up the procedure that we just parsed.
			objectName = resolver.M();
			objectIdentifier = MappingSpec.j(resolver.j(), resolver.L(), objectName).v();
		}

		/// 
		/// Note: this only parses the parameters themselves--the procedure name is
		/// parsed elsewhere.
		/// 
		protected void ParseArguments(CommandTextSource parser)
		{
			SqlToken rec;
			SchemaNode left;
			SchemaNode token;

			// Some procedures may be argument-less SPs.
			if (parser.RK())
			{
				return;
			}
			// If the statement ends here, just gobble the last token.
			if (parser.N().N())
			{
				parser.t();
				return;
			}

			// Each argument is either "name = value" or a bare value. When no '=' follows, the
			// first token becomes the value and the name is dropped, e.g. "@p = 5" keeps name @p
			// with value 5 while "5" has no name.
			arguments = new ColumnCollection<NamedReference>();
			for (; parser.RK() == false; )
			{
				 left = null;
				 token = null;
				 rec = parser.N();
				if (rec.E == TokenKind.QUERY_PARAM)
				{
					if (rec.x("?"))
					{
						left = QueryParser.P(parser, this);
						token = ParseParameterValue(parser);
						if (token == null)
						{
							token = left;
							left = null;
						}
					}
					else
					{
						left = new RowMatch(rec.K);
						parser.t();
						token = ParseParameterValue(parser);
						if (token == null)
						{
							// A bare parameter is also recorded among the statement's expressions.
							expressions.Add((RowMatch) left);
							token = left;
							left = null;
						}
					}
				}
				else if (rec.E == TokenKind.STRING_LITERAL || rec.E == TokenKind.IDENTIFIER)
				{
					left = new RowMatch(rec.K);
					string sid = rec.K;
					parser.t();
					token = ParseParameterValue(parser);
					if (token == null)
					{
						// A bare identifier or string is taken as a string literal holding its
						// text.
						token = new RowMatch(null, new LiteralValue(LiteralKind.STRING, sid));
						expressions.Add((RowMatch) token);
						left = null;
					}
				}
				else
				{
					if (rec.E == TokenKind.DATE)
					{
						token = new RowMatch(LiteralKind.DATE, rec.K);
					}
					else if (rec.E == TokenKind.NUMBER)
					{
						token = new RowMatch(LiteralKind.NUMBER, rec.K);
					}
					else if (rec.E == TokenKind.NULL)
					{
						token = new RowMatch(LiteralValue.k());
					}
					else
					{
						token = new RowMatch(LiteralKind.STRING, rec.K);
					}

					expressions.Add((RowMatch) token);
					parser.t();
				}
				NamedExpression param = new NamedExpression(left != null ? ((RowMatch) left).q() : null, token);
				arguments.Add(param);
				// Done, if there is another token, then repeat.
				rec = parser.N();
				// Arguments are comma separated; any other token ends the list without being
				// consumed.
				if (rec.x(","))
				{
					parser.t();
				}
				else
				{
					break;
				}
			}
		}

		/// <summary>
		/// Returns null, consuming nothing, when the next token is not '='; otherwise consumes '='
		/// and the value.
		/// </summary>
		private SchemaNode ParseParameterValue(CommandTextSource parser)
		{
			SqlToken rec = parser.N();
			SchemaNode token = null;

			if (rec.x("="))
			{
				parser.t();
				rec = parser.N();
				if (rec.B())
				{
					token = QueryParser.P(parser, this);
				}
				else if (rec.E == TokenKind.DATE)
				{
					token = new RowMatch(LiteralKind.DATE, rec.K);
					parser.t();
				}
				else if (rec.E == TokenKind.NULL)
				{
					token = new RowMatch(LiteralValue.k());
					parser.t();
				}
				else if (rec.E == TokenKind.NUMBER)
				{
					token = new RowMatch(LiteralKind.NUMBER, rec.K);
					parser.t();
				}
				else
				{
					token = new RowMatch(LiteralKind.STRING, rec.K);
					parser.t();
				}
			}
			return token;
		}
	}
}
