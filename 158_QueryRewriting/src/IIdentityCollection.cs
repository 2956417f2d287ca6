/*
 * Gives a row count and adds a whole collection of IRowList2 rows at once.
 */
namespace QueryRewriting {
	internal interface IIdentityCollection
	{
		int GetCount();

		void AddRange(System.Collections.Generic.ICollection<IRowList2> rows);
	}
}
