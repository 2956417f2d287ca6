/*
 * Packet with tag 10 and no fields or body logic of its own.
 */
namespace QueryRewriting {
	internal sealed class MarkerPacket : Failure {
		//Constructor
		public MarkerPacket() {
			k(10);
		}
	}
}
