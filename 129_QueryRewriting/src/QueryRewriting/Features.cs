/*
 * Declares the tag 30 subpacket; GetFeatures reads its first byte and AddDefaultSubpackets fills
 * it with one byte.
 */
using System.Data.SqlClient;
using System.Transactions;

namespace QueryRewriting {
    /// <summary>The Features sub-packet.</summary>
    internal sealed class Features : ChunkBase {

        public Features() {
            InitSubpacket(30, 0x04, false);
            format = 0x03;
        }
    }
}
