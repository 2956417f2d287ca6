namespace App.Records
{
	/// <summary>
	/// Builds an OAuth authorization address from the request settings and returns it in the "url"
	/// output; no request is sent.
	/// </summary>
	internal class OAuthAuthorizeConnector : OAuthAuthorizationHelper, IOperation
	{
		/// <summary>
		/// Returns the description of the operation.
		/// </summary>
		/// <returns>Always null.</returns>
		public string GetDescription()
		{
			string authUrlStr = null;
	
			return authUrlStr;
		}

		/// <summary>
		/// Executes the authorize command.
		/// </summary>
		/// <param name="execData">The execution data.</param>
		public void Execute(RequestContext execData)
		{
			// Validation runs first, so a bad setting throws before any address is built or output
			// written.
			this.validateExecInput(execData);

			AuthorizationUrlBuilder authProp = AuthorizationUrlBuilder.Nu(execData);

			execData.Oh("url", OAuthAuthorizationHelper.BuildAuthorizationUrl(authProp, execData));

			execData.wS();
		}
	
		/// <summary>
		/// Validates the input data.
		/// </summary>
		/// <param name="data">The execution input data.</param>
		private void validateExecInput(RequestContext data)
		{
			/* Validate "client_id" */
			if (PropertyChecker.XE(data.dc("client_id")))
			{
				throw new MailChimpException("500", "Input \"client_id\" cannot be empty.");
			}

			/* Validate "response_type" */
			string responseType = PropertyChecker.Nt(data.dc("response_type"), "code");
			// "response_type" defaults to "code" when unset; the check against "CODE" and "TOKEN"
			// keeps only those two values, in whatever case NI allows.
			if (!(PropertyChecker.NI(responseType, "CODE") || PropertyChecker.NI(responseType, "TOKEN")))
			{
				throw new MailChimpException("500", "Allowed values for \"response_type\" input are \"CODE\" and \"TOKEN\".");
			}

			/* Validate "access_type" */
			string accessType = PropertyChecker.Nt(data.dc("access_type"), "online");
			// "access_type" defaults to "online" when unset, so an empty setting always passes
			// this check.
			if (!(PropertyChecker.NI(accessType, "ONLINE") || PropertyChecker.NI(accessType, "OFFLINE")))
			{
				throw new MailChimpException("500", "Allowed values for \"access_type\" input are \"ONLINE\" and \"OFFLINE\".");
			}

			/* Validate "approval_prompt" */
			string approvalPrompt = PropertyChecker.Nt(data.dc("approval_prompt"), "AUTO");
			if (!(PropertyChecker.NI(approvalPrompt, "AUTO") || PropertyChecker.NI(approvalPrompt, "FORCE")))
			{
				throw new MailChimpException("500", "Allowed values for \"approval_prompt\" input are \"AUTO\" and \"FORCE\".");
			}
		}
	}
}
