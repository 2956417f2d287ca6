/*
 * Calls y, then eay.Su when eay.Tj returns false; the finally block calls eay.Sw on success or
 * failure unless d(eaz) returns true.
 */
namespace rys250J
{
    internal class iSA : iAZ, AY {
        
        public System.String xn() {
            string result;
            result = "";
            return result;
        }
        
        public void aY(iej context) {
            try {
                    y(context);
                    if (!eay.Tj()) {
                        eay.Su();
                    }
            } catch (de) {
                // With S set and an RFCUrl given, a formatted error built from f and B replaces
                // the caught one; otherwise it is rethrown as is.
                if ((S 
                    && !tQ.nd(context.RC("RFCUrl")))) {
                    throw iSW.j("ERROR: {0}. Message: {1}", f, B);
                }
                else {
                    throw;
                }
            }
            finally {
                if (!d(eaz)) {
                    eay.Sw();
                }
            }
        }
    }
}
