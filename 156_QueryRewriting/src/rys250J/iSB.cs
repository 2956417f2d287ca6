/*
 * Runs the inherited client setup through y, then calls eay.W without arguments.
 */
using EvdeFen.ODBC;

namespace rys250J {
    class iSB : iAZ, AY {
        public string xn() {
            string name = "";
            return name;
        }

        public void aY(iej options) {
            y(options);
            eay.W();
        }
    }
}
