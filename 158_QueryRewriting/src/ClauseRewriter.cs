/*
 * Rewrites names in the clause chosen at construction so that a name matching a delimited
 * select-list column is replaced by a node built from that column. Process recurses through binary
 * nodes down to single selects and picks the candidate columns. It hands them to the shared
 * ClauseReplacer, then passes each clause expression through ExpressionRewriter.E with it.
 * ClauseReplacer decides per node with Matches and builds the new node with Replace, and both
 * search the same candidate list.
 */
using System;

namespace QueryRewriting
{
	internal sealed class ClauseRewriter : RewriteStep
	{
		public ClauseRewriter(RewriteStep parent, ValueList<Exception> errors, BindingContext clause) : base(parent, errors)
		{
			this.clause = clause;
			this.replacer = new ClauseRewriter.ClauseReplacer(this.clause);
		}

		public override void Process(DbObject node, QueryContext context, RewriteContext rewriteContext)
		{
			if (!(node is SourceItem))
			{
				return;
			}
			if (node is BinaryOperatorNode)
			{
				this.Process(((BinaryOperatorNode)((object)node)).A(), context, rewriteContext);
				this.Process(((BinaryOperatorNode)((object)node)).G(), context, rewriteContext);
				return;
			}
			SelectStatement2 select = (SelectStatement2)node;
			// Only selects whose GetIdentifier() is null are rewritten. Any other select returns
			// before the scope runs.
			if (select.GetIdentifier() != null)
			{
				return;
			}
			RewriteScope scope = new RewriteScope(this, this.Errors, context, rewriteContext);
			scope.Y(node);
			// A select whose chosen clause is empty or absent needs no candidates, so it stops
			// here.
			if (this.clause == BindingContext.GroupBy && select.wV().j() == 0)
			{
				return;
			}
			if (this.clause == BindingContext.OrderBy && select.RH().j() == 0)
			{
				return;
			}
			if (this.clause == BindingContext.Having && select.q() == null)
			{
				return;
			}
			ColumnCollection<NamedReference> columns = new ColumnCollection<NamedReference>();
			using (ListEnumerator<NamedReference> enumerator = select.GetDefinitionColumns().N())
			{
				while (enumerator.MoveNext())
				{
					NamedReference column = enumerator.Current;
					// In GroupBy mode, columns that GroupByChecker.q accepts are skipped. In every
					// mode, only delimited columns become candidates.
					if (this.clause == BindingContext.GroupBy && GroupByChecker.q(column))
					{
						continue;
					}
					if (column.IsDelimited())
					{
						columns.Add(column);
					}
				}
			}
			// One replacer serves every select this rewriter handles, so its candidates must be
			// reset here before any clause is rewritten.
			this.replacer.SetCandidates(columns);
			if (this.clause == BindingContext.GroupBy)
			{
				ColumnCollection<SchemaNode> groupBy = select.wV();
				for (int i = 0; i < groupBy.j(); i++)
				{
					SchemaNode replaced = ExpressionRewriter.E(groupBy.N(i), null, this.replacer);
					if (replaced != groupBy.N(i))
					{
						groupBy.N(i, replaced);
					}
				}
				// Items are replaced in place, then the collection is written back through
				// select.E together with the current wK() value.
				select.E(groupBy, select.wK());
			}
			if (this.clause == BindingContext.OrderBy)
			{
				ColumnCollection<OrderItem> orderBy = select.RH();
				for (int i = 0; i < orderBy.j(); i++)
				{
					OrderItem orderItem = orderBy.N(i);
					SchemaNode expression = orderItem.C();
					SchemaNode replaced = ExpressionRewriter.E(expression, null, this.replacer);
					if (expression != replaced)
					{
						// A changed expression is wrapped in a new OrderItem that carries the
						// other three values of the old item unchanged.
						orderBy.N(i, new OrderItem(replaced, orderItem.u(), orderItem.G(), orderItem.D()));
					}
				}
				select.bU(orderBy);
			}
			if (this.clause == BindingContext.Having)
			{
				TableRef having = select.q();
				having = (TableRef)ExpressionRewriter.E(having, null, this.replacer);
				select.by(having);
			}
		}

		/// <summary>
		/// True only for routine references whose name SqlHelpers.IsAggregateFunction accepts.
		/// GroupBy matching skips these columns.
		/// </summary>
		private static bool IsAggregateRoutine(NamedReference column)
		{
			return column is RoutineReference && SqlHelpers.IsAggregateFunction(column.GetName());
		}

		private readonly BindingContext clause;

		private readonly ClauseRewriter.ClauseReplacer replacer;

		internal sealed class ClauseReplacer : ExpressionVisitor
		{
			public void SetCandidates(ColumnCollection<NamedReference> columns)
			{
				this.columns = columns;
			}

			public ClauseReplacer(BindingContext mode)
			{
				this.mode = mode;
			}

			public bool Matches(SchemaNode node, SchemaNode parent)
			{
				// A NamedExpression passes in OrderBy or Having mode at any depth. In GroupBy mode
				// it passes only when parent is null, so a name nested inside a larger group
				// expression is left alone.
				if (!(node is NamedExpression) || ((parent != null || this.mode != BindingContext.GroupBy) && this.mode != BindingContext.OrderBy && this.mode != BindingContext.Having))
				{
					return false;
				}
				string name = ((NamedExpression)node).GetAlias();
				MappingSpec owner = ((NamedExpression)node).GetOwner();
				using (ListEnumerator<NamedReference> enumerator = this.columns.N())
				{
					while (enumerator.MoveNext())
					{
						NamedReference column = enumerator.Current;
						string alias = column.GetAlias();
						// A qualified name matches a column that has an owner when both the
						// owners' v() values and the names agree under StringUtil.nk. An
						// unqualified name matches on the column alias. The first hit wins, except
						// that GroupBy skips aggregate routines and keeps searching.
						if (owner != null)
						{
							MappingSpec columnOwner = column.GetOwner();
							if (columnOwner != null && StringUtil.nk(owner.v(), columnOwner.v()) && StringUtil.nk(name, column.GetName()))
							{
								if (this.mode == BindingContext.GroupBy && ClauseRewriter.IsAggregateRoutine(column))
								{
									continue;
								}
								return true;
							}
						}
						else if (StringUtil.nk(alias, name))
						{
							if (this.mode == BindingContext.GroupBy && ClauseRewriter.IsAggregateRoutine(column))
							{
								continue;
							}
							return true;
						}
					}
				}
				return false;
			}

			public SchemaNode Replace(SchemaNode node, SchemaNode parent)
			{
				// Repeats the search from Matches without the aggregate skip. It returns a new
				// node built from the first matching column with its name set to null, or the node
				// itself when nothing matches.
				string name = ((NamedExpression)node).GetAlias();
				MappingSpec owner = ((NamedExpression)node).GetOwner();
				using (ListEnumerator<NamedReference> enumerator = this.columns.N())
				{
					while (enumerator.MoveNext())
					{
						NamedReference column = enumerator.Current;
						string alias = column.GetAlias();
						if (owner != null)
						{
							MappingSpec columnOwner = column.GetOwner();
							if (columnOwner != null && StringUtil.nk(owner.v(), columnOwner.v()) && StringUtil.nk(name, column.GetName()))
							{
								ColumnBuilder builder = new ColumnBuilder();
								return builder.WithColumn(column).WithName(null).Build();
							}
						}
						else if (StringUtil.nk(alias, name))
						{
							ColumnBuilder builder = new ColumnBuilder();
							return builder.WithColumn(column).WithName(null).Build();
						}
					}
				}
				return node;
			}

			private ColumnCollection<NamedReference> columns;

			private readonly BindingContext mode;
		}
	}
}
