/*
 * Parses and renders PostgreSQL-specific SQL, and defines the statement, action and quoting types
 * that parsing and rendering share. PostgreSqlDialect reads COPY and ALTER clauses into statement
 * and action objects, and turns those objects back into SQL text, quoting every identifier through
 * one shared QuoteStyle preset. The actions it builds (AddColumnAction, AlterColumnTypeAction,
 * DropColumnAction, RenameTableAction, RenameColumnAction) are the same kinds its ToAlterActionSql
 * switches on, so parsing and rendering work as a pair. CreateTableStatement asks its owning
 * dialect to parse a clause first and uses its own ParseAction only when the dialect returns null.
 * TableStatement and ColumnReference2 supply the shared table and column lookup and the copy logic
 * used by Clone.
 */
namespace QueryRewriting
{
    using System;

  /// <summary> Represents a PostgreSQL SQL Dialect</summary>
  internal class PostgreSqlDialect : ConnectionOwner
  {
    /// <summary>
    /// <para>Inherited from <see cref="ConnectionOwner"/></para>
    /// </summary>
    public override TableStatement ParseCopy(NativeSqlText s)
    {
      // Reads COPY table [(col, ...)] FROM 'source' [WITH] options into a CopyFromStatement. It
      // returns null when the first token fails the COPY check or when crq is non-zero, so a
      // caller can try other statement kinds. Once past that check, missing pieces throw through
      // s.O instead of returning null.
      SqlToken t = s.d();
      TableStatement statement;
      if (t.crq != 0 || !t.d("COPY"))
      {
        statement = null;
      }
      else
      {
        s.W();
        SqlTable parsedTable = Types.rv(s, this);
        string tableName = parsedTable.V();
        // Get the tablename without the dialect's identifiers
        if (Compare.yO(tableName))
        {
          throw s.O(ErrorFactory.O("Expected table name but statement ended prematurely.", new object[0]));
        }
        // Interpret the COPY table name
        SqlTable table = SqlTable.k(parsedTable.d(), parsedTable.H(),
                                         tableName).k();

        // Determine columns if they are specified
        ItemList<ColumnReference2> columns = new ItemList<ColumnReference2>();
        // A parenthesised list such as COPY t (a, b) FROM ... yields one ColumnReference per name,
        // each bound to table. A comma before a name is skipped inside the loop, and the loop ends
        // when the next token is ")".
        if (s.d().d("("))
        {
          s.W();
          // Parse each column reference
          do
          {
            t = s.W();
            if (t.d(","))
            { // consume comma
              t = s.W();
            }
            // When R is set, the name is the concatenation of S, crr and i; otherwise crr alone is
            // used.
            string columnName = t.R ? t.S + t.crr + t.i : t.crr;
            columns.Add(new ColumnReference(table, columnName));
          } while (!s.d().d(")"));
          s.W();
        }
        else
        {
          // Without a column list, the statement holds a single AllColumnsRef for the table rather
          // than an empty list.
          columns.Add(new AllColumnsRef(table));
        }

        // The source path is cut out of the string sql by character scanning, not taken from
        // tokens, so its text is kept exactly as written between the quotes.
        s.e("FROM");
				string sql = s.r();
				int position = s.p();
				// Handle leading quote
				SqlBuilder source = new SqlBuilder();
				// The COPY source is the raw text between the first two single quotes found from
				// the current position. If no quoted source follows, a parse error is thrown.
				while (position < sql.Length && sql[position] != '\'')
				{
					position++;
				}
				// If there is no opening quote, the first loop stops at sql.Length and this step
				// moves one past it. The second loop then does not run, and the length check below
				// throws.
				++position;
				while (position < sql.Length && sql[position] != '\'')
				{
					source.XX(sql[position]);
					position++;
				}
				// Reached when no closing quote follows. For remaining text " 'data.csv' WITH
				// CSV", source becomes data.csv and position ends on the space just after the
				// closing quote.
				if (position >= sql.Length)
				{
					throw s.O(ErrorFactory.O("Expected quoted source but statement ended prematurely.", new object[0]));
				}
				++position;
				// position now points one character past the closing quote and is handed to s.c
				// before the token-based reading resumes.
				s.c(position);
				t = s.d();
				// WITH is optional, so COPY t FROM 'f' CSV and COPY t FROM 'f' WITH CSV lead to
				// the same options text.
				if (t.d("WITH"))
				{
					s.W();
				}
				position = s.p();
				// The options are kept as text from StringUtil.YE, starting at the current
				// position. The loop that follows only calls s.W until s.y() holds and does not
				// read the options any further.
				string copyOptions = StringUtil.YE(sql, position);
				while (!s.y())
				{
					s.W();
				}
				statement = new CopyFromStatement(table, columns, source.ToString(),
									copyOptions, this);
      }
			return statement;
		}

		/// <summary>
		/// Returns crr unchanged when R is set and Compare.yU(crr) otherwise. FormatIdentifierPart
		/// below has the same body, so changing only one of them makes tokens and parts format
		/// differently.
		/// </summary>
		public override string FormatIdentifierToken(SqlToken arg)
		{
      string result;
      if (arg.R)
      {
        result = arg.crr;
      }
      else
      {
        result = Compare.yU(arg.crr);
      }
			return result;
		}

		public override string FormatIdentifierPart(SqlToken arg)
		{
      string result;
      if (arg.R)
      {
        result = arg.crr;
      }
      else
      {
        result = Compare.yU(arg.crr);
      }
			return result;
		}

		/// <summary>
		/// Renders one ALTER TABLE action as a clause fragment that starts with a space, such as "
		/// ADD COLUMN ..." or " RENAME TO ...", so it can be appended directly after earlier text.
		/// Only ColumnAction instances of the five kinds that ParseAlterAction produces are handled
		/// here. Everything else goes to the base class.
		/// </summary>
		public override string ToAlterActionSql(AlterAction arg)
		{
      string sql;
			if (arg is ColumnAction)
			{
				ColumnAction columnAction = (ColumnAction)arg;
				ItemList<ColumnDefinition2> definitions = columnAction.d();
				AlterActionKind kind = columnAction.c();
				if (kind == AlterActionKind.AddColumn)
				{
					// Each column kind must carry exactly one definition. Zero or several
					// definitions raise ConnectorException instead of producing SQL for only part
					// of them.
					if (definitions.V() != 1)
					{
						throw new ConnectorException("PostgreSqlDialect", "Add column action must have one column definition.");
					}
					SqlBuilder builder = new SqlBuilder();
					builder.XX(" ADD COLUMN");
					// The full column definition is reused, so for a definition named id with type
					// integer the fragment reads ' ADD COLUMN "id" ...' followed by type, NOT NULL
					// and DEFAULT parts from ToColumnDefinitionSql.
					builder.XX(" ").XX(ToColumnDefinitionSql(definitions.d(0)));
					sql = builder.ToString();
				}
				else
				{
					ColumnDefinition2 definition;
					if (kind == AlterActionKind.AlterColumn)
					{
						if (definitions.V() != 1)
						{
							throw new ConnectorException("PostgreSqlDialect", "Drop column action must have one column definition.");
						}
						SqlBuilder builder = new SqlBuilder();
						builder.XX(" ALTER COLUMN");
						definition = definitions.d(0);
						// Only the name and the type from ColumnSqlFormatter.r are written.
						// Nullability and default values on the definition are ignored for this
						// kind, giving ' ALTER COLUMN "qty" SET DATA TYPE ...'.
						builder.XX(" ").XX(quoteStyle.QuoteSimple(IdentifierHelper.Q(definition.V, quoteStyle)));
						builder.XX(" SET DATA TYPE ").XX(ColumnSqlFormatter.r(definition.a,  definition.g, definition.o));
						sql = builder.ToString();
					}
					else
					{
						if (kind == AlterActionKind.DropColumn)
						{
							if (definitions.V() != 1)
							{
								throw new ConnectorException("PostgreSqlDialect", "Drop column action must have one column definition.");
							}
							SqlBuilder builder = new SqlBuilder();
							builder.XX(" DROP COLUMN");
							// IF EXISTS is written only when the action's V() flag holds.
							// ParseAlterAction passes its ifExists result into DropColumnAction
							// for this purpose.
							if (columnAction.V())
							{
								builder.XX(" IF EXISTS");
							}
							definition = definitions.d(0);
							builder.XX(" ").XX(quoteStyle.QuoteSimple(IdentifierHelper.Q(definition.V, quoteStyle)));
							sql = builder.ToString();
						}
						else
						{
							if (kind == AlterActionKind.RenameTable)
							{
								// This cast relies on the kind check. The RenameTableAction
								// constructors shown pass AlterActionKind.RenameTable to the base
								// class.
								RenameTableAction renameTable = (RenameTableAction)columnAction;
								SqlBuilder builder = new SqlBuilder();
								builder.XX(" RENAME TO");
								builder.XX(" ").XX(quoteStyle.QuoteSimple(IdentifierHelper.Q(renameTable.TargetTable().V(), quoteStyle)));
								sql = builder.ToString();
							}
							else
							{
								if (kind == AlterActionKind.RenameColumn)
								{
									// This cast relies on the kind check. The RenameColumnAction
									// constructor passes AlterActionKind.RenameColumn to the base
									// class. Old and new names are quoted separately, as in '
									// RENAME COLUMN "a" TO "b"'.
									RenameColumnAction renameColumn = (RenameColumnAction)columnAction;
									SqlBuilder builder = new SqlBuilder();
									builder.XX(" RENAME COLUMN");
									builder.XX(" ").XX(quoteStyle.QuoteSimple(IdentifierHelper.Q(renameColumn.OldName().GetName(), quoteStyle)));
									builder.XX(" TO ").XX(quoteStyle.QuoteSimple(IdentifierHelper.Q(renameColumn.NewName().GetName(), quoteStyle)));
									sql = builder.ToString();
								}
								else
								{
									// Any other kind, for example one that only the base dialect
									// knows, is rendered by the base class.
									sql = base.ToAlterActionSql(arg);
								}
							}
						}
					}
				}
			}
			else
			{
				sql = base.ToAlterActionSql(arg);
			}
      return sql;
		}

		/// <summary>
		/// Parses one ALTER TABLE clause, choosing a branch by its first keyword: ADD, ALTER, DROP,
		/// RENAME, or the base class for anything else. A branch returns null after passing its
		/// saved start to s.c when the clause is one this dialect leaves to others. The
		/// CreateTableStatement constructor reacts to a null result by running its own ParseAction.
		/// </summary>
		public override AlterAction ParseAlterAction(NativeSqlText s)
		{
      SqlToken t = s.d();
      AlterAction action;
      if (t.d("ADD"))
      {
        int start = s.p();
        s.W(); // Clear ADD
        t = s.d();
        // ADD FOREIGN KEY is left to CreateTableStatement.ParseAction, which has a dedicated
        // FOREIGN branch.
        if (t.d("FOREIGN"))
        {
          s.c(start);
          return null;
        }

        // ADD CONSTRAINT name followed by a constraint. A new CreateTableStatement bound to this
        // dialect is passed to Types.rP as its statement context.
        if (t.d("CONSTRAINT"))
        {
          s.W(); // Clear CONSTRAINT
          SqlTable constraintName = Types.rt(s, this); // Constraint name
          TableConstraint constraint = Types.rP(s, new CreateTableStatement(this)); // Constraint
          action = new AddConstraintAction(constraintName, constraint);
        }
        else if (t.d("PRIMARY") || t.d("UNIQUE") || t.d("CHECK"))
        {
          // An unnamed PRIMARY KEY, UNIQUE or CHECK constraint. The keyword itself is left for
          // Types.rP to read.
          TableConstraint constraint = Types.rP(s, new CreateTableStatement(this)); // Constraint
          action = new AddConstraintAction(constraint);
        }
        else
        {
          // Any other ADD is a column, with an optional COLUMN keyword. Both AddColumnAction flags
          // are passed as false here, while ParseAction records the COLUMN keyword and IF NOT
          // EXISTS.
          if ((t.d("COLUMN")))
          {
            s.W(); // eat COLUMN
          }
          ItemList<ColumnDefinition2> definitions = new ItemList<ColumnDefinition2>();
          definitions.Add(ParseColumnDefinition(s));
          action = new AddColumnAction(definitions, false, false);
        }
      }
      else if (t.d("ALTER"))
      {
        int start = s.p();
        s.W(); // Clear ALTER
        // The token after ALTER is either COLUMN or already the column name. Both forms, ALTER
        // COLUMN c and ALTER c, are accepted.
        t = s.W();
        if (t.d("COLUMN"))
        {
          t = s.W();
        }
        ItemList<ColumnDefinition2> definitions = new ItemList<ColumnDefinition2>();
        ColumnDefinition2 definition = new ColumnDefinition2();
        // The name is formatted with this dialect through ColumnSqlFormatter.m before any type is
        // read.
        definition.V = ColumnSqlFormatter.m(t, this); // Name

        t = s.d();
        // SET is accepted only as SET DATA TYPE. Other SET forms, such as SET DEFAULT or SET NOT
        // NULL, return null after the saved start is passed back.
        if (t.d("SET"))
        {
          s.W(); // eat SET
          t = s.d();
          if (t.d("DATA"))
          { // eat DATA
            s.W();
            t = s.d();
          }
          else
          {
            s.c(start);
            return null;
          }
        }
        // Reached with t holding TYPE for both SET DATA TYPE and the short form ALTER c TYPE. Any
        // other word after the name returns null.
        if (t.d("TYPE"))
        {
          s.W();
          // Get all datatype information
          ColumnTypeInfo typeInfo = ColumnSqlFormatter.V(s, null);
          definition.a = typeInfo.u();
          // Only the first element of x(), when present, is stored in g. Further elements are
          // dropped.
          if (typeInfo.x().Length >= 1)
          {
            definition.g = typeInfo.x()[0];
          }
          definitions.Add(definition);
          action = new AlterColumnTypeAction(definitions);
        }
        else
        {
          s.c(start);
          action = null;
        }
      }
      else if (t.d("DROP"))
      {
        int start = s.p();
        s.W(); // Clear DROP
        t = s.W();
        // DROP CONSTRAINT returns null here, leaving it to ParseAction's DROP CONSTRAINT branch.
        if (t.d("CONSTRAINT"))
        {
          s.c(start);
          return null;
        }
        if (t.d("COLUMN"))
        {
          t = s.W();
        }
        bool ifExists = false;
        // IF is paired with EXISTS through s.e, and the name comes from the token after them, so
        // DROP COLUMN IF EXISTS c sets ifExists to true.
        if (t.d("IF"))
        {
          s.e("EXISTS");
          t = s.W();
          ifExists = true;
        }
        ItemList<ColumnDefinition2> definitions = new ItemList<ColumnDefinition2>();
        ColumnDefinition2 definition = new ColumnDefinition2();
        definition.V = ColumnSqlFormatter.m(t, this);
        definitions.Add(definition);
        // The definition carries only the name V, which is all that ToAlterActionSql writes for a
        // drop.
        action = new DropColumnAction(definitions, ifExists);
      }
      else if (t.d("RENAME"))
      {
        s.W(); // Clear RENAME
        t = s.d();
        // RENAME TO newname renames the table. The name goes through ColumnSqlFormatter.m and then
        // SqlTable.W(...).k(), the same path as the string constructor of RenameTableAction.
        if (t.d("TO"))
        {
          s.W();
          t = s.W();
          SqlBuilder newName = new SqlBuilder();
          newName.XX(ColumnSqlFormatter.m(t, this));
          action = new RenameTableAction(SqlTable.W(newName.ToString()).k());
        }
        else
        {
          // Otherwise this is RENAME [COLUMN] old TO new. The old name is read by Types.rm as a
          // column reference, while the new name is built from a single token.
          if (t.d("COLUMN"))
          {
            s.W();
          }
          ColumnReference oldColumn = Types.rm(s, this);
          s.e("TO");
          t = s.W();
          SqlBuilder newName = new SqlBuilder();
          newName.XX(ColumnSqlFormatter.m(t, this));
          action = new RenameColumnAction(oldColumn, new ColumnReference(newName.ToString()));
        }
      }
      else
      {
				action = base.ParseAlterAction(s);
      }
      return action;
    }

		/// <summary>
		/// Writes the quoted name, then either the regular type or an auto-increment type, then NOT
		/// NULL and DEFAULT, in that order. For example, a definition with name id, type integer, a
		/// non-empty X and r false gives '"id" serial NOT NULL'.
		/// </summary>
		public override string ToColumnDefinitionSql(ColumnDefinition2 arg)
		{
      SqlBuilder builder = new SqlBuilder();
			builder.XX(quoteStyle.QuoteSimple(IdentifierHelper.Q(arg.V, quoteStyle)));
      if (Compare.yO(arg.X))
      {
        builder.XX(" ").XX(ColumnSqlFormatter.r(arg.a, arg.g, arg.o));
      }
      else
      {
        // PostgreSQL expresses auto increment with the serial and bigserial pseudo-types, so only
        // integer and bigint map. Any other type throws rather than emitting a column without a
        // sequence.
        if (Compare.sm(arg.a, "integer"))
        {
          builder.XX(" serial");
        }
        else if (Compare.sm(arg.a, "bigint"))
        {
          builder.XX(" bigserial");
        }
        else
        {
          throw new ConnectorException("PostgreSQLDialect", "The datatype \"" + arg.a +
                                            "\" does not support auto increment.");
        }
      }
      // NOT NULL is written when r is false, and nothing is written for nullable columns.
      if (!arg.r)
      {
        builder.XX(" NOT NULL");
      }
      // The default text in cpa is appended verbatim, without quoting or escaping, so it must
      // already be valid SQL.
      if (!Compare.yO(arg.cpa))
      {
        builder.XX(" DEFAULT ").XX(arg.cpa);
      }
      return builder.ToString();
    }

		/// <summary>
		/// Builds a comma-separated list of quoted names from the definitions whose l is true, in
		/// list order. After the loop, the k() check on the builder chooses between wrapping the
		/// names in PRIMARY KEY( ... ) and returning the base class result.
		/// </summary>
		public override string ToPrimaryKeySql(ItemList<ColumnDefinition2> arg)
		{
      SqlBuilder builder = new SqlBuilder();
      foreach (ColumnDefinition2 a in arg)
      {
        if (a.l)
        {
          if (builder.k() > 0)
          { // Add comma if this is not the first column
            builder.XX(", ");
          }
          builder.XX(quoteStyle.QuoteSimple(IdentifierHelper.Q(a.V, quoteStyle)));
        }
      }
      if (builder.k() > 0)
      {
        builder.YT(0 , "PRIMARY KEY("); // Add beginning chunk
        builder.XX(")");
				return builder.ToString();
			}
			return base.ToPrimaryKeySql(arg);
		}

		/// <summary>
		/// Delegates to ColumnSqlFormatter.t with this dialect. CreateTableStatement.ParseAction
		/// calls this first and uses Types.rY only when it gets null.
		/// </summary>
		public override ColumnDefinition2 ParseColumnDefinition(NativeSqlText s)
		{
      ColumnDefinition2 definition = ColumnSqlFormatter.t(s, null, this);
      return definition;
    }

		/// <summary>
		/// Only a Call whose name passes the Compare.sm check against NEGATE is rendered here,
		/// through an ExpressionFactory set up with this dialect and its quote style. All other
		/// expressions go to the base class.
		/// </summary>
		public override string ToExpressionSql(Expression arg)
		{
			string sql;
			if (arg is Call && Compare.sm(((ColumnReference2)arg).GetName(), "NEGATE"))
			{
        ExpressionFactory factory = ExpressionFactory.d(this);
				factory.b(quoteStyle);
        sql = ColumnSqlFormatter.F((Call)arg, factory);
			}
			else
			{
				sql = base.ToExpressionSql(arg);
			}
      return sql;
		}

		/// <summary>
		/// This is the same object as the public static QuoteStyle.PostgreSqlQuoting, so any setter
		/// called on that preset changes how this dialect quotes.
		/// </summary>
		private static readonly QuoteStyle quoteStyle = QuoteStyle.PostgreSqlQuoting;
  }
    /// <summary>
    /// Holds the formatting rules for identifiers and parameters: a string.Format pattern with one
    /// {0} slot, optional upper- or lower-casing, and flags read by other code. QuoteIdentifier and
    /// QuoteSimple apply these rules, and the static presets are shared instances.
    /// </summary>
    public class QuoteStyle
    {
        private string quoteFormat;
        private string parameterFormat;
        private bool upperCase;
        private bool lowerCase;
        private bool wrapIdentifiers;
        private bool escapeQuotes;
        private bool prefixParameters;
        /// <summary>
        /// When false, QuoteIdentifier quotes each dot-separated part separately. None of the
        /// constructors shown set it to true, and CopyOptions only carries it over.
        /// </summary>
        private bool quoteWhole = false;
        private bool skipMarkers = false;
        /// <summary>
        /// The parameter order (wrap, escape, prefix, upper, lower) differs from the field order,
        /// and the presets below pass these booleans by position, so reordering parameters silently
        /// changes every preset.
        /// </summary>
        public QuoteStyle(string quoteFormat, string parameterFormat, bool wrapIdentifiers, bool escapeQuotes, bool prefixParameters, bool upperCase, bool lowerCase, bool skipMarkers)
        {
            this.quoteFormat = quoteFormat;
            this.parameterFormat = parameterFormat;
            this.upperCase = upperCase;
            this.lowerCase = lowerCase;
            this.wrapIdentifiers = wrapIdentifiers;
            this.escapeQuotes = escapeQuotes;
            this.prefixParameters = prefixParameters;
            this.skipMarkers = skipMarkers;
        }
        /// <summary>
        /// Same as the full constructor with skipMarkers fixed to false.
        /// </summary>
        public QuoteStyle(string quoteFormat, string parameterFormat, bool wrapIdentifiers, bool escapeQuotes, bool prefixParameters, bool upperCase, bool lowerCase) : this(quoteFormat, parameterFormat, wrapIdentifiers, escapeQuotes, prefixParameters, upperCase, lowerCase, false)
        {
        }
        /// <summary>
        /// Presets are public, static and mutable. Code that needs different flags should call
        /// CopyOptions first, so that every user of the preset is not affected.
        /// </summary>
        public static QuoteStyle Brackets = new QuoteStyle("[{0}]", "@{0}", true, false, true, false, false);
        public static QuoteStyle BracketsKeepCase = new QuoteStyle("[{0}]", "@{0}", false, true, false, false, false);
        public static QuoteStyle Backticks = new QuoteStyle("`{0}`", "@{0}", true, false, true, false, false);
        public static QuoteStyle DoubleQuotes = new QuoteStyle("\"{0}\"", "@{0}", false, false, false, false, false);
        public static QuoteStyle DoubleQuotesUpper = new QuoteStyle("\"{0}\"", "@{0}", true, false, true, false, false);
        /// <summary>
        /// Arguments: double-quote pattern, @-prefixed parameters, wrapIdentifiers true,
        /// escapeQuotes false, prefixParameters true, and no case folding, so identifier text keeps
        /// its case and surrounding whitespace.
        /// </summary>
        public static QuoteStyle PostgreSqlQuoting = new QuoteStyle("\"{0}\"", "@{0}", true, false, true, false, false);
        /// <summary>
        /// Used only by CopyOptions, which fills the fields itself.
        /// </summary>
        private QuoteStyle()
        {
        }
        public bool WrapsIdentifiers()
        {
            bool value = wrapIdentifiers;
            return value;
        }
        public void WrapsIdentifiers(bool value)
        {
            wrapIdentifiers = value;
        }
        public bool EscapesQuotes()
        {
            bool value = escapeQuotes;
            return value;
        }
        /// <summary>
        /// QuoteIdentifier and QuoteSimple decide upper-casing through UpperCases2, not through
        /// this method.
        /// </summary>
        public bool UpperCases()
        {
            bool value = prefixParameters;
            return value;
        }
        public void PrefixesParameters(bool value)
        {
            prefixParameters = value;
        }
        public bool UpperCases2()
        {
            bool value = upperCase;
            return value;
        }
        public void UpperCases(bool value)
        {
            upperCase = value;
        }
        public bool LowerCases()
        {
            bool value = lowerCase;
            return value;
        }
        public void LowerCases(bool value)
        {
            lowerCase = value;
        }
        public void SkipsMarkers(bool value)
        {
            skipMarkers = value;
        }
        public bool SkipsMarkers()
        {
            bool value = skipMarkers;
            return value;
        }
        /// <summary>
        /// Returns null, the empty string and "*" unchanged. Otherwise it folds case if configured
        /// and wraps each dot-separated part in quoteFormat. With PostgreSqlQuoting, "sales.orders"
        /// becomes "\"sales\".\"orders\"".
        /// </summary>
        public string QuoteIdentifier(string identifier)
        {
            SqlBuilder builder;
            string[] parts;
            int index;
            string result;
            bool flag = identifier != null && identifier.Length > 0;
            if (!flag)
            {
                result = identifier;
            }
            else
            {
                // "*" is left bare so that a wildcard column list stays a wildcard and is not
                // turned into a column literally named *.
                flag = !"*".Equals(identifier);
                if (!flag)
                {
                    result = identifier;
                }
                else
                {
                    // Upper-casing takes precedence when both flags are set. Trim runs only inside
                    // these folding branches, so without folding, surrounding spaces are kept
                    // inside the quotes.
                    flag = !UpperCases2();
                    if (!flag)
                    {
                        identifier = identifier.Trim().ToUpper();
                    }
                    else
                    {
                        flag = !LowerCases();
                        if (!flag)
                        {
                            identifier = identifier.Trim().ToLower();
                        }
                    }
                    builder = new SqlBuilder();
                    flag = !quoteWhole;
                    if (!flag)
                    {
                        builder.XX(string.Format(quoteFormat, (object)identifier));
                    }
                    else
                    {
                        string text = identifier;
                        char[] separators = new char[1];
                        separators[0] = '.';
                        // string.Split keeps empty entries, so "a..b" yields three parts and
                        // becomes "\"a\".\"\".\"b\"".
                        parts = text.Split(separators);
                        index = 0;
                        while (index < parts.Length)
                        {
                            flag = index <= 0;
                            if (!flag)
                            {
                                builder.XX(".");
                            }
                            builder.XX(string.Format(quoteFormat, (object)parts[index]));
                            index++;
                        }
                    }
                    result = builder.ToString();
                }
            }
            return result;
        }
        /// <summary>
        /// Applies the same null, empty, "*" and case rules as QuoteIdentifier but wraps the whole
        /// string once. With PostgreSqlQuoting, "a.b" becomes "\"a.b\"", and dots stay inside a
        /// single identifier.
        /// </summary>
        public string QuoteSimple(string identifier)
        {
            SqlBuilder builder;
            string result;
            bool flag = identifier != null && identifier.Length > 0;
            if (!flag)
            {
                result = identifier;
            }
            else
            {
                flag = !"*".Equals(identifier);
                if (!flag)
                {
                    result = identifier;
                }
                else
                {
                    flag = !UpperCases2();
                    if (!flag)
                    {
                        identifier = identifier.Trim().ToUpper();
                    }
                    else
                    {
                        flag = !LowerCases();
                        if (!flag)
                        {
                            identifier = identifier.Trim().ToLower();
                        }
                    }
                    builder = new SqlBuilder();
                    builder.XX(string.Format(quoteFormat, (object)identifier));
                    result = builder.ToString();
                }
            }
            return result;
        }
        public string QuoteFormat()
        {
            string value = quoteFormat;
            return value;
        }
        public void QuoteFormat(string value)
        {
            quoteFormat = value;
        }
        public string ParameterFormat()
        {
            string value = parameterFormat;
            return value;
        }
        public void ParameterFormat(string value)
        {
            parameterFormat = value;
        }
        /// <summary>
        /// Builds a fresh instance through the private constructor and assigns the fields one by
        /// one, so setters used on the copy leave the shared preset unchanged.
        /// </summary>
        public QuoteStyle CopyOptions()
        {
            QuoteStyle copy = new QuoteStyle();
            copy.quoteFormat = quoteFormat;
            copy.parameterFormat = parameterFormat;
            copy.upperCase = upperCase;
            copy.lowerCase = lowerCase;
            copy.wrapIdentifiers = wrapIdentifiers;
            copy.escapeQuotes = escapeQuotes;
            copy.prefixParameters = prefixParameters;
            copy.quoteWhole = quoteWhole;
            QuoteStyle result = copy;
            return result;
        }
        /// <summary>
        /// Takes the first and last characters of the pattern formatted with an empty string.
        /// "[{0}]" gives ["[", "]"] and "\"{0}\"" gives ["\"", "\""]. A result of length 0 or 1
        /// gives two empty strings.
        /// </summary>
        public string[] QuoteDelimiters()
        {
            string sample = string.Format(quoteFormat, (object)"");
            string[] result;
            bool flag = sample == null || !(sample.Length > 1);
            string[] pair;
            if (!flag)
            {
                pair = new string[2];
                pair[0] = sample[0] + "";
                pair[1] = sample[sample.Length - 1] + "";
                result = pair;
            }
            else
            {
                pair = new string[2];
                pair[0] = "";
                pair[1] = "";
                result = pair;
            }
            return result;
        }
    }
    /// <summary>
    /// A constraint of kind References that keeps the referenced table as well as the column list
    /// passed to the base class.
    /// </summary>
    internal class ReferencesConstraint : TableConstraint
  {
    private readonly SqlTable table;

    private ItemList<ColumnReference2> columns;

    /// <summary>
    /// constraintColumns goes to the base constructor only. The separate columns field stays null
    /// until the Columns setter is called, and table cannot change after construction.
    /// </summary>
    public ReferencesConstraint(ItemList<ColumnReference2> constraintColumns, SqlTable referencedTable) : base(ConstraintKind.References, constraintColumns)
    {
      table = referencedTable;
    }

    public void Columns(ItemList<ColumnReference2> value)
    {
      columns = value;
    }

    public ItemList<ColumnReference2> Columns()
    {
      ItemList<ColumnReference2> value = columns;
      return value;
    }

    public SqlTable Table()
    {
      SqlTable value = table;
      return value;
    }
  }
    /// <summary>
    /// An ALTER action for renaming a column. It passes an empty definition list and three false
    /// flags to the base class, because only the two names matter. ToAlterActionSql reads them
    /// through OldName and NewName.
    /// </summary>
    internal sealed class RenameColumnAction : ColumnAction
    {
        private readonly ColumnReference2 oldName;
        private readonly ColumnReference2 newName;
        public RenameColumnAction(ColumnReference2 oldName, ColumnReference2 newName) : base(AlterActionKind.RenameColumn, new ItemList<ColumnDefinition2>(), false, false, false)
        {
            this.oldName = oldName;
            this.newName = newName;
        }
        public ColumnReference2 OldName()
        {
            ColumnReference2 value = oldName;
            return value;
        }
        public ColumnReference2 NewName()
        {
            ColumnReference2 value = newName;
            return value;
        }
    }
    /// <summary>
    /// An ALTER action for renaming a table, holding the target table that ToAlterActionSql renders
    /// after RENAME TO.
    /// </summary>
    internal sealed class RenameTableAction : ColumnAction
    {
        private SqlTable targetTable;
        public RenameTableAction(SqlTable table) : base(AlterActionKind.RenameTable, new ItemList<ColumnDefinition2>(), false, false, false)
        {
            targetTable = table;
        }
        /// <summary>
        /// Builds the target the same way ParseAlterAction's RENAME TO branch does, through
        /// SqlTable.W(name).k().
        /// </summary>
        public RenameTableAction(string tableName) : base(AlterActionKind.RenameTable, new ItemList<ColumnDefinition2>(), false, false, false)
        {
            targetTable = SqlTable.W(tableName).k();
        }
        public SqlTable TargetTable()
        {
            SqlTable value = targetTable;
            return value;
        }
        public void TargetTable(SqlTable value)
        {
            targetTable = value;
        }
    }
    /// <summary>
    /// Four version numbers set once in the constructor and read-only afterwards.
    /// </summary>
    public class ServerVersion
    {
        public readonly int Major;
        public readonly int Minor;
        public readonly int Patch;
        public readonly int Build;
        public ServerVersion(int major, int minor, int patch, int build)
        {
            Major = major;
            Minor = minor;
            Patch = patch;
            Build = build;
        }
        public static readonly ServerVersion Default = new ServerVersion(3, 1, 1, 0);
    }
    /// <summary>
    /// Base for parsed table-level statements. It holds the dialect, the table and its optional
    /// explicit name, options and indexes, and provides lookup by table and column name. Subclasses
    /// supply their columns by overriding GetColumns and copy state through CopyFrom during Clone.
    /// </summary>
    public abstract class TableStatement : ISqlVisitable, ISqlNode
    {
        protected ConnectionOwner dialect;
        protected ItemList<string> columnNames = new ItemList<string>();
        protected string explicitName;
        protected SqlTable table;
        protected ItemList<Literal> options = new ItemList<Literal>();
        protected int position = 0;
        /// <summary>
        /// Unlike columnNames and options, indexes starts as null, so callers of GetIndexes must
        /// handle null.
        /// </summary>
        protected ItemList<ForeignKeyNode> indexes = null;
        protected TableStatement(ConnectionOwner dialect)
        {
            this.dialect = dialect;
        }
        public ConnectionOwner GetDialect()
        {
            ConnectionOwner value = dialect;
            return value;
        }
        public virtual SqlTable GetTable()
        {
            SqlTable value = table;
            return value;
        }
        public ItemList<string> GetColumnNames()
        {
            ItemList<string> value = columnNames;
            return value;
        }
        /// <summary>
        /// The base version returns a new empty list on each call, so adding to the result has no
        /// effect. CreateViewStatement overrides it to return its parsed columns.
        /// </summary>
        public virtual ItemList<ColumnReference2> GetColumns()
        {
            ItemList<ColumnReference2> value = new ItemList<ColumnReference2>();
            return value;
        }
        public virtual void SetColumns(ItemList<ColumnReference2> columns) { }
        public virtual void SetIndexes(ItemList<ForeignKeyNode> value)
        {
            indexes = value;
        }
        public virtual ItemList<ForeignKeyNode> GetIndexes()
        {
            ItemList<ForeignKeyNode> value = indexes;
            return value;
        }
        public virtual Condition GetForeignKey()
        {
            Condition value = null;
            return value;
        }
        public virtual void ApplyForeignKey(Condition condition) { }
        public virtual void RemoveForeignKey(Condition condition) { }
        /// <summary>
        /// Collects GetName() from each column in GetColumns order. Entries may be null for columns
        /// that have only an alias.
        /// </summary>
        public ItemList<string> GetColumnNameList()
        {
            ItemList<string> names = new ItemList<string>();
            foreach (ColumnReference2 column in GetColumns())
            {
                names.Add(column.GetName());
            }
            ItemList<string> result = names;
            return result;
        }
        /// <summary>
        /// Resolves a column by optional table name and column name. It first asks the matched
        /// table's F() source through d(null, name), then scans GetColumns and returns the first
        /// column that passes both the table and name checks. A null columnName returns null at
        /// once.
        /// </summary>
        public ColumnReference2 FindColumn(string tableName, string columnName)
        {
            if (columnName == null)
            {
                return null;
            }
            SqlTable matched = null;
            // A null or empty tableName skips the table step and leaves matched null, so every
            // column passes the table filter below.
            if (!(tableName == null || !(tableName.Length > 0)))
            {
                matched = MatchTable(tableName);
                if (!(matched == null || !matched.SH()))
                {
                    JobHandle source = matched.F();
                    ColumnReference2 found = source.d(null, columnName);
                    if (found != null)
                    {
                        return found;
                    }
                }
            }
            ItemList<ColumnReference2> columns = GetColumns();
            for (int index = 0; index < columns.V(); index++)
            {
                ColumnReference2 column = columns.d(index);
                string name = column.GetName();
                string alias = column.GetAlias();
                SqlTable columnTable = column.GetTable();
                bool tableMatches;
                // A column with no table of its own matches any table. Otherwise, the requested
                // name, the matched table's name or the matched alias must equal the column
                // table's V() or A().
                if (matched != null)
                {
                    string matchedName = matched.V();
                    string matchedAlias = matched.A();
                    if (columnTable != null)
                    {
                        if (tableName.Equals(columnTable.V()) || tableName.Equals(columnTable.A()))
                        {
                            tableMatches = true;
                        }
                        else if (matchedName.Equals(columnTable.V()) || matchedName.Equals(columnTable.A()))
                        {
                            tableMatches = true;
                        }
                        else if (matchedAlias.Equals(columnTable.V()) || matchedAlias.Equals(columnTable.A()))
                        {
                            tableMatches = true;
                        }
                        else
                        {
                            tableMatches = false;
                        }
                    }
                    else
                    {
                        tableMatches = true;
                    }
                }
                else
                {
                    // When no table was matched, including a tableName that MatchTable could not
                    // resolve, every column is considered.
                    tableMatches = true;
                }
                if (!tableMatches)
                {
                    continue;
                }
                // A plain ColumnReference matches by name or alias. Other kinds, such as
                // expressions, match only by alias, because their name is not a selectable label.
                if (column is ColumnReference)
                {
                    if (StringUtil.Yq(columnName, name) || StringUtil.Yq(columnName, alias))
                    {
                        return column;
                    }
                }
                else
                {
                    if (StringUtil.Yq(columnName, alias))
                    {
                        return column;
                    }
                }
            }
            return null;
        }
        /// <summary>
        /// Returns the table name unchanged when nothing matches or when the match has an F()
        /// source without lR(). Otherwise it returns the x() form of that source table's name, or
        /// the matched table's V() when there is no F() source.
        /// </summary>
        public string GetQualifiedName(string tableName)
        {
            SqlTable matched = MatchTable(tableName);
            string result;
            if (matched != null)
            {
                if (matched.F() != null)
                {
                    SqlTable sourceTable = matched.F().lR();
                    if (sourceTable != null)
                    {
                        result = matched.F().x(sourceTable.V());
                    }
                    else
                    {
                        result = tableName;
                    }
                }
                else
                {
                    result = matched.V();
                }
            }
            else
            {
                result = tableName;
            }
            return result;
        }
        /// <summary>
        /// If either the statement's table or tableName is null, the statement's table itself
        /// (possibly null) is returned. Otherwise it returns the table only when tableName passes
        /// Compare.sm against its alias A() or its name V(), and returns null when neither does.
        /// </summary>
        public virtual SqlTable MatchTable(string tableName)
        {
            SqlTable matched = null;
            SqlTable current = GetTable();
            SqlTable result;
            if (!(current == null || tableName == null))
            {
                if (Compare.sm(tableName, current.A()) || Compare.sm(tableName, current.V()))
                {
                    matched = current;
                }
            }
            else
            {
                matched = current;
            }
            result = matched;
            return result;
        }
        public ItemList<Literal> GetOptions()
        {
            ItemList<Literal> value = options;
            return value;
        }
        public void SetOptions(ItemList<Literal> value)
        {
            options = value;
        }
        public int Position()
        {
            int value = position;
            return value;
        }
        /// <summary>
        /// Prefers explicitName, which is used when Types.gg(explicitName) is false. It then falls
        /// back to V() of the table's m() base, and to "" when there is no table or that name is
        /// null.
        /// </summary>
        public string GetTableName()
        {
            string name;
            if (!Types.gg(explicitName))
            {
                if (GetTable() != null)
                {
                    SqlTable baseTable = GetTable().m();
                    if (baseTable != null && baseTable.V() != null)
                    {
                        name = baseTable.V();
                    }
                    else
                    {
                        name = "";
                    }
                }
                else
                {
                    name = "";
                }
            }
            else
            {
                name = explicitName;
            }
            return name;
        }
        public virtual void SetTable(SqlTable value)
        {
            table = value;
        }
        public void SetExplicitName(string value)
        {
            explicitName = value;
        }
        public virtual bool IsMaterialized() {
            bool value = false;
            return value;
        }
        public virtual bool IsIfNotExists() {
            bool value = false;
            return value;
        }
        public abstract void Accept(SqlVisitor visitor);
        public abstract object Clone();
        /// <summary>
        /// columnNames is copied through lq and options are copied into a new list holding the same
        /// Literal objects. dialect, table and indexes are shared references, so changing the table
        /// object is visible in both statements.
        /// </summary>
        protected virtual void CopyFrom(TableStatement other)
        {
            dialect = other.dialect;
            columnNames = other.columnNames == null ? null : (ItemList<string>)other.columnNames.lq();
            explicitName = other.explicitName;
            table = other.table;
            indexes = other.indexes;
            if (other.options == null)
            {
                options = null;
            }
            else
            {
                options = new ItemList<Literal>();
                foreach (Literal option in other.options)
                {
                    options.Add(option);
                }
            }
        }
        /// <summary>
        /// Exceptions thrown while rendering through ExpressionFactory are caught and turned into
        /// text by Compare.le, so ToString does not throw.
        /// </summary>
        public override string ToString()
        {
            try
            {
                ExpressionFactory factory = ExpressionFactory.c();
                factory.Q(this);
                return factory.n();
            }
            catch (Exception e)
            {
                return Compare.le(e);
            }
        }
    }
    /// <summary>
    /// An ALTER-style statement on one table, holding a single ColumnAction and an ifExists flag.
    /// The parsing constructor tries the dialect's ParseAlterAction before its own ParseAction.
    /// </summary>
    public class CreateTableStatement : TableStatement
    {
        private ColumnAction action;
        private bool ifExists = false;
        public CreateTableStatement(ConnectionOwner owner) : base(owner) { }
        public CreateTableStatement(bool ifExists, ColumnAction action) : base(null)
        {
            this.ifExists = ifExists;
            this.action = action;
        }
        /// <summary>
        /// Expects TABLE, an optional existence check through Types.gK, and the table name.
        /// explicitName keeps the bare parsed name, and table is rebuilt from its parts.
        /// </summary>
        public CreateTableStatement(NativeSqlText lexer, ConnectionOwner owner) : base(owner)
        {
            lexer.e("TABLE");
            ifExists = Types.gK(lexer);
            SqlTable parsedTable = Types.rv(lexer, dialect);
            explicitName = parsedTable.V();
            table = SqlTable.k(parsedTable.d(), parsedTable.H(), explicitName).k();
            // With a PostgreSqlDialect owner, clauses it returns null for (ADD FOREIGN, DROP
            // CONSTRAINT, SET forms other than DATA TYPE) fall through to ParseAction below.
            if (owner != null)
            {
                action = (ColumnAction)owner.ParseAlterAction(lexer);
            }
            if (null == action)
            {
                action = ParseAction(lexer);
            }
        }
        public override void Accept(SqlVisitor visitor) { }
        public bool GetDialect()
        {
            bool value = ifExists;
            return value;
        }
        public ColumnAction GetAction()
        {
            ColumnAction value = action;
            return value;
        }
        public void SetAction(ColumnAction value)
        {
            action = value;
        }
        /// <summary>
        /// Starts from a null owner. This is harmless because base CopyFrom then copies dialect
        /// from the source, and the action object is shared, not cloned.
        /// </summary>
        public override object Clone()
        {
            CreateTableStatement copy = new CreateTableStatement((ConnectionOwner)null);
            copy.CopyFrom(this);
            object result = copy;
            return result;
        }
        protected override void CopyFrom(TableStatement other)
        {
            base.CopyFrom(other);
            CreateTableStatement source = (CreateTableStatement)other;
            ifExists = source.ifExists;
            action = source.action;
        }
        /// <summary>
        /// The dialect-independent parser for one clause: ADD, DROP, ALTER or RENAME. It returns an
        /// action or throws "Unrecognized keyword" for any other first word. The ADD FOREIGN KEY,
        /// ADD CONSTRAINT and ADD PRIMARY KEY / UNIQUE / CHECK branches return immediately. The
        /// column branches record hasColumnKeyword, ifNotExists and dropIfExists.
        /// </summary>
        private ColumnAction ParseAction(NativeSqlText lexer)
        {
            bool ifNotExists = false;
            bool hasColumnKeyword = false;
            bool dropIfExists = false;
            ItemList<ColumnDefinition2> definitions = new ItemList<ColumnDefinition2>();
            SqlToken token = lexer.d();
            ColumnAction result;
            if (token.d("ADD"))
            {
                lexer.W();
                token = lexer.d();
                if (token.d("COLUMN"))
                {
                    lexer.W();
                    token = lexer.d();
                    hasColumnKeyword = true;
                }
                else if (token.d("FOREIGN"))
                {
                    // Reads FOREIGN KEY, the key column list, REFERENCES, the referenced table and
                    // its column list, using SqlToken.H.crr and SqlToken.V.crr as delimiters
                    // around each list.
                    lexer.W();
                    lexer.e("KEY");
                    lexer.e(SqlToken.H.crr);
                    ItemList<ColumnReference2> keyColumns = Types.H(lexer, this);
                    lexer.e(SqlToken.V.crr);
                    lexer.e("REFERENCES");
                    SqlTable referencedTable = Types.rt(lexer, dialect);
                    lexer.e(SqlToken.H.crr);
                    ItemList<ColumnReference2> referencedColumns = Types.H(lexer, this);
                    lexer.e(SqlToken.V.crr);
                    result = new ForeignKeyConstraint(keyColumns, referencedTable, referencedColumns);
                    return result;
                }
                else if (token.d("CONSTRAINT"))
                {
                    lexer.W();
                    SqlTable constraintName = Types.rt(lexer, dialect);
                    TableConstraint constraint = Types.rP(lexer, this);
                    result = new AddConstraintAction(constraintName, constraint);
                    return result;
                }
                else if (token.d("PRIMARY") || token.d("UNIQUE") || token.d("CHECK"))
                {
                    TableConstraint constraint = Types.rP(lexer, this);
                    result = new AddConstraintAction(constraint);
                    return result;
                }
                // When the token equals SqlToken.H, Types.Q may add several definitions in one
                // clause. Otherwise a single definition is read below.
                if (token.Equals((SqlToken.H)))
                {
                    Types.Q(lexer, definitions, dialect);
                }
                else
                {
                    if (token.d("IF"))
                    {
                        lexer.W();
                        lexer.e("NOT");
                        lexer.e("EXISTS");
                        ifNotExists = true;
                    }

                    // The dialect's own column parser is used first, and Types.rY is used when
                    // there is no dialect or the dialect returns null.
                    ColumnDefinition2 definition = dialect != null ? dialect.ParseColumnDefinition(lexer) : null;
                    if (null == definition)
                    {
                        definition = Types.rY(lexer, dialect);
                    }
                    definitions.Add(definition);
                }
                result = new AddColumnAction(definitions, hasColumnKeyword, ifNotExists);
            }
            else if (token.d("DROP"))
            {
                // The first call passes over DROP and the second yields the following word. Unlike
                // PostgreSqlDialect, this path requires COLUMN or CONSTRAINT after DROP.
                lexer.W();
                token = lexer.W();
                if (token.d("COLUMN"))
                {
                    dropIfExists = Types.gK(lexer);
                    token = lexer.d();
                    ItemList<ColumnReference2> columns;
                    if (token.Equals((SqlToken.H)))
                    {
                        lexer.W();
                        columns = Types.H(lexer, this);
                        lexer.e(SqlToken.V.crr);
                    }
                    else
                    {
                        columns = Types.H(lexer, this);
                    }
                    // Each dropped column becomes a definition carrying only its name. Columns
                    // without a name give a definition whose V is null.
                    foreach (ColumnReference2 column in columns)
                    {
                        ColumnDefinition2 definition = new ColumnDefinition2();
                        definition.V = column.GetName();
                        definitions.Add(definition);
                    }
                    result = new DropColumnAction(definitions, dropIfExists);
                }
                else if (token.d("CONSTRAINT"))
                {
                    SqlTable constraintName = Types.rt(lexer, dialect);
                    result = new DropConstraintAction(constraintName);
                }
                else
                {
                    throw lexer.O(ErrorFactory.O("Unrecognized keyword: {0}", new object[] { token.crr }));
                }
            }
            else if (token.d("ALTER"))
            {
                // ALTER must be followed by COLUMN, and the whole definition, name and type, is
                // read by Types.rY.
                lexer.W(); // Clear ALTER
                lexer.e("COLUMN");
                ColumnDefinition2 definition = Types.rY(lexer, dialect);
                definitions.Add(definition);
                result = new AlterColumnTypeAction(definitions);
            }
            else if (token.d("RENAME"))
            {
                lexer.W();
                token = lexer.d();
                // Names are taken from the raw crr text of single tokens, without the dialect
                // formatting that PostgreSqlDialect applies through ColumnSqlFormatter.m.
                if (token.d("COLUMN"))
                {
                    lexer.e("COLUMN");
                    string oldName = lexer.W().crr;
                    lexer.e("TO");
                    string newName = lexer.W().crr;
                    result = new RenameColumnAction(new ColumnReference(oldName), new ColumnReference(newName));
                }
                else
                {
                    // The new table is rebuilt from the d(), H() and V() parts of the parsed name,
                    // the same pattern the constructor uses for the statement's own table.
                    lexer.e("TO");
                    SqlTable newTable = Types.rv(lexer, dialect);
                    result = new RenameTableAction(SqlTable.k(newTable.d(), newTable.H(), newTable.V()).k());
                }
            }
            else
            {
                throw lexer.O(ErrorFactory.O("Unrecognized keyword: {0}", new object[] { token.crr }));
            }
            return result;
        }
    }
    /// <summary>
    /// Holds a parsed view definition: an optional LOCAL or DERIVED marker, the view name, an
    /// optional column list and the defining query from Types.rH.
    /// </summary>
    public class CreateViewStatement : TableStatement
    {
        private bool local;
        private bool derived;
        private ItemList<ColumnReference2> columns = null;
        private JobHandle query = null;
        private CreateViewStatement(ConnectionOwner owner) : base(owner) { }
        public CreateViewStatement(NativeSqlText lexer, ConnectionOwner owner) : base(owner)
        {
            Parse(lexer);
        }
        private void Parse(NativeSqlText lexer)
        {
            SqlToken token = lexer.d();
            // At most one of LOCAL and DERIVED is read, and the other flag stays false.
            if (token.d("LOCAL"))
            {
                local = true;
                lexer.W();
            }
            else if (token.d("DERIVED"))
            {
                derived = true;
                lexer.W();
            }
            lexer.e("VIEW");
            table = Types.rt(lexer, dialect);
            explicitName = table.V();
            token = lexer.d();
            // The column list is optional. When present, it is read between SqlToken.H and
            // SqlToken.V, and without it columns stays null, so GetColumns can return null for
            // views.
            if (token.Equals((SqlToken.H)))
            {
                lexer.W();
                columns = Types.A(lexer, (TableStatement)this);
                lexer.e(SqlToken.V.crr);
            }
            lexer.e("AS");
            query = Types.rH(lexer, dialect);
        }
        public override void Accept(SqlVisitor visitor) { }
        /// <summary>
        /// Uses the private constructor so nothing is re-parsed, then copies state through
        /// CopyFrom.
        /// </summary>
        public override object Clone()
        {
            CreateViewStatement copy = new CreateViewStatement(dialect);
            copy.CopyFrom(this);
            object result = copy;
            return result;
        }
        /// <summary>
        /// The column list and query are shared with the source view, not duplicated. local is read
        /// through Position(), which returns that flag.
        /// </summary>
        protected override void CopyFrom(TableStatement other)
        {
            base.CopyFrom(other);
            CreateViewStatement source = (CreateViewStatement)other;
            columns = source.GetColumns();
            local = source.Position();
            derived = source.IsDerived();
            query = source.GetQuery();
        }
        public override ItemList<ColumnReference2> GetColumns()
        {
            ItemList<ColumnReference2> value = columns;
            return value;
        }
        public bool Position()
        {
            bool value = local;
            return value;
        }
        public bool IsDerived()
        {
            bool value = derived;
            return value;
        }
        public JobHandle GetQuery()
        {
            JobHandle value = query;
            return value;
        }
    }
    /// <summary>
    /// Root of the expression tree. Each subclass reports whether it is constant and its data type,
    /// and supports Clone through CopyFrom.
    /// </summary>
    public abstract class Expression : ISqlNode
    {
        public abstract bool IsConstant();
        public abstract ConstantInfo GetDataType();
        public abstract object Clone();
        protected abstract void CopyFrom(Expression other);
        protected Expression() { }
    }
    /// <summary>
    /// A named or aliased column-like expression. Name, alias and nullability are fixed at
    /// construction, and only the metadata can be changed through SetMetadata.
    /// </summary>
    public abstract class ColumnReference2 : Expression, ISqlVisitable
    {
        private readonly string name;
        private readonly string alias;
        private readonly bool nullable;
        private ColumnProperties metadata;
        protected ColumnReference2(string name, string alias, bool nullable)
        {
            this.name = name;
            this.alias = alias;
            this.nullable = nullable;
        }
        public virtual string GetName()
        {
            string value = this.name;
            return value;
        }
        public virtual string GetAlias()
        {
            string value = alias;
            return value;
        }
        public virtual SqlTable GetTable()
        {
            SqlTable value = null;
            return value;
        }
        public string GetTableName()
        {
            SqlTable table = GetTable();
            string result;
            if (table != null)
            {
                result = table.V();
            }
            else
            {
                result = null;
            }
            return result;
        }
        /// <summary>
        /// Appends the table's x() form and then the name, or the alias when the name is null. The
        /// separating dot is written only after the k() check on the builder passes.
        /// </summary>
        public string GetQualifiedName()
        {
            SqlBuilder builder = new SqlBuilder();
            SqlTable table = GetTable();
            string result;
            if (table != null)
            {
                builder.XX(table.x());
            }
            if (builder.k() > 0)
            {
                builder.XX(".");
            }
            if (this.GetName() != null)
            {
                builder.XX(this.GetName());
            }
            else if (this.GetAlias() != null)
            {
                builder.XX(this.GetAlias());
            }
            result = builder.ToString();
            return result;
        }
        public virtual Expression GetOperand()
        {
            Expression value = null;
            return value;
        }
        public virtual bool IsDistinct()
        {
            bool value = false;
            return value;
        }
        public virtual bool IsSelectable()
        {
            bool value = true;
            return value;
        }
        public abstract bool Equals(string other);
        /// <summary>
        /// Uses the operand's data type when GetOperand returns one, and ConstantInfo.t()
        /// otherwise. The base GetOperand always returns null, so it falls back unless a subclass
        /// overrides it.
        /// </summary>
        public virtual ConstantInfo GetResultType()
        {
            Expression operand = GetOperand();
            ConstantInfo result;
            if (operand != null)
            {
                result = operand.GetDataType();
            }
            else
            {
                result = ConstantInfo.t();
            }
            return result;
        }
        public virtual Expression GetChild()
        {
            Expression value = null;
            return value;
        }
        public virtual bool IsNullable()
        {
            bool value = nullable;
            return value;
        }
        public ColumnProperties GetMetadata()
        {
            ColumnProperties value = metadata;
            return value;
        }
        public void SetMetadata(ColumnProperties value)
        {
            metadata = value;
        }
        public void Accept(SqlVisitor visitor)
        {
            visitor.YN(this);
        }
        /// <summary>
        /// Only metadata is copied, because name, alias and nullable are readonly and must come
        /// from the copy's constructor.
        /// </summary>
        protected override void CopyFrom(Expression other)
        {
            ColumnReference2 source = (ColumnReference2)other;
            metadata = source.metadata;
        }
    }
}
