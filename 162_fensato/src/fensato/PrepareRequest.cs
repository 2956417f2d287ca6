/*
 * Serialises a request made of the header written by EIJ.V, with 9 as its last argument, followed
 * by the query text to prepare.
 */
using fensato;

namespace fensato {
    internal class PrepareRequest : EJf {
        private readonly string query;
        public PrepareRequest(byte version, short stream, short consistency, string query) : base(version, stream, consistency) {
            this.query = query;
        }
        public override void yy(EJO output) {
            EIJ.V(output, h, 0, l, 9);
            EIJ.S(output, query);
        }
    }
}
