/*
 * Rewrites query blocks into an outer query that reads from a nested inner query, and re-expresses
 * the outer clauses in terms of the inner result columns. ViewRewriteBase holds the shared static
 * helpers: CollectMatches gathers the columns a condition needs, BuildColumnMapping finds or
 * creates inner columns for them, and Substitute rebuilds the condition over the mapped names. The
 * helpers share state by appending to the outerColumns, innerColumns and aggregates lists that
 * callers pass in, so one call can see columns an earlier call added. Each subclass overrides
 * CreateSource to reshape the resolver's current node. Each rewrite is steered by the object sets
 * that resolver.GetBucket returns for one ExecutionLevel.
 */
using System;
using System.Windows.Forms;

namespace QueryEngine
	{
	/// <summary>
	/// Strategy base whose static helpers the subclasses below call with the lists they are
	/// building.
	/// </summary>
	class ViewRewriteBase : ResolverStrategy
		{
		public ViewRewriteBase(Resolver resolver) : base(resolver)
			{}

		/// <summary>
		/// The base strategy builds no source and returns null; every subclass below except
		/// ProjectionRewriter3 overrides this.
		/// </summary>
		protected override ColumnSource CreateSource(Resolver resolver)
			{ ColumnSource source = null;
			return source; }

		/// <summary>
		/// Walks an expression tree and appends to matches each column node that may be taken over
		/// whole. A node is not matchable when it matches an exclusion or names a function that
		/// cannot be resolved or whose oF() is false; its children are then visited with exclusion
		/// checks on. Children of a matchable node are visited with checks off. For a
		/// BinaryExpression that matches no exclusion, both operands are added without ever being
		/// compared to the exclusions.
		/// </summary>
		protected static void CollectMatches(ExpressionBase expression, TypedList<object> exclusions, ColumnList<ColumnBase> matches, Resolver resolver, bool checkExclusions) {
		bool matchable;
		object exclusion;
		FunctionDefinition function;
		ExpressionBase argument;
		BinaryExpression binary;
		LeafExpression leaf;
		ExpressionBase item;
		// Column references and subqueries are neither collected nor entered.
		if (expression is ColumnRef || expression is SubqueryClause)
			{ return; }
		matchable = true;
		// An exclusion counts when Resolver.CompareNodes reports any relation other than None.
		if (checkExclusions && ! (exclusions == null))
			{ Cursor2<object> cursor = exclusions.CreateEnumerator();
			try {
				while (cursor.MoveNext())
					{ exclusion = cursor.Current;
					if (Resolver.CompareNodes(expression, exclusion) != Resolver.MatchResult.None)
						{ matchable = false;
						break; } } }
			finally
				{ if (! (cursor == null))
					{ ((System.IDisposable)cursor).Dispose(); } } }
		// A routine is resolved even when checks are off, so an unresolvable function always
		// blocks the routine from being collected as a whole.
		if (expression is RoutineReference)
			{ function = ResolveFunction((RoutineReference)expression, resolver);
			if (function == null || ! function.oF())
				{ matchable = false; } }
		// A matchable ColumnBase, which includes a RoutineReference, is added as one unit and its
		// arguments are not visited. The else-if chain therefore only reaches a routine's
		// arguments when that routine is not matchable.
		if (matchable && expression is ColumnBase)
			{ matches.Add((ColumnBase)expression); }
		else if (expression is RoutineReference)
			{ ItemSequence<ExpressionBase> arguments = ((RoutineReference)expression).GetArguments().n();
			try {
				while (arguments.MoveNext())
					{ argument = arguments.Current;
					CollectMatches(argument, exclusions, matches, resolver, ! matchable); } }
			finally
				{ if (! (arguments == null))
					{ ((System.IDisposable)arguments).Dispose(); } } }
		else if (expression is BinaryExpression)
			{ binary = (BinaryExpression)expression;
			CollectMatches(binary.v(), exclusions, matches, resolver, ! matchable);
			CollectMatches(binary.t(), exclusions, matches, resolver, ! matchable); }
		else if (expression is LeafExpression)
			{ leaf = (LeafExpression)expression;
			CollectMatches(leaf.L(), exclusions, matches, resolver, ! matchable);
			CollectMatches(leaf.M(), exclusions, matches, resolver, ! matchable); }
		else if (expression is ConditionWrapper)
			{ CollectMatches(((ConditionWrapper)expression).GetInner(), exclusions, matches, resolver, ! matchable); }
		else if (expression is ExpressionList)
			{ ExpressionBase[] items = ((ExpressionList)expression).GetItems();
			for (int index = 0; index < items.Length; index ++)
				{ item = items[index];
				CollectMatches(item, exclusions, matches, resolver, ! matchable); } } }

		/// <summary>
		/// Returns a rebuilt copy of the tree in which each column that is a key in mapping is
		/// replaced by its mapped value. Nodes of other kinds get new parent objects with
		/// substituted children. Column references, subqueries and unknown node kinds are returned
		/// as the same object. Example: for a &gt; 5 with a mapped to a ResultColumn named N, the
		/// result is a new BinaryExpression over N, the same operator and the untouched 5.
		/// </summary>
		protected static ExpressionBase Substitute(ExpressionBase expression, SynchronizedTable<ColumnBase, ColumnBase> mapping)
			{ RoutineReference routine;
			ColumnList<ExpressionBase> arguments;
			ExpressionBase argument, replacedArgument;
			RoutineReference newRoutine;
			BinaryExpression binary;
			ExpressionBase left, right;
			BinaryExpression newBinary;
			LeafExpression leaf, newLeaf;
			ConditionWrapper wrapper;
			ExpressionBase inner;
			ConditionWrapper newWrapper;
			ExpressionList list;
			ExpressionBase[] items;
			int position;
			ExpressionBase replacedItem;
			ExpressionList newList;
			ExpressionBase result;
		// The mapping lookup is checked first, so a routine that is itself a key is replaced whole
		// and its arguments are not visited.
		if (expression is ColumnBase && mapping.ContainsKey((ColumnBase)expression))
			{ result = mapping.GetItem((ColumnBase)expression); }
		else if (expression is ColumnRef || expression is SubqueryClause)
			{ return expression; }
		else if (expression is RoutineReference)
			{ routine = (RoutineReference)expression;
			arguments = new ColumnList<ExpressionBase>();
			ItemSequence<ExpressionBase> sequence = routine.GetArguments().n();
			try {
				while (sequence.MoveNext())
					{ argument = sequence.Current;
					replacedArgument = Substitute(argument, mapping);
					arguments.Add(replacedArgument); } }
			finally
				{ if (! (sequence == null))
					{ ((System.IDisposable)sequence).Dispose(); } }
			// The new routine keeps the h() and n() of the original and takes the substituted
			// argument list.
			newRoutine = new RoutineReference(routine.h(), routine.n(), arguments);
			result = newRoutine; }
		else if (expression is BinaryExpression)
			{ binary = (BinaryExpression)expression;
			left = Substitute(binary.v(), mapping);
			right = Substitute(binary.t(), mapping);
			newBinary = new BinaryExpression(left, binary.a(), right);
			result = newBinary; }
		else if (expression is LeafExpression)
			{ leaf = (LeafExpression)expression;
			left = Substitute(leaf.L(), mapping);
			right = Substitute(leaf.M(), mapping);
			newLeaf = new LeafExpression(left, leaf.g(), right);
			result = newLeaf; }
		else if (expression is ConditionWrapper)
			{ wrapper = (ConditionWrapper)expression;
			inner = Substitute(wrapper.GetInner(), mapping);
			newWrapper = new ConditionWrapper(inner);
			result = newWrapper; }
		else if (expression is ExpressionList)
			{ list = (ExpressionList)expression;
			// The array is sized from the original list, so the rebuilt list has the same length
			// and order.
			items = new ExpressionBase[list.GetItems().Length];
			position = 0;
			foreach (ExpressionBase item in list.GetItems())
				{ replacedItem = Substitute(item, mapping);
				items[position++] = replacedItem; }
			newList = new ExpressionList(items);
			result = newList; }
		else
			{ return expression; }
		return result; }

		/// <summary>
		/// Returns the first candidate whose n() equals the column's h(), or failing that one that
		/// is structurally equal to the column, and returns null when none fits.
		/// </summary>
		private static ColumnBase FindMatchingColumn(ColumnBase column, ColumnList<ColumnBase> candidates)
			{
			foreach (ColumnBase candidate in candidates)
				{ if (IdentifierComparer.NamesEqual(candidate.n(), column.h()))
					{ if (! (candidate is RoutineReference && column is RoutineReference))
						{ return candidate; } }
				// When both are routines the name test alone is not enough, so the loop falls
				// through to the full structural comparison.
				if (ExpressionsEqual(candidate, column))
					{ return candidate; } }
			return null; }

		/// <summary>
		/// Structural equality used for duplicate detection and matching. Both sides must be the
		/// same node kind, checked in the order below, and any other pairing returns false.
		/// ResultColumns compare only by h(). Routines compare by h(), argument count and then each
		/// argument in turn. Binary and leaf nodes compare their operator first and then both
		/// operands recursively.
		/// </summary>
		private static bool ExpressionsEqual(ExpressionBase first, ExpressionBase second) {
		RoutineReference firstRoutine, secondRoutine;
		ColumnList<ExpressionBase> firstArguments, secondArguments;
		int index;
		ColumnRef firstRef, secondRef;
		ColumnMeta firstMeta, secondMeta;
		ConditionWrapper firstWrapper, secondWrapper;
		ExpressionList firstList, secondList;
		// ColumnReference2 is tested before ColumnRef, so a pair of ColumnReference2 nodes
		// compares their targets.
		if (first is ResultColumn && second is ResultColumn)
			{ return IdentifierComparer.NamesEqual(((ResultColumn)first).h(), ((ResultColumn)second).h()); }
		else if (first is RoutineReference && second is RoutineReference)
			{ firstRoutine = (RoutineReference)first;
			secondRoutine = (RoutineReference)second;
			if (! IdentifierComparer.NamesEqual(firstRoutine.h(), secondRoutine.h()))
				{ return false; }
			firstArguments = firstRoutine.GetArguments();
			secondArguments = secondRoutine.GetArguments();
			if (! (firstArguments.C() == secondArguments.C()))
				{ return false; }
			for (index = 0; index < firstArguments.C(); index ++)
				{ if (! ExpressionsEqual(firstArguments.t(index), secondArguments.t(index)))
					{ return false; } }
			return true; }
		else if (first is ColumnReference2 && second is ColumnReference2)
			{ return ExpressionsEqual(((ColumnReference2)first).GetTarget(), ((ColumnReference2)second).GetTarget()); }
		else if (first is ColumnRef && second is ColumnRef)
			{ firstRef = (ColumnRef)first;
			secondRef = (ColumnRef)second;
			// When J() is true on both refs, they compare L(), X() and g(), and two null g()
			// values count as equal. Otherwise they compare the n() of their be() metadata and its
			// O() value, with the same null rule.
			if (firstRef.J() && secondRef.J())
				{ if (! (firstRef.L() == secondRef.L()))
					{ return false; }
				if (! IdentifierComparer.NamesEqual(firstRef.X(), secondRef.X()))
					{ return false; }
				return (firstRef.g() == null && secondRef.g() == null) || 
				    (firstRef.g() != null && firstRef.g().Equals(secondRef.g())); }
			else
				{ firstMeta = firstRef.be();
				secondMeta = secondRef.be();
				return firstMeta.n() == secondMeta.n() && 
				    ((firstMeta.O() == null && secondMeta.O() == null) || 
				    (firstMeta.O() != null && firstMeta.O().Equals(secondMeta.O()))); } }
		else if (first is BinaryExpression && second is BinaryExpression)
			{ return ((BinaryExpression)first).a() == ((BinaryExpression)second).a() && 
			    ExpressionsEqual(((BinaryExpression)first).v(), ((BinaryExpression)second).v()) && 
			    ExpressionsEqual(((BinaryExpression)first).t(), ((BinaryExpression)second).t()); }
		else if (first is LeafExpression && second is LeafExpression)
			{ return ((LeafExpression)first).g() == ((LeafExpression)second).g() && 
			    ExpressionsEqual(((LeafExpression)first).L(), ((LeafExpression)second).L()) && 
			    ExpressionsEqual(((LeafExpression)first).M(), ((LeafExpression)second).M()); }
		else if (first is ConditionWrapper && second is ConditionWrapper)
			{ firstWrapper = (ConditionWrapper)first;
			secondWrapper = (ConditionWrapper)second;
			return ExpressionsEqual(firstWrapper.GetInner(), secondWrapper.GetInner()); }
		else if (first is ExpressionList && second is ExpressionList)
			{ firstList = (ExpressionList)first;
			secondList = (ExpressionList)second;
			if (! (firstList.GetItems().Length == secondList.GetItems().Length))
				{ return false; }
			for (index = 0; index < firstList.GetItems().Length; index ++)
				{ if (! ExpressionsEqual(firstList.GetItems()[index], secondList.GetItems()[index]))
					{ return false; } }
			return true; }
		else
			{ return false; } }

		/// <summary>
		/// Makes a copy of the column under a freshly generated name, passing true as the
		/// constructor flag for routines and result columns. Other column kinds fall back to
		/// column.bm() and keep their existing name.
		/// </summary>
		private static ColumnBase CreateHiddenColumn(ColumnBase column) {
		string name = ResolverStrategy.WithSuffix("HPC0123456789");
		if (column is RoutineReference)
			{ return new RoutineReference(column.h(), name, 
			    (ColumnList<ExpressionBase>)((RoutineReference)column).GetArguments().bm(), true, 
			    ((RoutineReference)column).GetOptions()); }
		else if (column is ResultColumn)
			{ return new ResultColumn(column.bN(), column.h(), name, column.bU(), true); }
		else { return (ColumnBase)column.bm(); } }

		/// <summary>
		/// Looks the routine up through the lookup that the resolver's source provider builds for
		/// the current context. The result may be null, and callers treat null as not matchable.
		/// </summary>
		private static FunctionDefinition ResolveFunction(RoutineReference routine, Resolver resolver)
			{ IQueryNode context = resolver.GetContext();
			AdapterOptions options = resolver.GetSourceProvider();
			Lookup lookup = options.HQ(context);
			FunctionDefinition definition = lookup.oD(routine);
			FunctionDefinition result = definition;
			return result;
			}

		/// <summary>
		/// Adds one column to the view lists and returns false when the column cannot be handled. A
		/// function that cannot be resolved fails. With an aggregateMap, an aggregate function
		/// fails when its oF() is false or when its upper-cased oK() is not a map key. A mapped
		/// aggregate is given an outer re-aggregate over the inner result and stops being hidden. A
		/// hidden column otherwise gets no outer entry.
		/// </summary>
		protected static bool TryMatchView(Resolver resolver, ColumnBase column, bool hidden, SynchronizedTable<string, string> aggregateMap, QueryField source, ColumnList<ColumnBase> outerColumns, ColumnList<ColumnBase> innerColumns, bool hasWildcard, ColumnList<ColumnBase> aggregates) {
		ColumnBase outerColumn = null;
		bool includeInner = true;
		RoutineReference routine;
		FunctionDefinition function;
		bool isAggregate;
		string aggregateName, columnName;
		ColumnBase innerReference;
		ColumnList<ExpressionBase> arguments;
		if (column is RoutineReference)
			{ routine = (RoutineReference)column;
			function = ResolveFunction(routine, resolver);
			if (function == null)
				{ return false; }
			if (! function.oF())
				{ includeInner = false; }
			// isAggregate starts as the incoming hidden flag, so a hidden aggregate is still
			// recorded in aggregates when there is no aggregateMap.
			if (function.ox())
				{ isAggregate = hidden;
				if (! (aggregateMap == null))
					{ if (! includeInner)
						{ return false; }
					// Example with AggregateRewriter3's map: COUNT(x) is looked up as COUNT and
					// becomes SUM. The outer list gets SUM over a ResultColumn built from source
					// and the routine's n() under a generated name, and COUNT(x) itself goes to
					// the inner list.
					aggregateName = function.oK().ToUpper();
					if (! aggregateMap.ContainsKey(aggregateName))
						{ return false; }
					aggregateName = aggregateMap.GetItem(aggregateName);
					columnName = ResolverStrategy.WithSuffix("HPC0123456789");
					innerReference = new ResultColumn(source, routine.n(), columnName, null, false);
					arguments = new ColumnList<ExpressionBase>();
					arguments.Add(innerReference);
					outerColumn = new RoutineReference(aggregateName, routine.n(), arguments);
					isAggregate = true;
					hidden = false; }
				if (isAggregate && ! (aggregates == null))
					{ aggregates.Add(routine); } } }
		// A null innerColumns, as MatchAllColumns passes for excluded columns, keeps the column
		// out of the inner query.
		if (includeInner && ! (innerColumns == null))
			{ innerColumns.Add(column); }
		// The default outer column is a projection of the whole source for "*". When the list
		// holds a wildcard, other columns get no outer entry. Otherwise the outer column is a
		// ResultColumn of source named by the column's n().
		if (! hidden)
			{ if (outerColumn == null)
				{ outerColumn = 
				    IdentifierComparer.NamesEqual(column.n(), "*") ? 
				    (ColumnBase)new ColumnProjection(source) : 
				    hasWildcard ? 
				    null : 
				    new ResultColumn(source, column.n()); }
			if (! (outerColumn == null))
				{ outerColumns.Add(outerColumn); } }
		return true; }

		/// <summary>
		/// Runs TryMatchView over every column in order and stops at the first failure, returning
		/// false. Entries that earlier columns appended to the shared lists stay in place.
		/// </summary>
		protected static bool MatchAllColumns(Resolver resolver, 
		    ColumnList<ColumnBase> columns, 
		    QueryField source, 
		    ColumnList<ColumnBase> outerColumns, 
		    ColumnList<ColumnBase> innerColumns, 
		    SynchronizedTable<string, string> aggregateMap, 
		    ColumnList<ColumnBase> aggregates) {
		TypedList<object> exclusions = resolver.GetBucket(ExecutionLevel.Projection);
		bool hasWildcard = false;
		bool includeInner;
		object exclusion;
		// The wildcard flag is computed over the whole list before any column is processed, so a
		// "*" anywhere affects every column.
		foreach (ColumnBase candidate in columns)
			{ if (IdentifierComparer.NamesEqual(candidate.h(), "*"))
				{ hasWildcard = true;
				break; } }
		foreach (ColumnBase column in columns)
			{ includeInner = true;
			if (! (exclusions == null))
				{ Cursor2<object> cursor = exclusions.CreateEnumerator();
				try {
					while (cursor.MoveNext())
						{ exclusion = cursor.Current;
						// Exclusions here are matched by object identity, not by the structural
						// comparison used in CollectMatches.
						if (exclusion == (object)column)
							{ includeInner = false;
							break; } } }
				finally
					{ if (! (cursor == null))
						{ ((System.IDisposable)cursor).Dispose(); } } }
			// Excluded columns still get their outer entry, but innerColumns is withheld so
			// nothing is added to the inner query.
			if (! TryMatchView(resolver, column, false, aggregateMap, source, outerColumns, includeInner ? innerColumns : null, hasWildcard, aggregates))
				{ return false; } }
		return true; }

		/// <summary>
		/// Maps each collected column to a ResultColumn named after an inner column. It reuses a
		/// matching inner column when there is one; otherwise it generates a hidden column through
		/// TryMatchView, which may append it to innerColumns. Columns left without a name get no
		/// mapping entry, so Substitute leaves them unchanged.
		/// </summary>
		protected static SynchronizedTable<ColumnBase, ColumnBase> BuildColumnMapping(Resolver resolver, 
		    ColumnList<ColumnBase> columns, 
		    QueryField source, 
		    ColumnList<ColumnBase> outerColumns, 
		    ColumnList<ColumnBase> innerColumns, 
		    SynchronizedTable<string, string> aggregateMap, 
		    ColumnList<ColumnBase> aggregates) {
		bool hasWildcard = false;
		ColumnBase column;
		int[] duplicateOf;
		int index, other;
		string[] names;
		ColumnBase current;
		string name;
		ColumnBase match, hiddenColumn;
		SynchronizedTable<ColumnBase, ColumnBase> mapping;
		string mappedName;
		SynchronizedTable<ColumnBase, ColumnBase> result;
		foreach (ColumnBase candidate in innerColumns)
			{ if (IdentifierComparer.NamesEqual(candidate.h(), "*"))
				{ hasWildcard = true;
				break; } }
		// duplicateOf holds one plus the index of an earlier equal column, and 0 means no
		// duplicate. For three equal columns, index 0 sets entries 1 and 2 to 1, then index 1 sets
		// entry 2 to 2. Entry 2 therefore copies names[1], which has already copied names[0].
		duplicateOf = new int[columns.C()];
		for (index = 0; index < columns.C(); index ++)
			{ for (other = index + 1; other < columns.C(); other ++)
				{ if (ExpressionsEqual(columns.t(index), columns.t(other)))
					{ duplicateOf[other] = index + 1; } } }
		names = new string[columns.C()];
		for (index = 0; index < columns.C(); index ++)
			{ current = columns.t(index);
			if (duplicateOf[index] > 0)
				{ names[index] = names[duplicateOf[index] - 1];
				continue; }
			// With a "*" among the inner columns, a plain column that is not found is left
			// unmapped instead of being given a hidden inner column.
			match = FindMatchingColumn(current, innerColumns);
			if (match == null)
				{ if (hasWildcard && 
				    ! (current is RoutineReference))
					{ name = null; }
				else
					{ hiddenColumn = CreateHiddenColumn(current);
					name = hiddenColumn.n();
					// The hidden column is passed in as hidden, so it gets an outer entry only
					// when its aggregate is mapped. When it is rejected, no name is mapped.
					if (! TryMatchView(resolver, hiddenColumn, true, aggregateMap, source, outerColumns, innerColumns, hasWildcard, aggregates))
						{ name = null; } } }
			else
				{ name = match.n(); }
			names[index] = name; }
		// Keys are the column objects themselves, so equal duplicates get separate entries that
		// carry the same name.
		mapping = new SynchronizedTable<ColumnBase, ColumnBase>();
		for (index = 0; index < columns.C(); index ++)
			{ mappedName = names[index];
			if (mappedName == null)
				{ continue; }
			column = columns.t(index);
			mapping.Swap(column, new ResultColumn(null, mappedName, mappedName, null, false)); }
		result = mapping;
		return result; }
		}
	}

namespace QueryEngine
	{
	/// <summary>
	/// Flattens a chain of joined bindings under the block's first field into one nested field, and
	/// moves the parts of join conditions that contain a JoinConstraint barrier into the block's
	/// HAVING condition.
	/// </summary>
	class SelectionRewriter : ViewRewriteBase
		{
		public SelectionRewriter(Resolver resolver) : base(resolver)
			{}

		/// <summary>
		/// Returns null when the node is not a QueryBlock, has no starting field or has no binding
		/// that can be flattened. Otherwise it returns the block from node.bm() after replacing its
		/// primary field and possibly extending its HAVING condition.
		/// </summary>
		protected override ColumnSource CreateSource(Resolver resolver) {
		IQueryNode node = resolver.GetContext();
		TypedList<object> barriers;
		QueryField field;
		QueryBlock block;
		ColumnList<Binding> bindings;
		TypedList<Expression> conditions;
		Expression extracted;
		QueryField remainingField;
		ExecMode remainingMode;
		Expression remainingCondition;
		Binding binding;
		QueryField parent;
		bool canFlatten;
		Expression condition;
		object barrier;
		Expression[] parts;
		Binding chain;
		int index;
		QueryField chainField;
		ExecMode mode;
		QueryField primary;
		Binding remainder;
		string alias;
		QueryField newField;
		Expression having;
		ColumnSource result;
		if (! (node is QueryBlock))
			{ return null; }
		// Each barrier is an object from the resolver's JoinConstraint bucket, and it blocks or
		// shapes flattening as tested below.
		barriers = resolver.GetBucket(ExecutionLevel.JoinConstraint);
		field = node.bs();
		if (field == null)
			{ return null; }
		block = (QueryBlock)node.bm();
		bindings = null;
		conditions = null;
		extracted = null;
		remainingField = null;
		remainingMode = ExecMode.Unknown;
		remainingCondition = null;
		// Follows table references from field to field. The walk stops at the first binding that
		// cannot be flattened, and that binding's field, leftover condition and mode are kept as
		// the remainder.
		while (! ((field == null || field.GetTableRef() == null)))
			{ binding = field.GetTableRef();
			parent = field.GetParentField();
			field = binding.q();
			canFlatten = true;
			condition = binding.O();
			if (! (barriers == null))
				{ Cursor2<object> cursor = barriers.CreateEnumerator();
				try {
					while (cursor.MoveNext())
						{ barrier = cursor.Current;
						if (barrier == null)
							{ continue; }
						// A barrier that is the binding or its condition by identity, or the
						// parent field or its table ref, blocks flattening outright.
						if (barrier == (object)binding || barrier == (object)condition)
							{ canFlatten = false;
							break; }
						if (parent != null && 
						    (barrier == (object)parent || barrier == (object)parent.GetTableRef()))
							{ canFlatten = false;
							break; }
						// Only a condition that contains the barrier is split. Splitting requires
						// an inner join, and the extracted parts are joined with AND in the order
						// the barriers are met.
						if (Resolver.CompareNodes(condition, barrier) != Resolver.MatchResult.Contains)
							{ continue; }
						if (binding.J() != ExecMode.Inner)
							{ canFlatten = false;
							break; }
						// condition is reassigned to the leftover part, so later barriers are
						// matched against what remains after earlier splits.
						parts = SplitCondition(condition, barrier);
						if (parts == null)
							{ canFlatten = false;
							break; }
						extracted = (extracted == null) ? parts[0] : new BinaryExpression(extracted, Connective.And, parts[0]);
						condition = parts[1]; } }
				finally
					{ if (! (cursor == null))
						{ ((System.IDisposable)cursor).Dispose(); } } }
			// binding.J() is read before the break because this binding is not added to the
			// flattened list.
			if (! canFlatten)
				{ remainingField = field;
				remainingCondition = condition;
				remainingMode = binding.J();
				break; }
			if (bindings == null)
				{ bindings = new ColumnList<Binding>(); }
			if (conditions == null)
				{ conditions = new TypedList<Expression>(); }
			bindings.Add(binding);
			conditions.Add(condition); }
		if (bindings == null)
			{ return null; }
		chain = null;
		// Rebuilds the chain from the last collected binding backwards so the first one ends up
		// outermost. With bindings b0 and b1, the loop makes Binding(b1 mode, copy of b1's field
		// with no source, cond1). It then wraps that in Binding(b0 mode, copy of b0's field with
		// that chain as source, cond0).
		for (index = bindings.C() - 1; index >= 0; index --)
			{ chainField = CloneWithSource(bindings.t(index).q(), chain);
			condition = conditions.GetAt(index);
			mode = bindings.t(index).J();
			chain = new Binding(mode, chainField, condition); }
		// The primary field is copied with the rebuilt chain as its source.
		primary = CloneWithSource(block.GetPrimaryField(), chain);
		remainder = (remainingField == null) ? null : new Binding(remainingMode, remainingField, remainingCondition);
		alias = ResolverStrategy.WithSuffix("mj1234567890");
		// The new primary field carries a generated alias and holds both the unflattened remainder
		// and the rebuilt primary.
		newField = new QueryField(null, null, alias, alias, remainder, primary, null, null);
		block.SetPrimaryField(newField);
		having = block.GetHavingCondition();
		// Extracted barrier conditions are joined with AND to any existing HAVING condition rather
		// than replacing it.
		if (! (extracted == null))
			{ if (! (having == null))
				{ block.SetHavingCondition(new BinaryExpression(having, Connective.And, extracted)); }
			else
				{ block.SetHavingCondition(extracted); } }
		result = block;
		return result; }

		/// <summary>
		/// Builds a new QueryField with every property of field except its source binding, which is
		/// replaced by source; source may be null.
		/// </summary>
		public static QueryField CloneWithSource(QueryField field, Binding source)
			{ QueryField result = new QueryField(
			    field.GetSchemaName(), 
			    field.GetTableName(), 
			    field.GetColumnName(), 
			    field.GetAlias(), 
			    source, 
			    field.GetParentField(), 
			    field.GetNestedQuery(), 
			    field.GetGroupSpec(), 
			    field.GetAggregateSpec(), 
			    field.GetSortSpec());
			return result;
			}

		/// <summary>
		/// Splits an AND tree into the target conjunct and everything else, returned as a
		/// two-element array with the target first. It returns null when the node is not an AND of
		/// two Expressions or when no operand is or contains the target.
		/// </summary>
		private Expression[] SplitCondition(Expression condition, object target) {
		BinaryExpression binary;
		ExpressionBase leftOperand;
		Expression left;
		ExpressionBase rightOperand;
		Expression right;
		Expression[] parts;
		if (condition is BinaryExpression)
			{ binary = (BinaryExpression)condition;
			if (binary.a() != Connective.And)
				{ return null; }
			leftOperand = binary.v();
			if (! (leftOperand is Expression))
				{ return null; }
			left = (Expression)leftOperand;
			rightOperand = binary.t();
			if (! (rightOperand is Expression))
				{ return null; }
			right = (Expression)rightOperand;
			// Direct operands are matched by identity before any containment search.
			if (left == target)
				{ return new Expression[] { left, right }; }
			if (right == target)
				{ return new Expression[] { right, left }; }
			// Example: for (A AND B) AND C with target B, the left side contains B and splits into
			// [B, A], so the result is [B, A AND C].
			if (Resolver.CompareNodes(left, target) == Resolver.MatchResult.Contains)
				{ parts = SplitCondition(left, target);
				if (parts == null)
					{ return null; }
				return new Expression[] { parts[0], new BinaryExpression(parts[1], Connective.And, right) }; }
			if (Resolver.CompareNodes(right, target) == Resolver.MatchResult.Contains)
				{ parts = SplitCondition(right, target);
				if (parts == null)
					{ return null; }
				return new Expression[] { parts[0], new BinaryExpression(parts[1], Connective.And, left) }; } }
		return null; }
		}
	}

namespace QueryEngine
	{
	/// <summary>
	/// Adds no behaviour of its own and inherits SelectionRewriter's CreateSource.
	/// </summary>
	class ProjectionRewriter3 : SelectionRewriter {

		public ProjectionRewriter3(Resolver resolver) : base(resolver)
			{}

		}
	}

namespace QueryEngine
	{
	class AggregateRewriter3 : ProjectionRewriter3 {
		/// <summary>
		/// Maps an inner aggregate name to the function that re-aggregates its results in the outer
		/// query: counts from the inner query are summed, while SUM, MIN and MAX keep their own
		/// function. Keys are upper case because TryMatchView upper-cases oK() before the lookup.
		/// </summary>
		private static SynchronizedTable<string, string> AggregateMap;

		static AggregateRewriter3() {
		AggregateMap = new SynchronizedTable<string, string>();
		AggregateMap.Swap("COUNT", "SUM");
		AggregateMap.Swap("SUM", "SUM");
		AggregateMap.Swap("MIN", "MIN");
		AggregateMap.Swap("MAX", "MAX"); }

		public AggregateRewriter3(Resolver resolver) : base(resolver)
			{}

		/// <summary>
		/// This strategy reports itself as not enabled whatever the resolver holds.
		/// </summary>
		public override bool IsEnabled()
			{
			return false; }

		/// <summary>
		/// Splits block into an outer SubqueryNode that reads from an inner one built from the same
		/// block. The inner query's columns are rematched into fresh outer and inner lists, and
		/// select items, joins and WHERE are rewritten against the inner source. It returns null
		/// when any column fails to match. With mapAggregates false, no aggregate map is used, the
		/// outer joins are emptied and the rewritten condition goes to HAVING.
		/// </summary>
		private static SubqueryNode BuildAggregateQuery(Resolver resolver, 
		    QueryBlock block, 
		    bool mapAggregates) {
		// WHERE is read before either copy clears it, because it is rewritten later for the outer
		// query.
		Expression where = block.GetWhereCondition();
		SubqueryNode outer = new SubqueryNode(block);
		SubqueryNode inner = new SubqueryNode(block);
		inner.Y(null);
		inner.t(null);
		inner.SetWhereCondition(null);
		outer.SetHavingCondition(null);
		outer.SetWhereCondition(null);
		string schema = block.M();
		string alias = block.GetPrimaryField().GetAlias();
		// The source field wraps the inner query under the block's M() and the primary field's
		// alias; every outer column built below refers to it.
		QueryField source = new QueryField(inner, schema, alias);
		outer.SetPrimaryField(source);
		ColumnList<ColumnBase> columns = inner.GetTableSources();
		ColumnList<ColumnBase> outerColumns = new ColumnList<ColumnBase>();
		outer.SetTableSources(outerColumns);
		ColumnList<ColumnBase> innerColumns = new ColumnList<ColumnBase>();
		inner.SetTableSources(innerColumns);
		ColumnList<OrderItem> orderItems;
		ColumnList<ExpressionBase> joins, newJoins;
		bool found, hasWildcard;
		ColumnBase joinColumn;
		Expression condition;
		SubqueryNode result;
		// The inner query's original column list is matched into the new lists, which were already
		// installed on both queries, so the queries see every column as it is appended.
		if (! ViewRewriteBase.MatchAllColumns(resolver, columns, source, outerColumns, innerColumns, 
		    mapAggregates ? AggregateMap : null, 
		    outer.GetItems()))
			{ return null; }
		orderItems = SubqueryRewriter.RewriteSubqueries(resolver, inner.GetSelectItems(), source, outerColumns, innerColumns, 
		    mapAggregates ? AggregateMap : null, 
		    outer.GetItems());
		outer.SetSelectItems(orderItems);
		// A join column that no inner column names is added to the inner query unless a "*"
		// already covers it, and the outer query refers to it by a ResultColumn built from its
		// n().
		if (mapAggregates)
			{ joins = inner.GetJoinList();
			newJoins = new ColumnList<ExpressionBase>();
			foreach (ExpressionBase joinItem in joins)
				{ if (! (joinItem is ColumnBase))
					{ newJoins.Add(joinItem);
					continue; }
				found = false;
				hasWildcard = false;
				joinColumn = (ColumnBase)joinItem;
				foreach (ColumnBase column in innerColumns)
					{ if (! found && IdentifierComparer.NamesEqual(column.n(), joinColumn.h()))
						{ found = true; }
					if (! hasWildcard && IdentifierComparer.NamesEqual(column.h(), "*"))
						{ hasWildcard = true; }
					}
				// found compares each inner column's n() with the join column's h(), the same
				// pairing FindMatchingColumn uses.
				if (! found)
					{ if (! hasWildcard)
						{ innerColumns.Add((ColumnBase)joinColumn.bm()); }
					newJoins.Add(new ResultColumn(joinColumn.n())); }
				else
					{ newJoins.Add(joinColumn); } }
			outer.SetJoins(newJoins, inner.IsAggregate()); }
		else
			{ outer.SetJoins(new ColumnList<ExpressionBase>(), false); }
		// The WHERE condition is rewritten against the inner source. It lands in the outer WHERE
		// on the mapped pass and in the outer HAVING otherwise.
		if (where == null)
			{ result = outer; }
		else
			{ condition = GroupByRewriter.RewriteGroupBy(resolver, where, source, outerColumns, innerColumns, 
			    mapAggregates ? AggregateMap : null, 
			    outer.GetItems());
			if (mapAggregates)
				{ outer.SetWhereCondition(condition); }
			else
				{ outer.SetHavingCondition(condition); }
			result = outer; }
		return result; }

		/// <summary>
		/// Rewrites only plain QueryBlocks, not SubqueryNodes. It defers to SelectionRewriter's
		/// CreateSource unless every Aggregation marker is QueryValidator.SyncRootB. The block must
		/// have exactly one field with no table reference. A block with a WHERE condition or select
		/// items gets a second, unmapped pass over the first result.
		/// </summary>
		protected override ColumnSource CreateSource(Resolver resolver) {
		IQueryNode node = resolver.GetContext();
		TypedList<object> markers;
		object marker;
		ColumnList<QueryField> fields;
		QueryField firstField;
		SubqueryNode rewritten;
		ColumnList<ColumnBase> hiddenColumns;
		if (! (node is QueryBlock))
			{ return null; }
		if (node is SubqueryNode)
			{ return null; }
		markers = resolver.GetBucket(ExecutionLevel.Aggregation);
		// An empty or missing Aggregation bucket falls back to the inherited selection rewrite.
		if (markers == null || markers.CountItems() == 0)
			{ return base.CreateSource(resolver); }
		Cursor2<object> cursor = markers.CreateEnumerator();
		try {
			while (cursor.MoveNext())
				{ marker = cursor.Current;
				// A single marker other than SyncRootB is enough to fall back.
				if (marker != QueryValidator.SyncRootB)
					{ return base.CreateSource(resolver); } } }
		finally
			{ if (! (cursor == null))
				{ ((System.IDisposable)cursor).Dispose(); } }
		fields = ((QueryBlock)node).GetFieldList();
		firstField = fields != null && fields.C() > 0 ? fields.t(0) : null;
		// firstField being non-null with at most one field means exactly one field; otherwise
		// nothing is rewritten.
		if (! (firstField != null && fields.C() <= 1 && ! firstField.HasTableRef()))
			{ return null; }
		rewritten = BuildAggregateQuery(resolver, (QueryBlock)node, true);
		if (rewritten == null)
			{ return null; }
		// The second pass keeps the aggregate-mapped query as the inner one and moves the
		// condition to HAVING.
		if (! (((QueryBlock)node).GetWhereCondition() == null && ((QueryBlock)node).GetSelectItems().C() <= 0))
			{ rewritten = BuildAggregateQuery(resolver, rewritten, false);
			if (rewritten == null)
				{ return null; } }
		// Keeps only outer items whose n() starts with the literal also passed to WithSuffix for
		// generated names, then clears the item list and refills it through M with those columns.
		hiddenColumns = new ColumnList<ColumnBase>();
		foreach (ColumnBase column in rewritten.GetItems())
			{ if (column.n() != null && column.n().StartsWith("HPC0123456789"))
				{ hiddenColumns.Add(column); } }
		rewritten.GetItems().Clear();
		rewritten.GetItems().M(hiddenColumns);
		return rewritten; }
		}
	}

namespace QueryEngine
	{
	/// <summary>
	/// Moves the WHERE condition of a single-field block into the HAVING clause of an outer query
	/// that reads from the block as an inner query.
	/// </summary>
	class GroupByRewriter : AggregateRewriter3 {
		public GroupByRewriter(Resolver resolver) : base(resolver)
			{}

		private static Expression SubstituteCondition(Expression condition, 
		    SynchronizedTable<ColumnBase, ColumnBase> mapping) {
		Expression result = (Expression)ViewRewriteBase.Substitute(condition, mapping);
		return result; }

		/// <summary>
		/// Shared condition rewrite: collect the columns the condition needs, using the Filter
		/// bucket as exclusions, map them to inner columns, then substitute. It returns null for a
		/// null condition, and the call may append hidden columns to innerColumns.
		/// </summary>
		public static Expression RewriteGroupBy(Resolver resolver, 
		    Expression condition, 
		    QueryField source, 
		    ColumnList<ColumnBase> outerColumns, 
		    ColumnList<ColumnBase> innerColumns, 
		    SynchronizedTable<string, string> aggregateMap, 
		    ColumnList<ColumnBase> aggregates) {
		TypedList<object> exclusions;
		ColumnList<ColumnBase> matches;
		SynchronizedTable<ColumnBase, ColumnBase> mapping;
		Expression substituted, result;
		if (condition == null)
			{ return null; }
		exclusions = resolver.GetBucket(ExecutionLevel.Filter);
		matches = new ColumnList<ColumnBase>();
		ViewRewriteBase.CollectMatches(condition, exclusions, matches, resolver, true);
		mapping = ViewRewriteBase.BuildColumnMapping(resolver, matches, source, outerColumns, innerColumns, aggregateMap, aggregates);
		substituted = SubstituteCondition(condition, mapping);
		result = substituted;
		return result; }

		/// <summary>
		/// Returns null unless node is a QueryBlock with exactly one field that has no table
		/// reference. Otherwise it returns a clone of the block that reads from the original
		/// through a new source field, with the original's filter rewritten as the clone's HAVING.
		/// </summary>
		protected override ColumnSource CreateSource(Resolver resolver) {
		IQueryNode node = resolver.GetContext();
		ColumnList<QueryField> fields;
		QueryBlock inner, outer;
		ColumnList<ColumnBase> innerColumns, outerColumns;
		Expression where;
		TypedList<object> exclusions;
		ColumnList<ColumnBase> matches;
		string alias, columnName;
		QueryField source;
		SynchronizedTable<ColumnBase, ColumnBase> mapping;
		Expression condition;
		ColumnSource result;
		if (! (node is QueryBlock))
			{ return null; }
		fields = ((QueryBlock)node).GetFieldList();
		if (! (fields != null && fields.C() == 1 && ! fields.t(0).HasTableRef()))
			{ return null; }
		inner = (QueryBlock)node.bm();
		// outer is cloned before inner is stripped, so it keeps the WHERE condition while inner
		// loses it.
		outer = (QueryBlock)inner.Clone();
		outer.SetHavingCondition(null);
		outer.SetPrimaryField(null);
		outer.SetJoins(new ColumnList<ExpressionBase>(), inner.IsAggregate());
		outer.SetFieldList(new ColumnList<QueryField>());
		inner.Y(null);
		inner.t(null);
		inner.SetSelectItems(new ColumnList<OrderItem>());
		inner.SetWhereCondition(null);
		innerColumns = inner.GetTableSources();
		outerColumns = new ColumnList<ColumnBase>();
		// Each inner column is exposed in the outer query as a ResultColumn built from its n().
		foreach (ColumnBase column in innerColumns)
			{ outerColumns.Add(new ResultColumn(column.n(), column.n())); }
		outer.SetTableSources(outerColumns);
		where = outer.GetWhereCondition();
		exclusions = resolver.GetBucket(ExecutionLevel.Filter);
		matches = new ColumnList<ColumnBase>();
		// Matches are collected from the outer copy's WHERE, which is the condition cleared from
		// the inner query above.
		ViewRewriteBase.CollectMatches(where, exclusions, matches, resolver, true);
		alias = fields.t(0).GetAlias();
		columnName = fields.t(0).GetColumnName();
		source = new QueryField(inner, columnName, alias);
		outer.SetPrimaryField(source);
		// No aggregate map is passed, so aggregates are never remapped here. The aggregates list
		// is a throwaway, and hidden columns may still be appended to innerColumns.
		mapping = ViewRewriteBase.BuildColumnMapping(resolver, matches, source, outerColumns, innerColumns, null, 
		    new ColumnList<ColumnBase>());
		// innerColumns is set on inner again after BuildColumnMapping may have appended hidden
		// columns to it.
		inner.SetTableSources(innerColumns);
		condition = SubstituteCondition(where, mapping);
		// The substituted condition replaces any HAVING, and WHERE is cleared so the filter is
		// applied once, over the inner result.
		outer.SetHavingCondition(condition);
		outer.SetWhereCondition(null);
		result = outer;
		return result; }
		}
	}
