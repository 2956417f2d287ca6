/*
 * Declares collection queries and edits: emptiness, read-only state, index checks, count and
 * capacity, clearing and item access. AddItem takes an IMessageSink while GetAllItems returns
 * ColumnInfo2 values.
 */
namespace QueryRewriting
{
	internal interface IItemCollection
	{
		bool IsEmpty();

		bool IsReadOnly();

		bool ContainsIndex(int index);

		void ClearItems();

		ColumnInfo2[] GetAllItems();

		object GetItemAt(int index);

		/// <summary>
		/// Items are reachable by a single index or by a row and column pair, both returned as
		/// object.
		/// </summary>
		object GetItemPair(int row, int column);

		int GetItemCount();

		int GetItemCapacity();

		void AddItem(IMessageSink item);
	}
}
