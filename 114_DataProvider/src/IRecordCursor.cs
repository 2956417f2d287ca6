/*
 * Scrollable cursor that moves back, forward or to a position, each move returning a bool, with
 * column access by index.
 */
namespace DataProvider
{
	internal interface IRecordCursor
	{
		bool MovePrevious();
		bool MoveNext();
		bool MoveAbsolute(int position);
		void Close();
		ColumnInfo[] GetColumns();
		object GetValue(int index);
		/// <summary>
		/// GetTypedValue adds an int type selector to the GetValue form.
		/// </summary>
		object GetTypedValue(int index, int type);
		int GetColumnCount();
		int GetResultIndex();
		void SetOptions(FilterSpec filter);
	}
}
