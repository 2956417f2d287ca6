/*
 * Declares the subpacket class that SignaturePacket.CreateSubpacket builds for tag 32, stored
 * through ChunkBase with no fields of its own.
 */
using System.Data.SqlClient;
using System.Transactions;

namespace QueryRewriting {
    /// <summary>The Embedded Signature sub-packet.</summary>
    internal sealed class EmbeddedSignature : ChunkBase {
        
        public EmbeddedSignature() {
            InitSubpacket(32, 0x04, false);
            format = 0x03;
        }
    }
}
