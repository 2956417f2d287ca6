/*
 * Declares the tag 24 subpacket, stored through ChunkBase with no fields of its own.
 */
using System.Data.SqlClient;
using System.Transactions;

namespace QueryRewriting {
    /// <summary>The Preferred Key Server sub-packet.</summary>
    internal sealed class PreferredKeyServer : ChunkBase {
        
        public PreferredKeyServer() {
            InitSubpacket(24, 0x01, false);
            format = 0x03;
        }
    }
}
