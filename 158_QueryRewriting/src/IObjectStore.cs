/*
 * Writable object source. SetValue addresses a cell by ordinal, by row and ordinal, or by column
 * name.
 */
namespace QueryRewriting {
	internal interface IObjectStore : IObjectSource
	{
		void BeginRow();

		void SetValue(int ordinal, object value);

		void SetValue(int row, int ordinal, object value);

		void SetValue(string name, object value);

		bool IsModified();

		void EndRow();
	}
}
