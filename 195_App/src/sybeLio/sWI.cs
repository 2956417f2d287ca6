/*
 * Wraps an sDh client built for the given server and port, passing each call straight through to
 * it and returning its result where the client returns one.
 */
using EvdeFen.Ck361B0C;

namespace sybeLio {
    internal class sWI {
        private sWZ client;
        private string server;
        private int port;

        public sWI(string server, int port) {
            this.server = server;
            this.port = port;
            // The client is created once here, so every call made through one sWI goes to the same
            // client.
            client = new sDh(server, port);
        }

        public string O(string value) {
            return client.nc(value);
        }

        public void M(int value) {
            client.nn(value);
        }

        public void t(string value) {
            client.ng(value);
        }

        public void w(PT value) {
            client.np(value);
        }

        public void C(string value) {
            client.nm(value);
        }

        public void r(sqr value) {
            client.no(value);
        }

        public void B(byte[] value) {
            client.nk(value);
        }

        public void K(string value) {
            client.nv(value);
        }

        public void i(string value) {
            client.nz(value);
        }

        public void a(int value) {
            client.gu(value);
        }

        public void V(string value) {
            client.gF(value);
        }

        public void e(string value) {
            client.gQ(value);
        }

        public void J(int value) {
            client.gl(value);
        }

        public bool Y() {
            return client.pF();
        }

        public void L(bool value) {
            client.gH(value);
        }

        public void r() {
            client.pQ();
        }

        public void a() {
            client.pH();
        }

        public void G() {
            client.pj();
        }

        public void d() {
            client.pA();
        }
    }
}
