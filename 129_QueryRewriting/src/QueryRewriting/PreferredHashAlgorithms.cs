/*
 * Handles the tag 21 subpacket, which holds one hash algorithm id per byte; CopyPreferredHash and
 * AddDefaultSubpackets read and fill it.
 */
using System.Data.SqlClient;
using System.Transactions;

namespace QueryRewriting {
    /// <summary>The Preferred Hash Algorithm sub-packet.</summary>
    internal sealed class PreferredHashAlgorithms : ChunkBase {
        
        public PreferredHashAlgorithms() {
            InitSubpacket(21, 0x04,
                    false);
            format = 0x03;
        }

        /// <summary>
        /// Appends ", " and a name for each of the first GetByteCount stored bytes after the base
        /// description.
        /// </summary>
        public override string ToString()
        {
            base.ToString();
            
            byte[] pha = this.GetBytes();
            for (int i = 0; i < GetByteCount(); i++) {
                info.AppendText(", ");
                info.AppendText(PgpUtil.GetHashAlgorithmName(pha[i]));
            }
            return info.GetText();
        }
    }
}
