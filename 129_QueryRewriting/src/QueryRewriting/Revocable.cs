/*
 * Declares the tag 7 subpacket, stored through ChunkBase with no fields of its own.
 */
using System.Data.SqlClient;
using System.Transactions;

namespace QueryRewriting {
    /// <summary>The Revocable sub-packet.</summary>
    internal sealed class Revocable : ChunkBase {

        public Revocable() {
            InitSubpacket(7,
                    0x05, false);
            format = 0x03;
        }
    }
}
