/*
 * Three Report overloads: an exception, a message, or a source plus a message.
 */
using System;

namespace QueryRewriting {
	internal interface IErrorReporter
	{
		void Report(Exception error);

		void Report(string message);

		void Report(string source, string message);
	}
}
