/*
 * Builds the provider's exceptions from numeric codes, message text and an optional inner
 * exception, and looks up translations of known message strings. A static constructor creates one
 * shared catalog, which Format hands to MessageFormatter.X together with the format and arguments.
 * Every creation path ends in the ExcelServicesException constructor. Before that, it walks the
 * inner-exception chain and copies two values from the first IErrorDetails it finds. If no
 * IErrorDetails is found, the kind stays 0 and the SQL state stays empty.
 */
using System;

namespace DataProviderCore
{
	internal class ErrorMessageCatalog : ResourceStringsBase
	{
		/// <summary>
		/// Shared catalog assigned once by the static constructor; Format always passes this
		/// instance rather than creating a new one.
		/// </summary>
		private static ErrorMessageCatalog instance;

		static ErrorMessageCatalog()
		{
			instance = new ErrorMessageCatalog();
		}

		/// <summary>
		/// Keyed by the English message text, so a lookup in Localize matches only when the message
		/// is exactly one of the strings registered below.
		/// </summary>
		private KeyedValueMap<string, string> translations = null;

		public ErrorMessageCatalog()
		{
			translations = new KeyedValueMap<string, string>();
			translations.D("More restrictions were provided than the requested schema ('{0}') supports.", "TBD");
			translations.D("The command could not be executed within the specified timeout.", "TBD");
			translations.D("The connection is already open.", "TBD");
			translations.D("Cannot execute a command on a closed connection.", "TBD");
			translations.D("You must specify a connection object before executing the command.", "TBD");
			translations.D("Cannot read a closed data reader.", "TBD");
			translations.D("Cannot access values on result set without calling Read() at least once.", "TBD");
			translations.D("Cannot read past the last record in the result set.", "TBD");
			translations.D("This method or property cannot be called on Null values.", "TBD");
			translations.D("The specified command cannot be executed when offline.", "TBD");
			translations.D("", "TBD");
			translations.D("A connection must be opened before it can be tested.", "TBD");
			translations.D("Invalid attempt to call NextResult when reader is closed.", "TBD");
			translations.D("The requested collection ({0}) is not defined.", "TBD");
			translations.D("The provider does not support bytes type now.", "TBD");
			translations.D("Invalid parameters.", "TBD");
		}

		/// <summary>
		/// Codes not listed fall to the default branch. For example, 301 returns the text about
		/// calling Read() first, while 999 gets the same result as the default case.
		/// </summary>
		private static string MessageForCode(int code)
		{
			switch (code)
			{
				case 101: return "The command could not be executed within the specified timeout.";
				case 200: return "The connection is already open.";
				case 201: return "Cannot execute a command on a closed connection.";
				case 240: return "You must specify a connection object before executing the command.";
				case 300: return "Cannot read a closed data reader.";
				case 301: return "Cannot access values on result set without calling Read() at least once.";
				case 302: return "Cannot read past the last record in the result set.";
				case 401: return "This method or property cannot be called on Null values.";
				case 450: return "The specified command cannot be executed when offline.";
				case 500: return "";
				default: return "";
			}
		}

		/// <summary>
		/// Always produces code 500, keeps the original message, and wraps the given exception as
		/// the inner exception.
		/// </summary>
		public static System.Exception WrapError(System.Exception error)
		{
			int kind = 0;
			string sqlState = "";
			Exception current = error;
			// The scan starts at the error itself, then follows InnerException links. The first
			// IErrorDetails found wins, because the loop breaks at the first match.
			while (
				current != null
			)
			{
				if (
					current is IErrorDetails
				)
				{
					kind = ((IErrorDetails)current).e();
					sqlState = ((IErrorDetails)current).k();
					break;
				}
				current = current.InnerException;
			}
			return new System.Data.CData.ExcelServices.ExcelServicesException(500, kind, sqlState, error.Message, error);
		}

		/// <summary>
		/// The original message is returned unchanged unless the language equals MessageFormatter.D
		/// and the table holds a non-null entry for that exact text.
		/// </summary>
		public string Localize(string language, string message)
		{
			string result = message;
			string translated;
			if (
				language.Equals(MessageFormatter.D)
			)
			{
				translated = translations.D(message);

				if (
					translated != null
				)
				{
					result = translated;
				}
			}
			return result;
		}

		public static string Format(string format, params object[] args)
		{
			return MessageFormatter.X(ErrorMessageCatalog.instance, format, args);
		}

		public static System.Data.Common.DbException CreateDbException(int code, string message, params object[] args)
		{
			// The final message joins the code's text and the caller's message with "--". For
			// example, code 200 with "x" gives "The connection is already open.--x", which the
			// constructor then prefixes with "[200] ". Only args[0] is used, and only as the inner
			// exception when it is an Exception; other arguments are ignored.
			return BuildException(code, ErrorMessageCatalog.MessageForCode(code) + "--" + message, (args != null && args.Length > 0) ? (args[0] as System.Exception) : null);
		}

		public static System.Data.CData.ExcelServices.ExcelServicesException CreateException(int code)
		{
			return BuildException(code, ErrorMessageCatalog.MessageForCode(code), null);
		}

		public static System.Data.CData.ExcelServices.ExcelServicesException CreateExceptionWithMessage(int code, string message)
		{
			return BuildException(code, message, null);
		}

		public static System.Data.CData.ExcelServices.ExcelServicesException BuildException(int code, string message, System.Exception innerException)
		{
			int kind = 0;
			string sqlState = "";
			// The scan starts at the inner exception, so a null inner exception leaves the kind at
			// 0 and the SQL state empty.
			Exception current = innerException;
			while (
				current != null
			)
			{
				if (
					current is IErrorDetails
				)
				{
					kind = ((IErrorDetails)current).e();
					sqlState = ((IErrorDetails)current).k();
					break;
				}
				current = current.InnerException;
			}
			return new System.Data.CData.ExcelServices.ExcelServicesException(code, kind, sqlState, message, innerException);
		}
	}
}
