/*
 * A SyncBase whose Notify and Deliver methods ignore every argument.
 */
namespace QuickBooksAdapter
{
	internal sealed class NoOpSink : SyncBase
	{
		public void Notify(string message)
		{
		}

		public void Deliver(byte[] data, string name, string value, string detail, bool[] flags)
		{
		}
	}
}
