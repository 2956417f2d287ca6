/*
 * List of IDataValue items with extra access by index, cloning and explicit capacity. Besides Add
 * from IList, it offers AddFlattened, InsertFirst, and AddAll for another row.
 */
namespace QueryRewriting {
	internal interface IRowList2 : System.Collections.Generic.IList<IDataValue>, System.Collections.Generic.ICollection<IDataValue>, System.Collections.Generic.IEnumerable<IDataValue>, System.Collections.IEnumerable
	{
		int GetLength();

		int GetId();

		IDataValue GetValueAt(int index);

		void AddFlattened(IDataValue value);

		void InsertFirst(IDataValue value);

		IRowList2 Clone();

		void AddAll(IRowList2 other);

		int GetCapacity();

		void SetCapacity(int capacity);
	}
}
