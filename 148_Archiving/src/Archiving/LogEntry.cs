using System;
using System.Text;
using System.Diagnostics.CodeAnalysis;

namespace Archiving {
    /// <summary>
    /// A representation of a log line identifier that 
    /// is specified when writing log lines.  Log lines
    /// are grouped into categories that enable users 
    /// to filter items out of display that they find
    /// superfluous.
    /// </summary>
    internal class LogEntry : CertificateInfo {
    #region Variables

    /// <summary>
    /// The overall group of the log line.  An example
    /// of this would be HTTP, FTP, SSL, etc...
    /// </summary>
    protected internal readonly string category;

    /// <summary>
    /// The particular group of the log line.  An example
    /// of this would be HTTP Request under the HTTP group
    /// or FTP Client under the FTP group.
    /// </summary>
    protected internal readonly string subCategory;

    /// <summary>
    /// The session value written in the log line prefix.
    /// </summary>
    protected internal string session;

    /// <summary>
    /// The node value written in the log line prefix.
    /// </summary>
    protected internal string node;

    /// <summary>
    /// A number (as string) identifying a particular instance
    /// of the given log line.
    /// </summary>
    protected internal string threadId;

    /// <summary>
    /// An additional string that may be given by grouping
    /// implementors that need more information about a
    /// given identifier.
    /// </summary>
    protected internal string message;

    /// <summary>
    /// An additional message that may be given by grouping
    /// implementors that need to specially categorize a log
    /// line.
    /// </summary>
    protected internal string detail;

    /// <summary>
    /// Indicates whether this instance is a private copy that
    /// may be changed directly.  Shared identifiers are copied
    /// before any of their parameters are updated.
    /// </summary>
    private bool isCopy;

    #endregion
    #region Methods

    /// <summary>
    /// Builds an identifier with a category and no subcategory.
    /// </summary>
    private LogEntry(string c)
      : this(c, null) {
    }

    private LogEntry(string c, string d) {
      category = c;
      subCategory = d;
      isCopy = false;
    }

    /// <summary>
    /// Shared base identifiers are never changed; each With call returns a private copy the first
    /// time and reuses it afterwards.
    /// </summary>
    public CertificateInfo WithSession(string c) {
      LogEntry d = GetModifiable();
      d.session = c;
      CertificateInfo m = d;
      return m;
    }

    public CertificateInfo WithNode(string c) {
      LogEntry d = GetModifiable();
      d.node = c;
      CertificateInfo m = d;
      return m;
    }

    /// <summary>
    /// The thread number is stored as text for the log prefix.
    /// </summary>
    public CertificateInfo WithThreadId(long c) {
      LogEntry d = GetModifiable();
      d.threadId = StringUtil.lR(c);
      CertificateInfo m = d;
      return m;
    }

    public CertificateInfo WithMessage(string c) {
      LogEntry d = GetModifiable();
      d.message = c;
      CertificateInfo m = d;
      return m;
    }

    public CertificateInfo WithDetail(string c) {
      LogEntry d = GetModifiable();
      d.detail = c;
      CertificateInfo m = d;
      return m;
    }

    public string GetSession() {
      string c = this.session;
      return c;
    }

    public string GetNode() {
      string c = node;
      return c;
    }

    public string GetThreadId() {
      string c = threadId;
      return c;
    }

    public string GetSubCategory() {
      string c = subCategory;
      return c;
    }

    public string GetCategory() {
      string c = category;
      return c;
    }

    public string GetDetail() {
      string c = detail;
      return c;
    }

    /// <summary>
    /// Returns a string representation of the
    /// log identifier.  The string contains all 
    /// fields in a standard log format.
    /// </summary>
    public string ToText() {
      StringBuilder c = new StringBuilder();
      AppendTo(c);
      string d = c.ToString();
      return d;
    }

    public void AppendTo(StringBuilder c) {
      unchecked {
        if (c != null) {
          // Missing prefix fields are filled with defaults and stored back on this instance, so
          // formatting a shared identifier also changes it.
          if (this.session == null || this.session.Length == 0) {
            this.session = "0";
          }
          if (node == null || node.Length == 0) {
            node = " ";
          }
          if (threadId == null || threadId.Length == 0) {
            threadId = "T-Id";
          }

          // Each prefix field is passed through StringUtil.WJ with width 5 so the columns line up
          // from line to line.
          node = StringUtil.WJ(node, 5, true);
          this.session = StringUtil.WJ(this.session, 5, true);
          threadId = StringUtil.WJ(threadId, 5, true);

          // Produces a prefix such as "[node |0    |T-Id ]" followed by a tab.
          c.Append("[").Append(node).Append("|").Append(this.session).Append("|").Append(threadId).Append("]\t");

          // With a message, the subcategory is trimmed so padded names like "Page  " read "Page:
          // text".
          if (category != null && subCategory != null) {
            c.Append("[").Append(category).Append("|");
            if (message != null) {
              c.Append(subCategory.Trim()).Append(": ").Append(message);
            } else {
              c.Append(subCategory);
            }
            c.Append("] ");
          } else if (category != null) {
            c.Append("[").Append(category);
            if (message != null) {
              c.Append(": ").Append(message);
            }
            c.Append("] ");
          }

          // The detail always gets a trailing space.
          if (detail != null) {
            c.Append(detail).Append(" ");
          }
        }
      }
    }

    /// <summary>
    /// Returns an instance of the log line identifier that may
    /// be freely modified because it is not shared.
    /// </summary>
    private LogEntry GetModifiable() {
      // Base identifiers are static and shared, so changing them in place would affect every
      // caller.
      LogEntry c, d;
      unchecked {
        if (isCopy) {
          // A private copy can be changed directly.
          d = this;
        } else {
          // A shared identifier is copied before the
          // changes are applied.
          c = new LogEntry(category, subCategory);
          // threadId is not copied, so each copy starts with no thread number.
          c.session = this.session;
          c.node = node;
          c.message = message;
          c.detail = detail;

          // Mark the new log identifier as a private copy so
          // further changes are applied to it directly.
          c.isCopy = true;
          d = c;
        }
      }
      return d;
    }

    #endregion

    #region Base Identifiers

    // General information
    public static LogEntry InfoGeneral = new LogEntry("INFO");
    /// <summary>
    /// Subcategories are mostly six characters, padded with spaces where needed, so the log columns
    /// stay aligned.
    /// </summary>
    public static LogEntry InfoConnection = new LogEntry("INFO", "Connec");
    public static LogEntry InfoMessage = new LogEntry("INFO", "Messag");

    // Query execution
    public static LogEntry ExecGeneral = new LogEntry("EXEC");
    public static LogEntry ExecMessage = new LogEntry("EXEC", "Messag");
    public static LogEntry ExecNormalize = new LogEntry("EXEC", "Normlz");
    public static LogEntry ExecOrigin = new LogEntry("EXEC", "Origin");
    public static LogEntry ExecPage = new LogEntry("EXEC", "Page  ");
    public static LogEntry ExecParsed = new LogEntry("EXEC", "Parsed");

    // HTTP

    public static LogEntry HttpGeneral = new LogEntry("HTTP");
    public static LogEntry HttpKerberos = new LogEntry("HTTP", "KERB  ");
    public static LogEntry HttpMessage = new LogEntry("HTTP", "Messag");
    public static LogEntry HttpUnpack = new LogEntry("HTTP", "Unpack");

    public static LogEntry HttpResponse = new LogEntry("HTTP", "Res   ");
    public static LogEntry HttpRequest = new LogEntry("HTTP", "Req   ");

    // WSDL
    public static LogEntry WsdlGeneral = new LogEntry("WSDL");

    // SSL
    public static LogEntry SslGeneral = new LogEntry("SSL ");
    /// <summary>
    /// Short categories such as "SSL " are padded to four characters to match the others.
    /// </summary>
    public static LogEntry SslCertificate = new LogEntry("SSL ", "Certif");

    // Authentication
    public static LogEntry AuthGeneral = new LogEntry("AUTH");
    public static LogEntry AuthMessage = new LogEntry("AUTH", "Messag");
    public static LogEntry AuthOAuth = new LogEntry("AUTH", "OAUTH ");
    public static LogEntry AuthKerberos = new LogEntry("AUTH", "KRBROS");

    // Server SQL
    public static LogEntry SqlGeneral = new LogEntry("SQL ");
    public static LogEntry SqlBulk = new LogEntry("SQL ", "Bulk  ");
    public static LogEntry SqlCache = new LogEntry("SQL ", "Cache ");
    public static LogEntry SqlMessage = new LogEntry("SQL ", "Messag");
    public static LogEntry SqlResultSet = new LogEntry("SQL ", "ResSet");
    public static LogEntry SqlTransaction = new LogEntry("SQL ", "Transc");

    // Schema building
    public static LogEntry MetaGeneral = new LogEntry("META");
    public static LogEntry MetaCache = new LogEntry("META", "Cache ");
    public static LogEntry MetaSchema = new LogEntry("META", "Schema");
    public static LogEntry MetaMemoryStore = new LogEntry("META", "MemSto");
    public static LogEntry MetaStorage = new LogEntry("META", "Storag");

    // Functions
    public static LogEntry FuncGeneral = new LogEntry("FUNC");
    public static LogEntry FuncErrorMessage = new LogEntry("FUNC", "Errmsg");

    // TCP

    public static LogEntry TcpGeneral = new LogEntry("TCP ");
    public static LogEntry TcpSend = new LogEntry("TCP ", "Send  ");
    public static LogEntry TcpReceive = new LogEntry("TCP ", "Receiv");

    // FTP
    public static LogEntry FtpGeneral = new LogEntry("FTP ");
    /// <summary>
    /// Some subcategories here are shorter or longer than six characters, so these lines are not
    /// aligned with the rest.
    /// </summary>
    public static LogEntry FtpInfo = new LogEntry("FTP ", "Info");
    public static LogEntry FtpClient = new LogEntry("FTP ", "Client");
    public static LogEntry FtpServer = new LogEntry("FTP ", "Server");

    // SFTP
    public static LogEntry SftpGeneral = new LogEntry("SFTP");
    public static LogEntry SftpInfo = new LogEntry("SFTP", "INFO");
    public static LogEntry SftpToServer = new LogEntry("SFTP", "TO_SERVER");
    public static LogEntry SftpFromServer = new LogEntry("SFTP", "FROM_SERVER");

    // POP
    public static LogEntry PopGeneral = new LogEntry("POP ");
    public static LogEntry PopClient = new LogEntry("POP ", "Client");
    public static LogEntry PopServer = new LogEntry("POP ", "Server");
    public static LogEntry PopStatus = new LogEntry("POP ", "Status");

    // SMTP
    public static LogEntry SmtpGeneral = new LogEntry("SMTP ");
    /// <summary>
    /// "SMTP " has five characters, one more than the other categories.
    /// </summary>
    public static LogEntry SmtpClient = new LogEntry("SMTP ", "Client");
    public static LogEntry SmtpServer = new LogEntry("SMTP ", "Server");
    public static LogEntry SmtpStatus = new LogEntry("SMTP ", "Status");

    // ODBC
    public static LogEntry OdbcGeneral = new LogEntry("ODBC");
    public static LogEntry OdbcDebug = new LogEntry("ODBC", "DEBUG");

    // Generic Core
    public static LogEntry CoreGeneral = new LogEntry("CORE");
    public static LogEntry CoreTlClient = new LogEntry("CORE", "TLCLNT");

    // MCP
    public static LogEntry DaemonGeneral = new LogEntry("DEMN");

    // Storage 
    public static LogEntry StorageGeneral = new LogEntry("STRG");

    // CloudJoin
    public static LogEntry CljbGeneral = new LogEntry("CLJB");
    public static LogEntry CljbCommit = new LogEntry("CLJB", "COMMIT");

    // Source
    public static LogEntry SourceGeneral = new LogEntry("SRCE");

    // Kafka
    public static LogEntry KafkaGeneral = new LogEntry("KFKA");

    // Translate
    public static LogEntry TransferGeneral = new LogEntry("TRFT");

    // DRDA
    public static LogEntry DrdaGeneral = new LogEntry("DRDA");

    // MongoDB
    public static LogEntry MongoGeneral = new LogEntry("MNGO");

    // CBAS
    public static LogEntry CbasGeneral = new LogEntry("CBAS");

    // IMAP
    public static LogEntry ImapGeneral = new LogEntry("IMAP");

    // Hive
    public static LogEntry HiveGeneral = new LogEntry("HIVE");

    // Realtrack
    public static LogEntry RealGeneral = new LogEntry("REAL");

    // Evdeza People
    public static LogEntry ZokpGeneral = new LogEntry("ZOKP");

    // SSIS
    public static LogEntry SsisGeneral = new LogEntry("SSIS");
    public static LogEntry SsisLookup = new LogEntry("SSIS", "LOOKUP");
    public static LogEntry SsisSource = new LogEntry("SSIS", "SOURCE");
    public static LogEntry SsisDestination = new LogEntry("SSIS", "DESTNA");
    public static LogEntry SsisExecute = new LogEntry("SSIS", "EXECUT");

    // Transaction Cache
    public static LogEntry TranceGeneral = new LogEntry("TRANCE");

    #endregion
    }
}
