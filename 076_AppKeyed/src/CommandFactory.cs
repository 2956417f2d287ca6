/*
 * Turns the token returned by parser.u() into a Statement subclass by checking, in order, an "@"
 * prefix, the SHOW, DESCRIBE or DESC, SET, USE and HELP keywords, a "!" operator, and finally the
 * transaction keywords. GetInstance hands out one lazily created shared factory, and the schema,
 * execution and text methods all return null.
 */
using System;

namespace App.Keyed
{
	internal class CommandFactory : IStatementFactory {
		
		private static CommandFactory instance;
		
		public static IStatementFactory GetInstance() {
IStatementFactory factory=null;
			if(instance==null){
				instance = new CommandFactory();
			}
			factory = instance;
			return factory;
		}
		
		public SchemaInfo GetSchemaInfo() {
			return null;
		}
		
		public Statement CreateStatement(SqlParser parser) {
			Statement statement = null;
			Token token = parser.u();
			Statement created;

			if (token.K.StartsWith("@")) {
				statement = new VariableLimitClause(parser, this);
			} else if (token.Equals("SHOW")) {
				statement = new ShowStatement(parser, this);
			} else if (token.Equals("DESCRIBE") || token.Equals("DESC")) {
				statement = new DescribeCommand(parser, this);
			} else if (token.Equals("SET")) {
				statement = new SetCommand(parser, this);
			} else if (token.Equals("USE")) {
				statement = new UseDatabaseCommand(parser, this);
			} else if (token.Equals("HELP")) {
				statement = new HelpCommand(parser, this);
			} else if (IsBangCommand(token)) {
				statement = new BangCommand(token.K);
			}	else {
				try {
					statement = new TransactionCommand(parser, this);
				} catch (Exception ex) {
				}
				if (statement == null) {
					throw parser.h(ErrorMessages2.FormatMessage("Unrecognized keyword: '{0}'.", new Object[] { token.K }));
				}
			}
			created = statement;
			return created;
		}
		
		public ExecutionResult ExecuteStatement(SqlParser parser) {
			ExecutionResult result = null;
			return result;
		}
		
		public string GetStatementText(Statement statement) {
			return null;
		}
		
		public string GetResultText(ExecutionResult executionResult) {
			return null;
		}
		
		public string GetParseText(SqlParser parser) {
			return null;
		}
		
		/// <summary>
		/// Both conditions must hold: a "!" token of another TokenType falls through to the
		/// transaction branch.
		/// </summary>
		private Boolean IsBangCommand(Token token) {
			return token.W == TokenType.Operator && token.K.StartsWith("!");
		}
	}
}
