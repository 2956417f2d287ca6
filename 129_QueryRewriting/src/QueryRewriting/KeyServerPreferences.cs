/*
 * Declares the tag 23 subpacket, which AddDefaultSubpackets fills with a single byte for new
 * certifications.
 */
using System.Data.SqlClient;
using System.Transactions;

namespace QueryRewriting {
    /// <summary>The Key Server Preferences sub-packet.</summary>
    internal sealed class KeyServerPreferences : ChunkBase {
        public KeyServerPreferences() {
            InitSubpacket(23, 0x04, false);
            format = 0x03;
        }
    }
}
