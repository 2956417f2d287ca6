namespace rcp220p 
{
	internal sealed class FNU : FNi
	{
		/// <summary>
		/// A mapping with an empty path.
		/// </summary>
		public FNU(int index, int type) : base(index, type)
		{
		}
	}
}
