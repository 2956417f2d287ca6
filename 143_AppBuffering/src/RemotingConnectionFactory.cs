namespace App.Buffering
{
	using System.Net.Sockets;

	/// <summary>
	/// Creates the connections of the remoting service.
	/// </summary>
	internal sealed class RemotingConnectionFactory : ConnectionFactory
	{
		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="parms">The parameters in the command line.</param>
		/// <param name="ps">The resource container of the remoting service.</param>
		public RemotingConnectionFactory(object parms, object ps) : base(parms, ps)
		{
		}

		/// <summary>
		/// Creates a remoting connection.
		/// </summary>
		/// <param name="client">The client socket.</param>
		/// <param name="connectedAddr">The address of the connection.</param>
		/// <returns>The remoting connection.</returns>
		internal override ServerConnection CreateConnection(Socket client, string connectedAddr)
		{
			// Each accepted socket gets a new RemotingConnection, and with it an empty connection
			// pool of its own.
			ServerConnection result = new RemotingConnection(this, client, connectedAddr);
			return result;
		}
	}
}
