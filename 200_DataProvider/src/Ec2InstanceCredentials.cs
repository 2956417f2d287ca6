/*
 * Gets temporary AWS credentials for the role attached to an EC2 instance from the instance
 * metadata service. ExecuteRequest first probes the service without a token and, only if that
 * throws, requests an IMDSv2 session token for the shared request. It then finds the role name and
 * fetches that role's credentials through the inherited AssumeRole. The token header set early on
 * the one request object travels with both the role lookup and the credentials call.
 */
namespace DataProvider
{
	using System;
	internal class Ec2InstanceCredentials : StsCredentialsBase
	{
		public override void ExecuteRequest(ConnectionContext connection, AttributeCollection2 settings)
		{
			HttpRequest2 request = new HttpRequest2(settings, connection.GetEventLog());
			this.ConfigureRequest(request);
			// The token header is marked sensitive before it is ever set.
			request.GetSensitiveUrlParams().Add("X-aws-ec2-metadata-token");
			// A token is fetched only when the probe without a token throws; a null token from
			// GetMetadataToken is still passed through StringUtil.vA.
			bool reachable = Ec2InstanceCredentials.IsReachableWithoutToken(connection, settings);
			if (!reachable)
			{
				string token = this.GetMetadataToken(connection, settings);
				request.SetHeader("X-aws-ec2-metadata-token", StringUtil.vA(token));
			}
			string roleName = StringUtil.IA(this.GetRoleName(request));
			// Response hiding is turned on only for the credentials call; the role lookup before
			// it runs without it.
			request.SetHidingResponse(true);
			request.SetUrl(string.Concat("http://169.254.169.254/latest/meta-data/iam/security-credentials/", roleName));
			// Only this final AssumeRole call passes true as its last argument.
			this.AssumeRole(request, "GET", null, null, true);
		}

		/// <summary>
		/// Requests a token with a 300-second TTL via PUT. A DetailedException is logged at level 1
		/// and turned into null, so ExecuteRequest carries on.
		/// </summary>
		private string GetMetadataToken(ConnectionContext connection, AttributeCollection2 settings)
		{
			string token;
			try
			{
				connection.GetEventLog().a(2, LogEntry.SourceLog, "Attempting to retrieve an IMDSv2 Metadata Token.", new object[0]);
				HttpRequest2 request = new HttpRequest2(settings, connection.GetEventLog());
				request.SetHeader("X-aws-ec2-metadata-token-ttl-seconds", "300");
				request.SetHidingResponse(true);
				request.SetUrl("");
				token = this.AssumeRole(request, "PUT", null, null, false);
			}
			catch (DetailedException ex)
			{
				string message = StringUtil.xB(ex);
				connection.GetEventLog().a(1, LogEntry.SourceLog, string.Concat("Error getting IMDSv2 Metadata Token: ", message), new object[0]);
				token = null;
			}
			return token;
		}

		/// <summary>
		/// Any DetailedException from the plain GET counts as unreachable; other exception types
		/// propagate.
		/// </summary>
		private static bool IsReachableWithoutToken(ConnectionContext connection, AttributeCollection2 settings)
		{
			HttpRequest2 request = new HttpRequest2(settings, connection.GetEventLog());
			request.SetUrl("");
			bool reachable;
			try
			{
				(new HttpRequest(request)).Get();
				reachable = true;
			}
			catch (DetailedException ex)
			{
				string message = StringUtil.xB(ex);
				connection.GetEventLog().a(1, LogEntry.SourceLog, StringUtil.ro("Error retrieving instance metadata without a token: {0}.", message), new object[0]);
				reachable = false;
			}
			return reachable;
		}

		/// <summary>
		/// Tries the security-credentials listing first and returns its raw text. On any exception
		/// it falls back to iam/info, whose text must be JSON starting with '{' and must contain
		/// InstanceProfileArn.
		/// </summary>
		private string GetRoleName(HttpRequest2 request)
		{
			string roleName;
			try
			{
				request.SetUrl("http://169.254.169.254/latest/meta-data/iam/security-credentials");
				roleName = this.AssumeRole(request, "GET", null, null, false);
			}
			catch (Exception)
			{
				try
				{
					request.SetUrl("http://169.254.169.254/latest/meta-data/iam/info");
					roleName = this.AssumeRole(request, "GET", null, null, false);
				}
				catch (Exception)
				{
					throw LocalizedErrors.CreateError("500", LocalizedErrors.FormatMessage("Unable to get Amazon EC2 credentials. Please make sure a Role is configured.", new object[0]), new object[0]);
				}
				bool isJson = !StringUtil.vO(roleName) && roleName.Trim().StartsWith("{");
				if (!isJson)
				{
					throw LocalizedErrors.CreateError("500", LocalizedErrors.FormatMessage("Unable to get Amazon EC2 credentials. Please make sure a Role is configured.", new object[0]), new object[0]);
				}
				JsonDocument json = new JsonDocument();
				json.m(roleName);
				json.H();
				bool missingArn = !json.g("/json/InstanceProfileArn");
				if (!missingArn)
				{
					string profileArn = StringUtil.UE(json.o(), true);
					// The role name is whatever follows the last '/', so x/instance-profile/web
					// gives web; with no '/', LastIndexOf plus one is 0.
					roleName = StringSlicer.j(profileArn, profileArn.LastIndexOf('/') + 1);
				}
				else
				{
					throw LocalizedErrors.CreateError("500", LocalizedErrors.FormatMessage("Unable to get Amazon EC2 credentials. Please make sure a Role is configured.", new object[0]), new object[0]);
				}
			}
			return roleName;
		}
	}
}
