/*
 * Central error resource for the connector. CreateError and CreateException build an ErrorEntry
 * with the given code, Error severity and a message formatted against the shared Instance, then
 * wrap it through ExceptionFactory.K or ExceptionFactory.V. Localize returns a mapped translation
 * only for the LocaleSetup.D locale, and the constructor adds no entries, so messages come back
 * unchanged.
 */
using System;

namespace JiraConnector
{
    internal class JiraErrors : ResourceKey
    {
        private RouteMap<string, string> translations = null;
        protected internal JiraErrors()
        {
            this.translations = new RouteMap<string, string>();
        }
        public string Localize(string locale, string message)
        {
            if (locale.Equals(LocaleSetup.D))
            {
                string text = this.translations.R(message);
                if (!ConnectionStringParser.Kp(text))
                {
                    return text;
                }
            }
            return message;
        }
        public static BatchException CreateException(System.Exception error, int code, string message, params object[] args)
        {
            BatchException result = ExceptionFactory.V(error, JiraErrors.BuildMessage(code, message, args));
            return result;
        }
        public static BatchException CreateError(int code, string message, params object[] args)
        {
            BatchException result = ExceptionFactory.K(JiraErrors.BuildMessage(code, message, args));
            return result;
        }
        public static ErrorEntry BuildMessage(int code, string message, params object[] args)
        {
            ErrorEntry result = new ErrorEntry.ErrorEntryBuilder().WithCode(code).WithSeverity(ErrorCode.Error).WithResourceFormat(JiraErrors.Instance, message, args).GetEntry();
            return result;
        }

        /// <summary>
        /// Static initializer; it runs with the type, before any static method that passes Instance
        /// can execute.
        /// </summary>
        public static JiraErrors Instance = new JiraErrors();
    }
}
