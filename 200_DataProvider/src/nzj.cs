/*
 * Rewrites parsed SELECT trees in place through four RewriteStage passes: aggregate-to-constant
 * rewriting, clearing a one-entry ordering list, merging FROM and JOIN subqueries into the
 * enclosing statement, and wildcard expansion. Each of the four Visit methods first splits a
 * CompoundSource into its left and right sides. It then hands a SubtreeWalker to the node's Accept
 * before doing its own work, so nested queries go through the same stage, and their exceptions are
 * collected in the stage's error list. TargetColumnRewriter and CountRewriter are the matchers
 * that ExpressionTreeUtil.RewriteWithMatcher uses to point column references at the expressions of
 * a subquery's select list. NamePolicy is the rule ColumnExpander passes to
 * SqlTypeMapper.CollectColumnsByRule.
 */
using System;
using System.Diagnostics;
namespace DataProvider
{
	using System.Data;
	using System.Runtime.CompilerServices;
	
	/// <summary>
	/// Rewrites select-list aggregate calls whose first argument is a literal into constant
	/// columns, and resets queries that are count-only or carry the NO_TABLE_QUERY_TABLE marker
	/// that NormalizationVisitor assigns.
	/// </summary>
	internal sealed class AggregateRewriter : RewriteStage
	{
		#region Constructors
		public AggregateRewriter(RewriteStage parent, RecordList2<System.Exception> errors) : base(parent, errors)
		{
		}
		#endregion

		#region Methods
		public override void Visit(ColumnSchemaRow node, ILookupProvider lookup)
		{
			DerivedTable query;
			SubtreeWalker walker;
			ItemList2<SqlNode> columns;
			int index;
			SqlNode column;
			FunctionCall function;
			string functionName;
			bool skip;
			Expression argument;
			FunctionCall inner;
			SqlValue one;
			
			// The SelectStatement test comes first, so a CompoundSource that is not also a
			// SelectStatement is dropped here and never split.
			if(!(node is SelectStatement))
			{
				return;
			}
		
			if(node is CompoundSource)
			{
				this.Visit(((CompoundSource)node).GetLeft(), lookup);
				this.Visit(((CompoundSource)node).GetRight(), lookup);
				return;
			}

			// Every non-compound SelectStatement reaching this point must also be a DerivedTable,
			// or the cast throws InvalidCastException.
			query = (DerivedTable)node;
			// The walker is given this stage's U list, so exceptions from nested visits are
			// recorded there instead of ending this pass before the select list below is
			// processed.
			walker = new SubtreeWalker(this, this.U, lookup);
			query.Accept(walker);
			
			// For a count-only query, or one whose F() value matches the NO_TABLE_QUERY_TABLE
			// marker under tA, several parts are reset to null or to empty lists, and the
			// select-list loop is not reached.
			if(QueryShapeChecks.IsCountOnlyQuery(query) || StringUtil.tA("NO_TABLE_QUERY_TABLE", ((ColumnSchemaRow)query).F()))
			{
				query.yu(null);
				query.C(new ItemList2<QualifiedName>());
				query.p(null);
				query.B((Expression)null);
				query.T(null);
				query.j(new ItemList2<Expression>(), false);
				query.SetAnnotations(new ItemList2<AliasedExpression>());
				return;
			}
		
			columns = query.GetColumns();
			// Entries are replaced in place with SetAt, so the count stays fixed and the index
			// never needs adjusting. Only FunctionCall entries are looked at.
			for(index = 0; index < columns.GetCount(); index++)
			{
				column = columns.GetAt(index);
				if(!(column is FunctionCall))
				{
					continue;
				}
				
				function = (FunctionCall)column;
				functionName = function.q();
				skip = false;
				// SUM calls are always left as they are.
				if(StringUtil.tA("SUM", StringUtil.vM(functionName)))
				{
					skip = true;
				}
				
				// COUNT and COUNT_BIG are kept unless they match the DISTINCT case below, so COUNT
				// over a column never reaches the generic aggregate rewrite.
				if(StringUtil.tA("COUNT", StringUtil.vM(functionName)) || StringUtil.tA("COUNT_BIG", StringUtil.vM(functionName)))
				{
					// Assumes the call has at least one argument.
					argument = function.GP().GetAt(0);
					if(argument is FunctionCall)
					{
						inner = (FunctionCall)argument;
						// Example: a COUNT whose single argument is a DISTINCT call over a
						// ValueExpression becomes the literal "1", carrying the outer call's l()
						// value. COUNT over anything else only sets skip.
						if(StringUtil.tA("DISTINCT", inner.q()) && inner.GP().GetAt(0) is ValueExpression)
						{
							// The literal is built with LiteralKind.String even though its text is
							// a digit.
							one = new SqlValue(LiteralKind.String, "1");
							columns.SetAt(index, new ConstantWrapper(function.l(), new ValueExpression(one)));
							
							continue;
						}
					}
					skip = true;
				}
				
				if(skip)
				{
					continue;
				}
				
				// Functions that SqlTypeMapper.IsAggregateName rejects stay unchanged. Unlike the
				// SUM and COUNT tests, the name passed here has not gone through vM.
				if(!SqlTypeMapper.IsAggregateName(functionName))
				{
					continue;
				}
				
				if(!(function.GP().GetAt(0) is ValueExpression))
				{
					continue;
				}
				
				// Example: an aggregate recognised by IsAggregateName, such as MAX, whose first
				// argument is the literal 3 becomes a ConstantWrapper around that same
				// ValueExpression, keeping function.l().
				columns.SetAt(index, new ConstantWrapper(function.l(), (ValueExpression)function.GP().GetAt(0)));
			}
		}
		#endregion
	}
	
	/// <summary>
	/// Empties the tD() list of a non-compound select when that list holds exactly one
	/// ExpressionGroup whose q() value has length zero.
	/// </summary>
	internal sealed class SortClearer : RewriteStage
	{
		#region Constructors
		public SortClearer(RewriteStage parent, RecordList2<System.Exception> errors) : base(parent, errors)
		{
		}
		#endregion

		#region Methods
		public override void Visit(ColumnSchemaRow node, ILookupProvider lookup)
		{
			DerivedTable query;
			SubtreeWalker walker;
			ItemList2<Expression> ordering;
			
			if(!(node is SelectStatement))
			{
				return;
			}
		
			if(node is CompoundSource)
			{
				this.Visit(((CompoundSource)node).GetLeft(), lookup);
				this.Visit(((CompoundSource)node).GetRight(), lookup);
				return;
			}
			
			query = (DerivedTable)node;
			walker = new SubtreeWalker(this, this.U, lookup);
			query.Accept(walker);
			
			// Example: a single ExpressionGroup entry with an empty q() is cleared. Two entries, a
			// non-group entry, or a null tD() leave the query alone.
			if(!(query.tD() != null && query.tD().GetCount() == 1 && (query.tD().GetAt(0) is ExpressionGroup) && ((ExpressionGroup)query.tD().GetAt(0)).q().Length == 0))
			{
				return;
			}

			ordering = query.tD();
			// The clear goes through the list that tD() returns, so no setter is called
			// afterwards.
			ordering.Clear();
		}
		#endregion
	}
	
	/// <summary>
	/// Merges derived-table subqueries in FROM and in join links into the outer statement. It
	/// collects the outer parts in a SelectState, folds each accepted subquery into that state
	/// through MergeSubquery, swaps the table references in the join chain, and writes every state
	/// field back at the end.
	/// </summary>
	internal sealed class NormalizationVisitor : RewriteStage
	{
		#region Constructors
		public NormalizationVisitor(RewriteStage parent, RecordList2<System.Exception> errors) : base(parent, errors)
		{
		}
		#endregion

		#region Methods
		public override void Visit(ColumnSchemaRow node, ILookupProvider lookup)
		{
			SelectStatement statement;
			SubtreeWalker walker;
			QualifiedName source;
			SelectState state;
			QualifiedName merged;
			TargetColumnRewriter rewriter;
			QualifiedName link;
			Projection join;
			Predicate condition;
			Projection replacement;
			QualifiedName current, mergedSource;

			if(!(node is SelectStatement))
			{
				return;
			}
		
			if(node is CompoundSource)
			{
				this.Visit(((CompoundSource)node).GetLeft(), lookup);
				this.Visit(((CompoundSource)node).GetRight(), lookup);
				return;
			}
			
			// Unlike the other stages, this cast is to SelectStatement. SelectState.Capture below
			// still casts the statement to DerivedTable.
			statement = (SelectStatement)node;
			walker = new SubtreeWalker(this, this.U, lookup);
			statement.Accept(walker);
			
			source = statement.GetSourceTable();
			// A statement without a source table, or one whose source carries a hint, is returned
			// unchanged after the walker has run.
			if(null == source)
			{
				return;
			}
		
			if(!(source.GetHint() == null))
			{
				return;
			}
			
			// One state object is shared by the FROM merge and every join merge, so their filters,
			// projections and ordering all accumulate together before the write-back.
			state = SelectState.Capture((DerivedTable)statement);
			if(source.HasSource())
			{
				// A failure for the FROM subquery is not caught here. The exception leaves Visit
				// before any part of the statement is written back, and a parent walker records
				// it.
				EnsureNormalizable(statement, source.GetSource());
				if(source.GetSource().GetSourceTable() == null)
				{
					// An inner query with no source table is passed a name built from the
					// NO_TABLE_QUERY_TABLE marker, which AggregateRewriter tests for.
					source.GetSource().yu(QualifiedName.Begin("NO_TABLE_QUERY_TABLE").U());
				}
				
				merged = this.MergeSubquery(state, source.GetSource(), source.GetAlias());
				// The rewriter is built from the original subquery reference before source is
				// reassigned, so join predicates are rewritten against the inner query's columns.
				if(source.HasCondition())
				{
					rewriter = new TargetColumnRewriter(QualifiedName.BeginNestedQuery(source.GetSource()).U(source.GetAlias()).tV());
					// The merged table reference takes over the original join chain by copying the
					// first link's parts through AppendOperator.
					source = ExpressionTreeUtil.AppendOperator(merged, source.GetCondition().g(), source.GetCondition().q(), source.GetCondition().m(), source.GetCondition().n(), source.GetCondition().j());
					link = source;
					// Walks the links through g(). In each link the j() expression is rewritten so
					// references to the subquery alias use the inner expressions, and the link is
					// then replaced in the chain.
					while(link.HasCondition())
					{
						join = link.GetCondition();
						condition = (Predicate)ExpressionTreeUtil.RewriteWithMatcher(join.j(), null, rewriter);
						replacement = new Projection(join.q(), join.g(), condition, join.n(), join.m());
						source = ExpressionTreeUtil.ReplaceChainLink(source, join, replacement);
						link = join.g();
					}
				}
				else
				{
					source = merged;
				}
			}
			
			current = source;
			// Second pass over the join chain. Only linked tables that are subqueries with GG()
			// false and a null Gy() are merged.
			while(current.HasCondition())
			{
				join = current.GetCondition();
				current = join.g();
				if(!current.HasSource())
				{
					continue;
				}
				
				if(join.g().GetSource().GG())
				{
					continue;
				}
				
				if(join.g().GetSource().Gy() != null)
				{
					continue;
				}
				
				// A joined subquery that fails the checks is recorded in U and left unmerged, so
				// the other joins still get processed.
				try
				{
					EnsureNormalizable(statement, join.g().GetSource());
				}
				catch(System.Exception error)
				{
					this.U.Add(error);
					continue;
				}
				
				mergedSource = this.MergeSubquery(state, current.GetSource(), join.g().GetAlias());
				// current is the same reference as join.g(), so any links after it are reattached
				// to the merged replacement.
				if(current.HasCondition())
				{
					mergedSource = ExpressionTreeUtil.AppendOperator(mergedSource, current.GetCondition().g(), current.GetCondition().q(), current.GetCondition().m(), current.GetCondition().n(), current.GetCondition().j());
				}
				
				condition = (Predicate)ExpressionTreeUtil.RewriteWithMatcher(join.j(), null, new TargetColumnRewriter(QualifiedName.BeginNestedQuery(current.GetSource()).U(current.GetAlias()).tV()));
				replacement = new Projection(join.q(), mergedSource, condition, join.n(), join.m());
				source = ExpressionTreeUtil.ReplaceChainLink(source, join, replacement);
			}
			
			// Every part is written back even when nothing merged. The ordering setter also
			// receives the statement's own tR() value.
			statement.yu(source);
			statement.SetColumns(state.Columns);
			((DerivedTable)statement).T(state.Grouping);
			statement.af(state.Filter);
			statement.SetAnnotations(state.Projections);
			((DerivedTable)statement).j(state.Ordering, statement.tR());
			statement.p(state.Top);
			statement.B(state.Offset);
		}

		/// <summary>
		/// Folds the inner query into state and returns the table reference that replaces the
		/// subquery. The order matters: outer expressions are rewritten against the inner columns
		/// before the inner filter, projections and ordering are appended, so appended inner parts
		/// are not rewritten twice.
		/// </summary>
		private QualifiedName MergeSubquery(SelectState state, SelectStatement inner, string alias)
		{
			int count;
			TargetColumnRewriter columnRewriter;
			int index;
			SqlNode column, rewritten;
			CountRewriter sourceRewriter;
			AliasedExpression projection;
			Expression expression;
			AliasedExpression innerProjection;
			Expression innerExpression, ordering, rewrittenOrdering, innerOrdering;
			QualifiedName result;
			
			// When the inner select list has a function call, the outer Filter is conjoined into
			// Grouping and Filter is cleared.
			if(QueryShapeChecks.ListHasFunctionCall(inner.GetColumns()))
			{
				state.Grouping = (Predicate)ExpressionTreeUtil.ConjoinPredicates(state.Grouping, state.Filter);
				state.Filter = null;
			}
		
			count = state.Columns.GetCount();
			columnRewriter = new TargetColumnRewriter(QualifiedName.BeginNestedQuery(inner).U(alias).tV());
			for(index = 0; index < count; index++)
			{
				column = state.Columns.GetAt(index);
				if(column is WildcardSource)
				{
					continue;
				}
				
				// Wildcards, and columns qualified by a table whose alias differs from this
				// subquery's alias, are not rewritten.
				if(!(column.Gk() == null) && !StringUtil.tA(column.Gk().GetAlias(), alias))
				{
					continue;
				}
				
				rewritten = (SqlNode)ExpressionTreeUtil.RewriteWithMatcher(column, null, columnRewriter);
				state.Columns.SetAt(index, rewritten);
			}
			
			sourceRewriter = new CountRewriter(QualifiedName.BeginNestedQuery(inner).U(alias).tV());
			state.Filter = (Predicate)ExpressionTreeUtil.RewriteWithMatcher(state.Filter, null, columnRewriter);
			// The inner Gy() predicate is first rewritten with CountRewriter, then conjoined to
			// the outer filter. The inner x() predicate below is conjoined to Grouping without a
			// rewrite.
			state.Filter = (Predicate)ExpressionTreeUtil.ConjoinPredicates(state.Filter, ExpressionTreeUtil.RewriteWithMatcher(inner.Gy(), null, sourceRewriter));
			state.Grouping = (Predicate)ExpressionTreeUtil.RewriteWithMatcher(state.Grouping, null, columnRewriter);
			state.Grouping = (Predicate)ExpressionTreeUtil.ConjoinPredicates(state.Grouping, ((DerivedTable)inner).x());
			
			for(index = 0; index < state.Projections.GetCount(); index++)
			{
				projection = state.Projections.GetAt(index);
				expression = projection.GetExpression();
				if(!(expression is ColumnExpression))
				{
					continue;
				}
				
				rewritten = (SqlNode)ExpressionTreeUtil.RewriteWithMatcher(expression, null, columnRewriter);
				// A reference-equality test: only projections the rewriter actually replaced are
				// rebuilt. When m() is true, the expression is rebuilt with its l() value and a
				// false flag before being wrapped.
				if(!(rewritten == expression))
				{
					if(rewritten.m())
					{
						rewritten = (SqlNode)new ExpressionBuilder().WithExpression(rewritten).WithAliasAndFlag(rewritten.l(), false).Build();
					}
					projection = new AliasedExpression(rewritten, projection.GetAlias(), projection.HasAlias(), projection.IsHidden());
					state.Projections.SetAt(index, projection);
				}
			}

			// Inner annotations are appended after the outer ones. Each is rewrapped only when
			// CountRewriter changed its expression.
			for(index = 0; index < inner.GetAnnotations().GetCount(); index++)
			{
				innerProjection = inner.GetAnnotations().GetAt(index);
				innerExpression = ExpressionTreeUtil.RewriteWithMatcher(innerProjection.GetExpression(), null, sourceRewriter);
				if(!(innerExpression == innerProjection.GetExpression()))
				{
					innerProjection = new AliasedExpression(innerExpression, innerProjection.GetAlias(), innerProjection.HasAlias(), innerProjection.IsHidden());
				}
				
				state.Projections.Add(innerProjection);
			}
			
			// Outer ordering entries keep their positions. Inner ordering follows them, so an
			// outer ordering a and an inner ordering b produce the list [a rewritten, b
			// rewritten].
			for(index = 0; index < state.Ordering.GetCount(); index++)
			{
				ordering = state.Ordering.GetAt(index);
				rewrittenOrdering = ExpressionTreeUtil.RewriteWithMatcher(ordering, null, columnRewriter);
				if(rewrittenOrdering == ordering)
				{
					continue;
				}
				
				if((rewrittenOrdering is SqlNode) && ((SqlNode)rewrittenOrdering).m())
				{
					state.Ordering.SetAt(index, new ExpressionBuilder().WithExpression(rewrittenOrdering).WithAliasAndFlag(((SqlNode)rewrittenOrdering).l(), false).Build());
				}
				else
				{
					state.Ordering.SetAt(index, rewrittenOrdering);
				}
			}
			
			ItemListEnumerator<Expression> orderingEnumerator = inner.tD().GetEnumerator();
			try
			{
				while(orderingEnumerator.MoveNext())
				{
					innerOrdering = orderingEnumerator.Current;
					state.Ordering.Add(ExpressionTreeUtil.RewriteWithMatcher(innerOrdering, null, sourceRewriter));
				}
			}
			finally
			{
				if(orderingEnumerator != null)
				{
					orderingEnumerator.Dispose();
				}
			}
			
			// An inner E() or W() value replaces the state's Top or Offset. EnsureNormalizable
			// rejects an inner query with either when the outer statement already has either.
			if(inner.E() != null)
			{
				state.Top = inner.E();
			}
		
			if(inner.W() != null)
			{
				state.Offset = inner.W();
			}
			
			// An inner query with conditions keeps its own source table reference. Otherwise a new
			// name copies that table's parts under the outer alias, with o(null).
			if(inner.GetConditions().GetCount() > 0)
			{
				result = inner.GetSourceTable();
			}
			else
			{
				result = QualifiedName.BeginWithParts(inner.GetSourceTable().GetCatalog(), inner.GetSourceTable().GetSchema(), inner.GetSourceTable().GetName()).U(alias).o(null).E(inner.GetSourceTable().GetParent()).H(inner.GetSourceTable().GetSource()).r(inner.GetSourceTable().GetOptions()).F(inner.GetSourceTable().GetOrdering()).l(inner.GetSourceTable().GetHint()).U();
			}
			
			return result;
		}
		#endregion

		#region Methods
		/// <summary>
		/// Returns false when the inner select list has a ColumnItem, or when an inner column uses
		/// another inner column's alias while the outer tD() is non-empty. It also returns false
		/// when the inner query has E() or W() and the outer query is GG() or not simple, or when
		/// the outer query has conditions and the inner has a Gy() or x().
		/// </summary>
		private static bool CanMergeInto(SelectStatement outer, SelectStatement inner, bool outerIsSimple)
		{
			DerivedTable derived = (DerivedTable)inner;
			
			bool hasColumnItem = false;
			SqlNode column;
			bool referencesAlias, hasLimit, limitConflicts, filterMovable, result;
			ItemListEnumerator<SqlNode> enumerator = derived.GetColumns().GetEnumerator();
			try
			{
				while(enumerator.MoveNext())
				{
					column = enumerator.Current;

					if(column is ColumnItem)
					{
						hasColumnItem = true;
						break;
					}
				}
			}
			finally
			{
				if(enumerator != null)
				{
					enumerator.Dispose();
				}
			}
				
			referencesAlias = ReferencesOwnAlias(derived.GetColumns()) && outer.tD().GetCount() > 0;
			hasLimit = derived.E() != null || derived.W() != null;
			limitConflicts = hasLimit && (outer.GG() || !outerIsSimple);
			// True when the outer statement has no conditions, or when the inner Gy() and x() are
			// both null.
			filterMovable = outer.GetConditions().GetCount() == 0 || derived.Gy() == null && derived.x() == null;
			result = filterMovable && !limitConflicts && !hasColumnItem && !referencesAlias;
			return result;
		}
		#endregion

		#region Methods
		/// <summary>
		/// Returns true on the first FunctionCall column whose Gc() is non-null. An empty list
		/// gives false.
		/// </summary>
		private static bool HasWindowFunction(ItemList2<SqlNode> columns)
		{
			SqlNode column;
			ItemListEnumerator<SqlNode> enumerator = columns.GetEnumerator();
			try
			{
				while(enumerator.MoveNext())
				{
					column = enumerator.Current;
					if(column is FunctionCall && ((FunctionCall)column).Gc() != null)
					{
						return true;
					}
				}
			
			}
			finally
			{
				if(enumerator != null)
				{
					enumerator.Dispose();
				}
			}
			
			return false;
		}
		#endregion

		#region Methods
		/// <summary>
		/// Throws the formatted "Normalization No Support Exception" naming the outer statement
		/// unless every merge condition holds. The outer statement must have a source table, since
		/// HasCondition is called on it without a null check.
		/// </summary>
		private static void EnsureNormalizable(SelectStatement outer, SelectStatement inner)
		{
			bool innerIsDerived = (inner is DerivedTable);
			bool outerFilterSimple = (outer.Gy() == null || outer.Gy() is ValuePredicate);
			bool innerHasNoConditions = (0 == inner.GetConditions().GetCount());
			bool outerHasNoJoin = !outer.GetSourceTable().HasCondition();
			bool joinAllowed = (innerHasNoConditions ? true : outerHasNoJoin);
			bool outerIsSimple = (!QueryShapeChecks.ListHasFunctionCall(outer.GetColumns()) && 0 == outer.tD().GetCount());
			bool innerIsSimple = (!QueryShapeChecks.ListHasFunctionCall(inner.GetColumns()) && 0 == inner.tD().GetCount());
			bool noWindowFunctions = (!HasWindowFunction(inner.GetColumns()));
			bool hasIndexes = (((ColumnSchemaRow)inner).E() != null && ((ColumnSchemaRow)inner).E().GetCount() > 0);
			// Passes when inner.B() is false, or when B() is true, GG() is false and the inner
			// select list has exactly one column.
			bool singleColumnOrPlain = (!inner.B() || (inner.B() && !inner.GG() && inner.GetColumns().GetCount() == 1));
			bool shapesCompatible = false;
			bool singleGroup = true;
			bool bothLimited = (outer.W() != null || outer.E() != null) && (inner.W() != null || inner.E() != null);
			bool innerFlag = inner.d();
			bool sourceAllowed = inner.GetSourceTable() != null || (outerHasNoJoin && outerIsSimple && outerFilterSimple);
			bool noProjectionConflict, supported;
			
			if(inner is DerivedTable)
			{
				singleGroup = (((DerivedTable)inner).r().GetCount() <= 1);
			}
			
			// Example: outer and inner both simple gives compatible; only the outer simple needs
			// no outer join and a null or ValuePredicate filter; only the inner simple is
			// compatible; neither simple is not.
			if(outerIsSimple && innerIsSimple)
			{
				shapesCompatible = true;
			}
			else if(outerIsSimple)
			{
				if(outerHasNoJoin && outerFilterSimple)
				{
					shapesCompatible = true;
				}
			}
			else if(innerIsSimple)
			{
				shapesCompatible = true;
			}
			
			// Projections conflict only when both queries have non-empty annotation lists.
			noProjectionConflict = ((outer.GetAnnotations() == null) || (outer.GetAnnotations().GetCount() == 0) || (inner.GetAnnotations() == null) || (inner.GetAnnotations().GetCount() == 0));

			// A CompoundSource, a non-DerivedTable, more than one r() entry, a true d(), window
			// functions or non-empty E() indexes on the inner query each block the merge.
			supported = !(inner is CompoundSource) && CanMergeInto(outer, inner, outerIsSimple) && innerIsDerived && joinAllowed && shapesCompatible && !bothLimited && singleGroup && !innerFlag && singleColumnOrPlain && sourceAllowed && noWindowFunctions && noProjectionConflict && !hasIndexes;

			if(!supported)
			{
				string errorName = "Normalization No Support Exception";
				string messageFormat = "Normalization is not supported for the SQL statement '{0}'.";
				object[] messageArgs = new object[1];
				messageArgs[0] = outer.ToString();
				throw ErrorFormatter.I(errorName, messageFormat, messageArgs);
			}
		}
		#endregion
		
		#region Methods
		/// <summary>
		/// Collects the l() value of each column whose m() is true, then asks whether any column
		/// refers to one of those values.
		/// </summary>
		private static bool ReferencesOwnAlias(ItemList2<SqlNode> columns)
		{
			RecordList2<string> aliases = new RecordList2<string>();
			SqlNode column;
			ItemListEnumerator<SqlNode> enumerator = columns.GetEnumerator();
			try
			{
				while(enumerator.MoveNext())
				{
					column = enumerator.Current;

					if(column.m())
					{
						aliases.Add(column.l());
					}
				}
			}
			finally
			{
				if(enumerator != null)
				{
					enumerator.Dispose();
				}
			}

			// Example: a column with m() true and l() "a", plus a function column whose argument
			// is a ColumnExpression with m() false and l() "a", returns true.
			enumerator = columns.GetEnumerator();
			try
			{
				while(enumerator.MoveNext())
				{
					column = enumerator.Current;
					if(ReferencesAlias(aliases, column))
					{
						return true;
					}
				}
			}
			finally
			{
				if(enumerator != null)
				{
					enumerator.Dispose();
				}
			}
			
			return false;
		}
		#endregion
		
		#region Methods
		/// <summary>
		/// Recurses through FunctionCall arguments, both sides of a BinaryPredicate and both sides
		/// of a ComparePredicate. Other expression types, and any ColumnExpression whose m() is
		/// true, return false.
		/// </summary>
		private static bool ReferencesAlias(RecordList2<string> aliases, Expression expression)
		{
			ItemList2<Expression> arguments;
			Expression argument;
			ColumnExpression column;
			string alias;

			if(expression is FunctionCall)
			{
				arguments = ((FunctionCall)expression).GP();
				ItemListEnumerator<Expression> argumentEnumerator = arguments.GetEnumerator();
				try
				{
					while(argumentEnumerator.MoveNext())
					{
						argument = argumentEnumerator.Current;
						if(ReferencesAlias(aliases, argument))
						{
							return true;
						}
					}
				}
				finally
				{
					if(argumentEnumerator != null)
					{
						argumentEnumerator.Dispose();
					}
				}
			}
			else if(expression is BinaryPredicate)
			{
				if(ReferencesAlias(aliases, ((BinaryPredicate)expression).GetLeft()))
				{
					return true;
				}
				
				if(ReferencesAlias(aliases, ((BinaryPredicate)expression).GetRight()))
				{
					return true;
				}
			}
			else if(expression is ComparePredicate)
			{
				if(ReferencesAlias(aliases, ((ComparePredicate)expression).r()))
				{
					return true;
				}
				
				if(ReferencesAlias(aliases, ((ComparePredicate)expression).C()))
				{
					return true;
				}
			}
			else if(expression is ColumnExpression)
			{
				column = (ColumnExpression)expression;
				if(column.m())
				{
					return false;
				}
				
				ItemEnumerator<string> aliasEnumerator = aliases.CreateEnumerator();
				try
				{
					while(aliasEnumerator.MoveNext())
					{
						alias = aliasEnumerator.Current;
						if(StringUtil.tA(alias, column.l()))
						{
							return true;
						}
					}
				}
				finally
				{
					if(aliasEnumerator != null)
					{
						aliasEnumerator.Dispose();
					}
				}
			}
			
			return false;
		}
		#endregion
		
		#region Inner Types
		/// <summary>
		/// Holds the outer query's parts while merges change them. Each field pairs with a
		/// DerivedTable getter here and the setter Visit calls at the end: Columns with SetColumns,
		/// Filter with af, Grouping with T, Ordering with j, Projections with SetAnnotations, Top
		/// with p and Offset with B.
		/// </summary>
		private sealed class SelectState
		{
			#region Methods
			public ItemList2<SqlNode> Columns;

			public Predicate Filter;

			public Predicate Grouping;

			public ItemList2<Expression> Ordering;

			public ItemList2<AliasedExpression> Projections;

			public Expression Top;

			public Expression Offset;
			
			public static SelectState Capture(DerivedTable table)
			{
				SelectState state = new SelectState();
				state.Columns = table.GetColumns();
				state.Ordering = table.tD();
				state.Projections = table.GetAnnotations();
				state.Filter = table.Gy();
				state.Grouping = table.x();
				state.Top = table.E();
				state.Offset = table.W();
				SelectState result = state;
				return result;
			}
			#endregion
		}
		#endregion
	}
	
	/// <summary>
	/// Replaces WildcardSource entries in a select list with one ColumnExpression per column. The
	/// columns come from the wildcard's subquery, or from lookup rows when resolveColumns is set.
	/// Wildcards that cannot be resolved are kept.
	/// </summary>
	internal sealed class ColumnExpander : RewriteStage
	{
		#region Constructors
		public ColumnExpander(RewriteStage parent, RecordList2<System.Exception> errors) : this(parent, errors, false)
		{
		}
		#endregion

		#region Constructors
		public ColumnExpander(RewriteStage parent, RecordList2<System.Exception> errors, bool resolveColumns) : base(parent, errors)
		{
			this.resolveColumns = resolveColumns;
		}
		#endregion

		#region Methods
		/// <summary>
		/// Adds nothing when Gk() is null, so that wildcard disappears from the target list.
		/// </summary>
		private void ExpandWildcard(WildcardSource wildcard, ItemList2<SqlNode> target, ILookupProvider lookup, ItemList2<QualifiedName> tables)
		{
			ItemList2<SqlNode> sourceColumns, duplicates;
			int index;
			SqlNode column;
			QualifiedName table;
			int position;
			QualifiedName candidate;
			ConnectionSettings5[] rows;

			if(wildcard.Gk() == null)
			{
				return;
			}
			
			if(wildcard.Gk().HasSource() && !wildcard.Gk().GetSource().B())
			{
				sourceColumns = wildcard.Gk().GetSource().GetColumns();
				duplicates = new ItemList2<SqlNode>();
				// A new comparer is created for each call, because it remembers the names it has
				// seen. Any column CopyMatching places in duplicates makes the expansion fail with
				// an ambiguity error naming the first duplicate.
				SqlTypeMapper.CopyMatching<SqlNode>(sourceColumns, duplicates, new ColumnNameComparer<SqlNode>());
				if(duplicates.GetCount() > 0)
				{
					string errorName = "Column Ambiguous Exception";
					string messageFormat = "Column '{0}' is ambiguous.";
					object[] messageArgs = new object[1];
					messageArgs[0] = duplicates.GetAt(0).l();
					throw ErrorFormatter.I(errorName, messageFormat, messageArgs);
				}

				for(index = 0; index < sourceColumns.GetCount(); index++)
				{
					column = sourceColumns.GetAt(index);
					target.Add(new ColumnExpression(wildcard.Gk(), column.l()));
				}
			}
			else if(wildcard.Gk().IsPlain() && lookup != null && this.resolveColumns)
			{
				table = wildcard.Gk();
				// The loop is skipped when tables is null, as it is for unqualified wildcards; in
				// that case the wildcard's own table is used for the lookup.
				for(position = 0; tables != null && position < tables.GetCount(); position++)
				{
					candidate = tables.GetAt(position);
					if(StringUtil.tA(table.GetAlias(), candidate.GetAlias()))
					{
						table = candidate;
						break;
					}
				}

				rows = lookup.GetPrimaryRows(table.GetCatalog(), table.GetSchema(), table.GetName());
				for(index = 0; index < rows.Length; index++)
				{
					// Rows whose IsPseudoColumn value tX reports as true are left out of the
					// expansion.
					if(StringUtil.tX(rows[index].ResolveName("IsPseudoColumn"), false))
					{
						continue;
					}
					target.Add(new ColumnExpression(wildcard.Gk(), rows[index].GetPassword()));
				}
			}
			else
			{
				target.Add(wildcard);
			}
		}
		#endregion

		#region Methods
		public override void Visit(ColumnSchemaRow node, ILookupProvider lookup)
		{
			SubtreeWalker walker;
			DerivedTable query;
			ItemList2<QualifiedName> tables = null;
			ItemList2<SqlNode> columns;
			int count;
			ItemList2<SqlNode> expanded;
			int index;
			SqlNode column;
			int position;
			QualifiedName table;

			if(node is CompoundSource)
			{
				this.Visit(((CompoundSource)node).GetLeft(), lookup);
				this.Visit(((CompoundSource)node).GetRight(), lookup);
				return;
			}

			// The indexes field is replaced only by a non-empty list. A node without indexes
			// leaves the previous list in place for IsIndexName.
			if(node.E() != null && node.E().GetCount() > 0)
			{
				this.indexes = node.E();
			}
			
			walker = new SubtreeWalker(this, this.U, lookup);
			node.Accept(walker);
			
			query = (DerivedTable)node;
			if(node.GetSourceTable() != null && node.GetSourceTable().GetHint() != null)
			{
				return;
			}

			// Only queries whose B() is true are expanded. A source carrying a hint also stops
			// expansion, after the walker has run.
			if(!query.B())
			{
				return;
			}
			
			// Tables are collected up front only when resolveColumns is set. Otherwise they are
			// collected lazily, the first time an unqualified wildcard appears.
			if(this.resolveColumns)
			{
				tables = SqlTypeMapper.CollectColumnsByRule(node, columnPolicy);
			}
			
			columns = node.GetColumns();
			count = columns.GetCount();
			expanded = new ItemList2<SqlNode>();
			for(index = 0; index < count; index++)
			{
				column = columns.GetAt(index);
				if(!(column is WildcardSource))
				{
					expanded.Add(column);
					continue;
				}
				
				if(column.Gk() == null)
				{
					if(null == tables)
					{
						tables = SqlTypeMapper.CollectColumnsByRule(node, columnPolicy);
					}
					
					// With no tables, the unqualified wildcard is kept as is. Otherwise it expands
					// into one qualified wildcard per table, in the order of the list.
					if(0 == tables.GetCount())
					{
						expanded.Add(column);
					}
					
					for(position = 0; position < tables.GetCount(); position++)
					{
						table = tables.GetAt(position);
						this.ExpandWildcard(new WildcardSource(table), expanded, lookup, null);
					}
					
					continue;
				}
				
				// A qualified wildcard whose g() value matches a name in indexes is kept
				// unexpanded.
				if(this.IsIndexName(column.g()))
				{
					expanded.Add(column);
					continue;
				}
				
				this.ExpandWildcard((WildcardSource)column, expanded, lookup, tables);
			}
			
			query.SetColumns(expanded);
		}
		#endregion

		#region Methods
		private bool IsIndexName(string name)
		{
			int index;

			// Returns false when no indexes are recorded or when StringUtil.vO accepts the name.
			// Otherwise it compares the name against each index's GetName with tA.
			if(this.indexes == null || this.indexes.GetCount() == 0 || StringUtil.vO(name))
			{
				return false;
			}
			
			for(index = 0; index < this.indexes.GetCount(); index++)
			{
				if(StringUtil.tA(name, this.indexes.GetAt(index).GetName()))
				{
					return true;
				}
			}
			
			return false;
		}
		#endregion

		#region Static
		/// <summary>
		/// A single shared NamePolicy with preserveIrregularNames false, so its IsPreserved always
		/// returns false.
		/// </summary>
		private static IRowComparer columnPolicy = new NamePolicy(false);
		#region Inner Types
		
		internal sealed class ColumnNameComparer<T> : IValidator<T> where T : SqlNode
		{
			#region Methods
			/// <summary>
			/// Returns 0 for a name already seen and -1 otherwise, recording the name the first
			/// time. Example: names a, b, a give -1, -1, 0. A null item or a null l() gives -1 and
			/// is not recorded.
			/// </summary>
			public int CompareKeys222222(T item)
			{
				if(null == item)
				{
					return -1;
				}

				if(null == item.l())
				{
					return -1;
				}

				if(this.seenNames.ContainsKey(item.l()))
				{
					return 0;
				}
				
				this.seenNames.I(item.l(), item.l());
				return -1;
			}
			#endregion

			#region Fields
			private ConnectionProperties<string, string> seenNames = new ConnectionProperties<string, string>();
			#endregion
		}
		#endregion
		#endregion
		#region Fields
		/// <summary>
		/// Set to false by the two-argument constructor.
		/// </summary>
		private readonly bool resolveColumns;
		private ItemList2<IndexDefinition> indexes;
		#endregion
	}
	
	
	/// <summary>
	/// Callback object that reruns the stage's Visit on the nested queries it is shown. Each catch
	/// adds the exception to the errors list, so one failing subquery does not stop its siblings
	/// from being visited.
	/// </summary>
	internal sealed class SubtreeWalker : IVisitor
	{
		#region Methods
		/// <summary>
		/// Visits the source subquery, then recurses into the parent, then follows the join link
		/// through g(). Each step is taken only when the matching Has check passes.
		/// </summary>
		public void VisitQuery(QualifiedName query)
		{
			System.Exception error;
			Projection join;

			if(query.HasSource())
			{
				try
				{
					stage.Visit(query.GetSource(), lookup);
				}
				catch(System.Exception sourceError)
				{
					error = sourceError;
					errors.Add(error);
				}
			}
		
			if(query.HasParent())
			{
				try
				{
					VisitQuery(query.GetParent());
				}
				catch(System.Exception parentError)
				{
					error = parentError;
					errors.Add(error);
				}
			}
		
			if(query.HasCondition())
			{
				join = query.GetCondition();
				VisitQuery(join.g());
				query = join.g();
			}
		}
		#endregion
		#region Methods
		public void VisitNode(ColumnSchemaRow node)
		{}
		#endregion

		#region Methods
		/// <summary>
		/// Only ColumnItem entries are visited. The cast of GetItem to SourceExpression sits inside
		/// the try, so a failed cast is recorded like any other error.
		/// </summary>
		public void VisitItem(SqlNode item)
		{
			if(!(item is ColumnItem))
			{
				return;
			}
			
			try
			{
				stage.Visit(((SourceExpression)item.GetItem()).GetSource(), lookup);
			}
			catch(System.Exception error)
			{
				errors.Add(error);
			}
		}
		#endregion
		#region Methods
		public void VisitExpression(Predicate predicate)
		{
			System.Exception error;
			ComparePredicate comparison;

			// The branches are tested in order, so a predicate that is both a ValuePredicate and
			// an IJoinNode is handled only as a ValuePredicate.
			if(predicate is ValuePredicate)
			{
				try
				{
					stage.Visit(((ValuePredicate)predicate).GetValue(), lookup);
				}
				catch(System.Exception valueError)
				{
					error = valueError;
					errors.Add(error);
				}

			}
			else if(predicate is IJoinNode)
			{
				try
				{
					stage.Visit(((IJoinNode)predicate).tu(), lookup);
				}
				catch(System.Exception joinError)
				{
					error = joinError;
					errors.Add(error);
				}
			}
			else if (predicate is ComparePredicate)
			{
				comparison = (ComparePredicate)predicate;
				// Errors raised by subqueries on either side of a comparison are caught and added
				// to the error list.
				if(comparison.r() is SourceExpression)
				{
					try
					{
						stage.Visit(((SourceExpression)comparison.r()).GetSource(), lookup);
					}
					catch(System.Exception leftError)
					{
						error = leftError;
						errors.Add(error);
					}
				}
				
				if(comparison.C() is SourceExpression)
				{
					try
					{
						stage.Visit(((SourceExpression)comparison.C()).GetSource(), lookup);
					}
					catch(System.Exception rightError)
					{
						error = rightError;
						errors.Add(error);
					}
				}
			}
		}
		#endregion

		#region Methods
		/// <summary>
		/// Wraps the reference's GetDataType value as a nested query under the reference's GetName
		/// alias and walks it like any other query.
		/// </summary>
		public void VisitReference(IndexDefinition reference)
		{
			this.VisitQuery(QualifiedName.BeginNestedQuery(reference.GetDataType()).U(reference.GetName()).tV());
		}
		#endregion

		#region Constructors
		public SubtreeWalker(ICopier stage, RecordList2<System.Exception> errors, ILookupProvider lookup)
		{
			this.stage = stage;
			this.errors = errors;
			this.lookup = lookup;
		}
		#endregion
		#region Fields
		/// <summary>
		/// The stage that created this walker, whose Visit is called for each nested query.
		/// </summary>
		private readonly ICopier stage;

		private readonly RecordList2<System.Exception> errors;

		private readonly ILookupProvider lookup;
		#endregion
	}
	
	/// <summary>
	/// Matcher that swaps a column reference to a subquery alias for the matching expression from
	/// that subquery's select list.
	/// </summary>
	internal sealed class TargetColumnRewriter : IOrderer
	{
		#region Methods
		public bool ShouldReplace(Expression expression, Expression parent)
		{
			ColumnExpression column;
			SqlNode sourceColumn;

			if(!(expression is ColumnExpression))
			{
				return false;
			}
			
			column = (ColumnExpression)expression;
			// Accepts unqualified columns, and columns qualified by the target's alias. A column
			// must also have a q() value matching some source column's l() value.
			if(!(column.Gk() == null || StringUtil.tA(column.Gk().GetAlias(), target.GetAlias())))
			{
				return false;
			}

			ItemListEnumerator<SqlNode> enumerator = target.GetSource().GetColumns().GetEnumerator();
			try
			{
				while(enumerator.MoveNext())
				{
					sourceColumn = enumerator.Current;
					if(StringUtil.tA(column.q(), sourceColumn.l()))
					{
						return true;
					}
				}
			}
			finally
			{
				if(enumerator != null)
				{
					enumerator.Dispose();
				}
			}
			
			return false;
		}
		#endregion
	
		#region Methods
		public Expression ReplaceNode(Expression expression, Expression parent)
		{
			ColumnExpression column;
			SqlNode match = null;
			SelectStatement source;
			SqlNode candidate, rewritten;
			QualifiedName table, sourceTable;
			string alias;

			if(!(expression is ColumnExpression))
			{
				return expression;
			}
			
			column = (ColumnExpression)expression;
			source = target.GetSource();
			ItemListEnumerator<SqlNode> enumerator = source.GetColumns().GetEnumerator();
			try
			{
				while(enumerator.MoveNext())
				{
					candidate = enumerator.Current;

					// The first source column with a matching l() value wins, and a column with no
					// match is returned unchanged.
					if(StringUtil.tA(column.q(), candidate.l()))
					{
						match = candidate;
						break;
					}
				}
			}
			finally
			{
				if(enumerator != null)
				{
					enumerator.Dispose();
				}
			}
			
			if(null == match)
			{
				return expression;
			}
	
			// Columns inside the matched inner expression are themselves qualified through
			// CountRewriter for the same target.
			rewritten = (SqlNode)ExpressionTreeUtil.RewriteWithMatcher(match, null, new CountRewriter(target));
			// With inner conditions, the matched column's own table is kept. Otherwise a table
			// reference that was present is rebuilt from the inner source table's parts under the
			// outer alias, and a null one stays null.
			if(source.GetConditions().GetCount() > 0)
			{
				table = match.Gk();
			}
			else
			{
				table = ((ColumnExpression)expression).Gk();
				if(table != null)
				{
					sourceTable = source.GetSourceTable();
					table = QualifiedName.BeginWithParts(sourceTable.GetCatalog(), sourceTable.GetSchema(), sourceTable.GetName()).U(table.GetAlias()).U();
				}
			}
			
			// Only a top-level replacement, with no parent, keeps the outer column's l() value as
			// its alias. Nested occurrences get no alias.
			alias = parent != null ? null : column.l();
			return new ExpressionBuilder().WithExpression(rewritten).WithSource(table).WithAlias(alias).Build();
		}
		#endregion

		#region Constructors
		public TargetColumnRewriter(QualifiedName target)
		{
			this.target = target;
		}
		#endregion
		#region Fields
		private readonly QualifiedName target;
		#endregion
	}
	
	/// <summary>
	/// Matcher that qualifies column references inside an inner query with the subquery alias when
	/// the inner parts are moved into the outer statement.
	/// </summary>
	internal sealed class CountRewriter : IOrderer
	{
		#region Methods
		public bool ShouldReplace(Expression expression, Expression parent)
		{

			// A wildcard directly under a COUNT call is not replaced, so that argument stays as
			// written.
			if(expression is WildcardSource && parent is FunctionCall && StringUtil.tA("COUNT", ((FunctionCall)parent).q()))
			{
				return false;
			}

			return expression is ColumnExpression;
		}
		#endregion
		#region Methods
		public Expression ReplaceNode(Expression expression, Expression parent)
		{
			ColumnExpression column;
			string alias;
			SqlNode sourceColumn;

			// Expressions are returned unchanged when the target's source query has conditions.
			if(target.GetSource().GetConditions().GetCount() > 0)
			{
				return expression;
			}

			// The cast relies on ShouldReplace having accepted only ColumnExpression values.
			column = (ColumnExpression)expression;
			alias = target.GetAlias();
			// A nested reference only gains the alias as its table. A top-level reference is also
			// looked up among the source columns.
			if(parent != null)
			{
				return new ExpressionBuilder().WithExpression(expression).WithSource(QualifiedName.Begin(alias).U()).Build();
			}

			ItemListEnumerator<SqlNode> enumerator = target.GetSource().GetColumns().GetEnumerator();
			try
			{
				while(enumerator.MoveNext())
				{
					sourceColumn = enumerator.Current;
					if(StringUtil.tA(column.l(), sourceColumn.l()))
					{
						// A matching FunctionCall is handed to a TargetColumnRewriter, which is
						// created on first use and then reused.
						if(sourceColumn is FunctionCall)
						{
							if(columnRewriter == null)
							{
								columnRewriter = new TargetColumnRewriter(target);
							}
							return ExpressionTreeUtil.RewriteWithMatcher(expression, parent, columnRewriter);
						}

						return new ExpressionBuilder().WithExpression(sourceColumn).WithSource(QualifiedName.Begin(alias).U()).Build();
					}
				}
			}
			finally
			{
				if(enumerator != null)
				{
					enumerator.Dispose();
				}
			}
			
			// A top-level column with no match is kept and gains the alias as its table.
			return new ExpressionBuilder().WithExpression(expression).WithSource(QualifiedName.Begin(alias).U()).Build();
		}
		#endregion
		#region Constructors
		public CountRewriter(QualifiedName target)
		{
			this.target = target;
		}
		#endregion
		#region Fields
		private readonly QualifiedName target;
		
		private TargetColumnRewriter columnRewriter;
		#endregion
	}
	
	internal sealed class NamePolicy : IRowComparer
	{
		#region Methods
		/// <summary>
		/// Table and View keep catalog, schema, name and alias. Join rebuilds from GetParent and
		/// Subquery from GetSource, each with the alias. Any other kind keeps only the name and
		/// alias.
		/// </summary>
		public QualifiedName TransformForKind(QualifiedName name, CollectKind kind)
		{
			QualifiedName result;

			if(CollectKind.Table == kind)
			{
				result = QualifiedName.BeginWithParts(name.GetCatalog(), name.GetSchema(), name.GetName()).U(name.GetAlias()).U();
			}
			else if(CollectKind.Join == kind)
			{
				result = QualifiedName.BeginNestedJoin(name.GetParent()).yV(name.GetAlias()).r();
			}
			else if (CollectKind.Subquery == kind)
			{
				result = QualifiedName.BeginNestedQuery(name.GetSource()).U(name.GetAlias()).tV();
			}
			else if(CollectKind.View == kind)
			{
				result = QualifiedName.BeginWithParts(name.GetCatalog(), name.GetSchema(), name.GetName()).U(name.GetAlias()).U();
			}
			else
			{
				result = QualifiedName.Begin(name.GetName()).U(name.GetAlias()).U();
			}
			
			return result;
		}
		#endregion

		#region Methods
		/// <summary>
		/// Returns false for a Join whose alias is irregular while preserveIrregularNames is set,
		/// for every Function, and for a name with options but no distinct alias. All other cases
		/// return true.
		/// </summary>
		public bool IsTrimmable(QualifiedName name, CollectKind kind)
		{
			if(kind == CollectKind.Join && preserveIrregularNames && IsIrregularName(name.GetAlias()))
			{
				return false;
			}
			
			if(kind == CollectKind.Function)
			{
				return false;
			}
			
			if(name.HasOptions() && !name.HasDistinctAlias())
			{
				return false;
			}
			
			return true;
		}
		#endregion
		#region Methods
		/// <summary>
		/// Mirrors the first rule of IsTrimmable: true only for a Join with an irregular alias
		/// while preserveIrregularNames is set.
		/// </summary>
		public bool IsPreserved(QualifiedName name, CollectKind kind)
		{
			if(kind == CollectKind.Join && preserveIrregularNames && IsIrregularName(name.GetAlias()))
			{
				return true;
			}

			return false;
		}
		#endregion

		#region Methods
		/// <summary>
		/// A name counts as irregular when NameRules.o rejects it.
		/// </summary>
		private static bool IsIrregularName(string name)
		{
			bool result  = (!NameRules.o(name));
			return result;
		}
		#endregion

		#region Constructors
		public NamePolicy(bool preserveIrregularNames)
		{
			this.preserveIrregularNames = preserveIrregularNames;
		}
		#endregion
		#region Fields
		private bool preserveIrregularNames = false;
		#endregion
	}
}
