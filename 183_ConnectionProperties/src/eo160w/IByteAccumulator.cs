/*
 * Contract for appending byte ranges taken from buffers and reading them back as one array, with
 * the total length as a 64-bit count.
 */
namespace eo160w
{
	internal interface IByteAccumulator
	{
		void Append(byte[] buffer, int offset, int length);

		byte[] ToArray();

		long GetLength();
	}
}
