/*
 * List of IListItem with start, end and width accessors, copying and a version number.
 */
namespace DataProvider
{
	internal interface IChildList : System.Collections.Generic.IList<IListItem>, System.Collections.Generic.ICollection<IListItem>, System.Collections.Generic.IEnumerable<IListItem>, System.Collections.IEnumerable
	{
		int GetStart();
		int GetEnd();
		int GetWidth();
		/// <summary>
		/// GetItem, AddItem and RemoveItem sit beside the indexer, Add and Remove inherited from
		/// IList, so implementers supply both forms.
		/// </summary>
		IListItem GetItem(int index);
		void AddItem(IListItem item);
		void RemoveItem(IListItem item);
		/// <summary>
		/// Copy returns an IChildList, while CopyFrom fills this list from another one.
		/// </summary>
		IChildList Copy();
		int GetVersion();
		void CopyFrom(IChildList source);
	}
}
