/*
 * PjH hands both of its overrides, oE and bQ, unchanged to one PjK created with each PjH, and
 * returns whatever that PjK returns.
 */
namespace brarenex {
    using System.Runtime.CompilerServices;

    internal class PjH : brarenex.jC {
        // Methods
        public override brarenex.PMb<string> oE() {
            brarenex.PMb<string> pMb1 = this.introspector.oE();
            return pMb1;
        }

        public override string bQ(string str, brarenex.wz connectioncontext) {
            string text1 = this.introspector.bQ(str, connectioncontext);
            return text1;
        }

        // Fields        
        private brarenex.PjK introspector = new brarenex.PjK();
    }
}
