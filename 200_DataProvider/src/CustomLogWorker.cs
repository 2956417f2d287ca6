/*
 * Hands each queued entry's level and text to a caller-supplied sink, and drops entries when none
 * was supplied; there is no target to open or close.
 */
namespace DataProvider
{
	internal sealed class CustomLogWorker : LogWorker
	{
		private CustomLogSink handler;

		public CustomLogWorker(string sourceName, string targetPath, TypeMappingList queue, CustomLogSink handler) : base(sourceName, targetPath, queue)
		{
			this.handler = handler;
		}

		protected internal override void WriteEntry(int level, string message, bool isLast)
		{
			if (handler != null)
			{
				handler.Write(level, message);
			}
		}

		protected internal override void CloseTarget()
		{
		}

		protected internal override void OpenTarget()
		{
		}
	}
}
