/*
 * Configures an FtpClientBase from a ConnectionSettings4 and adapts it to the
 * ConnectionConfigurator interfaces. The constructor applies the data type, host, port, user,
 * password and timeout, and picks the SSL mode from the entry kind and the SSLMode setting.
 * ConnectionConfigurator then applies SSL, internal security and firewall settings. Certificate
 * events go to a CertificateVerifier, and server responses go to the callback target, or to the
 * logger when none is set.
 */
using System;

namespace DataProvider
{
	/// <summary>
	/// Proxy class providing direct access to the driver internals.
	/// </summary>
	internal sealed class FtpSession3 : FtpClientBase, ConnectionConfigurator.IFileSession, ConnectionConfigurator.IFirewallSettings, ConnectionConfigurator.ISslSettings, ConnectionConfigurator.ISettingsSink
	{
		private readonly Logger logger;

		private readonly CertificateVerifier verifier;

		private IColumnWriter callbackTarget;

		public FtpSession3(ConnectionSettings4 settings) {
			logger = settings.GetLogger();
			verifier = new CertificateVerifier(this, settings);

			//ConnectionString
			this.SetFlag(true);
			this.SetDataType(2);
			this.SetHostName(settings.GetSetting("host", ""));
			// int.Parse throws on a non-numeric port setting. "21" is only the fallback passed to
			// GetSetting.
			this.SetPort(int.Parse(settings.GetSetting("port", "21")));

			if ("true".Equals(settings.GetOption("secure", "").ToLower())) {
				this.SetSslMode(0);
			}

			// SetCharset stores this value as the session user name, and SetUser stores the next
			// one as the password.
			this.SetCharset(settings.GetValue("user"));
			this.SetUser(settings.GetValue("password"));
			this.SetTimeout(settings.GetInt("Timeout", 60));

			// This branch sets the final SSL mode. Plain FTP forces 3 (NONE). Any other kind takes
			// SSLMode from its value, then from its default, then "Automatic". IMPLICIT also
			// replaces the configured port with 990.
			if ((settings.GetKind() == EntryKind.Ftp)) {
				this.SetSslMode(3);
			} else {
				string sslMode = StringUtil.Coalesce(settings.GetValue("SSLMode"), StringUtil.Coalesce(settings.GetDefault("SSLMode"), "Automatic"));
				if (StringUtil.EqualsIgnoreCase(sslMode, "IMPLICIT")) {
					this.SetPort(990);
				}
				this.SetSslModeByName(sslMode);

				ConnectionConfigurator.ConfigureSsl(this, settings);
			}
			this.SendCommand("MaskSensitive=true");


			//ConnectionProps
			ConnectionConfigurator.ConfigureInternalSecurity(this, settings);


			//ConfProps
			ConnectionConfigurator.ConfigureFirewall(this, settings);
		}

		public void SetCallbackTarget(object target) {
			// A target that is not an IColumnWriter fails the cast. The same object also becomes
			// the base listener, so the inherited callbacks reach it too.
			callbackTarget = (IColumnWriter)target;
			SetListener(callbackTarget);
		}

		public void BeginListing() {
			this.Abort();
		}

		public override void NotifyResponse(int code, string text) {
			if ((callbackTarget != null)) {
				callbackTarget.OnIdentity(code, text);
			} else {
				ConnectionConfigurator.WriteLog(logger, code, text);
			}
		}

		public override void OnEnvelope(byte[] certificate, string subject, string issuer, string status, bool[] accept) {
			// Only the verifier handles the certificate; the listener's HandleSslData is not
			// called.
			verifier.Verify(certificate, subject, issuer, status, accept);
		}

		public string GetModifiedTimeAt(int index) {
			// Always returns null, as does GetAccessTimeAt.
			string value = null;
			return value;
		}

		public string GetAccessTimeAt(int index) {
			string value = null;
			return value;
		}

		public void BeginUpload(DataStream stream) {
			this.Upload(stream);
		}

		public void BeginDownload(DataStream stream) {
			this.Download(stream);
		}
	}

}
