/*
 * Obtains a Salesforce session id and server URLs. It reuses the cached session when MFA is
 * required and still valid, and otherwise logs in through LoginCommand. ReceiveRecord collects
 * login rows, and EnsureSession copies the first one into the public fields.
 */
using System;

namespace SalesforceConnector
{
	internal class SessionRefresher : IQueryProgress
	{
		public String SessionId = "";
		public String ServerUrl = "";
		public String MetadataServerUrl = "";
		public String RawServerUrl = "";
		public String Timestamp = "";
		private ResultList results = new ResultList();

		public SessionRefresher()
		{
		}

		public void EnsureSession(IExecutionContext context, IOptionBag options, Int32 expirationMinutes)
		{
			ConfigProvider settings = (ConfigProvider) (context.GetObject("connection"));
			Boolean mfaRequired = SalesforceSoapClient.IsMfaRequired(settings);
			// The cached session is reused only when MFA is required, a _sessionid is stored, and
			// MFA_TOKEN_EXPIRED is not true. RawServerUrl is left unchanged on that path.
			if ((mfaRequired) && !(SafeStringUtil.IsNullOrEmpty(settings.GetSetting("_sessionid")) || SafeStringUtil.ToBoolean(options.Get("MFA_TOKEN_EXPIRED"), false))) {
				this.SessionId = settings.GetSetting("_sessionid");
				this.ServerUrl = settings.GetSetting("_serverurl");
				this.MetadataServerUrl = settings.GetSetting("_metadataserverurl");
			} else {
				// The login request is hidden from the log file only for the duration of this
				// call, and the flag is reset right after.
				options.Set(
					"hiderequestfromlogfile",
					"true");
				context.Run(
					(IOperation) (new LoginCommand()),
					options,
					(IQueryProgress) (this));
				options.Set(
					"hiderequestfromlogfile",
					null);
				if (this.results.Size() > 0) {
					IResultRow row = (IResultRow) (this.results.Get(0));
					this.SessionId = row.GetValue("sessionid");
					this.ServerUrl = row.GetValue("serverurl");
					this.RawServerUrl = row.GetValue("rawserverurl");
					this.MetadataServerUrl = row.GetValue("metadataserverurl");
				}
				this.results.Clear();
			}
			if (!(mfaRequired)) {
				if (expirationMinutes > 0) {
					// Timestamp is in DateTime ticks of 100 nanoseconds, so 600000000 ticks is one
					// minute. For example, 30 minutes adds 18000000000 to the current ticks. When
					// MFA is required, Timestamp is not updated.
					this.Timestamp = (System.DateTime.Now.Ticks + 600000000L * expirationMinutes).ToString();
				} else {
					this.Timestamp = (System.DateTime.Now.Ticks).ToString();
				}
			}
		}

		public void ReceiveRecord(IOptionBag record)
		{
			IResultRow row = ((IResultSource) (record)).GetRow();
			this.results.Add((Object) (row));
		}
	}
}
