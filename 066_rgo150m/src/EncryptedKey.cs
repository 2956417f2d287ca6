/*
 * DuH subclass with no added members, holding a recipient's encrypted key.
 */
namespace rgo150m
{
	internal sealed class EncryptedKey : DuH
	{

		public EncryptedKey()
		{
		}
	}
}
