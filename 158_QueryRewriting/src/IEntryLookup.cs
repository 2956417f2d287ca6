/*
 * Resolves tables or views by name to reader wrappers, and removes cached entries by name.
 */
namespace QueryRewriting {
	internal interface IEntryLookup
	{
		DataReaderWrapper ResolveTable(string name);

		DataReaderWrapper ResolveView(string name);

		void RemoveCached(string name);
	}
}
