/*
 * Works out which columns are tied together by equality conditions across a list of sources, and
 * keeps the result for GetEquivalences. The constructor runs Propagate, which calls
 * CollectEquivalences for each source and threads one ColumnEquivalences through all the calls.
 * Propagate then drops single-member groups, optionally traces the groups, and stores them. When
 * the early check returns, or no group of two or more columns remains, nothing is stored and
 * GetEquivalences gives null.
 */
namespace DataProvider {
    internal class CriteriaPropagator : RecordList2<IntervalSet> {
        /// <summary>
        /// Result of Propagate: null unless at least one group of two or more endpoints survives.
        /// </summary>
        private ColumnEquivalences equivalences;

        public CriteriaPropagator(RecordList2<QualifiedName> sources,
               IntervalMap intervalMap,
               MetadataCache2 cache,
               IDiagnosticsReporter reporter) {
            this.Propagate(sources, intervalMap, cache, reporter);
        }

        /// <summary>
        /// Adds the equalities found for source to collected and returns it, creating it on first
        /// use. For a source with a parent, the parent is processed first by recursion, so the
        /// conditions of ancestors are merged before the source's own.
        /// </summary>
        private ColumnEquivalences CollectEquivalences(QualifiedName source,
                   IntervalMap intervalMap,
                   MetadataCache2 cache,
                   ColumnEquivalences collected) {
            if (source.HasParent()) {
                source = source.GetParent();
                collected = this.CollectEquivalences(source, intervalMap, cache, collected);
                // After the parent's pass, the value taken from the parent's condition replaces
                // source for the interval lookup below.
                source = source.GetCondition().g();
            }
            IntervalSet intervals = intervalMap.Apply(source, -1, BoundaryMode.Merge, cache);
            // When this source has no intervals, collected is returned as it was, which may still
            // be null.
            if (intervals == null) { return collected; }

            foreach (Endpoint endpoint in intervals.Keys) {
                if (collected == null) { collected = new ColumnEquivalences(); }

                // The key endpoint is registered in a group of its own first, because
                // MergeEquivalence only joins an endpoint to a partner that is already in some
                // set.
                collected.MergeEquivalence(endpoint, endpoint);

                Disjunction disjunction = intervals.tw(endpoint);
                ItemEnumerator<FragmentList> lists = disjunction.CreateEnumerator();
                try { while (lists.MoveNext()) {
                    FragmentList fragments = lists.Current;
                    ItemEnumerator<Fragment> fragmentEnumerator = fragments.CreateEnumerator();
                    try { while (fragmentEnumerator.MoveNext()) {
                        Fragment fragment = fragmentEnumerator.Current;
                        Endpoint other = fragment.GetEndpoint();
                        // Endpoints that report IsSolid are passed over and never joined to a
                        // group.
                        if (other.IsSolid()) { continue; }

                        // Only Equal fragments link columns. For a key a with a fragment Equal b,
                        // b joins the set of a, giving {a, b}; range comparisons add nothing.
                        if (fragment.GetValue().Equals(ComparisonKind.Equal)) {
                            // limiting the propagation only to different columns
                            if (endpoint.CompareEndpoints(other) != 0) { collected.MergeEquivalence(other, endpoint); }
                        }
                    }} finally { if (fragmentEnumerator != null) ((System.IDisposable) fragmentEnumerator).Dispose(); }
                }} finally { if (lists != null) ((System.IDisposable) lists).Dispose(); }
            }
            return collected;
        }

        // ON-conditions propagation
        private void Propagate(RecordList2<QualifiedName> sources,
              IntervalMap intervalMap,
              MetadataCache2 cache,
              IDiagnosticsReporter reporter) {
            // Returning here leaves equivalences at its default of null.
            if (QueryExecModel.h) return;

            ColumnEquivalences collected = null;
            {
                ItemEnumerator<QualifiedName> enumerator = sources.CreateEnumerator();
                try { while (enumerator.MoveNext()) {
                    QualifiedName source = enumerator.Current;
                    collected = this.CollectEquivalences(source, intervalMap, cache, collected);
                }} finally { if (enumerator != null) ((System.IDisposable) enumerator).Dispose(); }
            }
            if (collected != null) {
                collected.RemoveSingletons();  // removes collections of only one element

                // Tracing happens only for a reporter other than NullTracer and only when groups
                // remain. Each group becomes one line, such as label.column == label.column,
                // reported at Debug level.
                if (!(reporter is NullTracer) && collected.Length() > 0) {
                    SqlBuilder message = new SqlBuilder("ON criteria propagation (equal source columns)");
                    {
                    ItemEnumerator<System.Collections.Generic.HashSet<Endpoint>> sets = collected.CreateEnumerator();
                    try { while (sets.MoveNext()) {
                        System.Collections.Generic.HashSet<Endpoint> set = sets.Current;
                        SqlBuilder line = new SqlBuilder(); bool separate = false;
                        foreach (Endpoint endpoint in set) {
                            if (separate) { line.NM(" == "); }
                            line.NM(endpoint.GetLabel()).NM(".").NM(endpoint.U().GetName()); separate = true;
                        }
                        message.NM("\n").NM(line);
                    }} finally { if (sets != null) ((System.IDisposable) sets).Dispose(); }
                    }
                    reporter.ReportNamed(message.ToString(), TraceLevel.Debug);
                }
            }
            // An empty collection is stored as null, so callers need to test only for null.
            equivalences = collected == null || collected.Length() == 0 ? null : collected;
        }

        public ColumnEquivalences GetEquivalences() { ColumnEquivalences result = equivalences; return result; }
    } // end of class CriteriaPropagator
} // end of package DataProvider
