using System;

namespace valritec
{
	class AWi : AWB, VV
	{
		#region VV Members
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
			this.p = AWB.k(null, sUrl);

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
			cie = versionInfo[1];
			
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
