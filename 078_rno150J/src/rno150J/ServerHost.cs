/*
 * A pbG instance is configured from values read off pbb, started and later stopped, with a flag
 * that tracks whether a start succeeded. RO applies the port, the type, the per-entry cfgArgs
 * strings and the pbU pairs. Then, by the K() flag, it either passes certificate data or sends
 * "RequireSSL=false", calls kR and sets started. Ma calls y(-1) and N and clears started. MI
 * reports that flag, and RZ always returns true.
 */
using System;
using System.Windows.Forms;

namespace rno150J;

internal sealed class ServerHost : IListener
{
	private static object syncRoot = new object();

	private pbp server = new pbG();

	private bool started = false;

	public bool RZ()
	{
		return true;
	}

	public bool MI()
	{
		return started;
	}

	public bool RO(bool silent)
	{
		try
		{
			int port = pbb.T();
			int serverType = pbb.y();
			string[] cfgArgs = pbb.Q();
			bool flag = pbb.K();
			pev serverCertificateStoreType = pbb.o();
			server.l(port);
			server.o(serverType);
			if (cfgArgs != null)
			{
				string[] array = cfgArgs;
				foreach (string text in array)
				{
					string[] updateValues;
					// u returns one value and an out array; each array entry goes to D with the
					// same text.
					string updateCol = pbb.u(text, out updateValues);
					server.T(text, updateCol);
					string[] array2 = updateValues;
					foreach (string text2 in array2)
					{
						server.D(text, text2);
					}
				}
			}
			pbU[] updates = pbb.j();
			if (updates != null)
			{
				pbU[] array3 = updates;
				foreach (pbU obj in array3)
				{
					server.v(obj.l(), obj.K());
				}
			}
			if (flag)
			{
				// If the flag is set but o() is null, no certificate call is made and RequireSSL
				// is not overridden.
				if (serverCertificateStoreType != null)
				{
					string uk = serverCertificateStoreType.uk();
					string value = XTK.NU(serverCertificateStoreType.p());
					string value2 = serverCertificateStoreType.i();
					server.X(1, value, value2, uk);
				}
			}
			else
			{
				server.D("RequireSSL=false");
			}
			server.D("EnableGrant=true");
			server.y(20);
			server.kR();
			started = true;
			return true;
		}
		catch (Exception ex)
		{
			try
			{
				// On failure started stays false; silent suppresses the box, and an error while
				// showing it is swallowed.
				if (!silent)
				{
					MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
				}
			}
			catch (Exception)
			{
			}
			return false;
		}
	}

	public void Ma()
	{
		try
		{
			if (server != null)
			{
				// started is cleared only if y(-1) and N() both succeed; errors are swallowed, so
				// callers get no failure signal.
				server.y(-1);
				server.N();
				started = false;
			}
		}
		catch
		{
		}
	}
}
