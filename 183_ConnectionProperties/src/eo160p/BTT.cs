/*
 * A mutable bag of public fields with a constructor that sets their starting values: P starts
 * empty, b at 1, dfo at 2, dfq at 0, the other numeric fields at 0, and every other string or
 * nullable field at null. BTO reads n as its precision and dft as its scale.
 */
using BOv;

namespace eo160p {
    internal sealed class BTT {
        public string P;
        public short V;
        public int O;
        public string S;
        public string y;
        public string C;
        public short b;
        public short R;
        public short dfo;
        public System.Nullable<short> dfp;
        public short i;
        public System.Nullable<short> dfq;
        public string E;
        public System.Nullable<short> dfr;
        public System.Nullable<short> dfs;
        public short n;
        public System.Nullable<short> dft;
        public System.Nullable<int> dfu;
        public System.Nullable<short> dfv;

        public BTT() {
            P = string.Empty;
            V = 0;
            this.O = 0;
            S = null;
            this.y = null;
            C = null;
            b = 1;
            R = 0;
            dfo = 2;
            dfp = null;
            i = 0;
            dfq = new System.Nullable<short>(0);
            E = null;
            dfr = null;
            dfs = null;
            n = 0;
            dft = null;
            dfu = null;
            dfv = null;
        }
    }
}
