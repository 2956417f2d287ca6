/*
 * Status callback adapter that forwards the byte count and percentage to Reporter.Us when a
 * Reporter is set. It ignores the data and the file name, and every other notification does
 * nothing.
 */
namespace ConnectionProperties
{
	internal sealed class StatusReporter : IStatusHandler, IArchiveCallback2
	{
		internal IArchiveReader Reporter;

		public StatusReporter(IArchiveReader reporter)
		{
			Reporter = reporter;
		}

		public void ReportProgress(byte[] data, string fileName, long bytesTransferred, int percentDone)
		{
			bool missing = Reporter == null;
			if (!missing)
			{
				Reporter.Us(bytesTransferred, percentDone);
			}
		}

		public void ReportFileNames(string[] names, bool[] flags)
		{
		}

		public void ReportEntry(string name, int index, int total, string message, bool[] flags)
		{
		}

		public void ReportStatus(int status, bool[] flags)
		{
		}

		public void ReportCode(int code)
		{
		}
	}
}
