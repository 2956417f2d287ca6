/*
 * Decompresses LZMA2 data from the input stream to the output stream. The dictionary size comes
 * from the one property byte given by SetProperties, which must come before Execute. Decoded data
 * is copied through a 1 MiB buffer until w on the YHS reader returns 0 or less.
 */
namespace Compression
{
	/// <summary>
	/// LZMA2 decoder.
	/// </summary>
	internal sealed class Lzma2Decoder : CoderBase
	{
		private ByteStream input;

		private ByteStream output;

		private byte[] properties;

		public Lzma2Decoder() : base(33L)
		{
		}

		public override void Execute()
		{
			try
			{
				if (this.properties.Length != 1 || (int)(this.properties[0] & byte.MaxValue) > 37)
				{
					throw new YPi("Unsupported LZMA2 properties");
				}
				// The dictionary size is 2 or 3, taken from the low bit, shifted left by half the
				// byte plus 11: 0 gives 4096, 1 gives 6144 and 18 gives 2 MiB.
				int num = 2 | (int)(this.properties[0] & 1);
				num <<= (int)(this.properties[0] >> 1) + 11;
				YHS yHS = new YHS(this.input, num);
				int num2 = 1048576;
				byte[] buffer = new byte[num2];
				while (true)
				{
					int num3 = yHS.w(buffer, 0, num2);
					if (num3 <= 0)
					{
						break;
					}
					this.output.CK(buffer, 0, num3);
				}
				this.output.ZZ();
			}
			catch (System.IO.IOException ex)
			{
				throw new PgpException(ex);
			}
		}

		public override void SetProperties(byte[] coderPropertiesFromStream)
		{
			this.properties = coderPropertiesFromStream;
		}

		public override void SetInputStream(int index, InStream stream)
		{
			base.SetInputStream(index, stream);
			this.input = stream.GetReadStream();
		}

		public override void SetOutputStream(int index, OutStream stream)
		{
			base.SetOutputStream(index, stream);
			this.output = stream.GetWriteStream();
		}
	}
}
