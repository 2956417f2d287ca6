/*
 * Builds QueueException instances through LocaleSettings, always passing the shared Instance.
 * CreateError supplies a code and text with no arguments, CreateInternalError fixes the code to
 * "500", and Localize lets a text be replaced from the instance's message map.
 */
namespace ConnectionProperties {
    internal class ErrorFactory : ErrorMessageBase {
        public static ErrorFactory Instance;
        /// <summary>
        /// The static constructor creates Instance before any static factory method can use it.
        /// </summary>
        static ErrorFactory() {
            Instance = new ErrorFactory();
        }

        private ContextVariables<string, string> messages = null;
        protected internal ErrorFactory() {
            messages = new ContextVariables<string, string>();
        }

        public static QueueException CreateError(string a, string b) {
            QueueException ret = CreateErrorWithArgs(a, b, new object[0]);
            return ret;
        }

        public static QueueException CreateErrorWithArgs(string a, string b, object[] c) {
            QueueException ret = LocaleSettings.CreateException(Instance, a, b, c);
            return ret;
        }

        public static QueueException CreateInternalError(string a, params object[] b) {
            QueueException ret = LocaleSettings.CreateException(Instance, "500", a, b);
            return ret;
        }

        public string Localize(string a, string b) {
            string def = b;
            // Only the default locale consults the map; any other locale, or a missing or empty
            // mapping, returns the text unchanged.
            if (a.Equals(LocaleSettings.DefaultLocale)) {
                var mapped = messages.Get(b);
                if (!PropertyNameValidator.IsNullOrEmpty(mapped)) {
                    def = mapped;
                }
            }

            var ret = def;
            return ret;
        }
    }
}
