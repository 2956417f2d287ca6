/*
 * Gives each instance its own string-to-string table, alongside one static table of such tables
 * shared by every instance.
 */
namespace SapConnector
{
	internal partial class ResourceCache
	{
		private static LookupTable<string, LookupTable<string, string>> sharedTables;

		private LookupTable<string, string> entries = new LookupTable<string, string>();
		/// <summary>
		/// Private, so only code within this class can create instances.
		/// </summary>
		private ResourceCache()
		{			
		}
	}
}
