/*
 * Declares access to a List of ListEntry, plus ClearList.
 */
using System.Collections.Generic;


namespace QueryRewriting
{
	internal interface IListHolder
	{
		List<ListEntry> GetListItems();

		void ClearList();
	}
}
