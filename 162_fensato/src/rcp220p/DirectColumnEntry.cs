namespace rcp220p 
{
	internal sealed class DirectColumnEntry : ColumnEntry
	{
		/// <summary>
		/// A mapping with an empty path.
		/// </summary>
		public DirectColumnEntry(int index, int type) : base(index, type)
		{
		}
	}
}
