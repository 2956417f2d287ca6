/*
 * Encodes and decodes a record of three parts in fixed order: a LookupTable, a RenderStage and a
 * ChainedStage. Serialize nests all three in one segment tagged with Channel, and ReadChunk reads
 * them back in the same order, returning early at the first part that is not yet completed. A
 * static helper returns a block size behind a key check.
 */
using Ciphers;
using System.Security;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography;
using MelmeTro.core.j2cs;
namespace Ciphers
{
	internal sealed class BranchStage : FrameReader
	{
		internal LookupTable Primary = new LookupTable();

		internal RenderStage Secondary = new RenderStage();

		internal ChainedStage Chain;

		public BranchStage()
		{
			Channel = 48;
			Chain = new ChainedStage();
		}

		public BranchStage(IBlockWriter b)
		{
			Channel = 48;
			Chain = new ChainedStage(b);
		}

		public override void Serialize(BerStream output)
		{
			BerStream inner = new BerStream();
			Primary.Serialize(inner);
			Secondary.Serialize(inner);
			Chain.Serialize(inner);
			inner.SetStateLength(Channel);
			output.WriteSegment(inner.EncodeToSegment());
		}

		protected internal override int ReadChunk(byte[] data, int offset)
		{
			// Each part reads from the offset where the previous part stopped.
			offset = Primary.ReadFrame(data, offset);
			if (!Primary.Completed)
			{
				return offset;
			}
			offset = Secondary.ReadFrame(data, offset);
			if (!Secondary.Completed)
			{
				return offset;
			}
			offset = Chain.ReadFrame(data, offset);
			if (!Chain.Completed)
			{
				return offset;
			}
			offset = SkipBytes(data, offset);
			return offset;
		}

		[System.Security.SecuritySafeCritical]
		static BranchStage()
		{
			ResourceProvider.RegisterResourceResolver();
		}

		[System.Security.SecuritySafeCritical]
		internal static int GetBlockSize<T0>(T0 algorithm, char key, short check) where T0 : SymmetricAlgorithm
		{
			// Key 70 with check 0 gives 1 here and returns 4; only an XOR of 69 returns BlockSize.
			if ((key ^ check) - 69 != 0)
			{
				return 4;
			}
			return algorithm.BlockSize;
		}
	}
}
