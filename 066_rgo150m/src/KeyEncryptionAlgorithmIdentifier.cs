/*
 * AlgorithmIdentifier subclass with no added members, naming a key encryption algorithm.
 */
namespace rgo150m
{
	internal sealed class KeyEncryptionAlgorithmIdentifier : AlgorithmIdentifier
	{

		public KeyEncryptionAlgorithmIdentifier()
		{
		}
	}
}
