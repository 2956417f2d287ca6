/*
 * Drives the server options form's status display, its user list and the start, stop and restart
 * of the server controller. Status goes to both the tray icon and a label, and ShowServiceStatus
 * fills the host box from a session's tag and mode. Start and stop work is handed to InvokeHelper
 * threads, each with a success and a failure callback, through ActiveController.
 * WireControllerEvents swaps that controller based on the run-as-service setting.
 * ReadRunAsServiceSetting must pass before a start or reset, and it passes only when that setting
 * is off or the installed folder matches this program's folder.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Microsoft.Win32;
using Ciphers;

namespace ZalroRex 
{
  /// <summary>
  /// Provide the configuration form for the Server app.
  /// </summary>
  public partial class ServerOptionsForm : Form {

    private void WriteSynchronized(string text)
    {
      // Log writes share sharedLock, so writes from different threads happen one at a time.
      lock (sharedLock)
      {
        CipherTransform.WriteLog(text, 'E', 16);
      }
    }

    private void SetStatusText(string status)
    {
      // The tray icon gets a message built from the status, while the label shows the raw status.
      this.settings.TrayIcon.Text = UIResource.StatusMessage(status);
      this.StatusLabel.Text = status;
    }

    private void ShowServiceStatus(FeedSession session)
    {
      // This default stays when the session is null or no mode branch applies.
      string text = StringTable.DecodeString(1115147799, 5, null);
      if (session != null)
      {
        // Modes 6 and 14 replace the tag only when it is blank, joining a resolved string with the
        // UTF-8 decoded payload. Modes 7 and 15 replace it always. For example, mode 6 with a
        // non-blank tag matches no branch and keeps the tag.
        text = session.ReadTag();
        if (StringChecker.IsBlank(text, 136, 242) && session.GetMode() == 6)
          text = DirectoryScanner.ConcatPaths(CertificateSlot.ResolveString(5L, 8, 417221577), Ciphers.ByteConverter.DecodeUtf8(session.GetPayload()), 'ʬ', 761);
        else if (session.GetMode() == 7)
          text = Ciphers.Program.DecryptString(620693200, typeof(ICursorProvider), 6, null);
        else if (StringChecker.IsBlank(text, 959, 965) && session.GetMode() == 14)
          text = DirectoryScanner.ConcatPaths(SecureBlobLoader.DecodeString(1, 1889566583, '¯'), Ciphers.ByteConverter.DecodeUtf8(session.GetPayload()), 'ǰ', 421);
        else if (session.GetMode() == 15)
          text = ContextHolder.DecodeString(110443904, 5, typeof(SerializedBlock));
      }
      this.settings.HostBox.Text = text;
    }

    private void RefreshUserList()
    {
      // Leaving local-only mode empties the list. Entering it with an empty list seeds one
      // user-type entry from the domain, a separator and the user name.
      this.AdvancedTab.Enabled = this.LocalOnlyRadio.Checked;
      if (!this.LocalOnlyRadio.Checked)
        this.settings.ItemList.Items.Clear();
      else if (this.settings.ItemList.Items.Count == 0)
        AddUserEntry(ControlBinder.GetDomainOrError(206, 151) + Ciphers.Program.DecryptString(620696347, typeof(LookupTable), 7, null) + ResourceDecryptor.GetUserName(594, 'ɛ'), UIResource.AUTHENTICATION_TYPE_USER);
    }

    private void AddUserEntry(string name, string desc)
    {
      // Entries with a blank name or description are ignored.
      if (StringChecker.IsBlank(name, 728, 674) || StringChecker.IsBlank(desc, 581, 575))
        return;
      foreach (ListViewItem enumerator in this.settings.ItemList.Items)
      {
        // Both columns are compared case-insensitively, and rows with fewer than two subitems are
        // never treated as duplicates.
        if (enumerator.SubItems.Count > 1 && string.Equals(name, enumerator.SubItems[0].Text, StringComparison.InvariantCultureIgnoreCase) && string.Equals(desc, enumerator.SubItems[1].Text, StringComparison.InvariantCultureIgnoreCase))
          return;
      }
      // ApplyConfigFlags runs only when a new row is about to be added.
      ApplyConfigFlags();
      string[] items = new string[2];
      items[0] = name;
      items[1] = desc;
      this.settings.ItemList.Items.Add(new ListViewItem(items));
    }

    private bool ReadRunAsServiceSetting()
    {
      // With the setting off, or absent (which defaults to false), the caller may proceed. A blank
      // install path returns false.
      if (!ReadBoolSetting(new XmlConfig(), UIResource.CFG_RUNASSERVICE, false))
        return true;
      string installPath = ServiceBootstrapper.ReadInstallPath();
      if (StringChecker.IsBlank(installPath, 173, 215))
        return false;
      // Both paths are cut to their parent folders before the comparison. On a mismatch,
      // RunWithLock gets the formatted install folder and the caller stops.
      installPath = PathWriter.GetParentPath(installPath, 252, 190);
      string appPath = PathWriter.GetParentPath(ExpandedKeyEncryptor.GetAssemblyLocation(CipherTransform.ResolveExecutingAssembly(83, 75), 840, 873), 2, 64);
      if (string.Equals(installPath, appPath, StringComparison.InvariantCultureIgnoreCase))
        return true;
      RunWithLock(StringTable2.DecodeString(1617507238, typeof(ServiceSetup), 6), string.Format(EncodedRecord.DecodeString(null, 2130584665, 3, 8), installPath));
      return false;
    }

    private void ApplyOptions(bool refreshList, bool restart)
    {
      // Does nothing while IsEnabled is set, whereas ConfigureEvents acts only while it is set.
      if (this.IsEnabled)
        return;
      if (this.settings.KeepOpen)
        SaveConfiguration();
      // Settings are saved before the service check, so they persist even when the check blocks
      // the start.
      if (!this.ReadRunAsServiceSetting())
        return;
      if (restart)
        BeginServerRestart();
      else
        BeginServerStart();
      // refreshList picks RefreshServerList over MarkServerStarted as the success callback, and
      // StopServer is the failure callback either way.
      if (refreshList)
        new ServerOptionsForm.InvokeHelper(this, new MethodInvoker(RefreshServerList), new MethodInvoker(StopServer), this.ActiveController).RunStartThread();
      else
        new ServerOptionsForm.InvokeHelper(this, new MethodInvoker(MarkServerStarted), new MethodInvoker(StopServer), this.ActiveController).RunStartThread();
    }

    private void ConfigureEvents(bool closing)
    {
      if (!this.IsEnabled)
        return;
      BeginServerStop();
      // closing picks ReleaseForm instead of StopServerSilently on success, and HandleStopFailure
      // handles failure in both cases.
      if (closing)
        new ServerOptionsForm.InvokeHelper(this, new MethodInvoker(ReleaseForm), new MethodInvoker(HandleStopFailure), this.ActiveController).RunStopThread();
      else
        new ServerOptionsForm.InvokeHelper(this, new MethodInvoker(StopServerSilently), new MethodInvoker(HandleStopFailure), this.ActiveController).RunStopThread();
    }

    private void ResetOptions()
    {
      if (!this.ReadRunAsServiceSetting())
        return;
      // Dirty settings lead to a restart on a stop thread that ends in StartServerSilently.
      // Otherwise a plain start runs without a list refresh.
      if (this.settings.IsDirty)
      {
        BeginServerRestart();
        new ServerOptionsForm.InvokeHelper(this, new MethodInvoker(StartServerSilently), new MethodInvoker(HandleStopFailure), this.ActiveController).RunStopThread();
      }
      else
        this.ApplyOptions(false, false);
    }

    private void WireControllerEvents()
    {
      IChangeNotifier controller;
      if (BlowfishAlgorithm.ReadRunAsService(new XmlConfig(), 'ƍ', 'ǩ'))
        controller = new ServiceWatcher();
      else
        controller = new ListenerHost();
      // The current controller is kept if it has the same type, or at any time while IsEnabled is
      // set.
      if (this.ActiveController != null && (this.ActiveController.GetType() == controller.GetType() || this.IsEnabled))
        return;
      if (this.ActiveController != null)
      {
        // The old controller's handlers are detached before it is replaced, so it no longer calls
        // into this form.
        this.ActiveController.RemoveStateChanged(OnServerStarted);
        this.ActiveController.RemoveClosing(OnServerStopped);
        this.ActiveController.IsActive();
      }
      this.ActiveController = controller;
      this.ActiveController.AddStateChanged(OnServerStarted);
      this.ActiveController.AddClosing(OnServerStopped);
    }
  }
}
