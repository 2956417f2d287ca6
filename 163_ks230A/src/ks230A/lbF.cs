/*
 * Holds a volatile cancelled flag that g sets to true.
 */
using System.Runtime.CompilerServices;


namespace ks230A {
    internal class lbF {
		private volatile bool cancelled = false;
        public void g() {
            cancelled = true;
        }
    }
}
