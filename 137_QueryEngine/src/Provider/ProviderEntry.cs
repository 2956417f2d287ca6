/*
 * Concrete internal subclass whose constructor passes both strings, in order, to its base.
 */
namespace Provider {
internal class ProviderEntry : ProviderEntryBase
{
	public ProviderEntry(string first, string second) : base(first, second)
	{
		
	}
}
}
