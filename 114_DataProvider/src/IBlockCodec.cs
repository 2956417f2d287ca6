/*
 * Processes buffer ranges through Process, ends with Finish at an offset, and has a block size
 * that can be set and read.
 */
namespace DataProvider
{
	internal interface IBlockCodec
	{
		int Process(byte[] buffer, int offset, int count);
		int Finish(byte[] buffer, int offset);
		void Reset();
		void Initialize();
		void SetBlockSize(int size);
		int GetBlockSize();
	}
}
