/*
 * A base type whose virtual GetValues and FindChild both return null unless a subclass overrides
 * them.
 */
namespace QueryEngine {
    using System;

    internal class ExtraInfoBase {
        // Override these methods in subclasses
        public virtual System.Object[] GetValues() {
            return null;
        }

        public virtual ExtraInfoBase FindChild(string s) {
            return null;
        }
    }
}
