namespace renreVex
{
	internal sealed class AmQ
	{
		private AQx items;

		public AmQ()
		{
			this.items = new AQx();
		}

		/// <summary>
		/// Empties the list so it can be reused.
		/// </summary>
		public void r()
		{
			this.items.Clear();
		}
	}
}
