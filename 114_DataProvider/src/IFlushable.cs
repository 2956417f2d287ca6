/*
 * Single Release call with no arguments and no result.
 */
namespace DataProvider
{
	internal interface IFlushable
	{
		void Release();
	}
}
