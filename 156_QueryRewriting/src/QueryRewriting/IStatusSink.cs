namespace QueryRewriting
{
	/// <summary>
	/// Declares status notifications for start, stop, warning and error messages, a coded report,
	/// and reset and flush steps.
	/// </summary>
	internal interface IStatusSink
	{
		void NotifyStarted(string message);

		void NotifyStopped(string message);

		void ReportCode(int code, string message);

		void NotifyWarning(string message);

		void NotifyError(string message);

		void ResetStatus();

		void FlushStatus();
	}
}
