/*
 * Builds the server options form's runtime behaviour: InitializeOptions fills the trace-level
 * choices, attaches the control event handlers through WireEventHandlers, and changes some labels
 * and visibility when string comparisons succeed. Trace output reaches the form through a
 * QueuedTraceListener on Trace.Listeners; each PollTimer tick drains the queued messages into the
 * notes box, which is kept to its last 1000 lines. The other handlers set or clear the IsDirty
 * flag, apply, reset or save the options, and on a confirmed restart either reconfigure events for
 * a busy listener host or dispose the form.
 */
using System;
using System.Diagnostics;
using System.Windows.Forms;
using System.Collections.Generic;
using Ciphers;

namespace ZalroRex {
	
	public partial class ServerOptionsForm : Form {

		private void InitializeOptions() {
			// Fills the combo with the TraceLevel member names as plain text before any handler is
			// attached.
			this.settings.ModeCombo.Items.AddRange(Enum.GetNames(typeof(TraceLevel)));
			this.WireEventHandlers();
			// This comparison decides whether the three labels below get decoded replacement text.
			bool flag = TextMatcher.TextMatch<string, string>(BlowfishAlgorithm.ConvertCase<string>("secure", 642, 753), StringDecoder.DecodeString(657497570, typeof(MelmeTro.core.DsopFilter), 7), 981, 897);
			
			if (flag)
			{
				this.AdvancedTab2.Text = ConfigWriter.DecodeString(1221373091, 10L, 0);
				this.AdvancedGroup.Text = StringDecoder.DecodeString(657497582, typeof(MelmeTro.core.j2cs.Converter), 6);
				this.ShowDebugCheck.Text = StringDecoder.DecodeString(657497541, typeof(PacketCodecC), 2);
			}
			// Either comparison is enough to show FilterGroup; nothing here hides it again.
			if (PrimeSieve.StringEquals<string, string>(BlowfishAlgorithm.ConvertCase<string>(StringResolver.DecodeString(null, 6, null, 985239707), 286, 365), EncodedRecord.DecodeString(null, 2130584597, 8, 4), 921, 'Γ')
				|| StringResolver.DecodeString(null, 1, null, 985239708).ToLowerInvariant().Equals(CertificateSlot.ResolveString(4L, 0, 417221618)))
			{
				this.settings.FilterGroup.Visible = true;
			}
		}

		private static void RegisterTraceListener() {
			// Removing an existing queued listener first means at most one queued listener is
			// present after the add, as long as there was at most one before.
			RemoveDuplicateListeners();
	    TraceListener listener = new QueuedTraceListener();
	    Trace.Listeners.Add(listener);
		}
		
		private static void RemoveDuplicateListeners() {
			// Only the first QueuedTraceListener found is flushed and removed; the immediate
			// return also avoids walking indexes that RemoveAt has shifted.
			for (int i = 0; i < Trace.Listeners.Count; i++) {
        if (Trace.Listeners[i] is QueuedTraceListener) {
          Trace.Listeners[i].Flush();
          Trace.Listeners.RemoveAt(i);
          return;
        }
      }
		}
		
		
	  /// <summary>
	  /// Each line adds a subscription, so a second call would run every handler twice per event.
	  /// Some handlers serve two controls, for example EnableSaving for ShowMenuItem and
	  /// toolStripSaveButton, and ConfirmRestart for TrayMenuItem and HelpButton.
	  /// </summary>
	  private void WireEventHandlers() {
	    this.settings.PollTimer.Tick += new EventHandler(this.AppendLogLines);
	    this.settings.ShowMenuItem.Click += new EventHandler(this.EnableSaving);
			this.ContextMenuItem.Click += new EventHandler(this.ReloadOnClick);
	    this.ExitMenuItem.Click += new EventHandler(this.DisableSaving);
	    this.settings.OpenMenuItem.Click += new EventHandler(this.OnSaveClick);
			this.settings.TrayMenuItem.Click += new EventHandler(this.ConfirmRestart);
	    this.settings.RestoreMenuItem.Click += new EventHandler(this.OpenHelpFile);
			this.FileMenuItem.Click += new EventHandler(this.ClearLog);
			this.toolStripSaveButton.Click += new EventHandler(this.EnableSaving);
			this.settings.StartButton.Click += new EventHandler(this.ReloadOnClick);
			this.settings.StopButton.Click += new EventHandler(this.DisableSaving);
			this.settings.ClearButton.Click += new EventHandler(this.SaveOptions);
			this.settings.HelpButton.Click += new EventHandler(this.ConfirmRestart);
			this.SaveButton.Click += new EventHandler(this.OpenHelpFile);
			this.settings.EnableLoggingCheck.CheckedChanged += new EventHandler(this.OnRefreshClick);
			this.settings.FileMenu.Click += new EventHandler(this.OnCopyClick);
			this.settings.HelpMenu.Click += new EventHandler(this.OnClearLogsClick);
			this.MaxConnectionsUpDown.AddValueChangedHandler(new EventHandler(this.OnResetClick));
			this.settings.MinimizeOnCloseCheck.CheckedChanged += new EventHandler(this.OnServiceSelected);
			this.settings.ThresholdSpin.ValueChanged += new EventHandler(this.OnLogLevelChanged);
			this.settings.VerboseCheck.CheckedChanged += new EventHandler(this.OnPortChanged);
			this.settings.IntervalSpin.ValueChanged += new EventHandler(this.OnHostChanged);
			this.RemoteRadio.CheckedChanged += new EventHandler(this.OnUserChanged);
			this.LocalOnlyRadio.CheckedChanged += new EventHandler(this.OnPasswordChanged);
			this.applyButton.Click += new EventHandler(this.OnBrowseProfile);
			this.ShowDebugCheck.CheckedChanged += new EventHandler(this.UpdateServiceOptions);
			this.SshHostTextBox.TextChanged += new EventHandler(this.UpdateApplyState);
			this.settings.MaxSpin.TextChanged += new EventHandler(this.OnDefaults);
			this.PathTextBox.TextChanged += new EventHandler(this.OnReload);
			this.portTextBox.TextChanged += new EventHandler(this.OnValidate);
			this.LevelComboBox.TextChanged += new EventHandler(this.UpdateControlStates);
			this.settings.UserBox.TextChanged += new EventHandler(this.OnSelectionChanged);
			this.RemotePortUpDown.TextChanged += new EventHandler(this.OnTimerTick);
			this.settings.ApplyButton.Click += new EventHandler(this.OnEditClicked);
			this.browseButton.Click += new EventHandler(this.OnFormLoad);
			this.settings.ModeCombo.SelectedIndexChanged += new EventHandler(this.OnApplyClick);
			this.settings.AutoStartCheck.CheckedChanged += new EventHandler(this.OnLoggingToggled);
			this.hostTextBox.TextChanged += new EventHandler(this.OnTabChanged);
			this.settings.BrowseButton.Click += new EventHandler(this.OnSaveFileDialog);
			this.settings.HiddenCheck.CheckedChanged += new EventHandler(this.OnEncodingChanged);
			this.LogRotateDaysUpDown.AddValueChangedHandler(new EventHandler(this.OnFormLoad2));
			this.EnableLoggingCheck.CheckedChanged += new EventHandler(this.OnFilterChanged);
			this.LogDeleteDaysUpDown.AddValueChangedHandler(new EventHandler(this.OnStartupChanged));
			this.settings.CloseButton.Click += new EventHandler(this.OnDeleteSelectedItems);
			this.CloseButton.Click += new EventHandler(this.OnDeleteClicked);
		}
		
		protected override void Dispose(bool disposing) {
		  if (disposing) {
				// The components container may be null, so it is disposed only when present,
				// before the base form is disposed.
				if (this.settings.Components != null) {
					this.settings.Components.Dispose();
				}
		  }
			base.Dispose(disposing);
		}
		
		
		private void AppendLogLines(object sender, EventArgs e) {
			// DrainMessages is called statically, so it returns whatever the registered listener
			// queued since the previous tick.
			foreach (string item in (IList<string>) QueuedTraceListener.DrainMessages()) {
				this.settings.NotesBox.AppendText(item + "\r\n");
				// The line count is checked after each append, so the box never holds more than
				// 1000 lines for long; with 1003 lines num is -3.
				int num = 1000 - this.settings.NotesBox.Lines.Length;
				if (num < 0) {
					Array.Copy(this.settings.NotesBox.Lines, -num, this.settings.Hosts, 0, 1000);
					this.settings.NotesBox.Lines = this.settings.Hosts;
				}
				// Selecting the last character and scrolling to it keeps the newest line in view.
				this.settings.NotesBox.SelectionStart = this.settings.NotesBox.TextLength - 1;
				this.settings.NotesBox.SelectionLength = 1;
				this.settings.NotesBox.ScrollToCaret();
	    }
		}
		
		private void ClearLog(object sender, EventArgs e) {
			// A pending save is triggered first, through the button's EnableSaving handler, before
			// the support page opens.
			if (this.toolStripSaveButton.Enabled) {
				this.toolStripSaveButton.PerformClick();
			}
			this.LaunchSupportPage("trial");
		}
		
		private void EnableSaving(object sender, EventArgs e) {
			this.settings.IsDirty = true;
			this.ApplyOptions(false, false);
    }
		
		private void ReloadOnClick(object sender, EventArgs e) {
		  this.ResetOptions();
		}
		
		private void DisableSaving(object sender, EventArgs e) {
			this.settings.IsDirty = false;
			this.ConfigureEvents(false);
		}
		
		private void SaveOptions(object sender, EventArgs e) {
			// Resetting and rewiring controller events happen only when the save reports success,
			// but the controls are refreshed either way.
			if (this.SaveConfiguration())
			{
				if (this.settings.IsDirty) {
					this.ResetOptions();
				}
				this.WireControllerEvents();
			}
			this.RefreshAllControls();
		}
		
		private void ConfirmRestart(object sender, EventArgs e) {
			// A No answer leaves everything unchanged.
			if (!ConfirmAction(this, StringTable.DecodeString(1115152186, 6, null), MessageBoxButtons.YesNo, DialogResult.Yes))
			{
				return;
			}
			// A busy ListenerHost keeps the form alive and only has its events reconfigured; in
			// every other case the form is disposed.
			if (this.ActiveController is ListenerHost && this.ActiveController.IsBusy())
			{
				this.ConfigureEvents(true);
			}
			else
			{
				base.Dispose();
			}
		}
	}
}
