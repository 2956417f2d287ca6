/*
 * Formats one log line from a category, an optional subcategory and optional prefix, process id,
 * thread id, detail and message. The static fields are shared presets holding only a category and
 * subcategory. A With call on a preset never changes the preset but returns a copy. Further With
 * calls on that copy change it in place, so a run of With calls starting from a preset makes one
 * copy. ToText and AppendTo render the fields.
 */
using System;
using System.Text;
namespace DataProvider
{
    internal class LogEntry : IStringBuilderChain
    {
        /// <summary>
        /// In each preset the first string is the category and the second, where given, the
        /// subcategory. Most subcategories are six characters padded with trailing spaces, but a
        /// few such as "Info", "DEBUG" or "TO_SERVER" are not. The SMTP presets use the
        /// five-character category "SMTP ".
        /// </summary>
        public static LogEntry InfoLog = new LogEntry("INFO");
        public static LogEntry InfoConnectionLog = new LogEntry("INFO", "Connec");
        public static LogEntry InfoMessageLog = new LogEntry("INFO", "Messag");
        public static LogEntry ExecLog = new LogEntry("EXEC");
        public static LogEntry ExecMessageLog = new LogEntry("EXEC", "Messag");
        public static LogEntry ExecNormalizeLog = new LogEntry("EXEC", "Normlz");
        public static LogEntry ExecOriginLog = new LogEntry("EXEC", "Origin");
        public static LogEntry ExecPageLog = new LogEntry("EXEC", "Page  ");
        public static LogEntry ExecParsedLog = new LogEntry("EXEC", "Parsed");
        public static LogEntry HttpLog = new LogEntry("HTTP");
        public static LogEntry HttpKerberosLog = new LogEntry("HTTP", "KERB  ");
        public static LogEntry HttpMessageLog = new LogEntry("HTTP", "Messag");
        public static LogEntry HttpUnpackLog = new LogEntry("HTTP", "Unpack");
        public static LogEntry HttpResponseLog = new LogEntry("HTTP", "Res   ");
        public static LogEntry HttpRequestLog = new LogEntry("HTTP", "Req   ");
        public static LogEntry WsdlLog = new LogEntry("WSDL");
        public static LogEntry SslLog = new LogEntry("SSL ");
        public static LogEntry SslCertificateLog = new LogEntry("SSL ", "Certif");
        public static LogEntry AuthLog = new LogEntry("AUTH");
        public static LogEntry AuthMessageLog = new LogEntry("AUTH", "Messag");
        public static LogEntry AuthOAuthLog = new LogEntry("AUTH", "OAUTH ");
        public static LogEntry AuthKerberosLog = new LogEntry("AUTH", "KRBROS");
        public static LogEntry SqlLog = new LogEntry("SQL ");
        public static LogEntry SqlBulkLog = new LogEntry("SQL ", "Bulk  ");
        public static LogEntry SqlCacheLog = new LogEntry("SQL ", "Cache ");
        public static LogEntry SqlMessageLog = new LogEntry("SQL ", "Messag");
        public static LogEntry SqlResultSetLog = new LogEntry("SQL ", "ResSet");
        public static LogEntry SqlTranscriptLog = new LogEntry("SQL ", "Transc");
        public static LogEntry MetaLog = new LogEntry("META");
        public static LogEntry MetaCacheLog = new LogEntry("META", "Cache ");
        public static LogEntry MetaSchemaLog = new LogEntry("META", "Schema");
        public static LogEntry MetaMemoryStorageLog = new LogEntry("META", "MemSto");
        public static LogEntry MetaStorageLog = new LogEntry("META", "Storag");
        public static LogEntry FuncLog = new LogEntry("FUNC");
        public static LogEntry FuncErrorLog = new LogEntry("FUNC", "Errmsg");
        public static LogEntry TcpLog = new LogEntry("TCP ");
        public static LogEntry TcpSendLog = new LogEntry("TCP ", "Send  ");
        public static LogEntry TcpReceiveLog = new LogEntry("TCP ", "Receiv");
        public static LogEntry FtpLog = new LogEntry("FTP ");
        public static LogEntry FtpInfoLog = new LogEntry("FTP ", "Info");
        public static LogEntry FtpClientLog = new LogEntry("FTP ", "Client");
        public static LogEntry FtpServerLog = new LogEntry("FTP ", "Server");
        public static LogEntry SftpLog = new LogEntry("SFTP");
        public static LogEntry SftpInfoLog = new LogEntry("SFTP", "INFO");
        public static LogEntry SftpToServerLog = new LogEntry("SFTP", "TO_SERVER");
        public static LogEntry SftpFromServerLog = new LogEntry("SFTP", "FROM_SERVER");
        public static LogEntry PopLog = new LogEntry("POP ");
        public static LogEntry PopClientLog = new LogEntry("POP ", "Client");
        public static LogEntry PopServerLog = new LogEntry("POP ", "Server");
        public static LogEntry PopStatusLog = new LogEntry("POP ", "Status");
        public static LogEntry SmtpLog = new LogEntry("SMTP ");
        public static LogEntry SmtpClientLog = new LogEntry("SMTP ", "Client");
        public static LogEntry SmtpServerLog = new LogEntry("SMTP ", "Server");
        public static LogEntry SmtpStatusLog = new LogEntry("SMTP ", "Status");
        public static LogEntry OdbcLog = new LogEntry("ODBC");
        public static LogEntry OdbcDebugLog = new LogEntry("ODBC", "DEBUG");
        public static LogEntry CoreLog = new LogEntry("CORE");
        public static LogEntry CoreClientLog = new LogEntry("CORE", "TLCLNT");
        public static LogEntry DemonLog = new LogEntry("DEMN");
        public static LogEntry StorageLog = new LogEntry("STRG");
        public static LogEntry CloudJobLog = new LogEntry("CLJB");
        public static LogEntry CloudJobCommitLog = new LogEntry("CLJB", "COMMIT");
        public static LogEntry SourceLog = new LogEntry("SRCE");
        public static LogEntry KafkaLog = new LogEntry("KFKA");
        public static LogEntry TransferLog = new LogEntry("TRFT");
        public static LogEntry DrdaLog = new LogEntry("DRDA");
        public static LogEntry MongoLog = new LogEntry("MNGO");
        public static LogEntry AnalyticsLog = new LogEntry("CBAS");
        public static LogEntry ImapLog = new LogEntry("IMAP");
        public static LogEntry HiveLog = new LogEntry("HIVE");
        public static LogEntry RealLog = new LogEntry("REAL");
        public static LogEntry ZokpLog = new LogEntry("ZOKP");
        public static LogEntry SsisLog = new LogEntry("SSIS");
        public static LogEntry SsisLookupLog = new LogEntry("SSIS", "LOOKUP");
        public static LogEntry SsisSourceLog = new LogEntry("SSIS", "SOURCE");
        public static LogEntry SsisDestinationLog = new LogEntry("SSIS", "DESTNA");
        public static LogEntry SsisExecuteLog = new LogEntry("SSIS", "EXECUT");

        /// <summary>
        /// Category and Subcategory are fixed at construction. The other fields stay null until a
        /// With call or AppendTo sets them.
        /// </summary>
        protected internal readonly string Category, Subcategory;
        protected internal string ProcessId, Prefix, ThreadId, Detail, Message;
        /// <summary>
        /// False on presets and true on every object made by GetWritableCopy. It decides whether a
        /// With call copies or writes in place.
        /// </summary>
        private bool isCopy;

        /// <summary>
        /// Both constructors are private, so every instance is either a preset or a copy made by
        /// GetWritableCopy.
        /// </summary>
        private LogEntry(string category): this(category, null) { }
        private LogEntry(string category, string subcategory)
        {
            Category = category;
            Subcategory = subcategory;
            isCopy = false;
        }
        /// <summary>
        /// Each With method sets one field on the object GetWritableCopy returns and then returns
        /// that same object.
        /// </summary>
        public IStringBuilderChain WithProcessId(string processId)
        {
            LogEntry entry=GetWritableCopy();
            entry.ProcessId = processId;
            IStringBuilderChain result = entry;
            return result;
        }
        public IStringBuilderChain WithPrefix(string prefix)
        {
            LogEntry entry=GetWritableCopy();
            entry.Prefix = prefix;
            IStringBuilderChain result = entry;
            return result;
        }
        public IStringBuilderChain WithThreadId(long threadId)
        {
            LogEntry entry=GetWritableCopy();
            // The numeric id is stored as the string StringUtil.vk returns for it.
            entry.ThreadId = StringUtil.vk(threadId);
            IStringBuilderChain result = entry;
            return result;
        }
        public IStringBuilderChain WithDetail(string detail)
        {
            LogEntry entry=GetWritableCopy();
            entry.Detail = detail;
            IStringBuilderChain result = entry;
            return result;
        }
        public IStringBuilderChain WithMessage(string message)
        {
            LogEntry entry=GetWritableCopy();
            entry.Message = message;
            IStringBuilderChain result = entry;
            return result;
        }
        /// <summary>
        /// The getters return the fields as stored, so before any render the process id, prefix and
        /// thread id may still be null.
        /// </summary>
        public string GetProcessId()
        {
            string result = this.ProcessId;
            return result;
        }
        public string GetPrefix()
        {
            string result = Prefix;
            return result;
        }
        public string GetThreadId()
        {
            string result = ThreadId;
            return result;
        }
        public string GetSubcategory()
        {
            string result = Subcategory;
            return result;
        }
        public string GetCategory()
        {
            string result = Category;
            return result;
        }
        public string GetMessage()
        {
            string result = this.Message;
            return result;
        }
        /// <summary>
        /// Uses a new StringBuilder, so the result holds only this entry's text.
        /// </summary>
        public string ToText()
        {
            StringBuilder builder = new StringBuilder();
            AppendTo(builder);
            string text = builder.ToString();
            return text;
        }
        /// <summary>
        /// A null builder is ignored. A missing process id, prefix or thread id gets the default
        /// "0", " " or "T-Id". Each of the three is then passed through StringUtil.UP with 5 and
        /// true. Both steps store their result back into the fields, so a later render starts from
        /// these values.
        /// </summary>
        public void AppendTo(StringBuilder builder)
        {
            if (builder != null)
            {
                if ((ProcessId == null) || (ProcessId.Length == 0)) ProcessId = "0";

                if ((Prefix == null) || (Prefix.Length == 0)) Prefix = " ";
                if ((ThreadId == null) || (ThreadId.Length == 0)) ThreadId = "T-Id";

                Prefix = StringUtil.UP(Prefix, 5, true);
                this.ProcessId = StringUtil.UP(this.ProcessId, 5, true);
                ThreadId = StringUtil.UP(ThreadId, 5, true);

                // The header is the three values in brackets, separated by bars and followed by a
                // tab.
                builder.Append("[");
                builder.Append(Prefix);
                builder.Append("|");
                builder.Append(this.ProcessId);
                builder.Append("|");
                builder.Append(ThreadId);
                builder.Append("]\t");

                // With both a category and a subcategory, a detail replaces the subcategory's
                // padding. SqlCacheLog with detail "hit" writes "[SQL |Cache: hit] ". Without a
                // detail it writes "[SQL |Cache ] ", keeping the spaces.
                if ((Category != null) && (Subcategory != null))
                {
                    builder.Append("[");
                    builder.Append(Category);
                    builder.Append("|");
                    if (Detail != null)
                    {
                        builder.Append(Subcategory.Trim());
                        builder.Append(": ");
                        builder.Append(Detail);
                    }
                    else
                    {
                        builder.Append(Subcategory);
                    }
                    builder.Append("] ");
                }
                else if (Category != null)
                {
                    // Reached when the subcategory is null, as in one-argument presets and their
                    // copies. HttpLog with detail "x" writes "[HTTP: x] ", and without a detail
                    // "[HTTP] ".
                    builder.Append("[");
                    builder.Append(Category);
                    if (Detail != null)
                    {
                        builder.Append(": ");
                        builder.Append(Detail);
                    }
                    builder.Append("] ");
                }
                // A message is followed by one space. With no message, the text ends after the
                // category block.
                if (this.Message != null)
                {
                    builder.Append(this.Message);
                    builder.Append(" ");
                }
            }
        }
        /// <summary>
        /// Returns this when the entry is already a copy. Otherwise it makes a new entry with the
        /// same category and subcategory and copies the process id, prefix, detail and message. It
        /// then marks the entry as a copy, so later With calls on it write in place.
        /// </summary>
        private LogEntry GetWritableCopy()
        {
            LogEntry copy, result;
            if (isCopy)
            {
                result = this;
            }
            else
            {
                copy = new LogEntry(Category, Subcategory);
                copy.ProcessId = this.ProcessId;
                copy.Prefix = Prefix;
                copy.Detail = Detail;
                copy.Message = this.Message;
                copy.isCopy = true;
                result = copy;
            }
            return result;
        }
    }
}
