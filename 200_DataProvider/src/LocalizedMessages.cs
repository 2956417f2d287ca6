using System;

namespace DataProvider
{
    /// <summary>
    /// Class for translating backend error messages, just a String to String map.
    /// </summary>
    internal class LocalizedMessages : SettingsBase
    {
        /// <summary>
        /// Key for translating the url must begin with http:// or https:// error message.
        /// </summary>
        public static readonly string InvalidUrlMessage = "The url must begin with http:// or https://";

        /// <summary>
        /// Key for translating the unable to get an idle HTTP/HTTPS connection from the pool error message.
        /// </summary>
        public static readonly string IdleConnectionMessage = "Unable to get an idle HTTPS connection from the pool.";

        /// <summary>
        /// Singleton class for translations.
        /// </summary>
        private static LocalizedMessages instance = new LocalizedMessages();

        /// <summary>
        /// The map of translations.
        /// </summary>
        private KeyValueMap<string, string> translations = null;

        /// <summary>
        /// Constructor for the LocalizedMessages object, only called once for populating the translations map.
        /// </summary>
        private LocalizedMessages()
        {
            // The map is keyed by the English message text itself, so a caller passes the
            // untranslated message and gets back the translation.
            translations = new KeyValueMap<string, string>();
            translations.I(InvalidUrlMessage, "URLは http:// または https:// から始まる必要があります。");
        }

        /// <summary>
        /// Translates the given message. If the given locale is not the supported one, returns the message unaltered.
        /// </summary>
        /// <param name="language">Locale for translating.</param>
        /// <param name="message">Message for translating.</param>
        /// <returns>Translated error message.</returns>
        public string Localize(string language, string message)
        {
            string result = message;
            // Any language other than the single supported one skips the lookup and returns the
            // message unchanged.
            bool unchanged = !language.Equals(Messages.SupportedLanguage);
            if (!unchanged)
            {
                string translated = translations.j(message);
                // A missing or empty translation falls back to the original text rather than
                // returning an empty message.
                unchanged = StringUtil.vO(translated);
                if (!unchanged)
                {
                    result = translated;
                }
            }
            string localized = result;
            return localized;
        }

        /// <summary>
        /// Get a Message object to store localized error information, with the specified category and key.
        /// </summary>
        /// <param name="category">Message category.</param>
        /// <param name="key">Message key.</param>
        /// <returns>Message object.</returns>
        /// <param name="args">Format args.</param>
        public static DetailedException CreateError(string category, string key, params object[] args)
        {
            // Passes the singleton so the created exception can translate its text through this
            // instance's map.
            DetailedException error = Messages.CreateException(instance, category, key, args);
            return error;
        }
    }
}
