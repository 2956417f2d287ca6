/*
 * A public key packet that differs only by using tag 14.
 */
namespace QueryRewriting {
    internal sealed class PublicSubkeyPacket : PublicKeyPacket {
        public PublicSubkeyPacket() {
            SetTag(14);
        }
    }
}
