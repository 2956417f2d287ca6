/*
 * Sorts the parameters of a query into groups keyed by ArgumentKind and tracks the lowest-ranked
 * group present as the current step, which decides how the query gets rewritten. The constructor
 * stores the root query and services. Initialize must then run: it loads the cursor's groups,
 * classifies its objects by where they occur in the root, and computes the step. IsComplete,
 * AllowsEmpty, HasPending and HasBacking read the groups and the step. Lookup tries a fixed series
 * of rewriters, ending with the one CreateFor2 picks for the step, and executes the first one that
 * yields an executor.
 */
using System;

namespace DataProvider
{
	internal partial class PlanBuilder
	{
		private ColumnSchemaRow root;
		/// <summary>
		/// True when the cursor supplied its own groups. Several checks branch on this rather than
		/// on the contents of the groups.
		/// </summary>
		private bool hasPlan;
		private ConnectionProperties<object, object> lookup;
		private MetadataCache2 cache;
		private QueryOptions2 options;
		private IDatabaseEx database;
		/// <summary>
		/// Only ComputeStep assigns this, and it can only lower it from None, so after Initialize
		/// it holds the lowest-ranked kind among the group keys.
		/// </summary>
		private ArgumentKind step = ArgumentKind.None;
		private ConnectionProperties<ArgumentKind, RecordList2<object>> groups = new ConnectionProperties<ArgumentKind, RecordList2<object>>();
		private PlanKind mode = PlanKind.Client;

		public PlanBuilder(ColumnSchemaRow query, IDatabaseEx database, QueryOptions2 queryOptions, IDiagnosticsReporter ownerFactory)
		{
			root = query;
			cache = new MetadataCache2(database, ownerFactory);
			options = queryOptions;
			this.database = database;
		}

		/// <summary>
		/// Order matters here. Groups must exist before AddParams records into them,
		/// reclassification works on those records, and ComputeStep runs last so the step reflects
		/// the final set of group keys.
		/// </summary>
		internal void Initialize(ICursorState cmd, bool forceFallback)
		{
			groups = cmd.GetReferences();
			RecordList2<object> objects = cmd.GetObjects();
			mode = cmd.GetState();
			lookup = cmd.GetLookup();
			hasPlan = groups != null;
			// Without a plan, a client cursor, or a server cursor with no objects, is forced into
			// the fallback group. A server cursor with objects instead starts with an empty Offset
			// group.
			if (!hasPlan)
			{
				groups = new ConnectionProperties<ArgumentKind, RecordList2<object>>();
				if (mode == PlanKind.Client || (mode == PlanKind.Server && objects == null))
				{
					forceFallback = true;
				}
				else
				{
					groups.I(ArgumentKind.Offset, new RecordList2<object>());
				}
			}
			// The sentinel is added only when no Fallback group exists yet, so a Fallback group
			// that was supplied is kept as it is.
			if (forceFallback && !groups.ContainsKey(ArgumentKind.Fallback))
			{
				RecordList2<object> fallback = new RecordList2<object>();
				fallback.Add(QueryTranslator.FailureSentinel);
				groups.I(ArgumentKind.Fallback, fallback);
			}
			this.AddParams(objects);
			if (hasPlan)
			{
				// Projection and Condition entries from a supplied plan are classified again and
				// also recorded under any lower kind they now fit. They also stay in their
				// original list.
				Reclassify(ArgumentKind.Projection);
				Reclassify(ArgumentKind.Condition);
			}
			MoveConstants(root.Ga());
			this.ComputeStep();
		}

		private void AddParams(RecordList2<object> cmdData)
		{
			if (cmdData == null)
			{
				return;
			}
			using (ItemEnumerator<object> items = cmdData.CreateEnumerator())
			{
				while (items.MoveNext())
				{
					object oParam = items.Current;
					ArgumentKind group = this.Classify(oParam);
					this.Record(oParam, group);
				}
			}
		}

		/// <summary>
		/// Moves ConstantWrapper entries out of the Projection group into Constant and replaces the
		/// Projection list with the entries that are left, keeping their order.
		/// </summary>
		private void MoveConstants(ItemList2<SqlNode> group)
		{
			RecordList2<object> tracked;
			if ((tracked = groups.j(ArgumentKind.Projection)) != null)
			{
				RecordList2<object> remaining = new RecordList2<object>();
				using (ItemEnumerator<object> items = tracked.CreateEnumerator())
				{
					while (items.MoveNext())
					{
						object oParam = items.Current;
						if (oParam is ConstantWrapper)
						{
							this.Record(oParam, ArgumentKind.Constant);
							continue;
						}
						remaining.Add(oParam);
					}
				}
				groups.I(ArgumentKind.Projection, remaining);
			}
		}

		/// <summary>
		/// Creates the group's list on first use, so callers never need to seed a group before
		/// recording into it.
		/// </summary>
		protected void Record(object param, ArgumentKind group)
		{
			RecordList2<object> list;
			if ((list = GetList(group)) == null)
			{
				list = new RecordList2<object>();
				groups.I(group, list);
			}
			list.Add(param);
		}

		/// <summary>
		/// Comparison uses the enum's declared order. Starting from None, the smallest key in
		/// groups wins. For example, with keys Offset and Fallback, step becomes whichever of the
		/// two ranks lower, provided it ranks below None.
		/// </summary>
		private void ComputeStep()
		{
			ArgumentKind lowest = ArgumentKind.None;
			foreach (ArgumentKind kind in groups.E())
			{
				if (lowest.CompareTo(kind) > 0)
				{
					lowest = kind;
				}
			}
			if (step.CompareTo(lowest) > 0)
			{
				step = lowest;
			}
		}

		/// <summary>
		/// Checks run in a fixed priority and the first hit decides: the sentinels, then the root's
		/// expressions, then the parameter's own type, then join conditions, with Expression as the
		/// catch-all. Where a match can be direct or inside an aggregate, a direct match picks the
		/// specific kind and an aggregated one picks Aggregate.
		/// </summary>
		private ArgumentKind Classify(object param)
		{
			if (param == QueryTranslator.FailureSentinel)
			{
				return ArgumentKind.Fallback;
			}
			if (param == QueryTranslator.NullSentinel)
			{
				return ArgumentKind.Aggregate;
			}
			// Any match against root.Gy() sends the parameter to Fallback, whatever kind of match
			// it is.
			if (Match((Expression)root.Gy(), param) != MatchResult.None)
			{
				return ArgumentKind.Fallback;
			}
			MatchResult found;
			if (root is DerivedTable)
			{
				if ((found = Match((Expression)((DerivedTable)root).x(), param)) != MatchResult.None)
				{
					return (found == MatchResult.Direct) ? ArgumentKind.Condition : ArgumentKind.Aggregate;
				}
			}
			if (param is SourceExpression || param is ValuePredicate || param is IJoinNode)
			{
				return ArgumentKind.Source;
			}
			if (param is Projection)
			{
				return ArgumentKind.Join;
			}
			QualifiedName table = root.GX();
			Projection join = table.GetCondition();
			// Follows the chain of join conditions from root.GX() and stops at the first table
			// that returns no condition.
			while (join != null)
			{
				table = join.g();
				if (Match((Expression)join.j(), param) != MatchResult.None)
				{
					return ArgumentKind.Join;
				}
				join = table.GetCondition();
			}
			// BinaryExpression parameters are settled here, before the select-list check below.
			if (param is BinaryExpression)
			{
				return ArgumentKind.Expression;
			}
			if (param is Expression)
			{
				foreach (SqlNode item in root.Ga())
				{
					if ((found = Match(item, param)) != MatchResult.None)
					{
						return (found == MatchResult.Direct) ? ArgumentKind.Projection : ArgumentKind.Aggregate;
					}
				}
			}
			if (param is AliasedExpression)
			{
				return ArgumentKind.Alias;
			}
			if (root is DerivedTable)
			{
				// Limit and Offset are recognised by reference identity with the root's own
				// expressions, not by Match.
				if (((DerivedTable)root).E() == param)
				{
					return ArgumentKind.Limit;
				}
				if (((DerivedTable)root).W() == param)
				{
					return ArgumentKind.Offset;
				}
				if ((found = this.MatchAny(((DerivedTable)root).tu(), param)) != MatchResult.None)
				{
					return (found == MatchResult.Direct) ? ArgumentKind.Alias : ArgumentKind.Aggregate;
				}
				ItemList2<Expression> ey;
				if ((ey = ((DerivedTable)root).tD()) != null)
				{
					foreach (Expression expression in ey)
					{
						if (Match(expression, param) != MatchResult.None)
						{
							return ArgumentKind.Aggregate;
						}
					}
				}
			}
			// Compound roots get the same Limit, Offset and annotation checks as derived tables,
			// without the tD() list.
			if (root is CompoundSource)
			{
				if (((SelectStatement)(CompoundSource)root).E() == param)
				{
					return ArgumentKind.Limit;
				}
				if (((CompoundSource)root).W() == param)
				{
					return ArgumentKind.Offset;
				}
				if ((found = this.MatchAny(((CompoundSource)root).GetAnnotations(), param)) != MatchResult.None)
				{
					return (found == MatchResult.Direct) ? ArgumentKind.Alias : ArgumentKind.Aggregate;
				}
			}
			return ArgumentKind.Expression;
		}

		/// <summary>
		/// Entries are only added to a lower group and never removed. Record writes to a different
		/// list from the one being enumerated, because the new kind is strictly lower.
		/// </summary>
		private void Reclassify(ArgumentKind group)
		{
			RecordList2<object> list;
			if ((list = groups.j(group)) == null)
			{
				return;
			}
			using (ItemEnumerator<object> items = list.CreateEnumerator())
			{
				while (items.MoveNext())
				{
					object oParam = items.Current;
					ArgumentKind kind;
					if (group.CompareTo(kind = this.Classify(oParam)) > 0)
					{
						Record(oParam, kind);
					}
				}
			}
		}

		/// <summary>
		/// Returns the first non-None result in list order. A null list counts as no match.
		/// </summary>
		private MatchResult MatchAny(ItemList2<AliasedExpression> kB, object param)
		{
			if (kB != null)
			{
				foreach (AliasedExpression item in kB)
				{
					MatchResult v;
					if ((v = Match(item.GetExpression(), param)) != MatchResult.None)
					{
						return v;
					}
				}
			}
			return MatchResult.None;
		}

		private QueryExecutor3 RunRewriter(ClauseRewriterBase spec, IFactory adpt)
		{
			QueryExecutor3 result = spec.Rewrite(adpt);
			return result;
		}

		private void Release(QueryExecutor3 executor)
		{
		}

		/// <summary>
		/// Groups ranked before the current step count as Completed. The current step's group is
		/// Pending only when it has entries and is neither Limit nor Offset. Any later group, or an
		/// empty one, is None.
		/// </summary>
		private Availability GetAvailability(ArgumentKind group)
		{
			Availability result;
			if (step.CompareTo(group) == 0)
			{
				RecordList2<object> list;
				if ((list = GetList(group)) == null)
				{
					result = Availability.None;
				}
				else if (list.Length() > 0 && group != ArgumentKind.Limit && group != ArgumentKind.Offset)
				{
					result = Availability.Pending;
				}
				else
				{
					result = Availability.None;
				}
			}
			else
			{
				result = (step.CompareTo(group) > 0) ? Availability.Completed : Availability.None;
			}
			return result;
		}

		/// <summary>
		/// Only Offset and Limit can be skipped. They can be when the step has already passed them.
		/// Otherwise the group must be empty, the step must be Fallback, and every fallback entry
		/// must be either a SourceExpression or an ExpressionGroup that is the C() value of a
		/// ComparePredicate key mapped to a SlicingSpec in lookup.
		/// </summary>
		private bool CanSkip(ArgumentKind group)
		{
			bool result;
			if (group == ArgumentKind.Offset || group == ArgumentKind.Limit)
			{
				if (step.CompareTo(group) > 0)
				{
					result = true;
				}
				else
				{
					RecordList2<object> list;
					if ((list = GetList(group)) != null && list.Length() > 0)
					{
						result = false;
					}
					else if (step.CompareTo(ArgumentKind.Fallback) != 0)
					{
						result = false;
					}
					else
					{
						RecordList2<object> fallback;
						if ((fallback = GetList(ArgumentKind.Fallback)) == null || fallback.Length() == 0)
						{
							result = false;
						}
						else
						{
							using (ItemEnumerator<object> items = fallback.CreateEnumerator())
							{
								while (items.MoveNext())
								{
									object current = items.Current;
									if (current is SourceExpression)
									{
										continue;
									}
									if (!(current is ExpressionGroup))
									{
										return false;
									}
									if (lookup == null)
									{
										return false;
									}
									bool flag = false;
									foreach (object key in lookup.W())
									{
										if (key is ComparePredicate && lookup.j(key) is SlicingSpec && ((ComparePredicate)key).C() == current)
										{
											flag = true;
											break;
										}
									}
									if (!flag)
									{
										return false;
									}
								}
							}
							result = true;
						}
					}
				}
			}
			else
			{
				result = false;
			}
			return result;
		}

		/// <summary>
		/// Searches node's tree for m by reference identity. Direct means m was found outside any
		/// aggregate; Aggregated means node itself, or an enclosing call, is an aggregate function.
		/// For example, m as an argument of an aggregate call yields Aggregated. For a
		/// BinaryPredicate, the left side's result is used if it is not None, and only then is the
		/// right side tried.
		/// </summary>
		public static MatchResult Match(Expression node, object m)
		{
			MatchResult result;
			MatchResult found;
			if (node == null)
			{
				result = MatchResult.None;
			}
			else if (m == node)
			{
				result = ((node is FunctionCall && SelectClauseBuilder.IsAggregateFunction(((FunctionCall)node).q())) ? MatchResult.Aggregated : MatchResult.Direct);
			}
			else if (node is BinaryPredicate)
			{
				BinaryPredicate predicate = (BinaryPredicate)node;
				if ((found = Match(predicate.GetLeft(), m)) != MatchResult.None)
				{
					result = found;
				}
				else
				{
					result = Match(predicate.GetRight(), m);
				}
			}
			else if (node is ComparePredicate)
			{
				ComparePredicate comparison = (ComparePredicate)node;
				if ((found = Match(comparison.r(), m)) != MatchResult.None)
				{
					result = found;
				}
				else
				{
					result = Match(comparison.C(), m);
				}
			}
			else if (node is PredicateWrapper2)
			{
				result = Match(((PredicateWrapper2)node).d(), m);
			}
			else if (node is SourceExpression && ((SourceExpression)node).GetSource() == m)
			{
				result = MatchResult.Direct;
			}
			else
			{
				result = MatchResult.None;
				if (node is FunctionCall)
				{
					FunctionCall call = (FunctionCall)node;
					bool flag = SelectClauseBuilder.IsAggregateFunction(call.q());
					foreach (Expression param in call.GP())
					{
						if ((found = Match(param, m)) != MatchResult.None)
						{
							// The first matching argument decides, and an aggregate call overrides
							// whatever kind the argument reported.
							return (flag ? MatchResult.Aggregated : found);
						}
					}
				}
				else if (node is BinaryExpression)
				{
					BinaryExpression binary = (BinaryExpression)node;
					if ((found = Match(binary.GetLeft(), m)) != MatchResult.None)
					{
						result = found;
					}
					else if ((found = Match(binary.GetRight(), m)) != MatchResult.None)
					{
						result = found;
					}
				}
			}
			return result;
		}

		public bool IsResolved()
		{
			bool resolved = hasPlan;
			return resolved;
		}

		/// <summary>
		/// Without a plan, an empty result is allowed only for a server cursor with no Limit
		/// entries and a count of zero or less. For example, count 0 gives true under those
		/// conditions, while count 1 gives false.
		/// </summary>
		public bool AllowsEmpty(int count)
		{
			bool allowed;
			if (!hasPlan)
			{
				RecordList2<object> list;
				allowed = ((list = GetList(ArgumentKind.Limit)) == null || list.Length() == 0) && mode == PlanKind.Server && count <= 0;
			}
			else
			{
				allowed = this.CanSkip(ArgumentKind.Limit);
			}
			return allowed;
		}

		public bool HasPending()
		{
			bool result;
			if (!hasPlan)
			{
				result = false;
			}
			else
			{
				result = this.CanSkip(ArgumentKind.Offset);
			}
			return result;
		}

		/// <summary>
		/// Complete once the step has passed Alias. Otherwise, a client cursor, an active fallback,
		/// or recorded Alias, Aggregate, Condition or Join entries each mean not complete. Beyond
		/// that, a supplied plan is complete. Without one, only a derived root with GG() false, no
		/// x() and no tD() entries, but with annotations, can be complete, and only through a
		/// recorded Limit or Offset entry.
		/// </summary>
		public bool IsComplete()
		{
			bool result;
			if (GetAvailability(ArgumentKind.Alias) == Availability.Completed)
			{
				result = true;
			}
			else if (mode == PlanKind.Client)
			{
				result = false;
			}
			else if (GetAvailability(ArgumentKind.Fallback) != Availability.None)
			{
				result = false;
			}
			else
			{
				RecordList2<object> list;
				if ((list = GetList(ArgumentKind.Alias)) != null && list.Length() > 0)
				{
					result = false;
				}
				else if ((list = GetList(ArgumentKind.Aggregate)) != null && list.Length() > 0)
				{
					result = false;
				}
				else if ((list = GetList(ArgumentKind.Condition)) != null && list.Length() > 0)
				{
					result = false;
				}
				else if ((list = GetList(ArgumentKind.Join)) != null && list.Length() > 0)
				{
					result = false;
				}
				else if (hasPlan)
				{
					result = true;
				}
				else if (!(root is DerivedTable))
				{
					result = false;
				}
				else
				{
					DerivedTable derived = (DerivedTable)root;
					if (derived.GG())
					{
						result = false;
					}
					else if (derived.x() != null)
					{
						result = false;
					}
					else
					{
						ItemList2<Expression> expressions;
						if ((expressions = derived.tD()) != null && expressions.GetCount() > 0)
						{
							result = false;
						}
						else
						{
							ItemList2<AliasedExpression> aliases;
							if ((aliases = derived.tu()) != null && aliases.GetCount() != 0)
							{
								// Limit is checked before Offset. Either one being present on the
								// root with recorded entries is enough.
								Expression limit = derived.E();
								if (limit != null)
								{
									if ((list = GetList(ArgumentKind.Limit)) != null && list.Length() > 0)
									{
										result = true;
										return result;
									}
								}
								Expression offset = derived.W();
								if (offset != null)
								{
									if ((list = GetList(ArgumentKind.Offset)) != null && list.Length() > 0)
									{
										result = true;
										return result;
									}
								}
								result = false;
							}
							else
							{
								result = false;
							}
						}
					}
				}
			}
			return result;
		}

		/// <summary>
		/// True while the Fallback group is the current step with entries, or once the step has
		/// passed it.
		/// </summary>
		public bool HasBacking()
		{
			bool backing = GetAvailability(ArgumentKind.Fallback) != Availability.None;
			return backing;
		}

		public RecordList2<object> GetList(ArgumentKind group)
		{
			RecordList2<object> result = (groups.ContainsKey(group)) ? groups.j(group) : null;
			return result;
		}

		public PlanKind GetMode()
		{
			PlanKind current = mode;
			return current;
		}

		public ColumnSchemaRow GetRoot()
		{
			ColumnSchemaRow current = root;
			return current;
		}

		public ArgumentKind GetStep()
		{
			ArgumentKind current = step;
			return current;
		}

		/// <summary>
		/// Tries the rewriters in a fixed order and executes the first executor returned at
		/// position; once one succeeds, the later rewriters are not built. The slice rewriter needs
		/// a supplied plan and an IndexedNodeGroup, and the step-based rewriter needs a plan or a
		/// Constant step. If none applies, the result is null.
		/// </summary>
		public ResultSet Lookup(IScopeContext adpt, int position, IFactory param, IDatabaseEx f)
		{
			QueryExecutor3 executor = null;
			try
			{
				SelectStatement statement = adpt.ww().r().d();
				INodeFactory collator = f.GetQueryPlan((ColumnSchemaRow)statement);

				ClauseRewriterBase spec = new CountAggregateRewriter(adpt, collator);
				executor = RunRewriter(spec, param);
				if (executor != null)
				{
					return executor.Execute(position);
				}

				spec = new MinMaxAggregateRewriter(adpt, collator);
				executor = RunRewriter(spec, param);
				if (executor != null)
				{
					return executor.Execute(position);
				}

				spec = new CrossApplyRewriter(adpt, collator);
				executor = RunRewriter(spec, param);
				if (executor != null)
				{
					return executor.Execute(position);
				}

				spec = new TableValueRewriter(adpt, collator);
				executor = RunRewriter(spec, param);
				if (executor != null)
				{
					return executor.Execute(position);
				}

				if (hasPlan && adpt.ww().r().C() is IndexedNodeGroup)
				{
					spec = new SliceQueryRewriter(adpt, collator, this);
					executor = RunRewriter(spec, param);
					if (executor != null)
					{
						return executor.Execute(position);
					}
				}

				if (hasPlan || step == ArgumentKind.Constant)
				{
					// The CreateFor chosen from the current step is wrapped so it runs through the
					// same executor path as the other rewriters.
					CreateFor next = CreateFor.CreateFor2(this);
					spec = new DelegatingRewriter(next, adpt, collator);
					executor = RunRewriter(spec, param);
					if (executor != null)
					{
						return executor.Execute(position);
					}
				}

				return null;
			}
			finally
			{
				Release(executor);
			}
		}

		/// <summary>
		/// Returns null both when there is no lookup and when tree is not one of its keys.
		/// </summary>
		public object GetCached(IProvider tree)
		{
			object result;
			if (lookup != null && lookup.ContainsKey(tree))
			{
				result = lookup.j(tree);
			}
			else
			{
				result = null;
			}
			return result;
		}

		public MetadataCache2 GetContext()
		{
			MetadataCache2 current = cache;
			return current;
		}

		public QueryOptions2 GetFactory()
		{
			QueryOptions2 result = options;
			return result;
		}

		public IDatabaseEx GetEnvironment()
		{
			IDatabaseEx current = this.database;
			return current;
		}
	}
}
