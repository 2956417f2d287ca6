/*
 * Holds one parsed private key bag with the local key id and friendly name read from its
 * attributes.
 */
namespace ConnectionProperties
{
	internal sealed class KeyEntry
	{
		internal string Alias = "";

		internal string FriendlyName = "";

		internal PrivateKeyInfo PrivateKeyBag = null;

		internal ShroudedKeyBagInfo ShroudedKeyBag = null;
	}
}
