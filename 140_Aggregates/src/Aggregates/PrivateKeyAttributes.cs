/*
 * OctetStringElement with no added members; NameAttribute uses it for Attributes.
 */
namespace Aggregates
{
    internal sealed class PrivateKeyAttributes : OctetStringElement
    {
        public PrivateKeyAttributes() {}
    }
}
