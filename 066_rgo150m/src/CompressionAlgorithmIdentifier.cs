/*
 * AlgorithmIdentifier subclass with no added members, naming a compression algorithm.
 */
namespace rgo150m
{
	internal sealed class CompressionAlgorithmIdentifier : AlgorithmIdentifier
	{

		public CompressionAlgorithmIdentifier()
		{
		}
	}
}
