/*
 * Holds object stores: it creates, adds and removes them, hands out sources by index, and sets
 * column names.
 */
namespace QueryRewriting {
	internal interface IObjectTree
	{
		void SetColumns(int count, string[] names);

		IObjectStore CreateStore();

		void Add(IObjectStore store);

		IObjectSource GetSource(int index);

		bool IsEmpty();

		void Remove(IObjectStore store);

		void Clear();
	}
}
