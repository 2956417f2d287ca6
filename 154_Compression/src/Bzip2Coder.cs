/*
 * Compresses or decompresses the first input stream into the first output stream in 4096-byte
 * chunks, chosen by the encoder flag. Writes go through a CompressionStream around the output, and
 * reads go through a DeflateInputStream around the input. An IOException from either path is
 * rethrown as PgpException.
 */
namespace Compression
{
	/// <summary>
	/// BZip2 coder.
	/// </summary>
	internal sealed class Bzip2Coder : CoderBase
	{
		private bool encoder = true;

		public Bzip2Coder(bool encoder) : base(262408L)
		{
			this.encoder = encoder;
		}

		public override void Execute()
		{
			InStream input = this.GetInputStream(0);
			OutStream output = this.GetOutputStream(0);
			try
			{
				if (this.encoder)
				{
					this.Compress(input, output);
				}
				else
				{
					this.Decompress(input, output);
				}
			}
			catch (System.IO.IOException ex)
			{
				throw new PgpException(ex);
			}
		}

		private void Compress(InStream input, OutStream output)
		{
			CompressionStream stream = new CompressionStream(output.GetWriteStream());
			try
			{
				byte[] array = new byte[4096];
				int count;
				while ((count = input.Read(array, 0, 4096)) > 0)
				{
					stream.CK(array, 0, count);
				}
			}
			finally
			{
				// Called in finally, so it runs even when a read or write throws.
				stream.ZA();
			}
		}

		private void Decompress(InStream input, OutStream output)
		{
			DeflateInputStream stream = new DeflateInputStream(input.GetReadStream());
			try
			{
				byte[] array = new byte[4096];
				int count;
				while ((count = stream.Cq(array, 0, array.Length)) > 0)
				{
					output.Write(array, 0, count);
				}
			}
			finally
			{
				stream.ZA();
			}
		}
	}
}
