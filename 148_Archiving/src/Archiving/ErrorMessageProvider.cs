/*
 * Supplies message text for error reports through one shared instance created in the static
 * constructor, and builds LogException objects from a category, numeric code, message and
 * arguments. Lookup returns the key unchanged unless the language equals HttpConstants.t and the
 * stored entry fails the StringUtil.lS test.
 */
using System;
namespace Archiving {
    internal class ErrorMessageProvider : ErrorMessageBase
    {
        public static ErrorMessageProvider Instance;
        static ErrorMessageProvider()
        {
            Instance = new ErrorMessageProvider();
        }

        private KeyedStore<string, string> messages = null;
        protected internal ErrorMessageProvider()
        {
            this.messages = new KeyedStore<string, string>();
        }

        public string GetLocalizedMessage(string language, string key)
        {
            // The key is the fallback, so with any language other than HttpConstants.t,
            // GetLocalizedMessage(lang, "X") returns "X" without reading the store.
            string message = key;
            if (language.Equals(HttpConstants.t))
            {
                string localized = this.messages.e(key);
                if (!StringUtil.lS(localized))
                {
                    message = localized;
                }
            }

            string result = message;
            return result;
        }

        public static LogException CreateException(ErrorCode category, int code, string message, params object[] args)
        {
            // The provider handed to SetResourceMessage is always the shared Instance, so every
            // exception built here resolves its message through the same store.
            ErrorReport report = new ErrorReport.ErrorReportBuilder().SetCategory(category).SetCode(code).SetResourceMessage(Instance, message, args).GetReport();
            LogException exception = ExceptionFactory.CreateDefaultError(report);
            return exception;
        }
    }
}
