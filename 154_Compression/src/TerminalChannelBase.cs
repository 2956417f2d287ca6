/*
 * Base for command channels. It holds the terminal settings (type, size, modes, end-of-line), the
 * optional stdin, stdout and stderr streams, and the Channel of the running command. HandleRequest
 * exposes these as named string properties. Events for Channel are routed to subclasses: data is
 * copied to the matching stream, passed through ActiveFilter when one is set, then handed to
 * WriteStdOut or WriteStdErr. Exit status and signal come from channel requests, and ChannelClosed
 * is raised on close for subclasses to poll. ResetState restores defaults and closes the streams;
 * it runs in the constructor and again in ResetChannel.
 */
namespace Compression {
  using System;

  abstract class TerminalChannelBase : SshChannel {
    public TerminalChannelBase(Object owner, Object config) : base(owner, config) {
      ResetState();
    }

    public abstract void ExecuteCommand(String command);
    public abstract void WriteStdErr(Byte[] data);
    public abstract void WriteStdOut(Byte[] data);

    /// <summary>
    /// ResetState does not touch TerminalType, StdInText or UseTerminal, so their values survive
    /// ResetChannel.
    /// </summary>
    protected internal String TerminalType = "vt100";
    protected internal String CommandEol = "\n";
    protected internal String PendingCommand = "";
    protected internal String StdInText = "";
    protected internal IChannel Channel = null;
    /// <summary>
    /// Holds opcode/value pairs ended by a zero opcode byte; the default single zero byte is an
    /// empty list.
    /// </summary>
    protected internal Byte[] TerminalModes = new Byte[1];
    protected internal int ExitStatus = 0;
    protected internal String ExitSignal = "";
    protected internal bool ChannelClosed = false;
    protected internal ByteStream StdInStream = null;
    protected internal ByteStream StdOutStream = null;
    protected internal ByteStream StdErrStream = null;
    protected internal int TerminalWidth = 80;
    protected internal int TerminalHeight = 24;
    protected internal bool TerminalUsePixel = false;
    protected internal static String ModeEndMarker = "\0";
    protected internal static Byte[] ModeEndMarkerBytes = ArrayUtilities.iX(ModeEndMarker);
    protected internal bool UseTerminal = true;
    protected internal bool DisconnectOnChannelClose = true;
    protected internal OutputFilter ActiveFilter = null;

    /// <summary>
    /// Each stream present is closed and dropped, with IOException ignored so one failure cannot
    /// stop the rest of the reset.
    /// </summary>
    private void ResetState() {
      this.CommandEol = "\n";
      this.PendingCommand = "";
      this.Channel = null;
      this.TerminalModes = new Byte[1];
      this.ExitStatus = 0;
      this.ExitSignal = "";
      this.ChannelClosed = false;
      this.TerminalWidth = 80;
      this.TerminalHeight = 24;
      this.TerminalUsePixel = false;
      this.DisconnectOnChannelClose = true;
      this.ActiveFilter = null;
      if (this.StdInStream != null) {
        try {
          this.StdInStream.ZA();
        } catch (System.IO.IOException) {
        }
        this.StdInStream = null;
      }
      if (this.StdOutStream != null) {
        try {
          this.StdOutStream.ZA();
        } catch (System.IO.IOException) {
        }
        this.StdOutStream = null;
      }
      if (this.StdErrStream != null) {
        try {
          this.StdErrStream.ZA();
        } catch (System.IO.IOException) {
        }
        this.StdErrStream = null;
      }
    }

    public bool IsFilterEnabled() {
      return (this.ActiveFilter != null);
    }

    public void SetFilterBypass(bool enabled) {
      if (enabled) {
        // Passing true always installs a fresh OutputFilter, discarding any previous one; passing
        // false turns filtering off.
        this.ActiveFilter = new OutputFilter();
      } else {
        this.ActiveFilter = null;
      }
    }

    public String GetCommandEol() {
      return this.CommandEol;
    }

    public void SetCommandEol(String value) {
      // A null value is stored as "", so ExecuteCommand then appends no end-of-line.
      this.CommandEol = value == null ? "" : value;
    }

    public String GetTerminalType() {
      return this.TerminalType;
    }

    public void SetTerminalType(String value) {
      this.TerminalType = value;
    }

    /// <summary>
    /// Reads opcode, value pairs until the zero opcode and joins them with commas. For example, an
    /// opcode of 53 with a value of 1 gives "53=1". With the default single zero byte the loop body
    /// never runs.
    /// </summary>
    public String BuildTerminalModes() {
      ByteBuffer buffer = new ByteBuffer(this.TerminalModes);
      Byte opcode;
      ModeListBuilder builder = new ModeListBuilder();
      while ((opcode = buffer.c()) != 0) {
        if (builder.X() > 0) {
          builder.qpR(",");
        }
        builder.qpR(opcode + "=" + buffer.z());
      }
      return builder.j();
    }

    /// <summary>
    /// For "53=1,54=0" this writes 53, 1, 54 and 0, then the zero terminator. An entry whose opcode
    /// is 0 ends parsing, and later entries are ignored. Byte.Parse and int.Parse throw on
    /// non-numeric text, and Byte.Parse also throws on values outside 0 to 255.
    /// </summary>
    public void ParseTerminalModes(String value) {
      String[] lis = ArrayUtilities.N(value, ",", true);

      ByteBuffer ydis = new ByteBuffer();

      for (int index = 0; index < lis.Length; ++index) {
        String[] nvs = ArrayUtilities.N(lis[index], "=", true);
        Byte opcode = Byte.Parse(nvs[0]);
        if (opcode == 0) {
          break;
        }
        ydis.z(opcode);
        ydis.th(int.Parse(nvs[1]));
      }
      ydis.i(0);
      this.TerminalModes = ydis.v();
    }

    /// <summary>
    /// Copies StdInStream to Channel in 16 KB chunks until Cq returns 0 or less. An IOException is
    /// rethrown as code 305 with the original as inner exception.
    /// </summary>
    protected internal void SendStdIn() {
      if (this.StdInStream != null) {
        try {
          Int32 nLength;
          Byte[] nByte = new Byte[1024 * 16];

          while ((nLength = this.StdInStream.Cq(nByte, 0, nByte.Length)) > 0) {
            this.Channel.G(nByte, 0, nLength);
          }
        } catch (System.IO.IOException ex) {
          String ext = "Could not send std in to executing command: " + PgpException.o(ex);
          throw new PgpException(ex, 305, ext);
        }
      }
    }

    protected internal void SendStdInFile(String path) {
      // With no Channel, or when Channel.Tp() is true, the path is only stored; ExecuteCommand
      // sends it after the exec request.
      if (this.Channel == null || this.Channel.Tp()) {
        this.StdInText = path;
      } else {
        FileByteStream input = null;
        Boolean aborted = false;
        try {
          input = new FileByteStream(path);
          Int32 count = 0;
          Int64 total = 0;
          Byte[] buffer = new Byte[1024 * 16];
          this.Je("[StdInFile] Start sending \"" + path + "\".");
          while ((count = input.Cq(buffer, 0, buffer.Length)) > 0) {
            Channel.G(buffer, 0, count);
            total += count;
            this.Je("[StdInFile] " + total + " bytes sent for \"" + path + "\".");
            // Sending stops early when b is non-null, and the finish message is then skipped.
            if (b != null) {
              this.Je("[StdInFile] " + b.o());
              aborted = true;
              break;
            }
          }
          if (!aborted) {
            this.Je("[StdInFile] Finish sending \"" + path + "\".");
          }
        } catch (System.IO.IOException e) {
          throw new PgpException(305, "An I/O exception has occurred: " + PgpException.o(e));
        } finally {
          if (input != null) {
            try {
              input.ZA();
            } catch (Exception) { }
            input = null;
          }
          // StdInText is cleared on success and on failure, so the same file is never sent twice.
          this.StdInText = "";
        }
      }
    }

    public override void ResetChannel() {
      ResetState();
      base.ResetChannel();
    }

    public override void SendInput(Byte[] data) {
      // Sends the whole array; input is dropped silently while Channel is null.
      this.WriteInput(data, 0, data.Length);
    }

    public virtual void WriteInput(Byte[] data, int off, int len) {
      if (this.Channel != null) {
        this.Channel.G(data, off, len);
      }
    }

    public override void Shutdown() {
      this.tK();
    }

    /// <summary>
    /// For each property name, request.X() true returns the current value as a string; otherwise
    /// the value is set and "" is returned. Names not handled here go to the base class.
    /// </summary>
    protected internal override String HandleRequest(ConfigReader request) {
      if (request.a("CommandEOL")) {
        if (request.X()) {
          return this.GetCommandEol();
        } else {
          this.SetCommandEol(request.m());
        }
      } else if (request.a("TerminalModes")) {
        if (request.X()) {
          return this.BuildTerminalModes();
        } else {
          this.ParseTerminalModes(request.m());
        }
      } else if (request.a("EncodedTerminalModes")) {
        if (request.X()) {
          return ArrayUtilities.iO(this.TerminalModes);
        } else {
          // Unlike TerminalModes, the raw encoded form is stored without passing through
          // ParseTerminalModes.
          this.TerminalModes = ArrayUtilities.iX(request.m());
        }
      } else if (request.a("TerminalWidth")) {
        if (request.X()) {
          return String.Concat(this.TerminalWidth);
        } else {
          this.TerminalWidth = request.e();
        }
      } else if (request.a("TerminalHeight")) {
        if (request.X()) {
          return String.Concat(this.TerminalHeight);
        } else {
          this.TerminalHeight = request.e();
        }
      } else if (request.a("TerminalUsePixel")) {
        if (request.X()) {
          return String.Concat(this.TerminalUsePixel);
        } else {
          this.TerminalUsePixel = request.a();
        }
      } else if (request.a("StdInFile") && !request.X()) {
        this.SendStdInFile(request.m());
      } else if (request.a("DisconnectOnChannelClose")) {
        if (request.X()) {
          return String.Concat(this.DisconnectOnChannelClose);
        } else {
          this.DisconnectOnChannelClose = request.a();
        }
      } else if (request.a("UseTerminal")) {
        if (request.X()) {
          return String.Concat(this.UseTerminal);
        } else {
          this.UseTerminal = request.a();
        }
      } else if (request.a("TerminalType")) {
        if (request.X()) {
          return this.GetTerminalType();
        } else {
          this.SetTerminalType(request.o());
        }
      } else {
        return base.HandleRequest(request);
      }
      return "";
    }

    internal void ClearPendingCommand() {
      this.PendingCommand = "";
      // Clearing the flag makes WaitForExit wait for the new channel to close instead of seeing
      // the previous close.
      this.ChannelClosed = false;
      this.tO();
    }

    protected internal override void OnChannelClose(IChannel channel) {
      // Closes of any channel other than the current Channel are ignored.
      if (channel == this.Channel) {
        // The flag is set before the call on ekt, which WaitForExit's loop checks under the same
        // lock object.
        this.ChannelClosed = true;
        EdiHashLookup.k(this.ekt);
        if (this.DisconnectOnChannelClose) {
          this.qRF();
        }
      }
    }

    /// <summary>
    /// Only data from the current Channel is handled.
    /// </summary>
    protected internal override void OnStdOut(IChannel channel, ByteBuffer data) {
      if (channel == this.Channel) {
        Byte[] nByte = data.tG();
        if (this.StdOutStream != null) {
          try {
            // The stream receives unfiltered bytes, while WriteStdOut receives them after
            // ActiveFilter.
            this.StdOutStream.CK(nByte, 0, nByte.Length);
          } catch (System.IO.IOException e) {
            this.NotifyError(304, "Could not write to StdOutStream: " + PgpException.o(e));
            // After a failed write the stream is dropped and reported once as code 304, so later
            // data goes only to WriteStdOut.
            this.StdOutStream = null;
          }
        }
        if (this.ActiveFilter != null) {
          nByte = this.ActiveFilter.w(nByte);
        }
        WriteStdOut(nByte);
      }
    }

    protected internal override void OnStdErr(IChannel channel, ByteBuffer data) {
      if (channel == this.Channel) {
        // In SSH, extended data type 1 is stderr; any other type is reported as code 304 and its
        // data dropped.
        Int32 type = data.z();
        if (type == 1) {
          Byte[] nByte = data.tG();
          if (this.StdErrStream != null) {
            try {
              this.StdErrStream.CK(nByte, 0, nByte.Length);
            } catch (System.IO.IOException e) {
              this.NotifyError(304, "Could not write to StdErrStream: " + PgpException.o(e));
              this.StdErrStream = null;
            }
          }
          if (this.ActiveFilter != null) {
            nByte = this.ActiveFilter.w(nByte);
          }
          WriteStdErr(nByte);
        }else {
          this.NotifyError(304, "Unexpected channel extended data type: " + type + ".");
        }
      }
    }

    protected internal override void OnChannelRequest(IChannel channel, String requestType, ByteBuffer data, bool[] result) {
      if (channel == this.Channel) {
        if (requestType.Equals("exit-status")) {
          this.ExitStatus = data.z();
        } else if (requestType.Equals("exit-signal")) {
          // Only the string read by ti("UTF-8") is kept in ExitSignal; the reads around it step
          // over the other exit-signal fields.
          data.te();
          data.r();
          this.ExitSignal = data.ti("UTF-8");
          data.te();
        } else if (this.Hc() && requestType.Equals("keepalive@openssh.com")) {
          result[0] = false;
          return;
        }
      }
      result[0] = true;
    }
  }
}
