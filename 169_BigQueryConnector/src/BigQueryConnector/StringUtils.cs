namespace BigQueryConnector {
    /// <summary>
    /// Checks and normal forms of names and text.
    /// </summary>
    internal static class StringUtils {
        public static bool IsNullOrEmpty(string text) {
            return string.IsNullOrEmpty(text);
        }

        /// <summary>
        /// A name in lower case, the form names are looked up and compared in.
        /// </summary>
        public static string ho(string name) {
            return name == null ? null : name.ToLowerInvariant();
        }

        /// <summary>
        /// A setting name in the lower-case form a settings map holds it in.
        /// </summary>
        public static string hy(string name) {
            return ho(name);
        }
    }
}
