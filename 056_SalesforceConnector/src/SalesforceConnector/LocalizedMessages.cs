/*
 * Holds one shared instance whose constructor maps an English message to its Japanese text.
 * Localize returns the mapped text only when the language equals Localizer.g and SafeStringUtil.Pd
 * is false for the lookup result; otherwise it returns the message unchanged. Format passes that
 * instance, the key and the arguments to Localizer.S.
 */
using System;

namespace SalesforceConnector {
    internal class LocalizedMessages : ResourceBase {
        static public LocalizedMessages instance = new LocalizedMessages();
        private ConnectorTypeMap<string, string> translations = null;

        protected internal LocalizedMessages() {
            translations = new ConnectorTypeMap<string, string>();
            translations.hA("Label {0} corresponds to this field.", "'{0}' ラベルはこのフィールドに一致します。");

        }

        public string Localize(string language, string message) {
            string sMessage = message;
            if (language.Equals(Localizer.g)) {
                string p = translations.U(message);
                if (!SafeStringUtil.Pd(p)) {
                    sMessage = p;
                }
            }
            return sMessage;
        }

        static public string Format(string key, params object[] args) {
            string sMessage = Localizer.S(instance, key, args);
            return sMessage;
        }
    }
}
