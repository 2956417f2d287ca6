/*
 * Lists connection hierarchy definitions as rows of Context and Definition. Xr yields one row for
 * each entry of T that passes the optional Context filter, and loads each Definition from the
 * HierarchyData resource. rz must first fill brk with the two column descriptors.
 */
using System;
using EvdeFen.ODBCm.AmazonDynamoDB;

namespace dds240O {
    /// Represents the connection hierarchy result set.
    internal sealed class LWB : Ldq {
        /// <summary>
        /// Column positions, shared by brk and by each row.
        /// </summary>
        public static readonly int v = 0;
        public static readonly int W = 1;
        public static readonly string[] T = dds240O.B.g;

        /// Initializes an instance of this class.
        public LWB() : base("sys_connection_hierarchy") {
        }

        /// Processes pseudo-columns.
        public override void rz() {
            brk = new ggg[2];
            brk[v] = base.v(v, "Context", 255);
            brk[W] = base.v(W, "Definition", 20000);
            base.rz();
        }

        /// Returns a result set of this type.
        public override LCd<OWV> Xr(jz b, LzU c, gOC e) {
            // A null filter admits every entry of T.
            string f = U(c, "Context", e);
            LCd<OWV> g = new LCd<OWV>();
            ggg[] h = Y(brk, null);
            Oky l = i(h);
            for (int p = 0; p < T.Length; p++) {
                string r = T[p];
                bool ad = f == null || jd.We(f, r);
                if (ad) {
                    // The resource key drops the entry's first character, while the Context column
                    // keeps the full entry.
                    string t = r.Substring(1);
                    string u;
                    try {
                        u = (string)jd.UA("HierarchyData", t);
                    }
                    catch (Exception y) {
                        // A single failed load aborts the whole result set.
                        throw PH.R("Core", "Error reading the resource file : '{0}'", y, t);
                    }
                    OkR aa = new OkR(h.Length);
                    aa.n(h.Length);
                    aa.T(v, r);
                    aa.T(W, u);
                    OWV m;
                    m = new OWB(new OOz("", new OWH(false, l, aa, null)), true);
                    g.Add(m);
                }
            }
            LCd<OWV> ac = g;
            return ac;
        }
    }
}
