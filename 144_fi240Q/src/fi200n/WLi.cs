using System;
namespace fi200n
{
	/// <summary>
	/// Thrift client state for one Hive session: the transport L, the session handle R and the stub
	/// N.
	/// </summary>
	internal class WLi : WLV
	{
		#region Fields
		public Wti L;
		/// <summary>
		/// The handle of the session in which a task is located.
		/// </summary>
		public TSessionHandle R;
		/// <summary>
		/// Stub for Thrift communication.
		/// </summary>
		public WbD.Xp N;
		/// <summary>
		/// Version of the Hive services
		/// </summary>
		public int U;
		/// <summary>
		/// Name of the session user.
		/// </summary>
		public string e;
		/// <summary>
		/// Authentication method is used.
		/// </summary>
		public int K;
		/// <summary>
		/// URL to access Driver.
		/// </summary>
		public string i;
		/// <summary>
		/// Password of the session user.
		/// </summary>
		public string ctl;
		/// <summary>
		/// Thrift transport type.
		/// </summary>
		public int G;
		/// <summary>
		/// The connection set in the driver.
		/// </summary>
		public bF v;
		#endregion
		#region Methods
		public bool I()
		{
			bool result = this.L != null;
			return result;
		}
		#endregion
		#region Constructors
		public WLi(string url, string password, int transportType) : base()
		{
			this.i = url;
			this.ctl = password;
			this.G = transportType;
		}
		#endregion
		/// <summary>
		/// Returns the client for the service communication.
		/// </summary>
		/// <returns> The client for the service communication.</returns>
		public WbD.Xp eD()
		{
			WbD.Xp result = this.N;
			return result;
		}
		/// <summary>
		/// Checks if valid client with connected status.
		/// </summary>
		/// <returns>Return false if a client is not or disconnected, otherwise return true  </returns>
		public bool ew()
		{
			bool result;
			// The client counts as usable only when the stub, the session handle and the transport
			// all exist and the transport reports true from gw.
			if (this.N == null || this.R == null || this.L == null || !this.L.gw())
			{
				result = false;
			}
			else
			{
				result = true;
			}
			return result;
		}

        /// <summary>
		/// Sets the given connection in the driver.
		/// </summary>
		/// <param name="connection">Connection.</param>
		public void l(bE connection)
		{
			if (connection is bF)
			{
				// AO is checked before the plain cast so that the bF it wraps is stored rather
				// than the wrapper.
				if (connection is AO)
				{
					this.v = ((AO)connection).b();
				}
				else
				{
					this.v = (bF)connection;
				}
			}
			else
			{
				throw new NW("HiveDataConnection", "The connection object created can not be cast to the valid connection object.");
			}
		}
	}
}
