/*
 * XML event callbacks: document start and end, namespaces, and element start and end with
 * namespace, local and qualified names and an empty flag. It also covers single attributes and
 * attribute arrays, text, whitespace, comments, processing instructions, errors and OnEvdeFen.
 * XmlHandlerBase mirrors all of these except OnDocumentEnd.
 */
namespace QuickBooksAdapter {
    interface IXmlEvents {
        void OnText(string text);
        void OnComment(string text);
        void OnEndElement(string ns, string name, string qualifiedName, bool empty);
        void OnEvdeFen(string text);
        void OnError(int code, string message);
        void OnAttributes(string element, string[] attributes);
        void OnWhitespace(string text);
        void OnProcessingInstruction(string text);
        void OnDocumentStart(string text);
        void OnNamespace(string prefix, string uri);
        void OnStartElement(string ns, string name, string qualifiedName, bool empty);
        void OnAttribute(string name, string value);
        void OnDocumentEnd(string text);
    }
}
