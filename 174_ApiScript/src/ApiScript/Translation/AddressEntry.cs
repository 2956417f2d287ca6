/*
 * Holds one candidate server address that endpoint discovery will probe.
 */
namespace ApiScript.Translation
{
	internal sealed class AddressEntry
	{
		public ConnectionSettings Address;
	}
}
