/*
 * Declares the tag 3 subpacket, stored through ChunkBase with no fields of its own.
 */
using System.Data.SqlClient;
using System.Transactions;

namespace QueryRewriting {
    /// <summary>The Signature Expiration Time sub-packet.</summary>
    internal sealed class SignatureExpirationTime : ChunkBase {

        public SignatureExpirationTime() {
            InitSubpacket(3, 0x06, false);
            format = 0x03;
        }
    }
}
