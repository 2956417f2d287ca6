/*
 * Pairs one static, shared map of string maps with a per-instance string map.
 */
namespace App.Records
{
	internal partial class LookupCache
	{
		private static KeyValueMap<string, KeyValueMap<string, string>> sharedMaps;

		private KeyValueMap<string, string> entries = new KeyValueMap<string, string>();

		/// <summary>
		/// Private, so only code inside this class can create instances.
		/// </summary>
		private LookupCache()
		{
		}
	}
}
