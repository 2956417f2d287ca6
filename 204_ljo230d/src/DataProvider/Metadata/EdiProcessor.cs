/*
 * Holds the settings of one EDI run, such as sender, receiver, interchange, paths and timestamp
 * formats, and is the report and log sink the processing code writes to. The constructor takes one
 * sink object; it is kept as the error sink, the log sink or both, depending on which interfaces
 * it implements. Log events are forwarded to that sink when it is present. Key ids, log level and
 * header or PGP options are stored on an EdiOptions built in the constructor, and log text goes
 * through a FileLogWriter. ApplyConfigSetting maps named configuration entries onto these getters
 * and setters, and passes unknown names to the base class.
 */
namespace DataProvider.Metadata {
  using System;
  using System.Data.SqlTypes;
  using System.Data.Common;
  using System.Globalization;

  internal sealed class EdiProcessor : EdiProcessorBase, IEdiReport, IEdiLogSink {
    /// <summary>
    /// This method returns the log options
    /// </summary>
    /// <returns>the selected log options as a comma separated list</returns>
    public string GetStatusFlags() {
      string flags = this.statusFlags;
      return flags;
    }

    public void SetStatusFlags(string flags) {
      this.statusFlags = flags;
    }

    /// <summary>
    /// This method indicates if the given log option is selected
    /// </summary>
    /// <returns>true if the option, or all options, are selected, false otherwise</returns>
    protected internal bool HasStatusFlag(string flag) {
      // Substring search with ordinal comparison: with the default "status,errors",
      // HasStatusFlag("status") is true. If the list contains "all", every flag counts as
      // selected.
      bool result = this.statusFlags.IndexOf(EdiProcessor.AllFlags, StringComparison.Ordinal) != -1 || !(this.statusFlags.IndexOf(flag, StringComparison.Ordinal) == -1);
      return result;
    }

    public void AppendLog(string text) {
      this.LogWriter.W(text);
    }

    public void SetRequestType(string requestType) {
      this.RequestType = requestType;
    }

    public void SetTimeFormat(string timeFormat) {
      this.TimeFormat = timeFormat;
    }

    public string GetPgpKeyId() {
      // The key id is kept on the options object, not on a field of this class, so SetPgpKeyId and
      // the "PGPProvider" setting both change the same value.
      string keyId = this.options.sfT();
      return keyId;
    }

    public void SetPgpKeyId(string keyId) {
      this.options.SI(keyId);
    }

    public bool IsEncryptionRequired() {
      bool required = this.encryptionRequired;
      return required;
    }

    public void SetEncryptionRequired(bool required) {
      this.encryptionRequired = required;
    }

    public bool IsSignatureRequired() {
      bool required = this.signatureRequired;
      return required;
    }

    public void SetSignatureRequired(bool required) {
      this.signatureRequired = required;
    }

    public void LoadPublicKey(byte[] key) {
      this.options.N(key);
    }

    public void LoadPrivateKey(byte[] key) {
      this.options.E(key);
    }

    public void SetLogFolder(string folder) {
      // Marks that a folder was given explicitly as well as storing it.
      this.logFolderSet = true;
      this.LogFolder = folder;
    }

    public void SetFileName(string fileName) {
      this.FileName = fileName;
    }

    public void SetOutputPath(string outputPath) {
      this.OutputPath = outputPath;
    }

    /// <summary>
    /// This method gets the log filename
    /// </summary>
    /// <returns>the fileName</returns>
    public string GetLogContent() {
      string content = this.LogWriter.c();
      return content;
    }

    public void SetLogContent(string content) {
      this.LogWriter.S(content);
    }

    /// <summary>
    /// This method gets the log level
    /// </summary>
    /// <returns>the log level</returns>
    public override int GetLogLevel() {
      int level = this.options.sYG();
      return level;
    }

    public override void SetLogLevel(int level) {
      this.options.S(level);
    }

    /// <summary>
    /// Returns true only when the name is recognised, so a caller can try other handlers when it
    /// gets false. On a match the target receives OutputPath.
    /// </summary>
    public bool ApplyTransactionId(ITransactionTarget target, string name) {
      if (EdiStrings.PV(name, "TransactionId")) {
        target.sTp(this.OutputPath);
        return true;
      }
      return false;
    }

    /// <summary>
    /// Each recognised name follows the same pattern: when setting.A() is true, the current value
    /// is returned as text; otherwise the new value is stored and the method falls through to
    /// return an empty string.
    /// </summary>
    protected internal override string ApplyConfigSetting(ConfigReader setting) {
      if (setting.g("TimeCFormat")) {
        if (setting.A()) {
          return this.timeCFormat;
        }
        this.timeCFormat = setting.b();
      }
      else if (setting.g("TimeCQualifier")) {
        if (setting.A()) {
          return this.timeCQualifier;
        }
        this.timeCQualifier = setting.b();
      }
      else if (setting.g("LogFilename")) {
        if (setting.A()) {
          return this.GetLogContent();
        }
        this.SetLogContent(setting.b());
      }
      else if (setting.g("ContentTypeInPayload")) {
        if (setting.A()) {
          return this.contentTypeInPayload.ToString();
        }
        this.contentTypeInPayload = setting.E();
      }
      else if (setting.g("VerifyHeaders")) {
        if (setting.A()) {
          return Convert.ToString(this.options.sff());
        }
        this.options.IP(setting.E());
      }
      else if (setting.g("PGPProvider")) {
        if (setting.A()) {
          return this.GetPgpKeyId();
        }
        this.SetPgpKeyId(setting.g());
      }
      else if (setting.g("PGPProviderType")) {
        if (setting.A()) {
          return Convert.ToString(this.options.sfd());
        }
        this.options.IE(setting.S());
      }
      else if (setting.g("ValidatePGPParams")) {
        if (setting.A()) {
          return Convert.ToString(this.options.sfe());
        }
        this.options.Ih(setting.E());
      }
      else if (setting.g("LogLevel")) {
        if (setting.A()) {
          return this.GetLogLevel().ToString();
        }
        this.SetLogLevel(setting.S());
      }
      else if (setting.g("RequireEncryption")) {
        if (setting.A()) {
          return this.IsEncryptionRequired().ToString();
        }
        this.SetEncryptionRequired(setting.E());
      }
      else if (setting.g("LogOptions")) {
        if (setting.A()) {
          return this.GetStatusFlags();
        }
        // Lower-cased with the invariant culture because HasStatusFlag compares ordinally against
        // the lower-case constants "all" and "status". Without this, "Status" would never match.
        this.SetStatusFlags(setting.g().ToLower(CultureInfo.InvariantCulture));
      }
      else if (setting.g("RequireSignature")) {
        if (setting.A()) {
          return this.IsSignatureRequired().ToString();
        }
        this.SetSignatureRequired(setting.E());
      }
      else {
        // Unrecognised names are handled by the base class, and its result is returned unchanged.
        return base.ApplyConfigSetting(setting);
      }
      return "";
    }

    public void LogSeparator(string text) {
      if (this.logSink != null) {
        this.logSink.LogSeparator(text);
      }

      // Separator text is also written to the ".log" output, with ClientBase.efk appended, but
      // only when the "status" flag (or "all") is selected.
      if (this.HasStatusFlag(EdiProcessor.StatusFlag)) {
        this.LogWriter.F(".log", text + ClientBase.efk);
      }
    }

    public void LogHeader(string name, string value, string[] lines) {
      if (this.logSink != null) {
        this.logSink.LogHeader(name, value, lines);
      }
    }

    public void LogMessage(string name, string message) {
      if (this.logSink != null) {
        this.logSink.LogMessage(name, message);
      }

      // Set even when no log sink is attached, so this flag tracks calls and does not depend on
      // delivery.
      this.messageLogged = true;
    }

    public void LogWarning(string name, string message, string detail) {
      if (this.logSink != null) {
        this.logSink.LogWarning(name, message, detail);
      }

      // Set whether or not a sink received the warning.
      this.warningLogged = true;
    }

    public void LogCount(string name, int count) {
      if (this.logSink != null) {
        this.logSink.LogCount(name, count);
      }
    }

    public void LogBlock(long offset, int start, int length, bool[] flags) {
      if (this.logSink != null) {
        this.logSink.LogBlock(offset, start, length, flags);
      }
    }

    public override void ReportError(int code, string message) {
      if (this.errorSink != null) {
        this.errorSink.XU(code, message);
      }
    }

    public void ReportBinaryData(string name, byte[] data) {
      if (this.errorSink != null) {
        this.errorSink.XO(name, data);
      }
    }

    public EdiProcessor(object sink, object settings) : base(settings) {
      // The two checks are independent, so one object implementing both interfaces serves as both
      // the error sink and the log sink. Any other object leaves both null, and logging and error
      // reports are then dropped.
      if (sink is IEdiErrorSink) {
        this.errorSink = (IEdiErrorSink) sink;
      }
      if (sink is IEdiLogSink) {
        this.logSink = (IEdiLogSink) sink;
      }

      // Both helpers receive this instance, so they are created here rather than in field
      // initialisers.
      this.LogWriter = new FileLogWriter(this);

      this.options = new EdiOptions(this, settings);
    }

    private static string AllFlags = "all";
    private static string StatusFlag = "status";

    public string SenderId = "";

    public string ReceiverId = "";

    public string InterchangeId = "";

    public string TimeFormat = "";

    public string Version = "";

    public string Usage = "";

    public string RequestType = "";

    public string Partner = "";

    public string FileName = "";

    public string OutputPath = "";

    private CertificateStore entries = new CertificateStore();

    public byte[] PublicKey = ClientBase.eff;

    public string Recipient = "";

    private bool logFolderSet = true;

    public string Description = "";

    protected internal FileLogWriter LogWriter = null;

    private X12Config x12Config = new X12Config();

    protected internal string LogFolder = "";

    protected internal byte[] FileContent = ClientBase.eff;

    private IEdiErrorSink errorSink = null;

    private IEdiLogSink logSink = null;

    private EdiOptions options = null;

    private string timeCFormat = "yyyyMMddHHmmss";

    private string timeCQualifier = "";

    private bool contentTypeInPayload = false;

    private bool encryptionRequired = false;
    private bool signatureRequired = false;
    private bool messageLogged = false;
    private bool warningLogged = false;

    /// <summary>
    /// The default selects status and error logging; the status entry is what makes LogSeparator
    /// write to the ".log" file.
    /// </summary>
    private string statusFlags = "status,errors";
  }
}
