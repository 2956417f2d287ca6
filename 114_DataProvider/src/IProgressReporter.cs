/*
 * Reports codes with messages, and progress as a long position with an int percent.
 */
namespace DataProvider
{
	internal interface IProgressReporter
	{
		void Report(int code, string message);
		void ReportProgress(long position, int percent);
	}
}
