/*
 * Receives document start and end, element boundaries by name alone, text, whitespace and errors.
 */
namespace BigQueryConnector
{
    internal interface IPathWriter
    {
        void OnCharacters(string text);
        void OnEndElement(string element);
        void OnError(int errorCode, string description);
        void OnIgnorableWhitespace(string text);
        void OnStartElement(string element);
        void OnStartDocument();
        void OnEndDocument();
    }
}
