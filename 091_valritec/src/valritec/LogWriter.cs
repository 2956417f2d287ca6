using System;
using System.IO;
using System.Text;
using System.Threading;

namespace valritec {
  /// <summary>
  /// Writes queued lines to a log file on a background thread.
  /// </summary>
  internal sealed class LogWriter {

    // log file
    private System.IO.TextWriter output = null;
    // queued lines, also the lock.
    private AhD queue;
    // log file name.
    private string fileName;
    // max file size.
    private long maxSize;
    // size.
    private long fileSize;
    // bytes not yet flushed.
    private long unflushed;
    // shutdown.
    private bool stopping;
    // ended on idle.
    internal bool idleExit;

    /// <summary>
    /// Creates a writer.
    /// </summary>
    public LogWriter(string fileName, long maxSize, AhD queue) {
      this.fileName = fileName;
      this.maxSize = maxSize;
      this.queue = queue;
      this.fileSize = 0;
      this.unflushed = 0;
      this.stopping = false;
    }

    /// <summary>
    /// Thread body; ends when stopped or idle for two seconds.
    /// </summary>
    public void Run() {
      AhD queueLock = default(AhD);
      this.stopping = false;
      bool stopSeen;
      long idleUntil;
      AhD lines;
      int count, index;
      bool lockTaken, waitLockTaken;

      if (Any.Rx(this.fileName)) {
        this.stopping = true;
        return;
      }

      try {
        this.Open();

        stopSeen = false;

        // The thread ends once two seconds pass with nothing queued; each batch written pushes
        // this deadline back.
        idleUntil = NowMillis() + 2000;

        for (; true;) {
          // The stop flag is read once before draining and checked again after, so lines queued
          // before the stop are written in one last pass.
          if (this.stopping) { stopSeen = true; }
          lockTaken = false;
          try {
            System.Threading.Monitor.Enter(queueLock = (this.queue), ref lockTaken);
            // The batch is copied and the queue cleared under the lock, then written outside it,
            // so loggers are not blocked by file I/O.
            lines = (AhD) this.queue.Clone();
            this.queue.Clear();
            if (lines.Y() == 0 && NowMillis() > idleUntil) { this.idleExit = true; }
          } finally {
            if (lockTaken) {
              System.Threading.Monitor.Exit((object)queueLock);
            }
          }

          count = lines.Y();
          if (this.idleExit) {
            break;
          }
          for (index = 0; index < count; index++) {
            // Only the last line of a batch forces a flush.
            this.WriteLine((string) lines.c(index), (index == count - 1));
          }
          waitLockTaken = false;
          try {
            System.Threading.Monitor.Enter(queueLock = (this.queue), ref waitLockTaken);
            // Returning here still runs the finally below, which closes the file.
            if (this.stopping && stopSeen) { return; }
            if (count == 0) {
              LogWriter.WaitOn(this.queue, 100);
            } else { idleUntil = NowMillis() + 2000; }
          } finally {
            if (waitLockTaken) {
              System.Threading.Monitor.Exit((object)queueLock);
            }
          }
        }
      } catch (Exception) {
      } finally {
        try {
          this.CloseFile();
          this.stopping = true;
        } catch (Exception) {
        }
      }
    }

    /// <summary>
    /// Asks the thread to stop.
    /// </summary>
    public void Stop() {
      this.stopping = true;
    }

    /// <summary>
    /// Opens the file for appending.
    /// </summary>
    private void Open() {
      bool lockTaken = false;
      object fileLock = default(object);
      try {
        // The file lock is static, shared by every writer in the process.
        System.Threading.Monitor.Enter(fileLock = LogWriter.FileLock, ref lockTaken);

        if (this.output == null) {
          this.output = new StreamWriter(this.fileName, true, Encoding.UTF8);
          this.fileSize = new Ahm(this.fileName).c();
          this.unflushed = 0;
        }
      } finally {
        if (lockTaken) {
          System.Threading.Monitor.Exit(fileLock);
        }
      }
    }

    /// <summary>
    /// Writes one line.
    /// </summary>
    /// <param name="line">line</param>
    /// <param name="flush">flush after writing</param>
    private void WriteLine(string line, bool flush) {
      bool lockTaken = false;
      object fileLock = default(object);
      try {
        System.Threading.Monitor.Enter(fileLock = LogWriter.FileLock, ref lockTaken);

        if (this.output == null || line == null) {
          return;
        }

        this.CheckSize();
        this.output.WriteLine(line);
        this.unflushed += Any.Qx(line).Length;
        // Flushes at the end of a batch or once more than 512000 characters are buffered; the file
        // size is reread from disk only after a flush.
        if (!flush && !(this.unflushed > 512000)) {
          return;
        }

        this.output.Flush();
        this.unflushed = 0;
        this.fileSize = new Ahm(this.fileName).c();
      } finally {
        if (lockTaken) {
          System.Threading.Monitor.Exit(fileLock);
        }
      }
    }

    /// <summary>
    /// Closes the file.
    /// </summary>
    private void CloseFile() {
      bool lockTaken = false;
      object fileLock = default(object);
      try {
        System.Threading.Monitor.Enter(fileLock = LogWriter.FileLock, ref lockTaken);
        if (this.output != null) {
          this.output.Close();
        }
        this.fileSize = new Ahm(this.fileName).c();
        this.unflushed = 0;

        this.output = null;
      } finally {
        if (lockTaken) {
          System.Threading.Monitor.Exit(fileLock);
        }
      }
    }

    /// <summary>
    /// Starts a new file once the maximum size is reached.
    /// </summary>
    private void CheckSize() {
      if (this.maxSize <= 0) {
        return;
      }

      // A limit of zero or less turns rollover off; otherwise the flushed size plus buffered
      // characters is compared, so a file can pass the limit by one line.
      if ((this.unflushed + this.fileSize < this.maxSize)) {
        return;
      }

      // The file is closed before the next file is started, so no writer holds it open.
      this.CloseFile();

      Any.x(this.fileName);
      this.Open();
    }

    /// <summary>
    /// Waits on the object for the given milliseconds.
    /// </summary>
    private static void WaitOn(object target, int milliseconds) {
      System.Threading.Monitor.Wait(target, milliseconds);
    }

    /// <summary>
    /// Milliseconds since 1970.
    /// </summary>
    /// <returns></returns>
    private static long NowMillis() {
      // The constant is the tick count at 1970-01-01; local time is used, so a clock change can
      // move the idle deadline.
      long millis = (System.DateTime.Now.Ticks - 621355968000000000)/10000;
      return millis;
    }

    /// <summary>
    /// Lock for file access.
    /// </summary>
    private static object FileLock = new object();

  }
}
