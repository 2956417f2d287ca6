/*
 * Builds and POSTs an STS AssumeRoleWithWebIdentity call from item attributes. A missing token is
 * taken from the file named by AWS_WEB_IDENTITY_TOKEN_FILE, and a missing role ARN from
 * AWS_ROLE_ARN; each missing variable throws through JCE.x. The session name comes from LA.LU over
 * AWS_ROLE_SESSION_NAME_ENV_VAR and x(item). this.U(connection, item) prepares the inherited dfc
 * before the name/value list is sent through the other U overload.
 */
using System;
using System.Security.Cryptography;
using MelmeTro;
namespace dwo240f {
	internal class JTD : JCB {
		public override void EC(fk connection, RSBItem item) {
			l("AssumeRoleWithWebIdentity");
			String webIdentityToken = item.GetAttr("AWSWebIdentityToken");
			string roleArn = item.GetAttr("RoleARN");

			// If the webIdentityToken is not populated, check if there was an AWS_WEB_IDENTITY_TOKEN_FILE env variable
			if (LA.Gh(webIdentityToken)) {
				connection.WO().L(DebugLevel.Verbose, qC.Ty,
						"Attempting to read the AWS_WEB_IDENTITY_TOKEN_FILE environment variable.");
				String tokenFile = IO.vY("AWS_WEB_IDENTITY_TOKEN_FILE", null, connection.WO());
				// Throws before any request is made, with the variable name substituted into {0}.
				if (LA.Gh(tokenFile)) {
					throw JCE.x("",
							"A value for {0} could not be found in the environment variables.",
							"AWS_WEB_IDENTITY_TOKEN_FILE");
				}
				connection.WO().L(DebugLevel.Verbose, qC.Ty,
						"Attempting to read the file specified in the AWS_WEB_IDENTITY_TOKEN_FILE environment variable.");
				// Set on the connection only when the token comes from the environment-variable
				// path.
				connection.G(hD.W, "STSAssumeRoleWithWebIdentity");
				webIdentityToken = LA.e(tokenFile);
			} else if (LA.jM(webIdentityToken)) {
				webIdentityToken = LA.e(webIdentityToken);
			}

			// If the roleArn is not populated, check if there was an AWS_ROLE_ARN env variable
			if (LA.Gh(roleArn)) {
				connection.WO().L(DebugLevel.Verbose, qC.Ty,
						"Attempting to read the AWS_ROLE_ARN environment variable.");
				roleArn = IO.vY("AWS_ROLE_ARN", null, connection.WO());
				if (LA.Gh(roleArn)) {
					throw JCE.x("",
							"A value for {0} could not be found in the environment variables.",
							"AWS_ROLE_ARN");
				}
			}

			// Check if there was an AWS_ROLE_SESSION_NAME_ENV_VAR env variable
			connection.WO().L(DebugLevel.Verbose, qC.Ty,
					"Attempting to read the AWS_ROLE_SESSION_NAME_ENV_VAR environment variable.");
			String roleSessionName = IO.vY("AWS_ROLE_SESSION_NAME_ENV_VAR", null, connection.WO());
			// LA.LU is given the environment value first and x(item) second.
			roleSessionName = LA.LU(roleSessionName, x(item));

			this.U(connection, item);
			// 3600 + "" is the string "3600", given to LA.LU alongside the Duration attribute.
			string duration = LA.LU(item.GetAttr("Duration"), 3600 + "");

			// Entries alternate name then value, so index 0 is "Action" and index 1 is
			// "AssumeRoleWithWebIdentity"; adding a parameter needs both entries in that order.
			gEA<string> paramList = new gEA<string>();
			paramList.Add("Action");
			paramList.Add("AssumeRoleWithWebIdentity");
			paramList.Add("DurationSeconds");
			paramList.Add(duration);
			paramList.Add("RoleArn");
			paramList.Add(roleArn);
			paramList.Add("RoleSessionName");
			paramList.Add(roleSessionName);
			paramList.Add("Version");
			paramList.Add("2011-06-15");
			paramList.Add("WebIdentityToken");
			paramList.Add(webIdentityToken);

			connection.WO().L(DebugLevel.Verbose, qC.Ty,
					"Calling AssumeRoleWithWebIdentity.");
			// Sent through dfc, which this.U(connection, item) prepared above.
			this.U(this.dfc, "POST", null, paramList, true);
		}
	}
}
