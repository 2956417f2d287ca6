/*
 * ObjectIdentifierElement with no added members or behaviour.
 */
namespace Aggregates
{
    internal sealed class NullAlgorithmParameters : ObjectIdentifierElement
    {
        public NullAlgorithmParameters() {}
    }
}
