/*
 * Builds, during construction, equivalence groups of source columns linked by equality conditions.
 * For each referencing table, the statement's F call may return a join plan. Every plan key starts
 * a group of its own, and each equality condition whose source passes the checks merges that
 * source into the key's group. Single-member groups are then dropped, the groups are printed when
 * tracing is on, and GetGroups returns them, or null when none remain.
 */
using System;
using System.Collections.Generic;

namespace QueryEngine {
    internal class JoinCriteriaBuilder : ItemList<JoinPlan> {
        private EquivalenceGroups groups;

        public JoinCriteriaBuilder(ItemList<TableInfo> referencingDataEngines, uhf referencingStatement, uhl subSelectStatement) {
            Build(referencingDataEngines, referencingStatement, subSelectStatement);
        }

        private void Build(ItemList<TableInfo> referencingDataEngines, uhf referencingStatement, uhl subSelectStatement) {
            // When ExecutionModel.flagN is set, nothing is built and GetGroups returns null.
            if (ExecutionModel.flagN) {
                return;
            }
            EquivalenceGroups equivalenceGroups = null;
            foreach (TableInfo item in referencingDataEngines.CreateEnumerator()) {
                JoinPlan plan = referencingStatement.F(item, -1, uhN.XF, subSelectStatement);
                if (plan == null) {
                    continue;
                }
                foreach (uhO item2 in plan.Keys) {
                    if (equivalenceGroups == null) {
                        equivalenceGroups = new EquivalenceGroups();
                    }
                    // Registers the key on its own, so it has a group even without any equality
                    // condition.
                    equivalenceGroups.Merge(item2, item2);
                    uhv conditions = plan.mo(item2);
                    foreach (uhB h2 in conditions.e()) {
                        foreach (uht h in h2.e()) {
                            uhO source = h.M();
                            if (source.e()) {
                                continue;
                            }
                            if (h.Y()
                                .Equals(CompareOp.Equal)) {
                                if (item2.R(source) != 0) {
                                    equivalenceGroups.Merge(source, item2);
                                }
                            }
                        }
                    }
                }
            }
            if (equivalenceGroups == null) {
                return;
            }
            // Drops groups that have fewer than two members; only what remains is traced and kept.
            equivalenceGroups.CreateEnumerator();
            if (ExecutionModel.tracingEnabled) {
                if (equivalenceGroups.CountItems() > 0) {
                    Console.Out.WriteLine("ON criteria propagation (equal source columns) -->>");
                }
                // The cast is needed because EquivalenceGroups hides CreateEnumerator with a
                // pruning method that returns nothing.
                foreach (HashSet<uhO> h3 in ((ItemList<HashSet<uhO>>)equivalenceGroups).CreateEnumerator()) {
                    SqlBuilder builder = new SqlBuilder();
                    foreach (uhO item3 in h3) {
                        // Each member is printed as A(), a dot and its column tag, followed by " :
                        // ".
                        builder.Py(item3.A())
                            .Py(".")
                            .Py(((uhX<ColumnReference2>)item3).A()
                                .GetTag())
                            .Py(" : ");
                    }
                    Console.Out.WriteLine((object)builder);
                }
            }
            // An empty result is stored as null, so callers of GetGroups must check for null.
            groups = ((equivalenceGroups != null && equivalenceGroups.CountItems() != 0) ? equivalenceGroups : null);
        }

        public EquivalenceGroups GetGroups() {
            EquivalenceGroups result = groups;
            return result;
        }
    }
}
