namespace QueryEngine
{
	/// <summary>
	/// Represents connection options.
	/// </summary>
	internal sealed class ConnectionOptions3
	{
		public string Host;

		public string PortNumber;

		public string UserName;

		public string Password;

		/// <summary>
		/// No argument constructor.
		/// </summary>
		public ConnectionOptions3()
		{
		}

		/// <summary>
		/// Initializes the options to the given values.
		/// </summary>
		public ConnectionOptions3(string host, string portNumber, string userName, string password)
		{
			Host = host;
			this.PortNumber = portNumber;
			UserName = userName;
			Password = password;
		}
	}
}
