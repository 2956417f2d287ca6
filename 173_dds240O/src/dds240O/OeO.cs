/*
 * Builds an STS AssumeRoleWithSAML call. It sets the action, runs `Y`, reads the assertion, role
 * and principal ARNs, duration and optional session policy, and POSTs them through `F` as
 * name/value entries.
 */
using System;
using System.Data.Common;
namespace dds240O
{
	internal class OeO:OqR
	{
		public override void jj(nX pContext, OWV pConnection)
		{
			this.d("AssumeRoleWithSAML");
			Y(pContext,pConnection);

			string samlAssertion = pConnection.WH("SamlAssertion");
			string roleArn = pConnection.WH("RoleARN");
			string principalArn = pConnection.WH("PrincipalARN");
			// "3600" is the fallback duration in seconds.
			string duration = jd.WL(pConnection.WH("Duration"), 3600 + "");
			string sessionPolicy = pContext.LM("Policy");

		
			// The list is flat: each name is followed directly by its value, so entries must be
			// added in pairs.
			LCd<string> lQParams = new LCd<string>();

			lQParams.Add("Action");
			lQParams.Add("AssumeRoleWithSAML");
			lQParams.Add("DurationSeconds");
			lQParams.Add(duration);
			lQParams.Add("Version");
			lQParams.Add("2011-06-15");
			lQParams.Add("RoleArn");
			lQParams.Add(roleArn);
			lQParams.Add("PrincipalArn");
			lQParams.Add(principalArn);
			lQParams.Add("SAMLAssertion");
			lQParams.Add(samlAssertion);			
			// Policy is added only when the context gives a value for it.
			if (!String.IsNullOrEmpty(sessionPolicy)) {
				lQParams.Add("Policy");
				lQParams.Add(sessionPolicy);
			}

			this.F(p, "POST", null, lQParams);
		}
	}
}
