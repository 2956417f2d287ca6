/*
 * ErrorFactory4 is a single shared SettingsBase that builds DetailedException values through
 * Messages.CreateException and holds a table of message templates used for localization.
 * LocalizeMessage looks a message up only when the language equals Messages.SupportedLanguage, and
 * uses the lookup result only if vO is false for it. Otherwise the message comes back unchanged.
 */
namespace DataProvider {
    class ErrorFactory4 : SettingsBase
    {
        private ConnectionProperties<string, string> messages;

        private ErrorFactory4()
        {
            messages = new ConnectionProperties<string, string>();
            messages.I("Column {0} is required", "");
            messages.I("Operator {0} not supported", "");
            messages.I("The query field is not specified. When selecting files/folders without an Id, a query or a name to search by is required.", "");
            messages.I("When specifying the {0} you should also specify a search term.", "");
			
        }

        public string LocalizeMessage(string language, string message)
        {
            string res = message;
            if (language == Messages.SupportedLanguage)
            {
                string translatedMessage = messages.j(message);
                if (!StringUtil.vO(translatedMessage))
                {
                    res = translatedMessage;
                }
            }
            return res;
        }

        public static DetailedException CreateError(string code, string message, params object[] args)
        {
            // CreateError is static and always passes the shared Instance. The code is plain text,
            // such as a status code or a procedure name.
            DetailedException res = Messages.CreateException(Instance, code, message, args);
            return res;
        }

        /// <summary>
        /// Created once when the type initializes; the private constructor makes this the only
        /// instance.
        /// </summary>
        public static ErrorFactory4 Instance = new ErrorFactory4();
   }
}
