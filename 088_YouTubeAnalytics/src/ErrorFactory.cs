/*
 * Error translator with one shared Instance. CreateException passes Instance, the code, the format
 * and the arguments to ErrorMessages.t. TranslateMessage swaps in a table entry for messages of
 * one kind. The table is keyed by the unformatted format strings that FilterProvider uses.
 */
using System;
namespace YouTubeAnalytics
{
    internal class ErrorFactory : ErrorTranslatorBase
    {
        protected internal ErrorFactory()
        {
            this.messages = new TypeMap<string, string>();
            // Keys must match the format text passed to CreateException exactly, placeholder
            // included.
            this.messages.p("Column {0} is required in the condition", "");
            this.messages.p("Operator {0} not supported", "");
        }

        /// <summary>
        /// Returns message unchanged unless kind equals ErrorMessages.cet and messages.s(message)
        /// yields non-null; in that case that result is returned instead.
        /// </summary>
        public string TranslateMessage(string kind, string message)
        {
            string text = message;
            if (kind.Equals(ErrorMessages.cet))
            {
                string translated = this.messages.s(message);
                if (translated != null)
                {
                    text = translated;
                }
            }
            return text;
        }
        private TypeMap<string, string> messages = null;
        public static ProviderException CreateException(string code, string format, params object[] args)
        {
            return ErrorMessages.t(ErrorFactory.Instance, code, format, args);
        }

        public static ErrorFactory Instance = new ErrorFactory();
    }
}
