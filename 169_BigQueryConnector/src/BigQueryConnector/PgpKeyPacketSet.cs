/*
 * Keeps one key's raw bytes, a packet buffer and a tag, all three set together by a single
 * LoadPackets call.
 */
namespace BigQueryConnector
{
	internal sealed class PgpKeyPacketSet : SchemaItemBase
	{
		private int packetTag;
		private PgpDataBuffer keyData = new PgpDataBuffer();
		private PgpDataBuffer packetData = new PgpDataBuffer();
		public PgpKeyPacketSet()
		{
		}
		public void LoadPackets(byte[] data, int length, PgpDataBuffer packets, int tag)
		{
			this.keyData.p(data, length);
			this.packetData.t(packets);
			this.packetTag = tag;
		}
	}
}
