/*
 * OctetStringElement whose k is set to 128, the DER primitive context-specific [0] identifier
 * byte.
 */
namespace Aggregates
{
    internal sealed class ContextSpecificOctetString : OctetStringElement
    {
        public ContextSpecificOctetString() {k = 128;}
    }
}
