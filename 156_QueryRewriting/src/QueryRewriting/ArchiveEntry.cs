/*
 * Entry type adding only a public parameterless constructor to ZipEntryBase.
 */
using QueryRewriting;

namespace QueryRewriting;

internal sealed class ArchiveEntry : ZipEntryBase
{
	public ArchiveEntry()
	{
	}
}
