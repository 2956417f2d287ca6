/*
 * Creates connector errors through ExceptionFactory using one shared instance. A message is
 * rewritten only when its key equals ExceptionFactory.t and a template for that message is
 * registered.
 */
using System;

namespace App.Web
{
    internal class PayPalErrorHelper : ErrorHandlerBase
    {
        public string TranslateMessage(string key, string message)
        {
            string result = message;
            // key.Equals throws on a null key, and a message with no registered template is
            // returned unchanged.
            if (key.Equals(ExceptionFactory.t))
            {
                string value = this.messages.v(message);
                if (value != null)
                {
                    result = value;
                }
            }
            return result;
        }

        public static ConnectorException CreateError(string code, string message, params object[] args)
        {
            ConnectorException result = ExceptionFactory.J(Instance, code, message, args);
            return result;
        }

        //Singleton static
        public static PayPalErrorHelper Instance = new PayPalErrorHelper();

        //Singleton Constructor
        protected internal PayPalErrorHelper()
        {
            this.messages = new KeyedStore<string, string>();
            this.messages.m("Column {0} is required", "");
            this.messages.m("Operator {0} not supported", "");
        }

        /// <summary>
        /// C# runs this field initializer before the constructor body, so the null does not
        /// overwrite the store built there.
        /// </summary>
        private KeyedStore<string, string> messages = null;

    }

}
