namespace BigQueryConnector
{
	/// <summary>
	/// A simple integer counter.
	/// </summary>
	internal class Counter
	{
		public int Count;

		public Counter()
		{
			this.Count = 0;
		}
	}
}
