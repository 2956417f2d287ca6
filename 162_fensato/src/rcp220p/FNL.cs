namespace rcp220p 
{
	internal sealed class FNL : ColumnEntry
	{
		/// <summary>
		/// A path of exactly one part, the given key.
		/// </summary>
		public FNL(int index, int type, object key) : base(index, type)
		{
			h = new object[] {key};
		}
	}
}
