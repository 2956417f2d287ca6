/*
 * Transforms rows from RowEventArgs, with a separate call for the first row.
 */
namespace DataProvider
{
	internal interface IRowSink
	{
		void Transform(RowEventArgs args);
		void TransformFirst(RowEventArgs args);
	}
}
