/*
 * Rewrites the select list so that it holds only items that can stay as they are, replacing each
 * function call that IsSupported rejects with the columns it uses. The constructor captures the
 * source unit and, through Init, the ColumnRef and SystemVariableRef items of
 * m_qualifier.w().VN(). CollectColumns resolves gathered operands against those items with AKI.L.
 * When m_transformKey is set, each candidate is checked with ColumnMatcher and
 * ParameterListBuilder.w before it is added. A replaced item whose T() holds also has the target's
 * ad() and aE() lists run through AKu contexts.
 */
namespace QueryRewriting
{
    internal sealed class ProjectionRewriter : ml
    {
        /// <summary>
        /// Its Ms decides whether a FunctionCall is supported. It is passed to every IsSupported
        /// and CollectColumns call.
        /// </summary>
        private readonly IParameterSet m_parameters;
        /// <summary>
        /// Taken from m_qualifier.w().Vs() at construction; it is the unit that IsSupported passes
        /// to Ms.
        /// </summary>
        private readonly ColumnSpec2 m_source;
        private readonly SqlParser m_qualifier;
        /// <summary>
        /// Filled once by Init, so select-list changes made later through m_qualifier do not reach
        /// this list.
        /// </summary>
        private ItemList<IItem> m_columns;
        private readonly bool m_transformKey;
        /// <summary>
        /// One matcher is shared by all Rewrite calls, and its reference is reset before each use.
        /// </summary>
        private readonly ColumnMatcher<IItem> m_columnMatcher = new ColumnMatcher<IItem>();

        public ProjectionRewriter(IParameterSet parameters, SqlParser qualifier, bool transformKey)
        {
            this.m_parameters = parameters;
            m_qualifier = qualifier;
            // m_qualifier must be assigned before this line and before Init, because both read
            // m_qualifier.w().
            m_source = m_qualifier.w().Vs();
            m_transformKey = transformKey;
            Init();
        }

        /// <summary>
        /// Defaults transformKey to true, so the matcher check before adding items is on.
        /// </summary>
        public ProjectionRewriter(IParameterSet parameters, SqlParser qualifier) : this(parameters, qualifier, true)
        {
        }

        /// <summary>
        /// Collects the column references of the select list
        /// </summary>
        private void Init()
        {
            // A fresh list is built on each call, and other item kinds in the select list are left
            // out.
            m_columns = new ItemList<IItem>();

            IItem i;
            using (ItemEnumerator<IItem> e = m_qualifier.w().VN().n())
            {
                while (e.MoveNext())
                {
                    i = e.Current;
                    if (i is ColumnRef)
                    {
                        m_columns.Add(i);
                    }
                    else if (i is SystemVariableRef)
                    {
                        m_columns.Add(i);
                    }
                }
            }
        }

        /// <summary>
        /// Checks whether the expression can be kept as it is in the select list.
        /// </summary>
        private bool IsSupported(Condition expression, IParameterSet parameters)
        {
            bool result;
            // Only FunctionCall nodes can make the result false. Leaf kinds and unknown kinds
            // count as supported, and composite kinds depend on their operands. Example: a
            // comparison between a ColumnRef and a FunctionCall is supported exactly when
            // m_parameters.Ms(m_source, call) is true.
            if (expression is ColumnRef)
            {
                result = true;
            }
            else if (expression is SystemVariableRef)
            {
                result = true;
            }
            else if (expression is Literal)
            {
                result = true;
            }
            else if (expression is AZy)
            {
                // The AZy's Vl() is cast to AZc, and both of its operands, i() and K(), must be
                // supported.
                AZc pair = (AZc)((AZy)expression).Vl();
                result = IsSupported(pair.i(), parameters) && IsSupported(pair.K(), parameters);
            }
            else if (expression is CompoundCondition)
            {
                CompoundCondition compound = (CompoundCondition)expression;
                result = IsSupported(compound.m(), parameters) && IsSupported(compound.j(), parameters);
            }
            else if (expression is NegatedCondition)
            {
                result = IsSupported(((NegatedCondition)expression).O(), parameters);
            }
            else if (expression is ComparisonCondition)
            {
                ComparisonCondition comparison = (ComparisonCondition)expression;
                result = IsSupported(comparison.S(), parameters) && IsSupported(comparison.P(), parameters);
            }
            else if (expression is FunctionCall)
            {
                // The call's arguments are not examined here; Ms decides for the call as a whole.
                result = parameters.Ms(m_source, (FunctionCall)expression);
            }
            else
            {
                result = true;
            }
            return result;
        }

        /// <summary>
        /// Entry point of the visitor for the select list.
        /// </summary>
        protected override ItemList<T> Rewrite<T>(ItemList<T> original)
        {
            if (bcr == ATq.Select)
            {
                // Unless bct.Ir() holds or bct.Io().t is ATq.None, the list is returned without
                // changes.
                if (!(bct.Ir() || bct.Io().t == ATq.None))
                {
                    return original;
                }
                // replaces unsupported function calls by the columns they reference
                ItemList<T> audited = new ItemList<T>();
                bool doAudit = false;
                // tmpPh is scratch space reused for every check and cleared before each
                // ParameterListBuilder.w call. An item is added only when tmpPh's U() is still 0
                // afterwards.
                ItemList<IItem> tmpPh = new ItemList<IItem>();
                ColumnMatcher<IItem> columnMatcherFunction = this.m_columnMatcher;
                using (ItemEnumerator<T> items = original.n())
                {
                    while (items.MoveNext())
                    {
                        T item = items.Current;
                        // An item is kept when it is not a FunctionCall, when
                        // ParameterListBuilder.c accepts its S(), or when IsSupported accepts it.
                        // The earlier tests avoid the recursive IsSupported call.
                        bool keep = !(item is FunctionCall)
                            || ParameterListBuilder.c(((IItem)(object)item).S())
                            || IsSupported((Condition)(object)item, m_parameters);
                        if (keep)
                        {
                            if (m_transformKey)
                            {
                                // SetReference must run before ParameterListBuilder.w, because the
                                // matcher's Compare reads the stored reference.
                                columnMatcherFunction.SetReference((IItem)(object)item);
                                tmpPh.Clear();
                                ParameterListBuilder.w<IItem>((ItemList<IItem>)(object)audited, tmpPh, columnMatcherFunction);
                                if (0 == tmpPh.U())
                                {
                                    audited.Add(item);
                                }
                            }
                            else
                            {
                                audited.Add(item);
                            }
                        }
                        else
                        {
                            // The rejected item itself is dropped, and the columns CollectColumns
                            // returns for it take its place. With m_transformKey set, each of
                            // those columns passes the same matcher check as kept items.
                            ItemList<IItem> referenced = CollectColumns((Condition)(object)item, m_columns, m_parameters);
                            using (ItemEnumerator<IItem> e = referenced.n())
                            {
                                IItem next;
                                while (e.MoveNext())
                                {
                                    next = e.Current;
                                    if (m_transformKey)
                                    {
                                        columnMatcherFunction.SetReference(next);
                                        tmpPh.Clear();
                                        ParameterListBuilder.w<IItem>((ItemList<IItem>)(object)audited, tmpPh, columnMatcherFunction);
                                        if (0 == tmpPh.U())
                                        {
                                            audited.Add((T)(object)next);
                                        }
                                    }
                                    else
                                    {
                                        audited.Add((T)(object)next);
                                    }
                                }
                            }
                            // For a replaced item whose T() holds, the ad() and aE() lists of bcs,
                            // cast to LiveTableTarget, are each run through a new AKu in the
                            // ATq.Filter state. Each run uses a QueryRequest3 whose select list
                            // holds only this item.
                            if (item is IItem && ((IItem)(object)item).T())
                            {
                                LiveTableTarget target = (LiveTableTarget)(object)bcs;
                                QueryRequest3 request;
                                ItemList<IItem> selected;
                                if (target.ad().U() > 0)
                                {
                                    AKu filterContext = new AKu(null, null, ATq.Filter);
                                    request = new QueryRequest3((DriverHandle)null);
                                    request.NM(ColumnSpec2.w("").L());
                                    selected = new ItemList<IItem>();
                                    selected.Add((IItem)(object)item);
                                    request.NE(selected);
                                    request.O(target.ad(), target.aM());
                                    // After K runs, the request's ad() is written back onto the
                                    // target, cast to QueryRequest3, together with the target's
                                    // own aM(). The aE() list below is handled the same way
                                    // through Nr.
                                    filterContext.K(request, null);
                                    ((QueryRequest3)(object)target).O(request.ad(), target.aM());
                                }
                                if (target.aE().U() > 0)
                                {
                                    AKu orderContext = new AKu(null, null, ATq.Filter);
                                    request = new QueryRequest3((DriverHandle)null);
                                    request.NM(ColumnSpec2.w("").L());
                                    selected = new ItemList<IItem>();
                                    selected.Add((IItem)(object)item);
                                    request.NE(selected);
                                    request.Nr(target.aE());
                                    orderContext.K(request, null);
                                    target.Nr(request.aE());
                                }
                            }
                            // Set once any item has been replaced; from then on audited is
                            // returned instead of original.
                            doAudit = true;
                        }
                    }
                }
                // Example: with m_transformKey set and no rejected function calls, original is
                // returned even though audited was built, so the matcher check has no effect on
                // such a list.
                return doAudit ? audited : original;
            }
            else
            {
                return original;
            }
        }

        /// <summary>
        /// Collects the columns that an expression references.
        /// </summary>
        private ItemList<IItem> CollectColumns(Condition expression, ItemList<IItem> columns, IParameterSet parameters)
        {
            ItemList<IItem> result = new ItemList<IItem>();
            // A supported IItem is returned as it is, without AKI.L, so the descent stops there
            // even if it has operands.
            if (expression is IItem && IsSupported(expression, parameters))
            {
                result.Add((IItem)(object)expression);
            }
            else if (expression is FunctionCall)
            {
                // Columns found in function arguments are added through AddAll without AKI.L,
                // while those from pairs, comparisons, compound and negated conditions go through
                // AddAllResolved.
                using (ItemEnumerator<Condition> arguments = ((FunctionCall)expression).y().n())
                {
                    while (arguments.MoveNext())
                    {
                        AddAll(result, CollectColumns(arguments.Current, columns, parameters));
                    }
                }
            }
            else
            {
                if (expression is AZy)
                {
                    // An AZy is unwrapped to its Vl() and then handled like an AZc if it is one.
                    expression = ((AZy)expression).Vl();
                }
                if (expression is AZc)
                {
                    AZc pair = (AZc)expression;
                    // Both operands of a pair are resolved against the select-list columns.
                    AddAllResolved(result, CollectColumns(pair.i(), columns, parameters), columns);
                    AddAllResolved(result, CollectColumns(pair.K(), columns, parameters), columns);
                }
                else if (expression is ColumnRef)
                {
                    result.Add(AKI.L((ColumnRef)expression, columns));
                }
                else if (expression is ComparisonCondition)
                {
                    ComparisonCondition comparison = (ComparisonCondition)expression;
                    AddAllResolved(result, CollectColumns(comparison.S(), columns, parameters), columns);
                    AddAllResolved(result, CollectColumns(comparison.P(), columns, parameters), columns);
                }
                else if (expression is CompoundCondition)
                {
                    CompoundCondition compound = (CompoundCondition)expression;
                    AddAllResolved(result, CollectColumns(compound.m(), columns, parameters), columns);
                    AddAllResolved(result, CollectColumns(compound.j(), columns, parameters), columns);
                }
                else if (expression is NegatedCondition)
                {
                    AddAllResolved(result, CollectColumns(((NegatedCondition)expression).O(), columns, parameters), columns);
                }
            }
            // Expressions of any other kind contribute nothing, so the result can be empty.
            return result;
        }

        /// <summary>
        /// Copies the items in enumeration order; duplicates in source are kept.
        /// </summary>
        private static void AddAll(ItemList<IItem> target, ItemList<IItem> source)
        {
            using (ItemEnumerator<IItem> e = source.n())
            {
                while (e.MoveNext())
                {
                    target.Add(e.Current);
                }
            }
        }

        /// <summary>
        /// Each item is mapped through AKI.L against the select-list columns before it is added.
        /// </summary>
        private static void AddAllResolved(ItemList<IItem> target, ItemList<IItem> source, ItemList<IItem> columns)
        {
            using (ItemEnumerator<IItem> e = source.n())
            {
                while (e.MoveNext())
                {
                    target.Add(AKI.L(e.Current, columns));
                }
            }
        }

        /// <summary>
        /// Passed by Rewrite to ParameterListBuilder.w. Compare returns 0 for a match and -1
        /// otherwise, always judging against the reference most recently given to SetReference.
        /// </summary>
        private sealed class ColumnMatcher<T> : ASO<T> where T : IItem
        {
            /// <summary>
            /// Null until SetReference is called, and while it is null Compare never reports a
            /// match.
            /// </summary>
            private IItem m_reference;

            public void SetReference(IItem reference)
            {
                m_reference = reference;
            }

            public int Compare(T item)
            {
                int result;
                // A match needs item to be a ColumnRef whose P() and S() both satisfy
                // ImportHelpers.Cr with the reference's. In addition, either both VW() values must
                // be null, or both must be set with Cr holding for their y() and e().
                if (item == null || null == m_reference)
                {
                    result = -1;
                }
                else if (!(item is ColumnRef))
                {
                    result = -1;
                }
                else if (!ImportHelpers.Cr(m_reference.P(), item.P()))
                {
                    result = -1;
                }
                else if (!ImportHelpers.Cr(m_reference.S(), item.S()))
                {
                    result = -1;
                }
                else if (m_reference.VW() == null && item.VW() == null)
                {
                    // Example: with the same P() and S(), a reference that has a VW() and one
                    // without it give -1, so they never match.
                    result = 0;
                }
                else if (m_reference.VW() != null && item.VW() != null
                    && ImportHelpers.Cr(m_reference.VW().y(), item.VW().y())
                    && ImportHelpers.Cr(m_reference.VW().e(), item.VW().e()))
                {
                    result = 0;
                }
                else
                {
                    result = -1;
                }
                return result;
            }
        }
    }
}
