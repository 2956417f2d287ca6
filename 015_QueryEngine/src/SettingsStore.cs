/*
 * Holds a text value and two cultures, and each culture getter falls back to a default when none
 * is set. Setting a culture to null restores its default.
 */
namespace QueryEngine {
    using System.Globalization;
    using System;

    internal class SettingsStore {

        private Type sourceType;
        private Type targetType;
        private string text = null;
        private CultureInfo culture;
        private CultureInfo storageCulture;

        public string GetText() {
            return this.text;
        }

        public void SetText(string value) {
            this.text = value;
        }

        public Type GetSourceType() {
            return this.sourceType;
        }

        public Type GetTargetType() {
            return this.targetType;
        }

        public CultureInfo GetCulture() {
            bool hasValue = !(this.culture == null);
            if (!hasValue) {
                // The current culture is read on each call, so an unset store follows the thread's
                // culture as that changes.
                return CultureInfo.CurrentCulture;
            } else {
                return this.culture;
            }
        }

        public void SetCulture(CultureInfo value) {
            this.culture = value;
        }

        public CultureInfo GetStorageCulture() {
            bool hasValue = !(this.storageCulture == null);
            if (!hasValue) {
                // Storage formatting defaults to the invariant culture, which does not vary by
                // thread.
                return CultureInfo.InvariantCulture;
            } else {
                return this.storageCulture;
            }
        }

        public void SetStorageCulture(CultureInfo value) {
            this.storageCulture = value;
        }
    }
}
