/*
 * Walks a WHERE clause and gathers, per source column, the literal values it is tested against
 * with equality, so CollectionQueryBuilder can send them on as IN lists. Az is called once per
 * visited node and only comparison nodes are examined; BuildCondition must be called after the
 * walk to combine what was gathered.
 */
using fensato;
using System;

namespace fensato {
    internal sealed class CollectionFilterVisitor : VIT {
        private readonly Vzb[] columns;
        /// <summary>
        /// Maps the source name from Bv(EId.dha) to every literal value seen for it, in the order
        /// found; a value seen twice is kept twice.
        /// </summary>
        private readonly OJM<string, VJI<VMN>> filters = new OJM<string, VJI<VMN>>();
        public CollectionFilterVisitor(Vzb[] columns) {
            this.columns = columns;
        }
        public void Az(VMP node) {
        }
        public void Az(VTh node) {
        }
        public void Az(VTf node) {
        }
        public void Az(VdW node) {
            if (!(node is VdE)) {
                return;
            }
            VdE comparison = (VdE)node;
            // Only an Equal comparison whose D() operand is a literal and whose b() operand is a
            // column reference qualifies; any other operator or shape adds nothing.
            if (comparison.j() != VIL.Equal || !comparison.D().dp() || !(comparison.b() is VdM)) {
                return;
            }
            VMX literal = (VMX)comparison.D();
            VdM column = (VdM)comparison.b();
            // Only columns passing Jm() whose name matches by PP.xc count, and each such match
            // that has a source name adds the value under that name.
            foreach (Vzb info in columns) {
                if (!info.Jm() || !PP.xc(info.K(), column.S())) {
                    continue;
                }
                string source = info.Bv(EId.dha);
                if (source == null) {
                    continue;
                }
                int dataType = int.Parse(info.Bv(EId.M));
                VMN value = literal.dz();
                // For data types 12 and 15 a literal that is not string-typed is replaced by a
                // String value built from literal.dz().r("").
                if ((dataType == 12 || dataType == 15) && value.U() != VMA.String) {
                    value = new VMN(VMA.String, literal.dz().r(""));
                }
                if (filters.ContainsKey(source)) {
                    filters.m(source).Add(value);
                } else {
                    VJI<VMN> values = new VJI<VMN>();
                    values.Add(value);
                    filters.n(source, values);
                }
            }
        }
        public void Az(VTz node) {
        }
        /// <summary>
        /// Returns null when nothing was gathered; otherwise each source gives `source IN (...)`
        /// and these are chained with And, so a = 1, a = 2, b = 3 gives (a IN (1, 2)) And (b IN
        /// (3)).
        /// </summary>
        public VdW BuildCondition() {
            if (filters.n() == 0) {
                return null;
            }
            EOX keys = filters.V();
            VdW condition = null;
            while (keys.qN()) {
                string source = (string)keys.qW();
                VdW comparison = new VdE(new VdM(source), VIL.In, CreateList(filters.m(source)));
                if (condition == null) {
                    condition = comparison;
                } else {
                    condition = new VdV(condition, VCy.And, comparison);
                }
            }
            return condition;
        }
        /// <summary>
        /// Wraps each gathered value in a literal node, keeping their order, to form the list
        /// operand of IN.
        /// </summary>
        private static VdT CreateList(VJI<VMN> values) {
            VTM[] items = new VTM[values.dH()];
            for (int index = 0; index < items.Length; index++) {
                items[index] = new VMX(values.AR(index));
            }
            return new VdT(items);
        }
    }
}
