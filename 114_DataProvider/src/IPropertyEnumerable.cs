/*
 * Enumerable of property bags with its own cursor members, paging by size, offset and total, an
 * error setter and binding to a document model.
 */
namespace DataProvider
{
	internal interface IPropertyEnumerable : System.Collections.Generic.IEnumerable<IPropertyBag>, System.Collections.IEnumerable
	{
		/// <summary>
		/// MoveNext and Reset here are members of this interface, separate from those on the
		/// enumerator that GetEnumerator returns.
		/// </summary>
		bool MoveNext();
		bool MoveTo(int index);
		IPropertyBag GetFirst();
		IPropertyBag GetCurrent();
		void Bind(IDocumentModel model);
		void Reset();
		void SetError(DataAccessException error);
		IPropertyBag GetNext();
		bool HasMore();
		int GetPageSize();
		void SetPageSize(int size);
		int GetOffset();
		void SetOffset(int offset);
		int GetTotal();
		void SetTotal(int total);
	}
}
