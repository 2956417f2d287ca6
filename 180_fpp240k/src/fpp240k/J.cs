/*
 * Builds PostgreSQLException objects for the provider from error codes, caller text or other
 * exceptions. GetMessage turns known codes into fixed English texts, and p, i and L pass a code, a
 * message and any inner exception to V. V walks the inner-exception chain to the first ewf and
 * copies its V() and T() results into the new exception's kind and SQL state. f does the same walk
 * starting from the exception it wraps, but always uses code 500. A single static instance holds a
 * table of message texts that j reads, and K passes that instance to vK.K.
 */
namespace fpp240k
{
    using System;
    using System.Data.Common;
    using System.Data.CData.PostgreSQL;
    using System.Resources;

    /// <summary>
    /// Error message resource for PostgreSQL ADO.NET Data Provider.
    /// </summary>
    internal class J : L
    {
        /// <summary>
        /// Singleton instance.
        /// </summary>
        private static J instance = new J();

        #region ----  Resource messages & locale defined  ----

        /// <summary>
        /// Filled once in the constructor; in this class only j reads it.
        /// </summary>
        private ese<string, string> messages = null;

        public J()
            :
            base()
        {
            // Each English message text is passed to n with the value "TBD".
            messages = new ese<string, string>();
	        messages.n("More restrictions were provided than the requested schema ('{0}') supports.", "TBD");
	        messages.n("The command could not be executed within the specified timeout.", "TBD");
	        messages.n("The connection is already open.", "TBD");
	        messages.n("Cannot execute a command on a closed connection.", "TBD");
	        messages.n("You must specify a connection object before executing the command.", "TBD");
	        messages.n("Cannot read a closed data reader.", "TBD");
	        messages.n("Cannot access values on result set without calling Read() at least once.", "TBD");
	        messages.n("Cannot read past the last record in the result set.", "TBD");
	        messages.n("This method or property cannot be called on Null values.", "TBD");
	        messages.n("The specified command cannot be executed when offline.", "TBD");
	        messages.n("", "TBD");
	        messages.n("A connection must be opened before it can be tested.", "TBD");
	        messages.n("Invalid attempt to call NextResult when reader is closed.", "TBD");
	        messages.n("The requested collection ({0}) is not defined.", "TBD");
	        messages.n("The provider does not support bytes type now.", "TBD");
	        messages.n("Invalid parameters.", "TBD");
        }

        /// <summary>
        /// Retrieve a runtime message by its message code.
        /// </summary>
        /// <param name="code">resource code for runtime message. </param>
        /// <returns>runtime message.</returns>
        private static string GetMessage(int code)
        {
            string message;

	        // Maps a code to a fixed text, for example 301 to the Read() message. Code 500 and
	        // every unlisted code give an empty string, so callers that append text only show
	        // their own part.
	        switch (code)
	        {
            case 101:	    // timeout while execution.
                message = "The command could not be executed within the specified timeout.";
                break;
	        case 200:		// open connection.
		        message = "The connection is already open.";
			    break;
	        case 201:	// close connection.
		        message = "Cannot execute a command on a closed connection.";
			    break;
	        case 240:	// connection is required.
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
        #endregion


        /// <summary>
        /// Wraps an exception into a PostgreSQLException with code 500.
        /// </summary>
        /// <param name="exception">exception to wrap.</param>
        /// <returns>the wrapping exception.</returns>
        public static Exception f(Exception exception)
        {
            // These defaults are kept when no ewf is found, for example a plain exception with no
            // inner exceptions gives kind 0 and an empty SQL state.
            int errorCode = 0;
            string sqlState = "";
            Exception current = exception;

            Exception result;

            // Checks the passed exception first, then each InnerException in turn, and stops at
            // the first ewf. The passed exception must not be null because its Message is read
            // after the loop.
            while (true)
            {
                if (current == null)
                {
                    break;
                }

                if (current is ewf)
                {
                    errorCode = ((ewf)current).V();
                    sqlState = ((ewf)current).T();
                    break;
                }

                current = current.InnerException;
                if (current == null)
                {
                    break;
                }
            }

            // The ewf's V() result goes into the kind, not the code. The code is always 500, so
            // the base message reads "[500] " followed by the wrapped message.
            result = new PostgreSQLException(500, errorCode, sqlState, exception.Message, exception);
            return result;
        }

        public string j(string locale, string key)
        {
            // Returns the key unchanged unless locale equals vK.e and the table gives a non-null
            // result. locale must not be null because Equals is called on it.
            string result = key;
            string localized;

            if (locale.Equals(vK.e))
            {
                localized = messages.I(key);

                if (localized != null)
                {
                    result = localized;
                }
            }

            return result;
        }


        /// <summary>
        /// Retrieve a formatted runtime message of known form using the runtime message.
        /// </summary>
        /// <param name="message">runtime message template.</param>
        /// <param name="values">info to be filled in runtime message template.</param>
        /// <returns>formatted runtime message.</returns>
        public static string K(string message, params object[] values)
        {
            // Passes the singleton so that vK.K can reach this instance's table through j.
            string result = vK.K(instance, message, values);
            return result;
        }


        /// <summary>
        /// Creates an exception for a code with additional information.
        /// </summary>
        /// <param name="code">error code.</param>
        /// <param name="info">additional message.</param>
        /// <param name="args">optional arguments; the first may be the inner exception.</param>
        /// <returns>the exception.</returns>
        public static DbException p(int code, string info, params object[] args)
        {
            // Joins the code's text and info with "--". For example, code 300 with info "x" gives
            // "Cannot read a closed data reader.--x", while an unlisted code gives "--x". args[0]
            // becomes the inner exception only if it is an Exception; otherwise there is none.
            DbException result = V(code, GetMessage(code) + "--" + info, (args != null && args.Length > 0) ? args[0] as Exception : null);
            return result;
        }


        public static PostgreSQLException i(int code)
        {
            // Uses only the code's fixed text, so an unlisted code gives the message "[code] "
            // with nothing after it.
            PostgreSQLException result = V(code, GetMessage(code), null);
            return result;
        }


        public static PostgreSQLException L(int code, string message)
        {
            // Skips the code lookup and uses the caller's text as it is.
            PostgreSQLException result = V(code, message, null);
            return result;
        }

        /// <summary>
        /// PostgreSQLException.
        /// </summary>
        /// <param name="code">error code.</param>
        /// <param name="message">runtime message.</param>
        /// <param name="innerException">inner exception.</param>
        /// <returns>A PostgreSQLException.</returns>
        public static PostgreSQLException V(int code, string message, Exception innerException)
        {
            int kind = 0;
            string sqlState = "";
            // This walk starts at innerException rather than at an outer exception. With no inner
            // exception, kind stays 0 and the SQL state stays "".
            Exception current = innerException;

            PostgreSQLException result;

            while (true)
            {
                if (current == null)
                {
                    break;
                }

                if (current is ewf)
                {
                    kind = ((ewf)current).V();
                    sqlState = ((ewf)current).T();
                    break;
                }

                current = current.InnerException;
                if (current == null)
                {
                    break;
                }
            }

            // The constructor adds the "[code] " prefix to the message and also stores the kind
            // and the SQL state in the exception's Data under "ErrorKind" and "SqlState".
            result = new PostgreSQLException(code, kind, sqlState, message, innerException);
            return result;
        }
    }
}
