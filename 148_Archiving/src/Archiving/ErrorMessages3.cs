/*
 * Builds MySQLException objects from numeric error codes or from existing exceptions, and maps
 * English error texts to translations for one locale. The create methods pick a default English
 * text by code and all pass through BuildMySqlException, which copies the error kind and SQL state
 * from the first IMySqlError in the inner-exception chain. WrapException searches a chain the same
 * way, but TryGetErrorDetails also accepts NestedErrorException frames, and the result always gets
 * code 500. The static constructor makes the single instance that FormatMessage hands on, and each
 * constructed instance fills its own translation table.
 */
using System;
using System.Data.Common;
using System.Xml.Schema;
using System.Resources;

namespace Archiving
{
	class ErrorMessages3 : ErrorMessageBase
	{
		private static ErrorMessages3 instance;
		static ErrorMessages3()
		{
			instance = new ErrorMessages3();
		}

		/// <summary>
		/// English message text mapped to its translation, filled once in the constructor and then
		/// only read by GetLocalizedString.
		/// </summary>
		private KeyedStore<string, string> translations = null;

		public ErrorMessages3()
		{
			translations = new KeyedStore<string, string>();
			translations.e("More restrictions were provided than the requested schema ('{0}') supports.", "TBD");
			translations.e("The command could not be executed within the specified timeout.", "TBD");
			translations.e("The connection is already open.", "TBD");
			translations.e("Cannot execute a command on a closed connection.", "TBD");
			translations.e("You must specify a connection object before executing the command.", "TBD");
			translations.e("Cannot read a closed data reader.", "TBD");
			translations.e("Cannot access values on result set without calling Read() at least once.", "TBD");
			translations.e("Cannot read past the last record in the result set.", "TBD");
			translations.e("This method or property cannot be called on Null values.", "TBD");
			translations.e("The specified command cannot be executed when offline.", "TBD");
			translations.e("", "TBD");
			translations.e("A connection must be opened before it can be tested.", "TBD");
			translations.e("Invalid attempt to call NextResult when reader is closed.", "TBD");
			translations.e("The requested collection ({0}) is not defined.", "TBD");
			translations.e("The provider does not support bytes type now.", "TBD");
			translations.e("Invalid parameters.", "TBD");
		}

		/// <summary>
		/// Each listed code maps to an English text that is also a key in the translation table, so
		/// the result can be passed on to GetLocalizedString.
		/// </summary>
		private static string GetDefaultMessage(int code)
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

		/// <summary>
		/// Only the first frame of a NestedErrorException is used, and if BuildErrorInfo returns
		/// null the method returns false without also checking that exception for IMySqlError. A
		/// nested exception with no frames falls through to the IMySqlError check. On false, kind
		/// and sqlState are left as they were.
		/// </summary>
		private static bool TryGetErrorDetails(Exception exception, ref int kind, ref string sqlState)
		{
			NestedErrorException nested = exception as NestedErrorException;
			if (nested != null)
			{
				foreach (ErrorReport report in nested.EnumerateFrames())
				{
					ErrorInfo info = ExceptionFactory.BuildErrorInfo(report, exception);
					if (info == null)
						return false;
					kind = info.A;
					sqlState = info.Y;
					return true;
				}
			}
			IMySqlError error = exception as IMySqlError;
			if (error != null)
			{
				kind = error.s();
				sqlState = error.w();
				return true;
			}
			return false;
		}

		/// <summary>
		/// The search starts at the exception itself and stops at the first exception in the chain
		/// that yields details. If none does, kind stays 0 and sqlState stays empty. The message
		/// always comes from the outermost exception, which also becomes the inner exception.
		/// </summary>
		public static Exception WrapException(Exception exception)
		{
			int kind = 0;
			string sqlState = "";
			Exception current = exception;
			Exception result;
			while (current != null)
			{
				if (TryGetErrorDetails(current, ref kind, ref sqlState))
					break;
				current = current.InnerException;
			}
			result = new System.Data.CData.MySQL.MySQLException(500, kind, sqlState, exception.Message, exception);
			return result;
		}

		/// <summary>
		/// The message comes back unchanged unless the locale matches HttpConstants.t and the table
		/// has a non-null entry for it.
		/// </summary>
		public string GetLocalizedString(string locale, string message)
		{
			string result = message;
			if (locale.Equals(HttpConstants.t))
			{
				string translated = translations.e(message);
				if (translated != null)
				{
					result = translated;
				}
			}
			return result;
		}

		public static string FormatMessage(string format, params object[] args)
		{
			string result = HttpConstants.c(instance, format, args);
    
			return result;
		}

		/// <summary>
		/// Only the first extra argument is used, and only as the inner exception if it is an
		/// Exception. The args are never formatted into the text. Example: code 201 with message
		/// "x" gives "Cannot execute a command on a closed connection.--x", which the constructor
		/// then prefixes with "[201] ".
		/// </summary>
		public static DbException CreateDbException(int code, string message, params object[] args)
		{
			DbException result = BuildMySqlException(code, GetDefaultMessage(code) + "--" + message, args != null && args.Length > 0 ? args[0] as Exception : null);
			return result;
		}

		public static System.Data.CData.MySQL.MySQLException CreateException(int code)
		{
			System.Data.CData.MySQL.MySQLException result = BuildMySqlException(code, GetDefaultMessage(code), null);
			return result;
		}

		public static System.Data.CData.MySQL.MySQLException CreateExceptionWithMessage(int code, string message)
		{
			System.Data.CData.MySQL.MySQLException result = BuildMySqlException(code, message, null);
			return result;
		}

		/// <summary>
		/// Unlike WrapException, the search starts at innerException, not at the exception itself,
		/// and only IMySqlError is recognised. A null innerException leaves kind 0 and sqlState
		/// empty.
		/// </summary>
		public static System.Data.CData.MySQL.MySQLException BuildMySqlException(int code, string message, Exception innerException)
		{
			int kind = 0;
			string sqlState = "";
			Exception current = innerException;
			while (current != null)
			{
				IMySqlError error = current as IMySqlError;
				if (error != null)
				{
					kind = error.s();
					sqlState = error.w();
					break;
				}
				current = current.InnerException;
			}
			return new System.Data.CData.MySQL.MySQLException(code, kind, sqlState, message, innerException);
		}
	}
}
