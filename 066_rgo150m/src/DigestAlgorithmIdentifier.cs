/*
 * AlgorithmIdentifier subclass with no added members, naming a digest algorithm.
 */
namespace rgo150m
{
	internal sealed class DigestAlgorithmIdentifier : AlgorithmIdentifier
	{

		public DigestAlgorithmIdentifier()
		{
		}
	}
}
