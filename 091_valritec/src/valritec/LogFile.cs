using System;
using System.Threading;

namespace valritec {
  /// <summary>
  /// Shared log file, counted by its users and written by a background thread.
  /// </summary>
  internal class LogFile {
    /// <summary>
    /// Lines waiting to be written; also the lock of the writer.
    /// </summary>
    private AhD pending;

    /// <summary>
    /// Upper-case key of the file.
    /// </summary>
    private string key;

    /// <summary>
    /// Path of the file.
    /// </summary>
    private string path;

    /// <summary>
    /// Highest verbosity requested.
    /// </summary>
    private int verbosity;

    /// <summary>
    /// Number of users.
    /// </summary>
    private int refCount;

    /// <summary>
    /// Maximum file size.
    /// </summary>
    private long maxSize;

    /// <summary>
    /// Writer of the file.
    /// </summary>
    private LogWriter writer;

    /// <summary>
    /// Thread running the writer.
    /// </summary>
    private Thread writerThread;

    /// <summary>
    /// Listener that receives the lines instead of the file.
    /// </summary>
    private AcF listener;

    /// <summary>
    /// Open files by key.
    /// </summary>
    private static Ahn registry = new Ahn();

    /// <summary>
    /// Creates a log file.
    /// </summary>
    /// <param name="key">key</param>
    /// <param name="path">path</param>
    private LogFile(string key, string path) {
      this.pending = new AhD();
      this.key = key;
      this.path = path;
      this.verbosity = 0;
      this.maxSize = 0;
      this.refCount = 0;
      this.writer = null;
      this.writerThread = null;
    }

    /// <summary>
    /// Sets the listener.
    /// </summary>
    /// <param name="listener">listener</param>
    public void SetListener(AcF listener) {
      this.listener = listener;
    }

    /// <summary>
    /// Returns the key of the file.
    /// </summary>
    /// <returns></returns>
    public string GetKey() {
      string result = this.key;
      return result;
    }

    /// <summary>
    /// Opens the log file of a path, or adds a user to it.
    /// </summary>
    /// <param name="fileName">file name</param>
    /// <param name="level">verbosity</param>
    /// <param name="maxSize">maximum size</param>
    /// <returns></returns>
    public static LogFile Open(string fileName, int level, string maxSize) { 
      LogFile file;
      string fullPath, fileKey;
      bool lockTaken = false;
      
      LogFile result;
      Ahn registryLock = default(Ahn);
      try {
        // One static lock guards the registry and every reference count, so opening, getting and
        // closing never interleave for the same key.
        System.Threading.Monitor.Enter(registryLock = (LogFile.registry), ref lockTaken);

        file = null;
        fullPath = new Ahm(fileName).Q();
        // An empty or unresolvable name yields null, so callers must check the result before
        // logging.
        if (fullPath == null || fullPath.Length <= 0) {
          result = file;
          return result;
        }
        // Keys are upper-cased, so paths differing only in case share one file and one count.
        fileKey = fullPath.ToUpper();
        if (LogFile.registry.ContainsKey((object) fileKey)) {
          file = (LogFile) LogFile.registry.t(fileKey);
          // A later user can only raise the verbosity, never lower it; the size limit stays the
          // one given by the first opener.
          file.refCount = file.refCount + 1;
          if (level > file.verbosity) {
            file.verbosity = level;
          }
        } else {
          file = new LogFile(fileKey, fullPath);
          file.verbosity = level;
          file.maxSize = Any.m(maxSize);
          file.refCount = 1;
          LogFile.registry.G(fileKey, file);
        }

        result = file;
      } finally {
        if (lockTaken) {
          System.Threading.Monitor.Exit((object)registryLock);
        }
      }
      
      return result;
    }

    /// <summary>
    /// Returns the log file of a path without adding a user.
    /// </summary>
    /// <param name="fileName">file name</param>
    /// <returns></returns>
    public static LogFile Get(string fileName) {
      LogFile file;
      string fullPath, fileKey;
      bool lockTaken = false;
      
      LogFile result;
      Ahn registryLock = default(Ahn);
      try {
        System.Threading.Monitor.Enter(registryLock = (LogFile.registry), ref lockTaken);

        file = null;
        fullPath = new Ahm(fileName).Q();
        if (fullPath == null || fullPath.Length <= 0) {
          result = file;
          return result;
        }
        fileKey = fullPath.ToUpper();
        if (LogFile.registry.ContainsKey((object) fileKey)) {
          file = (LogFile) LogFile.registry.t(fileKey);
        } else {
          // A missing entry gives a new file that is not added to the registry and has no users,
          // so closing its key later does nothing.
          file = new LogFile(fileKey, fullPath);
        }

        result = file;
      } finally {
        if (lockTaken) {
          System.Threading.Monitor.Exit((object)registryLock);
        }
      }
      
      return result;
    }

    /// <summary>
    /// Removes a user; the last one stops the writer.
    /// </summary>
    /// <param name="fileKey">key</param>
    public static void Close(string fileKey) { 
      LogFile file;

      bool lockTaken = false;
      Ahn registryLock = default(Ahn);
      try {
        System.Threading.Monitor.Enter(registryLock = (LogFile.registry), ref lockTaken);

        // Closing an unknown or empty key is ignored, so extra closes do not throw.
        if (Any.Rx(fileKey) || !LogFile.registry.ContainsKey((object) fileKey)) {
          return;
        }
        file = (LogFile) LogFile.registry.t(fileKey);
        file.refCount = file.refCount - 1;
        // Only the user that brings the count to zero stops the writer and removes the entry; the
        // wait happens while the registry lock is held, so other opens block until the writer
        // thread ends.
        if (!(file == null || file.refCount != 0)) {
          file.StopWriter();
          file.WaitForWriter();
          if (LogFile.registry.ContainsKey((object) fileKey)) {
            LogFile.registry.B(fileKey);
          }
        }

      } finally {
        if (lockTaken) {
          System.Threading.Monitor.Exit((object)registryLock);
        }
      }
    }

    /// <summary>
    /// Waits until the writer thread has ended.
    /// </summary>
    public void WaitForWriter() {
      if (!(this.writerThread == null)) {
        // Spins without sleeping until the thread exits; the writer notices the stop on its next
        // pass, which can take up to its 100 millisecond wait.
        do { } while (this.writerThread.IsAlive);
      }
    }

    /// <summary>
    /// Logs a message.
    /// </summary>
    /// <param name="level">level</param>
    /// <param name="message">message</param>
    public void Log(int level, string message) { this.Write(level, message, null, true); }

    /// <summary>
    /// Logs a formatted message.
    /// </summary>
    /// <param name="level">level</param>
    /// <param name="message">message</param>
    /// <param name="args">arguments</param>
    public void Log(int level, string message, string[] args) { this.Write(level, message, args, true); }

    /// <summary>
    /// Writes a message to the listener or the file.
    /// </summary>
    /// <param name="level">level</param>
    /// <param name="message">message</param>
    /// <param name="args">arguments</param>
    /// <param name="addHeader">prefix time and level</param>
    public void Write(int level, string message, string[] args, bool addHeader) {
      string text;
      AUm line;
      string timestamp;
      int start;
      char ch;

      if (Any.Rx(this.path) || message == null) { return; }
      // Level -1 always passes; other levels above the verbosity are dropped only when no listener
      // is set, so a listener receives every level.
      if ((level != -1) && (level > this.verbosity) && (null == this.listener)) { return; }

      text = message;
      if (args != null && args.Length > 0) { text = Any.ky(message, args); }

      line = new AUm();
      // The header is added only for the file; a listener gets the bare text.
      if (!(addHeader && null == this.listener)) {
        line.gE(text);
      } else {
        timestamp = System.DateTime.Now.ToString("yyyy-MM-dd'T'HH:mm:ss.fffzzzz");
        start = 0;
        // Leading line breaks and tabs are kept ahead of the timestamp, so "\nabc" becomes a
        // newline followed by the time, level and "abc".
        for (; (start < text.Length); start = start + 1) {
          ch = text[start];
          if (ch != '\r' && ch != '\n' && ch != '\t') {
            break;
          }
          line.gE(ch);
        }
        line.gE(timestamp).gE("\t").gE((object) level).gE("\t").gE(AUB.v(text, start));
      }

      if (null != this.listener) {
        this.listener.L(line.ToString(), level);
      } else { this.Enqueue(line.ToString()); }
    }

    /// <summary>
    /// Asks the writer to stop.
    /// </summary>
    private void StopWriter() {
      bool lockTaken;
      if (!(this.writer == null)) {
        lockTaken = false;
        AhD pendingLock = default(AhD);
        try {
          // Stop is set under the queue lock so it cannot fall between the writer's own checks
          // made under that lock.
          System.Threading.Monitor.Enter(pendingLock = (this.pending), ref lockTaken);
          this.writer.Stop();
        } finally {
          if (lockTaken) {
            System.Threading.Monitor.Exit((object)pendingLock);
          }
        }
      }
    }

    /// <summary>
    /// Queues a line and wakes the writer.
    /// </summary>
    private void Enqueue(string line) {
      bool lockTaken = false;
      AhD pendingLock = default(AhD);
      try {
        System.Threading.Monitor.Enter(pendingLock = (this.pending), ref lockTaken);

        this.pending.Add((object) line);
        // Restarts the thread when it has ended, since the writer leaves after being idle; the
        // same writer object and file state are reused.
        this.EnsureWriter();
        // Wakes a writer waiting on the queue so the line is written without waiting out the 100
        // millisecond timeout.
        LogFile.Signal(this.pending);
      } finally {
        if (lockTaken) {
          System.Threading.Monitor.Exit((object)pendingLock);
        }
      }
    }

    /// <summary>
    /// Creates the writer and starts its thread when it is not running.
    /// </summary>
    private void EnsureWriter() {
      if (this.writer == null) {
        this.writer = new LogWriter(this.path, this.maxSize, this.pending);
      }

      if (this.writerThread != null && this.writerThread.IsAlive && this.writer.idleExit) {
        this.writerThread.Join();
      }
      if ((this.writerThread == null || !this.writerThread.IsAlive)) {
        this.writer.idleExit = false;
        this.writerThread = new Thread(new ThreadStart(this.writer.Run));
        this.writerThread.Start();
      }
    }

    /// <summary>
    /// Wakes all threads waiting on the object.
    /// </summary>
    /// <param name="target"></param>
    private static void Signal(object target) {
      System.Threading.Monitor.PulseAll(target);
    }

  }
}
