/*
 * AlgorithmIdentifier2 with no added members; NameAttribute uses it for Algorithm.
 */
namespace Aggregates
{
    internal sealed class SignatureAlgorithmIdentifier : AlgorithmIdentifier2
    {
        public SignatureAlgorithmIdentifier() {}
    }
}
