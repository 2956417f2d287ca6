/*
 * Keeps groups of uhO items found to be equal, as a list of hash sets. Merge puts a pair into the
 * group of its second item and joins groups when needed. CreateEnumerator drops groups with fewer
 * than two members. FindMatch finds the group holding a given column reference and returns another
 * member whose key name equals the given TableInfo's name.
 */
using System;
using System.Collections.Generic;

namespace QueryEngine {
    internal class EquivalenceGroups : ItemList<HashSet<uhO>> {
        /// <summary>
        /// Adds a to the set holding b, or unions the two sets when a already sits elsewhere; if b
        /// is in no set, a and b are placed together in a new set.
        /// </summary>
        public void Merge(uhO a, uhO b) {
            // Only the first set that contains b is used.
            HashSet<uhO> hashSet = null;
            foreach (HashSet<uhO> hashSet3 in base.CreateEnumerator()) {
                if (hashSet3.Contains(b)) {
                    hashSet = hashSet3;
                    break;
                }
            }
            if (hashSet != null) {
                HashSet<uhO> hashSet2 = null;
                foreach (HashSet<uhO> hashSet3 in base.CreateEnumerator()) {
                    if (hashSet3.Contains(a)) {
                        hashSet2 = hashSet3;
                        break;
                    }
                }
                if (hashSet2 != null) {
                    // When a sits in another set, that set is folded into b's set and removed, so
                    // a and b end up together; when both already share a set, nothing changes.
                    if (hashSet2 != hashSet) {
                        foreach (uhO item in hashSet2) {
                            hashSet.Add(item);
                        }
                        base.Remove(hashSet2);
                        return;
                    }
                } else {
                    hashSet.Add(a);
                }
                return;
            }
            // b is in no set, so a new set is made without looking for a. Merge(x, x) for an
            // unseen x therefore yields the one-member set {x}, because the hash set drops the
            // duplicate.
            HashSet<uhO> hashSet4 = new HashSet<uhO>();
            hashSet4.Add(a);
            hashSet4.Add(b);
            base.Add(hashSet4);
        }

        public ColumnReference2 FindMatch(ColumnReference2 tableRef, TableInfo dataEngine) {
            HashSet<uhO> hashSet = null;
            ColumnReference2 result = null;
            // A column matches tableRef when both its tag and its key name agree. The break leaves
            // only the inner loop, so when several groups hold a match, the last one scanned is
            // kept.
            foreach (HashSet<uhO> item in base.CreateEnumerator()) {
                using (HashSet<uhO>.Enumerator enumerator2 = item.GetEnumerator()) {
                    while (enumerator2.MoveNext()) {
                        uhO current2 = enumerator2.Current;
                        ColumnReference2 column = ((uhX<ColumnReference2>)current2).A();
                        if (IdentifierUtil.NamesEqual(column.GetTag(), tableRef.GetTag()) && IdentifierUtil.NamesEqual(column.GetKey()
                            .C(), tableRef.GetKey()
                            .C())) {
                            hashSet = item;
                            result = column;
                            break;
                        }
                    }
                }
            }
            if (hashSet == null) {
                return null;
            }
            // Within that group the matched column itself is skipped, and the first other member
            // whose key name equals dataEngine.C() is returned; null when there is none.
            using (HashSet<uhO>.Enumerator enumerator2 = hashSet.GetEnumerator()) {
                while (enumerator2.MoveNext()) {
                    uhO current3 = enumerator2.Current;
                    ColumnReference2 column2 = ((uhX<ColumnReference2>)current3).A();
                    if (result == column2) {
                        continue;
                    }
                    if (IdentifierUtil.NamesEqual(column2.GetKey()
                        .C(), dataEngine.C())) {
                        return column2;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Hides the inherited enumerator: it returns nothing and removes every group with fewer
        /// than two members, so code that needs to enumerate must go through the ItemList base
        /// type. Groups to remove are collected first and removed after the loop, so the list is
        /// not changed while it is being enumerated.
        /// </summary>
        public new void CreateEnumerator() {
            ItemList<HashSet<uhO>> smallGroups = null;
            foreach (HashSet<uhO> item in base.CreateEnumerator()) {
                if (item.Count >= 2) {
                    continue;
                }
                if (smallGroups == null) {
                    smallGroups = new ItemList<HashSet<uhO>>();
                }
                smallGroups.Add(item);
            }
            if (smallGroups == null) {
                return;
            }
            foreach (HashSet<uhO> item2 in smallGroups.CreateEnumerator()) {
                base.Remove(item2);
            }
        }
    }
}
