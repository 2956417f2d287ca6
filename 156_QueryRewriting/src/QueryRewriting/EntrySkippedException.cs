/*
 * PgpException with fixed code 310 and the given message, caught by ArchiveUpdater's write loops.
 */
namespace QueryRewriting;

internal sealed class EntrySkippedException : PgpException
{
	public EntrySkippedException(string d)
		: base(310, d)
	{
	}
}
