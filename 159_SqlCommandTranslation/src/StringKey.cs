/*
 * Wraps a string so that keys compare by content: GetHashCode uses the string's hash, or 0 for
 * null, and Equals compares the two Value() strings. Equals casts its argument, so a null argument
 * or one that is not a StringKey throws.
 */
using System;
namespace SqlCommandTranslation {
    internal class StringKey {
        private static KeyFactory factory = new KeyFactory();
        private string value;

        public override int GetHashCode() {
            int _ =  value != null ? value.GetHashCode() : 0;
            return _;
        }

        public override bool Equals(object a) {
            bool _;
            bool r = ((StringKey) a).Value().Equals(value);
            if (r) {
                _ = true;
            } else {
                _ = false;
            }

            return _;
        }

        public string Value() {
            string _ =  value;
            return _;
        }
    }
}
