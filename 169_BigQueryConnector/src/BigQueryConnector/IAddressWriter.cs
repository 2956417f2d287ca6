/*
 * Receives events in document order from a push-style markup parser, one call for each element
 * boundary, namespace prefix scope, run of text, comment or diagnostic.
 */
namespace BigQueryConnector
{
    internal interface IAddressWriter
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
        /// <summary>
        /// Start and end calls carry the same namespace, local and qualified names, and isEmpty is
        /// passed to both.
        /// </summary>
        void OnStartElement(string namespaceUri, string element, string qualifiedName, bool isEmpty);
        void OnStartPrefixMapping(string prefix, string uri);
        void OnMessage(string text);
    }
}
