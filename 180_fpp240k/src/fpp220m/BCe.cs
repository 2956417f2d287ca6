/*
 * Message of type Bwg.a; when constructed with failOnEmpty true, gm throws "Query sentence is
 * empty", otherwise the payload passes through unchanged.
 */
using System;

namespace fpp220m {
    internal sealed class BCe : BCK {
        private bool failOnEmpty;

        public BCe(bool failOnEmpty) {
            this.failOnEmpty = failOnEmpty;
        }

        public override BwF SZ() {
            BwF type = Bwg.a;
            return type;
        }

        protected internal override byte[] gm(byte[] data, Bum context) {
            if (failOnEmpty) {
                throw new System.Exception("Query sentence is empty");
            }
            return data;
        }
    }
}
