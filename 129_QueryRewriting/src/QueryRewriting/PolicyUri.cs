/*
 * Declares the tag 26 subpacket, stored through ChunkBase with no fields of its own.
 */
using System.Data.SqlClient;
using System.Transactions;

namespace QueryRewriting {
    /// <summary>The Policy URI sub-packet.</summary>
    internal sealed class PolicyUri : ChunkBase {

        public PolicyUri() {
            InitSubpacket(26, 0x01, false);
            format = 0x03;
        }
    }
}
