/*
 * DuH subclass with no added members, holding a signer's encrypted digest.
 */
namespace rgo150m
{
	internal sealed class EncryptedDigest : DuH
	{

		public EncryptedDigest()
		{
		}
	}
}
