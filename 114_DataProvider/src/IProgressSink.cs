/*
 * Same two members as IProgressReporter.
 */
namespace DataProvider
{
	internal interface IProgressSink
	{
		void Report(int code, string message);
		void ReportProgress(long position, int percent);
	}
}
