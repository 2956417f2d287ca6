/*
 * Holds one shared two-level string map and a per-instance string map.
 */
namespace App.Records
{
	internal partial class LookupCache
	{
		private static ParameterMap<string, ParameterMap<string, string>> cache;

		private ParameterMap<string, string> entries = new ParameterMap<string, string>();

		/// <summary>
		/// Private, so only code inside this class can create instances.
		/// </summary>
		private LookupCache()
		{
		}
	}
}
