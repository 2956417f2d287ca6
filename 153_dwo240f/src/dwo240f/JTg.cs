/*
 * Builds an STS AssumeRoleWithSAML POST from the item's SamlAssertion, RoleARN, PrincipalARN and
 * Duration. It uses this.U(connection, item) to prepare the inherited dfc. Parameters are added to
 * paramList as alternating name and value entries and sent by the other U overload.
 */
using System;
using System.Security.Cryptography;
using MelmeTro;
namespace dwo240f {
	internal class JTg : JCB {
		public override void EC(fk connection, RSBItem item) {
			l("AssumeRoleWithSAML");
			this.U(connection, item);
			String samlAssertion = item.GetAttr("SamlAssertion");
			string roleArn = item.GetAttr("RoleARN");
			string principalArn = item.GetAttr("PrincipalARN");
			// 3600 + "" yields the string "3600", given to LA.LU with the Duration attribute.
			string duration = LA.LU(item.GetAttr("Duration"), 3600 + "");
			string policy = connection.Wu("Policy");

			gEA<string> paramList = new gEA<string>();
			// Each name is followed directly by its value, and the order is kept as added.
			paramList.Add("Action");
			paramList.Add("AssumeRoleWithSAML");
			paramList.Add("DurationSeconds");
			paramList.Add(duration);
			paramList.Add("Version");
			paramList.Add("2011-06-15");
			paramList.Add("RoleArn");
			paramList.Add(roleArn);
			paramList.Add("PrincipalArn");
			paramList.Add(principalArn);
			paramList.Add("SAMLAssertion");
			paramList.Add(samlAssertion);
			// Policy comes from the connection, not the item, and is added only when set.
			if (!String.IsNullOrEmpty(policy)) {
				paramList.Add("Policy");
				paramList.Add(policy);
			}

			this.U(this.dfc, "POST", null, paramList, true);
		}
	}
}
