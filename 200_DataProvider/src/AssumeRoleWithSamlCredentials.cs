using System;
using EvdeFen.ODBCm;

namespace DataProvider {
		/// <summary>
		/// Exchanges a SAML assertion for role credentials through a POST; no signing key is used.
		/// </summary>
		class AssumeRoleWithSamlCredentials : StsCredentialsBase {
		public override void ExecuteRequest(ConnectionContext connection, AttributeCollection2 properties) {
			SetRootElementName("AssumeRoleWithSAML");
			this.Initialize(connection, properties);
			var assertion = properties.Lf("SamlAssertion");
			var roleArn = properties.Lf("RoleARN");
			var principalArn = properties.Lf("PrincipalARN");
			var durationSeconds = StringUtil.tQ(properties.Lf("Duration"), "" + 3600);
			var policy = connection.GetConnectionOption("Policy");
			// The list alternates name and value entries, so the pairs must be added together.
			// Policy comes from the connection options and is added only when set.
			var parameters = new RecordList2<string>();
			parameters.Add("Action");
			parameters.Add("AssumeRoleWithSAML");
			parameters.Add("DurationSeconds");
			parameters.Add(durationSeconds);
			parameters.Add("Version");
			parameters.Add("2011-06-15");
			parameters.Add("RoleArn");
			parameters.Add(roleArn);
			parameters.Add("PrincipalArn");
			parameters.Add(principalArn);
			parameters.Add("SAMLAssertion");
			parameters.Add(assertion);
			if (!String.IsNullOrEmpty(policy)) {
				parameters.Add("Policy");
				parameters.Add(policy);
			}

			this.AssumeRole(Request, "POST", null, parameters, true);
		}
	}
}
