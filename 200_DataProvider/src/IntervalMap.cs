/*
 * Maps qualified table names to interval sets and merges them while tolerating nulls. Merge and
 * MergeWithRange call CombineWith or CombineWithReversed on whichever set is non-null. AddOrMerge
 * folds a new set into a table's entry under And, and Apply normalizes one table's set, prunes it
 * and shifts its endpoints.
 */
using DataProvider;

namespace DataProvider {
    internal class IntervalMap : KeyValueMap<QualifiedName, IntervalSet> {
        /// <summary>
        /// With one set null, the non-null set runs its combination against null, so its
        /// disjunctions are still processed alone; two nulls give null.
        /// </summary>
        public static IntervalSet Merge(IntervalSet one, IntervalSet two, BoundaryMode connective, MetadataCache2 bindings) {
            IntervalSet result;
            if (one != null) {
                result = one.CombineWith(two, connective, bindings);
            }
            else if (two != null) {
                result = two.CombineWith(one, connective, bindings);
            }
            else {
                result = null;
            }
            return result;
        }

        public static IntervalSet MergeWithRange(IntervalSet one, IntervalSet two, BoundaryMode connective, MetadataCache2 bindings) {
            IntervalSet result;
            if (one != null) {
                result = one.CombineWithReversed(two, connective, bindings);
            }
            else if (two != null) {
                result = two.CombineWithReversed(one, connective, bindings);
            }
            else {
                result = null;
            }
            return result;
        }

        /// <summary>
        /// A null merge result leaves the earlier entry in place rather than removing it.
        /// </summary>
        public void AddOrMerge(QualifiedName table, IntervalSet pc, MetadataCache2 bindings) {
            if (pc != null) {
                IntervalSet existing = (ContainsKey(table) ? j(table) : null);
                if (existing == null) {
                    I(table, pc);
                }
                else {
                    existing = Merge(existing, pc, BoundaryMode.And, bindings);
                    if (existing != null) {
                        I(table, existing);
                    }
                }
            }
        }

        public IntervalSet Apply(QualifiedName table, int count, BoundaryMode connective, MetadataCache2 bindings) {
            IntervalSet result = (ContainsKey(table) ? j(table) : null);
            result = result?.CombineWith(null, connective, bindings);
            if (result != null) {
                result = result.PruneEmpty(connective);
            }
            // A negative count skips shifting, so the set keeps its endpoints' current nodes.
            if (result != null && count >= 0) {
                result.ShiftFrom(table, count);
            }
            return result;
        }
    }
}
