/*
 * Same members as IByteAccumulator: append byte ranges, read them back as an array, and report a
 * long length.
 */
namespace DataProvider
{
	internal interface IDataAccumulator
	{
		void Append(byte[] buffer, int offset, int count);
		byte[] ToArray();
		long GetLength();
	}
}
