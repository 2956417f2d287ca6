/*
 * Feed takes a byte array and returns a bool; IStreamSink.SetVerifier accepts this type.
 */
namespace DataProvider
{
	internal interface IChecksum
	{
		bool Feed(byte[] data);
	}
}
