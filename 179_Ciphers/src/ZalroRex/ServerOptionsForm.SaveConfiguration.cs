/*
 * Saves the server options form: it validates the input, may add the current Windows account as a
 * user, copies each control's value into an XmlConfig under UIResource keys, and persists them
 * with one SaveSettings call. After a successful save it reloads the authentication lists.
 * CanWriteLogFile decides whether the log file path is accepted before it is stored. The helpers
 * search ItemList rows by their second column and backslash-escape chosen characters.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

using Microsoft.Win32;

using MelmeTro;
using MelmeTro.core;
using MelmeTro.support;
using ZalroRex.Properties;
using EvdeFen.AppServer;
using Ciphers;
using System.Linq;

namespace ZalroRex {
	public partial class ServerOptionsForm : Form {

		/// <summary>
		/// Returns true only when validation passes and SaveSettings completes; returns false for
		/// failed validation, a missing user, a rejected log path or any exception.
		/// </summary>
		private bool SaveConfiguration() {
			if (!ValidateSettings()) {
				return false;
			}
			if (this.LocalOnlyRadio.Checked && this.settings.ItemList.Items.Count == 0) {
				if (!this.settings.MainTabs.TabPages.Contains(AdvancedTab)) {
					AddUserEntry(Environment.UserDomainName + "\\" + Environment.UserName, ServerOptionsForm.UIResource.AUTHENTICATION_TYPE_USER);
				} else {
					MessageBox.Show(this, "At least one user must be configured.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
					return false;
				}
			}
			try {
				// Every value is gathered on this one object, and SaveSettings is called only near
				// the end, so an early return never reaches it.
				XmlConfig config = new XmlConfig();
				WriteBoolSetting(config, ServerOptionsForm.UIResource.CFG_RUNASSERVICE, this.settings.EnableLoggingCheck.Checked);

				// HTTP
				WriteIntSetting(config, ServerOptionsForm.UIResource.CFG_HTTP_MAXCONNECTIONS, (int)MaxConnectionsUpDown.Value);
				WriteBoolSetting(config, ServerOptionsForm.UIResource.CFG_HTTP_USEPLAIN, this.settings.MinimizeOnCloseCheck.Checked);
				WriteIntSetting(config, ServerOptionsForm.UIResource.CFG_HTTP_PLAINPORT, (int)settings.ThresholdSpin.Value);
				WriteBoolSetting(config, ServerOptionsForm.UIResource.CFG_HTTP_USESSL, this.settings.VerboseCheck.Checked);
				WriteIntSetting(config, ServerOptionsForm.UIResource.CFG_HTTP_SSLPORT, (int)settings.IntervalSpin.Value);
				// The certificate keys are set only while a certificate is held; with none, this
				// method writes no certificate values.
				if (ServerCertificate != null) {
					config.SetValue(ServerOptionsForm.UIResource.CFG_HTTP_SSLCERTSTORE, Ciphers.ByteConverter.DecodeUtf8(ServerCertificate.GetPayload()));
					config.SetValue(ServerOptionsForm.UIResource.CFG_HTTP_SSLCERTSUBJECT, ServerCertificate.ReadTag());
					config.SetValue(ServerOptionsForm.UIResource.CFG_HTTP_SSLCERTPASSWORD, ServerCertificate.GetFeedUrl());
					config.SetValue(ServerOptionsForm.UIResource.CFG_HTTP_SSLCERTTHUMBPRINT, ServerCertificate.GetDefaultHeaderText());
				}

				// SSH
				WriteBoolSetting(config, ServerOptionsForm.UIResource.CFG_SSH_ENABLE, this.ShowDebugCheck.Checked);
				config.SetValue(ServerOptionsForm.UIResource.CFG_SSH_HOST, SshHostTextBox.Text);
				WriteIntSetting(config, ServerOptionsForm.UIResource.CFG_SSH_PORT, (int)settings.MaxSpin.Value);
				config.SetValue(ServerOptionsForm.UIResource.CFG_SSH_AUTHMODE, LevelComboBox.Text);
				config.SetValue(ServerOptionsForm.UIResource.CFG_SSH_USER, PathTextBox.Text);
				config.SetValue(ServerOptionsForm.UIResource.CFG_SSH_PASSWORD, portTextBox.Text);
				if (ClientCertificate != null) {
					WriteIntSetting(config, ServerOptionsForm.UIResource.CFG_SSH_CLIENT_CERTSTORETYPE, ClientCertificate.GetMode());
					config.SetValue(ServerOptionsForm.UIResource.CFG_SSH_CLIENT_CERTSTORE, Ciphers.ByteConverter.DecodeUtf8(ClientCertificate.GetPayload()));
					config.SetValue(ServerOptionsForm.UIResource.CFG_SSH_CLIENT_CERTSUBJECT, ClientCertificate.ReadTag());
					config.SetValue(ServerOptionsForm.UIResource.CFG_SSH_CLIENT_CERTPASSWORD, ClientCertificate.GetFeedUrl());
				}
				config.SetValue(ServerOptionsForm.UIResource.CFG_SSH_SERVER_FINGERPRINT, settings.UserBox.Text);
				WriteIntSetting(config, ServerOptionsForm.UIResource.CFG_SSH_REMOTE_PORT, (int)RemotePortUpDown.Value);

				// Logging
				config.SetValue(ServerOptionsForm.UIResource.CFG_LOGMODE, settings.ModeCombo.SelectedItem == null ? "-1" : settings.ModeCombo.SelectedItem.ToString());
				WriteBoolSetting(config, ServerOptionsForm.UIResource.CFG_LOGTOFILE, settings.AutoStartCheck.Checked);
				#pragma warning disable
				string file = this.hostTextBox.Text;
				// Returning false here happens inside the try, so the finally block still runs
				// while SaveSettings is skipped.
				if (!CanWriteLogFile(file)) {
					return false;
				}
				config.SetValue(ServerOptionsForm.UIResource.CFG_LOGFILE, file);
				#pragma warning restore
				
				WriteBoolSetting(config, ServerOptionsForm.UIResource.CFG_LOGROTATE, this.settings.HiddenCheck.Checked);
				WriteIntSetting(config, ServerOptionsForm.UIResource.CFG_LOGROTATEDAYS, (int)LogRotateDaysUpDown.Value);
				WriteBoolSetting(config, ServerOptionsForm.UIResource.CFG_LOGDELETE, this.EnableLoggingCheck.Checked);
				WriteIntSetting(config, ServerOptionsForm.UIResource.CFG_LOGDELETEDAYS, (int)LogDeleteDaysUpDown.Value);
				config.SaveSettings();

				LoadAuthenticationLists();
				this.settings.KeepOpen = false;
			} catch (Exception ex) {
				// The exception message, or an empty string if it is null, goes to RunWithLock;
				// the generic save error is then shown.
				RunWithLock(UIResource.ERROR, ex.Message == null ? "" : ex.Message);
				ShowError(this, UIResource.ERROR_EXCEPTION_SAVE);
				return false;
			} finally {
				// Runs on every exit from the try block, including the early false return and the
				// exception path.
				Ciphers.Program.ConfigureTraceLogging(true);
			}
			return true;
		}

		/// <summary>
		/// A null or empty path is rejected with no message. A bare file name such as "server.log"
		/// has an empty directory part and passes, as does a path in an existing directory;
		/// "C:\missing\a.log" fails when C:\missing does not exist. Exceptions from
		/// Path.GetDirectoryName are reported and give false.
		/// </summary>
		private bool CanWriteLogFile(string b) {
			if (string.IsNullOrEmpty(b)) {
				return false;
			}
			try {
				string directory = Path.GetDirectoryName(b);
				if (string.IsNullOrEmpty(directory) || Directory.Exists(directory)) {
					return true;
				}
				ShowError(this, string.Concat(new string[] { "", b, " is in an invalid format: ", directory, " -- You can only use alphanumeric characters and the symbols hyphen (-), backslash (\\), underscore (_), and period (.)" }));
				return false;
			}
			catch (Exception ex) {
				ShowError(this, "" + b + " is in an invalid format: " + ex.Message);
				return false;
			}
		}

		/// <summary>
		/// Collects the first-column text of each row whose second column equals b, ignoring case;
		/// rows with fewer than two subitems are skipped, and an empty list means no match.
		/// </summary>
		private List<string> FindMatchingItems(string b) {
			List<string> matches = new List<string>();
			foreach (ListViewItem row in settings.ItemList.Items) {
				if (row.SubItems.Count >= 2 && string.Equals(b, row.SubItems[1].Text, System.StringComparison.InvariantCultureIgnoreCase)) {
					matches.Add(row.SubItems[0].Text);
				}
			}
			return matches;
		}

		/// <summary>
		/// Puts a backslash before each character that matches a separator, so "a,b" with {','}
		/// becomes "a\,b". A separator listed twice adds two backslashes, and a null or empty input
		/// is returned unchanged.
		/// </summary>
		public static string EscapeSpecialChar(string str, char[] separators) {
			if (string.IsNullOrEmpty(str)) {
				return str;
			}
			MelmeTro.core.j2cs.ByteBuffer buffer = new MelmeTro.core.j2cs.ByteBuffer();
			for (int i = 0; i < str.Length; i++) {
				foreach (char separator in separators) {
					if (str[i] == separator) {
						buffer.Append('\\');
					}
				}
				buffer.Append(str[i]);
			}
			return buffer.ToString();
		}
	}
}
