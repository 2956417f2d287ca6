/*
 * Declares the tag 6 subpacket, stored through ChunkBase with no fields of its own.
 */
using System.Data.SqlClient;
using System.Transactions;

namespace QueryRewriting {
    /// <summary>The Regular Expression sub-packet.</summary>
    internal sealed class RegularExpression : ChunkBase {

        public RegularExpression() {
            InitSubpacket(6,
                    0x01, false);
            format = 0x03;
        }
    }
}
