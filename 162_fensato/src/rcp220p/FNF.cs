/*
 * Captures a code from b.aX() and a description from Fjy.m(b) when constructed; Q and c return
 * them unchanged.
 */
using rcp220p;

namespace rcp220p {
    internal sealed class FNF : Fhj {
        private int code;
        private string description;
        public FNF(FNX a, FPz b) : base(a) {
            this.code = b.aX();
            description = Fjy.m(b);
        }
        public int Q() {
            int a = this.code;
            return a;
        }
        public string c() {
            string a = description;
            return a;
        }
    }
}
