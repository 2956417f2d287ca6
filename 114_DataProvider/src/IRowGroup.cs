/*
 * Row list that can reset its position, advance to a row and append rows.
 */
namespace DataProvider
{
	internal interface IRowGroup : IChildList, System.Collections.Generic.IList<IListItem>, System.Collections.Generic.ICollection<IListItem>, System.Collections.Generic.IEnumerable<IListItem>, System.Collections.IEnumerable
	{
		void ResetPosition();
		IChildList Advance();
		void Append(IChildList row);
		/// <summary>
		/// Object.GetHashCode is public, so every implementing class satisfies this member without
		/// extra code.
		/// </summary>
		int GetHashCode();
	}
}
