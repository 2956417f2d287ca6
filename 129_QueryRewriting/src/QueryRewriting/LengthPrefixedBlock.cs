/*
 * Packet type created for tag 19, set up through ChunkBase.Initialize(19, 4).
 */
namespace QueryRewriting {
    internal sealed class LengthPrefixedBlock : ChunkBase {
        public LengthPrefixedBlock() : base() {
            this.Initialize(19, 4);
        }
    }
}
