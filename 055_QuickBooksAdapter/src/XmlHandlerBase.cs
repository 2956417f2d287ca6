/*
 * Handler counterpart of IXmlEvents with the same parameters. HandleCharacters matches OnText, and
 * there is no document-end handler. It covers document start, namespaces, element start and end
 * with an empty flag, attributes singly and as arrays, whitespace, comments, processing
 * instructions, errors and HandleEvdeFen.
 */
namespace QuickBooksAdapter {
    interface XmlHandlerBase {
        void HandleCharacters(string text);
        void HandleComment(string text);
        void HandleEndElement(string ns, string name, string qualifiedName, bool empty);
        void HandleEvdeFen(string text);
        void HandleError(int code, string message);
        void HandleAttributes(string element, string[] attributes);
        void HandleWhitespace(string text);
        void HandleProcessingInstruction(string text);
        void HandleDocumentStart(string text);
        void HandleNamespace(string prefix, string uri);
        void HandleStartElement(string ns, string name, string qualifiedName, bool empty);
        void HandleAttribute(string name, string value);
    }
}
