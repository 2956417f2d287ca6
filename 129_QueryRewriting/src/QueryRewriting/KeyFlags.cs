/*
 * Declares the tag 27 subpacket; SignaturePacket.GetKeyFlags uses only the first byte of its
 * value.
 */
using System.Data.SqlClient;
using System.Transactions;

namespace QueryRewriting {
    /// <summary>The Key flags sub-packet.</summary>
    internal sealed class KeyFlags : ChunkBase {
        
        public KeyFlags() {
            InitSubpacket(27, 0x04, false);
            format = 0x03;
        }
    }
}
