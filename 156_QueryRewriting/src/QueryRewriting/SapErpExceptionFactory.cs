/*
 * Converts errors raised by the driver layer into SAPERPException objects and looks up message
 * text for formatting. Translate and BuildSapErpException both walk an exception's InnerException
 * chain and call TryExtractError on each link until one yields a message, kind and SQLSTATE. If no
 * link yields them, kind stays 0 and sqlState stays empty. FormatMessage passes the shared static
 * instance to MessageFormatter as the ITextJoiner, so lookups go through Join and the message
 * table built in the constructor.
 */
using System;
using System.Data.Common;
using System.Resources;

using System.Data.CData.SAPERP;
using QueryRewriting;

namespace QueryRewriting
{
    internal class SapErpExceptionFactory : ITextJoiner
    {
        /// <summary>
        /// Built once when the type is initialised, so the message table is filled a single time
        /// and shared by every FormatMessage call.
        /// </summary>
        static SapErpExceptionFactory instance
            = new SapErpExceptionFactory();

        PropertyDictionary<string, string> messages = null;

        /// <summary>
		/// A constructor for setting a look-up table localized messages.
		/// </summary>
		public SapErpExceptionFactory() {

            messages = new PropertyDictionary<string, string>();

            // Each message key is registered with W against a value, and Join reads these values
            // back with Y.
            messages.W("More restrictions were provided than the requested schema ('{0}') supports.", "TBD");
			messages.W("The command could not be executed within the specified timeout.", "TBD");
			messages.W("The connection is already open.", "TBD");
			messages.W("Cannot execute a command on a closed connection.", "TBD");
			messages.W("You must specify a connection object before executing the command.", "TBD");
			messages.W("Cannot read a closed data reader.", "TBD");
			messages.W("Cannot access values on result set without calling Read() at least once.", "TBD");
			messages.W("Cannot read past the last record in the result set.", "TBD");
			messages.W("This method or property cannot be called on Null values.", "TBD");
			messages.W("The specified command cannot be executed when offline.", "TBD");
			messages.W("A connection must be opened before it can be tested.", "TBD");
			messages.W("Invalid attempt to call NextResult when reader is closed.", "TBD");
			messages.W("The requested collection ({0}) is not defined.", "TBD");
			messages.W("The provider does not support bytes type now.", "TBD");
			messages.W("Invalid parameters.", "TBD");
        }

        /// <summary>
        /// The ref arguments are written only when true is returned, so callers keep their defaults
        /// on failure. For a DriverException, the first record that CreateErrorInfo turns into a
        /// non-null result wins and later records are ignored.
        /// </summary>
        static bool TryExtractError(Exception ex, ref string message, ref int kind, 
            ref string sqlState) {

            if (ex is global::EvdeFen.Sql.DriverException) {
                foreach (global::EvdeFen.Sql.ErrorRecord record in
                    ((global::EvdeFen.Sql.DriverException)ex).l()) {

                    ErrorInfo2 errorResult = ExceptionConverter.CreateErrorInfo(record, ex);

                    if (errorResult != null) {
                        message = errorResult.S;
                        kind = errorResult.r;
                        sqlState = errorResult.i;
                        return true;
                    }
                }
            }

            // Reached as well when a DriverException had no record that could be converted.
            if (ex is SqlStateException) {
                message = ((SqlStateException)ex).Message;
                kind = ((SqlStateException)ex).GetExceptionType();
                sqlState = ((SqlStateException)ex).GetSqlState();
                return true;
            }

            return false;
        }

        /// <summary>
        /// The message starts as the full ex.ToString(). If no exception in the chain yields error
        /// details, that text is kept with kind 0 and an empty SQLSTATE.
        /// </summary>
        public static Exception Translate(Exception ex) {
            int kind = 0;
            string sqlState = "";
            string message = ex.ToString();

            Exception current = ex;
            do {
                if (current == null) {
                    break;
                }
                if (TryExtractError(current, ref message, ref kind, ref sqlState)) {
                    break;
                }
                current = current.InnerException;
            }
            while (!(current == null));

            // The original ex, not the link that matched, becomes the inner exception.
            Exception rs = new SAPERPException(kind, sqlState, message, ex);
            return rs;
        }

        /// <summary>
        /// Returns T unchanged unless C equals MessageFormatter.C and the table holds a non-null
        /// entry for T.
        /// </summary>
        public string Join(string C, string T) {

            string result = T;

            if (C.Equals(MessageFormatter.C)) {
                string trans = messages.Y(T);

                if (trans != null) {
                    result = trans;
                }
            }

            return result;
        }

        public static string FormatMessage(string resourceName, params object[] args) {
			return MessageFormatter.Y(instance, resourceName, args);
		}

        /// <summary>
        /// This and the next two factories differ only in return type and in whether an inner
        /// exception is passed.
        /// </summary>
        public static DbException CreateDbException(string message) {
            return BuildSapErpException(message, null);
        }

        public static DbException CreateDbExceptionWithInner(string message, Exception innerException) {
            return BuildSapErpException(message, innerException);
        }

        public static SAPERPException CreateSapErpException(string message) {
            return BuildSapErpException(message, null);
        }

        public static SAPERPException BuildSapErpException(string message, Exception innerException) {
            int kind = 0;
            string sqlState = "";

            // With a null innerException the loop stops at once, and the caller's message is kept
            // with kind 0 and an empty SQLSTATE. Otherwise details from the first matching link
            // replace the message.
            Exception current = innerException;
            do {
                if (current == null) {
                    break;
                }
                if (TryExtractError(current, ref message, ref kind, ref sqlState)) {
                    break;
                }
                current = current.InnerException;
            }
            while (!(current == null));

            SAPERPException rs = new SAPERPException(kind, sqlState, message, innerException);
            return rs;
        }
    }
}
