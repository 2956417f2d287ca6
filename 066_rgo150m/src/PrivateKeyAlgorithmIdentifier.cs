/*
 * AlgorithmIdentifier subclass with no added members, naming a private key algorithm.
 */
namespace rgo150m
{
	internal sealed class PrivateKeyAlgorithmIdentifier : AlgorithmIdentifier
	{

		public PrivateKeyAlgorithmIdentifier()
		{
		}
	}
}
