using System;
using System.Data.SqlClient;

namespace QueryEngine {
/// <summary>
/// Maps numeric driver error codes to fixed English messages. Codes are grouped by hundreds for
/// command, connection, results and offline/SQL errors.
/// </summary>
internal sealed partial class ErrorFactory {
	/// <summary>
	/// <para>Creates a generic native driver exception where the message is taken
	/// from the provided error code.</para>
	/// </summary>
	/// <param name="inputValue">The error code which corresponds to a
	/// message.</param>
	/// <returns>The system exception with the corresponding error message.</returns>
	internal static System.Exception CreateException(int inputValue) {
		return (new System.Exception(GetErrorMessage(inputValue)));
	}

	/// <summary>
	/// <para>Creates a generic native driver exception where the prefix of the
	/// message is taken from the provided error code and the rest is taken from
	/// the input string.</para>
	/// </summary>
	/// <param name="inputValue">The error code which corresponds to the
	/// prefix.</param>
	/// <param name="inputMessage">The message that is after the error code prefix.</param>
	/// <returns>The system exception with the full error message.</returns>
	internal static System.Exception CreateExceptionWithDetail(int inputValue, string inputMessage) {
		// The result has the form "<message>:<detail>". For an unknown code the message is empty,
		// so the text starts with ":".
		return (new System.Exception(GetErrorMessage(inputValue) + ":" + inputMessage));
	}

	/// <summary>
	/// <para>Gets the string message corresponding to the error code.</para>
	/// </summary>
	/// <param name="inputValue">The error code to look up.</param>
	/// <returns>The corresponding text message.</returns>
	internal static string GetErrorMessage(int inputValue) {
		string returnValue;
		switch (inputValue) {
			case 101:
				returnValue = "The command could not be executed within the specified timeout.";
				break;

			// Connection Class
			case 240:
				returnValue = "You must specify a connection object before executing the command.";
				break;

			case 201:
				returnValue = "Cannot execute a command on a closed connection.";
				break;

			case 200:
				returnValue = "The connection is already open.";
				break;


			// Results Class
			case 301:
				returnValue = "Cannot access values on result set without calling Read() at least once.";
				break;

			case 300:
				returnValue = "Cannot read a closed data reader.";
				break;

			case 302:
				returnValue = "Cannot read past the last record in the result set.";
				break;


			case 450:
				returnValue = "The specified command cannot be executed when offline.";
				break;

			case 401:
				returnValue = "Unable to resolve the function name.";
				break;


			case 402:
				returnValue = "Cannot execute the command. SQL join is not supported.";
				break;

			case 403:
				returnValue = "SQL Server requires OrderBy clause to be set when Limit is used.";
				break;


			case 404:
				returnValue = "The cache database selected does not support for renaming a table.";
				break;


			case 405:
				returnValue = "The primary key must be specified to make changes.";
				break;

			case 406:
				returnValue = "The auto-increment field must be a primary key.";
				break;

			case 407:
				returnValue = "The table can only have one auto-increment field.";
				break;

			case 408:
				returnValue = "The auto-increment field must be an integer.";
				break;

			case 409:
				returnValue = "The table can only have one primary key when there is a auto-increment field.";
				break;

			// An unknown code gives an empty message, not an exception, so CreateException then
			// produces an exception with empty text.
			default:
				returnValue = "";
				break;
			}
		return returnValue;
	}

	/// <summary>
	/// Returns the same exception object unchanged.
	/// </summary>
	internal static System.Exception Wrap(System.Exception ex) {
		return ex;
	}
}
}
