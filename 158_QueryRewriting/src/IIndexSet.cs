/*
 * Row set with add, remove, count, clear and a Next accessor.
 */
namespace QueryRewriting {
	internal interface IIndexSet
	{
		void Add(IRowList2 row);

		void Remove(IRowList2 row);

		IRowList2 Next();

		int GetCount();

		void Clear();
	}
}
