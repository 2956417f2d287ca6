/*
 * Implements the client side of an MLLP framed exchange over a connected TCP session. SendData
 * writes one block as a start byte, a payload taken from a stream, a file or a byte array, and
 * then an end byte and an EOL byte. Under version 2 it blocks until an ACK or NAK frame comes
 * back. Incoming packets reach NotifyDataReceived, which feeds ProcessReceivedData, a four-state
 * parser whose state, pendingAck and bytesReceived fields carry a partly received frame from one
 * packet to the next. Received payload goes through WriteReceivedData to an output stream, a
 * per-block file or the outputData buffer. Framing bytes, timeout and log level come from
 * ApplyConfigSetting, and every notification goes to the owner when the owner implements
 * IMarkerWriter.
 */
using System;
using System.Net.Sockets;
using System.Threading;

namespace QueryRewriting
{
#region ClassMllpClientTransfer

    /// <summary>
    ///   Represents a TCP/IP socket session with a connected remote host; the
    ///   local host is a client.
    /// </summary>
    internal sealed class MllpClientTransfer : SecureTcpClient
    {
#region Fields

        /// <summary>
        /// Destination for received data when no output stream is set; a file with this name is
        /// opened for each data block once state 1 sees that the block is not an acknowledgement.
        /// </summary>
        string outputFileName = "";
        CmsContent outputStream = null;
        ByteBuffer3 outputData = new ByteBuffer3();
        /// <summary>
        /// Writer for the block currently being received. It is non-null only from the first body
        /// byte until the last chunk is written, a write fails, the receive deadline passes or the
        /// connection drops; each of these closes it and sets it back to null.
        /// </summary>
        CmsContent outputFile = null;
        /// <summary>
        /// Holds the bytes that follow a start block byte while fewer than four are on hand, so
        /// that an ACK or NAK frame split across packets can still be matched as a whole in state
        /// 1.
        /// </summary>
        ByteBuffer3 pendingAck = new ByteBuffer3();
        string inputFileName = "";
        CmsContent inputStream = null;
        byte[] inputData = CryptoSettings.a;
        /// <summary>
        /// Protocol version: 2 adds the commit-acknowledgement exchange in both directions, while 1
        /// sends and receives blocks without waiting for or sending ACK or NAK.
        /// </summary>
        int version = 2;
        /// <summary>
        /// Framing bytes: with these defaults an ACK frame is 11, 6, 28, 13 and a NAK frame is 11,
        /// 21, 28, 13 (start block, ACK or NAK, end block, EOL).
        /// </summary>
        byte startBlockChar = 11;
        byte endBlockChar = 28;
        byte eolChar = 13;
        byte ackChar = 6;
        byte nakChar = 21;
        bool ackReceived = false;
        bool nakReceived = false;
        /// <summary>
        /// Parser state kept between received packets: 0 looks for a start block byte, 1 decides
        /// between an acknowledgement frame and a data block, 2 copies body bytes up to the end
        /// block byte, and 3 expects the EOL byte and finishes the block.
        /// </summary>
        int state = 0;
        /// <summary>
        /// Running count of body bytes in the current block, passed with each chunk to
        /// NotifyDataReceived(long, byte[]); it is set to 0 at every start block and is -1 only
        /// before the first one.
        /// </summary>
        int bytesReceived = -1;
        /// <summary>
        /// Absolute deadline that WaitWithTimeout compares with ArrayUtil.t(); -1 means no deadline
        /// is armed.
        /// </summary>
        long receiveDeadline = -1;
        /// <summary>
        /// Configured timeout in seconds. When it is above zero, every received packet re-arms
        /// receiveDeadline, so the limit applies to the gap between packets and not to a whole
        /// block.
        /// </summary>
        int receiveTimeout = 0;
        /// <summary>
        /// Highest level that Log passes on: 1 lets INFO through, 2 also lets VERBOSE through, and
        /// 0 passes nothing.
        /// </summary>
        int logLevel = 1;
        /// <summary>
        /// Text forms of the framing bytes as last configured; ApplyConfigSetting returns these
        /// when a setting is read back instead of formatting the byte.
        /// </summary>
        string startBlockCharText = "0x0B";
        string endBlockCharText = "0x1C";
        string eolCharText = "0x0D";
        string ackCharText = "0x06";
        string nakCharText = "0x15";

        /// <summary>
        /// Set only when the owner implements IMarkerWriter; while it is null, every Notify, Log
        /// and marker hook below does nothing.
        /// </summary>
        IMarkerWriter markerWriter = null;

#endregion

#region Constructors

        /// <summary>
        ///   Constructor; does not initialize any properties.
        /// </summary>
        public MllpClientTransfer(object owner, object userData) : base(owner, userData)
        {
            if (owner is IMarkerWriter)
                markerWriter = (IMarkerWriter)owner;
        }
        /// <param name="owner">
        ///   The creator of an object of this class; usually the instance of the
        ///   containing class.
        /// </param>
        ///
        /// <param name="userData">
        ///   An arbitrary object allowing the creator of an object of this class
        ///   to attach (relatively large) amounts of arbitrary data; this data
        ///   may be accessible to safe users of this class.
        /// </param>

#endregion

#region Public Methods

        /// <summary>
        ///   OutputFilename.
        /// </summary>
        public string GetOutputFileName() { return outputFileName; }
        /// <summary>
        ///   OutputFilename.
        /// </summary>
        public void SetOutputFileName(string value) { outputFileName = value; }

        /// <summary>
        ///   OutputStream.
        /// </summary>
        public CmsContent GetOutputStream() { return outputStream; }
        /// <summary>
        ///   OutputStream.
        /// </summary>
        public void SetOutputStream(CmsContent value) { outputStream = value; }

        /// <summary>
        ///   OutputData.
        /// </summary>
        public byte[] GetOutputData() { return outputData.c(); }

        /// <summary>
        ///   InputFilename.
        /// </summary>
        public string GetInputFileName() { return inputFileName; }
        /// <summary>
        ///   InputFilename.
        /// </summary>
        public void SetInputFileName(string value) { inputFileName = value; }

        /// <summary>
        ///   InputStream.
        /// </summary>
        public CmsContent GetInputStream() { return inputStream; }
        /// <summary>
        ///   InputStream.
        /// </summary>
        public void SetInputStream(CmsContent value) { inputStream = value; }

        /// <summary>
        ///   InputData.
        /// </summary>
        public byte[] GetInputData() { return inputData; }
        /// <summary>
        ///   InputData.
        /// </summary>
        public void SetInputData(byte[] value) { inputData = value; }

        /// <summary>
        ///   Version.
        /// </summary>
        public int GetUserContext() { return version; }
        /// <summary>
        ///   Version.
        /// </summary>
        public void SetProtocolVersion(int value)
        {
            // Only versions 1 and 2 are accepted; any other value throws PgpException 202 and
            // leaves the current version unchanged.
            if (value != 1 && value != 2)
                throw new PgpException(202, "Invalid value for Version; must be 1 (Version " +
"1) or 2 (Version 2).");

            version = value;
        }

        /// <summary>
        ///   ReceiveTimeout.
        /// </summary>
        public long GetTransportBlocking() { return receiveDeadline; }
        /// <summary>
        ///   ReceiveTimeout.
        /// </summary>
        public void SetReceiveTimeout(long seconds) { receiveDeadline = ArrayUtil.t() + seconds * 1000L; }

        /// <summary>
        ///   Loads configuration data in a given XML element into this object.
        /// </summary>
        ///
        /// <param name="setting">
        ///   The object containing the configuration data (XML).
        /// </param>
        ///
        /// <returns>
        ///   A human-readable description of any problems found while processing
        ///   this data.
        /// </returns>
        protected internal override string ApplyConfigSetting(ConfigReader setting)
        {
            // Each recognised name works as either a read or a write. When setting.k() is false,
            // the current value is returned as text; otherwise the new value is stored and "" is
            // returned. Names not matched here fall through to the base class.
            if (setting.U("StartBlockChar"))
            {
                if (!setting.k())
                    return startBlockCharText;

                // Only the low eight bits are kept, so 0x10B becomes 0x0B. The text is stored as
                // given and is what a later read returns.
                startBlockChar = (byte)(setting.l() & 0xFF);
                startBlockCharText = setting.m();
            }
            else if (setting.U("EndBlockChar"))
            {
                if (!setting.k())
                    return endBlockCharText;

                endBlockChar = (byte)(setting.l() & 0xFF);
                endBlockCharText = setting.m();
            }
            else if (setting.U("EOLChar"))
            {
                if (!setting.k())
                    return eolCharText;

                eolChar = (byte)(setting.l() & 0xFF);
                eolCharText = setting.m();
            }
            else if (setting.U("ACKChar"))
            {
                if (!setting.k())
                    return this.ackCharText;

                ackChar = (byte)(setting.l() & 0xFF);
                this.ackCharText = setting.m();
            }
            else if (setting.U("NAKChar"))
            {
                if (!setting.k())
                    return nakCharText;

                nakChar = (byte)(setting.l() & 0xFF);
                nakCharText = setting.m();
            }
            else if (setting.U("ReceiveTimeout"))
            {
                if (!setting.k())
                    return receiveTimeout + "";

                // Only stored here, in seconds; NotifyDataReceived turns it into a deadline each
                // time data arrives.
                receiveTimeout = setting.l();
            }
            else if (setting.U("LogLevel"))
            {
                if (!setting.k())
                    return logLevel + "";

                logLevel = setting.l();
            }
            else
                return base.ApplyConfigSetting(setting);

            // An empty string reports that a recognised setting was written.
            return "";
        }

        /// <summary>
        ///   Brings this object back to its initial state.
        /// </summary>
        public override void Reset()
        {
            // After the base class resets its own state, the input sources, version, framing
            // bytes, acknowledgement flags, output destinations, parser state, timeouts and log
            // level return to the same values as the field initializers.
            base.Reset();

            inputStream = null;
            inputFileName = "";
            inputData = CryptoSettings.a;

            version = 2;

            startBlockChar = 11;
            endBlockChar = 28;
            eolChar = 13;
            ackChar = 6;
            nakChar = 21;

            ackReceived = false;
            nakReceived = false;

            startBlockCharText = "0x0B";
            endBlockCharText = "0x1C";
            eolCharText = "0x0D";
            this.ackCharText = "0x06";
            nakCharText = "0x15";

            outputStream = null;
            outputFileName = "";
            outputData.Y();

            state = 0;
            bytesReceived = -1;
            receiveTimeout = 0;

            receiveDeadline = -1;

            logLevel = 1;
        }

        /// <summary>
        ///   Sets the input stream.
        /// </summary>
        ///
        /// <param name="value">
        ///   Value to be set.
        /// </param>
        public void BindInputStream(CmsContent value) { SetInputStream(value); }

        /// <summary>
        ///   Sets the output stream.
        /// </summary>
        ///
        /// <param name="value">
        ///   Value to be set.
        /// </param>
        public void BindOutputStream(CmsContent value) { SetOutputStream(value); }

        /// <summary>
        ///   Begins an "outgoing" (client) data transfer to the remote host.
        /// </summary>
        public void SendData()
        {
          // The lock on x is entered inside try using the ref flag, so finally releases it only
          // when Enter actually took it.
          object syncRoot = null;
          bool locked = false;

            // Throws PgpException 1117 before anything is sent if the session is not connected.
            if (!IsConnected())
                throw new PgpException(1117,
                  "Action impossible while not connected.");

            // Cleared before sending, so that only an acknowledgement parsed after this point can
            // end the version 2 wait below.
            ackReceived = nakReceived = false;

            try
            {
                Monitor.Enter(syncRoot = x, ref locked);

                O();
                pendingAck.Y();

                this.LogInfo("Beginning outgoing data transfer.");

                // Frame layout is one start block byte, then the payload, then the end block and
                // EOL bytes; with the defaults that is 11, payload, 28, 13.
                byte[] marker = new byte[1];
                marker[0] = startBlockChar;
                SendIfNotEmpty(marker);

                // The payload source is chosen in this order: the input stream if set, then the
                // input file if its name is non-empty, then the InputData byte array.
                if (this.GetInputStream() != null)
                {
                    this.LogVerbose("Sending data from the input stream.");
                    SendStream(this.GetInputStream());
                }
                else if (GetInputFileName().Length > 0)
                {
                    this.LogVerbose("Sending data from the input file \"" + GetInputFileName() +
                      "\".");
                    this.SendFile(GetInputFileName());
                }
                else
                {
                    this.LogVerbose("Sending data from InputData (" + inputData.Length + " bytes).");
                    SendIfNotEmpty(GetInputData());
                }

                marker = new byte[2];
                marker[0] = endBlockChar;
                marker[1] = eolChar;
                SendIfNotEmpty(marker);

                // Version 1 returns once the frame is written. Version 2 stays in this method
                // until ProcessReceivedData, in state 1, sets ackReceived or nakReceived.
                if (version == 2)
                {
                    this.LogInfo("MLLP version 2 protocol in use; must wait for a commit " +
                      "acknowledgement.");

                    // A dropped connection ends the wait with PgpException 1120, and a NAK ends it
                    // with PgpException 670 after it is logged.
                    while (!ackReceived && !nakReceived)
                    {
                        if (!IsConnected())
                            throw new PgpException(1120, "Connection dropped by remote host.");

                        @as();
                    }

                    this.LogInfo(ackReceived ? "Received a positive commit acknowledgement (ACK)." :
                      "Received a negative commit acknowledgement (NAK).");

                    if (nakReceived)
                        throw new PgpException(670, "Negative commit acknowledgement " +
                            "(NAK) received from server.");
                }

                this.LogInfo("Sent data successfully.");
            }
            finally
            {
                if (locked)
                {
                    Monitor.Exit(syncRoot);
                }
            }
        }

#endregion

#region Protected Methods (Event Handlers)

      /// <summary>
      /// Runs after the base wait. Once an armed deadline has passed, the partial block is
      /// abandoned: error 671 is reported, the parser returns to state 0, the deadline is disarmed,
      /// and any open output file is closed, with close errors ignored.
      /// </summary>
      internal override void WaitWithTimeout(int timeout)
      {
        base.WaitWithTimeout(timeout);

        if (GetTransportBlocking() > 0 && ArrayUtil.t() > GetTransportBlocking())
        {
          NotifyError(671, "Receive Timeout. Server failed to send full data block; " +
            "data received as part of the current incoming transfer may be " +
            "invalid and will be ignored.");
          state = 0;
          receiveDeadline = -1L;
          if (outputFile != null)
          {
              try
              {
                  outputFile.djr();
              }
              catch (Exception) { }
              finally { outputFile = null; }
          }
        }
      }

      /// <summary>
      /// When a timeout is configured, each packet re-arms the deadline; for example, 30 seconds
      /// sets it to ArrayUtil.t() plus 30000. Any exception from parsing is passed to djC instead
      /// of reaching the caller.
      /// </summary>
      public override void NotifyDataReceived(byte[] data, bool last)
      {
        try
        {
          if (receiveTimeout > 0)
            SetReceiveTimeout(receiveTimeout);

          ProcessReceivedData(data);
        }
        catch (Exception error)
        {
          djC(error);
        }
      }

#endregion

#region Private (Helper) Methods

      /// <summary>
      /// One call may hold several frames or only part of one. The loop dispatches on state and
      /// advances position, and because state persists, the next call resumes in the middle of a
      /// frame.
      /// </summary>
      void ProcessReceivedData(byte[] data)
      {
        this.LogVerbose("Receiving " + data.Length + " bytes of data.");

        for (int position = 0; position < data.Length; )
        {
        switch (state)
        {
          case 0:
          {
            int index = FindByte(data, startBlockChar, position);

            // Bytes before a start block are reported with error 671 and skipped. For example,
            // data 41 42 0B from position 0 gives index 2, reports 41 42 and resumes at 2. If
            // there is no start block at all, the rest of the packet is dropped and the method
            // returns with the deadline disarmed.
            if (index != position)
            {
              byte[] ignored = index < 0 ? StringHelper2.W(data, position, data.Length - position) : StringHelper2.W(data, position, index - position);

              NotifyError(671, "Data received prior to receiving a start block " +
                "character; ignoring... (HexEncoded Data: " +
                StringHelper2.Ux(ignored) + ").");

              this.LogInfo("Data received prior to receiving a start block character; " +
                "ignoring... (HexEncoded Data: " + StringHelper2.Ux(ignored) + ").");

              if (index < 0)
              {
                receiveDeadline = -1;
                return;
              }
            }

            this.LogVerbose("Received a start block character.");

            bytesReceived = 0;
            outputData.Y();
            pendingAck.Y();

            // Position stays on the start block byte, because an ACK or NAK frame begins with it
            // and state 1 compares all four bytes.
            position = index;
            state = 1;
          }
          break;

          case 1:
          {
            // An ACK or NAK frame is four bytes. If pendingAck.J() plus the remaining bytes is
            // under four, the rest is stored in pendingAck and the loop ends. Once enough bytes
            // exist, the stored bytes are joined with the new ones and parsing restarts at
            // position 0 of the joined array.
            if (pendingAck.J() + data.Length - position < 4)
            {
              pendingAck.F(StringHelper2.W(data, position, data.Length - position));
              position = data.Length;
              break;
            }
            else if (pendingAck.J() > 0)
            {
              pendingAck.F(StringHelper2.W(data, position, data.Length - position));
              data = pendingAck.c();
              pendingAck.Y();
              position = 0;
            }

            byte[] marker = StringHelper2.W(data, position, 4);

            if (StringHelper2.GG(marker, this.BuildAck()))
            {
              ackReceived = true;
              state = 0;

              NotifyBlockAcknowledged(true);

              position += 4;
            }
            else if (StringHelper2.GG(marker, this.BuildNak()))
            {
              nakReceived = true;
              state = 0;

              NotifyBlockAcknowledged(false);

              position += 4;
            }
            else
            {
              // The four bytes are not an acknowledgement, so this is a data block. An output file
              // is opened only when no output stream is set but a file name is, and position++
              // then skips the start block byte.
              GetReadReady();

              if (GetOutputStream() == null && GetOutputFileName().Length > 0)
                outputFile = new CertificateFileWriter(GetOutputFileName());

              position++;
              state = 2;
            }
          }
          break;

          case 2:
          {
            // Copies up to the end block byte, or to the end of the packet if that byte has not
            // arrived yet. For example, position 1 with the end block at 6 gives length 5, and
            // position moves to 7, just past the end block.
            int index = FindByte(data, endBlockChar, position), length = index >= 0 ? index - position : data.Length - position;
            byte[] chunk = StringHelper2.W(data, position, length);

            bytesReceived += length;

            this.LogVerbose("Received " + length + " bytes of data.");

            NotifyDataReceived(bytesReceived, chunk);
            // The flag is true only for the chunk that stopped at the end block byte, which is
            // when WriteReceivedData closes the output file.
            WriteReceivedData(chunk, (index >= 0));

            if (index >= 0)
            {
              this.LogVerbose("Received an end block character.");
              state = 3;
            }

            position = (index >= 0 ? index + 1 : data.Length);
          }
          break;

          case 3:
          {
            bool[] accepted = { true };

            // The loop guarantees a byte exists at position here, so when the end block was the
            // last byte of a packet this state waits for the next packet. A byte that is not EOL
            // is left unconsumed to be rescanned in state 0, and the block is marked as not
            // accepted.
            if (data[position] != eolChar)
            {
              NotifyError(671, "An EOL character was not received immediately" +
                " after the end block character.");

              this.LogInfo("An EOL character was not received immediately " +
                "after the end block character.");

              accepted = new bool[1];
            }
            else
            {
              this.LogVerbose("Received an EOL character.");
              position++;
            }

            GetLogSslPackets();

            if (version == 2)
            {
              // The handler receives the one-element array and may change accepted[0] before the
              // ACK or NAK is chosen; under version 1 no reply is sent.
              NotifyCommitStatus(accepted);

              if (accepted[0])
              {
                this.LogInfo("MLLP version 2 protocol in use; sending positive " +
                  "commit acknowledgement (ACK).");

                // Send commit acknowledgement (ACK).

                this.SendBytes(new byte[] { startBlockChar, ackChar,
                  endBlockChar, eolChar } );
              }
              else
              {
                this.LogInfo("MLLP version 2 protocol in use; sending negative " +
                  "commit acknowledgement (NAK).");

                // Send commit acknowledgement (NAK).

                this.SendBytes(new byte[] { startBlockChar, nakChar,
                  endBlockChar, eolChar } );
              }
            }

            this.LogInfo("Received data successfully.");
            state = 0;
          }
          break;
        }
        }

        // The timeout is disarmed only when a call ends between frames; a partial frame keeps the
        // deadline running.
        if (state == 0) receiveDeadline = -1;
      }

      /// <summary>
      /// The destination is the output stream first, then a file opened in state 1, then the
      /// in-memory outputData buffer. A failed file write closes and drops the file and rethrows
      /// the error; the file is also closed after the last chunk of a block.
      /// </summary>
      void WriteReceivedData(byte[] chunk, bool last)
      {
        if (this.GetOutputStream() != null)
        {
          this.LogInfo("Writing received data to the output stream.");
          this.GetOutputStream().dPz(chunk);
          return;
        }

        if (outputFile != null)
        {
          try
          {
            this.LogInfo("Writing received data to the output file \"" +
              this.GetOutputFileName() + "\".");

            outputFile.dPz(chunk);
          }
          catch (Exception error)
          {
                try
                {
                    outputFile.djr();
                }
                catch (Exception) { }
                finally { outputFile = null; }

            throw error;
          }
          finally
          {
                if (last && outputFile != null)
                {
                    try
                    {
                        outputFile.djr();
                    }
                    catch (Exception) { }
                    finally { outputFile = null; }
                }
          }
        }
        else
        {
          this.LogInfo("Writing received data to OutputData.");
          outputData.F(chunk);
        }
      }

      public override void NotifyConnectionClosed(int code, string text)
      {
          this.LogInfo("Remote host connected.");

          if (markerWriter != null)
              markerWriter.WriteMarkerText(code, text);
      }

      public override void NotifyResponse(string source, int code, string text, string detail)
      {
          if (markerWriter != null)
              markerWriter.WriteMarkerValue(source, code, text);
      }

      public override void NotifyError(int code, string text)
      {
          if (markerWriter != null)
              markerWriter.WriteMarkerLabel(code, text);
      }

      /// <summary>
      /// After the base class handles the disconnect, a block still in progress loses its output
      /// file with error 672. The parser returns to state 0 with no deadline, so the next data must
      /// begin with a start block.
      /// </summary>
      public override void NotifyDisconnect(int code, string text)
      {
          base.NotifyDisconnect(code, text);

          this.LogInfo("Remote host disconnected.");

          if (state != 0 && outputFile != null)
          {
              NotifyError(672, "A network interruption forced the closure of " +
                    "the file stream.");

              try
              {
                  outputFile.djr();
              }
              catch (Exception) { }
              finally { outputFile = null; }
          }
          state = 0;
          receiveDeadline = -1;

          if (markerWriter != null)
              markerWriter.WriteMarkerCode(code, text);
      }

      public override void LogEvent(int level, string message, string levelName)
      {
          if (markerWriter != null)
              markerWriter.WriteMarkerPair(level, message, levelName);
      }

      public void NotifyBlockAcknowledged(bool positive)
      {
          if (markerWriter != null)
              markerWriter.WriteMarkerFlag(positive);
      }

      public void NotifyCommitStatus(bool[] accepted)
      {
          if (markerWriter != null)
              markerWriter.WriteMarkerFlags(accepted);
      }

      public void GetReadReady()
      {
          if (markerWriter != null)
              markerWriter.EndMarker();
      }

      public void NotifyDataReceived(long total, byte[] chunk)
      {
          if (markerWriter != null)
              markerWriter.WriteMarkerBlob(total, chunk);
      }

      public void GetLogSslPackets()
      {
          if (markerWriter != null)
              markerWriter.BeginMarker();
      }

      /// <summary>
      /// Scans forward from start; returns -1 for null or empty data or for a start at or beyond
      /// the end.
      /// </summary>
      int FindByte(byte[] data, byte value, int start)
      {
          if (data == null || data.Length == 0 || start >= data.Length)
              return -1;

          for (int index = start; index < data.Length; index++)
              if (data[index] == value)
                  return index;

          return -1;
      }

      /// <summary>
      /// Built from the current fields on every call, so configured framing bytes take effect; with
      /// the defaults it is 11, 6, 28, 13.
      /// </summary>
      byte[] BuildAck()
      {
          byte[] result;

          result = new byte[] { startBlockChar, ackChar, endBlockChar, eolChar };

          return result;
      }

      byte[] BuildNak()
      {
          byte[] result;

          result = new byte[] { startBlockChar, nakChar, endBlockChar, eolChar };

          return result;
      }

      void LogInfo(string message) { this.Log(1, message, "INFO"); }
      void LogVerbose(string message) { this.Log(2, message, "VERBOSE"); }
      /// <summary>
      /// Messages above logLevel are dropped; for example, with logLevel 1 a VERBOSE message at
      /// level 2 is discarded.
      /// </summary>
      void Log(int level, string message, string levelName)
      {
          if (level > logLevel) return;
          LogEvent(level, message, levelName);
      }

#endregion
    }

#endregion
}
