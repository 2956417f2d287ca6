/*
 * Stores an inclusive span of packet numbers plus two references to other ranges.
 */
namespace dds240O {
	internal sealed class PacketRange {
		public long Q = -1L;
		public long x = -1L;
		public PacketRange F = null;
		public PacketRange K = null;
		public PacketRange(long packetNumber)
		{
			Q = packetNumber;
			x = packetNumber;
		}
		public PacketRange(long low, long high)
		{
			Q = low;
			x = high;
		}
		public long T()
		{
			// The count includes both ends, so a range from 5 to 7 gives 7 - 5 + 1 = 3.
			return x - Q + 1L;
		}
	}
}
