using System.Text;

namespace ConnectionProperties
{
	interface IBufferReader
	{
		bool Peek(int index, int length);

		/// <summary>
		/// Returns its results only through out parameters. The bool return is the only in-band
		/// status.
		/// </summary>
		bool ReadChunk(int index, out byte[] buffer, out int offset, out int length, out Encoding encoding);
    }
}
