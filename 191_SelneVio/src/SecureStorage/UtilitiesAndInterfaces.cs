/*
 * Support code for storage: strings sealed with Windows DPAPI and stored as Base64, a formatter
 * that renders one captured timestamp in several ways, message localization feeding
 * LocalizedException, and small parsing helpers, plus interface contracts for settings nodes,
 * document stores, file access, queries, logging and localization. Error creation runs
 * MessageFormatter.CreateError into CreateErrorWithCause, which calls Localize and then FormatArgs
 * before building the LocalizedException. ValueHelpers provides the null checks and stack traces
 * they use. Every public DateFormatter entry point ends in FormatWith. ValueHelpers.ParseDouble
 * reports bad input with NumberParseException.
 */
using System;
using System.IO;
using System.Web;
using System.Text;
using System.Threading;
using System.Data.Common;
using System.Timers;
using System.Security.Cryptography.X509Certificates;

namespace SecureStorage {
  internal class DataProtector {
    /// <summary>
    /// Encodes value and entropy as UTF-8, seals them with DPAPI under the chosen scope and returns
    /// Base64. LocalMachine output can be unsealed by any account on the same machine, CurrentUser
    /// output only by the same user. Any failure, including a null value or entropy, is rethrown as
    /// a plain Exception that carries only the original message text, not the original exception
    /// object.
    /// </summary>
    public static string Protect(string value, string entropy, bool machineScope) {
        try {
          byte[] valueBytes = System.Text.Encoding.UTF8.GetBytes(value);
          byte[] entropyBytes = System.Text.Encoding.UTF8.GetBytes(entropy);
          byte[] protectedBytes = System.Security.Cryptography.ProtectedData.Protect(valueBytes, entropyBytes, machineScope ? System.Security.Cryptography.DataProtectionScope.LocalMachine : System.Security.Cryptography.DataProtectionScope.CurrentUser);
          return System.Convert.ToBase64String(protectedBytes);
        } catch (Exception ex) {
          throw new Exception("Unable to encrypt value: " + ex.Message);
        }
    }

    /// <summary>
    /// Reverses Protect: Base64-decodes, then unseals with DPAPI. Entropy and scope must match
    /// those given to Protect; text protected with entropy "k" fails here with entropy "j". Invalid
    /// Base64, a wrong entropy, scope or user all end in the same wrapped Exception.
    /// </summary>
    public static string Unprotect(string value, string entropy, bool machineScope) {
        try {
          byte[] protectedBytes = System.Convert.FromBase64String(value);
          byte[] entropyBytes = System.Text.Encoding.UTF8.GetBytes(entropy);
          byte[] plainBytes = System.Security.Cryptography.ProtectedData.Unprotect(protectedBytes, entropyBytes, machineScope ? System.Security.Cryptography.DataProtectionScope.LocalMachine : System.Security.Cryptography.DataProtectionScope.CurrentUser);
          return System.Text.Encoding.UTF8.GetString(plainBytes);
        } catch (Exception ex) {
          throw new Exception("Unable to encrypt value: " + ex.Message);
        }
    }
  }

  internal class SharedState {
    private static AliasRegistry registry = new AliasRegistry();
  }

  internal class StaticHelpers {
    /// <summary>
    /// Private constructor, so code outside the class cannot create instances.
    /// </summary>
    private StaticHelpers() { }

  }

  internal class CapacityCache<TKey, TValue> {
    private int capacity;
    private BoundedList<TKey> keys;
    private BoundedList<TValue> values;

    public CapacityCache() : this(20) {

    }

    /// <summary>
    /// Stores the capacity and creates two BoundedList instances of that same size, one for keys
    /// and one for values. The parameterless constructor passes 20.
    /// </summary>
    public CapacityCache(int size) {
      capacity = size;
      keys = new BoundedList<TKey>(size);
      values = new BoundedList<TValue>(size);
    }
  }

  internal class Utf8Decoder {
    private byte[] buffer;
    private int position;
    private string encodingName = "utf-8";
    private bool complete = false;

    public Utf8Decoder() {
      buffer = new byte[256];
      position = -1;
    }

    public static byte[] EmptyBytes = new byte[] {};

    private static byte leadByteMask = 0xC0;
    private static byte[] leadByteMasks = new byte[] {0xC0, 0xE0, 0xF0, 0xF8, 0xFC};
  }

  internal class DateFormatter {
    /// <summary>
    /// Captured once at construction from the local clock, so every format call on an instance
    /// renders this same moment.
    /// </summary>
    private DateTime timestamp;

    public DateFormatter() {
      timestamp = DateTime.Now;
    }

    /// <summary>
    /// Local-time path, the same as FormatWith(format, false, null).
    /// </summary>
    public string FormatDefault(string format) {
      string result = Format(format, false);
      return result;
    }

    /// <summary>
    /// A null or empty format falls back to defaultFormat. The cases are then checked in order:
    /// "file", then the UTC cases, then local time with or without a culture. The case tests use
    /// ToLower, which follows the current culture.
    /// </summary>
    public string FormatWith(string format, bool universal, System.Globalization.CultureInfo culture) {
      string result;
      bool flag = !ValueHelpers.IsNullOrEmpty(format);

      if (!flag) {
        format = defaultFormat;
      }

      // "file" in any letter case returns the UTC Windows file time as a decimal string: the count
      // of 100-nanosecond intervals since the file-time epoch.
      flag = !format.ToLower().Equals("file");

      if (!flag) {
        result = ValueHelpers.LongToString(timestamp.ToUniversalTime().ToFileTimeUtc());
      } else {
        // UTC branch: taken for "r" in any case, for lowercase "u" only, or when universal is
        // true. For example, "R" converts to UTC first, while "U" with universal false goes on to
        // the local branches.
        flag = !format.ToLower().Equals("r") && !format.Equals("u") && !universal;

        if (!flag) {
          result = timestamp.ToUniversalTime().ToString(format);
        } else {
          // Local branch: a given culture controls month names and separators, and with null the
          // current thread culture is used.
          flag = culture == null;

          if (!flag) {
            result = timestamp.ToString(format, culture);
          } else {
            result = timestamp.ToString(format);
          }
        }
      }

      return result;
    }

    public string Format(string format, bool universal) {
      // Passes a null culture, so callers who only choose between UTC and local time need not
      // supply one.
      string result = FormatWith(format, universal, null);
      return result;
    }

    public override string ToString() {
      // Renders the default pattern in local time, ending in the offset, for example +02:00.
      string result = FormatDefault(defaultFormat);
      return result;
    }

    /// <summary>
    /// The quoted 'T' is written literally, and zzz writes the signed UTC offset as hours and
    /// minutes.
    /// </summary>
    private static string defaultFormat = "yyyy-MM-dd'T'HH:mm:ss zzz";

    /// <summary>
    /// Exact-parse patterns: RFC-style forms that start with a day name, forms with a literal 'T',
    /// and numeric forms in month/day or year/month order with slashes or dashes.
    /// </summary>
    protected internal static String[] ParseFormats = {"ddd, dd MMM yyyy HH:mm:ss.fffffff zzzz", "ddd, dd MMM yyyy HH:mm:ss.ffffff zzzz", "ddd, dd MMM yyyy HH:mm:ss.fffff zzzz", "ddd, dd MMM yyyy HH:mm:ss.ffff zzzz", "ddd, dd MMM yyyy HH:mm:ss.fff zzzz", "ddd, dd MMM yyyy HH:mm:ss.ff zzzz", "ddd, dd MMM yyyy HH:mm:ss.f zzzz", "ddd, dd MMM yyyy HH:mm:ss.f zzz", "ddd, dd MMM yyyy HH:mm:ss.f zz", "ddd, dd MMM yyyy HH:mm:ss zzzz", "ddd, dd MMM yyyy HH:mm:ss zzz", "ddd, dd MMM yyyy HH:mm:ss zz", "ddd, dd MMM yy HH:mm:ss.fffffff zzzz", "ddd, dd MMM yy HH:mm:ss.ffffff zzzz", "ddd, dd MMM yy HH:mm:ss.fffff zzzz", "ddd, dd MMM yy HH:mm:ss.ffff zzzz", "ddd, dd MMM yy HH:mm:ss.fff zzzz", "ddd, dd MMM yy HH:mm:ss.fff zzz", "ddd, dd MMM yy HH:mm:ss.fff zz", "ddd, dd MMM yy HH:mm:ss.ff zzzz", "ddd, dd MMM yy HH:mm:ss.f zzzz", "ddd, dd MMM yy HH:mm:ss zzzz", "ddd, dd MMM yy HH:mm:ss zzz", "ddd, dd MMM yy HH:mm:ss zz", "ddd, d MMM yyyy HH:mm:ss.fffffff zzzz", "ddd, d MMM yyyy HH:mm:ss.ffffff zzzz", "ddd, d MMM yyyy HH:mm:ss.fffff zzzz", "ddd, d MMM yyyy HH:mm:ss.ffff zzzz", "ddd, d MMM yyyy HH:mm:ss.fff zzzz", "ddd, d MMM yyyy HH:mm:ss.fff zzz", "ddd, d MMM yyyy HH:mm:ss.fff zz", "ddd, d MMM yyyy HH:mm:ss.ff zzzz", "ddd, d MMM yyyy HH:mm:ss.f zzzz", "ddd, d MMM yyyy HH:mm:ss zzzz", "ddd, d MMM yyyy HH:mm:ss zzz", "ddd, d MMM yyyy HH:mm:ss zz", "ddd, d MMM yy HH:mm:ss.fffffff zzzz", "ddd, d MMM yy HH:mm:ss.ffffff zzzz", "ddd, d MMM yy HH:mm:ss.fffff zzzz", "ddd, d MMM yy HH:mm:ss.ffff zzzz", "ddd, d MMM yy HH:mm:ss.fff zzzz", "ddd, d MMM yy HH:mm:ss.fff zzz", "ddd, d MMM yy HH:mm:ss.fff zz", "ddd, d MMM yy HH:mm:ss.ff zzzz", "ddd, d MMM yy HH:mm:ss.f zzzz", "ddd, d MMM yy HH:mm:ss zzzz", "ddd, d MMM yy HH:mm:ss zzz", "ddd, d MMM yy HH:mm:ss zz", "ddd dd MMM yyyy HH:mm:ss zzzz", "ddd dd MMM yyyy HH:mm:ss zzz", "ddd dd MMM yyyy HH:mm:ss zz", "ddd dd MMM yyyy HH:mm:ss z", "ddd dd MMM yyyy HH:mm:ss", "ddd, dd MMM yy HH:mm zzzz", "ddd, dd MMM yy HH:mm zzz", "ddd, dd MMM yy HH:mm zz", "ddd, dd MMM yy HH:mm z", "ddd, dd MMM yy HH:mm:ss zzzz", "ddd, dd MMM yy HH:mm:ss zzz", "ddd, dd MMM yy HH:mm:ss zz", "ddd, dd MMM yy HH:mm:ss z", "ddd, dd MMM yyyy HH:mm:ss zzzz", "ddd, dd MMM yyyy HH:mm:ss zzz", "ddd, dd MMM yyyy HH:mm:ss zz", "ddd, dd MMM yyyy HH:mm:ss z", "ddd, dd MMM yy HH:mm:ss zzz", "ddd, dd MMM yy HH:mm:ss zz", "ddd, dd MMM yy HH:mm:ss z", "ddd, dd MMM yy HH:mm:ss", "ddd, MMM dd yy HH:mm:ss zzz", "ddd, MMM dd yy HH:mm:ss zz", "ddd, MMM dd yy HH:mm:ss z", "ddd, MMM dd yy HH:mm:ss", "dd MMM yyyy HH:mm:ss zzzz", "dd MMM yyyy HH:mm:ss zzz", "dd MMM yyyy HH:mm:ss zz", "dd MMM yyyy HH:mm:ss z", "dd MMM yyyy HH:mm zzzz", "dd MMM yyyy HH:mm zzz", "dd MMM yyyy HH:mm zz", "dd MMM yyyy HH:mm z", "dd MMM yy HH:mm:ss zzz", "dd MMM yy HH:mm:ss zz", "dd MMM yy HH:mm:ss z", "dd MMM yy HH:mm zzzz", "dd MMM yy HH:mm zzz", "dd MMM yy HH:mm zz", "dd MMM yy HH:mm z", "yyyy-MM-dd'T'HH:mm:ss zzzz", "yyyy-MM-dd'T'HH:mm:ss zzz", "yyyy-MM-dd'T'HH:mm:ss zz", "yyyy-MM-dd'T'HH:mm:ss z", "yyyy-MM-dd'T'HH:mm:ss'Z'", "yyyy-MM-dd'T'HH:mm:sszzzz", "yyyy-MM-dd'T'HH:mm:sszzz", "yyyy-MM-dd'T'HH:mm:sszz", "yyyy-MM-dd'T'HH:mm:ssz", "yyyy-MM-dd'T'HH:mm:ss.fffzzzz", "yyyy-MM-dd'T'HH:mm:ss.fffzzz", "yyyy-MM-dd'T'HH:mm:ss.fffzz", "yyyy-MM-dd'T'HH:mm:ss.fffz", "yyyy-MM-dd'T'HH:mm:ss.fff'Z'", "yyyy-MM-dd'T'HH:mm:ss.fff", "yyyy-MM-dd'T'HH:mm:ss", "yyyy-MM-dd'T'HHmmss.fffzzzz", "yyyy-MM-dd'T'HHmmss.fffzzz", "yyyy-MM-dd'T'HHmmss.fffzz", "yyyy-MM-dd'T'HHmmss.fffz", "yyyy-MM-dd'T'HHmmss.fff", "yyyy-MM-dd'T'HH:mmzzzz", "yyyy-MM-dd'T'HH:mmzzz", "yyyy-MM-dd'T'HH:mmzz", "yyyy-MM-dd'T'HH:mmz", "yyyy-MM-dd'T'HH:mm'Z'", "yyyy-MM-dd'T'HH:mm", "yyyy-MM-dd hh:mm:ss a", "MM/dd/yy HH:mm:ss t", "MM/dd/yy HH:mm:ss", "MM/dd/yy", "MM/dd/yyyy hh:mm:ss a", "MM/dd/yyyy HH:mm:ss t", "MM/dd/yyyy HH:mm:ss", "MM/dd/yyyy", "MMM dd, yyyy", "MMM dd HH:mm", "yyyy-MM-dd HH:mm:ss.fff", "yyyy-MM-dd HH:mm:ss'Z'", "yyyy-MM-dd HH:mm:ss", "yyyy-MM-dd", "yyyy/MM/dd HH:mm:ss zzz", "yyyy/MM/dd HH:mm:ss", "yyyy/MM/dd", "MM-dd-yy HH:mm:ss t", "MM-dd-yy HH:mm:ss", "MM-dd-yy", "MM-dd-yyyy hh:mm:ss a", "MM-dd-yyyy HH:mm:ss t", "MM-dd-yyyy HH:mm:ss", "MM-dd-yyyy", "EEE MMM d HH:mm:ss zzz yyyy" };

    protected internal static AliasRegistry FormatCache = new AliasRegistry();
  }

  internal class MessageFormatter {

    /// <summary>
    /// A null or empty format gives an empty string. Otherwise string.Format runs, which throws
    /// FormatException when a placeholder has no matching argument, for example "{1}" with one
    /// argument.
    /// </summary>
    private static string FormatArgs(string format, object[] args) {
      string formatted = "";
      bool empty = ValueHelpers.IsNullOrEmpty(format);

      if (!empty) {
        formatted = string.Format(format, args);
      }

      string result = formatted;
      return result;
    }

    /// <summary>
    /// Localizes first and formats second, so placeholders must survive translation. The localizer
    /// is skipped when it is null or the current language is "en". Formatting runs only when args
    /// has elements: with new object[0], "use {0}" comes back unchanged, and with {"x"} it becomes
    /// "use x". args must not be null, because its Length is read.
    /// </summary>
    public static string Localize(ILocalizer localizer, string message, object[] args) {
      string text = message;
      bool skip = localizer == null || currentLanguage.Equals(DefaultLanguage);

      if (!skip) {
        text = localizer.Localize(currentLanguage, text);
      }

      skip = args.Length > 0;

      if (!skip) {
        // ignore
      } else {
        text = FormatArgs(text, args);
      }

      string result = text;
      return result;
    }

    public static LocalizedException CreateError(ILocalizer localizer, string code, string message, object[] args) {
      // Same as CreateErrorWithCause with no cause.
      LocalizedException error = CreateErrorWithCause(localizer, code, message, null, args);
      return error;
    }

    /// <summary>
    /// The exception's Message is the localized, formatted text. When a cause is given, its stack
    /// trace replaces the "code -- message" details. For a cause that was never thrown StackTrace
    /// is null, so details become null.
    /// </summary>
    public static LocalizedException CreateErrorWithCause(ILocalizer localizer, string code, string message, Exception cause, object[] args) {
      string text = Localize(localizer, message, args);
      LocalizedException error = new LocalizedException(code, text, cause);

      bool noCause = cause == null;
      
      if (!noCause) {
        error.SetMessage(ValueHelpers.GetStackTrace(cause));
      }

      LocalizedException result = error;
      return result;
    }

    public static string DefaultLanguage = "en";
    public static string JapaneseLanguage = "jp";

    /// <summary>
    /// Initialized from DefaultLanguage, so DefaultLanguage must stay declared above this field.
    /// Static initializers run in text order, and swapping them would leave this null and make
    /// Localize throw when it calls Equals.
    /// </summary>
    private static string currentLanguage = DefaultLanguage;
  }

  internal class LocalizedException : Exception {
    private string code;
    private string details;

    /// <summary>
    /// details joins code and message: code "E1" with message "bad" gives "E1 -- bad", and a null
    /// code gives " -- bad". The base Message keeps the message alone.
    /// </summary>
    public LocalizedException(string code, string message) : base(message) {
      this.code = code;
      this.details = (code == null ? "" : code) + " -- " + message;
    }

    public LocalizedException(string code, string message, Exception inner) : base(message, inner) {
      this.code = code;
      this.details = (code == null ? "" : code) + " -- " + message;
    }

    /// <summary>
    /// Overwrites only details; Exception.Message and the code stay as they were.
    /// </summary>
    public void SetMessage(string message) {
      this.details = message;
    }
  }

  internal class NumberParseException : LocalizedException {
    internal static char[] Separators;

    /// <summary>
    /// Passes an empty code, so details read " -- " followed by the message.
    /// </summary>
    public NumberParseException(string message) : base("", message) {
    }
  }

  internal class ReadWriteGuard {
    private ReaderWriterLock rwLock = new ReaderWriterLock();

    public ReadWriteGuard() {
      rwLock = new ReaderWriterLock();
    }

  }

  internal class SpecialCharacters  {
    internal static char CaretChar = '^';
    internal static char LessThanChar = '<';
    internal static char GreaterThanChar = '>';
  }

  internal class ValueHelpers {
    /// <summary>
    /// Null or empty text returns defaultValue without parsing. Otherwise NumberStyles.Any accepts
    /// signs, currency symbols, group separators, exponents and parentheses under the given
    /// culture, or the current culture when culture is null. For example, "1,5" parses as 15 under
    /// the invariant culture, where the comma groups digits, and as 1.5 under a culture that uses a
    /// decimal comma. Text that cannot be parsed throws NumberParseException quoting the input.
    /// </summary>
    public static double ParseDouble(string text, double defaultValue, System.Globalization.CultureInfo culture) {
      double parsed, result;
      bool hasText = !IsNullOrEmpty(text);

      if (!hasText) {
        result = defaultValue;
      } else {
        hasText = double.TryParse(text, System.Globalization.NumberStyles.Any, culture, out parsed);
        if (!hasText) {
          throw new NumberParseException("Error parsing double value [" + text + "].");
        } else {
          result = parsed;
        }
      }

      return result;
    }

    public static string LongToString(long value) {
      string result = value.ToString();
      return result;
    }

    public static bool IsNullOrEmpty(string value) {
      // Whitespace does not count as empty: " " returns false.
      bool result = value == null || !(value.Length > 0);
      return result;
    }

    /// <summary>
    /// Takes bare hex digits with no 0x prefix. "ff" gives 255, and "FFFFFFFFFFFFFFFF" gives -1
    /// because the 64 bits are read as two's complement. Seventeen or more significant digits throw
    /// OverflowException.
    /// </summary>
    internal static long ParseHex(string value) {
      long result = Int64.Parse(value, System.Globalization.NumberStyles.HexNumber);
      return result;
    }

    /// <summary>
    /// Returns null for an exception that was never thrown, and a null argument throws
    /// NullReferenceException.
    /// </summary>
    public static string GetStackTrace(Exception ex) {
      string result = ex.StackTrace;
      return result;
    }

    public static string LineEnding = Environment.NewLine;
    public static string DefaultDateFormat = "yyyy-MM-dd'T'HH:mm:ss.fffzzzz";

    /// <summary>
    /// Paired by index with sizeMultipliers: "k" and "kb" map to 1024, "m" and "mb" to 1048576, and
    /// "g" and "gb" to 1073741824, which still fits in an int.
    /// </summary>
    private static String[] sizeSuffixes = {"k", "kb", "m", "mb", "g", "gb"};
    private static int[] sizeMultipliers = {1024, 1024, 1024 * 1024, 1024 * 1024, 1024 * 1024 * 1024, 1024 * 1024 * 1024 };

    private static System.Globalization.CultureInfo culture = null;
    private static AliasRegistry registry = null;

    /// <summary>
    /// Indexed by nibble value: 11 gives 'b' here and 'B' in upperHexDigits.
    /// </summary>
    private static char[] lowerHexDigits = { '0', '1', '2', '3', '4', '5', '6', '7', '8', '9', 'a', 'b', 'c', 'd', 'e', 'f' };
    private static char[] upperHexDigits = { '0', '1', '2', '3', '4', '5', '6', '7', '8', '9', 'A', 'B', 'C', 'D', 'E', 'F' };

  }

  internal class EmptyArrays {
    private static string[] emptyStrings = new String[] {};
  }

  internal class EmptyMarker {

  }

  internal interface IDocumentStore {

    ISettingsNode GetRoot();

    ISettingsNode GetCurrent();

    ISettingsNode GetParent();

    int CountOf(string name);

    string ReadText(string name);

    string ReadTextAt(string name, int index);

    void WriteText(string name, string text);

    void WriteTextAt(string name, string text, int index);

    void Remove(string name);

    ISettingsNode Reset();

    void Clear();

    void Rename(string oldName, string newName);

    string ReadAlias(string name);

    object ReadObject(string name);
    
  }

  internal interface INodeProcessor {

    void Process(ISettingsNode node);

  }

  internal interface ITransferService {

    void Transfer(string name, ISettingsNode node, IBatchHandler handler);

    ISettingsNode[] Fetch(string name, ISettingsNode node);

  }

  internal interface IQueryBuilder {

    string BuildQuery(string[] names, string[] values);

    string Describe();

  }

  internal interface ILimitSetter
  {
    void SetLimit(string name, int value);
  }

  internal interface IScriptBuilder {

    string BuildScript(ISettingsNode node, String[] parameters);

    string GetScript();

  }

  internal interface IFileSystem {

    Stream OpenRead(string path, string mode, bool shared);

    Stream OpenWrite(string path, string mode, bool shared);

    void CopyFile(string source, string destination);

    void DeleteFile(string path);

    void CreateDirectory(string path);

    string ReadAllText(string path);

    long GetFileSize(string path);
  }

  internal interface IValueProvider
  {
     object GetPrimary();

     object GetFallback();

     object GetDefault();
  }

  internal interface ISettingsNode {
		
    string ReadValue(string name);

    void WriteValue(String name, String value);

    string GetValue (string name);

    string GetValueAt(string name, int index);

    int GetLength (string name);

    string[] ListNames();

    string[] ListChildren(string name);

    void SetValue(string name, string value);

    void SetValueAt(string name, string value, int index);

    void DeleteNode(string name);

    /// <summary>
    /// Takes another ISettingsNode, so nodes can nest.
    /// </summary>
    void AddChild(ISettingsNode child);
  }

  internal interface IBatchHandler {

    void Handle(ISettingsNode[] nodes);

  }

  internal interface IStringFormatter {

    string FormatWithArgs(ISettingsNode node, String[] args);

    string FormatNode(ISettingsNode node);

    string GetTemplate();

    string GetPrefix();

  }

  internal interface IDataQuery {

    void Open(string name);

    void Assign(string name, string column, string value);

    string Find(string name, String[] columns, String[] values);

    string FindUnder(string name, ISettingsNode node, String[] values);

    string FindWhere(string name, string condition, String[] values);

    ISettingsNode Lookup(string name);

    void Attach (string name, ISettingsNode node);
  }

  internal interface IRecordFilter {

    string GetDescription(FunctionColumn column);

    bool Matches(FunctionColumn column);

  }

  internal interface ILogger {

    void LogException(Exception e);

    void LogMessage(string message);

    void LogEntry(string category, string message);

  }

  internal interface IConfigurable {

    string GetKey();

    void Apply(IDocumentStore store);

  }

  internal interface ILocalizer {

    /// <summary>
    /// Called by MessageFormatter.Localize with its current language code and the raw message
    /// before any argument formatting, so returned text may still hold {n} placeholders.
    /// </summary>
    string Localize(string language, string text);

  }

}
