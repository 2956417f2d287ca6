/*
 * Start/stop controller for one embedded server instance. XO(bool) reads its settings from QPL and
 * pushes limits, connection strings, users and SSL settings into the server. It then fixes the
 * idle timeout at 20 minutes and starts the server, and LE undoes this. The running flag is set
 * only after a successful start and cleared on stop, and XZ reports it.
 */
using System;
using System.Windows.Forms;

namespace djo160V
{
	internal sealed class QPy : Qdd
	{
		private QPO server = new QPn();
		
		private bool running = false;
		
		private static object syncRoot = new object();
		
		[System.Runtime.CompilerServices.SpecialName]
		public bool XO()
		{
			bool result = true;
			return result;
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		public bool XZ()
		{
			bool result = this.running;
			return result;
		}
		
		/// <summary>
		/// Any exception during setup or start is caught: a message box is shown unless silent,
		/// running stays unchanged and false is returned.
		/// </summary>
		public bool XO(bool silent)
		{
			bool result;
			try
			{
				int ma;
				int min;
				string[] con_str;
				bool req_ssl;
				QiV server_cert;
				ma = QPL.e();
				min = QPL.w();
				con_str = QPL.K();
				req_ssl = QPL.o();
				server_cert = QPL.d();
				this.server.K(ma);
				this.server.B(min);
				bool hasConnectionStrings = con_str != null;
				if (hasConnectionStrings)
				{
					string[] connectionStrings = con_str;
					for (int i = 0; i < connectionStrings.Length; i++)
					{
						string item = connectionStrings[i];
						string[] flags;
						// QPL.F splits an entry into a name and flags, and each flag is then
						// passed with the entry as a separate setting.
						string name = QPL.F(item, out flags);
						this.server.d(item, name);
						string[] itemFlags = flags;
						for (int j = 0; j < itemFlags.Length; j++)
						{
							string itemFlag = itemFlags[j];
							this.server.t(item, itemFlag);
						}
					}
				}
				QPU[] users = QPL.V();
				bool hasUsers = users != null;
				if (hasUsers)
				{
					QPU[] userList = users;
					for (int k = 0; k < userList.Length; k++)
					{
						QPU user = userList[k];
						this.server.G(user.c(), user.B());
					}
				}
				// When SSL is required but no certificate is configured, no SSL setting is sent at
				// all.
				bool requireSsl = req_ssl;
				if (requireSsl)
				{
					bool hasServerCert = server_cert != null;
					if (hasServerCert)
					{
						string pw = server_cert.jd();
						string algorithm = jOT.R(server_cert.w());
						string store = server_cert.R();
						this.server.w(1, algorithm, store, pw);
					}
				}
				else
				{
					this.server.x("RequireSSL=false");
				}
				this.server.x("EnableGrant=true");
				// Clients idle for more than 20 minutes are disconnected by the timer.
				this.server.u(20);
				this.server.Sf();
				this.running = true;
				result = true;
			}
			catch (Exception xcp)
			{
				try
				{
					bool showMessage = !silent;
					if (showMessage)
					{
						MessageBox.Show(xcp.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
					}
				}
				catch (Exception)
				{
				}
				result = false;
			}
			return result;
		}
		
		public void LE()
		{
			try
			{
				bool hasServer = this.server != null;
				if (hasServer)
				{
					// A timeout of -1 disposes the idle timer and starts none, before H stops the
					// daemon.
					this.server.u(-1);
					this.server.H();
					this.running = false;
				}
			}
			catch
			{
			}
		}
	}
}
