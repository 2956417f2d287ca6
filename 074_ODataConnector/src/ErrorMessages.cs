/*
 * Localizes exception text through a message map and exposes a shared Default instance.
 * CreateException passes that instance to ExceptionFactory.E together with the category, text and
 * format arguments.
 */
using System;
using System.Web;


namespace ODataConnector
{
    internal class ErrorMessages : ActionBase
    {
        private MessageMap<string, string> messages = null;
        public static ErrorMessages Default = new ErrorMessages();

        protected internal ErrorMessages()
        {
            messages = new MessageMap<String, String>();
            messages.w("Column {0} is required", "");
            messages.w("Operator {0} not supported", "");
        }

        public string Localize(string category, string text)
        {
            string result = text;

            // Only the category equal to ExceptionFactory.P is looked up. For any other category,
            // or when N returns null, the input text is returned unchanged.
            if (category.Equals(ExceptionFactory.P))
            {
                String localized = messages.N(text);
                if (localized != null)
                {
                    result = localized;
                }
            }

            return result;

        }

        public static ScriptException CreateException(string category, string text, params object[] args)
        {
            ScriptException ex = ExceptionFactory.E(Default, category, text, args);
            return ex;
        }
    }
}
