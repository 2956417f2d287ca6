/*
 * Declares a ConnectorException subtype whose constructor passes name and path unchanged to its
 * base.
 */
namespace ProviderMetadata
{
    internal class TextPair: ConnectorException
    {
        public TextPair(string name, string path) : base(name, path)
        {
        }
    }



}
