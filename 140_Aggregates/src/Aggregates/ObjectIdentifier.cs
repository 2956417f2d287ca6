/*
 * ObjectIdentifierElement with no added members; SafeBag uses it for ContentType.
 */
namespace Aggregates
{
    internal sealed class ObjectIdentifier : ObjectIdentifierElement
    {
        public ObjectIdentifier() {}
    }
}
