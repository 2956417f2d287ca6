namespace QueryEngine {
    using System.Globalization;
    using System;

    /// <summary>
    /// Holds conversion settings: the text plus the cultures used to display and to store it.
    /// </summary>
    internal class SettingsStore {

        private Type sourceType;
        private Type targetType;
        private string text = null;
        private CultureInfo culture;
        private CultureInfo storageCulture;

        public string GetText() {
            string result = this.text;
            return result;
        }

        public void SetText(string value) {
            this.text = value;
        }

        public Type GetSourceType() {
            Type result = this.sourceType;
            return result;
        }

        public Type GetTargetType() {
            Type result = this.targetType;
            return result;
        }

        /// <summary>
        /// With no culture set, the current culture at call time is used.
        /// </summary>
        public CultureInfo GetCulture() {
            bool hasValue = !(this.culture == null);
            if (!hasValue) {
                CultureInfo result = CultureInfo.CurrentCulture;
                return result;
            } else {
                CultureInfo result = this.culture;
                return result;
            }
        }

        public void SetCulture(CultureInfo value) {
            this.culture = value;
        }

        /// <summary>
        /// With no storage culture set, the invariant culture is used, so stored text does not
        /// depend on the machine's locale.
        /// </summary>
        public CultureInfo GetStorageCulture() {
            bool hasValue = !(this.storageCulture == null);
            if (!hasValue) {
                CultureInfo result = CultureInfo.InvariantCulture;
                return result;
            } else {
                CultureInfo result = this.storageCulture;
                return result;
            }
        }

        public void SetStorageCulture(CultureInfo value) {
            this.storageCulture = value;
        }
    }
}
