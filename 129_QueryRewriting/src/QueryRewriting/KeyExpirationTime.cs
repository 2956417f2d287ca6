/*
 * Declares the tag 9 subpacket whose value SignaturePacket.GetKeyExpirationTime reads as an
 * unsigned 32-bit number.
 */
using System.Data.SqlClient;
using System.Transactions;

namespace QueryRewriting {
    /// <summary>The Key Expiration Time sub-packet.</summary>
    internal sealed class KeyExpirationTime : ChunkBase {
        
        public KeyExpirationTime() {
            InitSubpacket(9, 0x06, false);
            format = 0x03;
        }
    }
}
