/*
 * Contract for reporting an error either as an exception or as plain text, and for attaching
 * key/value details to the report.
 */
using System;

namespace eo160w
{
	internal interface IErrorReporter
	{
		void Report(Exception exc);

		void Report(string exc);

		void AddDetail(string key, string value);
	}
}
