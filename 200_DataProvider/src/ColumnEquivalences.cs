/*
 * Keeps groups of endpoints known to be equal, as a list with one HashSet per group.
 * MergeEquivalence builds the groups by joining sets. Once collection ends, RemoveSingletons drops
 * groups with fewer than two members. SelectBySource and FindPartner then read the groups by owner
 * alias and column name. Lookups scan the sets in list order and compare names and aliases without
 * regard to case.
 */
namespace DataProvider {
    internal class ColumnEquivalences : RecordList2<System.Collections.Generic.HashSet<Endpoint>> {
        /// <summary>
        /// Puts endpoint into the set that already holds partner, and merges endpoint's own set
        /// into it if it has one. When no set holds partner, a new set holding endpoint alone is
        /// added and partner stays unregistered, so callers first merge an endpoint with itself.
        /// Example: with sets {a,b} and {c}, MergeEquivalence(c, a) copies c into {a,b} and removes
        /// {c}, leaving {a,b,c}.
        /// </summary>
        public void MergeEquivalence(Endpoint endpoint,
                   Endpoint partner) {
            System.Collections.Generic.HashSet<Endpoint> target = null;
            {
                ItemEnumerator<System.Collections.Generic.HashSet<Endpoint>> enumerator = this.CreateEnumerator();
                try { while (enumerator.MoveNext()) {
                    System.Collections.Generic.HashSet<Endpoint> set = enumerator.Current;
                    if (set.Contains(partner)) { target = set; break; }
                }} finally { if (enumerator != null) ((System.IDisposable) enumerator).Dispose(); }
            }
            if (target != null) {
                System.Collections.Generic.HashSet<Endpoint> source = null;
                {
                    ItemEnumerator<System.Collections.Generic.HashSet<Endpoint>> enumerator = this.CreateEnumerator();
                    try { while (enumerator.MoveNext()) {
                        System.Collections.Generic.HashSet<Endpoint> set = enumerator.Current;
                        if (set.Contains(endpoint)) { source = set; break; }
                    }} finally { if (enumerator != null) ((System.IDisposable) enumerator).Dispose(); }
                }
                // source equal to target means both endpoints are already in one group, so nothing
                // changes. Removal waits until both scans have finished.
                if (source != null) {
                    // move the elements of source to target
                    if (source != target) { foreach (Endpoint member in source) { target.Add(member); } Remove(source); }
                } else { target.Add(endpoint); }
            } else {
                // No group holds partner. For example, MergeEquivalence(a, a) on an empty list
                // adds the set {a}.
                System.Collections.Generic.HashSet<Endpoint> set = new System.Collections.Generic.HashSet<Endpoint>();
                set.Add(endpoint);
                Add(set);
            }
        }

        /// <summary>
        /// Gathers the column of every endpoint, across all sets, whose owner alias matches the
        /// alias of source. Returns null rather than an empty list when nothing matches.
        /// </summary>
        public RecordList2<ITypeNode> SelectBySource(QualifiedName source) {
            RecordList2<ITypeNode> columns = null;
            {
            ItemEnumerator<System.Collections.Generic.HashSet<Endpoint>> enumerator = this.CreateEnumerator();
            try { while (enumerator.MoveNext()) {
                System.Collections.Generic.HashSet<Endpoint> set = enumerator.Current;
                {
                foreach (Endpoint endpoint in set) {
                    ITypeNode column = endpoint.U();
                    if (!StringHelper2.EqualsIgnoreCase(column.GetOwner().GetAlias(), source.GetAlias())) { continue; }
                    if (columns == null) { columns = new RecordList2<ITypeNode>(); }
                    columns.Add(column);
                }
                }
            }} finally { if (enumerator != null) ((System.IDisposable) enumerator).Dispose(); }
            }
            return columns;
        }

        /// <summary>
        /// Finds a set holding an endpoint with the same column name and owner alias as column,
        /// then returns another member of that set whose owner alias is target's. Returns null when
        /// no set holds the column or no other member belongs to target.
        /// </summary>
        public ITypeNode FindPartner(ITypeNode column,
                  QualifiedName target) {
            System.Collections.Generic.HashSet<Endpoint> found = null; ITypeNode match = null;
            {
                ItemEnumerator<System.Collections.Generic.HashSet<Endpoint>> enumerator = this.CreateEnumerator(); System.Collections.Generic.HashSet<Endpoint>.Enumerator members;
                try { while (enumerator.MoveNext()) {
                    System.Collections.Generic.HashSet<Endpoint> set = enumerator.Current;
                    {
                    members = set.GetEnumerator();
                    try { while (members.MoveNext()) {
                        Endpoint endpoint = members.Current;
                        ITypeNode candidate = endpoint.U();
                        if (StringHelper2.EqualsIgnoreCase(candidate.GetName(), column.GetName()) && StringHelper2.EqualsIgnoreCase(candidate.GetOwner().GetAlias(), column.GetOwner().GetAlias())) { found = set; match = candidate; break; }
                    }} finally { members.Dispose(); }
                    }
                }} finally { if (enumerator != null) ((System.IDisposable) enumerator).Dispose(); }
            }
            if (found == null) { return null; }
            else {
                System.Collections.Generic.HashSet<Endpoint>.Enumerator members = found.GetEnumerator();
                try { while (members.MoveNext()) {
                    Endpoint endpoint = members.Current;
                    ITypeNode candidate = endpoint.U();
                    // The matched entry is skipped by reference, so a column is never returned as
                    // its own partner.
                    if (match == candidate) { continue; }
                    else if (StringHelper2.EqualsIgnoreCase(candidate.GetOwner().GetAlias(), target.GetAlias())) { return candidate; }
                }} finally { members.Dispose(); }
                return null;
            }
        }

        /// <summary>
        /// Drops every set with zero or one member, since such a set states no equality between two
        /// columns.
        /// </summary>
        public void RemoveSingletons() {
            RecordList2<System.Collections.Generic.HashSet<Endpoint>> singletons = null;
            {
                ItemEnumerator<System.Collections.Generic.HashSet<Endpoint>> enumerator = this.CreateEnumerator();
                try { while (enumerator.MoveNext()) {
                    System.Collections.Generic.HashSet<Endpoint> set = enumerator.Current;
                    if (set.Count < 2) {
                        // this collection must be removed, add it to collected items
                        if (singletons == null) { singletons = new RecordList2<System.Collections.Generic.HashSet<Endpoint>>(); }
                        singletons.Add(set);
                    }
                }} finally { if (enumerator != null) ((System.IDisposable) enumerator).Dispose(); }
            }

            // Removal runs as a second pass over the collected sets, so this list is not changed
            // while it is being enumerated.
            if (singletons != null) {
                ItemEnumerator<System.Collections.Generic.HashSet<Endpoint>> enumerator = singletons.CreateEnumerator();
                try { while (enumerator.MoveNext()) {
                    System.Collections.Generic.HashSet<Endpoint> set = enumerator.Current;
                    Remove(set);
                }} finally { if (enumerator != null) ((System.IDisposable) enumerator).Dispose(); }
            }
        }
    } // end of class ColumnEquivalences
} // end of package DataProvider
