/*
 * Holds a static string-keyed table of sections and per-instance string entries.
 */
using Microsoft.Win32;

namespace Configuration
{
	internal partial class Registry
	{
		static LookupTable<string, LookupTable<string, string>> sections;
		LookupTable<string, string> entries = new LookupTable<string, string>();
		/// <summary>
		/// Private, so only code inside this class can create instances.
		/// </summary>
		private Registry()
		{
		}
	}
}
