/*
 * Secret-subkey packet that differs from SecretKeyPacket only by using tag 7.
 */
namespace ConnectionProperties {
	internal sealed class SecretSubkeyPacket : SecretKeyPacket {
		public SecretSubkeyPacket()
		:
		base() {
			
			base.SetTag(7);
		}
	}
}
