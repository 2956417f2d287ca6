/*
 * Declares the subpacket class that SignaturePacket.CreateSubpacket builds for tag 4, stored
 * through ChunkBase with no fields of its own.
 */
using System.Data.SqlClient;
using System.Transactions;

namespace QueryRewriting {
    /// <summary>The Exportable Certification sub-packet.</summary>
    internal sealed class Exportable : ChunkBase {
        public Exportable() {
            InitSubpacket(4, 0x05,
                    false);
            format = 0x03;
        }
    }
}
