using System;

using rxo220B;
using rxo220B.Utilities;

namespace rxo220B {
    ///
    /// Base class of all XLSX parser
    ///
    internal abstract class fDC : pDo, fDq {

        protected internal fbu m = null;

        ///
        /// XMLHelper
        ///
        protected internal pDR hkl = null;

        ///
        /// string buffer
        ///
        protected internal RRb V = null;

        ///
        /// The parser invoker instance
        ///
        protected internal object hkm = null;

        ///
        /// Whether to parse the strings
        ///
        protected internal bool q = false;

        ///
        /// Constructor for XLSXParser
        ///
        /// @param xlsxManager the data container instance
        /// @param objParser the parser invoker instance
        protected internal fDC(fbu xlsxManager, object objParser) {
            // The manager is given this parser as its event sink before any content is opened.
            this.m = xlsxManager;
            this.m.S(this);
            this.hkm = objParser;
            hkl = new pDR(this, objParser);
            // These options disable content caching and pending-exception checks on the XML
            // helper.
            hkl.Vh("CacheContent=false");
            hkl.Vh("CheckPendingException=false");
            hkl.F(false);
            hkl.W(false);
            V = new RRb();
            // Text is collected only while q is set by a subclass on the elements it wants to
            // read.
            q = false;
        }

        ///
        /// Parse the specified file.
        ///
        /// @throws Exception If any error occurs.
        ///
        public virtual void b() {
            // Each call advances the manager's parse by one step.
            this.m.JJZ();
        }
        ///
        /// Parse with the specified string.
        /// @param text  XML String which will be parse
        /// @throws Exception If any error occurs.
        ///
        public void JJT(string text) {
            hkl.Vq(text);
        }

        ///
        /// fire start element
        ///
        /// @param qname element name
        /// @param containAttributes if the element has Attributes or not
        /// @throws Exception if error occur
        public virtual void UB(string qname, bool containAttributes) {

        }

        ///
        /// fire end element
        ///
        /// @param qname element name
        /// @param containAttributes if the element has Attributes or not
        /// @throws Exception if error occur
        public virtual void UV(string qname, bool containAttributes) {

        }

        ///
        /// fire start document
        ///
        /// @throws Exception if error occur
        public void nQ(string name) {

        }

        ///
        /// fire end document
        ///
        /// @throws Exception if error occur
        public void nm(string name) {

        }

        ///
        /// fire processing instruction
        ///
        /// @param target the target
        /// @param data the data
        /// @throws Exception if error occur
        public void Kn(int target, string data) {

        }

        ///
        /// fire notation declaration
        ///
        /// @param name the name
        /// @param attrs the attributes
        /// @throws Exception if error occur
        public void Kr(string name, string[] attrs) {

        }

        ///
        /// fire start doc type declaration
        ///
        /// @param name the name
        /// @throws Exception if error occur
        public void nr(string name) {

        }

        ///
        /// fire end doc type declaration
        ///
        /// @param name the name
        /// @throws Exception if error occur
        public void ng(string name) {

        }

        ///
        /// fire element declaration
        ///
        /// @param name the name
        /// @param model the model
        /// @throws Exception if error occur
        public void Kg(string name, string model) {

        }

        ///
        /// fire attribute declaration
        ///
        /// @param name the name
        /// @param attrs the attributes
        /// @throws Exception if error occur
        public void KU(string name, string attrs) {

        }

        ///
        /// fire start element, with the namespace prefix removed from the name
        ///
        /// @param namespaceUri the namespace
        /// @param qname the element name
        /// @param rawName the raw name
        /// @param containAttributes if the element has Attributes or not
        /// @throws Exception if error occur
        public void JT(string namespaceUri, string qname, string rawName, bool containAttributes) {
            // Only the part after the first colon is kept, so subclasses can match plain local
            // names such as "sheet".
            int n = qname.IndexOf(":");
            if (n >= 0) {
                qname = RRR.M(qname, n+1);
            }
            UB(qname, containAttributes);
        }

        ///
        /// fire end element, with the namespace prefix removed from the name
        ///
        /// @param namespaceUri the namespace
        /// @param qname the element name
        /// @param rawName the raw name
        /// @param containAttributes if the element has Attributes or not
        /// @throws Exception if error occur
        public void Js(string namespaceUri, string qname, string rawName, bool containAttributes) {
            int n = qname.IndexOf(":");
            if (n >= 0) {
                qname = RRR.M(qname, n+1);
            }
            UV(qname, containAttributes);
        }

        ///
        /// Get Characters
        /// @param content the content string
        /// @throws Exception if error occur
        public virtual void np(string content) {
            // Text outside the elements flagged by q is discarded, so values from unrelated
            // elements do not mix in.
            if (q) {
                V.dU(content);
            }
        }

        ///
        /// Ignorable whitespace
        ///
        /// @param content the content string
        /// @throws Exception if error occur
        public virtual void nn(string content) {
            // Whitespace is kept while collecting, so spaces inside cell text survive.
            if (q) {
                V.dU(content);
            }
        }

        ///
        /// Release the resource
        ///
        public void R() {
            // The helper is disposed before the manager is released.
            hkl.Dispose();
            this.m.JJd();
        }
    }
}
