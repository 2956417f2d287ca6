/*
 * Supplies message text and builds connector exceptions through ProviderInitializer.f, using one
 * shared Instance. The constructor fills a table keyed by the default message text. Localize uses
 * the table's entry only when the locale equals ProviderInitializer.X and the Ot check does not
 * flag the looked-up value; otherwise it returns the input unchanged.
 */
using System;

namespace NetSuiteConnector
{
    internal class ErrorMessages : MessageProviderBase
    {
        private LookupTable<string, string> messages = null;

        protected internal ErrorMessages() : base()
        {
            messages = new LookupTable<string, string>();

            messages.J("A metadata folder must be specified.", "Metadata folder must be specified.");
            messages.J("The URL {0} could not be parsed. The URL must end with .xsd.", "The URL {0} could not be parsed. The URL must end with .xsd.");
            messages.J("The type {0} for element {1} was not recognized.", "The type {0} for element {1} was not recognized.");
        }

        public string Localize(string locale, string message)
        {
            string result = message;

            // Calling Equals on locale throws when locale is null, so callers must pass one.
            if (locale.Equals(ProviderInitializer.X))
            {
                string localized = messages.w(message);

                if (!StringUtil.Ot(localized))
                {
                    result = localized;
                }
            }

            return result;
        }

        public static ConnectorException2 CreateException(string source, string message, params object[] args)
        {
            ConnectorException2 exception = ProviderInitializer.f(ErrorMessages.Instance, source, message, args);

            return exception;
        }

        public static ErrorMessages Instance = new ErrorMessages();
    }
}
