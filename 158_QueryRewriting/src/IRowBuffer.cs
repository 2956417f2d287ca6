/*
 * Reports the buffered row count and the current row.
 */
namespace QueryRewriting {
	internal interface IRowBuffer
	{
		int GetBufferedCount();

		IRowList2 GetCurrentRow();
	}
}
