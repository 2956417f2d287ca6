/*
 * Reimplements the NodeAccessor members for a Node that is a NodeCursor instead of an
 * XmlNodeReader; each override casts Node and forwards to one NodeCursor member. GetPrefixAt,
 * GetNamespaceAt and NodeCount return null or 0 without reading Node. HasXPath is not overridden,
 * so it still goes through the base class's XmlNodeReader cast.
 */
using System.Web;

namespace AmazonSimpleDbProvider {
    internal class ExtendedNodeAccessor : NodeAccessor {
        /// <summary>
        /// Node must hold a NodeCursor before any of these calls; with any other object the cast
        /// throws InvalidCastException.
        /// </summary>
        public override int ChildCount() {
            int count = ((NodeCursor)Node).L();
            return count;
        }

        public override string GetNameAt(int index) {
            string result = ((NodeCursor)Node).cG(index);
            return result;
        }

        public override string GetValueAt(int index) {
            string result = ((NodeCursor)Node).cR(index);
            return result;
        }

        public override string GetTypeAt(int index) {
            string result = ((NodeCursor)Node).cA(index);
            return result;
        }

        public override string GetAttributeAt(int index) {
            string result = ((NodeCursor)Node).cF(index);
            return result;
        }

        public override int AttributeCount() {
            int count = ((NodeCursor)Node).S();
            return count;
        }

        public override string GetPathAt(int index) {
            string result = ((NodeCursor)Node).cZ(index);
            return result;
        }

        public override string GetTextAt(int index) {
            string result = ((NodeCursor)Node).nM(index);
            return result;
        }

        public override string GetInnerXmlAt(int index) {
            string result = ((NodeCursor)Node).nB(index);
            return result;
        }

        public override string GetOuterXmlAt(int index) {
            string result = ((NodeCursor)Node).ni(index);
            return result;
        }

        public override string GetName() {
            string result = ((NodeCursor)Node).E();
            return result;
        }

        public override string GetValue() {
            string result = ((NodeCursor)Node).K();
            return result;
        }

        public override string GetPath() {
            string result = ((NodeCursor)Node).u();
            return result;
        }

        /// <summary>
        /// Overrides the base class's new virtual GetType. Calls through a NodeAccessor or
        /// ExtendedNodeAccessor reference reach this string version, while calls through an object
        /// reference still get System.Type.
        /// </summary>
        public override string GetType() {
            string result = ((NodeCursor)Node).f();
            return result;
        }

        public override void SetValue(string value) {
            ((NodeCursor)Node).nD(value);

        }

        public override string GetText() {
            string result = ((NodeCursor)Node).V();
            return result;
        }

        public override string GetAttribute() {
            string result = ((NodeCursor)Node).Y();
            return result;
        }

        public override string GetInnerXml() {
            string result = ((NodeCursor)Node).T();
            return result;
        }

        /// <summary>
        /// Returns null for every index and ignores Node, unlike the base version.
        /// </summary>
        public override string GetPrefixAt(int index) {
            string result = null;
            return result;
        }

        /// <summary>
        /// Always 0, whatever Node holds.
        /// </summary>
        public override int NodeCount() {
            int count = 0;
            return count;
        }

        public override string GetNamespaceAt(int index) {
            string result = null;
            return result;
        }
    }
}
