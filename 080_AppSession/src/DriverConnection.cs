/*
 * Pushes stored configuration into its driver and starts it, stops it again on Disconnect, and
 * tracks whether it is connected.
 */
namespace App.Session
{
    using System;
    using System.Windows.Forms;
    internal sealed class DriverConnection : ConnectorBase
    {
		public bool CanReconnect()
		{
			bool flag = true;
			return flag;
		}
		public bool IsConnected()
		{
			bool flag = this.connected;
			return flag;
		}
		/// <summary>
		/// Settings are applied in a fixed order: expiry is set to 20 and Initialize runs last.
		/// connected is set only after Initialize returns. Any exception along the way yields
		/// false, with a message box unless silent is true.
		/// </summary>
		public bool TryConnect(bool silent)
		{
			bool flag;
			CertificateItem serverCert = null;
			try
			{
				int port = ConnectionConfig.t();
				int conn = ConnectionConfig.i();
				string[] users = ConnectionConfig.d();
				bool sslreq = ConnectionConfig.A();
				serverCert = ConnectionConfig.h();
				this.driver.SetTimeout(port);
				this.driver.SetBufferSize(conn);
				// For each user, the string from ConnectionConfig.v goes to AddParameter, and
				// every address in its out array goes to ApplyOption.
				if (users != null)
				{
					string[] usersCopy = users;
					for (int i = 0; i < usersCopy.Length; i++)
					{
						string user = usersCopy[i];
						string[] ipAddrs;
						string ipStr = ConnectionConfig.v(user, out ipAddrs);
						this.driver.AddParameter(user, ipStr);
						string[] ipAddrsCopy = ipAddrs;
						for (int j = 0; j < ipAddrsCopy.Length; j++)
						{
							string ipCopy = ipAddrsCopy[j];
							this.driver.ApplyOption(user, ipCopy);
						}
					}
				}
				GrantEntry[] tunnels = ConnectionConfig.Q();
				if (tunnels != null)
				{
					GrantEntry[] tunnelsCopy = tunnels;
					for (int i = 0; i < tunnelsCopy.Length; i++)
					{
						GrantEntry tunnel = tunnelsCopy[i];
						this.driver.SetOption(tunnel.v(), tunnel.h());
					}
				}
				if (sslreq)
				{
					// When SSL is required but no certificate is configured, no remote server
					// entry is added.
					if (serverCert != null)
					{
						string thumbprint = serverCert.L();
						string commonName = ParameterFactory.CP(serverCert.W());
						string emailName = serverCert.p();
						this.driver.AddRemoteServer(1, commonName, emailName, thumbprint);
					}
				}
				else
				{
					this.driver.GetParameter("RequireSSL=false");
				}
				this.driver.GetParameter("EnableGrant=true");
				this.driver.ConfigureExpiry(20);
				this.driver.Initialize();
				this.connected = true;
				flag = true;
			}
			catch (Exception ex)
			{
				// A failure while showing the message box is ignored, so the method still returns
				// false.
				try
				{
					if (!silent)
					{
						MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
					}
				}
				catch (Exception)
				{
				}
				flag = false;
			}
			return flag;
		}
		/// <summary>
		/// Expiry is switched off before Close. If either call throws, the error is swallowed and
		/// connected keeps its previous value.
		/// </summary>
		public void Disconnect()
		{
			try
			{
				if (this.driver != null)
				{
					this.driver.ConfigureExpiry(-1);
					this.driver.Close();
					this.connected = false;
				}
			}
			catch
			{
			}
		}

        private RemotingDriverBase driver = new Sage50Driver();
        private bool connected = false;
    }
}
