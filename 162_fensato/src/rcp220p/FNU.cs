namespace rcp220p 
{
	internal sealed class FNU : ColumnEntry
	{
		/// <summary>
		/// A mapping with an empty path.
		/// </summary>
		public FNU(int index, int type) : base(index, type)
		{
		}
	}
}
