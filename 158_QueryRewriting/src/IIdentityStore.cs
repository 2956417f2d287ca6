/*
 * Combines both identity interfaces. The GetCount redeclared here hides theirs, and one public
 * implementation satisfies all three.
 */
namespace QueryRewriting {
	internal interface IIdentityStore : IIdentitySet, IIdentityCollection
	{
		int GetCount();

		void Flush();

		void Remove(IRowList2 row);

		void AddRange(System.Collections.Generic.ICollection<IRowList2> rows, int count);
	}
}
