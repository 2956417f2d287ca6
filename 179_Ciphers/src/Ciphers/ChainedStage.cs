/*
 * Encodes and decodes three parts in fixed order, a UiHelper, a CertificateHelper2 and an
 * OutputFilter. It nests them in one Channel-tagged segment on write and reads them back in the
 * same order, stopping at the first part that is not yet completed. The constructor used sets the
 * OutputFilter's channel: 128 without a block writer, 160 with one.
 */
using Ciphers;
using System.IO;
using MelmeTro.core.j2cs;
namespace Ciphers
{
	internal sealed class ChainedStage : FrameReader
	{
		internal OutputFilter Pipeline;

		internal UiHelper Head = new UiHelper();

		internal CertificateHelper2 Spare = new CertificateHelper2();

		public ChainedStage()
		{
			Channel = 48;
			Pipeline = new OutputFilter();
			Pipeline.SetChannel(128);
		}

		public ChainedStage(IBlockWriter b)
		{
			Channel = 48;
			Pipeline = new OutputFilter(b);
			Pipeline.SetChannel(160);
		}

		public override void Serialize(BerStream output)
		{
			BerStream inner = new BerStream();
			Head.Serialize(inner);
			Spare.Serialize(inner);
			Pipeline.Serialize(inner);
			inner.SetStateLength(Channel);
			output.WriteSegment(inner.EncodeToSegment());
		}

		protected internal override int ReadChunk(byte[] data, int offset)
		{
			offset = Head.ReadFrame(data, offset);
			if (!((FrameReader)Head).Completed)
			{
				return offset;
			}
			offset = Spare.ReadFrame(data, offset);
			if (!Spare.Completed)
			{
				return offset;
			}
			offset = Pipeline.ReadFrame(data, offset);
			if (!((FrameReader)Pipeline).Completed)
			{
				return offset;
			}
			offset = SkipBytes(data, offset);
			return offset;
		}

		[System.Security.SecuritySafeCritical]
		static ChainedStage()
		{
			ResourceProvider.RegisterResourceResolver();
		}

		[System.Security.SecuritySafeCritical]
		internal static void CloseReader<T0>(T0 reader, int key, char check) where T0 : TextReader
		{
			// Closes the reader only when check XOR key is 45; any other pair leaves it open.
			if ((check ^ key) - 45 == 0)
			{
				reader.Close();
			}
		}
	}
}
