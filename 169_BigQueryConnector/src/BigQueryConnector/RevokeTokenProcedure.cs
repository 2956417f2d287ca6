namespace BigQueryConnector
{
	/// <summary>
	/// This class is used to revoke access tokens for Google.
	/// </summary>
	internal class RevokeTokenProcedure : IBigQueryActivity
	{
		/// <summary>
		/// Returns the user name for this operation; none applies.
		/// </summary>
		/// <returns>
		/// Always null.
		/// </returns>
		public string GetUsername()
		{
			string username = null;
			return username;
		}

		/// <summary>
		/// The operation method.
		/// </summary>
		/// <param name="context">The cloud connection that is executing this request.</param>
		public void Execute(ConnectionContext context)
		{
			WebRequestInfo request = new WebRequestInfo(context.GetAttributes(), DbTypeMapper.GetProxySettings(context));
			request.SetAuthorization("Bearer " + context.GetInput("token"));
			request.SetContentType("application/json");
			request.GetErrorPaths().Set(0, "/json/error");
			request.GetErrorPaths().Set(1, "/json/error_description");
			string tokenToRevoke = context.GetInput("tokenToRevoke");
			if (!StringUtils.IsNullOrEmpty(tokenToRevoke))
			{
				if (StringUtils.EqualsIgnoreCase(tokenToRevoke, "thistoken"))
				{
					request.SetUrl(revokeUrl + context.GetInput("token"));
				}
				else
				{
					request.SetUrl(revokeUrl + tokenToRevoke);
				}
			}
			else
			{
				throw ErrorMessages.CreateError("RevokeTokenException", "The attribute TokenToRevoke is required.");
			}
			new HttpClientSession(request).Execute();
			context.SetOutput("Success", "true");
			context.CommitOutput();
		}
		private string revokeUrl = "https://oauth2.googleapis.com/revoke?token=";
	}
}
