/*
 * Wraps an untyped Node and exposes name, value, type, attribute, path, text and XML queries on
 * it, both for the node itself and for a child chosen by index. Each method casts Node to
 * XmlNodeReader at call time and forwards to one of its members, so Node must hold a compatible
 * object before the first call. The methods are virtual so that ExtendedNodeAccessor can redirect
 * them to a different node type.
 */
using System.Web;
using System.Xml;
using System.Xml.XPath;

namespace AmazonSimpleDbProvider {
    internal class NodeAccessor {
        /// <summary>
        /// Typed as object and assigned from outside through protected internal access; nothing in
        /// this class assigns it.
        /// </summary>
        protected internal object Node;

        private string[] pathParts = null;

        private bool isResolved = false;

        private string namespaceUri = "http://www.w3.org/XML/melmetro/namespace/";

        protected internal NodeAccessor() { }

        public virtual int ChildCount() {
            int count = ((XmlNodeReader)Node).S();
            return count;
        }

        public virtual string GetNameAt(int index) {
            string result = ((XmlNodeReader)Node).O(index);
            return result;
        }

        public virtual string GetValueAt(int index) {
            string result = ((XmlNodeReader)Node).S(index);
            return result;
        }

        public virtual string GetTypeAt(int index) {
            string result = ((XmlNodeReader)Node).K(index);
            return result;
        }

        public virtual string GetAttributeAt(int index) {
            string result = ((XmlNodeReader)Node).P(index);
            return result;
        }

        public virtual int AttributeCount() {
            int count = ((XmlNodeReader)Node).J();
            return count;
        }

        public virtual string GetPathAt(int index) {
            string result = ((XmlNodeReader)Node).h(index);
            return result;
        }

        public virtual string GetTextAt(int index) {
            string result = ((XmlNodeReader)Node).w(index);
            return result;
        }

        public virtual string GetInnerXmlAt(int index) {
            string result = ((XmlNodeReader)Node).I(index);
            return result;
        }

        public virtual string GetOuterXmlAt(int index) {
            string result = ((XmlNodeReader)Node).r(index);
            return result;
        }

        public virtual string GetName() {
            string result = ((XmlNodeReader)Node).f();
            return result;
        }

        public virtual string GetValue() {
            string result = ((XmlNodeReader)Node).O();
            return result;
        }

        public virtual string GetPath() {
            string result = ((XmlNodeReader)Node).V();
            return result;
        }

        /// <summary>
        /// Declared new to hide object.GetType and return a string. Code that holds the instance as
        /// object still gets System.Type from GetType.
        /// </summary>
        public new virtual string GetType() {
            string result = ((XmlNodeReader)Node).E();
            return result;
        }

        public virtual void SetValue(string value) {
            ((XmlNodeReader)Node).b(value);
        }

        /// <summary>
        /// Sends "HasXPath=" followed by the path to the reader's x member, then passes the answer
        /// to StringUtil.q with false as the second argument. For "/a/b" the text sent is
        /// "HasXPath=/a/b".
        /// </summary>
        public virtual bool HasXPath(string xpath) {
            bool found = StringUtil.q(((XmlNodeReader)Node).x("HasXPath=" + xpath), false);
            return found;
        }

        public virtual string GetText() {
            string result = ((XmlNodeReader)Node).u();
            return result;
        }

        public virtual string GetAttribute() {
            string result = ((XmlNodeReader)Node).T();
            return result;
        }

        public virtual string GetInnerXml() {
            string result = ((XmlNodeReader)Node).g();
            return result;
        }

        public virtual string GetPrefixAt(int index) {
            string result = ((XmlNodeReader)Node).E(index);
            return result;
        }

        public virtual int NodeCount() {
            int count = ((XmlNodeReader)Node).q();
            return count;
        }

        public virtual string GetNamespaceAt(int index) {
            string result = ((XmlNodeReader)Node).J(index);
            return result;
        }

        /// <summary>
        /// Static and not readonly, so any assignment changes it for every accessor.
        /// </summary>
        public static string PathSeparator = "/";
    }
}
