/*
 * Appends byte ranges, returns them as an array and reports the length as long; IDataAccumulator
 * has the same members.
 */
namespace DataProvider
{
	internal interface IByteAccumulator
	{
		void Append(byte[] buffer, int offset, int count);
		byte[] ToArray();
		long GetLength();
	}
}
