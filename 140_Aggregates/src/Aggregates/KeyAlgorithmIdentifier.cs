/*
 * AlgorithmIdentifier2 with no added members or behaviour of its own.
 */
namespace Aggregates
{
    internal sealed class KeyAlgorithmIdentifier : AlgorithmIdentifier2
    {
        public KeyAlgorithmIdentifier() {}
    }
}
