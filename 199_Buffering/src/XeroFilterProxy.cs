namespace Buffering
{
	/// <summary>
	/// Filter provider that delegates to the Xero where filter.
	/// </summary>
	internal class XeroFilterProxy : FilterProvider
	{
		/// <summary>
		/// All filter logic is delegated to this single instance.
		/// </summary>
		private XeroWhereFilter whereFilter = new XeroWhereFilter();

		/// <summary>
		/// Returns the filter keys of the Xero where filter.
		/// </summary>
		/// <returns>the list of filter keys</returns>
		/// <BETags>method</BETags>
		public override ItemList<string> GetFilterKeys()
		{
			var rows = this.whereFilter.GetFilterKeys();

			return rows;
		}
		
		public override string ResolveFilter(string connection, FilterContext indep)
		{
			var condition = this.whereFilter.ResolveFilter(connection, indep);

			return condition;
		}
	}
}
