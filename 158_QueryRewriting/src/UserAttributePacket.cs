/*
 * Packet with tag 17 and no fields or body logic of its own.
 */
namespace QueryRewriting
{
	internal sealed class UserAttributePacket : Failure {
		/**
		* Initialize 
		*/
		public UserAttributePacket() {
			k(17);
		}
	}
}
