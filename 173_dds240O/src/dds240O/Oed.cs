/*
 * Builds an STS AssumeRoleWithWebIdentity POST. The token and role ARN come from connection
 * properties, falling back to the `AWS_WEB_IDENTITY_TOKEN_FILE` and `AWS_ROLE_ARN` environment
 * variables. An `OqH` error is thrown when a fallback is also empty. The session name comes from
 * an environment variable or `OqR.h`.
 */
using System;
using System.Data.Common;
namespace dds240O
{
	internal class Oed:OqR
	{
		public override void jj(nX pContext, OWV pConnection)
		{
			this.d("AssumeRoleWithWebIdentity");

			string lQWebIdentityToken = pConnection.WH("AWSWebIdentityToken");
			string lQRoleArn = pConnection.WH("RoleARN");
			
			// There are three cases. An empty token is read with `jd.i` from the file named in the
			// environment. A token for which `jd.LD` is true is itself passed to `jd.i`. Any other
			// token is sent as given.
			if (jd.tP(lQWebIdentityToken))
			{
				pContext.LX().j(FZ.Qm, FR.Qn, "Attempting to read the AWS_WEB_IDENTITY_TOKEN_FILE environment variable.");

				string lQTokenFile = sL.T("AWS_WEB_IDENTITY_TOKEN_FILE", null, pContext.LX());
				if (jd.tP(lQTokenFile)) {
					throw OqH.d("", "A value for {0} could not be found in the environment variables.", "AWS_WEB_IDENTITY_TOKEN_FILE");
				}

				pContext.LX().j(FZ.Qm, FR.Qn, "Attempting to read the file specified in the AWS_WEB_IDENTITY_TOKEN_FILE environment variable.");

				pContext.P(yP.bmk, "STSAssumeRoleWithWebIdentity");
				lQWebIdentityToken = jd.i(lQTokenFile);
			}
			else if (jd.LD(lQWebIdentityToken))
			{
				lQWebIdentityToken = jd.i(lQWebIdentityToken);
			}

			if (jd.tP(lQRoleArn))
			{
				pContext.LX().j(FZ.Qm, FR.Qn, "Attempting to read the AWS_ROLE_ARN environment variable.");

				lQRoleArn = sL.T("AWS_ROLE_ARN", null, pContext.LX());
				if (jd.tP(lQRoleArn))
				{
					throw OqH.d("", "A value for {0} could not be found in the environment variables.", "AWS_ROLE_ARN");
				}
			}

			pContext.LX().j(FZ.Qm, FR.Qn, "Attempting to read the AWS_ROLE_SESSION_NAME_ENV_VAR environment variable.");
			string lQRoleSessionName = sL.T("AWS_ROLE_SESSION_NAME_ENV_VAR", null, pContext.LX());
			// The environment value and `OqR.h(pConnection)` are combined through `jd.WL`.
			lQRoleSessionName = jd.WL(lQRoleSessionName, OqR.h(pConnection));

			// `Y` runs only after the token and ARN lookups, so a missing value fails before it.
			Y(pContext,pConnection);
			string lQDuration = jd.WL(pConnection.WH("Duration"), 3600 + "");

			// Parameter names are added in alphabetical order, each followed by its value.
			LCd<string> lQParams = new LCd<string>();
			
			lQParams.Add("Action");
			lQParams.Add("AssumeRoleWithWebIdentity");
			lQParams.Add("DurationSeconds");
			lQParams.Add(lQDuration);
			lQParams.Add("RoleArn");
			lQParams.Add(lQRoleArn);
			lQParams.Add("RoleSessionName");
			lQParams.Add(lQRoleSessionName);
			lQParams.Add("Version");
			lQParams.Add("2011-06-15");
			lQParams.Add("WebIdentityToken");
			lQParams.Add(lQWebIdentityToken);
			
			pContext.LX().j(FZ.Qm, FR.Qn, "Calling AssumeRoleWithWebIdentity.");
			this.F(p, "POST", null, lQParams);
		}
	}

	
}
