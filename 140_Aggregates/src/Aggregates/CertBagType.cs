/*
 * ObjectIdentifierElement with no added members; CertBag compares its Identifier to choose the
 * value type.
 */
namespace Aggregates
{
    internal sealed class CertBagType : ObjectIdentifierElement
    {
        public CertBagType() {}
    }
}
