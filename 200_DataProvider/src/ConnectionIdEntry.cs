/*
 * Pairs a connection ID's byte array, stored by reference, with a sequence number and an index
 * defaulting to 0.
 */
namespace DataProvider
{
	internal sealed class ConnectionIdEntry
	{
		public byte[] Bytes = null;
		public long Sequence = 0L;
		public int Index = 0;

		public ConnectionIdEntry(byte[] u)
		{
			this.Bytes = u;
		}
		public ConnectionIdEntry(byte[] u, long b)
		{
			this.Bytes = u;
			this.Sequence = b;
		}
	}
}
