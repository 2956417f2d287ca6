/*
 * Declares the tag 2 subpacket; AddDefaultSubpackets stamps it with the current time and version 4
 * GetCreationTime reads it.
 */
using System.Data.SqlClient;
using System.Transactions;

namespace QueryRewriting {
    /// <summary>The Signature creation time sub-packet.</summary>
    internal sealed class SignatureCreationTime : ChunkBase {
        
        
        public SignatureCreationTime() {
            InitSubpacket(2, 0x02, false);
            format = 0x03;
        }
    }
}
