namespace dds240O {
	internal sealed class dAd {
		public byte[] B = null;
		public long v = 0L;
		public int G = 0;
		public dAd(byte[] id)
		{
			B = id;
		}
		public dAd(byte[] id, long sequenceNumber)
		{
			B = id;
			v = sequenceNumber;
		}
	}
}
