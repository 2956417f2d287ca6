using System;

namespace SalesforceConnector
{
    /// <summary>
    /// Provides methods to retrieve strings from a locale specific resource bundle.
    /// </summary>
    internal class MessageResources : DataErrorBase
    {
        /// <summary>
        /// The message resource bundle for this team.
        /// </summary>
        public static MessageResources Instance = new MessageResources();

        /// <summary>
        /// JAPAN (ja_JP) error/warning message mapping values.
        /// </summary>
        private LookupMap<string, string> messageMap = null;

        /// <summary>
        /// Constructor.
        /// </summary>
        protected internal MessageResources()
        {
            messageMap = new LookupMap<string, string>();
            // Only this single English key has a Japanese translation, and it is keyed by the full
            // English message text.
            messageMap.aS(
                  "Label {0} corresponds to this field."
                , "'{0}' ラベルはこのフィールドに一致します。"
                );
        }

        /// <summary>
        /// get the mapping value for En-Ja.
        /// </summary>
        /// <param name="lang">name of language</param>
        /// <param name="key">code</param>
        /// <returns></returns>
        public string Translate (string lang, string key)
        {
            String message = key;
            // Only the language matching MessageFormatter.A is translated. Every other language
            // gets the key back unchanged.
            if (lang.Equals(MessageFormatter.A))
            {
                String value = messageMap.t(key);
                // An empty or missing translation falls back to the key, so callers always receive
                // non-empty text when the key is non-empty.
                if (!DataUtils.sg(value))
                {
                    message = value;
                }
            }
            return message;
        }

        /// <summary>
        /// Looks up the supplied message in the resource bundle using the supplied key
        /// and arguments.
        /// </summary>
        /// <param name="key">The key to look up in the bundle.</param>
        /// <param name="args">optional arguments.</param>
        /// <returns>The message in the culture's preferred language.</returns>
        public new static string FormatMessage(string key, params Object[] args)
        {
            // Lookup and formatting go through MessageFormatter with this instance, so Translate
            // above supplies the localized text.
            string message = MessageFormatter.y(Instance, key, args);
            return message;
        }

        /// <summary>
        /// Returns a SoapFaultException with a localized message.
        /// </summary>
        /// <param name="code">The error code.</param>
        /// <param name="key">The key to look up in the bundle.</param>
        /// <param name="args">Optional arguments.</param>
        /// <returns>A SoapFaultException with a localized message.</returns>
        public new static SoapFaultException CreateException(string code, string key, params Object[] args)
        {
            SoapFaultException exception = MessageFormatter.G(Instance, code, key, args);
            return exception;
        }
    }
}
