/*
 * Recursive lookup: GetChild returns another IChainedLookup, so lookups can descend by name.
 */
namespace QueryRewriting {
	internal interface IChainedLookup
	{
		IChainedLookup GetChild(string name);

		ArchiveEntry GetEntry(string name, int index);
	}
}
