/*
 * ConditionAnalyzer sorts the items of a record into levels. The level depends on where each item
 * sits in the host column spec: its condition, having clause, join chain, columns, order-by,
 * limit, offset or group-by. Analyze must run first, because it loads the level map, mode and
 * bindings from the record, classifies the values, re-checks Select and Having items and lowers
 * currentLevel. The query methods read that map through GetLevelState, which compares each level
 * with currentLevel. Generate tries three generator providers, and then, only for an active
 * analysis, a StrategyBase picked from the current level. DefaultStrategy supplies recursive
 * helpers that collect, substitute, compare and rename terms.
 */
namespace QueryEngine
{
	internal partial class ConditionAnalyzer
	{
		/// <summary>
		/// The column spec that every item is classified against; it is set once, in the
		/// constructor.
		/// </summary>
		private ColumnSpec host;

		/// <summary>
		/// True when the record supplied its own level map; this changes Analyze's setup, the
		/// re-classification step, CanCreate, IsComplete and whether Generate falls back to a
		/// strategy.
		/// </summary>
		private bool active;

		/// <summary>
		/// Term-to-value map read by TryGetBinding; it stays null until Analyze runs, and also when
		/// the record returns null.
		/// </summary>
		private AliasMap<object, object> bindings;

		private Emitter emitter;

		private CacheSettings settings;

		/// <summary>
		/// Starts at None and is only ever lowered, by CompareTo, in UpdateCurrentLevel;
		/// GetLevelState reports levels below it as Resolved.
		/// </summary>
		private Level currentLevel = Level.None;

		/// <summary>
		/// Replaced wholesale by Analyze, either with the record's map or with a fresh one.
		/// </summary>
		private AliasMap<Level, ValueList<object>> levels = new AliasMap<Level, ValueList<object>>();

		private Mode mode = Mode.Disabled;

		/// <summary>
		/// Only stores the spec and settings and builds the emitter; the level map stays empty and
		/// currentLevel stays None until Analyze is called.
		/// </summary>
		public ConditionAnalyzer(ColumnSpec spec, IConnectionContext context, CacheSettings cacheSettings)
		{
			host = spec;
			emitter = new Emitter(context);
			settings = cacheSettings;
		}

		/// <summary>
		/// Rebuilds the analysis from the record; calling it again replaces levels, mode and
		/// bindings, but currentLevel can only fall further. Example: mode Implicit, null values
		/// and no record map give force = true, so levels becomes {Query: [Sentinel]} and nothing
		/// else is classified.
		/// </summary>
		internal void Analyze(IRecordInfo record, bool force)
		{
			levels = record.GetRecordPairs();
			ValueList<object> values = record.GetRecordValues();
			mode = record.GetRecordKind();
			bindings = record.GetRecordMap();
			active = levels != null;
			if (!active)
			{
				levels = new AliasMap<Level, ValueList<object>>();
				// An empty Offset list is seeded unless the mode is Disabled, or Implicit with no
				// values; those two cases force a Query entry instead.
				if (mode != Mode.Disabled && (mode != Mode.Implicit || values != null))
				{
					levels.Set(Level.Offset, new ValueList<object>());
				}
				else
				{
					force = true;
				}
			}
			// The sentinel keeps the Query list non-empty, so GetLevelState can report Query as
			// Pending when it is the current level; an existing Query list from the record is left
			// alone.
			if (force && !levels.ContainsKey(Level.Query))
			{
				ValueList<object> queryItems = new ValueList<object>();
				queryItems.Add(QueryValidator2.Sentinel);
				levels.Set(Level.Query, queryItems);
			}
			// Values are appended, so an item that the record already listed under some level gets
			// a second entry.
			ClassifyAll(values);
			if (active)
			{
				// Items the record placed under Select or Having are classified again and copied
				// to any lower level they fit; they stay in their original list too.
				Reclassify(Level.Select);
				Reclassify(Level.Having);
			}
			UpdateCurrentLevel();
		}

		/// <summary>
		/// A null value list adds nothing.
		/// </summary>
		private void ClassifyAll(ValueList<object> items)
		{
			if (items == null)
			{
				return;
			}
			foreach (object item in items)
			{
				Level level = Classify(item);
				AddToLevel(item, level);
			}
		}

		/// <summary>
		/// The list for a level is created on first use; duplicates are kept.
		/// </summary>
		protected void AddToLevel(object item, Level level)
		{
			ValueList<object> items = GetLevelItems(level);
			if (items == null)
			{
				items = new ValueList<object>();
				levels.Set(level, items);
			}
			items.Add(item);
		}

		/// <summary>
		/// Finds the smallest key by CompareTo, starting from None, so only keys comparing below
		/// None can move currentLevel; it then lowers currentLevel to that key if it is smaller.
		/// </summary>
		private void UpdateCurrentLevel()
		{
			Level lowest = Level.None;
			foreach (Level level in levels.Keys())
			{
				if (lowest.CompareTo(level) > 0)
				{
					lowest = level;
				}
			}
			if (currentLevel.CompareTo(lowest) > 0)
			{
				currentLevel = lowest;
			}
		}

		/// <summary>
		/// The first check that matches wins, so the order matters. The order is: sentinel, host
		/// condition, having, expression kinds, join chain, columns, order items, then group or
		/// join limit, offset, order-by and group-by. Example: a term that is an argument of an
		/// aggregate in a select column gives Aggregate from CompareTerms and so lands in
		/// Level.Aggregate.
		/// </summary>
		private Level Classify(object item)
		{
			if (item == QueryValidator2.Sentinel)
			{
				return Level.Query;
			}
			// Any appearance inside the host condition, direct or under an aggregate, counts as
			// Query.
			if (CompareTerms((ITerm)host.GetCondition(), item) != MatchResult.None)
			{
				return Level.Query;
			}
			if (host is IReferenceGroup)
			{
				MatchResult match = CompareTerms((ITerm)((IReferenceGroup)host).GetHaving(), item);
				if (match != MatchResult.None)
				{
					// A direct appearance in the having clause gives Having; one under an
					// aggregate function gives Aggregate.
					return (match == MatchResult.Direct) ? Level.Having : Level.Aggregate;
				}
			}
			if (item is ExprWrapper || item is IFieldExpression || item is ExistsCondition)
			{
				return Level.Subquery;
			}
			if (item is IReferenceCondition)
			{
				return Level.Join;
			}
			IQueryClause source = host.GetSource();
			IReferenceCondition join;
			// Walks the join chain: each step takes the current source's join, moves to its right
			// side and tests that join's condition, stopping at the first source with no join.
			while ((join = source.GetJoin()) != null)
			{
				source = join.GetRight();
				if (CompareTerms((ITerm)join.GetCondition(), item) != MatchResult.None)
				{
					return Level.Join;
				}
			}
			// A comparison node not found in the condition, having or joins is not placed in any
			// clause level.
			if (item is ComparisonNode)
			{
				return Level.Unsupported;
			}
			if (item is ITerm)
			{
				IReferenceList<INode> columns = host.GetColumns();
				foreach (INode column in columns)
				{
					MatchResult match = CompareTerms(column, item);
					if (match != MatchResult.None)
					{
						return (match == MatchResult.Direct) ? Level.Select : Level.Aggregate;
					}
				}
			}
			if (item is IOrderItem)
			{
				return Level.OrderBy;
			}
			if (host is IReferenceGroup)
			{
				// Limit and offset are matched by reference identity, not by CompareTerms.
				if (((IReferenceGroup)host).GetLimit() == item)
				{
					return Level.Limit;
				}
				if (((IReferenceGroup)host).GetOffset() == item)
				{
					return Level.Offset;
				}
				MatchResult match = CompareOrderItems(((IReferenceGroup)host).GetOrderBy(), item);
				if (match != MatchResult.None)
				{
					return (match == MatchResult.Direct) ? Level.OrderBy : Level.Aggregate;
				}
				IReferenceList<ITerm> groupBy = ((IReferenceGroup)host).GetGroupBy();
				if (groupBy != null)
				{
					// Any match in group-by gives Aggregate, whether or not it is direct.
					foreach (ITerm term in groupBy)
					{
						if (CompareTerms(term, item) != MatchResult.None)
						{
							return Level.Aggregate;
						}
					}
				}
			}
			// Join hosts get the same limit, offset and order-by checks, but have no group-by.
			if (host is IReferenceJoin)
			{
				if (((IReferenceJoin)host).GetLimit() == item)
				{
					return Level.Limit;
				}
				if (((IReferenceJoin)host).GetOffset() == item)
				{
					return Level.Offset;
				}
				MatchResult match = CompareOrderItems(((IReferenceJoin)host).GetOrderBy(), item);
				if (match != MatchResult.None)
				{
					return (match == MatchResult.Direct) ? Level.OrderBy : Level.Aggregate;
				}
			}
			return Level.Unsupported;
		}

		/// <summary>
		/// Copies items whose fresh classification is lower than level (level.CompareTo(target)
		/// &gt; 0) into the target list; items classified equal or higher are left where they are.
		/// </summary>
		private void Reclassify(Level level)
		{
			ValueList<object> items = levels.Get(level);
			if (items == null)
			{
				return;
			}
			foreach (object item in items)
			{
				Level target = Classify(item);
				if (level.CompareTo(target) > 0)
				{
					AddToLevel(item, target);
				}
			}
		}

		/// <summary>
		/// Returns the result from the first order item whose expression contains the item; a null
		/// list gives None.
		/// </summary>
		private MatchResult CompareOrderItems(IReferenceList<IOrderItem> orderItems, object item)
		{
			if (orderItems != null)
			{
				foreach (IOrderItem orderItem in orderItems)
				{
					MatchResult match = CompareTerms(orderItem.GetExpression(), item);
					if (match != MatchResult.None)
					{
						return match;
					}
				}
			}
			return MatchResult.None;
		}

		/// <summary>
		/// The provider may return null, and Generate checks for that before executing.
		/// </summary>
		private Generator CreateGenerator(IGeneratorProvider provider, ExecModelBase model)
		{
			Generator generator = provider.CreateGenerator(model);
			return generator;
		}

		/// <summary>
		/// Generate calls this from its finally block with the last generator it created, which may
		/// be null.
		/// </summary>
		private void ReleaseGenerator(Generator generator)
		{
		}

		/// <summary>
		/// Levels below currentLevel are Resolved and levels above it are None. At the current
		/// level, a non-empty list gives Pending, except for Limit and Offset, which never report
		/// Pending. Example: currentLevel Query with [Sentinel] gives Pending for Query.
		/// </summary>
		private LevelState GetLevelState(Level level)
		{
			if (currentLevel.CompareTo(level) != 0)
			{
				return (currentLevel.CompareTo(level) > 0) ? LevelState.Resolved : LevelState.None;
			}
			ValueList<object> items = GetLevelItems(level);
			if (items == null)
			{
				return LevelState.None;
			}
			if (items.Count() > 0 && level != Level.Limit && level != Level.Offset)
			{
				return LevelState.Pending;
			}
			return LevelState.None;
		}

		/// <summary>
		/// Searches the term tree for the item by reference; a null term gives None. Left sides are
		/// searched before right sides. A match inside an aggregate function's arguments is
		/// returned as Aggregate. Example: for SUM(a + b) and item b, the pair returns Direct and
		/// SUM turns it into Aggregate.
		/// </summary>
		public static MatchResult CompareTerms(ITerm term, object item)
		{
			if (term == null)
			{
				return MatchResult.None;
			}
			if (item == term)
			{
				// The item being the term itself counts as Aggregate when that term is an
				// aggregate function call.
				bool aggregate = term is IGroupTerm && SelectPlanner.IsAggregateFunction(((IGroupTerm)term).GetName());
				return aggregate ? MatchResult.Aggregate : MatchResult.Direct;
			}
			if (term is IPairTerm)
			{
				IPairTerm pair = (IPairTerm)term;
				MatchResult match = CompareTerms(pair.GetLeft(), item);
				return (match != MatchResult.None) ? match : CompareTerms(pair.GetRight(), item);
			}
			if (term is ISpanTerm)
			{
				ISpanTerm span = (ISpanTerm)term;
				MatchResult match = CompareTerms(span.GetLeft(), item);
				return (match != MatchResult.None) ? match : CompareTerms(span.GetRight(), item);
			}
			if (term is IWrapTerm)
			{
				return CompareTerms(((IWrapTerm)term).GetOperand(), item);
			}
			if (term is IGroupTerm)
			{
				IGroupTerm group = (IGroupTerm)term;
				bool aggregate = SelectPlanner.IsAggregateFunction(group.GetName());
				foreach (ITerm argument in group.GetArguments())
				{
					MatchResult match = CompareTerms(argument, item);
					if (match != MatchResult.None)
					{
						// A non-aggregate group passes through the inner result, so an aggregate
						// deeper down still reports Aggregate.
						return aggregate ? MatchResult.Aggregate : match;
					}
				}
				return MatchResult.None;
			}
			if (term is ComparisonNode)
			{
				ComparisonNode comparison = (ComparisonNode)term;
				MatchResult match = CompareTerms(comparison.GetOperand(), item);
				if (match != MatchResult.None)
				{
					return match;
				}
				MatchResult secondMatch = CompareTerms(comparison.GetOperand(), item);
				if (secondMatch != MatchResult.None)
				{
					return secondMatch;
				}
			}
			return MatchResult.None;
		}

		public bool IsActive()
		{
			return this.active;
		}

		/// <summary>
		/// When inactive, this holds only if no Limit items were classified, the mode is Implicit
		/// and count is zero or less. When active, it needs Limit to be Resolved.
		/// </summary>
		public bool CanCreate(int count)
		{
			if (!active)
			{
				ValueList<object> items = GetLevelItems(Level.Limit);
				bool empty = items == null || items.Count() == 0;
				return empty && mode == Mode.Implicit && count <= 0;
			}
			return this.GetLevelState(Level.Limit) == LevelState.Resolved;
		}

		/// <summary>
		/// True only when Offset lies below currentLevel.
		/// </summary>
		public bool HasRequired()
		{
			return this.GetLevelState(Level.Offset) == LevelState.Resolved;
		}

		/// <summary>
		/// Resolved OrderBy settles it at once. Otherwise the mode must not be Disabled, Query must
		/// be Pending or Resolved, and there must be no OrderBy, Aggregate, Having or Join items.
		/// An active analysis then passes. An inactive one also needs a non-distinct group with no
		/// having or group-by, a non-empty order-by, and a classified limit or offset item.
		/// </summary>
		public bool IsComplete()
		{
			if (this.GetLevelState(Level.OrderBy) == LevelState.Resolved)
			{
				return true;
			}
			if (mode == Mode.Disabled)
			{
				return false;
			}
			if (this.GetLevelState(Level.Query) == LevelState.None)
			{
				return false;
			}
			ValueList<object> items = GetLevelItems(Level.OrderBy);
			if (items != null && items.Count() > 0)
			{
				return false;
			}
			ValueList<object> aggregateItems = GetLevelItems(Level.Aggregate);
			if (aggregateItems != null && aggregateItems.Count() > 0)
			{
				return false;
			}
			ValueList<object> havingItems = GetLevelItems(Level.Having);
			if (havingItems != null && havingItems.Count() > 0)
			{
				return false;
			}
			ValueList<object> joinItems = GetLevelItems(Level.Join);
			if (joinItems != null && joinItems.Count() > 0)
			{
				return false;
			}
			if (active)
			{
				return true;
			}
			if (!(host is IReferenceGroup))
			{
				return false;
			}
			IReferenceGroup group = (IReferenceGroup)host;
			if (group.IsDistinct())
			{
				return false;
			}
			if (group.GetHaving() != null)
			{
				return false;
			}
			IReferenceList<ITerm> groupBy = group.GetGroupBy();
			if (groupBy != null && groupBy.Count() > 0)
			{
				return false;
			}
			IReferenceList<IOrderItem> orderBy = group.GetOrderBy();
			if (orderBy == null || orderBy.Count() == 0)
			{
				return false;
			}
			ITerm limit = group.GetLimit();
			if (limit != null)
			{
				// The list must be non-empty; the empty Offset list seeded by Analyze does not
				// count.
				items = GetLevelItems(Level.Limit);
				if (items != null && items.Count() > 0)
				{
					return true;
				}
			}
			ITerm offset = group.GetOffset();
			if (offset != null)
			{
				items = GetLevelItems(Level.Offset);
				if (items != null && items.Count() > 0)
				{
					return true;
				}
			}
			return false;
		}

		public bool HasPending()
		{
			return this.GetLevelState(Level.Query) != LevelState.None;
		}

		/// <summary>
		/// Returns null for a level with no entry; most callers treat null and empty alike.
		/// </summary>
		public ValueList<object> GetLevelItems(Level level)
		{
			return levels.ContainsKey(level) ? levels.Get(level) : null;
		}

		public Mode GetMode()
		{
			return mode;
		}

		public ColumnSpec GetHost()
		{
			return host;
		}

		public Level GetCurrentLevel()
		{
			return currentLevel;
		}

		/// <summary>
		/// Providers are tried in a fixed order: primary, secondary, tertiary; the first non-null
		/// generator runs with the parameters and limit. An inactive analysis stops there with
		/// null. Otherwise a strategy for the current level is wrapped as a fourth provider. If no
		/// generator is created, the result is null.
		/// </summary>
		public IResultSet Generate(ColumnDef source, ParameterList parameters, int limit, ExecModelBase model, IConnectionContext context)
		{
			Generator generator = null;
			try
			{
				IQueryProvider provider = context.CreateProvider((ColumnSpec)source);
				IGeneratorProvider generatorProvider = new PrimaryGeneratorProvider(source, provider);
				generator = this.CreateGenerator(generatorProvider, model);
				if (generator != null)
				{
					return generator.Execute(parameters, limit);
				}
				generatorProvider = new SecondaryGeneratorProvider(source, provider);
				generator = this.CreateGenerator(generatorProvider, model);
				if (generator != null)
				{
					return generator.Execute(parameters, limit);
				}
				generatorProvider = new TertiaryGeneratorProvider(source, provider);
				generator = this.CreateGenerator(generatorProvider, model);
				if (generator != null)
				{
					return generator.Execute(parameters, limit);
				}
				if (!active)
				{
					return null;
				}
				StrategyBase strategy = StrategyBase.Create(this);
				generatorProvider = new StrategyGeneratorProvider(strategy, source, provider);
				generator = this.CreateGenerator(generatorProvider, model);
				if (generator != null)
				{
					return generator.Execute(parameters, limit);
				}
			}
			finally
			{
				ReleaseGenerator(generator);
			}
			return null;
		}

		/// <summary>
		/// Returns null both when no binding exists and when the bound value is null.
		/// </summary>
		public object TryGetBinding(ITerm term)
		{
			if (bindings != null && bindings.ContainsKey(term))
			{
				return bindings.Get(term);
			}
			return null;
		}

		public Emitter GetEmitter()
		{
			return emitter;
		}

		public CacheSettings GetOptions()
		{
			return settings;
		}
	}
	/// <summary>
	/// Lazily builds and caches a root ColumnDef through the subclass's CreateRoot; the static
	/// factory chooses a subclass from the analyzer's current level.
	/// </summary>
	internal abstract class StrategyBase
	{
		private ConditionAnalyzer analyzer;

		private ColumnDef root;

		protected abstract ColumnDef CreateRoot(ConditionAnalyzer analyzer);

		public StrategyBase(ConditionAnalyzer analyzer)
		{
			this.analyzer = analyzer;
		}

		public ColumnDef Root()
		{
			// A null result is not cached, so CreateRoot runs again on each call until it returns
			// a value.
			if (root == null)
			{
				root = this.BuildRoot();
			}
			return root;
		}

		private ColumnDef BuildRoot()
		{
			return this.CreateRoot(analyzer);
		}

		/// <summary>
		/// Each level maps to one subclass; None has its own case, so an analysis whose level never
		/// dropped below None still gets a strategy, and levels without a case get DefaultStrategy.
		/// </summary>
		public static StrategyBase Create(ConditionAnalyzer analyzer)
		{
			switch (analyzer.GetCurrentLevel())
			{
			case Level.Query:
				return new SubqueryRewriter(analyzer);
			case Level.Join:
				return new PredicateRewriter(analyzer);
			case Level.Aggregate:
				return new JoinRewriter(analyzer);
			case Level.Having:
				return new DistinctRewriter(analyzer);
			case Level.OrderBy:
				return new NullRewriter(analyzer);
			case Level.Offset:
				return new CountRewriter(analyzer);
			case Level.Limit:
				return new SortRewriter(analyzer);
			case Level.Subquery:
				return new GroupRewriter(analyzer);
			case Level.Union:
				return new UnionRewriter(analyzer);
			case Level.Select:
				return new ProjectionRewriter(analyzer);
			case Level.None:
				return new ExistsRewriter(analyzer);
			default:
				return new DefaultStrategy(analyzer);
			}
		}

		/// <summary>
		/// The counter is static and shared by all strategies, starting at 1000: NextName("t")
		/// gives "t1000", then "t1001".
		/// </summary>
		public static string NextName(string prefix)
		{
			return prefix + nameCounter++;
		}

		private static int nameCounter = 1000;
	}
	internal class DefaultStrategy : StrategyBase
	{
		public DefaultStrategy(ConditionAnalyzer analyzer) : base(analyzer)
		{
		}

		protected override ColumnDef CreateRoot(ConditionAnalyzer analyzer)
		{
			return null;
		}

		/// <summary>
		/// Collects the largest subterms that contain none of the items. While requireMatch is set,
		/// a term containing an item is searched into; one containing none clears the flag and, if
		/// it is a node, is added whole. Example: for a + b with items [b], a is added, and a leaf
		/// b adds nothing. Parameter markers and wrappers are never collected.
		/// </summary>
		protected void CollectMatches(ITerm term, ValueList<object> items, IReferenceList<INode> matches, bool requireMatch)
		{
			if (term is ParameterMarker || term is ExprWrapper)
			{
				return;
			}
			if (requireMatch)
			{
				bool found = false;
				foreach (object item in items)
				{
					if (ConditionAnalyzer.CompareTerms(term, item) != ConditionAnalyzer.MatchResult.None)
					{
						found = true;
						break;
					}
				}
				if (!found)
				{
					requireMatch = false;
				}
			}
			if (!requireMatch && term is INode)
			{
				matches.Add((INode)term);
				return;
			}
			if (term is IGroupTerm)
			{
				foreach (ITerm argument in ((IGroupTerm)term).GetArguments())
				{
					this.CollectMatches(argument, items, matches, requireMatch);
				}
				return;
			}
			if (term is IPairTerm)
			{
				IPairTerm pair = (IPairTerm)term;
				this.CollectMatches(pair.GetLeft(), items, matches, requireMatch);
				this.CollectMatches(pair.GetRight(), items, matches, requireMatch);
				return;
			}
			if (term is ISpanTerm)
			{
				ISpanTerm span = (ISpanTerm)term;
				this.CollectMatches(span.GetLeft(), items, matches, requireMatch);
				this.CollectMatches(span.GetRight(), items, matches, requireMatch);
				return;
			}
			if (term is IWrapTerm)
			{
				this.CollectMatches(((IWrapTerm)term).GetOperand(), items, matches, requireMatch);
				return;
			}
			if (term is IArrayTerm)
			{
				ITerm[] array = ((IArrayTerm)term).GetItems();
				for (int i = 0; i < array.Length; i++)
				{
					ITerm element = array[i];
					this.CollectMatches(element, items, matches, requireMatch);
				}
			}
		}

		/// <summary>
		/// Returns a rebuilt copy of the term with mapped nodes replaced. The node lookup runs
		/// first, so a mapped group is swapped whole rather than searched. Composite terms are
		/// rebuilt even when nothing inside them changes, while markers, wrappers and unknown kinds
		/// come back as they are.
		/// </summary>
		protected static ITerm Substitute(ITerm term, AliasMap<INode, INode> replacements)
		{
			if (term is INode && replacements.ContainsKey((INode)term))
			{
				return replacements.Get((INode)term);
			}
			if (term is ParameterMarker || term is ExprWrapper)
			{
				return term;
			}
			if (term is IGroupTerm)
			{
				IGroupTerm group = (IGroupTerm)term;
				IReferenceList<ITerm> arguments = new IReferenceList<ITerm>();
				foreach (ITerm argument in group.GetArguments())
				{
					ITerm value = DefaultStrategy.Substitute(argument, replacements);
					arguments.Add(value);
				}
				return new IGroupTerm(group.GetFunction(), arguments);
			}
			if (term is IPairTerm)
			{
				IPairTerm pair = (IPairTerm)term;
				ITerm left = DefaultStrategy.Substitute(pair.GetLeft(), replacements);
				ITerm right = DefaultStrategy.Substitute(pair.GetRight(), replacements);
				return new IPairTerm(left, pair.GetOperator(), right);
			}
			if (term is ISpanTerm)
			{
				ISpanTerm span = (ISpanTerm)term;
				ITerm left = DefaultStrategy.Substitute(span.GetLeft(), replacements);
				ITerm right = DefaultStrategy.Substitute(span.GetRight(), replacements);
				return new ISpanTerm(left, span.GetOperator(), right);
			}
			if (term is IWrapTerm)
			{
				IWrapTerm wrap = (IWrapTerm)term;
				ITerm operand = DefaultStrategy.Substitute(wrap.GetOperand(), replacements);
				return new IWrapTerm(operand);
			}
			if (term is IArrayTerm)
			{
				IArrayTerm arrayTerm = (IArrayTerm)term;
				ITerm[] array = new ITerm[arrayTerm.GetItems().Length];
				int index = 0;
				ITerm[] source = arrayTerm.GetItems();
				for (int i = 0; i < source.Length; i++)
				{
					ITerm element = source[i];
					ITerm replaced = DefaultStrategy.Substitute(element, replacements);
					array[index++] = replaced;
				}
				return new IArrayTerm(array);
			}
			return term;
		}

		/// <summary>
		/// Compares two terms by shape and not by reference; mismatched kinds give false. Columns
		/// compare by name. Group terms compare their argument lists pairwise, and pair and span
		/// terms compare operator and both sides.
		/// </summary>
		protected static bool StructurallyEqual(ITerm first, ITerm second)
		{
			if (first is ColumnExpr && second is ColumnExpr)
			{
				return StringUtil2.AreEqual(((ColumnExpr)first).GetName(), ((ColumnExpr)second).GetName());
			}
			if (first is IGroupTerm && second is IGroupTerm)
			{
				IGroupTerm firstGroup = (IGroupTerm)first;
				IGroupTerm secondGroup = (IGroupTerm)second;
				IReferenceList<ITerm> firstArguments = firstGroup.GetArguments();
				IReferenceList<ITerm> secondArguments = secondGroup.GetArguments();
				if (firstArguments.Count() != secondArguments.Count())
				{
					return false;
				}
				for (int i = 0; i < firstArguments.Count(); i++)
				{
					if (!DefaultStrategy.StructurallyEqual(firstArguments.ItemAt(i), secondArguments.ItemAt(i)))
					{
						return false;
					}
				}
				return true;
			}
			if (first is IFunctionColumn && second is IFunctionColumn)
			{
				return DefaultStrategy.StructurallyEqual(((IFunctionColumn)first).GetInner(), ((IFunctionColumn)second).GetInner());
			}
			if (first is ParameterMarker && second is ParameterMarker)
			{
				ParameterMarker firstMarker = (ParameterMarker)first;
				ParameterMarker secondMarker = (ParameterMarker)second;
				// Two named markers must agree on index, name and value; in any other case the
				// schemas' data type and value are compared.
				if (firstMarker.IsNamed() && secondMarker.IsNamed())
				{
					return firstMarker.GetIndex() == secondMarker.GetIndex() && StringUtil2.AreEqual(firstMarker.GetName(), secondMarker.GetName()) && object.Equals(firstMarker.GetValue(), secondMarker.GetValue());
				}
				ColumnSchema firstSchema = firstMarker.GetSchema();
				ColumnSchema secondSchema = secondMarker.GetSchema();
				return firstSchema.GetDataType() == secondSchema.GetDataType() && object.Equals(firstSchema.GetValue(), secondSchema.GetValue());
			}
			if (first is IPairTerm && second is IPairTerm)
			{
				return ((IPairTerm)first).GetOperator() == ((IPairTerm)second).GetOperator() && DefaultStrategy.StructurallyEqual(((IPairTerm)first).GetLeft(), ((IPairTerm)second).GetLeft()) && DefaultStrategy.StructurallyEqual(((IPairTerm)first).GetRight(), ((IPairTerm)second).GetRight());
			}
			if (first is ISpanTerm && second is ISpanTerm)
			{
				return ((ISpanTerm)first).GetOperator() == ((ISpanTerm)second).GetOperator() && DefaultStrategy.StructurallyEqual(((ISpanTerm)first).GetLeft(), ((ISpanTerm)second).GetLeft()) && DefaultStrategy.StructurallyEqual(((ISpanTerm)first).GetRight(), ((ISpanTerm)second).GetRight());
			}
			if (first is IWrapTerm && second is IWrapTerm)
			{
				IWrapTerm firstWrap = (IWrapTerm)first;
				IWrapTerm secondWrap = (IWrapTerm)second;
				return DefaultStrategy.StructurallyEqual(firstWrap.GetOperand(), secondWrap.GetOperand());
			}
			if (first is IArrayTerm && second is IArrayTerm)
			{
				IArrayTerm firstArray = (IArrayTerm)first;
				IArrayTerm secondArray = (IArrayTerm)second;
				if (firstArray.GetItems().Length != secondArray.GetItems().Length)
				{
					return false;
				}
				for (int i = 0; i < firstArray.GetItems().Length; i++)
				{
					if (!DefaultStrategy.StructurallyEqual(firstArray.GetItems()[i], secondArray.GetItems()[i]))
					{
						return false;
					}
				}
				return true;
			}
			return false;
		}

		/// <summary>
		/// Group terms and column expressions are rebuilt carrying the alias with the extra flag
		/// set to true; other nodes are cloned and the alias is not applied.
		/// </summary>
		protected static INode Renamed(INode node, string alias)
		{
			if (node is IGroupTerm)
			{
				return new IGroupTerm(node.GetName(), alias, (IReferenceList<ITerm>)((IGroupTerm)node).GetArguments().Clone(), true, ((IGroupTerm)node).GetFlags());
			}
			if (node is ColumnExpr)
			{
				return new ColumnExpr(node.GetTable(), node.GetName(), alias, node.GetDataType(), true);
			}
			return (INode)node.Clone();
		}
	}
}
