/*
 * Declares access to a held object: get, set, clear, an emptiness check, index and count, and
 * comparison with another holder through an IWriterCursor.
 */
namespace QueryRewriting
{
	internal interface IObjectHolder2
	{
		object GetHeldObject();

		void SetHeldObject(object value);

		void ClearHeldObject(object value);

		bool IsHeldObjectEmpty();

		/// <summary>
		/// The comparison returns an int.
		/// </summary>
		int CompareHeldObject(IObjectHolder2 other, IWriterCursor cursor);

		int GetHeldIndex();

		int GetHeldCount();
	}
}
