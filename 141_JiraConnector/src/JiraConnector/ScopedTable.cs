namespace JiraConnector
{
	/// <summary>
	/// A table of bindings chained to an outer table.
	/// </summary>
	class ScopedTable : SyncHashtable<string, object>
	{
		//' Fields ' 
		private readonly ScopedTable outer;
		
		/// <summary>
		/// A null outer table marks the root of the chain.
		/// </summary>
		public ScopedTable(ScopedTable outer)
		{
			this.outer = outer;
		}
		
		//' Public Methods ' 
		/// <summary>
		/// Returns the outermost table of the chain.
		/// </summary>
		public ScopedTable GetRoot()
		{
			ScopedTable b = this;
			while (b.outer != null)
			{
				b = b.outer;
			}
			return b;
		}
	}
}
