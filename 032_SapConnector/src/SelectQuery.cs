using System;

namespace SapConnector
{
	/// <summary>
	/// A SELECT query.
	/// </summary>
	internal class SelectQuery : TableSource
	{
		/// <summary>
		/// A nested SELECT query that this one is built upon, or null if there is none.
		/// </summary>
		public SelectQuery NestedQuery;
		/// <summary>
		/// If true, only DISTINCT rows will be fetched.
		/// </summary>
		public bool Distinct = false;

		/// <summary>
		/// Constructs a blank SELECT query.
		/// </summary>
		public SelectQuery()
		{
		}

		/// <summary>
		/// Constructs a SELECT query by parsing a token string.
		/// </summary>
		/// <param name="tokens">The token string that represents this SELECT query.</param>
		public SelectQuery(NameParser tokens)
		{
			// The 'SELECT' bit has been chopped, so start at FROM...
			Parse(tokens, false);
		}

		/// <summary>
		/// Constructs a SELECT query by parsing a token string.
		/// </summary>
		/// <param name="tokens">The token string that represents this SELECT query.</param>
		/// <param name="subquery">True if this is a sub query. Affects the way terminal expressions are parsed.</param>
		public SelectQuery(NameParser tokens, bool subquery)
		{
			// The 'SELECT' bit has been chopped, so start at FROM...
			Parse(tokens, subquery);
		}

		/// <summary>
		/// The real constructor for a SELECT query.
		/// </summary>
		/// <param name="tokens">The token string that represents this SELECT query.</param>
		/// <param name="subquery">True if this is a sub query. Affects the way terminal expressions are parsed.</param>
		protected internal virtual void Parse(NameParser tokens, bool subquery)
		{
			// Read command directives
			this.ParseModifiers(tokens);

			// Expect FROM
			this.R(tokens, "FROM");

			// Nothing more to read
			if (tokens.p().f())
			{
				return;
			}

			// Read table names
			ParseFrom(tokens);

			// Read field names
			g(tokens, false, subquery);

			// Read optional keywords (the order in which these appear is flexible)
			bool orderBy = false, groupBy = false;
			// ORDER BY and GROUP BY may come in either order, but each is read at most once. A
			// repeated clause stops the loop and is left for the checks below.
			while (true)
			{
				if (tokens.p().Equals("ORDER") && !orderBy)
				{
					ParseOrderBy(tokens, subquery);
					orderBy = true;
				}
				else if (tokens.p().Equals("GROUP") && !groupBy)
				{
					this.ParseGroupBy(tokens, subquery);
					groupBy = true;
				}
				else
				{
					break;

				}

			}

			if (tokens.p().Equals("HAVING"))
			{
				ParseHaving(tokens);
				if (tokens.p().Equals("ORDER") && !orderBy)
				{
					ParseOrderBy(tokens, subquery);
					orderBy = true;
				}
			}
			if (tokens.p().Equals("LIMIT"))
			{
				ParseLimit(tokens);
			}

			// If there's a UNION (or UNION ALL) there's another SELECT statement tacked on the end which we should treat as a subtree of this one...
			base.I(tokens);
		}

		/// <summary>
		/// Clones this SELECT query partially. The field names, table names, condition trees, group by, order by, limit and offset fields are not cloned and can be manually set afterwards. All other fields are cloned.
		/// </summary>
		/// <returns>The clone.</returns>
		protected internal override TableSource Clone()
		{
			SelectQuery clone = new SelectQuery();
			clone.Distinct = Distinct;
			if (NestedQuery != null)
			{
				// Only the nested query is copied deeply, through w(). Fields and conditions are
				// copied shallowly, as the summary states.
				clone.NestedQuery = (SelectQuery)((TableSource)NestedQuery).w();
			}
			return clone;
		}

		/// <summary>
		/// Converts this SELECT query to its corresponding SQL string.
		/// </summary>
		/// <param name="style">The syntax to use.</param>
		/// <returns>The corresponding SQL string.</returns>
		public override string ToSql(QuoteStyle style)
		{
			TextBuilder sql = new TextBuilder();

			// == SELECT ==
			sql.VJ("SELECT ");
			if (Distinct)
			{
				sql.VJ("DISTINCT ");
			}

			if (blr)
			{
				sql.VJ("_LAST_ ");
			}

			// t holds the row count and -1 means no limit. When the style writes TOP, the count is
			// emitted here and cleared so it is not written again as a trailing LIMIT.
			bool limit = t >= 0;
			if (limit && style.w())
			{
				sql.VJ(" TOP ").VJ(t).VJ(" ");
				limit = false;
			}

			// == Fields ==
			M(sql, style);

			// == FROM ==
			if (T == null || T.Length == 0)
			{
				// When there is no FROM table, only the SELECT list is emitted.
				return sql.ToString();
			}

			sql.VJ(" FROM ").VJ(style.w(T));
			if (i != null && !i.Equals(""))
			{
				sql.VJ(" AS " + style.w(i));
			}

			// JOINS
			if (blp != null)
			{
				for (int index = 0; index < blp.l(); index++)
				{
					// Tables that were listed with commas are stored as "NATURAL" joins and
					// written back out with commas.
					if (blp.j(index).U.Equals("NATURAL"))
					{
						sql.VJ(", ");
					}
					else
					{
						sql.VJ(" " + blp.j(index).U + " JOIN ");
					}
					sql.VJ(style.w(blp.j(index).N));
					if (blp.j(index).P != null && !blp.j(index).P.Equals(""))
					{
						sql.VJ(" AS " + style.w(blp.j(index).P));
					}
					if (blp.j(index).g != null)
					{
						// An ON condition is written only when it is a single Comparison. Any
						// other condition type is left out of the text.
						if ((object)blp.j(index).g is Comparison)
						{
							Comparison comparison = (Comparison)((object)blp.j(index).g);
							sql.VJ(" ON " + style.w(comparison.Q.E) + " " + comparison.R + " " + style.w(comparison.blz.E));
						}
					}
				}
			}

			// == WHERE ==
			if (bln != null)
			{
				sql.VJ(" WHERE ");
				this.c(sql, style);
			}

			// == GROUP BY ==
			if (G.l() > 0)
			{
				sql.VJ(" GROUP BY ");
				for (int index = 0; index < G.l(); index++)
				{
					if (index > 0)
					{
						sql.VJ(", ");
					}
					sql.VJ(style.w(G.j(index).E));
				}
			}

			// == ORDER BY ==
			if (blo.l() > 0)
			{
				sql.VJ(" ORDER BY ");
				for (int index = 0; index < blo.l(); index++)
				{
					if (index > 0)
					{
						sql.VJ(", ");
					}
					sql.VJ(style.w(blo.j(index).bmb)).VJ(" ").VJ(this.SortDirectionToSql(blo.j(index).c));
				}
			}

			// == LIMIT ==
			if (limit && style.d())
			{
				sql.VJ(" LIMIT ");
				// The offset is written in the "offset,count" form only when one was parsed and
				// the style supports it. For example, bls=20 and t=10 give "LIMIT 20,10".
				if (bls != -1 && style.s())
				{
					sql.VJ(bls + ",");
				}
				sql.VJ(t);
			}

			return sql.ToString();
		}

		/// <summary>
		/// Converts an ascending/descending value into SQL format.
		/// </summary>
		private string SortDirectionToSql(SortDirection direction)
		{
			if (direction == SortDirection.Descending)
			{
				return "DESC";
			}
			return "ASC";
		}

		/// <summary>
		/// Reads any directive keywords from the command, such as _LAST_, TOP and DISTINCT.
		/// </summary>
		/// <param name="tokens">The token string.</param>
		public void ParseModifiers(NameParser tokens)
		{
			ConstantSpec token = tokens.R();
			if (token.Y("_LAST_"))
			{
				tokens.g();
				blr = true;
			}
			else if (token.Y("TOP"))
			{
				tokens.g();
				ParseTop(tokens);
			}
			else if (token.Y("DISTINCT"))
			{
				tokens.g();
				Distinct = true;
			}
		}

		/// <summary>
		/// Reads join type and join condition keywords from the token string and adds it to the supplied lists.
		/// </summary>
		/// <param name="tokens">The token string.</param>
		/// <param name="tables">The list that holds the table names of the join so far.</param>
		/// <param name="aliases">The list that holds the aliases of the join so far.</param>
		/// <param name="naturalJoin">Set when a comma-separated table follows.</param>
		public void ParseJoin(NameParser tokens, ItemList2<ConstantSpec> tables, ItemList2<string> aliases, bool[] naturalJoin)
		{
			// The join keyword should be next.
			while (true)
			{
				// Check for FULL, LEFT, RIGHT or CROSS
				ConstantSpec token = tokens.R();
				bool hasKeyword = false;
				string joinType = "";
				if (token.Equals("FULL") || token.Equals("LEFT") || token.Equals("RIGHT") || token.Equals("CROSS"))
				{
					joinType += token.E.ToUpper();
					tokens.g();
					token = tokens.R();
					hasKeyword = true;
				}

				// Check for INNER or OUTER
				if (token.Equals("INNER") || token.Equals("OUTER"))
				{
					if (hasKeyword)
					{
						joinType += " ";
					}
					joinType += token.E.ToUpper();
					tokens.g();

					token = tokens.R();
					hasKeyword = true;
				}

				// If we had at least one of these keywords, the next one must be JOIN
				if (hasKeyword)
				{
					tokens.k("JOIN");
				}
				else
				{
					// A bare JOIN is an inner join
					if (token.Equals("JOIN"))
					{
						joinType = "INNER";
						tokens.g();
					}
					else
					{
						break;

					}

				}

				JoinItem join = new JoinItem();
				ParseTableSource(tokens, tables, aliases, naturalJoin);
				join.U = joinType;
				// The table just read by ParseTableSource is the last entry in the list.
				// ConstantSpec.bmh stands in when no table was read.
				join.p = (tables.o() > 0 ? tables.f() : ConstantSpec.bmh);
				join.N = (join.p.Equals(ConstantSpec.bmh) ? "" : join.p.E);
				join.P = (aliases.o() > 0 ? aliases.f() : "");

				// Optionally expect an ON
				if (tokens.R().Equals("ON"))
				{
					tokens.k("ON");

					// Join condition...
					join.g = q(tokens);
				}
				blp.Add(join);
			}
		}

		/// <summary>
		/// Reads table names from a token string.
		/// </summary>
		/// <param name="tokens">The token string.</param>
		public void ParseFrom(NameParser tokens)
		{
			if (!tokens.p().Equals("FROM"))
			{
				throw tokens.v(Localizer.M("Expected FROM. Found: {0}", tokens.p()));
			}

			ItemList2<ConstantSpec> tables = new ItemList2<ConstantSpec>();
			ItemList2<string> aliases = new ItemList2<string>();
			// new bool[1] serves as an out flag that ParseSelectItem sets when a comma precedes a
			// table.
			ParseTableSource(tokens, tables, aliases, new bool[1]);
			if (tables.o() > 0)
			{
				blm = tables.f();
				T = blm.E;
				i = (aliases.o() > 0 ? aliases.f() : "");
			}
			if (blk.w() <= 0)
			{
				tokens.v(Localizer.M("Syntax error near [{0}]", tokens.p()));
			}

		}

		/// <summary>
		/// Reads table names from a token string.
		/// </summary>
		/// <param name="tokens">The token string.</param>
		/// <param name="tables">The list that holds the table names so far.</param>
		/// <param name="aliases">The list that holds the aliases so far.</param>
		/// <param name="naturalJoin">Set when a comma-separated table follows.</param>
		public void ParseTableSource(NameParser tokens, ItemList2<ConstantSpec> tables, ItemList2<string> aliases, bool[] naturalJoin)
		{
			ConstantSpec token = tokens.R();
			string schema = null;
			// SCHEMA
			if (token.Equals(ConstantSpec.bmi))
			{
				// This sequence consumes three tokens: the schema marker, the schema name, and the
				// token that follows.
				tokens.g();
				schema = tokens.g().E;
				token = tokens.g();
			}

			// This can either be an identifier or another select statement
			if (token.Equals("("))
			{
				tokens.g();
				token = tokens.R();
				if (token.Equals("SELECT"))
				{
					tokens.g();
					// A parenthesised SELECT becomes the nested query. A later one in the same
					// FROM clause replaces an earlier one.
					NestedQuery = new SelectQuery(tokens, true);
				}
				else
				{
					ParseNestedTables(tokens, tables, aliases, naturalJoin);
				}
				if (tokens.R().Equals(")"))
				{
					tokens.g();
				}
			}
			while (ParseSelectItem(tokens, tables, aliases, naturalJoin))
			{
				// Every table after the first that was reached through a comma is recorded as a
				// NATURAL join.
				if (naturalJoin[0])
				{
					JoinItem join = new JoinItem();
					join.U = "NATURAL";
					join.p = (tables.o() > 0 ? tables.f() : ConstantSpec.bmh);
					join.N = (join.p.Equals(ConstantSpec.bmh) ? "" : join.p.E);
					join.P = (aliases.o() > 0 ? aliases.f() : "");
					blp.Add(join);
				}
				naturalJoin[0] = false;
			}
		}

		/// <summary>
		/// Reads table names from a token string. This overload is for tables inside parentheses.
		/// </summary>
		/// <param name="tokens">The token string.</param>
		/// <param name="tables">The list that holds the table names so far.</param>
		/// <param name="aliases">The list that holds the aliases so far.</param>
		/// <param name="naturalJoin">Set when a comma-separated table follows.</param>
		private void ParseNestedTables(NameParser tokens, ItemList2<ConstantSpec> tables, ItemList2<string> aliases, bool[] naturalJoin)
		{
			// S tracks the parenthesis depth. It is incremented here and decremented only on a
			// matching ")".
			tokens.S++;
			while (true)
			{
				ParseTableSource(tokens, tables, aliases, naturalJoin);

				// Prematurely reached end?
				ConstantSpec token = tokens.R();
				if (token.f())
				{
					throw tokens.v(Localizer.M("Missing closing parenthesis."));
				}

				// Unwind one level
				if (token.Equals(")"))
				{
					tokens.g();
					tokens.S--;
					break;

				}

			}
		}

		/// <summary>
		/// Reads table names from a comma-separated list of aliases and table names.
		/// </summary>
		/// <param name="tokens">The token string.</param>
		/// <param name="tables">The list that holds the table names so far.</param>
		/// <param name="aliases">The list that holds the aliases so far.</param>
		/// <param name="naturalJoin">Set when a comma-separated table follows.</param>
		public bool ParseSelectItem(NameParser tokens, ItemList2<ConstantSpec> tables, ItemList2<string> aliases, bool[] naturalJoin)
		{
			// Grab name; try to get an AS but then accept without...
			ConstantSpec token = tokens.R();

			// Joins are handled here as well
			if (IsJoinKeyword(token))
			{
				ParseJoin(tokens, tables, aliases, naturalJoin);
				token = tokens.R();
			}

			// Only comma-separated lists allowed.
			if (token.Equals(","))
			{
				tokens.g();
				token = tokens.R();
				naturalJoin[0] = true;
				if (token.f() || IsTerminator(token))
				{
					throw tokens.v(Localizer.M("Syntax error near [{0}]", token));
				}
			}

			// If this is the terminator, we're done.
			if (IsTerminator(token))
			{
				return false;
			}

			// This could be a star
			if (token.Equals(ConstantSpec.P))
			{
				// A "*" ends the table list without recording a table.
				tokens.g();
				return false;
			}

			// Grab real name & AS if included
			ConstantSpec table = token;
			string alias = "";
			tokens.g();
			token = tokens.R();
			if (token.Equals("AS"))
			{
				tokens.g();
				token = tokens.R();
			}

			// Anything other than a comma, a terminator or a join keyword is an alias.
			if (!token.Equals(",") && !IsTerminator(token) && !IsJoinKeyword(token))
			{
				// Don't allow an alias called "AS".
				if (!IsAliasToken(token))
				{
					throw tokens.v(Localizer.M("Syntax error near [{0}]", tokens.p()));
				}

				// This token is the new alias
				alias = token.E;
				tokens.g();
			}

			// Don't allow a table called "AS".
			if (tokens.p().Equals("AS"))
			{
				throw tokens.v(Localizer.M("Syntax error near [{0}]", tokens.p()));
			}

			// Search anew...
			token = tokens.R();

			// Only a comma, a terminator or a join keyword may follow.
			if (!token.Equals(",") && !IsTerminator(token) && !IsJoinKeyword(token))
			{
				throw tokens.v(Localizer.M("Syntax error near [{0}]", token));
			}

			// The table is registered in three places: blk and A by table name, and J by alias,
			// but only when an alias is present.
			blk.w(table.E, alias);
			A.w(table.E, table);
			if (alias != null && !alias.Equals(""))
			{
				J.w(alias, table.E);
			}
			aliases.w(alias);
			tables.w(table);
			return true;
		}

		/// <summary>
		/// Merges the nested query into this query.
		/// </summary>
		public void MergeFrom()
		{
			// With no nested query there is nothing to fold in, and this query is left exactly as
			// it was.
			if (NestedQuery == null)
			{
				return;
			}

			// Merge the conditions
			Condition levelConds = bln;
			// This query's own aliases are resolved first, while its field list (bll) still holds
			// them. The field list is replaced further down, and the lookups after that point
			// would miss.
			this.ReplaceConditionAliases(levelConds, false);
			Condition unionConds = NestedQuery.bln;
			this.ReplaceConditionAliases(unionConds, true); // Use the alias
			if (unionConds != null && levelConds != null)
			{
				// Both filters must hold after merging, so they are joined with AND. The nested
				// filter goes on the left.
				bln = new BinaryFilter(ConditionOperator.And, unionConds, levelConds);
			}
			else if (unionConds != null)
			{
				bln = unionConds;
			}
			else if (levelConds != null)
			{
				bln = levelConds;
			}

			// Merge the order by
			ColumnSet<OrderItem> levelOrder = new ColumnSet<OrderItem>();
			foreach (OrderItem item in blo)
			{
				levelOrder.Add(ReplaceOrderAlias(item, false));
			}
			// Nested ORDER BY items come first and this level's items follow. A nested item is
			// dropped when this level sorts the same column in the opposite direction.
			ColumnSet<OrderItem> mergedOrder = new ColumnSet<OrderItem>();
			if (NestedQuery.blo != null)
			{
				foreach (OrderItem nestedItem in NestedQuery.blo)
				{
					OrderItem replaced = ReplaceOrderAlias(nestedItem, true);
					string name = replaced.bmb;
					OrderItem match = null;
					foreach (OrderItem existing in levelOrder)
					{
						// Only a clash of direction drops the nested item. If both levels sort the
						// same column the same way, the column appears twice in the merged list.
						if (StringSlicer.j(name, existing.bmb) && replaced.c != existing.c)
						{
							match = existing;
							break;
						}
					}
					if (match == null)
					{
						mergedOrder.Add(replaced);
					}
				}
			}
			foreach (OrderItem item in levelOrder)
			{
				mergedOrder.Add(item);
			}
			blo = mergedOrder;

			// Merge group by clauses
			ColumnSet<ConstantSpec> levelGroup = new ColumnSet<ConstantSpec>();
			foreach (ConstantSpec token in G)
			{
				levelGroup.Add(this.ReplaceTokenAlias(token, false));
			}
			ColumnSet<ConstantSpec> mergedGroup = new ColumnSet<ConstantSpec>();
			if (NestedQuery.G != null)
			{
				foreach (ConstantSpec nestedToken in NestedQuery.G)
				{
					ConstantSpec replaced = this.ReplaceTokenAlias(nestedToken, true), match = null;
					// This searches mergedGroup, which at this point holds only nested items.
					// Duplicates among the nested tokens are skipped, but duplicates between the
					// nested and outer lists are kept.
					foreach (ConstantSpec existing in mergedGroup)
					{
						if (replaced.Equals(existing))
						{
							match = existing;
							break;
						}
					}
					if (match == null)
					{
						mergedGroup.Add(replaced);
					}
				}
			}
			foreach (ConstantSpec token in levelGroup)
			{
				mergedGroup.Add(token);
			}
			G = mergedGroup;

			// Merge fields
			if (!NestedQuery.HasWildcardColumn())
			{
				if (this.HasWildcardColumn())
				{
					bll = NestedQuery.bll;
				}
				else
				{
					// Remove aliases befor we merge field lists
					ColumnSet<ColumnRule> columns = new ColumnSet<ColumnRule>();
					foreach (ColumnRule column in bll)
					{
						columns.Add(this.ReplaceColumnAlias(column, false));
					}
					bll = columns;
				}
			}

			// The smaller of the two row limits wins, with -1 meaning no limit. For example, an
			// outer limit of 10 and a nested limit of 5 give 5. An outer -1 and a nested 5 also
			// give 5.
			if (t > -1 && NestedQuery.t > -1)
			{
				if (NestedQuery.t < t)
				{
					t = NestedQuery.t;
				}
			}
			else if (NestedQuery.t > -1)
			{
				t = NestedQuery.t;
			}

			// Merge fields, from, and tables list
			T = NestedQuery.T;
			i = NestedQuery.i;
			blk = NestedQuery.blk;
			J = NestedQuery.J;
			NestedQuery = null;
		}

		/// <summary>
		/// Replaces the specified alias in an order by index with its field name and changes it to an index again, if possible.
		/// </summary>
		/// <param name="item">The order by field.</param>
		/// <param name="useNested">True to include aliases.</param>
		private OrderItem ReplaceOrderAlias(OrderItem item, bool useNested)
		{
			ConstantSpec token = this.ReplaceTokenAlias(new ConstantSpec(item.bmb, ColumnKind.Identifier), useNested);
			if (token != null && !token.f())
			{
				return new OrderItem(token, item.c);
			}
			return item;
		}

		/// <summary>
		/// Replaces aliases with their real field names (or indexes).
		/// </summary>
		private void ReplaceConditionAliases(Condition condition, bool useNested)
		{
			if (condition is BinaryFilter)
			{
				BinaryFilter filter = (BinaryFilter)(object)condition;
				this.ReplaceConditionAliases(filter.U, useNested);
				this.ReplaceConditionAliases(filter.A, useNested);
			}
			else if (condition is Comparison)
			{
				Comparison comparison = (Comparison)(object)condition;
				comparison.Q = this.ReplaceTokenAlias(comparison.Q, useNested);
				comparison.blz = this.ReplaceTokenAlias(comparison.blz, useNested);

				comparison.B = (ColumnReference)(object)this.ReplaceColumnAlias(comparison.B, useNested);
				comparison.h = (ColumnReference)(object)this.ReplaceColumnAlias(comparison.h, useNested);
			}
		}

		private ConstantSpec ReplaceTokenAlias(ConstantSpec token, bool useNested)
		{
			if (token == null)
			{
				return token;
			}
			if (token.f())
			{
				return token;
			}
			if (token.y != ColumnKind.Identifier)
			{
				return token;
			}

			// In nested mode the token is resolved only against the nested field list. In outer
			// mode it goes through this level's field list first and is then matched against the
			// nested field list.
			if (useNested)
			{
				ColumnRule column = FindColumn(token.E, NestedQuery.bll);
				if (column != null)
				{
					return new ConstantSpec(column.q, token.y);
				}
			}
			else
			{
				ColumnRule column = FindColumn(token.E, bll);
				if (column != null)
				{
					ColumnRule nestedColumn = FindColumn(column.q, NestedQuery.bll);
					if (nestedColumn != null)
					{
						// When the nested field is a literal, the outer field's alias (r) is used
						// instead of the nested field's q.
						string name = (nestedColumn.Y == global::ColumnKind.Literal) ? column.r : nestedColumn.q;
						return new ConstantSpec(name, token.y);
					}
				}
			}

			return token;
		}

		/// <summary>
		/// Replaces the aliases in part of a shared/common SELECT statement with their corresponding alias names.
		/// </summary>
		/// <param name="column">A value expression.</param>
		/// <param name="useNested">True to resolve against the nested query's fields only, false to resolve against this query's fields first.</param>
		/// <returns>The expression with its alias replaced.</returns>
		private ColumnRule ReplaceColumnAlias(ColumnRule column, bool useNested)
		{
			if (column == null)
			{
				return null;
			}
			if (column.Y == global::ColumnKind.Expression)
			{
				if (column is ColumnReference)
				{
					ColumnReference reference = (ColumnReference)(object)column;
					if (reference.K != null)
					{
						ColumnIndex values = new ColumnIndex();
						foreach (object value in reference.K)
						{
							if (value is ConstantSpec)
							{
								values.Add(this.ReplaceTokenAlias((ConstantSpec)value, useNested));
							}
							else if (value is ColumnRule)
							{
								values.Add(this.ReplaceColumnAlias((ColumnRule)value, useNested));
							}
							else
							{
								values.Add(value);
							}
						}
						reference.K = values;
						return reference;
					}
				}
				return column;
			}
			if (column.Y == global::ColumnKind.Name)
			{
				if (useNested)
				{
					ColumnRule nestedColumn = FindColumn(column.q, NestedQuery.bll);
					if (nestedColumn != null)
					{
						ColumnRule aliased = FindColumn(nestedColumn.r, NestedQuery.bll);
						if (aliased != null)
						{
							string alias = CommonHelpers.IsNullOrEmpty(column.r) ? "" : aliased.r;
							return new ColumnRule(aliased.i, nestedColumn.q, alias, nestedColumn.U);
						}
					}
				}
				else
				{
					string table = column.i;
					string name = column.q;
					ColumnRule own = FindColumn(name, bll);
					if (own != null)
					{
						table = own.i;
						name = own.q;
					}
					ColumnRule nestedColumn = FindColumn(name, NestedQuery.bll);
					if (nestedColumn != null)
					{
						// If column.r is non-empty, own must have been found to get here. When own
						// is null this line would dereference null.
						string alias = CommonHelpers.IsNullOrEmpty(column.r) ? "" : own.r;
						ColumnRule merged = new ColumnRule(table, nestedColumn.q, alias, nestedColumn.U);
						merged.Y = nestedColumn.Y;
						return merged;
					}
				}
			}
			return column;
		}

		/// <summary>
		/// Locates the full version of an alias by searching field list.
		/// </summary>
		/// <param name="name">The short version of the alias or name.</param>
		/// <param name="columns">The field list.</param>
		/// <returns>The field's full version or null if it wasn't found.</returns>
		private static ColumnRule FindColumn(string name, ColumnSet<ColumnRule> columns)
		{
			foreach (ColumnRule column in columns)
			{
				// FindColumn matches either the field's q or its alias r, so a name equal to one
				// column's alias and another column's q returns whichever column comes first in
				// the list.
				if (name != null && (StringSlicer.j(name, column.q) || StringSlicer.j(name, column.r)))
				{
					return column;
				}
			}
			return null;
		}

		/// <summary>
		/// Returns true if any field of this query is a wildcard, false otherwise.
		/// </summary>
		public bool HasWildcardColumn()
		{
			foreach (ColumnRule column in bll)
			{
				if (column.q != null && column.q.Equals("*"))
				{
					return true;
				}
			}
			return false;
		}

		private bool IsJoinKeyword(ConstantSpec token)
		{
			return token.Y("JOIN") || token.Y("INNER") || token.Y("OUTER") || token.Y("LEFT") || token.Y("RIGHT") || token.Y("CROSS") || token.Y("FULL");
		}

		private bool IsTerminator(ConstantSpec token)
		{
			return token.f() || token.Y("WHERE") || token.Y("LIMIT") || token.y == ColumnKind.Terminator || token.Y("GROUP") || token.Y("ORDER") || token.Y("HAVING") || token.Equals("ON") || token.Equals(")");
		}

		private bool IsAliasToken(ConstantSpec token)
		{
			return token.y == ColumnKind.Identifier || token.y == ColumnKind.QuotedIdentifier;
		}

		/// <summary>
		/// Reads order by fields and sort directions from the token string.
		/// </summary>
		/// <param name="tokens">The token string.</param>
		/// <param name="subquery">True if this is a sub query.</param>
		public void ParseOrderBy(NameParser tokens, bool subquery)
		{
			ConstantSpec token = tokens.p();
			if (token.f())
			{
				return;
			}
			if (!token.Equals("ORDER"))
			{
				throw tokens.v(Localizer.M("Expected ORDER. Found: {0}", token));
			}
			tokens.k("BY");

			// A column must follow BY
			ConstantSpec next = tokens.g();
			if (next.f())
			{
				throw tokens.v(Localizer.M("Expected identifier but found {0} with value {1} instead.", next.y, next.E));
			}

			// Try to find a star field first
			bool hasStar = false;
			foreach (ColumnRule column in bll)
			{
				if (column.q != null && column.q.Equals("*"))
				{
					hasStar = true;
					break;
				}
			}

			while (true)
			{
				OrderItem item = this.ParseOrderItem(tokens);
				if (item.e != null && item.e.y == ColumnKind.Number && !hasStar)
				{
					bool[] parsed = new bool[1];
					int index = TryParseInt(item.e, parsed);
					if (!parsed[0])
					{
						throw tokens.v(Localizer.M("Expected a number or ','. Found '{0}' instead.", item.e.E));
					}
					// Numeric ORDER BY positions are 1-based. For example, 2 refers to bll.j(1).
					// When any field is "*", numbers are left as they are, because positions
					// cannot be resolved.
					if (index > 0 && index <= bll.l())
					{
						ColumnRule column = bll.j(index - 1);
						item.bmb = column.q;
					}
					else
					{
						throw tokens.v(Localizer.M("Index out of range: The index must be between 1 and {0}.", bll.l()));
					}
				}
				blo.Add(item);

				next = tokens.p();
				if (next.f())
				{
					break;
				}
				string value = next.E;

				if (StringSlicer.j(value, ","))
				{
					tokens.g();
				}
				else if ((StringSlicer.j(value, "GROUP") && !next.w) || (StringSlicer.j(value, "LIMIT") && !next.w) || (subquery && StringSlicer.j(value, ")") && !next.w) || next.y == ColumnKind.Terminator)
				{
					// Do nothing since it's valid.
					break;

				}
				else
				{
					throw tokens.v(Localizer.M("Expected a column name or ','. Found '{0}' instead.", next));
				}
			}
		}

		private OrderItem ParseOrderItem(NameParser tokens)
		{
			ConstantSpec column = tokens.p();
			SortDirection direction = SortDirection.Ascending;

			// Sort direction
			ConstantSpec next = tokens.g();
			if (next.Equals("ASC"))
			{
				direction = SortDirection.Ascending;
				tokens.g();
			}
			else if (next.Equals("DESC"))
			{
				direction = SortDirection.Descending;
				tokens.g();
			}

			OrderItem item = new OrderItem(column, direction);
			return item;
		}

		private void ParseTop(NameParser tokens)
		{
			ParseCount(tokens, "TOP");
		}

		private void ParseLimit(NameParser tokens)
		{
			ParseCount(tokens, "LIMIT");
		}

		private void ParseCount(NameParser tokens, string keyword)
		{
			ConstantSpec token = tokens.p();
			if (token.f())
			{
				return;
			}
			if (!token.Equals(keyword))
			{
				throw tokens.v(Localizer.M("Expected {0}. Found: {1}", keyword, token.E));
			}

			// Read the count token
			ConstantSpec count = tokens.g();

			// If the count is enclosed in braces, skip 'em
			if (count.y == ColumnKind.Symbol && count.Equals("("))
			{
				count = tokens.g();
				// This only checks that ")" comes next; the count itself is the token inside the
				// parentheses.
				tokens.R(")");
			}

			// Parse it as an int
			bool[] parsed = new bool[1];
			int first = TryParseInt(count, parsed), value = first;
			if (!parsed[0])
			{
				throw tokens.v(Localizer.M("Expected a number or ','. Found '{0}' instead.", count.E));
			}

			// If the next token is a comma, we're reading an offset
			int position = tokens.N();
			ConstantSpec separator = tokens.g();
			if (separator.Equals(","))
			{
				count = tokens.g();
				value = TryParseInt(count, parsed);
				if (!parsed[0])
				{
					throw tokens.v(Localizer.M("Expected a number or ','. Found '{0}' instead.", count.E));
				}
				// In "n,m" form the first number is the offset and the second is the count. For
				// example, "LIMIT 20,10" gives bls=20 and t=10.
				bls = first;
			}
			else
			{
				// Rollback any tokens we consumed trying to find the offset
				while (tokens.N() > position)
				{
					tokens.Mk();
				}
			}

			t = value;
		}

		private int TryParseInt(ConstantSpec token, bool[] parsed)
		{
			// TryParseInt returns -1 and leaves parsed[0] false for non-number tokens and for text
			// int.Parse rejects. An OverflowException is not caught.
			int value = -1;
			parsed[0] = false;
			try
			{
				if (token.y == ColumnKind.Number)
				{
					value = int.Parse(token.E);
					parsed[0] = true;
				}
			}
			catch (FormatException)
			{
			}
			return value;
		}

		/// <summary>
		/// Reads the HAVING clause from the token string.
		/// </summary>
		/// <param name="tokens">The token string.</param>
		private void ParseHaving(NameParser tokens)
		{
			// Expect HAVING
			ConstantSpec token = tokens.p();
			if (!token.Equals("HAVING"))
			{
				throw Localizer.l("QueryException", "Expected HAVING. Found: {0}", token);
			}

			l = q(tokens);
		}

		/// <summary>
		/// Reads GROUP BY fields from the token string.
		/// </summary>
		private void ParseGroupBy(NameParser tokens, bool subquery)
		{
			// Expect GROUP
			ConstantSpec token = tokens.p();
			if (token.f())
			{
				return;
			}
			if (!token.Equals("GROUP"))
			{
				throw tokens.v(Localizer.M("Expected GROUP. Found: {0}", token));
			}

			// Expect BY
			tokens.k("BY");

			while (true)
			{
				// Expect a column name
				ConstantSpec next = tokens.k();
				G.Add(next);

				// Comma or end of field list
				next = tokens.g();
				if (next.f())
				{
					break;
				}

				if (next.Equals(","))
				{
					// Continue
				}
				else if (((subquery && next.Equals(")")) || next.Equals("LIMIT") || next.Equals("HAVING") || next.Equals("ORDER")) && !next.w || next.y == ColumnKind.Terminator)
				{
					// Do nothing since it's valid.
					break;

				}
				else
				{
					throw tokens.v(Localizer.M("Expected a column name or ','. Found '{0}' instead.", next));
				}
			}
		}
	}
}
