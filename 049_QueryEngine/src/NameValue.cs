namespace QueryEngine
{
	/// <summary>
	/// Represents a name and value pair.
	/// </summary>
	internal sealed class NameValue
	{
		/// <summary>
		/// The name.
		/// </summary>
		public string Name = "";

		/// <summary>
		/// The value.
		/// </summary>
		public string Value = "";

		/// <summary>
		/// Initializes an empty pair.
		/// </summary>
		internal NameValue()
		{
		}

		/// <summary>
		/// Initializes the pair to the given values.
		/// </summary>
		internal NameValue(string n, string s)
		{
			Name = n;
			Value = s;
		}
	}
}
