/*
 * Holds one page of VCG rows and its page index. Reset clears the rows, hands the new capacity to
 * rows.e and sets a new index, so RowPagePool can reuse a page.
 */
namespace owo220a
{
internal class RowPage
{
	private XEA<VCG> rows;
	private int pageIndex;
	public int Count()
	{
		int result;
		result = rows.WQ();
		return result;
	}
	public VCG GetRow(int index)
	{
		VCG row;
		row = rows.nu(index);
		return row;
	}
	public void AddRow(VCG row)
	{
		rows.Add(row);
	}
	public RowPage(int pageIndex, int capacity)
	{
		this.pageIndex = pageIndex;
		rows = new XEA<VCG>(capacity);
	}
	public void Clear()
	{
		rows.Clear();
	}
	public void Reset(int pageIndex, int capacity)
	{
		rows.Clear();
		rows.e(capacity);
		this.pageIndex = pageIndex;
	}
}
}
