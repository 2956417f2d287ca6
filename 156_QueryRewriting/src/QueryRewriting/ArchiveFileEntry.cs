/*
 * Entry with a work index (-1 until set), a reset that writes -1 to two inherited values, and
 * shallow cloning.
 */
namespace QueryRewriting;

internal sealed class ArchiveFileEntry : ZipEntryBase
{
	private int workIndex = -1;

	public ArchiveFileEntry()
	{
	}

	public void SetWorkIndex(int e)
	{
		workIndex = e;
	}

	public int GetWorkIndex()
	{
		int e = workIndex;
		return e;
	}

	public void ResetDates()
	{
		J(-1L);
		Yn(-1L);
	}

	public override object Clone()
	{
		object e = MemberwiseClone();
		return e;
	}
}
