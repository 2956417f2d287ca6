using System;
using System.Data.Common;
using System.Data.CData.Exchange;

namespace belmelia {
    internal class v:U {

        static v instance;
        static v() {
            instance = new v();
        }
        vJd<string, string> messages = null;
        public v()
        {
            // Each known message text is paired with "TBD", and two of the keys contain a {0}
            // placeholder.
            this.messages = new vJd<string, string>();
            this.messages.k("More restrictions were provided than the requested schema ('{0}') supports.", "TBD");
            this.messages.k("The command could not be executed within the specified timeout.", "TBD");
            this.messages.k("The connection is already open.", "TBD");
            this.messages.k("Cannot execute a command on a closed connection.", "TBD");
            this.messages.k("You must specify a connection object before executing the command.", "TBD");
            this.messages.k("Cannot read a closed data reader.", "TBD");
            this.messages.k("Cannot access values on result set without calling Read() at least once.", "TBD");
            this.messages.k("Cannot read past the last record in the result set.", "TBD");
            this.messages.k("This method or property cannot be called on Null values.", "TBD");
            this.messages.k("The specified command cannot be executed when offline.", "TBD");
            this.messages.k("Due to certificates and proper encryption the connection cannot be completed.", "TBD");
            this.messages.k("A connection must be opened before it can be tested.", "TBD");
            this.messages.k("Invalid attempt to call NextResult when reader is closed.", "TBD");
            this.messages.k("The requested collection ({0}) is not defined.", "TBD");
            this.messages.k("The provider does not support bytes type now.", "TBD");
            this.messages.k("Invalid parameters.", "TBD");
        }
        /// <summary>
        /// Codes not listed here, and code 500, give an empty string, so callers that append their
        /// own text still get a message.
        /// </summary>
        private static string GetMessage(int code) {
            string text;
            switch (code) {
            case 101:
                text = "The command could not be executed within the specified timeout.";
                break;
            case 200:
                text = "The connection is already open.";
                break;
            case 201:
                text = "Cannot execute a command on a closed connection.";
                break;
            case 240:
                text = "You must specify a connection object before executing the command.";
                break;
            case 300:
                text = "Cannot read a closed data reader.";
                break;
            case 301:
                text = "Cannot access values on result set without calling Read() at least once.";
                break;
            case 302:
                text = "Cannot read past the last record in the result set.";
                break;
            case 401:
                text = "This method or property cannot be called on Null values.";
                break;
            case 450:
                text = "The specified command cannot be executed when offline.";
                break;
            case 500:
                text = "";
                break;
            default:
                text = "";
                break;
            }
            return text;
        }
        public static System.Exception H(System.Exception exception) {
            int kind = 0;
            string sqlState = "";
            System.Exception current = exception;
            // The search stops at the first vKM, the one nearest the outer exception. If none is
            // found, kind stays 0 and SQL state stays empty.
            while (current != null) {
                if (current is vKM) {
                    kind = ((vKM)current).e();
                    sqlState = ((vKM)current).q();
                    break;
                }
                current = current.InnerException;
            }
            // The code is always 500 and the text is the wrapped exception's own message; the
            // original stays reachable as the inner exception.
            System.Exception result = new System.Data.CData.Exchange.ExchangeException(500, kind, sqlState, exception.Message, exception);
            return result;
        }
        /// <summary>
        /// The message is replaced only when language equals BQ.H and the table lookup returns a
        /// non-null value; otherwise it is returned unchanged.
        /// </summary>
        public string C(string language, string message) {
            string result = message;
            if (language.Equals(BQ.H)) {
                string translated = this.messages.b(message);
                if (translated != null) {
                    result = translated;
                }
            }
            return result;
        }
        public static string I(string format, params object[] args) {
            string text = BQ.s(instance, format, args);
            return text;
        }
        public static DbException x(int code, string message, params object[] args) {
            // Only a first argument that is an Exception becomes the inner exception. For example,
            // code 201 with message "x" yields "[201] Cannot execute a command on a closed
            // connection.--x", and an unknown code yields "[code] --x".
            DbException exception = f(code, GetMessage(code) + "--" + message, (args != null && args.Length > 0) ? args[0] as System.Exception : null);
            return exception;
        }
        /// <summary>
        /// The message is only the table text for the code, which is empty for codes the switch
        /// does not list.
        /// </summary>
        public static ExchangeException C(int code) {
            ExchangeException exception = f(code, GetMessage(code), null);
            return exception;
        }
        /// <summary>
        /// The caller's text is used as it is, with no table lookup.
        /// </summary>
        public static ExchangeException d(int code, string message) {
            ExchangeException exception = f(code, message, null);
            return exception;
        }
        public static ExchangeException f(int code, string message, System.Exception innerException)
        {
            int kind = 0;
            string sqlState = "";
            // Same chain search as in H but starting from innerException; a null inner exception
            // leaves kind 0 and SQL state empty.
            System.Exception current = innerException;
            while (current != null) {
                if (current is vKM) {
                    kind = ((vKM)current).e();
                    sqlState = ((vKM)current).q();
                    break;
                }
                current = current.InnerException;
            }
            System.Data.CData.Exchange.ExchangeException exception = new System.Data.CData.Exchange.ExchangeException(code, kind, sqlState, message, innerException);
            return exception;
        }
    }
}
