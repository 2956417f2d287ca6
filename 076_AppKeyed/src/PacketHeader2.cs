/*
 * Holds one decoded packet header and its optional body; HasBody requires the body flag and a
 * length above 16.
 */
namespace App.Keyed
{
	internal class PacketHeader2
	{
		public byte marker;
		public byte flags;
		public int id;
		public long bodyLength;
		public long sequence;
		public long nonce;
		public byte[] salt;
		public byte[] body;

		public bool HasBody()
		{
			bool result = (this.flags & PacketCodec.FlagHasBody) > 0L && this.bodyLength - 16L > 0L;
			return result;
		}
	}
}
