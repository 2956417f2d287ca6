using System;

namespace ConnectionProperties
{
	interface IErrorReporter
	{
		void Report(Exception exception);
		void Report(string message);

		void ReportWith(string message, string detail);
    }
}
