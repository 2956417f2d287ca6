/*
 * Compresses with an iPZ writer at level 9, or decompresses with an ikH reader, picked by the
 * encoder flag. Either way it moves 4096-byte chunks from the first input stream to the first
 * output stream. IOExceptions become PgpException, and h or ZA runs in finally on its path even
 * when copying throws.
 */
namespace Compression
{
	/// <summary>
	/// Deflate coder.
	/// </summary>
	internal sealed class DeflateCoder : CoderBase
	{
		private int level = 9;

		private bool encoder = true;

		public DeflateCoder(bool encoder) : base(262658L)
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
			iPZ iPZ = new iPZ(output.GetWriteStream(), this.level, null);
			try
			{
				byte[] buffer = new byte[4096];
				int count;
				while ((count = input.Read(buffer, 0, 4096)) > 0)
				{
					iPZ.m(buffer, 0, count);
				}
			}
			finally
			{
				iPZ.h();
			}
		}

		private void Decompress(InStream input, OutStream output)
		{
			ikH ikH = new ikH(input.GetReadStream());
			try
			{
				ikH.u();
				byte[] buffer = new byte[4096];
				int count;
				while ((count = ikH.Cq(buffer, 0, buffer.Length)) > 0)
				{
					output.Write(buffer, 0, count);
				}
			}
			finally
			{
				ikH.ZA();
			}
		}
	}
}
