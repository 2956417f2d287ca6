/*
 * A sealed XmlResponseHandler that adds no behaviour and only passes owner and context to its
 * base.
 */
namespace CertificateSelection
{
    internal sealed class DefaultXmlResponseHandler : XmlResponseHandler
    {
        public DefaultXmlResponseHandler(object owner, object context) : base(owner, context)
        {
        }
    }
}
