/*
 * Dispatches a stored-procedure call on its operationName. After c(csa) and csz.L register the
 * constraint type, QQ runs exactly one request class through csa.ux with the shared settings e. If
 * the name matches none of the six tests, no request is run.
 */
namespace fx200S
{
	/// <summary>
	/// Stored proc command for performing OAuth operations and adding worksheets.
	/// </summary>
	internal class CSG : CSd, EF
	{

		#region Implementation of EF
		public void QQ(dmn csa) 
		{
			this.c(csa);
			string s = csa.Nx("operationName");
			csz.L(csa.Nx("constraintType"), s);
			// The AzureMSI test must come before the plain GetOAuthAccessToken test; otherwise CGX
			// would handle that scheme instead of Clt.
			bool flag = lQ.xj(s, "GetOAuthAccessToken") && lQ.xj(this.e.KJ("Scheme"), "AzureMSI");
			if (flag)
			{
				csa.ux(new Clt(), this.e);
			}
			else
			{
				flag = lQ.xj(s, "GetOAuthAccessToken");
				if (flag)
				{
					csa.ux(new CGX(), this.e);
				}
				else
				{
					flag = lQ.xj(s, "GetOAuthAuthorizationURL");
					if (flag)
					{
						csa.ux(new CGd(), this.e);
					}
					else
					{
						flag = lQ.xj(s, "RefreshOAuthAccessToken");
						if (flag)
						{
							csa.ux(new CGv(), this.e);
						}
						else
						{
							flag = lQ.xj(s, "GetAdminOAuthAuthorizationUrl");
							if (flag)
							{
								csa.ux(new CGI(), this.e);
							}
							else
							{
								flag = lQ.xj(s, "AddWorksheet");
								if (flag)
								{
									csa.ux(new CSQ(), this.e);
								}
							}
						}
					}
				}
			}
		}
		#endregion

		#region Implementation of CSd
		public string Ql() 
		{
			string strSOCDescr = "";
			return strSOCDescr;
		}
		#endregion
	}
}
