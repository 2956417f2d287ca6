/*
 * Single Write taking a byte array with an offset and count, the usual buffer-range shape.
 */
namespace DataProvider
{
	internal interface IByteSink
	{
		void Write(byte[] buffer, int offset, int count);
	}
}
