using System.IO;

namespace ConnectionProperties
{
	interface IStreamMerger
	{
		/// <summary>
		/// Offset and length are longs, and progress goes to the IRangeWriter.
		/// </summary>
		void Merge(Stream source, Stream target, long offset, long length, IRangeWriter progress);
    }
}
