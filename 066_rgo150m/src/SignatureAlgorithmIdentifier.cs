/*
 * AlgorithmIdentifier subclass with no added members, naming a signature algorithm.
 */
namespace rgo150m
{
	internal sealed class SignatureAlgorithmIdentifier : AlgorithmIdentifier
	{

		public SignatureAlgorithmIdentifier()
		{
		}
	}
}
