/*
 * Immutable pair of a level and text that a sink queues and its worker thread drains.
 */
namespace DataProvider
{
	internal struct LogMessage
	{
		private string message;
		private int level;

		public LogMessage(int level, string message)
		{
			this.level = level;
			this.message = message;
		}

		public int GetLevel()
		{
			return level;
		}

		public string GetMessage()
		{
			return message;
		}
	}
}
