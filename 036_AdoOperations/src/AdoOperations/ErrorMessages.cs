/*
 * Singleton exception factory. CreateException passes Instance, the code, the message and the args
 * to ErrorConstants.I. TranslateMessage swaps a message for its table entry only when the code
 * equals ErrorConstants.D. Both table entries map to "", so a match yields an empty string.
 */
using System;

namespace AdoOperations
{
    internal class ErrorMessages : ExceptionFactoryBase
    {
        protected internal ErrorMessages()
        {
            messages = new KeyValueMap<string, string>();
            messages.j("Column {0} is required", "");
            messages.j("Operator {0} not supported", "");
        }
        public string TranslateMessage(string code, string message)
        {
            string result = message;
            // Calling Equals on the code means a null code throws NullReferenceException.
            if (code.Equals(ErrorConstants.D))
            {
                string translated = messages.e(message);
                if (translated != null)
                {
                    result = translated;
                }
            }
            return result;
        }

        private KeyValueMap<string, string> messages = null;

        public static ConnectorException CreateException(string code, string message, params object[] args)
        {
            ConnectorException exception = ErrorConstants.I(Instance, code, message, args);
            return exception;
        }
        public static ErrorMessages Instance = new ErrorMessages();
    }
}
