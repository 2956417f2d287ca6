/*
 * Queue of object-array messages with retrieval by index, a count and clearing; Enqueue returns a
 * bool.
 */
namespace DataProvider
{
	internal interface IMessageQueue
	{
		bool Enqueue(object[] message);
		object[] GetMessage(int index);
		int GetCount();
		void ClearAll();
	}
}
