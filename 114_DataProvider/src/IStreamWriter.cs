/*
 * Stream-like contract with capability checks, whole-buffer and ranged reads and writes, capacity,
 * limit, mode, flushing and position.
 */
namespace DataProvider
{
	internal interface IStreamWriter
	{
		bool SupportsSeek();
		bool SupportsRead();
		bool SupportsWrite();
		bool SupportsLength();
		bool SupportsPosition();
		/// <summary>
		/// SetSizeHint pairs a long size with a SeekMode.
		/// </summary>
		void SetSizeHint(long size, SeekMode mode);
		/// <summary>
		/// ReadAll and WriteAll take a whole array, while ReadChunk and WriteRange take a range of
		/// it.
		/// </summary>
		int ReadAll(byte[] buffer);
		int ReadChunk(byte[] buffer, int offset, int count);
		void WriteAll(byte[] buffer);
		void WriteRange(byte[] buffer, int offset, int count);
		void SetCapacity(long capacity);
		void SetLimit(long limit);
		void SetMode(int mode);
		void Flush();
		void Close();
		long GetPosition();
	}
}
