using System;

namespace SecureStorage
{
	internal class IdentifierQuoter
	{
		// desc:	Hold information on elements that commonly require altering from database to database.

		private string nameFormat;
		private string parameterPrefix;
		private bool upperCase;
		private bool lowerCase;
		private bool wrapped;
		private bool escaped;
		private bool trimmed;
		private bool extended;
		private bool quoteWhole = false;

		// constructor
		public IdentifierQuoter(string format, string prefix, bool isWrapped, bool isEscaped, bool isTrimmed, bool isUpperCase, bool isLowerCase, bool isExtended) {
			nameFormat = format;
			parameterPrefix = prefix;
			upperCase = isUpperCase;
			lowerCase = isLowerCase;
			wrapped = isWrapped;
			escaped = isEscaped;
			trimmed = isTrimmed;
			extended = isExtended;
		}

		// constructor
		public IdentifierQuoter(string format, string prefix, bool isWrapped, bool isEscaped, bool isTrimmed, bool isUpperCase, bool isLowerCase) : this(format, prefix, isWrapped, isEscaped, isTrimmed, isUpperCase, isLowerCase, true) { }

		public bool IsWrapped() {
			bool result = wrapped;
			return result;
		}

		public bool IsEscaped() {
			bool result = escaped;
			return result;
		}

		public bool IsTrimmed() {
			bool result = trimmed;
			return result;
		}

		// desc:	Are names converted to upper case before they are quoted?
		// return:	bool
		public bool IsUpperCase() {
			bool result = upperCase;
			return result;
		}

		// desc:	Are names converted to lower case before they are quoted?
		// return:	bool
		public bool IsLowerCase() {
			bool result = lowerCase;
			return result;
		}

		// desc:	Quote a name for use in a statement. Each dot-separated part is quoted on its own;
		//          empty names and "*" are returned unchanged.
		// return:	string
		public string QuoteIdentifier(string name) {
			SqlTextBuilder builder;
			string[] parts;
			string result;

			bool flag = (name != null && name.Length > 0);
			if (!flag)
			{
				result = name;
			}
			else
			{
				flag = !("*".Equals(name));
				if (!flag)
				{
					result = name;
				}
				else
				{
					// Upper case takes priority when both case flags are set. The name is trimmed
					// only when its case is changed.
					flag = !(IsUpperCase());
					if (!flag)
					{
						name = name.Trim().ToUpper();
					}
					else
					{
						flag = !(this.IsLowerCase());
						if (!flag)
						{
							name = name.Trim().ToLower();
						}
					}
					builder = new SqlTextBuilder();
					// When quoteWhole is false, each dot-separated part is quoted on its own, e.g.
					// with brackets "dbo.t" becomes "[dbo].[t]". quoteWhole is never set in this
					// class, so that path is always taken.
					flag = !(quoteWhole);
					if (!flag)
					{
						builder.U(string.Format(nameFormat, name));
					}
					else
					{
						parts = name.Split('.');
						for (int index = 0; index < parts.Length; index++)
						{
							if (index > 0)
							{
								builder.U(".");
							}
							builder.U("*".Equals(parts[index]) ? parts[index]
								: string.Format(nameFormat, parts[index]));
						}
					}
					result = builder.ToString();
				}
			}
			return result;
		}

		// desc:	Get the character used to denote a parameter in a parameterized statement.
		// return:	String
		public string ParameterPrefix() {
			string result = parameterPrefix;
			return result;
		}

		// desc: 	Quoting with square brackets.
		// return:	IdentifierQuoter
		public static IdentifierQuoter BracketStyle() {
			IdentifierQuoter result = new IdentifierQuoter("[{0}]", "@", true, false, true, false, false);
			return result;
		}

		// desc: 	Quoting with backticks.
		// return:	IdentifierQuoter
		public static IdentifierQuoter BacktickStyle() {
			IdentifierQuoter result = new IdentifierQuoter("`{0}`", "@", true, false, true, false, false);
			return result;
		}

		// var:		Shared quoter that uses square brackets.
		// TYPE:	Static
		public static IdentifierQuoter Brackets = BracketStyle();

		// var:		Shared quoter that uses backticks.
		// TYPE:	Static
		public static IdentifierQuoter Backticks = BacktickStyle();
	}

	// desc:	Holds the parts of a parsed query (select list, tables, joins, criteria and ordering)
	//          and writes them back as SQL.
	internal class QueryBuilder
	{
		// desc:	Items of the select list.
		public ItemList<ColumnAssignment> selectItems = new ItemList<ColumnAssignment>();

		// desc:	Tables referenced by the query.
		public ItemList<OrderItem> tableReferences = new ItemList<OrderItem>();

		// desc:	Ordering tokens.
		public ItemList<Token> orderByItems = new ItemList<Token>();

		// desc:	Join clauses.
		public ItemList<JoinClause> joinClauses = new ItemList<JoinClause>();

		// desc:	Table aliases.
		public AliasMap<string, string> tableAliases = new AliasMap<string, string>();

		// desc:	Column aliases.
		public AliasMap<string, string> columnAliases = new AliasMap<string, string>();

		// desc:	Expressions by alias.
		public AliasMap<string, Token> aliasExpressions = new AliasMap<string, Token>();

		// desc:	Has DISTINCT flag been used on this select?
		public bool isDistinct = false;

		public bool isAggregate = false;

		/// <summary>
		/// -1 means no TOP or offset is set.
		/// </summary>
		public int topCount = -1;

		public int offsetCount = -1;

		// desc:	Delimiter handed to parsed columns.
		private string delimiter;

		public string keyword = "";

		public string sourceTable = "";

		// desc:	The where clause for the SQL statement
		public Condition whereCondition = null;

		public Condition havingCondition = null;

		// desc:	Does the select list contain a function call?
		public bool hasFunctionItem = false;

		// desc:	Number used for the next generated parameter name.
		protected internal int parameterCounter = 1;

		public ItemList<string> groupColumns = new ItemList<string>();

		public Token defaultKind = Token.Empty;

		// constructor
		protected internal QueryBuilder() { }

		// desc:	Get a copy of this query. Select items and the where condition are cloned; the copy
		//          itself is created by CreateEmpty().
		// return:	QueryBuilder
		public QueryBuilder Clone() {
			// The copy's type comes from CreateEmpty, which the base class returns as null, so
			// Clone works only in subclasses that override it.
			QueryBuilder copy = CreateEmpty();

			copy.selectItems = new ItemList<ColumnAssignment>();
			Enumerator2<ColumnAssignment> itemEnumerator = this.selectItems.H();
			try {
				while (itemEnumerator.MoveNext()) {
					ColumnAssignment item = itemEnumerator.Current;
					copy.selectItems.Add(item.T());
				}
			} finally {
				if (itemEnumerator != null) {
					((System.IDisposable) itemEnumerator).Dispose();
				}
			}
			copy.keyword = this.keyword;

			if (this.whereCondition != null) {
				copy.whereCondition = this.whereCondition.U();
			}

			copy.tableReferences = new ItemList<OrderItem>();
			Enumerator2<OrderItem> tableEnumerator = this.tableReferences.H();
			try {
				while (tableEnumerator.MoveNext()) {
					OrderItem table = tableEnumerator.Current;
					copy.tableReferences.Add(new OrderItem(table.m, table.W));
				}
			} finally {
				if (tableEnumerator != null) {
					((System.IDisposable) tableEnumerator).Dispose();
				}
			}

			// Order tokens and join clauses are shared with the copy, not cloned, so a change to
			// one of them shows up in both queries.
			Enumerator2<Token> orderEnumerator = this.orderByItems.H();
			try {
				while (orderEnumerator.MoveNext()) {
					Token order = orderEnumerator.Current;
					copy.orderByItems.Add(order);
				}
			} finally {
				if (orderEnumerator != null) {
					((System.IDisposable) orderEnumerator).Dispose();
				}
			}

			Enumerator2<JoinClause> joinEnumerator = this.joinClauses.H();
			try {
				while (joinEnumerator.MoveNext()) {
					JoinClause join = joinEnumerator.Current;
					copy.joinClauses.Add(join);
				}
			} finally {
				if (joinEnumerator != null) {
					((System.IDisposable) joinEnumerator).Dispose();
				}
			}

			if (this.tableAliases != null) {
				copy.tableAliases = new AliasMap<string, string>();
				RecordCursor cursor = this.tableAliases.R();
				while (cursor.K()) {
					string key = (string) cursor.F();
					copy.tableAliases.g(key, this.tableAliases.B(key));
				}
			}

			if (this.columnAliases != null) {
				copy.columnAliases = new AliasMap<string, string>();
				RecordCursor cursor = this.columnAliases.R();
				while (cursor.K()) {
					string key = (string) cursor.F();
					copy.columnAliases.g(key, this.columnAliases.B(key));
				}
			}

			if (this.aliasExpressions != null) {
				copy.aliasExpressions = new AliasMap<string, Token>();
				RecordCursor cursor = this.aliasExpressions.R();
				while (cursor.K()) {
					string key = (string) cursor.F();
					copy.aliasExpressions.g(key, this.aliasExpressions.B(key));
				}
			}

			Enumerator2<string> groupEnumerator = this.groupColumns.H();
			try {
				while (groupEnumerator.MoveNext()) {
					copy.groupColumns.Add(groupEnumerator.Current);
				}
			} finally {
				if (groupEnumerator != null) {
					((System.IDisposable) groupEnumerator).Dispose();
				}
			}

			if (this.havingCondition != null) {
				copy.havingCondition = this.havingCondition.U();
			}

			copy.hasFunctionItem = this.hasFunctionItem;
			copy.isDistinct = this.isDistinct;
			copy.isAggregate = this.isAggregate;
			copy.topCount = this.topCount;
			copy.offsetCount = this.offsetCount;

			QueryBuilder result = copy;
			return result;
		}

		// desc:	Get the SQL text of this query. The base class returns an empty string.
		// return:	String
		public virtual string FormatName(IdentifierQuoter quoter) {
			string result = "";
			return result;
		}

		// desc:	Create an empty query of the same dialect. The base class returns null.
		// return:	QueryBuilder
		protected internal virtual QueryBuilder CreateEmpty() {
			QueryBuilder result = null;
			return result;
		}


		// desc:	Append the select list to the sql buffer.
		// var:		buffer (SqlTextBuilder),
		//			quoter (IdentifierQuoter)
		// return:	void
		protected internal void AppendSelectList(SqlTextBuilder buffer, IdentifierQuoter quoter) {
			bool started = false;
			Enumerator2<ColumnAssignment> enumerator = this.selectItems.H();
			try {
				while (enumerator.MoveNext()) {
					ColumnAssignment item = enumerator.Current;
					if (started) {
						buffer.U(", ");
					}

					if (item.L == ColumnKind.Column) {
						if (item.o.Equals("*")) {
							buffer.U(item.o);
						} else {
							buffer.U(quoter.QuoteIdentifier(item.o));
						}
						// An alias is written only when it differs from the column name, so "a AS
						// a" is never produced.
						if (!(item.X == null || item.X.Equals("") || item.X.Equals(item.o))) {
							buffer.U(" AS ").U(quoter.QuoteIdentifier(item.X));
						}
					} else if (item.L == ColumnKind.Function) {
						buffer.U(((FunctionColumn) item).x(quoter));
						if (!(item.X == null || item.X.Equals(""))) {
							buffer.U(" AS ").U(quoter.QuoteIdentifier(item.X));
						}
					} else if (item.L == ColumnKind.Expression) {
						// Expression items always get AS with their generated alias, because
						// without it the column would have no name.
						buffer.U(SqlTokenizer.FormatToken(item.D, quoter)).U(" AS ").U(quoter.QuoteIdentifier(item.X));
					}
					started = true;
				}
			} finally {
				if (enumerator != null) {
					((System.IDisposable) enumerator).Dispose();
				}
			}
		}

		// desc:	Append the where condition to the sql buffer.
		// var:		buffer (SqlTextBuilder),
		//			quoter (IdentifierQuoter)
		// return:	void
		protected internal void AppendTo(SqlTextBuilder buffer, IdentifierQuoter quoter) {
			// whereCondition has to be set before this is called; it is null when there is no
			// WHERE.
			this.whereCondition.P(buffer, quoter);
		}

		// desc:	Collect the current and following directive tokens into groupColumns.
		// var:		tokenizer (SqlTokenizer)
		// return:	void
		protected internal void CollectGroupColumns(SqlTokenizer tokenizer) {
			Token current = tokenizer.CurrentToken();
			if (current.Kind == TokenKind.Directive) {
				this.groupColumns.Add(current.Text);
			}
			// Several directive tokens in a row are all collected, starting with the current token
			// if it is one.
			while (tokenizer.PeekToken().Kind == TokenKind.Directive) {
				Token next = tokenizer.ReadToken();
				this.groupColumns.Add(next.Text);
			}
		}

		// desc:	Parse column listing into collections.
		// var:		tokenizer (SqlTokenizer),
		//			end (String)
		// return:	void
		protected internal void ParseColumnList(SqlTokenizer tokenizer, string end) {
			AliasRegistry registry = new AliasRegistry();
			ColumnAssignment item = null;
			// The first token is read here because ParseSelectItem starts from the current token
			// and does not read a new one.
			Token token = tokenizer.ReadToken();
			while (true) {
				item = this.ParseSelectItem(tokenizer);
				EnsureUniqueAlias(registry, item);
				if (item is FunctionColumn) {
					this.hasFunctionItem = true; //notice that a function is being used
				}
				this.selectItems.Add(item);
				token = tokenizer.CurrentToken();
				// The list ends at the end marker or at the end of input; any other token between
				// items must be a comma.
				if (token.Equals(end) || token.IsEmpty()) {
					break;
				}
				if (token.Equals(",")) {
					tokenizer.ReadToken();
				} else {
					throw tokenizer.CreateError(ErrorFactory.M("Expected column name, ',', or '{0}'. Found '{1}'.", new object[]{
									end, token
								}));
				}
			}
		}

		// desc:	All column names must have case-insensitive unique aliases.
		//          [NOTES] This function forces unique naming of selected columns, when
		//                  column name appears twice in the result set.
		// var:		registry (AliasRegistry),
		//			item (ColumnAssignment)
		// return:	void
		private void EnsureUniqueAlias(AliasRegistry registry, ColumnAssignment item) {
			// With no alias given, the column name becomes the alias, and its case is kept only
			// when the name was quoted. An explicit alias is always normalized.
			if (item.X == null || item.X.Equals("")) {
				item.X = MakeUniqueAlias(registry, item.o, item.w.Quoted);
			} else {
				item.X = MakeUniqueAlias(registry, item.X, false);
			}
		}

		// desc:	Append suffixes to column names that appear more than once in the case-insensitive set
		// var:		registry (AliasRegistry),
		//			alias (String),
		//			keepCase (bool)
		// return:	String
		private string MakeUniqueAlias(AliasRegistry registry, string alias, bool keepCase) {
			// Suffixes start at 1 and are added to the base name, e.g. a third "id" becomes "id2"
			// after "id" and "id1". The check ignores case, so "ID" and "id" clash.
			string normalized = keepCase ? alias : QueryParser.r(alias);
			alias = normalized;
			string baseName = normalized;
			int suffix = 1;
			while (this.IsAliasUsed(registry, alias)) {
				alias = baseName + suffix;
				suffix++;
			}
			registry.W(alias, alias);
			string result = alias;
			return result;
		}

		// desc:	Check to see if alias has already been used.
		// var:		registry (AliasRegistry),
		//			alias (String)
		// return:	bool
		private bool IsAliasUsed(AliasRegistry registry, string alias) {
			bool found = false;
			RecordCursor cursor = registry.w();
			while (cursor.K()) {
				object existing = cursor.F();
				if (EqualsIgnoreCase(existing == null ? "" : existing.ToString(), alias)) {
					found = true;
					break;
				}
			}
			bool result = found;
			return result;
		}

		// desc:	Create a select item for this column. A column can be either a single column e.g. 'age' or a function call.
		// var:		tokenizer (SqlTokenizer)
		// return:	ColumnAssignment
		// EXCP:	SQLException
		protected internal ColumnAssignment ParseSelectItem(SqlTokenizer tokenizer) {
			ColumnAssignment[] holder = new ColumnAssignment[1];
			Token name = this.ParseColumnName(tokenizer, true, this.delimiter, holder);
			ColumnAssignment item = holder[0];
			item.j = this.delimiter;
			Token token = tokenizer.ReadToken();
			ColumnAssignment result;
			// Only an identifier right after the item can be an alias. A comma, FROM or the end of
			// the statement means there is none. After the alias the tokenizer is moved to the
			// next token.
			bool hasAlias = !token.Equals(",") && !token.Equals("FROM") && !token.IsEmpty() && token.Kind == TokenKind.Identifier;
			if (!hasAlias) {
				result = item;
			} else {
				if (token.Equals("as")) {
					token = tokenizer.ReadToken();
				}
				item.X = token.Text;
				tokenizer.ReadToken();
				result = item;
			}
			return result;
		}

		// desc:	Parse a column and its table name and create it with the passed parameters.
		// var:		tokenizer (SqlTokenizer),
		//			inSelectClause (bool),
		//			columnDelimiter (String),
		//			holder (ColumnAssignment[])
		// return:	Token
		// EXCP:	SQLException
		protected internal Token ParseColumnName(SqlTokenizer tokenizer, bool inSelectClause, string columnDelimiter, ColumnAssignment[] holder) {
			holder[0] = new ColumnAssignment("");
			Token token = inSelectClause ? tokenizer.CurrentToken() : tokenizer.ReadToken();
			Token next;
			if (token.Kind == TokenKind.Directive) {
				this.groupColumns.Add(token.Text);
				token = tokenizer.ReadToken();
			}
			if (token.IsEmpty()) {
				throw tokenizer.CreateError(ErrorFactory.M("Unexpected end of statement while parsing column name.", new object[0]));
			}
			next = tokenizer.PeekToken();
			// For "table.column" only the column part is kept as the token; the table name is
			// dropped here.
			if (next.Equals(".")) {
				tokenizer.ReadToken();
				token = tokenizer.ReadToken();
				if (token.IsEmpty()) {
					throw tokenizer.CreateError(ErrorFactory.M("Expected column name after table name, but statement ended prematurely.", new object[0]));
				}
			} else if (next.Equals("(")) {
				FunctionColumn function = this.ParseFunction(tokenizer, columnDelimiter, holder);
				holder[0] = function;
			}
			ColumnAssignment item = holder[0];
			if (item is FunctionColumn) {
				if (item.X == null || item.X.Length <= 0) {
					item.X = FunctionColumn.y((FunctionColumn) item);
				}
			} else if (token.Kind != TokenKind.Identifier) {
				item.w = new Token(string.Concat(new object[]{
									"Column", this.selectItems.a()
								}), TokenKind.Identifier);
				item.o = (item.X = item.w.Text);
				item.D = token;
				item.L = ColumnKind.Expression;
			}
			else
			{
				item.w = token;
				item.o = token.Text;
			}
			Token result = token;
			return result;
		}

		// desc: 	Parse criteria clause.
		// var: 	tokenizer (SqlTokenizer),
		//			required (boolean)
		// return: 	void
		// EXCP: 	SQLException
		public void ParseWhere(SqlTokenizer tokenizer, bool required) {
			this.ParseWhereClause(tokenizer, required, false);
		}

		// desc: 	Parse criteria clause.
		// var: 	tokenizer (SqlTokenizer),
		//			required (boolean),
		//			inParentheses (boolean)
		// return: 	void
		// EXCP: 	SQLException
		public void ParseWhereClause(SqlTokenizer tokenizer, bool required, bool inParentheses) {
			Token token = tokenizer.ReadToken();
			// With no more tokens the query has no criteria, and whereCondition is cleared even
			// when a WHERE is required.
			if (token.IsEmpty()) {
				this.whereCondition = null;
			} else {
				bool isWhere = token.Equals("WHERE");
				if (!isWhere) {
					if (required) {
						throw tokenizer.CreateError(ErrorFactory.M("Expected WHERE. Found {0}", new object[]{
											tokenizer.CurrentToken()
										}));
					}
				} else {
					this.whereCondition = this.ParseCriteriaExpr(tokenizer, inParentheses);
					// This moves past the token that ended the criteria.
					tokenizer.ReadToken();
				}
			}
		}

		// desc: 	Parse where clause into clauses.
		// var: 	tokenizer (SqlTokenizer)
		// return: 	Condition
		// EXCP: 	SQLException
		protected internal Condition ParseCriteria(SqlTokenizer tokenizer) {
			Condition result = this.ParseCriteriaExpr(tokenizer, false);
			return result;
		}

		// desc: 	Parse where clause into clauses.
		// var: 	tokenizer (SqlTokenizer)
		//			inParentheses (bool)
		// return: 	Condition
		// EXCP: 	SQLException
		protected internal Condition ParseCriteriaExpr(SqlTokenizer tokenizer, bool inParentheses) {
			ExpressionStack<Condition> conditions;
			ExpressionStack<LogicalOperator> operators;
			bool afterOperand;
			int[] openParens;
			Token first = tokenizer.PeekToken();
			if (first.IsEmpty()) {
				throw tokenizer.CreateError(ErrorFactory.M("Expected criteria after 'WHERE', but statement ended prematurely.", new object[0]));
			}
			conditions = new ExpressionStack<Condition>();
			operators = new ExpressionStack<LogicalOperator>();
			afterOperand = false;
			openParens = new int[1];
			openParens[0] = 0;
			while (true) {
				Token next = tokenizer.PeekToken();
				if (next.IsEmpty()) {
					break;
				}
				LogicalOperator op = this.OperatorKind(next.Text);
				if (op == LogicalOperator.None) {
					// Two operands in a row means the criteria are over and the next token starts
					// a later clause, so the loop stops without consuming it.
					if (afterOperand) {
						break;
					}
					conditions.h(this.ParseComparison(tokenizer, operators, openParens));
					afterOperand = true;
				} else {
					afterOperand = false;
					tokenizer.ReadToken();
					if (op == LogicalOperator.OpenParen) {
						openParens[0]++;
						operators.h(op);
					} else if (op == LogicalOperator.Not) {
						operators.h(op);
					} else if (op == LogicalOperator.CloseParen) {
						openParens[0]--;
						bool matched = false;
						while (operators.H() > 0) {
							LogicalOperator top = operators.b();
							if (top == LogicalOperator.OpenParen) {
								matched = true;
								break;
							}
							this.ReduceOperator(conditions, top);
						}
						// Pops operators back to the nearest '(' and reduces each one on the way,
						// so an expression inside parentheses is fully built before the text
						// around it is combined with it.
						if (!matched) {
							// A ')' with no '(' in this expression can close an enclosing subquery
							// or caller's parenthesis, so when nested parsing is under way or
							// inParentheses is set, the token is pushed back and this expression
							// ends instead of failing.
							if (tokenizer.ParseCount > 0 || inParentheses) {
								tokenizer.Backtrack();
								break;
							}
							throw tokenizer.CreateError(ErrorFactory.M("Found ')' with no matching '('.", new object[0]));
						}
						// At the outermost level a NOT that came before the group applies to the
						// whole group, so it is popped and folded into the condition on top of the
						// stack at this point.
						if (openParens[0] == 0) {
							if (operators.H() > 0 && operators.q() == LogicalOperator.Not) {
								operators.b();
								Condition negated = conditions.q();
								this.NegateCondition(negated);
							}
							next = tokenizer.PeekToken();
							// After a closed outer group only AND, OR or another operator can
							// continue the criteria; any other token (for example ORDER or GROUP)
							// ends the WHERE expression.
							if (!(next.Equals("AND") || next.Equals("OR") || next.Kind == TokenKind.Operator)) {
								break;
							}
						}
					} else {
						// Operator precedence comes from the enum order: operators on the stack
						// with the same or higher value are reduced first, so equal operators
						// group from the left, e.g. "a OR b OR c" becomes ((a OR b) OR c).
						while (operators.H() > 0) {
							LogicalOperator top = operators.q();
							if (op > top) {
								break;
							}
							operators.b();
							this.ReduceOperator(conditions, top);
						}
						operators.h(op);
					}
				}
			}
			// Any '(' still on the stack at the end has no matching ')', so the statement is
			// rejected; everything else is reduced in stack order.
			while (operators.H() > 0) {
				LogicalOperator remaining = operators.b();
				if (remaining == LogicalOperator.CloseParen || remaining == LogicalOperator.OpenParen) {
					throw tokenizer.CreateError(ErrorFactory.M("Found '(' with no matching ')'.", new object[0]));
				}
				this.ReduceOperator(conditions, remaining);
			}
			// After reduction exactly one condition should remain, and it is the root of the WHERE
			// tree.
			Condition result = conditions.b();
			return result;
		}

		// desc: 	Reverse the sense of an evaluative clause for a where clause e.g. "where not i = 1"
		// var: 	condition (Condition)
		// return: 	void
		// EXCP: 	SQLException
		protected internal void NegateCondition(Condition condition) {
			// Negation uses De Morgan's rules: AND becomes OR and the other way round, and both
			// sides are negated, e.g. NOT (a = 1 AND b < 2) becomes a != 1 OR b >= 2.
			if ((condition is BinaryCondition)) {
				BinaryCondition binary = (BinaryCondition) condition;
				switch (binary.b) {
					case LogicalOperator.And:
						binary.b = LogicalOperator.Or;
						this.NegateCondition(binary.E);
						this.NegateCondition(binary.X);
						break;
					case LogicalOperator.Or:
						binary.b = LogicalOperator.And;
						this.NegateCondition(binary.E);
						this.NegateCondition(binary.X);
						break;
				}
			} else {
				// Every non-binary condition is taken to be a comparison. Only the operators
				// listed here can be inverted; any other operator, such as IN, throws.
				ComparisonCondition comparison = (ComparisonCondition) condition;
				if (comparison.e.Equals("=")) {
					comparison.e = "!=";
				} else if (comparison.e.Equals("!=")) {
					comparison.e = "=";
				} else if (comparison.e.Equals("<")) {
					comparison.e = ">=";
				} else if (comparison.e.Equals(">")) {
					comparison.e = "<=";
				} else if (comparison.e.Equals(">=")) {
					comparison.e = "<";
				} else if (comparison.e.Equals("<=")) {
					comparison.e = ">";
				} else if (comparison.e.Equals("IS")) {
					comparison.e = "IS NOT";
				} else if (comparison.e.Equals("IS NOT")) {
					comparison.e = "IS";
				} else if (comparison.e.Equals("LIKE")) {
					comparison.e = "NOT LIKE";
				} else if (comparison.e.Equals("NOT LIKE")) {
					comparison.e = "LIKE";
				} else {
					throw ErrorFactory.W("SqlException", "Unable to negate the operator {0}", new object[]{
										comparison.e
									});
				}
			}
		}

		// desc: 	Standard reduction of clauses in the expression for the where clause.
		// var: 	conditions (ExpressionStack<Condition>),
		//			op (LogicalOperator)
		// return: 	void
		// EXCP: 	SQLException
		protected internal void ReduceOperator(ExpressionStack<Condition> conditions, LogicalOperator op) {
			Condition right, left;
			BinaryCondition combined;
			// NOT changes the condition on top of the stack in place and does not pop it; every
			// other operator pops two operands, right first, and pushes back the combined
			// condition.
			if (op == LogicalOperator.Not) {
				Condition top = conditions.q();
				this.NegateCondition(top);
			} else {
				right = conditions.b();
				left = conditions.b();
				combined = new BinaryCondition(op, left, right);
				conditions.h(combined);
			}
		}

		// desc: 	Operator lookup
		// var: 	lexeme (String)
		// return: 	LogicalOperator
		protected internal LogicalOperator OperatorKind(string lexeme) {
			LogicalOperator result;
			if (StringHelper.h(lexeme, "and")) {
				result = LogicalOperator.And;
			} else if (StringHelper.h(lexeme, "not")) {
				result = LogicalOperator.Not;
			} else if (StringHelper.h(lexeme, "or")) {
				result = LogicalOperator.Or;
			} else if (lexeme.Equals("(")) {
				result = LogicalOperator.OpenParen;
			} else if (lexeme.Equals(")")) {
				result = LogicalOperator.CloseParen;
			} else {
				result = LogicalOperator.None;
			}
			return result;
		}

		// desc: 	Parse an individual expression into an expression with its operators and operands.
		// var: 	tokenizer (SqlTokenizer)
		//			operators (ExpressionStack<LogicalOperator>)
		//			openParens (int[])
		// return: 	Condition
		// EXCP: 	SQLException
		protected internal Condition ParseComparison(SqlTokenizer tokenizer, ExpressionStack<LogicalOperator> operators, int[] openParens) {
			ColumnAssignment[] holder = new ColumnAssignment[1];
			Token left = this.ParseColumnName(tokenizer, false, this.delimiter, holder);
			Token op = tokenizer.PeekToken();
			bool isFunction = (holder[0] is FunctionColumn);
			Token next, value, following;
			SqlTextBuilder subquery;
			Token valueList;
			FunctionColumn function;
			Condition result;
			// A ')' right after the left operand closes a '(' opened just before it, so the paren
			// is taken off the operator stack and its count here so that the caller will not match
			// it again.
			if (op.Equals(")") && openParens[0] > 0 && operators.H() > 0 && operators.q() == LogicalOperator.OpenParen) {
				operators.b();
				openParens[0]--;
				tokenizer.ReadToken();
				op = tokenizer.PeekToken();
			}
			// A function followed straight by AND or OR is a condition by itself, with an empty
			// operator and an empty value.
			if ((op.Equals("AND") || op.Equals("OR")) && isFunction) {
				result = new ComparisonCondition((FunctionColumn) holder[0], "", new Token("", TokenKind.Expression));
			} else {
				// Two-word operators are folded into one token: IS NOT, NOT LIKE and NOT IN. "<>"
				// is written as "!=" so NegateCondition only has to handle one form.
				tokenizer.ReadToken();
				if (EqualsIgnoreCase("IS", op.Text)) {
					next = tokenizer.PeekToken();
					if (EqualsIgnoreCase("NOT", next.Text)) {
						next = tokenizer.ReadToken();
						op = new Token("IS NOT", TokenKind.Operator);
					}
				}
				if (EqualsIgnoreCase("<>", op.Text)) {
					op = new Token("!=", TokenKind.Operator);
				}
				if (EqualsIgnoreCase("NOT", op.Text)) {
					next = tokenizer.PeekToken();
					if (EqualsIgnoreCase("LIKE", next.Text)) {
						next = tokenizer.ReadToken();
						op = new Token("NOT LIKE", TokenKind.Operator);
					} else if (EqualsIgnoreCase("IN", next.Text)) {
						next = tokenizer.ReadToken();
						op = new Token("NOT IN", TokenKind.Operator);
					}
				}
				value = tokenizer.ReadToken();
				int counter;
				if (EqualsIgnoreCase("IN", op.Text) || EqualsIgnoreCase("NOT IN", op.Text)) {
					if (value.Equals("(")) {
						value = tokenizer.ReadToken();
						subquery = null;
						valueList = null;
						int depth = 0;
						// The first token inside the parentheses decides the form: SELECT starts a
						// subquery that is copied back as text, and anything else is a value list
						// with the commas left out.
						if (value.Equals("SELECT")) {
							subquery = new SqlTextBuilder();
						} else {
							valueList = new ValueList();
						}
						while (!value.IsEmpty() && !(value.Equals(")") && depth == 0)) {
							if (valueList != null) {
								// Each placeholder gets the next numbered parameter name, e.g.
								// with parameterCounter at 3 it becomes "@3" and the counter moves
								// to 4. The numbers follow the order in which placeholders appear
								// in the statement.
								if (value.Equals(Token.Placeholder)) {
									ValueList list = (ValueList) valueList;
									string prefix = "@";
									this.parameterCounter = (counter = this.parameterCounter) + 1;
									list.AddItem(new Token(prefix + counter, TokenKind.Identifier));
								} else if (!value.Equals(",")) {
									((ValueList) valueList).AddItem(value);
								}
							} else {
								if (subquery.w() > 0) {
									subquery.U(" ");
								}
								// The tokenizer removed the quotes from string literals, so they
								// are put back as single quotes when the subquery text is rebuilt.
								if (value.Quoted) {
									subquery.U("'").U(value.Text).U("'");
								} else {
									subquery.U(value.Text);
									if (value.Equals("(")) {
										depth++;
									} else if (value.Equals(")")) {
										depth--;
									}
								}
							}
							value = tokenizer.ReadToken();
						}
						if (valueList != null) {
							value = valueList;
							value.Text = valueList.ToString();
						} else {
							value = new Token("(" + subquery.ToString() + ")", TokenKind.Expression);
						}
					} else {
						throw ErrorFactory.W("SqlException", "The [{0}] must be followed by a list of items enclosed in a parenthesis.", new object[]{
											op.Text
										});
					}
				}
				// A function on the left may be compared with nothing, so missing parts are an
				// error only when the left side is a plain column.
				if (left.IsEmpty() || op.IsEmpty() || value.IsEmpty()) {
					if (!isFunction) {
						throw tokenizer.CreateError(ErrorFactory.M("Unexpected end of statement while parsing criteria.", new object[0]));
					}
				}
				if (value.Equals(Token.Placeholder)) {
					string prefix = "@";
					this.parameterCounter = (counter = this.parameterCounter) + 1;
					value = new Token(prefix + counter, TokenKind.Identifier);
				} else if (value.Kind == TokenKind.Operator && value.Equals("(")) {
					value = tokenizer.ReadToken();
					tokenizer.ExpectToken(")");
				}
				following = tokenizer.PeekToken();
				function = null;
				// A value followed by '(' is a function call, and that call is used in place of
				// the plain value.
				if (following.Equals("(")) {
					function = this.ParseFunction(tokenizer, null, new ColumnAssignment[1]);
				}
				if (isFunction) {
					if (function != null) {
						result = new ComparisonCondition((FunctionColumn) holder[0], op.Text, function);
					} else {
						result = new ComparisonCondition((FunctionColumn) holder[0], op.Text, value);
					}
				} else {
					if (function != null) {
						result = new ComparisonCondition(left, op.Text, function);
					} else {
						result = new ComparisonCondition(left, op.Text, value);
					}
				}
			}
			return result;
		}

		// desc: 	Perform a case-insensitive comparison on two strings.
		// var: 	text (String),
		//			pattern (String)
		// return: 	bool
		private static bool EqualsIgnoreCase(string text, string pattern) {
			bool result = StringHelper.h(text, pattern);
			return result;
		}

		// desc:	Parse a function call with its parenthesized arguments, e.g. function(a,b).
		//          [NOTES] The tokenizer is positioned on the function name.
		// var:		tokenizer (SqlTokenizer),
		//			columnDelimiter (String),
		//			holder (ColumnAssignment[])
		// return:	FunctionColumn
		// EXCP:	SQLException
		private FunctionColumn ParseFunction(SqlTokenizer tokenizer, string columnDelimiter, ColumnAssignment[] holder) {
			FunctionColumn function = new FunctionColumn("");
			Token name = tokenizer.CurrentToken();
			ColumnAssignment owner = null;
			if (name.Kind == TokenKind.Identifier && !name.Quoted) {
				string fullName = name.Text;
				// An unquoted dotted name is split at its last dot; the part before it is stored
				// as the owner and inserted as the first argument after parsing.
				int dot = fullName.LastIndexOf('.');
				if (dot > -1) {
					string tableName = StringHelper.q(fullName, 0, dot);
					owner = new ColumnAssignment(tableName, tableName, new Token(tableName, TokenKind.Identifier));
					name = new Token(StringHelper.q(fullName, dot + 1, fullName.Length), TokenKind.Identifier);
				}
			}
			function.w = name;
			function.o = function.w.Text;
			bool expectingParameter = false;
			tokenizer.ReadToken();
			Token token = tokenizer.ReadToken();
			bool nestedDistinct = false;
			// DISTINCT inside a call is recorded in the function name with a "_DISTINCT" suffix,
			// e.g. COUNT(DISTINCT x) becomes COUNT_DISTINCT. A parenthesis after DISTINCT is also
			// consumed, and its closing ')' is skipped after the column.
			if (!(function.o == null || token.Quoted || !token.Equals("DISTINCT"))) {
				function.o = function.o + "_DISTINCT";
				if (tokenizer.PeekToken().Equals("(")) {
					nestedDistinct = true;
					tokenizer.ReadToken();
					token = tokenizer.ReadToken();
				} else {
					token = tokenizer.ReadToken();
				}
			}
			while (!token.Equals(")")) {
				if (token.IsEmpty()) {
					if (expectingParameter) {
						throw tokenizer.CreateError(ErrorFactory.M("Unexpected end of statement. Expected a parameter.", new object[0]));
					}
					throw tokenizer.CreateError(ErrorFactory.M("Unexpected end of statement. Expected end parenthesis.", new object[0]));
				}
				if (token.IsKeyword("FROM")) {
					throw tokenizer.CreateError(ErrorFactory.M("Expected end parenthesis. Found {0}.", new object[]{
										token.Text
									}));
				}
				bool isColumn = !((token.Kind != TokenKind.Identifier && (token.Kind != TokenKind.Keyword || token.Quoted)) || token.IsParameter());
				if (isColumn) {
					this.ParseColumnName(tokenizer, true, columnDelimiter, holder);
					if (nestedDistinct) {
						tokenizer.ReadToken();
					}
					function.G.Add(holder[0]);
					expectingParameter = false;
					// CAST needs "AS type" and can take "(length[, scale])". A missing length or
					// scale is stored as "-1", and type, length and scale are added after the
					// value as three extra arguments.
					if (function.o.ToUpper().Equals("CAST")) {
						tokenizer.ExpectToken("AS");
						Token dataType = tokenizer.ReadToken();
						if (dataType.Kind != TokenKind.Identifier) {
							throw tokenizer.CreateError(ErrorFactory.M("Syntax error near [{0}]. Expected datatype.", new object[]{
												dataType
											}));
						}
						Token length = new Token("-1", TokenKind.Number);
						Token scale = new Token("-1", TokenKind.Number);
						if (tokenizer.PeekToken().Equals("(")) {
							tokenizer.ReadToken();
							length = tokenizer.ReadToken();
							if (length.Kind != TokenKind.Number) {
								throw tokenizer.CreateError(ErrorFactory.M("Syntax error near [{0}]. Expected length.", new object[]{
													length
												}));
							}
							if (tokenizer.PeekToken().Equals(",")) {
								tokenizer.ReadToken();
								scale = tokenizer.ReadToken();
								if (scale.Kind != TokenKind.Number) {
									throw tokenizer.CreateError(ErrorFactory.M("Syntax error near [{0}]. Expected scale.", new object[]{
														scale
													}));
								}
							}
							tokenizer.ExpectToken(")");
						}
						function.G.Add(dataType);
						function.G.Add(length);
						function.G.Add(scale);
					}
				} else if (token.IsSymbol(",")) {
					// A comma is allowed only after an argument, never first and never twice in a
					// row.
					if (function.G.b() == 0 || expectingParameter) {
						throw tokenizer.CreateError(ErrorFactory.M("Unexpected delimiter '{0}'.", new object[]{
											token.Text
										}));
					}
					expectingParameter = true;
				} else {
					if (function.G.b() > 0 && !expectingParameter) {
						throw tokenizer.CreateError(ErrorFactory.M("Expected ',', found '{0}'", new object[]{
											token.Text
										}));
					}
					function.G.Add(token);
					// An operator argument has to be followed by another operand, so after one a
					// comma-free token is allowed next.
					expectingParameter = (token.Kind == TokenKind.Operator);
				}
				token = tokenizer.ReadToken();
			}
			if (owner != null) {
				function.G.J(0, owner);
			}
			FunctionColumn result = function;
			return result;
		}


	}

}
