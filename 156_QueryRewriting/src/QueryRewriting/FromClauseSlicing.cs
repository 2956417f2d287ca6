/*
 * Splits a wide SELECT into several narrower nested queries joined back on key columns, and
 * separately splits a date range condition into fixed-size steps. A CountedComposite with a single
 * SelectNode child carries the slicing arguments to SlicingRewriter. Its RewriteSlicedQuery has a
 * subclass read those arguments and partition the select list into column groups. It then builds
 * one nested query per group and inner-joins the groups on key references. FixedSizeSlicer cuts
 * the list into chunks of a maximum size, while GroupSlicer groups the columns of one table by
 * name lists. SlicerFactory chooses DateRangeSlicer or NoSlicer by a type code.
 */
using System;

using System.Collections.Generic;

#pragma warning disable 1591

namespace QueryRewriting {
	internal class ForwardingRewriter:QueryRewriter
	{
		public ForwardingRewriter(QueryPlanner ctx) : base(ctx) {}
	}

	internal class CopyingRewriter:QueryRewriter
	{
		public CopyingRewriter(QueryPlanner ctx) : base(ctx) {}
	}

	// base condition splitting rule
	internal abstract class CompositeNode:ColumnSetNode {
		/// <summary>
		/// Children are kept in insertion order; VisitChildren and every Clone walk them in that
		/// order.
		/// </summary>
		private ResultList<ColumnSetNode> rules = new ResultList<ColumnSetNode>();
		
		/// <summary>
		/// Passes null to the base constructor; subclasses add only their own arguments.
		/// </summary>
		protected CompositeNode():base(null) {}

        public void AddChild(ColumnSetNode rule)
		{
			rules.Add(rule);
		}

        public ResultList<ColumnSetNode> GetChildren()
		{
			ResultList<ColumnSetNode> result = rules; 
			return result;
		}
		/// <summary>
		/// Composites carry no hints: ApplyHints ignores its argument and GetHints returns a new
		/// empty list on each call.
		/// </summary>
		public override void ApplyHints(ExpressionList<OrderItem> DsOfCases)
        {}

        public override ExpressionList<OrderItem> GetHints()
		{
			ExpressionList<OrderItem> item_1 = new ExpressionList<OrderItem>();
			ExpressionList<OrderItem> DsOfCases = item_1;
			return DsOfCases;
		}

		/// <summary>
		/// Calls VisitChildren on each child in order, so the visitor reaches descendants through
		/// each child's own walk.
		/// </summary>
		override public void VisitChildren(IVisitor cm)
		{
			using (RowEnumerator<ColumnSetNode> it = rules.c()) {
				while (it.MoveNext()) {
					ColumnSetNode rule = it.Current;
					rule.VisitChildren(cm);
				}
			}
			return;
		}
	}

	// base condition splitting rule
	internal class PlainComposite:CompositeNode {

		/// <summary>
		/// Deep-copies by cloning every child into a new composite, then calls iz with this node on
		/// the copy before returning it.
		/// </summary>
		override public Object Clone()
		{
			PlainComposite oRule = new PlainComposite();

			// clone compound rule
			using (RowEnumerator<ColumnSetNode> it = GetChildren().c()) {
				while (it.MoveNext()) {
					ColumnSetNode rule = it.Current;
					oRule.AddChild((ColumnSetNode)rule.Clone());
				}
			}
			
			oRule.iz(this);

			Object result = oRule;
			return result;
		}
	}

	// Condition splitting rule is the main part of the slicing
	internal class CountedComposite:CompositeNode 
	{
		/// <summary>
		/// Fixed at construction; FixedSizeSlicer reads it as the maximum number of columns per
		/// group.
		/// </summary>
		int count;
		
		public CountedComposite(int num1)
		{
			this.count = num1;
		}

		/// <summary>
		/// Same deep copy as PlainComposite, carrying the count over to the new node.
		/// </summary>
		override public Object Clone()
		{
			CountedComposite oRule = new CountedComposite(count);

			// clone compound rule
			using (RowEnumerator<ColumnSetNode> it = GetChildren().c()) {
				while (it.MoveNext()) {
					ColumnSetNode rule = it.Current;
					oRule.AddChild((ColumnSetNode)rule.Clone());
				}
			}
			
			oRule.iz(this);

			Object result = oRule;
			return result;
		}

		public int GetCount()
		{
			int result = count;
			return result;
		}
	}

    /// <summary>
    /// Condition slicing rule with explicit ranges.
    /// </summary>
    internal class SliceComposite : CountedComposite
    {
        /// <summary>
        /// Each inner array is a list of column names that GroupSlicer turns into one slice group.
        /// </summary>
        private String[][] ranges;
        readonly private SelectQuery dateForSpec;
        /// <summary>
        /// Passes a count of 1; GroupSlicer reads only the ranges and the slice table, never the
        /// count.
        /// </summary>
        public SliceComposite(String[][] ranges, SelectQuery dateForSpec)
            : base(1)
        {
            this.ranges = ranges;
            this.dateForSpec = dateForSpec;
        }

        public override Object Clone()
        {
            // The clone shares the same ranges array and table reference; only the children are
            // cloned.
            SliceComposite oRule = new SliceComposite(this.ranges, dateForSpec);
            using (RowEnumerator<ColumnSetNode> it = GetChildren().c())
            {
                while (it.MoveNext())
                {
                    ColumnSetNode rule = it.Current;
                    oRule.AddChild((ColumnSetNode)rule.Clone());
                }
            }

            oRule.iz(this);

            Object result = oRule;
            return result;
        }

        public SelectQuery GetSliceColumn()
        {
            SelectQuery result = dateForSpec;
            return result;
        }

        public String[][] GetSliceKeys()
        {
            String[][] result = this.ranges;
            return result;
        }
    }
	// Condition splitting rule
	internal abstract class SlicingRewriter:global::QueryRewriter {
        private QueryPlanner ctx;

        /// <summary>
        /// Called once per rewrite, before BuildSliceGroups, to load the subclass's parameters from
        /// the composite.
        /// </summary>
        protected abstract void ReadSliceArgs(CountedComposite rule);
        /// <summary>
        /// Implementations must fill condGroups and subqAliases in step, because entry i of
        /// subqAliases names the nested query built from entry i of condGroups.
        /// </summary>
        protected abstract void BuildSliceGroups(SelectNode dataset, ResultList<ExpressionList<Expression2>> condGroups,
            ResultList<String> subqAliases);

		public SlicingRewriter(IStateNode inputRule, IQueryBuilder ext, QueryPlanner ctx):base(inputRule, ext) {
			this.ctx = ctx;
		}
			
		/// <summary>
		/// Appends the group index to a unique name built from the VST_ prefix, so a different
		/// index gives a different alias within one rewrite.
		/// </summary>
		protected String GetSliceAlias(int num)
		{
			String result = StatementHandler.CreateUniqueName("VST_") + num;
			return result;
		}

        /// <summary>
        /// Adds a reference for every key column of an internal table, then recurses into the query
        /// reached from its WHERE and into its parent, so nested sources contribute their keys too.
        /// An internal table with no key column raises an error, because the slices could not be
        /// matched to each other without one.
        /// </summary>
        private void CollectPrimaryKeys(SelectQuery tblRef, ExpressionList<Expression2> condGroup)
        {
            if (StringUtil.IsInternalTable(tblRef))
            {
                // Key metadata is looked up in the planner settings by catalog, schema and name;
                // only columns whose SS() is true are added.
                ColumnInfo2[] pks = this.ctx.GetSettings().nn(tblRef.GetCatalog(), tblRef.GetSchema(), tblRef.GetName());
                Boolean foundPK = false;
                foreach (ColumnInfo2 pk in pks)
                {
                    if (pk.SS())
                    {
                        condGroup.Add(new ColumnReference(tblRef, pk.J()));
                        foundPK = true;
                    }
                }

                if (!foundPK)
                {
                    throw ExceptionConverter.WrapRecord(new EvdeFen.Sql.ErrorRecord("Primary key not found in '" + tblRef.GetName() + "' in order to calculate a self-join query."));
                }
            }

            if (tblRef.HasWhere())
            {
                CollectPrimaryKeys(tblRef.GetWhere().V(), condGroup);
            }

            if (tblRef.HasParent())
            {
                CollectPrimaryKeys(tblRef.GetParent(), condGroup);
            }
        }

        /// <summary>
        /// Appends the keys of every table to condGroup and returns that same list.
        /// </summary>
        private ExpressionList<Expression2> CollectAllPrimaryKeys(ExpressionList<SelectQuery> DsOfTables, ExpressionList<Expression2> condGroup)
        {
            using (ListEnumerator<SelectQuery> itTbl = DsOfTables.c())
            {
                while (itTbl.MoveNext())
                {
                    SelectQuery tblRef = itTbl.Current;
                    CollectPrimaryKeys(tblRef, condGroup);
                }
            }

            ExpressionList<Expression2> result = condGroup;
            return result;
        }

        /// <summary>
        /// For each key column in MDs, returns a reference to that key inside the nested query
        /// aliased subqAlias, in MDs order. The join loop in RewriteSlicedQuery pairs two such
        /// lists by position, so this order matters. It also makes sure workCondGroup selects the
        /// key. It looks for a column reference with the same name and either equal table aliases
        /// or no table on both sides. If none is found, it adds one, named after the key when
        /// foundAllPk is true. Otherwise the new column gets a fresh VSPK unique name and is also
        /// appended to pkCondGroup.
        /// </summary>
        private ExpressionList<Expression2> BuildKeyReferences(ExpressionList<Expression2> MDs, String subqAlias, ExpressionList<Expression2> workCondGroup, ExpressionList<Expression2> pkCondGroup, Boolean foundAllPk)
        {
            //cache for table aliases
            PropertyDictionary<SelectQuery, SelectQuery> tableCache = new PropertyDictionary<SelectQuery, SelectQuery>();
            ExpressionList<Expression2> items = new ExpressionList<Expression2>();

            using (ListEnumerator<Expression2> itCol = MDs.c()) {
                while (itCol.MoveNext()) {
                    Expression2 qCol = itCol.Current;
                    SelectQuery tbl = qCol.TB();

                    // hash for table aliases
                    SelectQuery sTbl = tableCache.Y(tbl);
                    // One table builder is created per distinct source table and reused for its
                    // later keys.
                    if (sTbl == null) {
                        sTbl = SelectQuery.StartBuilder(subqAlias).S();
                        tableCache.W(tbl, sTbl);
                    }

                    // find pk column
                    Expression2 pk = null;
                    using (ListEnumerator<Expression2> it = workCondGroup.c()) {
                        while (it.MoveNext()) {
                            Expression2 qcol = it.Current;
                            if (!(qcol is ColumnReference)) {
                                continue;
                            }
                            if (!StringUtil.NamesEqual(qcol.F(), qCol.F())) {
                                continue;
                            }
                            // check if table names match or 
                            // both of them are empty
                            SelectQuery qtbl1 = qcol.TB();
                            SelectQuery qtbl2 = qCol.TB();
                            if (qtbl1 != null && qtbl2 != null
                                    && StringUtil.NamesEqual(qtbl1.GetAlias(), qtbl2.GetAlias())) {
                                pk = qcol;
                                break;
                            }
                            if (qtbl1 == null && qtbl2 == null) {
                                pk = qcol;
                                break;
                            }
                        }
                    }

                    if (pk == null) {
                        // create new pk column and add it to work cond group
                        pk = new ColumnReference(tbl, qCol.F(), foundAllPk ? qCol.F()
                                : StatementHandler.CreateUniqueName("VSPK"));
                        workCondGroup.Add(pk);
                        if (!foundAllPk) {
                            pkCondGroup.Add(pk);
                        }
                    }

                    ColumnReference pkRef = new ColumnReference(sTbl, pk.t());
                    items.Add(pkRef);
                }
            }

            ExpressionList<Expression2> result = items;
            return result;
        }

        /// <summary>
        /// Convert incoming statement to spectrum format
        /// </summary>
        /// <param name="sRule"></param>
        override protected ColumnSetNode RewriteSlicedQuery(IStateNode sRule)
        {
            // Slicing applies only when the source node is a CountedComposite whose children are
            // exactly one SelectNode; any other shape returns null and the query is left as it is.
            QueryNode rule = sRule.us().q().c();

            // collect condition groups
            if (!(rule is CountedComposite)) {
                return null;
            }

            CountedComposite cRule = (CountedComposite)rule;

            ResultList<ColumnSetNode> condGroups = cRule.GetChildren();
            // sub-statement, shouldn't be null
            if (condGroups == null || condGroups.ra() != 1
                    || (!(condGroups.LB(0) is SelectNode))) {
                return null;
            }

            // convert condition rule
            ReadSliceArgs(cRule);


            SelectNode stmt = (SelectNode)condGroups.LB(0);

            // When the nested option is on, no SELECT alias is resolved and each clone gets
            // A(null). Otherwise eAlias wraps every slice and is reapplied on the outer query.
            bool alwaysUseNested = ctx.GetOptions().BL() ;

            Expression eAlias = alwaysUseNested ? null : sRule.Resolve(stmt.Tv());	// SELECT alias

            // Used on the outer query only when no SELECT alias was resolved.
            Expression orderByRef = stmt.V();   // ORDER BY

            // Get a list of slicing groups
            ResultList<ExpressionList<Expression2>> slicingGroups = new ResultList<ExpressionList<Expression2>>();
            ResultList<String> limCondGrNames = new ResultList<String>();
            BuildSliceGroups(stmt, slicingGroups, limCondGrNames);

            // A single group means the whole select list fits in one slice, so only a trace
            // message is written.
            if (slicingGroups.ra() == 1) {
                // nothing to split
                IQueryTracer tracer = QueryExecutionModel.GetTracer((CacheRequest)sRule);
                tracer.Qa("Slicing is not required", LogLevel.Info);

                return null;
            }


            // calculate primary keys
            ExpressionList<Expression2> primaryKeyGroup = CollectAllPrimaryKeys(stmt.k(), new ExpressionList<Expression2>());
                        

            // statement assembly Value
            SelectQuery assemblyStmt = null;

            // key columns of the last assembled block
            ExpressionList<Expression2> lastBlockStmt = null;

            // clone statement
            SelectNode sClone = new SelectNode(((QueryNode)stmt).p());
            // The outer query selects a wildcard over the joined slices. cond is built on it, is
            // returned at the end, and its J() list is handed to BuildKeyReferences as
            // pkCondGroup.
            ExpressionList<Expression2> qcl0 = new ExpressionList<Expression2>();
            qcl0.Add(new WildcardExpression());
            sClone.ix(qcl0);
            DerivedQueryBuilder cond = new DerivedQueryBuilder(sClone, false, DerivedQueryBuilder.OutputFlags.None);

            bool first = true;
            // Groups are handled from last to first. A group in which every column matches a key
            // by N() and F() is skipped. Example: with id as the key, columns id, a, b and a
            // maximum of 2 give groups [id,a] and [b]. [b] becomes the base block, and [id,a] is
            // then joined onto it.
            for (int i = slicingGroups.ra() - 1; i >= 0; i--)
            {
                ExpressionList<Expression2> workCondGroup = slicingGroups.LB(i);
                Boolean differsFromPk = false;
                // Stops at the first column that is not a key, which is enough to keep the group.
                for (int j = 0; j < workCondGroup.l() && !differsFromPk; j++)
                {
                    Expression2 wgQCol = workCondGroup.t(j);
                    Boolean isPk = false;
                    using (ListEnumerator<Expression2> it = primaryKeyGroup.c())
                    {
                        while (it.MoveNext())
                        {
                            Expression2 pkQCol = it.Current;
                            if (StringUtil.NamesEqual(wgQCol.N(), pkQCol.N()) && StringUtil.NamesEqual(wgQCol.F(), pkQCol.F()))
                            {
                                isPk = true;
                                break;
                            }
                        }
                    }
                    differsFromPk = !isPk;
                }

                if (!differsFromPk)
                {
                    continue;
                }

                String fAlias = limCondGrNames.LB(i);
                // Each slice starts as a full clone of the original statement, and its select list
                // is then replaced by the group's columns.
                SelectNode subStmt = (SelectNode)stmt.Clone();

                if (alwaysUseNested)
                    subStmt.A((Expression)null);

                {
                    SelectNode cloneStmt = new DerivedQueryBuilder(subStmt, false, DerivedQueryBuilder.OutputFlags.None);
                    cloneStmt.ix(workCondGroup);
                    
                    if (eAlias != null) {
                        cloneStmt = StatementHandler.CreateNamedNode(cloneStmt, "NESTED_QUERY", eAlias);
                    }

                    // The first kept group becomes the base nested query. Its key references are
                    // built with foundAllPk true, so missing keys are added under their own names.
                    if (first) {
                        // Step 1:
                        // original statement
                        lastBlockStmt = this.BuildKeyReferences(primaryKeyGroup, fAlias, workCondGroup, cond.J(), true);
                        assemblyStmt = SelectQuery.StartNestedQuery((ColumnSetNode)cloneStmt).W(fAlias).W();
                        first = false;
                    } else {
                        // Step 2:
                        // modified statement with additional condition on pks
                        ExpressionList<Expression2> othCondGroup = this.BuildKeyReferences(primaryKeyGroup, fAlias, workCondGroup, cond.J(), false);

                        // not first condition group, create inner joins or AND
                        PredicateNode jType = null;

                        // Pairs the key references of the previous block and of this block by
                        // position into equalities. Conditions after the first are ANDed onto the
                        // running condition. With a single key, the loop stops after the first
                        // equality.
                        for (int k = 0; k < lastBlockStmt.l(); k++) {
                            Expression2 op1 = lastBlockStmt.t(k);
                            Expression2 op2 = othCondGroup.t(k);
                            BinaryExpression jj = new BinaryExpression((Expression)op2, ConditionOperator.Equal, (Expression)op1);
                            if (k == 0) {
								jType = jj;
								if (1 == lastBlockStmt.l()) break;
							} else {
								jType = new LogicalCondition(jj, LogicalOperator.And,
										jType);
							}
                        }
                        // The query assembled so far is inner-joined to the new slice and becomes
                        // the assembly for the next iteration. lastBlockStmt then moves to this
                        // block's keys, so each join compares adjacent blocks.
                        TableSource uj = new TableSource(JoinKind.Inner, assemblyStmt, jType);
                        assemblyStmt = SelectQuery.StartQualified((String)null, (String)null, "NESTED_QUERY").N(fAlias).E(uj).G(null).H(cloneStmt).m(null).W(null).t(null).S();

                        lastBlockStmt = othCondGroup;
                    }
                }
            }

            cond.iM(assemblyStmt); // WHERE

            // A resolved SELECT alias takes precedence over the original ORDER BY. Either one is
            // cloned, so the original statement keeps its own node.
            if (eAlias != null) {
                cond.A((Expression)eAlias.Clone());
            } else {
                if (orderByRef != null) {
                    cond.A((Expression)orderByRef.Clone());
                }
            }

            return cond;
        }

        /// <summary>
        /// Always passes false as the third argument, whatever the caller supplies.
        /// </summary>
        override protected MockQueryExecutor CreatePlan(IJsonSession x, IStateNode sRule, bool eAlias)
        {
            MockQueryExecutor result = base.CreatePlan(x, sRule, false);
            return result;
        }

        /// <summary>
        /// Returns without changes when the options' BL() is set, when the source has no plan
        /// chain, or when that node is not a DerivedQueryBuilder. Otherwise it passes V() of each
        /// table source from Lr() to the builder's D().
        /// </summary>
        override protected void ApplyOrdering(IStateNode SrcDecNode, IQueryOptions dstDec)
        {
            if (dstDec.BL()) {
                return;
            }

            if(SrcDecNode.us() == null || SrcDecNode.us().q() == null) {
                return;
            }

            ColumnSetNode k = SrcDecNode.us().q().l();

            if (!(k is DerivedQueryBuilder)) {
                return;
            }
            
            using (ListEnumerator<TableSource> fuj = k.Lr().c()) {
                while(fuj.MoveNext()) {
                    TableSource f = fuj.Current;
                    ((DerivedQueryBuilder)k).D(f.V());
                }
            }
        }
    }

    // 2 base slicing rule
    internal sealed class FixedSizeSlicer : SlicingRewriter
    {
        /// <summary>
        /// Set by ReadSliceArgs from the composite's count before BuildSliceGroups uses it.
        /// </summary>
        int maxColumns;

        public FixedSizeSlicer(IStateNode node, IQueryBuilder ext, QueryPlanner ctx) : base(node, ext, ctx) {}

        override protected void ReadSliceArgs(CountedComposite rule)
        {
            // recover max column number
            maxColumns = rule.GetCount();
        }

        /// <summary>
        /// Cuts the select list into consecutive groups of at most maxColumns items and suffixes
        /// each alias with the index of the group's first column. Example: five columns and a
        /// maximum of 2 give groups [0,1], [2,3] and [4], with suffixes 0, 2 and 4. The last-column
        /// check runs before the size check, so no empty trailing group is added when the length is
        /// a multiple of the maximum. A maximum below 1 never matches the group size, so all
        /// columns land in one group and nothing is split.
        /// </summary>
        override protected void BuildSliceGroups(SelectNode dataset, ResultList<ExpressionList<Expression2>> condGroups, ResultList<String> subqAliases)
        {
            ExpressionList<Expression2> condGroup = dataset.Th();
            // add workgroup
            ExpressionList<Expression2> workCondGroup = new ExpressionList<Expression2>();
            condGroups.Add(workCondGroup);

            // subquery alias for work group
            String subqAlias = GetSliceAlias(0);
            subqAliases.Add(subqAlias);
            // column limit
            int colIdx = 0;
            while (colIdx < condGroup.l()) {
                Expression2 qCond = condGroup.t(colIdx);
                workCondGroup.Add(qCond);

                if ((colIdx + 1) == condGroup.l()) {
                    break;
                }

                if (workCondGroup.l() == maxColumns) {
                    // work group is full, create a new one
                    // add it to slicing groups
                    workCondGroup = new ExpressionList<Expression2>();
                    condGroups.Add(workCondGroup);
                    // subquery alias for limited group
                    subqAlias = GetSliceAlias(colIdx + 1);
                    subqAliases.Add(subqAlias);
                }

                colIdx++;
            }
        }
    }

    // partitioning slicing rule
    // data set is sliced by column value
    internal sealed class GroupSlicer : SlicingRewriter
    {
        private String[][] ranges;
        private SelectQuery dateForSpec;

		public GroupSlicer(IStateNode inputRule, IQueryBuilder ext, QueryPlanner ctx)
			: base(inputRule, ext, ctx) {}

		/// <summary>
		/// Only a SliceComposite supplies ranges and a slice table. A fresh slicer given any other
		/// composite, or one with empty or null settings, raises the incorrect-parameters error.
		/// </summary>
		override protected void ReadSliceArgs(CountedComposite rule) {
          if(rule is SliceComposite)
            {
                SliceComposite frule = (SliceComposite)rule;
                this.ranges = frule.GetSliceKeys();
                this.dateForSpec = frule.GetSliceColumn();
            }
            if (this.ranges == null || this.ranges.Length == 0 || this.dateForSpec == null) {
                throw ExceptionConverter.WrapRecord(new EvdeFen.Sql.ErrorRecord("Incorrect slicing parameters."));
            }
            // no conversion required
        }

        /// <summary>
        /// Builds one group per range from the columns of the slice table whose names appear in
        /// that range. Columns without a table are ignored, and a range matching nothing gets no
        /// group and no alias. Leftover columns form one final group. Example: ranges [[a,b],[c]]
        /// over t.a, t.c, t.d and u.a, with slice table alias t, give [t.a], [t.c] and [t.d, u.a].
        /// A column named in two ranges lands in both groups.
        /// </summary>
        override protected void BuildSliceGroups(SelectNode dataset, ResultList<ExpressionList<Expression2>> condGroups, ResultList<String> subqAliases)
        {
            ExpressionList<Expression2> condGroup = dataset.Th();
            ExpressionList<Expression2> wCondGroup;

            HashSet<Expression2> accounted = new HashSet<Expression2>();

            // iterate ranges and build list of filters
            foreach (String[] range in ranges) {
                if (range == null) {
                    throw ExceptionConverter.WrapRecord(new EvdeFen.Sql.ErrorRecord("Incorrect slicing parameters."));
                }
                wCondGroup = new ExpressionList<Expression2>();
                using (ListEnumerator<Expression2> iti = condGroup.c()) {
                    while (iti.MoveNext()) {
                        Expression2 qCol = iti.Current;
                        if (qCol.TB() == null) {
                            // column with no table
                            continue;
                        }

                        foreach (String value in range) {
                            if (StringUtil.NamesEqual(qCol.F(), value)
                                    && StringUtil.NamesEqual(qCol.TB().GetAlias(), dateForSpec.GetAlias())) {
                                accounted.Add(qCol);
                                wCondGroup.Add(qCol);
                            }
                        }
                    }
                }
                if (wCondGroup.t()) {
                    // no conditions for the range, skip it
                    continue;
                }

                condGroups.Add(wCondGroup);
                // subquery alias for limited group
                String subqAlias = GetSliceAlias(condGroups.ra() - 1);
                subqAliases.Add(subqAlias);
            }

            // check if all elements have been accounted for
            if (accounted.Count != condGroup.l())
            {
                // add unaccounted elements
                wCondGroup  = new ExpressionList<Expression2>();
                // The leftover group keeps the columns in their original select-list order.
                using (ListEnumerator<Expression2> iti = condGroup.c())
                {
                    while(iti.MoveNext())
                    {
                        Expression2 qCol = iti.Current;
                        if(!accounted.Contains(qCol) )
                        {
                            wCondGroup.Add(qCol);
                        }
                    }
                }

                condGroups.Add(wCondGroup);
                String subqAlias = GetSliceAlias(condGroups.ra() - 1); 
                subqAliases.Add(subqAlias);
            }
        }
    }



	/// <summary>
	/// Creates an implementation of condition splitting rules.
	/// </summary>
	internal sealed class SlicerFactory
	{
        /// <summary>
        /// Type codes 5, 6 and 17 map to DateRangeSlicer, the same three levels IsDateRange
        /// accepts; every other code maps to NoSlicer.
        /// </summary>
        internal static Rewriter Create(int slicingType)
		{
			Rewriter result;
            int num1 = slicingType;
			switch (num1) {
			case 5:
			case 6:
			case 17:
				result = new DateRangeSlicer();
				break;
			default:
				result = new NoSlicer();
				break;
			}

			return result;
		}
	}

    internal sealed class NoSlicer : Rewriter
    {
		/// <summary>
		/// Returns null for every input.
		/// </summary>
		public ResultList<Disjunction> Slice(Disjunction cond, BindingInfo extype, IWriterCursor handler)
		{
			ResultList<Disjunction> res = null;
			return res;
		}
    }
	/// <summary>
	/// Designed to generate FROM TO conditions for relational databases
	/// with date as partitioning/slicing value.
	/// </summary>
    internal sealed class DateRangeSlicer : Rewriter
    {
        /// <summary>
        /// Recognize parameter as datetime filter.
        /// </summary>
        /// <param name="cond"></param>
        /// <returns></returns>
        private Boolean IsDateRange(Disjunction cond)
        {
            // Accepts only a branch node with both children, at level 5, 6 or 17, whose condition
            // has exactly one conjunction of exactly two operands.
            DecisionNode functionCall = cond.GetExpression();
            if (!(functionCall is BranchNode && ((BranchNode)functionCall).HasBothChildren()))
            {
                return false;
            }
            // match function name
            if (!(functionCall.GetLevel() == 6
                    || functionCall.GetLevel() == 17
                    || functionCall.GetLevel() == 5))
            {
                return false;
            }

            // one condition with 2 operands
            if (!(1 == cond.ra() && 2 == cond.LB(0).ra()))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Splits only when the binding info is a TimeSpanSlicer and the condition passes
        /// IsDateRange, otherwise returns null. The conjunction's first operand is the lower bound
        /// and its second the upper bound.
        /// </summary>
        public ResultList<Disjunction> Slice(Disjunction cond, BindingInfo extype, IWriterCursor handler)
		{
			ResultList<Disjunction> result;

			if (!(extype is TimeSpanSlicer && IsDateRange(cond))) {
				result = null;
			} else {
				Conjunction operands = cond.LB(0);

				result = DateRangeSlicer.SplitRange(cond.GetExpression(), (TimeSpanSlicer)extype, operands.LB(0),
						operands.LB(1), handler);
			}

			return result;
		}

		/// <summary>
		/// Generate query to break up the result set in chunks and 
		/// process each chunk separately
		/// </summary>
		private static ResultList<Disjunction> SplitRange(DecisionNode funcType, TimeSpanSlicer ext,
				NodeEntry firstOp, NodeEntry secondOp, IWriterCursor handler)
		{
			ResultList<Disjunction> result = null;

			ConditionOperator opType1 = firstOp.GetKind();
            // Every chunk uses the first operand's operator for its lower bound. Each upper bound
            // is strict when that operator is >= and <= otherwise, except the last chunk, which
            // takes the second operand's own operator. Example: 0 to 250 seconds with a 100-second
            // span and operators >= and <= give [0,100), [100,200) and [200,250].
            ConditionOperator opType2 = (opType1 == ConditionOperator.GreaterOrEqual) ? ConditionOperator.Less : ConditionOperator.LessOrEqual;

			DecisionNode from = firstOp.GetNode();
			DecisionNode to = secondOp.GetNode();

			// A bound that cannot be read as a date becomes 0.
			long fromValue = ToTicks(from, handler);
			long toValue = ToTicks(to, handler);


			long step = ext.GetSpanSeconds() * TimeSpan.TicksPerSecond;
			
			// If the lower bound is not below the upper one, the loop never runs and null is
			// returned instead of an empty list.
			long currentFrom = fromValue;
			while (currentFrom < toValue) {
				long currentTo = Math.Min(currentFrom + step, toValue);
				// check if that's the last step
				if (currentTo == toValue) {
					opType2 = secondOp.GetKind();
				}
				DecisionNode currentFromDate, currentToDate;
				currentFromDate = DateRangeSlicer.CreateDateNode(funcType.GetLevel(), currentFrom, handler);
				currentToDate = DateRangeSlicer.CreateDateNode(funcType.GetLevel(), currentTo, handler);

				Conjunction operands = new Conjunction();
				operands.Add(new NodeEntry(currentFromDate, opType1, Mode.Normal));
				operands.Add(new NodeEntry(currentToDate, opType2, Mode.Normal));
				Disjunction cond = new Disjunction(funcType, operands);
				// add to result
				if (result == null) {
					result = new ResultList<Disjunction>();
				}
				result.Add(cond);
				currentFrom = currentTo;
			}

			ResultList<Disjunction> result0 = result;
			return result0;
		}

		/// <summary>
		/// Builds a date value from the tick count and calls eB with 2 for level 17 or 1 for level
		/// 5, and not at all for level 6. It wraps the value as a generated column over a variable
		/// expression, enters it into the handler, and returns a decision node that uses the
		/// handler's comparer.
		/// </summary>
		private static DecisionNode CreateDateNode(int func, long date, IWriterCursor handler)
		{
			DateValue dd = DateValue.l(date, true);
			if (func == 17) {
				dd.eB(2);
			} else if (func == 5) {
				dd.eB(1);
			}
			ColumnExpression2 ast = new GeneratedColumn(new VariableExpression(new SqlValue(func, dd, null)), null, null);

			ast.Enter(handler);

			DecisionNode functionCall = new DecisionNode(ast, handler.GetComparer());
			return functionCall;
		}
		
		/// <summary>
		/// A held DateValue is read through de().b() directly. Any other object is first converted
		/// through NodeBase.W at level 6, and 0 is returned if the result is still not a date.
		/// </summary>
		private static long ToTicks(DecisionNode date, IWriterCursor handler)
		{
			IObjectHolder2 dd = date.Y().FindItem(null);
			Object obj = dd.GetHeldObject();
			if (obj is DateValue) {
				return ((DateValue) obj).de().b();
			} else {
                IObjectHolder2 res = NodeBase.W(dd, 6, handler);
				obj = res.GetHeldObject();
				if (obj is DateValue) {
					return ((DateValue) obj).de().b();
				}
			}	
			return 0;
		}
	}
}
