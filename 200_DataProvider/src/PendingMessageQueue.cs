/*
 * Keeps strings in a list; DrainMessages returns them as an array and empties the list, while
 * ClearValue only empties it.
 */
namespace DataProvider {
	internal class PendingMessageQueue : IResettable {
		private RecordList2<string> messages = new RecordList2<string>();
		public string[] DrainMessages() {
			string[] result = messages.ToArray();
			messages.Clear();
			return result;
		}
		public void ClearValue() {
			messages.Clear();
		}
	}
}
