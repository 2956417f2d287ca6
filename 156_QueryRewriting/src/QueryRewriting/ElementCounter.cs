namespace QueryRewriting
{
	/// <summary>
	/// A record transformer that only counts the records it receives.
	/// </summary>
	internal sealed class ElementCounter : IRecordTransformer
	{
		/// <exclude />
		private int count;
	
		/// <exclude />
		public ElementCounter()
		{
			count = 0;
		}

		/// <exclude />
		public void TransformRecord(int d, string e, int f, string g, string h, string i, string j, int k, int l, int m)
		{
			// All arguments are ignored; only the number of calls matters.
			count ++;
		}
	
		/// <exclude />
		public int GetCount()
		{
			return count;
		}
	}
}
