/*
 * ResolveValue returns an override for key b only when a equals LocaleSetup.D and the lookup in
 * overrides yields a value for which Kp is false; otherwise it returns b unchanged. The shared
 * Instance starts with an empty map.
 */
namespace JiraConnector {
    internal class SettingsResolver : ResourceKey {
        private RouteMap<string, string> overrides = null;

        protected internal SettingsResolver()
        {
            overrides = new RouteMap<string, string>();
        }

        public string ResolveValue(string a, string b) {
            string result;
            if (a.Equals(LocaleSetup.D)) {
                string text = overrides.R(b);
                if (!ConnectionStringParser.Kp(text)) {
                    result = text;
                    return result;
                }
            }

            result = b;
            return result;
        }

        public static SettingsResolver Instance = new SettingsResolver();
    }
}
