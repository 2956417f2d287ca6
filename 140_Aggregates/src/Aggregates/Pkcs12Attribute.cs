/*
 * Attribute with no added members; Pkcs12AttributeSet creates these as children.
 */
namespace Aggregates
{
    internal sealed class Pkcs12Attribute : Attribute
    {
        public Pkcs12Attribute() {}
    }
}
