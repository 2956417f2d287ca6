/*
 * Holds predicates about one decision node as a list of conjunctions. ToText reads the entries of
 * each Conjunction as joined by AND, and the conjunctions of a Disjunction as joined by OR.
 * Conjoin concatenates two such lists, Disjoin pairs every conjunction of one with every
 * conjunction of the other and merges their entries, and Negate builds on both through operator
 * complements. In OP mode, results pass through Conjunction.Resolve, which sorts leaf entries and
 * merges neighbours through NodeEntry.CombineWith, and through Disjunction.Simplify, which drops
 * duplicate and subsumed conjunctions and empties the list when its ranges together cover every
 * value. A null result is kept apart from an empty list: null means an operation could not produce
 * a result, while an empty Disjunction is what Simplify leaves for full coverage, and IsTrivial
 * reports that as true.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace QueryRewriting
{
    /// <summary>
    /// The entries of one conjunction, which ToText joins with AND. Filter always builds a new
    /// list; Resolve builds a new one except when it hands back this unchanged.
    /// </summary>
    internal class Conjunction : ResultList<NodeEntry>
    {
        /// <summary>
        /// Returns a new Conjunction holding only the entries whose level is at least mode, in
        /// their original order. When none match it returns null rather than an empty list, so an
        /// empty conjunction also yields null, and callers treat that null as a reason to give up.
        /// </summary>
        public Conjunction Filter(Mode mode)
        {
            Conjunction result = null;
            foreach (NodeEntry entry in this)
            {
                bool matches = entry.IsLevelAtLeast(mode);
                if (!matches)
                {
                    continue;
                }
                if (result == null)
                {
                    result = new Conjunction();
                }
                result.Add(entry);
            }
            return result;
        }

        /// <summary>
        /// Merges the leaf entries pairwise through NodeEntry.CombineWith at the level of node and
        /// keeps non-leaf entries as they are. Returns this unchanged when fewer than two entries
        /// are leaves, and null when any CombineWith returns null. Returns an empty Conjunction
        /// when any CombineWith returns an empty array. Otherwise it returns a new list sorted by
        /// EntryComparer.
        /// </summary>
        public Conjunction Resolve(DecisionNode node, TableMetaDataResolver resolver, IWriterCursor cursor)
        {
            Conjunction others = null;
            Conjunction leaves = null;
            // The level has to be loaded first, because every leaf below and each CombineWith call
            // read node.GetLevel().
            if (resolver != null)
            {
                node.LoadLevel(resolver);
            }
            foreach (NodeEntry entry in this)
            {
                if (entry.GetNode().IsLeaf())
                {
                    // Sets the leaf's level as a side effect, even when the method later returns
                    // this unchanged.
                    entry.GetNode().SetLevel(node.GetLevel(), cursor);
                    if (leaves == null)
                    {
                        leaves = new Conjunction();
                    }
                    leaves.Add(entry);
                    continue;
                }
                if (others == null)
                {
                    others = new Conjunction();
                }
                others.Add(entry);
            }
            // With zero or one leaf there is nothing to merge.
            if (leaves == null || leaves.Size() < 2)
            {
                return this;
            }
            if (others == null)
            {
                others = new Conjunction();
            }
            NodeEntry.EntryComparer comparer = new NodeEntry.EntryComparer(cursor);
            leaves.SortBy(comparer);
            // A set, so a part returned by two consecutive CombineWith calls is added once under
            // NodeEntry's equality; the set's order is lost, hence the sort before returning.
            HashSet<NodeEntry> combined = new HashSet<NodeEntry>();
            NodeEntry previous = leaves.ItemAt(0);
            for (int index = 1; index < leaves.Size(); index++)
            {
                NodeEntry current = leaves.ItemAt(index);
                // Each step combines the current leaf with the running previous result. With
                // sorted leaves a, b, c, it combines b with a, then c with whatever that step left
                // in previous.
                NodeEntry[] parts = current.CombineWith(previous, node.GetLevel(), cursor);
                if (parts == null)
                {
                    return null;
                }
                // An empty array discards everything, non-leaf entries included, and an empty
                // conjunction is returned; Simplify and Disjoin drop such empty conjunctions.
                if (parts.Length == 0)
                {
                    others.Clear();
                    return others;
                }
                foreach (NodeEntry part in parts)
                {
                    previous = part;
                    combined.Add(part);
                }
                // When the pair did not collapse into a single entry, the next leaf is combined
                // with current itself rather than with the last returned part.
                if (parts.Length > 1)
                {
                    previous = current;
                }
            }
            foreach (NodeEntry entry in combined)
            {
                others.Add(entry);
            }
            others.SortBy(comparer);
            return others;
        }
    }
    /// <summary>
    /// A list of conjunctions, joined by OR in ToText, all about the one DecisionNode held in
    /// expression. Every Disjunction built here and every Resolve call receive that same node.
    /// </summary>
    internal class Disjunction : ResultList<Conjunction>
    {
        private DecisionNode expression;
        private Disjunction(DecisionNode node)
        {
            expression = node;
        }

        public Disjunction(DecisionNode node, Conjunction conjunction)
        {
            expression = node;
            Add(conjunction);
        }

        public DecisionNode GetExpression()
        {
            DecisionNode result = expression;
            return result;
        }

        /// <summary>
        /// Replaces the conjunctions in place with a reduced set: each is resolved, empty ones are
        /// dropped, duplicates and subsumed ones are removed, and the list is emptied if its ranges
        /// cover every value. If any Resolve returns null, the method returns with the list
        /// unchanged. A list of fewer than two conjunctions is left as it is and not even resolved.
        /// </summary>
        public void Simplify(TableMetaDataResolver resolver, IWriterCursor cursor)
        {
            if (this.Size() < 2)
            {
                return;
            }
            ResultList<Conjunction> resolved = new ResultList<Conjunction>();
            foreach (Conjunction conjunction in this)
            {
                Conjunction simplified = conjunction.Resolve(GetExpression(), resolver, cursor);
                if (simplified == null)
                {
                    return;
                }
                if (simplified.Size() == 0)
                {
                    continue;
                }
                resolved.Add(simplified);
            }
            if (resolved.Size() > 1)
            {
                // removed marks the conjunctions to drop, so the pairwise scan works on fixed
                // indexes without shifting the list.
                bool[] removed = new bool[resolved.Size()];
                for (int first = 0; first < resolved.Size(); first++)
                {
                    if (removed[first])
                    {
                        continue;
                    }
                    for (int second = first + 1; second < resolved.Size(); second++)
                    {
                        if (removed[second])
                        {
                            continue;
                        }
                        Conjunction left = resolved.ItemAt(first);
                        Conjunction right = resolved.ItemAt(second);
                        // Of two equal conjunctions the later one goes, so the first copy
                        // survives.
                        if (this.IsSameConjunction(left, right))
                        {
                            removed[second] = true;
                            continue;
                        }
                        // left is subsumed when merging right's entries into it resolves back to
                        // left alone, so left is the narrower one and adds nothing to the OR. left
                        // is dropped, and the inner loop stops because left takes no part in
                        // further comparisons.
                        if (Subsumes(left, right, resolver, cursor))
                        {
                            removed[first] = true;
                            break;
                        }
                        if (Subsumes(right, left, resolver, cursor))
                        {
                            removed[second] = true;
                        }
                    }
                }
                ResultList<Conjunction> kept = new ResultList<Conjunction>();
                for (int first = 0; first < resolved.Size(); first++)
                {
                    if (!removed[first])
                    {
                        kept.Add(resolved.ItemAt(first));
                    }
                }
                resolved = kept;
            }
            // Covering every value leaves the list empty, which IsTrivial then reports as true.
            if (CoversAll(resolved))
            {
                resolved.Clear();
            }
            Clear();
            foreach (Conjunction conjunction in resolved)
            {
                Add(conjunction);
            }
        }

        /// <summary>
        /// Checks whether the intervals of the conjunctions, merged in lower-bound order, form one
        /// unbroken span with neither a lower nor an upper bound. Example: x != 5 OR x = 5 gives
        /// (none,5), [5,5] and (5,none). After sorting, (none,5) touches [5,5] because [5,5]
        /// includes 5; the merge then has an upper bound of 5 that includes 5, which touches
        /// (5,none), and the final span has no upper bound, so the result is true.
        /// </summary>
        private bool CoversAll(ResultList<Conjunction> conjunctions)
        {
            ResultList<Interval> intervals = new ResultList<Interval>();
            foreach (Conjunction conjunction in conjunctions)
            {
                CollectIntervals(conjunction, intervals);
            }
            if (intervals.Size() == 0)
            {
                return false;
            }
            intervals.SortBy(new IntervalComparer());
            Interval merged = intervals.ItemAt(0);
            // After sorting, the first interval has the lowest lower bound, so if even it has one,
            // the values below it are uncovered.
            if (merged.LowerBound() != null)
            {
                return false;
            }
            for (int index = 1; index < intervals.Size(); index++)
            {
                Interval next = intervals.ItemAt(index);
                // A gap between the running span and the next interval means some values are
                // uncovered.
                if (!Overlaps(merged, next))
                {
                    return false;
                }
                merged = Merge(merged, next);
            }
            return merged.UpperBound() == null;
        }

        /// <summary>
        /// Adds the interval of entry values that a conjunction allows. It adds nothing when the
        /// bounds are empty, or when an entry cannot become a bound: a non-leaf value, or an
        /// operator other than GT, GE, LT, LE and EQ. A null bound means no bound on that side. The
        /// strict flags are true for GE, LE and EQ, the cases where the bound value itself is
        /// allowed.
        /// </summary>
        private void CollectIntervals(Conjunction conjunction, ResultList<Interval> intervals)
        {
            if (conjunction.Size() == 0)
            {
                return;
            }
            // A lone NEQ becomes two intervals, one on each side of the value, and neither
            // includes it. In a longer conjunction, NEQ falls through to the final return and the
            // conjunction yields nothing.
            if (conjunction.Size() == 1)
            {
                NodeEntry single = conjunction.ItemAt(0);
                if (single.GetKind() == ConditionOperator.NEQ)
                {
                    DecisionNode value = single.GetNode();
                    if (!value.IsLeaf())
                    {
                        return;
                    }
                    intervals.Add(new Interval(null, false, value, false));
                    intervals.Add(new Interval(value, false, null, false));
                    return;
                }
            }
            DecisionNode lower = null;
            bool lowerStrict = false;
            DecisionNode upper = null;
            bool upperStrict = false;
            foreach (var entry in conjunction)
            {
                ConditionOperator kind = entry.GetKind();
                DecisionNode value = entry.GetNode();
                if (!value.IsLeaf())
                {
                    return;
                }
                // A lower bound keeps the largest value. For equal values the bound includes the
                // value only if both entries include it, so x >= 3 with x > 3 gives a lower bound
                // of 3 that excludes 3.
                if (kind == ConditionOperator.GT || kind == ConditionOperator.GE)
                {
                    if (lower == null)
                    {
                        lower = value;
                        lowerStrict = kind == ConditionOperator.GE;
                        continue;
                    }
                    int comparison = value.CompareWith(lower);
                    if (comparison > 0)
                    {
                        lower = value;
                        lowerStrict = kind == ConditionOperator.GE;
                        continue;
                    }
                    if (comparison == 0)
                    {
                        lowerStrict = lowerStrict && kind == ConditionOperator.GE;
                    }
                    continue;
                }
                // An upper bound keeps the smallest value, with the same rule for ties.
                if (kind == ConditionOperator.LT || kind == ConditionOperator.LE)
                {
                    if (upper == null)
                    {
                        upper = value;
                        upperStrict = kind == ConditionOperator.LE;
                        continue;
                    }
                    int comparison = value.CompareWith(upper);
                    if (comparison < 0)
                    {
                        upper = value;
                        upperStrict = kind == ConditionOperator.LE;
                        continue;
                    }
                    if (comparison == 0)
                    {
                        upperStrict = upperStrict && kind == ConditionOperator.LE;
                    }
                    continue;
                }
                // EQ sets both bounds to its value, replacing any bounds seen so far; later
                // entries can still tighten them.
                if (kind == ConditionOperator.EQ)
                {
                    lower = value;
                    lowerStrict = true;
                    upper = value;
                    upperStrict = true;
                    continue;
                }
                return;
            }
            // Empty ranges add nothing. A range is empty when lower is above upper, or when the
            // bounds are equal and either side excludes the value, as in x >= 4 with x < 4.
            if (lower != null && upper != null)
            {
                int comparison = lower.CompareWith(upper);
                if (comparison > 0)
                {
                    return;
                }
                if (comparison == 0 && (!lowerStrict || !upperStrict))
                {
                    return;
                }
            }
            intervals.Add(new Interval(lower, lowerStrict, upper, upperStrict));
        }

        /// <summary>
        /// Tells whether second starts no later than first ends, so the two leave no gap; this
        /// relies on second not starting before first, which the sort in CoversAll provides. At
        /// equal bounds the two touch if either includes the shared value: x &lt; 5 with x &gt;= 5
        /// overlaps, while x &lt; 5 with x &gt; 5 does not.
        /// </summary>
        private bool Overlaps(Interval first, Interval second)
        {
            if (first.UpperBound() == null || second.LowerBound() == null)
            {
                return true;
            }
            int comparison = first.UpperBound().CompareWith(second.LowerBound());
            return comparison == 0 ? first.IsUpperStrict() || second.IsLowerStrict() : comparison > 0;
        }

        /// <summary>
        /// Joins two overlapping intervals. It keeps first's lower bound, the lower one after
        /// sorting, and the higher upper bound. A missing upper bound on either side wins, and
        /// equal upper bounds include the value if either does.
        /// </summary>
        private Interval Merge(Interval first, Interval second)
        {
            DecisionNode upper;
            bool upperStrict;
            if (first.UpperBound() == null || second.UpperBound() == null)
            {
                upper = null;
                upperStrict = false;
            }
            else
            {
                int comparison = first.UpperBound().CompareWith(second.UpperBound());
                if (comparison > 0)
                {
                    upper = first.UpperBound();
                    upperStrict = first.IsUpperStrict();
                }
                else if (comparison < 0)
                {
                    upper = second.UpperBound();
                    upperStrict = second.IsUpperStrict();
                }
                else
                {
                    upper = first.UpperBound();
                    upperStrict = first.IsUpperStrict() || second.IsUpperStrict();
                }
            }
            Interval merged = new Interval(first.LowerBound(), first.IsLowerStrict(), upper, upperStrict);
            return merged;
        }

        /// <summary>
        /// True when merging the entries of second into first, through Disjoin in OP mode, resolves
        /// to exactly one conjunction equal to first, meaning second adds no restriction to first.
        /// A null result or a result with several conjunctions counts as false.
        /// </summary>
        private bool Subsumes(Conjunction first, Conjunction second, TableMetaDataResolver resolver, IWriterCursor cursor)
        {
            Disjunction left = new Disjunction(GetExpression(), first);
            Disjunction right = new Disjunction(GetExpression(), second);
            Disjunction combined = left.Disjoin(right, Mode.OP, resolver, cursor);
            if (combined != null && combined.Size() == 1)
            {
                Conjunction only = combined.ItemAt(0);
                return this.IsSameConjunction(only, first);
            }
            return false;
        }

        /// <summary>
        /// Compares the conjunctions as unordered collections. Their sizes must match, and each
        /// entry of first is matched greedily to a distinct, not yet matched entry of second with
        /// the same operator and a node that compares equal.
        /// </summary>
        private bool IsSameConjunction(Conjunction first, Conjunction second)
        {
            if (first == second)
            {
                return true;
            }
            if (first.Size() != second.Size())
            {
                return false;
            }
            bool[] matched = new bool[second.Size()];
            foreach (NodeEntry entry in first)
            {
                bool found = false;
                for (int index = 0; index < second.Size(); index++)
                {
                    if (matched[index])
                    {
                        continue;
                    }
                    NodeEntry candidate = second.ItemAt(index);
                    if (this.IsSameEntry(entry, candidate))
                    {
                        matched[index] = true;
                        found = true;
                        break;
                    }
                }
                if (!found)
                {
                    return false;
                }
            }
            return true;
        }

        private bool IsSameEntry(NodeEntry first, NodeEntry second)
        {
            if (first.GetKind() != second.GetKind())
            {
                return false;
            }
            return first.GetNode().CompareWith(second.GetNode()) == 0;
        }

        /// <summary>
        /// True for entries that put an EQ or ordering condition on this disjunction's own
        /// expression node; Project removes these entries.
        /// </summary>
        private bool IsRangeOnExpression(NodeEntry entry)
        {
            if (!expression.Equals(entry.GetNode()))
            {
                return false;
            }
            switch (entry.GetKind())
            {
                case ConditionOperator.EQ:
                case ConditionOperator.LT:
                case ConditionOperator.GT:
                case ConditionOperator.LE:
                case ConditionOperator.GE:
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Filters every conjunction by mode, and in OP mode also resolves it. Returns null as soon
        /// as any filter finds no entries. A conjunction that resolves to null is skipped, and
        /// while the result is still empty such a null resets it to null. Empty conjunctions are
        /// not added but still create the result, so an empty disjunction can come back.
        /// </summary>
        private Disjunction FilterAll(Mode mode, TableMetaDataResolver resolver, IWriterCursor cursor)
        {
            Disjunction result = null;
            foreach (Conjunction conjunction in this)
            {
                Conjunction filtered = conjunction.Filter(mode);
                if (filtered == null)
                {
                    return null;
                }
                if (mode == Mode.OP)
                {
                    filtered = filtered.Resolve(GetExpression(), resolver, cursor);
                }
                if (filtered != null)
                {
                    if (result == null)
                    {
                        result = new Disjunction(GetExpression());
                    }
                    if (filtered.Size() > 0)
                    {
                        result.Add(filtered);
                    }
                }
                if (filtered == null && result != null && result.Size() == 0)
                {
                    result = null;
                }
            }
            return result;
        }

        /// <summary>
        /// Returns a new disjunction holding the mode-filtered conjunctions of this followed by
        /// those of other, which ToText reads as this OR other; in OP mode the result is then
        /// simplified. Returns null as soon as any conjunction filters to null, and an empty
        /// disjunction when both lists are empty. A null other falls back to FilterAll on this
        /// alone.
        /// </summary>
        public Disjunction Conjoin(Disjunction other, Mode mode, TableMetaDataResolver resolver, IWriterCursor cursor)
        {
            Disjunction result;
            if (other == null)
            {
                return FilterAll(mode, resolver, cursor);
            }
            result = null;
            foreach (Conjunction conjunction in this)
            {
                Conjunction filtered = conjunction.Filter(mode);
                if (filtered == null)
                {
                    return null;
                }
                if (result == null)
                {
                    result = new Disjunction(GetExpression(), filtered);
                    continue;
                }
                result.Add(filtered);
            }
            foreach (Conjunction conjunction in other)
            {
                Conjunction filtered = conjunction.Filter(mode);
                if (filtered == null)
                {
                    return null;
                }
                if (result == null)
                {
                    result = new Disjunction(GetExpression(), filtered);
                    continue;
                }
                result.Add(filtered);
            }
            if (mode == Mode.OP && result != null)
            {
                result.Simplify(resolver, cursor);
            }
            if (result == null)
            {
                result = new Disjunction(GetExpression());
            }
            bool check = !(result == null);
            Check.Assert(check, "wrong disjunction");
            return result;
        }

        /// <summary>
        /// Pairs each conjunction of this with each conjunction of other and merges the filtered
        /// entries of each pair into one conjunction. By ToText's AND/OR reading, the result is
        /// this AND other: [[a],[b]] with [[c]] gives [[a,c],[b,c]]. When only one side of a pair
        /// filters to null, the other side is kept alone; when both do, the whole result is null.
        /// Returns null when no pair produced a conjunction, including when either list is empty.
        /// </summary>
        public Disjunction Disjoin(Disjunction other, Mode mode, TableMetaDataResolver resolver, IWriterCursor cursor)
        {
            Disjunction result;
            if (other == null)
            {
                return FilterAll(mode, resolver, cursor);
            }
            result = null;
            foreach (Conjunction conjunction in this)
            {
                foreach (Conjunction otherConjunction in other)
                {
                    Conjunction left = conjunction.Filter(mode);
                    Conjunction right = otherConjunction.Filter(mode);
                    Conjunction combined;
                    if (left == null)
                    {
                        if (right == null)
                        {
                            return null;
                        }
                        combined = right;
                    }
                    else if (right == null)
                    {
                        combined = left;
                    }
                    else
                    {
                        // left is a fresh list from Filter, so appending right's entries leaves
                        // the stored conjunctions untouched.
                        combined = left;
                        foreach (NodeEntry entry in right)
                        {
                            combined.Add(entry);
                        }
                    }
                    if (combined != null)
                    {
                        if (mode == Mode.OP)
                        {
                            DecisionNode first = GetExpression(), second = other.GetExpression();
                            // A pair is dropped outright when the two expressions differ under
                            // CompareStrict and neither is a BranchNode; otherwise the merged
                            // entries are resolved.
                            if (first.CompareStrict(second) != 0 && !(first is BranchNode) && !(second is BranchNode))
                            {
                                combined = null;
                            }
                            else
                            {
                                combined = combined.Resolve(GetExpression(), resolver, cursor);
                            }
                        }
                        if (combined != null)
                        {
                            if (result == null)
                            {
                                result = new Disjunction(GetExpression());
                            }
                            if (combined.Size() > 0)
                            {
                                result.Add(combined);
                            }
                        }
                    }
                    if (combined == null && result != null && result.Size() == 0)
                    {
                        result = null;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Removes, from every conjunction, the EQ and ordering entries on this disjunction's own
        /// expression and returns the remaining entries as a new disjunction. Returns null as soon
        /// as a conjunction has nothing left or its remaining entries all fall below mode, and also
        /// for an empty disjunction.
        /// </summary>
        public Disjunction Project(Mode mode)
        {
            Disjunction result = null;
            foreach (Conjunction conjunction in this)
            {
                Conjunction remaining = null;
                foreach (NodeEntry entry in conjunction)
                {
                    if (!IsRangeOnExpression(entry))
                    {
                        if (remaining == null)
                        {
                            remaining = new Conjunction();
                        }
                        remaining.Add(entry);
                    }
                }
                if (remaining == null)
                {
                    return null;
                }
                Conjunction filtered = remaining.Filter(mode);
                if (filtered == null)
                {
                    return null;
                }
                if (result == null)
                {
                    result = new Disjunction(GetExpression(), remaining);
                    continue;
                }
                result.Add(remaining);
            }
            return result;
        }

        /// <summary>
        /// Hands the disjunction to a Rewriter chosen by the expression's level, which splits it
        /// along the TimeSpanSlicer that the cursor path finds for the query of the expression's
        /// column. This applies only to a single conjunction of exactly two entries whose column is
        /// not derived. In every other case, including when no slicer is found, it returns null.
        /// </summary>
        public ResultList<Disjunction> Decompose(IWriterCursor cursor)
        {
            if (this.Size() != 1)
            {
                return null;
            }
            Conjunction conjunction = ItemAt(0);
            if (conjunction.Size() != 2)
            {
                return null;
            }
            if (GetExpression().GetColumn().IsDerived())
            {
                return null;
            }
            SelectQuery query = GetExpression().GetColumn().GetQuery();
            TimeSpanSlicer slicer = cursor.GetPath().FindSlicer(query);
            if (slicer == null)
            {
                return null;
            }
            Rewriter rewriter = SlicerFactory.Create(GetExpression().GetLevel());
            return rewriter.Split(this, slicer, cursor);
        }

        /// <summary>
        /// Builds a predicate tree and prints it: entries within a conjunction are chained left to
        /// right with AND, and conjunctions with OR. Each entry compares a column expression with
        /// the entry's pattern. GT and GE use the column of the expression's low node, LT and LE
        /// that of its high node, and other operators the expression's own column. An entry without
        /// a pattern, or an empty disjunction, gives null.
        /// </summary>
        public string ToText()
        {
            PredicateNode current = null;
            PredicateNode accumulated = null;
            foreach (Conjunction conjunction in this)
            {
                PredicateNode combined = null;
                foreach (NodeEntry entry in conjunction)
                {
                    Expression pattern = entry.GetPattern();
                    if (pattern == null)
                    {
                        current = null;
                        break;
                    }
                    ConditionOperator kind = entry.GetKind();
                    DecisionNode node = GetExpression();
                    if (kind == ConditionOperator.GT || kind == ConditionOperator.GE)
                    {
                        node = node.GetLow();
                    }
                    else if (kind == ConditionOperator.LT || kind == ConditionOperator.LE)
                    {
                        node = node.GetHigh();
                    }
                    Expression column = node.GetColumn().ToExpression();
                    current = new BinaryExpression(column, kind, pattern);
                    if (combined == null)
                    {
                        combined = current;
                    }
                    else
                    {
                        current = new LogicalCondition(combined, LogicalOperator.AND, current);
                        combined = current;
                    }
                }
                if (current == null)
                {
                    break;
                }
                if (accumulated == null)
                {
                    accumulated = current;
                }
                else
                {
                    current = new LogicalCondition(accumulated, LogicalOperator.OR, current);
                    accumulated = current;
                }
            }
            string text = current == null ? null : Printer.Instance().Print(current);
            return text;
        }

        /// <summary>
        /// True when no conjunction has entries. This includes an empty disjunction, such as the
        /// one Simplify leaves when the ranges cover every value.
        /// </summary>
        public bool IsTrivial()
        {
            foreach (Conjunction conjunction in this)
            {
                if (conjunction.Size() > 0)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Applies De Morgan's laws. Each entry becomes a single-entry disjunction with the
        /// complementary operator on the same node: EQ and NEQ swap, as do GT and LE, GE and LT,
        /// and IN and NOT. The complements within one conjunction are combined with Conjoin, and
        /// the results for separate conjunctions with Disjoin. Example: [[&gt; 1, &lt; 5]] becomes
        /// [[&lt;= 1],[&gt;= 5]]. A conjunction that filters to null, any other operator, or a null
        /// intermediate result makes the whole result null.
        /// </summary>
        public Disjunction Negate(Mode mode, TableMetaDataResolver resolver, IWriterCursor cursor)
        {
            Disjunction result = null;
            foreach (Conjunction conjunction in this)
            {
                Conjunction filtered = conjunction.Filter(mode);
                if (filtered == null)
                    return null;
                Disjunction negated = null;
                foreach (NodeEntry entry in filtered)
                {
                    Disjunction opposite = null;
                    DecisionNode node = entry.GetNode();
                    ConditionOperator kind = entry.GetKind();
                    switch (kind)
                    {
                        case ConditionOperator.NEQ:
                            opposite = new Disjunction(GetExpression(), CreateConjunction(node, ConditionOperator.EQ, mode));
                            break;
                        case ConditionOperator.EQ:
                            opposite = new Disjunction(GetExpression(), CreateConjunction(node, ConditionOperator.NEQ, mode));
                            break;
                        case ConditionOperator.GT:
                            opposite = new Disjunction(GetExpression(), CreateConjunction(node, ConditionOperator.LE, mode));
                            break;
                        case ConditionOperator.GE:
                            opposite = new Disjunction(GetExpression(), CreateConjunction(node, ConditionOperator.LT, mode));
                            break;
                        case ConditionOperator.LE:
                            opposite = new Disjunction(GetExpression(), CreateConjunction(node, ConditionOperator.GT, mode));
                            break;
                        case ConditionOperator.LT:
                            opposite = new Disjunction(GetExpression(), CreateConjunction(node, ConditionOperator.GE, mode));
                            break;
                        case ConditionOperator.IN:
                            opposite = new Disjunction(GetExpression(), CreateConjunction(node, ConditionOperator.NOT, mode));
                            break;
                        case ConditionOperator.NOT:
                            opposite = new Disjunction(GetExpression(), CreateConjunction(node, ConditionOperator.IN, mode));
                            break;
                        default:
                            return null;
                    }

                    if (opposite == null)
                        return null;

                    if (negated == null)
                        negated = opposite;
                    else
                        negated = negated.Conjoin(opposite, mode, resolver, cursor);

                    if (negated == null)
                        return null;
                }

                if (negated == null)
                    return null;

                if (result == null)
                    result = negated;
                else
                    result = result.Disjoin(negated, mode, resolver, cursor);

                if (result == null)
                    return null;
            }

            return result;
        }
        /// <summary>
        /// Wraps one new entry, created at level mode, in a fresh conjunction.
        /// </summary>
        private Conjunction CreateConjunction(DecisionNode node, ConditionOperator kind, Mode mode)
        {
            Conjunction conjunction = new Conjunction();
            conjunction.Add(new NodeEntry(node, kind, mode));
            Conjunction result = conjunction;
            return result;
        }

        /// <summary>
        /// A range of entry values. A null bound means the range is unbounded on that side, and a
        /// strict flag of true means the bound value itself is included, as CollectIntervals sets
        /// it.
        /// </summary>
        private sealed class Interval
        {
            private readonly DecisionNode lower;
            private readonly bool lowerStrict;
            private readonly DecisionNode upper;
            private readonly bool upperStrict;
            internal Interval(DecisionNode lowerValue, bool isLowerStrict, DecisionNode upperValue, bool isUpperStrict)
            {
                lower = lowerValue;
                lowerStrict = isLowerStrict;
                upper = upperValue;
                upperStrict = isUpperStrict;
            }

            internal DecisionNode LowerBound()
            {
                DecisionNode result = lower;
                return result;
            }

            internal bool IsLowerStrict()
            {
                bool result = lowerStrict;
                return result;
            }

            internal DecisionNode UpperBound()
            {
                DecisionNode result = upper;
                return result;
            }

            internal bool IsUpperStrict()
            {
                bool result = upperStrict;
                return result;
            }
        }

        /// <summary>
        /// Orders intervals by lower bound, with unbounded ones first. At equal lower values, the
        /// interval that includes the value comes first, so CoversAll meets [5,5] before (5,none).
        /// </summary>
        private sealed class IntervalComparer : IComparer<Interval>
        {
            public int Compare(Interval first, Interval second)
            {
                if (first.LowerBound() == null)
                {
                    return second.LowerBound() == null ? 0 : -1;
                }
                if (second.LowerBound() == null)
                {
                    return 1;
                }
                int comparison = first.LowerBound().CompareWith(second.LowerBound());
                if (comparison != 0)
                {
                    return comparison;
                }
                if (first.IsLowerStrict() == second.IsLowerStrict())
                {
                    return 0;
                }
                return first.IsLowerStrict() ? -1 : 1;
            }
        }
    }
}
