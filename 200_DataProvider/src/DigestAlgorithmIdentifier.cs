/*
 * An AlgorithmIdentifier subtype that adds no members or behaviour of its own.
 */
namespace DataProvider {
internal sealed class DigestAlgorithmIdentifier :AlgorithmIdentifier
{


public DigestAlgorithmIdentifier()
{

}
}
}
