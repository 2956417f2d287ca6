/*
 * Handles the tag 11 subpacket, which holds one symmetric algorithm id per byte;
 * CopyPreferredSymmetric and AddDefaultSubpackets read and fill it.
 */
using System.Data.SqlClient;
using System.Transactions;

namespace QueryRewriting {
    /// <summary>The Preferred Symmetric Algorithms sub-packet.</summary>
    internal sealed class PreferredSymmetricAlgorithms : ChunkBase {
        
        public PreferredSymmetricAlgorithms() {
            InitSubpacket(11, 0x04, false);
            format = 0x03;
        }

        /// <summary>
        /// Appends ", " and a name for each of the first GetByteCount stored bytes after the base
        /// description.
        /// </summary>
        public override string ToString() {
            base.ToString();
            
            byte[] algorithms = this.GetBytes();
            for (int i = 0; i < GetByteCount(); i++) {
                info.AppendText(", ");
                info.AppendText(PgpUtil.GetSymmetricAlgorithmName(algorithms[i]));
            }
            return info.GetText();
        }
    }
}
