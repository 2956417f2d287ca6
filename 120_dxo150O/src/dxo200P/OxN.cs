namespace dxo200P
{
	/// <summary>
	/// Client data that can be attached to a column.
	/// </summary>
	public class OxN
	{
		/// <summary>
		/// Creates the client data with the given type.
		/// </summary>
		public OxN(OlT type)
		{
			this.type = type;
		}

		/// <summary>
		/// Gets the type held by this client data and returns the result.
		/// </summary>
		public OlT i()
		{
			OlT type = this.type;
			return type;
		}

		/// <summary>
		/// Sets the type held by this client data.
		/// </summary>
		public void i(OlT type)
		{
			this.type = type;
		}
		private OlT type;

		public string I;

		public string N;

		public string Y = "";

		public bool P = true;
	}
}
