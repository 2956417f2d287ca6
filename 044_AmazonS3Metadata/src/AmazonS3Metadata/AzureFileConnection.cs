/*
 * Adapts the Azure file client to the shared connection settings. It reads the server certificate
 * and log settings at construction. It then routes log messages and certificate checks to an
 * attached listener, or, when none is set, to the log file and the local certificate validator.
 */
namespace AmazonS3Metadata
{
	internal sealed class AzureFileConnection : AzureFileClient, ConnectionConfigurator.IProxyConfigurable, ConnectionConfigurator.IFirewallConfigurable, ConnectionConfigurator.IHeaderConfigurable, ConnectionConfigurator.ISslConfigurable
	{
		private readonly string sslServerCert;

		private readonly string logFile;

		private readonly ConnectionSettings settings;

		private readonly StringCollection<string> logFilters;

		private IConnectionEvents listener;

		public AzureFileConnection(ConnectionSettings settings)
		{
			this.settings = settings;
			this.sslServerCert = StringUtils.Coalesce(settings.GetProperty("SSLServerCert"), settings.GetProperty("SSLCert"));
			this.logFile = settings.GetProperty("Logfile");
			this.logFilters = ConnectionConfigurator.GetLogFilters(settings);
		}

		public void SetListener(object listener)
		{
			// The cast throws InvalidCastException when the object does not implement
			// IConnectionEvents, so callers must pass a compatible handler.
			this.listener = (IConnectionEvents)listener;
			this.AttachListener(this.listener);
		}

		public override void OnLog(int level, string message, string logType)
		{
			bool flag = this.listener != null;
			if (flag)
			{
				this.listener.LogFailure(level, message, logType);
			}
			else
			{
				flag = !StringUtils.IsNullOrEmpty(this.logFile);
				if (flag)
				{
					ConnectionConfigurator.WriteLog(this.settings, this.logFilters, this.logFile, level, message, logType);
				}
			}
		}

		public override void OnData(byte[] certificate, string subject, string issuer, string status, bool[] accept)
		{
			bool flag = this.listener != null;
			if (flag)
			{
				this.listener.DecryptPayload(certificate, subject, issuer, status, accept);
			}
			else
			{
				// accept is a one-element result slot. A certificate already accepted is left
				// alone. If validation throws AppException, the slot keeps its false value and the
				// certificate stays rejected.
				flag = !accept[0];
				if (flag)
				{
					try
					{
						accept[0] = CertificateValidator.Validate(this.sslServerCert, this.logFile, certificate, false);
					}
					catch (AppException)
					{
					}
				}
			}
		}
	}
}
