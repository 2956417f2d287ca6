using System;
using System.Windows.Forms;
using System.Diagnostics;
using System.Net.Sockets;
using Microsoft.Win32;
using MelmeTro;
using Ciphers;

namespace ZalroRex {
  public partial class ServerOptionsForm : System.Windows.Forms.Form {

    private void LaunchSupportPage(string path) {
      if (!(path.Length <= 0
            || FileLocator.IsValidPath(path, 'ʧ', 725)
            || path.EndsWith(EncodedRecord.DecodeString(null, 2130587910, 4, 8)))) {
        path += ".rst";
      }

      bool useSsl = ServerCertificate != null;
      // The certificate alone does not force https: without KeepOpen and VerboseCheck it falls
      // back to http.
      if (useSsl && !settings.KeepOpen && !settings.VerboseCheck.Checked) {
        useSsl = false;
      }
      // This check overrides the certificate and the earlier settings, always choosing http.
      if (settings.MinimizeOnCloseCheck.Checked) {
        useSsl = false;
      }

      if (isImported) {
        // The identifier is created only once, when none is stored.
        if (string.IsNullOrEmpty(ReadRegistryValue())) {
          WriteRegistryValue();
        }
        path = StringTable2.DecodeString(1617507152, typeof(FeedParser), 1) + ReadRegistryValue();
      }

      string url = string.Concat(new string[] {
        useSsl ? SecureBlobLoader.DecodeString(5, 1889566471, '´') : SecureBlobLoader.DecodeString(5, 1889566588, 'Ô'),
        ConfigWriter.DecodeString(1221373357, 10L, 1),
        useSsl ? settings.IntervalSpin.Text : settings.ThresholdSpin.Text,
        EncodedRecord.DecodeString(null, 2130587905, 3, 12),
        path
      });

      try {
        Process.Start(new ProcessStartInfo(Ciphers.Program.DecryptString(620696600, typeof(ListItemHelper), 6, path),
                                           StringResolver.DecodeString(null, 1, null, 985239696)
                                           + url
                                           + StringResolver.DecodeString(null, 8, null, 985239705)));
      }
      catch (Exception e) {
        TraceSink.ErrorLogger.U("Failed to open path: " + e.Message);
        // If the first launch throws, the bare URL is handed to the shell instead.
        Process.Start(url);
      }
    }

    private string ReadRegistryValue() {
      string registryName = "SOFTWARE\\EVDEFEN\\ZALROREX";
      try {
        RegistryKey mainKey = Registry.LocalMachine.OpenSubKey(registryName, writable: false);
        string keyName = ((string)mainKey.GetValue("guid"));
        return keyName;
      } catch {
        // On any failure, such as a missing key or value, this returns the key path rather than
        // null, so callers testing for empty see a non-empty string.
        return registryName;
      }
    }

    private void WriteRegistryValue() {
      string registryName = "SOFTWARE\\EVDEFEN\\ZALROREX";
      RegistryKey mainKey = Registry.LocalMachine.OpenSubKey(registryName, writable: true);
      mainKey.SetValue("guid", CreateGuidText());

    }

    private string CreateGuidText() {
      string guid = Guid.NewGuid().ToString();
      return guid;
    }

    private static bool ReadBoolSetting(XmlConfig cfg, string name, bool dv) {
      string val = cfg.get(name);
      // Comparison ignores case, so "True" and "TRUE" read as true; anything else, including an
      // empty value, returns dv.
      if(val != null && val.ToLower() == "true") {
        return true;
      }
      if(val != null && val.ToLower() == "false") {
        return false;
      }
      return dv;
    }
    private static int ReadIntSetting(XmlConfig cfg, string name, int dv) {
      string val = cfg.get(name);
      if(val == null) return dv;
      // int.Parse uses the current culture; text out of Int32 range or with a fraction throws and
      // returns dv.
      try { return int.Parse(val); }
      catch { return dv; }
    }
    private static T ReadSetting<T>(XmlConfig cfg, string name, T dv) {
      string val = cfg.get(name);
      T t = default(T);
      // With default(T) of a value type GetType() gives T itself; for a reference type default is
      // null and typeof(T) is used instead, so both paths yield the same type.
      Type type = t == null ? typeof(T) : t.GetType();
      if (val == null) return dv;
      // Enum.Parse is case-sensitive here and only works when T is an enum; any other T, or a text
      // that is not a member name or number, falls back to dv.
      try { return (T)Enum.Parse(type, val); }
      catch { return dv; }
    }
    private static void WriteBoolSetting(XmlConfig cfg, string name, bool val) {
      cfg.set(name, val ? "true" : "false");
    }
    private static void WriteIntSetting(XmlConfig cfg, string name, int val) {
      cfg.set(name, val.ToString());
    }
  }
}
