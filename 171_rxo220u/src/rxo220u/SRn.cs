using System;

namespace rxo220u
{
	/// <summary>
	/// Implements a Caldera interface to authenticate against AWS Cognito.
	/// </summary>
	internal class SRn : JYk
	{
		public fV NP()
		{
			fV job = new Sb(false);
			return job;
		}

		public fV Nt()
		{
			fV job = new Sb(true);
			return job;
		}

		public bool ay(Xl sysprops)
		{
			string[] authSchemes = new string[] { "AwsCognitoBasic", "AwsCognitoSrp" };
			return pO.Qs(authSchemes, sysprops.DJ(""));
		}

		private sealed class Sb : fV
		{
			private readonly bool refreshToken;

			public Sb() : this(false)
			{
			}

			public Sb(bool refreshToken)
			{
				this.refreshToken = refreshToken;
			}

			public void HQ(cef cxt)
			{
				tB aConn = (tB)cxt.kX("connection");
				SRh aApi = new SRh(aConn);
				if (!this.refreshToken)
				{
					aApi.G();
				}
				else
				{
					aApi.T();
				}
				aConn.sX("_accessToken", aApi.h());
				aConn.sX("_idToken", aApi.j());
				aConn.sX("_refreshToken", aApi.WG());
				cxt.Jg().NI("credentialsexpiresin", aApi.x());
				cxt.Jg().NI("credentialstoken", String.Format("_accessToken={0};_idToken={1};_refreshToken={2};", aApi.h(), aApi.j(), aApi.WG()));
				cxt.FL();
				return;
			}

			public string yg()
			{
				string query = null;
				return query;
			}
		}
	}

}
