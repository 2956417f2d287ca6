/*
 * Receives markup parser events for elements, text, whitespace, comments and errors, with the
 * IStatusSink members; it has no prefix or entity callbacks.
 */
namespace BigQueryConnector
{
    internal interface IStringWriter : IStatusSink
    {
        void OnCharacters(string text);
        void OnComment(string text);
        void OnEndElement(string namespaceUri, string element, string qualifiedName, bool isEmpty);
        void OnError(int errorCode, string description);
        void OnIgnorableWhitespace(string text);
        void OnStartElement(string namespaceUri, string element, string qualifiedName, bool isEmpty);
    }
}
