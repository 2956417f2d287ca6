using System.Net.Sockets;

namespace QueryRewriting
{
	/// <summary>
	/// A local listener that accepts connections and hands received requests to its owner.
	/// </summary>
	internal sealed class ConnectionListener : IConnectionHost2
	{
		private OAuthClient owner = null;

		private bool accepting = false;

		/// <summary>
		/// Initializes a new instance of the <see cref="ConnectionListener"/> class.
		/// </summary>
		/// <param name="instance">The instance parameter.</param>
		/// <param name="param">The param parameter.</param>
		public ConnectionListener(OAuthClient instance, object param) : base(instance, param)
		{
			this.owner = instance;
			// Incoming data is split into lines of at most 65536 bytes while headers are read.
			this.SetSingleLineMode(true);
			this.SetMaxLineLength(65536);
		}

		/// <summary>
		/// The set accept new request function.
		/// </summary>
		/// <param name="accept">The accept parameter.</param>
		public void SetClosing(bool accept)
		{
			accepting = accept;
		}

		/// <summary>
		/// Determines whether accept new request.
		/// </summary>
		/// <returns>Returns true if accept new request.</returns>
		public bool IsClosing()
		{
			bool accept = accepting;
			return accept;
		}

		/// <summary>
		/// Starts listening.
		/// </summary>
		/// <param name="host">The host parameter.</param>
		/// <param name="port">The port parameter.</param>
		public void Prepare(string host, int port)
		{
			// Any earlier listening session is stopped and drained before the new one starts.
			this.DrainOutput();
			this.ResetNegotiation();
			// An empty host leaves the local bind address unchanged.
			bool hostEmpty = StringHelper2.Ha(host);

			if (!hostEmpty)
			{
				this.SetLocalHost(host);
			}

			this.k(true);
			this.doT(true);
			this.SetReadingEnabled(true);
		}

		/// <summary>
		/// Stops listening and waits until all connections are closed.
		/// </summary>
		public void DrainOutput()
		{
			// Accepting is cleared first, so data arriving during shutdown is ignored.
			this.accepting = false;
			this.SetReadingEnabled(false);
			this.ConnectCore(false, false);

			// Polls every 20 ms until all connections close, letting the owner run its own work
			// between polls.
			while (!this.IsDisconnected())
			{
				this.owner.@as();
				this.WaitWithTimeout(20);
			}

			this.doT(false);
		}

		/// <summary>
		/// Passes a received request to the owner.
		/// </summary>
		/// <param name="serialNumber">The first parameter.</param>
		/// <param name="status">The second parameter.</param>
		/// <param name="revokedTime">The third parameter.</param>
		public void SendResponse(string serialNumber, string status, string revokedTime)
		{
			this.owner.HandleRedirect(serialNumber, status, revokedTime);
		}

		/// <summary>
		/// Creates the connection object for an accepted socket.
		/// </summary>
		/// <param name="s">The s parameter.</param>
		/// <param name="clientip">The clientip parameter.</param>
		/// <returns>The connection object.</returns>
		protected internal override SecureTcpClient CreateConnection(Socket s, string clientip)
		{
			ClientConnection client = new ClientConnection(this, s, ((CryptoSettings)this).x, clientip);
			SecureTcpClient r = client;
			return r;
		}

		/// <summary>
		/// Closes the given connection while holding its lock.
		/// </summary>
		/// <param name="obj">The obj parameter.</param>
		protected internal override void ProcessLocked(object obj)
		{
			ClientConnection client = (ClientConnection)obj;
			// The close runs under the connection's own lock so it cannot overlap other work on
			// that connection.
			object lockObject = ((CryptoSettings)client).W();
			bool lockTaken = false;

			try
			{
				System.Threading.Monitor.Enter(lockObject, ref lockTaken);
				client.ConnectCore(true, false);
			}
			finally
			{
				if (lockTaken)
				{
					System.Threading.Monitor.Exit(lockObject);
				}
			}
		}

		/// <summary>
		/// On receive data from certain client.
		/// </summary>
		/// <param name="host">The host parameter.</param>
		/// <param name="data">The data parameter.</param>
		/// <param name="end">The end parameter.</param>
		protected internal override void RouteData(string host, byte[] data, bool end)
		{
			// While not accepting, received data is dropped without being looked up or buffered.
			if (this.accepting)
			{
				ClientConnection client = this.GetClient(host);
				client.ProcessIncomingData(data, end);
			}
		}

		/// <summary>
		/// Determines whether connection handled by same thread.
		/// </summary>
		/// <returns>Always true.</returns>
		protected internal override bool IsReusable()
		{
			var result = true;
			return result;
		}

		/// <summary>
		/// On client is timeout.
		/// </summary>
		/// <param name="host">The host parameter.</param>
		/// <param name="currentTime">The current time parameter.</param>
		/// <param name="disconnected">The disconnected parameter.</param>
		protected internal override void ApproveAll(string host, int currentTime, bool[] disconnected)
		{
			// Any client that times out is always marked for disconnection.
			disconnected[0] = true;
		}

		/// <summary>
		/// The get client object function.
		/// </summary>
		/// <param name="host">The host parameter.</param>
		/// <returns>The connection object.</returns>
		private ClientConnection GetClient(object host)
		{
			ClientConnection client = (ClientConnection)this.Bp(host);
			return client;
		}
	}
}
