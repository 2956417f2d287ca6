/*
 * Three streams and a session cooperate to move bytes between a socket and local storage.
 * LocalFileStream writes to a SeekableFile, and MemoryCaptureStream collects bytes in a
 * BufferStream that it hands to a SessionListener on Close. Either stream can serve as a
 * TransferSession writer. TransferSession keeps an integer state that Start, SetPendingData,
 * Resume and the connection callbacks change. A foreground worker thread running Run acts on that
 * state: it sends a queued buffer or the reader's contents, or waits while received chunks go to
 * the writer, passing data through an optional CompressionCodec. Progress, logs, errors and
 * completion are forwarded to the owning listener until Abort clears it.
 */
using System;
using System.Security;
using System.Security.Cryptography;
using System.Net.Sockets;
using System.Diagnostics;

namespace Compression {
  /// <summary>
  /// A byte stream that writes to a local file.
  /// </summary>
  internal sealed class LocalFileStream : ByteStream {

    #region Export File



    /// <summary>
    /// Null once Close has run; Write, SetPosition and GetPosition throw IOException while it is
    /// null.
    /// </summary>
    private SeekableFile file = null;
    #endregion

    #region ByteStream Overrides

    /// <summary>
    /// When Q() is false, the file is made with Vj() and opened read-write. Otherwise a non-append
    /// open needs u() and then Vj() to succeed before reopening, and each failing step throws
    /// IOException with its own message. Append mode opens the existing file without those steps.
    /// </summary>
    public LocalFileStream(string fileName, bool append) {
      FileHelper file = new FileHelper(fileName);
      if (!file.Q()) {
        if (!file.Vj()) {
          throw new System.IO.IOException("Failed to create file.");
        }
        this.file = new SeekableFile(fileName, "rw");
      } else {
        if (!append) {
          if (!file.u()) {
            throw new System.IO.IOException("Failed to delete old file.");
          }
          if (!file.Vj()) {
            throw new System.IO.IOException("Failed to create file.");
          }
          this.file = new SeekableFile(fileName, "rw");
        }
        else {
          this.file = new SeekableFile(fileName, "rw");
          this.SetPosition(this.GetPosition());
        }
      }
    }

    /// <summary>
    /// Write the specified byte to the stream.
    /// </summary>
    ///
    /// <param name="b">The byte to be written on the stream</param>
    public override void WriteByte(int b) {
      // Only the low 8 bits are kept, so 0x1FF is written as 0xFF; the byte goes through Write and
      // therefore through its closed check.
      this.Write(new Byte[] { (byte)(b & 0xFF) }, 0, 1);
    }

    /// <summary>
    /// Write the specified byte array to the stream.
    /// </summary>
    ///
    /// <param name="b">The byte array to be written</param>
    /// <param name="off">The index to the start of the data to be written</param>
    /// <param name="len">The number of bytes to write</param>
    public override void Write(Byte[] b, int off, int len) {
      if (this.file == null) {
        throw new System.IO.IOException("The file is closed.");
      }
      this.file.e(b, off, len);
    }

    /// <summary>
    /// Close the stream.
    /// </summary>
    ///
    public override void Close() {
      // Clearing the field makes a second Close do nothing and makes later calls throw.
      if (this.file != null) {
        this.file.T();
        this.file = null;
      }
    }

    /// <summary>
    /// Sets the file position.
    /// </summary>
    ///
    public void SetPosition(long a) {
      if (this.file == null) {
        throw new System.IO.IOException("The file is closed.");
      }
      this.file.T(a);
    }

    /// <summary>
    /// Gets the file position.
    /// </summary>
    ///
    public long GetPosition() {
      if (this.file == null) {
        throw new System.IO.IOException("The file is closed.");
      }
      return this.file.v();
    }

    #endregion
  }
  /// <summary>
  /// A data session that sends a buffer or a file over a socket, or receives data into a stream,
  /// optionally compressing the transferred data, and reports its progress to the owning listener.
  /// </summary>
  internal sealed class TransferSession : SessionBase {

    #region Member Variables

    /// <summary>
    /// The owning listener. Null once the session has been aborted.
    /// </summary>
    private SessionListener owner = null;

    /// <summary>
    /// When set, the state-5 branch of Run sends this buffer once instead of reading from reader,
    /// then clears it.
    /// </summary>
    private byte[] pendingData = null;
    /// <summary>
    /// Source read chunk by chunk when sending a file; it is closed and cleared when sending ends
    /// or by Abort.
    /// </summary>
    private ByteStream reader = null;
    /// <summary>
    /// Sink for received chunks in state 7; it is closed on disconnect, on a write error, or by
    /// Abort.
    /// </summary>
    private ByteStream writer = null;
    /// <summary>
    /// Chosen by Start: true takes the AC(true) path, false takes the c(true, false) path.
    /// </summary>
    private bool listenMode = true;
    private bool compressionEnabled = false;
    /// <summary>
    /// Level on a 0 to 9 scale, passed to the codec scaled to 0 to 6, so the default 7 becomes
    /// (int)(7 / 9.0 * 6) = 4.
    /// </summary>
    private Int32 compressionLevel = 0x7;
    private CompressionCodec codec = null;

    /// <summary>
    /// Thread object for the connection thread.  Null if the thread is not running.
    /// </summary>
    private System.Threading.Thread thread = null;
    /// <summary>
    /// Values: 0 idle, 1 started, 2 connection opened, 3 connected, 4 data queued before
    /// connecting, 5 sending, 6 resume requested before connecting, 7 receiving, 8 finished.
    /// </summary>
    private Int32 state = 0;

    /// <summary>
    /// Running byte count for progress reports; Run seeds it with resumeOffset, so counts are
    /// absolute positions.
    /// </summary>
    private Int64 transferred = 0;
    private Int64 resumeOffset = 0;
    /// <summary>
    /// Last error of the current transfer; nonzero values are reported and passed to
    /// NotifyFinished.
    /// </summary>
    private Int32 errorCode = 0;
    private string errorMessage = "";

    #endregion

    /// <summary>
    /// Compression stays off until SetCompression(true), which repeats the Va and go calls made
    /// here.
    /// </summary>
    public TransferSession(SessionListener owner, object tag) : base(tag) {
      this.owner = owner;
      this.Va(false);
      this.go(ByteDefaults.ekh);
      this.gk(0x10000);
      this.j(100, 1);
      ProcessSettings.qKE(true);
    }
    
    /// <summary>
    /// Enables or disables compression of the transferred data.
    /// </summary>
    public void SetCompression(bool a) {
      this.compressionEnabled = a;
      if (a) {
        this.codec = new CompressionCodec();
        // Truncating scale from 0–9 to 0–6: 9 gives 6, and 1 gives (int)0.67 = 0.
        this.codec.P((int)((double)this.compressionLevel / (double)9 * (double)6));
        this.Va(false);
        this.go(ByteDefaults.ekh);
      }
      else {
        if (this.codec != null) {
          // The codec is released with i() before being dropped; OnDisconnected does the same.
          this.codec.i();
          this.codec = null;
        }
      }
    }

    public Int32 GetCompressionLevel() {
      return this.compressionLevel;
    }
    public void SetCompressionLevel(Int32 a) {
      this.compressionLevel = a;
      // Applies at once to an existing codec; otherwise the level is used when
      // SetCompression(true) creates one.
      if (this.codec != null) {
        this.codec.P((int)((double)this.compressionLevel / (double)9 * (double)6));
      }
    }

    public Int64 GetResumeOffset() {
      return this.resumeOffset;
    }
    /// <summary>
    /// Must be set before Start, because Run reads it once at startup and resets it to 0 when it
    /// exits.
    /// </summary>
    public void SetResumeOffset(Int64 a) {
      this.resumeOffset = a;
    }
    
    /// <summary>
    /// The thread is a foreground thread, so the process stays alive until Run returns. A
    /// PgpException from the setup calls clears the thread and is rethrown, and the state stays 1.
    /// </summary>
    public void Start(bool a) {
      this.listenMode = a;
      this.state = 1;
      try {
        this.thread = new System.Threading.Thread(new System.Threading.ThreadStart(Run));
        this.thread.IsBackground = false;
        if (this.listenMode) {
          HU(false);
          AC(true);
        }
        else {
          HU(false);
          this.c(true, false);
        }
        this.thread.Start();
      }
      catch (PgpException e) {
        this.thread = null;
        throw e;
      }
    }
    public override void SetPendingData(byte[] a) {
      this.pendingData = a;
      // In any state but 3, the data is queued as state 4, which OnConnected turns into 5; when
      // already connected it goes straight to 5, where Run sends it.
      this.state = this.state == 3 ? 5 : 4;
    }

    public void Resume() {
      // Same pattern as SetPendingData: from state 3, receiving begins at once as state 7;
      // otherwise state 6 waits for OnConnected.
      this.state = this.state == 3 ? 7 : 6;
      if (this.state == 7) {
        this.BeginReceiving();
      }
    }

    /// <summary>
    /// Stops the session and closes its streams.
    /// </summary>
    public void Abort() {
      // Guarded by owner, which is cleared below, so only the first call does work. From then on
      // every report to the owner is dropped.
      if (this.owner != null) {
        this.LogDebug("Destroying the DI immediately. Closing input and output stream.");

        if (this.N()) {
          AC(false);
          this.LogDebug("Destroying the DI immediately. Stop listening for DI.");
        }
        this.owner = null;
        // State 8 makes Run leave its loop at the next check.
        this.state = 8;
        this.HR(false);
      if (this.reader != null) {
        // Close failures are swallowed; the field is cleared in finally either way.
        try {
          this.reader.Close();
        }
        catch (System.Exception e) {
        }
        finally {
          this.reader = null;
        }
      }
      if (this.writer != null) {
        try {
          this.writer.Close();
        }
        catch (System.Exception e) {
        }
        finally {
          this.writer = null;
        }
      }
      }

    }
    public bool IsIdle() {
      return this.state == 0;
    }

    public bool IsActive() {
      // True in states 2 and 3 only, not while sending or receiving.
      return this.state == 3 || this.state == 2;
    }
    public bool IsReceiving() {
      // True only in state 5, the state in which Run sends.
      return this.state == 5;
    }
    public void SetReader(ByteStream r) {
      this.reader = r;
    }
    public void SetWriter(ByteStream s) {
      this.writer = s;
    }

    public override void OnError(PgpException e) {
      base.OnError(e);
      if (e == null) {
        // Takes the same ekt lock that Run holds for its whole loop.
        lock (ekt) {
          EdiHashLookup.k(ekt);
          EdiHashLookup.B(ekt, 1);
        }
      }
    }
    public override void ReportException(System.Exception e) {
      if ((e != null) && (this.owner != null)) {
        this.owner.SE(e);
      }
    }

    protected internal override bool CanSend() {
      return !tS();
    }
    protected internal override bool RegisterSocket(Socket s) {
      this.LogDebug("Begin registerSocket");
      string tmp;
      // The owner's tM() value replaces tmp only when tmp equals owner.Sc(), differs from tM(),
      // and owner.B() is true; otherwise tmp itself goes to HC. owner is used without a null
      // check, so this must run before Abort.
      if (!(tmp = EdiHashLookup.B(s)).Equals(this.owner.Sc()) || tmp.Equals(this.owner.tM()) || !this.owner.B()) {
        this.HC(tmp);
      }
      else {
        this.HC(this.owner.tM());
      }
      this.gB(EdiHashLookup.z(s));
      base.c(false);
      this.dy(s);
      this.c(true, false);
      this.LogDebug("End registerSocket");

      // Always reports success.
      return true;
    }
    protected internal override void OnConnectionOpened(object o) {
      // States 4 and 6 are kept so that OnConnected can still see the queued send or resume
      // request.
      if (this.state != 4 && this.state != 6) {
        this.state = 2;
      }
    }

    public override void OnConnected(Int32 error, string msg) {
      // Success moves 6 to 7, 4 to 5, and any other state to 3; a queued resume starts receiving
      // right away.
      if (error == 0) {
        if (state == 6) {
          state = 7;
        }
        else {
          if (state == 4) {
            state = 5;
          }
          else {
            state = 3;
          }
        }
        this.LogVerbose("DI connected.");
        if (state == 7) {
          this.BeginReceiving();
        }
        lock (ekt) {
          EdiHashLookup.k(ekt);
        }
      }
      else {
        this.LogVerbose("DI failed to connect. " + msg);
        // Failure ends the session; Run then leaves its loop without recording the 211 error.
        state = 8;
      }
    }

    public override void OnDisconnected(Int32 status_code, string msg) {

      // The codec is released first, whatever the state.
      if (this.codec != null) {
        this.codec.i();
        this.codec = null;
      }
      // Only a receiving session finishes here: the writer is closed and the owner gets
      // NotifyFinished with direction 0 and any stored error. A send finishes in Run instead.
      if (state == 7) {
        try {
          if (this.writer != null) {
            this.writer.Close();
          }
        }
        catch (System.IO.IOException e) {
          this.ReportError(305, "Filed to close receiving file stream.");
        }
        this.writer = null;
        this.NotifyFinished(0, errorCode, errorMessage);
      }
      state = 8;
      // Logged before Abort, because Abort clears owner and Log then does nothing.
      this.LogVerbose("DI disconnected.");
      this.Abort();
      lock (ekt) {
        EdiHashLookup.k(ekt);
      }
    }
    
    public override void OnDataReceived(byte[] sData, bool wP) {
      // Chunks arriving outside state 7 are dropped.
      if (this.state == 7) {
        if (this.codec != null) {
          // The codec output replaces the chunk, so transferred and NotifyData use the length
          // after the codec. The send path in Run instead counts bytes read before the codec.
          sData = this.codec.T(sData,0,sData.Length);
        }
        this.transferred += sData.Length;
        try {
          this.writer.Write(sData, 0, sData.Length);
          this.NotifyData(0, this.transferred, sData);
        }
        catch (System.IO.IOException e) {
          string msg = "Can't write to LocalFile: " + PgpException.o(e);
          this.errorCode = 206;
          this.errorMessage = "Error on receiving data: " + msg;
          this.ReportError(this.errorCode, this.errorMessage);
        }
        finally {
          // errorCode is nonzero after the catch above or an earlier error. The writer is then
          // closed and NotifyFinished is sent, before Abort clears owner and sets state 8.
          if (this.errorCode != 0) {
            try {
              this.writer.Close();
            }
            catch (System.IO.IOException e) {
              this.ReportError(305, "Filed to close receiving file stream.");
            }
            this.writer = null;
            this.NotifyFinished(0, errorCode, errorMessage);
            this.Abort();
          }
        }
      }
    }

    public override void ReportError(Int32 iE, string sErrMsg) {
      // Code 10053 only goes to the info log and is not forwarded to the owner as an error.
      if (iE == 10053) {
        this.LogInfo(sErrMsg);
      } else {
        if (this.owner != null) {
          this.owner.y(this, iE, sErrMsg);
        }
      }
    }

    public override void ReportProgress(Int32 iErrCode) {
      base.ReportProgress(iErrCode);
      if (this.owner != null) {
        this.owner.o(this, iErrCode);
      }
    }

    public override void ReportStatus(string z) {
      if (this.owner != null) {
        this.owner.a(this, z);
      }
    }

    /// <summary>
    /// Each forwarder checks owner, so after Abort all reports are dropped.
    /// </summary>
    public override void Log(Int32 gh, string L, string L2) {
      if (this.owner != null) {
        this.owner.a(this, gh, L, L2);
      }
    }

    /// <summary>
    /// Method to notify the owner that processing of the file has started.
    /// </summary>
    /// <param name="i">Integer identifying whether the file is being sent or read.</param>
    public void NotifyState(Int32 i) {
      if (this.owner != null) {
        this.owner.z(i);
      }
    }

    /// <summary>
    /// Method to notify the owner that progress is being made to process the file.
    /// </summary>
    /// <param name="dir">Integer identifying whether the file is being sent or read.</param>
    public void NotifyData(int dir, Int64 fsize, byte[] dataBuffer) {
      if (this.owner != null) {
        this.owner.s(dir, fsize, dataBuffer);
      }
    }


    public void NotifyFinished(Int32 dir, Int32 error, string msg) {
      if (this.owner != null) {
        this.owner.i(dir, error, msg);
      }
    }

    #region Private/Internal Methods

    private void LogInfo(string sMsg) {
      // Levels: 1 info, 2 verbose, 3 debug; the third argument is the label.
      this.Log(1, sMsg, "Info");
    }

    private void LogVerbose(string sMsg) {
      this.Log(2, sMsg, "Verb");
    }

    private void LogDebug(string sMsg) {
      this.Log(3, sMsg, "Debug");
    }

    /// <summary>
    /// NotifyState uses direction 0 for receiving, while Run uses 1 for sending; HU(true) follows
    /// here, whereas Start calls HU(false).
    /// </summary>
    private void BeginReceiving() {
      this.LogVerbose("DI starting to receive data.");
      if (this.codec != null) {
        this.LogDebug("DI ModeZ enabled for receiving file. ModeZLevel = " + this.GetCompressionLevel());
      }
      this.NotifyState(0);
      this.HU(true);
    }


    private void Run() {
      // Run holds ekt for its entire life; OnConnected, OnDisconnected and OnError lock the same
      // object.
      lock (ekt) {

        this.LogDebug("DI starting connection...");
        // A resume starts the count at the offset; with 4096, the report after a 1000-byte chunk
        // shows 5096.
        if (this.resumeOffset > 0) {
          this.transferred = this.resumeOffset;
        }
        while (true) {
          switch (this.state) {
            #region 8 - Ready for garbage collection
            case 8:
              // This only leaves the switch; the check after it ends the loop because the state is
              // 8.
              break;
            #endregion 8 - Ready for garbage collection
            #region 5 - Sending data
            case 5:
              // A queued buffer takes priority over reader; it is sent in one call, compressed as
              // a whole when a codec is set.
              if (this.pendingData != null) {
                try {
                  this.LogVerbose("DI starting to send data. data is " + this.pendingData.Length + " bytes");
                  this.LogDebug("DI send data:\r\n" + ArrayUtilities.iH(this.pendingData));

                  if (this.codec != null) {
                    this.LogDebug("DI ModeZ enabled for sending data. ModeZLevel = " + this.GetCompressionLevel());
                    byte[] tmp = this.codec.i(this.pendingData, 0, this.pendingData.Length);
                    this.Q(tmp, 0, tmp.Length, 3);
                  }
                  else {
                    this.Q(this.pendingData, 0, this.pendingData.Length, 3);
                  }
                  this.LogDebug("DI finished sending data.");
                }
                catch (System.Exception e) {
                  this.errorCode = 204;
                  this.errorMessage = "Error on sending data: " + PgpException.o(e);
                  this.ReportError(this.errorCode, this.errorMessage);
                }
                finally {
                  // Whatever the outcome, the buffer is dropped and the session aborted, which
                  // sets state 8.
                  this.pendingData = null;
                  this.Abort();
                }
              }
              else {
                if (this.reader != null) {
                  this.errorCode = 0;
                  this.errorMessage = "";

                  try {
                    // Chunk size comes from pD(), or 65536 (0x10000) when that returns 0.
                    Byte[] data = new Byte[this.pD() == 0 ? 0x10000 : this.pD()];
                    int cnt = 0;

                    this.NotifyState(1);
                    this.LogVerbose("DI starting to send file.");

                    if (this.codec != null) {
                      this.LogDebug("DI ModeZ enabled for sending file. ModeZLevel = " + this.GetCompressionLevel());
                    }
                    // Reading stops when Cq returns 0 or less, or when reader has been cleared.
                    while ((this.reader != null) && ((cnt = this.reader.Cq(data, 0, data.Length)) > 0)) {
                      // When tS() turns false the loop stops before this chunk is sent, with an
                      // error.
                      if (!this.tS()) {
                        this.errorCode = 204;
                        this.errorMessage = "Connection closed before the file was sent.";
                        break;
                      }
                      // Each chunk is compressed on its own; transferred grows by cnt, the bytes
                      // read before compression.
                      if (this.codec != null) {
                        byte[] packed = this.codec.i(data, 0, cnt);
                        this.Q(packed, 0, packed.Length, 3);
                      }
                      else {
                        this.Q(data, 0, cnt, 3);
                      }
                      this.transferred += cnt;
                      this.NotifyData(1, this.transferred, ByteDefaults.ekh);
                    }
                  }
                  catch (PgpException e) {
                    // A code already set is kept; otherwise the exception's own code and message
                    // are used.
                    if (this.errorCode == 0) {
                      this.errorCode = e.y();
                      this.errorMessage = e.o();
                    }
                  }
                  catch (System.IO.IOException e) {
                    this.errorCode = 303;
                    this.errorMessage = "Could not read LocalFile: " + PgpException.o(e);
                  }
                  catch (System.Exception e) {
                    this.errorCode = 204;
                    this.errorMessage = "Could not read LocalFile: " + PgpException.o(e);
                  }
                  finally {
                    // Errors are reported before the reader is closed, and NotifyFinished runs
                    // before Abort because Abort clears owner.
                    if (this.errorCode != 0) {
                      this.ReportError(this.errorCode, this.errorMessage);
                    }
                    this.LogVerbose("DI finished sending file." + (this.errorCode == 0 ? "" : "Error: " + this.errorMessage));
                    try {
                      if (this.reader != null) {
                        this.reader.Close();
                      }
                    }
                    catch (System.IO.IOException e) {
                      this.ReportError(305, "Failed to close sending file stream.");
                    }
                    this.reader = null;
                    this.NotifyFinished(1, errorCode, errorMessage);
                    this.Abort();
                  }
                }
                else {
                  // With nothing to send, tI() is called and the state is checked again on the
                  // next pass.
                  this.tI();
                }
              }
              break;
            #endregion 5
            #region 7 - Receiving data
            case 7:
              // Repeats tI() until a callback or Abort moves the state away from 7.
              while (this.state == 7) {
                this.tI();
              }
              break;
            #endregion 7
            #region default - Idle loop
            default:
              this.tI();
              break;
            #endregion default

          }
          // The loop goes on only while the state is not 8, the owner is set and owner.tS() is
          // true.
          if (((this.state != 8) && (this.owner != null) && (this.owner.tS()))) {
            continue;
          }
          else {

            if ((this.state != 8)) {
              // Leaving for any reason but state 8 records error 211.
              this.errorCode = 211;
              this.errorMessage = "PI disconnected";
            }
            break;
          }

        } //end of while

        this.LogVerbose("DI exit.");
        // Final cleanup returns the session to state 0 with no thread and resumeOffset 0, so
        // IsIdle reports true.
        this.Abort();
        thread = null;
        state = 0;
        resumeOffset = 0;
      }
    }
    #endregion

  }
  /// <summary>
  /// A byte stream that collects the written data in memory and hands it to the owning listener when closed.
  /// </summary>
  internal sealed class MemoryCaptureStream : ByteStream {
    
    #region Member Variables

    private SessionListener owner = null;
    private BufferStream buffer = null;

    #endregion

    #region ByteStream Overrides

    /// <summary>
    /// With preload, the owner's k() data, when non-empty, is copied in first, so later writes
    /// follow it.
    /// </summary>
    public MemoryCaptureStream(SessionListener owner, bool preload) {

      this.owner = owner;
      this.buffer = new BufferStream();

      if (preload) {
        byte[] d = owner.k();

        if ((d != null) && (d.Length > 0)) {
          this.buffer.CK(d, 0, d.Length);
        }
      }
    }

    /// <summary>
    /// Write the specified byte to the stream.
    /// </summary>
    ///
    /// <param name="b">The byte to be written on the stream</param>
    public override void WriteByte(int b) {

      this.Write(new Byte[] { (byte)(b & 0xFF) }, 0, 1);
    }

    /// <summary>
    /// Write the specified byte array to the stream.
    /// </summary>
    ///
    /// <param name="b">The byte array to be written</param>
    /// <param name="off">The index to the start of the data to be written</param>
    /// <param name="len">The number of bytes to write</param>
    public override void Write(Byte[] b, int off, int len) {
      if (this.buffer == null) {
        throw new System.IO.IOException("The stream is closed.");
      }
      this.buffer.CK(b, off, len);
    }

    /// <summary>
    /// Close the stream.
    /// </summary>
    ///
    public override void Close() {

      if (this.buffer != null) {
        // The collected bytes go to owner.B before ZA runs and the buffer is dropped; later Close
        // calls do nothing, and writes throw.
        this.buffer.ZZ();

        this.owner.B(this.buffer.j());

        this.buffer.ZA();
        this.buffer = null;
      }
    }

    #endregion
  }
}
