/*
 * Builds provider exceptions from numeric error codes and keeps a message table for
 * LocalizeMessage. CreateDbException puts a fixed sentence for the code in front of the caller's
 * text. It passes an optional inner exception on to the exception's constructor, which adds the
 * code in brackets. Every table value is the same string, "TBD", so any lookup that succeeds
 * replaces the message with that one text.
 */
using System;
using System.Data.Common;
using System.Data.CData.OracleSalesCloud;

namespace App.Keyed
{
	internal class ErrorMessages3 : LocalizedMessageBase
	{
		private KeyedStore<string, string> messages = null;

		public ErrorMessages3()
		{
			messages = new KeyedStore<string, string>();
			messages.A("More restrictions were provided than the requested schema ('{0}') supports.", "TBD");
			messages.A("The command could not be executed within the specified timeout.", "TBD");
			messages.A("The connection is already open.", "TBD");
			messages.A("Cannot execute a command on a closed connection.", "TBD");
			messages.A("You must specify a connection object before executing the command.", "TBD");
			messages.A("Cannot read a closed data reader.", "TBD");
			messages.A("Cannot access values on result set without calling Read() at least once.", "TBD");
			messages.A("Cannot read past the last record in the result set.", "TBD");
			messages.A("This method or property cannot be called on Null values.", "TBD");
			messages.A("The specified command cannot be executed when offline.", "TBD");
			messages.A("", "TBD");
			messages.A("A connection must be opened before it can be tested.", "TBD");
			messages.A("Invalid attempt to call NextResult when reader is closed.", "TBD");
			messages.A("The requested collection ({0}) is not defined.", "TBD");
			messages.A("The provider does not support bytes type now.", "TBD");
			messages.A("Invalid parameters.", "TBD");
		}

		/// <summary>
		/// Codes that are not listed, and code 500, give an empty string, which leaves only the
		/// caller's text after the "--".
		/// </summary>
		private static string GetDefaultMessage(int a)
		{
			string b;
			switch (a)
			{
				case 101:
				{
					b = "The command could not be executed within the specified timeout.";
					break;
				}

				case 200:
				{
					b = "The connection is already open.";
					break;
				}

				case 201:
				{
					b = "Cannot execute a command on a closed connection.";
					break;
				}

				case 240:
				{
					b = "You must specify a connection object before executing the command.";
					break;
				}

				case 300:
				{
					b = "Cannot read a closed data reader.";
					break;
				}

				case 301:
				{
					b = "Cannot access values on result set without calling Read() at least once.";
					break;
				}

				case 302:
				{
					b = "Cannot read past the last record in the result set.";
					break;
				}

				case 401:
				{
					b = "This method or property cannot be called on Null values.";
					break;
				}

				case 450:
				{
					b = "The specified command cannot be executed when offline.";
					break;
				}

				case 500:
				{
					b = "";
					break;
				}

				default:
				{
					b = "";
					break;
				}
			}

			return b;
		}

		public string LocalizeMessage(string a, string b)
		{
			string c = b;
			// The table is consulted only when a equals MessageFormatter.x. Otherwise b comes back
			// unchanged, as it also does when the lookup yields null.
			bool h = !a.Equals(MessageFormatter.x);
			string d;
			string g;
			if (!h)
			{
				d = this.messages.s(b);
				h = d == null;
				if (!h)
				{
					c = d;
				}
			}
			g = c;

			return g;
		}

		public static DbException CreateDbException(int a, string b, params Object[] c)
		{
			// Only the first extra argument is looked at, and only if it is an Exception. For code
			// 201 and text "x", the message becomes "[201] Cannot execute a command on a closed
			// connection.--x".
			DbException d = ErrorMessages3.CreateProviderException(a, ErrorMessages3.GetDefaultMessage(a) + "--" + b, c != null && c.Length > 0 ? c[0] as Exception : null);
			return d;
		}

		public static OracleSalesCloudException CreateProviderException(int a, string b, Exception c)
		{
			OracleSalesCloudException d = new OracleSalesCloudException(a, b, c);
			return d;
		}

		private static ErrorMessages3 instance = new ErrorMessages3();

	}
}
