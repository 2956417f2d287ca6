/*
 * Pairs an arbitrary value, held in u, with the gCD definition it belongs to, held in q.
 */
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using EvdeFen.Raldebex;

namespace galveRel {
    internal class MQe {
        public object u;

        public gCD q;

        public MQe(object value, gCD definition) {
            this.u = value;
            this.q = definition;
        }
    }
}
