namespace QueryRewriting
{
	internal partial class ResultGrid
		: BindingInfo
	{
		/// <summary>
		/// Returns the internal array itself, so callers can change the grid.
		/// </summary>
		internal string[][] GetCells()
		{
			return i;
		}
	}
}
