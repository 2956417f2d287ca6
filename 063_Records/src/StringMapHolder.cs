/*
 * Holds a per-instance string-to-string table alongside one static table of such tables.
 */
namespace Records {
    internal partial class StringMapHolder {
        private static LookupTable<string   , LookupTable<string   ,   string>> sharedMaps;

	private LookupTable<string, string> entries = new LookupTable<string, string>();
	/// <summary>
	/// Private, so instances can only be created from inside the class.
	/// </summary>
	private StringMapHolder() {
	}
    } // class StringMapHolder
} // namespace Records
