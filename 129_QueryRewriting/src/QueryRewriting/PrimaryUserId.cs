/*
 * Declares the tag 25 subpacket, stored through ChunkBase with no fields of its own.
 */
using System.Data.SqlClient;
using System.Transactions;

namespace QueryRewriting {
    /// <summary>Primary user ID sub-packet.</summary>
    internal sealed class PrimaryUserId : ChunkBase {
        
        public PrimaryUserId() {
            InitSubpacket(25, 0x05, false);
            format = 0x03;
        }
    }
}
