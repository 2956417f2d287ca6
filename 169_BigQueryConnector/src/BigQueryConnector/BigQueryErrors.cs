/*
 * Builds the provider's GoogleBigQueryException values from numeric codes, extra text and inner
 * exceptions. The instance constructor fills a NameMap of message texts that Localize reads, and
 * Format passes the single static instance to Localization.A. The CreateException overloads and
 * CreateExceptionWithMessage all go through BuildException, which, like WrapException, walks the
 * inner-exception chain to the first IErrorDetails and copies the values from its f and A.
 */
using System;
using System.Resources;
using System.Data.Common;

namespace BigQueryConnector
{
	class BigQueryErrors : ErrorResourceBase
	{
		static BigQueryErrors instance;

		static BigQueryErrors()
		{
			instance = new BigQueryErrors();
		}

		/// <summary>
		/// Assigned in the instance constructor, so Localize on any constructed instance reads a
		/// filled map.
		/// </summary>
		NameMap<string, string> messages = null;

		public BigQueryErrors() : base()
		{
			messages = new NameMap<string, string>();
			messages.X("More restrictions were provided than the requested schema ('{0}') supports.", "TBD");
			messages.X("The command could not be executed within the specified timeout.", "TBD");
			messages.X("The connection is already open.", "TBD");
			messages.X("Cannot execute a command on a closed connection.", "TBD");
			messages.X("You must specify a connection object before executing the command.", "TBD");
			messages.X("Cannot read a closed data reader.", "TBD");
			messages.X("Cannot access values on result set without calling Read() at least once.", "TBD");
			messages.X("Cannot read past the last record in the result set.", "TBD");
			messages.X("This method or property cannot be called on Null values.", "TBD");
			messages.X("The specified command cannot be executed when offline.", "TBD");
			messages.X("", "TBD");
			messages.X("A connection must be opened before it can be tested.", "TBD");
			messages.X("Invalid attempt to call NextResult when reader is closed.", "TBD");
			messages.X("The requested collection ({0}) is not defined.", "TBD");
			messages.X("The provider does not support bytes type now.", "TBD");
			messages.X("Invalid parameters.", "TBD");
		}

		/// <summary>
		/// Maps a numeric code to fixed English text; codes without a case, such as 999, fall to
		/// the default branch.
		/// </summary>
		private static string GetMessage(int code)
		{
			string message;
			switch (code)
			{
				case 101:
					message = "The command could not be executed within the specified timeout.";
					break;
				case 200:
					message = "The connection is already open.";
					break;
				case 201:
					message = "Cannot execute a command on a closed connection.";
					break;
				case 240:
					message = "You must specify a connection object before executing the command.";
					break;
				case 300:
					message = "Cannot read a closed data reader.";
					break;
				case 301:
					message = "Cannot access values on result set without calling Read() at least once.";
					break;
				case 302:
					message = "Cannot read past the last record in the result set.";
					break;
				case 401:
					message = "This method or property cannot be called on Null values.";
					break;
				case 450:
					message = "The specified command cannot be executed when offline.";
					break;
				case 500:
					message = "";
					break;
				default:
					message = "";
					break;
			}
			return message;
		}

		public static Exception WrapException(Exception exception)
		{
			// Kind 0 and an empty SQL state remain when nothing in the chain implements
			// IErrorDetails.
			int kind = 0;
			string sqlState = "";
			Exception current = exception;
			do
			{
				// Needed because a do-while body runs once before its condition is checked.
				if (current == null)
				{
					break;
				}
				if (current is IErrorDetails)
				{
					kind = ((IErrorDetails) current).f();
					sqlState = ((IErrorDetails) current).A();
					// Stops at the nearest IErrorDetails, so an outer wrapper's details win over
					// deeper ones.
					break;
				}
				current = current.InnerException;
			}
			while (current != null);
			// Code 500 is used whatever the source, and the original exception is kept as the
			// inner exception.
			Exception wrapped = new System.Data.CData.GoogleBigQuery.GoogleBigQueryException(500, kind, sqlState, exception.Message, exception);
			return wrapped;
		}

		public string Localize(string culture, string text)
		{
			string result = text;
			// Only the culture equal to Localization.d is looked up; any other culture, or a
			// lookup yielding null, returns the input text unchanged.
			if (culture.Equals(Localization.d))
			{
				string localized = messages.X(text);
				if (localized != null)
				{
					result = localized;
				}
			}
			return result;
		}

		public static string Format(string format, params object[] args)
		{
			string result = Localization.A(instance, format, args);
			return result;
		}

		public static DbException CreateException(int code, string message, params object[] args)
		{
			// The message is the code's fixed text, two hyphens, then the caller's text. Args are
			// not used for formatting; only args[0] is taken, as the inner exception, when it is
			// an Exception. Example: code 200 with "x" gives "The connection is already open.--x",
			// shown as "[200] The connection is already open.--x".
			DbException exception = BuildException(code, GetMessage(code) + "--" + message, args != null && args.Length > 0 ? args[0] as Exception : null);
			return exception;
		}

		public static System.Data.CData.GoogleBigQuery.GoogleBigQueryException CreateException(int code)
		{
			System.Data.CData.GoogleBigQuery.GoogleBigQueryException exception = BuildException(code, GetMessage(code), null);
			return exception;
		}

		public static System.Data.CData.GoogleBigQuery.GoogleBigQueryException CreateExceptionWithMessage(int code, string message)
		{
			// Skips GetMessage, so the caller's text is used as is, still prefixed with the
			// bracketed code.
			System.Data.CData.GoogleBigQuery.GoogleBigQueryException exception = BuildException(code, message, null);
			return exception;
		}

		/// <summary>
		/// Same chain walk as WrapException, but it starts from innerException and keeps the
		/// caller's code instead of 500.
		/// </summary>
		public static System.Data.CData.GoogleBigQuery.GoogleBigQueryException BuildException(int code, string message, Exception innerException)
		{
			int kind = 0;
			string sqlState = "";
			Exception current = innerException;
			do
			{
				if (current == null)
				{
					break;
				}
				if (current is IErrorDetails)
				{
					kind = ((IErrorDetails) current).f();
					sqlState = ((IErrorDetails) current).A();
					break;
				}
				current = current.InnerException;
			}
			while (current != null);
			System.Data.CData.GoogleBigQuery.GoogleBigQueryException exception = new System.Data.CData.GoogleBigQuery.GoogleBigQueryException(code, kind, sqlState, message, innerException);
			return exception;
		}
	}
}
