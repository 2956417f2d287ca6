/*
 * Declares the tag 28 subpacket, stored through ChunkBase with no fields of its own.
 */
using System.Data.SqlClient;
using System.Transactions;

namespace QueryRewriting {
    /// <summary>The signer UID.</summary>
    internal sealed class SignersUserId : ChunkBase {
        public SignersUserId() {
            InitSubpacket(28, 0x01, false);
            format = 0x03;
        }
    }
}
