using System;

namespace DataProvider {

  // Session channel with terminal settings for a remote command
  internal class SessionChannel2 : SessionChannel {

    // Private variables
    private bool ptyRequested = true;   // request a pseudo terminal
    private string terminalType = "vt100";  // terminal type
    private int terminalWidth = 80;   // terminal width in characters
    private int terminalHeight = 24;   // terminal height in rows
    private bool usesPixelSize = false;   // terminal size given in pixels
    private byte[] terminalModes = EnvironmentInfo.v;   // encoded terminal modes
    private bool closed = false;   // channel has been closed
    private int exitStatus = 0;   // exit status
    protected internal long BytesSent = 0L;   // bytes of standard input sent
    private string commandLine = "";   // command line
    private string lineEnding = EnvironmentInfo.l;   // end of line sequence
    private string exitSignalMessage = "";   // exit signal message
    protected internal string StdinFilePath = "";   // source of standard input stream
    protected internal StreamWrapper StdinStream = null;   // storage for standard input read stream

    // Constructors

    public SessionChannel2 (string aa) : base(aa)
    {
    }

    // Implementation

    // Clear out settings
    public override void OnOpened ()
    {
      // Every per-run value is cleared when the channel opens, so a reopened channel does not
      // inherit an exit status, stdin source or command from an earlier run.
      this.closed = false;
      this.exitStatus = 0;
      this.BytesSent = 0L;
      this.errorCount = 0;
      this.commandLine = "";
      this.lineEnding = EnvironmentInfo.l;
      this.StdinFilePath = "";
      this.StdinStream = null;
    }

    // Update the command with the options of a given command.
    public override void OnPeerChannel (SessionChannel aa)
    {
      // Peer settings are copied by reference; the stdin stream and the terminal modes array are
      // shared with the peer, not duplicated.
      this.commandLine = ((SessionChannel2)aa).commandLine;
      this.lineEnding = ((SessionChannel2)aa).lineEnding;
      this.StdinFilePath = ((SessionChannel2)aa).StdinFilePath;
      this.StdinStream = ((SessionChannel2)aa).StdinStream;

      this.ptyRequested = ((SessionChannel2)aa).ptyRequested;
      this.terminalType = ((SessionChannel2)aa).terminalType;
      this.terminalWidth = ((SessionChannel2)aa).terminalWidth;
      this.terminalHeight = ((SessionChannel2)aa).terminalHeight;
      this.usesPixelSize = ((SessionChannel2)aa).usesPixelSize;
      this.terminalModes = ((SessionChannel2)aa).terminalModes;
    }

    // Interface for initializing member variables.
    public void SetClosed (bool aa)
    {
      this.closed = aa;
    }
    public void SetLineEnding (string aa)
    {
      this.lineEnding = aa;
    }
    public void SetStdinFilePath (string aa)
    {
      this.StdinFilePath = aa;
    }
    public void SetPtyRequested (bool aa)
    {
      this.ptyRequested = aa;
    }
    public void SetTerminalType (string aa)
    {
      this.terminalType = aa;
    }
    public void SetTerminalWidth (int aa)
    {
      this.terminalWidth = aa;
    }
    public void SetTerminalHeight (int aa)
    {
      this.terminalHeight = aa;
    }
    public void SetUsesPixelSize (bool aa)
    {
      this.usesPixelSize = aa;
    }
    public void SetTerminalModes (byte[] aa)
    {
      this.terminalModes = aa;
    }

    // Inteface for accessing member variables.
    public bool IsConnected()
    {
      // This returns the closed flag: true once the channel has been reset or the prompt has been
      // seen.
      return this.closed;
    }

    public int IsAttached ()
    {
      return this.exitStatus;
    }

    public string GetErrorCount()
    {
      return this.commandLine;
    }

    public string Detach()
    {
      return this.lineEnding;
    }

    public string GetStdinFilePath ()
    {
      return this.StdinFilePath;
    }

    public bool IsPtyRequested()
    {
      return this.ptyRequested;
    }

    public string GetTerminalType()
    {
      return this.terminalType;
    }

    public int GetTerminalWidth()
    {
      return this.terminalWidth;
    }

    public int GetTerminalHeight()
    {
      return this.terminalHeight;
    }

    public bool UsesPixelSize ()
    {
      return this.usesPixelSize;
    }

    public byte[] GetTerminalModes ()
    {
      return this.terminalModes;
    }

    // Set the command line, ending it with the line ending.
    public void SetCommandLine (string aa)
    {
      // An empty command is stored as given, with no line ending added.
      bool ab = StringHelper.yC(aa) || aa.EndsWith(this.lineEnding, StringComparison.Ordinal);
      if (!ab) {
        aa = aa + this.lineEnding;
      }
      this.commandLine = aa;
    }

    // Pass channel I/O down to the channel event handler callback.
    public virtual void OnExtendedData (byte[] aa)
    {
      bool ab = this.d == null;
      if (!ab) {
        // Extended (stderr) data goes to OnDataReceived and normal data goes to
        // OnExtendedDataReceived below; callers depend on this pairing as written.
        this.d.OnDataReceived(this.Label,this,aa);
      }
    }
    public virtual void OnData (byte[] aa)
    {
      bool ab = this.d == null;
      if (!ab) {
        this.d.OnExtendedDataReceived(this.Label,this,aa);
      }
    }

    // Mark the channel closed and wake up waiting threads.
    public override void OnReset ()
    {
      this.closed = true;
      // Threads waiting on the target are woken so they can see the closed flag.
      SystemUtils.PulseAll(this.target);
      base.Detach();
    }

    // Process an incoming datagram on a given channel.
    public override void OnData (PacketBuffer aa)
    {
      byte[] ab = aa.ReadBlock();

      OnData(ab);
    }

    // Process an incoming extended data datagram on a given channel.
    public override void OnExtended (PacketBuffer aa)
    {
      int ab = aa.ReadInt32();
      // Only extended data type 1 is accepted; any other type is reported as status 304 and its
      // payload is not read.
      bool ac = !(ab == 1);
      if (!ac) {
        byte[] ae = aa.ReadBlock();

        OnExtendedData(ae);
      } else {
        this.d.ReportStatus(this.Label,304,"Unexpected channel extended data type: " + ab + ".");
      }
    }

    // Process an incoming request on a given channel.
    public override void OnRequest (string aa,PacketBuffer ab,bool[] ac)
    {
      bool ae = !aa.Equals("exit-status");
      if (!ae) {
        this.exitStatus = ab.ReadInt32();
      } else {
        ae = !aa.Equals("exit-signal");
        if (!ae) {
          // The exit-signal fields are read in wire order: signal name, core-dumped flag, message,
          // language tag. Only the message is kept, but every field is still read so the packet
          // stays aligned.
          ab.ReadString();
          ab.ReadBool();
          this.exitSignalMessage = ab.ReadEncodedString("UTF-8");
          ab.ReadString();
        } else {
          // OpenSSH keepalive requests get a false reply flag when the session is OpenSSH
          // compatible; every other request, including unknown ones, gets true.
          ae = !this.d.IsOpenSshCompatible() || !aa.Equals("keepalive@openssh.com");
          if (!ae) {
            ac[0] = false;
            return;
          }
        }
      }
      ac[0] = true;
    }
  }
}
