namespace QueryEngine {
	/// <summary>
	/// Normalization rule that hands a node to a fresh SubqueryNormalizer. CanApply gates it so
	/// that only nodes accepted by NormalizationRule.IsSimpleNode reach Apply.
	/// </summary>
	internal sealed class SelectRewriter : NormalizationRule {
		public SelectRewriter(IConnectionSource source, System.Collections.Generic.IList<System.Exception> errorList) : base(RuleKind.SelectExpansion, source, errorList) {
		}

		protected internal override void Apply(DbObject node) {
			// The normalizer gets no parent and shares this rule's error list, so any errors it
			// records land in the same collection.
			SubqueryNormalizer normalizer = new SubqueryNormalizer(null, errors);
			normalizer.Normalize(node, options);
		}

		protected internal override bool CanApply(DbObject node) {
			bool simple = NormalizationRule.IsSimpleNode(node);
			return simple;
		}
	}

	/// <summary>
	/// Qualifies unqualified column references in a SELECT statement with the alias of the table
	/// that owns them. It also expands a bare projection into one projection per source table. It
	/// walks the select list, join conditions, WHERE, GROUP BY, HAVING and ORDER BY in that order,
	/// using one ColumnMatcher whose mode is switched per clause.
	/// </summary>
	internal sealed class ColumnResolver3 : NormalizerBase {
		#region Nested Types

		/// <summary>
		/// Rewriter callback for ExpressionRewriter.Rewrite. IsCountTarget decides which nodes to
		/// replace and RewriteCount builds the replacement. Its setters must be called before use,
		/// because FindOwner reads the tables and context and IsCountTarget reads the mode and
		/// aliases.
		/// </summary>
		internal sealed class ColumnMatcher : ReferenceRewriter {
			#region Fields

			/// <summary>
			/// Candidate owner tables for the statement being rewritten. A null value means no
			/// column can find an owner.
			/// </summary>
			private NodeList<TableInfo> tables;
			/// <summary>
			/// Select-list columns that carry an alias. In GROUP BY, HAVING and ORDER BY modes
			/// these names are treated as alias references rather than table columns.
			/// </summary>
			private NodeList<Expression> aliasedColumns;
			private IConnectionSource context;
			/// <summary>
			/// Defaults to Select, which makes every unqualified column a target until the mode is
			/// changed.
			/// </summary>
			private ExecutionMode mode = ExecutionMode.Select;
			/// <summary>
			/// Holds the first ambiguous or unknown column found across all clauses. It is never
			/// reset, so one matcher serves exactly one statement.
			/// </summary>
			private System.Exception error = null;

			#endregion

			#region Ctor

			public ColumnMatcher() {
			}

			#endregion

			#region Methods

			public void SetMode(ExecutionMode value) {
				mode = value;
			}

			public void SetContext(IConnectionSource value) {
				context = value;
			}

			public void SetColumns(NodeList<TableInfo> value) {
				tables = value;
			}

			public void SetExpressions(NodeList<Expression> value) {
				aliasedColumns = value;
			}

			/// <summary>
			/// Returns true only for a ColumnExpression that has no table qualifier and is not an
			/// alias reference in the current clause.
			/// </summary>
			public bool IsCountTarget(Expr node, Expr parent) {
				if ((node is ProjectionClause) && (parent != null)) {
					return false;
				}

				if (!(node is ColumnExpression)) {
					return false;
				}

				var column = (ColumnExpression)node;

				if (column.GetTable() != null) {
					return false;
				}

				// SELECT and WHERE cannot refer to select-list aliases, so any unqualified column
				// is resolved against the tables. Join conditions run in Select mode too.
				if ((mode == ExecutionMode.Select) || (mode == ExecutionMode.Where)) {
					return true;
				}

				// With no aliases recorded, no name can be an alias, so the column is treated as a
				// table column.
				if ((aliasedColumns == null) || (aliasedColumns.GetCount() == 0)) {
					return true;
				}

				// Alias matches ignore case. For example, with the alias Total in the select list,
				// ORDER BY total stays unqualified.
				foreach (Expression aliased in aliasedColumns) {
					if (StringUtil.EqualsIgnoreCase(aliased.GetAlias(), column.GetName())) {
						return false;
					}
				}

				return true;
			}

			/// <summary>
			/// Asks every candidate table whether it owns the column, collecting all matches rather
			/// than stopping at the first, so that ambiguity can be detected.
			/// </summary>
			public Expr RewriteCount(Expr node, Expr parent) {
				var column = (ColumnExpression)node;
				var owners = new NodeList<TableInfo>();

				for (var index = 0; (tables != null) && (index < tables.GetCount()); index += 1) {
					TableInfo owner = FindOwner(tables.Get(index), column, context);
					if (owner != null) {
						owners.Add(owner);
					}
				}

				// Only the first error is kept. A column without exactly one owner is returned
				// unchanged; later columns are still qualified. The error is thrown only if the
				// statement asks to be validated.
				if (owners.GetCount() > 1) {
					if (error == null) {
						error = ExceptionFactory3.Create("Column Ambiguous Exception", "Column '{0}' is ambiguous.", new object[] { column.GetName() });
					}
				} else if (owners.GetCount() == 0) {
					if (error == null) {
						error = ExceptionFactory3.Create("Column Ambiguous Exception", "Unknown column '{0}'.", new object[] { column.GetName() });
					}
				}

				// Zero owners or two or more owners leave the node untouched. For example, id
				// found in both a and b yields two owners, records the ambiguity error, and
				// returns id unqualified.
				if (owners.GetCount() != 1) {
					return node;
				}
				return Qualify(column, owners.Get(0));
			}

			/// <summary>
			/// Returns the table passed in, never an inner table, when the column is found anywhere
			/// beneath it. This lets the qualifier always use the outer alias.
			/// </summary>
			private TableInfo FindOwner(TableInfo table, ColumnExpression column, IConnectionSource source) {
				TableInfo owner = null;

				// For a derived table, any projection in its select list counts as owning every
				// name, so a derived table selecting a star claims all columns.
				if (table.HasStatement()) {
					foreach (Expression selected in table.GetStatement().GetColumns()) {
						if (selected is ProjectionClause) {
							owner = table;
							break;
						}
						if (StringUtil.EqualsIgnoreCase(selected.GetAlias(), column.GetName())) {
							owner = table;
							break;
						}
					}
				} else if (table.HasNested()) {
					var statement = new JoinStatement((EmptyDialect)null);
					statement.SetColumns(new NodeList<Expression>());
					statement.SetFrom(table.GetNested());
					NodeList<TableInfo> nestedTables = IdentifierValidator.GetTables(statement, ColumnResolver3.Policy);

					foreach (TableInfo nested in nestedTables) {
						if (null != FindOwner(nested, column, source)) {
							owner = table;
							break;
						}
					}
				} else if (table.IsTable() && (source != null)) {
					IColumnInfo[] rows = source.GetTableRows(table.GetCatalog(), table.GetSchema(), table.GetName());

					foreach (IColumnInfo row in rows) {
						if (StringUtil.EqualsIgnoreCase(row.GetName(), column.GetName())) {
							owner = table;
							break;
						}
					}
				}

				return owner;
			}

			/// <summary>
			/// The new column is qualified by the owner's alias alone, and an existing column alias
			/// is carried over.
			/// </summary>
			private ColumnExpression Qualify(ColumnExpression column, TableInfo owner) {
				if (column.HasAlias()) {
					return new ColumnExpression(new TableInfo(owner.GetAlias()), column.GetName(), column.GetAlias());
				}
				return new ColumnExpression(new TableInfo(owner.GetAlias()), column.GetName());
			}

			public System.Exception GetError() {
				return error;
			}

			#endregion
		}

		#endregion

		#region Fields

		/// <summary>
		/// Shared, stateless policy passed to every IdentifierValidator.GetTables call in this
		/// class.
		/// </summary>
		private static readonly TransformPolicy Policy = new TransformPolicy(true);

		#endregion

		#region Methods

		public ColumnResolver3(NormalizerBase parent, System.Collections.Generic.IList<System.Exception> errorList) : base(parent, errorList) {
		}

		/// <summary>
		/// Resolves columns inside a nested join by wrapping it in a temporary statement and
		/// running RewriteNode on it. The original TableInfo is returned when nothing changed;
		/// otherwise a new one is built with the same name, alias and join but the rewritten nested
		/// source.
		/// </summary>
		private TableInfo ExpandNested(TableInfo table, IConnectionSource source) {
			if (!table.HasNested()) {
				return table;
			}

			var statement = new JoinStatement((EmptyDialect)null);
			statement.SetColumns(new NodeList<Expression>());
			statement.SetFrom(table.GetNested());
			this.RewriteNode(statement, source);
			TableInfo from = statement.GetFrom();

			// Reference comparison detects whether the recursive rewrite replaced the FROM tree,
			// which avoids allocating a new TableInfo when it did not.
			if ((object)from == (object)table.GetNested()) {
				return table;
			}
			return new TableInfo((string)null, (string)null, table.GetName(), table.GetAlias(), table.GetJoin(), from, (ColumnSet)null, (ReferenceOptions)null, (RoutineDef)null, (QueryHints)null);
		}

		/// <summary>
		/// Nodes that are not a ColumnSet are ignored. Child nodes are visited through ChildVisitor
		/// before this statement's own clauses, so inner subqueries are qualified first.
		/// </summary>
		public override void RewriteNode(DbObject node, IConnectionSource source) {
			if (!(node is ColumnSet)) {
				return;
			}

			// A node exposing left and right sides is handled only by rewriting each side; its own
			// clauses are not touched here.
			if ((node is IAliasedSource)) {
				this.RewriteNode(((IAliasedSource)node).GetLeft(), source);
				this.RewriteNode(((IAliasedSource)node).GetRight(), source);
				return;
			}

			var visitor = new ChildVisitor(this, traversalMode, source);
			node.Accept(visitor);

			// A statement with no source tables has nothing to qualify, so it returns before the
			// cast to JoinStatement.
			NodeList<TableInfo> tables = IdentifierValidator.GetTables(node, Policy);
			if (tables.GetCount() == 0) {
				return;
			}

			var statement = (JoinStatement)node;
			NodeList<Expression> columns = statement.GetColumns();
			var aliased = new NodeList<Expression>();
			var matcher = new ColumnMatcher();
			matcher.SetMode(ExecutionMode.Select);
			matcher.SetContext(source);
			matcher.SetColumns(tables);

			// The count is tracked by hand because projection expansion changes the list length
			// inside the loop.
			int count = statement.GetColumns().GetCount();
			int index = 0;
			while (index < count) {
				Expression column = columns.Get(index);
				if (column.HasAlias()) {
					aliased.Add(column);
				}

				// A column that already has a table qualifier, including a qualified projection,
				// is left as is.
				if (column.GetTable() != null) {
					index += 1;
				} else if (column is ProjectionClause) {
					for (var offset = 0; offset < tables.GetCount(); offset += 1) {
						TableInfo table = tables.Get(offset);
						var reference = new TableInfo(table.GetAlias());
						columns.Insert(index + offset, new ProjectionClause(reference));
					}
					int added = tables.GetCount();
					columns.RemoveAt(index + added);
					count -= 1;
					index += added;
					count += added;
				} else {
					// Rewrite returns the same instance when nothing was replaced, so the list is
					// written to only when a column was actually qualified.
					var rewritten = (Expression)ExpressionRewriter.Rewrite(column, null, matcher);
					if ((object)column != (object)rewritten) {
						columns.Set(index, rewritten);
					}
					index += 1;
				}
			}

			// Aliases are only installed after the select list is processed, so they affect the
			// later GROUP BY, HAVING and ORDER BY passes but never the select list itself.
			matcher.SetExpressions(aliased);
			statement.SetColumns(columns);

			// Nested sources in FROM and along the join chain are expanded before join conditions
			// are qualified.
			TableInfo from = statement.GetFrom();
			if (from.HasNested()) {
				from = this.ExpandNested(from, source);
			}

			ProjectionItem join = from.GetJoin();
			while (join != null) {
				TableInfo right = join.GetRight();
				if (right.HasNested()) {
					right = this.ExpandNested(right, source);
				}

				var condition = (CaptureFilter)ExpressionRewriter.Rewrite(join.GetCondition(), null, matcher);
				// A join is replaced only if its right side or its condition changed. The
				// replacement is spliced into the FROM tree by ExpressionRewriter.ReplaceJoin.
				if (((object)condition != (object)join.GetCondition()) || ((object)right != (object)join.GetRight())) {
					var replacement = new ProjectionItem(join.GetJoinType(), right, condition, join.GetModifiers(), join.GetTag());
					from = ExpressionRewriter.ReplaceJoin(from, join, replacement);
				}

				// The walk continues from the possibly replaced right side, so the chain after an
				// expanded nested source is still visited.
				join = right.GetJoin();
			}

			if ((object)from != (object)statement.GetFrom()) {
				statement.SetFrom(from);
			}

			// Each clause switches the matcher mode first, because IsCountTarget treats alias
			// names differently per mode.
			if (statement.GetWhere() != null) {
				matcher.SetMode(ExecutionMode.Where);
				statement.SetWhere((CaptureFilter)ExpressionRewriter.Rewrite(statement.GetWhere(), null, matcher));
			}

			// GROUP BY items are replaced in place and the list is then set back with its original
			// option.
			NodeList<Expr> groupBy = statement.GetGroupBy();
			if ((groupBy != null) && (groupBy.GetCount() > 0)) {
				matcher.SetMode(ExecutionMode.GroupBy);
				for (index = 0; index < groupBy.GetCount(); index += 1) {
					Expr item = groupBy.Get(index);
					Expr rewritten = ExpressionRewriter.Rewrite(item, null, matcher);
					if ((object)item != (object)rewritten) {
						groupBy.Set(index, rewritten);
					}
				}
				statement.SetGroupBy(groupBy, statement.GetGroupByOption());
			}

			if (statement.GetHaving() != null) {
				matcher.SetMode(ExecutionMode.Having);
				statement.SetHaving((CaptureFilter)ExpressionRewriter.Rewrite(statement.GetHaving(), null, matcher));
			}

			// ORDER BY entries are rebuilt as new OrderItem objects so that direction, null
			// ordering and alias are kept while the expression changes.
			NodeList<OrderItem> orderBy = statement.GetOrderBy();
			if ((orderBy != null) && (orderBy.GetCount() > 0)) {
				matcher.SetMode(ExecutionMode.OrderBy);
				for (index = 0; index < orderBy.GetCount(); index += 1) {
					OrderItem item = orderBy.Get(index);
					Expr expression = item.GetExpression();
					Expr rewritten = ExpressionRewriter.Rewrite(expression, null, matcher);
					if ((object)expression != (object)rewritten) {
						orderBy.Set(index, new OrderItem(rewritten, item.IsDescending(), item.GetNullOrder(), item.GetAlias()));
					}
				}
				statement.SetOrderBy(orderBy);
			}

			// All clauses are processed even when an error occurred. Only the first recorded error
			// is thrown, and only for statements that ask to be validated.
			if (statement.ShouldValidate() && (matcher.GetError() != null)) {
				throw matcher.GetError();
			}
		}

		#endregion
	}

	/// <summary>
	/// Visitor that drops a redundant DISTINCT or GROUP BY from a statement reading one base table,
	/// when the selected or grouped columns cover all of that table's key columns. Subqueries in
	/// FROM and in filters are visited with their own collector, and any exception they raise is
	/// swallowed.
	/// </summary>
	internal sealed class DependencyCollector : IVisitor {
		#region Fields

		private IConnectionSource source;

		#endregion

		#region Ctor
		public DependencyCollector(IConnectionSource value) {
			this.source = value;
		}
		#endregion

		#region Public methods

		/// <summary>
		/// Follows a table reference into a derived statement, a nested source and the join chain.
		/// A failure inside a derived statement is ignored, so that subquery is simply left
		/// unchanged.
		/// </summary>
		public void Traverse(TableInfo table) {
			ColumnSet statement;
			if (table.HasStatement()) {
				statement = table.GetStatement();
				try {
					statement.Accept(new DependencyCollector(source));
				} catch (System.Exception) { }
			}
			if (table.HasNested()) {
				var nested = table.GetNested();
				Traverse(nested);
			}
			if (table.HasJoin()) {
				var join = table.GetJoin();
				Traverse(join.GetRight());
			}
		}

		/// <summary>
		/// Only JoinStatement nodes are changed. Anything else passes through untouched.
		/// </summary>
		public void Traverse(DbObject node) {
			if ((node is JoinStatement)) {
				var statement = (JoinStatement)node;

				// The statement is skipped unless it has DISTINCT or a non-empty GROUP BY, and it
				// is also skipped when its select list has aggregates.
				if (!((statement.IsDistinct()) || (0 != statement.GetGroupBy().GetCount())) || StringUtility.HasAggregates(statement.GetColumns())) {
					return;
				}
				var from = node.GetFrom();

				// Key coverage is checked only for a plain table with no joins, since a join can
				// repeat key values.
				if (from.IsTable() && !from.HasJoin()) {
					IColumnInfo[] columns = new IColumnInfo[0];

					// If metadata cannot be read, columns stays empty, keys stay empty, and the
					// keys.CountItems() > 0 checks below prevent any change.
					if (source != null) {
						try {
							columns = source.GetTableRows(from.GetCatalog(), from.GetSchema(), from.GetName());
						} catch (System.Exception) { }
					}

					ItemList<IColumnInfo> keys = new ItemList<IColumnInfo>();
					foreach (IColumnInfo key in columns) {
						if (!key.IsKey()) {
							continue;
						}
						keys.Add(key);
					}

					// The filter returns 0 for a ColumnExpression named like a key column and -1
					// otherwise. CollectUnique gathers the matching select-list columns into
					// matched through it.
					var filter = new ColumnFilter<Expression>(keys);
					var matched = new NodeList<Expression>();
					IdentifierValidator.CollectUnique<Expression>(node.GetColumns(), matched, filter);

					// The distinct key names selected are compared with the number of key columns.
					// For example, with key (id, region) and a select list of id, REGION and name,
					// the count is 2 of 2 and DISTINCT is removed.
					if ((CountDistinctNames(matched) == keys.CountItems()) && (keys.CountItems() > 0)) {
						statement.SetDistinct(false);
					}

					// DISTINCT is also dropped when every GROUP BY item matches a select-list
					// alias. A non-Expression item keeps DISTINCT. The first item that is not
					// matched stops the scan.
					if (statement.IsDistinct() && (statement.GetGroupBy().GetCount() > 0)) {
						var coveredCount = 0;
						foreach (var item in statement.GetGroupBy()) {
							if (!(item is Expression)) {
								break;
							}

							bool found = false;
							var groupColumn = (Expression)item;
							foreach (var selected in statement.GetColumns()) {
								if (StringUtil.EqualsIgnoreCase(groupColumn.GetAlias(), selected.GetAlias())) {
									found = true;
									break;
								}
							}

							if (found) {
								coveredCount += 1;
								continue;
							}
							break;
						}

						if (coveredCount == statement.GetGroupBy().GetCount()) {
							statement.SetDistinct(false);
						}
					}

					// Each GROUP BY column is mapped to the select-list column that has the same
					// alias, so a grouping on an alias is checked against its underlying column.
					// Items that are not ColumnExpression are left out of the check.
					var groupColumns = new NodeList<Expression>();
					var index = 0;
					while (index < statement.GetGroupBy().GetCount()) {
						var groupItem = statement.GetGroupBy().Get(index);

						if ((groupItem is ColumnExpression)) {
							var column = (ColumnExpression)groupItem;
							foreach (var selected in node.GetColumns()) {
								if (((selected is ProjectionClause)) || !((selected is ColumnExpression))) {
									continue;
								}

								// Projections and non-column select items are skipped. An
								// unmatched group column is kept as written.
								if (StringUtil.EqualsIgnoreCase(selected.GetAlias(), column.GetAlias())) {
									column = (ColumnExpression)selected;
									break;
								}
							}

							groupColumns.Add(column);
						}

						index += 1;
					}

					// matched is reused, so it is cleared before collecting the key columns
					// present in GROUP BY.
					matched.Clear();
					IdentifierValidator.CollectUnique<Expression>(groupColumns, matched, filter);

					// GROUP BY is cleared only when it covers every key column and there is no
					// HAVING, since HAVING would need the grouping to stay.
					if ((CountDistinctNames(matched) == keys.CountItems()) && (keys.CountItems() > 0) && (statement.GetHaving() == null)) {
						statement.GetGroupBy().Clear();
					}
				}
			}
		}

		public void Traverse(Expression node) {
		}

		/// <summary>
		/// Only LiteralNode and CastNode2 filters carry a statement. If a node is both, the
		/// CastNode2 statement wins because it is read second.
		/// </summary>
		public void Traverse(CaptureFilter node) {
			ColumnSet statement = null;
			if ((node is LiteralNode)) {
				var literal = (LiteralNode)node;
				statement = literal.GetStatement();
			}

			if ((node is CastNode2)) {
				var cast = (CastNode2)node;
				statement = cast.GetStatement();
			}

			if (statement == null) {
				return;
			}

			try {
				statement.Accept(new DependencyCollector(source));
			} catch (System.Exception) { }
		}

		/// <summary>
		/// A span is wrapped as a TableInfo from its owner and name so that the table traversal
		/// handles it.
		/// </summary>
		public void Traverse(ColumnSpan node) {
			Traverse(new TableInfo(node.GetOwner(), node.GetName()));
		}

		/// <summary>
		/// Counts names once each, ignoring case. For example, [id, ID, name] gives 2. This keeps a
		/// key column selected twice from being counted twice.
		/// </summary>
		private static int CountDistinctNames(NodeList<Expression> nodes) {
			var names = new System.Collections.Generic.List<string>();
			foreach (var node in nodes) {
				if (!names.Exists(name => StringUtil.EqualsIgnoreCase(name, node.GetName()))) {
					names.Add(node.GetName());
				}
			}
			return names.Count;
		}

		#endregion

		#region Nested Types

		/// <summary>
		/// Duplicate filter that holds the key columns read from metadata and accepts only
		/// expressions naming one of them.
		/// </summary>
		internal sealed class ColumnFilter<T> : IDuplicateFilter<T> where T : Expression {
			#region Fields

			private readonly ItemList<IColumnInfo> keys;

			#endregion

			#region Ctor

			public ColumnFilter(ItemList<IColumnInfo> value) {
				this.keys = value;
			}

			#endregion

			#region Public methods

			/// <summary>
			/// Returns 0 to accept and -1 to reject. The IsKey check repeats the one already used
			/// when building the key list.
			/// </summary>
			public int AcceptUnique22(T item) {
				if (!(item is ColumnExpression)) {
					return -1;
				}
				var column = FindColumn(item.GetName());

				if (null == column) {
					return -1;
				}

				if (column.IsKey()) {
					return 0;
				}
				return -1;
			}

			#endregion

			#region Private methods
			/// <summary>
			/// Linear, case-insensitive search over the key columns. The enumerator is disposed
			/// even when a match returns early.
			/// </summary>
			private IColumnInfo FindColumn(string name) {
				ColumnEnumerator<IColumnInfo> enumerator = keys.CreateEnumerator();
				try {
					while (enumerator.MoveNext()) {
						var current = enumerator.Current;
						if (StringUtil.EqualsIgnoreCase(name, current.GetName())) {
							return current;
						}
					}
				} finally {
					if ((enumerator != null)) {
						((System.IDisposable)enumerator).Dispose();
					}
				}
				return null;
			}
			#endregion
		}

		#endregion
	}

	/// <summary>
	/// Shortens generated aggregate aliases longer than 128 characters to their first 128.
	/// Subqueries are handled first through ChildVisitor, and other columns are copied unchanged.
	/// </summary>
	internal sealed class LongTextTruncator : NormalizerBase {
		#region Ctor

		public LongTextTruncator(NormalizerBase parent, System.Collections.Generic.IList<System.Exception> errorList) : base(parent, errorList) {
		}

		#endregion

		#region Public methods

		public override void RewriteNode(DbObject node, IConnectionSource source) {
			if (!(node is ColumnSet)) {
				return;
			}

			if ((node is IAliasedSource)) {
				RewriteNode(((IAliasedSource)node).GetLeft(), source);
				RewriteNode(((IAliasedSource)node).GetRight(), source);
				return;
			}
			var visitor = new ChildVisitor(this, traversalMode, source);
			node.Accept(visitor);

			var statement = (JoinStatement)node;
			var columns = new NodeList<Expression>();
			var truncated = false;

			foreach (var column in statement.GetColumns()) {
				// An alias counts as generated when it equals, ignoring case, the alias of a fresh
				// AggregateTerm built from the same name and arguments. Only such aliases longer
				// than 128 characters are cut.
				if (((column is AggregateTerm)) && StringUtil.EqualsIgnoreCase(column.GetAlias(), new AggregateTerm(column.GetName(), ((AggregateTerm)column).GetArguments()).GetAlias()) && (column.GetAlias().Length > 128)) {
					truncated = true;
					string alias = column.GetAlias();
					alias = LikeMatcher.Substring(alias, 0, 128);
					// The rebuilt term keeps the name, arguments, options and the HasAlias flag;
					// only the alias text changes.
					columns.Add(new AggregateTerm(column.GetName(), alias, ((AggregateTerm)column).GetArguments(), column.HasAlias(), ((AggregateTerm)column).GetOptions()));
					continue;
				}
				columns.Add(column);
			}

			// The select list is replaced only when at least one alias was cut, so statements
			// without long aliases keep their original list object.
			if (truncated) {
				statement.SetColumns(columns);
			}
		}

		#endregion
	}

	/// <summary>
	/// Replaces references to select-list aliases in GROUP BY or ORDER BY, chosen by the
	/// constructor argument, with the aliased select expression itself.
	/// </summary>
	internal sealed class ClauseRewriter : NormalizerBase {
		#region Fields

		private readonly ClauseRewriter.KeyMatcher matcher;
		private readonly ExecutionMode mode;

		#endregion

		#region Ctor
		/// <summary>
		/// The mode is fixed per instance, and the KeyMatcher shares that mode.
		/// </summary>
		public ClauseRewriter(NormalizerBase parent, System.Collections.Generic.IList<System.Exception> errorList, ExecutionMode clause) : base(parent, errorList) {
			this.mode = clause;
			this.matcher = new ClauseRewriter.KeyMatcher(mode);
		}
		#endregion

		#region Public methods

		public override void RewriteNode(DbObject node, IConnectionSource source) {
			if (!(node is ColumnSet)) {
				return;
			}

			if ((node is IAliasedSource)) {
				RewriteNode(((IAliasedSource)node).GetLeft(), source);
				RewriteNode(((IAliasedSource)node).GetRight(), source);
				return;
			}

			var statement = (JoinStatement)node;

			// A statement without FROM returns here before its children are visited, so its
			// subqueries are not rewritten by this pass.
			if ((statement.GetFrom() == null)) {
				return;
			}

			var visitor = new ChildVisitor(this, traversalMode, source);
			node.Accept(visitor);

			// Nothing is rewritten when the clause this instance handles is empty.
			if ((mode == ExecutionMode.GroupBy) && (statement.GetGroupBy().GetCount() == 0)) {
				return;
			}

			if ((mode == ExecutionMode.OrderBy) && (statement.GetOrderBy().GetCount() == 0)) {
				return;
			}

			// Aliases are collected anew for each statement and handed to the single matcher
			// before any rewriting.
			NodeList<Expression> aliased = new NodeList<Expression>();
			foreach (var column in statement.GetColumns()) {
				if (column.HasAlias()) {
					aliased.Add(column);
				}
			}

			matcher.SetKeys(aliased);

			// GROUP BY items are replaced in place and set back with their original option.
			if (mode == ExecutionMode.GroupBy) {
				var groupBy = statement.GetGroupBy();

				var index = 0;
				while (index < groupBy.GetCount()) {
					var rewritten = ExpressionRewriter.Rewrite(groupBy.Get(index), null, matcher);

					if ((object)rewritten != (object)groupBy.Get(index)) {
						groupBy.Set(index, rewritten);
					}

					index += 1;
				}

				statement.SetGroupBy(groupBy, statement.GetGroupByOption());
			}

			// ORDER BY entries are rebuilt only when their expression changed, keeping direction,
			// null ordering and alias.
			if (mode == ExecutionMode.OrderBy) {
				var orderBy = statement.GetOrderBy();

				var index = 0;
				while (index < orderBy.GetCount()) {
					var item = orderBy.Get(index);
					var expression = item.GetExpression();
					var rewritten = ExpressionRewriter.Rewrite(expression, null, matcher);

					if ((object)rewritten != (object)expression) {
						orderBy.Set(index, new OrderItem(rewritten, item.IsDescending(), item.GetNullOrder(), item.GetAlias()));
					}

					index += 1;
				}

				statement.SetOrderBy(orderBy);
			}
		}

		#endregion

		#region Nested Types

		/// <summary>
		/// Rewriter callback that matches a ColumnExpression whose alias equals, ignoring case, the
		/// alias of one of the stored select-list columns.
		/// </summary>
		internal sealed class KeyMatcher : ReferenceRewriter {
			#region Fields

			private readonly ExecutionMode mode;
			private NodeList<Expression> keys;

			#endregion

			#region Ctor

			public KeyMatcher(ExecutionMode value) {
				this.mode = value;
			}

			#endregion

			#region Public methods

			public void SetKeys(NodeList<Expression> value) {
				this.keys = value;
			}

			/// <summary>
			/// In GROUP BY mode only top-level items (parent null) match. In ORDER BY mode a column
			/// at any depth matches.
			/// </summary>
			public bool IsCountTarget(Expr node, Expr parent) {
				if ((node is ColumnExpression) && (((parent == null) && (mode == ExecutionMode.GroupBy)) || (mode == ExecutionMode.OrderBy))) {
					var name = ((ColumnExpression)node).GetAlias();

					foreach (var key in keys) {
						string alias = key.GetAlias();
						if (StringUtil.EqualsIgnoreCase(alias, name)) {
							return true;
						}
					}
				}

				return false;
			}

			/// <summary>
			/// The first alias match wins. The select column is copied through SelectBuilder with
			/// its alias removed, so the clause repeats the expression without re-declaring the
			/// alias.
			/// </summary>
			public Expr RewriteCount(Expr node, Expr parent) {
				var name = ((ColumnExpression)node).GetAlias();

				foreach (var key in keys) {
					string alias = key.GetAlias();
					if (StringUtil.EqualsIgnoreCase(alias, name)) {
						return new SelectBuilder().WithColumn(key).WithAlias((string)null).Build();
					}
				}

				return node;
			}

			#endregion
		}

		#endregion
	}

	/// <summary>
	/// Replaces an aggregate in GROUP BY or ORDER BY with a reference to the select-list alias of
	/// an identical aggregate. Two aggregates are identical when their dialect-formatted text
	/// matches exactly.
	/// </summary>
	internal sealed class ReplacementRewriter : NormalizerBase {
		#region Nested Types

		/// <summary>
		/// Keeps the aliased select columns and their formatted text in two parallel lists. Index i
		/// of formatted belongs to index i of columns.
		/// </summary>
		internal sealed class NameMapper : ReferenceRewriter {
			#region Fields

			private SqlDialect dialect;
			private ItemList<string> formatted;
			private NodeList<Expression> columns;

			#endregion

			#region Ctor

			/// <summary>
			/// If no default dialect can be obtained, dialect stays null and this mapper rewrites
			/// nothing.
			/// </summary>
			public NameMapper() {
				try {
					dialect = SqlDialect.GetDefault();
				} catch (System.Exception) { }
			}

			#endregion

			#region Methods

			/// <summary>
			/// Must run before each rewrite pass. It resets both lists for the given columns.
			/// </summary>
			public void CaptureNames(NodeList<Expression> value) {
				this.columns = value;
				this.formatted = new ItemList<string>();

				var enumerator = value.GetEnumerator();
				try {
					while (enumerator.MoveNext()) {
						Expression column = enumerator.Current;
						var added = false;
						try {
							if ((dialect != null) && ((column is AggregateTerm))) {
								formatted.Add(dialect.Format(column));
								added = true;
							}
						} catch (System.Exception) { }

						// A null is stored for non-aggregates and for formatting failures, so the
						// two lists stay the same length and aligned.
						if (!added) {
							formatted.Add(null);
						}
					}
				} finally {
					if ((enumerator != null)) {
						((System.IDisposable)enumerator).Dispose();
					}
				}
			}

			/// <summary>
			/// A node whose formatting fails is not a target. Comparison with the stored text is
			/// exact and case-sensitive.
			/// </summary>
			public bool IsCountTarget(Expr node, Expr parent) {
				if (((dialect == null) || !((node is AggregateTerm)))) {
					return false;
				}
				string text;

				try {
					text = dialect.Format(node);
				} catch (System.Exception) {
					return false;
				}

				for (var index = 0; index < columns.GetCount(); index += 1) {
					var candidate = formatted.GetAt(index);

					if (StringUtil.IsNullOrEmpty(candidate)) {
						continue;
					}

					if (text.Equals(candidate)) {
						return true;
					}
				}

				return false;
			}

			/// <summary>
			/// Repeats the formatting and search from IsCountTarget. If formatting fails here, the
			/// node is kept.
			/// </summary>
			public Expr RewriteCount(Expr node, Expr parent) {
				if (((dialect == null) || !((node is AggregateTerm)))) {
					return node;
				}
				string text;

				try {
					text = dialect.Format(node);
				} catch (System.Exception) {
					return node;
				}

				var index = 0;
				while (index < columns.GetCount()) {
					var column = columns.Get(index);
					var candidate = formatted.GetAt(index);

					if (StringUtil.IsNullOrEmpty(candidate)) {
						index += 1;
						continue;
					}

					// For example, if COUNT(x) is aliased cnt in the select list, ORDER BY
					// COUNT(x) becomes ORDER BY cnt.
					if (text.Equals(candidate)) {
						return new ColumnExpression(column.GetAlias());
					}

					index += 1;
				}

				return node;
			}
			#endregion
		}
		#endregion

		#region Fields

		private readonly ExecutionMode mode;
		/// <summary>
		/// One mapper serves every statement this rewriter visits. CaptureNames refreshes its state
		/// per statement after the children have been handled.
		/// </summary>
		private readonly ReplacementRewriter.NameMapper mapper = new ReplacementRewriter.NameMapper();

		#endregion

		#region Ctor

		public ReplacementRewriter(NormalizerBase parent, System.Collections.Generic.IList<System.Exception> errorList, ExecutionMode clause) : base(parent, errorList) {
			this.mode = clause;
		}

		#endregion

		#region Methods
		/// <summary>
		/// Follows the same flow as ClauseRewriter.RewriteNode: split left and right sides, skip
		/// statements without FROM, visit children, skip an empty target clause, then rewrite that
		/// clause.
		/// </summary>
		public override void RewriteNode(DbObject node, IConnectionSource source) {
			if (!(node is ColumnSet)) {
				return;
			}

			if ((node is IAliasedSource)) {
				RewriteNode(((IAliasedSource)node).GetLeft(), source);
				RewriteNode(((IAliasedSource)node).GetRight(), source);
				return;
			}
			var statement = (JoinStatement)node;

			if ((statement.GetFrom() == null)) {
				return;
			}

			var visitor = new ChildVisitor(this, traversalMode, source);
			node.Accept(visitor);

			if ((mode == ExecutionMode.GroupBy) && (statement.GetGroupBy().GetCount() == 0)) {
				return;
			}

			if ((mode == ExecutionMode.OrderBy) && (statement.GetOrderBy().GetCount() == 0)) {
				return;
			}

			NodeList<Expression> aliased = new NodeList<Expression>();
			foreach (Expression column in statement.GetColumns()) {
				if (column.HasAlias()) {
					aliased.Add(column);
				}
			}

			// Only aliased select columns are captured, so an aggregate without an alias is never
			// used as a replacement.
			mapper.CaptureNames(aliased);

			if (mode == ExecutionMode.GroupBy) {
				NodeList<Expr> groupBy = statement.GetGroupBy();

				var index = 0;
				while (index < groupBy.GetCount()) {
					Expr rewritten = ExpressionRewriter.Rewrite(groupBy.Get(index), null, mapper);

					if ((object)rewritten != (object)groupBy.Get(index)) {
						groupBy.Set(index, rewritten);
					}

					index += 1;
				}

				statement.SetGroupBy(groupBy, statement.GetGroupByOption());
			}

			if (mode == ExecutionMode.OrderBy) {
				NodeList<OrderItem> orderBy = statement.GetOrderBy();

				var index = 0;
				while (index < orderBy.GetCount()) {
					OrderItem item = orderBy.Get(index);
					Expr expression = item.GetExpression();
					Expr rewritten = ExpressionRewriter.Rewrite(expression, null, mapper);

					if ((object)rewritten != (object)expression) {
						orderBy.Set(index, new OrderItem(rewritten, item.IsDescending(), item.GetNullOrder(), item.GetAlias()));
					}

					index += 1;
				}

				statement.SetOrderBy(orderBy);
			}
		}

		#endregion
	}
}
