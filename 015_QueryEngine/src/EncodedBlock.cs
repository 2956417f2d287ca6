/*
 * Pairs encoded bytes with the ExtraBytes count that DerCodec.EncodeBlock sets and WriteEncoded
 * reads.
 */
namespace QueryEngine
{
    internal sealed class EncodedBlock
    {
        internal byte[] Content;
        internal int ExtraBytes = 0;

        public EncodedBlock()
        {
        }
    }
}
