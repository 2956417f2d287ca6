/*
 * Maps numeric error codes to fixed English messages and wraps them in plain System.Exception
 * objects; a code outside the switch gives an empty message.
 */
using System;
namespace cos160P
{
	internal sealed class ErrorFactory
	{
		internal static System.Exception CreateException(System.Int32 code)
		{
			// The message comes from GetMessage and no inner exception is attached.
			return new System.Exception(ErrorFactory.GetMessage(code));
		}
		internal static System.Exception CreateException(System.Int32 code, System.String detail)
		{
			System.String text = ErrorFactory.GetMessage(code);
			// With a known code the text reads message:detail, so code 200 with detail x gives
			// "The connection is already open.:x"; with an unknown code the detail is used alone.
			return new System.Exception(text.Equals("") ? detail : (text + ":" + detail));
		}
		internal static System.String GetMessage(System.Int32 code)
		{
			string result;
			switch (code)
			{
			case 101:
				result = "The command could not be executed within the specified timeout.";
				break;
			case 200:
				result = "The connection is already open.";
				break;
			case 201:
				result = "Cannot execute a command on a closed connection.";
				break;
			case 240:
				result = "You must specify a connection object before executing the command.";
				break;
			case 300:
				result = "Cannot read a closed data reader.";
				break;
			case 301:
				result = "Cannot access values on result set without calling Read() at least once.";
				break;
			case 302:
				result = "Cannot read past the last record in the result set.";
				break;
			case 401:
				result = "Unable to resolve the function name.";
				break;
			case 402:
				result = "Cannot execute the command. SQL join is not supported.";
				break;
			case 403:
				result = "SQL Server requires OrderBy clause to be set when Limit is used.";
				break;
			case 404:
				result = "The cache database selected does not support for renaming a table.";
				break;
			case 405:
				result = "The primary key must be specified to make changes.";
				break;
			case 406:
				result = "The auto-increment field must be a primary key.";
				break;
			case 407:
				result = "The table can only have one auto-increment field.";
				break;
			case 408:
				result = "The auto-increment field must be an integer.";
				break;
			case 409:
				result = "The table can only have one primary key when there is a auto-increment field.";
				break;
			case 450:
				result = "The specified command cannot be executed when offline.";
				break;
			// Unknown codes give an empty string, so the one-argument CreateException then builds
			// an exception with an empty message.
			default:
				result = "";
				break;
			}
			return result;
		}
		/// <summary>
		/// Returns the exception it receives unchanged.
		/// </summary>
		internal static System.Exception Unwrap(System.Exception exception)
		{
			return exception;
		}
	}
}
