/*
 * Row reader: Advance moves on, GetValue and IsNullAt read columns by index, and BatchCount
 * reports an int count.
 */
namespace DataProvider
{
	internal interface IBatchReader
	{
		bool Advance();
		object GetValue(int index);
		int BatchCount();
		void Close();
		bool HasPendingRows();
		bool IsNullAt(int index);
		bool CanSeek();
	}
}
