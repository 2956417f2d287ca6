/*
 * Holds fragments that can be filtered by boundary mode and reduced against a pivot endpoint.
 * ResolveAgainst splits literal fragments from the rest and sorts the literals with the context's
 * comparer. It then folds each literal into its predecessor's survivor through Fragment.Combine,
 * so the sort must come before the fold.
 */
using System.Collections.Generic;

namespace DataProvider {
    internal class FragmentList : RecordList2<Fragment> {
        /// <summary>
        /// Returns null, not an empty list, when no fragment passes IsBelow.
        /// </summary>
        public FragmentList FilterBy(BoundaryMode connective) {
            FragmentList result = null;
            using (ItemEnumerator<Fragment> enumerator = this.CreateEnumerator()) {
                while (enumerator.MoveNext()) {
                    Fragment fragment = enumerator.Current;
                    if (!fragment.IsBelow(connective)) {
                        continue;
                    }
                    if (result == null) {
                        result = new FragmentList();
                    }
                    result.Add(fragment);
                }
            }
            return result;
        }

        /// <summary>
        /// Rebuilds the list in the order of an OrderedMap keyed by each fragment; ResolveAgainst
        /// re-checks the length afterwards in case the map held fewer entries.
        /// </summary>
        private void SortBy(IRecordComparer sortComparer) {
            if (Length() < 2) {
                return;
            }
            OrderedMap<Fragment, Fragment> sorted = new OrderedMap<Fragment, Fragment>((IComparer<Fragment>)sortComparer);
            using (ItemEnumerator<Fragment> enumerator = this.CreateEnumerator()) {
                while (enumerator.MoveNext()) {
                    Fragment fragment = enumerator.Current;
                    sorted.Put22(fragment, fragment);
                }
            }
            Clear();
            foreach (Fragment fragment in sorted.Values) {
                Add(fragment);
            }
        }

        /// <summary>
        /// Returns this unchanged when fewer than two literal fragments exist, and an empty list
        /// when any pair combines to nothing. Otherwise it returns the non-literal fragments
        /// followed by the surviving literal ones. Resolving the pivot first can give it an offset;
        /// with the offset unset, every Combine returns both fragments.
        /// </summary>
        public FragmentList ResolveAgainst(Endpoint pivot, MetadataCache2 bindings, ICompilationContext context) {
            FragmentList rest = null;
            FragmentList solid = null;
            if (bindings != null) {
                pivot.Resolve(bindings);
            }
            using (ItemEnumerator<Fragment> enumerator = this.CreateEnumerator()) {
                while (enumerator.MoveNext()) {
                    Fragment fragment = enumerator.Current;
                    if (fragment.GetEndpoint().IsSolid()) {
                        if (solid == null) {
                            solid = new FragmentList();
                        }
                        solid.Add(fragment);
                        continue;
                    }
                    if (rest == null) {
                        rest = new FragmentList();
                    }
                    rest.Add(fragment);
                }
            }
            if (solid == null || solid.Length() < 2) {
                return this;
            }
            if (rest == null) {
                rest = new FragmentList();
            }
            solid.SortBy(context.GetTables());
            if (solid.Length() < 2) {
                using (ItemEnumerator<Fragment> enumerator = solid.CreateEnumerator()) {
                    while (enumerator.MoveNext()) {
                        rest.Add(enumerator.Current);
                    }
                }
                return rest;
            }
            // Neither Fragment nor ValueHolder3 overrides Equals, so this set drops only repeated
            // references, such as a survivor returned by two successive combines.
            HashSet<Fragment> kept = new HashSet<Fragment>();
            Fragment previous = solid.GetAt(0);
            for (int i = 1; i < solid.Length(); i++) {
                Fragment current = solid.GetAt(i);
                // current is the first argument and previous the second. For sorted x <= 3, x <= 5
                // and x <= 7, x <= 3 wins each step and is the only literal kept.
                Fragment[] combined = current.Combine(previous, pivot.GetSortOffset(), context);
                if (combined == null) {
                    return null;
                }
                // An empty combination discards the whole result, non-literal fragments included.
                if (combined.Length == 0) {
                    rest.Clear();
                    return rest;
                }
                foreach (Fragment fragment in combined) {
                    previous = fragment;
                    kept.Add(fragment);
                }
                // When both fragments survive, the next step combines with current instead of
                // previous, which is last in a two-element result.
                if (combined.Length > 1) {
                    previous = current;
                }
            }
            foreach (Fragment item in kept) {
                rest.Add(item);
            }
            return rest;
        }
    }
}
