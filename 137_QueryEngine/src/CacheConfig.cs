/*
 * Exposes two arrays of type-name strings, one for tables and one for views.
 */
namespace QueryEngine {
	internal interface CacheConfig {
		string[] GetTableTypes();
		string[] GetViewTypes();
	}
}
