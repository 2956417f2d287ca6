/*
 * Builds and combines per-column restrictions made of fragment lists, and renders them as SQL.
 * Conjoin forms the cross product of two disjunctions, Disjoin appends one to the other, and
 * ExcludeComparisons strips plain comparisons on the column. Each of them first filters the
 * fragment lists by a BoundaryMode; in Merge mode, Conjoin and Simplify also resolve the lists
 * against the column. A null result stands for an unrestricted column, while a Disjunction whose
 * lists are all empty is a separate value that HasNoTerms detects.
 */
namespace DataProvider {
    /// <summary>
    /// A list of alternatives (OR) over one column; each FragmentList is one alternative, and
    /// within ToSql its fragments are joined with AND while the lists are joined with OR.
    /// </summary>
    internal class Disjunction : RecordList2<FragmentList> {
        /// <summary>
        /// The column that every fragment list restricts. Results of Conjoin, Disjoin, Simplify and
        /// ExcludeComparisons keep this column even when other carries a different one.
        /// </summary>
        public Endpoint Column;
        /// <summary>
        /// Empty disjunction, used to build results list by list.
        /// </summary>
        private Disjunction(Endpoint column) { Column = column; }

        public Disjunction(Endpoint column, FragmentList fragments) { Column = column; Add(fragments); }

        public Endpoint GetColumn() { Endpoint column = Column; return column; }

        /// <summary>
        /// True only for a fragment on this very column (tested with Equals) whose kind is one of
        /// the five equality or ordering kinds. ExcludeComparisons keeps any other fragment.
        /// </summary>
        private bool IsComparison(Fragment fragment) {
            bool result; bool sameColumn = Column.Equals(fragment.GetEndpoint());
            if (!sameColumn) { result = false; }
            else {
                switch (fragment.GetValue()) {
                    case ComparisonKind.Equal: case ComparisonKind.Less: case ComparisonKind.LessOrEqual: case ComparisonKind.Greater: case ComparisonKind.GreaterOrEqual:
                        result = true; break;
                    default:
                        result = false; break;
                }
            }
            return result;
        }

        /// <summary>
        /// Filters each list and, in Merge mode, resolves it. A list that filters to null makes the
        /// whole result null at once. A list that resolves to null is dropped, and one that
        /// resolves to an empty list creates the result without adding anything. Example: lists
        /// [L1, L2], where L1 resolves empty and L2 resolves to null, give null, because the check
        /// below then finds an empty result.
        /// </summary>
        private Disjunction Simplify(BoundaryMode mode,
                           MetadataCache2 cache,
                           ICompilationContext context) {
            Disjunction result = null;
            ItemEnumerator<FragmentList> enumerator = this.CreateEnumerator();
            try { while (enumerator.MoveNext()) {
                FragmentList fragments = enumerator.Current;
                FragmentList filtered = fragments.FilterBy(mode);
                if (filtered == null) { return null; }
                if (mode == BoundaryMode.Merge) { filtered = filtered.ResolveAgainst(GetColumn(), cache, context); }
                if (filtered != null) {
                    if (result == null) { result = new Disjunction(GetColumn()); }
                    if (filtered.Length() > 0) { result.Add(filtered); }
                }

                // it is possible that due to simplification everything was removed
                if (filtered == null && result != null && result.Length() == 0) { result = null; }
            }} finally { if (enumerator != null) ((System.IDisposable) enumerator).Dispose(); }
            return result;
        }

        /// <summary>
        /// Concatenates the filtered lists of both sides without resolving them. A null (unrestricted)
        /// other side gives null.
        /// </summary>
        public Disjunction Disjoin(Disjunction other,
                          BoundaryMode mode,
                          MetadataCache2 cache,
                          ICompilationContext context) {
            // Any list on either side that filters to null makes the result null. When neither
            // side has lists, the result is an empty Disjunction on this column.
            if (other == null) {return null;}

            Disjunction result = null;
            {
                ItemEnumerator<FragmentList> enumerator = this.CreateEnumerator();
                try { while (enumerator.MoveNext()) {
                    FragmentList fragments = enumerator.Current;
                    FragmentList filtered = fragments.FilterBy(mode);
                    if (filtered == null) { return null; }

                    if (result == null) { result = new Disjunction(GetColumn(), filtered); }
                    else { result.Add(filtered); }
                }} finally { if (enumerator != null) ((System.IDisposable) enumerator).Dispose(); }
            }
            {
                ItemEnumerator<FragmentList> enumerator = other.CreateEnumerator();
                try { while (enumerator.MoveNext()) {
                    FragmentList fragments = enumerator.Current;
                    FragmentList filtered = fragments.FilterBy(mode);
                    if (filtered == null) { return null; }

                    if (result == null) { result = new Disjunction(GetColumn(), filtered); }
                    else { result.Add(filtered); }
                }} finally { if (enumerator != null) ((System.IDisposable) enumerator).Dispose(); }
            }
            // Both sides had no lists, so an empty disjunction is returned instead of null.
            if (result == null) { result = new Disjunction(GetColumn()); }
            Assertions.q(result != null, "wrong disjunction");
            return result;
        }

        public Disjunction Conjoin(Disjunction other,
                          BoundaryMode mode,
                          MetadataCache2 cache,
                          ICompilationContext context) {
            // With no other side there is nothing to combine, so this side is only filtered and,
            // in Merge mode, resolved.
            if (other == null) {return this.Simplify(mode, cache, context);}

            Disjunction result = null;
            {
                // Every list of this side is paired with every list of other, so n and m lists
                // give up to n times m lists. Example: (x > 1 OR x < 0) AND (x < 5) yields [x > 1,
                // x < 5] and [x < 0, x < 5]. Each left list is filtered again for every right
                // list.
                ItemEnumerator<FragmentList> enumerator = this.CreateEnumerator();
                try { while (enumerator.MoveNext()) {
                    FragmentList left = enumerator.Current;
                    {
                    ItemEnumerator<FragmentList> otherEnumerator = other.CreateEnumerator();
                    try { while (otherEnumerator.MoveNext()) {
                        FragmentList right = otherEnumerator.Current;

                        FragmentList leftFiltered = left.FilterBy(mode);
                        FragmentList rightFiltered = right.FilterBy(mode);
                        FragmentList merged;
                        // When one side filters to null, the other side alone stands for the pair
                        // instead of failing the whole conjunction as Disjoin does; both null
                        // leaves the pair unrestricted, so the result is null.
                        if (leftFiltered == null) { if (rightFiltered == null) { return null; } merged = rightFiltered; }
                        else {
                            if (rightFiltered == null) { merged = leftFiltered; }
                            else {
                                // The fragments of the pair are joined by appending the fragments
                                // of the filtered right list onto the filtered left list.
                                merged = leftFiltered;
                                ItemEnumerator<Fragment> fragments = rightFiltered.CreateEnumerator();
                                try { while (fragments.MoveNext()) {
                                    Fragment fragment = fragments.Current;
                                    merged.Add(fragment);
                                }} finally { if (fragments != null) ((System.IDisposable) fragments).Dispose(); }
                            }
                        }

                        if (merged != null) {
                            // merge only if needed
                            if (mode == BoundaryMode.Merge) { merged = merged.ResolveAgainst(GetColumn(), cache, context); }

                            // it is possible that due to simplification everything was removed
                            if (merged != null) {
                                if (result == null) { result = new Disjunction(GetColumn()); }
                                if (merged.Length() > 0) { result.Add(merged); }
                            }
                        }

                        // it is possible that due to simplification everything was removed
                        if (merged == null && result != null && result.Length() == 0) { result = null; }
                    }} finally { if (otherEnumerator != null) ((System.IDisposable) otherEnumerator).Dispose(); }
                    }
                }} finally { if (enumerator != null) ((System.IDisposable) enumerator).Dispose(); }
            }
            return result;
        }

        /// <summary>
        /// Compares the columns with CompareEndpoints, whereas IsComparison uses Equals. other must
        /// not be null, since its column is read directly.
        /// </summary>
        public bool SameColumnAs(Disjunction other) {
            bool same = Column.CompareEndpoints(other.Column) == 0;
            return same;
        }

        /// <summary>
        /// Keeps, in each list, only the fragments that are not plain comparisons on this column.
        /// If any list has nothing left, or what is left filters to null, the whole result is null.
        /// A Disjunction with no lists also gives null.
        /// </summary>
        public Disjunction ExcludeComparisons(BoundaryMode mode) {
            Disjunction result = null;
            {
                ItemEnumerator<FragmentList> enumerator = this.CreateEnumerator();
                try { while (enumerator.MoveNext()) {
                    FragmentList fragments = enumerator.Current; FragmentList remaining = null;
                    {
                        ItemEnumerator<Fragment> fragmentEnumerator = fragments.CreateEnumerator();
                        try { while (fragmentEnumerator.MoveNext()) {
                            Fragment fragment = fragmentEnumerator.Current;
                            if (IsComparison(fragment)) { continue; }

                            if (remaining == null) { remaining = new FragmentList(); }
                            remaining.Add(fragment);
                        }} finally { if (fragmentEnumerator != null) ((System.IDisposable) fragmentEnumerator).Dispose(); }
                    }

                    if (remaining == null) { return null; }
                    // FilterBy serves only as a test here; the unfiltered remaining list is what
                    // gets stored.
                    if (remaining.FilterBy(mode) == null) { return null; }

                    if (result == null) { result = new Disjunction(GetColumn(), remaining); }
                    else { result.Add(remaining); }
                }} finally { if (enumerator != null) ((System.IDisposable) enumerator).Dispose(); }
            }
            return result;
        }

        /// <summary>
        /// Renders the lists as an OR of AND chains over the column. For example, [[&gt; 1, &lt;
        /// 5], [= 7]] becomes (col &gt; 1 AND col &lt; 5) OR col = 7. A fragment with no interval
        /// value aborts the whole rendering and returns null, as does a Disjunction with no lists.
        /// </summary>
        public string ToSql() {
            Expression column = GetColumn().U().MZ(); Predicate current = null, combined = null;
            {
                ItemEnumerator<FragmentList> enumerator = this.CreateEnumerator();
                try { while (enumerator.MoveNext()) {
                    // alternatives accumulates the AND chain built from the fragments of this
                    // list.
                    FragmentList fragments = enumerator.Current; Predicate alternatives = null;
                    {
                        ItemEnumerator<Fragment> fragmentEnumerator = fragments.CreateEnumerator();
                        try { while (fragmentEnumerator.MoveNext()) {
                            Fragment fragment = fragmentEnumerator.Current;
                            Expression value = fragment.ToInterval(); if (value == null) { current = null; break; }

                            current = new ComparePredicate(column, fragment.GetValue(), value);
                            if (alternatives == null) { alternatives = current; }
                            else { current = new BinaryPredicate(alternatives, CompareOperator.AND, current); alternatives = current; }
                        }} finally { if (fragmentEnumerator != null) ((System.IDisposable) fragmentEnumerator).Dispose(); }
                    }
                    // A fragment without a value ends the outer loop too, leaving current null so
                    // that null is returned.
                    if (current == null) { break; }
                    if (combined == null) { combined = current; }
                    else { current = new BinaryPredicate(combined, CompareOperator.OR, current); combined = current; }
                }} finally { if (enumerator != null) ((System.IDisposable) enumerator).Dispose(); }
            }

            // Only current is rendered, which after a complete run holds the last combined OR
            // node.
            string sql = current == null ? null : IdentifierFormatter.I().AA(current);
            return sql;
        }

        /// <summary>
        /// True when every list is empty, including when there are no lists at all.
        /// </summary>
        public bool HasNoTerms() {
            {
            ItemEnumerator<FragmentList> enumerator = this.CreateEnumerator();
            try { while (enumerator.MoveNext()) {
                FragmentList fragments = enumerator.Current;
                if (fragments.Length() > 0) { return false; }
            }} finally { if (enumerator != null) ((System.IDisposable) enumerator).Dispose(); }
            }
            return true;
        }
    } // end of class Disjunction
} // end of package DataProvider
