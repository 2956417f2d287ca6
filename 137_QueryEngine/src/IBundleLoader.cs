/*
 * Loads by name, language and country, and returns a bundle by name and index.
 */
namespace QueryEngine {
	internal interface IBundleLoader {
		void Load(string name, string language, string country);
		IBundle GetBundle(string name, int index);
	}
}
