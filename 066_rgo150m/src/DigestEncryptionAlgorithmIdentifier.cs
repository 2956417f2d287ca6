/*
 * AlgorithmIdentifier subclass with no added members, naming a signer's digest encryption
 * algorithm.
 */
namespace rgo150m
{
	internal sealed class DigestEncryptionAlgorithmIdentifier : AlgorithmIdentifier
	{

		public DigestEncryptionAlgorithmIdentifier()
		{
		}
	}
}
