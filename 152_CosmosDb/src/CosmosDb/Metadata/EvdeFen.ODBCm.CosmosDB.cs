/*
 * A stateless block writer whose write and checksum overrides forward their arguments unchanged to
 * static BlockHelper calls.
 */
namespace CosmosDb.Metadata
{
	internal sealed class BlockWriter : BlockWriterBase
	{
		public override void WriteBlock(long position, byte[] buffer, int offset, int count)
		{
			BlockHelper.E(position, buffer, offset, count);
		}

		public override long ComputeChecksum(byte[] buffer, int offset, int count)
		{
			long checksum = BlockHelper.WL(buffer, offset, count);
			return checksum;
		}
	}
}
