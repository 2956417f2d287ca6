/*
 * Supplies the message texts for errors raised across the connector. The single shared Instance
 * holds a table whose keys and values are the same format strings. Localize returns the table
 * entry for the language ResourceLoader.U and the text itself for any other language. Format and
 * CreateException hand formatting and exception creation to ResourceLoader with Instance.
 */
namespace SapHanaConnector {
    internal class ResourceLocalizer : LocalizerBase {
        private LookupMap<string, string> messages = null;
        protected internal ResourceLocalizer() {
            messages = new LookupMap<string, string>();
            // Keys must stay the exact format strings that callers pass, because lookups match the
            // text itself.
            messages.I("Unable to connect with {0}:{1}.", "Unable to connect with {0}:{1}.");
            messages.I("Unable to create the session.", "Unable to create the session.");
            messages.I("The token type {0} is not supported.", "The token type {0} is not supported.");
            messages.I("The token '{0}' unexpected.", "The token '{0}' unexpected.");
            messages.I("Failed to parse token {0}, {1}.", "Failed to parse token {0}, {1}.");
            messages.I("Failed to login '{0}', {1}", "Failed to login '{0}', {1}");
            messages.I("The data type '{0}' is not supported.", "The data type '{0}' is not supported.");
            messages.I("The SQL Error Number is {0}, State is {1}, Severity is {2}, Error is '{3}', Server name is {4}, Line number is {5}.", "The SQL Error Number is {0}, State is {1}, Severity is {2}, Error is '{3}', Server name is {4}, Line number is {5}.");
            messages.I("Failed to write the column '{0}', type is {1}, data is '{2}'. Message: {3}", "Failed to write the column '{0}', type is {1}, data is '{2}'. Message: {3}");
            messages.I("Failed to parse the reply packet, {0}", "Failed to parse the reply packet, {0}");
            messages.I("The wrong server challenger has been received.", "The wrong server challenger has been received.");
            messages.I("The value of {0} can not be null.", "The value of {0} can not be null.");
        }
        public string Localize(string language, string text) {
            string result = text;
            if (language.Equals(ResourceLoader.U)) {
                string localized = messages.d(text);
                // The table entry is used only when SettingMatcher.yr rejects it; otherwise the
                // original text is returned.
                if (!SettingMatcher.yr(localized)) {
                    result = localized;
                }
            }
            return result;
        }
        public static string Format(string format, params object[] args) {
            return ResourceLoader.t((LocalizerBase)Instance, format, args);
        }
        public static LocalizedException CreateException(string code, string format, params object[] args) {
            return ResourceLoader.s(Instance, code, format, args);
        }
        /// <summary>
        /// Created when the class is first used, and every static helper here depends on it.
        /// </summary>
        public static ResourceLocalizer Instance = new ResourceLocalizer();
    }
}
