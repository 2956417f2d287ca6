/*
 * Row set with add, count, clear and a collection view of its rows.
 */
namespace QueryRewriting {
	internal interface IIdentitySet
	{
		void Add(IRowList2 row);

		int GetCount();

		System.Collections.Generic.ICollection<IRowList2> GetRows();

		void Clear();
	}
}
