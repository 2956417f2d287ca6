namespace QueryRewriting
{
	/// <summary>
	/// A pair of strings with a flag.
	/// </summary>
	internal sealed class LabelPair : Asn1Base
	{
		private string name;

		private string value;

		private bool active;

		/// <summary>
		/// Initializes a new instance of the <see cref="LabelPair"/> class.
		/// </summary>
		public LabelPair() : this("", "", true)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="LabelPair"/> class.
		/// </summary>
		/// <param name="server">The server parameter.</param>
		/// <param name="path">The path parameter.</param>
		public LabelPair(string server, string path) : this(server, path, true)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="LabelPair"/> class.
		/// </summary>
		/// <param name="server">The server parameter.</param>
		/// <param name="path">The path parameter.</param>
		/// <param name="nonce">The nonce parameter.</param>
		public LabelPair(string server, string path, bool nonce)
		{
			this.name = server;
			this.value = path;
			this.active = nonce;
		}

		/// <summary>
		/// Gets the name.
		/// </summary>
		/// <returns>The name.</returns>
		public string GetName()
		{
			string server = this.name;
			return server;
		}

		/// <summary>
		/// Gets the value.
		/// </summary>
		/// <returns>The value.</returns>
		public string GetValue()
		{
			string path = this.value;
			return path;
		}

		/// <summary>
		/// Determines whether the flag is set.
		/// </summary>
		/// <returns>Returns true if the flag is set else returns false.</returns>
		public bool IsActive()
		{
			bool nonce = this.active;
			return nonce;
		}

		/// <summary>
		/// Sets the name.
		/// </summary>
		/// <param name="serverUri">The server uri parameter.</param>
		public void SetName(string serverUri)
		{
			this.name = serverUri;
		}

		/// <summary>
		/// Sets the value.
		/// </summary>
		/// <param name="path">The path parameter.</param>
		public void SetValue(string path)
		{
			this.value = path;
		}

		/// <summary>
		/// Creates a new object that is a copy of the current instance.
		/// </summary>
		/// <returns>A new object that is a copy of this instance.</returns>
		public override object Clone()
		{
			object copy = this.MemberwiseClone();
			return copy;
		}
	}
}
