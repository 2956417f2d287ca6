namespace rxo220u
{
	/// <summary>
	/// Implements a Caldera interface to acquire credentials and send the request for the service.
	/// </summary>
	internal class SRf : JYk
	{
		public fV NP()
		{
			fV job = new SH();
			return job;
		}

		public fV Nt()
		{
			fV job = null;
			return job;
		}

		public bool ay(Xl sysprops)
		{
			bool res = SRp.BW((tB)sysprops);
			return res;
		}

		public sealed class SH : fV
		{
			public void HQ(cef cxt)
			{
				tB conn = (tB)cxt.kX("connection");
				cOA props = cxt.JZ();
				pO.KK(cxt.JQ(), props, false);
				props.NI("UseOriginalCredentials", "true");

				// Acquire credentials for the service
				SRp.er(props, conn);

				// Generate the request
				SRp.T(cxt, conn, props);
			}

			public string yg()
			{
				string query = null;
				return query;
			}
		}
	}
}
