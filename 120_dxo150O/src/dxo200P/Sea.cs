/*
 * Wraps an STq v together with two attribute strings and cached digests. eF, ex and ea hash v.eF()
 * with MD5, SHA1 or SHA256 through SDb.ww on first use and keep the text in j, S or h. While v is
 * null they return the cached value, which starts out empty.
 */
namespace dxo200P {
    internal sealed class Sea {
        public string eF() {
            bool flag = this.j.Length != 0 || this.v == null;
            if (!flag) {
                this.j = SDb.ww("MD5", this.v.eF());
            }
            return this.j;
        }

        public string ex() {
            bool flag = this.S.Length != 0 || this.v == null;
            if (!flag) {
                this.S = SDb.ww("SHA1", this.v.eF());
            }
            return this.S;
        }

        public string ea() {
            bool flag = h.Length != 0 || this.v == null;
            if (!flag) {
                h = SDb.ww("SHA256", this.v.eF());
            }
            return h;
        }

        internal string q = "";
        internal string N = "";
        internal string j = "";
        internal string S = "";
        internal string h = "";
        internal STq v = null;
        internal bool dzj = false;

        public Sea() {
        }
    }
}
