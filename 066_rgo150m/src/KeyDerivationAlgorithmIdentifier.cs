/*
 * AlgorithmIdentifier subclass with no added members, naming a key derivation algorithm.
 */
namespace rgo150m
{
	internal sealed class KeyDerivationAlgorithmIdentifier : AlgorithmIdentifier
	{

		public KeyDerivationAlgorithmIdentifier()
		{
		}
	}
}
