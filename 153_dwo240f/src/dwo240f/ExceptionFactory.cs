/*
 * Builds RESTException instances from numeric error codes, messages and causing exceptions, and
 * keeps one shared instance that holds a table of message translations. FromCode, FromMessage and
 * CreateWithDetail all go through Create, which walks the inner-exception chain for a DNk that
 * supplies the kind and SQL state. Wrap does the same walk but starts at the given error itself,
 * and it always uses code 500. GetErrorMessage maps codes to fixed English texts, and Format hands
 * the text, its arguments and the shared instance to EE.v.
 */
namespace dwo240f {
    using System;

    
    internal class ExceptionFactory : W {
        
        /// <summary>
        /// The single shared instance, created once by the static constructor and passed to EE.v in
        /// Format.
        /// </summary>
        private static ExceptionFactory instance;
        
        static ExceptionFactory() {
            instance = new ExceptionFactory();
        }
        
        /// <summary>
        /// Maps English message texts to replacement texts; it is filled once in the constructor
        /// and read only by s.
        /// </summary>
        private DPL<string, string> translations = null;
        
        public ExceptionFactory() {
            this.translations = new DPL<string, string>();
            this.translations.e("More restrictions were provided than the requested schema (\'{0}\') supports.", "TBD");
            this.translations.e("The command could not be executed within the specified timeout.", "TBD");
            this.translations.e("The connection is already open.", "TBD");
            this.translations.e("Cannot execute a command on a closed connection.", "TBD");
            this.translations.e("You must specify a connection object before executing the command.", "TBD");
            this.translations.e("Cannot read a closed data reader.", "TBD");
            this.translations.e("Cannot access values on result set without calling Read() at least once.", "TBD");
            this.translations.e("Cannot read past the last record in the result set.", "TBD");
            this.translations.e("This method or property cannot be called on Null values.", "TBD");
            this.translations.e("The specified command cannot be executed when offline.", "TBD");
            this.translations.e("", "TBD");
            this.translations.e("A connection must be opened before it can be tested.", "TBD");
            this.translations.e("Invalid attempt to call NextResult when reader is closed.", "TBD");
            this.translations.e("The requested collection ({0}) is not defined.", "TBD");
            this.translations.e("The provider does not support bytes type now.", "TBD");
            this.translations.e("Invalid parameters.", "TBD");
        }
        
        /// <summary>
        /// A plain switch on the code, so 301 returns the Read() reminder, and codes without a case
        /// fall to default; CreateWithDetail appends its detail to whatever this returns.
        /// </summary>
        private static string GetErrorMessage(int code) {
            string message;
            switch (code) {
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
        
        public static System.Exception Wrap(System.Exception error) {
            Int32 kind = 0;
            String sqlState = "";
            System.Exception current = error;
            // Walks from error down through InnerException links and stops at the first DNk, so
            // the nearest one wins; if there is none, kind and sqlState keep their initial values.
            while (current != null) {
                if ((current is DNk)) {
                    kind = ((DNk)(current)).U();
                    sqlState = ((DNk)(current)).c();
                    break;
                }
                current = current.InnerException;
            }
            // The code is 500 whatever the cause, and the original error is kept as the inner
            // exception so the chain is preserved.
            System.Exception result = new System.Data.CData.REST.RESTException(500, kind, sqlState, error.Message, error);
            return result;
        }
        
        /// <summary>
        /// Returns text unchanged unless language equals EE.s and the table lookup gives a non-null
        /// result for text.
        /// </summary>
        public string s(string language, string text) {
            string result = text;
            if (language.Equals(EE.s)) {
                string translated = this.translations.S(text);
                if ((translated != null)) {
                    result = translated;
                }
            }
            return result;
        }

        public static string Format(string text, params object[] args) {
            return EE.v(ExceptionFactory.instance, text, args);
        }
        
        public static System.Data.Common.DbException CreateWithDetail(int code, string detail, params object[] args) {
            // The message is the code's fixed text plus "--" and detail, so 201 with "timeout"
            // gives "Cannot execute a command on a closed connection.--timeout"; only args[0] is
            // used, and only as the inner exception when it is an Exception.
            System.Data.Common.DbException result = ExceptionFactory.Create(code, (ExceptionFactory.GetErrorMessage(code) + ("--" + detail)), (((args != null) 
                        && (args.Length > 0)) 
                        ? (args[0] as System.Exception) 
                        : null));
            return result;
        }
        
        public static System.Data.CData.REST.RESTException FromCode(int code) {
            // Uses the code's fixed text with no inner exception, so kind stays 0.
            System.Data.CData.REST.RESTException result = ExceptionFactory.Create(code, ExceptionFactory.GetErrorMessage(code), null);
            return result;
        }
        
        public static System.Data.CData.REST.RESTException FromMessage(int code, string message) {
            System.Data.CData.REST.RESTException result = ExceptionFactory.Create(code, message, null);
            return result;
        }
        
        public static System.Data.CData.REST.RESTException Create(int code, string message, System.Exception innerException) {
            Int32 kind = 0;
            String sqlState = "";
            System.Exception current = innerException;
            // Unlike Wrap, the walk starts at innerException, so a DNk passed directly as
            // innerException is found; a null innerException leaves kind at 0 and sqlState at its
            // initial value.
            while (current != null) {
                if ((current is DNk)) {
                    kind = ((DNk)(current)).U();
                    sqlState = ((DNk)(current)).c();
                    break;
                }
                current = current.InnerException;
            }
            System.Data.CData.REST.RESTException result = new System.Data.CData.REST.RESTException(code, kind, sqlState, message, innerException);
            return result;
        }
    }
}
