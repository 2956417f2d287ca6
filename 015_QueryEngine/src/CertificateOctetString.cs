/*
 * An empty sealed subclass of CGC that adds no members.
 */
namespace QueryEngine
{
    internal sealed class CertificateOctetString : CGC
    {
    }
}
