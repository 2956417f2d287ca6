namespace obdevan
{
	/// <summary>
	/// Turns a folder response record into output: WW keeps its UniqueId, clears the record, and
	/// writes that value as Id together with Status Success.
	/// </summary>
	internal class dYg : dIa, ce, db
	{
		// Member Variables
		private string urlTemplate = "{0}/_api/web/folders";

		// Exposed Methods
		public string qV()
		{
			string result = null;
			return result;
		}

		public void WW(Uqm context)
		{
			string uniqueId = context.FB().PP("UniqueId");
			context.FB().Eq().Clear();
			context.FB().PL("*");
			context.TR("Id", uniqueId);
			context.TR("Status", "Success");
			context.FZ();
		}
	}
}
