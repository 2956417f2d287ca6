/*
 * Fills the server options form from a stored XML configuration. Each key is read through typed
 * helpers that fall back to a default when the key is absent. Connection, SSL, SSH and logging
 * values are copied into controls held both directly on the form and in the settings control set.
 * The server certificate and the SSH client session are each loaded inside their own try block, so
 * a failure there is reported and the field cleared without stopping the rest of the load. The
 * flag settings.IsRunning is raised for the whole load and lowered in a finally block.
 */
using System;
using System.Diagnostics;
using System.Windows.Forms;

namespace ZalroRex {
	public partial class ServerOptionsForm : System.Windows.Forms.Form {
		private System.Windows.Forms.ToolStripButton toolStripSaveButton;
		private System.Windows.Forms.ToolStripSeparator ToolbarSeparator;
		private System.Windows.Forms.ToolStripButton SaveButton;
		private System.Windows.Forms.TabPage GeneralTab;
		private System.Windows.Forms.GroupBox ConnectionGroupBox;
		private ServerOptionsForm.NumericInput MaxConnectionsUpDown;
		private System.Windows.Forms.TextBox hostTextBox;
		private System.Windows.Forms.MenuItem ContextMenuItem;
		private ServerOptionsForm.NumericInput LogDeleteDaysUpDown;
		private System.Windows.Forms.CheckBox EnableLoggingCheck;
		private ServerOptionsForm.NumericInput LogRotateDaysUpDown;
		private Ciphers.FeedSession ServerCertificate;
		private Ciphers.FeedSession ClientCertificate;
		private System.Windows.Forms.ContextMenuStrip trayContextMenu;
		private System.Windows.Forms.CheckBox ShowDebugCheck;
		private System.Windows.Forms.Button browseButton;
		private System.Windows.Forms.ComboBox LevelComboBox;
		private System.Windows.Forms.TextBox portTextBox;
		private System.Windows.Forms.TextBox PathTextBox;
		private System.Windows.Forms.TextBox SshHostTextBox;
		private System.Windows.Forms.Label proxyPortLabel;
		private System.Windows.Forms.NumericUpDown RemotePortUpDown;
		private System.Windows.Forms.TabPage AdvancedTab;
		private Ciphers.SettingsForm.ControlSet settings;

		/// <summary>
		/// Any exception outside the two certificate blocks ends the load at that point. Controls
		/// assigned before it keep their new values, and later ones keep what they held.
		/// </summary>
		private void LoadConfiguration()
		{
			XmlConfig config = new XmlConfig();
			try {
				try {
					// Raised before any control is changed so that code watching
					// settings.IsRunning can tell these assignments come from loading. The outer
					// finally lowers it even on failure.
					settings.IsRunning = true;
					settings.EnableLoggingCheck.Checked = ReadBoolSetting(config, ServerOptionsForm.UIResource.CFG_RUNASSERVICE, false);
					MaxConnectionsUpDown.Value = ReadIntSetting(config, ServerOptionsForm.UIResource.CFG_HTTP_MAXCONNECTIONS, 25);
					settings.MinimizeOnCloseCheck.Checked = ReadBoolSetting(config, ServerOptionsForm.UIResource.CFG_HTTP_USEPLAIN, true);
					settings.ThresholdSpin.Value = ReadIntSetting(config, ServerOptionsForm.UIResource.CFG_HTTP_PLAINPORT, Ciphers.CipherHelpers.ComputeCode());
					settings.VerboseCheck.Checked = ReadBoolSetting(config, ServerOptionsForm.UIResource.CFG_HTTP_USESSL, false);
					settings.IntervalSpin.Value = ReadIntSetting(config, ServerOptionsForm.UIResource.CFG_HTTP_SSLPORT, Ciphers.CipherHelpers.ComputeOffset());

					string certStore = config.GetValue(ServerOptionsForm.UIResource.CFG_HTTP_SSLCERTSTORE);
					string certSubject = config.GetValue(ServerOptionsForm.UIResource.CFG_HTTP_SSLCERTSUBJECT);
					string certPassword = config.GetValue(ServerOptionsForm.UIResource.CFG_HTTP_SSLCERTPASSWORD);
					string certThumbprint = config.GetValue(ServerOptionsForm.UIResource.CFG_HTTP_SSLCERTTHUMBPRINT);

					// The server certificate is only looked up when the SSL checkbox was just set
					// from the config and the store, subject and password keys are all present.
					// Otherwise ServerCertificate keeps whatever value it held before this call.
					if (settings.VerboseCheck.Checked && certStore != null && certSubject != null && certPassword != null) {
						try {
							ServerSettings serverSettings = new ServerSettings(1, certStore, Ciphers.StringTable.DecodeString(1115147795, 1, null), certSubject, null, null, certThumbprint);
							ServerCertificate = serverSettings.GetCertificate();
							// A lookup that returns null is turned into an exception so it takes
							// the same catch path as a thrown failure: the field is cleared and an
							// error is shown.
							if (ServerCertificate == null) {
								throw new Exception(Ciphers.Program.DecryptString(620693227, typeof(Ciphers.OptionsResource), 2, null));
							}
							settings.PathBox.Text = ServerCertificate.ReadTag();
						} catch (Exception ex) {
							ServerCertificate = null;
							ShowError(this, Ciphers.NodeCursor.Describe<Exception>(ex, 917, 912));
						}
					}

					ShowDebugCheck.Checked = ReadBoolSetting(config, ServerOptionsForm.UIResource.CFG_SSH_ENABLE, false);
					SshHostTextBox.Text = config.GetValue(ServerOptionsForm.UIResource.CFG_SSH_HOST);
					settings.MaxSpin.Value = ReadIntSetting(config, ServerOptionsForm.UIResource.CFG_SSH_PORT, 22);

					string authMode = config.GetValue(ServerOptionsForm.UIResource.CFG_SSH_AUTHMODE);
					// A missing or empty auth mode selects the first entry instead. When a mode is
					// present, the key is read a second time to set the text.
					if (!string.IsNullOrEmpty(authMode)) {
						LevelComboBox.Text = config.GetValue(ServerOptionsForm.UIResource.CFG_SSH_AUTHMODE);
					} else {
						LevelComboBox.SelectedIndex = 0;
					}
					PathTextBox.Text = config.GetValue(ServerOptionsForm.UIResource.CFG_SSH_USER);
					portTextBox.Text = config.GetValue(ServerOptionsForm.UIResource.CFG_SSH_PASSWORD);

					int clientStoreType = ReadIntSetting(config, ServerOptionsForm.UIResource.CFG_SSH_CLIENT_CERTSTORETYPE, 1);
					string clientStore = config.GetValue(ServerOptionsForm.UIResource.CFG_SSH_CLIENT_CERTSTORE);
					string clientSubject = config.GetValue(ServerOptionsForm.UIResource.CFG_SSH_CLIENT_CERTSUBJECT);
					string clientPassword = config.GetValue(ServerOptionsForm.UIResource.CFG_SSH_CLIENT_CERTPASSWORD);

					if (clientStore != null) {
						try {
							// A missing subject is replaced with a decoded default before the
							// session is built. A missing password is passed on as null.
							if (clientSubject == null) {
								clientSubject = Ciphers.StringTable.DecodeString(1115147798, 4, null);
							}
							ClientCertificate = new Ciphers.FeedSession(clientStoreType, clientStore, clientPassword, clientSubject);
							ShowServiceStatus(ClientCertificate);
						} catch (Exception ex) {
							ClientCertificate = null;
							ShowError(this, Ciphers.NodeCursor.Describe<Exception>(ex, 869, 864));
						}
					}

					settings.UserBox.Text = config.GetValue(ServerOptionsForm.UIResource.CFG_SSH_SERVER_FINGERPRINT);

					// The default remote port follows the plain-port spin unless a server
					// certificate was loaded, in which case it follows the SSL-port spin. For
					// example, with 8080 and 8443 in those spins and a loaded certificate, the
					// default is 8443. A stored remote port overrides either.
					int remotePort = (int)settings.ThresholdSpin.Value;
					if (ServerCertificate != null) {
						remotePort = (int)settings.IntervalSpin.Value;
					}
					RemotePortUpDown.Value = ReadIntSetting(config, ServerOptionsForm.UIResource.CFG_SSH_REMOTE_PORT, remotePort);

					// The level is read as a TraceLevel with Info as default. Its name selects the
					// matching combo entry, and the same level is passed to WriteTrace.
					TraceLevel logMode = ReadSetting<TraceLevel>(config, ServerOptionsForm.UIResource.CFG_LOGMODE, TraceLevel.Info);
					settings.ModeCombo.SelectedItem = logMode.ToString();
					Ciphers.StreamBuffer.WriteTrace(logMode, 745, '\u02E6');
					settings.AutoStartCheck.Checked = ReadBoolSetting(config, ServerOptionsForm.UIResource.CFG_LOGTOFILE, true);

					string logFile = config.GetValue(ServerOptionsForm.UIResource.CFG_LOGFILE);
					// A missing log file key falls back to a decoded default string.
					if (logFile == null) {
						logFile = Ciphers.StringResolver.DecodeString(null, 6, null, 985239715);
					}
					hostTextBox.Text = logFile;
					settings.HiddenCheck.Checked = ReadBoolSetting(config, ServerOptionsForm.UIResource.CFG_LOGROTATE, true);
					LogRotateDaysUpDown.Value = ReadIntSetting(config, ServerOptionsForm.UIResource.CFG_LOGROTATEDAYS, 30);
					EnableLoggingCheck.Checked = ReadBoolSetting(config, ServerOptionsForm.UIResource.CFG_LOGDELETE, true);
					LogDeleteDaysUpDown.Value = ReadIntSetting(config, ServerOptionsForm.UIResource.CFG_LOGDELETEDAYS, 90);

					// The advanced tab stays only when this flag is stored as true, so it is
					// removed by default.
					if (!ReadBoolSetting(config, ServerOptionsForm.UIResource.CFG_SHOW_AUTHENTICATION, false)) {
						settings.MainTabs.TabPages.Remove(AdvancedTab);
					}
				} catch (Exception ex) {
					// The exception message, or a decoded fallback text when the message is null,
					// is passed to RunWithLock before the generic load error is shown.
					RunWithLock(Ciphers.EncodedRecord.DecodeString(null, 2130585582, 5, 9), ex.Message == null ? Ciphers.StringTable.DecodeString(1115147802, 8, null) : ex.Message);
					ShowError(this, ServerOptionsForm.UIResource.ERROR_EXCEPTION_LOAD);
				}
			} finally {
				// Reset here so the flag cannot stay raised after an exception.
				settings.IsRunning = false;
			}
		}
	}
}
