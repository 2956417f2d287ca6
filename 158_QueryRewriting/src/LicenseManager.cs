/*
 * Finds the installed license for the driver, checks it, and turns it into status codes,
 * descriptive text or exceptions. The static constructor runs once, fills oemEntries from
 * encryptedEntries, then calls GetSerialNumber, which goes through the chain of message wrappers
 * down to ComposeLicenseMessage. ComposeLicenseMessage reads the license through
 * ReadVersionedLicense and ReadLicenseEntry, trying the registry first and then a registry-export
 * style file located by FindLicenseFile. Key strings passed in by callers are checked separately
 * by VerifyLicenseBytes against the secondary key, and ActivateWithKey and TryActivate record the
 * result in the shared static fields.
 */
namespace QueryRewriting {
  using System;
  using System.Collections;
  using System.ComponentModel;
  using System.Windows.Forms;
  using System.Data;
  using System.Data.Common;
  using System.Text;
  using System.IO;
  using System.Runtime.InteropServices;
  using svu = System.Uri;
  using System.Linq;

  /**
   * This class is responsible for deciding what license string should be embedded in the product.
   */
  internal sealed class LicenseManager : LicenseBase {
    /// <summary>
    /// Starts empty. ActivateWithKey fills it on a failing activation only while it is still empty,
    /// and GetSerialNumber reads it.
    /// </summary>
    private static String cachedLicense = "";
    /// <summary>
    /// Written by ActivateWithKey and TryActivate whenever a key verifies, and by a failing
    /// ActivateWithKey call while cachedLicense is still empty.
    /// </summary>
    private static String licenseHolder = "";


    /// <summary>
    /// Copies the ASCII bytes of the fixed string into the start of the caller's buffer and leaves
    /// any later bytes unchanged. The buffer must be at least as long as the string, or Array.Copy
    /// throws. A nonzero mode then passes the buffer to X.
    /// </summary>
    private static void FillPrimaryKey(byte[] key, int mode) {
      byte[] source = Encoding.ASCII.GetBytes("PRIMARY_KEY_HERE");
      Array.Copy(source, 0, key, 0, source.Length);
      if (mode != 0) {
        LicenseBase.X(key, 68, (int) 'A');
      }
    }

    /// <summary>
    /// Both loaders pass mode 1, so X always runs on the loaded bytes.
    /// </summary>
    private static void LoadPrimaryKey(byte[] key) {
      FillPrimaryKey(key, 1);
    }

    /// <summary>
    /// Same steps as FillPrimaryKey, over a different fixed string.
    /// </summary>
    private static void FillSecondaryKey(byte[] key, int mode) {
      byte[] source = Encoding.ASCII.GetBytes("SECONDARYKEYHERE");
      Array.Copy(source, 0, key, 0, source.Length);
      if (mode != 0) {
        LicenseBase.X(key, 68, (int) 'A');
      }
    }

    private static void LoadSecondaryKey(byte[] key) {
      FillSecondaryKey(key, 1);
    }

    /// <summary>
    /// Holds pairs: each even index is a lookup key and the next odd index is the encrypted value
    /// for it, so the array length must stay even.
    /// </summary>
    private static string[] encryptedEntries = new string[]{"JLkhg24yurY0jaArYx5qBhDXJTTDzRrs7In1B9sBC0HvoJirfr9OMuPvO/ZWmqI7F76uAQxUv01MPsPkIlqvYw==","eJqh+nLVmkPNnDMoJROoBUVMOOumJ6Yy2wO6yObcKLAntyIwqivlgR2nE52aSLod","xvo70m2VqooKYTon/4UCCwKNpAIqSiszC2/TE6cCKX9WKixZWbQN5nahw1Jiluzuxj1KslAX5TU8kjpEi4oHrg==","CcuZMJ1RtrDm83uHJuqmE2+HoW+sJfaa5M7XdJ8IER0="};
    /// <summary>
    /// Maps each even-index entry of encryptedEntries to its decrypted text. IsLicenseValid looks
    /// entries up here by the computed hash of a candidate key.
    /// </summary>
    private static Hashtable oemEntries = new Hashtable();
    /// <summary>
    /// Used by DecryptEntry. Static field initializers run before the static constructor body, so
    /// this is already set when the constructor decrypts the entries.
    /// </summary>
    private static byte[] EntryKey = Encoding.ASCII.GetBytes("ENTRY_KEY_HERE");
    private static LicenseData licenseData;
    /// <summary>
    /// Runs once before the class is first used. Because it calls GetSerialNumber, it reads the
    /// registry and the license file at that moment. Failures in the node id and serial lookups are
    /// caught, so type initialization still completes, with placeholder text in their place.
    /// </summary>
    static LicenseManager() {
      for (int index = 0; index < encryptedEntries.Length; index += 2) {
        // Steps by two. Hashtable.Add throws on a repeated key, which would make type
        // initialization fail.
        oemEntries.Add(encryptedEntries[index], DecryptEntry(encryptedEntries[index + 1]));
      }

      string nodeId;
  
      try {
        nodeId = LicenseBase.E();
      }
      catch (Exception) {
        nodeId = "UnknownNodeId";
      }

      // One-element arrays act as out slots. GetSerialNumber passes codes[0] by ref down to
      // ComposeLicenseMessage, so the status is written into codeHolder even when that call ends
      // in a license exception.
      bool[] flagHolder = new bool[1];
      bool[] trialHolder = new bool[1];
      // Stays -1 only if the call fails before any status is assigned.
      int[] codeHolder = new int[1] { -1 };
      string serial;

      try {
        serial = GetSerialNumber(flagHolder, trialHolder, codeHolder);
      }
      catch (Exception) {
        serial = "UnknownSerialNumber";
      }
      
      licenseData = new LicenseData(nodeId, serial, flagHolder[0], codeHolder[0], "CDDNA", "9796");
      if (IsBlockedSerial(serial)) {
        licenseData.N(false);
      }
      
    }

    /// <summary>
    /// Returns the snapshot built in the static constructor; it does not read the license again.
    /// </summary>
    internal static LicenseData GetLicenseInfo() { return licenseData; }

    /// <summary>
    /// Returns the result of SystemNative.I on a freshly prepared OsVersionInfo. message stays
    /// empty unless that call returns false and SystemNative.o yields something other than
    /// SystemNative.D. The message keeps {0} and {1} placeholders, which ComposeLicenseMessage
    /// fills with the status letter and the node id.
    /// </summary>
    private static bool CheckWorkstationOs(out string message) {
      message = "";
      SystemNative.OsVersionInfo versionInfo =
        new SystemNative.OsVersionInfo();
      // The marshalled size of the struct is stored in zk before the struct is passed to I.
      versionInfo.zk = Marshal.SizeOf(typeof(SystemNative.OsVersionInfo));
      versionInfo.k = SystemNative.zh;
      ulong conditionMask = 9223372036856872960ul;

      bool matches = SystemNative.I(ref versionInfo, SystemNative.k, conditionMask);
      if (!matches) {
        uint errorCode = SystemNative.o();
        if (errorCode != SystemNative.D) {
          message = "Failed to get system version information. [code: {0} nodeid: {1}]";
        }
      }
      return matches;
    }

    /// <summary>
    /// Returns the stored key with its last six non-dash characters replaced by '*'. A found
    /// license file is the only source tried; the registry is read only when FindLicenseFile
    /// returns null.
    /// </summary>
    internal static string ReadLicenseKey() {
      string licenseKey = null;
      string licensePath = FindLicenseFile();
      if (licensePath != null) {
        StreamReader reader =
            System.IO.File.OpenText(licensePath);
        try
        {
            string line;
            char[] quotes = new char[] { '"' };
            while ((line = reader.ReadLine()) != null)
            {
                // Matches lines that start with CDDNA once surrounding double quotes are stripped.
                // Takes everything after the first '=' with quotes trimmed, and the first such
                // line wins.
                if (line.Trim(quotes).StartsWith("CDDNA")) {
                    int separator = line.IndexOf("=");
                    if (separator > -1) {
                        licenseKey = line.Substring(separator + 1).Trim(quotes);
                        break;
                    }
                }
            }
        }
        finally
        {
            reader.Close();
        }
      }
      else {
        try
        {
            Microsoft.Win32.RegistryKey registryKey =
                Microsoft.Win32.Registry.LocalMachine.OpenSubKey(
                "SOFTWARE\\EvdeFen\\RT\\");
            // Any registry error is swallowed, leaving licenseKey null.
            if (registryKey != null) licenseKey = (string)registryKey.GetValue("CDDNA");
        }
        catch (Exception) { }
      }

      if (!StringUtil.uu(licenseKey)) {
        StringBuilder masked =
          new StringBuilder(licenseKey);

        // Walks backwards from the last character, masking non-dash characters and skipping
        // dashes, until six are masked or the start is reached. For "ABCD-EFGH", H, G, F and E are
        // masked, the dash is skipped, then D and C are masked, giving "AB**-****". A key with six
        // or fewer non-dash characters is masked entirely.
        int position = licenseKey.Length - 1;
        int maskedCount = 0;
        while (position >= 0) {
          char current = licenseKey[position];
          if (current != '-') {
            masked[position] = '*';
            maskedCount++;
          }
          if (maskedCount >= 6) break;
          position--;
        }

        licenseKey = masked.ToString();
      }

      return licenseKey;
    }

    /// <summary>
    /// Returns false at once when uu(key) is true. Otherwise it returns true only when the key's
    /// hash is a known entry, the version is at most 1, and the application name matches one of the
    /// entry's patterns. Any exception, including one from a null application name, yields false.
    /// </summary>
    internal static bool IsLicenseValid(string key) {
      try {
        if(StringUtil.uu(key)) return false;
        // The SHA-512 of the bytes hc returns for the key, converted by uQ, is the lookup key into
        // oemEntries.
        string hash = StringUtil.uQ(
          System.Security.Cryptography.SHA512.Create().ComputeHash(
          StringUtil.hc(key)));
        if (!oemEntries.ContainsKey(hash)) return false;
        double version = 1;
        if (key.LastIndexOf("_") > -1) {
          int underscore = key.LastIndexOf("_");
          version = Convert.ToDouble(
            key.Substring(underscore + 2, (key.Length) - (underscore + 2)));
        }
        string [] patterns = StringUtil.W((string) oemEntries[hash], true, ",", true);
        // An entry that yields no patterns is treated as the single pattern "*". Its empty prefix
        // and suffix match every application name.
        if (patterns == null || patterns.Length == 0) patterns = new string[]{"*"};
        if (version <= 1) {
          System.Nullable<int>[] wildcardPositions =
            new System.Nullable<int>[patterns.Length];
          string applicationName =
            System.AppDomain.CurrentDomain.SetupInformation.ApplicationName;
          for (int index = 0; index < patterns.Length; index++) {
            string pattern = patterns[index];
            // Only the first '*' counts: the text before it must start the name and the text after
            // it must end it. "Report*.exe" matches "ReportTool.exe" through prefix "Report" and
            // suffix ".exe". A pattern without '*' needs an exact match.
            if (!wildcardPositions[index].HasValue) wildcardPositions[index] = pattern.IndexOf("*");
            if (wildcardPositions[index].Value > -1) {
              if (!applicationName.StartsWith(pattern.Substring(0, wildcardPositions[index].Value))) continue;
              if (!applicationName.EndsWith(pattern.Substring(wildcardPositions[index].Value + 1,
                  (pattern.Length) - (wildcardPositions[index].Value + 1)))) continue;
              return true;
            } else {
              if (applicationName.Equals(pattern)) return true;
            }
          }
        }
      } catch {}
      return false;
    }

    /// <summary>
    /// Checks a caller-supplied key against product 13, the same product number GetSerialNumber
    /// uses.
    /// </summary>
    internal static int GetLicenseStatus(string key) {
      int status = ValidateLicenseCode(13, key);
      return status;
    }
    internal static int ValidateLicenseCode(int product, string key) {
      // A null key goes through as null bytes and comes back as 18. Otherwise a NUL is appended
      // before the key is converted by zq.
      int status = VerifyLicenseBytes(product, (key != null) ? LicenseBase.zq(key + "\0") : null);
      return status;
    }
    /// <summary>
    /// Returns 0 only when O passes against the secondary key and then i passes with 'N'; i runs
    /// only after O returns 0. Any other value is the first failing code.
    /// </summary>
    internal static int VerifyLicenseBytes(int product, byte[] keyBytes) {
      // 18 is also the code ActivateWithKey and TryActivate start from when no key is supplied.
      if (keyBytes == null) return 18;
      byte[] secondaryKey =
        new byte[17];
      LoadSecondaryKey(secondaryKey);
      int result = LicenseBase.O(keyBytes, secondaryKey, product);
      if (result == 0) {
        result = LicenseBase.i(keyBytes, 'N');
      }
      return result;
    }

    /// <summary>
    /// Forwards straight to ActivateWithKey.
    /// </summary>
    internal static void RegisterLicense(int product, System.Type type, string key, bool unused, ref int daysLeft) {
      ActivateWithKey(product, type, key, ref daysLeft);
    }

    /// <summary>
    /// On success, records the holder and the days left taken from the key itself. On failure, it
    /// falls back to the installed license through FormatLicenseMessage, which throws when none is
    /// valid; otherwise the text obtained is cached while cachedLicense is still empty.
    /// </summary>
    internal static void ActivateWithKey(int product, System.Type type, string key, ref int daysLeft) {
      int status = 18;
      byte[] keyBytes = (key != null) ? LicenseBase.zq(key + "\0") : null;
      if (keyBytes != null) status = VerifyLicenseBytes(product, keyBytes);
      if (status == 0) {
        string holder = LicenseBase.n(key);
        licenseHolder = LicenseBase.x(holder);
        daysLeft = LicenseBase.F(keyBytes);
      } else {
        string message = null;
        // message sits in the licenseText slot, so it receives the installed license text. The
        // returned description is discarded.
        FormatLicenseMessage(product, type, ref status, ref message, true, false, ref daysLeft);
        if ("".Equals(cachedLicense)) {
          cachedLicense = message;
          licenseHolder = LicenseBase.x(cachedLicense);
        }
      }
    }

    /// <summary>
    /// Same verification as ActivateWithKey, without the installed-license fallback. Only a
    /// verified key changes licenseHolder.
    /// </summary>
    internal static bool TryActivate(int product, string key) {
      int status = 18;
      byte[] keyBytes = (key != null) ? LicenseBase.zq(key + "\0") : null;
      if (keyBytes != null) status = VerifyLicenseBytes(product, keyBytes);
      if (status == 0) {
        string holder = LicenseBase.n(key);
        licenseHolder = LicenseBase.x(holder);
        return true;
      } else {
        return false;
      }
    }

    /// <summary>
    /// Returns the installed license text, read through the message chain for product 13. The first
    /// bool slot is set to false, and the other arrays receive the trial flag and the status code.
    /// Null arrays are replaced with local one-element arrays so the writes succeed, but those
    /// values do not reach the caller. Exceptions from ComposeLicenseMessage propagate.
    /// </summary>
    internal static string GetSerialNumber(bool[] flags, bool[] trialFlags, int[] codes) {
      string serial;
      string message = null;
      int daysLeft;
      if (flags == null) flags = new bool[1];
      if (trialFlags == null) trialFlags = new bool[1];
      if (codes == null) codes = new int[1];

      serial = cachedLicense;
      if (serial == null || serial.Length == 0 || flags != null || trialFlags != null || codes != null) {
        daysLeft = -1;
        flags[0] = false;
        // Passing codes[0] by ref and trialFlags[0] as out writes straight into the arrays, even
        // if the call later throws.
        FormatLicenseMessageWithStatus(13, null, ref codes[0], ref message, true, false, ref daysLeft, out trialFlags[0]);
        serial = message;
      }

      return serial;
    }

    /// <summary>
    /// Returns the first existing license file from three places, in order: the folder named by an
    /// environment variable, a dot-folder under the user profile, then the directory of the
    /// executing assembly. Returns null if none of them exists.
    /// </summary>
    private static string FindLicenseFile() {
      string path = null;
      if (path == null) {
        string folder = Environment.GetEnvironmentVariable("EVDEFEN_LICENSE_PATH");
        if (!String.IsNullOrEmpty(folder)) {
          path = Path.Combine(folder, string.Concat("EvdeFen.ODBC.ActiveDirectory", ".lic"));
          if (!File.Exists(path)) {
            path = null;
          }
        }
      }
      if (path == null) {
        string profile = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
        path = Path.Combine(profile, String.Format(".evdefen/{0}", string.Concat("EvdeFen.ODBC.ActiveDirectory", ".lic")));
        if (!File.Exists(path)) {
          path = null;
        }
      }
      if (path == null) {
        // Converts the CodeBase URI to a local path and unescapes it before its directory is
        // taken.
        string codeBase = System.Reflection.Assembly.GetExecutingAssembly().CodeBase;
        string assemblyPath = svu.UnescapeDataString(new Uri(codeBase).LocalPath);
        path = Path.Combine(Path.GetDirectoryName(assemblyPath), string.Concat("EvdeFen.ODBC.ActiveDirectory", ".lic"));
        if (!File.Exists(path)) {
          path = null;
        }
      }

      String result = path;
      return result;
    }

    /// <summary>
    /// Loads one entry from the given subkey under HKEY_LOCAL_MACHINE, or from the matching section
    /// of a registry-export style file when filePath is set. Returns 6 if the entry or its default
    /// value is missing, 7 or 10 from checks on the decoded bytes, 8 if the node value is missing
    /// or the checks with decryptKey fail, and otherwise Q's result. licenseText and licenseBytes
    /// are written as soon as the default value is read, even when a later check fails.
    /// </summary>
    private static int ReadLicenseEntry(string keyPath, byte[] decryptKey, string filePath, ref string licenseText,
        ref byte[] licenseBytes) {
      byte[] valueBytes = null;
      Hashtable fileValues = null;
      byte[] nodeBytes =
        new byte[]{(byte) '*', (byte) 0, (byte) 0, (byte) 0, (byte) 0, (byte) 0,
        (byte) 0, (byte) 0, (byte) 0, (byte) 0, (byte) 0, (byte) 0, (byte) 0, (byte) 0
        , (byte) 0, (byte) 0, (byte) 0, (byte) 0, (byte) 0, (byte) 0};
      int result = 0;

      if (filePath != null) {
        fileValues = new Hashtable();
        string line;

        StreamReader reader = System.IO.File.OpenText(filePath);
        try
        {
            // Only this local copy gets the brackets. The registry lookup further down runs only
            // when no file was read, so it still sees the plain subkey path.
            keyPath = "[HKEY_LOCAL_MACHINE\\" + keyPath + "]";
            while ((line = reader.ReadLine()) != null)
            {
                if (line.Equals(keyPath)) break;
            }

            // Returning here still closes the reader, because the finally block runs.
            if (line == null) return 6;

            char[] quotes = new char[] { '"' };
            // Collects name=value pairs until the first empty line or end of file, with
            // surrounding quotes trimmed. A line without '=' makes Substring throw, and a repeated
            // name makes Hashtable.Add throw; neither is caught here.
            while ((line = reader.ReadLine()) != null)
            {
                if (line.Length == 0) break;
                int separator = line.IndexOf("=");
                string name = line.Substring(0, separator);
                string value = line.Substring(separator + 1);
                fileValues.Add(name.Trim(quotes),
                  value.Trim(quotes));
            }
        }
        finally
        {
            reader.Close();
        }

        // "@" is the default-value name in registry export files, matching the empty value name
        // read from the live registry below.
        if (!fileValues.ContainsKey("@")) return 6;
        licenseText = (string) fileValues["@"];
        licenseBytes = ByteConverter.j(licenseText + '\0');
      }
      else {
        Microsoft.Win32.RegistryKey registryKey =
          null;
        object defaultValue =
          null;

        try {
          registryKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(keyPath);
          if (null == registryKey) {
            return 6;
          }

          defaultValue = registryKey.GetValue("");
          if (defaultValue == null) return 6;
          licenseText = (string) defaultValue;
          licenseBytes = ByteConverter.j((string) defaultValue + '\0');
        } catch (System.Security.SecurityException securityError) {
          throw MessageFormatter.i("LicenseException", "Error reading registry: {0}", securityError.Message);
        } catch (Exception) {
          return 6;
        }
      }
      LicenseBase.l(licenseBytes, 0);
      // A zero first byte after l is reported as 7.
      if (licenseBytes[0] == 0) {
        return 7;
      }
      // Byte 5 steers the next steps. If k rejects it, the result is 10; otherwise O chooses
      // between a value name built from the node id E returns and the wildcard "*".
      if (!LicenseBase.k(licenseBytes[5])) {
        return 10;
      }
      else if (!LicenseBase.O(licenseBytes[5])) {
        nodeBytes =
          ByteConverter.j(LicenseBase.E());
      }
      else {
        nodeBytes = new byte[]{(byte) '*', (byte) 0, (byte) 0, (byte) 0, (byte) 0,
          (byte) 0, (byte) 0, (byte) 0, (byte) 0, (byte) 0, (byte) 0, (byte) 0
          , (byte) 0, (byte) 0, (byte) 0, (byte) 0, (byte) 0, (byte) 0, (byte) 0,
          (byte) 0};

      }
      try {
        // The value name is what t returns for the first eight node bytes, collapsed to "*" when
        // it starts with '*'.
        string valueName =
          LicenseBase.t(nodeBytes, 0, 8);
        if(valueName[0] == '*') {
          valueName = "*";
        }

        object value = null;
        if(fileValues != null) {
          value = fileValues[valueName];
        } else {
          // The subkey is opened again here to fetch the node value.
          value = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(keyPath).
            GetValue(valueName);
        }
        // A missing value, or any failure while reading it, is reported as 8.
        if (value == null) {
          return 8;
        }

        valueBytes = ByteConverter.j((string) value + '\0');
      } catch (Exception) {
        return 8;
      }

      // In the wildcard case, j receives null in place of node bytes.
      if (nodeBytes[0] == '*') {
        result = LicenseBase.j(licenseBytes, null, valueBytes, decryptKey);
      }
      else {
        result = LicenseBase.j(licenseBytes, nodeBytes, valueBytes, decryptKey);
      }
      // The 'N' check through P runs only after j returns 0. A nonzero result from either becomes
      // 8.
      if (result == 0) {
        result = LicenseBase.P(licenseBytes, 'N');
      }

      if (result != 0) {
        return 8;
      }

      return LicenseBase.Q(licenseBytes);
    }

    /// <summary>
    /// Accepts the base entry when bytes 6 and 7 hold two digits equal to version, for example '1'
    /// and '3' for product 13. Otherwise it reads the subkey named after the version and requires
    /// that entry to carry the same number. When D rejects byte 5 of the base entry, the base
    /// result is returned without a version check.
    /// </summary>
    private static int ReadVersionedLicense(string keyPath, byte[] decryptKey, int version, string filePath, ref string licenseText,
        ref byte[] licenseBytes) {

      int result = ReadLicenseEntry(keyPath, decryptKey, filePath, ref licenseText, ref licenseBytes);

      if (result != 0) return result;
      if (licenseBytes == null) return result;
      if (!LicenseBase.D(licenseBytes[5])) return result;
      if (version == 10 * (licenseBytes[6] - '0') + (licenseBytes[7] - '0')) {
        return 0;
      }

      int firstResult = result;

      // For version 13, the retry reads keyPath + "\13".
      keyPath = keyPath + "\\" + version;
      result = ReadLicenseEntry(keyPath, decryptKey, filePath, ref licenseText, ref licenseBytes);
      if (result != 0) {
        // A 5 from the retry falls back to firstResult, which is always 0 here because nonzero
        // base results have already been returned.
        if (result == 5) {
          return firstResult;
        }
        else {
          return result;
        }
      }

      // The subkey entry gets 10 if D rejects its byte 5, and 11 if its two digits differ from
      // version.
      if (!LicenseBase.D(licenseBytes[5])) return 10;
      if (version != 10 * (licenseBytes[6] - '0') + (licenseBytes[7] - '0')) {
        return 11;
      }

      return 0;
    }

    /// <summary>
    /// Each wrapper from here down supplies defaults and calls the next one: detailed true, then
    /// withConnectionLimit false, daysLeft starting at -1, and the isTrial and reserved outputs
    /// dropped.
    /// </summary>
    internal static string GetLicenseMessage(int product, System.Type type, ref int status) {
      string licenseText = null;
      string message = BuildLicenseMessage(product, type, ref status, ref licenseText, true);
      return message;
    }
    internal static string BuildLicenseMessage(int product, System.Type type, ref int status, ref string licenseText, bool detailed) {
      string message = BuildLicenseMessageDetailed(product, type, ref status, ref licenseText, detailed, false);
      return message;
    }

    internal static string BuildLicenseMessageDetailed(int product, System.Type type, ref int status, ref string licenseText,
        bool detailed, bool withConnectionLimit) {
      int daysLeft = -1;
      string message = FormatLicenseMessage(product, type, ref status, ref licenseText, detailed, withConnectionLimit, ref daysLeft);
      return message;
    }
    internal static string FormatLicenseMessage(int product, System.Type type, ref int status, ref string licenseText,
        bool detailed, bool withConnectionLimit, ref int daysLeft) {
      bool isTrial;
      string message = FormatLicenseMessageWithStatus(product, type, ref status, ref licenseText, detailed, withConnectionLimit, ref daysLeft, out isTrial);
      return message;
    }
    internal static string FormatLicenseMessageWithStatus(int product, System.Type type, ref int status, ref string licenseText,
        bool detailed, bool withConnectionLimit, ref int daysLeft, out bool isTrial) {
      bool reserved;
      string message = ComposeLicenseMessage(product, type, ref status, ref licenseText, detailed, withConnectionLimit, ref daysLeft, out isTrial, out reserved);
      return message;
    }

    /**
     * Reads the installed license from the registry or the license file and
     * describes it.  Throws a license exception when no valid license is found.
     */
    internal static string ComposeLicenseMessage(
      int product, System.Type type, ref int status, ref string licenseText, bool detailed, bool withConnectionLimit, ref int daysLeft,
      out bool isTrial, out bool reserved) {
      string message =  "";

      byte[] primaryKey =
        new byte[16];

      // The 16-byte primary key is the decryptKey for both reads below.
      LoadPrimaryKey(primaryKey);
      daysLeft = -1;
      reserved = false;

      byte[] licenseBytes = null;

      string licensePath = FindLicenseFile();
      // Both reads use the same subkey path. The file read runs only if the registry read failed
      // and a file was found, and its status replaces the registry status.
      status = ReadVersionedLicense("SOFTWARE\\EvdeFen\\RT\\CDDNA", primaryKey, product, null, ref licenseText, ref licenseBytes);
      if (0 != status && licensePath != null) {
        status = ReadVersionedLicense("SOFTWARE\\EvdeFen\\RT\\CDDNA", primaryKey, product, licensePath, ref licenseText, ref licenseBytes);
      }

      // The trial flag is set before any failure is thrown, so a caller that passed it as an array
      // element still sees it.
      if(licenseBytes != null && licenseBytes.Length > 5) {
        isTrial = LicenseBase.u(licenseBytes[5]);
      }
      else {
        isTrial = false;
      }

      if (status != 0) {
        // The status becomes a letter counted from 'A': 6 gives 'G', 8 gives 'I', 9 gives 'J'. The
        // arguments fill {0} product name, {1} web site, {2} mail address, {3} letter and {4} node
        // id.
        char code = (char) ((int) 'A' + status);
        string nodeId = LicenseBase.E();
        string productName = "EvdeFen ODBC Driver for Microsoft Active Directory";
        string website = "www.vendor.example";
        string supportEmail = "support@vendor.example";
        switch(status)
        {
        case 8:
            message += "This system contains a license for {0} that has been installed but not activated.  You must run setup in order to activate the license on this system [code: {3} nodeid: {4}].";
            break;
        case 9:
            message +=
              "This system contains a trial license for {0} that has expired.  Please visit {1} or email {2} for information on purchasing a license or extending your trial [code: {3} nodeid: {4}].";
            break;
        default:
            message +=
              "Could not find a valid license for using {0} on this system.  To obtain a trial license, please visit {1} or email {2} [code: {3} nodeid: {4}].";
            break;
        }
        throw MessageFormatter.i(
          "LicenseException:" + code,
          message, productName, website, supportEmail, code, nodeId);
      }

      // Characters 5 to 9 hold the edition code that GetEditionName reads, so licenseText must
      // have at least 10 characters or Substring throws. The "S1MAC" edition also requires
      // CheckWorkstationOs to return true.
      if(licenseText.Substring(5, 5).Equals("S1MAC")) {
        string osMessage;
        if(!CheckWorkstationOs(out osMessage)) {
          // Status 2 gives letter 'C'. A non-empty message from CheckWorkstationOs is thrown as a
          // plain Exception with {0} as the letter and {1} as the node id. Otherwise a license
          // exception about server systems is thrown.
          status = 2;
          char code = (char) ((int) 'A' + status);
          if(!string.IsNullOrEmpty(osMessage)) {
            message += osMessage;
            throw new Exception(String.Format(message, code, LicenseBase.E()));
          }
          throw MessageFormatter.i(
            "LicenseException:" + code,
            "This license can not be used in a Server Operating System [code: {1} nodeid: {2}]",
              "", code, LicenseBase.E());
        }
      }

      // daysLeft is set only after the license has passed every check above.
      daysLeft = LicenseBase.F(licenseBytes);
      // Not detailed gives a trial banner with days left, or the raw text. When detailed, Windows
      // CE gives null, withConnectionLimit gives a connection summary, and otherwise the result
      // comes from the text and the secondary key.
      if(!detailed) {
        if (LicenseBase.u(licenseBytes[5])) {
          return "EXPIRING TRIAL [" + daysLeft + " DAYS LEFT]";
        } else {
          return licenseText;
        }
      }
      else if (System.Environment.OSVersion.Platform == System.PlatformID.WinCE) {
        return null;
      }
      else if (withConnectionLimit) {
        // In this branch, status carries the connection count: 10 for a trial, 0 with the free
        // single-connection text, or the three digits at bytes 7 to 9 when byte 6 is 'N'.
        status = 0;
        if (LicenseBase.u(licenseBytes[5])) {
          status = 10;
          return "[30 DAY TRIAL VERSION - " + status + " CONNECTION LIMIT]";
        }
        else if (licenseBytes[6] != (byte) 'N') {
          return "[FREE SINGLE CONNECTION VERSION]";
        }
        else if (!(((int) licenseBytes[7] >= (int) '0') && (int) licenseBytes[7] <= '9')) {
          return "[FREE SINGLE CONNECTION VERSION]";
        }
        else if (!(((int) licenseBytes[8] >= (int) '0') && (int) licenseBytes[8] <= '9')) {
          return "[FREE SINGLE CONNECTION VERSION]";
        }
        else if (!(((int) licenseBytes[9] >= (int) '0') && (int) licenseBytes[9] <= '9')) {
          return "[FREE SINGLE CONNECTION VERSION]";
        }
        else {
          // Bytes 'N', '0', '2', '5' at positions 6 to 9 give 100*0 + 10*2 + 5 = 25.
          status = 100 * (licenseBytes[7] - '0') + 10 * (licenseBytes[8] - '0') + (licenseBytes[9] - '0');

          return licenseText;
        }
      }
      else {
        // Trial licenses, and those whose byte 5 G rejects, return null.
        if (LicenseBase.u(licenseBytes[5])) {
          return null;
        }
        else if (!LicenseBase.G(licenseBytes[5])) {
          return null;
        }

        byte[] secondaryKey =
          new byte[16];
        LoadSecondaryKey(secondaryKey);

        // The text is padded with spaces and a NUL and converted by ByteConverter.j. It is then
        // passed to zq with the 16-byte secondary key and this 129-byte buffer, and the result is
        // what t returns for the buffer with 0 and 128.
        byte[] encrypted = new byte[129];
        String padded = licenseText + @"                                           " + '\0';
        LicenseBase.zq(encrypted, ByteConverter.j(padded), secondaryKey);

        return LicenseBase.t(encrypted, 0, 128);
      }

    }
    /// <summary>
    /// Maps the five-character edition code inside a license string to a readable description.
    /// Returns "Unknown license" for a null or short string or an unlisted code. The code is read
    /// at offset 5, unless characters 6 and 7 are "SU" or "ZU", in which case it is read at offset
    /// 11.
    /// </summary>
    internal static string GetEditionName(string license) { 
      int offset = 5;
      int length = 5;

      if (!string.IsNullOrEmpty(license) && license.Length > offset + length) {
        // A flat list of pairs: each even index is a code and the next index is its description.
        // The scan stops at the first matching code.
        string[] editions = {
          "ANXRF", "SINGLE DEVELOPER SUBSCRIPTION - ROYALTY-FREE LICENSE",
          "FNXRF", "SINGLE DEVELOPER SUBSCRIPTION - ROYALTY-FREE LICENSE",
          "CNXRF", "SINGLE DEVELOPER SUBSCRIPTION - ROYALTY-FREE LICENSE",
          "AYSTD",  "SINGLE DEVELOPER SUBSCRIPTION - INTERNAL DISTRIBUTION",
          "APSTD",  "SINGLE DEVELOPER - INTERNAL DISTRIBUTION",
          "AYPRO",  "SINGLE DEVELOPER SUBSCRIPTION - ROYALTY FREE",
          "AYENT",  "CLOUD SUBSCRIPTION - ENTERPRISE EDITION",
          "SPENT",  "SINGLE MACHINE - ENTERPRISE EDITION",
          "SPPRO",  "SINGLE MACHINE - PROFESSIONAL EDITION",
          "SPSTD",  "SINGLE MACHINE - STANDARD EDITION",
          "SU001",  "1 USER LICENSE",
          "SU005",  "5 USER LICENSE",
          "SU010",  "10 USER LICENSE",
          "SU025",  "25 USER LICENSE",
          "SU050",  "50 USER LICENSE",
          "SU100",  "100 USER LICENSE",
          "SU999",  "UNLIMITED USER LICENSE",
          "SPSTR",  "SINGLE MACHINE - STARTER EDITION",
          "SYSTR",  "SINGLE MACHINE SUBSCRIPTION - STARTER EDITION",
          "AYSTR",  "CLOUD SUBSCRIPTION - STARTER EDITION",
          "SYBAS",  "SINGLE MACHINE SUBSCRIPTION - BASIC EDITION",
          "SYENT",  "SINGLE MACHINE SUBSCRIPTION - ENTERPRISE EDITION",
          "SYFRE",  "FREE SINGLE MACHINE LICENSE",
          "SYPRO",  "SINGLE MACHINE SUBSCRIPTION - PROFESSIONAL EDITION",
          "SYSRV",  "SINGLE SERVER SUBSCRIPTION",
          "AYSRV",  "SINGLE SERVER CLOUD SUBSCRIPTION",
          "S1SRV",  "SINGLE SERVER LICENSE",
          "SYSTD",  "SINGLE MACHINE SUBSCRIPTION - STANDARD EDITION",
          "SYCOM",  "SINGLE MACHINE SUBSCRIPTION - COMMUNITY EDITION",
          "UESUB",  "ENTERPRISE SUBSCRIPTION - SINGLE USER",
          "UPSUB",  "PROFESSIONAL SUBSCRIPTION - SINGLE USER",
          "VNXRF",  "ROYALTY-FREE LICENSE - PERPETUAL RUNTIME",
          "DNXRF",  "SINGLE DEVELOPER SUBSCRIPTION - ROYALTY-FREE LICENSE",
          "ARF4D",  "FOUR DEVELOPER SUBSCRIPTION - ROYALTY-FREE LICENSE",
          "DRF4D",  "FOUR DEVELOPER SUBSCRIPTION - ROYALTY-FREE LICENSE",
          "SYE01",  "SINGLE MACHINE SUBSCRIPTION - ENTERPRISE EDITION (10 CONNECTIONS)",
          "SYE02",  "SINGLE MACHINE SUBSCRIPTION - ENTERPRISE EDITION (20 CONNECTIONS)",
          "SYE05",  "SINGLE MACHINE SUBSCRIPTION - ENTERPRISE EDITION (50 CONNECTIONS)",
          "AYE01",  "CLOUD SUBSCRIPTION - ENTERPRISE EDITION (10 CONNECTIONS)",
          "AYE02",  "CLOUD SUBSCRIPTION - ENTERPRISE EDITION (20 CONNECTIONS)",
          "AYE05",  "CLOUD SUBSCRIPTION - ENTERPRISE EDITION (50 CONNECTIONS)",
          "AYPRF",  "CLOUD SUBSCRIPTION - PROFESSIONAL EDITION",
          "AYSTA",  "CLOUD SUBSCRIPTION - STANDARD EDITION",
          "DDBVR",  "SINGLE DEVELOPER LICENSE - DBEAVER - ONE YEAR",
          "M1SRV",  "CLOUD LICENSE",
          "MYAPT",  "FREE 1 PORT SUBSCRIPTION",
          "MYENT",  "CLOUD SUBSCRIPTION - ENTERPRISE EDITION",
          "MYPRO",  "CLOUD SUBSCRIPTION - PROFESSIONAL EDITION",
          "MYPRT",  "FREE 1 AS2 PORT SUBSCRIPTION",
          "SC001",  "1 CONNECTION LICENSE",
          "SC002",  "2 CONNECTION LICENSE",
          "SC005",  "5 CONNECTION LICENSE",
          "SC010",  "10 CONNECTION LICENSE",
          "SC025",  "25 CONNECTION LICENSE",
          "SC050",  "50 CONNECTION LICENSE",
          "SC100",  "100 CONNECTION LICENSE",
          "SC999",  "UNLIMITED CONNECTION LICENSE",
          "SFREE",  "FREE SINGLE MACHINE LICENSE",
          "SH001",  "1 HOST LICENSE",
          "SH002",  "2 HOST LICENSE",
          "SH005",  "5 HOST LICENSE",
          "SH010",  "10 HOST LICENSE",
          "SH025",  "25 HOST LICENSE",
          "SH050",  "50 HOST LICENSE",
          "SH100",  "100 HOST LICENSE",
          "SH999",  "UNLIMITED HOST LICENSE",
          "SM002",  "2 MACHINE LICENSE",
          "SM005",  "5 MACHINE LICENSE",
          "SM010",  "10 MACHINE LICENSE",
          "SM025",  "25 MACHINE LICENSE",
          "SM050",  "50 MACHINE LICENSE",
          "SM100",  "100 MACHINE LICENSE",
          "SM250",  "250 MACHINE LICENSE",
          "SM500",  "500 MACHINE LICENSE",
          "SM999",  "1000 MACHINE LICENSE",
          "EM002",  "2 MACHINE LICENSE",
          "EM005",  "5 MACHINE LICENSE",
          "EM010",  "10 MACHINE LICENSE",
          "EM025",  "25 MACHINE LICENSE",
          "EM050",  "50 MACHINE LICENSE",
          "EM100",  "100 MACHINE LICENSE",
          "EM250",  "250 MACHINE LICENSE",
          "EM500",  "500 MACHINE LICENSE",
          "EM999",  "1000 MACHINE LICENSE",
          "SN001",  "SINGLE SERVER LICENSE - 1 CONNECTION",
          "SN005",  "SINGLE SERVER LICENSE - 5 CONNECTIONS",
          "SN010",  "SINGLE SERVER LICENSE - 10 CONNECTIONS",
          "SN025",  "SINGLE SERVER LICENSE - 25 CONNECTIONS",
          "SN050",  "SINGLE SERVER LICENSE - 50 CONNECTIONS",
          "SN100",  "SINGLE SERVER LICENSE - 100 CONNECTIONS",
          "SN999",  "SINGLE SERVER LICENSE - UNLIMITED CONNECTIONS",
          "EN001",  "SINGLE SERVER LICENSE - 1 CONNECTION",
          "EN005",  "SINGLE SERVER LICENSE - 5 CONNECTIONS",
          "EN010",  "SINGLE SERVER LICENSE - 10 CONNECTIONS",
          "EN025",  "SINGLE SERVER LICENSE - 25 CONNECTIONS",
          "EN050",  "SINGLE SERVER LICENSE - 50 CONNECTIONS",
          "EN100",  "SINGLE SERVER LICENSE - 100 CONNECTIONS",
          "EN999",  "SINGLE SERVER LICENSE - UNLIMITED CONNECTIONS",
          "SP001",  "1 PORT LICENSE",
          "SP002",  "2 PORT LICENSE",
          "SP005",  "5 PORT LICENSE",
          "SP010",  "10 PORT LICENSE",
          "SP025",  "25 PORT LICENSE",
          "SP050",  "50 PORT LICENSE",
          "SP100",  "100 PORT LICENSE",
          "SP999",  "UNLIMITED PORT LICENSE",
          "SY001",  "1 CONNECTION SUBSCRIPTION",
          "SY002",  "2 CONNECTION SUBSCRIPTION",
          "SY005",  "5 CONNECTION SUBSCRIPTION",
          "SY010",  "10 CONNECTION SUBSCRIPTION",
          "SY025",  "25 CONNECTION SUBSCRIPTION",
          "SY050",  "50 CONNECTION SUBSCRIPTION",
          "SY100",  "100 CONNECTION SUBSCRIPTION",
          "SY999",  "UNLIMITED CONNECTION SUBSCRIPTION",
          "SYLSR",  "SINGLE MACHINE SUBSCRIPTION - LEGACY STARTER EDITION",
          "SYLSD",  "SINGLE MACHINE SUBSCRIPTION - LEGACY STANDARD EDITION",
          "AYLSR",  "CLOUD SUBSCRIPTION - LEGACY STARTER EDITION",
          "AYLSD",  "CLOUD SUBSCRIPTION - LEGACY STANDARD EDITION",
          "SPLSR",  "SINGLE MACHINE - LEGACY STARTER EDITION",
          "SPLSD",  "SINGLE MACHINE - LEGACY STANDARD EDITION",
          "MYFRE",  "FREE SINGLE SERVER SUBSCRIPTION (CORE EDITION)",
          "MCFRE",  "FREE SINGLE SERVER LICENSE (CORE EDITION)",
          "MTAPT",  "FREE 1 PORT LICENSE (MFT EDITION)",
          "SY1SV",  "SINGLE SERVER SUBSCRIPTION (CORE ENTERPRISE EDITION)",
          "AY1SV",  "SINGLE SERVER CLOUD SUBSCRIPTION (CORE ENTERPRISE EDITION)",
          "PY4CP",  "4 CPU SUBSCRIPTION (CORE ENTERPRISE EDITION)",
          "SC1SV",  "SINGLE SERVER LICENSE (CORE ENTERPRISE EDITION)",
          "AC1SV",  "SINGLE SERVER CLOUD LICENSE (CORE ENTERPRISE EDITION)",
          "ST001",  "1 CONNECTION LICENSE (MFT EDITION)",
          "ST010",  "10 CONNECTION LICENSE (MFT EDITION)",
          "ST999",  "UNLIMITED CONNECTION LICENSE (MFT EDITION)",
          "AT001",  "1 CONNECTION CLOUD LICENSE (MFT EDITION)",
          "AT010",  "10 CONNECTION CLOUD LICENSE (MFT EDITION)",
          "AT999",  "UNLIMITED CONNECTION CLOUD LICENSE (MFT EDITION)",
          "SE001",  "1 CONNECTION LICENSE (EDI EDITION)",
          "SE010",  "10 CONNECTION LICENSE (EDI EDITION)",
          "SE999",  "UNLIMITED CONNECTION LICENSE (EDI EDITION)",
          "AE001",  "1 CONNECTION CLOUD LICENSE (EDI EDITION)",
          "AE010",  "10 CONNECTION CLOUD LICENSE (EDI EDITION)",
          "AE999",  "UNLIMITED CONNECTION CLOUD LICENSE (EDI EDITION)",
          "SA001",  "1 CONNECTION LICENSE (ENTERPRISE EDITION)",
          "SA010",  "10 CONNECTION LICENSE (ENTERPRISE EDITION)",
          "SA025",  "25 CONNECTION LICENSE (ENTERPRISE EDITION)",
          "SA100",  "100 CONNECTION LICENSE (ENTERPRISE EDITION)",
          "SA999",  "UNLIMITED CONNECTION LICENSE (ENTERPRISE EDITION)",
          "AA001",  "1 CONNECTION CLOUD LICENSE (ENTERPRISE EDITION)",
          "AA010",  "10 CONNECTION CLOUD LICENSE (ENTERPRISE EDITION)",
          "AA999",  "UNLIMITED CONNECTION CLOUD LICENSE (ENTERPRISE EDITION)",
          "A1110",  "PREMIUM SUPPORT - SINGLE DEVELOPER",
          "A1SUB",  "SUBSCRIPTION LICENSE - SINGLE DEVELOPER",
          "A1TPR",  "SINGLE TRADING PARTNER ROYALTY-FREE LICENSE",
          "AENTP",  "ENTERPRISE LICENSE",
          "AINDI",  "INDIE LICENSE",
          "ARFSG",  "SINGLE GATEWAY - ROYALTY-FREE",
          "ASITE",  "SITE LICENSE",
          "ATEAM",  "TEAM LICENSE",
          "ASRRF",  "ROYALTY-FREE LICENSE - SERVER DEPLOYMENT",
          "AY001",  "1 CONNECTION CLOUD SUBSCRIPTION",
          "AY002",  "2 CONNECTION CLOUD SUBSCRIPTION",
          "AY005",  "5 CONNECTION CLOUD SUBSCRIPTION",
          "AY010",  "10 CONNECTION CLOUD SUBSCRIPTION",
          "AY025",  "25 CONNECTION CLOUD SUBSCRIPTION",
          "AY050",  "50 CONNECTION CLOUD SUBSCRIPTION",
          "AY100",  "100 CONNECTION CLOUD SUBSCRIPTION",
          "AY999",  "UNLIMITED CONNECTION CLOUD SUBSCRIPTION",
          "B1CPU",  "SINGLE CPU SERVER LICENSE (*)",
          "B2CPU",  "TWO CPU SERVER LICENSE (*)",
          "B4CPU",  "FOUR CPU SERVER LICENSE (*)",
          "B8CPU",  "EIGHT CPU SERVER LICENSE (*)",
          "BXCPU",  "SINGLE SERVER LICENSE (UNLIMITED CPUs) (*)",
          "C0000",  "SINGLE COMPONENT LICENSE",
          "F0000",  "SINGLE COMPONENT LICENSE",
          "P1CPU",  "SINGLE CPU SERVER LICENSE",
          "P1DEV",  "SINGLE DEVELOPER LICENSE - NO DEPLOYMENT",
          "P1MAC",  "SINGLE WORKSTATION LICENSE",
          "P1TPR",  "SINGLE TRADING PARTNER LICENSE",
          "P2CPU",  "TWO CPU SERVER LICENSE",
          "P2STD",  "BIZTALK STANDARD LICENSE",
          "P4CPU",  "FOUR CPU SERVER LICENSE",
          "P8CPU",  "EIGHT CPU SERVER LICENSE",
          "PSTRT",  "STARTER PACK LICENSE",
          "S1CPU",  "SINGLE CPU LICENSE",
          "S1DEV",  "SINGLE DEVELOPER LICENSE - NO DEPLOYMENT",
          "S1DSK",  "SINGLE DEVELOPER NO DEPLOYMENT - DESKTOP LICENSE",
          "S1NTR",  "SINGLE DEVELOPER LICENSE - INTERNAL DEPLOYMENT ONLY",
          "S1MAC",  "SINGLE MACHINE LICENSE",
          "S1MER",  "SINGLE MERCHANT LICENSE",
          "S1PER",  "PERSONAL LICENSE",
          "S1SRG",  "SINGLE GATEWAY - SINGLE SERVER",
          "S1SUB",  "SINGLE SERVER LICENSE - UNLIMITED CONNECTIONS",
          "E1SUB",  "SINGLE SERVER LICENSE - UNLIMITED CONNECTIONS",
          "S2SRV",  "2 SERVER LICENSE",
          "SR001",  "1 USER LICENSE WITH REMOTE ACCESS",
          "SR005",  "5 USER LICENSE WITH REMOTE ACCESS",
          "SR010",  "10 USER LICENSE WITH REMOTE ACCESS",
          "SR025",  "25 USER LICENSE WITH REMOTE ACCESS",
          "SR050",  "50 USER LICENSE WITH REMOTE ACCESS",
          "SR100",  "100 USER LICENSE WITH REMOTE ACCESS",
          "SR999",  "UNLIMITED USER LICENSE WITH REMOTE ACCESS",
          "E1DEV",  "SINGLE DEVELOPER LICENSE - NO DEPLOYMENT",
          "E1NTR",  "SINGLE DEVELOPER LICENSE - INTERNAL DEPLOYMENT ONLY",
          "E1SRV",  "SINGLE SERVER LICENSE",
          "E1DSK",  "SINGLE DEVELOPER NO DEPLOYMENT - DESKTOP LICENSE;",
          "E1MAC",  "SINGLE MACHINE LICENSE",
          "EM010",  "10 MACHINE LICENSE",
          "T1DEV",  "SINGLE DEVELOPER LICENSE - NO DEPLOYMENT",
          "T1NTR",  "SINGLE DEVELOPER LICENSE - INTERNAL DEPLOYMENT ONLY",
          "T1SRV",  "SINGLE SERVER LICENSE",
          "T1DSK",  "SINGLE DEVELOPER NO DEPLOYMENT - DESKTOP LICENSE;",
          "T1MAC",  "SINGLE MACHINE LICENSE",
          "G1DEV",  "SINGLE DEVELOPER LICENSE - NO DEPLOYMENT",
          "G1NTR",  "SINGLE DEVELOPER LICENSE - INTERNAL DEPLOYMENT ONLY",
          "G1SRV",  "SINGLE SERVER LICENSE",
          "G1DSK",  "SINGLE DEVELOPER NO DEPLOYMENT - DESKTOP LICENSE;",
          "G1MAC",  "SINGLE MACHINE LICENSE",
          "S1DWK",  "SINGLE DEVELOPMENT WORKSTATION",
          "E1DWK",  "SINGLE DEVELOPMENT WORKSTATION",
          "T0000",  "SINGLE PROTOCOL LICENSE",
          "G0000",  "SINGLE PROTOCOL LICENSE",
          "Y0000",  "ONE YEAR SUBSCRIPTION",
          "A1NTR",  "SINGLE DEVELOPER LICENSE - INTERNAL DEPLOYMENT ONLY",
          "F1NTR",  "SINGLE DEVELOPER LICENSE - INTERNAL DEPLOYMENT ONLY",
          "C1NTR",  "SINGLE DEVELOPER LICENSE - INTERNAL DEPLOYMENT ONLY",
          "D1NTR",  "SINGLE DEVELOPER LICENSE - INTERNAL DEPLOYMENT ONLY",
          "SSDEV",  "SSIS DEVELOPMENT LICENSE",
          "DYSTD",  "SINGLE SERVER SUBSCRIPTION" };

        // For a license whose characters 6 and 7 are "SU", the code comes from characters 11 to 15
        // instead of 5 to 9.
        if(license.Length > 6 &&
            ((license[6] == 'S' || license[6] == 'Z') && license[7] == 'U')) {
          offset = 11;
        }

        string code = license.Substring(offset, length);
        byte[] codeBytes =
          ByteConverter.j(code + '\0');
        // The extracted code and each candidate both go through l before Ek compares them, so both
        // sides are in the same form.
        LicenseBase.l(codeBytes, 0);
        for (int index = 0; index < editions.Length; index += 2) {
          byte[] candidate =
            ByteConverter.j(editions[index] + '\0');
          LicenseBase.l(candidate, 0);
          if (StringUtil.Ek(candidate, codeBytes))
            return editions[index + 1];
        }
      }
      return "Unknown license";
    }

    private static bool IsBlockedSerial(string serial) {
      bool blocked = false;
      return blocked;
    }
    /// <summary>
    /// Decrypts one entry with CryptoHelper, using the text form of EntryKey. Any failure yields an
    /// empty string, which IsLicenseValid then receives as that entry's pattern list.
    /// </summary>
    private static string DecryptEntry(string entry) {
      try {
        return StringUtil.hQ(CryptoHelper.DecryptToBytes(StringUtil.hQ(EntryKey), entry));
      }
      catch {
        return "";
      }
    }

  }

}
