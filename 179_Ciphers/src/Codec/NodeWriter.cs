/*
 * Writes each pending child into a fresh local buffer, then passes that buffer's result to the
 * target codec; a pending child that is not a SegmentWriter causes a throw. Also holds small
 * generic helpers that tag tool strip items and import RSA keys.
 */
using System.Security.Cryptography;
using System.Windows.Forms;

namespace Codec
{
	internal sealed class NodeWriter : BufferedDecoder
	{
		public NodeWriter()
		{
			this.outputOffset = 48;
		}

		public override void WriteTo(BerCodec data)
		{
			BerCodec content = new BerCodec();
			// Children are only staged in the local buffer, so a rejected item throws before
			// anything reaches data.
			for (int i = 0; i < this.Pending.Size(); i++)
			{
				if (!(this.Pending.Get(i) is SegmentWriter))
				{
					throw new DecodeException(222, ErrorFormatter.Ⴈ(9, 1143079931, null, 5));
				}
				((FrameWriter)this.Pending.Get(i)).WriteTo(content);
			}
			content.ႣႰ(this.outputOffset);
			data.ႣႷ(content.ReadHeader());
		}

		protected internal override Base64Decoder CreateChunk()
		{
			return new SegmentWriter() as Base64Decoder;
		}

		static NodeWriter()
		{
			PacketCodec.RegisterResourceResolver();
		}

		internal static void TagItem<T, T2>(T t1, T2 key, char P_2, int P_3) where T : ToolStripItem
		{
			t1.Tag = key;
		}

		internal static void ImportRsaKey<T>(T t1, RSAParameters key, char P_2, char P_3) where T : RSA
		{
			t1.ImportParameters(key);
		}
	}
}
