/*
 * Read fills a buffer range and returns an int, mirroring IByteSink's parameters.
 */
namespace DataProvider
{
	internal interface IByteSource
	{
		int Read(byte[] buffer, int offset, int count);
	}
}
