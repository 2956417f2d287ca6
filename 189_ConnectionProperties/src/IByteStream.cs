using System.IO;

namespace ConnectionProperties
{
	interface IByteStream
	{
		void CopyFrom(Stream stream);

		void Reset();

		void Rewind();

		byte ReadByte(int offset);

		/// <summary>
		/// Crc takes the length first, then the seed and polynomial.
		/// </summary>
		uint Crc(int length, uint seed, uint polynomial);

		uint Position();
    }
}
