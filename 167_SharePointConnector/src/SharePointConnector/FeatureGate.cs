namespace SharePointConnector {
    static class FeatureGate {
        /// <summary>
        /// Takes no input and reads no state, so every call returns false.
        /// </summary>
        public static bool IsEnabled() {
            return false;
        }
    }
}
