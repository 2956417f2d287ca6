/*
 * Reuses PublicKeyPacket wholly; its constructor calls V(14) after the base's V(6).
 */
namespace ConnectionProperties
{
    internal sealed class PublicSubkeyPacket : PublicKeyPacket
    {
        internal static byte[] ScratchBuffer;

        public PublicSubkeyPacket()
        {
            this.V(14);
        }
    }
}
