/*
 * ObjectIdentifierElement with no added members, used for the type fields of Attribute and
 * AttributeTypeAndValue.
 */
namespace Aggregates
{
    internal sealed class AttributeType : ObjectIdentifierElement
    {
        public AttributeType() {}
    }
}
