using System;

namespace rxo220u
{
	/// <summary>
	/// An AWS STS client that assumes a role with a SAML assertion.
	/// </summary>
	internal class SRt
	{
		private string accessKeyId = null;
		private string secretAccessKey = null;
		private string sessionToken = null;
		private string expiration = null;
	
		public void n(Xl conn, cOA properties)
		{
			string samlToken = properties.MH("SamlAssertion");
			string roleArn = properties.MH("RoleARN");
			string principalArn = properties.MH("PrincipalARN");
			string duration = (!pO.YF(properties.MH("Duration")) ? properties.MH("Duration") : 3600.ToString());

			cOA authproperties = JlO.l();
			pO.fX(authproperties, SRd.n, SRd.u);

			// Set up the Http properties.
			SB httpProps = new SB(properties);
			httpProps.x("application/xml");
			httpProps.dW("application/x-www-form-urlencoded; charset=utf-8");
			httpProps.dC(authproperties);
			ct aws = new ct(httpProps);
			try
			{
				// Set up the form entity params.
				aws.G("Action", "AssumeRoleWithSAML");
				aws.G("DurationSeconds", duration);
				aws.G("Version", "2011-06-15");
				aws.G("RoleArn", roleArn);
				aws.G("PrincipalArn", principalArn);
				aws.G("SAMLAssertion", samlToken);
				String policy = conn.DJ("Policy");
				if (!pO.YF(policy))
				{
					aws.G("Policy", policy);
				}
				// Use UTC as all timestamps are sent as Zulu time.
				AG dateTime = AG.x();
				httpProps.q("x-amz-date", dateTime.sc(""));

				// Built the request URL
				String awsRegion = properties.MH("Region");
				if (!pO.YF(SRV.q(awsRegion)))
				{
					awsRegion = SRV.h(awsRegion);
				}
				String url = "https://sts." + SRV.E(awsRegion) + "/";
				httpProps.lx(url);

				// Obtain the response
				String responseXml = new SW().E(aws, "POST");

				AIf proc = new AIf();
				proc.A(true);
				proc.Ax(responseXml);

				// Get the data we need from the response
				proc.AL("/AssumeRoleWithSAMLResponse/AssumeRoleWithSAMLResult/Credentials/AccessKeyId");
				accessKeyId = pO.bw(proc.f(), true);

				proc.AL("/AssumeRoleWithSAMLResponse/AssumeRoleWithSAMLResult/Credentials/SecretAccessKey");
				secretAccessKey = pO.bw(proc.f(), true);

				proc.AL("/AssumeRoleWithSAMLResponse/AssumeRoleWithSAMLResult/Credentials/SessionToken");
				sessionToken = pO.bw(proc.f(), true);

				proc.AL("/AssumeRoleWithSAMLResponse/AssumeRoleWithSAMLResult/Credentials/Expiration");
				expiration = pO.bw(proc.f(), true);


			}
			finally
			{
				aws.j();
			}
		}

		// Getters:
		public string f()
		{
			return accessKeyId;
		}

		public string A()
		{
			return secretAccessKey;
		}

		public string G()
		{
			return sessionToken;
		}

		public string S()
		{
			return expiration;
		}
	}

}
