/*
 * Receives markup parser events in document order: element boundaries, prefix scopes, text,
 * whitespace, comments, entities and errors. It matches IAddressWriter except that it has no
 * OnMessage callback.
 */
namespace BigQueryConnector
{
    internal interface IFolderWriter
    {
        void OnCharacters(string text);
        void OnComment(string text);
        void OnEndElement(string namespaceUri, string element, string qualifiedName, bool isEmpty);
        void OnEndPrefixMapping(string prefix);
        void OnError(int errorCode, string description);
        void OnEvalEntity(string entity, string[] value);
        void OnIgnorableWhitespace(string text);
        void OnMeta(string text);
        void OnProcessingInstruction(string text);
        void OnSpecialSection(string sectionId, string text);
        void OnStartElement(string namespaceUri, string element, string qualifiedName, bool isEmpty);
        void OnStartPrefixMapping(string prefix, string uri);
    }
}
