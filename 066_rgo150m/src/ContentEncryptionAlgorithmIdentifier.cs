/*
 * AlgorithmIdentifier subclass with no added members, naming a content encryption algorithm.
 */
namespace rgo150m
{
	internal sealed class ContentEncryptionAlgorithmIdentifier : AlgorithmIdentifier
	{

		public ContentEncryptionAlgorithmIdentifier()
		{
		}
	}
}
