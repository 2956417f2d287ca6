/*
 * Resolves keys to lists, reads parameter text with a default, lists property names and gives an
 * alias prefix.
 */
namespace QueryEngine {
	using System.Collections;

	internal interface IMetadataProvider {
		System.Collections.ArrayList ResolveToList(string key);
		string GetParameterText(string key, string defaultValue);
		string[] GetPropertyNames();
		string GetAliasPrefix();
	}
}
