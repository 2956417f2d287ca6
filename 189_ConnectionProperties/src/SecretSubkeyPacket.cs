/*
 * SecretKeyPacket variant that calls V(7) after the base constructor's V(5).
 */
using ConnectionProperties;
namespace ConnectionProperties {
    internal sealed class SecretSubkeyPacket : SecretKeyPacket {
        public SecretSubkeyPacket()
        {
            this.V(7);
        }
    }
}
