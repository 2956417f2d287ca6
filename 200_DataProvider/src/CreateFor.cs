/*
 * Turns a PlanBuilder's current step into a rewritten SelectStatement. CreateFor2 reads the
 * builder's step and picks one concrete subclass, whose Build produces the statement through Get,
 * and Get caches it on the instance. The static helpers serve those subclasses: ResolveNode binds
 * a function call against the builder's root query plan, Derive wraps a statement as a nested
 * query selected with a wildcard, and Collect walks an expression tree gathering nodes into a
 * select list. Uniquify appends a shared, rising counter to a name, and ReferenceIndex keeps
 * select lists keyed by expression.
 */
namespace DataProvider
{
	internal abstract class CreateFor
	{
		private PlanBuilder state;
		private SelectStatement result;
		protected abstract SelectStatement Build(PlanBuilder curQueryState, IScopeContext adpt);

		public CreateFor(PlanBuilder curQueryState)
		{
			state = curQueryState;
		}

		public SelectStatement Get(IScopeContext context)
		{
			// A null Build result is not cached, so Build runs again on the next Get. A non-null
			// result is reused for the life of the instance, even when a different context is
			// passed later.
			if (result == null)
			{
				result = Create(context);
			}
			return result;
		}

		private SelectStatement Create(IScopeContext context)
		{
			SelectStatement built = Build(state, context);
			return built;
		}

		/// <summary>
		/// Subclasses may override this; the base reports false.
		/// </summary>
		public virtual bool IsDeferred()
		{
			bool deferred = false;
			return deferred;
		}

		/// <summary>
		/// Resolves the call through the query plan that the builder's environment produces for its
		/// root query. Collect treats a null or non-aggregate node as not an aggregate.
		/// </summary>
		protected static IDataNode ResolveNode(FunctionCall agg, PlanBuilder curState)
		{
			ColumnSchemaRow query = curState.GetRoot();
			IDatabase f = curState.GetEnvironment();
			INodeFactory collator = f.GetQueryPlan(query);
			IDataNode node = collator.BindExpression(agg);
			return node;
		}

		internal static DerivedTable Derive(DerivedTable qor, string sf, Expression oe)
		{
			// Names the nested query over qor with sf. The new derived table then selects a
			// wildcard from a clone of that name and is given oe.
			QualifiedName source = QualifiedName.BeginNestedQuery((SelectStatement)qor).U(sf).tV();
			ItemList2<SqlNode> selectList = new ItemList2<SqlNode>();
			selectList.Add(new WildcardSource((QualifiedName)source.Clone2()));
			DerivedTable derived = new DerivedTable(((ColumnSchemaRow)qor).d());
			derived.ac(selectList);
			derived.yu(source);
			derived.p(oe);
			return derived;
		}

		/// <summary>
		/// Literal values and source expressions are never collected. A node is added whole when it
		/// is a SqlNode and it neither matches one of discriminantParams (checked only when addItem
		/// is set) nor is a function call that fails to bind as an aggregate. Otherwise its
		/// operands are visited with addItem set to the negation of that decision.
		/// </summary>
		protected static void Collect(Expression expression, RecordList2<object> discriminantParams, ItemList2<SqlNode> select0Items, PlanBuilder cur, bool addItem)
		{
			if (!(expression is ValueExpression) && !(expression is SourceExpression))
			{
				bool flag = true;
				if (addItem && discriminantParams != null)
				{
					using (ItemEnumerator<object> items = discriminantParams.CreateEnumerator())
					{
						while (items.MoveNext())
						{
							if (PlanBuilder.Match(expression, items.Current) != PlanBuilder.MatchResult.None)
							{
								flag = false;
								break;
							}
						}
					}
				}
				if (expression is FunctionCall)
				{
					IDataNode seiAgg = ResolveNode((FunctionCall)expression, cur);
					if (seiAgg == null || !seiAgg.IsAggregate())
					{
						flag = false;
					}
				}
				if (flag && expression is SqlNode)
				{
					select0Items.Add((SqlNode)expression);
				}
				else if (expression is FunctionCall)
				{
					foreach (Expression child in ((FunctionCall)expression).GP())
					{
						// For example, a call that does not bind as an aggregate gets flag false,
						// so each argument is visited with addItem true and may itself be checked
						// against discriminantParams.
						Collect(child, discriminantParams, select0Items, cur, !flag);
					}
				}
				else if (expression is BinaryPredicate)
				{
					BinaryPredicate predicate = (BinaryPredicate)expression;
					Collect(predicate.GetLeft(), discriminantParams, select0Items, cur, !flag);
					Collect(predicate.GetRight(), discriminantParams, select0Items, cur, !flag);
				}
				else if (expression is ComparePredicate)
				{
					ComparePredicate comparison = (ComparePredicate)expression;
					Collect(comparison.r(), discriminantParams, select0Items, cur, !flag);
					Collect(comparison.C(), discriminantParams, select0Items, cur, !flag);
				}
				else if (expression is PredicateWrapper2)
				{
					Collect(((PredicateWrapper2)expression).d(), discriminantParams, select0Items, cur, !flag);
				}
				else if (expression is ExpressionGroup)
				{
					Expression[] children = ((ExpressionGroup)expression).q();
					for (int ix = 0; ix < children.Length; ix++)
					{
						Expression child = children[ix];
						Collect(child, discriminantParams, select0Items, cur, !flag);
					}
				}
			}
		}

		/// <summary>
		/// Maps the builder's current step to exactly one rewriter subclass. Any step not listed
		/// falls through to QueryRewriter2, and None maps to JoinRewriter.
		/// </summary>
		public static CreateFor CreateFor2(PlanBuilder curState)
		{
			CreateFor result;
			switch (curState.GetStep())
			{
				case ArgumentKind.Constant:
					result = new SelectListExpander(curState);
					break;
				case ArgumentKind.Fallback:
					result = new CompositeRewriter(curState);
					break;
				case ArgumentKind.Join:
					result = new JoinTreeRewriter(curState);
					break;
				case ArgumentKind.Aggregate:
					result = new AggregateRewriter2(curState);
					break;
				case ArgumentKind.Condition:
					result = new SubqueryRewriter2(curState);
					break;
				case ArgumentKind.Alias:
					result = new SelectListRewriter(curState);
					break;
				case ArgumentKind.Offset:
					result = new RowOffsetRewriter(curState);
					break;
				case ArgumentKind.Limit:
					result = new ConstantTermRewriter(curState);
					break;
				case ArgumentKind.Source:
					result = new ProjectionRewriter(curState);
					break;
				case ArgumentKind.Filter:
					result = new FilterRewriter2(curState);
					break;
				case ArgumentKind.Projection:
					result = new SortRewriter(curState);
					break;
				case ArgumentKind.None:
					result = new JoinRewriter(curState);
					break;
				default:
					result = new QueryRewriter2(curState);
					break;
			}
			return result;
		}

		/// <summary>
		/// With the counter at its starting value of 1000, Uniquify("t") returns "t1000" and the
		/// next call returns "t1001". The counter is static, so every caller shares the same
		/// numbering.
		/// </summary>
		public static string Uniquify(string v)
		{
			string result = v + counter++;
			return result;
		}

		private static int counter = 1000;

		public sealed class ReferenceIndex
		{
			public ReferenceIndex()
			{
			}

			public void Register(Expression expression, ItemList2<SqlNode> select0Items)
			{
				entries.I(expression, select0Items);
			}

			/// <summary>
			/// Returns null rather than an empty list when sa was never registered.
			/// </summary>
			public ItemList2<SqlNode> Find(SqlNode sa)
			{
				ItemList2<SqlNode> result = (entries.ContainsKey(sa)) ? entries.j(sa) : null;
				return result;
			}

			private ConnectionProperties<Expression, ItemList2<SqlNode>> entries = new ConnectionProperties<Expression, ItemList2<SqlNode>>();
		}
	}
}
