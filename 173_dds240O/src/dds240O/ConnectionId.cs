/*
 * Holds a connection id's bytes and, when given, its sequence number, otherwise 0.
 */
namespace dds240O {
	internal sealed class ConnectionId {
		public byte[] B = null;
		public long v = 0L;
		public int G = 0;
		public ConnectionId(byte[] id)
		{
			B = id;
		}
		public ConnectionId(byte[] id, long sequenceNumber)
		{
			B = id;
			v = sequenceNumber;
		}
	}
}
