/*
 * Rewrites parsed SELECT trees in passes, each run by a ResultRewriter subclass on one query node,
 * most of them by building an ExpressionVisitor for it. ColumnReferenceRewriter qualifies
 * unqualified column references with the alias of the single FROM source that supplies them, and
 * its nested ColumnResolver does the lookup and records the first resolution error.
 * NameBindingRewriter and PredicateRewriter replace GROUP BY, ORDER BY or HAVING terms that match
 * an aliased select-list entry; their rules pick the ResolveMode from their ProviderKind. Other
 * rules shorten long generated column names, null the first name part of qualified columns,
 * collect references or walk the tree, and the collector and walker rules add exceptions to the
 * shared error list instead of throwing.
 */
using System;
using EvdeFen.Sql;

namespace QueryRewriting
{
	/// <summary>
	/// Visits a select node and qualifies its unqualified column references against the FROM
	/// sources, clause by clause, using one ColumnResolver per select whose mode is switched before
	/// each clause.
	/// </summary>
	internal sealed class ColumnReferenceRewriter : ExpressionVisitor
	{
		public ColumnReferenceRewriter(ExpressionVisitor parent, ResultList<Exception> errors) : base(parent, errors)
		{
		}

		/// <summary>
		/// Only a source with a parent is rewritten: a throwaway SelectNode with an empty select
		/// list and the parent as its FROM is visited by this same rewriter. If the resulting FROM
		/// is the same reference as the old parent, the source is returned as is; otherwise a new
		/// query keeping the source's name, alias and GetWhere link is built around the resolved
		/// parent.
		/// </summary>
		private SelectQuery ResolveNestedSource(SelectQuery source, IDataSource dataSource)
		{
			if (!source.HasParent()) {
				return source;
			}
			SelectNode select = new SelectNode((ConnectionOptions)null);
			select.ix(new ExpressionList<Expression2>());
			select.iM(source.GetParent());
			this.Visit(select, dataSource, QueryScope.Create(select));
			SelectQuery resolved = select.Tv();
			if (resolved == source.GetParent()) {
				return source;
			}
			return SelectQuery.StartQualified(null, null, source.GetName()).N(source.GetAlias()).E(source.GetWhere()).G(resolved).H(null).m(null).W(null).t(null).S();
		}

		/// <summary>
		/// Non-ColumnSetNode nodes are left alone, a JoinNode recurses into both sides, and any
		/// other ColumnSetNode is treated as a SelectNode.
		/// </summary>
		public override void Visit(QueryNode node, IDataSource dataSource, QueryScope scope)
		{
			if (!(node is ColumnSetNode)) {
			} else if (node is JoinNode) {
				this.Visit(((JoinNode)node).t(), dataSource, scope);
				this.Visit(((JoinNode)node).E(), dataSource, scope);
			} else {
				// Nodes for which ReferencesScopeColumn is true for the current scope are skipped
				// entirely, with no walking and no rewriting.
				if (QueryExpressionUtils.ReferencesScopeColumn(node, scope)) {
					return;
				}
				ErrorCollectingWalker walker = new ErrorCollectingWalker(this, this.d, dataSource, scope);
				walker.Walk(node);
				// The sources found here are the candidates every unqualified column is matched
				// against; with none there is nothing to qualify and the node is left unchanged.
				ExpressionList<SelectQuery> sources = NameNormalizer.U(node, QueryExpressionUtils.NameComparison);
				if (sources.l() == 0) {
					return;
				}
				SelectNode select = (SelectNode)node;
				ExpressionList<Expression2> columns = select.Th();
				ExpressionList<Expression2> aliased = new ExpressionList<Expression2>();
				ColumnResolver resolver = new ColumnResolver();
				resolver.SetMode(ResolveMode.Select);
				resolver.SetContext(dataSource);
				resolver.SetColumns(sources);
				// count is read once and then kept in step by hand as the wildcard branch grows
				// the list, so the loop must not re-read the length.
				int count = select.Th().l();
				int index = 0;
				while (index < count) {
					Expression2 column = columns.t(index);
					// Entries with A() set are gathered here while the list is walked, but they
					// reach the resolver only after the loop, for the GROUP BY, HAVING and ORDER
					// BY modes.
					if (column.A()) {
						aliased.Add(column);
					}
					if (column.TB() != null) {
						index++;
					} else if (column is WildcardExpression) {
						for (int i = 0; i < sources.l(); i++) {
							SelectQuery source = sources.t(i);
							string alias = source.GetAlias();
							SelectQuery qualifier = SelectQuery.StartBuilder(alias).S();
							columns.S(index + i, new WildcardExpression(qualifier));
						}
						int added = sources.l();
						columns.RemoveAt(index + added);
						count--;
						index += added;
						count += added;
					} else {
						// In Select mode the resolver claims every unqualified ColumnReference, so
						// each one is either qualified or, when it matches zero or several
						// sources, left as it was while an error is recorded.
						Expression2 rewritten = (Expression2)QueryExpressionUtils.RewriteExpression(column, null, resolver);
						if (column != rewritten) {
							columns.c(index, rewritten);
						}
						index++;
					}
				}
				resolver.SetConditions(aliased);
				select.ix(columns);
				// The FROM chain is walked link by link: each target with a parent is resolved
				// first, and its join condition is rewritten while the resolver is still in Select
				// mode. A changed link is swapped in through ReplaceFilter.
				SelectQuery from = select.Tv();
				if (from.HasParent()) {
					from = this.ResolveNestedSource(from, dataSource);
				}
				TableSource join = from.GetWhere();
				while (join != null) {
					SelectQuery target = join.V();
					if (target.HasParent()) {
						target = this.ResolveNestedSource(target, dataSource);
					}
					PredicateNode condition = (PredicateNode)QueryExpressionUtils.RewriteExpression(join.N(), null, resolver);
					if (condition != join.N() || target != join.V()) {
						TableSource replacement = new TableSource(join.p(), target, condition, join.D(), join.A());
						from = QueryExpressionUtils.ReplaceFilter(from, join, replacement);
					}
					// The next link is read from the possibly resolved target, so the walk follows
					// the new chain rather than the old one.
					join = target.GetWhere();
				}
				if (from != select.Tv()) {
					select.iM(from);
				}
				if (select.Tf() != null) {
					// WHERE uses Where mode, which, like Select, qualifies every unqualified
					// reference; later clauses switch mode so that select-list aliases are left
					// unqualified.
					resolver.SetMode(ResolveMode.Where);
					select.iw((PredicateNode)QueryExpressionUtils.RewriteExpression(select.Tf(), null, resolver));
				}
				ExpressionList<Expression> groupBy = select.Ls();
				if (!(groupBy == null || groupBy.l() <= 0)) {
					resolver.SetMode(ResolveMode.GroupBy);
					for (int i = 0; i < groupBy.l(); i++) {
						Expression term = groupBy.t(i);
						Expression rewritten = QueryExpressionUtils.RewriteExpression(term, null, resolver);
						if (term != rewritten) {
							groupBy.c(i, rewritten);
						}
					}
					select.S(groupBy, select.LK());
				}
				if (select.N() != null) {
					resolver.SetMode(ResolveMode.Having);
					select.c((PredicateNode)QueryExpressionUtils.RewriteExpression(select.N(), null, resolver));
				}
				ExpressionList<OrderItem> orderBy = select.Lg();
				if (!(orderBy == null || orderBy.l() <= 0)) {
					resolver.SetMode(ResolveMode.OrderBy);
					for (int i = 0; i < orderBy.l(); i++) {
						OrderItem item = orderBy.t(i);
						Expression term = item.X();
						Expression rewritten = QueryExpressionUtils.RewriteExpression(term, null, resolver);
						if (term != rewritten) {
							orderBy.c(i, new OrderItem(rewritten, item.b(), item.p(), item.G()));
						}
					}
					select.vo(orderBy);
				}
				// Errors gathered by the resolver are thrown only when Te() is true; otherwise the
				// select keeps any references that could not be resolved. Only the first error is
				// thrown.
				if (!select.Te()) {
					return;
				}
				if (resolver.GetException() != null) {
					throw resolver.GetException();
				}
			}
		}

		/// <summary>
		/// Decides which expressions to qualify (Compare) and builds the qualified form (Merge).
		/// Its sources, context and aliases must be set before use, and its error persists across
		/// mode changes.
		/// </summary>
		internal sealed class ColumnResolver : INodeComparer
		{
			private ExpressionList<SelectQuery> sources;

			/// <summary>
			/// Select-list entries with A() set; a bare reference whose name equals one of them is
			/// treated as that alias and not qualified outside Select and Where mode.
			/// </summary>
			private ExpressionList<Expression2> aliasedColumns;

			private IDataSource dataSource;

			private ResolveMode mode = ResolveMode.Select;

			private Exception exception = null;

			public void SetMode(ResolveMode value)
			{
				this.mode = value;
			}

			public void SetContext(IDataSource value)
			{
				this.dataSource = value;
			}

			public void SetColumns(ExpressionList<SelectQuery> value)
			{
				this.sources = value;
			}

			public void SetConditions(ExpressionList<Expression2> value)
			{
				this.aliasedColumns = value;
			}

			/// <summary>
			/// Only unqualified ColumnReferences are claimed. In Select and Where mode all of them
			/// are; in other modes a reference whose F() matches the t() of an aliased select entry
			/// under StringUtil2.uQ is refused, and with no aliases set every one is claimed.
			/// </summary>
			public bool Compare(Expression expression, Expression parent)
			{
				if (expression is WildcardExpression && parent != null) {
				} else if (!(expression is ColumnReference)) {
				} else {
					ColumnReference column = (ColumnReference)expression;
					if (column.TB() != null) {
					} else if (this.mode == ResolveMode.Select || this.mode == ResolveMode.Where) {
						return true;
					} else if (this.aliasedColumns != null && this.aliasedColumns.l() != 0) {
						using (ListEnumerator<Expression2> enumerator = this.aliasedColumns.c()) {
							while (enumerator.MoveNext()) {
								Expression2 current = enumerator.Current;
								if (StringUtil2.uQ(current.t(), column.F())) {
									return false;
								}
							}
						}
						return true;
					} else {
						return true;
					}
				}
				return false;
			}

			/// <summary>
			/// Each source is tested by FindSource, and a source counts as a match if any one of
			/// its four lookup paths finds the name.
			/// </summary>
			public Expression Merge(Expression expression, Expression parent)
			{
				ColumnReference column = (ColumnReference)expression;
				ExpressionList<SelectQuery> matches = new ExpressionList<SelectQuery>();
				for (int i = 0; this.sources != null && i < this.sources.l(); i++) {
					SelectQuery source = this.sources.t(i);
					SelectQuery match = this.FindSource(source, column, this.dataSource);
					if (match != null) {
						matches.Add(match);
					}
				}
				// No matching source, or more than one, is an error. Only the first error is kept,
				// and a reference without exactly one match is returned unchanged. Both
				// messages carry the same exception.code value.
				if (matches.l() > 1) {
					if (this.exception == null) {
						this.exception = ExceptionConverter.WrapRecord(new ErrorRecord.ErrorRecordBuilder().WithCode(0).WithSource(ErrorCode.Query).WithMessageFormat("Column '{0}' is ambiguous.", new object[]
						{
							column.F()
						}).WithProperty("exception.code", "Column Ambiguous Exception").Complete());
					}
				} else if (matches.l() == 0) {
					if (this.exception == null) {
						this.exception = ExceptionConverter.WrapRecord(new ErrorRecord.ErrorRecordBuilder().WithCode(0).WithSource(ErrorCode.Query).WithMessageFormat("Unknown column '{0}'.", new object[]
						{
							column.F()
						}).WithProperty("exception.code", "Column Ambiguous Exception").Complete());
					}
				}
				if (matches.l() != 1) {
					return expression;
				}
				// Exactly one source matched here, because any other count has returned above.
				return this.Qualify(column, matches.t(0));
			}

			/// <summary>
			/// Returns the given source when it provides the column, else null. The branches are
			/// tried in order and only the first whose condition holds is used.
			/// </summary>
			private SelectQuery FindSource(SelectQuery source, ColumnReference column, IDataSource context)
			{
				SelectQuery found = null;
				// A nested source matches if its select list has a wildcard or an entry whose t()
				// equals the column name under StringUtil2.uQ.
				if (source.HasNestedSource()) {
					ExpressionList<Expression2> columns = source.GetNestedSource().Th();
					using (ListEnumerator<Expression2> enumerator = columns.c()) {
						while (enumerator.MoveNext()) {
							Expression2 current = enumerator.Current;
							if (current is WildcardExpression) {
								found = source;
								break;
							}
							if (StringUtil2.uQ(current.t(), column.F())) {
								found = source;
								break;
							}
						}
					}
				} else if (source.HasParent()) {
					SelectNode select = new SelectNode((ConnectionOptions)null);
					select.ix(new ExpressionList<Expression2>());
					select.iM(source.GetParent());
					ExpressionList<SelectQuery> nested = NameNormalizer.U(select, QueryExpressionUtils.NameComparison);
					using (ListEnumerator<SelectQuery> enumerator = nested.c()) {
						while (enumerator.MoveNext()) {
							SelectQuery current = enumerator.Current;
							if (null != this.FindSource(current, column, context)) {
								found = source;
								break;
							}
						}
					}
				} else if (source.HasSource() && NameNormalizer.NO(source)) {
					ExpressionList<Expression> expressions = source.GetSource().H();
					using (ListEnumerator<Expression> enumerator = expressions.c()) {
						while (enumerator.MoveNext()) {
							Expression current = enumerator.Current;
							if (current is ColumnReference && StringUtil2.uQ(((ColumnReference)current).F(), column.F())) {
								found = source;
								break;
							}
						}
					}
				} else if (source.IsEmpty() && context != null) {
					ColumnInfo2[] infos = context.LoadColumns(source.GetCatalog(), source.GetSchema(), source.GetName());
					int i = 0;
					while (i < infos.Length) {
						ColumnInfo2 info = infos[i];
						if (StringUtil2.uQ(info.J(), column.F())) {
							found = source;
							break;
						}
						i++;
					}
				}
				return found;
			}

			/// <summary>
			/// The qualifier is a new query built from only the source's alias; t() is carried over
			/// only when A() is true.
			/// </summary>
			private ColumnReference Qualify(ColumnReference column, SelectQuery source)
			{
				string text = source.GetAlias();
				SelectQuery qualifier = SelectQuery.StartBuilder(text).S();
				if (column.A()) {
					return new ColumnReference(qualifier, column.F(), column.t());
				}
				return new ColumnReference(qualifier, column.F());
			}

			public Exception GetException()
			{
				return this.exception;
			}
		}
	}
	/// <summary>
	/// Calls ow() on node.p(), then, for each select entry with TB() set, sets element 0 of the
	/// array GetNameParts returns to null.
	/// </summary>
	internal sealed class ClearFirstLiteral : ExpressionVisitor
	{
		public ClearFirstLiteral(ExpressionVisitor parent, ResultList<Exception> errors) : base(parent, errors)
		{
		}

		public override void Visit(QueryNode node, IDataSource dataSource, QueryScope scope)
		{
			node.p().ow();
			ExpressionList<Expression2> columns = node.Th();
			using (ListEnumerator<Expression2> enumerator = columns.c()) {
				while (enumerator.MoveNext()) {
					Expression2 current = enumerator.Current;
					if (current.TB() != null) {
						SelectQuery source = current.TB();
						string[] parts = source.GetNameParts();
						parts[0] = null;
					}
				}
			}
		}
	}
	internal sealed class ClearFirstLiteralRule : ResultRewriter
	{
		public ClearFirstLiteralRule(IDataSource dataSource, ResultList<Exception> errors) : base(ProviderKind.ClearFirstLiteral, dataSource, errors)
		{
		}

		public override void Apply(QueryNode node, QueryScope scope)
		{
			// The visitor gets no parent and reports into this rule's bvx list; bvw is passed
			// through to the visit.
			ClearFirstLiteral visitor = new ClearFirstLiteral(null, this.bvx);
			visitor.I(node, this.bvw, scope);
		}

		protected internal override bool IsApplicable(QueryNode node)
		{
			return ResultRewriter.S(node);
		}
	}
	internal sealed class ReferenceCollectorRule : ResultRewriter
	{
		public ReferenceCollectorRule(IDataSource dataSource, ResultList<Exception> errors) : base(ProviderKind.CollectReferences, dataSource, errors)
		{
		}

		public override void Apply(QueryNode node, QueryScope scope)
		{
			ReferenceCollector collector = new ReferenceCollector(this.bvw);
			// Exceptions from the collector are added to bvx, so a failure here does not stop
			// later rules.
			try {
				node.ih(collector);
			} catch (Exception item) {
				this.bvx.Add(item);
			}
		}

		protected internal override bool IsApplicable(QueryNode node)
		{
			return ResultRewriter.S(node);
		}
	}
	/// <summary>
	/// Shortens generated column names longer than 128 characters in each select list, leaving the
	/// list untouched when nothing was shortened.
	/// </summary>
	internal class TruncateLongNames : ExpressionVisitor
	{
		public TruncateLongNames(ExpressionVisitor parent, ResultList<Exception> errors) : base(parent, errors)
		{
		}

		public override void Visit(QueryNode node, IDataSource dataSource, QueryScope scope)
		{
			if (!(node is ColumnSetNode)) {
			} else if (node is JoinNode) {
				this.Visit(((JoinNode)node).t(), dataSource, scope);
				this.Visit(((JoinNode)node).E(), dataSource, scope);
			} else {
				ErrorCollectingWalker walker = new ErrorCollectingWalker(this, this.d, dataSource, scope);
				walker.Walk(node);
				SelectNode select = (SelectNode)node;
				ExpressionList<Expression2> columns = new ExpressionList<Expression2>();
				bool flag = false;
				using (ListEnumerator<Expression2> enumerator = select.Th().c()) {
					while (enumerator.MoveNext()) {
						Expression2 current = enumerator.Current;
						// An entry qualifies only when its t() equals the t() of a new
						// AliasedColumn built from its F() and U(), so only names matching that
						// generated form are shortened. A name of exactly 128 characters is kept.
						if (current is AliasedColumn && StringUtil2.uQ(current.t(), new AliasedColumn(current.F(), ((AliasedColumn)current).U()).t()) && current.t().Length > 128) {
							flag = true;
							string text = current.t();
							text = StringHelper.Y(text, 0, 128);
							Expression2 truncated;
							// AggregateWithContext is tested first because it passed the
							// AliasedColumn test above, and rebuilding it as a plain AliasedColumn
							// would lose its extra fields.
							if (current is AggregateWithContext) {
								truncated = new AggregateWithContext(current.F(), text, ((AggregateWithContext)current).U(), current.A(), ((AggregateWithContext)current).F(), ((AggregateWithContext)current).A());
							} else {
								truncated = new AliasedColumn(current.F(), text, ((AliasedColumn)current).U(), current.A(), ((AliasedColumn)current).F());
							}
							columns.Add(truncated);
						} else {
							columns.Add(current);
						}
					}
				}
				if (flag) {
					select.ix(columns);
				}
			}
		}
	}
	internal sealed class TruncateLongNamesRule : ResultRewriter
	{
		public TruncateLongNamesRule(IDataSource dataSource, ResultList<Exception> errors) : base(ProviderKind.TruncateLongNames, dataSource, errors)
		{
		}

		public override void Apply(QueryNode node, QueryScope scope)
		{
			TruncateLongNames visitor = new TruncateLongNames(null, this.bvx);
			visitor.I(node, this.bvw, scope);
		}

		protected internal override bool IsApplicable(QueryNode node)
		{
			return ResultRewriter.S(node);
		}
	}
	/// <summary>
	/// For one ResolveMode, replaces GROUP BY, ORDER BY or HAVING references named like an aliased
	/// select entry with that entry's expression, built with a null alias.
	/// </summary>
	internal sealed class NameBindingRewriter : ExpressionVisitor
	{
		private readonly ResolveMode mode;

		private readonly NameBindingRewriter.NameMatcher matcher;

		public NameBindingRewriter(ExpressionVisitor parent, ResultList<Exception> errors, ResolveMode mode) : base(parent, errors)
		{
			this.mode = mode;
			this.matcher = new NameBindingRewriter.NameMatcher(this.mode);
		}

		public override void Visit(QueryNode node, IDataSource dataSource, QueryScope scope)
		{
			if (!(node is ColumnSetNode)) {
			} else if (node is JoinNode) {
				this.Visit(((JoinNode)node).t(), dataSource, scope);
				this.Visit(((JoinNode)node).E(), dataSource, scope);
			} else {
				SelectNode select = (SelectNode)node;
				// A select without a FROM is skipped before walking, as is a select whose clause
				// for this mode is empty or missing.
				if (select.Tv() == null) {
					return;
				}
				ErrorCollectingWalker walker = new ErrorCollectingWalker(this, this.d, dataSource, scope);
				walker.Walk(node);
				if (!(this.mode == ResolveMode.GroupBy && select.Ls().l() == 0)) {
					if (!(this.mode == ResolveMode.OrderBy && select.Lg().l() == 0)) {
						if (!(this.mode == ResolveMode.Having && select.N() == null)) {
							ExpressionList<Expression2> aliased = new ExpressionList<Expression2>();
							using (ListEnumerator<Expression2> enumerator = select.Th().c()) {
								while (enumerator.MoveNext()) {
									Expression2 current = enumerator.Current;
									if (current.A()) {
										aliased.Add(current);
									}
								}
							}
							// The matcher is given the aliases before any rewriting, since Compare
							// and Merge both read them.
							this.matcher.SetConditions(aliased);
							if (this.mode == ResolveMode.GroupBy) {
								ExpressionList<Expression> groupBy = select.Ls();
								for (int i = 0; i < groupBy.l(); i++) {
									Expression rewritten = QueryExpressionUtils.RewriteExpression(groupBy.t(i), null, this.matcher);
									if (rewritten != groupBy.t(i)) {
										groupBy.c(i, rewritten);
									}
								}
								select.S(groupBy, select.LK());
							}
							if (this.mode == ResolveMode.OrderBy) {
								ExpressionList<OrderItem> orderBy = select.Lg();
								for (int i = 0; i < orderBy.l(); i++) {
									OrderItem item = orderBy.t(i);
									Expression term = item.X();
									Expression rewritten = QueryExpressionUtils.RewriteExpression(term, null, this.matcher);
									if (term != rewritten) {
										orderBy.c(i, new OrderItem(rewritten, item.b(), item.p(), item.G()));
									}
								}
								select.vo(orderBy);
							}
							if (this.mode == ResolveMode.Having) {
								PredicateNode having = select.N();
								PredicateNode rewrittenHaving = (PredicateNode)QueryExpressionUtils.RewriteExpression(having, null, this.matcher);
								select.c(rewrittenHaving);
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Matches a ColumnReference's t() against the t() of aliased select entries under
		/// StringUtil2.uQ, taking the first match.
		/// </summary>
		internal sealed class NameMatcher : INodeComparer
		{
			private ExpressionList<Expression2> aliasedColumns;

			private readonly ResolveMode mode;

			public void SetConditions(ExpressionList<Expression2> value)
			{
				this.aliasedColumns = value;
			}

			public NameMatcher(ResolveMode mode)
			{
				this.mode = mode;
			}

			public bool Compare(Expression expression, Expression parent)
			{
				// The parentheses make GROUP BY match only top-level terms (null parent), while
				// ORDER BY and HAVING match at any depth. Example: in ORDER BY s + 1, s can match,
				// but in GROUP BY s + 1 it cannot.
				if (expression is ColumnReference && ((parent == null && this.mode == ResolveMode.GroupBy) || this.mode == ResolveMode.OrderBy || this.mode == ResolveMode.Having)) {
					string text = ((ColumnReference)expression).t();
					using (ListEnumerator<Expression2> enumerator = this.aliasedColumns.c()) {
						while (enumerator.MoveNext()) {
							Expression2 current = enumerator.Current;
							string text2 = current.t();
							if (StringUtil2.uQ(text2, text)) {
								return true;
							}
						}
					}
				}
				return false;
			}

			public Expression Merge(Expression expression, Expression parent)
			{
				string text = ((ColumnReference)expression).t();
				using (ListEnumerator<Expression2> enumerator = this.aliasedColumns.c()) {
					while (enumerator.MoveNext()) {
						Expression2 current = enumerator.Current;
						string text2 = current.t();
						if (StringUtil2.uQ(text2, text)) {
							// The reference is replaced by a node AliasBuilder makes from the
							// whole matching select entry with the alias set to null.
							return new AliasBuilder().WithExpression(current).WithAlias(null).Build();
						}
					}
				}
				return expression;
			}
		}
	}
	internal sealed class ValueRewriteRule : ResultRewriter
	{
		public ValueRewriteRule(IDataSource dataSource, ResultList<Exception> errors, ProviderKind kind) : base(kind, dataSource, errors)
		{
		}

		/// <summary>
		/// The ProviderKind picks the mode: GroupByAliases gives GroupBy, OrderByAliases gives
		/// OrderBy, and any other kind gives Having.
		/// </summary>
		public override void Apply(QueryNode node, QueryScope scope)
		{
			ResolveMode mode;
			if (this.D == ProviderKind.GroupByAliases) {
				mode = ResolveMode.GroupBy;
			} else if (this.D == ProviderKind.OrderByAliases) {
				mode = ResolveMode.OrderBy;
			} else {
				mode = ResolveMode.Having;
			}
			NameBindingRewriter rewriter = new NameBindingRewriter(null, this.bvx, mode);
			rewriter.I(node, this.bvw, scope);
		}

		protected internal override bool IsApplicable(QueryNode node)
		{
			return ResultRewriter.S(node);
		}
	}
	/// <summary>
	/// Like NameBindingRewriter, but matches by printed text and predicate shape through
	/// PredicateTranslator, replacing matched terms with a reference to the select entry's t().
	/// </summary>
	internal sealed class PredicateRewriter : ExpressionVisitor
	{
		private readonly ResolveMode mode;

		private readonly PredicateRewriter.PredicateTranslator translator = new PredicateRewriter.PredicateTranslator();

		public PredicateRewriter(ExpressionVisitor parent, ResultList<Exception> errors, ResolveMode mode) : base(parent, errors)
		{
			this.mode = mode;
		}

		public override void Visit(QueryNode node, IDataSource dataSource, QueryScope scope)
		{
			if (!(node is ColumnSetNode)) {
			} else if (node is JoinNode) {
				this.Visit(((JoinNode)node).t(), dataSource, scope);
				this.Visit(((JoinNode)node).E(), dataSource, scope);
			} else {
				SelectNode select = (SelectNode)node;
				if (select.Tv() == null) {
					return;
				}
				ErrorCollectingWalker walker = new ErrorCollectingWalker(this, this.d, dataSource, scope);
				walker.Walk(node);
				if (!(this.mode == ResolveMode.GroupBy && select.Ls().l() == 0)) {
					if (!(this.mode == ResolveMode.OrderBy && select.Lg().l() == 0)) {
						if (!(this.mode == ResolveMode.Having && select.N() == null)) {
							ExpressionList<Expression2> aliased = new ExpressionList<Expression2>();
							using (ListEnumerator<Expression2> enumerator = select.Th().c()) {
								while (enumerator.MoveNext()) {
									Expression2 current = enumerator.Current;
									if (current.A()) {
										aliased.Add(current);
									}
								}
							}
							// Build resets the translator's tables for this select, so the
							// replacements found in one select never carry over to the next.
							this.translator.Build(aliased);
							if (this.mode == ResolveMode.GroupBy) {
								ExpressionList<Expression> groupBy = select.Ls();
								for (int i = 0; i < groupBy.l(); i++) {
									Expression rewritten = QueryExpressionUtils.RewriteExpression(groupBy.t(i), null, this.translator);
									if (rewritten != groupBy.t(i)) {
										groupBy.c(i, rewritten);
									}
								}
								select.S(groupBy, select.LK());
							}
							if (this.mode == ResolveMode.OrderBy) {
								ExpressionList<OrderItem> orderBy = select.Lg();
								for (int i = 0; i < orderBy.l(); i++) {
									OrderItem item = orderBy.t(i);
									Expression term = item.X();
									Expression rewritten = QueryExpressionUtils.RewriteExpression(term, null, this.translator);
									if (term != rewritten) {
										orderBy.c(i, new OrderItem(rewritten, item.b(), item.p(), item.G()));
									}
								}
								select.vo(orderBy);
							}
							if (this.mode == ResolveMode.Having) {
								PredicateNode having = select.N();
								PredicateNode rewrittenHaving = (PredicateNode)QueryExpressionUtils.RewriteExpression(having, null, this.translator);
								select.c(rewrittenHaving);
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Compare records a replacement for each matched expression and Merge looks it up, so
		/// Merge returns a rewrite only for an expression Compare accepted first.
		/// </summary>
		internal sealed class PredicateTranslator : INodeComparer
		{
			private ExpressionList<Expression2> columns;

			/// <summary>
			/// Kept index-aligned with columns: entry i is the printed form of column i, or null
			/// when it is neither kind handled or printing failed.
			/// </summary>
			private ResultList<string> printedColumns;

			private PropertyDictionary<Expression, Expression> replacements;

			private Printer printer;

			/// <summary>
			/// If the printer cannot be created it stays null, and Compare then rejects everything,
			/// so this pass changes nothing.
			/// </summary>
			public PredicateTranslator()
			{
				try {
					this.printer = Printer.b();
				} catch (Exception) {
				}
			}

			public void Build(ExpressionList<Expression2> value)
			{
				this.columns = value;
				this.printedColumns = new ResultList<string>();
				this.replacements = new PropertyDictionary<Expression, Expression>();
				using (ListEnumerator<Expression2> enumerator = value.c()) {
					while (enumerator.MoveNext()) {
						Expression2 current = enumerator.Current;
						bool flag = false;
						try {
							if (this.printer != null && current is AliasedColumn) {
								this.printedColumns.Add(this.printer.CO(current));
								flag = true;
							} else if (this.printer != null && current is ColumnAliasNode) {
								ColumnAliasNode aliasNode = (ColumnAliasNode)current;
								this.printedColumns.Add(this.printer.CO(aliasNode.Ld()));
								flag = true;
							}
						} catch (Exception) {
						}
						// A null is added on any failure so later indexes still line up with
						// columns.
						if (!flag) {
							this.printedColumns.Add(null);
						}
					}
				}
			}

			/// <summary>
			/// ColumnDefinitions and LIKE or NOT LIKE comparisons are matched by shape and printed
			/// operands, AliasedColumns and BinaryOperators by their whole printed text, and
			/// ColumnReferences by name with an optional qualifier check.
			/// </summary>
			public bool Compare(Expression expression, Expression parent)
			{
				if (this.printer == null) {
					return false;
				}
				Expression2 match = null;
				if (expression is ColumnDefinition) {
					match = this.FindMatchingPair((ColumnDefinition)expression);
				} else if (expression is BinaryExpression) {
					BinaryExpression comparison = (BinaryExpression)expression;
					ConditionOperator op = comparison.G();
					if (op == ConditionOperator.Like || op == ConditionOperator.NotLike) {
						match = this.FindMatchingComparison(comparison);
					}
				} else if (expression is AliasedColumn || expression is BinaryOperator) {
					string text;
					try {
						text = this.printer.CO(expression);
					} catch (Exception) {
						return false;
					}
					// Entries flagged by StringUtil2.CZ are skipped; a null placeholder could not
					// match anyway, since text.Equals(null) is false.
					for (int i = 0; i < this.columns.l(); i++) {
						string printed = this.printedColumns.LB(i);
						if (StringUtil2.CZ(printed)) {
							continue;
						}
						if (text.Equals(printed)) {
							Expression2 column = this.columns.t(i);
							match = column;
							break;
						}
					}
				} else if (expression is ColumnReference) {
					ColumnReference reference = (ColumnReference)expression;
					for (int i = 0; i < this.columns.l(); i++) {
						Expression2 column = this.columns.t(i);
						// Only ColumnReference entries are candidates; a qualified reference also
						// needs the same rendered qualifier, while an unqualified one matches on
						// F() alone using Equals.
						if (!(column is ColumnReference) || (reference.TB() != null && !StringUtil2.uQ(reference.TB().Render(), ((ColumnReference)column).TB().Render()))) {
							continue;
						}
						if (column.F().Equals(((ColumnReference)expression).F())) {
							match = column;
							break;
						}
					}
				}
				if (match != null) {
					// The replacement names the matched entry's t(), so for example a term
					// matching an entry with t() equal to "total" becomes a reference to total.
					this.replacements.W(expression, new ColumnReference(match.t()));
					return true;
				}
				return false;
			}

			/// <summary>
			/// A NOT LIKE is paired with a definition whose t() is true and a LIKE with one whose
			/// t() is false, and both operands must print equal to the definition's W() and R();
			/// the first such entry wins.
			/// </summary>
			private Expression2 FindMatchingComparison(BinaryExpression comparison)
			{
				ConditionOperator op = comparison.G();
				Expression left = comparison.U();
				Expression right = comparison.N();
				for (int i = 0; i < this.columns.l(); i++) {
					Expression2 column = this.columns.t(i);
					if (column is ColumnDefinition) {
						ColumnDefinition definition = (ColumnDefinition)column;
						if (((definition.t() && op == ConditionOperator.NotLike) || (!definition.t() && op == ConditionOperator.Like)) && this.PrintsEqual(left, definition.W()) && this.PrintsEqual(right, definition.R())) {
							return column;
						}
					}
				}
				return null;
			}

			/// <summary>
			/// Same test as FindMatchingComparison, with the pair's own t() in place of the
			/// operator; the first entry whose flag and printed operands agree is returned.
			/// </summary>
			private Expression2 FindMatchingPair(ColumnDefinition pair)
			{
				Expression left = pair.W();
				Expression right = pair.R();
				bool negated = pair.t();
				for (int i = 0; i < this.columns.l(); i++) {
					Expression2 column = this.columns.t(i);
					if (column is ColumnDefinition) {
						ColumnDefinition definition = (ColumnDefinition)column;
						if (((definition.t() && negated) || (!definition.t() && !negated)) && this.PrintsEqual(left, definition.W()) && this.PrintsEqual(right, definition.R())) {
							return column;
						}
					}
				}
				return null;
			}

			/// <summary>
			/// A printing failure on either side counts as not equal instead of ending the pass.
			/// </summary>
			private bool PrintsEqual(Expression first, Expression second)
			{
				try {
					string text = this.printer.CO(first);
					string text2 = this.printer.CO(second);
					return text.Equals(text2);
				} catch (Exception) {
					return false;
				}
			}

			public Expression Merge(Expression expression, Expression parent)
			{
				Expression replacement = this.replacements.Y(expression);
				if (replacement != null) {
					if (expression is BinaryExpression) {
						// A matched LIKE or NOT LIKE is not replaced by the bare reference; it
						// becomes an Equal comparison of that reference with "PREDICT TRUE" and
						// VariableExpression.GetMissing().
						return new BinaryExpression(replacement, ConditionOperator.Equal, "PREDICT TRUE", VariableExpression.GetMissing());
					}
					return replacement;
				}
				return expression;
			}
		}
	}
	internal sealed class PredicateRewriteRule : ResultRewriter
	{
		public PredicateRewriteRule(IDataSource dataSource, ResultList<Exception> errors, ProviderKind kind) : base(kind, dataSource, errors)
		{
		}

		/// <summary>
		/// GroupByPredicates gives GroupBy, OrderByPredicates gives OrderBy, and any other kind
		/// falls through to Having.
		/// </summary>
		public override void Apply(QueryNode node, QueryScope scope)
		{
			ResolveMode mode;
			if (this.D == ProviderKind.GroupByPredicates) {
				mode = ResolveMode.GroupBy;
			} else if (this.D == ProviderKind.OrderByPredicates) {
				mode = ResolveMode.OrderBy;
			} else {
				mode = ResolveMode.Having;
			}
			PredicateRewriter rewriter = new PredicateRewriter(null, this.bvx, mode);
			rewriter.I(node, this.bvw, scope);
		}

		protected internal override bool IsApplicable(QueryNode node)
		{
			return ResultRewriter.S(node);
		}
	}
	internal sealed class WalkerApplyRule : ResultRewriter
	{
		public WalkerApplyRule(IDataSource dataSource, ResultList<Exception> errors) : base(ProviderKind.WalkTree, dataSource, errors)
		{
		}

		public override void Apply(QueryNode node, QueryScope scope)
		{
			// The node is wrapped in an ICommandText for TreeWalker.rd, and exceptions go to bvx
			// instead of propagating.
			ICommandText statement = new ICommandText(node);
			try {
				new TreeWalker().rd(statement);
			} catch (Exception item) {
				this.bvx.Add(item);
			}
		}

		protected internal override bool IsApplicable(QueryNode node)
		{
			return ResultRewriter.S(node);
		}
	}
}
