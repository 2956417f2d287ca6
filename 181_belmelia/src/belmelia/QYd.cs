namespace belmelia
{
	/// <summary>Information about a row in a OData collection.</summary>
	internal class QYd
	{
		public HBv<string> L = null;
		public bool F = false;
		public bool M = false;
		public bool r = false;
		public string U = "";
		public string H = "";
		public string v = "";
		public string Q = "";
		/// <summary>Constructor.</summary>
		/// <param name="collection">The name of the collection of which the row is a part.</param>
		/// <param name="rowId">The ID of the row.</param>
		/// <param name="property">The name of the property that was updated.</param>
		/// <param name="value">The new value of the property that was updated.</param>
		/// <param name="aborted">Whether the row has encountered an error and has been aborted.</param>
		public QYd(bool firstFlag, bool secondFlag, string collection, string rowId, string property, string value, bool aborted)
		{
			this.F = firstFlag;
			this.U = collection;
			this.M = secondFlag;
			this.H = rowId;
			this.v = property;
			this.Q = value;
			this.r = aborted;
		}
	}
}
