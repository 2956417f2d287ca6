using System;
using System.IO;
using System.Text;
using System.Threading;
namespace Compression
{
    /// <summary>  A file-based logger.</summary>
    internal sealed class RotatingFileLog : LogWriterBase
    {
        /// <summary>  The maximum allowable size for the logfile.</summary>
        private long maxFileSize;
        /// <summary>  The number of log files to keep at a given time.  (-1 == keep as many as needed)</summary>
        private int maxFileCount;
        /// <summary>  Size of the current logfile on disk when it was last measured.</summary>
        private long baseFileSize;
        /// <summary>  Size of the data written to the current logfile since it was last measured.</summary>
        private long bytesSinceFlush;
        /// <summary>  The wild-card pattern matching the log files (used to find old log files).</summary>
        private string filePattern = null;
        private System.IO.TextWriter writer = null;
        /// <summary>  Creates a file-based logger.</summary>
        public RotatingFileLog(string @out, string loggingConnection, long logMaxSize, int maxNumFiles, IOrderedList myLogLevel)
            : base(@out, loggingConnection, myLogLevel)
        {
            maxFileSize = logMaxSize; // in bytes
            // A count of 1 is raised to 2; DeleteOldFiles runs only when maxFileCount is positive,
            // so a keep-one setting would otherwise remove every match, including the active file.
            // A count of 0 or below turns deletion off entirely.
            maxFileCount = (maxNumFiles == 1 ? 2 : maxNumFiles);
            baseFileSize = 0;
            bytesSinceFlush = 0L;
        }
        protected internal override void Open()
        {
            // The same lock object guards Open, Write and Close. RotateIfNeeded calls Close and
            // Open while it already holds this lock, which works because Monitor locks are
            // re-entrant.
            lock (W)
            {
                if (this.writer == null)
                {
                    this.writer = new StreamWriter(asm, true, Encoding.UTF8);
                    // The size is measured after the writer is created, so baseFileSize includes
                    // any header the writer has already put in the file. Without that, the first
                    // rotation would be judged against a size that is too small.
                    baseFileSize = new FileAgeReader(asm).Ld(); // includes any header, e.g., BOM, written in constructor
                    bytesSinceFlush = 0L;
                }
            }
        }
        protected internal override void Write(int type, string message, bool forceFlush)
        {
            lock (W)
            {
                // Writes made before Open, or after Close, are dropped without any error. Null
                // messages are skipped as well.
                if (this.writer != null && message != null)
                {
                    RotateIfNeeded(); // may need to close log and open new one
                    this.writer.WriteLine(message);
                    // The message is counted through StringUtil.ya rather than by its char count.
                    // The line terminator from WriteLine is not counted, so the running total runs
                    // slightly low.
                    bytesSinceFlush += StringUtil.ya(message).Length;
                    // The writer is flushed at least every 512000 counted bytes. After each flush
                    // the estimate is replaced by the real file size, which stops the estimate
                    // from drifting.
                    if (forceFlush || bytesSinceFlush > 512000)
                    {
                        this.writer.Flush();
                        bytesSinceFlush = 0L;
                        // Need to reset the file size after flushing.
                        baseFileSize = new FileAgeReader(asm).Ld(); // includes any header, e.g., BOM, written in constructor
                    }
                }
            }
        }
        /// <summary> Closes the log stream.</summary>
        protected internal override void Close()
        {
            lock (W)
            {
                if (this.writer != null)
                {
                    this.writer.Close();
                }
                // The file is measured again even when there was no writer, so the size stays
                // current for the rename check that follows in RotateIfNeeded.
                baseFileSize = new FileAgeReader(asm).Ld(); // includes any header, e.g., BOM, written in constructor
                bytesSinceFlush = 0L;
                this.writer = null;
            }
        }
        /// <summary> Checks to see if the current logfile needs switching based
        /// on the maximum allowable size.  If so, 
        /// the current logfile is closed and a new one is opened.
        /// Note:  This method MUST hold the Monitor lock.</summary>
        protected internal void RotateIfNeeded()
        {
            // The size of the data written is estimated, so a new logfile is
            // created when the estimated byte length exceeds the defined file size.
            if (maxFileSize <= 0L)
            {
                return;
            } // size limiting not in use
            // The size is an estimate: the on-disk size from the last measurement plus the bytes
            // written since the last flush. Rotation happens once that sum reaches maxFileSize, so
            // a file can exceed the limit by up to one message.
            if (bytesSinceFlush + baseFileSize < maxFileSize)
            {
                return; // no need to switch file
            }
            else
            {
                // need to close the current file and switch to a new file
                if (maxFileCount > 0)
                {
                    // Pruning happens before the rename, so the count includes the active file.
                    // The final kept set, old files plus the new empty file, therefore stays at
                    // maxFileCount.
                    DeleteOldFiles(); // delete old files, when necessary
                }
                // Order matters here. Old files are pruned first, then the writer is closed so the
                // file can be renamed, and only then is a fresh file opened under the same name.
                // Opening before renaming would reopen the full file.
                Close(); // close the current logfile
                StringUtil.j(asm); // rename the old logfile
                this.Open(); // create a new, empty logfile
            }
        }
        /// <summary> Checks the logfiles in the directory specified for the prefix name given
        /// to see if any need to be deleted.  The number of logfiles depends on
        /// the maximum allowable number of logfiles.</summary>
        private void DeleteOldFiles()
        {
            string dir = StringUtil.PE(asm);
            string[] allFiles = null;
            System.DateTime[] accessTimes = null;
            int n = 0;
            allFiles = StringUtil.f(dir, GetFilePattern());
            // The do/while(false) block exists only so that a break can leave early. It never
            // loops.
            do
            {
                if (allFiles == null)
                {
                    break;
                }
                n = allFiles.Length;
                // Nothing is deleted while fewer files than maxFileCount match the pattern.
                // Because of the break, a null listing also returns without doing anything.
                if (n < maxFileCount)
                {
                    break; // no files to delete
                }
                accessTimes = new System.DateTime[n];
                for (int k = 0; k < n; k++)
                {
                    accessTimes[k] = System.IO.File.GetLastWriteTime(allFiles[k]);
                }
                {
                    int i = 1;
                    int j;
                    // This is an insertion sort on last-write time. It keeps allFiles and
                    // accessTimes paired by swapping both arrays together, so equal times keep
                    // their listing order.
                    while (i < n)
                    {
                        {
                            // sort files by last written
                            for (j = i; j > 0; j--)
                            {
                                if (accessTimes[j].CompareTo(accessTimes[j - 1]) >= 0)
                                {
                                    break;
                                }
                                else
                                {
                                    System.DateTime buffThisTime = accessTimes[j];
                                    accessTimes[j] = accessTimes[j - 1];
                                    accessTimes[j - 1] = buffThisTime;
                                    string tempvar = allFiles[j];
                                    allFiles[j] = allFiles[j - 1];
                                    allFiles[j - 1] = tempvar;
                                }
                            }
                        }
                        i++;
                    }
                }
                // the least recently written log files come first.
                for (int q = 0; q <= (n - maxFileCount); q++)
                {
                    StringUtil.Py(allFiles[q]);
                }
            }
            while (false);
        }
        /// <summary> Parses out the file prefix and suffix to create a wild-card parseable
        /// filename.</summary>
        private string GetFilePattern()
        {
            // The pattern is built once and cached, so later changes to asm are not reflected in
            // it.
            if (filePattern == null)
            {
                string baseName = StringUtil.s(asm);
                TextBuilder3 afn = new TextBuilder3();
                int j = 0;
                {
                    while (j < baseName.Length)
                    {
                        {
                            // Every '.' becomes "*.", so a rotated name that has text inserted
                            // before any dot still matches. For example, "trace.log" becomes
                            // "trace*.log".
                            if ('.' == baseName[j])
                            {
                                afn.dt("*.");
                            }
                            else
                            {
                                afn.dt(baseName[j]);
                            }
                        }
                        j++;
                    }
                }
                filePattern = afn.ToString();
            }
            return (filePattern);
        }
    }

    /// <summary>  A console logger.</summary>
    internal sealed class ConsoleLog : LogWriterBase
    {
        /// <summary>  Creates a console logger.</summary>
        public ConsoleLog(string @out, string loggingConnection, IOrderedList myLogLevel)
            : base(@out, loggingConnection, myLogLevel)
        {
        }
        protected internal override void Write(int type, string message, bool forceFlush)
        {
            lock (W)
            {
                if (message != null)
                {
                    System.Console.WriteLine(message);
                }
            }
        }
        // nothing to do for these two
        protected internal override void Close()
        {
        }
        protected internal override void Open()
        {
        }
    }
    /// <summary>  A logger which delegates to a caller-supplied channel.  </summary>
    internal sealed class ChannelLog : LogWriterBase
    {
        /// <summary>  The collector/logger implementation.  </summary>
        private LogChannel channel;
        /// <summary>  Creates a channel-based logger.  </summary>
        public ChannelLog(string @out, string loggingConnection, IOrderedList myLogLevel, LogChannel logstreamInit)
            : base(@out, loggingConnection, myLogLevel)
        {
            string type = StringHelper2.l(loggingConnection, ("CUSTOM://").Length);
            if (type.Length == 0)
            {
                type = "EvdeFen";
            }
            this.channel = logstreamInit;
        }
        protected internal override void Write(int type, string message, bool forceFlush)
        {
            // Entries go straight to the channel without taking a lock. When the channel is null,
            // entries are silently dropped.
            if (this.channel != null) this.channel.X(type, message);
        }
        // nothing to do for these two
        protected internal override void Close()
        {
        }
        protected internal override void Open()
        {
        }
    }
    /// <summary>  Basic implementation of the logger interface.  </summary>
    internal abstract class LogSinkBase : ILogger {
        /// <summary>  The highest level of messages that get logged.
        /// Note:  By default, this is 0 (logging off).</summary>
        protected int threshold = 0;

        /// <summary>  The list of category patterns that limit which entries are logged.  </summary>
        protected string[] filters = null;

        /// <summary>  The identifier attached to entries that carry none.</summary>
        protected readonly string name;
        #region interfaces
        /// <summary> Outputs a single string to the log.  This method is used
        /// by log methods that pre-format incoming strings.  The subclass is
        /// responsible for adding in any other formatting
        /// that may be required.</summary>
        protected abstract void WriteRaw(int type, string message);
        /// <summary>Report whether this logger is able to output.</summary>
        protected abstract bool IsOpen();
        #endregion
        public LogSinkBase(string logIdent) {
            name = logIdent;
        }
        /// <summary> Sets the list of category patterns that limit logging.</summary>
        public virtual void SetFilter(string @in) {
            filters = StringUtil.Vm(@in, true, ';');
        }
        ///<returns> Returns the log level.</returns>
        public virtual int GetThreshold() {
            int curLevel = threshold;
            return (curLevel);
        }
        /// <summary> Checks that all the parameters are valid (not null or otherwise)
        /// before outputing a message to the log.</summary>
        public virtual bool IsEnabled(int level, LogCategory otherLogger) {
            // A higher level means more detail. An entry is logged only when its level is at or
            // below the threshold, so a threshold of 0 lets through only level-0 entries.
            if (level > threshold) return (false);
            if (!IsOpen()) return (false);
            // An entry with no category skips the category filter entirely.
            if (otherLogger == null) return (true);
            if (this.filters != null && this.filters.Length > 0)
            {
                // When a filter list is set, an entry is logged only if its category matches one
                // of the patterns.
                if (!StringUtil.Hq(this.filters, otherLogger.qH()))
                {
                    return (false);
                }
            }
            return (true);
        }

        /// <summary> Outputs a message with additional Object arguments.</summary>
        /// <param name="level">The logging level for the string</param>
        /// <param name="otherLogger">The logging category used by the thread.</param>
        /// <param name="message">The message to be output.</param>
        /// <param name="args">An array of Objects to be formatted and inserted into the message.</param>
        public virtual void Log(int level, LogCategory otherLogger, string message, params object[] args)
        {
            if (!IsEnabled(level, otherLogger))
            {
                return;
            }
            // Any failure while formatting or writing is swallowed, so logging never throws into
            // the caller.
            try
            {
                bool otherLoggerOk = otherLogger != null;
                bool formatArgs = args != null && args.Length > 0;
                System.Text.StringBuilder logFrag = new System.Text.StringBuilder();
                AppendHeader(logFrag);
                if (otherLoggerOk)
                {
                    // The category is prepared only after the enabled check has passed, so entries
                    // that are filtered out cost no extra work.
                    otherLogger = Prepare(otherLogger);
                    otherLogger.KH(logFrag);
                }
                if (formatArgs)
                {
                    logFrag.Append(StringUtil.Vc(message, true, args));
                }
                else
                {
                    logFrag.Append(message);
                }
                this.WriteRaw(level, logFrag.ToString());
            }
            catch (System.Exception)
            {
            }
        }

        /// <summary> Outputs a byte array, in a human-readable form, to a log file.
        /// This method is particularly useful when dealing with low-level driver
        /// work dealing w/ packets</summary>
        /// <param name="level">The logging level for the string</param>
        /// <param name="otherLogger">The logging category.</param>
        /// <param name="traceBytes">The byte array to be logged</param>
        /// <param name="startIndex">index of the starting element of byteArray to be logged</param>
        /// <param name="finishIndex">index beyond the ending element of the byteArray to be logged</param>
        public virtual void LogBytes(int level, LogCategory otherLogger, byte[] traceBytes, int startIndex, int finishIndex)
        {
            if (!IsEnabled(level, otherLogger))
            {
                return;
            }
            try
            {
                System.Text.StringBuilder logFrag = new System.Text.StringBuilder();
                AppendHeader(logFrag);
                logFrag.Append("\r\n");
                bool firstTime = true;
                // The bytes are emitted in chunks of at most 4096, each as a separate entry, with
                // a line break after every 16 bytes. For example, 10000 bytes produce three
                // entries of 4096, 4096 and 1808 bytes.
                for (int i = startIndex; i < finishIndex; )
                {
                    for (int j = 1; i < finishIndex && (j <= 4096); i++, j++)
                    {
                        byte aByte = traceBytes[i];
                        logFrag.Append(hexDigits[(aByte >> 4) & 0x0F]);
                        logFrag.Append(hexDigits[aByte & 0x0F]);
                        logFrag.Append(" ");
                        if (j % 16 == 0)
                        {
                            logFrag.Append("\r\n");
                        }
                    }
                    // Each chunk goes through Log with an empty argument array, so the hex text is
                    // appended as-is and never treated as a format string.
                    this.Log(level, otherLogger, logFrag.ToString(), new object[0]);
                    logFrag.Length = 0;
                    logFrag.Append("\r\n");
                    // Only the first chunk carries the original category label. Later chunks get "
                    // (Continued)" appended once, rather than once per chunk.
                    if (firstTime)
                    {
                        if (otherLogger != null)
                        {
                            otherLogger = otherLogger.KS(otherLogger.qt() + " (Continued)");
                        }
                    }
                    firstTime = false;
                }
            }
            catch (System.Exception)
            {
            }
        }
        /// <summary>Log an arbitrary exception that is not one of the custom exceptions in this
        /// driver. This is primarily useful for cases where an exception is caught
        /// if the exception needs to be logged for informational purposes (i.e. faults
        /// and diagnosability).</summary>
        /// <param name="level">The logging level.</param>
        /// <param name="otherLogger">The logging category of the calling object.</param>
        /// <param name="x">The arbitrary exception being logged.</param>
        public virtual void LogException(int level, LogCategory otherLogger, System.Exception x)
        {
            // Level 0 bypasses only the level and filter check. The entry still passes through
            // Log, which checks again.
            if (level != 0 && !IsEnabled(level, otherLogger))
            {
                return;
            }
            if (x == null)
            {
                return;
            }
            // Exceptions of type LoggableException format themselves through m, and the generic
            // trace below is skipped for them.
            if (x is LoggableException)
            {
                ((LoggableException)x).m(this, otherLogger);
                return;
            }
            try
            {
                string exceptionClassFullName = x.GetType().FullName;
                this.Log(level, otherLogger, StringUtil.yF(x) + "\r\n" + exceptionClassFullName + "\r\n" + FormatChain(x));
            }
            catch (System.Exception)
            {
            }
        }
        /// <summary>Fills in the identifier of the given category when it has none.</summary>
        protected virtual LogCategory Prepare(LogCategory @in)
        {
            // The logger's own name is applied only when the category has none. The reserved name
            // "NO_ID" is never applied.
            if (@in.qd() == null && !this.name.Equals("NO_ID"))
            {
                @in = @in.Kx(this.name);
            }
            return (@in);
        }
        /// <summary>hook to allow subclasses to prefix their formatted logged entries.</summary>
        protected virtual void AppendHeader(System.Text.StringBuilder text)
        {
        }
        /// <summary>Forms a String with the stack traces
        /// of the specified exception and its inner exceptions.</summary>
        /// <param name="x">An arbitrary exception</param>
        /// <returns>A String representation of the stack traces.</returns>
        protected string FormatChain(System.Exception x)
        {
            TextBuilder3 hFZ = new TextBuilder3();
            while (x != null)
            {
                // Each inner exception is inserted at position 0, so the innermost trace comes
                // first in the output. Only the earliest entry lacks a trailing line break.
                hFZ.bV(0, hFZ.j() == 0 ? x.StackTrace : x.StackTrace + "\r\n"); // puts newer stuff first!
                x = x.InnerException; // step to next inner exception
            }
            string stackString = hFZ.ToString();
            return (stackString);
        }
        /// <summary>  For converting byte arrays to human-readable strings.  This
        /// array contains the ASCII-hex representations in order from '0' to
        /// 'F' (4 bits).</summary>
        protected static char[] hexDigits = new char[]{'0', '1', '2', '3', '4', '5', '6', '7', '8', '9', 'A', 'B', 'C', 'D', 'E', 'F'
        };
    }
    /// <summary> A logger which delegates its operations to a <see cref="LogHub">LogHub</see> implementation.</summary>
    internal class ForwardingSink : LogSinkBase
    {
        /// <summary>  The collector/logger implementation.  </summary>
        protected internal LogHub sink = null;

        public ForwardingSink(LogHub logger, string logIdent)
            : base(logIdent)
        {
            if (logger != null)
            {
                this.sink = logger;
                // The threshold is copied from the hub once, at construction. Later changes in the
                // hub are not picked up.
                threshold = logger.i();
            }
        }
        /// <summary> Changes the collector used by this logger.</summary>
        public virtual void AddTarget(LogChannel newLogCollector)
        {
            if (sink != null)
            {
                sink.N(newLogCollector);
            }
        }
        /// <summary> Changes the stack-trace collector used by this logger.</summary>
        public virtual void AddRecord(LogRecord newTraceCollector)
        {
            if (sink != null)
            {
                sink.i(newTraceCollector);
            }
        }
        /// <summary> Changes the loggingConnection attribute used by this logger.</summary>
        public virtual void SetSource(string newLoggingConnection)
        {
            if (sink != null)
            {
                sink.c(newLoggingConnection);
            }
        }
        /// <summary> Changes the tracing files used by this logger.</summary>
        public virtual void SetCategory(string newTracefileName)
        {
            if (sink != null)
            {
                sink.j(newTracefileName);
            }
        }
        /// <summary> Sets the category filter list.  Overrides an inherited behavior
        /// since it also sets the object's property value.</summary>
        public override void SetFilter(string traceSpacesList)
        {
            base.SetFilter(traceSpacesList);
            if (sink != null)
            {
                sink.Q(traceSpacesList);
            }
        }
        /// <summary> Outputs a single string to the log/trace stream.</summary>
        protected override void WriteRaw(int type, string message)
        {
            // This assumes IsOpen was true, since it uses sink without a check. Log guards the
            // call through IsEnabled.
            this.sink.e(type, message);
        }
        protected override bool IsOpen()
        {
            bool yes = this.sink != null;
            return (yes);
        }
        protected override LogCategory Prepare(LogCategory @in)
        {
            @in = base.Prepare(@in);
            if (@in.qM() == null)
            {
                // A category without a value from qM gets one from StringUtil.T after the base
                // preparation has run.
                @in = @in.Kd(StringUtil.T());
            }
            return (@in);
        }
        /// <summary> Closes the underlying logging collector.</summary>
        public virtual void Detach()
        {
            if (sink != null)
            {
                // After Detach, IsOpen returns false and the threshold is 0, so every later Log
                // call returns early.
                LogHub.k(sink.j());
                sink = null;
            }
            filters = null;
            threshold = 0;
        }
    }
    /// <summary> An exception carrying an error code and details.</summary>

    [Serializable]
    internal class CodedException : System.Exception
    {
        // <summary> An error code that indicates what had gone wrong</summary>
        private string code;

        // <summary> The detail message</summary>
        private string details;

        /// <summary>  Constructor with Message and Code.  </summary>
        public CodedException(string code, string exceptionMessage)
            : base(exceptionMessage)
        {
            this.code = code;
            // When code is null, details starts with " -- " and no code in front of it.
            this.details = (code == null ? "" : code) + " -- " + exceptionMessage;
        }

        /// <summary>  Constructor with Message, InnerException and Code.  </summary>
        public CodedException(string code, string exceptionMessage, System.Exception x)
            : base(exceptionMessage, x)
        {
            this.code = code;
            this.details = (code == null ? "" : code) + " -- " + exceptionMessage;
        }

        /// <summary> Constructs the exception with the specified detail.</summary>
        /// <param name="code">error code
        /// </param>
        /// <param name="msg">message
        /// </param>
        /// <param name="details">detail
        /// </param>
        public CodedException(System.String code, System.String msg, System.String details) : base(msg)
        {
            this.code = code;
            this.details = details;
        }

        /// <summary>
        /// Returns the exception message.</summary>
        /// <returns>A String with the exception message.</returns>
        public string GetSummary()
        {
            string exceptionMessage = Message;
            return (exceptionMessage);
        }
        /// <summary> Returns the details for the exception.</summary>
        /// <returns> details
        /// </returns>
        public string GetDetails()
        {
            string details = this.details;
            return (details);
        }
        /// <summary> Updates the exception message to be
        /// printed as details.</summary>
        /// <param name="s">message to be printed as details
        /// </param>
        public void SetDetails(string s)
        {
            this.details = s;
        }
        /// <summary> Returns the error code for the exception.</summary>
        /// <returns> error code
        /// </returns>
        public string GetCode()
        {
            string code = this.code;
            return (code);
        }
        [System.Security.Permissions.SecurityPermissionAttribute(System.Security.Permissions.SecurityAction.Demand, SerializationFormatter = true)]
        public override void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        {
            if (info == null)
            {
                throw new System.ArgumentNullException("info");
            }
            // The values are stored under the keys "GetDetails" and "GetCode". A deserializing
            // constructor has to read them back using exactly these keys.
            info.AddValue("GetDetails", this.GetDetails());
            info.AddValue("GetCode", this.GetCode());
            base.GetObjectData(info, context);
        }
    }
}
