/*
 * Keeps one static two-level string table, plus a separate string table for each instance.
 */
using Microsoft.Win32;

namespace App.Catalog {
	internal partial class NestedLookupCache {
		static LookupTable<string, LookupTable<string, string>> sharedSections;
		LookupTable<string, string> entries = new LookupTable<string, string>();
		/// <summary>
		/// Private, so only code inside this class can create instances.
		/// </summary>
		NestedLookupCache() { }
	}
}
