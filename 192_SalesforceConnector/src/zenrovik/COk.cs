/*
 * Error handler whose TB returns true for any error, wS returns null and wI returns a
 * SessionRenewal.
 */
namespace zenrovik
{
	internal class COk : hhi
	{
		/// <summary>
		/// Passes the context and a settings object with MFA_TOKEN_EXPIRED set to Cuw.C. It then
		/// reads sessionid, rawserverurl and metadataserverurl back from those settings and
		/// persists them on the connection, with _sessionid and an expiry of 7200.
		/// </summary>
		private sealed class SessionRenewal : nu
		{
			public void qG(XRV context)
			{
				eT connection = (eT)context.Lf("connection");
				XVs settings = context.jO();
				fb.Or(context.yz(), settings, false);
				settings.wa("MFA_TOKEN_EXPIRED", "true");
				Cuw.C(context, settings);
				eT target = connection;
				string name = "_persist_credentialstoken";
				string format = "_sessionid={0};_serverurl={1};_metadataserverurl={2}";
				string[] values = new string[3];
				values[0] = settings.LS("sessionid");
				values[1] = settings.LS("rawserverurl");
				values[2] = settings.LS("metadataserverurl");
				target.nc(name, fb.XZ(format, values));
				connection.nc("_sessionid", settings.LS("sessionid"));
				connection.nc("_persist_expiresin", "7200");
			}

			public string uc()
			{
				string result = null;
				return result;
			}
		}

		public bool TB(aj error)
		{
			bool result = true;
			return result;
		}

		public nu wS()
		{
			nu result = null;
			return result;
		}

		public nu wI()
		{
			nu result = new COk.SessionRenewal();
			return result;
		}
	}
}
