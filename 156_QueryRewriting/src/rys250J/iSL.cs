/*
 * Pairs a client with an identifier that tQ.M generates when the object is built; Kp calls Sw on
 * the client if its Tj returns true and then sets the identifier to null.
 */
namespace rys250J
{
    /// <summary>
    /// Stores a transaction for SAP
    /// </summary>
    internal class iSL : LP {
        
        private inA client = null;
        
        private System.String transactionId = null;
        
        public iSL() {
            this.transactionId = tQ.M();
        }
        
        public void Kp() {
            if (((this.client != null) 
                        && this.client.Tj())) {
                this.client.Sw();
            }
            // After Kp, r returns null while q still returns the same client.
            this.transactionId = null;
        }
        
        public void e(inA value) {
            this.client = value;
        }
        
        public inA q() {
            inA result ;
            result = this.client;
            return result;
        }
        
        public System.String r() {
            string result ;
            result = this.transactionId;
            return result;
        }
    }
}
