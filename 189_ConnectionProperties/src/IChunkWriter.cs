using System;

namespace ConnectionProperties
{
	interface IChunkWriter
	{
		void Flush();

		/// <summary>
		/// Writes chunks by index. The last flag marks the final chunk.
		/// </summary>
		void WriteChunk(int index, byte[] data, bool last);

		void WriteError(int index, Exception exception);
    }
}
