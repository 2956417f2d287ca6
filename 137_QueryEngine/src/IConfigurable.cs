/*
 * Returns a chain of store names and an enabled flag.
 */
namespace QueryEngine {
	internal interface IConfigurable {
		string[] GetStoreChain();
		bool IsEnabled();
	}
}
