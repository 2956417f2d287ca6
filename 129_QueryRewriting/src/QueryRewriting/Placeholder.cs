/*
 * Declares the tag 10 subpacket, stored through ChunkBase with no fields of its own.
 */
using System.Data.SqlClient;
using System.Transactions;

namespace QueryRewriting {
    /// <summary>The placeholder sub-packet.</summary>
    internal sealed class Placeholder : ChunkBase {
        
        public Placeholder() {
            InitSubpacket(10, 0x04, false);
            format = 0x03;
        }
    }
}
