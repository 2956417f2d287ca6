/*
 * Logs in by fetching SPNEGO data for the Organization service at p and taking cie from it. fT
 * derives p, checks the user and password, presets cie from AeV.U(), and then calls RetrieveSpn.
 * RetrieveSpn fills L either through a request that sends the user's credentials, or, when the
 * AFi.bk setting is present, through a second request built from the connection settings. L can be
 * recorded to a file and logged, and it must split into five ';' fields.
 */
using System;

namespace valritec
{
	class AWj : AWB, VV
	{
		#region VV Members
		//get SPN
		private void RetrieveSpn(Amj inConnection, string sUserId, string sPassword)
		{
			Axp httpReq = null;
			try
			{
				string sUrl;
				string ss_connection;
				int logLevel;
				Ayy settingList;
				int i;
				Axp httpReq2;
				string recordToFile, connectionid;
				
				sUrl = this.p + "/XRMServices/2011/Organization.svc";
				ss_connection = inConnection.Vf(AFi.qH);
				logLevel = Any.kw(inConnection.Vf(AFi.qz), 0);
				
				settingList = inConnection.NO();
				Any.Z(inConnection.Nu(), settingList, false);
				settingList.SetAttr("user", sUserId);
				settingList.SetAttr("password", sPassword);
				settingList.SetAttr("authscheme", "none");
					
				httpReq = new Axp(settingList);
				httpReq.k("application/soap+xml");
				httpReq.v(sUrl);

				// Every internalconfig entry is applied to the request in index order.
				for (i = 0; i < inConnection.Vw("internalconfig"); i++)
				{
					httpReq.U(inConnection.Mr("internalconfig", i));
				}

				//Try to obtain the SPNEGO data
				if (Any.Rx(inConnection.Vf(AFi.bk)))
				{
					L = httpReq.U("SpnegoSecurityData");
				}
				else
				{
					httpReq2 = new Axp(inConnection.Nu());
					httpReq2.v();
					L = httpReq2.U();
					httpReq2.e();
				}

				recordToFile = inConnection.Vf("RecordToFile");
				
				if(Any.Rx(recordToFile) == false)
				{
					Any.R(L, recordToFile);
				}
				if (logLevel >= 3 && ss_connection != null)
				{
					connectionid = inConnection.Vf("connectionid");
					
					Ack.m(ss_connection).I(3, "[Connection: " + connectionid + "] SPNEGO DATA: " + L);

				}
				
				//check the response
				string[] SPNEGOResponseValues;
				
				SPNEGOResponseValues = Any.km(L, ";");
				
				// For example, "a;b;c;d;e" passes and sets cie to "d", while four or six fields
				// throw.
				if(SPNEGOResponseValues.Length != 5)
				{
					throw AWp.a("CoreException", "Failed to login CRM Server: unexpected SPNEGO response. This can be caused by invalid connection settings.", new Object[]{});
				}
				
				cie = SPNEGOResponseValues[3];
				
			}
			catch(Exception rxx)
			{
				// Every failure is wrapped here, including the field-count error above, so that
				// message ends up nested inside this one.
				throw AWp.a("CoreException", "Failed to login CRM Server: {0}", new Object[]{Any.Qa(rxx)});
			}
			finally
			{
				if (httpReq != null)
				{
					// httpReq is released even when the request or the parsing throws.
					httpReq.e();
				}
			}
		}
		
		//Execute the login process here
		public void fT(Amj inSettings)
		{
			this.F(inSettings);
			
			//parameters form the ss_connection string
			string sUrl = inSettings.Vf(AFi.r);
			string sUserId, sPassword;
			
			if (Any.Rx(sUrl))
			{
				throw AWp.a("CoreException", "The URL attribute is null or empty.", new Object[]{});
			}

			//strip url up to the root of the CRM server
			this.p = AWB.k(AWB.l(inSettings.Vf(AFi.r), inSettings.Vf(AFi.O)), sUrl);

			sUserId = inSettings.Vf(AFi.J);
			sPassword = inSettings.Vf(AFi.E);
			
			if (Any.Rx(sUserId))
			{
				throw AWp.a("CoreException", "The user attribute is null or empty", new Object[] {});
			}
			if (Any.Rx(sPassword))
			{
				throw AWp.a("CoreException", "The password attribute is null or empty", new Object[] {});
			}
							
			string[] versionInfo;
			
			versionInfo = AeV.U();
			// This value is overwritten by RetrieveSpn when it succeeds.
			cie = versionInfo[1];
			
			RetrieveSpn(inSettings, sUserId, sPassword);
			
			//store important details in connection settings
			inSettings.Mu(AFi.Yf, y);
			inSettings.Mu(AFi.YJ, i);
			inSettings.Mu(AFi.Yc, cie);
			inSettings.Mu(AFi.Yr, L);
			inSettings.Mu(AFi.YE, this.F);
			
			inSettings.Nb();
		}
		#endregion
	}
}
