/*
 * Downloads the bytes behind one link: Uc sends a "get" request through a new hA client and keeps
 * the reply, which s() returns (null before Uc runs). UM always returns an empty list.
 */
namespace fi240Q {
    internal sealed class Cht : OFV {
        private hs link;
        private byte[] data;
        public Cht(hs link) {
            this.link = link;
        }
        public void Uc() {
            hC request = new hC(this.link);
            hA client = new hA();
            this.data = client.n(request, "get");
        }
        public byte[] s() {
            byte[] result = this.data;
            return result;
        }
        public OGI<hIA> UM() {
            OGI<hIA> result = new OGI<hIA>();
            return result;
        }
    }
}
