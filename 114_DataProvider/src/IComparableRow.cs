/*
 * Child list that compares itself with another row, giving an int, and can clone or assign itself.
 */
namespace DataProvider
{
	internal interface IComparableRow : IChildList, System.Collections.Generic.IList<IListItem>, System.Collections.Generic.ICollection<IListItem>, System.Collections.Generic.IEnumerable<IListItem>, System.Collections.IEnumerable
	{
		int Compare(IComparableRow other);
		/// <summary>
		/// Clone returns IComparableRow, while the inherited Copy yields only IChildList.
		/// </summary>
		IComparableRow Clone();
		void Assign(IComparableRow source);
	}
}
