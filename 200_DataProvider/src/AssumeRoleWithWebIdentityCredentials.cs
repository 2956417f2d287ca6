/*
 * Calls STS AssumeRoleWithWebIdentity by POST. When the token or the role ARN is missing from the
 * properties, it reads them from environment variables. A token can come from the file named by
 * AWS_WEB_IDENTITY_TOKEN_FILE, and that file is read only after the connection's disk I/O
 * constraint check. Each environment lookup is logged before it happens, and a missing variable
 * raises a localized error that names it.
 */
using System;
using EvdeFen.ODBCm;

namespace DataProvider {
		class AssumeRoleWithWebIdentityCredentials : StsCredentialsBase {
		public override void ExecuteRequest(ConnectionContext connection, AttributeCollection2 properties) {
			SetRootElementName("AssumeRoleWithWebIdentity");
			var token = properties.Lf("AWSWebIdentityToken");
			var roleArn = properties.Lf("RoleARN");
			if (StringUtil.vO(token)) {
				connection.GetEventLog().a(1, LogEntry.SourceLog, "Attempting to read the AWS_WEB_IDENTITY_TOKEN_FILE environment variable.", new object[0]);
				var tokenFile = ConnectionHelper.GetEnvironmentValue("AWS_WEB_IDENTITY_TOKEN_FILE", null, connection.GetEventLog());
				if (StringUtil.vO(tokenFile)) {
					throw LocalizedErrors.CreateError("", "A value for {0} could not be found in the environment variables.", new object[] { "AWS_WEB_IDENTITY_TOKEN_FILE" });
				}
				connection.GetEventLog().a(1, LogEntry.SourceLog, "Attempting to read the file specified in the AWS_WEB_IDENTITY_TOKEN_FILE environment variable.", new object[0]);
				// The constraint check runs before the token file is read, so if it rejects disk
				// I/O, the file is never touched.
				connection.CheckConstraintAllowed(ScriptingOptions.DiskIo, "STSAssumeRoleWithWebIdentity");
				token = StringUtil.n(tokenFile);
			}
			else if (StringUtil.Sj(token)) {
				token = StringUtil.n(token);
			}
			if (StringUtil.vO(roleArn)) {
				connection.GetEventLog().a(1, LogEntry.SourceLog, "Attempting to read the AWS_ROLE_ARN environment variable.", new object[0]);
				roleArn = ConnectionHelper.GetEnvironmentValue("AWS_ROLE_ARN", null, connection.GetEventLog());
				if (StringUtil.vO(roleArn)) {
					throw LocalizedErrors.CreateError("", "A value for {0} could not be found in the environment variables.", new object[] { "AWS_ROLE_ARN" });
				}
			}
			connection.GetEventLog().a(1, LogEntry.SourceLog, "Attempting to read the AWS_ROLE_SESSION_NAME_ENV_VAR environment variable.", new object[0]);
			var name = ConnectionHelper.GetEnvironmentValue("AWS_ROLE_SESSION_NAME_ENV_VAR", null, connection.GetEventLog());
			name = StringUtil.tQ(name, StsCredentialsBase.GetRoleSessionName(properties));
			// Initialize runs only after every early throw above, so a missing token file or role
			// ARN fails before any base-class setup.
			this.Initialize(connection, properties);
			var durationSeconds = StringUtil.tQ(properties.Lf("Duration"), "" + 3600);
			// Name and value entries alternate in this list, so each pair must be added together
			// and in this order.
			var parameters = new RecordList2<string>();
			parameters.Add("Action");
			parameters.Add("AssumeRoleWithWebIdentity");
			parameters.Add("DurationSeconds");
			parameters.Add(durationSeconds);
			parameters.Add("RoleArn");
			parameters.Add(roleArn);
			parameters.Add("RoleSessionName");
			parameters.Add(name);
			parameters.Add("Version");
			parameters.Add("2011-06-15");
			parameters.Add("WebIdentityToken");
			parameters.Add(token);
			connection.GetEventLog().a(1, LogEntry.SourceLog, "Calling AssumeRoleWithWebIdentity.", new object[0]);
			this.AssumeRole(Request, "POST", null, parameters, true);
		}
	}
}
