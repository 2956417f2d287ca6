/*
 * Builds provider exceptions from numeric error codes and localizes message text. GetMessage maps
 * a code to a fixed English message, and the Create methods pass the code, message and an optional
 * inner exception to BuildException. BuildException scans the inner-exception chain for an
 * IServerError and copies its two values into the resulting EmailException. WrapException does the
 * same scan for any exception and always uses code 500. One static instance, built by the static
 * constructor, is what Format hands to Localization, so that Localize can look messages up in the
 * translation store.
 */
using System;
using System.Data.Common;
using System.Security.Permissions;
using System.Data.CData.Email;

namespace Ado.Email
{
	internal class ErrorFactory : ResourceBase
	{
		// Static instance for localization
		private static ErrorFactory instance;
		/// <summary>
		/// Runs once before any static member is used, so Format has an instance to pass along.
		/// </summary>
		static ErrorFactory()
		{
			instance = new ErrorFactory();
		}

		/// <summary>
		/// Keyed by the same English message text that GetMessage returns; filled once in the
		/// constructor.
		/// </summary>
		private ContextVariableStore<string, string> translations = null;
		public ErrorFactory()
			: base()
		{
			translations = new ContextVariableStore<string, string>();
			{
				translations.S("More restrictions were provided than the requested schema ('{0}') supports.", "TBD");
				translations.S("The command could not be executed within the specified timeout.", "TBD");
				translations.S("The connection is already open.", "TBD");
				translations.S("Cannot execute a command on a closed connection.", "TBD");
				translations.S("You must specify a connection object before executing the command.", "TBD");
				translations.S("Cannot read a closed data reader.", "TBD");
				translations.S("Cannot access values on result set without calling Read() at least once.", "TBD");
				translations.S("Cannot read past the last record in the result set.", "TBD");
				translations.S("This method or property cannot be called on Null values.", "TBD");
				translations.S("The specified command cannot be executed when offline.", "TBD");

				translations.S("", "TBD");
				translations.S("A connection must be opened before it can be tested.", "TBD");
				translations.S("Invalid attempt to call NextResult when reader is closed.", "TBD");
				translations.S("The requested collection ({0}) is not defined.", "TBD");
				translations.S("The provider does not support bytes type now.", "TBD");
				translations.S("Invalid parameters.", "TBD");

			}
		}

		/// <summary>
		/// A code with no case, such as 999, falls through to the empty string rather than
		/// throwing, so callers still get an exception with no fixed text.
		/// </summary>
		private static string GetMessage(int code)
		{
			switch (code)
			{
				case 101:
					{
						return "The command could not be executed within the specified timeout.";
					}

				case 200:
					{
						return "The connection is already open.";
					}

				case 201:
					{
						return "Cannot execute a command on a closed connection.";
					}

				case 240:
					{
						return "You must specify a connection object before executing the command.";
					}

				case 300:
					{
						return "Cannot read a closed data reader.";
					}
				case 301:
					{
						return "Cannot access values on result set without calling Read() at least once.";
					}
				case 302:
					{
						return "Cannot read past the last record in the result set.";
					}

				case 401:
					{
						return "This method or property cannot be called on Null values.";
					}

				case 450:
					{
						return "The specified command cannot be executed when offline.";
					}
				case 500:
					{
						return "";
					}
			}

			return "";
		}

		/// <summary>
		/// Walks from a through InnerException and stops at the first IServerError. If none is
		/// found, the kind stays 0 and the SQL state stays empty. The result keeps a's message and
		/// keeps a as its inner exception.
		/// </summary>
		public static Exception WrapException(Exception a)
		{
			int errorKind = 0;
			string sqlState = "";

			Exception current = a;

			do
			{
				if (current == null)
				{
					break;
				}

				if (current is IServerError)
				{
					errorKind = ((IServerError)current).g();
					sqlState = ((IServerError)current).U();
					break;
				}

				current = current.InnerException;
			} while (current != null);

			Exception returnException = new EmailException(500, errorKind, sqlState, a.Message, a);
			return returnException;
		}

		/// <summary>
		/// Returns b unchanged unless a equals Localization.asm and the store yields a non-null
		/// entry for b; in that case the stored text replaces it.
		/// </summary>
		public string Localize(string a, string b)
		{
			string exToReturn = b;

			if (a.Equals(Localization.asm))
			{
				string translated = translations.y(b);

				if (translated != null)
				{
					exToReturn = translated;
				}
			}

			return exToReturn;
		}

		public static string Format(string a, params object[] b)
		{
			return Localization.y(instance, a, b);
		}

		/// <summary>
		/// Only the first extra argument is used, and only as the inner exception when it is an
		/// Exception. For example, code 201 with b "x" gives "Cannot execute a command on a closed
		/// connection.--x", which EmailException then prefixes to "[201] Cannot execute...--x".
		/// </summary>
		public static DbException CreateDbException(int a, string b, params object[] c)
		{
			DbException result = BuildException(a, GetMessage(a) + "--" + b, c != null && c.Length > 0 ? c[0] as Exception : null);
			return result;
		}

		public static EmailException CreateException(int a)
		{
			EmailException result = BuildException(a, GetMessage(a), null);
			return result;
		}

		public static EmailException CreateExceptionWithText(int a, string b)
		{
			EmailException result = BuildException(a, b, null);
			return result;
		}

		/// <summary>
		/// Does the same chain scan as WrapException but starts from c, so a null c leaves the kind
		/// at 0 and the SQL state empty.
		/// </summary>
		public static EmailException BuildException(int a, string b, Exception c)
		{
			int errorKind = 0;
			string sqlState = "";

			Exception current = c;

			do
			{
				if (current == null)
				{
					break;
				}

				if (current is IServerError)
				{
					errorKind = ((IServerError)current).g();
					sqlState = ((IServerError)current).U();
					break;
				}

				current = current.InnerException;
			} while (current != null);

			EmailException result = new EmailException(a, errorKind, sqlState, b, c);
			return result;
		}
	}
}
