using EvdeFen.ODBCm.AmazonDynamoDB;

namespace dds240O {
    /// Represents the last result info result set: information on the
    /// rows processed by the last statement of the current connection.
    internal sealed class LWR : Ldq {
        /// Initializes an instance of this class.
        public LWR() : base("sys_lastresultinfo") {
        }

        /// Processes pseudo-columns.
        public override void rz() {
        }

        /// Defines the schema for this result set.
        public override ggg[] rO(jz b) {
            // The schema is taken from the connection's last result, so it changes with every
            // statement run on that connection.
            nX c = (nX)((LdR)b).MW();
            LCd<ggg> e = c.LI().n();
            ggg[] f = e.l();
            return f;
        }

        /// Returns a result set of this type.
        public override LCd<OWV> Xr(jz b, LzU c, gOC e) {
            nX f = (nX)((LdR)b).MW();
            LOs g = f.Lb();
            LCd<OWV> h = g.J();
            LCd<OWV> l;
            // With no stored last result, an empty set is returned instead of null.
            bool m = h == null;
            if (m) {
                {
                    l = new LCd<OWV>();
                }
            } else {
                {
                    l = h;
                }
            }
            return l;
        }
    }
}
