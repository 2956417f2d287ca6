/*
 * Maps endpoints, ordered by the comparer returned by the context's GetCache, to their
 * disjunctions, and passes the context on to every set it derives. CombineWith and
 * CombineWithReversed walk this set's keys, combining each disjunction with the matching one from
 * other or with null, and then handle keys found only in other. Entries that combine to null are
 * dropped, and a set with no survivors comes back as null rather than empty. ShiftFrom and
 * PruneEmpty adjust a set in place.
 */
using DataProvider;
using System.Collections.Generic;

namespace DataProvider {
    internal class IntervalSet : OrderedMap<Endpoint, Disjunction> {
        private ICompilationContext context;

        /// <summary>
        /// A set never starts empty, because the first entry is given here, so the combining
        /// methods create their result from the first surviving entry.
        /// </summary>
        public IntervalSet(Endpoint column, Disjunction pd, ICompilationContext context)
            : base((IComparer<Endpoint>)context.GetCache()) {
            Put22(column, pd);
            this.context = context;
        }

        public IntervalSet CombineWith(IntervalSet other, BoundaryMode connective, MetadataCache2 bindings) {
            Assertions.q(connective == BoundaryMode.And || connective == BoundaryMode.Or);
            IntervalSet result = null;
            foreach (Endpoint key in this.Keys) {
                Disjunction own = this.Get22(key);
                Disjunction theirs = ((other != null && other.ContainsKey(key)) ? other.Get22(key) : null);
                Disjunction combined = own.Conjoin(theirs, connective, bindings, context);
                if (combined == null) {
                    continue;
                }
                if (result == null) {
                    result = new IntervalSet(key, combined, context);
                    continue;
                }
                result.Put22(key, combined);
            }
            // Keys present in both sets were handled above, so this pass combines only other's own
            // keys, each against null.
            if (other != null) {
                foreach (Endpoint key2 in other.Keys) {
                    if (ContainsKey(key2)) {
                        continue;
                    }
                    Disjunction remaining = other.Get22(key2);
                    remaining = remaining.Conjoin(null, connective, bindings, context);
                    if (remaining == null) {
                        continue;
                    }
                    if (result == null) {
                        result = new IntervalSet(key2, remaining, context);
                    }
                    else {
                        result.Put22(key2, remaining);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Follows CombineWith step for step but calls Disjoin instead of Conjoin on each
        /// disjunction.
        /// </summary>
        public IntervalSet CombineWithReversed(IntervalSet other, BoundaryMode connective, MetadataCache2 bindings) {
            Assertions.q(connective == BoundaryMode.And || connective == BoundaryMode.Or);
            IntervalSet result = null;
            foreach (Endpoint key in this.Keys) {
                Disjunction own = this.Get22(key);
                Disjunction theirs = ((other != null && other.ContainsKey(key)) ? other.Get22(key) : null);
                Disjunction combined = own.Disjoin(theirs, connective, bindings, context);
                if (combined == null) {
                    continue;
                }
                if (result == null) {
                    result = new IntervalSet(key, combined, context);
                    continue;
                }
                result.Put22(key, combined);
            }
            if (other != null) {
                foreach (Endpoint key2 in other.Keys) {
                    if (ContainsKey(key2)) {
                        continue;
                    }
                    Disjunction remaining = other.Get22(key2);
                    remaining = remaining.Disjoin(null, connective, bindings, context);
                    if (remaining == null) {
                        continue;
                    }
                    if (result == null) {
                        result = new IntervalSet(key2, remaining, context);
                    }
                    else {
                        result.Put22(key2, remaining);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Shifts by index each endpoint whose label matches the alias ignoring case, whether it is
        /// a disjunction's column or a fragment's endpoint. Endpoint.Shift acts once per instance,
        /// so an endpoint reached twice changes only once.
        /// </summary>
        public void ShiftFrom(QualifiedName tableReference, int index) {
            foreach (Disjunction value in Values) {
                Endpoint key = value.GetColumn();
                if (StringHelper2.EqualsIgnoreCase(key.GetLabel(), tableReference.GetAlias())) {
                    key.Shift(index);
                }
                using (ItemEnumerator<FragmentList> lists = value.CreateEnumerator()) {
                    while (lists.MoveNext()) {
                        using (ItemEnumerator<Fragment> fragments = lists.Current.CreateEnumerator()) {
                            while (fragments.MoveNext()) {
                                Endpoint endpoint = fragments.Current.GetEndpoint();
                                if (StringHelper2.EqualsIgnoreCase(endpoint.GetLabel(), tableReference.GetAlias())) {
                                    endpoint.Shift(index);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Removes only non-empty disjunctions for which ExcludeComparisons gives null, collecting
        /// them first because the keys are being enumerated. When the removal count equals d(),
        /// null is returned and the set is left unchanged.
        /// </summary>
        public IntervalSet PruneEmpty(BoundaryMode connective) {
            RecordList2<Endpoint> toRemove = null;
            foreach (Endpoint key in this.Keys) {
                Disjunction disjunction = this.Get22(key);
                if (disjunction.Length() > 0 && disjunction.ExcludeComparisons(connective) == null) {
                    if (toRemove == null) {
                        toRemove = new RecordList2<Endpoint>();
                    }
                    toRemove.Add(key);
                }
            }
            if (toRemove == null) {
                return this;
            }
            if (toRemove.Length() == d()) {
                return null;
            }
            using (ItemEnumerator<Endpoint> items = toRemove.CreateEnumerator()) {
                while (items.MoveNext()) {
                    Remove(items.Current);
                }
            }
            return this;
        }

        public ICompilationContext GetComparerSource() {
            return context;
        }
    }
}
