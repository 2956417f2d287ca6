namespace dds240O {
	internal sealed class dAI {
		public long Q = -1L;
		public long x = -1L;
		public dAI F = null;
		public dAI K = null;
		public dAI(long packetNumber)
		{
			Q = packetNumber;
			x = packetNumber;
		}
		public dAI(long low, long high)
		{
			Q = low;
			x = high;
		}
		public long T()
		{
			return x - Q + 1L;
		}
	}
}
