/*
 * Declares the tag 16 subpacket; SetIssuerKeyId creates it in the unhashed list and GetIssuerKeyId
 * reads it.
 */
using System.Data.SqlClient;
using System.Transactions;

namespace QueryRewriting {
    /// <summary>The Issuer keyID sub-packet.</summary>
    internal sealed class IssuerKeyId : ChunkBase {
        
        public IssuerKeyId() {
            InitSubpacket(16, 0x03, false);
            format = 0x03;
        }
    }
}
