/*
 * Copies the first input stream to the first output stream unchanged, in 4096-byte chunks, until
 * Read returns zero or less.
 */
namespace Compression
{
	/// <summary>
	/// Copy coder.
	/// </summary>
	internal sealed class CopyCoder : CoderBase
	{
		public CopyCoder() : base(0L)
		{
		}

		public override void Execute()
		{
			InStream input = this.GetInputStream(0);
			OutStream output = this.GetOutputStream(0);
			byte[] array = new byte[4096];
			int count;
			while ((count = input.Read(array, 0, 4096)) > 0)
			{
				output.Write(array, 0, count);
			}
		}
	}
}
