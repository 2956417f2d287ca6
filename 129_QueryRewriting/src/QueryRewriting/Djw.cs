/*
 * Rewrites parsed SQL query trees through visitors that each derive from RewriterBase and override
 * Visit(TableStatement, VisitContext). Each Visit splits a ColumnPair into its two sides and
 * visits both, and casts any other JobHandle to Builder. Most of the visitors first pass the query
 * to a ChildRewriter built on themselves and only then change that query's FROM, WHERE, select or
 * DISTINCT part. SqlTable and SqlJoin values are rebuilt through the SqlTable.k builder chain or
 * new SqlJoin instances and then set back on the query. ConcatFlattener and the lifter's
 * ColumnSubstituter rewrite single expressions through ExpressionRewriter.RewriteExpression.
 */
namespace QueryRewriting {
	
	/// <summary>
	/// Qualifies table references in FROM clauses with the default catalog and schema of the
	/// context, descending into derived tables and into the subqueries of expressions.
	/// </summary>
	internal class NameResolvingVisitor : RewriterBase {
		/// <summary>
		/// Initializes a new instance of the <see cref="NameResolvingVisitor" /> class.
		/// </summary>
		public NameResolvingVisitor(RewriterBase otree, CacheList<System.Exception> errorLog) : 
			base(otree, errorLog) {
		}

		/// <summary>
		/// Unlike the other visitors here, statements that are not JobHandle are not all ignored:
		/// the three expression kinds below carry both a table and a nested subquery, and both are
		/// handled.
		/// </summary>
		public override void Visit(TableStatement context, VisitContext op)
		{
            if (!(context is JobHandle))
            {
                // Any other non-JobHandle statement falls through to the return below unchanged.
                if (context is CastExpression || context is EnumerableExpression || context is FunctionRef)
                {
                    // Without a VisitContext there are no default qualifiers to fill in, so only
                    // the nested subquery is visited.
                    if (op != null)
                    {
                        context.SetTable(this.ResolveTable(context.GetTable(), op));
                    }
                    // Each of the three kinds exposes its subquery through a different accessor,
                    // so the subquery is picked by type before one shared visit.
                    JobHandle localSubquery;
                    if (context is CastExpression)
                    {
                        localSubquery = ((CastExpression)context).A();
                    }
                    else if (context is EnumerableExpression)
                    {
                        localSubquery = ((EnumerableExpression)context).n();
                    }
                    else
                    {
                        localSubquery = ((FunctionRef)context).O();
                    }
                    if (localSubquery != null)
                    {
                        this.Visit(localSubquery, op);
                    }
                }
                return;
            }
            // A ColumnPair is not rewritten itself; each side is resolved as a query of its own.
            if (context is ColumnPair)
            {
                this.Visit(((ColumnPair)context).n(), op);
                this.Visit(((ColumnPair)context).k(), op);
                return;
            }
            Builder localQuery = (Builder)context;

            // The ChildRewriter gets the query before its FROM clause is touched, so nested
            // statements are handled first.
            context.Accept(new ChildRewriter(this, ciq, op));
            // A null VisitContext stops here for the same reason as above: without it,
            // ResolveTable has no defaults to use.
            if (op == null)
            {
                return;
            }
            SqlTable localQueryFROMClause = localQuery.GetTable();
            if (localQueryFROMClause == null)
            {
                return;
            }
            // When SA() reports true, the FROM clause is left exactly as it is.
            if (localQueryFROMClause.SA())
            {
                return;
            }
            // The first table of the chain is resolved before the loop, which then resolves the
            // table on the right of each join.
            localQueryFROMClause = this.ResolveTable(localQueryFROMClause, op);
            // The loop walks the join chain through the resolved table's join. If the joined table
            // changed, the join is rebuilt around the new table and spliced into the FROM clause
            // with ReplaceJoinPredicate. The next join is always read from the resolved table, so
            // the walk follows the rebuilt chain.
            for (SqlJoin localDTO = localQueryFROMClause.c(); null != localDTO; )
            {
                SqlTable localDivDerivedId = this.ResolveTable(localDTO.V(), op);
                if (localDivDerivedId != localDTO.V())
                {
                    localQueryFROMClause = ExpressionRewriter.ReplaceJoinPredicate(localQueryFROMClause, localDTO, new SqlJoin(localDTO.d(), localDivDerivedId, localDTO.A(), localDTO.c(), localDTO.n()));
                }
                localDTO = localDivDerivedId.c();
            }
            localQuery.SetTable(localQueryFROMClause);
		}

        /// <summary>
        /// Re-resolves the source of a derived table, or qualifies a plain table reference
        /// with the default catalog and schema where they are missing.
        /// </summary>
        private SqlTable ResolveTable(SqlTable cte, VisitContext op)
        {
            // A derived table's source is resolved by wrapping it in a temporary Builder with an
            // empty select list and running Visit on it recursively, so table references inside
            // the source are qualified as well.
            if (cte.SV())
            {
                Builder localDivDerivedRef =
                    new Builder((ConnectionOwner)null);
                localDivDerivedRef.SetTable(cte.n());
                localDivDerivedRef.SetColumns(new ItemList<ColumnReference2>());
                Visit(localDivDerivedRef, op);
                // The table is rebuilt only if the recursive visit replaced the source. The
                // rebuilt table keeps name, alias and join, takes the new source, and leaves its
                // own qualifiers null.
                if (cte.n() != localDivDerivedRef.GetTable())
                {
                    cte = SqlTable.k(null, null, cte.V()).W(cte.A()).A(cte.c()).V(localDivDerivedRef.GetTable()).F(null).b(null).k();
                }
                return cte;
            }
            else if (!cte.SH())
            {
                // A table that already has both qualifiers is returned as the same instance, so
                // callers comparing by reference see no change.
                if (cte.d() != null && cte.H() != null)
                {
                    return cte;
                }
                // Only the missing qualifiers are filled: a table with H() set but no d() takes
                // d() from op.RR() and keeps its own H(). The rebuilt table keeps only name, alias
                // and join.
                string local_99 = cte.d();
                string local_102 = cte.H();
                if (local_99 == null)
                {
                    local_99 = op.RR();
                }
                if (local_102 == null)
                {
                    local_102 = op.RN();
                }
                return SqlTable.k(local_99, local_102,
                    cte.V()).W(cte.A()).A(cte.c()).k();
            }
            // Tables for which SH() is true are returned unchanged.
            return cte;
        }
	} // class NameResolvingVisitor

	/// <summary>
	/// Prefixes the aliases of derived tables and of tables with a source in the FROM clause
	/// with an anonymous alias marker.
	/// </summary>
	internal sealed class AnonymousAliasVisitor : RewriterBase {
		/// <summary>
		/// Initializes a new instance of the <see cref="AnonymousAliasVisitor" /> class.
		/// </summary>
		public AnonymousAliasVisitor(RewriterBase otree, CacheList<System.Exception> errorLog) : 
			base(otree, errorLog) {
		}

		/// <summary>
		/// Only JobHandle statements are rewritten; any other statement is ignored.
		/// </summary>
		public override void Visit(TableStatement context, VisitContext op)
		{
			if (!(context is JobHandle)) {
				return;
			}
			if (context is ColumnPair) {
				this.Visit(((ColumnPair)context).n(), op);
				this.Visit(((ColumnPair)context).k(), op);
				return;
			}
			// Nested statements are processed through the ChildRewriter first, so inner aliases
			// are already prefixed when this query's FROM clause is rewritten.
			ChildRewriter localVisitor = new ChildRewriter(this, ciq, op);
			context.Accept(localVisitor);
			
			Builder localQuery = (Builder)context;
		
			// A query without a FROM clause has no aliases to change.
			if (null == localQuery.GetTable())
			{
				return;
			}
    		
			// The first table of the chain is handled before the loop, which then handles the
			// table on the right of each join.
			SqlTable localQueryFROMClause = ApplyAnonymousAlias(localQuery.GetTable());

			// When a joined table gains a prefix, the join is rebuilt around the new table and
			// spliced in with ReplaceJoinPredicate. The walk continues from the new table's join,
			// so the rest of the chain stays reachable.
			for (SqlJoin localDTO = localQueryFROMClause.c(); null != localDTO; )
			{
				SqlTable localDTOtableRef = localDTO.V();
				SqlTable localTableRef = ApplyAnonymousAlias(localDTOtableRef);
				if (localDTOtableRef != localTableRef)
				{
					SqlJoin localDTO1 =
						new SqlJoin(localDTO.d(), localTableRef, localDTO.A(),
							localDTO.c(), localDTO.n());
					localQueryFROMClause = ExpressionRewriter.ReplaceJoinPredicate(localQueryFROMClause, localDTO, localDTO1);
				}
				localDTO = localTableRef.c();
			}
			localQuery.SetTable(localQueryFROMClause);
		}

		/// <summary>
		/// Gives a derived table, and then a table with a source, the anonymous alias prefix
		/// unless its alias already qualifies.
		/// </summary>
		private SqlTable ApplyAnonymousAlias(SqlTable cte)
		{
            // Types.gg decides whether an alias is left alone. For example, the alias "t" becomes
            // "ANONYMOUSALIAS__t". The rebuilt table drops its qualifiers, keeps its join and its
            // F() source, and clears the other parts set to null here.
            if (cte.SH() && !Types.gg(cte.A()))
            {
                cte = SqlTable.k(null, null, cte.V()).W(
                                   AnonymousAliasPrefix + cte.A()).
                                   A(cte.c()).V(null).F(cte.F()).b(null).x(null).z(null).k(); 
			}
            // This check runs on the result of the first step, so a table already renamed above is
            // tested again with its new alias. A table matching this case keeps its n() source
            // instead of F().
            if (cte.SV() && !Types.gg(cte.A()))
            {
                cte = SqlTable.k(null, null, cte.V()).W(AnonymousAliasPrefix + cte.A()).A(
                    cte.c()).V(cte.n()).F(null).b(null).x(null).z(null).k();
            }
            return cte;
		}

		/// <summary>
		/// The prefix is prepended to the existing alias and does not replace it.
		/// </summary>
		private static readonly string AnonymousAliasPrefix = "ANONYMOUSALIAS__";
	} // class AnonymousAliasVisitor

	/// <summary>
	/// Gives derived-table and function-call selections generated column aliases.
	/// </summary>
	internal sealed class UnnamedColumnAliasVisitor : RewriterBase {
		/// <summary>
		/// Initializes a new instance of the <see cref="UnnamedColumnAliasVisitor" /> class.
		/// </summary>
		public UnnamedColumnAliasVisitor(RewriterBase otree, CacheList<System.Exception> errorLog) : 
			base(otree, errorLog) {
		}

		/// <summary>
		/// Renames the selections and replaces the select clause if any was renamed.
		/// </summary>
		public override void Visit(TableStatement context, VisitContext op)
		{
			// Only JobHandle statements are rewritten; any other statement is ignored.
			if (!(context is JobHandle))	{
				return;
			}
			if (context is ColumnPair) {
				this.Visit(((ColumnPair)context).n(), op);
				this.Visit(((ColumnPair)context).k(), op);
				return;
			}
			
			// Nested statements are renamed first through the ChildRewriter, and their counters
			// are separate from this query's counter.
			ChildRewriter localVisitor = new ChildRewriter(this, ciq, op);
			context.Accept(localVisitor);
			
			Builder localQuery = (Builder)context;
			// A new select list is built in the original order. It is installed only if at least
			// one item was renamed, otherwise the query keeps its original list instance.
			ItemList<ColumnReference2> localNewSelect = new ItemList<ColumnReference2>();
			int localNumRenames = 0;

			using (ItemEnumerator<ColumnReference2> localSelections = localQuery.GetColumns().H())
			{
				while (localSelections.MoveNext())
				{
					ColumnReference2 localSelection = localSelections.Current;
					// Items for which IsNullable() is true are copied unchanged and do not advance
					// the counter.
					if (localSelection.IsNullable())
					{
						localNewSelect.Add(localSelection);
						continue;
					}
					// The counter advances only for renamed items. For the list [f(x), col, g(y)],
					// f(x) becomes c1, col is kept, and g(y) becomes c2.
					if (localSelection is NamedDerivedTable)
					{
						localNumRenames++;
						localNewSelect.Add(new NamedDerivedTable(localSelection.GetName(),
						                           "c" + localNumRenames,
						                           ((NamedDerivedTable)localSelection).I(), true,
						                           ((NamedDerivedTable)localSelection).n(), ((NamedDerivedTable)localSelection).d()));
					}
					else if (localSelection is Call)
					{
						// Function call
						localNumRenames++;
						// The rebuilt call keeps its name and its argument lists and gets only the
						// new alias.
						localNewSelect.Add(new Call(localSelection.GetName(),
						                           "c" + localNumRenames,
						                           ((Call)localSelection).I(),
						                           ((Call)localSelection).n()));
					}
					else
					{
						localNewSelect.Add(localSelection);
					}
				}
			}
			if (localNumRenames > 0)
			{
				localQuery.SetColumns(localNewSelect);
			}
		}
	} // class UnnamedColumnAliasVisitor	

	/// <summary>
	/// Merges range comparisons of one column against constants when the WHERE clause combines
	/// its conditions with a single logical operator, keeping the comparisons that decide the result.
	/// </summary>
	internal class RangeConditionMerger : RewriterBase {
		/// <summary>
		/// Marker passed to CompareValues when no column type is looked up; it makes the comparison
		/// infer a type from the two literal values.
		/// </summary>
		private const int UnknownColumnType = -99;

		/// <summary>
		/// Statement whose FROM table supplies the column metadata in GetColumnType. This can
		/// differ from the query being visited.
		/// </summary>
		private TableStatement statement;
		/// <summary>
		/// When false, column metadata is never read and every comparison infers its type from the
		/// literals.
		/// </summary>
		private bool useColumnTypes;

		/// <summary>
		/// Initializes a new instance of the <see cref="RangeConditionMerger" /> class.
		/// </summary>
		public RangeConditionMerger(RewriterBase otree, CacheList<System.Exception> errorLog, TableStatement statement)
			: this(otree, errorLog, statement, false) {
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="RangeConditionMerger" /> class.
		/// </summary>
		/// <param name="useColumnTypes">Whether values are compared by the type in the column metadata.</param>
		public RangeConditionMerger(RewriterBase otree, CacheList<System.Exception> errorLog, TableStatement statement, bool useColumnTypes)
			: base(otree, errorLog) {
			this.statement = statement;
			this.useColumnTypes = useColumnTypes;
		}

		/// <summary>
		/// Only JobHandle statements are rewritten; any other statement is ignored.
		/// </summary>
		public override void Visit(TableStatement context, VisitContext op)
		{
			if (!(context is JobHandle)) {
				return;
			}
			if (context is ColumnPair) {
				this.Visit(((ColumnPair)context).n(), op);
				this.Visit(((ColumnPair)context).k(), op);
				return;
			}

			Builder localQuery = (Builder)context;
			// Nested queries are merged first through the ChildRewriter, before this query's WHERE
			// clause is examined.
			ChildRewriter localVisitor = new ChildRewriter(this, ciq, op);
			localQuery.Accept(localVisitor);

			Condition localWhere = localQuery.GetForeignKey();
			// A missing WHERE clause or a single comparison has nothing to merge with.
			if (null == localWhere || localWhere is Binary)
			{
				return;
			}
			// AND is tried before OR. If neither uniform check succeeds, localKind keeps its
			// default value and the WHERE clause is left unchanged.
			ConditionKind localKind = default(ConditionKind);
			if (this.IsUniformCondition(localWhere, ConditionKind.AND))
			{
				localKind = ConditionKind.AND;
			}
			else if (this.IsUniformCondition(localWhere, ConditionKind.OR))
			{
				localKind = ConditionKind.OR;
			}
			if (localKind == default(ConditionKind))
			{
				return;
			}
			// Lower bounds are merged first. The upper-bound pass then reads the WHERE clause as
			// rebuilt by the first pass, with fresh match and operator lists, so each pass sees
			// only its own operators as candidates.
			CacheList<MatchedPredicate> localMatches = new CacheList<MatchedPredicate>();
			CacheList<ComparisonOperator> localOperators = new CacheList<ComparisonOperator>();
			localOperators.Add(ComparisonOperator.GreaterThan);
			localOperators.Add(ComparisonOperator.GreaterThanOrEqual);
			bool localChanged = false;
			if (this.CollectComparisons(localWhere, localOperators, new AscendingStrategy(), localMatches, localKind, op))
			{
				// The rebuilt condition contains every collected comparison, merged or not, in the
				// order they were collected, joined by the uniform operator.
				localWhere = BuildCondition(localMatches, localKind);
				localChanged = true;
			}
			localMatches.Clear();
			localOperators.Clear();
			localOperators.Add(ComparisonOperator.LessThan);
			localOperators.Add(ComparisonOperator.LessThanOrEqual);
			if (this.CollectComparisons(localWhere, localOperators, new DescendingStrategy(), localMatches, localKind, op))
			{
				localWhere = BuildCondition(localMatches, localKind);
				localChanged = true;
			}
			// The WHERE clause is replaced only if at least one pass merged something.
			if (localChanged)
			{
				localQuery.ApplyForeignKey(localWhere);
			}
		}

		/// <summary>
		/// Determines whether every conjunction in the condition uses the given operator.
		/// </summary>
		private bool IsUniformCondition(Condition condition, ConditionKind kind)
		{
			// A comparison leaf counts as uniform and any other leaf stops the merge; only the
			// connectives of Pair nodes are checked.
			if (condition is Pair)
			{
				// A Pair whose connective differs from kind makes the whole condition non-uniform.
				// For example, a AND (b OR c) fails the check for both AND and OR.
				Pair localPair = (Pair)condition;
				if (kind != localPair.k())
				{
					return false;
				}
				Expression localLeft = localPair.I();
				if (localLeft is Condition && !this.IsUniformCondition((Condition)localLeft, kind))
				{
					return false;
				}
				Expression localRight = localPair.n();
				if (localRight is Condition && !this.IsUniformCondition((Condition)localRight, kind))
				{
					return false;
				}
			}
			else if (!(condition is Binary))
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Collects the comparisons of the condition, dropping those made redundant by another
		/// comparison of the same column. Returns whether any comparison was merged.
		/// </summary>
		private bool CollectComparisons(Expression condition, CacheList<ComparisonOperator> operators,
		                                ComparisonStrategy strategy, CacheList<MatchedPredicate> matches,
		                                ConditionKind kind, VisitContext op)
		{
			// A comparison becomes a merge candidate only if its operator is in the current set,
			// its left side is a ColumnReference and its right side is a constant Literal. All
			// other comparisons are kept as non-candidates so BuildCondition can put them back.
			if (condition is Binary)
			{
				Binary localComparison = (Binary)condition;
				string localColumn = null;
				bool localAdd = true;
				bool localMerged = false;
				MatchedPredicate localCandidate = null;
				if (this.ContainsOperator(localComparison.V(), operators) && localComparison.s() is ColumnReference)
				{
					localColumn = ((ColumnReference)localComparison.s()).x();
					Expression localValue = localComparison.O();
					if (localValue is Literal && localValue.IsConstant())
					{
						localCandidate = new MatchedPredicate(localComparison, localColumn, true);
						// The scan runs from the newest match backwards and stops at the first
						// previous candidate on the same column and operator set that it can
						// decide on. So each comparison merges with at most one earlier one.
						for (int i = matches.Yq() - 1; i >= 0; i--)
						{
							MatchedPredicate localPrevious = matches.ai(i);
							if (!localPrevious.IsCandidate() || !Compare.sm(localColumn, localPrevious.GetColumnName())
							    || !this.ContainsOperator(localPrevious.GetPredicate().V(), operators))
							{
								continue;
							}
							// With AND, x > 5 followed by x >= 3 compares 3 with 5, and Accepts
							// returns false, so x >= 3 is dropped. With OR, the same pair returns
							// true, so x > 5 is removed and x >= 3 is kept.
							try
							{
								// GetColumnType is called inside the try, so metadata that is not
								// found is handled like an incomparable value: the scan moves on
								// to an earlier match.
								if (strategy.Accepts(localComparison, localPrevious.GetPredicate(),
								                     useColumnTypes ? this.GetColumnType(localColumn, op) : UnknownColumnType, kind))
								{
									matches.c(i);
								}
								else
								{
									localAdd = false;
								}
								localMerged = true;
							}
							catch (System.Exception)
							{
								continue;
							}
							break;
						}
					}
				}
				if (localAdd)
				{
					// A dropped comparison is not added. Any other comparison is appended, flagged
					// as a candidate or not.
					matches.Add(localCandidate != null ? localCandidate : new MatchedPredicate(localComparison, localColumn, false));
				}
				return localMerged;
			}
			// Both sides are always collected, left before right, so matches keeps the original
			// order of the comparisons.
			if (condition is Pair)
			{
				Pair localPair = (Pair)condition;
				bool localLeft = this.CollectComparisons(localPair.I(), operators, strategy, matches, kind, op);
				bool localRight = this.CollectComparisons(localPair.n(), operators, strategy, matches, kind, op);
				return localLeft || localRight;
			}
			// Any other expression is not added to matches, so BuildCondition does not put it
			// back.
			return false;
		}

		/// <summary>
		/// Looks up the type of a column of the statement's table in the column metadata.
		/// </summary>
		private int GetColumnType(string column, VisitContext op)
		{
			// The lookup uses the table set on statement, passing its d(), H() and V() to op.Pw.
			SqlTable localTable = statement.GetTable();
			Column[] localColumns = op.Pw(localTable.d(), localTable.H(), localTable.V());
			for (int i = 0; i < localColumns.Length; i++)
			{
				if (Compare.sm(column, localColumns[i].c()))
				{
					return localColumns[i].n();
				}
			}
			// The exception is caught in CollectComparisons, which then skips that merge.
			throw new ConnectorException("CombineCriteria", "The column meta is not found!");
		}

		private bool ContainsOperator(ComparisonOperator comparison, CacheList<ComparisonOperator> operators)
		{
			for (int i = 0; i < operators.Yq(); i++)
			{
				if (comparison == operators.ai(i))
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// The matches are combined in list order through TableHelper.L using the same kind, AND or
		/// OR.
		/// </summary>
		private Condition BuildCondition(CacheList<MatchedPredicate> matches, ConditionKind kind)
		{
			CacheList<Condition> localConditions = new CacheList<Condition>();
			for (int i = 0; i < matches.Yq(); i++)
			{
				localConditions.Add(matches.ai(i).GetPredicate());
			}
			return TableHelper.L(localConditions, kind);
		}

		/// <summary>
		/// One collected comparison with the column it tests. The candidate flag marks comparisons
		/// whose operator is in the current set and whose right side is a constant literal; only
		/// flagged ones are considered for merging.
		/// </summary>
		internal sealed class MatchedPredicate {
			private Binary predicate;
			private string columnName;
			private bool candidate;

			public MatchedPredicate(Binary predicate, string columnName, bool candidate) {
				this.predicate = predicate;
				this.columnName = columnName;
				this.candidate = candidate;
			}

			public Binary GetPredicate() {
				return predicate;
			}

			public string GetColumnName() {
				return columnName;
			}

			public bool IsCandidate() {
				return candidate;
			}
		}

		/// <summary>
		/// Decides which of two comparisons of the same column is kept.
		/// </summary>
		internal abstract class ComparisonStrategy {
			/// <summary>
			/// Returns true when the current comparison replaces the previous one, false when the
			/// current comparison is dropped.
			/// </summary>
			public abstract bool Accepts(Binary current, Binary previous, int columnType, ConditionKind kind);

			/// <summary>
			/// Both literals of kind Number give 7. Both of kind Date give 6. Two texts that both
			/// pass Compare.Ot give 7, and two texts that both parse with Clock.d give 6. Anything
			/// else throws.
			/// </summary>
			private int InferColumnType(ConstantInfo left, ConstantInfo right) {
				LiteralKind localLeftKind = left.x();
				LiteralKind localRightKind = right.x();
				if (localLeftKind == LiteralKind.Number && localRightKind == LiteralKind.Number) {
					return 7;
				}
				if (localLeftKind == LiteralKind.Date && localRightKind == LiteralKind.Date) {
					return 6;
				}
				string localLeftText = left.d((string)null);
				string localRightText = right.d((string)null);
				if (Compare.Ot(localLeftText, true) && Compare.Ot(localRightText, true)) {
					return 7;
				}
				try {
					Clock.d(localLeftText);
					Clock.d(localRightText);
					return 6;
				}
				catch (System.Exception) {
					throw new ConnectorException("Compare", "The value can't be compared!");
				}
			}

			/// <summary>
			/// Returns the sign of left minus right as an int. Both sides must be constant non-NULL
			/// literals, otherwise it throws, and CollectComparisons then skips the merge.
			/// </summary>
			protected int CompareValues(Expression left, Expression right, int columnType) {
				if (!(left is Literal && right is Literal)) {
					throw new ConnectorException("Compare", "Not a SqlValueExpresion!");
				}
				Literal localLeft = (Literal)left;
				Literal localRight = (Literal)right;
				if (!(localLeft.IsConstant() && localRight.IsConstant())) {
					throw new ConnectorException("Compare", "The value can't be evaluated!");
				}
				ConstantInfo localLeftValue = localLeft.GetDataType();
				ConstantInfo localRightValue = localRight.GetDataType();
				if (localLeftValue.x() == LiteralKind.Null || localRightValue.x() == LiteralKind.Null) {
					throw new ConnectorException("Compare", "NULL value can't be evaluated!");
				}
				if (columnType == UnknownColumnType) {
					columnType = InferColumnType(localLeftValue, localRightValue);
				}
				// Each supported type code reads both values through the same ConstantInfo
				// accessor and compares them. Code 7 compares the texts after Compare.sw converts
				// them with a decimal argument, and codes 6, 5 and 17 compare Clock values with
				// Sd.
				if (columnType == 11 || columnType == 10) {
					return ((System.IComparable)localLeftValue.V(0)).CompareTo(localRightValue.V(0));
				}
				if (columnType == 8) {
					return ((System.IComparable)localLeftValue.A(0d)).CompareTo(localRightValue.A(0d));
				}
				if (columnType == 15) {
					return ((System.IComparable)localLeftValue.c(0f)).CompareTo(localRightValue.c(0f));
				}
				if (columnType == 7) {
					System.IComparable localLeftNumber = (System.IComparable)Compare.sw(localLeftValue.d((string)null), new decimal(0));
					System.IComparable localRightNumber = (System.IComparable)Compare.sw(localRightValue.d((string)null), new decimal(0));
					return localLeftNumber.CompareTo(localRightNumber);
				}
				if (columnType == 6 || columnType == 5 || columnType == 17) {
					Clock localLeftDate = localLeftValue.H((Clock)null);
					Clock localRightDate = localRightValue.H((Clock)null);
					return localLeftDate.Sd(localRightDate);
				}
				// Any other column type code is rejected, so comparisons on such columns are never
				// merged.
				throw new ConnectorException("Compare", "Not Supported!");
			}
		}

		/// <summary>
		/// Strategy for lower bounds (greater than, greater than or equal).
		/// </summary>
		internal sealed class AscendingStrategy : ComparisonStrategy {
			/// <summary>
			/// With AND, the larger lower bound wins, and on equal values &gt; replaces &gt;=. With
			/// OR, the smaller bound wins, and on equal values &gt;= replaces &gt;. For example,
			/// with AND, x &gt;= 5 followed by x &gt; 5 keeps x &gt; 5.
			/// </summary>
			public override bool Accepts(Binary current, Binary previous, int columnType, ConditionKind kind) {
				int localOrder = CompareValues(current.O(), previous.O(), columnType);
				if (kind == ConditionKind.AND) {
					if (localOrder > 0) {
						return true;
					}
					if (localOrder == 0) {
						return current.V() == ComparisonOperator.GreaterThan && previous.V() == ComparisonOperator.GreaterThanOrEqual;
					}
					return false;
				}
				if (kind == ConditionKind.OR) {
					if (localOrder > 0) {
						return false;
					}
					if (localOrder == 0) {
						return current.V() == ComparisonOperator.GreaterThanOrEqual && previous.V() == ComparisonOperator.GreaterThan;
					}
					return true;
				}
				throw new ConnectorException("Compare", "Not Supported!");
			}
		}

		/// <summary>
		/// Strategy for upper bounds (less than, less than or equal).
		/// </summary>
		internal sealed class DescendingStrategy : ComparisonStrategy {
			/// <summary>
			/// Mirror of the lower-bound rule. With AND, x &lt; 5 followed by x &lt; 3 gives an
			/// order below zero, so x &lt; 3 replaces x &lt; 5; on equal values &lt; replaces
			/// &lt;=. With OR, the larger bound wins, and on equal values &lt;= replaces &lt;.
			/// </summary>
			public override bool Accepts(Binary current, Binary previous, int columnType, ConditionKind kind) {
				int localOrder = CompareValues(current.O(), previous.O(), columnType);
				if (kind == ConditionKind.AND) {
					if (localOrder > 0) {
						return false;
					}
					if (localOrder == 0) {
						return current.V() == ComparisonOperator.LessThan && previous.V() == ComparisonOperator.LessThanOrEqual;
					}
					return true;
				}
				if (kind == ConditionKind.OR) {
					if (localOrder > 0) {
						return true;
					}
					if (localOrder == 0) {
						return current.V() == ComparisonOperator.LessThanOrEqual && previous.V() == ComparisonOperator.LessThan;
					}
					return false;
				}
				throw new ConnectorException("Compare", "Not Supported!");
			}
		}
	} // class RangeConditionMerger
	
	/// <summary>
	/// Drops the DISTINCT list of a query when every distinct item is a named item or a column
	/// reference that matches a named selection of the query or of its derived source.
	/// </summary>
    internal class ProjectionSimplifier : RewriterBase {
		/// <summary>
		/// Initializes a new instance of the <see cref="ProjectionSimplifier" /> class.
		/// </summary>
		public ProjectionSimplifier(RewriterBase otree, CacheList<System.Exception> errorLog) : base(otree, errorLog)
		{
		}

		/// <summary>
		/// Only JobHandle statements are rewritten; any other statement is ignored.
		/// </summary>
		public override void Visit(TableStatement context, VisitContext op)
		{
			if (!(context is JobHandle)) {
				return;
			}
			if (context is ColumnPair) {
				this.Visit(((ColumnPair)context).n(), op);
				this.Visit(((ColumnPair)context).k(), op);
				return;
			}
			
			Builder localQuery = (Builder)context;
			// Nested queries are simplified first through the ChildRewriter, before this query's
			// DISTINCT list is checked.
			ChildRewriter localVisitor = new ChildRewriter(this, ciq, op);
			localQuery.Accept(localVisitor);
			
			ItemList<Expression> localDistinctObjects = localQuery.fo();
			
			if (null == localDistinctObjects || (0 == localDistinctObjects.V()))
			{
				return;
			}
			// A single item that is neither a NamedItem nor a matching ColumnReference returns
			// early and keeps the whole DISTINCT list.
			for (int localIndex = 0; localIndex < localDistinctObjects.V(); localIndex++)
			{
				Expression localDistinctObj = localDistinctObjects.d(localIndex);
				if (localDistinctObj is NamedItem)
				{
					continue;
				}
				if (!(localDistinctObj is ColumnReference))
				{
					return;
				}
				if (SwapTableReferences((ColumnReference) localDistinctObj, localQuery))
				{
					continue;
				}
				return;
			}
			// Reached only when every item passed the checks; the DISTINCT list is then replaced
			// with an empty one.
			localQuery.y(new ItemList<Expression>(), false);
		}

		/// <summary>
		/// Determines whether the column reference matches a named selection of the query,
		/// or of its derived table source.
		/// </summary>
		private bool SwapTableReferences(ColumnReference exp, JobHandle sq)
		{
			// A match is a NamedItem in the select list whose alias Compare.sm finds equal to the
			// reference's W().
			ItemList<ColumnReference2> selectClause = sq.GetColumns();
			for (int i = 0; i < selectClause.V(); i++) {
				ColumnReference2 obj = selectClause.d(i);
				if (!(obj is NamedItem)) {
					continue;
				}
				if (!Compare.sm(exp.W(), obj.GetAlias())) {
					continue;
				}
				return true;
			}
			// If nothing matches and SH() is true for the FROM table, the search repeats in the
			// select list of its F() query; otherwise the reference does not match.
			SqlTable fromClause = sq.GetTable();
			return (fromClause.SH())
			       ? SwapTableReferences(exp, fromClause.F())
			       : false;
		}
    } // class ProjectionSimplifier


	/// <summary>
	/// Flattens nested concatenations in the select clause into single CONCAT calls.
	/// </summary>
	internal sealed class ConcatFlatteningVisitor : RewriterBase {
		/// <summary>
		/// One flattener instance is shared across all select items; it holds no per-item state.
		/// </summary>
		private readonly ConcatFlattener flattener = new ConcatFlattener();
		/// <summary>
		/// Initializes a new instance of the <see cref="ConcatFlatteningVisitor" /> class.
		/// </summary>
		public ConcatFlatteningVisitor(RewriterBase otree, CacheList<System.Exception> errorLog)
			: base(otree, errorLog) {
		}

		/// <summary>
		/// Unlike the other visitors, no ChildRewriter is used, so only the select list of this
		/// query, or of each side of a ColumnPair, is flattened.
		/// </summary>
		public override void Visit(TableStatement context, VisitContext op) {
			if (!(context is JobHandle))	{
				return;
			}
			if (context is ColumnPair) {
				this.Visit(((ColumnPair)context).n(), op);
				this.Visit(((ColumnPair)context).k(), op);
				return;
			}

			ItemList<ColumnReference2> columns = context.GetColumns();
			for (int i = 0; i < columns.V(); i++)
			{
				ColumnReference2 sel = context.GetColumns().d(i);
                // Each item is passed through ExpressionRewriter with the flattener, and the list
                // entry is replaced only if a different instance comes back.
                ColumnReference2 qualifiedSel = (ColumnReference2)ExpressionRewriter.RewriteExpression(sel, null, this.flattener);
                if (qualifiedSel != sel)
                {
                    columns.t(i, qualifiedSel);
                }
            }
			context.SetColumns(columns);
		}
	}



	internal sealed class ConcatFlattener : BaseMapper {
		/// <summary>
		/// Determines whether the expression is a chain of concatenations.
		/// </summary>
		public bool IsFlatConcat(Expression a, Expression b) {
			// The second argument is not used; the check passes no list, so no operands are
			// collected.
			bool c = CollectOperands(a, null);
			return c;
		}

		/// <summary>
		/// Determines whether the expression is a chain of concatenations and, if a list is
		/// given, adds the operands of the chain to it.
		/// </summary>
		private bool CollectOperands(Expression a, ItemList<Expression> b) {
			// Only a Join, or an Aliased wrapper around one, can start a chain, and every Join in
			// it must use the Concat operator.
			Join localBinOp2 = null;
			bool localResult, t;

			if (a is Aliased && ((Aliased)a).GetChild() is Join) {
				localBinOp2 = (Join)((Aliased)a).GetChild();
			}
			else if (a is Join) {
				localBinOp2 = (Join)a;
			} else {
				return false;
			}

			if (localBinOp2.d() != BinaryOperator2.Concat) {
				return false;
			}
			t = true;          
			// The left operand V() is handled before the right operand A(), so operands are added
			// in source order: (a || b) || c yields [a, b, c]. A nested Join that is not Concat
			// makes the whole chain fail, though operands may already have been added.
			if (localBinOp2.V() is Join) {
				t = CollectOperands(localBinOp2.V(), b);
			}
			else {
				if (b != null) {
					b.Add(localBinOp2.V());
				}
			}
			localResult = true;
			if (localBinOp2.A() is Join) {
				localResult = CollectOperands(localBinOp2.A(), b);
			}
			else {
				if (b != null) {
					b.Add(localBinOp2.A());
				}
			}
			return !t ? false : localResult;
		}

		/// <summary>
		/// Replaces a chain of concatenations with a single CONCAT call over its operands.
		/// </summary>
		public Expression Flatten(Expression a, Expression b) {
			ColumnReference2 localSel;
			Join localQuery;
			Expression localResult;
			ItemList<Expression> localUnions;

			// For an aliased item, the wrapped Join is flattened. If it was not a concat chain,
			// the original aliased item is returned.
			if (a is Aliased) {
				localSel = (ColumnReference2)a;
				localQuery = (Join)localSel.GetChild();
				localResult = Flatten(localQuery, localSel);
				if (localResult == localQuery) {
					return localSel;
				}
				// When IsNullable() is true and the result is a call, the call is rebuilt with the
				// item's alias.
				if (localSel.IsNullable() && localResult is Call) {
					return new Call(((ColumnReference2)(Call)localResult).GetName(),
					               localSel.GetAlias(), ((Call)localResult).I());
				}
				return localResult;
			}
			else {
				// Each collected operand is itself rewritten with this mapper, so concatenations
				// nested inside operands are flattened too. For example, a || b || c becomes
				// CONCAT(a, b, c).
				localUnions = new ItemList<Expression>();
				if (CollectOperands(a, localUnions)) {
					for (int i = 0; i < localUnions.V(); i++) {
						Expression curr = localUnions.d(i);
						localResult = ExpressionRewriter.RewriteExpression(curr, a, this);
						if (localResult != curr) {
							localUnions.t(i, localResult);
						}
					}
					return new Call("CONCAT", localUnions);
				}
				// Expressions that are not concat chains come back as the same instance, which
				// callers use to detect no change.
				return a;
			}
		}
	}


	/// <summary>
	/// Rewrites COUNT(DISTINCT ...) selections as COUNT_DISTINCT calls.
	/// </summary>
	internal sealed class CountDistinctRewriter : RewriterBase {
		/// <summary>
		/// Initializes a new instance of the <see cref="CountDistinctRewriter" /> class.
		/// </summary>
		public CountDistinctRewriter(RewriterBase otree, CacheList<System.Exception> errorLog)
			: base(otree, errorLog) {
		}

		/// <summary>
		/// Only JobHandle statements are rewritten; any other statement is ignored.
		/// </summary>
		public override void Visit(TableStatement context, VisitContext op) {
			if (!(context is JobHandle))	{
				return;
			}
			if (context is ColumnPair) {
				this.Visit(((ColumnPair)context).n(), op);
				this.Visit(((ColumnPair)context).k(), op);
				return;
			}

			Builder localQuery = (Builder)context;
			// Nested queries are rewritten first through the ChildRewriter, before this query's
			// select list is checked.
			ChildRewriter localVisitor = new ChildRewriter(this, ciq, op);
			localQuery.Accept(localVisitor);

			// The select list is rewritten only when QueryShapeChecks.ContainsUnsupportedItem
			// reports true for it.
			if (!QueryShapeChecks.ContainsUnsupportedItem(localQuery.GetColumns()))
			{
				return;
			}
			for (int i = 0; i < localQuery.GetColumns().V(); i++)
			{
				ColumnReference2 localSelection = localQuery.GetColumns().d(i);
				// Only a COUNT call whose first argument is a call named DISTINCT is replaced. For
				// example, COUNT(DISTINCT(x)) AS n becomes COUNT_DISTINCT(x) AS n, keeping the
				// COUNT alias and the DISTINCT arguments.
				if (!(localSelection is Call) || !Compare.sm("COUNT", localSelection.GetName()))
				{
					continue;
				}
				Call localCount = (Call)localSelection;
				Expression localArgument = localCount.I().d(0);
				if (!(localArgument is Call))
				{
					continue;
				}
				Call localDistinct = (Call)localArgument;
				if (Compare.sm("DISTINCT", ((ColumnReference2)localDistinct).GetName()))
				{
					Call localCountDistinct = new Call("COUNT_DISTINCT", localCount.GetAlias(), localDistinct.I());
					localQuery.GetColumns().t(i, localCountDistinct);
				}
			}
		}
	}


	/// <summary>
	/// When every join of the query is of the same kind, moves the non-trivial join conditions
	/// of the FROM clause into the WHERE clause and rewrites the select list against the
	/// source table.
	/// </summary>
	internal sealed class DerivedTableLifter : RewriterBase {
		/// <summary>
		/// Mapper shared across visits; each visit sets its source table before rewriting the
		/// select list.
		/// </summary>
		private ColumnSubstituter substituter = new ColumnSubstituter();

		public DerivedTableLifter(RewriterBase otree, CacheList<System.Exception> errorLog)
			: base(otree, errorLog) {
		}

		/// <summary>
		/// Only JobHandle statements are rewritten; any other statement is ignored.
		/// </summary>
		public override void Visit(TableStatement context, VisitContext op) {
			if (!(context is JobHandle))	{
				return;
			}
			if (context is ColumnPair) {
				this.Visit(((ColumnPair)context).n(), op);
				this.Visit(((ColumnPair)context).k(), op);
				return;
			}

			// Nested queries are lifted first through the ChildRewriter, before this query's FROM
			// clause is examined.
			ChildRewriter localVisitor = new ChildRewriter(this, ciq, op);
			context.Accept(localVisitor);

			Builder localQuery = (Builder)context;
			ItemList<ColumnReference2> localSelect = localQuery.GetColumns();
			Condition localWhere = localQuery.GetForeignKey();
			SqlTable localFromClause = localQuery.GetTable();
			if (null == localFromClause)
			{
				return;
			}
			// Every join returned by fD() must be Inner; a null list counts as passing. A single
			// join of another kind leaves the query unchanged.
			ItemList<SqlJoin> localJoins = localQuery.fD();
			bool localJoinsRight = true;
			if (localJoins != null)
			{
				using (ItemEnumerator<SqlJoin> localJoinEnumerator = localJoins.H())
				{
					while (localJoinEnumerator.MoveNext())
					{
						if (localJoinEnumerator.Current.d() != JoinKind.Inner)
						{
							localJoinsRight = false;
							break;
						}
					}
				}
			}
			if (!localJoinsRight)
			{
				return;
			}
			// When QueryShapeChecks.HasOnlyTableSources reports true for the FROM clause's join
			// chain, the query is left unchanged.
			if (QueryShapeChecks.HasOnlyTableSources(localFromClause.c()))
			{
				return;
			}
			// One-element arrays act as in/out parameters for the FROM clause and the WHERE
			// condition.
			SqlTable[] localFroms = {
				localFromClause
			};
			Condition[] localFilters = {
				localWhere
			};
			SwapHiddenSubqueries(localFroms, localFilters);
    		
			// The select list is rewritten against a table built only from the FROM clause's
			// alias, which is passed to the substituter before any item is mapped.
			string localNewId = localFromClause.A();
            SqlTable localNewFrom = SqlTable.W(localNewId).k();
            substituter.WithSourceTable(localNewFrom);
			for (int i = 0; i < localSelect.V(); i++)
			{
				ColumnReference2 localCurCol = localSelect.d(i);
				ColumnReference2 localNewTarget = (ColumnReference2)ExpressionRewriter.RewriteExpression(localCurCol, null, substituter);
				if (localNewTarget != localCurCol)
				{
					localSelect.t(i, localNewTarget);
				}
			}
			// The FROM clause and WHERE condition produced by SwapHiddenSubqueries are written
			// back together, so the conditions moved out of joins show up in the WHERE clause.
			localQuery.SetColumns(localSelect);
			localQuery.ApplyForeignKey(localFilters[0]);
			localQuery.SetTable(localFroms[0]);
		}


		/// <summary>
		/// Walks the join chain from the first table and rebuilds each join, moving non-trivial
		/// join conditions into where[0]. where[0] is cleared first, so it collects only the moved
		/// conditions until the original WHERE is put back at the end.
		/// </summary>
		private static void SwapHiddenSubqueries(SqlTable[] cte, Condition[] where) {
			SqlTable currentFrom = cte[0];
			SqlTable newFrom = cte[0];
			Condition currentWhere = where[0];
			where[0] = null;

			SqlTable fromExpr = currentFrom;
			TrackedList<SqlTable> localStack = new TrackedList<SqlTable>();

			for(SqlJoin curJoin = fromExpr.c(); null != curJoin; curJoin = fromExpr.c()) {
				Condition joinCond = curJoin.A();
				// The condition overload is called only when IsTrivialCondition returns false for
				// the join condition; the join is then rebuilt with what is left of its condition,
				// which may be null.
				bool joinCondNonEmpty = ExpressionRewriter.IsTrivialCondition(joinCond);
				if (!joinCondNonEmpty) {
					Condition[] where2 = {
						joinCond
					};
					SwapHiddenSubqueries(where2, where);
					curJoin = new SqlJoin(curJoin.d(), curJoin.V(), where2[0],
					                  curJoin.c(), curJoin.n());
				}
				// Each table is copied with the rebuilt join and pushed on the stack; the walk
				// then continues with the table on the right of that join.
				fromExpr = SqlTable.k(fromExpr.d(), fromExpr.H(), fromExpr.V()).W(fromExpr.A()).A(
					curJoin).V(fromExpr.n()).F(fromExpr.F()).b(fromExpr.y()).x(
						fromExpr.z()).z(fromExpr.Sd()).k();
				localStack.Add(fromExpr);
				fromExpr = curJoin.V();
			}
			// The chain is rebuilt from the back. For A join B join C, the stack holds A' and B',
			// where B' already joins C. A' is rebuilt so its join points at B', and the result
			// becomes the new FROM clause.
			if (localStack.s() > 0) {
				newFrom = localStack.y(localStack.s() - 1);
				for(int i = localStack.s() - 1; i >= 1; i--) {
					SqlTable righ = newFrom;
					SqlTable lef = localStack.y(i - 1);
					SqlJoin ldto = lef.c();
					lef = SqlTable.k(lef.d(), lef.H(), lef.V()).W(lef.A()).A(
						new SqlJoin(ldto.d(), righ, ldto.A(), ldto.c(), ldto.n())).V(
							lef.n()).F(lef.F()).b(lef.y()).x(lef.z()).z(
								lef.Sd()).k();
					newFrom = lef;     
				}
			}
			cte[0] = newFrom;
			// The original WHERE condition comes first, ANDed with the moved conditions; if
			// nothing was moved it is restored as it was.
			if (null != currentWhere) {
				if (null != where[0]) {
					where[0] = new Pair(currentWhere, ConditionKind.AND, where[0]);
				}
				else {
					where[0] = currentWhere;
				}
			}
		}

		/// <summary>
		/// Moves the non-trivial comparisons of a join condition into the WHERE condition,
		/// leaving the rest of the join condition in place.
		/// </summary>
		private static void SwapHiddenSubqueries(Condition[] a, Condition[] b) {
			// a[0] is a join condition and b[0] the WHERE condition collected so far. On return,
			// a[0] holds what stays in the join (possibly null) and b[0] holds the extended WHERE.
			Condition localCondExp = a[0], localNewCondExp = a[0];
			Condition localWhereExp = b[0],
				localNewWhereExp = b[0];
			// Each non-trivial side of a Pair is handled recursively. The remaining sides are
			// recombined with the Pair's own connective, or a single side or null is kept if the
			// other was moved out.
			if (localCondExp is Pair) {
				Pair conj = (Pair)a[0];
				Condition left = (Condition)conj.I();
				Condition[] localDbcArray = { left };
				Condition[] newLefts = localDbcArray;
				bool doneLeft = false, doneRight = false;

				if (!ExpressionRewriter.IsTrivialCondition(left)) {
					SwapHiddenSubqueries(newLefts, b);
					doneLeft = true;
				}
				Condition right = (Condition)conj.n();
				Condition[] localDbcArray1 = { right };
				Condition[] newRights = localDbcArray1;
								
				if (!ExpressionRewriter.IsTrivialCondition(right)) {
					SwapHiddenSubqueries(newRights, b);
					doneRight = true;
				}
				if (doneLeft || doneRight) {
					if (null != newLefts[0] && null != newRights[0]) {
						newLefts[0] = new Pair(newLefts[0], conj.k(), newRights[0]);
					}
					else if (null != newLefts[0]) {
						newLefts[0] = newLefts[0];
					}
					else if (null != newRights[0]) {
						newLefts[0] = newRights[0];
					}
					else {
						newLefts[0] = null;
					}
					localNewCondExp = newLefts[0];
					localNewWhereExp = b[0];
				}
			}
			else if (localCondExp is Binary) {
				Binary cond = (Binary) localCondExp;
				// A non-trivial comparison is removed from the join and ANDed after the WHERE
				// collected so far, or becomes the WHERE if none exists yet; a trivial comparison
				// stays in the join.
				if (!ExpressionRewriter.IsTrivialCondition(cond)) {
					localNewCondExp = null;
					if (null != localNewWhereExp) {
						localNewWhereExp = new Pair(localWhereExp, ConditionKind.AND, cond);
					}
					else {
						localNewWhereExp = cond;
					}
				}
			}
			a[0] = localNewCondExp;
			b[0] = localNewWhereExp;
		}

	}
}
