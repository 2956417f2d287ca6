/*
 * Turns already-tokenized SQL text into two kinds of statement objects: a SHOW command, and an
 * @/@@ variable reference that may be followed by a LIMIT clause. ShowStatement's constructor
 * reads optional modifiers and then matches a chain of keywords. That match fixes an integer kind
 * code, and the helpers ParseCondition, ParseTable and ParseDatabase then fill in the names and
 * the filter. VariableLimitClause splits the variable token into an optional scope and a name,
 * then reads LIMIT offset/count values. Both classes throw a syntax-error exception when nothing
 * recognizable was parsed, and both clone through a private constructor followed by CopyFrom.
 */
using System;

namespace App.Keyed
{
	internal sealed class ShowStatement : Statement
	{
		/// <summary>
		/// Modifiers are tested in this array order, each at most once, so they are accepted only
		/// in this sequence; for "SHOW FULL TABLES", FULL matches at index 0, text moves on, and
		/// modifier becomes "FULL". If several match, the last one wins.
		/// </summary>
		private static string[] modifiers = new string[] { "FULL", "GLOBAL", "SESSION", "STORAGE", "BDB" };

		private string modifier;
		private string objectName;
		private string functionName;
		private string procedureName;
		private string viewName;
		private string engineName;
		private string grantee;
		private ColumnSet2 filter;
		/// <summary>
		/// Stays -1 until one branch of the constructor recognizes the command; each branch assigns
		/// a distinct code from 0 to 36, and the constructor throws if the value is still -1.
		/// </summary>
		private int kind = -1;

		public ShowStatement(SqlParser parser, IStatementFactory factory)
			: base(factory)
		{
			parser.l("SHOW");
			string text = parser.Y().K;
			int num = 0;
			while (true)
			{
				if (num < modifiers.Length)
				{
					if (TextComparer.T(text, modifiers[num]))
					{
						text = parser.Y().K;
						this.modifier = modifiers[num];
					}
					num++;
					continue;
				}
				break;
			}
			// Two-word forms only set kind when the second word also matches; "SHOW BINARY FOO"
			// leaves kind at -1 and ends in the syntax error below.
			if (TextComparer.T(text, "BINARY"))
			{
				text = parser.Y().K;
				if (TextComparer.T(text, "LOGS"))
				{
					this.kind = 0;
				}
			}
			else if (TextComparer.T(text, "BINLOG"))
			{
				text = parser.Y().K;
				if (TextComparer.T(text, "EVENTS"))
				{
					this.kind = 1;
				}
			}
			else if (TextComparer.T(text, "CHARACTER"))
			{
				text = parser.O();
				if (TextComparer.T(text, "SET"))
				{
					this.kind = 2;
					ParseCondition(parser, false);
				}
			}
			else if (TextComparer.T(text, "COLLATION"))
			{
				this.kind = 3;
				ParseCondition(parser, false);
			}
			else if (TextComparer.T(text, "COLUMNS") || TextComparer.T(text, "FIELDS"))
			{
				this.kind = 4;
				ParseTable(parser, true);
				ParseCondition(parser, false);
			}
			else if (TextComparer.T(text, "CREATE"))
			{
				text = parser.O();
				if (TextComparer.T(text, "DATABASE") || TextComparer.T(text, "SCHEMA"))
				{
					this.kind = 5;
					this.objectName = parser.O();
				}
				else if (TextComparer.T(text, "FUNCTION"))
				{
					this.kind = 6;
					this.functionName = parser.O();
				}
				else if (TextComparer.T(text, "PROCEDURE"))
				{
					this.kind = 7;
					this.procedureName = parser.O();
				}
				else if (TextComparer.T(text, "TABLE"))
				{
					this.kind = 8;
					// A qualified table name may also set objectName; see SetTableName.
					SetTableName(parser.O());
				}
				else if (TextComparer.T(text, "VIEW"))
				{
					this.kind = 9;
					this.viewName = parser.O();
				}
			}
			else if (TextComparer.T(text, "DATABASES") || TextComparer.T(text, "SCHEMAS"))
			{
				this.kind = 10;
				ParseCondition(parser, false);
			}
			else if (TextComparer.T(text, "ENGINE"))
			{
				// Kind 11 is set only when an engine name was actually read, so "SHOW ENGINE" with
				// no name fails the -1 check.
				ParserHelper.R(this, parser);
				this.engineName = parser.O();
				if (this.engineName != null)
				{
					this.kind = 11;
				}
			}
			else if (TextComparer.T(text, "ENGINES"))
			{
				this.kind = 12;
			}
			else if (TextComparer.T(text, "ERRORS"))
			{
				this.kind = 13;
			}
			else if (TextComparer.T(text, "FUNCTION"))
			{
				text = parser.O();
				if (TextComparer.T(text, "CODE"))
				{
					this.kind = 14;
					this.functionName = parser.O();
				}
				else if (TextComparer.T(text, "STATUS"))
				{
					this.kind = 15;
					ParseCondition(parser, false);
				}
			}
			else if (TextComparer.T(text, "GRANTS"))
			{
				this.kind = 16;
				// The grantee is null unless a FOR clause follows, but kind 16 is set either way.
				this.grantee = ReadQualifiedName(parser, "FOR");
			}
			else if (TextComparer.T(text, "INDEX") || TextComparer.T(text, "KEYS") || TextComparer.T(text, "INDEXES"))
			{
				this.kind = 17;
				ParseTable(parser, true);
				ParseDatabase(parser, false);
				ParseCondition(parser, false);
			}
			else if (TextComparer.T(text, "INNODB"))
			{
				text = parser.O();
				if (TextComparer.T(text, "STATUS"))
				{
					this.kind = 18;
				}
			}
			else if (TextComparer.T(text, "LOGS"))
			{
				this.kind = 19;
			}
			else if (TextComparer.T(text, "MASTER"))
			{
				text = parser.O();
				if (TextComparer.T(text, "STATUS"))
				{
					this.kind = 20;
				}
			}
			else if (TextComparer.T(text, "MUTEX"))
			{
				text = parser.O();
				if (TextComparer.T(text, "STATUS"))
				{
					this.kind = 21;
				}
			}
			else if (TextComparer.T(text, "OPEN"))
			{
				text = parser.O();
				if (TextComparer.T(text, "TABLES"))
				{
					this.kind = 22;
					ParseDatabase(parser, false);
					ParseCondition(parser, false);
				}
			}
			else if (TextComparer.T(text, "PRIVILEGES"))
			{
				this.kind = 23;
			}
			else if (TextComparer.T(text, "PROCEDURE"))
			{
				text = parser.O();
				if (TextComparer.T(text, "CODE"))
				{
					this.kind = 24;
					this.procedureName = parser.O();
				}
				else if (TextComparer.T(text, "STATUS"))
				{
					this.kind = 25;
					ParseCondition(parser, false);
				}
			}
			else if (TextComparer.T(text, "PROCESSLIST"))
			{
				this.kind = 26;
			}
			else if (TextComparer.T(text, "PROFILE"))
			{
				this.kind = 27;
			}
			else if (TextComparer.T(text, "PROFILES"))
			{
				this.kind = 28;
			}
			else if (TextComparer.T(text, "SLAVE"))
			{
				text = parser.O();
				if (TextComparer.T(text, "HOSTS"))
				{
					this.kind = 29;
				}
				else if (TextComparer.T(text, "STATUS"))
				{
					this.kind = 30;
				}
			}
			else if (TextComparer.T(text, "STATUS"))
			{
				this.kind = 31;
				ParseCondition(parser, false);
			}
			else if (TextComparer.T(text, "TABLE"))
			{
				text = parser.O();
				if (TextComparer.T(text, "STATUS"))
				{
					this.kind = 32;
					ParseDatabase(parser, false);
					ParseCondition(parser, false);
				}
			}
			else if (TextComparer.T(text, "TABLES"))
			{
				this.kind = 33;
				ParseDatabase(parser, false);
				ParseCondition(parser, false);
			}
			else if (TextComparer.T(text, "TRIGGERS"))
			{
				this.kind = 34;
				ParseTable(parser, false);
				ParseCondition(parser, false);
			}
			else if (TextComparer.T(text, "VARIABLES"))
			{
				this.kind = 35;
				ParseCondition(parser, false);
			}
			else if (TextComparer.T(text, "WARNINGS"))
			{
				this.kind = 36;
				ParseCondition(parser, false);
			}
			// Reached for an unknown keyword, for a two-word form whose second word did not match,
			// and for ENGINE without a name.
			if (this.kind == -1)
			{
				throw ErrorMessages2.CreateException("sqlSyntaxException", "Syntax error.", new object[0]);
			}
		}

		private ShowStatement()
			: base(null)
		{
		}

		public int GetKind()
		{
			int result = this.kind;
			return result;
		}

		public string GetModifier()
		{
			string result = this.modifier;
			return result;
		}

		public string GetObjectName()
		{
			string result = this.objectName;
			return result;
		}

		/// <summary>
		/// A pattern exists only when the filter is a LIKE comparison, which is the form
		/// ParseCondition builds for a LIKE clause; a WHERE filter that is not itself a LIKE
		/// comparison yields null.
		/// </summary>
		public string GetPattern()
		{
			FilterComparison comparison = this.filter as FilterComparison;
			if (comparison != null && comparison.R() == CompareOperator.Like)
			{
				ExecutionResult right = comparison.b();
				if (right != null)
				{
					return ((IdentifierExpression)right).p();
				}
			}
			return null;
		}

		public override ColumnSet2 GetFilter()
		{
			ColumnSet2 result = this.filter;
			return result;
		}

		public override object Clone()
		{
			// The private constructor passes a null factory; CopyFrom then copies the base state
			// as well as every field of this class.
			ShowStatement statement = new ShowStatement();
			statement.CopyFrom(this);
			object result = statement;
			return result;
		}

		protected override void CopyFrom(Statement source)
		{
			base.CopyFrom(source);
			ShowStatement other = (ShowStatement)source;
			this.kind = other.kind;
			this.modifier = other.modifier;
			this.objectName = other.objectName;
			this.functionName = other.functionName;
			this.procedureName = other.procedureName;
			this.viewName = other.viewName;
			this.engineName = other.engineName;
			this.grantee = other.grantee;
			// Strings are shared between the two objects, but the filter is cloned so that
			// changing one statement's filter cannot affect the other.
			this.filter = ((other.filter == null) ? null : ((ColumnSet2)other.filter.Clone()));
		}

		/// <summary>
		/// When the split yields exactly three parts, the second becomes objectName and the third
		/// goes into the inherited K field; any other count stores the whole input in K unchanged.
		/// </summary>
		private void SetTableName(string name)
		{
			string[] parts = ParserHelper.W(new SqlParser(name));
			if (parts.Length == 3)
			{
				this.objectName = parts[1];
				this.K = parts[2];
				return;
			}
			this.K = name;
		}

		/// <summary>
		/// All callers in this class pass required=false, so a missing LIKE/WHERE clause is
		/// allowed. A LIKE clause is stored as a comparison against an empty column name, with the
		/// pattern as a string literal; a WHERE clause is handed to ParserHelper.W for a full
		/// condition.
		/// </summary>
		private void ParseCondition(SqlParser parser, bool required)
		{
			if (!parser.On())
			{
				Token token = parser.u();
				string text = ((token == null) ? "" : token.K);
				if (TextComparer.T(text, "LIKE"))
				{
					parser.Y();
					string pattern = parser.O();
					IdentifierExpression patternExpression = new IdentifierExpression(LiteralType.String, pattern);
					this.filter = new FilterComparison(new ColumnAssignment(""), CompareOperator.Like, patternExpression);
					return;
				}
				if (TextComparer.T(text, "WHERE"))
				{
					this.filter = ParserHelper.W(parser, this);
					return;
				}
			}
			if (required)
			{
				throw ErrorMessages2.CreateException("parseConditionException", "LIKE or WHERE clause is missing.", new object[0]);
			}
		}

		/// <summary>
		/// Tries FROM first, then IN, and the first keyword that matches supplies the
		/// backtick-quoted table name. A FROM following that name, as in "COLUMNS FROM t FROM db",
		/// then sets objectName. The required check runs after SetTableName, so SetTableName is
		/// called even when no name was found.
		/// </summary>
		private void ParseTable(SqlParser parser, bool required)
		{
			string[] keywords = new string[2] { "FROM", "IN" };
			string text = ReadNameAfterAny(parser, keywords);
			SetTableName(text);
			if (required && text == null)
			{
				throw ErrorMessages2.CreateException("parseTable", "FROM clause is missing.", new object[0]);
			}
			Token token = parser.u();
			if (token.Equals((object)"FROM"))
			{
				this.objectName = ReadNameAfterAny(parser, new string[1] { "FROM" });
			}
		}

		/// <summary>
		/// Every call in this class passes required=false, so neither throw is reached from here;
		/// without a following FROM, objectName keeps whatever value it had.
		/// </summary>
		private void ParseDatabase(SqlParser parser, bool required)
		{
			Token token = parser.u();
			if (token.Equals((object)"FROM"))
			{
				parser.Y();
				parser.Y();
				string text = parser.F();
				this.objectName = text;
				if (required && StringSplitter.lt(text))
				{
					throw ErrorMessages2.CreateException("parseDatabase", "FROM clause is missing.", new object[0]);
				}
			}
			else if (required)
			{
				throw ErrorMessages2.CreateException("parseDatabase", "FROM clause is missing.", new object[0]);
			}
		}

		/// <summary>
		/// Returns null, reading nothing more, when the input has ended or the next token is not
		/// the expected keyword. Otherwise it quotes one name, or two names joined by a dot: token
		/// texts a, ".", b produce "`a`.`b`".
		/// </summary>
		private string ReadQualifiedName(SqlParser parser, string keyword)
		{
			if (parser.On())
			{
				return null;
			}
			Token token = parser.u();
			string text = ((token == null) ? "" : token.K);
			if (!TextComparer.T(text, keyword))
			{
				return null;
			}
			parser.Y();
			TextBuilder builder = new TextBuilder();
			Token first = parser.Y();
			builder.eL("`").eL(first.K).eL("`");
			Token next = parser.u();
			if (next.Equals((object)"."))
			{
				builder.eL(next.K);
				parser.Y();
				builder.eL("`").eL(parser.Y().K).eL("`");
			}
			return builder.ToString();
		}

		/// <summary>
		/// Returns the name after the first keyword in the list that matches, or null when none of
		/// them match.
		/// </summary>
		private string ReadNameAfterAny(SqlParser parser, string[] keywords)
		{
			int num = 0;
			while (true)
			{
				if (!(num < keywords.Length))
				{
					return null;
				}
				string text = ReadQualifiedName(parser, keywords[num]);
				if (text != null)
				{
					return text;
				}
				num++;
			}
		}

		/// <summary>
		/// Does nothing for this statement type.
		/// </summary>
		public override void Accept(ResultWriter writer)
		{
		}
	}
	/// <summary>
	/// Holds a session/global style variable reference. Scope is upper-cased and may be null; a
	/// token without a leading @ leaves the name null and causes the syntax error.
	/// </summary>
	internal sealed class VariableLimitClause : Statement
	{
		private string scope;
		private string variableName;
		private int offset;
		private int limit;

		public VariableLimitClause(SqlParser parser, IStatementFactory factory)
			: base(factory)
		{
			offset = 0;
			limit = 0;
			string text = parser.Y().K;
			// "@@global.x" is stripped to "global.x", giving scope "GLOBAL" and name "x"; "@@x"
			// gives name "x" with a null scope. The length guard keeps a bare "@@" out of this
			// branch.
			if (text.StartsWith("@@") && text.Length > 2)
			{
				text = TextComparer.I(text, 2);
				string[] array = TextComparer.m(text, ".");
				if (array.Length == 2)
				{
					this.scope = array[0].ToUpper();
					this.variableName = array[1];
				}
				else
				{
					this.variableName = array[0];
				}
			}
			else if (text.StartsWith("@") && text.Length > 1)
			{
				text = TextComparer.I(text, 1);
				string[] array = TextComparer.m(text, ".");
				if (array.Length == 2)
				{
					this.scope = array[0].ToUpper();
					this.variableName = array[1];
				}
				else if (array.Length > 0)
				{
					// Falls back to the whole stripped text only when the split returned no parts.
					this.variableName = array[0];
				}
				else
				{
					this.variableName = text;
				}
			}
			// Any failure while reading LIMIT, including a non-numeric count rejected by
			// int.Parse, is replaced by the generic syntax error.
			try
			{
				ParseLimit(parser);
			}
			catch (Exception)
			{
				throw ErrorMessages2.CreateException("sqlSyntaxException", "Syntax error.", new object[0]);
			}
			// Checked after the LIMIT parse, so an input that is bad in both places reports the
			// LIMIT failure's generic error first.
			if (null == this.variableName)
			{
				throw ErrorMessages2.CreateException("sqlSyntaxException", "Syntax error.", new object[0]);
			}
		}

		private VariableLimitClause()
			: base(null)
		{
		}

		public string GetScope()
		{
			string result = this.scope;
			return result;
		}

		public string GetVariableName()
		{
			string result = this.variableName;
			return result;
		}

		public override object Clone()
		{
			VariableLimitClause clause = new VariableLimitClause();
			clause.CopyFrom(this);
			object result = clause;
			return result;
		}

		protected override void CopyFrom(Statement source)
		{
			base.CopyFrom(source);
			VariableLimitClause other = (VariableLimitClause)source;
			this.scope = other.scope;
			this.variableName = other.variableName;
			this.offset = other.offset;
			this.limit = other.limit;
		}

		/// <summary>
		/// Accepts three forms. "LIMIT 10" gives offset 0 and limit 10. "LIMIT 5, 10" puts the
		/// first number into the offset, giving offset 5 and limit 10. "LIMIT 10 OFFSET 5" puts the
		/// first number into the limit, giving offset 5 and limit 10. Without LIMIT, both values
		/// stay 0.
		/// </summary>
		private void ParseLimit(SqlParser parser)
		{
			Token token = parser.l();
			if (token.Equals((object)"LIMIT"))
			{
				token = parser.Y();
				int first = int.Parse(token.K);
				token = parser.Y();
				if (token.Equals((object)","))
				{
					token = parser.Y();
					this.offset = first;
					this.limit = int.Parse(token.K);
				}
				else if (token.Equals((object)"OFFSET"))
				{
					token = parser.Y();
					this.offset = int.Parse(token.K);
					this.limit = first;
				}
				else
				{
					this.offset = 0;
					this.limit = first;
				}
			}
		}

		/// <summary>
		/// Does nothing for this statement type.
		/// </summary>
		public override void Accept(ResultWriter writer)
		{
		}
	}
}
