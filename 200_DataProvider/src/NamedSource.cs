namespace DataProvider
{
	/// <summary>
	/// Supplies a name through INameProvider.
	/// </summary>
	internal class NamedSource : INameProvider
	{
		/// <summary>
		/// Gets the name.
		/// </summary>
		/// <returns>The name.</returns>
		public string GetNameText()
		{
			string retVal = this.processName;
			return retVal;
		}

		/// <summary>
		/// The name.
		/// </summary>
		private string processName;
	}
}
