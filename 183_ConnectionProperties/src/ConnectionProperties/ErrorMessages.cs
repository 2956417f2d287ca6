/*
 * Builds the provider's exceptions and supplies message text for them. Static factories turn a
 * numeric code into a default message through GetDefaultMessage and then call BuildException.
 * BuildException searches the inner-exception chain for an ErrorDetailsSource and copies its two
 * values into the new exception. WrapException does the same search on the exception it is given
 * and uses the fixed code 500. One shared instance, built in the static constructor, holds the
 * translation table that TranslateMessage consults, and FormatMessage passes it to
 * LocaleSettings.y.
 */
namespace ConnectionProperties {
    using System;

    internal class ErrorMessages : ErrorMessageBase
    {
        /// <summary>
        /// Created once by the static constructor, which runs before any static member is used, so
        /// FormatMessage always has an instance to pass.
        /// </summary>
        private static ErrorMessages Instance;

        static ErrorMessages()
        {
            Instance = new ErrorMessages();
        }

        /// <summary>
        /// Keyed by the English message text, and every value the constructor stores is "TBD".
        /// </summary>
        private KeyedCache<string, string> translations = null;

        public ErrorMessages()
        {
            this.translations = new KeyedCache<string, string>();
            this.translations.w("More restrictions were provided than the requested schema ('{0}') supports.", "TBD");
            this.translations.w("The command could not be executed within the specified timeout.", "TBD");
            this.translations.w("The connection is already open.", "TBD");
            this.translations.w("Cannot execute a command on a closed connection.", "TBD");
            this.translations.w("You must specify a connection object before executing the command.", "TBD");
            this.translations.w("Cannot read a closed data reader.", "TBD");
            this.translations.w("Cannot access values on result set without calling Read() at least once.", "TBD");
            this.translations.w("Cannot read past the last record in the result set.", "TBD");
            this.translations.w("This method or property cannot be called on Null values.", "TBD");
            this.translations.w("The specified command cannot be executed when offline.", "TBD");
            this.translations.w("", "TBD");
            this.translations.w("A connection must be opened before it can be tested.", "TBD");
            this.translations.w("Invalid attempt to call NextResult when reader is closed.", "TBD");
            this.translations.w("The requested collection ({0}) is not defined.", "TBD");
            this.translations.w("The provider does not support bytes type now.", "TBD");
            this.translations.w("Invalid parameters.", "TBD");
        }

        /// <summary>
        /// Maps a code to its English message through a chain of conditionals. For example, 302
        /// gives "Cannot read past the last record in the result set.", and any code not listed
        /// falls through to the final branch.
        /// </summary>
        private static string GetDefaultMessage(int code)
        {
            return ((code == 101) ? "The command could not be executed within the specified timeout." : ((code == 200) ? "The connection is already open." : ((code == 201) ? "Cannot execute a command on a closed connection." : ((code == 240) ? "You must specify a connection object before executing the command." : ((code == 300) ? "Cannot read a closed data reader." : ((code == 301) ? "Cannot access values on result set without calling Read() at least once." : ((code == 302) ? "Cannot read past the last record in the result set." : ((code == 401) ? "This method or property cannot be called on Null values." : ((code == 450) ? "The specified command cannot be executed when offline." : ((code == 500) ? "" : ""))))))))));
        }

        public static System.Exception WrapException(System.Exception exception)
        {
            // These keep their starting values as kind and SQL state when no exception in the
            // chain is an ErrorDetailsSource.
            int code = 0;
            string text = "";
            // Starts at the given exception and follows InnerException inward, and the break keeps
            // the first and outermost match.
            for (System.Exception innerException = exception; innerException != null; innerException = innerException.InnerException) {
                if (innerException is ErrorDetailsSource) {
                    code = ((ErrorDetailsSource) innerException).a();
                    text = ((ErrorDetailsSource) innerException).O();
                    break;
                }
            }
            // The caught exception becomes the inner exception, and its message is reused as the
            // new message.
            return new System.Data.CData.OracleSalesCloud.OracleSalesCloudException(500, code, text, exception.Message, exception);
        }

        public string TranslateMessage(string locale, string message)
        {
            string result = message;
            // Only a locale equal to LocaleSettings.O triggers a lookup, so any other locale gets
            // the message back unchanged.
            if (locale.Equals(LocaleSettings.O)) {
                string text = this.translations.g(message);
                // A null result from g leaves the original message in place.
                if (text != null) {
                    result = text;
                }
            }
            return result;
        }

        public static string FormatMessage(string message, params object[] args)
        {
            return LocaleSettings.y(Instance, message, args);
        }

        public static System.Data.Common.DbException CreateDbException(int code, string detail, params object[] args)
        {
            // Joins the default text and the detail with "--". For code 300 and detail "x" this
            // gives "Cannot read a closed data reader.--x", and the exception constructor then
            // prefixes "[300] ". Only args[0] is used, and it becomes the inner exception only
            // when it is an Exception.
            return BuildException(code, GetDefaultMessage(code) + "--" + detail, ((args != null) && (args.Length > 0)) ? (args[0] as System.Exception) : null);
        }

        public static System.Data.CData.OracleSalesCloud.OracleSalesCloudException CreateError(int code)
        {
            return BuildException(code, GetDefaultMessage(code), null);
        }

        public static System.Data.CData.OracleSalesCloud.OracleSalesCloudException CreateErrorWithText(int code, string message)
        {
            return BuildException(code, message, null);
        }

        public static System.Data.CData.OracleSalesCloud.OracleSalesCloudException BuildException(int code, string message, System.Exception inner)
        {
            int errorCode = 0;
            string text = "";
            // The same chain search as WrapException, but it starts from inner, so a null inner
            // leaves kind 0 and the starting SQL state.
            for (System.Exception innerException = inner; innerException != null; innerException = innerException.InnerException) {
                if (innerException is ErrorDetailsSource) {
                    errorCode = ((ErrorDetailsSource) innerException).a();
                    text = ((ErrorDetailsSource) innerException).O();
                    break;
                }
            }
            return new System.Data.CData.OracleSalesCloud.OracleSalesCloudException(code, errorCode, text, message, inner);
        }
    }
}
