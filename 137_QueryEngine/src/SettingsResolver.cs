/*
 * Returns the translation of a text only when the language equals the Japanese language constant
 * and the table holds a non-empty translation. In every other case the input text is returned
 * unchanged. The comparison is exact, and a null language throws. The table starts empty when the
 * shared Instance is created.
 */
namespace QueryEngine {
    internal class SettingsResolver : ConfigBase {
        private SyncHashtable<string, string> translations = null;
        protected internal SettingsResolver() {
            translations = new SyncHashtable<string, string>();
        }
        public string ResolveSetting(string language, string text) {
            string result = text;
            if (language.Equals(LocalizedMessages.JapaneseLanguage)) {
                string translated = translations.Get(text);
                if (!StringUtil.wF(translated)) {
                    result = translated;
                }
            }
            return result;
        }
        public static SettingsResolver Instance = new SettingsResolver();
    }
}
