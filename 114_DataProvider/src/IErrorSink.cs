/*
 * Three ways to report: an Exception, a plain message, or a message with detail.
 */
using System;

namespace DataProvider
{
	internal interface IErrorSink
	{
		void Report(Exception error);
		void Report(string message);
		void ReportDetail(string message, string detail);
	}
}
